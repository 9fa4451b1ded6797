/*
 * Creates a retest run for one requirement's failed coverage cells in a release, with no preview
 * step. Create reads the user's coverage matrix row and keeps the visible retest gaps that are
 * neither fully stale nor tied to a historical plan. It then walks their runs newest first. Each
 * run must pass plan, visibility, environment and candidate checks, and its analysis candidates
 * are matched to the gaps' planned variants by fingerprint. The first non-empty match goes to
 * RetestAnalysisService.CreateRun, whose callback prepares and executes a create-only run.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Creates at once the retest run that the coverage page plans for a requirement's failed cells
/// (the same choice as TestRunController.PlanRetest, without the preview).
/// </summary>
public static class CoverageRetestService
{
    /// <summary>
    /// Null when the requirement is not in the user's coverage matrix of the release; a requirement
    /// without a retestable gap throws.
    /// </summary>
    public static TestRun? Create(Project project, User user, Guid releaseId, int requirementId, int? sourceRunId)
    {
        // The All filter keeps every row of the release in view; a null matrix and a missing row
        // both give null.
        var row = new CoverageMatrixService().Read(project, user, releaseId, CoverageFilter.All, default, false)?
            .Rows.FirstOrDefault(item => item.RequirementId == requirementId);
        if (row == null)
            return null;
        // This full list is kept because released variants below are matched against gaps from
        // every run, not only the run being tried.
        var gaps = row.TestCases.SelectMany(item => item.Cells).Where(cell => cell.IsVisibleRetestGap
            && !cell.IsFullStaleException
            && cell.HistoricalTestPlanId == null).ToArray();
        var service = new TestRunCreationService();
        // Newest run first; each run is tried once, and the first one that yields variants wins.
        foreach (var gap in gaps
            .Where(item => item.RunId.HasValue && item.PlanId.HasValue && (!sourceRunId.HasValue || item.RunId == sourceRunId))
            .OrderByDescending(item => item.ExecutionFinishedUtc)
            .ThenByDescending(item => item.RunId)
            .DistinctBy(item => item.RunId))
        {
            // A plan the user cannot resolve skips the run; the source run must also belong to
            // that plan and be visible to the user.
            var plan = service.ResolvePlan(project, user, gap.PlanId!.Value);
            var source = plan == null ? null : project.TestRunManager.GetTestRunByID(gap.RunId!.Value);
            if (source == null || source.TestPlanID != plan!.ID || !new TestRunTreeController(project, user).CanViewTestRun(source))
                continue;
            // The new run reuses the source run's environment in the plan's own spelling, and only
            // while the plan still allows it.
            var environment = service.GetAllowedEnvironmentNames(plan).FirstOrDefault(name => string.Equals(name, source.TestEnvironment?.Name, StringComparison.OrdinalIgnoreCase));
            if (environment == null)
                continue;
            var analysis = RetestAnalysisService.Analyze(plan, source, targetEnvironmentID: source.TestEnvironmentID, user: user);
            if (!CanViewCandidates(project, user, analysis))
                continue;
            // Released variants come from gap cells of the same environment and plan, possibly
            // from other runs; variant IDs that no longer resolve are dropped.
            var released = gaps.Where(item => item.EnvironmentId == gap.EnvironmentId && item.PlanId == plan.ID && item.PlannedVariantId != null)
                .Select(item => project.TestRunManager.GetPlannedTestCaseVariantByID(item.PlannedVariantId!.Value))
                .Where(item => item != null)
                .ToArray();
            // Keeps candidates that may get a retest and whose fingerprint matches a released
            // variant, as distinct planned run IDs; an empty result moves on to the next run.
            var variants = analysis.Candidates.Where(item => item.CanCreateRetest && released.Any(value => PlannedTestCaseVariantCollection.SameFingerprint(value, item.Fingerprint))).Select(item => item.PlannedRun.ID).Distinct().ToArray();
            if (variants.Length == 0)
                continue;
            // The callback creates the run itself; a failed creation throws, naming the
            // one-active-run conflict when that is the result code.
            return RetestAnalysisService.CreateRun(analysis, variants, Guid.NewGuid(), _ =>
            {
                var preparation = service.Prepare(project, user, new TestRunCreationRequest(
                    plan.ID, project.Settings.GetNewTestRunDefaultName(plan, user), environment,
                    TestRunCreationSelectionMode.All, [], TestRunCreationSelectionMode.All, [],
                    TestRunCreationExecutionMode.CreateOnly));
                var result = service.Execute(project, user, preparation, RetestAnalysisService.RegisterCreatedRun);
                return result.TestRun ?? throw new RetestValidationException(result.Code == TestRunCreationCode.ActiveRunConflict
                    ? Resources.TestRunRes.OnlyOneActiveTestRunAllowed : RetestLocalization.Invalid);
            });
        }
        // Reached when there are no gaps or no run passes every check, so both cases fail with the
        // same message.
        throw new RetestValidationException(CoverageLocalization.Get("NoPlanningTargets"));
    }

    /// <summary>
    /// Every candidate must be a template case of the plan that the user can view.
    /// </summary>
    private static bool CanViewCandidates(Project project, User user, RetestAnalysis analysis)
    {
        var cases = new PlannedTestCaseTreeController(project, user);
        // Template cases are the plan's planned test cases not attached to any run (TestRunID 0 or
        // null), keyed by ID.
        var template = project.TestRunManager.GetPlannedTestCases(
            $"SELECT * FROM [RunnableTestCases] WHERE [TestPlanID]={analysis.Plan.ID} AND ([TestRunID]=0 OR [TestRunID] IS NULL)")
            .ToDictionary(item => item.ID);
        // A candidate missing from the templates fails the whole check; an empty candidate list
        // passes, since All is true on no items.
        return analysis.Candidates.Select(candidate => candidate.PlannedTestCaseID).Distinct()
            .All(id => template.TryGetValue(id, out var item) && cases.CanViewPlannedTestCase(item));
    }
}
