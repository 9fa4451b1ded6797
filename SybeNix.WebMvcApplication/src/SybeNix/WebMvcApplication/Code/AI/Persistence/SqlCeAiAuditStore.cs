/*
 * Persists and reads audit events in the AiAuditEvents table through Dapper, opening a fresh
 * connection from the injected factory for each call. WriteAsync checks the event kind and
 * metadata size, serializes metadata to JSON and fills a missing id or timestamp. GetAsync and
 * ListRecentAsync map rows back through ToEvent, which turns stored JSON into a dictionary again.
 * All three methods do their database work synchronously and return an already completed task.
 */
using Dapper;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Stores non-content KI audit metadata in SybeNixAdminDB.
    /// </summary>
    public sealed class SqlCeAiAuditStore : IAiAuditStore
    {
        private IAiAdminDatabaseConnectionFactory _connectionFactory;

        public SqlCeAiAuditStore(IAiAdminDatabaseConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        /// <inheritdoc />
        public Task WriteAsync(AiAuditEvent auditEvent, CancellationToken cancellationToken)
        {
            // Cancellation is checked once up front; the token is not passed to the database call.
            cancellationToken.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(auditEvent);
            // EventKind must be non-blank and at most 100 characters; e.g. a 101-character kind
            // throws ArgumentException.
            if (string.IsNullOrWhiteSpace(auditEvent.EventKind) || auditEvent.EventKind.Length > 100)
                throw new ArgumentException("Die KI-Audit-Ereignisart ist ungültig.", nameof(auditEvent));

            // An empty map is stored as NULL rather than "{}", which DeserializeMetadata turns
            // back into an empty dictionary.
            string? metadataJson = auditEvent.Metadata.Count == 0
                ? null
                : JsonSerializer.Serialize(auditEvent.Metadata);
            // The 16384 limit applies to serialized JSON length in characters; null JSON passes
            // because a null length compared with 16384 is false.
            if (metadataJson?.Length > 16384)
                throw new ArgumentException("Die KI-Audit-Metadaten sind zu groß.", nameof(auditEvent));

            const string sql = """
                INSERT INTO [AiAuditEvents]
                (
                	[EventId], [TimeStampUtc], [EventKind], [ExecutionId], [ProfileId], [ScenarioId],
                	[UserReference], [ProjectReference], [CorrelationId], [MetadataJson]
                )
                VALUES
                (
                	@EventId, @TimeStampUtc, @EventKind, @ExecutionId, @ProfileId, @ScenarioId,
                	@UserReference, @ProjectReference, @CorrelationId, @MetadataJson
                )
                """;

            using Microsoft.Data.Sqlite.SqliteConnection db = _connectionFactory.CreateConnection();
            // Guid.Empty gets a new id and default(DateTime) gets the current UTC time before the
            // insert.
            db.Execute(sql, new
            {
                EventId = auditEvent.EventId == Guid.Empty ? Guid.NewGuid() : auditEvent.EventId,
                TimeStampUtc = auditEvent.TimeStampUtc == default ? DateTime.UtcNow : auditEvent.TimeStampUtc,
                auditEvent.EventKind,
                auditEvent.ExecutionId,
                auditEvent.ProfileId,
                auditEvent.ScenarioId,
                auditEvent.UserReference,
                auditEvent.ProjectReference,
                auditEvent.CorrelationId,
                MetadataJson = metadataJson
            });
            // The insert has already run synchronously, so the returned task is complete.
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public Task<AiAuditEvent?> GetAsync(Guid eventId, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Guid.Empty is treated as not found without querying the database.
            if (eventId == Guid.Empty)
                return Task.FromResult<AiAuditEvent?>(null);

            const string sql = "SELECT * FROM [AiAuditEvents] WHERE [EventId] = @EventId";
            using Microsoft.Data.Sqlite.SqliteConnection db = _connectionFactory.CreateConnection();
            // QuerySingleOrDefault yields null when no row matches and throws if more than one
            // does.
            AiAuditEventRow? row = db.QuerySingleOrDefault<AiAuditEventRow>(sql, new { EventId = eventId });
            return Task.FromResult(row == null ? null : ToEvent(row));
        }

        /// <inheritdoc />
        public Task<IReadOnlyList<AiAuditEvent>> ListRecentAsync(int maximumCount, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Clamps the requested count to 1..500, e.g. 0 becomes 1 and 1000 becomes 500; the
            // clamped int is what gets interpolated into the newest-first query.
            int limit = Math.Clamp(maximumCount, 1, 500);

            string sql = $"SELECT * FROM [AiAuditEvents] ORDER BY [TimeStampUtc] DESC LIMIT {limit}";
            using Microsoft.Data.Sqlite.SqliteConnection db = _connectionFactory.CreateConnection();
            IEnumerable<AiAuditEventRow> rows = db.Query<AiAuditEventRow>(sql);
            // ToArray materializes every row before the connection is disposed at method end.
            AiAuditEvent[] result = rows.Select(ToEvent).ToArray();
            return Task.FromResult<IReadOnlyList<AiAuditEvent>>(result);
        }

        /// <summary>
        /// Copies each column straight across; only the metadata needs conversion.
        /// </summary>
        private static AiAuditEvent ToEvent(AiAuditEventRow row)
        {
            return new AiAuditEvent
            {
                EventId = row.EventId,
                TimeStampUtc = row.TimeStampUtc,
                EventKind = row.EventKind,
                ExecutionId = row.ExecutionId,
                ProfileId = row.ProfileId,
                ScenarioId = row.ScenarioId,
                UserReference = row.UserReference,
                ProjectReference = row.ProjectReference,
                CorrelationId = row.CorrelationId,
                Metadata = DeserializeMetadata(row.MetadataJson)
            };
        }

        private static IReadOnlyDictionary<string, string> DeserializeMetadata(string? json)
        {
            // Null, empty or whitespace JSON, as written for empty metadata, becomes an empty
            // dictionary.
            if (string.IsNullOrWhiteSpace(json))
                return new Dictionary<string, string>();
            // A literal JSON null deserializes to null and is likewise replaced by an empty
            // dictionary.
            return JsonSerializer.Deserialize<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
        }
    }
}
