/*
 * Builds, stores and judges release reviews for one project. Capture compares a base and a target
 * release context, using live test-run selections or the stored target side of saved snapshots.
 * Save stores the result as a JSON snapshot through a ReleaseAcceptanceStore. Read is the access
 * gate that most other paths go through: it checks the store's readable header, deserializes the
 * payload and re-checks access to both sides. Drift, CI freshness and decision checks recapture
 * the stored query and compare the new Fingerprint with the snapshot's ContentFingerprint.
 * Decision revisions are read before and after longer work, so that a decision recorded meanwhile
 * turns into a conflict instead of a mixed result.
 */
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.Json;

using BugTrackerApi.Common;

using RuntimeWebMain.AI.ReleaseRisk;

using Ralvenor.VoyagerLibrary.Core.Logging;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Holds no per-request state apart from the store instance. Every public method takes the project
/// and user explicitly and applies its own access checks.
/// </summary>
public sealed class ReleaseReviewWebService
{
    /// <summary>
    /// Applies to the issue key after trimming. A longer key is rejected with ArgumentException
    /// before any Jira provider or connection is created.
    /// </summary>
    private const int MaximumJiraIssueKeyLength = 100;

    /// <summary>
    /// Used both when Save serializes a payload and when Deserialize reads it back, so both
    /// directions share the same depth limit.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { MaxDepth = 64 };

    /// <summary>
    /// Every snapshot, history, decision-revision and Jira-receipt access in this class goes
    /// through this single store instance.
    /// </summary>
    private readonly ReleaseAcceptanceStore store = new();

    /// <summary>
    /// Public form of the CI gate. It discards the snapshot that the internal overload returns
    /// through its out parameter.
    /// </summary>
    public ReleaseCiGateResult ReadCiGate(
        Project project,
        User user,
        Guid snapshotId,
        string? buildId = null) =>
        ReadCiGate(project, user, snapshotId, buildId, out _);

