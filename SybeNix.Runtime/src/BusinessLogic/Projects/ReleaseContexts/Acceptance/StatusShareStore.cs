/*
 * Stores shareable status links as JSON rows in the ReleaseAcceptanceInvitations table, tagged
 * with the StatusShare purpose, and serves them to members and to guests. Create, Revoke and
 * RenewReportLink share one pattern: validate the input, require the share columns, open a
 * ReleaseReviewTransaction, take the source locks, and confirm the caller is an active user before
 * reading or writing. Only a hash of each link token is stored, and Create returns the raw token
 * only once. ReadGuest resolves a link by ID and token, then reads the target through the
 * permissions of the user who created it.
 */
using Newtonsoft.Json;
using System.Data.Common;
using System.Data;
using System.Net.Mail;
using SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
public sealed class StatusShareStore
{
    /// <summary>
    /// Shared tail for every row query; Read appends extra AND clauses directly after it.
    /// </summary>
    const string Rows = " FROM [ReleaseAcceptanceInvitations] WHERE [Purpose]='StatusShare' AND [SnapshotID] IS NULL";
    /// <summary>
    /// Each share is keyed by a caller-supplied requestId, so repeating the same request is
    /// reported as a conflict and never stored twice.
    /// </summary>
    public StatusShareCreated Create(Project project, UserManagement.User user, string targetKind, string targetId,
        bool includeErrors, bool includeFindings, string recipientEmail, DateTime expiresUtc, Guid requestId, DateTime? utcNow = null)
    {
        var now = Utc(utcNow ?? DateTime.UtcNow);
        // A null email becomes an empty string, which means the share has no recipient.
        recipientEmail = recipientEmail?.Trim() ?? "";
        // The expiry must be UTC, later than now and at most 30 days ahead. A non-empty email is
        // accepted only if MailAddress parses it to exactly the trimmed text, so a form such as
        // "Name <x@y>" is rejected.
        if ((targetKind is not ("run" or "plan" or "release")) || string.IsNullOrWhiteSpace(targetId) || targetId.Length > 36 || requestId == Guid.Empty
            || Utc(expiresUtc) <= now || expiresUtc > now.AddDays(30) || recipientEmail.Length > 254 || (recipientEmail.Length > 0
                && (!MailAddress.TryCreate(recipientEmail, out var address) || address.Address != recipientEmail))) throw new ReleaseReviewConflictException("InvitationInvalid");
        // The schema check runs before the transaction opens, so a project that has not been
        // upgraded fails without locking anything.
        DemandShareSchema(project, user);
        using var tx = new ReleaseReviewTransaction(project);
        ReleaseReviewSourceLocks.Acquire(tx); var actor = ActiveActor(tx, project, user);
        // The creator must be able to read the target with the chosen flags right now, or the
        // share is refused.
        if (StatusShareTargets.Read(project, user, targetKind, targetId, includeErrors, includeFindings) is null) throw Unavailable();
        var identity = ReleaseAcceptanceStore.ReadProjectIdentity(tx, project);
        // The fingerprint covers every request field plus the creator ID, so a repeated requestId
        // can be classified as a replay or as a different request.
        var createHash = ReleaseAcceptanceStore.Hash(JsonConvert.SerializeObject(new { targetKind, targetId, includeErrors, includeFindings, recipientEmail, expiresUtc, createdById = user.ID }));
        // A replay with the same fingerprint in the same project is reported as
        // InvitationAlreadyCreated; any other reuse of the requestId is IdempotencyConflict.
        var retained = Read(tx, " AND [CreateRequestID]=@Value", requestId).SingleOrDefault();
        if (retained is not null) throw new ReleaseReviewConflictException(retained.CreateHash == createHash
            && retained.ProjectId == identity ? "InvitationAlreadyCreated" : "IdempotencyConflict");
        // This count ignores Purpose and SnapshotID, so it also catches a requestId already used
        // by rows that Read never returns.
        if (Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [ReleaseAcceptanceInvitations] WHERE [CreateRequestID]=@R", ("@R", requestId.ToString("D")))) != 0) throw new ReleaseReviewConflictException("IdempotencyConflict");
        // Only the hash of this token is persisted. The raw value leaves through
        // StatusShareCreated and cannot be recovered later.
        var token = InvitationSecret.Create();
        var summary = new StatusShareSummary(Guid.NewGuid(), targetKind, targetId, includeErrors, includeFindings, recipientEmail, now,
            expiresUtc, user.ID, actor, null, null, null);
        var stored = new Stored(summary, identity, ReleaseAcceptanceStore.Hash(token), createHash);
        tx.Execute("INSERT INTO [ReleaseAcceptanceInvitations] ([ID],[CreateRequestID],[Purpose],[TargetKind],[TargetID],[Invitation]) VALUES (@Id,@Request,'StatusShare',@Kind,@Target,@Data)",
            ("@Id", summary.Id.ToString("D")), ("@Request", requestId.ToString("D")), ("@Kind", targetKind), ("@Target", targetId), ("@Data", JsonConvert.SerializeObject(stored)));
        tx.Commit(); return new StatusShareCreated(summary, token);
    }
    /// <summary>
    /// If the share columns are missing, the caller must still be an active user, and the result is
    /// empty.
    /// </summary>
    public IReadOnlyList<StatusShareSummary> List(Project project, UserManagement.User user)
    {
        if (!HasShareSchema(project))
        {
            DemandLegacyActor(project, user);
            return [];
        }
        using var tx = new ReleaseReviewTransaction(project);
        ReleaseReviewSourceLocks.Acquire(tx); ActiveActor(tx, project, user);
        var identity = ReleaseAcceptanceStore.ReadProjectIdentity(tx, project);
        var admin = StatusShareTargets.IsAdministrator(project, user);
        // Administrators see every share in the project; other users see only shares whose target
        // they can manage. The newest shares come first.
        return Read(tx).Where(item => item.ProjectId == identity && (admin || StatusShareTargets.CanManage(project, user, item.Summary.TargetKind, item.Summary.TargetId))).Select(item => item.Summary).OrderByDescending(item => item.CreatedUtc).ToArray();
    }
    public StatusShareSummary Revoke(Project project, UserManagement.User user, Guid id)
    {
        DemandShareSchema(project, user);
        using var tx = new ReleaseReviewTransaction(project);
        ReleaseReviewSourceLocks.Acquire(tx); var actor = ActiveActor(tx, project, user); var found = Find(tx, project, id);
        var summary = found.Summary;
        if (!StatusShareTargets.IsAdministrator(project, user) && !StatusShareTargets.CanManage(project, user, summary.TargetKind, summary.TargetId)) throw Unavailable();
        // Revoking an already revoked share changes nothing and returns the original revocation
        // details.
        if (summary.RevokedUtc is not null) return summary;
        // The revocation time comes from the clock, not from a caller-supplied time.
        summary = summary with { RevokedUtc = DateTime.UtcNow, RevokedById = user.ID, RevokedByName = actor };
        tx.Execute("UPDATE [ReleaseAcceptanceInvitations] SET [Invitation]=@Data WHERE [ID]=@Id AND [Purpose]='StatusShare'",
            ("@Data", JsonConvert.SerializeObject(found with { Summary = summary })), ("@Id", id.ToString("D")));
        tx.Commit();
        return summary;
    }
    /// <summary>
    /// Every rejection throws the same InvitationUnavailable error, so a guest cannot tell a wrong
    /// token from a revoked, expired or missing share.
    /// </summary>
    public StatusShareProjection ReadGuest(Project project, Guid id, string token, DateTime? utcNow = null)
    {
        // The token format is checked before any database work.
        InvitationSecret.Validate(token);
        if (!HasShareSchema(project)) throw Unavailable();
        using var tx = new ReleaseReviewTransaction(project);
        var found = Find(tx, project, id); var summary = found.Summary;
        // A share counts as expired at its exact expiry instant, because the comparison uses <=.
        if (!InvitationSecret.Matches(found.TokenHash, token) || summary.RevokedUtc is not null || summary.ExpiresUtc <= Utc(utcNow ?? DateTime.UtcNow)) throw Unavailable();
        ReleaseReviewSourceLocks.Acquire(tx);
        // If the creator has been deleted, the link stops working.
        var creator = project.UserManager.GetUserByID(summary.CreatedById) ?? throw Unavailable();
        // A report link is bound to the creator's UniqueID, so another account that later has the
        // same ID does not revive the link.
        if (found.ReportCreatorUniqueId is { } reportCreator && reportCreator != creator.UniqueID) throw Unavailable();
        ActiveActor(tx, project, creator);
        // The projection is built with the creator's current rights, so a creator who loses access
        // to the target also disables the link.
        return StatusShareTargets.Read(project, creator, summary.TargetKind, summary.TargetId, summary.IncludeErrors, summary.IncludeFindings)
            ?? throw Unavailable();
    }

    /// <summary>
    /// The share feature is available only when the table and all three of its columns exist.
    /// </summary>
    static bool HasShareSchema(Project project)
        => project.DataQuerier is var querier && querier.ContainsTable("[ReleaseAcceptanceInvitations]")
            && querier.ContainsTableColumn("[ReleaseAcceptanceInvitations]", "[Purpose]")
            && querier.ContainsTableColumn("[ReleaseAcceptanceInvitations]", "[TargetKind]")
            && querier.ContainsTableColumn("[ReleaseAcceptanceInvitations]", "[TargetID]");

    static void DemandShareSchema(Project project, UserManagement.User user)
    {
        if (HasShareSchema(project))
            return;
        // An inactive caller gets InvitationUnavailable instead of the upgrade-required error.
        DemandLegacyActor(project, user);
        throw new Upgrading.ProjectSchemaUpgradeRequiredException();
    }

    /// <summary>
    /// This check runs outside any transaction, through the project's DataQuerier.
    /// </summary>
    static void DemandLegacyActor(Project project, UserManagement.User user)
    {
        ReleaseAcceptanceStore.EnsureActor(project, user); var querier = project.DataQuerier;
        var value = querier.ExecuteValue("SELECT [IsActive] FROM [Users] WHERE [ID]=@User",
            querier.CreateParameterCollection(querier.CreateParameter("@User", user.ID)));
        if (value is null || value is DBNull || !Convert.ToBoolean(value)) throw Unavailable();
    }

    /// <summary>
    /// A missing, null or false IsActive value rejects the user. Otherwise the user's active
    /// display name is returned for recording on the share.
    /// </summary>
    static string ActiveActor(ReleaseReviewTransaction tx, Project project, UserManagement.User user)
    {
        ReleaseAcceptanceStore.EnsureActor(project, user);
        var value = tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@User", ("@User", user.ID));
        if (value is null || value is DBNull || !Convert.ToBoolean(value)) throw Unavailable();
        return ReleaseAcceptanceStore.ReadActiveUserName(tx, user.ID);
    }
    /// <summary>
    /// A row that belongs to another project identity is treated as missing. More than one row with
    /// the same ID makes SingleOrDefault throw.
    /// </summary>
    static Stored Find(ReleaseReviewTransaction tx, Project project, Guid id)
    { var value = Read(tx, " AND [ID]=@Value", id).SingleOrDefault(); if (value is null || value.ProjectId != ReleaseAcceptanceStore.ReadProjectIdentity(tx, project)) throw Unavailable(); return value; }
    static List<Stored> Read(ReleaseReviewTransaction tx, string clause = "", Guid? value = null)
    {
        // When no value is given, the clause is ignored and every StatusShare row without a
        // snapshot is returned.
        using var command = value is null ? tx.Command("SELECT [Invitation]" + Rows, Array.Empty<(string, object)>())
            : tx.Command("SELECT [Invitation]" + Rows + clause, ("@Value", value.Value.ToString("D")));
        using var reader = command.ExecuteReader(); var result = new List<Stored>();
        while (reader.Read()) result.Add(JsonConvert.DeserializeObject<Stored>(reader.GetString(0)) ?? throw Unavailable());
        return result;
    }
    /// <summary>
    /// Only the Kind flag is checked: Local or Unspecified values are rejected instead of
    /// converted.
    /// </summary>
    static DateTime Utc(DateTime value) => value.Kind is DateTimeKind.Utc ? value : throw new ReleaseReviewConflictException("InvitationInvalid");
    static UnauthorizedAccessException Unavailable() => new("InvitationUnavailable");
    /// <summary>
    /// The report fields are set only by RenewReportLink and stay null for shares made by Create.
    /// </summary>
    sealed record Stored(StatusShareSummary Summary, Guid ProjectId, string TokenHash, string CreateHash)
    {
        public Guid? ReportCreatorUniqueId { get; init; }
        public long? ReportRevision { get; init; }
    }
    /// <summary>
    /// Returns false when an existing link cannot be renewed, or when it is absent and allowCreate
    /// is false. It returns true when the link is already current or has been written.
    /// </summary>
    public bool RenewReportLink(Project project, UserManagement.User user, Guid linkId, string token,
        string targetKind, string targetId, bool includeIssues, bool includeFindings, long revision, DateTime nowUtc, DateTime expiresUtc, bool allowCreate)
    {
        InvitationSecret.Validate(token);
        // The window is measured from the supplied nowUtc rather than the clock; for example, with
        // nowUtc on day 0, an expiry on day 31 is rejected.
        if (linkId == Guid.Empty || user.UniqueID == Guid.Empty || revision <= 0
            || Utc(expiresUtc) <= Utc(nowUtc) || expiresUtc > nowUtc.AddDays(30)) throw new ReleaseReviewConflictException("InvitationInvalid");
        DemandShareSchema(project, user);
        using var tx = new ReleaseReviewTransaction(project);
        ReleaseReviewSourceLocks.Acquire(tx);
        var actor = ActiveActor(tx, project, user);
        // Issue and finding flags are passed as false here, so this call only confirms that the
        // user can reach the target.
        if (StatusShareTargets.ReadReport(project, user, targetKind, targetId, false, false) is null) throw Unavailable();
        var identity = ReleaseAcceptanceStore.ReadProjectIdentity(tx, project);
        var found = Read(tx, " AND [ID]=@Value", linkId).SingleOrDefault();
        var tokenHash = ReleaseAcceptanceStore.Hash(token);
        if (found is not null)
        {
            var summary = found.Summary;
            // Links from Create have a null ReportCreatorUniqueId and always fail here. A null
            // stored revision passes the revision check, while a higher stored revision rejects an
            // older request.
            if (found.ProjectId != identity || found.ReportCreatorUniqueId != user.UniqueID || summary.CreatedById != user.ID
                || summary.TargetKind != targetKind || summary.TargetId != targetId || summary.RevokedUtc is not null
                || found.ReportRevision > revision) return false;
            // No write happens when nothing has changed and the stored expiry is still at least 7
            // days out; for example, with nowUtc on day 0, a stored day 10 and a requested day 30,
            // it returns true. A stored day 5 forces a rewrite to day 30.
            if (summary.ExpiresUtc >= nowUtc.AddDays(7) && summary.ExpiresUtc <= expiresUtc
                && summary.IncludeErrors == includeIssues && summary.IncludeFindings == includeFindings
                 && found.TokenHash == tokenHash && found.ReportRevision is > 0 and var recordedRevision1 && recordedRevision1 == revision)
                return true;
            // The token hash, revision, flags and expiry are replaced; the target, creator and
            // creation time are kept.
            tx.Execute("UPDATE [ReleaseAcceptanceInvitations] SET [Invitation]=@Data WHERE [ID]=@Id AND [Purpose]='StatusShare'",
                ("@Data", JsonConvert.SerializeObject(found with
                {
                    TokenHash = tokenHash,
                    ReportRevision = revision,
                    Summary = summary with
                    {
                        IncludeErrors = includeIssues,
                        IncludeFindings = includeFindings,
                        ExpiresUtc = expiresUtc
                    }
                })), ("@Id", linkId.ToString("D")));
        }
        else
        {
            if (!allowCreate) return false;
            // A new report link uses linkId as both its ID and its CreateRequestID, has no
            // recipient email, and gets a create hash derived from the ID alone.
            var stored = new Stored(new StatusShareSummary(linkId, targetKind, targetId, includeIssues, includeFindings, "",
                nowUtc, expiresUtc, user.ID, actor, null, null, null), identity, tokenHash,
                ReleaseAcceptanceStore.Hash("status-report:" + linkId.ToString())) { ReportCreatorUniqueId = user.UniqueID, ReportRevision = revision };
            tx.Execute("INSERT INTO [ReleaseAcceptanceInvitations] ([ID],[CreateRequestID],[Purpose],[TargetKind],[TargetID],[Invitation]) VALUES (@Id,@Id,'StatusShare',@Kind,@Target,@Data)",
                ("@Id", linkId.ToString("D")), ("@Kind", targetKind), ("@Target", targetId), ("@Data", JsonConvert.SerializeObject(stored)));
        }
        tx.Commit();
        return true;
    }
}
