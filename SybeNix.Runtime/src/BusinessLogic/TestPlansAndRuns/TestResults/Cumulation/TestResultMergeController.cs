/*
 * Merges test result cumulation infos two at a time into one result and gathers their related
 * result items. MergeTestResults is the two-item step: the cumulation extensions and
 * MergeTestEnvironmentTestResults fold over it, starting from the project's null test result.
 * MergeTestEnvironmentTestResults first collects the live results of every planned test case
 * across several test runs. Unless the project allows duplicates, it keeps one item per reference
 * ID before folding them. Each merge logs its inputs, its result and the branch label it took to
 * the "TestResCumu" logger.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation
{
	/// <summary>
	/// Provides methods for special merge operation in the cumulation process.
	/// </summary>
	public static class TestResultMergeController
	{
		/// <summary>
		/// The winner is chosen in order: an irrelevant add or the same mode keeps leading; a null
		/// side yields the other; the project's null result yields to the other; empty yields to
		/// Failure, otherwise to partial; Failure on either side wins; any other pair becomes
		/// partial. The returned instance's related list is changed in place, so inputs are not
		/// copied.
		/// </summary>
		internal static TestResultCumulationInfo MergeTestResults(Project project,
			TestResultCumulationInfo leadingResult, TestResultCumulationInfo resultToAdd,
			IsResultToAddRelevantForParent isResultToAddRelevantForParent, string context)
		{
			string leadingInfo = leadingResult?.Dump() ?? "NULL";
			string addInfo = resultToAdd?.Dump() ?? "NULL";

			TestResultCumulationInfo ret;
			string branch;
			// If resultToAdd is not relevant and leadingResult is null, ret is null even when
			// resultToAdd is not, because addRelated returns its null first argument.
			if (isResultToAddRelevantForParent == IsResultToAddRelevantForParent.No ||
				(leadingResult == null && resultToAdd == null) || (leadingResult != null && resultToAdd != null &&
				equalsMode(leadingResult.TestResult, resultToAdd.TestResult)))
			{
				//Branch 1: result to add doesn't count, or leading and result to add are both either same (including null, i.e. none).

				ret = addRelated(leadingResult, resultToAdd);
				branch = "B1";
			}
			else if (leadingResult == null)
			{
				ret = resultToAdd;
				branch = "B2";
			}
			else if (resultToAdd == null)
			{
				ret = leadingResult;
				branch = "B3";
			}
			else if (leadingResult.TestResult == TestResult.GetNull(project))
			{
				// The reference check matches the fold's seed, so the first real result replaces
				// it and takes over the seed's related items.
				ret = addRelated(resultToAdd, leadingResult);
				branch = "B3";
			}
			else if (leadingResult.TestResult == TestResult.GetEmpty(project))
			{
				if (resultToAdd.TestResult != null && resultToAdd.TestResult.Mode == TestResultMode.Failure)
				{
					ret = addRelated(resultToAdd, leadingResult);
					branch = "B4";
				}
				else
				{
					// Empty plus a non-failure result gives a new partial result that carries the
					// related items of both, resultToAdd's first.
					ret = addRelated(addRelated(getPartially(project), resultToAdd), leadingResult);
					branch = "B5";
				}
			}
			else if (leadingResult.TestResult != null && leadingResult.TestResult.Mode == TestResultMode.Failure)
			{
				ret = addRelated(leadingResult, resultToAdd);
				branch = "B6";
			}
			else if (resultToAdd.TestResult != null && resultToAdd.TestResult.Mode == TestResultMode.Failure)
			{
				ret = addRelated(resultToAdd, leadingResult);
				branch = "B7";
			}
			else
			{
				// Two different modes, neither of them Failure, are treated as partial success;
				// related items of resultToAdd are merged before those of leading.
				ret = addRelated(addRelated(getPartially(project), resultToAdd), leadingResult);
				branch = "B8";
			}

			string retInfo = ret?.Dump() ?? "NULL";
			Logger l = LogCentral.Current["TestResCumu"];
			l.Info($"[TestResCumu] Finished merging test results.");
			l.Info($"[TestResCumu]     Context = {context.TrimEnd('.')}.");
			l.Info($"[TestResCumu]     Leading = {leadingInfo}.");
			l.Info($"[TestResCumu]     Info to add = {addInfo}.");
			l.Info($"[TestResCumu]     Result = {retInfo}.");
			l.Info($"[TestResCumu]     Branch = {branch}.");

			return ret;
		}

		internal static TestResultCumulationInfo MergeTestEnvironmentTestResults(Project project,
			TestRunCollection testRuns, string context)
		{
			TestResultCumulationInfo ret;
			string branch;
			
			// No runs yields the empty result rather than null, so callers can tell "nothing run"
			// apart from the null seed.
			if (testRuns == null || testRuns.Count <= 0)
			{
				ret = TestResultCumulationInfo.Create(TestResult.GetEmpty(project));
				branch = "B1";
			}
			else if (testRuns.Count == 1)
			{
				//Calculate directly, not sorted and single loops to add and replace.
				ret = ((ITestResultAware)testRuns[0]).GetCumulatedTestResult(null);
				branch = "B2";
			}
			else
			{
				//Sort descending by ID
				//IL-00670001 2970(BTR0038) - Implement cumulation variant "All, allow n (n = 1... m) equal results"
				bool eq = project.Settings.TestRunCumulationMode == TestRunCumulationMode.AllAllowDuplicates;
				// With the highest ID first, the first item seen for a reference ID is normally
				// kept. A later, lower-ID run replaces it only when the kept one is null, empty or
				// Unknown.
				testRuns.Sort((x, y) => y.ID.CompareTo(x.ID));
				List<TestResultCumulationInfo> ris = new();
				foreach (var bt in testRuns)
				{
					var resultItems = bt.GetAllPlannedTestCaseResultItemsDeepFlat(new (), AddNotTestedOnesToo.No);
					foreach (var item in resultItems)
					{
						var rri = ((ITestResultAware)item).GetLiveCalculatedCumulatedTestResult(null);
						if (eq)
						{
							ris.Add(rri);
						}
						else
						{
							// When a matching item exists and holds a usable result, rri is
							// dropped.
							int index = ris.FindIndex(ri => ri.ReferenceID == rri.ReferenceID);
							if (index >= 0)
							{
								var existingItem = ris[index];
								if (existingItem.IsNullOrEmpty() || existingItem.TestResult.Mode == TestResultMode.Unknown)
								{
	                                var logger = LogCentral.Current["TestResCumu"];
									logger.Info($"[TestResCumu] Overwriting during preparation of merge:");
									logger.Info($"[TestResCumu]     Existing in list: {existingItem?.Dump() ?? "NULL"}");
									logger.Info($"[TestResCumu]     About to replace with: {rri?.Dump() ?? "NULL"}");
									ris[index] = rri;
								}
							}
							else
							{
								//No result with the same reference ID is in the list yet, so it is added.
								ris.Add(rri);
							}
						}
					}
				}
				
				// The fold is seeded with the null result, which MergeTestResults treats as
				// neutral.
				TestResultCumulationInfo result = TestResultCumulationInfo.Create(TestResult.GetNull(project));
				result = ris.Aggregate(result, (current, unit) => MergeTestResults(project, current, unit,
					IsResultToAddRelevantForParent.Yes, context));

				ret = result;
				branch = "B3";
			}
			
			string retInfo = ret?.Dump() ?? "NULL";
			Logger l = LogCentral.Current["TestResCumu"];
			l.Info($"[TestResCumu] Finished merging environment test results for {testRuns?.Count} test runs.");
			l.Info($"[TestResCumu]     Context = {context.TrimEnd('.')}.");
			l.Info($"[TestResCumu]     Result = {retInfo}.");
			l.Info($"[TestResCumu]     Branch = {branch}.");

			return ret;
		}

		private static bool equalsMode(TestResult one, TestResult two)
		{
			// A null on either side counts as not equal, so two null results fall through to the
			// later branches.
			return one != null && two != null && one.Mode == two.Mode;
		}

		private static TestResultCumulationInfo getPartially(Project project)
		{
			// When the project defines no partial result, one is generated through the result
			// manager.
			return TestResultCumulationInfo.Create(TestResult.GetPartially(project) ?? project.TestResultManager.AutoGeneratePartialResult());
		}

		/// <summary>
		/// If addTo is empty, it becomes the addFrom list itself, so later additions show up in
		/// both. Otherwise items are matched by reference ID.
		/// </summary>
		private static void addRelated(ref List<SimpleTestResultCumulationInfo> addTo,
			List<SimpleTestResultCumulationInfo> addFrom)
		{
			if (addTo == null)
				addTo = new();
			
			if (addFrom != null && addFrom.Count > 0)
			{
				if (addTo == null || addTo.Count <= 0)
				{
					addTo = addFrom;
				}
				else
				{
					foreach (var info in addFrom)
					{
						//Reference ID affects: Planned test case ID, test case variant ID
						var availableInfo = addTo.Find(x => x.ReferenceID == info.ReferenceID);
						if (availableInfo == null)
						{
							addTo.Add(info);
						}
						else if (info.CumulationRelevantDate > availableInfo.CumulationRelevantDate)
						{
							availableInfo.CopyFrom(info);
						}
					}
				}
			}
		}

		private static TestResultCumulationInfo addRelated(TestResultCumulationInfo result, TestResultCumulationInfo copyRelatedFrom)
		{
			// Here result is returned untouched, even if its own list is null.
			if (result == null || copyRelatedFrom?.RelatedResultItems == null || copyRelatedFrom.RelatedResultItems.Count <= 0)
				return result;
			
			// A local is used because a property cannot be passed by ref. It is written back
			// because the callee may replace the list.
			var l = result.RelatedResultItems;
			addRelated(ref l, copyRelatedFrom.RelatedResultItems);
			result.RelatedResultItems = l;
			
			return result;
		}
	}
}
