/*
 * Decides whether a planned test case in a test run may record results, using the prerequisite
 * rules frozen into its snapshot, and keeps evidence hashes so that later changes to prerequisite
 * executions flag a recheck. Evaluate follows each non-hint rule to the matching planned cases of
 * the same run and loads their variants and latest result items from the database. It then
 * recurses into each prior variant through a shared EvaluationContext that caches run cases and
 * assessments and detects cycles. ValidateWrite is the write hook: it bumps ExecutionRevision,
 * throws when blocked and stamps PrerequisiteEvidence. TestPrerequisiteExecutionEvidence builds
 * the text compared before and after each check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
public static class TestPrerequisiteEvaluator
	{
		/// <summary>
		/// Missing resources fall back to the key itself, so message text is never null.
		/// </summary>
		internal static string Text(string key)=>Messages.GetString(key,CultureInfo.CurrentUICulture)??key;
		/// <summary>
		/// Undefined enum values, such as an out-of-range integer cast, use the "InvalidRule" key
		/// instead of a declared name.
		/// </summary>
		public static string GetRuleDisplayName(TestCaseDependencyRule rule)=>Text(Enum.IsDefined(rule)?rule.DeclaredName():"InvalidRule");
		/// <summary>
		/// Hint passes even without a result; other rules need an actual result. RequireSuccess
		/// accepts only Success, RequireNonFailure also accepts SuccessWithAmendments, and any
		/// other rule fails. Example: RequireNonFailure with SuccessWithAmendments but
		/// hasActualResult false gives false.
		/// </summary>
		public static bool Satisfies(TestCaseDependencyRule rule,TestResultMode mode,bool hasActualResult=true){
			var result=rule==TestCaseDependencyRule.Hint;
			if(!result&&hasActualResult)
				result=rule switch{
					TestCaseDependencyRule.RequireSuccess=>mode==TestResultMode.Success,
					TestCaseDependencyRule.RequireNonFailure=>mode is TestResultMode.Success or TestResultMode.SuccessWithAmendments,
					_=>false
				};
			return result;
		}
		public static void ConfirmRetest(PlannedTestCaseResultItem item){
			// One timestamp for both fields, so the item reads as executed with zero duration.
			var now=DateTime.Now;
			item.DateStarted=now;
			item.DateFinished=now;
		}
		/// <summary>
		/// Serializes the dependency rules to the JSON that GetSnapshot reads back; a title falls
		/// back to the invariant-culture ID when the related case is not loaded.
		/// </summary>
		internal static string CreateSnapshot(TestCase testCase)=>JsonConvert.SerializeObject(
			testCase.DependentTestCases.Select(d=>new TestPrerequisiteRuleSnapshot(d.DependsOnTestCaseID,
				d.DependsOnTestCase?.Title??d.DependsOnTestCaseID.ToString(CultureInfo.InvariantCulture),d.Rule)));
		public static TestPrerequisiteAssessment Evaluate(PlannedTestCaseVariant variant)=>
			Evaluate(variant,new EvaluationContext());
		/// <summary>
		/// Per-call state: Visiting holds variant IDs on the current recursion path, Assessments
		/// memoizes finished results by variant ID, and Cases caches each run's planned cases so
		/// the query runs once per run.
		/// </summary>
		sealed class EvaluationContext{
			public HashSet<int> Visiting{get;}=new();
			public Dictionary<int,TestPrerequisiteAssessment> Assessments{get;}=new();
			public Dictionary<int,PlannedTestCase[]> Cases{get;}=new();
		}
		static TestPrerequisiteAssessment Evaluate(PlannedTestCaseVariant variant,EvaluationContext context){
			if(context.Assessments.TryGetValue(variant.ID,out var cached))
				return cached;
			var assessment=new TestPrerequisiteAssessment();
			var planned=variant.PlannedTestCase;
			// Cases outside a run enforce nothing; this early result is not memoized.
			if(planned==null||planned.TestRunID<=0)
				return assessment;
			// Hint rules are dropped, so a case with only hints needs no database work.
			var rules=GetSnapshot(planned).ToArray().Where(r=>r.Rule!=TestCaseDependencyRule.Hint).ToArray();
			if(rules.Length==0)
				return assessment;
			// A failed Add means the chain looped back to this variant, which is reported as a
			// RequireSuccess blocker. This return sits outside the try, so the outer frame keeps
			// its Visiting entry.
			if(!context.Visiting.Add(variant.ID)){
				assessment.Blockers=[new TestPrerequisiteBlocker(planned.TestCaseID,planned.ID,planned.Title,
					TestCaseDependencyRule.RequireSuccess,Text("Cycle"))];
				assessment.Message=Text("Cycle");
				return assessment;
			}
			try{
				var blockers=new List<TestPrerequisiteBlocker>();
				var keys=new List<string>();
				if(!context.Cases.TryGetValue(planned.TestRunID,out var cases)){
					cases=planned.Project.TestRunManager.GetPlannedTestCases($"SELECT * FROM [RunnableTestCases] WHERE [TestRunID]={planned.TestRunID}").ToArray();
					context.Cases[planned.TestRunID]=cases;
				}
				// A rule holds only if the run has at least one planned case for the required test
				// case, each such case has variants, and every variant passes.
				foreach(var rule in rules){
					var prior=cases.Where(c=>c.TestCaseID==rule.TestCaseID).OrderBy(c=>c.ID).ToArray();
					var satisfied=prior.Length>0;
					foreach(var candidate in prior){
						var variants=candidate.Project.TestRunManager.LoadArrayFromTable<PlannedTestCaseVariant>(
							candidate.Project.DataQuerier.ExecuteTable($"SELECT * FROM [RunnableTestCaseVariants] WHERE [RunnableTestCaseID]={candidate.ID} ORDER BY [ID]"))??Array.Empty<PlannedTestCaseVariant>();
						satisfied&=variants.Length>0;
						foreach(var prior2 in variants){
							// Evidence is read again after the checks; any difference means the
							// prior execution changed meanwhile, and the rule counts as
							// unsatisfied.
							var priorEvidence=GetExecutionEvidence(prior2);
							var result=GetLiveResult(prior2);
							var priorAssessment=Evaluate(prior2,context);
							// A missing or empty result leaves hasActualResult false, so only Hint
							// could pass, and result ID 0 gives mode None.
							var hasActualResult=result!=null&&!result.IsEmptyResult;
							// The prior variant must itself be unblocked and not need a recheck,
							// so a blocker propagates down the chain.
							satisfied&=Satisfies(rule.Rule,GetLiveMode(prior2.Project,result?.TestResultID??0),hasActualResult)&&!priorAssessment.IsBlocked&&!priorAssessment.NeedsRecheck;
							// Quick cases need at least one detail per planned quick row, and each
							// detail's own result mode must satisfy the rule. Example: three quick
							// rows with two details fail.
							if(candidate.IsQuick){
								var details=result==null
									?Array.Empty<PlannedTestCaseResultItemDetail>()
									:prior2.Project.TestRunManager.LoadArrayFromTable<PlannedTestCaseResultItemDetail>(
										prior2.Project.DataQuerier.ExecuteTable($"SELECT * FROM [RunnableTestCaseResultItemDetails] WHERE [RunnableTestCaseResultItemID]={result.ID}"))??Array.Empty<PlannedTestCaseResultItemDetail>();
								satisfied&=details.Length>=prior2.PlannedQuickRows.Count&&
									details.All(detail=>Satisfies(rule.Rule,GetLiveMode(prior2.Project,detail.TestResultID)));
							}
							var finalEvidence=GetExecutionEvidence(prior2);
							satisfied&=string.Equals(priorEvidence,finalEvidence,StringComparison.Ordinal);
							// Keys pair each variant ID with its evidence in traversal order,
							// feeding the hash below.
							keys.Add(prior2.ID+":"+priorEvidence);
						}
					}
					// Uses the "Missing" text when the run has no planned case for the rule,
					// otherwise "Blocked"; the blocker points at the first candidate's ID or 0.
					if(!satisfied)
						blockers.Add(new(rule.TestCaseID,prior.FirstOrDefault()?.ID??0,rule.Title,rule.Rule,
							string.Format(CultureInfo.CurrentCulture,Text(prior.Length==0?"Missing":"Blocked"),rule.Title,GetRuleDisplayName(rule.Rule))));
				}
				// The uppercase hex SHA-256 changes whenever any prior variant's evidence or the
				// set of variants changes.
				assessment.Evidence=Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|",keys))));
				assessment.Blockers=blockers;
				var result2=GetLiveResult(variant);
				// Saved evidence is compared only when this variant's latest result counts as
				// executed; a block or an evidence change then requires a recheck.
				if(GetLiveMode(variant.Project,result2?.TestResultID??0) is TestResultMode.Success or TestResultMode.SuccessWithAmendments or TestResultMode.FailureWithProblems){
					var saved=GetSavedEvidence(result2);
					assessment.NeedsRecheck=assessment.IsBlocked||!string.Equals(saved,assessment.Evidence,StringComparison.Ordinal);
				}
				assessment.Message=string.Join(Environment.NewLine,blockers.Select(b=>b.Message)
					.Concat(assessment.NeedsRecheck?new[]{Text("Recheck")}:Array.Empty<string>()));
				// Only fully evaluated assessments are memoized.
				context.Assessments[variant.ID]=assessment;
				return assessment;
			}
			finally{context.Visiting.Remove(variant.ID);}
		}
		/// <summary>
		/// A null snapshot means no rules. A null array, a null element or a non-positive
		/// TestCaseID counts as malformed, and every JSON error is wrapped in a
		/// TestPrerequisiteException naming the planned case ID.
		/// </summary>
		public static IReadOnlyList<TestPrerequisiteRuleSnapshot> GetSnapshot(PlannedTestCase planned){
			if(planned.PrerequisiteSnapshot==null)
				return Array.Empty<TestPrerequisiteRuleSnapshot>();
			try{
				var snapshot=JsonConvert.DeserializeObject<TestPrerequisiteRuleSnapshot[]>(planned.PrerequisiteSnapshot);
				if(snapshot==null||snapshot.Any(rule=>rule==null||rule.TestCaseID<=0))
					throw new JsonSerializationException("Invalid prerequisite snapshot structure.");
				return snapshot;
			}
			catch(JsonException exception)
			{
				throw new TestPrerequisiteException(
					string.Format(CultureInfo.CurrentCulture,Text("InvalidSnapshot"),planned.ID),exception);
			}
		}
		/// <summary>
		/// Without a snapshot the live dependency rules are shown, but inside a run they appear as
		/// Hint because only the snapshot is enforced there.
		/// </summary>
		public static IReadOnlyList<TestPrerequisiteRuleSnapshot> GetDisplayRules(PlannedTestCase planned)=>
			planned.PrerequisiteSnapshot!=null?GetSnapshot(planned):
			planned.TestCase?.DependentTestCases.Select(item=>new TestPrerequisiteRuleSnapshot(
				item.DependsOnTestCaseID,
				item.DependsOnTestCase?.Title??item.DependsOnTestCaseID.ToString(CultureInfo.InvariantCulture),
				planned.TestRunID>0?TestCaseDependencyRule.Hint:item.Rule)).ToArray()??
			Array.Empty<TestPrerequisiteRuleSnapshot>();
		/// <summary>
		/// Inside a run, scans every planned case of the run for rules targeting this test case and
		/// reports the source case; outside, it uses the test case's reverse links.
		/// </summary>
		public static IReadOnlyList<TestPrerequisiteRuleSnapshot> GetReverseDisplayRules(PlannedTestCase planned)=>
			planned.TestRunID>0
				?TestRunManager.GetAllPlannedTestCasesDeepFlat(planned.TestRun).SelectMany(source=>
					GetDisplayRules(source).Where(rule=>rule.TestCaseID==planned.TestCaseID)
					.Select(rule=>new TestPrerequisiteRuleSnapshot(source.TestCaseID,source.Title,rule.Rule))).ToArray()
				:planned.TestCase?.DependOnThisTestCase.Select(item=>new TestPrerequisiteRuleSnapshot(
						item.TestCaseID,
						item.TestCase?.Title??item.TestCaseID.ToString(CultureInfo.InvariantCulture),
						item.Rule)).ToArray()??Array.Empty<TestPrerequisiteRuleSnapshot>();
		/// <summary>
		/// Evaluates a case with no stored variant by wrapping it in a variant newly created by the
		/// manager.
		/// </summary>
		public static TestPrerequisiteAssessment Evaluate(PlannedTestCase plannedCase)
		{
			var variant=plannedCase.Project.TestRunManager.CreateNewPlannedTestCaseVariant();
			variant.PlannedTestCase=plannedCase;
			return Evaluate(variant);
		}
		/// <summary>
		/// Prefers the item's variant. For a case-level item that has an ID, evidence and a
		/// recorded result or description, its saved evidence is compared with the fresh hash.
		/// </summary>
		public static TestPrerequisiteAssessment Evaluate(PlannedTestCaseResultItem item)
		{
			if(item.PlannedTestCaseVariant!=null)
				return Evaluate(item.PlannedTestCaseVariant);
			if(item.PlannedTestCase==null)
				return new();
			var assessment=Evaluate(item.PlannedTestCase);
			if(item.ID>0&&!string.IsNullOrEmpty(assessment.Evidence)&&
				(GetLiveMode(item.Project,item.TestResultID)!=TestResultMode.None||!string.IsNullOrEmpty(item.DescriptionRaw)||!string.IsNullOrEmpty(item.Description))){
				assessment.NeedsRecheck=assessment.IsBlocked||GetSavedEvidence(item)!=assessment.Evidence;
				if(assessment.NeedsRecheck)
					assessment.Message=string.Join(Environment.NewLine,new[]{assessment.Message,Text("Recheck")}).Trim();
			}
			return assessment;
		}
		/// <summary>
		/// Raising ExecutionRevision on every result item of the variant changes its evidence
		/// string, so dependants whose saved evidence included it need a recheck.
		/// </summary>
		internal static void RecordExecutionDeletion(PlannedTestCaseVariant variant)
		{
			if(variant?.PlannedTestCase?.TestRunID is not>0)
				return;
			variant.Project.DataQuerier.ExecuteNonQuery(
				$"UPDATE [RunnableTestCaseResultItems] SET [ExecutionRevision]=COALESCE([ExecutionRevision],0)+1 "+
				$"WHERE [RunnableTestCaseVariantID]={variant.ID}",
				new DataCacheInformation("RunnableTestCaseResultItems"));
		}
		/// <summary>
		/// Depth counter rather than a flag, so nested restores work; AsyncLocal keeps it per async
		/// flow.
		/// </summary>
		internal static bool IsRestoringEvidence=>RestoreDepth.Value>0;
		public static void RestoreResultEvidence(Action restore)
		{
			RestoreDepth.Value++;
			try{
				restore();
			}
			finally{
				// Runs in finally, so a throwing callback still leaves restore mode.
				RestoreDepth.Value--;
			}
		}
		/// <summary>
		/// Called before values are written to row. Outside a run, or when no value actually
		/// changes, nothing happens; otherwise the revision rises, history copies and restores are
		/// only marked, and meaningful writes are checked against prerequisites.
		/// </summary>
		internal static void ValidateWrite(PlannedTestCaseVariant variant,DataRow row,IDictionary<string,object> values,bool meaningful,
			bool historyCopy=false,PlannedTestCase plannedCase=null)
		{
			var planned=plannedCase??variant?.PlannedTestCase;
			if(planned?.TestRunID is not>0||!values.Any(pair=>!Equivalent(row[pair.Key],pair.Value)))
				return;
			row["ExecutionRevision"]=DBHelper.ReadFieldInteger(row["ExecutionRevision"])+1;
			if(historyCopy&&row.RowState==DataRowState.Added)
			{
				if(row.Table.Columns.Contains("PrerequisiteEvidence"))
					row["PrerequisiteEvidence"]="copied";
				return;
			}
			// A write is also meaningful when a text field receives new, non-empty content.
			meaningful|=values.Any(pair=>pair.Key is "Description" or "DescriptionRaw" or "ResultsObtainedDescription"
				or "ResultNotesDescription" or "Value" or "ValueRaw"&&
				!string.IsNullOrEmpty(Convert.ToString(pair.Value,CultureInfo.InvariantCulture))&&
				!Equivalent(row[pair.Key],pair.Value));
			if(RestoreDepth.Value>0)
			{
				if(row.Table.Columns.Contains("PrerequisiteEvidence"))
					row["PrerequisiteEvidence"]="restored";
				return;
			}
			if(!meaningful)
				return;
			TestPrerequisiteAssessment assessment;
			// Case-level write: existing rows compare their stored evidence with the fresh hash.
			if(variant==null)
			{
				if(plannedCase==null)
					return;
				assessment=Evaluate(plannedCase);
				if(row.RowState!=DataRowState.Added&&row.Table.Columns.Contains("PrerequisiteEvidence"))
					assessment.NeedsRecheck=Convert.ToString(row["PrerequisiteEvidence"],CultureInfo.InvariantCulture)!=assessment.Evidence;
			}
			else
			{
				// A variant belonging to another planned case cannot carry a write for a case with
				// enforced rules.
				if(plannedCase!=null&&variant.PlannedTestCaseID!=plannedCase.ID&&
					GetSnapshot(plannedCase).Any(rule=>rule.Rule is not TestCaseDependencyRule.Hint))
					throw new TestPrerequisiteException(Text("MissingVariant"));
				assessment=Evaluate(variant);
			}
			if(assessment.IsBlocked)
				throw new TestPrerequisiteException(assessment.Message);
			// Writes that change the result or its dates restamp the evidence even when a recheck
			// is pending.
			var setsVisibleResult=values.Any(pair=>
				pair.Key is "TestResultID" or "DateStarted" or "DateFinished"&&
				!Equivalent(row[pair.Key],pair.Value));
			if((!assessment.NeedsRecheck||setsVisibleResult)&&row.Table.Columns.Contains("PrerequisiteEvidence"))
				row["PrerequisiteEvidence"]=assessment.Evidence;
		}
		/// <summary>
		/// Null and DBNull equal the empty string, and other values match through Equals or their
		/// invariant text, so 5 and "5" are equivalent.
		/// </summary>
		static bool Equivalent(object left,object right)
		{
			if(left is DBNull||left==null)left=string.Empty;
			if(right is DBNull||right==null)right=string.Empty;
			if(left is DateTime leftDate&&right is DateTime rightDate)return leftDate==rightDate;
			return Equals(left,right)||Convert.ToString(left,CultureInfo.InvariantCulture)==Convert.ToString(right,CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// The latest item is the one with the highest ID; unsaved variants give null.
		/// </summary>
		static PlannedTestCaseResultItem GetLiveResult(PlannedTestCaseVariant variant)=>
			variant.ID>0?variant.Project.TestRunManager.LoadObjectFromRow<PlannedTestCaseResultItem>(
				variant.Project.DataQuerier.ExecuteRow($"SELECT TOP 1 * FROM [RunnableTestCaseResultItems] WHERE [RunnableTestCaseVariantID]={variant.ID} ORDER BY [ID] DESC")):null;
		/// <summary>
		/// A zero or negative ID yields None without a query.
		/// </summary>
		static TestResultMode GetLiveMode(Projects.Project project,int resultID)=>
			resultID>0?(TestResultMode)DBHelper.ReadFieldInteger(project.DataQuerier.ExecuteValue($"SELECT [Mode] FROM [TestResults] WHERE [ID]={resultID}")):
				TestResultMode.None;
		static string GetSavedEvidence(PlannedTestCaseResultItem result)=>
			DBHelper.ReadFieldString(result.Project.DataQuerier.ExecuteValue($"SELECT [PrerequisiteEvidence] FROM [RunnableTestCaseResultItems] WHERE [ID]={result.ID}"));
		/// <summary>
		/// Collects the variant's result-item and detail rows with their revisions and result IDs,
		/// plus the detail cells, into one comparable string.
		/// </summary>
		static string GetExecutionEvidence(PlannedTestCaseVariant variant)
		{
			var project=variant.Project;
			var cells=project.DataQuerier.ExecuteTable(
				"SELECT c.[ID], c.[ExecutionRevision] FROM [RunnableTestCaseResultItemDetailCells] c "+
				"INNER JOIN [RunnableTestCaseResultItemDetails] d ON d.[ID]=c.[RunnableTestCaseResultItemDetailID] "+
				$"WHERE d.[RunnableTestCaseVariantID]={variant.ID} ORDER BY c.[ID]");
			return TestPrerequisiteExecutionEvidence.Format(
				table=>from DataRow row in project.DataQuerier.ExecuteTable($"SELECT [ID], [ExecutionRevision], [TestResultID] FROM [{table}] WHERE [RunnableTestCaseVariantID]={variant.ID} ORDER BY [ID]").Rows select row,
				cells.Rows.Cast<DataRow>(),
				id=>GetLiveMode(project,id));
		}
		static readonly System.Resources.ResourceManager Messages=new(
			typeof(TestPrerequisiteEvaluator).Namespace+".TestPrerequisiteResources",
			typeof(TestPrerequisiteEvaluator).Assembly);
		static readonly AsyncLocal<int> RestoreDepth=new();
	}
internal static class TestPrerequisiteExecutionEvidence{
	/// <summary>
	/// Output is one part per table, then the cells, joined by ";". Example: item 7 at revision 2
	/// with result 4 in mode Success gives "RunnableTestCaseResultItems:7:2:4:Success". Sorting by
	/// ID makes the text independent of row order.
	/// </summary>
	internal static string Format(Func<string,IEnumerable<DataRow>> results,IEnumerable<DataRow> cells,Func<int,TestResultMode> getMode){
		var parts=new List<string>();
		foreach(var table in new[]{"RunnableTestCaseResultItems","RunnableTestCaseResultItemDetails"}){
			parts.Add(table+":"+string.Join(",",results(table)
				.OrderBy(r=>Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(r["ID"]))
				.Select(r=>r["ID"]+":"+r["ExecutionRevision"]+":"+r["TestResultID"]+":"+getMode(Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(r["TestResultID"])))));
		}
		parts.Add(string.Join(",",cells.OrderBy(r=>Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(r["ID"])).Select(r=>r["ID"]+":"+r["ExecutionRevision"])));
		return string.Join(";",parts);
	}
}
