/*
 * Stores release review snapshots, acceptance decisions and link receipts for a project in the
 * ReleaseReviewSnapshots, ReleaseAcceptanceDecisions and Settings tables, all through a
 * ReleaseReviewTransaction. SaveSnapshot and Decide follow one order: in-memory actor check, a
 * fresh transaction, a database rights check, reading the project identity, validation, acquiring
 * the source locks, a second rights check, then a caller-supplied revalidation before the insert
 * and commit. Readers go through WithTransaction, which joins the project's current transaction
 * when there is one. Each snapshot keeps a SHA-256 hash of its canonical payload and a separate
 * header JSON, and paged listings filter on that header. Decisions form a revision chain per
 * target context, keyed for idempotent replay.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>
/// Holds no instance state. Every method works only on the transaction it opens or joins, so one
/// instance can serve any number of projects.
/// </summary>
public sealed class ReleaseAcceptanceStore
    {
        /// <summary>
        /// Selects project-scoped Settings rows by name that are bound to no user and no computer,
        /// treating NULL and empty string alike. The read, the existence check and the update all
        /// share this clause, so they always address the same rows.
        /// </summary>
        private const string JiraReceiptWhere = "[Name]=@Name AND [Scope]='Project' AND [ScopeElementID]=@Project " +
            "AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')";

        /// <summary>
        /// Creates a snapshot only while the project's context document still has
        /// expectedContextRevision and contains both contexts. Once the locks are held, revalidate
        /// must rebuild a draft that normalizes to the same value, or EvidenceChanged is thrown.
        /// The stored payload is the canonical JSON, hashed into PayloadHash at PayloadVersion 1.
        /// </summary>
        public ReleaseReviewSnapshot SaveSnapshot(Project project,
            User user,
            ReleaseReviewSnapshotDraft draft,
            long expectedContextRevision,
            Func<ReleaseReviewSnapshotDraft> revalidate)
        {
            // Runs the cheap in-memory check before any database work is opened.
            EnsureActor(project, user);
            using var transaction = new ReleaseReviewTransaction(project);
            EnsureCurrentManager(transaction, project, user);
            Guid projectId = ReadProjectIdentity(transaction, project);
            ValidateContexts(transaction, project, draft.BaseContextId, draft.TargetContextId, expectedContextRevision);
            // The source locks are taken only after the context checks, and rights are checked
            // again once they are held, so the final check reflects state under the lock.
            ReleaseReviewSourceLocks.Acquire(transaction);
            EnsureCurrentManager(transaction, project, user);
            // Both sides are normalized before comparing, so differences in property order or
            // whitespace do not count as changed evidence. For example, {"b":1,"a":2} and
            // {"a":2,"b":1} both become {"a":2,"b":1}.
            ReleaseReviewSnapshotDraft normalized = Normalize(draft);
            // The draft is a record, so != compares every member by value, including Name,
            // ContentFingerprint and both context ids.
            if (Normalize(revalidate()) != normalized)
            {
                throw new ReleaseReviewConflictException("EvidenceChanged");
            }
            // PayloadHash is computed over the canonical text, which is the same text that
            // ValidateSnapshot and Decide later rehash.
            var snapshot = new ReleaseReviewSnapshot(Guid.NewGuid(), projectId, normalized.BaseContextId,
                normalized.TargetContextId, normalized.Name, 1,
                normalized.PayloadJson, normalized.ContentFingerprint, Hash(normalized.PayloadJson),
                DateTime.UtcNow, user.ID);
            InsertSnapshot(transaction, snapshot);
            // If any step above throws, control never reaches this commit.
            transaction.Commit();
            return snapshot;
        }
        /// <summary>
        /// Records one acceptance outcome for a target context. Repeating a request with the same
        /// IdempotencyKey and the same content returns the stored decision, while reusing the key
        /// with different content throws IdempotencyConflict. ExpectedRevision acts as an
        /// optimistic concurrency token against the newest decision, and the new decision always
        /// gets that revision plus one.
        /// </summary>
        public ReleaseAcceptanceDecision Decide(Project project,
            User user,
            ReleaseAcceptanceRequest request,
            Action<ReleaseReviewSnapshot> revalidate)
        {
            EnsureActor(project, user);
            ArgumentNullException.ThrowIfNull(revalidate);
            // Normalization happens before hashing, so trimmed whitespace in Comment or OpenPoints
            // does not change the request hash.
            request = Normalize(request);
            using var transaction = new ReleaseReviewTransaction(project);
            EnsureCurrentManager(transaction, project, user);
            Guid projectId = ReadProjectIdentity(transaction, project);
            // The hash covers the project identity, the acting user's ID and the whole normalized
            // request. A replay by another user, or in another project, therefore counts as a
            // conflict rather than a match.
            string requestHash = Hash(JsonConvert.SerializeObject(new { projectId, user.ID, request }));
            // The idempotency key is looked up across all target contexts, not just the one named
            // in the request.
            ReleaseAcceptanceDecision existing = Read<ReleaseAcceptanceDecision>(transaction,
                    "SELECT [Decision] FROM [ReleaseAcceptanceDecisions] WHERE [IdempotencyKey]=@ID", request.IdempotencyKey)
                .SingleOrDefault();
            if (existing is not null)
            {
                if (existing.RequestHash != requestHash) throw new ReleaseReviewConflictException("IdempotencyConflict");
                // A replay writes nothing. The commit only ends the transaction before the stored
                // decision is returned.
                transaction.Commit();
                return existing;
            }
            ReleaseReviewSnapshot snapshot = Read<ReleaseReviewSnapshot>(transaction,
                    "SELECT [Snapshot] FROM [ReleaseReviewSnapshots] WHERE [ID]=@ID", request.SnapshotId).SingleOrDefault()
                ?? throw new ReleaseReviewConflictException("SnapshotMissing");
            // The snapshot must belong to this project and to the requested target context, be
            // payload version 1, and still match its stored hash.
            if (snapshot.ProjectId != projectId || snapshot.TargetContextId != request.TargetContextId ||
                snapshot.PayloadVersion != 1 ||
                snapshot.PayloadHash != Hash(snapshot.PayloadJson))
            {
                throw new ReleaseReviewConflictException("SnapshotInvalid");
            }
            // The context document is re-read here because the target context may have been
            // removed since the snapshot was taken.
            ProjectReleaseContextDocument? contexts = transaction.ReadContexts(project).Document
                ?? throw new ReleaseReviewConflictException("ContextsInvalid");
            if (!contexts.Contexts.Any(c => c.Id == request.TargetContextId))
            {
                throw new ReleaseReviewConflictException("ContextMissing");
            }
            // Rows come back in ascending revision order, so LastOrDefault yields the newest
            // decision, or null when there is none.
            ReleaseAcceptanceDecision current = Read<ReleaseAcceptanceDecision>(transaction,
                    "SELECT [Decision] FROM [ReleaseAcceptanceDecisions] WHERE [TargetContextID]=@ID ORDER BY [Revision]",
                    request.TargetContextId)
                .LastOrDefault();
            // With no history, the expected revision must be 0. If the newest decision has
            // revision 3, the request must carry 3 and the new decision becomes revision 4.
            if ((current?.Revision ?? 0) != request.ExpectedRevision)
            {
                throw new ReleaseReviewConflictException("DecisionRevisionChanged");
            }
            // Revoking needs a current decision that is not already revoked and that refers to
            // this same snapshot.
            if (request.Outcome == ReleaseAcceptanceOutcome.Revoked &&
                (current is null || current.Outcome == ReleaseAcceptanceOutcome.Revoked ||
                    current.SnapshotId != snapshot.Id))
            {
                throw new ReleaseReviewConflictException("NothingToRevoke");
            }
            ReleaseReviewSourceLocks.Acquire(transaction);
            EnsureCurrentManager(transaction, project, user);
            // Both names are resolved under the lock. Either user being missing or inactive throws
            // ResponsibleUserInvalid, even when the failing user is the one deciding.
            string responsibleUserName = ReadActiveUserName(transaction, request.ResponsibleUserId);
            string decidedByUserName = ReadActiveUserName(transaction, user.ID);
            // The callback signals rejection by throwing. It runs last, after every store check,
            // so it sees the state held under the locks.
            revalidate(snapshot);
            // Normalize caps ExpectedRevision below long.MaxValue, so the +1 cannot overflow.
            // Setting the previous id to current?.Id links each decision to the one it supersedes.
            var decision = new ReleaseAcceptanceDecision(Guid.NewGuid(), request.TargetContextId, snapshot.Id,
                request.ExpectedRevision + 1, current?.Id, request.IdempotencyKey, user.ID, decidedByUserName,
                request.ResponsibleUserId, responsibleUserName, DateTime.UtcNow, request.Outcome, request.Comment,
                request.OpenPoints, requestHash, 1);
            // Revision and idempotency key are also stored as columns, because the lookups above
            // filter on them, while the full decision is kept as JSON.
            transaction.Execute("INSERT INTO [ReleaseAcceptanceDecisions] " +
                "([ID],[TargetContextID],[Revision],[IdempotencyKey],[Decision]) " +
                "VALUES (@ID,@Context,@Revision,@Key,@Decision)",
                ("@ID", decision.Id.ToString("D")), ("@Context", decision.TargetContextId.ToString("D")),
                ("@Revision", decision.Revision), ("@Key", decision.IdempotencyKey.ToString("D")),
                ("@Decision", JsonConvert.SerializeObject(decision)));
            transaction.Commit();
            return decision;
        }
        /// <summary>
        /// Returns the trimmed Name, or SamName unchanged when Name is null or blank, or an empty
        /// string when both are missing. For example, Name "  " with SamName "x" returns "x". A
        /// missing row, or an IsActive that is NULL or false, throws.
        /// </summary>
        internal static string ReadActiveUserName(ReleaseReviewTransaction tx, int userId)
        {
            using DbCommand command = tx.Command(
                "SELECT [Name],[SamName],[IsActive] FROM [Users] WHERE [ID]=@User", ("@User", userId));
            using DbDataReader reader = command.ExecuteReader();
            if (!reader.Read() || reader.IsDBNull(2) || !Convert.ToBoolean(reader.GetValue(2)))
            {
                throw new ReleaseReviewConflictException("ResponsibleUserInvalid");
            }
            string displayName = reader.IsDBNull(0) ? "" : reader.GetString(0).Trim();
            return displayName.Length > 0 ? displayName : reader.IsDBNull(1) ? "" : reader.GetString(1);
        }
        /// <summary>
        /// Requires the user to be active in the database and either an administrator, or a project
        /// manager while the project's AllowProjectManagerEditProjectSettings setting parses as
        /// true.
        /// </summary>
        internal static void EnsureCurrentManager(ReleaseReviewTransaction tx, Project project, User user)
        {
            object? active = tx.Value(
                "SELECT [IsActive] FROM [Users] WHERE [ID]=@User", ("@User", user.ID));
            bool isAdministrator = Convert.ToInt32(tx.Value(
                "SELECT COUNT(*) FROM [UserMemberships] WHERE [UserID]=@User AND [UserGroupID] IN " +
                "(SELECT [ID] FROM [UserGroups] WHERE [Role]='Administrator')", ("@User", user.ID))) > 0;
            bool isProjectManager = Convert.ToInt32(tx.Value(
                "SELECT COUNT(*) FROM [UserMemberships] WHERE [UserID]=@User AND [UserGroupID] IN " +
                "(SELECT [ID] FROM [UserGroups] WHERE [Role]='ProjectManager')", ("@User", user.ID))) > 0;
            // A setting that is absent, not a string, or not parseable as a bool counts as false.
            // bool.TryParse ignores case, so "TRUE" is accepted.
            bool allowManagerSettings = bool.TryParse(
                tx.ReadGlobalSetting(project, "AllowProjectManagerEditProjectSettings") as string, out bool parsed) &&
                parsed;
            if (active is null || active is DBNull || !Convert.ToBoolean(active) ||
                (!isAdministrator && (!isProjectManager || !allowManagerSettings)))
            {
                throw new UnauthorizedAccessException("ReleaseAcceptanceForbidden");
            }
        }
        /// <summary>
        /// The project's UniqueID setting must parse as a non-empty GUID, otherwise
        /// ProjectIdentityMissing is thrown.
        /// </summary>
        internal static Guid ReadProjectIdentity(ReleaseReviewTransaction tx, Project project)
        {
            if (!Guid.TryParse(tx.ReadGlobalSetting(project, "UniqueID") as string, out Guid projectId) ||
                projectId == Guid.Empty)
            {
                throw new ReleaseReviewConflictException("ProjectIdentityMissing");
            }
            return projectId;
        }
        /// <summary>
        /// The user object must hold this exact Project instance, since ReferenceEquals is used and
        /// an equal copy fails. It must also have a positive ID and be active in memory. None of
        /// this touches the database.
        /// </summary>
        internal static void EnsureActor(Project project, User user)
        {
            ArgumentNullException.ThrowIfNull(project); ArgumentNullException.ThrowIfNull(user);
            if (!ReferenceEquals(user.Project, project) || user.ID <= 0 || !user.IsActive)
            {
                throw new UnauthorizedAccessException("ReleaseAcceptanceForbidden");
            }
        }
        /// <summary>
        /// Rejects a document whose revision differs from the expected one, a base equal to the
        /// target, and either id missing from the contexts.
        /// </summary>
        private static void ValidateContexts(ReleaseReviewTransaction tx, Project project,
            Guid baseline, Guid target, long revision)
        {
            ProjectReleaseContextDocument document = tx.ReadContexts(project).Document
                ?? throw new ReleaseReviewConflictException("ContextsInvalid");
            if (document.Revision != revision) throw new ReleaseReviewConflictException("ContextRevisionChanged");
            if (baseline == target || !document.Contexts.Any(c => c.Id == baseline)
                || !document.Contexts.Any(c => c.Id == target))
            {
                throw new ReleaseReviewConflictException("ContextMissing");
            }
        }
        /// <summary>
        /// Returns 64 lowercase hex characters of SHA-256 over the UTF-8 bytes. It is used for
        /// payload hashes, request hashes and the permission cache key, so its output format must
        /// stay stable.
        /// </summary>
        public static string Hash(string value) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();

        /// <summary>
        /// Checks limits on the raw values: payload length in UTF-16 characters, a name of at most
        /// 200 characters before trimming, and a fingerprint of at most 128. It then trims the name
        /// and rewrites the payload as compact canonical JSON. Invalid JSON makes JToken.Parse
        /// throw.
        /// </summary>
        public static ReleaseReviewSnapshotDraft Normalize(ReleaseReviewSnapshotDraft draft)
        {
            // A null payload passes this length check and is rejected by the IsNullOrWhiteSpace
            // test below.
            if (draft.PayloadJson?.Length > 33554432)
            {
                throw new ReleaseReviewConflictException("SnapshotTooLarge");
            }
            if (draft.BaseContextId == Guid.Empty || draft.TargetContextId == Guid.Empty ||
                string.IsNullOrWhiteSpace(draft.Name) || draft.Name.Length > 200 ||
                string.IsNullOrWhiteSpace(draft.PayloadJson) || string.IsNullOrWhiteSpace(draft.ContentFingerprint) ||
                draft.ContentFingerprint.Length > 128)
            {
                throw new ReleaseReviewConflictException("SnapshotInvalid");
            }
            return draft with
            {
                Name = draft.Name.Trim(),
                PayloadJson = Canonicalize(JToken.Parse(draft.PayloadJson)).ToString(Formatting.None)
            };
        }

        /// <summary>
        /// Rebuilds the token with object properties sorted by ordinal name at every depth, keeps
        /// array order, and clones primitive values. Combined with Formatting.None, equal content
        /// always yields identical text and therefore an identical hash.
        /// </summary>
        private static JToken Canonicalize(JToken token) => token switch
        {
            JObject o => new JObject(o.Properties()
                .OrderBy(p => p.Name, StringComparer.Ordinal)
                .Select(p => new JProperty(p.Name, Canonicalize(p.Value)))),
            JArray a => new JArray(a.Select(Canonicalize)),
            _ => token.DeepClone()
        };
        /// <summary>
        /// Validates ids, a revision in [0, long.MaxValue), a defined outcome, a comment of up to
        /// 10000 characters, and up to 100 open points that are each non-blank and at most 2000
        /// characters. It then trims the text fields and enforces the reason rules.
        /// </summary>
        public static ReleaseAcceptanceRequest Normalize(ReleaseAcceptanceRequest request)
        {
            if (request.TargetContextId == Guid.Empty || request.SnapshotId == Guid.Empty ||
                request.IdempotencyKey == Guid.Empty || request.ExpectedRevision is < 0 or >= long.MaxValue ||
                !Enum.IsDefined(request.Outcome) ||
                request.Comment is null || request.Comment.Length > 10000 ||
                request.OpenPoints is null || request.OpenPoints.Count > 100 ||
                request.OpenPoints.Any(p => string.IsNullOrWhiteSpace(p) || p.Length > 2000))
            {
                throw new ReleaseReviewConflictException("DecisionInvalid");
            }
            // OpenPoints is copied into a new array of trimmed strings, so the request does not
            // keep the caller's collection.
            request = request with { Comment = request.Comment.Trim(), OpenPoints = request.OpenPoints.Select(p => p.Trim()).ToArray() };
            // Reason rules apply after trimming. A Rejected or Revoked request whose comment is "
            // " becomes empty and fails, and AcceptedWithConditions needs at least one open point.
            if ((request.Outcome == ReleaseAcceptanceOutcome.AcceptedWithConditions && request.OpenPoints.Count == 0) ||
                (request.Outcome is ReleaseAcceptanceOutcome.Rejected or ReleaseAcceptanceOutcome.Revoked
                    && request.Comment.Length == 0))
            {
                throw new ReleaseReviewConflictException("DecisionReasonRequired");
            }
            return request;
        }

        /// <summary>
        /// Source ids are extracted only when the payload's Result is version 1 and both its Base
        /// and Target sides name the snapshot's own project. Otherwise Sources stays null, and
        /// HeaderVisibility then hides the header from non-administrators.
        /// </summary>
        internal static ReleaseReviewSnapshotHeader CreateHeader(ReleaseReviewSnapshot snapshot)
        {
            ProjectReleaseComparisonSourceIds? sourceIds = null;
            // JObject.Parse throws if the payload is not a JSON object. A missing Result yields
            // null and simply leaves Sources unset.
            JToken? result = JObject.Parse(snapshot.PayloadJson)["Result"];
            if (snapshot.PayloadVersion == 1 && result?["Version"]?.Value<int>() ==
                1 &&
                result["Base"] is JObject baseline &&
                result["Target"] is JObject target)
            {
                var baselineSide = baseline.ToObject<ProjectReleaseComparisonSide>();
                var targetSide = target.ToObject<ProjectReleaseComparisonSide>();
                if (baselineSide?.ProjectId == snapshot.ProjectId && targetSide?.ProjectId == snapshot.ProjectId)
                {
                    sourceIds = ProjectReleaseComparisonService.SourceIds(baselineSide, targetSide);
                }
            }
            // Rounds the capture time to SqlDateTime precision (steps of 1/300 second) and marks
            // it as UTC. The same rounded value goes into the CapturedUtc column, so the paging
            // cursor compares like with like.
            DateTime capturedUtc = DateTime.SpecifyKind(new System.Data.SqlTypes.SqlDateTime(snapshot.CapturedUtc).Value,
                DateTimeKind.Utc);
            return new ReleaseReviewSnapshotHeader(snapshot.Id, snapshot.ProjectId, snapshot.BaseContextId,
                snapshot.TargetContextId, snapshot.Name, capturedUtc, snapshot.PayloadVersion, sourceIds,
                1);
        }

        /// <summary>
        /// Builds the header before inserting, so any error in the payload shape stops the insert.
        /// The header's rounded time is what gets written to the CapturedUtc column.
        /// </summary>
        private static void InsertSnapshot(ReleaseReviewTransaction transaction, ReleaseReviewSnapshot snapshot)
        {
            ReleaseReviewSnapshotHeader header = CreateHeader(snapshot);
            transaction.Execute(
                "INSERT INTO [ReleaseReviewSnapshots] ([ID],[TargetContextID],[Snapshot],[Header],[CapturedUtc]) " +
                "VALUES (@ID,@Context,@Snapshot,@Header,@Captured)",
                ("@ID", snapshot.Id.ToString("D")), ("@Context", snapshot.TargetContextId.ToString("D")),
                ("@Snapshot", JsonConvert.SerializeObject(snapshot)), ("@Header", JsonConvert.SerializeObject(header)),
                ("@Captured", header.CapturedUtc));
        }
        /// <summary>
        /// Applies no visibility check, unlike GetReadableSnapshotHeader.
        /// </summary>
        public ReleaseReviewSnapshotHeader? GetSnapshotHeader(Project project, Guid id) =>
            WithTransaction(project, transaction => ReadHeader(transaction, id));

        /// <summary>
        /// Returns null both when the snapshot is missing and when this user may not read it, so
        /// callers cannot tell the two apart.
        /// </summary>
        public ReleaseReviewSnapshotHeader? GetReadableSnapshotHeader(Project project, User user, Guid id) =>
            WithTransaction(project, transaction =>
            {
                ReleaseReviewSnapshotHeader? header = ReadHeader(transaction, id);
                return header is not null && HeaderVisibility(project, user)(header) ? header : null;
            });

        /// <summary>
        /// Returns null when no row exists or the Header column is not a string. A header that is
        /// present but malformed throws in DecodeHeader.
        /// </summary>
        private static ReleaseReviewSnapshotHeader? ReadHeader(ReleaseReviewTransaction transaction, Guid id)
        {
            if (transaction.Value("SELECT [Header] FROM [ReleaseReviewSnapshots] WHERE [ID]=@ID",
                ("@ID", id.ToString("D"))) is string json)
            {
                return DecodeHeader(json);
            }
            return null;
        }

        /// <summary>
        /// Accepts only version 1 headers with non-empty ids and a name. Sources may be absent, but
        /// when present every one of its id lists must be non-null.
        /// </summary>
        private static ReleaseReviewSnapshotHeader DecodeHeader(string json)
        {
            var header = JsonConvert.DeserializeObject<ReleaseReviewSnapshotHeader>(json);
            if (header is null || header.Version != 1 ||
                header.Id == Guid.Empty || header.ProjectId == Guid.Empty || header.Name is null ||
                (header.Sources is not null && (header.Sources.PlanIds is null || header.Sources.RunIds is null ||
                    header.Sources.EnvironmentIds is null || header.Sources.PlannedCaseIds is null ||
                    header.Sources.VariantIds is null || header.Sources.RequirementIds is null)))
            {
                throw new ReleaseReviewConflictException("SnapshotInvalid");
            }
            return header;
        }

        /// <summary>
        /// Builds a predicate for one user. An inactive user sees nothing and an administrator sees
        /// everything. Anyone else sees only headers of this project that carry sources they can
        /// read, and the CanReadSources result is cached per hash of the serialized sources, so
        /// headers sharing a source set cost a single check.
        /// </summary>
        private static Func<ReleaseReviewSnapshotHeader, bool> HeaderVisibility(Project project, User user)
        {
            var access = new ProjectReleaseReadAccess(project, user, null);
            if (!access.IsActive) return _ => false;
            var permissions = new Dictionary<string, bool>(StringComparer.Ordinal);
            return header =>
            {
                if (access.IsAdministrator) return true;
                if (header.ProjectId != project.UniqueID || header.Sources is null) return false;
                string key = Hash(JsonConvert.SerializeObject(header.Sources));
                if (!permissions.TryGetValue(key, out bool allowed))
                {
                    permissions[key] = allowed = ProjectReleaseComparisonService.CanReadSources(access, header.Sources);
                }
                return allowed;
            };
        }

        /// <summary>
        /// Returns headers newest first, ordered by (CapturedUtc, ID) descending. beforeId must
        /// name an existing header visible to this user, or UnauthorizedAccessException is thrown.
        /// pageSize is clamped to 1..50.
        /// </summary>
        public ReleaseReviewSnapshotPage GetSnapshotHeaders(Project project, User user, Guid? beforeId = null,
            Guid? targetContextId = null, int pageSize = 50) =>
            WithTransaction(project, transaction =>
            {
                Func<ReleaseReviewSnapshotHeader, bool> isVisible = HeaderVisibility(project, user);
                ReleaseReviewSnapshotHeader? cursor = beforeId is null
                    ? null : ReadHeader(transaction, beforeId.Value);
                if (beforeId is not null && (cursor is null || !isVisible(cursor)))
                {
                    throw new UnauthorizedAccessException("ReleaseSnapshotForbidden");
                }
                var visible = new List<ReleaseReviewSnapshotHeader>();
                int take = Math.Clamp(pageSize, 1, 50);
                // Gathers one visible header beyond the page size to learn whether another page
                // exists. With pageSize 10 it stops at 11, returns 10, and the 10th becomes the
                // next cursor.
                while (visible.Count <= take)
                {
                    // The keyset filter continues strictly after the cursor, breaking ties on
                    // equal CapturedUtc by ID.
                    string filter = targetContextId is null ? "1=1" : "[TargetContextID]=@Target";
                    if (cursor is not null)
                    {
                        filter += " AND ([CapturedUtc]<@BeforeUtc OR " +
                            "([CapturedUtc]=@BeforeUtc AND [ID]<@BeforeId))";
                    }
                    using DbCommand command = transaction.Command(
                        "SELECT TOP 50 [Header] FROM [ReleaseReviewSnapshots] WHERE " + filter +
                        " ORDER BY [CapturedUtc] DESC,[ID] DESC",
                        ("@Target", targetContextId?.ToString("D")), ("@BeforeUtc", cursor?.CapturedUtc),
                        ("@BeforeId", cursor?.Id.ToString("D")));
                    var candidates = new List<ReleaseReviewSnapshotHeader>();
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read()) candidates.Add(DecodeHeader(reader.GetString(0)));
                    }
                    // An empty batch means the table is exhausted, so the page may come back
                    // short.
                    if (candidates.Count == 0) break;
                    foreach (ReleaseReviewSnapshotHeader candidate in candidates)
                    {
                        // The cursor also advances past hidden headers, so the next batch does not
                        // fetch them again.
                        cursor = candidate;
                        if (isVisible(candidate)) visible.Add(candidate);
                        if (visible.Count > take) break;
                    }
                }
                // The next cursor is the id of the last header returned. It is null when no extra
                // visible header was found.
                return new ReleaseReviewSnapshotPage(visible.Take(take).ToArray(),
                    visible.Count > take ? visible[take - 1].Id : null);
            });

        /// <summary>
        /// Returns 0 when the context has no decisions. This is the value Decide expects as
        /// ExpectedRevision for the first decision.
        /// </summary>
        public long GetDecisionRevision(Project project, Guid targetContextId) =>
            WithTransaction(project, transaction =>
            {
                object? revision = transaction.Value(
                    "SELECT MAX([Revision]) FROM [ReleaseAcceptanceDecisions] WHERE [TargetContextID]=@Target",
                    ("@Target", targetContextId.ToString("D")));
                return Convert.ToInt64(revision is not null and not DBNull ? revision : 0L);
            });

        /// <summary>
        /// Pages decisions newest first, in fixed pages of 50. A decision appears only if its
        /// snapshot header exists, belongs to sourceProjectId (or, when that is null, this
        /// project's UniqueID), and is visible to the user. The next cursor is the revision of the
        /// 50th item, and beforeRevision is exclusive.
        /// </summary>
        public ReleaseAcceptanceHistoryPage GetHistoryPage(Project project, User user, Guid targetContextId,
            long? beforeRevision = null, Guid? sourceProjectId = null)
        {
            return WithTransaction(project, transaction =>
            {
                Func<ReleaseReviewSnapshotHeader, bool> isVisible = HeaderVisibility(project, user);
                var visible = new List<ReleaseAcceptanceDecision>();
                // long.MaxValue as the exclusive upper bound starts from the newest revision.
                long cursor = beforeRevision ?? long.MaxValue;
                while (visible.Count <= 50)
                {
                    using DbCommand command = transaction.Command(
                        "SELECT TOP 50 [Decision] FROM [ReleaseAcceptanceDecisions] " +
                        "WHERE [TargetContextID]=@Target AND [Revision]<@Before ORDER BY [Revision] DESC",
                        ("@Target", targetContextId.ToString("D")), ("@Before", cursor));
                    var candidates = new List<ReleaseAcceptanceDecision>();
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Any row that fails to deserialize or is not version 1 aborts the
                            // whole page.
                            if (JsonConvert.DeserializeObject<ReleaseAcceptanceDecision>(reader.GetString(0)) is not
                                { PayloadVersion: 1 } decision)
                            {
                                throw new ReleaseReviewConflictException("DecisionInvalid");
                            }
                            candidates.Add(decision);
                        }
                    }
                    if (candidates.Count == 0) break;
                    // Loads all headers for a batch in one query instead of once per decision.
                    Dictionary<Guid, ReleaseReviewSnapshotHeader> headers = ReadHeaders(transaction,
                        candidates.Select(item => item.SnapshotId)).ToDictionary(item => item.Id);
                    foreach (ReleaseAcceptanceDecision candidate in candidates)
                    {
                        // Advancing over hidden decisions too keeps the next query from returning
                        // them again.
                        cursor = candidate.Revision;
                        if (headers.TryGetValue(candidate.SnapshotId, out ReleaseReviewSnapshotHeader? header) &&
                            header.ProjectId == (sourceProjectId ?? project.UniqueID) && isVisible(header))
                        {
                            visible.Add(candidate);
                        }
                        if (visible.Count > 50) break;
                    }
                }
                ReleaseAcceptanceDecision[] items = visible.Take(50).ToArray();
                return new ReleaseAcceptanceHistoryPage(items,
                    visible.Count <= 50 ? null : visible[50 - 1].Revision);
            });
        }

        private static ReleaseReviewSnapshotHeader[] ReadHeaders(ReleaseReviewTransaction transaction,
            IEnumerable<Guid> ids)
        {
            (string Name, object Value)[] parameters = ids.Distinct().Select((id, index) => ("@Snapshot" + index,
                (object)id.ToString("D"))).ToArray();
            if (parameters.Length == 0) return Array.Empty<ReleaseReviewSnapshotHeader>();
            using DbCommand command = transaction.Command("SELECT [Header] FROM [ReleaseReviewSnapshots] WHERE [ID] IN (" +
                string.Join(",", parameters.Select(p => p.Name)) + ")", parameters);
            using DbDataReader reader = command.ExecuteReader();
            var result = new List<ReleaseReviewSnapshotHeader>();
            while (reader.Read()) result.Add(DecodeHeader(reader.GetString(0)));
            return result.ToArray();
        }

        /// <summary>
        /// The N format gives 32 hex digits without hyphens.
        /// </summary>
        private static string JiraReceiptKey(Guid snapshotId) =>
            $"Release.JiraLink.{snapshotId:N}";

        public ReleaseReviewJiraLinkReceipt? ReadJiraLinkReceipt(Project project, Guid snapshotId) =>
            WithTransaction(project, tx => ReadJiraReceipt(tx, project, JiraReceiptKey(snapshotId)));

        /// <summary>
        /// Returns the receipt only when its status is Passed, Blocked or Inconclusive and it names
        /// this project's UniqueID. Any other stored content reads as null.
        /// </summary>
        private static ReleaseReviewJiraLinkReceipt? ReadJiraReceipt(ReleaseReviewTransaction tx,
            Project project, string key) =>
            tx.Value("SELECT TOP 1 [Value] FROM [Settings] WHERE " + JiraReceiptWhere,
                ("@Name", key), ("@Project", project.ID)) is string json
                && JsonConvert.DeserializeObject<ReleaseReviewJiraLinkReceipt>(json) is { Status:
                    "Passed" or "Blocked" or "Inconclusive" } receipt
                && receipt.ProjectId == project.UniqueID ? receipt : null;

        // Newest event wins: an older receipt cannot overwrite a newer one.
        public void SaveJiraLinkReceipt(Project project, Guid snapshotId, ReleaseReviewJiraLinkReceipt receipt)
        {
            using var transaction = new ReleaseReviewTransaction(project);
            string key = JiraReceiptKey(snapshotId);
            // A receipt for another project, or for a snapshot that is missing from this project,
            // is dropped without an error.
            if (receipt.ProjectId != project.UniqueID ||
                GetSnapshot(project, snapshotId)?.ProjectId != receipt.ProjectId)
            {
                return;
            }
            ReleaseReviewJiraLinkReceipt? current = ReadJiraReceipt(transaction, project, key);
            // Equal timestamps also keep the stored receipt, so replaying the same event changes
            // nothing.
            if (current is not null && current.LinkedUtc >= receipt.LinkedUtc) return;
            var json = JsonConvert.SerializeObject(receipt);
            // Existence is checked separately because a row whose receipt reads as null, for
            // instance one with another status, still exists and must be overwritten rather than
            // duplicated.
            object? exists = transaction.Value("SELECT TOP 1 [ID] FROM [Settings] WHERE " + JiraReceiptWhere,
                ("@Name", key), ("@Project", project.ID));
            if (exists is not null and not DBNull)
            {
                transaction.Execute("UPDATE [Settings] SET [Value]=@Value WHERE " + JiraReceiptWhere,
                    ("@Value", json), ("@Name", key), ("@Project", project.ID));
            }
            else
            {
                // Only Name, Value, Scope and ScopeElementID are written.
                transaction.Execute("INSERT INTO [Settings] ([Name],[Value],[Scope],[ScopeElementID]) " +
                    "VALUES (@Name,@Value,'Project',@Project)",
                    ("@Name", key), ("@Value", json), ("@Project", project.ID));
            }
            transaction.Commit();
        }

        /// <summary>
        /// Each snapshot's hash is checked, and a single invalid row throws for the whole list.
        /// Results are sorted by CapturedUtc ascending.
        /// </summary>
        public IReadOnlyList<ReleaseReviewSnapshot> GetSnapshots(Project project, Guid targetContextId) =>
            WithTransaction(project, tx =>
                ReadSnapshots(project, tx, "SELECT [Snapshot] FROM [ReleaseReviewSnapshots] WHERE [TargetContextID]=@ID",
                    targetContextId));
        public IReadOnlyList<ReleaseReviewSnapshot> GetSnapshots(Project project) =>
            WithTransaction(project, tx => ReadSnapshots(project, tx, "SELECT [Snapshot] FROM [ReleaseReviewSnapshots]",
                Guid.Empty));
        /// <summary>
        /// Returns null for an unknown id and throws SnapshotInvalid when the stored payload no
        /// longer matches its hash.
        /// </summary>
        public ReleaseReviewSnapshot? GetSnapshot(Project project, Guid id) =>
            WithTransaction(project, tx =>
            {
                ReleaseReviewSnapshot? snapshot = Read<ReleaseReviewSnapshot>(tx,
                    "SELECT [Snapshot] FROM [ReleaseReviewSnapshots] WHERE [ID]=@ID", id).SingleOrDefault();
                if (snapshot is not null) ValidateSnapshot(project, snapshot);
                return snapshot;
            });
        private static IReadOnlyList<ReleaseReviewSnapshot> ReadSnapshots(Project project, ReleaseReviewTransaction tx, string sql, Guid id)
        {
            List<ReleaseReviewSnapshot> snapshots = Read<ReleaseReviewSnapshot>(tx, sql, id);
            foreach (ReleaseReviewSnapshot snapshot in snapshots) ValidateSnapshot(project, snapshot);
            return snapshots.OrderBy(s => s.CapturedUtc).ToArray();
        }

        /// <summary>
        /// Checks only the payload version and the integrity hash.
        /// </summary>
        private static void ValidateSnapshot(Project project, ReleaseReviewSnapshot snapshot)
        {
            if (snapshot.PayloadVersion != 1 ||
                snapshot.PayloadHash != Hash(snapshot.PayloadJson))
            {
                throw new ReleaseReviewConflictException("SnapshotInvalid");
            }
        }
        /// <summary>
        /// Returns the full chain in ascending revision order, with no visibility filtering.
        /// </summary>
        public IReadOnlyList<ReleaseAcceptanceDecision> GetHistory(Project project, Guid targetContextId) =>
            WithTransaction(project, tx => Read<ReleaseAcceptanceDecision>(tx,
                "SELECT [Decision] FROM [ReleaseAcceptanceDecisions] WHERE [TargetContextID]=@ID ORDER BY [Revision]",
                targetContextId));
        /// <summary>
        /// Returns true when any decision row exists. The ID is read back as the string it was
        /// stored as.
        /// </summary>
        public bool HasHistory(Project project, Guid targetContextId) =>
            WithTransaction(project, tx =>
                tx.Value("SELECT TOP 1 [ID] FROM [ReleaseAcceptanceDecisions] WHERE [TargetContextID]=@ID",
                    ("@ID", targetContextId.ToString("D"))) is string);
        /// <summary>
        /// Joins the project's current transaction when there is one and leaves it open for its
        /// owner. Otherwise it opens a private transaction and disposes it without committing,
        /// which fits the read-only callers.
        /// </summary>
        private static T WithTransaction<T>(Project project, Func<ReleaseReviewTransaction, T> action)
        {
            if (ReleaseReviewTransaction.Current(project) is { } active) return action(active);
            using var transaction = new ReleaseReviewTransaction(project);
            return action(transaction);
        }
        private static List<T> Read<T>(ReleaseReviewTransaction tx, string sql, Guid id)
        {
            using DbCommand command = tx.Command(sql, ("@ID", id.ToString("D")));
            using DbDataReader reader = command.ExecuteReader();
            var result = new List<T>();
            while (reader.Read())
            {
                T? item = JsonConvert.DeserializeObject<T>(reader.GetString(0));
                if (item is null) throw new InvalidDataException("ReleaseReviewInvalidJson");
                if (item is ReleaseAcceptanceDecision { PayloadVersion: not 1 })
                    throw new InvalidDataException("ReleaseDecisionVersionUnsupported");
                result.Add(item);
            }
            return result;
        }
    }
