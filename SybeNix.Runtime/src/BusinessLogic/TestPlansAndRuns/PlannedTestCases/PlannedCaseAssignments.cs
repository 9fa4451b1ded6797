/*
 * Lets a user who manages open test runs assign planned test cases to one recipient or clear those
 * assignments, and reports who holds which cases. Read builds the selection data: the visible
 * cases with their current holders, and the users eligible in each run. Assign writes the changes.
 * The other Read* members and ReadWorkload answer per-user and per-plan queries. Read, Assign,
 * ReadWorkload and the ReadOwn* methods clear cached user, permission and run data through
 * RefreshAccess and re-resolve the actor through ActiveUser before checking rights. Assign expects
 * each selection item to carry the assignment its caller last saw, and stored AssignedUtc ticks
 * serve as a version stamp, so concurrent edits end in Conflict instead of being overwritten.
 */
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public static class PlannedCaseAssignments
{
    /// <summary>
    /// Caps the run IDs Read accepts and the items Assign accepts in one call, and is also the
    /// chunk size for the IN lists built in ReadAssignments.
    /// </summary>
    public const int MaximumSelection = 500;
    /// <summary>
    /// Bracketed name passed to ContainsTable; the SQL statements below spell the table name out
    /// again.
    /// </summary>
    private const string AssignmentTable = "[RunnableTestCaseAssignments]";

    /// <summary>
    /// Only Pending and Running runs count as open: Read returns null for any other run, Assign
    /// reports Closed, and ReadWorkload leaves them out.
    /// </summary>
    private static bool IsOpen(TestRun run) =>
        run.State == TestRunState.Pending
        || run.State == TestRunState.Running;

    /// <summary>
    /// Returns the project's current copy of the actor, or null when actor is null, has no positive
    /// ID, belongs to another project, is not found, is inactive or has a different UniqueID;
    /// callers use the returned object, not actor, for later permission checks.
    /// </summary>
    private static User ActiveUser(Project project, User actor)
    {
        if (actor?.ID > 0 && actor.Project == project)
        {
            User user = project.UserManager.GetUserByID(actor.ID);
            if (user != null && user.IsActive && user.UniqueID == actor.UniqueID)
                return user;
        }
        return null;
    }

    /// <summary>
    /// Drops cached user, membership, permission, plan, run, case and assignment data plus the
    /// object permission cache, so the checks that follow read current state; Assign calls it once
    /// before its first checks and again after taking table locks.
    /// </summary>
    private static void RefreshAccess(Project project)
    {
        var cache = project.DataQuerier.CacheManager;
        if (cache != null)
        {
            cache.InvalidateData(new[]
            {
                "Users", "UserMemberships", "UserGroups", "ObjectPermissions",
                "TestPlans", "TestRuns", "RunnableTestCases",
                "RunnableTestCaseVariants", "RunnableTestCaseResultItems",
                "RunnableTestCaseAssignments"
            });
        }
        ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
    }

    /// <summary>
    /// All four must hold: the run has a saved plan, the plan root is viewable, the user may see
    /// that plan, and the run itself is viewable.
    /// </summary>
    private static bool CanSee(Project project, User user, TestRun run)
    {
        TestPlan plan = run.TestPlan;
        return plan != null && plan.ID > 0
            && new RootNodeTreeController(project, user).CanViewTestPlanRoot()
            && new TestPlanController(project).CanUserSeeTestPlan(user, plan)
            && new TestRunTreeController(project, user).CanViewTestRun(run);
    }

    /// <summary>
    /// Adds edit rights on test runs to visibility; this gates Read and every run that Assign
    /// touches.
    /// </summary>
    private static bool CanManage(Project project, User actor, TestRun run)
    {
        return CanSee(project, actor, run)
            && new TestRunUserActionsController(project, actor).CanEditTestRun();
    }

    /// <summary>
    /// Does not refresh caches first; Assign repeats all of these checks itself under its table
    /// locks.
    /// </summary>
    public static bool CanAssign(Project project, User actor, TestRun run)
    {
        if (!IsOpen(run)) return false;
        User user = ActiveUser(project, actor);
        return user != null && CanManage(project, user, run);
    }

    /// <summary>
    /// A user can receive cases in a run when they can see it and may continue it; Read, Assign and
    /// ReadWorkload use this to decide eligible recipients.
    /// </summary>
    private static bool IsRecipient(Project project, User user, TestRun run)
    {
        return CanSee(project, user, run)
            && new TestRunUserActionsController(project, user).CanContinueTestRun(run);
    }

    public static PlannedCaseAssignmentContext Read(
        Project project, User actor, int[] runIds)
    {
        // Rejects empty, oversized or non-positive input before touching caches; duplicate IDs
        // pass and are collapsed by Distinct below.
        if (runIds == null || runIds.Length == 0
            || runIds.Length > MaximumSelection
            || runIds.Any(id => id <= 0))
        {
            return null;
        }
        RefreshAccess(project);
        User user = ActiveUser(project, actor);
        if (user == null) return null;

        var runs = new List<TestRun>();
        foreach (int id in runIds.Distinct())
        {
            TestRun run = project.TestRunManager.GetTestRunByID(id);
            // One missing, closed or unmanageable run makes the whole read return null rather than
            // a partial context.
            if (run == null || run.ID <= 0 || !IsOpen(run)
                || !CanManage(project, user, run))
            {
                return null;
            }
            runs.Add(run);
        }
        var tree = new PlannedTestCaseTreeController(project, user);
        // Pairs each visible case with its run, keeping only cases whose TestRunID matches the run
        // they were listed under.
        var visible = runs.SelectMany(run => run.GetAllPlannedTestCases()
            .Where(item => item.ID > 0 && item.TestRunID == run.ID
                && tree.CanViewPlannedTestCase(item))
            .Select(item => (run, item))).ToArray();
        // Uses the public overload, so a missing assignment table yields an empty map and every
        // case shows as unassigned.
        IReadOnlyDictionary<int, PlannedCaseAssignment> assignments =
            ReadAssignments(project, visible.Select(item => item.item.ID));
        Dictionary<int, string> assignedNames = ResolveNames(
            project, assignments.Values.Select(item => item.UserId));
        // A case with no stored row gets a null assignment and a null name; a holder that
        // ResolveNames cannot find also gets a null name.
        PlannedCaseAssignmentCase[] cases = visible.Select(item =>
        {
            PlannedCaseAssignment assignment = assignments
                .GetValueOrDefault(item.item.ID);
            return new PlannedCaseAssignmentCase(
                item.item.ID, item.run.ID, item.run.TitleIntelligent ?? "",
                item.item.TitleIntelligent ?? "", assignment,
                assignment == null ? null : assignedNames[assignment.UserId]) {
                Path = item.item.PlannedTestUnitNumberedFullVisualPath
            };
        }).ToArray();
        // Keeps active users eligible in at least one selected run, with RunIds listing which
        // ones; sorted by name ignoring case in the current culture, ties broken by ID.
        PlannedCaseAssignmentRecipient[] recipients = project.UserManager
            .GetAllUsers()
            .Where(candidate => candidate != null && candidate.ID > 0
                && candidate.IsActive)
            .Select(candidate => new PlannedCaseAssignmentRecipient(
                candidate.ID, candidate.NameIntelli,
                runs.Where(run => IsRecipient(project, candidate, run))
                    .Select(run => run.ID).ToArray()))
            .Where(candidate => candidate.RunIds.Length > 0)
            .OrderBy(candidate => candidate.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(candidate => candidate.Id)
            .ToArray();
        return new PlannedCaseAssignmentContext(cases, recipients);
    }

    public static PlannedCaseAssignmentResult Assign(
        Project project, User actor,
        IReadOnlyList<PlannedCaseAssignmentSelection> selection, int? userId)
    {
        // A null userId means clearing; a non-null one must be positive. Case IDs must be unique,
        // so two items with CaseId 7 give InvalidSelection even if their RunIds differ.
        if (selection == null || selection.Count == 0
            || selection.Count > MaximumSelection
            || userId is <= 0
            || selection.Any(item => item == null || item.CaseId <= 0 || item.RunId <= 0)
            || selection.Select(item => item.CaseId).Distinct().Count() != selection.Count)
        {
            return new(PlannedCaseAssignmentOutcome.InvalidSelection, 0);
        }
        RefreshAccess(project);
        User initial = ActiveUser(project, actor);
        // This first permission pass runs before the schema check, so an actor without rights gets
        // Forbidden even when the table is missing.
        if (initial == null || selection.Select(item => item.RunId).Distinct()
            .Any(id =>
            {
                TestRun run = project.TestRunManager.GetTestRunByID(id);
                return run == null || run.ID <= 0 || !CanManage(project, initial, run);
            }))
        {
            return new(PlannedCaseAssignmentOutcome.Forbidden, 0);
        }
        if (!project.DataQuerier.ContainsTable(AssignmentTable))
        {
            return new(PlannedCaseAssignmentOutcome.UpgradeRequired, 0);
        }
        // Both tables are locked before the rights checks are repeated, so runs and cases are
        // re-read under the lock; every early return below leaves the block without reaching
        // Commit.
        using var transaction = new ReleaseReviewTransaction(project);
        transaction.TryLockVistaTable("TestRuns");
        transaction.TryLockVistaTable("RunnableTestCases");
        RefreshAccess(project);
        User user = ActiveUser(project, actor);
        // An actor deactivated between the two passes gets Forbidden here.
        if (user == null) return new(PlannedCaseAssignmentOutcome.Forbidden, 0);
        var runs = new Dictionary<int, TestRun>();
        foreach (int id in selection.Select(item => item.RunId).Distinct())
        {
            TestRun run = project.TestRunManager.GetTestRunByID(id);
            if (run == null || run.ID <= 0 || !CanManage(project, user, run))
                return new(PlannedCaseAssignmentOutcome.Forbidden, 0);
            // Closed is only reported after manage rights have been confirmed under the lock.
            if (!IsOpen(run)) return new(PlannedCaseAssignmentOutcome.Closed, 0);
            runs.Add(id, run);
        }
        User recipient = null;
        // The recipient must be eligible in every run of the selection, not just in some of them.
        if (userId is { } recipientId)
        {
            recipient = project.UserManager.GetUserByID(recipientId);
            if (recipient == null || recipient.ID <= 0 || !recipient.IsActive
                || runs.Values.Any(run => !IsRecipient(project, recipient, run)))
            {
                return new(PlannedCaseAssignmentOutcome.InvalidRecipient, 0);
            }
        }
        var tree = new PlannedTestCaseTreeController(project, user);
        // The recipient must also be able to view each case, so it gets its own tree controller.
        var recipientTree = recipient == null ? null
            : new PlannedTestCaseTreeController(project, recipient);
        // Calls the private overload directly because the table's presence was checked above.
        IReadOnlyDictionary<int, PlannedCaseAssignment> before = ReadAssignments(
            project.DataQuerier, selection.Select(item => item.CaseId));
        var changed = new List<PlannedCaseAssignmentSelection>();
        foreach (PlannedCaseAssignmentSelection item in selection)
        {
            PlannedTestCase plan = project.TestRunManager
                .GetPlannedTestCaseByID(item.CaseId);
            if (plan == null || plan.ID <= 0 || plan.TestRunID != item.RunId
                || !tree.CanViewPlannedTestCase(plan))
            {
                return new(PlannedCaseAssignmentOutcome.Forbidden, 0);
            }
            // When clearing, recipientTree is null and this check is skipped.
            if (recipientTree?.CanViewPlannedTestCase(plan) == false)
                return new(PlannedCaseAssignmentOutcome.InvalidRecipient, 0);
            PlannedCaseAssignment old = before.GetValueOrDefault(item.CaseId);
            // Items already held by the target are skipped; clearing a case with no stored row
            // also lands here, since both sides are null.
            if (old?.UserId == userId) continue;
            // Otherwise the stored row must equal the Expected value the caller supplied; a
            // mismatch returns Conflict for the whole call and writes nothing.
            if (old != item.Expected)
                return new(PlannedCaseAssignmentOutcome.Conflict, 0);
            changed.Add(item);
        }
        // Validation covers every item before the first write, so one bad item stops all changes.
        if (changed.Count == 0) return new(PlannedCaseAssignmentOutcome.AlreadyApplied, 0);
        // One timestamp for the whole batch; its ticks become the new version stamp in each
        // written row.
        DateTime utc = DateTime.UtcNow;
        foreach (PlannedCaseAssignmentSelection item in changed)
        {
            using DbCommand command = WriteAssignmentCommand(
                transaction, item, userId, user.ID, utc);
            // DELETE and UPDATE match on the old AssignedUtc ticks, so a row changed after the
            // read above affects zero rows and yields Conflict before Commit.
            if (command.ExecuteNonQuery() != 1)
                return new(PlannedCaseAssignmentOutcome.Conflict, 0);
        }
        if (recipient != null)
        {
            // Queued to run only after commit and close, publishing one notification per changed
            // case, and only when assigning rather than clearing.
            transaction.OnCommittedAfterClose(() =>
            {
                foreach (PlannedCaseAssignmentSelection item in changed)
                {
                    ProjectNotificationService.Publish(project,
                        NotificationKind.TestCasesAssigned, user, recipient,
                        NotificationTargetKind.PlannedCase, item.CaseId, Guid.Empty);
                }
            });
        }
        transaction.Commit();
        var cache = project.DataQuerier.CacheManager;
        // Invalidated after the commit so later reads see the new rows.
        cache?.InvalidateData(new[] { "RunnableTestCaseAssignments" });
        return new(PlannedCaseAssignmentOutcome.Applied, changed.Count);
    }

    /// <summary>
    /// Picks DELETE when clearing, INSERT when the case had no row, otherwise UPDATE. In the DELETE
    /// branch Expected is non-null, because Assign skipped cases with no stored row and required
    /// Expected to match the stored one.
    /// </summary>
    private static DbCommand WriteAssignmentCommand(
        ReleaseReviewTransaction transaction, PlannedCaseAssignmentSelection item,
        int? recipientId, int actorId, DateTime utc)
    {
        if (recipientId == null)
        {
            return transaction.Command(
                "DELETE FROM [RunnableTestCaseAssignments] " +
                "WHERE [RunnableTestCaseID]=@id AND [AssignedUtc]=@expected",
                ("@id", item.CaseId),
                ("@expected", item.Expected.AssignedUtc.Ticks));
        }
        if (item.Expected == null)
        {
            return transaction.Command(
                "INSERT INTO [RunnableTestCaseAssignments] (" +
                "[RunnableTestCaseID],[AssignedUserID],[AssignedUtc],[AssignedByUserID]" +
                ") VALUES (@id,@user,@utc,@actor)", ("@id", item.CaseId),
                ("@user", recipientId), ("@utc", utc.Ticks), ("@actor", actorId));
        }
        return transaction.Command(
            "UPDATE [RunnableTestCaseAssignments] SET [AssignedUserID]=@user," +
            "[AssignedUtc]=@utc,[AssignedByUserID]=@actor " +
            "WHERE [RunnableTestCaseID]=@id AND [AssignedUtc]=@expected",
            ("@id", item.CaseId), ("@user", recipientId), ("@utc", utc.Ticks),
            ("@actor", actorId), ("@expected", item.Expected.AssignedUtc.Ticks));
    }

    /// <summary>
    /// Maps each distinct user ID to its display name, or to null when the user is not found.
    /// </summary>
    private static Dictionary<int, string> ResolveNames(
        Project project, IEnumerable<int> ids)
    {
        return ids.Distinct().ToDictionary(id => id,
            id => project.UserManager.GetUserByID(id)?.NameIntelli);
    }

    /// <summary>
    /// Returns an empty map when the table is missing, so callers work before the schema exists.
    /// </summary>
    public static IReadOnlyDictionary<int, PlannedCaseAssignment> ReadAssignments(
        Project project, IEnumerable<int> caseIds)
    {
        IAdoNetQuerier db = project.DataQuerier;
        if (!db.ContainsTable(AssignmentTable))
            return new Dictionary<int, PlannedCaseAssignment>();
        return ReadAssignments(db, caseIds);
    }

    /// <summary>
    /// Inlines the integer IDs in chunks; the table must be verified present beforehand.
    /// </summary>
    private static Dictionary<int, PlannedCaseAssignment> ReadAssignments(
        IAdoNetQuerier db, IEnumerable<int> caseIds)
    {
        var result = new Dictionary<int, PlannedCaseAssignment>();
        // Drops non-positive and repeated IDs, then splits the rest into lists of at most 500;
        // 1,200 IDs give three queries of 500, 500 and 200.
        foreach (int[] chunk in caseIds.Where(id => id > 0).Distinct()
            .Chunk(MaximumSelection))
        {
            string list = string.Join(",", chunk);
            foreach (DataRow row in db.ExecuteTable(
                "SELECT [RunnableTestCaseID],[AssignedUserID],[AssignedUtc]," +
                "[AssignedByUserID] FROM [RunnableTestCaseAssignments] " +
                "WHERE [RunnableTestCaseID] IN (" + list + ")").Rows)
            {
                // AssignedUtc is stored as DateTime ticks and rebuilt as a UTC DateTime; this is
                // the value Assign later compares against Expected.
                result[Convert.ToInt32(row["RunnableTestCaseID"])]
                    = new(Convert.ToInt32(row["AssignedUserID"]),
                        new DateTime(Convert.ToInt64(row["AssignedUtc"]),
                            DateTimeKind.Utc),
                        Convert.ToInt32(row["AssignedByUserID"]));
            }
        }
        return result;
    }

    public static IReadOnlyDictionary<int, IReadOnlySet<int>> ReadAssignedCasesByRun(
        Project project, int userId)
    {
        IAdoNetQuerier db = project.DataQuerier;
        // No permission filtering happens here; every case assigned to the user is listed and
        // grouped by run, except cases whose TestRunID is not positive.
        if (userId <= 0 || !db.ContainsTable(AssignmentTable))
            return new Dictionary<int, IReadOnlySet<int>>();
        return db.ExecuteTable(
                "SELECT c.[ID],c.[TestRunID] FROM [RunnableTestCaseAssignments] a " +
                "INNER JOIN [RunnableTestCases] c ON c.[ID]=a.[RunnableTestCaseID] " +
                "WHERE a.[AssignedUserID]=@user AND c.[TestRunID]>0",
                db.CreateParameterCollection(
                    db.CreateParameter("@user", userId)))
            .Rows.Cast<DataRow>()
            .GroupBy(row => Convert.ToInt32(row["TestRunID"]))
            .ToDictionary(group => group.Key, group =>
                (IReadOnlySet<int>)group.Select(row => Convert.ToInt32(row["ID"]))
                    .ToHashSet());
    }

    /// <summary>
    /// Flattens the per-run sets into one set of case IDs, again without permission checks.
    /// </summary>
    public static IReadOnlySet<int> ReadAssignedCaseIds(Project project, int userId)
    {
        return ReadAssignedCasesByRun(project, userId).Values
            .SelectMany(ids => ids).ToHashSet();
    }

    public static IReadOnlySet<int> ReadOwnCaseIds(
        Project project, User actor, IEnumerable<int> runIds)
    {
        return ReadVisibleOwnCases(project, actor, runIds)
            .Select(item => item.ID).ToHashSet();
    }

    /// <summary>
    /// A run appears only if at least one visible case assigned to the user still belongs to it.
    /// </summary>
    public static IReadOnlySet<int> ReadOwnRunIds(
        Project project, User actor, IEnumerable<int> runIds)
    {
        return ReadVisibleOwnCases(project, actor, runIds)
            .Select(item => item.TestRunID).ToHashSet();
    }

    /// <summary>
    /// Iterator: nothing, including RefreshAccess, runs until the caller enumerates, which both
    /// callers do at once through ToHashSet. Unlike Read, runs need not be open.
    /// </summary>
    private static IEnumerable<PlannedTestCase> ReadVisibleOwnCases(
        Project project, User actor, IEnumerable<int> runIds)
    {
        RefreshAccess(project);
        User user = ActiveUser(project, actor);
        if (user == null) yield break;
        IReadOnlyDictionary<int, IReadOnlySet<int>> owned =
            ReadAssignedCasesByRun(project, user.ID);
        var tree = new PlannedTestCaseTreeController(project, user);
        foreach (int id in runIds.Where(id => id > 0).Distinct())
        {
            // Runs where the user holds nothing are skipped before the run is even loaded.
            if (!owned.TryGetValue(id, out IReadOnlySet<int> caseIds)) continue;
            TestRun run = project.TestRunManager.GetTestRunByID(id);
            if (run == null || run.ID <= 0 || !CanSee(project, user, run))
                continue;
            foreach (int caseId in caseIds)
            {
                PlannedTestCase plan = project.TestRunManager
                    .GetPlannedTestCaseByID(caseId);
                // A case is yielded only if it still belongs to the run it was grouped under and
                // the user can view it.
                if (plan != null && plan.ID > 0 && plan.TestRunID == id
                    && tree.CanViewPlannedTestCase(plan)) yield return plan;
            }
        }
    }

    public static PlannedCaseWorkload ReadWorkload(
        Project project, User actor, int planId)
    {
        if (planId <= 0) return null;
        RefreshAccess(project);
        User user = ActiveUser(project, actor);
        TestPlan plan;
        if (user == null
            || (plan = project.TestPlanManager.GetTestPlanByID(planId)) == null
            || plan.ID <= 0 || !new RootNodeTreeController(project, user)
                .CanViewTestPlanRoot()
            || !new TestPlanController(project).CanUserSeeTestPlan(user, plan))
        {
            return null;
        }
        // Only open runs the user can see are counted; closed runs drop out of the workload
        // entirely.
        TestRun[] runs = plan.TestRuns.Where(run => IsOpen(run)
            && CanSee(project, user, run)).ToArray();
        var caseTree = new PlannedTestCaseTreeController(project, user);
        PlannedTestCase[] cases = runs.SelectMany(run => run.GetAllPlannedTestCases())
            .Where(item => item.ID > 0
                && caseTree.CanViewPlannedTestCase(item)).ToArray();
        IReadOnlyDictionary<int, PlannedCaseAssignment> assignments =
            ReadAssignments(project, cases.Select(item => item.ID));
        // Starts from every holder, inactive or unknown ones included, so each assigned case lands
        // in some row.
        var users = ResolveNames(
            project, assignments.Values.Select(item => item.UserId));
        // Then adds active users eligible in any counted run who hold nothing yet, giving them a
        // row of zeros.
        foreach (User candidate in project.UserManager.GetAllUsers())
        {
            if (candidate != null && candidate.ID > 0 && candidate.IsActive
                && !users.ContainsKey(candidate.ID)
                && runs.Any(run => IsRecipient(project, candidate, run)))
            {
                users.Add(candidate.ID, candidate.NameIntelli);
            }
        }
        bool useVariants = project.Settings.UseTestVariants;
        // Keyed by holder ID, with unassigned cases collected under the null key.
        var byUser = cases.ToLookup(
            item => assignments.GetValueOrDefault(item.ID)?.UserId,
            item => item);
        // Named rows are sorted by name, then by ID; the unassigned row is appended last.
        PlannedCaseWorkloadRow[] rows = users.Select(person => Count(
                person.Key, person.Value, byUser[person.Key], useVariants))
            .OrderBy(row => row.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(row => row.UserId)
            .Append(Count(null, null, byUser[null], useVariants)).ToArray();
        // AssignableRunIds is the subset of counted runs the caller may manage.
        return new(plan.ID, plan.TitleIntelligent ?? "", rows) {
            AssignableRunIds = runs.Where(run => CanManage(project, user, run))
                .Select(run => run.ID).ToArray()
        };
    }

    /// <summary>
    /// Sorts each case into ready, done or blocked from its variants: all variants when
    /// UseTestVariants is on, otherwise only the primary one.
    /// </summary>
    private static PlannedCaseWorkloadRow Count(
        int? user, string name,
        IEnumerable<PlannedTestCase> cases, bool useVariants)
    {
        int ready = 0, done = 0, blocked = 0;
        foreach (PlannedTestCase item in cases)
        {
            bool active = false, revalidating = false;
            bool hasVariant = false;
            foreach (PlannedTestCaseVariant variant in item.Variants.Where(variant =>
                useVariants || item.PrimaryVariant?.ID == variant.ID))
            {
                hasVariant = true;
                TestPrerequisiteAssessment gate =
                    TestPrerequisiteEvaluator.Evaluate(variant);
                // A variant whose prerequisites block it or need a recheck marks the case as
                // revalidating but does not stop the scan.
                if (gate.IsBlocked || gate.NeedsRecheck)
                {
                    revalidating = true;
                    continue;
                }
                PlannedTestCaseResultItem result = variant.ResultItem;
                // A missing, empty or incomplete result means work remains; one such variant makes
                // the case ready at once.
                if (result == null || result.IsEmptyResult
                    || result.TestResult is not
                    { IsNullOrEmptyResult: false, Mode: not TestResultMode.Incomplete })
                {
                    active = true;
                    break;
                }
            }
            // Example: variant A blocked and B with a complete result gives blocked, while A
            // blocked and B without a result gives ready; a case with no considered variant, such
            // as a missing primary, also counts as ready.
            if (active || !hasVariant) ready++;
            else if (revalidating) blocked++;
            else done++;
        }
        return new(user, name, ready, done, blocked);
    }
}
