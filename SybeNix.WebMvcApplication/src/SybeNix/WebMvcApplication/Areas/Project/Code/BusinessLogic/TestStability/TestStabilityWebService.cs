/*
 * Builds test stability reports for a project. Each call reloads the user from the project's own
 * records, then filters finished planned-test-case results by plan, run, case and unit visibility
 * and by the query's plan, environment, date window and lookback count. The filtered results
 * become observations that TestStabilityAnalyzer turns into trends and failure groups. Triage
 * stored in FailureGroupTriageStore is laid over triage-supported groups. Triage edits capture the
 * report again with the same query to confirm the group is visible before anything is saved. The
 * injected TimeProvider supplies "now" for exception expiry and save timestamps.
 */
using RuntimeWebMain.QualityReports;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.FailureGroups;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.QualityReports;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class TestStabilityWebService
{
    /// <summary>
    /// Clock for triage timestamps and for deciding whether an exception is still active; when no
    /// provider is passed, the system clock is used.
    /// </summary>
    private readonly TimeProvider time;
    public TestStabilityWebService(TimeProvider? clock = null) => time = clock ?? TimeProvider.System;
    public TestStabilityViewModel CreateView(Project project, User user, TestStabilityQuery query, bool demo = false)
    {
        // Runs first, so invalid or unauthorized queries throw before any choice lists are built;
        // the user is refreshed again below because CaptureCore does not hand its refreshed user
        // back.
        var report = CaptureCore(
            project,
            user,
            query,
            out var excluded);
        user = RefreshUser(project, user) ?? throw new UnauthorizedAccessException();
        var plans = new TestPlanTreeController(project, user);
        // Plan choices contain only plans visible to the refreshed user, ordered by title with ID
        // as a tie-break so plans with equal titles keep a stable order.
        var testPlans = project.TestPlanManager.GetAllTestPlansDeepFlat()
            .Where(plans.CanViewTestPlan)
            .OrderBy(x => x.TitleIntelligent).ThenBy(x => x.ID).ToArray();
        var ids = testPlans.Select(x => x.ID).ToHashSet();
        // Environment choices are limited to environments whose plan is in the visible set, and
        // each is labelled "plan title / environment name".
        var environments = project.TestEnvironmentManager
            .GetAllTestEnvironmentsDeepFlat()
            .Where(x => x.TestPlan is not null && ids.Contains(x.TestPlan.ID))
            .OrderBy(x => x.TestPlan.TitleIntelligent).ThenBy(x => x.Name).ThenBy(x => x.ID)
            .Select(x => new TestStabilityChoice(
                x.ID,
                $"{x.TestPlan.TitleIntelligent} / {x.Name}"))
            .ToArray();
        return new(
            report,
            testPlans.Select(x => new TestStabilityChoice(x.ID, x.TitleIntelligent)).ToArray(),
            environments) { ExcludedUndatedRuns = excluded, CanManageTriage = CanManageTriage(project, user, demo) };
    }
    /// <summary>
    /// Returns false rather than throwing when the user cannot be refreshed.
    /// </summary>
    public static bool CanRead(Project project, User user)
    {
        var current = RefreshUser(project, user);
        return current is not null && CanReadCore(project, current);
    }
    /// <summary>
    /// When user management is disabled, any refreshed user may read; otherwise the user needs
    /// visibility of the test plan root.
    /// </summary>
    private static bool CanReadCore(Project project, User user) =>
        project.Settings.IsUserManagementDisabled ||
        new RootNodeTreeController(project, user).CanViewTestPlanRoot();
    /// <summary>
    /// Returns null for a non-positive ID or a user from another project. Otherwise it invalidates
    /// the user and permission caches and reloads by ID, so deactivations and permission changes
    /// take effect immediately. A reloaded record whose UniqueID differs is rejected.
    /// </summary>
    private static User? RefreshUser(Project project, User user)
    {
        if (user.ID <= 0 ||
            user.Project?.UniqueID != project.UniqueID) return null;
        project.DataQuerier.CacheManager.InvalidateData(
            ["Users", "UserMemberships", "UserGroups", "ObjectPermissions"]);
        project.ObjectPermissionManager.ClearCache();
        var current = project.UserManager.GetUserByID(user.ID);
        return current is { IsActive: true } &&
            current.UniqueID == user.UniqueID ? current : null;
    }
    public TestStabilityReport Capture(
        Project project, User user,
        TestStabilityQuery query)
        => CaptureCore(project, user, query, out _);
    private TestStabilityReport CaptureCore(
        Project project, User user,
        TestStabilityQuery query,
        out int excludedUndatedRuns)
    {
        ArgumentNullException.ThrowIfNull(query);
        // Null plan and environment IDs mean no filter. An environment ID of 0 is allowed and, in
        // the filter below, matches only runs without an environment. LookbackRuns must be 1 to
        // 200. The date order is checked only when both bounds are set.
        if (query.TestPlanId is <= 0 ||
            query.TestEnvironmentId is < 0 ||
            query.LookbackRuns is < 1 or > 200 ||
            query.FromUtc > query.ToUtc)
            throw new ArgumentException(
                "Invalid stability query.", nameof(query));
        user = RefreshUser(project, user) ?? throw new UnauthorizedAccessException();
        if (!CanReadCore(project, user))
            throw new UnauthorizedAccessException();
        var runController = new TestRunTreeController(
            project, user);
        var planController = new TestPlanTreeController(
            project, user);
        var caseController = new PlannedTestCaseTreeController(
            project, user);
        // A plan that does not exist throws the same exception as one that cannot be viewed.
        if (query.TestPlanId is { } planId)
        {
            var plan = project.TestPlanManager.GetTestPlanByID(planId);
            if (plan is null || !planController.CanViewTestPlan(plan))
                throw new UnauthorizedAccessException();
        }
        // A positive environment ID must belong to a visible plan and, when a plan ID is also
        // given, to that same plan.
        if (query.TestEnvironmentId is > 0 and { } environmentId)
        {
            var environment = project.TestEnvironmentManager
                .GetTestEnvironmentByID(environmentId);
            if (environment?.TestPlan is null ||
                !planController.CanViewTestPlan(environment.TestPlan) ||
                (query.TestPlanId is { } expectedPlanId &&
                environment.TestPlan.ID != expectedPlanId))
                throw new UnauthorizedAccessException();
        }
        // Candidate results come from finished runs whose planned case, run and plan are all
        // visible and that match the plan and environment filters.
        var eligible = project.TestRunManager
            .GetAllPlannedTestCaseResultItemsDeepFlat()
            .Where(x =>
                x.PlannedTestCase?.TestRun is { State: TestRunState.Finished } &&
                caseController.CanViewPlannedTestCase(x.PlannedTestCase) &&
                runController.CanViewTestRun(x.PlannedTestCase.TestRun) &&
                x.PlannedTestCase.TestRun.TestPlan is not null &&
                planController.CanViewTestPlan(x.PlannedTestCase.TestRun.TestPlan) &&
                (query.TestPlanId is not { } runPlanId ||
                x.PlannedTestCase.TestRun.TestPlan?.ID == runPlanId) &&
                (query.TestEnvironmentId is not { } runEnvironmentId ||
                (x.PlannedTestCase.TestRun.TestEnvironment?.ID ?? 0) == runEnvironmentId))
            .ToArray();
        // DateFinished equal to DateTime.MinValue marks an undated run. Such runs are counted once
        // per run, not per result, before the date window is applied, and are left out of
        // everything that follows.
        excludedUndatedRuns = eligible
            .Where(x => x.PlannedTestCase.TestRun.DateFinished == DateTime.MinValue)
            .Select(x => x.PlannedTestCase.TestRun.ID).Distinct().Count();
        // Both bounds are inclusive and are compared in UTC, after Utc() normalizes the query
        // values.
        var usable = eligible.Where(x =>
            x.PlannedTestCase.TestRun.DateFinished != DateTime.MinValue &&
            (query.FromUtc is not { } from ||
            x.PlannedTestCase.TestRun.DateFinished.ToUniversalTime() >= Utc(from)) &&
            (query.ToUtc is not { } to ||
            x.PlannedTestCase.TestRun.DateFinished.ToUniversalTime() <= Utc(to)))
            .ToArray();
        // Distinct runs in the window, newest first with the higher ID breaking ties; the length
        // of this array is reported as the window's run count.
        var windowRuns = usable.Select(x => x.PlannedTestCase.TestRun)
            .DistinctBy(x => x.ID)
            .OrderByDescending(x => x.DateFinished).ThenByDescending(x => x.ID)
            .ToArray();
        // Keeps the LookbackRuns newest runs; with 30 runs in the window and LookbackRuns 10, only
        // the 10 newest run IDs survive.
        var selectedRuns = windowRuns.Take(query.LookbackRuns)
            .Select(x => x.ID).ToHashSet();
        // When a run holds several results for the same planned case and variant, only the one
        // with the highest ID is kept, so repeated results count once per run.
        var selected = usable
            .Where(x => selectedRuns.Contains(x.PlannedTestCase.TestRun.ID))
            .GroupBy(x => new
            {
                TestRunId = x.PlannedTestCase.TestRun.ID,
                x.PlannedTestCaseID,
                x.PlannedTestCaseVariantID
            })
            .Select(x => x.OrderByDescending(
                r => r.ID).First())
            .OrderByDescending(x => x.PlannedTestCase.TestRun.DateFinished)
            .ThenByDescending(x => x.ID)
            .ToArray();
        var invalid = 0;
        // Caps the number of observations; when selected is longer than the capped array, the
        // report marks the capture as truncated.
        const int maxRetainedEligibleObservations = 20000;
        var limited = selected
            .Take(maxRetainedEligibleObservations)
            .ToArray();
        var libraryController = new TestCaseTreeController(project, user);
        var unitController = new TestUnitTreeController(project, user);
        // Results whose test case or any ancestor unit is hidden are still analyzed, but Project
        // zeroes their case and variant IDs.
        var observations = limited.Select(item =>
        {
            var testCase = item.PlannedTestCase.TestCase;
            return Project(item,
                testCase is not null &&
                testCase.ID > 0 &&
                libraryController.CanViewTestCase(testCase) &&
                VisibleParents(testCase.TestUnit, unitController),
                ref invalid);
        }).ToArray();
        var analyzed = TestStabilityAnalyzer.Analyze(observations);
        // Counts runs left after the cap. The boolean argument is true when the lookback or the
        // cap dropped runs or results; with 30 window runs and a lookback of 10, 30 > 10 makes it
        // true.
        var runIds = observations.Select(x => x.TestRunId).Distinct().Count();
        return new(
            query, windowRuns.Length, runIds,
            selected.Length, observations.Length,
            windowRuns.Length > runIds || selected.Length > observations.Length,
            invalid, analyzed.Trends, ApplyTriage(project, analyzed.Failures));
    }
    /// <summary>
    /// Unspecified values are relabelled as UTC without shifting, so 09:00 stays 09:00 UTC, while
    /// Local values are converted.
    /// </summary>
    private static DateTime Utc(DateTime value) =>
        value.Kind == DateTimeKind.Unspecified ?
        DateTime.SpecifyKind(value, DateTimeKind.Utc) :
        value.ToUniversalTime();
    /// <summary>
    /// Walks up the Parent chain and fails on the first hidden unit. A unit seen twice means a
    /// cycle, which also returns false. A null starting unit returns true.
    /// </summary>
    private static bool VisibleParents(
        TestUnit? unit, TestUnitTreeController controller)
    {
        var visited = new HashSet<int>();
        while (unit is not null)
        {
            if (!visited.Add(unit.ID) || !controller.CanViewTestUnit(unit))
                return false;
            unit = unit.Parent;
        }
        return true;
    }
    /// <summary>
    /// Evidence must carry 64-character hash and case ID strings, a positive importer, and a
    /// non-null source and build ID of at most 200 characters each. Failing any of these, or an
    /// import exception from reading the evidence, adds one to invalid and marks the observation
    /// stale without evidence. No evidence leaves it Unsupported.
    /// </summary>
    private static TestStabilityObservation Project(
        PlannedTestCaseResultItem item, bool canViewOriginal, ref int invalid)
    {
        var origin = TestStabilityOrigin.Unsupported;
        AutomationResultEvidence? evidence = null;
        try
        {
            evidence = AutomationEvidenceService.Read(item);
            if (evidence is not null &&
                (evidence.RequestHash?.Length != 64 ||
                evidence.ExternalCaseId?.Length != 64 ||
                evidence.ImporterUserId <= 0 ||
                evidence.Source is null ||
                evidence.BuildId is null ||
                evidence.Source.Length > 200 ||
                evidence.BuildId.Length > 200))
                throw new AutomationImportException("InvalidEvidence");
            if (evidence is not null)
                origin = AutomationEvidenceService.IsCurrent(item, evidence)
                    ? TestStabilityOrigin.AutomatedCurrent
                    : TestStabilityOrigin.AutomatedStale;
        }
        catch (AutomationImportException)
        {
            invalid++;
            origin = TestStabilityOrigin.AutomatedStale;
            evidence = null;
        }
        var plannedCase = item.PlannedTestCase;
        var run = plannedCase.TestRun;
        var environment = run.TestEnvironment;
        // Maps by enum name; a missing result, or a mode name with no matching outcome, becomes
        // NotExecuted.
        var outcome = Enum.TryParse(item.TestResult?.Mode.ToString(), out TestStabilityOutcome parsed)
            ? parsed : TestStabilityOutcome.NotExecuted;
        return new(
            item.ID, run.ID, run.TitleIntelligent,
            run.DateFinished.ToUniversalTime(),
            canViewOriginal ? plannedCase.TestCase.ID : 0,
                canViewOriginal ? item.PlannedTestCaseVariant?.TestCaseVariantID ?? 0 : 0,
            plannedCase.Title,
            environment?.ID ?? 0, environment?.TitleIntelligent ?? "",
            origin, evidence?.Source ?? "", evidence?.ExternalCaseId ?? "",
            evidence?.BuildId ?? "",
            TestStabilityAnalyzer.Hash(plannedCase.TestCaseDescriptionRaw ?? ""),
            outcome,
            item.ResultNotesDescription ?? "", item.ResultsObtainedDescription ?? "",
            $"/project/TestRun/details/{run.ID}");
    }
    /// <summary>
    /// Returns 0 when no triage exception has expired. It returns null when the count cannot be
    /// trusted: more than 20000 failed results, a missing result, a result that is no longer
    /// failed, or invalid evidence. Hidden or undated results are skipped without affecting the
    /// count.
    /// </summary>
    internal static int? ExpiredReleaseExceptions(
        Project project, User user,
        ProjectReleaseComparisonSide target, DateTime nowUtc)
    {
        var expired = FailureGroupTriageStore.Read(project)
            .Where(pair => pair.Value.ExceptionUntilUtc is { } until &&
                until <= nowUtc)
            .Select(pair => pair.Key).ToHashSet(StringComparer.Ordinal);
        if (expired.Count == 0) return 0;
        // Taking one more than the limit is enough to detect overflow without materializing every
        // ID.
        var resultIds = target.Entries
            .Where(entry => entry.IsExpected &&
                entry.Execution.Mode == TestResultMode.Failed &&
                entry.Execution.ResultItemId > 0)
            .Select(entry => entry.Execution.ResultItemId)
            .Distinct().Take(20000 + 1).ToArray();
        if (resultIds.Length > 20000) return null;

        var controller = new TestCaseTreeController(project, user);
        var units = new TestUnitTreeController(project, user);
        var observations = new List<TestStabilityObservation>();
        var invalid = 0;
        foreach (var resultId in resultIds)
        {
            var item = project.TestRunManager
                .GetPlannedTestCaseResultItemByID(resultId);
            if (item is null || item.ID != resultId ||
                item.PlannedTestCase?.TestRun is null) return null;
            var testCase = item.PlannedTestCase.TestCase;
            if (testCase is null || testCase.ID <= 0 ||
                !controller.CanViewTestCase(testCase) ||
                !VisibleParents(testCase.TestUnit, units) ||
                item.PlannedTestCase.TestRun.DateFinished == DateTime.MinValue)
                continue;
            var observation = Project(item, true, ref invalid);
            // The comparison entry said Failed, so a different current outcome means the data has
            // changed and the count is abandoned.
            if (observation.Outcome != TestStabilityOutcome.Failed)
                return null;
            observations.Add(observation);
        }
        if (invalid > 0) return null;
        var groups = TestStabilityAnalyzer.Analyze(observations).Failures;
        // Counts triage-supported groups whose IDs are among the expired exceptions; an exception
        // expiring exactly at nowUtc counts as expired.
        return groups.Count(group =>
            group.IsTriageSupported && expired.Contains(group.Id));
    }
    /// <summary>
    /// Demo mode disables triage regardless of permissions.
    /// </summary>
    private static bool CanManageTriage(
        Project project, User user, bool demo) =>
        !demo && new ProjectUserActionsController(project, user)
            .CanEditProjectSettings();
    public TestStabilityTriageEditor CreateTriageEditor(
        Project project, User user, TestStabilityQuery query,
        string groupId, bool demo)
    {
        user = AuthorizeTriage(project, user, demo);
        var editableGroup = FindTriageGroup(project, user, query, groupId);
        // Assignee choices are the project's active users, ordered by name with ID as a tie-break.
        var users = project.UserManager.GetAllUsers()
            .Where(x => x.IsActive)
            .OrderBy(x => x.NameIntelli).ThenBy(x => x.ID)
            .Select(x => new TestStabilityChoice(x.ID, x.NameIntelli))
            .ToArray();
        return new(query, editableGroup, users);
    }

    /// <summary>
    /// Authorization and the group lookup run before the assignee check, so callers without access
    /// get UnauthorizedAccessException rather than an assignee validation error.
    /// </summary>
    public TestStabilityFailureGroup SaveTriage(
        Project project, User user, TestStabilityQuery query,
        string groupId, FailureGroupTriageChange change, bool demo)
    {
        user = AuthorizeTriage(project, user, demo);
        var editableGroup = FindTriageGroup(project, user, query, groupId);
        if (change.AssigneeId is { } assigneeId)
        {
            var assignee = project.UserManager.GetUserByID(assigneeId);
            if (assignee is null || !assignee.IsActive || assignee.ID != assigneeId)
                throw new ArgumentException(
                    "The failure group assignee must be active in the project.",
                    nameof(change.AssigneeId));
        }
        // The same instant is both stored with the change and used to compute IsExceptionActive on
        // the returned group.
        var now = time.GetUtcNow().UtcDateTime;
        var saved = FailureGroupTriageStore.Save(
            project, editableGroup.Id, change, user.ID, now);
        return AddTriage(project, editableGroup, saved, now);
    }

    /// <summary>
    /// Reloads the user, then requires read access and triage rights; it returns the reloaded user
    /// so callers continue with current permissions.
    /// </summary>
    private static User AuthorizeTriage(
        Project project, User user, bool demo)
    {
        var current = RefreshUser(project, user);
        if (current is null || !CanReadCore(project, current) ||
            !CanManageTriage(project, current, demo))
            throw new UnauthorizedAccessException();
        return current;
    }
    private TestStabilityFailureGroup FindTriageGroup(
        Project project, User user,
        TestStabilityQuery query, string? groupId)
    {
        // Group IDs must be exactly 64 lowercase hexadecimal characters; anything else is rejected
        // before any capture work is done.
        if (groupId is null || groupId.Length != 64 ||
            !groupId.All(c => char.IsAsciiHexDigitLower(c) ||
                char.IsAsciiDigit(c)))
            throw new ArgumentException("Invalid failure group identifier.",
                nameof(groupId));
        // Captures the full report again with the caller's query. A group that is missing, not
        // triage-supported, or hidden under that query throws UnauthorizedAccessException, so only
        // groups the user can currently see are editable.
        var group = Capture(project, user, query).FailureGroups
            .SingleOrDefault(group => group.IsTriageSupported &&
                group.Id == groupId) ?? throw new UnauthorizedAccessException();
        return group;
    }
    private IReadOnlyList<TestStabilityFailureGroup> ApplyTriage(
        Project project, IReadOnlyList<TestStabilityFailureGroup> groups)
    {
        // Both early returns skip the store read or the copy when no overlay is possible.
        if (!groups.Any(group => group.IsTriageSupported)) return groups;
        var stored = FailureGroupTriageStore.Read(project);
        if (stored.Count == 0) return groups;
        var now = time.GetUtcNow().UtcDateTime;
        return groups.Select(group =>
            group.IsTriageSupported && stored.TryGetValue(
                group.Id, out var triage) ?
            AddTriage(project, group, triage, now) : group).ToArray();
    }

    private static TestStabilityFailureGroup AddTriage(
        Project project, TestStabilityFailureGroup group,
        FailureGroupTriage triage, DateTime now)
    {
        // The assignee title is null when the assigned user no longer exists. The exception is
        // active only while its end time is strictly after now, which matches
        // ExpiredReleaseExceptions treating until <= now as expired.
        var overlay = group with
        {
            Triage = triage,
            AssigneeTitle = triage.AssigneeId is { } assigneeId
                ? project.UserManager.GetUserByID(assigneeId)?.NameIntelli
                : null,
            IsExceptionActive = triage.ExceptionUntilUtc is { } until &&
                until > now
        };
        return overlay;
    }
}