    /// <summary>
    /// Produces "Passed", "Blocked" or "Inconclusive" with reason codes. Structural problems return
    /// early with a single reason. Otherwise, reasons from the overview risk assessment are
    /// combined with reasons about the decision, expired exceptions and completeness, and a status
    /// is chosen from them.
    /// </summary>
    internal ReleaseCiGateResult ReadCiGate(
        Project project,
        User user,
        Guid snapshotId,
        string? buildId,
        out ReleaseReviewSnapshot snapshot)
    {
        // A null buildId skips build matching. A supplied buildId must be non-blank, at most 500
        // characters and free of control characters, otherwise the call throws before any snapshot
        // is read.
        if (snapshotId == Guid.Empty ||
            buildId is not null && (
                string.IsNullOrWhiteSpace(buildId) ||
                buildId.Length > 500 ||
                buildId.Any(char.IsControl)))
        {
            throw new ArgumentException("Invalid release CI status identifier.");
        }

        // An inactive user is refused before Read, so no snapshot data is loaded for them.
        if (!user.IsActive)
        {
            throw new UnauthorizedAccessException();
        }

        (snapshot, var payload) = Read(project, user, snapshotId);
        var result = payload.Result;
        // This is the external reference stored with the snapshot's target context. It is echoed
        // back in every result, including the early exits.
        var buildReference = result.Target.Context.ExternalReference;

        // Every early exit uses this helper: status Inconclusive with exactly one reason whose
        // count is 1.
        ReleaseCiGateResult Single(string code) => new(
            snapshotId,
            "Inconclusive",
            [new(code, 1)],
            buildReference);

        // A snapshot owned by another project is a historical copy. Read admits it only for
        // administrators, and the gate reports it instead of evaluating it.
        if (snapshot.ProjectId != project.UniqueID)
        {
            return Single("CiHistoricalCopy");
        }

        if (string.IsNullOrWhiteSpace(buildReference) ||
            buildReference.Any(char.IsControl))
        {
            return Single("CiBuildReferenceMissing");
        }

        // The comparison is ordinal and case-sensitive, so "Build-7" against a stored "build-7"
        // yields CiBuildMismatch.
        if (buildId is not null &&
            !string.Equals(buildId, buildReference, StringComparison.Ordinal))
        {
            return Single("CiBuildMismatch");
        }

        // When the saved query pinned a target snapshot, Capture rebuilds the target from that
        // stored side and not from live runs. A matching fingerprint would then prove nothing
        // about freshness.
        if (payload.Query.TargetSnapshotId is { } targetSnapshot &&
            targetSnapshot != Guid.Empty)
        {
            return Single("CiFreshnessUnknown");
        }

        // Both sides must have been captured with full access and belong to the same project, or
        // the evidence is treated as incomplete.
        if (!result.Base.FullAccess ||
            !result.Target.FullAccess ||
            result.Base.ProjectId != result.Target.ProjectId)
        {
            return Single("CiIncompleteEvidence");
        }

        // The revision is read before the slow recapture and read again further down. If a
        // decision lands in between, the result becomes CiEvidenceChanged instead of mixing old
        // and new decision state.
        var beforeOverview = store.GetDecisionRevision(
            project,
            snapshot.TargetContextId);

        ProjectReleaseOverviewReport overview;

        try
        {
            // This recaptures from the query saved in the payload. Any difference from the stored
            // fingerprint means the underlying evidence changed after the snapshot was saved.
            if (Capture(project, user, payload.Query).Fingerprint !=
                snapshot.ContentFingerprint)
            {
                return Single("CiEvidenceChanged");
            }

            overview =
                ProjectReleaseOverviewService.CaptureWithHistoricalBaseline(
                    project,
                    user,
                    result);
        }
        catch (ProjectReleaseComparisonException exception)
        {
            LogCentral.Current.Warn(
                exception,
                "Release CI status could not verify the snapshot sources.");

            return Single("CiFreshnessUnknown");
        }

        // The property pattern matches only when EvidencePolicyMissing is the sole reason. In that
        // case the whole evidence assessment is dropped before AssessOverview runs. If any other
        // reason is present, including one alongside it, the assessment is kept.
        if (overview.EvidenceAssessment is
            {
                Reasons.Count: 1,
                Reasons: [{ Code: "EvidencePolicyMissing" }]
            })
        {
            overview = overview with { EvidenceAssessment = null };
        }

        var overviewAssessment = AssessOverview(overview);
        // The list is seeded with the overview's own reasons. The CI-specific codes below are
        // appended after them.
        var reasons = new List<ProjectReleaseOverviewRiskReason>(
            overviewAssessment.Reasons);

        // The first entry of the first history page for the target context is taken as the current
        // decision.
        var decision = store.GetHistoryPage(
            project,
            user,
            snapshot.TargetContextId)
            .Items
            .FirstOrDefault();

        // The decision counts only if its revision equals the one read before the overview and it
        // concerns this very snapshot. A decision about another snapshot, or one recorded during
        // evaluation, is treated as missing.
        ReleaseAcceptanceDecision? acceptance = decision is null ||
            decision.Revision != beforeOverview ||
            decision.SnapshotId != snapshotId
                ? null
                : decision;

        // Approved gives CiApproved and a missing decision gives CiDecisionMissing. Every other
        // outcome, such as Rejected, gives CiDecisionBlocked.
        reasons.Add(acceptance?.Outcome switch
        {
            ReleaseAcceptanceOutcome.Approved =>
                new("CiApproved", 1),

            null =>
                new("CiDecisionMissing", 1),

            _ => new("CiDecisionBlocked", 1)
        });

        // Counts release exceptions that have expired as of the current UTC time for the captured
        // target side. A null count means the check could not be completed.
        var unresolved = TestStabilityWebService.ExpiredReleaseExceptions(
            project,
            user,
            result.Target,
            DateTime.UtcNow);

        // A null count adds an incomplete-check reason. A positive count adds its value, so 3
        // expired exceptions give ("CiExpiredExceptions", 3). Zero adds nothing.
        if (unresolved is null)
        {
            reasons.Add(new("CiExceptionCheckIncomplete", 1));
        }
        else if (unresolved > 0)
        {
            reasons.Add(new(
                "CiExpiredExceptions",
                unresolved.Value));
        }

        // This is the second revision read. A change since the first read invalidates the decision
        // and exception checks above.
        if (store.GetDecisionRevision(
            project,
            snapshot.TargetContextId) != beforeOverview)
        {
            return Single("CiEvidenceChanged");
        }

        var counts = overview.Counts;

        // Blocking wins over everything else: a Blocked overview level, any expired exception, or
        // a current decision that is not Approved.
        var blocked =
            overviewAssessment.Level ==
                ProjectReleaseRiskLevel.Blocked ||
            unresolved is not null and > 0 ||
            acceptance is
            {
                Outcome:
                    not ReleaseAcceptanceOutcome.Approved
            };

        // The evidence is incomplete when the exception check failed, either side's scope is
        // unknown or has unfinished runs, nothing was expected, or execution fell short. For
        // example, Expected 10 with Executed 9 is incomplete, and so is Expected 0.
        var incomplete =
            unresolved is null ||
            !result.Base.ScopeKnown ||
            !result.Target.ScopeKnown ||
            !result.Base.AllRunsCompleted ||
            !result.Target.AllRunsCompleted ||
            counts.Expected == 0 ||
            counts.Executed != counts.Expected ||
            overviewAssessment.Level ==
                ProjectReleaseRiskLevel.Unknown;

        if (incomplete)
        {
            reasons.Add(new(
                "CiIncompleteEvidence",
                1));
        }

        // Precedence: Blocked first, then Inconclusive if the evidence is incomplete or no valid
        // decision exists. Passed needs an approved decision, complete evidence and a Clear
        // overview level. For example, an approved, complete review whose level is neither Clear,
        // Blocked nor Unknown still ends as Blocked.
        var status =
            blocked
                ? "Blocked"
                : incomplete || acceptance is null
                    ? "Inconclusive"
                    : overviewAssessment.Level ==
                            ProjectReleaseRiskLevel.Clear
                        ? "Passed"
                        : "Blocked";

        return new(
            snapshotId,
            status,
            reasons,
            buildReference);
    }

