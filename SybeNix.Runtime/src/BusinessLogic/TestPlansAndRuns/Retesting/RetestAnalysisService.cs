/*
 * Validates retest selections and creates retest runs idempotently. ValidateSelection closes a
 * selection over required prerequisites and checks that the result has no cycle. CreateRun records
 * a pending RetestCreations row under the creation key and calls the caller's create delegate
 * inside an async-local context, where RegisterCreatedRun must be called. It then trims the run to
 * the selection, rechecks the comparison token, writes provenance and marks the creation
 * completed. On failure it deletes the run and the creation row. Repeating a call with the same
 * key returns the stored run.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaHtmlEditControl.Code.Html;

/// <summary>Analyzes, validates, creates, resumes, and explains retest runs.</summary>
public static partial class RetestAnalysisService
{
    private static readonly ResourceManager Messages = new(typeof(RetestAnalysisService).Namespace + ".RetestResources", typeof(RetestAnalysisService).Assembly);
    /// <summary>
    /// RetestCreations.Completed value for an archived creation. 0 is pending and 1 is completed.
    /// </summary>
    internal const int ArchivedCreation = 2;
    /// <summary>
    /// Holds the creation in progress for the current async flow, so RegisterCreatedRun finds it
    /// from inside the create delegate.
    /// </summary>
    private static readonly AsyncLocal<CreationContext> ActiveCreation = new();
    /// <summary>
    /// Evidence bound to result objects until their write. Weak keys let collected results drop
    /// their entries.
    /// </summary>
    private static readonly ConditionalWeakTable<DBObjectBase, EvidenceBinding> ExecutionBindings = new();

    private sealed class CreationContext(TestPlan plan, string key)
    {
        public TestPlan Plan { get; } = plan;
        public string Key { get; } = key;
        /// <summary>
        /// Stays 0 until RegisterCreatedRun sets it, and may be set once.
        /// </summary>
        public int RunID { get; set; }
    }

    private sealed record EvidenceBinding(RetestExecutionEvidence Evidence);

    /// <summary>Validates one required-prerequisite closure of checked retest candidates before run creation.</summary>
    public static RetestSelection ValidateSelection(RetestAnalysis analysis, IEnumerable<int> selectedTemplateVariantIDs)
    {
        // Duplicate template variant IDs among the candidates would make this dictionary throw.
        var all = analysis.Candidates.ToDictionary(c => c.TemplateVariantID);
        var selected = selectedTemplateVariantIDs.Distinct().ToHashSet();
        var originalSelection = selected.ToHashSet();
        var errors = new List<string>();
        // Empty or unknown selections add an error, but known IDs are still closed over, so all
        // errors are reported together.
        if (selected.Count == 0 || selected.Any(id => !all.ContainsKey(id)))
            errors.Add(Text("InvalidSelection"));

        // Prerequisites name test cases, so requiring a case pulls in every candidate variant of
        // that case.
        var byOrigin = analysis.Candidates.GroupBy(c => c.TestCaseID).ToDictionary(g => g.Key, g => g.ToArray());
        var queue = new Queue<int>(selected.Where(all.ContainsKey));
        var edges = new Dictionary<int, int[]>();
        while (queue.TryDequeue(out var id))
        {
            var candidate = all[id];
            var prerequisites = new List<int>();
            foreach (var origin in candidate.PrerequisiteCaseIDs)
            {
                // A prerequisite case with no candidate is reported with its ID and gets no edge.
                if (!byOrigin.TryGetValue(origin, out var available)) { errors.Add(Text("MissingPrerequisite") + " " + origin); continue; }
                foreach (var match in available)
                {
                    prerequisites.Add(match.TemplateVariantID);
                    // Newly added prerequisites are queued too, so the closure is transitive.
                    if (selected.Add(match.TemplateVariantID)) queue.Enqueue(match.TemplateVariantID);
                }
            }
            edges[id] = [.. prerequisites.Distinct()];
        }

        // Topological check counting each variant's prerequisites. For example, if A requires B
        // and B requires A, neither starts at zero, none get ordered, and a cycle is reported.
        var degree = edges.ToDictionary(p => p.Key, p => p.Value.Length);
        var outgoing = edges.SelectMany(p => p.Value.Select(prior => (prerequisite: prior, dependent: p.Key))).ToLookup(p => p.prerequisite, p => p.dependent);
        var ready = new Queue<int>(degree.Where(p => p.Value == 0).Select(p => p.Key));
        var ordered = 0;
        while (ready.TryDequeue(out var id))
        {
            ordered++;
            foreach (var dependent in outgoing[id])
                if (--degree[dependent] == 0) ready.Enqueue(dependent);
        }
        if (ordered != edges.Count) errors.Add(Text("Cycle"));

        // Required IDs are those added by the closure beyond the caller's own choice.
        return new RetestSelection { Candidates = [.. analysis.Candidates.Where(c => selected.Contains(c.TemplateVariantID))], Errors = [.. errors.Distinct()],
            RequiredTemplateVariantIDs = [.. selected.Except(originalSelection)] };
    }

    /// <summary>Creates a retest run for a validated selection, or returns the run already created for the same creation ID.</summary>
    public static TestRun CreateRun(RetestAnalysis analysis, IEnumerable<int> selectedTemplateVariantIDs, Guid creationID,
        Func<RetestSelection, TestRun> create, DashboardRetestAssignment? assignment = null)
    {
        // An empty creation ID cannot serve as an idempotency key.
        if (creationID == Guid.Empty) throw new RetestValidationException(Text("InvalidSelection"));
        var selection = ValidateSelection(analysis, selectedTemplateVariantIDs);
        if (!selection.IsValid) throw new RetestValidationException(string.Join(Environment.NewLine, selection.Errors));

        var project = analysis.Plan.Project;
        // The hash binds plan, reference, environment, sorted selection and comparison token, plus
        // any dashboard assignment. The same creation ID with different content is rejected by
        // FindExisting.
        var hash = RetestSnapshot.Hash(new
        {
            Plan = analysis.Plan.ID, Reference = analysis.ReferenceRun?.ID, Environment = analysis.TargetEnvironmentID,
            Selection = selection.TemplateVariantIDs.Order().ToArray(), analysis.ComparisonToken
        });
        if (assignment is not null) hash = RetestSnapshot.Hash(new { Selection = hash, Dashboard = assignment });
        var key = creationID.ToString("D");
        var parameters = project.DataQuerier.CreateParameterCollection(
            project.DataQuerier.CreateParameter("@Key", key),
            project.DataQuerier.CreateParameter("@Plan", analysis.Plan.ID),
            project.DataQuerier.CreateParameter("@Hash", hash));

        // Returns the completed run for this key. A pending creation or one without a run throws
        // CreationPending, and an archived one throws CreationArchived.
        TestRun? FindExisting()
        {
            var row = project.DataQuerier.ExecuteRow("SELECT * FROM [RetestCreations] WHERE [CreationKey]=@Key", parameters);
            if (row is null) return null;
            if (RetestSnapshot.Int(row, "TestPlanID") != analysis.Plan.ID || RetestSnapshot.Str(row, "SelectionHash") != hash)
                throw new RetestValidationException(Text("InvalidSelection"));
            var runID = RetestSnapshot.Int(row, "TestRunID");
            var completed = RetestSnapshot.Int(row, "Completed");
            if (completed == ArchivedCreation) throw new RetestValidationException(Text("CreationArchived"));
            if (completed != 1 || runID <= 0) throw new RetestValidationException(Text("CreationPending"));
            return project.TestRunManager.GetTestRunByID(runID);
        }

        // Re-analyzes with the preview's own parameters. The token covers every candidate, so it
        // does not depend on includeUnchangedReady.
        string CurrentToken() => Analyze(analysis.Plan, analysis.ReferenceRun, analysis.TargetTemplateVariantIDs,
            analysis.TargetEnvironmentID, default, analysis.User, analysis.Dashboard).ComparisonToken;

        var existing = FindExisting();
        if (existing is not null) return existing;
        // The first token check runs before the pending row is inserted, so a stale preview leaves
        // no record.
        if (CurrentToken() != analysis.ComparisonToken) throw new RetestValidationException(Text("PreviewChanged"));

        try
        {
            // The key is inserted with Completed 0 before the run exists, marking the creation as
            // pending.
            project.DataQuerier.ExecuteNonQuery(
                "INSERT INTO [RetestCreations] ([CreationKey],[TestPlanID],[SelectionHash],[Completed]) VALUES (@Key,@Plan,@Hash,0)",
                project.DataQuerier.CreateParameterCollection(
                    project.DataQuerier.CreateParameter("@Key", key),
                    project.DataQuerier.CreateParameter("@Plan", analysis.Plan.ID),
                    project.DataQuerier.CreateParameter("@Hash", hash)));
        }
        catch (Exception)
        {
            // If the insert fails because a concurrent call already holds the key, its result is
            // returned. Otherwise the insert error is rethrown.
            var concurrent = FindExisting();
            if (concurrent is not null) return concurrent;
            throw;
        }

        // The outer context is restored in finally, so nested creations do not lose it.
        var previous = ActiveCreation.Value;
        var context = new CreationContext(analysis.Plan, key);
        ActiveCreation.Value = context;
        try
        {
            var run = create(selection);
            // The delegate must have registered exactly the run it returns.
            if (context.RunID != run.ID) throw new InvalidOperationException(Text("UnregisteredCreation"));
            // The environment is checked only when the analysis names a positive target
            // environment.
            if (run.ID <= 0 || !ReferenceEquals(run.Project, project) || run.TestPlanID != analysis.Plan.ID
                || analysis.TargetEnvironmentID > 0 && run.TestEnvironmentID != analysis.TargetEnvironmentID)
                throw new InvalidOperationException(Text("InvalidContext"));

            TrimRun(run, selection);
            // A second token check after trimming catches changes made while the run was being
            // built, which rolls the run back.
            if (CurrentToken() != analysis.ComparisonToken) throw new RetestValidationException(Text("PreviewChanged"));

            // Variants added by the prerequisite closure also carry the RequiredPrerequisite
            // reason in the provenance.
            var provenance = JsonConvert.SerializeObject(new
            {
                SchemaVersion = 1, ReferenceRunID = analysis.ReferenceRun?.ID, analysis.ComparisonToken, CreationID = creationID,
                Dashboard = assignment, CreatedUtc = DateTime.UtcNow,
                Selection = selection.Candidates.Select(c => new
                {
                    c.PlannedTestCaseID, c.TemplateVariantID, c.ReferenceVariantID, c.ReferenceResultID,
                    c.SourceFailed, c.SourceBlocked, c.SourceUntested,
                    Reasons = c.Reasons.Concat(selection.RequiredTemplateVariantIDs.Contains(c.TemplateVariantID)
                        ? new[] { RetestReason.RequiredPrerequisite } : Array.Empty<RetestReason>()).Distinct(),
                    c.ChangedRequirementIDs, c.ChangedPredecessorCaseIDs, c.TemplateDiffersFromLibrary
                })
            });
            // Provenance is written before the creation is marked completed, because replay only
            // accepts completed creations that have provenance.
            project.DataQuerier.ExecuteNonQuery("INSERT INTO [RetestRunProvenance] ([TestRunID],[Provenance]) VALUES (@Run,@Provenance)",
                project.DataQuerier.CreateParameterCollection(
                    project.DataQuerier.CreateParameter("@Provenance", provenance),
                    project.DataQuerier.CreateParameter("@Run", run.ID)),
                new DataCacheInformation("TestRuns"));
            project.DataQuerier.ExecuteNonQuery("UPDATE [RetestCreations] SET [TestRunID]=@Run,[Completed]=1 WHERE [CreationKey]=@Key",
                project.DataQuerier.CreateParameterCollection(
                    project.DataQuerier.CreateParameter("@Run", run.ID),
                    project.DataQuerier.CreateParameter("@Key", key)));
            return run;
        }
        catch (Exception ex)
        {
            try
            {
                // Rollback deletes the registered run and the pending creation row. If rollback
                // itself fails, both errors are thrown together.
                var created = context.RunID > 0 ? project.TestRunManager.GetTestRunByID(context.RunID) : null;
                if (created is not null && created.ID > 0) created.Delete();
                project.DataQuerier.ExecuteNonQuery("DELETE FROM [RetestCreations] WHERE [CreationKey]=@Key", parameters);
            }
            catch (Exception rollback)
            {
                LogCentral.Current.LogError("Retest creation rollback failed; the pending request remains available for recovery.", rollback);
                throw new AggregateException(Text("RollbackFailed"), ex, rollback);
            }
            throw;
        }
        finally
        {
            ActiveCreation.Value = previous;
        }
    }

    /// <summary>Removes all planned cases, variants, and empty units of a new run that are not part of the selection.</summary>
    private static void TrimRun(TestRun run, RetestSelection selection)
    {
        var wantedByCase = selection.Candidates.GroupBy(c => c.PlannedTestCaseID)
            .ToDictionary(g => g.Key, g => g.Select(c => c.TemplateVariantID).ToHashSet());
        var plannedCases = run.Project.TestRunManager.GetPlannedTestCases($"SELECT * FROM [RunnableTestCases] WHERE [TestRunID]={run.ID}").ToArray();
        var found = new HashSet<(int, int)>();
        foreach (var plannedCase in plannedCases)
        {
            // Cases are matched by their template case ID. A case with no selected variant is
            // deleted whole.
            if (!wantedByCase.TryGetValue(plannedCase.OriginTemplateCaseID, out var wanted))
            {
                plannedCase.Delete();
                continue;
            }

            var variants = plannedCase.Variants.ToArray();
            // The primary is the variant flagged primary, or else the first one.
            var primary = variants.FirstOrDefault(variant => variant.IsPrimary) ?? variants.FirstOrDefault();
            // Kept variants that inherit texts from a removed primary variant get their own copies.
            if (primary is not null && !wanted.Contains(primary.OriginTemplateVariantID))
                foreach (var kept in variants.Where(variant => wanted.Contains(variant.OriginTemplateVariantID)))
                    MaterializeInheritedTexts(kept, primary);

            foreach (var variant in variants)
            {
                if (!wanted.Contains(variant.OriginTemplateVariantID))
                {
                    variant.Delete();
                    continue;
                }
                var result = variant.ResultItem;
                // A freshly created run must not carry results on kept variants.
                if (result is not null && !result.IsEmptyResult) throw new InvalidOperationException(Text("UnexpectedResult"));
                found.Add((plannedCase.OriginTemplateCaseID, variant.OriginTemplateVariantID));
            }
        }
        // Every selected candidate must have been found in the new run, or the run does not match
        // the selection.
        if (selection.Candidates.Any(c => !found.Contains((c.PlannedTestCaseID, c.TemplateVariantID))))
            throw new RetestValidationException(Text("InvalidSelection"));

        // Units without children are deleted, walking the flat list from its end.
        foreach (var unit in run.GetAllPlannedTestUnitsDeepFlat().AsEnumerable().Reverse())
            if (!unit.HasChildren) unit.Delete();
    }

    private static void MaterializeInheritedTexts(PlannedTestCaseVariant variant, PlannedTestCaseVariant primary)
    {
        // An HTML-empty own text falls back to the primary's text. Otherwise the variant keeps its
        // own.
        string? Effective(string? value, string? inherited) => SybeNixHtmlHelper.IsHtmlEmpty(value) ? inherited : value;

        var prerequisites = Effective(variant.GetTestCasePrerequisitesDescription(ImageExpandMode.MakeNothing), primary.GetTestCasePrerequisitesDescription(ImageExpandMode.MakeNothing));
        var prerequisitesRaw = Effective(variant.GetTestCasePrerequisitesDescriptionRaw(ImageExpandMode.MakeNothing), primary.GetTestCasePrerequisitesDescriptionRaw(ImageExpandMode.MakeNothing));
        var steps = Effective(variant.GetTestCaseTestStepsDescription(ImageExpandMode.MakeNothing), primary.GetTestCaseTestStepsDescription(ImageExpandMode.MakeNothing));
        var stepsRaw = Effective(variant.GetTestCaseTestStepsDescriptionRaw(ImageExpandMode.MakeNothing), primary.GetTestCaseTestStepsDescriptionRaw(ImageExpandMode.MakeNothing));
        var expected = Effective(variant.GetTestCaseExpectedResultsDescription(ImageExpandMode.MakeNothing), primary.GetTestCaseExpectedResultsDescription(ImageExpandMode.MakeNothing));
        var expectedRaw = Effective(variant.GetTestCaseExpectedResultsDescriptionRaw(ImageExpandMode.MakeNothing), primary.GetTestCaseExpectedResultsDescriptionRaw(ImageExpandMode.MakeNothing));

        variant.TestCasePrerequisitesDescriptionRaw = prerequisitesRaw;
        variant.TestCasePrerequisitesDescription = prerequisites;
        variant.TestCaseTestStepsDescriptionRaw = stepsRaw;
        variant.TestCaseTestStepsDescription = steps;
        variant.TestCaseExpectedResultsDescriptionRaw = expectedRaw;
        variant.TestCaseExpectedResultsDescription = expected;
        variant.Store(null);
    }

    /// <summary>Returns the stored provenance for a persisted retest run.</summary>
    public static string GetRunProvenance(TestRun run)
        => Convert.ToString(run.Project.DataQuerier.ExecuteValue(
            $"SELECT [Provenance] FROM [RetestRunProvenance] WHERE [TestRunID]={run.ID}"))!;

    /// <summary>Registers the run created inside an open retest transaction before planned units are deleted or populated.</summary>
    public static void RegisterCreatedRun(TestRun run)
    {
        // Requires an active creation. The run must belong to its plan and project, and only one
        // run may be registered.
        var current = ActiveCreation.Value ?? throw new InvalidOperationException(Text("InvalidContext"));
        if (run.ID <= 0 || !ReferenceEquals(run.Project, current.Plan.Project)
            || run.TestPlanID != current.Plan.ID || current.RunID != 0) throw new InvalidOperationException(Text("InvalidContext"));
        current.RunID = run.ID;
        // The run ID is stored while Completed stays 0, so a pending creation shows which run it
        // produced.
        run.Project.DataQuerier.ExecuteNonQuery("UPDATE [RetestCreations] SET [TestRunID]=@Run WHERE [CreationKey]=@Key",
            run.Project.DataQuerier.CreateParameterCollection(
                run.Project.DataQuerier.CreateParameter("@Run", run.ID),
                run.Project.DataQuerier.CreateParameter("@Key", current.Key)));
    }

    /// <summary>Provides localized reason text for user interfaces.</summary>
    public static string GetReasonText(RetestReason reason) => Text(reason.ToString());
    /// <summary>
    /// A missing resource falls back to the key itself, in the current UI culture.
    /// </summary>
    internal static string Text(string key) => Messages.GetString(key, CultureInfo.CurrentUICulture) ?? key;

}
