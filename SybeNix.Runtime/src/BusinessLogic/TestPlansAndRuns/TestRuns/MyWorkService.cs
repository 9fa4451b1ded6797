/*
 * Builds a user's personal work snapshot for a project: open runs they can continue and are
 * responsible for or have assigned cases in, tests blocked by prerequisites, items awaiting their
 * review, and their most recent entered results. Read checks the user, gathers reviews, then loads
 * the visible runs and summarises each one through ReadPersonalRun, which appends to a blocked
 * list shared by all runs. Run ownership comes from handover owners first, then from retest
 * assignments. ReadOpenRun applies the same checks to one run without collecting blockers.
 * ReadRecent pages through the user's result rows by keyset and keeps at most five.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

/// <summary>
/// Stateless entry point; every call reads fresh controllers and data from the given project.
/// </summary>
public static class MyWorkService
{
    /// <summary>
    /// The MCP tool's form: notifications stand for the personal runs, and the review areas are
    /// named by their source.
    /// </summary>
    public static MyWorkSnapshot Read(
        Project project,
        User? user,
        bool? includeNotifications,
        bool reviews,
        bool testLibrary,
        bool requirements) =>
        Read(project, user, includeNotifications ?? true, reviews, testLibrary, requirements);

    /// <summary>
    /// Reviews are read even when runs are skipped. Recent results are only read when includeRuns
    /// is true, because they depend on the visible-run map built below.
    /// </summary>
    public static MyWorkSnapshot Read(
        Project project,
        User? user,
        bool includeRuns,
        bool includeReviews,
        bool includeCaseReviews = true,
        bool includeRequirementReviews = true)
    {
        // A missing, inactive or non-positive-ID user gets a snapshot with all four lists empty.
        if (user is null || user.ID <= 0 || !user.IsActive)
            return new MyWorkSnapshot([], [], [], []);

        var reviews = includeReviews
            ? ReadReviews(project, user, includeCaseReviews, includeRequirementReviews)
            : [];
        if (!includeRuns)
            return new MyWorkSnapshot([], [], reviews, []);

        // Keyed by run ID so ReadRecent can test whether a result's run is visible. Runs here are
        // not yet filtered by state, so recent results can come from closed runs.
        var visibleRuns = new TestRunController(project)
            .GetAllTestRunsForUser(user)
            .Where(new TestRunTreeController(project, user).CanViewTestRun)
            .ToDictionary(run => run.ID);
        var runActions = new TestRunUserActionsController(project, user);
        // One matcher with a default ResultStatusFilter serves every run and ReadRecent, so all of
        // them apply the same status matching.
        var matcher = new ResultStatusTreeMatcher(
            project,
            user,
            new ResultStatusFilter());
        // Shared across every ReadPersonalRun call below, each appending its blocked variants. 32
        // is only the starting capacity.
        var blocked = new List<MyWorkBlockedTest>(32);
        var owners = RunHandoverService.ReadOwners(project);
        var assigned = PlannedCaseAssignments.ReadAssignedCasesByRun(
            project,
            user.ID);
        var retests = ReadAssignedRetestRuns(project, user.ID);
        // Newest modified runs come first, with ties broken by higher ID. Runs where
        // ReadPersonalRun finds no stake return null and are dropped by OfType. A handover owner
        // always wins. Without one, a run in the user's assigned retests makes the user the owner.
        // Otherwise owner is null, and ReadPersonalRun falls back to who started or last edited
        // the run.
        var runs = visibleRuns.Values
            .Where(run => IsOpenAndContinuable(run, runActions))
            .OrderByDescending(run => run.DateModified)
            .ThenByDescending(run => run.ID)
            .Select(run => ReadPersonalRun(
                run,
                user,
                matcher,
                blocked,
                assigned.GetValueOrDefault(run.ID),
                owners.TryGetValue(run.ID, out var owner)
                    ? owner
                    : retests.Contains(run.ID)
                        ? user.ID
                        : null))
            .OfType<MyWorkRun>()
            .ToList();

        var recent = ReadRecent(project, user, visibleRuns, matcher, out var hasMore);
        return new MyWorkSnapshot(runs, blocked, reviews, recent)
        {
            HasMoreRecentResults = hasMore
        };
    }

    /// <summary>
    /// Unlike Read, this checks plan visibility explicitly and passes null blockers, so no
    /// blocked-test entries are built.
    /// </summary>
    public static MyWorkRun? ReadOpenRun(
        Project project,
        User? user,
        int runId)
    {
        if (user is null || user.ID <= 0 || !user.IsActive)
            return null;
        var run = project.TestRunManager.GetTestRunByID(runId);
        if (run is null
            || !new TestPlanController(project)
                .CanUserSeeTestPlan(user, run.TestPlan)
            || !new TestRunTreeController(project, user).CanViewTestRun(run)
            || !IsOpenAndContinuable(run, new TestRunUserActionsController(project, user)))
            return null;
        // The retest lookup is narrowed to this run ID, and it is used only when no handover owner
        // exists.
        var owner = RunHandoverService.ReadOwner(project, run.ID);
        if (owner is null
            && ReadAssignedRetestRuns(project, user.ID, run.ID).Contains(run.ID))
        {
            owner = user.ID;
        }
        return ReadPersonalRun(
            run,
            user,
            new ResultStatusTreeMatcher(
                project,
                user,
                new ResultStatusFilter()),
            null,
            PlannedCaseAssignments.ReadAssignedCasesByRun(project, user.ID)
                .GetValueOrDefault(run.ID),
            owner);
    }

    /// <summary>
    /// Projects whose database lacks the retest provenance table get an empty set instead of a
    /// query against a missing table.
    /// </summary>
    private static HashSet<int> ReadAssignedRetestRuns(
        Project project,
        int userId,
        int? runId = null)
    {
        if (!project.DataQuerier.ContainsTable("[RetestRunProvenance]"))
            return [];
        return RetestAnalysisService.AssignedOpenRunIDs(
            project,
            userId,
            runId);
    }

    /// <summary>
    /// A run counts only in the Empty or Open state and only when the user is allowed to continue
    /// it.
    /// </summary>
    private static bool IsOpenAndContinuable(
        TestRun run,
        TestRunUserActionsController actions)
    {
        return run.State is TestRunState.Empty or TestRunState.Open
               && actions.CanContinueTestRun(run);
    }

    /// <summary>
    /// Returns null when the user has no stake in the run. Otherwise it counts totals, runnable,
    /// blocked and failed tests over the user's effective variants and picks the next variant to
    /// run.
    /// </summary>
    private static MyWorkRun? ReadPersonalRun(
        TestRun run,
        User user,
        ResultStatusTreeMatcher matcher,
        List<MyWorkBlockedTest>? blockers,
        IReadOnlySet<int>? assigned,
        int? owner)
    {
        // With no owner, starting or last editing the run makes the user responsible. With an
        // owner, only that owner is responsible, so a user who started a run handed to someone
        // else is not.
        var assignedToUser = owner is null
            ? run.UserStarted?.ID == user.ID || run.UserLastEdited?.ID == user.ID
            : owner == user.ID;
        // A quick exit before loading variants, used when the user is neither responsible nor
        // holds any assigned case in this run.
        if (!assignedToUser && assigned is not { Count: > 0 })
            return null;
        var matching = run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .Where(matcher.Matches)
            .ToList();
        var visibleCaseIds = matching
            .Select(variant => variant.PlannedTestCaseID)
            .ToHashSet();
        // A planned case can have several variants, so one assigned case may yield several entries
        // here.
        var assignedCases = matching
            .Where(variant => assigned?.Contains(variant.PlannedTestCaseID) ?? false)
            .ToArray();
        // Assignments exist, but none of them passed the matcher, so nothing is left for a
        // non-responsible user.
        if (!assignedToUser && assignedCases.Length == 0)
            return null;
        // One summary per planned case, using its first matching variant's ID. The title falls
        // back from the planned case to the variant, then to empty.
        var assignedSummaries = assignedCases
            .GroupBy(variant => variant.PlannedTestCaseID)
            .Select(group => new MyWorkAssignedCase(
                group.Key,
                group.First().ID,
                group.First().PlannedTestCase?.TitleIntelligent
                ?? group.First().TitleIntelligent ?? string.Empty))
            .ToArray();
        var assignments = assignedToUser
            ? PlannedCaseAssignments.ReadAssignments(
                run.Project,
                visibleCaseIds)
            : null;
        // A responsible user keeps variants with no assignment record or assigned to themselves,
        // and drops those assigned to others. The user's own assignments sort first (true before
        // false), so they are preferred for next. A non-responsible user sees only their assigned
        // variants.
        var effective = assignedToUser
            ? matching
                .Where(variant => assignments is null
                                  || !assignments.TryGetValue(
                                      variant.PlannedTestCaseID,
                                      out var assignment)
                                  || assignment.UserId == user.ID)
                .OrderByDescending(variant =>
                    assigned?.Contains(variant.PlannedTestCaseID) == true)
                .ToArray()
            : assignedCases;
        var runnable = 0;
        var blockedCount = 0;
        var failures = 0;
        int? next = null;
        foreach (var variant in effective)
        {
            // Failure and runnable are counted before blocking is checked, so an unrun blocked
            // variant still counts as runnable.
            var mode = EffectiveMode(variant.ResultItem);
            if (mode == TestResultMode.Failure)
                failures++;
            if (mode == TestResultMode.None)
                runnable++;
            var prerequisite = TestPrerequisiteEvaluator.Evaluate(variant);
            if (prerequisite.IsBlocked)
            {
                blockedCount++;
                if (blockers is not null)
                {
                    // A prerequisite on a case inside the visible set shows its full message.
                    // Other prerequisites show only the rule's display name.
                    var reasons = prerequisite.Blockers.Select(blocker =>
                        visibleCaseIds.Contains(blocker.PlannedTestCaseID)
                            ? blocker.Message
                            : TestPrerequisiteEvaluator.GetRuleDisplayName(
                                blocker.Rule));
                    blockers.Add(new MyWorkBlockedTest(
                        run.ID,
                        variant.ID,
                        variant.TitleIntelligent ?? string.Empty,
                        string.Join(Environment.NewLine, reasons)));
                }
            }
            else if (next is null && mode == TestResultMode.None
                && run.Project.LockManager.CanAcquireLock(variant))
            {
                // The first unblocked, unrun variant in effective order whose lock can be taken
                // becomes the next one to run. Later candidates are ignored.
                next = variant.ID;
            }
        }
        return new MyWorkRun(
            run.ID,
            run.TitleIntelligent,
            effective.Length,
            runnable,
            blockedCount,
            failures,
            next,
            run.DateModified)
        {
            AssignedCases = assignedSummaries
        };
    }

    /// <summary>
    /// Treats a missing item, an empty result item, or a null or empty test result as not run
    /// (None). Otherwise it uses the result's own mode.
    /// </summary>
    private static TestResultMode EffectiveMode(PlannedTestCaseResultItem? item)
    {
        return item is null || item.IsEmptyResult || item.TestResult is not { IsNullOrEmptyResult: false } result
            ? TestResultMode.None
            : result.Mode;
    }

    /// <summary>
    /// Case reviews are included on request. Requirement reviews also need requirements enabled in
    /// project settings. Items must be viewable and in ForReview state, and they are sorted by
    /// name, table, then ID for a stable order.
    /// </summary>
    private static IReadOnlyList<MyWorkReview> ReadReviews(
        Project project,
        User user,
        bool includeCases,
        bool includeRequirements)
    {
        var caseReader = new TestCaseTreeController(project, user);
        var requirementReader = new ReqChapterTreeController(project, user);
        var items = new List<IReviewable>();
        if (includeCases)
        {
            items.AddRange(project.ReviewManager
                .GetItemsToReviewForUser(user, "TestCases")
                .OfType<TestCase>()
                .Where(caseReader.CanViewTestCase));
        }
        if (includeRequirements && project.Settings.RequirementsEnabled)
        {
            items.AddRange(project.ReviewManager
                .GetItemsToReviewForUser(user, "ReqChapters")
                .OfType<ReqChapter>()
                .Where(requirementReader.CanViewChapter));
        }

        return items
            .Where(item => item.ReviewState == ReviewItemState.ForReview)
            .Select(item => new MyWorkReview(
                item.ReviewItemID,
                item.ReviewItemTableName,
                item.ReviewItemName ?? string.Empty))
            .OrderBy(item => item.Name)
            .ThenBy(item => item.TableName)
            .ThenBy(item => item.ObjectId)
            .ToList();
    }

    private static List<MyWorkResult> ReadRecent(
        Project project,
        User user,
        Dictionary<int, TestRun> visibleRuns,
        ResultStatusTreeMatcher matcher,
        out bool hasMore)
    {
        // Each page asks for one row more than the limit, so one extra qualifying row can be
        // detected.
        const int recentLimit = 5;
        const int pageSize = recentLimit + 1;
        hasMore = false;
        var result = new List<MyWorkResult>();
        // No visible runs or no SamName to match the tester column means an empty result with
        // hasMore false.
        if (visibleRuns.Count == 0 || string.IsNullOrEmpty(user.SamName))
            return result;
        var query = project.DataQuerier;
        var lastModified = DateTime.MinValue;
        var lastId = 0;
        while (true)
        {
            // Parameters are rebuilt each pass because later pages add cursor parameters to the
            // collection.
            var parameters = query.CreateParameterCollection(
                query.CreateParameter("@Tester", user.SamName));
            var paging = string.Empty;
            // Later pages continue strictly after the last row seen, in (Edited desc, ID desc)
            // order. Example: if the last row was edited at 10:00 with ID 40, the next page holds
            // rows edited before 10:00, or at 10:00 with ID below 40.
            if (lastId > 0)
            {
                paging = " AND (COALESCE(r.[DateModified],r.[DateStarted]) < @Modified "
                         + "OR (COALESCE(r.[DateModified],r.[DateStarted]) = @Modified AND r.[ID] < @Id))";
                parameters.Add(query.CreateParameter("@Modified", lastModified));
                parameters.Add(query.CreateParameter("@Id", lastId));
            }

            // Selects only each variant's latest result item (no item with a higher ID for that
            // variant), started and entered by this tester, whose test result Mode is above zero.
            var data = query.ExecuteTable(
                $"""
                SELECT TOP {pageSize} r.[ID], v.[ID] AS [VariantID], c.[TestRunID],
                    COALESCE(r.[DateModified],r.[DateStarted]) AS [Edited]
                FROM [RunnableTestCaseResultItems] r
                INNER JOIN [RunnableTestCaseVariants] v ON v.[ID] = r.[RunnableTestCaseVariantID]
                INNER JOIN [RunnableTestCases] c ON c.[ID] = v.[RunnableTestCaseID]
                INNER JOIN [TestResults] d ON d.[ID] = r.[TestResultID]
                WHERE r.[TestingUserSamName] = @Tester AND r.[DateStarted] IS NOT NULL AND d.[Mode] > 0
                AND NOT EXISTS (SELECT h.[ID] FROM [RunnableTestCaseResultItems] h
                    WHERE h.[RunnableTestCaseVariantID] = r.[RunnableTestCaseVariantID] AND h.[ID] > r.[ID])
                {paging}
                ORDER BY [Edited] DESC, r.[ID] DESC
                """,
                parameters);
            if (data is null || data.Rows.Count == 0)
                return result;
            foreach (DataRow row in data.Rows)
            {
                // The cursor advances on every row, including rows skipped below, so skipped rows
                // are never fetched again.
                lastId = DBHelper.ReadFieldInteger(row["ID"]);
                lastModified = DBHelper.ReadFieldDateTime(row["Edited"]);
                var runId = DBHelper.ReadFieldInteger(row["TestRunID"]);
                if (!visibleRuns.ContainsKey(runId))
                    continue;
                var variantId = DBHelper.ReadFieldInteger(row["VariantID"]);
                var variant = project.TestRunManager.GetPlannedTestCaseVariantByID(variantId);
                // The variant is reloaded and must pass the shared matcher and still hold a
                // non-empty result. A row can qualify in SQL yet fail here.
                if (variant is null
                    || !matcher.Matches(variant)
                    || EffectiveMode(variant.ResultItem) == TestResultMode.None)
                {
                    continue;
                }
                // Finding a sixth qualifying row sets hasMore and stops without adding it, so at
                // most five results are returned.
                if (result.Count == recentLimit)
                {
                    hasMore = true;
                    return result;
                }
                result.Add(new MyWorkResult(
                    runId,
                    variantId,
                    variant.TitleIntelligent ?? string.Empty,
                    lastModified));
            }

            // A short page means the table is exhausted. A full page whose rows were all skipped,
            // for example six results from invisible runs, triggers another pass.
            if (data.Rows.Count < pageSize || lastId <= 0)
                return result;
        }
    }
}