    /// <summary>
    /// Assembles the review page from readable contexts, visible runs, three snapshot lists (all,
    /// base-context and target-context), decision history and, when requested, a live comparison.
    /// ViewSnapshot, OverviewSelection and CreateWorkspaceForm all build on this catalog.
    /// </summary>
    public ReleaseReviewViewModel Create(
        Project project,
        User user,
        ReleaseReviewQuery query)
    {
        var contextLoad = new ProjectReleaseContextSettingsStore().Load(project);

        // An invalid or missing context settings document stops the whole page with
        // InvalidContext.
        if (!contextLoad.IsValid || contextLoad.Document is null)
        {
            throw new ProjectReleaseComparisonException(
                "InvalidContext");
        }

        // Only contexts the user may read are kept. The history block below also depends on this
        // filtered list.
        var contexts = contextLoad.Document.Contexts
            .Where(context => CanRead(project, user, context))
            .ToArray();

        var runController = new TestRunTreeController(project, user);

        // Administrators see every run. Other users see only runs the tree controller lets them
        // view.
        var administrator = UserManager.UserHasRole(
            user,
            UserRole.Administrator);

        // Finished marks runs whose state is Finished. CreateWorkspaceForm offers only those runs
        // as baselines.
        var model = new ReleaseReviewViewModel
        {
            Query = query,
            Contexts = contexts,
            CanManage = new ProjectUserActionsController(project, user)
                .CanEditProjectSettings(),
            Runs = project.TestRunManager.GetAllTestRunsDeepFlat()
                .Where(run => administrator || runController.CanViewTestRun(run))
                .Select(run => new ReleaseReviewRunOption(
                    run.ID,
                    run.TestPlanID,
                    run.TestEnvironmentID,
                    run.TitleIntelligent,
                    run.TestPlan.TitleIntelligent,
                    run.TestEnvironment.TitleIntelligent,
                    run.State == TestRunState.Finished))
                .ToArray()
        };

        // This list pages through the project's snapshots without a context filter. The per-side
        // lists below are filtered by context.
        var snapshots = store.GetSnapshotHeaders(
            project,
            user,
            cursor: query.SnapshotCursor);

        model.Snapshots = snapshots.Items;
        model.NextSnapshotCursor = snapshots.NextCursor;

        var baseSnapshots = SnapshotOptions(
            project,
            user,
            query.BaseId,
            query.BaseSnapshotCursor,
            query.BaseSnapshotId);

        model.BaseSnapshotOptions = baseSnapshots.Items;
        model.NextBaseSnapshotCursor = baseSnapshots.NextCursor;

        var targetSnapshots = SnapshotOptions(
            project,
            user,
            query.TargetId,
            query.TargetSnapshotCursor,
            query.TargetSnapshotId);

        model.TargetSnapshotOptions = targetSnapshots.Items;
        model.NextTargetSnapshotCursor = targetSnapshots.NextCursor;

        // Assignable users are listed only for users who can manage, and inactive users are left
        // out.
        if (model.CanManage)
        {
            model.Users = project.UserManager.GetAllUsers()
                .Where(item => item.IsActive)
                .Select(item => new KeyValuePair<int, string>(
                    item.ID,
                    item.NameIntelli))
                .ToArray();
        }

        // History and the decision revision are loaded only when the target context is among the
        // readable contexts, so an unreadable or unknown target id leaves them unset.
        if (query.TargetId != Guid.Empty &&
            contexts.Any(context => context.Id == query.TargetId))
        {
            var history = store.GetHistoryPage(
                project,
                user,
                query.TargetId,
                query.HistoryBeforeRevision);

            model.DecisionRevision = store.GetDecisionRevision(
                project,
                query.TargetId);

            model.History = history.Items;
            model.NextHistoryBeforeRevision = history.NextBeforeRevision;
        }

        // Without Compare no capture runs, and Result stays unset unless the caller fills it in,
        // as ViewSnapshot does.
        if (query.Compare)
        {
            model.Result = Capture(project, user, query);
        }

        return model;
    }

    /// <summary>
    /// Returns one page of snapshot headers for a context. If the currently selected snapshot is
    /// readable and belongs to that context but is not on the page, it is moved into view.
    /// </summary>
    private ReleaseReviewSnapshotPage SnapshotOptions(
        Project project,
        User user,
        Guid contextId,
        Guid? cursor,
        Guid? selectedId)
    {
        // With no context chosen there is nothing to offer: the page is empty and has no cursor.
        if (contextId == Guid.Empty)
        {
            return new([], null);
        }

        var page = store.GetSnapshotHeaders(project, user, cursor, contextId);

        if (!selectedId.HasValue ||
            page.Items.Any(item => item.Id == selectedId))
        {
            return page;
        }

        // The selected header comes through the readable lookup. A missing header, or one for a
        // different context, leaves the page unchanged.
        var selected = store.GetReadableSnapshotHeader(project, user, selectedId.Value);

        if (selected is null ||
            selected.TargetContextId != contextId)
        {
            return page;
        }

        // The selected header is prepended and the list is capped at 50. If the page held 50
        // items, its last one is pushed off, so the cursor moves to Items[48], the last one still
        // shown. A shorter page keeps its own cursor.
        var visibleFirst = new[] { selected }.Concat(page.Items).Take(50).ToArray();

        return page with
        {
            Items = visibleFirst,
            NextCursor = page.Items.Count == 50 ? page.Items[48].Id : page.NextCursor
        };
    }

    /// <summary>
    /// Handles four cases: both sides from snapshots, only the base, only the target, or neither. A
    /// snapshot side is always the stored Target side of that snapshot, even when it is used as the
    /// base.
    /// </summary>
    public ProjectReleaseComparisonResult Capture(
        Project project,
        User user,
        ReleaseReviewQuery query)
    {
        var base_ = ReadSide(project, user, query.BaseSnapshotId);
        var target = ReadSide(project, user, query.TargetSnapshotId);

        // A snapshot side must belong to the context id named in the query for that side, so a
        // snapshot cannot be swapped in under another context.
        if ((base_ is not null && base_.Context.Id != query.BaseId) ||
            (target is not null && target.Context.Id != query.TargetId))
        {
            throw new ProjectReleaseComparisonException(
                "InvalidContext");
        }

        // With both sides stored, no live data is read and the result is a pure comparison of the
        // saved sides.
        if (base_ is not null && target is not null)
        {
            return ProjectReleaseComparisonService.Compare(base_, target);
        }

        // Run selections are built and validated only for sides that are not taken from a
        // snapshot.
        var baseSelections = base_ is null
            ? Selections(
                project,
                query.BaseRunIds,
                query.BaseScopeRunIds)
            : [];

        var targetSelections = target is null
            ? Selections(
                project,
                query.TargetRunIds,
                query.TargetScopeRunIds)
            : [];

        // Only the target is live. The service is asked to capture the target context on both
        // sides, and only captured.Target is used against the stored base.
        if (base_ is not null)
        {
            var captured = ProjectReleaseComparisonService.Capture(
                project,
                new(
                    query.TargetId,
                    query.TargetId,
                    targetSelections,
                    targetSelections),
                user);

            return ProjectReleaseComparisonService.Compare(
                base_,
                captured.Target);
        }

        // This mirrors the case above: the base context is captured on both sides and only
        // captured.Base is compared with the stored target.
        if (target is not null)
        {
            var captured = ProjectReleaseComparisonService.Capture(
                project,
                new(
                    query.BaseId,
                    query.BaseId,
                    baseSelections,
                    baseSelections),
                user);

            return ProjectReleaseComparisonService.Compare(
                captured.Base,
                target);
        }

        return ProjectReleaseComparisonService.Capture(
            project,
            new(
                query.BaseId,
                query.TargetId,
                baseSelections,
                targetSelections),
            user);
    }

