/*
 * Builds retest runs from an existing test run on a dashboard, either as a preview or as a newly
 * created run. Preview and Create both go through Select. Select resolves the source run, may pin
 * the work to a release report's untested gaps, fixes the environment and analyzes the candidates.
 * It then checks that every planned case involved is viewable, validates the selection, lists
 * eligible testers and hashes the inputs into a comparison token. Create reruns Select, replays an
 * earlier creation with the same creation ID if there is one, and otherwise builds the run inside
 * a callback that re-checks the gaps, the source run and the tester. GetChildren lists the
 * viewable runs recorded as children of a source run.
 */
using System.Text.Json;
using System.Security.Cryptography;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public static class DashboardRetestService
{
    /// <summary>
    /// Returns null whenever Select does, meaning no access or no such run; validation exceptions
    /// thrown by Select reach the caller.
    /// </summary>
    public static DashboardRetestPreview? Preview(
        Runtime.Code.BusinessLogic.Projects.Project project, User? user, int sourceRunId,
        bool includeUntested = false, string? environment = null,
        bool includeFailed = true, bool includeBlocked = true, Guid? releaseReportId = null) =>
        Select(project, user, sourceRunId, includeUntested, environment, includeFailed, includeBlocked, releaseReportId)?.Preview;

    /// <summary>
    /// The source run is returned only when the user is active with a positive ID, the run ID is
    /// positive and found, its plan resolves for the user, and the user can view the run; every
    /// other case yields null.
    /// </summary>
    private static TestRun? Resolve(Runtime.Code.BusinessLogic.Projects.Project project, User? user, int id)
    {
        if (user is not { IsActive: true, ID: > 0 } || id <= 0 || project.TestRunManager.GetTestRunByID(id) is not { ID: > 0 } source)
            return null;
        return new TestRunCreationService().ResolvePlan(project, user, source.TestPlanID) is null ||
               !new TestRunTreeController(project, user).CanViewTestRun(source)
            ? null : source;
    }

    /// <summary>
    /// Carries the analysis and the requested template variant IDs along with the preview, so
    /// Create reuses exactly what the preview was built from.
    /// </summary>
    private sealed record Selection(DashboardRetestPreview Preview, RetestAnalysis Analysis, int[] Requested);

    private static Selection? Select(
        Runtime.Code.BusinessLogic.Projects.Project project, User? user, int id,
        bool includeUntested, string? environment, bool includeFailed, bool includeBlocked, Guid? releaseReportId)
    {
        var source = Resolve(project, user, id);
        if (source is null) return null;
        // Resolve only succeeds for a non-null user, which the null-forgiving operators here and
        // further down depend on.
        var releaseGaps = releaseReportId is { } reportId ? CurrentReleaseGaps(project, user!, reportId, id) : null;
        var plan = source.TestPlan;
        TestRunCreationService creation = new();
        var environments = creation.GetAllowedEnvironmentNames(plan);
        var sourceEnvironment = environments.FirstOrDefault(name =>
            string.Equals(name, source.TestEnvironment?.Name, StringComparison.OrdinalIgnoreCase));
        int environmentId;
        if (releaseGaps is not null)
        {
            // In release mode the environment is pinned to the source run's own allowed
            // environment; a different requested name, or a source without one, is rejected.
            if (source.TestEnvironmentID <= 0 || sourceEnvironment is null ||
                (environment is not null && !string.Equals(environment, sourceEnvironment, StringComparison.OrdinalIgnoreCase)))
                throw new DashboardRetestValidationException(ReleaseReplanText.Get("Environment"));
            environment = sourceEnvironment;
            environments = [sourceEnvironment];
            environmentId = source.TestEnvironmentID;
        }
        else
        {
            // Falls back from the caller's name to the source run's environment, then to the plan
            // default, and then swaps in the allowed list's own spelling, so "staging" becomes
            // "Staging" if that is the listed name.
            environment ??= sourceEnvironment ?? creation.GetDefaultEnvironmentName(plan, environments);
            if (environment is not null)
                environment = environments.FirstOrDefault(name =>
                    string.Equals(name, environment, StringComparison.OrdinalIgnoreCase))
                    ?? throw new DashboardRetestValidationException(WebUiRes.UiTheTestEnvironmentIsNotAllowedForThis_668172A8);
            // Stays 0 when there is no environment or when the manager finds no environment of
            // that name for the plan.
            environmentId = environment is not null
                ? project.TestEnvironmentManager.GetTestEnvironmentByName(plan, environment)?.ID ?? 0
                : 0;
        }
        var analysis = RetestAnalysisService.Analyze(plan, source, null, environmentId, default, user, true);
        // Loads only the plan's cases that are unassigned or belong to the source run, keyed by ID
        // for the access check below.
        var cases = project.TestRunManager.GetPlannedTestCases(
                $"SELECT * FROM [RunnableTestCases] WHERE [TestPlanID]={plan.ID} AND ([TestRunID] IS NULL OR [TestRunID]=0 OR [TestRunID]={source.ID})")
            .ToDictionary(item => item.ID);
        PlannedTestCaseTreeController access = new(project, user!);
        // Outside release mode the flags combine by OR: with only includeFailed set, just failed
        // candidates are requested; release mode takes the templates matched to the gaps instead.
        int[] requested = releaseGaps is null
            ? analysis.Candidates.Where(c =>
                    (includeFailed && c.SourceFailed) || (includeBlocked && c.SourceBlocked) || (includeUntested && c.SourceUntested))
                .Select(c => c.TemplateVariantID).ToArray()
            : ReleaseReplanSelection.ResolveTemplates(releaseGaps, analysis);
        var releaseCandidates = analysis.Candidates.Where(c => releaseGaps is null || releaseGaps.Contains(c.ReferenceVariantID));
        // When there are no release gaps, releaseCandidates is every candidate. A single positive
        // case ID that is not loaded or not viewable turns the whole result into null, the same as
        // missing access.
        if (analysis.Candidates.Select(c => c.PlannedTestCaseID).Concat(releaseCandidates.Select(c => c.SourceCaseID))
                .Where(caseId => caseId > 0)
                .Distinct()
                .Any(caseId => !cases.TryGetValue(caseId, out var current) ||
                    !access.CanViewPlannedTestCase(current)))
            return null;
        var selection = RetestAnalysisService.ValidateSelection(analysis, requested);
        var errors = selection.Errors.ToArray();
        // A release retest must cover the gaps exactly, so any invalid selection or any extra
        // required template is reduced to one "NotExact" error.
        if (releaseGaps is not null && (!selection.IsValid || selection.RequiredTemplateVariantIDs.Count > 0))
            errors = [ReleaseReplanText.Get("NotExact")];

        // This proposed run on the plan is only the subject of the tester eligibility check below.
        var proposed = project.TestRunManager.CreateNewTestRun();
        proposed.TestPlan = plan;
        proposed.UserLastEdited = user!;
        proposed.State = TestRunState.NotFinished;
        // Sorting by name and then by ID keeps the order stable when two testers share a display
        // name.
        DashboardRetestTester[] testers = project.UserManager.GetAllUsers()
            .Where(candidate => Eligible(project, candidate, proposed))
            .Select(candidate => new DashboardRetestTester(candidate.ID, candidate.NameIntelli))
            .OrderBy(t => t.Name).ThenBy(t => t.Id)
            .ToArray();
        // The token changes whenever the analysis or any input that shapes the selection changes,
        // so Create can reject a stale preview; release mode hashes the sorted templates in place
        // of the flags.
        var comparisonToken = releaseGaps is null
            ? Hash(new { analysis.ComparisonToken, environment, includeUntested, includeFailed, includeBlocked })
            : Hash(new { analysis.ComparisonToken, environment, releaseReportId, Templates = requested.Order().ToArray() });
        // In release mode the failed and blocked counts are reported as 0 and the untested count
        // equals the number of requested templates.
        return new(new(
            releaseGaps is null ? analysis.Candidates.Count(c => c.SourceFailed) : 0,
            releaseGaps is null ? analysis.Candidates.Count(c => c.SourceBlocked) : 0,
            releaseGaps is null ? analysis.Candidates.Count(c => c.SourceUntested) : requested.Length,
            requested.Length, selection.RequiredTemplateVariantIDs.Count,
            selection.Candidates.Any(c => c.TemplateDiffersFromLibrary), comparisonToken,
            environments,
            environment, testers, errors), analysis, requested);
    }

    /// <summary>
    /// JSON serialization writes properties in their declared order, so equal inputs give the same
    /// upper-case hex SHA-256 token.
    /// </summary>
    private static string Hash<T>(T input) => Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(input)));
    // First 16 bytes of one report/source SHA-256, formatted as an ordinary GUID.
    internal static Guid ReleaseCreationId(Guid reportId, int sourceRunId) =>
        new(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes($"{reportId:N}/{sourceRunId}")).AsSpan(0, 16));

    /// <summary>
    /// Throws UnauthorizedAccessException for a historical copy, a missing report, a source absent
    /// from the report or a plan that cannot be replanned. The stored eligible findings and a fresh
    /// capture of expected, unambiguous, untested entries are sorted and must be equal and
    /// non-empty; stored [3,7] against current [3,7,9] throws "SourcesChanged".
    /// </summary>
    internal static int[] CurrentReleaseGaps(Runtime.Code.BusinessLogic.Projects.Project project, User user, Guid reportId, int sourceRunId)
    {
        var overview = new ReleaseReviewWebService().ReadOverview(project, user, reportId, "web");
        if (overview.HistoricalCopy || overview.Report is not { } report)
            throw new UnauthorizedAccessException();
        // SingleOrDefault also throws if the report lists the same source run more than once.
        var source = report.Sources.SingleOrDefault(s => s.TestRunId == sourceRunId);
        if (source is null || !overview.ReplanPlanIds.Contains(source.TestPlanId))
            throw new UnauthorizedAccessException();
        var stored = report.Findings
            .Where(f => f.TestRunId == sourceRunId && ReleaseReplanSelection.Eligible(f))
            .Select(f => f.PlannedVariantId).Order().ToArray();
        var side = ProjectReleaseComparisonService.CaptureSide(
            project, report.Context.Id, [new(source.TestPlanId, sourceRunId, source.EnvironmentId, source.ScopeRunId)], user);
        var current = side.Entries
            .Where(e => e.IsExpected && e.Identity.IsUnambiguous && e.Execution.State == ProjectReleaseExecutionState.NotTested)
            .Select(e => e.PlannedVariantId).Order().ToArray();
        if (stored.Length == 0 || !stored.SequenceEqual(current))
            throw new ProjectReleaseComparisonException("SourcesChanged");
        return stored;
    }

    /// <summary>
    /// The tester must be active with a positive ID, see the plan, see the run (or a new run on the
    /// plan when the run is empty) and be able to continue it; the same test builds the preview's
    /// tester list and guards the final run.
    /// </summary>
    private static bool Eligible(Runtime.Code.BusinessLogic.Projects.Project project, User? tester, TestRun run) =>
        tester is { ID: > 0, IsActive: true } &&
        new TestPlanTreeController(project, tester).CanViewTestPlan(run.TestPlan) &&
        (run.IsEmpty ? new TestRunTreeController(project, tester).CanViewNewTestRun(run.TestPlan)
                     : new TestRunTreeController(project, tester).CanViewTestRun(run)) &&
        new TestRunUserActionsController(project, tester).CanContinueTestRun(run);

    public static TestRun? Create(
        Runtime.Code.BusinessLogic.Projects.Project project, User? user, int sourceRunId,
        bool includeUntested, string? environment, int testerId, bool acceptOldTemplate,
        string comparisonToken, Guid creationId,
        bool includeFailed = true, bool includeBlocked = true, Guid? releaseReportId = null)
    {
        var selected = Select(project, user, sourceRunId, includeUntested, environment, includeFailed, includeBlocked, releaseReportId);
        if (selected is null) return null;
        var (preview, analysis, requested) = selected;
        // Outside release mode an explicit environment is required; the tester must appear in the
        // preview's list and the creation ID must be non-empty.
        if ((!releaseReportId.HasValue && string.IsNullOrWhiteSpace(environment)) ||
            preview.Environment is null ||
            !preview.Testers.Any(t => t.Id == testerId) || creationId == Guid.Empty)
            throw new DashboardRetestValidationException(RetestLocalization.Invalid);
        if (releaseReportId is { } releaseReport)
        {
            // A release retest is pinned to its report: one creation ID per report and source run.
            creationId = ReleaseCreationId(releaseReport, sourceRunId);
            // Fixing the flags here keeps the assignment the same for a report whatever flags the
            // caller sent.
            includeUntested = true;
            includeFailed = includeBlocked = false;
        }
        DashboardRetestAssignment assignment = new(testerId, user!.ID, preview.Environment,
            includeUntested, includeFailed, includeBlocked, comparisonToken, acceptOldTemplate);
        var referenceRun = analysis.ReferenceRun;
        // Replay comes before the token and error checks, so a repeated request with the same
        // creation ID returns the earlier run even after the data moved on, provided the user can
        // still view it.
        if (RetestAnalysisService.ReplayDashboardCreation(referenceRun, creationId, assignment) is { } replay)
            return new TestRunTreeController(project, user).CanViewTestRun(replay) ? replay : null;
        // Stale token first, then selection errors, then an old template the caller has not
        // accepted.
        if (preview.ComparisonToken != comparisonToken) throw new DashboardRetestValidationException(RetestLocalization.Expired);
        if (preview.Errors.Length > 0) throw new DashboardRetestValidationException(string.Join(Environment.NewLine, preview.Errors));
        if (preview.RequiresOldTemplate && !acceptOldTemplate) throw new DashboardRetestValidationException(RetestLocalization.Outdated);

        TestRunCreationService service = new();
        var plan = referenceRun.TestPlan;
        return RetestAnalysisService.CreateRun(analysis, requested, creationId, _ =>
        {
            // Both selection modes are All with empty lists and the mode is CreateOnly; which
            // cases enter the run is left to CreateRun and the requested templates.
            TestRunCreationPreparation preparation = service.Prepare(project, user!, new(
                plan.ID, project.Settings.GetNewTestRunDefaultName(plan, user!),
                preview.Environment, TestRunCreationSelectionMode.All, [], TestRunCreationSelectionMode.All, [],
                TestRunCreationExecutionMode.CreateOnly, null));
            TestRunCreationResult result = service.Execute(project, user!, preparation, run =>
            {
                // In release mode the gaps are re-read after registration, and a change since the
                // preview throws and rejects the run.
                RetestAnalysisService.RegisterCreatedRun(run);
                if (releaseReportId is { } currentReport)
                    CurrentReleaseGaps(project, user!, currentReport, sourceRunId);
                // Re-check the source run and the chosen tester before the new run is kept.
                if (Resolve(project, user!, sourceRunId) is null ||
                    project.UserManager.GetUserByID(testerId) is not { } acceptedTester ||
                    !Eligible(project, acceptedTester, run))
                    throw new DashboardRetestValidationException(RetestLocalization.Invalid);
            }, false, null);
            // Without a run, an active-run conflict gets its own message; every other failure is
            // reported as invalid.
            if (result.TestRun is null)
                throw new DashboardRetestValidationException(result.Code == TestRunCreationCode.ActiveRunConflict
                    ? Resources.TestRunRes.OnlyOneActiveTestRunAllowed : RetestLocalization.Invalid);
            return result.TestRun;
        }, assignment);
    }

    public static TestRun[] GetChildren(Runtime.Code.BusinessLogic.Projects.Project project, User? user, TestRun source)
    {
        TestRunTreeController runAccess = new(project, user);
        // Returns an empty array for an inactive user, a source belonging to a different project
        // instance (compared by reference), or a plan or run the user cannot view.
        if (user is not { IsActive: true, ID: > 0 } || !ReferenceEquals(source.Project, project) ||
            !new TestPlanTreeController(project, user).CanViewTestPlan(source.TestPlan) ||
            !runAccess.CanViewTestRun(source))
            return [];
        // Child IDs with no run are dropped by OfType, and children the user cannot view are
        // filtered out.
        return RetestAnalysisService.GetChildRunIDs(source).Select(project.TestRunManager.GetTestRunByID).OfType<TestRun>()
            .Where(runAccess.CanViewTestRun).ToArray();
    }
}
