/*
 * Read gathers the release's runs the user can view, derives one environment column from them
 * each, and indexes every planned variant of those runs by test case ID. Then for each visible
 * requirement chapter of the release it builds a row of linked test cases with one cell per
 * environment, which Cell computes. Totals count all rows before the filter, so they stay the same
 * whichever filter is chosen. Cancellation is checked once per chapter.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The requirement coverage of a release: its requirements as rows, the test cases linked to each, and per
/// test environment of the release's runs the state of the results those cases got there.
/// </summary>
public sealed class CoverageMatrixService
{
    /// <summary>
    /// The filter names of the query string and the API; a missing name is All.
    /// </summary>
    public static bool TryFilter(string? value, out CoverageFilter filter)
    {
        // Matching is exact and case-sensitive: "Failed" is unknown, giving false with filter All.
        switch (value)
        {
            case null or "" or "all": filter = CoverageFilter.All; return true;
            case "without-test": filter = CoverageFilter.WithoutTest; return true;
            case "without-result": filter = CoverageFilter.WithoutResult; return true;
            case "failed": filter = CoverageFilter.Failed; return true;
            default: filter = CoverageFilter.All; return false;
        }
    }

    /// <summary>
    /// Without a release only the releases are listed. Null when requirements are off, the user may not
    /// see them or the release is unknown. The release's runs are its own and those of its test plans.
    /// </summary>
    public CoverageMatrix? Read(Project project, User user, Guid? releaseId, CoverageFilter filter, CancellationToken cancellationToken, bool fromTicketSystem)
    {
        // Disabled requirements and a hidden requirement root both give null.
        if (!project.Settings.RequirementsEnabled || !new RootNodeTreeController(project, user).CanViewReqRoot())
            return null;
        // A missing settings document means no releases.
        var contexts = new ProjectReleaseContextSettingsStore().Load(project).Document?.Contexts ?? [];
        var releases = contexts.Select(context => new CoverageRelease(context.Id, context.Title)).ToArray();
        // Without a release only the release list is filled.
        if (releaseId is null)
            return new CoverageMatrix(releases, null, [], [], new CoverageTotals(0, 0, 0, 0, 0));
        var release = contexts.FirstOrDefault(context => context.Id == releaseId);
        if (release is null)
            return null;

        var runTree = new TestRunTreeController(project, user);
        // A run counts when listed directly or when its plan is listed; hidden runs drop out, and
        // with them any environment only they used.
        var runs = project.TestRunManager.GetAllTestRunsDeepFlat()
            .Where(run => release.TestRunIds.Contains(run.ID) || release.TestPlanIds.Contains(run.TestPlanID))
            .Where(runTree.CanViewTestRun).ToArray();
        // Runs without an environment add no column; columns sort by name, ignoring case, in the
        // current culture.
        var environments = runs.Where(run => run.TestEnvironment != null).Select(run => run.TestEnvironment)
            .DistinctBy(environment => environment.ID).OrderBy(environment => environment.Name, StringComparer.CurrentCultureIgnoreCase)
            .Select(environment => new CoverageEnvironment(environment.ID, environment.Name)).ToArray();
        // Variants without a planned or library test case are dropped; a case never run finds an
        // empty group and gets NoResult cells.
        var executions = runs.SelectMany(run => run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation()).Select(variant => (Run: run, Variant: variant)))
            .Where(item => item.Variant.PlannedTestCase?.TestCase != null)
            .ToLookup(item => item.Variant.PlannedTestCase.TestCase.ID);

        var chapterTree = new ReqChapterTreeController(project, user);
        var chapterActions = new ReqChapterUserActionsController(project, user);
        var caseTree = new TestCaseTreeController(project, user);
        var planActions = new TestPlanUserActionsController(project, user);
        var rows = new List<CoverageRow>();
        // With fromTicketSystem only chapters carrying an external ticket system remain.
        foreach (var chapter in project.RequirementsManager.GetAllReqChaptersDeepFlat()
            .Where(chapter => release.RequirementIds.Contains(chapter.ID) && chapterTree.CanViewChapter(chapter))
            .Where(chapter => !fromTicketSystem || !string.IsNullOrEmpty(chapter.ExternalTicketSystem)))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Visible, distinct test cases ordered by ID, one cell per environment column.
            var testCases = ChainingManager.GetChainedItems(chapter, true, false).OfType<TestCase>()
                .Where(caseTree.CanViewTestCase).DistinctBy(testCase => testCase.ID).OrderBy(testCase => testCase.ID)
                .Select(testCase => new CoverageTestCase(testCase.ID, testCase.Title,
                    environments.Select(environment => Cell(environment.Id,
                        executions[testCase.ID].Where(item => item.Run.TestEnvironmentID == environment.Id).ToArray(), release, planActions)).ToArray()))
                .ToArray();
            // A row can be planned when any of its cells can.
            var canPlan = testCases.Any(testCase => testCase.Cells.Any(cell => cell.CanPlan));
            rows.Add(new CoverageRow(chapter.ID, ((SybeNix.Runtime.Code.BusinessLogic.ITitle)chapter).TitleIntelligent, testCases, chapterActions.CanLinkToTestCase(chapter), canPlan));
        }

        // A row with test cases but no environment columns has no cells, so it counts both as
        // without result and as not assessable.
        var totals = new CoverageTotals(rows.Count,
            rows.Count(row => row.TestCases.Count == 0),
            rows.Count(IsWithoutResult),
            rows.Count(IsFailed),
            rows.Count(row => row.TestCases.Count > 0 && row.TestCases.All(testCase => testCase.Cells.All(cell => cell.Status == CoverageStatus.NotAssessable))));
        // The filter only picks rows; the totals above are already fixed.
        var filtered = rows.Where(row => filter switch
        {
            CoverageFilter.WithoutTest => row.TestCases.Count == 0,
            CoverageFilter.WithoutResult => IsWithoutResult(row),
            CoverageFilter.Failed => IsFailed(row),
            _ => true
        }).ToArray();
        return new CoverageMatrix(releases, release.Id, environments, filtered, totals);
    }

    /// <summary>
    /// A row without test cases is never counted as without result.
    /// </summary>
    private static bool IsWithoutResult(CoverageRow row) =>
        row.TestCases.Count > 0 && row.TestCases.All(testCase => testCase.Cells.All(cell => cell.Status == CoverageStatus.NoResult));

    /// <summary>
    /// Partial cells count as failed.
    /// </summary>
    private static bool IsFailed(CoverageRow row) =>
        row.TestCases.Any(testCase => testCase.Cells.Any(cell => cell.Status is CoverageStatus.Failed or CoverageStatus.Partial));

    /// <summary>
    /// The status sums up all results of the case in the environment; the details are those of the newest
    /// result. A run that came into the release on its own, not through one of the release's plans, is
    /// marked with its (historical) plan.
    /// </summary>
    private static CoverageCell Cell(int environmentId, (TestRun Run, PlannedTestCaseVariant Variant)[] executions,
        ProjectReleaseContext release, TestPlanUserActionsController planActions)
    {
        var recorded = executions.Where(item => item.Variant.ResultItem != null).ToArray();
        // Results whose definition has mode None, or no definition, are left out of the modes.
        var modes = recorded.Select(item => item.Variant.ResultItem.TestResult?.Mode ?? TestResultMode.None)
            .Where(mode => mode != TestResultMode.None).ToArray();
        // For example, modes Success and Failure give Partial; results only of mode None give
        // NotAssessable.
        var status = recorded.Length == 0 ? CoverageStatus.NoResult
            : modes.Length == 0 ? CoverageStatus.NotAssessable
            : modes.All(mode => mode == TestResultMode.Success) ? CoverageStatus.Passed
            : modes.Any(mode => mode == TestResultMode.Success) ? CoverageStatus.Partial
            : CoverageStatus.Failed;
        // The newest result by finish time, then run ID; with no result at all, the newest run's
        // variant.
        var latest = recorded.OrderByDescending(item => Recorded(item.Variant.ResultItem)).ThenByDescending(item => item.Run.ID)
            .Select(item => ((TestRun Run, PlannedTestCaseVariant Variant)?)item).FirstOrDefault()
            ?? executions.OrderByDescending(item => item.Run.ID).Select(item => ((TestRun Run, PlannedTestCaseVariant Variant)?)item).FirstOrDefault();
        // Only an empty execution list leaves a cell with just its status.
        if (latest is not { } newest)
            return new CoverageCell(environmentId, status);
        var plan = newest.Run.TestPlan;
        var result = newest.Variant.ResultItem;
        // Null when the chosen variant has no result.
        var finished = result == null ? (DateTime?)null : Recorded(result).ToUniversalTime();
        return new CoverageCell(environmentId, status, newest.Run.ID, plan?.ID, newest.Variant.ID, newest.Variant.PlannedTestCase.ID,
            result?.ID, newest.Run.TitleIntelligent, result?.TestResult?.TitleIntelligent, finished,
            result?.TestingUser?.NameIntelli, plan != null && planActions.CanStartNewTestRunOnTestPlan(plan))
        {
            ExecutionFinishedUtc = finished,
            HistoricalTestPlanId = plan != null && !release.TestPlanIds.Contains(plan.ID) ? plan.ID : null
        };
    }

    /// <summary>
    /// DateMinValue marks an unfinished result, so its last change time stands in.
    /// </summary>
    private static DateTime Recorded(PlannedTestCaseResultItem item) =>
        item.DateFinished != DateTime.MinValue ? item.DateFinished : item.DateModified;
}