    /// <summary>
    /// A null or empty id means the side is live. Otherwise Read runs its full access checks, and
    /// the snapshot's Target side is returned.
    /// </summary>
    private ProjectReleaseComparisonSide? ReadSide(
        Project project,
        User user,
        Guid? snapshotId)
    {
        return snapshotId is null || snapshotId == Guid.Empty
            ? null
            : Read(project, user, snapshotId.Value).Payload.Result.Target;
    }

    /// <summary>
    /// Turns run ids into selections with plan and environment taken from the project's runs.
    /// Duplicates, more than 500 ids, or any unknown id raise InvalidSelection. For example, [5, 5]
    /// fails on the distinct count.
    /// </summary>
    private static ProjectReleaseRunSelection[] Selections(
        Project project,
        int[] ids,
        Dictionary<int, int> scopes)
    {
        if (ids.Length > 500 || ids.Distinct().Count() != ids.Length)
        {
            throw new ProjectReleaseComparisonException(
                "InvalidSelection");
        }

        var runs = project.TestRunManager.GetAllTestRunsDeepFlat().ToDictionary(
            run => run.ID);

        return ids.Select(id =>
        {
            if (!runs.TryGetValue(id, out var run))
            {
                throw new ProjectReleaseComparisonException(
                    "InvalidSelection");
            }

            // A run without an entry in scopes gets the int default 0 as its scope value.
            return new ProjectReleaseRunSelection(
                run.TestPlanID,
                id,
                run.TestEnvironmentID,
                scopes.GetValueOrDefault(id));
        }).ToArray();
    }

    /// <summary>
    /// All context-level read permission decisions are delegated to the notification service's
    /// release check.
    /// </summary>
    private static bool CanRead(
        Project project,
        User user,
        ProjectReleaseContext context)
    {
        return ProjectNotificationService.CanReadRelease(
            project,
            user,
            context);
    }

    /// <summary>
    /// Used inside the Decide callback on the snapshot as saved. Same-project snapshots need access
    /// to both stored sides. Foreign-project copies need the Administrator role.
    /// </summary>
    private static bool CanRead(
        Project project,
        User user,
        ReleaseReviewSnapshot snapshot)
    {
        return snapshot.ProjectId == project.UniqueID
            ? CanRead(project, user, Deserialize(snapshot))
            : UserManager.UserHasRole(user, UserRole.Administrator);
    }

    private static bool CanRead(
        Project project,
        User user,
        ReleaseReviewPayload payload)
    {
        return ProjectReleaseComparisonService.CanReadSide(
                project,
                user,
                payload.Result.Base) &&
            ProjectReleaseComparisonService.CanReadSide(
                project,
                user,
                payload.Result.Target);
    }

    /// <summary>
    /// Accepts only version 1 of both the envelope and the result, with query, both sides and rows
    /// present. A JSON literal null, or any missing part, raises InvalidSnapshot.
    /// </summary>
    private static ReleaseReviewPayload Deserialize(
        ReleaseReviewSnapshot snapshot)
    {
        var payload = JsonSerializer.Deserialize<ReleaseReviewPayload>(
            snapshot.PayloadJson,
            Json);

        return snapshot.PayloadVersion == 1 &&
            payload?.Result?.Version == 1 &&
            payload.Query is not null &&
            payload.Result.Base is not null &&
            payload.Result.Target is not null &&
            payload.Result.Rows is not null
                ? payload
                : throw new ProjectReleaseComparisonException(
                    "InvalidSnapshot");
    }

    /// <summary>
    /// Has three stages. The readable-header lookup runs first, then the full snapshot is loaded,
    /// then access to both sides is re-checked for same-project snapshots, while copies from other
    /// projects need an administrator. Access failures throw UnauthorizedAccessException with
    /// "ReleaseSnapshotForbidden".
    /// </summary>
    public (ReleaseReviewSnapshot Snapshot, ReleaseReviewPayload Payload) Read(
        Project project,
        User user,
        Guid id)
    {
        if (store.GetReadableSnapshotHeader(project, user, id) is null)
        {
            throw new UnauthorizedAccessException(
                "ReleaseSnapshotForbidden");
        }

        // A header can be readable while the full snapshot is absent. That case is reported as
        // InvalidSnapshot, not as forbidden.
        var snapshot = store.GetSnapshot(project, id)
            ?? throw new ProjectReleaseComparisonException(
                "InvalidSnapshot");

        var payload = Deserialize(snapshot);

        var readable = snapshot.ProjectId == project.UniqueID
            ? CanRead(project, user, payload)
            : UserManager.UserHasRole(user, UserRole.Administrator);

        if (!readable)
        {
            throw new UnauthorizedAccessException(
                "ReleaseSnapshotForbidden");
        }

        return (snapshot, payload);
    }

