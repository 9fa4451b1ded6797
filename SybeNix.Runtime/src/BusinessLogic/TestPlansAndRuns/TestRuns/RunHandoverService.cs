/*
 * Tracks who owns a test run by appending JSON handover entries to the Settings table, scoped to
 * the run; the newest row (highest ID) names the current owner. Permission checks are built from
 * controller calls in CanSee, CanEdit and IsRecipient, and the write paths repeat them inside a
 * ReleaseReviewTransaction after reading users' active flags from the database. ReadContext hands
 * out the newest row ID as a revision, which Handover needs back unchanged before it inserts a new
 * entry. With no row, ownership falls back to the run's last editor or starter.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public static class RunHandoverService
{
    private const string EventFilter = "[Scope]='TestRun' AND [Name]='RunHandover.v1'";
    private const string RunFilter = EventFilter + " AND [ScopeElementID]=@run";

    /// <summary>
    /// Records the first assignment of a run still in Created state. Repeating the call with the
    /// same tester returns without writing, while an existing entry naming someone else raises
    /// InvalidOperationException; permission failures throw UnauthorizedAccessException.
    /// </summary>
    public static void AssignCreatedRun(Project project, User actor, TestRun run, int testerId)
    {
        if (!ReferenceEquals(run.Project,project) || run.State != TestRunState.Created || !CanEdit(project, actor, run))
        {
            throw new UnauthorizedAccessException();
        }
        var tester = project.UserManager.GetUserByID(testerId);
        if (tester is null || tester.ID <= 0 || !IsRecipient(project, tester, run))
        {
            throw new UnauthorizedAccessException();
        }
        // The checks run again after the transaction opens, this time reading IsActive from the
        // Users table, so a user deactivated since the in-memory checks is refused.
        using var tx = new ReleaseReviewTransaction(project);
        if (!Convert.ToBoolean(tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@id", ("@id", actor.ID))) ||
            !Convert.ToBoolean(tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@id", ("@id", tester.ID))) ||
            !CanEdit(project, actor, run) ||
            !IsRecipient(project, tester, run))
        {
            throw new UnauthorizedAccessException();
        }
        var value = tx.Value("SELECT TOP 1 [Value] FROM [Settings] WHERE " + RunFilter + " ORDER BY [ID] DESC", ("@run", run.ID));
        if (value is not null && value is not DBNull)
        {
            if (Decode(value).RecipientId == testerId)
            {
                return;
            }
            throw new InvalidOperationException("The new run already has a different assignment.");
        }
        var entry = new RunHandoverEntry(actor.ID, actor.NameIntelli, tester.ID, tester.NameIntelli, DateTime.UtcNow);
        tx.Execute("INSERT INTO [Settings] ([Name],[Value],[Scope],[ScopeElementID]) VALUES ('RunHandover.v1',@value,'TestRun',@run)",
            ("@value", JsonConvert.SerializeObject(entry)), ("@run", run.ID));
        tx.Commit();
    }

    public static bool CanHandover(Project project, User actor, TestRun run) => IsOpen(run) && CanEdit(project, actor, run);
    private static bool IsOpen(TestRun run) => run.State is TestRunState.Created or TestRunState.Started;

    /// <summary>
    /// Used when no entry exists: the last editor if that user has a positive ID, otherwise the
    /// starter, or null if neither is set.
    /// </summary>
    private static int? LegacyOwner(TestRun run) =>
        run.UserLastEdited is { ID: > 0 } ? run.UserLastEdited.ID : run.UserStarted?.ID;

    private static bool CanEdit(Project project, User actor, TestRun run) =>
        CanSee(project, actor, run) && new TestRunUserActionsController(project, actor).CanEditTestRun();

    /// <summary>
    /// A null, inactive or non-positive-ID user fails the pattern before any controller is built.
    /// </summary>
    private static bool CanSee(Project project, User? user, TestRun run) =>
        user is { ID: > 0, IsActive: true } &&
        new RootNodeTreeController(project, user).CanViewTestPlanRoot() &&
        new TestRunTreeController(project, user).CanViewTestRun(run);

    /// <summary>
    /// A recipient must see the run and its plan and be allowed to continue it; edit rights are not
    /// required.
    /// </summary>
    private static bool IsRecipient(Project project, User user, TestRun run) =>
        CanSee(project, user, run) &&
        new TestPlanController(project).CanUserSeeTestPlan(user, run.TestPlan) &&
        new TestRunUserActionsController(project, user).CanContinueTestRun(run);

    public static RunHandoverContext? ReadContext(Project project, User actor, int runId)
    {
        var run = project.TestRunManager.GetTestRunByID(runId);
        if (run is not { ID: > 0 } || !CanHandover(project, actor, run))
        {
            return null;
        }
        var events = ReadEvents(project, runId);
        // Events are newest first; on an empty array FirstOrDefault yields the default tuple, so
        // Entry is null, Revision is 0 and the owner comes from LegacyOwner.
        var current = events.FirstOrDefault().Entry?.RecipientId ?? LegacyOwner(run);
        // Candidates exclude the current owner and are sorted by name, ignoring case, with ID
        // breaking ties.
        var recipients = project.UserManager.GetAllUsers()
            .Where(u => u.ID != current && IsRecipient(project, u, run))
            .OrderBy(u => u.NameIntelli, StringComparer.CurrentCultureIgnoreCase).ThenBy(u => u.ID)
            .Select(u => new RunHandoverRecipient(u.ID, u.NameIntelli)).ToArray();
        return new RunHandoverContext(run.ID, run.TitleIntelligent, events.FirstOrDefault().Revision,
            recipients, events.Select(e => e.Entry).ToArray());
    }

    /// <summary>
    /// Needs only view rights, and returns an empty array rather than null when the run is missing
    /// or hidden.
    /// </summary>
    public static IReadOnlyList<RunHandoverEntry> ReadHistory(Project project, User? user, int runId)
    {
        var run = project.TestRunManager.GetTestRunByID(runId);
        return run is { ID: > 0 } && CanSee(project, user, run)
            ? ReadEvents(project, runId).Select(e => e.Entry).ToArray()
            : Array.Empty<RunHandoverEntry>();
    }

    private static (int Revision, RunHandoverEntry Entry)[] ReadEvents(Project project, int runId)
    {
        var db = project.DataQuerier;
        return db.ExecuteTable("SELECT [ID],[Value] FROM [Settings] WHERE " + RunFilter + " ORDER BY [ID] DESC",
            db.CreateParameterCollection(db.CreateParameter("@run", runId))).Rows.Cast<DataRow>()
            .Select(r => (Convert.ToInt32(r["ID"]), Decode(r["Value"]))).ToArray();
    }

    /// <summary>
    /// Rows arrive in descending ID order, so the first row seen for a run is its newest. Example:
    /// rows 10 (run 7, recipient 3) and 15 (run 7, recipient 5) give 7 → 5. Runs with no entry are
    /// absent; no legacy owner is filled in.
    /// </summary>
    internal static Dictionary<int, int> ReadOwners(Project project)
    {
        var t = project.DataQuerier.ExecuteTable("SELECT [ScopeElementID],[Value] FROM [Settings] WHERE " + EventFilter + " ORDER BY [ID] DESC");
        var owners = new Dictionary<int, int>();
        foreach (DataRow r in t.Rows)
        {
            var run = Convert.ToInt32(r["ScopeElementID"]);
            if (!owners.ContainsKey(run))
            {
                owners.Add(run, Decode(r["Value"]).RecipientId);
            }
        }
        return owners;
    }

    internal static int? ReadOwner(Project project, int runId)
    {
        var db = project.DataQuerier;
        var value = db.ExecuteValue("SELECT TOP 1 [Value] FROM [Settings] WHERE " + RunFilter + " ORDER BY [ID] DESC",
            db.CreateParameterCollection(db.CreateParameter("@run", runId)));
        return value is null or DBNull ? null : Decode(value).RecipientId;
    }

    /// <summary>
    /// The stored value is cast to string; a JSON null literal deserializes to null and becomes
    /// InvalidDataException.
    /// </summary>
    [SuppressMessage("Performance", "CA1869:Cache and reuse 'JsonSerializerOptions' instances", Justification = "Uses existing Newtonsoft JSON serialization.")]
    private static RunHandoverEntry Decode(object value) =>
        JsonConvert.DeserializeObject<RunHandoverEntry>((string)value)
        ?? throw new InvalidDataException("Invalid run handover record.");

    /// <summary>
    /// Reports an outcome instead of throwing. Cheap checks on loaded objects run first, then
    /// repeat against the database inside the transaction; each early return leaves without calling
    /// Commit.
    /// </summary>
    [SuppressMessage("Performance", "CA1869:Cache and reuse 'JsonSerializerOptions' instances", Justification = "Uses existing Newtonsoft JSON serialization.")]
    public static RunHandoverResult Handover(Project project, User actor, int runId, int recipientUserId, int expectedRevision)
    {
        var run = project.TestRunManager.GetTestRunByID(runId);
        if (run is not { ID: > 0 } || !CanEdit(project, actor, run))
        {
            return new RunHandoverResult(RunHandoverOutcome.Forbidden);
        }
        if (!IsOpen(run))
        {
            return new RunHandoverResult(RunHandoverOutcome.Closed);
        }
        var recipient = project.UserManager.GetUserByID(recipientUserId);
        if (recipient is not { ID: > 0 } || !IsRecipient(project, recipient, run))
        {
            return new RunHandoverResult(RunHandoverOutcome.InvalidRecipient);
        }
        var mailStatus = TestRunHandoverMailStatus.Suppressed;
        using (var tx = new ReleaseReviewTransaction(project))
        {
            if (!Convert.ToBoolean(tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@id", ("@id", actor.ID))) || !CanEdit(project, actor, run))
            {
                return new RunHandoverResult(RunHandoverOutcome.Forbidden);
            }
            if (!Convert.ToBoolean(tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@id", ("@id", recipient.ID))) || !IsRecipient(project, recipient, run))
            {
                return new RunHandoverResult(RunHandoverOutcome.InvalidRecipient);
            }
            // The state is parsed case-insensitively; a missing or unknown value, or any state
            // besides Created or Started, counts as Closed.
            var state = tx.Value("SELECT [State] FROM [TestRuns] WHERE [ID]=@run", ("@run", runId)) as string;
            if (state is null || !Enum.TryParse<TestRunState>(state, true, out var parsedState) || parsedState is not (TestRunState.Created or TestRunState.Started))
            {
                return new RunHandoverResult(RunHandoverOutcome.Closed);
            }
            using var command = tx.Command("SELECT TOP 1 [ID],[Value] FROM [Settings] WHERE " + RunFilter + " ORDER BY [ID] DESC",
                ("@run", runId));
            var revision = 0;
            RunHandoverEntry? current = null;
            using (var reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    revision = reader.GetInt32(0);
                    current = Decode(reader.GetValue(1));
                }
            }
            // Checked before the revision, so resending a request that already took effect reports
            // AlreadyApplied even with a stale revision. Example: revision 42 sent for user 5, row
            // 43 already names user 5.
            if (current?.RecipientId == recipientUserId)
            {
                return new RunHandoverResult(RunHandoverOutcome.AlreadyApplied);
            }
            if (revision != expectedRevision)
            {
                return new RunHandoverResult(RunHandoverOutcome.Conflict);
            }
            // With no entry yet, the legacy owner counts as current, so naming that user is
            // rejected.
            if (current is null && LegacyOwner(run) == recipientUserId)
            {
                return new RunHandoverResult(RunHandoverOutcome.InvalidRecipient);
            }
            var entry = new RunHandoverEntry(actor.ID, actor.NameIntelli, recipient.ID, recipient.NameIntelli, DateTime.UtcNow);
            tx.Execute("INSERT INTO [Settings] ([Name],[Value],[Scope],[ScopeElementID]) VALUES ('RunHandover.v1',@value,'TestRun',@run)",
                ("@value", JsonConvert.SerializeObject(entry)), ("@run", runId));
            // The notification runs in a post-commit callback that assigns mailStatus; the result
            // reports Suppressed unless that callback has run by the time the method returns.
            tx.OnCommittedAfterClose(() =>
                ProjectNotificationService.Publish(project, NotificationKind.RunHandedOver, actor, recipient, NotificationTargetKind.Run, runId, Guid.Empty, () =>
                    mailStatus = TestRunHandoverMail.Notify(project, run, recipient)));
            tx.Commit();
        }
        return new RunHandoverResult(RunHandoverOutcome.Applied, mailStatus);
    }
}
