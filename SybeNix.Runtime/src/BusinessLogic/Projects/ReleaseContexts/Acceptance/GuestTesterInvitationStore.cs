/*
 * Manages guest-tester invitations for one test run. Staff create, list, revoke and monitor
 * invitations, and a guest who holds an invitation id and its secret reads the run and records
 * plain results, quick-test results and screenshots. Every public entry point opens a
 * ReleaseReviewTransaction through Open, then checks the caller with RequireRun (staff) or
 * RequireGuest (guest). Invitations are stored as JSON holding the invitation and its secret hash,
 * in ReleaseAcceptanceInvitations rows whose Purpose is 'GuestTester'. Guest writes go through
 * MutateVariant, and each result item carries an ExecutionRevision that the guest must echo back
 * for the write to proceed.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

using System.Data.Common;
using System.Globalization;
using System.Net;
using System.Net.Mail;
using System.Text;
using Newtonsoft.Json;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Helper;

public sealed class GuestTesterInvitationStore
{
    private const string Filter = " FROM [ReleaseAcceptanceInvitations] WHERE [Purpose]='GuestTester' AND [SnapshotID] IS NULL";
    /// <summary>
    /// Upper bound, in characters, on the notes a guest may submit with a result; InvocationGuard
    /// enforces it before any database work.
    /// </summary>
    public const int MaximumNotesLength = 100_000;
    /// <summary>
    /// 5 * 1024 * 1024 = 5,242,880 bytes, the largest screenshot accepted before the project's own
    /// attachment size limit is also checked.
    /// </summary>
    public const int MaximumScreenshotBytes = 5 * 1024 * 1024;
    /// <summary>
    /// Quick-test shape limits used by SupportsQuickShape. At full size, 200 rows by 50 fields
    /// would be 10,000 cells, which exceeds the 5,000-cell cap, so rows and fields cannot both be
    /// at their maximum.
    /// </summary>
    public const int MaximumQuickRows = 200;
    public const int MaximumQuickFields = 50;
    public const int MaximumQuickCells = 5_000;
    /// <summary>
    /// Budget for the summed length of all normalised cell values in one quick submission, counted
    /// across every row, not per cell.
    /// </summary>
    public const int MaximumQuickTextLength = 500_000;

    /// <summary>
    /// Builds one summary per visible case for the management view. Each summary holds the count of
    /// completed variants and of all variants, the ids of Active invitations covering the case, 1
    /// or 0 for an internal assignment, and the count of assignable variants, which is reported as
    /// 0 once the run is closed.
    /// </summary>
    private static GuestTesterCaseAssignment[] ReadCaseAssignments(
        Project project, IReadOnlyList<GuestTesterSelectionCase> visible,
        ILookup<int, PlannedTestCaseVariant> variants, IReadOnlyList<GuestTesterInvitationProgress> invitations, bool isOpen)
    {
        var internalAssignments = PlannedCaseAssignments.ReadAssignments(project, visible.Select(item => item.Id));
        // Only invitations whose computed Status is Active count. A case listed by two active
        // invitations yields both ids.
        var assigned = invitations.Where(row => row.Status == nameof(GuestTesterInvitationStatus.Active))
            .SelectMany(row => row.Invitation.CaseIds.Select(id => (id, row.Invitation.Id))).ToLookup(item => item.id, item => item.Id);
        return visible.Select(item =>
        {
            // A lookup returns an empty sequence for a missing key, so a case without visible
            // variants reports 0 of 0.
            var all = variants[item.Id].ToArray();
            return new GuestTesterCaseAssignment(item.Id, item.Title, all.Count(VariantCompleted),
                all.Length, assigned[item.Id].ToArray(), internalAssignments.ContainsKey(item.Id) ? 1 : 0,
                isOpen ? all.Count(IsAssignableVariant) : 0);
        }).ToArray();
    }

    /// <summary>
    /// With test variants turned off, only each case's primary variant is kept. A variant whose
    /// case has no primary variant is then dropped.
    /// </summary>
    private static IEnumerable<PlannedTestCaseVariant> VisibleVariants(
        Project project, SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun run,
        IReadOnlySet<int> caseIds) => run
            .GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .Where(item => caseIds.Contains(item.PlannedTestCaseID)
                && (project.Settings.UseTestVariants
                    || item.PlannedTestCase.PrimaryVariant?.ID == item.ID));

    /// <summary>
    /// A variant is open to assignment only while it has no result item. A quick variant also needs
    /// a style and a row/field shape within the quick limits.
    /// </summary>
    private static bool IsAssignableVariant(PlannedTestCaseVariant variant)
        => variant.ResultItem == null
           && (!variant.PlannedTestCase.IsQuick
               || variant.PlannedTestCase.QuickStyle is { } style
               && SupportsQuickShape(QuickRows(variant), QuickFields(style)));

    /// <summary>
    /// A coordinated invitation counts a variant as done whenever it has a closable result, whoever
    /// recorded it. An uncoordinated one counts only results recorded under this invitation.
    /// </summary>
    private static bool InvitationVariantCompleted(PlannedTestCaseVariant variant, GuestTesterInvitation invitation)
        => invitation.Coordinated
            ? VariantCompleted(variant)
            : IsGuestResult(variant.ResultItem, invitation.Id);

    private static bool VariantCompleted(PlannedTestCaseVariant variant)
    {
        // Requires an item that is not empty and whose result is closable. A null item fails the
        // pattern.
        if (variant.ResultItem is not { IsEmptyResult: false, TestResult.IsClosable: true })
        {
            return false;
        }

        if (!variant.PlannedTestCase.IsQuick)
        {
            return true;
        }

        // A quick variant with zero rows is not complete, because All would otherwise return true
        // on an empty set.
        var rows = variant.PlannedQuickRows.ToArray();
        return rows.Length != 0 && rows.All(row =>
        {
            // A row without a detail item looks up ID 0. Because a null lookup fails the `== true`
            // test, such a row keeps the variant incomplete.
            var result = row.Project.TestRunManager.GetTestResultByID(
                row.DetailResultItem?.TestResultID ?? 0);
            return result?.IsClosable == true;
        });
    }

    /// <summary>
    /// Expiry is exclusive: at exactly ExpiresUtc the invitation is no longer active.
    /// </summary>
    private static bool IsActive(GuestTesterInvitation invitation, DateTime nowUtc)
        => invitation.RevokedUtc is null
           && invitation.ExpiresUtc > nowUtc;

    /// <summary>
    /// Precedence is Revoked, then Expired, then the run state. For example, an invitation that is
    /// both revoked and past expiry reports Revoked.
    /// </summary>
    private static string InvitationStatus(GuestTesterInvitation invitation, bool isOpen, DateTime nowUtc)
        => invitation.RevokedUtc is not null
            ? nameof(GuestTesterInvitationStatus.Revoked)
            : invitation.ExpiresUtc <= nowUtc
                ? nameof(GuestTesterInvitationStatus.Expired)
                : isOpen ? nameof(GuestTesterInvitationStatus.Active) : nameof(GuestTesterInvitationStatus.RunClosed);

    public GuestTesterInvitationCreated Create(
        Project project,
        User editor,
        int runId,
        GuestTesterInvitationRequest request,
        Func<Guid, Guid, DateTimeOffset, bool> reserve,
        DateTime nowUtc)
    {
        // Null inputs become empty strings, so the length checks below treat a missing name as
        // length 0 and reject it.
        var name = request.Name?.Trim() ?? "";
        var email = request.Email?.Trim() ?? "";
        var greeting = request.Greeting?.Trim() ?? "";
        if (request.RequestId == Guid.Empty || name.Length is 0 or > 200
            || email.Length > 254 || greeting.Length > 2000
            || (email.Length > 0 && (!MailAddress.TryCreate(email, out var address)
                || address.Address != email))
            || nowUtc.Kind != DateTimeKind.Utc || request.ExpiresUtc.Kind != DateTimeKind.Utc
            || request.ExpiresUtc <= nowUtc || request.ExpiresUtc > nowUtc.AddDays(30)
            || request.CaseIds == null || (request.AllUnassigned
                ? request.CaseIds.Count != 0
                : request.CaseIds.Count == 0 || request.CaseIds.Any(id => id <= 0)))
        {
            throw new ReleaseReviewConflictException("InvitationInvalid");
        }

        using var tx = Open(project);
        // Passing true requires the run to be Unstarted or Running, so no invitation can be
        // created for a finished run.
        var run = RequireRun(tx, project, editor, runId, true);
        // RequestId acts as an idempotency key: a replayed request fails instead of inserting a
        // second invitation.
        if (Convert.ToInt32(tx.Value(
            "SELECT COUNT(*) FROM [ReleaseAcceptanceInvitations] WHERE [CreateRequestID]=@Request",
            ("@Request", request.RequestId.ToString("D")))) != 0)
        {
            throw new ReleaseReviewConflictException("InvitationAlreadyCreated");
        }
        var caseTree = new PlannedTestCaseTreeController(project, editor);
        // Cases the creating editor can see now. Later checks reject any requested id outside this
        // set.
        var available = run.GetAllPlannedTestCases()
            .Where(item => item.ID > 0 && caseTree.CanViewPlannedTestCase(item))
            .Select(item => item.ID).ToHashSet();
        // A coordinated request is blocked by every active invitation's cases. An uncoordinated
        // request is blocked only by cases of active coordinated invitations, so uncoordinated
        // invitations may overlap each other.
        var activeScopes = new HashSet<int>(ReadInvitations(tx, project, runId)
            .Where(item => (request.Coordinated || item.Coordinated) && IsActive(item, nowUtc))
            .SelectMany(item => item.CaseIds));
        // Evaluated lazily and enumerated again below, after any table lock is taken.
        var candidates = (IEnumerable<int>)available.Where(id => !activeScopes.Contains(id));
        if (request.Coordinated)
        {
            // For coordinated invitations, candidates narrow to cases that still have at least one
            // assignable visible variant.
            candidates = VisibleVariants(project, run, available)
                .Where(IsAssignableVariant)
                .Select(variant => variant.PlannedTestCaseID).Distinct()
                .Where(id => !activeScopes.Contains(id));
        }
        int[] caseIds;
        if (request.AllUnassigned)
        {
            // Locks the internal assignment table for the transaction. The fallback
            // TABLOCK,HOLDLOCK read keeps a table lock until commit, so the unassigned set cannot
            // shift before the insert.
            if (!tx.TryLockVistaTable("RunnableTestCaseAssignments"))
            {
                tx.Value("SELECT COUNT(*) FROM [RunnableTestCaseAssignments] WITH (TABLOCK,HOLDLOCK)");
            }

            // Cases with any internal assignment are excluded, and the remaining ids are sorted
            // ascending.
            var assigned = PlannedCaseAssignments.ReadAssignments(project, available);
            caseIds = candidates
                .Where(id => !assigned.ContainsKey(id))
                .Order().ToArray();
        }
        else
        {
            // Explicit ids are de-duplicated and sorted, so [5,3,5] is stored as [3,5].
            caseIds = request.CaseIds.Distinct().Order().ToArray();
        }

        // Any id the editor cannot see rejects the whole request rather than being silently
        // dropped.
        if (caseIds.Any(id => !available.Contains(id)))
        {
            throw new ReleaseReviewConflictException("InvitationInvalid");
        }

        // Explicit ids must all be current candidates. An empty result reports "InvitationInvalid"
        // only for an uncoordinated request; for example, an uncoordinated AllUnassigned request
        // on a run whose cases are all assigned gives caseIds of length 0 and so
        // "InvitationInvalid".
        if (caseIds.Length == 0 || !request.AllUnassigned && caseIds.Except(candidates).Any())
        {
            throw new ReleaseReviewConflictException(request.Coordinated || caseIds.Length != 0
                ? "GuestTesterCaseUnavailable" : "InvitationInvalid");
        }

        var projectId = ReleaseAcceptanceStore.ReadProjectIdentity(tx, project);
        var id = Guid.NewGuid();
        // The reserve callback runs before the insert and before commit. It receives the project
        // identity, the new id and the expiry, and a false result aborts with
        // "GuestTesterLimitReached".
        if (!reserve(projectId, id, new DateTimeOffset(request.ExpiresUtc)))
        {
            throw new ReleaseReviewConflictException("GuestTesterLimitReached");
        }
        // Only the hash of the secret is persisted. The plaintext secret leaves this method once,
        // inside the returned GuestTesterInvitationCreated.
        var secret = InvitationSecret.Create();
        var invitation = new GuestTesterInvitation(id, projectId, runId, name, email,
            greeting, nowUtc, request.ExpiresUtc, editor.UniqueID, editor.ID, caseIds,
            null, Coordinated: request.Coordinated);
        // TargetID holds the run id as an invariant string, which ReadInvitations later filters
        // on.
        tx.Execute("""
                   INSERT INTO [ReleaseAcceptanceInvitations] ([ID],[CreateRequestID],[Purpose],[TargetKind],[TargetID],[Invitation])
                   VALUES (@Id,@Request,'GuestTester','run',@Target,@Data)
                   """, ("@Id", id.ToString("D")), ("@Request", request.RequestId.ToString("D")),
            ("@Target", RunKey(runId)),
            ("@Data", JsonConvert.SerializeObject(new Stored(
                invitation, ReleaseAcceptanceStore.Hash(secret)))));
        tx.Commit();
        return new GuestTesterInvitationCreated(invitation, secret);
    }

    /// <summary>
    /// Listing does not require an open run, so invitations stay visible after the run closes.
    /// </summary>
    public IReadOnlyList<GuestTesterInvitation> List(Project project, User editor, int runId)
    {
        using var tx = Open(project);
        RequireRun(tx, project, editor, runId, false);
        return ReadInvitations(tx, project, runId);
    }

    private static IReadOnlyList<GuestTesterInvitation> ReadInvitations(
        ReleaseReviewTransaction tx, Project project, int runId)
    {
        var projectId = ReleaseAcceptanceStore.ReadProjectIdentity(tx, project);
        // Besides the SQL filter on TargetID, each decoded row must match this project's identity
        // and run id to be returned.
        using var cmd = tx.Command("SELECT [Invitation] FROM [ReleaseAcceptanceInvitations] "
                                   + "WHERE [Purpose]='GuestTester' AND [SnapshotID] IS NULL AND [TargetID]=@Run",
            ("@Run", RunKey(runId)));
        using var reader = cmd.ExecuteReader();
        var invitations = new List<GuestTesterInvitation>();
        while (reader.Read())
        {
            var invitation = Decode(reader.GetString(0)).Invitation;
            if (invitation.ProjectId == projectId && invitation.RunId == runId)
            {
                invitations.Add(invitation);
            }
        }
        // Newest invitations come first.
        return invitations.OrderByDescending(invitation => invitation.CreatedUtc).ToArray();
    }

    public GuestTesterInvitation Revoke(Project project, User editor, int runId, Guid id, DateTime nowUtc)
    {
        using var tx = Open(project);
        RequireRun(tx, project, editor, runId, false);
        var stored = Find(tx, project, id);
        var invitation = stored.Invitation;
        // An id that belongs to another run is reported as unavailable, the same as a missing one.
        if (invitation.RunId != runId)
        {
            throw Unavailable();
        }

        // Revoking twice is a no-op that returns the first revocation time without writing.
        if (invitation.RevokedUtc != null)
        {
            return invitation;
        }

        invitation = invitation with { RevokedUtc = nowUtc };
        // Rewrites the whole stored JSON. The `with` expression keeps the existing secret hash.
        tx.Execute("UPDATE [ReleaseAcceptanceInvitations] SET [Invitation]=@Data "
                   + "WHERE [ID]=@Id AND [Purpose]='GuestTester'",
            ("@Id", id.ToString("D")), ("@Data", JsonConvert.SerializeObject(stored with { Invitation = invitation })));
        tx.Commit();
        return invitation;
    }

    public GuestTesterInvitation ReadGuest(Project project, Guid id, string secret, DateTime nowUtc)
    {
        // Checks the secret's format before any transaction or database access.
        InvitationSecret.Validate(secret);
        using var tx = Open(project);
        return RequireGuest(tx, project, id, secret, nowUtc).Invitation;
    }

    private static TestRun RequireRun(
        ReleaseReviewTransaction tx, Project project, User editor, int runId, bool open)
    {
        // Re-reads the user row so that a deactivated user, or one whose UniqueID no longer
        // matches the in-memory User, fails even if the object is stale.
        var activeGuid = tx.Value("SELECT [UniqueID] FROM [Users] WHERE [ID]=@User AND [IsActive]=1", ("@User", editor.ID));
        // Every view check must pass: the editor belongs to this project, the run and its plan
        // exist with positive ids, and the editor can see the plan root, the plan and the run.
        var selected = editor.Project == project && Guid.TryParse(Convert.ToString(activeGuid, CultureInfo.InvariantCulture), out var activeGuid2) && activeGuid2 == editor.UniqueID
                       && project.TestRunManager.GetTestRunByID(runId) is { ID: > 0 } value
                       && value.TestPlan is { ID: > 0 } plan
                       && new RootNodeTreeController(project, editor).CanViewTestPlanRoot()
                       && new TestPlanController(project).CanUserSeeTestPlan(editor, plan)
                       && new TestRunTreeController(project, editor).CanViewTestRun(value)
            ? value
            : null;
        // Beyond viewing, the editor must be able to edit the run, and when `open` is true the run
        // must be Unstarted or Running. Each failure raises the same Unavailable error.
        if (selected == null
            || !new TestRunUserActionsController(project, editor).CanEditTestRun(selected)
            || open && selected.State is not (TestRunState.Unstarted or TestRunState.Running))
        {
            throw Unavailable();
        }
        return selected;
    }

    private static ReleaseReviewTransaction Open(Project project)
    {
        // Refuses to run against a database lacking the guest invitation column on result items.
        if (!project.DataQuerier.ContainsTableColumn(
                "[RunnableTestCaseResultItems]", "[GuestTesterInvitationId]"))
        {
            throw new ProjectSchemaUpgradeRequiredException();
        }

        var tx = new ReleaseReviewTransaction(project);
        try
        {
            // Source locks are taken first, and the data caches are invalidated after them, so
            // reads in this transaction come from the database and not from cached state.
            ReleaseReviewSourceLocks.Acquire(tx);
            project.DataQuerier.CacheManager?.InvalidateData(new[]
            {
                "Users", "UserMemberships", "UserGroups", "ObjectPermissions", "TestRuns", "TestPlans", "RunnableTestCases",
                "RunnableTestCaseAssignments", "RunnableTestCaseVariants",
                "RunnableTestCaseResultItems", "RunnableTestCaseResultItemDetails"
            });
            ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
            return tx;
        }
        catch
        {
            // The transaction is disposed only on failure; on success the caller owns it and must
            // dispose it.
            tx.Dispose();
            throw;
        }
    }

    private static Stored Find(ReleaseReviewTransaction tx, Project project, Guid id)
    {
        // A missing row, or a non-string value, yields Unavailable.
        var json = tx.Value("SELECT [Invitation] FROM [ReleaseAcceptanceInvitations] "
                            + "WHERE [Purpose]='GuestTester' AND [SnapshotID] IS NULL AND [ID]=@Id",
            ("@Id", id.ToString("D"))) as string
                   ?? throw Unavailable();
        var stored = Decode(json);
        // An invitation stored under another project identity is treated as nonexistent.
        if (stored.Invitation.ProjectId != ReleaseAcceptanceStore.ReadProjectIdentity(tx, project))
        {
            throw Unavailable();
        }
        return stored;
    }

    /// <summary>
    /// A JSON null also maps to Unavailable.
    /// </summary>
    private static Stored Decode(string json) => JsonConvert.DeserializeObject<Stored>(json) ?? throw Unavailable();
    private static string RunKey(int id) => id.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns the exception instead of throwing it, so callers can use it in `throw` and `??`
    /// expressions.
    /// </summary>
    private static UnauthorizedAccessException Unavailable() => new("InvitationUnavailable");

    /// <summary>
    /// Records a plain, non-quick result for one variant on behalf of a guest.
    /// </summary>
    public void SaveResult(
        Project project,
        Guid invitationId,
        string secret,
        int variantId,
        int resultId,
        string notes,
        int expectedRevision,
        TimeProvider time)
    {
        InvocationGuard(secret, variantId, resultId, notes, expectedRevision);
        MutateVariant(project, invitationId, secret, variantId, time, (tx, current, currentRun, variant) =>
        {
            if (variant.PlannedTestCase.IsQuick)
            {
                throw new ReleaseReviewConflictException("GuestTesterResultUnavailable");
            }

            var item = variant.ResultItem;
            // A null edit means the existing item belongs to a staff tester or another invitation.
            // A missing item yields revision 0, so the first save must send 0.
            var edit = GetResultEdit(tx, item, invitationId);
            if (edit == null || edit.Revision != expectedRevision)
            {
                throw new ReleaseReviewConflictException("GuestTesterResultChanged");
            }

            // Only results marked selectable by end users are accepted.
            var result = SelectableResults(project).SingleOrDefault(value => value.ID == resultId)
                         ?? throw new ReleaseReviewConflictException("GuestTesterResultInvalid");
            // Identical result and trimmed notes return early, with no store, no revision bump and
            // no audit entry.
            if (edit.ResultId == resultId && string.Equals(
                    edit.Notes, notes?.Trim() ?? "", StringComparison.Ordinal))
            {
                return;
            }
            bool inserting = item == null;
            item ??= project.TestRunManager.CreateNewPlannedTestCaseResultItem(null);
            item.PlannedTestCaseVariant = variant;
            item.PlannedTestCase = variant.PlannedTestCase;
            // The guest execution marker replaces any testing user, which is what GetResultEdit
            // later checks to accept further guest edits.
            item.GuestExecution = new GuestTestExecution(invitationId, current.Name);
            item.TestingUser = null;
            item.TestResult = result;
            StoreNotes(item, notes);
            item.DateFinished = time.GetLocalNow().LocalDateTime;
            item.Store();
            if (inserting)
            {
                // Only a newly created item is linked to the chain of its planned case.
                new ChainingManager(project).LinkChainElementToOtherChainElement(
                    item, variant.PlannedTestCase);
            }
            // Advances the revision only if it still equals the expected value; for example,
            // expected 3 becomes 4 only while the row still holds 3.
            tx.Execute(
                "UPDATE [RunnableTestCaseResultItems] SET [ExecutionRevision]=@Next "
                + "WHERE [ID]=@Id AND COALESCE([ExecutionRevision],0)=@Current",
                ("@Next", expectedRevision + 1), ("@Id", item.ID),
                ("@Current", expectedRevision));
            // The first guest result moves an Unstarted run to Running.
            StartRun(currentRun, time);
            AuditGuest(project, invitationId, item.TableName, item.ID, time);
        });
    }

    /// <summary>
    /// Runs a guest mutation of one variant under locks. The first transaction only resolves the
    /// variant and is disposed without commit, releasing the source locks before the run and
    /// variant locks are taken.
    /// </summary>
    private static void MutateVariant(
        Project project, Guid invitationId, string secret, int variantId, TimeProvider time,
        Action<ReleaseReviewTransaction, GuestTesterInvitation, TestRun, PlannedTestCaseVariant> mutate)
    {
        PlannedTestCaseVariant variant;
        using (var tx = Open(project))
        {
            var (invitation, creator, run) = RequireGuest(tx, project, invitationId, secret, time.GetUtcNow().UtcDateTime);
            variant = EligibleVariants(project, invitation, creator, run).SingleOrDefault(item => item.ID == variantId)
                      ?? throw Unavailable();
        }

        // The run lock is taken before the variant lock. CanEdit is false when the variant is
        // already locked elsewhere.
        using var runLock = project.LockManager.Lock(variant.PlannedTestCase.TestRun);
        using var guard = project.LockManager.Lock(variant, false);
        if (!guard.CanEdit)
        {
            throw new ReleaseReviewConflictException("GuestTesterResultLocked");
        }
        // The guest and variant are re-validated inside the second transaction, because
        // revocation, expiry or permission changes may occur while the locks are being taken.
        var transaction = Open(project);
        Exception failure = null;
        try
        {
            var (invitation, creator, run) = RequireGuest(transaction, project, invitationId, secret, time.GetUtcNow().UtcDateTime);
            var current = EligibleVariants(project, invitation, creator, run).SingleOrDefault(item => item.ID == variantId)
                          ?? throw Unavailable();
            mutate(transaction, invitation, run, current);
            // Commit happens only when the callback returns normally. Its early returns still
            // commit, with nothing written.
            transaction.Commit();
        }
        catch (Exception exception)
        {
            failure = exception;
            throw;
        }
        finally
        {
            // A dispose error after a failed mutation is combined with that failure. A dispose
            // error after a successful commit propagates unchanged, because the filter is false.
            try
            {
                transaction.Dispose();
            }
            catch (Exception cleanup) when (failure != null)
            {
                throw new AggregateException("Guest test result mutation and cleanup failed.", failure, cleanup);
            }
        }
    }

    /// <summary>
    /// Only an unstarted run is moved to Running. The start date is set only if it was never set.
    /// </summary>
    private static void StartRun(TestRun run, TimeProvider time)
    {
        if (run.State != TestRunState.Unstarted)
        {
            return;
        }

        if (run.DateStarted == DateTime.MinValue)
        {
            run.DateStarted = time.GetLocalNow().LocalDateTime;
        }

        run.State = TestRunState.Running;
        run.Store();
    }

    private static void StoreNotes(PlannedTestCaseResultItem item, string notes)
    {
        // Notes are trimmed, HTML-encoded, and their line breaks turned into <br>. For example,
        // "a<b\r\nc" becomes "a&lt;b<br>c". GetResultEdit reverses this before comparing.
        var encoded = WebUtility.HtmlEncode(notes?.Trim() ?? "").Replace("\r\n", "\n").Replace("\n", "<br>");
        // The raw and display descriptions receive the same encoded text.
        item.DescriptionRaw = encoded;
        item.Description = encoded;
    }

    /// <summary>
    /// Writes a change-log entry naming the invitation, since the result item itself has no testing
    /// user.
    /// </summary>
    private static void AuditGuest(Project project, Guid invitationId, string table, int id, TimeProvider time)
    {
        var audit = project.ChangeLogManager.CreateNewChangeLogItem();
        audit.DateOfOperation = time.GetLocalNow().LocalDateTime;
        audit.OperationType = ChangeLogOperationType.CreateOrUpdate;
        audit.ReferingTableName = table;
        audit.ReferingTableID = id;
        audit.Remarks = $"Guest tester invitation {invitationId:D}";
        audit.Store();
    }

    private static void InvocationGuard(string secret, int variantId, int resultId, string notes, int revision)
    {
        // Callers without a result id pass 1 to satisfy the check. Null notes are accepted.
        InvitationSecret.Validate(secret);
        if (variantId <= 0 || resultId <= 0 || revision < 0 || notes?.Length > MaximumNotesLength)
        {
            throw new ReleaseReviewConflictException("GuestTesterResultInvalid");
        }
    }

    /// <summary>
    /// Visibility uses the invitation creator's current permissions, so a case the creator can no
    /// longer view drops out of the guest's scope.
    /// </summary>
    private static IEnumerable<PlannedTestCaseVariant> EligibleVariants(
        Project project, GuestTesterInvitation invitation, User creator, TestRun run)
    {
        var tree = new PlannedTestCaseTreeController(project, creator);
        var selected = invitation.CaseIds.ToHashSet();
        return run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .Where(variant => selected.Contains(variant.PlannedTestCaseID)
                              && (project.Settings.UseTestVariants
                                  || variant.PlannedTestCase.PrimaryVariant?.ID == variant.ID)
                              && tree.CanViewPlannedTestCase(variant.PlannedTestCase));
    }

    /// <summary>
    /// Ordered by position and then ID, giving a stable order for dropdowns and keyboard shortcuts.
    /// </summary>
    private static IEnumerable<TestResult> SelectableResults(Project project)
        => project.TestResultManager.GetAllTestResults()
            .Where(result => result.IsSelectableByEndUser)
            .OrderBy(result => result.OrderPosition).ThenBy(result => result.ID);

    /// <summary>
    /// Returns revision 0 with no result for a missing item, the current state for an item owned by
    /// this invitation, and null for any other owner.
    /// </summary>
    private static GuestTesterResultEdit GetResultEdit(
        ReleaseReviewTransaction tx, PlannedTestCaseResultItem? item, Guid invitationId)
    {
        if (item == null)
        {
            return new GuestTesterResultEdit(0, null, "");
        }

        var guest = item.ActiveGuestExecution;
        if (guest == null || guest.InvitationId != invitationId)
        {
            return null;
        }

        var revision = Convert.ToInt32(tx.Value(
            "SELECT COALESCE([ExecutionRevision],0) FROM [RunnableTestCaseResultItems] WHERE [ID]=@Id",
            ("@Id", item.ID)));
        // Reverses StoreNotes, for example "a&lt;b<br>c" becomes "a<b\nc", so SaveResult can
        // compare it with the trimmed notes just submitted.
        var notes = item.GetDescriptionRaw(default) ?? "";
        return new GuestTesterResultEdit(
            revision, item.TestResultID, WebUtility.HtmlDecode(notes.Replace("<br>", "\n")));
    }

    public void AddScreenshot(
        Project project, Guid invitationId, string secret, int variantId, int expectedRevision,
        byte[] image, string contentType, TimeProvider time)
    {
        // The guard runs with resultId 1 and no notes, so only the secret, variant and revision
        // are checked.
        InvocationGuard(secret, variantId, 1, null, expectedRevision);
        // Only PNG and JPEG content types map to an extension; any other type yields "" and is
        // rejected.
        var extension = contentType switch { "image/png" => "png", "image/jpeg" => "jpg", _ => "" };
        if (extension.Length == 0 || image.Length == 0 || image.Length > MaximumScreenshotBytes)
        {
            throw new ReleaseReviewConflictException("GuestTesterImageInvalid");
        }
        MutateVariant(project, invitationId, secret, variantId, time, (tx, _, _, variant) =>
        {
            var item = variant.ResultItem;
            var edit = GetResultEdit(tx, item, invitationId);
            // A screenshot requires an existing result item owned by this invitation. Adding one
            // leaves ExecutionRevision unchanged.
            if (item == null || edit == null || edit.Revision != expectedRevision)
            {
                throw new ReleaseReviewConflictException("GuestTesterResultChanged");
            }
            var limitMb = project.Settings.MaxAttachmentSizeMB;
            var allowed = project.Settings.AllowedAttachmentExtensions;
            // A limit of 0 or less disables the size check; with 2 MB the cap is 2,097,152 bytes.
            // An empty extension list allows any image. Entries such as "*.JPEG" are trimmed of
            // leading '*' and '.' and compared case-insensitively, with "jpeg" also accepting jpg.
            if (limitMb > 0 && image.Length > limitMb * 1024L * 1024L
                || allowed is { Length: > 0 } && !allowed.Any(value =>
                    value.Trim().TrimStart('*', '.').Equals(extension, StringComparison.OrdinalIgnoreCase)
                    || (extension == "jpg" && value.Trim().TrimStart('*', '.')
                        .Equals("jpeg", StringComparison.OrdinalIgnoreCase))))
            {
                throw new ReleaseReviewConflictException("GuestTesterImageInvalid");
            }
            var attachment = project.AttachmentManager.ImportFile(
                image, "screenshot." + extension, item, null);
            AuditGuest(project, invitationId, attachment.TableName, attachment.ID, time);
        });
    }

    /// <summary>
    /// Records a quick-test result: one set of cell values per quick row, cumulated into an overall
    /// result.
    /// </summary>
    public void SaveQuickResult(
        Project project,
        Guid invitationId,
        string secret,
        int variantId,
        IReadOnlyList<GuestTesterQuickRowInput> inputs,
        string notes,
        int expectedRevision,
        TimeProvider time)
    {
        InvocationGuard(secret, variantId, 1, notes, expectedRevision);
        MutateVariant(project, invitationId, secret, variantId, time, (tx, invitation, run, variant) =>
        {
            if (!variant.PlannedTestCase.IsQuick || variant.PlannedTestCase.QuickStyle is not { } style)
            {
                throw new ReleaseReviewConflictException("GuestTesterResultUnavailable");
            }
            var item = variant.ResultItem;
            var edit = GetResultEdit(tx, item, invitationId);
            if (edit == null || edit.Revision != expectedRevision)
            {
                throw new ReleaseReviewConflictException("GuestTesterResultChanged");
            }
            var rows = QuickRows(variant);
            var fields = QuickFields(style);
            // Inputs must list the variant's rows in exactly the order QuickRows produces.
            if (!SupportsQuickShape(rows, fields)
                || !inputs.Select(input => input.RowId).SequenceEqual(rows.Select(row => row.ID)))
            {
                throw InvalidQuickResult();
            }
            var prepared = PlanQuickRows(project, rows, fields, inputs);
            // An existing item with no changed row and identical notes needs no write. A new item
            // is always written.
            if (item != null
                && prepared.All(plan => !plan.Changed)
                && string.Equals(edit.Notes, notes?.Trim() ?? "", StringComparison.Ordinal))
            {
                return;
            }

            // Normalise every row as one complete quick-test promise before
            // mutating any sibling. A valid later row must never already be
            // committed when an earlier row is rejected.
            var inserting = item == null;
            item ??= project.TestRunManager.CreateNewPlannedTestCaseResultItem(null);
            item.PlannedTestCaseVariant = variant;
            item.PlannedTestCase = variant.PlannedTestCase;
            item.GuestExecution = new GuestTestExecution(invitationId, invitation.Name);
            item.TestingUser = null;
            StoreNotes(item, notes);
            if (inserting)
            {
                // A new item is stored before its rows so it has an ID for the detail rows and the
                // chain link.
                item.Store();
                new ChainingManager(project).LinkChainElementToOtherChainElement(
                    item, variant.PlannedTestCase);
            }
            // Only rows whose values or row result differ are written.
            foreach (var rowPlan in prepared.Where(plan => plan.Changed))
            {
                item.StoreQuickResultRow(variant, rowPlan.Row, rowPlan.Existing, null, rowPlan.Result,
                    rowPlan.Cells, null);
            }

            // The overall result is cumulated from all detail rows. A null cumulation falls back
            // to the project's empty result.
            item.TestResult = TestResultCumulationController
                .Cumulate(item.Details, project, $"Guest quick test, run {run.ID}.", null)
                .TestResult
                ?? TestResult.GetEmpty(project);
            item.DateFinished = time.GetLocalNow().LocalDateTime;
            item.Store();
            // Uses the same revision bump as SaveResult.
            tx.Execute(
                "UPDATE [RunnableTestCaseResultItems] SET [ExecutionRevision]=@Next "
                + "WHERE [ID]=@Id AND COALESCE([ExecutionRevision],0)=@Current",
                ("@Next", expectedRevision + 1), ("@Id", item.ID),
                ("@Current", expectedRevision));
            StartRun(run, time);
            AuditGuest(project, invitationId, item.TableName, item.ID, time);
        });
    }

    /// <summary>
    /// Normalises and checks every submitted cell for all rows before anything is written, and
    /// returns per-row plans. Any bad cell rejects the whole submission.
    /// </summary>
    private static IReadOnlyList<GuestQuickRowPlan> PlanQuickRows(
        Project project,
        PlannedTestCaseQuickRow[] rows,
        QuickStyleField[] fields,
        IReadOnlyList<GuestTesterQuickRowInput> inputs)
    {
        var result = new List<GuestQuickRowPlan>(rows.Length);
        var textBytes = 0;
        for (var rowIndex = 0; rowIndex < rows.Length; rowIndex++)
        {
            var row = rows[rowIndex];
            var existing = row.DetailResultItem;
            var submitted = inputs[rowIndex].Cells;
            // Each row's cells must list the field ids in the same order as QuickFields.
            if (!submitted.Select(cell => cell.FieldId).SequenceEqual(
                    fields.Select(field => field.ID)))
            {
                throw InvalidQuickResult();
            }
            var cells = new (QuickStyleField Field, string Raw)[fields.Length];
            var overall = existing?.TestResult;
            // Rows without an existing detail item are always treated as changed.
            var changed = existing == null;
            for (var fieldIndex = 0; fieldIndex < fields.Length; fieldIndex++)
            {
                var field = fields[fieldIndex];
                var normalised = QuickResultRowValues.Normalize(
                    project, field, ParseGuestQuickValue(field, submitted[fieldIndex].Value));
                if (normalised.Code != QuickResultCellCode.Succeeded)
                {
                    throw InvalidQuickResult();
                }
                // The text budget accumulates across all rows; for example, 200 rows averaging
                // 2,600 characters exceed 500,000.
                textBytes += normalised.ValueRaw?.Length ?? 0;
                if (textBytes > MaximumQuickTextLength)
                {
                    throw InvalidQuickResult();
                }
                // When a row has several result fields, the last one in field order sets the row's
                // overall result.
                if (field.FieldMainType is QuickStyleFieldMainType.ResultAsDropDownList
                    or QuickStyleFieldMainType.ResultGeneric)
                {
                    overall = normalised.ResultDefinition;
                }
                cells[fieldIndex] = (field, normalised.ValueRaw);
                changed |= !string.Equals(
                    existing?.Cells.GetCellForStyleField(field)?.ValueRaw,
                    normalised.ValueRaw, StringComparison.Ordinal);
            }
            // A change of row result alone also marks the row changed; for example, 0 before and 7
            // now.
            changed |= (existing?.TestResultID ?? 0) != (overall?.ID ?? 0);
            result.Add(new GuestQuickRowPlan(row, existing, overall, cells, changed));
        }
        return result;
    }

    /// <summary>
    /// Converts guest form strings into the types Normalize expects. An empty string becomes null,
    /// and unparsable text is passed through for Normalize to judge.
    /// </summary>
    private static object ParseGuestQuickValue(QuickStyleField field, object value)
    {
        if (value is not string raw)
        {
            return value;
        }
        if (raw.Length == 0)
        {
            return null;
        }
        if (field.FieldMainType == QuickStyleFieldMainType.ResultAsDropDownList
            || (field.FieldMainType == QuickStyleFieldMainType.ResultGeneric
                && field.FieldType == QuickStyleFieldType.NumericIntegerUpDown))
        {
            // Parses with the invariant culture and Integer style, so "12" gives 12 while "1,000"
            // stays a string.
            return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                ? number
                : raw;
        }
        if (field.FieldMainType == QuickStyleFieldMainType.InputGeneric
            || (field.FieldMainType == QuickStyleFieldMainType.ResultGeneric
                && field.FieldType == QuickStyleFieldType.CheckBox))
        {
            // bool.TryParse ignores case, so "True" and "false" both parse.
            return bool.TryParse(raw, out var boolean) ? boolean : raw;
        }
        return raw;
    }

    private static ReleaseReviewConflictException InvalidQuickResult()
        => new("GuestTesterResultInvalid");

    /// <summary>
    /// Builds the guest's editable view of a quick variant. It returns null when there is no owned
    /// edit or the shape exceeds the limits.
    /// </summary>
    private static GuestTesterQuickEdit ReadQuickEdit(
        PlannedTestCaseVariant variant,
        GuestTesterResultEdit result)
    {
        if (result is null || variant.PlannedTestCase.QuickStyle is not { } style)
        {
            return null;
        }
        var rows = QuickRows(variant);
        var fields = QuickFields(style);
        if (!SupportsQuickShape(rows, fields))
        {
            return null;
        }
        // InputGeneric fields become read-only planned inputs shown beside each row. The remaining
        // fields are the editable ones.
        var visibleFields = style.Fields.Where(field => field.FieldMainType == QuickStyleFieldMainType.InputGeneric)
            .OrderBy(field => field.OrderPosition).ThenBy(field => field.ID).ToArray();
        return new GuestTesterQuickEdit(result,
            fields.Select(ReadQuickField).ToArray(),
            rows.Select(row =>
        {
            var detail = row.DetailResultItem;
            return new GuestTesterQuickRow(row.ID,
                visibleFields.Select(field => new GuestTesterQuickInput(
                    field.Name ?? "",
                    Text(row.PlannedCells.GetCellForStyleField(field)?.Value ?? field.FieldInfo.DefaultValueExpanded))).ToArray(),
                fields.Select(field => ReadQuickValue(
                    row.Project, field, detail?.Cells.GetCellForStyleField(field)?.ValueRaw,
                    detail is null)).ToArray());
        }).ToArray());
    }

    /// <summary>
    /// Maps a field to a kind string and choices for the guest form. Result dropdowns offer the
    /// selectable results, keyed by invariant ID strings.
    /// </summary>
    private static GuestTesterQuickField ReadQuickField(QuickStyleField field)
    {
        if (field.FieldMainType == QuickStyleFieldMainType.ResultAsDropDownList)
        {
            return new GuestTesterQuickField(field.ID, field.Name ?? "", "result",
                field.FieldInfo.IsRequired, SelectableResults(field.Project).Select(result =>
                    new GuestTesterQuickChoice(result.ID.ToString(CultureInfo.InvariantCulture), result.Name)).ToArray());
        }
        if (field.FieldMainType == QuickStyleFieldMainType.InputGeneric
            || field.FieldType == QuickStyleFieldType.CheckBox)
        {
            return new GuestTesterQuickField(field.ID, field.Name ?? "", "boolean",
                field.FieldInfo.IsRequired, Array.Empty<GuestTesterQuickChoice>());
        }
        // Integer fields carry their minimum and maximum; dropdowns carry their items and whether
        // free text is allowed. Everything else becomes date, multiline or text.
        return field.FieldInfo switch
        {
            QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown numeric => new(
                field.ID, field.Name ?? "", "number", field.FieldInfo.IsRequired,
                Array.Empty<GuestTesterQuickChoice>(), false, numeric.MinValue, numeric.MaxValue),
            QuickStyleFieldPropertyGridProviderGenericDropDownList va => new(
                field.ID, field.Name ?? "", "choice", field.FieldInfo.IsRequired,
                va.DropDownItems.Select(value => new GuestTesterQuickChoice(value, value)).ToArray(), va.TextEnterable),
            _ => new(field.ID, field.Name ?? "",
                field.FieldType == QuickStyleFieldType.DatePicker ? "date"
                : field.FieldType == QuickStyleFieldType.TextBoxMultiLine ? "multiline" : "text",
                field.FieldInfo.IsRequired, Array.Empty<GuestTesterQuickChoice>())
        };
    }

    private static string ReadQuickValue(Project project, QuickStyleField field, string value, bool useDefault)
    {
        var raw = value ?? (useDefault ? field.FieldInfo.DefaultValueExpanded : null);
        if (field.FieldMainType == QuickStyleFieldMainType.ResultAsDropDownList)
        {
            // A result value resolves to its ID string, and an unresolvable one yields null.
            return QuickResultRowValues.ResolveResult(project, raw) is { } result
                ? result.ID.ToString(CultureInfo.InvariantCulture)
                : null;
        }
        return raw;
    }

    private static PlannedTestCaseQuickRow[] QuickRows(PlannedTestCaseVariant variant)
        => variant.PlannedQuickRows.OrderBy(row => ((IOrderPosition)row).OrderPosition).ThenBy(row => row.ID).ToArray();

    private static QuickStyleField[] QuickFields(QuickStyle style)
        => style.Fields.Where(field => field.FieldMainType != QuickStyleFieldMainType.InputGeneric)
            .OrderBy(field => field.OrderPosition).ThenBy(field => field.ID).ToArray();

    /// <summary>
    /// The product is computed as long. For example, 100 rows by 50 fields is 5,000 and passes,
    /// while 101 by 50 is 5,050 and fails.
    /// </summary>
    private static bool SupportsQuickShape(PlannedTestCaseQuickRow[] rows, QuickStyleField[] fields)
        => rows.Length is > 0 and <= MaximumQuickRows
           && fields.Length is > 0 and <= MaximumQuickFields
           && (long)rows.Length * fields.Length <= MaximumQuickCells;

    /// <summary>
    /// Builds the staff view of a run: visible cases, every invitation with progress and status,
    /// and per-case assignments. The run need not be open.
    /// </summary>
    public GuestTesterManagementRun ReadManagement(
        Project project, User editor, int runId, DateTime? nowUtc = null)
    {
        using var tx = Open(project);
        var run = RequireRun(tx, project, editor, runId, false);
        var tree = new PlannedTestCaseTreeController(project, editor);
        var cases = run.GetAllPlannedTestCases()
            .Where(item => item.ID > 0 && tree.CanViewPlannedTestCase(item))
            .Select(item => new GuestTesterSelectionCase(item.ID, item.TitleIntelligent))
            .ToArray();
        var caseIds = cases.Select(item => item.Id).ToHashSet();
        var invitations = ReadInvitations(tx, project, runId);
        var variants = VisibleVariants(project, run, caseIds).ToLookup(item => item.PlannedTestCaseID);
        var isOpen = run.State is TestRunState.Unstarted or TestRunState.Running;
        // When no time is passed in, the current UTC clock is used.
        var now = nowUtc ?? DateTime.UtcNow;
        var progress = invitations.Select(invitation =>
        {
            // Only cases the editor can still see count toward an invitation's totals.
            var assigned = invitation.CaseIds.Where(caseIds.Contains).ToArray();
            // A case counts as completed only if it has visible variants and every one of them is
            // complete for this invitation.
            var completed = assigned.Count(id => variants.Contains(id)
                && variants[id].All(variant => InvitationVariantCompleted(variant, invitation)));
            return new GuestTesterInvitationProgress(
                invitation, completed, assigned.Length)
            {
                Status = InvitationStatus(invitation, isOpen, now)
            };
        }).ToArray();
        return new GuestTesterManagementRun(runId, run.TitleIntelligent, isOpen, cases, progress)
        {
            Assignments = ReadCaseAssignments(project, cases, variants, progress, isOpen)
        };
    }

    /// <summary>
    /// Builds the guest's view of the run: eligible variants with their texts, completion and
    /// editable state, plus the selectable results and their keyboard shortcuts.
    /// </summary>
    public GuestTesterRun ReadRun(Project project, Guid id, string secret, DateTime nowUtc)
    {
        InvitationSecret.Validate(secret);
        GuestTesterInvitation invitation;
        using var tx = Open(project);
        var (current, user, run) = RequireGuest(tx, project, id, secret, nowUtc);
        invitation = current;
        var cases = EligibleVariants(project, invitation, user, run).Select(variant =>
        {
            var item = variant.ResultItem;
            var edit = GetResultEdit(tx, item, id);
            var quick = variant.PlannedTestCase.IsQuick;
            return new GuestTesterCase(variant.PlannedTestCaseID, variant.ID, variant.TitleIntelligent ?? "",
                Text(variant.EffectiveTestCasePrerequisitesDescriptionRaw),
                Text(variant.EffectiveTestCaseTestStepsDescriptionRaw),
                Text(variant.EffectiveTestCaseExpectedResultsDescriptionRaw),
                InvitationVariantCompleted(variant, invitation),
                quick ? null : edit,
                quick ? ReadQuickEdit(variant, edit) : null);
        }).ToArray();
        var results = SelectableResults(project).ToArray();
        return new GuestTesterRun(run.TitleIntelligent, invitation.Greeting, cases,
            results.Select(result => new GuestTesterResultOption(result.ID, result.Name)).ToArray(),
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResultKeyboardShortcuts.Create(results));
    }

    /// <summary>
    /// Admits a guest only while the invitation is unrevoked, unexpired and matched by the secret
    /// hash, and while its creator exists with the same UniqueID.
    /// </summary>
    private static (GuestTesterInvitation Invitation, User User, TestRun Run) RequireGuest(
        ReleaseReviewTransaction tx, Project project, Guid id, string secret, DateTime nowUtc)
    {
        var stored = Find(tx, project, id);
        var invitation = stored.Invitation;
        if (invitation.RevokedUtc != null || invitation.ExpiresUtc <= nowUtc
                                          || !InvitationSecret.Matches(stored.SecretHash, secret)
                                          || project.UserManager.GetUserByID(invitation.CreatedById) is not { } user
                                          || user.UniqueID != invitation.CreatedBy)
        {
            throw Unavailable();
        }

        // The run is checked as the creator with open set to true, so guest access ends once the
        // creator loses edit rights or the run closes.
        return (invitation, user, RequireRun(tx, project, user, invitation.RunId, true));
    }

    private static bool IsGuestResult(PlannedTestCaseResultItem? item, Guid invitationId)
        => item is { IsEmptyResult: false }
           && item.TestResultID > 0
           && item.ActiveGuestExecution?.InvitationId == invitationId
           && (item.PlannedTestCase?.IsQuick != true
               || item.PlannedTestCaseVariant.PlannedQuickRows.All(row => row.DetailResultItem?.TestResultID > 0));

    /// <summary>
    /// Converts stored HTML to trimmed plain text; null becomes "".
    /// </summary>
    private static string Text(string html) => SybeNixHtmlHelper.ConvertHtmlToPlainText(html ?? "").Trim();
    /// <summary>
    /// The shape serialised into the Invitation column.
    /// </summary>
    private sealed record Stored(GuestTesterInvitation Invitation, string SecretHash);

    /// <summary>
    /// One row's validated outcome from PlanQuickRows: the normalised cells, the row result, and
    /// whether anything differs from the stored detail.
    /// </summary>
    private sealed record GuestQuickRowPlan(
        PlannedTestCaseQuickRow Row,
        PlannedTestCaseResultItemDetail? Existing,
        TestResult? Result,
        IReadOnlyList<(QuickStyleField Field, string Raw)> Cells,
        bool Changed);
}