    /// <summary>
    /// Rebuilds the review page from the query stored in the snapshot and shows the stored result
    /// in place of a live comparison.
    /// </summary>
    public ReleaseReviewViewModel ViewSnapshot(
        Project project,
        User user,
        Guid id,
        long? historyBeforeRevision = null)
    {
        var (snapshot, payload) = Read(project, user, id);

        var query = payload.Query;
        // Compare is cleared so Create does not run a capture. The stored result is assigned
        // afterwards.
        query.Compare = false;
        query.HistoryBeforeRevision = historyBeforeRevision;

        var model = Create(project, user, query);

        model.ViewedSnapshot = snapshot;
        model.Result = payload.Result;

        var historical = snapshot.ProjectId != project.UniqueID;

        model.IsHistoricalCopy = historical;

        // A historical copy cannot be managed. Its history comes from the project that owns the
        // snapshot, and drift is never computed for it.
        if (historical)
        {
            model.CanManage = false;

            var history = store.GetHistoryPage(
                project,
                user,
                snapshot.TargetContextId,
                historyBeforeRevision,
                snapshot.ProjectId);

            model.History = history.Items;
            model.NextHistoryBeforeRevision = history.NextBeforeRevision;

            return model;
        }

        // HasDrift is true or false when the recapture succeeds, and null when the sources cannot
        // be compared any more.
        try
        {
            var current = Capture(project, user, query);

            model.HasDrift = current.Fingerprint !=
                snapshot.ContentFingerprint;
        }
        catch (ProjectReleaseComparisonException exception)
        {
            LogCentral.Current.Warn(
                exception,
                "Release snapshot freshness could not be determined.");

            model.HasDrift = null;
        }

        return model;
    }

    /// <summary>
    /// Uses optimistic concurrency. The client's fingerprint must match a fresh capture. The store
    /// is then given the context document's revision and a callback that captures again and throws
    /// EvidenceChanged on any difference, otherwise returning the same draft.
    /// </summary>
    public ReleaseReviewSnapshot Save(
        Project project,
        User user,
        ReleaseReviewSaveRequest request)
    {
        var current = Capture(project, user, request.Query);

        if (current.Fingerprint != request.Fingerprint)
        {
            throw new ReleaseReviewConflictException(
                "EvidenceChanged");
        }

        // Only a null Document is rejected here. The revision of the loaded document is passed to
        // SaveSnapshot.
        var contextDocument = new ProjectReleaseContextSettingsStore()
            .Load(project).Document
            ?? throw new ReleaseReviewConflictException(
                "ContextsInvalid");

        var payload = new ReleaseReviewPayload(
            request.Query,
            current);

        // The context ids come from the captured result, not from the query, so they are the
        // contexts that were actually compared.
        var draft = new ReleaseReviewSnapshotDraft(
            current.Base.Context.Id,
            current.Target.Context.Id,
            request.Name,
            JsonSerializer.Serialize(payload, Json),
            current.Fingerprint);

        return store.SaveSnapshot(
            project,
            user,
            draft,
            contextDocument.Revision,
            () =>
            {
                var fresh = Capture(project, user, request.Query);

                if (fresh.Fingerprint != current.Fingerprint)
                {
                    throw new ReleaseReviewConflictException(
                        "EvidenceChanged");
                }

                return draft;
            });
    }

    /// <summary>
    /// Read both checks access and supplies the snapshot. The snapshot's target context must equal
    /// the context the decision is recorded for.
    /// </summary>
    public ReleaseAcceptanceDecision Decide(
        Project project,
        User user,
        ReleaseReviewDecisionRequest request)
    {
        var (snapshot, payload) = Read(project, user, request.SnapshotId);

        if (snapshot.TargetContextId != request.TargetId)
        {
            throw new ReleaseReviewConflictException(
                "SnapshotInvalid");
        }

        var decision = store.Decide(
            project,
            user,
            new(
                request.TargetId,
                request.SnapshotId,
                request.Revision,
                request.RequestId,
                request.Outcome,
                request.ResponsibleUserId,
                request.Comment ?? string.Empty,
                (request.OpenPoints ?? string.Empty).Split(
                    ['\r', '\n'],
                    StringSplitOptions.TrimEntries |
                        StringSplitOptions.RemoveEmptyEntries)),
            saved =>
            {
                // The store hands in the saved snapshot it resolved, and access is re-checked on
                // that copy.
                if (!CanRead(project, user, saved))
                {
                    throw new UnauthorizedAccessException(
                        "ReleaseSnapshotForbidden");
                }

                // A rejection needs no fresh evidence, so the scope and fingerprint checks below
                // apply only to other outcomes.
                if (request.Outcome ==
                    ReleaseAcceptanceOutcome.Rejected)
                {
                    return;
                }

                var savedPayload = Deserialize(saved);
                var current = Capture(
                    project,
                    user,
                    savedPayload.Query);

                // Any unfinished run or unknown scope on either side refuses a non-rejection
                // decision with IncompleteScope, even before fingerprints are compared.
                if (!current.Base.AllRunsCompleted ||
                    !current.Target.AllRunsCompleted ||
                    !current.Base.ScopeKnown ||
                    !current.Target.ScopeKnown)
                {
                    throw new ReleaseReviewConflictException(
                        "IncompleteScope");
                }

                if (current.Fingerprint != saved.ContentFingerprint)
                {
                    throw new ReleaseReviewConflictException(
                        "EvidenceChanged");
                }
            });

        // The notification is published only after store.Decide returns. Its key embeds the
        // decision id in N format.
        NotificationChannelPublisher.Release(
            "release_decision",
            project,
            payload.Result.Target.Context.Title,
            decision.SnapshotId,
            $"release-decision:{decision.Id:N}");

        return decision;
    }

