/*
 * Keeps glossary entries in the AiProjectGlossary table as data-protected JSON, with a per-row
 * revision number used for optimistic concurrency. Every read passes through Unprotect, which
 * decrypts, deserializes and re-validates the payload, and throws rather than return a row it
 * cannot trust. SaveAsync validates the new entry against all other stored entries, then compares
 * revisions and inserts or updates. DeleteAsync compares revisions without a transaction and
 * relies on a revision-guarded DELETE. An expected revision of 0 means the entry must not exist
 * yet.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Glossary {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;

    using Dapper;

    using Microsoft.AspNetCore.DataProtection;

    using Microsoft.Data.Sqlite;

    using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;
    using SybeNix.WebMvcApplication.Code.AI.Persistence;

    /// <summary>
    /// Admin-database implementation of the shared global glossary
    /// store. Revision checking and storage share one immediate transaction.
    /// </summary>
    public sealed class SqlCeProjectGlossaryGlobalStore :
        IProjectGlossaryGlobalStore {
        private readonly IAiAdminDatabaseConnectionFactory connectionFactory;

        private readonly IDataProtector protector;

        /// <summary>
        /// Web defaults give camelCase names on write and case-insensitive matching on read;
        /// SaveAsync and Unprotect share these options so payloads round-trip.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions =
            new(JsonSerializerDefaults.Web);

        /// <summary>
        /// Initializes the store and its data-protection purpose.
        /// </summary>
        public SqlCeProjectGlossaryGlobalStore(
            IAiAdminDatabaseConnectionFactory connectionFactory,
            IDataProtectionProvider dataProtectionProvider) {
            this.connectionFactory = connectionFactory;
            // Data protection ties ciphertext to this purpose string, so payloads protected under
            // a different string cannot be unprotected here; changing it leaves every stored row
            // unreadable.
            protector = dataProtectionProvider.CreateProtector(
                "SybeNixManagement.AI.ProjectGlossary.Global.v1");
        }

        /// <inheritdoc />
        public Task<IReadOnlyList<ProjectGlossaryGlobalRecord>> ListAsync(
            CancellationToken cancellationToken) {
            // The work runs synchronously and is wrapped in a completed task. Rows come
            // newest-modified first, and one row that fails Unprotect makes the whole list throw.
            cancellationToken.ThrowIfCancellationRequested();
            using var connection = connectionFactory.CreateConnection();
            var records = connection.Query<ProjectGlossaryGlobalRow>(
                "SELECT * FROM [AiProjectGlossary] ORDER BY [ModifiedUtc] DESC")
                .Select(Unprotect)
                .ToArray();
            return Task.FromResult<IReadOnlyList<ProjectGlossaryGlobalRecord>>(records);
        }

        /// <inheritdoc />
        public Task<ProjectGlossaryGlobalRecord?> GetAsync(
            Guid id,
            CancellationToken cancellationToken) {
            cancellationToken.ThrowIfCancellationRequested();
            // An empty id returns null without opening a connection.
            if (id == Guid.Empty) {
                return Task.FromResult<ProjectGlossaryGlobalRecord?>(null);
            }
            using var connection = connectionFactory.CreateConnection();
            var row = connection.QuerySingleOrDefault<ProjectGlossaryGlobalRow>(
                "SELECT * FROM [AiProjectGlossary] WHERE [EntryId] = @Id",
                new { Id = id });
            return Task.FromResult<ProjectGlossaryGlobalRecord?>(row is null ? null : Unprotect(row));
        }

        /// <inheritdoc />
        public async Task<ProjectGlossaryGlobalSaveResult> SaveAsync(
            ProjectGlossaryEntry entry,
            long expectedRevision,
            string actor,
            CancellationToken cancellationToken) {
            cancellationToken.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(entry);
            // Each candidate is checked against the complete set. The stored copy with the same id
            // is swapped for the normalized entry, so an edit is validated against every other
            // entry and not against its own old version. A stored row that fails Unprotect makes
            // ListAsync throw here, before anything is written.
            var normalized = ProjectGlossaryDocumentCodec.Normalize(entry);
            var current = await ListAsync(cancellationToken);
            var candidates = current.Where(item => item.Entry.Id != normalized.Id)
                .Select(item => item.Entry)
                .Append(normalized)
                .ToArray();
            var issues = ProjectGlossaryDocumentCodec.ValidateGlobalSet(candidates);
            if (issues.Count > 0) {
                return ProjectGlossaryGlobalSaveResult.Invalid(issues);
            }

            using var connection = connectionFactory.CreateConnection();
            // BeginTransaction needs an open connection, so it is opened explicitly instead of
            // letting Dapper open it per call.
            connection.Open();
            using var transaction = connection.BeginTransaction();
            var existing = connection.QuerySingleOrDefault<ProjectGlossaryGlobalRow>(
                "SELECT * FROM [AiProjectGlossary] WHERE [EntryId] = @Id",
                new { normalized.Id }, transaction);
            // A missing row counts as revision 0. For example, if the stored revision is 3 and the
            // caller expected 2, the result is Conflict(3) and nothing changes.
            var actualRevision = existing?.Revision ?? 0;
            if (expectedRevision != actualRevision) {
                transaction.Rollback();
                return ProjectGlossaryGlobalSaveResult.Conflict(actualRevision);
            }

            // The first save yields 1. The checked context throws OverflowException at
            // long.MaxValue instead of wrapping to a negative revision.
            var nextRevision = checked(actualRevision + 1);
            var protectedPayload = protector.Protect(
                JsonSerializer.Serialize(normalized, JsonOptions));
            // CreatedUtc and ModifiedUtc come from the entry itself rather than the clock, and
            // ModifiedBy is the trimmed, length-limited actor.
            if (existing is null) {
                connection.Execute(
                    @"INSERT INTO [AiProjectGlossary]
([EntryId], [Revision], [ProtectedPayload], [CreatedUtc], [ModifiedUtc], [ModifiedBy])
VALUES (@Id, @Revision, @ProtectedPayload, @CreatedUtc, @ModifiedUtc, @ModifiedBy)",
                    new {
                        normalized.Id,
                        Revision = nextRevision,
                        ProtectedPayload = protectedPayload,
                        normalized.CreatedUtc,
                        ModifiedUtc = normalized.UpdatedUtc,
                        ModifiedBy = LimitActor(actor)
                    }, transaction);
            }
            else {
                // The WHERE clause repeats the revision condition read above inside the same
                // transaction, so the row is written only if its revision still matches.
                connection.Execute(
                    @"UPDATE [AiProjectGlossary]
SET [Revision] = @Revision, [ProtectedPayload] = @ProtectedPayload,
	[ModifiedUtc] = @ModifiedUtc, [ModifiedBy] = @ModifiedBy
WHERE [EntryId] = @Id AND [Revision] = @ExpectedRevision",
                    new {
                        normalized.Id,
                        Revision = nextRevision,
                        ProtectedPayload = protectedPayload,
                        ModifiedUtc = normalized.UpdatedUtc,
                        ModifiedBy = LimitActor(actor),
                        ExpectedRevision = expectedRevision
                    }, transaction);
            }
            transaction.Commit();
            // The returned record carries the same limited actor value that was stored, which is
            // null for a blank actor.
            return ProjectGlossaryGlobalSaveResult.Success(
                new ProjectGlossaryGlobalRecord(
                    normalized,
                    nextRevision,
                    LimitActor(actor)));
        }

        /// <inheritdoc />
        public Task<ProjectGlossaryGlobalDeleteResult> DeleteAsync(
            Guid id,
            long expectedRevision,
            CancellationToken cancellationToken) {
            cancellationToken.ThrowIfCancellationRequested();
            using var connection = connectionFactory.CreateConnection();
            var existing = connection.QuerySingleOrDefault<ProjectGlossaryGlobalRow>(
                "SELECT * FROM [AiProjectGlossary] WHERE [EntryId] = @Id",
                new { Id = id });
            if (existing is null) {
                return Task.FromResult(ProjectGlossaryGlobalDeleteResult.Missing());
            }
            if (existing.Revision != expectedRevision) {
                return Task.FromResult(
                    ProjectGlossaryGlobalDeleteResult.Conflict(existing.Revision));
            }
            // The revision check and delete run without a transaction, so the WHERE condition
            // guards against a change in between; when zero rows are deleted the row is read again
            // and reported as missing or as a conflict with its current revision.
            var deleted = connection.Execute(
                "DELETE FROM [AiProjectGlossary] WHERE [EntryId] = @Id AND [Revision] = @ExpectedRevision",
                new { Id = id, ExpectedRevision = expectedRevision });
            if (deleted == 1) {
                return Task.FromResult(ProjectGlossaryGlobalDeleteResult.Success());
            }
            var current = connection.QuerySingleOrDefault<ProjectGlossaryGlobalRow>(
                "SELECT * FROM [AiProjectGlossary] WHERE [EntryId] = @Id",
                new { Id = id });
            return Task.FromResult(current is null
                ? ProjectGlossaryGlobalDeleteResult.Missing()
                : ProjectGlossaryGlobalDeleteResult.Conflict(current.Revision));
        }

        /// <summary>
        /// Throws if decryption fails, if the JSON deserializes to null, if validation finds
        /// issues, or if the payload id differs from the EntryId column. The id check stops a
        /// payload from being returned under another row's key. Revision and ModifiedBy are taken
        /// from the columns, not from the payload.
        /// </summary>
        private ProjectGlossaryGlobalRecord Unprotect(ProjectGlossaryGlobalRow row) {
            var payload = protector.Unprotect(row.ProtectedPayload);
            var entry = JsonSerializer.Deserialize<ProjectGlossaryEntry>(
                payload,
                JsonOptions) ??
                throw new InvalidOperationException(
                    "A protected project-glossary entry is invalid.");
            var issues = ProjectGlossaryDocumentCodec.ValidateGlobal(entry);
            if (issues.Count > 0 || entry.Id != row.EntryId) {
                throw new InvalidOperationException(
                    "A protected project-glossary entry failed validation.");
            }
            return new ProjectGlossaryGlobalRecord(
                entry,
                row.Revision,
                row.ModifiedBy);
        }

        /// <summary>
        /// Null or whitespace yields null. Other input is trimmed and cut to 300 characters; for
        /// example, "  admin  " becomes "admin".
        /// </summary>
        private static string? LimitActor(string actor) {
            var trimmed = actor?.Trim();
            return string.IsNullOrEmpty(trimmed)
                ? null
                : trimmed[..Math.Min(trimmed.Length, 300)];
        }
    }

    /// <summary>
    /// Dapper fills these properties by column name from the SELECT * queries, so each property
    /// name must match its column.
    /// </summary>
    internal sealed class ProjectGlossaryGlobalRow {
        public Guid EntryId { get; set; }
        public long Revision { get; set; }
        public string ProtectedPayload { get; set; } = string.Empty;
        public DateTime CreatedUtc { get; set; }
        public DateTime ModifiedUtc { get; set; }
        public string? ModifiedBy { get; set; }
    }
}