    /// <summary>
    /// Checks the same preconditions that AddJiraLink enforces before it contacts Jira: an active
    /// manager, a trusted base URL, and an enabled Jira provider.
    /// </summary>
    public bool CanLinkInJira(Project project, User user)
    {
        return user.IsActive &&
            new ProjectUserActionsController(project, user).CanEditProjectSettings() &&
            StatusShareDelivery.TrustedBase(project) is not null &&
            JiraProvider(project, user) is not null;
    }

    /// <summary>
    /// Links at the current UTC time. AddJiraLink takes the time as a parameter instead.
    /// </summary>
    public ReleaseReviewJiraLinkResult LinkInJira(
        Project project,
        User user,
        Guid snapshotId,
        string? issueKey,
        bool confirmed) =>
        AddJiraLink(project, user, snapshotId, issueKey, DateTime.UtcNow, confirmed);

    /// <summary>
    /// The local receipt records the link under the given time.
    /// </summary>
    public ReleaseReviewJiraLinkResult AddJiraLink(
        Project project,
        User user,
        Guid snapshotId,
        string? issueKey,
        DateTime linkedUtc,
        bool confirmed)
    {
        if (!user.IsActive ||
            !new ProjectUserActionsController(project, user).CanEditProjectSettings())
        {
            throw new UnauthorizedAccessException();
        }

        // Trimming comes first, so an all-space key becomes empty and is rejected below.
        issueKey = issueKey?.Trim();

        if (!confirmed || snapshotId == Guid.Empty ||
            string.IsNullOrEmpty(issueKey) ||
            issueKey.Length > MaximumJiraIssueKeyLength)
        {
            throw new ArgumentException(
                "A saved snapshot, a Jira issue key and confirmation are required.");
        }

        var base_ = StatusShareDelivery.TrustedBase(project);
        var provider = JiraProvider(project, user);
        var projectId = provider?.LookupBugTrackerProjectID() ?? 0;
        var connection = provider?.CreateProjectConnection();

        // A missing base URL, a non-positive bug-tracker project id or a missing connection are
        // all reported as Jira being unavailable.
        if (base_ is null || projectId <= 0 || connection is null)
        {
            throw new ReleaseReviewJiraUnavailableException();
        }

        // The CI gate is evaluated first. Its status is sent to Jira and stored in the receipt. A
        // historical copy cannot be linked.
        var ci = ReadCiGate(project, user, snapshotId);

        if (ci.Reasons.Any(reason =>
            reason.Code == "CiHistoricalCopy"))
        {
            throw new UnauthorizedAccessException();
        }

        // The trailing slash is trimmed from the base URL so that the path is joined with a single
        // slash.
        var url = base_.AbsoluteUri.TrimEnd('/') +
            $"/project/releases/reviews/{snapshotId:D}";

        // The key depends only on the project and the snapshot, so every link made for the same
        // snapshot carries the same external key.
        var externalKey = $"garravio:release-review:{project.UniqueID:D}:{snapshotId:D}";
        // Advanced setting names are matched case-insensitively.
        var settings = provider!.LookupBugTrackerAdvancedSettings()
            .ToDictionary(
                item => item.Key,
                item => item.Value,
                StringComparer.OrdinalIgnoreCase);

        connection.UpsertJiraReleaseReviewLink(
            issueKey,
            projectId.ToString(CultureInfo.InvariantCulture),
            externalKey,
            url,
            ci.Status,
            settings);

        // The receipt is written after Jira has been updated. The listed failure types are only
        // logged, so the link still counts as done. Any other exception propagates even though the
        // Jira call already succeeded.
        try
        {
            store.SaveJiraLinkReceipt(
                project,
                snapshotId,
                new(
                    project.UniqueID,
                    issueKey,
                    ci.Status,
                    linkedUtc));
        }
        catch (Exception exception)
            when (exception is DbException or
                InvalidOperationException or IOException or TimeoutException)
        {
            LogCentral.Current.Warn(
                exception,
                "Could not save the local Jira link receipt for a release review.");
        }

        return new(snapshotId, ci.Status);
    }

    /// <summary>
    /// The same families of storage failures, plus Newtonsoft.Json's JsonException, are logged, and
    /// null is returned as if no receipt existed.
    /// </summary>
    internal ReleaseReviewJiraLinkReceipt? ReadLastJiraLinkReceipt(
        Project project,
        Guid snapshotId)
    {
        try
        {
            return store.ReadJiraLinkReceipt(project, snapshotId);
        }
        catch (Exception exception)
            when (exception is DbException or InvalidOperationException or
                IOException or Newtonsoft.Json.JsonException or TimeoutException)
        {
            LogCentral.Current.Warn(
                exception,
                "Could not read the local Jira link receipt for a release review.");
            return null;
        }
    }

    /// <summary>
    /// Returns a provider only when the bug-tracker module is enabled and its property grid
    /// provider is configured as Jira. Otherwise it returns null.
    /// </summary>
    private static ProjectPropertyGridProvider? JiraProvider(
        Project project,
        User user)
    {
        var module = new BugTrackerModule(project, () => user);

        return module.IsEnabled &&
            module.GetPropertyGridProvider(project) is
                ProjectPropertyGridProvider
            {
                BugtrackerType: BugTrackerType.Jira
            } provider
                ? provider
                : null;
    }

    /// <summary>
    /// Builds the overview picker without capturing. If no target context was chosen, one is
    /// inferred only when exactly one readable context covers every target run.
    /// </summary>
    public ReleaseOverviewViewModel OverviewSelection(
        Project project,
        User user,
        ReleaseReviewQuery query)
    {
        query.Compare = false;

        var selection = Create(project, user, query);

        if (query.TargetId == Guid.Empty && query.TargetRunIds.Length != 0)
        {
            // A context covers a run by listing its id or its plan. For example, runs [7, 8] match
            // a context listing run 7 and the plan of run 8. Two matching contexts leave TargetId
            // empty.
            var matches = selection.Contexts.Where(context =>
                query.TargetRunIds.All(id =>
                    context.TestRunIds.Contains(id) ||
                    selection.Runs.Any(run => run.Id == id &&
                        context.TestPlanIds.Contains(run.PlanId)))).ToArray();

            if (matches.Length == 1)
            {
                query.TargetId = matches[0].Id;
            }
        }

        return new()
        {
            Selection = selection,
            ProjectTitle = project.Name
        };
    }

    /// <summary>
    /// Works in two modes. A target snapshot projects a stored report and attaches the decision
    /// about it. Otherwise a live report is built, optionally against a baseline snapshot. The
    /// model is then risk-assessed and placed in the per-user report cache.
    /// </summary>
    public ReleaseOverviewViewModel CaptureOverview(
        Project project,
        User user,
        ReleaseReviewQuery query,
        string identity)
    {
        if (!user.IsActive)
        {
            throw new UnauthorizedAccessException();
        }

        var model = new ReleaseOverviewViewModel
        {
            ProjectTitle = project.Name,
            Selection = new() { Query = query },
            CanManageEvidence = new ProjectUserActionsController(project, user)
                .CanEditProjectSettings()
        };

        if (query.TargetSnapshotId is { } snapshotId &&
            snapshotId != Guid.Empty)
        {
            // In snapshot mode the stored query is authoritative, so any other base or target
            // selection is refused.
            if (query.TargetRunIds.Length != 0 ||
                query.BaseRunIds.Length != 0 ||
                query.BaseSnapshotId is not null ||
                query.BaseId != Guid.Empty ||
                query.TargetScopeRunIds.Count != 0 ||
                query.BaseScopeRunIds.Count != 0)
            {
                throw new ProjectReleaseComparisonException("InvalidSelection");
            }

            var read = Read(project, user, snapshotId);
            var (snapshot, payload) = read;

            if (query.TargetId != Guid.Empty &&
                query.TargetId != snapshot.TargetContextId)
            {
                throw new ProjectReleaseComparisonException("InvalidContext");
            }

            // The report is projected from the stored target side at the snapshot's capture time,
            // with the stored value marked as UTC.
            model.Report = ProjectReleaseOverviewService.Project(
                payload.Result.Target,
                DateTime.SpecifyKind(
                    snapshot.CapturedUtc,
                    DateTimeKind.Utc),
                payload.Result);

            model.SnapshotId = snapshotId;
            model.HistoricalCopy = snapshot.ProjectId != project.UniqueID;
            // Revision 0 stands for an untracked decision on historical copies, and ReadOverview
            // does not compare it later.
            model.DecisionRevision = model.HistoricalCopy
                ? 0L
                : store.GetDecisionRevision(project, snapshot.TargetContextId);

            var acceptance = store.GetHistoryPage(
                project,
                user,
                snapshot.TargetContextId,
                null,
                snapshot.ProjectId);

            var decision = acceptance.Items.FirstOrDefault();

            // The latest decision is attached only if it concerns this snapshot.
            model.Decision = decision?.SnapshotId == snapshotId
                ? decision
                : null;

            // Re-reading the revision catches a decision recorded while the report was being
            // built. In that case the request fails with SourcesChanged.
            if (!model.HistoricalCopy &&
                model.DecisionRevision != store.GetDecisionRevision(
                    project,
                    snapshot.TargetContextId))
            {
                throw new ProjectReleaseComparisonException("SourcesChanged");
            }
        }
        else
        {
            // Base runs or a base snapshot make sense only with a base context.
            if (query.BaseId == Guid.Empty &&
                (query.BaseRunIds.Length != 0 ||
                 query.BaseSnapshotId is not null))
            {
                throw new ProjectReleaseComparisonException("InvalidSelection");
            }

            if (query.BaseSnapshotId is { } baselineSnapshotId &&
                baselineSnapshotId != Guid.Empty)
            {
                if (query.BaseRunIds.Length != 0 ||
                    query.BaseScopeRunIds.Count != 0)
                {
                    throw new ProjectReleaseComparisonException(
                        "InvalidSelection");
                }

                // Capture reads the stored base side and captures the target live. The
                // historical-baseline overview is then built from that comparison.
                var capture = Capture(project, user, query);

                model.Report =
                    ProjectReleaseOverviewService.CaptureWithHistoricalBaseline(
                        project,
                        user,
                        capture);

                model.BaselineSnapshotId = baselineSnapshotId;
            }
            else
            {
                // In live mode the base is optional. An empty BaseId passes null for both the base
                // context and its selections.
                model.Report = ProjectReleaseOverviewService.Capture(
                    project,
                    new(
                        query.TargetId,
                        Selections(
                            project,
                            query.TargetRunIds,
                            query.TargetScopeRunIds),
                        query.BaseId == Guid.Empty ? null : query.BaseId,
                        query.BaseId == Guid.Empty
                            ? null
                            : Selections(
                                project,
                                query.BaseRunIds,
                                query.BaseScopeRunIds)),
                    user);
            }
        }

        model.RiskAssessment = AssessOverview(model.Report);

        // Replanning permissions are set only for the "web" identity.
        if (identity == "web")
        {
            ReleaseReplanSelection.SetPermissions(
                project, user, model);
        }

        // Cached under project, user and identity, so ReadOverview finds it only with the same
        // three keys.
        return ReleaseOverviewReportCache.Add(
            project.UniqueID,
            user.ID,
            identity,
            model);
    }

    /// <summary>
    /// Reloads a cached overview and re-checks access, because permissions may have changed since
    /// it was cached. Snapshot reports repeat Read, which throws if access was lost. Live reports
    /// go through the overview service's read check.
    /// </summary>
    public ReleaseOverviewViewModel ReadOverview(
        Project project,
        User user,
        Guid reportId,
        string identity)
    {
        if (!user.IsActive)
        {
            throw new UnauthorizedAccessException();
        }

        var model = ReleaseOverviewReportCache.Read(
            project.UniqueID,
            user.ID,
            identity,
            reportId);

        if (model.SnapshotId is { } snapshotId)
        {
            var read = Read(project, user, snapshotId);
            var snapshot = read.Snapshot;

            if (!model.HistoricalCopy)
            {
                // For non-historical snapshots this flags a decision recorded since the report was
                // cached.
                model.DecisionChanged =
                    store.GetDecisionRevision(
                        project,
                        snapshot.TargetContextId) !=
                    model.DecisionRevision;
            }
        }
        else if (model.Report is null ||
                 !ProjectReleaseOverviewService.CanRead(
                     project,
                     user,
                     model.Report))
        {
            throw new UnauthorizedAccessException();
        }

        if (model.BaselineSnapshotId is { } baselineSnapshotId)
        {
            // The baseline snapshot is read only to enforce access. Its data is discarded.
            Read(project, user, baselineSnapshotId);
        }

        // This is recomputed on every read, so a stale cached value is not trusted.
        model.CanManageEvidence =
            new ProjectUserActionsController(project, user)
                .CanEditProjectSettings();

        if (identity == "web")
        {
            ReleaseReplanSelection.SetPermissions(
                project, user, model);
        }

        return model;
    }

    /// <summary>
    /// The CI gate, CaptureOverview and ListWorkspace all assess risk through this single delegate.
    /// </summary>
    public static ProjectReleaseOverviewRiskAssessment AssessOverview(
        ProjectReleaseOverviewReport? report)
    {
        return ProjectReleaseOverviewRisk.AssessOverview(report);
    }

    public ReleaseWorkspaceCreateModel CreateWorkspaceForm(
        Project project,
        User user)
    {
        // An empty query gives the catalog of readable contexts and visible runs without any
        // capture.
        var catalog = Create(project, user, new ReleaseReviewQuery());

        var document = new ProjectReleaseContextSettingsStore()
            .Load(project).Document ?? throw new ProjectReleaseComparisonException("InvalidContext");

        // Each finished run is paired with every readable context that lists it or its plan, so
        // one run can appear under several contexts.
        var baselines = catalog.Contexts
            .SelectMany(context => catalog.Runs
                .Where(run => run.Finished &&
                    (context.TestRunIds.Contains(run.Id) ||
                     context.TestPlanIds.Contains(run.PlanId)))
                .Select(run => new ReleaseWorkspaceBaseline(
                    context.Id,
                    context.Title,
                    run.Id,
                    run.Title)))
            .ToArray();

        return new ReleaseWorkspaceCreateModel
        {
            Runs = catalog.Runs,
            Baselines = baselines,
            Revision = document.Revision,
            Baseline = baselines.Length == 1 ? baselines[0].Key : null
        };
    }

    /// <summary>
    /// Produces one row per readable context from its newest snapshot header. Contexts without a
    /// snapshot get an empty row. Only UnauthorizedAccessException is handled while reading a
    /// snapshot, and any other failure propagates.
    /// </summary>
    public ReleaseWorkspaceViewModel ListWorkspace(
        Project project,
        User user,
        ReleaseReviewViewModel catalog,
        bool compare)
    {
        var rows = new List<ReleaseWorkspaceRow>();

        foreach (var context in catalog.Contexts)
        {
            var snapshot = store.GetSnapshotHeaders(
                project,
                user,
                contextId: context.Id,
                pageSize: 1).Items.FirstOrDefault();

            if (snapshot is null)
            {
                rows.Add(new(
                    context,
                    null,
                    null,
                    null));
                continue;
            }

            try
            {
                var (sourceSnapshot, payload) = Read(project, user, snapshot.Id);

                // The stored target side is projected at the snapshot's capture time, as in
                // CaptureOverview.
                var report = ProjectReleaseOverviewService.Project(
                    payload.Result.Target,
                    DateTime.SpecifyKind(
                        sourceSnapshot.CapturedUtc,
                        DateTimeKind.Utc),
                    payload.Result);

                var decision = store.GetHistoryPage(
                    project,
                    user,
                    context.Id,
                    null,
                    sourceSnapshot.ProjectId).Items.FirstOrDefault();

                // The decision is shown only if the newest history entry concerns this same
                // snapshot.
                rows.Add(new(
                    context,
                    snapshot,
                    AssessOverview(report).Level,
                    decision?.SnapshotId == snapshot.Id
                        ? decision
                        : null));
            }
            catch (UnauthorizedAccessException exception)
            {
                LogCentral.Current.Warn(
                    exception,
                    "Release workspace omitted a snapshot after its source access changed.");

                // When snapshot access fails, the context keeps an empty row only if it is still
                // readable. Otherwise the row is left out entirely.
                if (CanRead(project, user, context))
                {
                    rows.Add(new(
                        context,
                        null,
                        null,
                        null));
                }
            }
        }

        return new()
        {
            Review = catalog,
            Rows = rows,
            CompareTab = compare
        };
    }
}
