/*
 * Stores quality-flight snapshots in a SQLite table, with each lens, project reference and user
 * reference forming a separate scope. Every snapshot is serialized to JSON and encrypted with
 * ASP.NET Core data protection before it is stored. The lens ID and definition version ID are also
 * kept in plain columns, and ToSnapshot checks them against the decrypted payload on every read.
 * CreateOrGet removes duplicates by trigger-instance key hash and caps each scope at 100 rows. The
 * read methods go through SafeSnapshot, which logs and drops rows that cannot be decrypted or
 * parsed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.QualityLenses
{
    public sealed class SqlCeQualityFlightRecorderStore : IQualityFlightRecorderStore
    {
        private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;
        private readonly ILogger<SqlCeQualityFlightRecorderStore> _logger;
        private readonly IDataProtector protector;
        private readonly JsonSerializerOptions jsonOptions;

        public SqlCeQualityFlightRecorderStore(IAiAdminDatabaseConnectionFactory connectionFactory, IDataProtectionProvider dataProtectionProvider, ILogger<SqlCeQualityFlightRecorderStore> logger = null)
        {
            _connectionFactory = connectionFactory;
            _logger = logger;
            // Payloads are bound to this purpose string, so changing it makes every stored
            // snapshot fail to decrypt, and such rows are then omitted on read.
            protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.QualityFlightRecorder.v1");
            // Web defaults use camelCase names and case-insensitive property matching, and the
            // same options must be used for Protect and ToSnapshot so that stored payloads
            // round-trip.
            jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        }

        public IReadOnlyList<QualityFlightSnapshot> List(Guid lensId, string projectReference, string userReference)
        {
            ValidateScope(lensId, projectReference, userReference);
            using SqliteConnection connection = _connectionFactory.CreateConnection();
            // SnapshotId breaks ties between snapshots with the same CapturedUtc, so the order
            // stays stable.
            IEnumerable<QualityFlightSnapshotRow> rows = connection.Query<QualityFlightSnapshotRow>("SELECT * FROM [AiQualityFlightSnapshots]\r\nWHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference\r\nORDER BY [CapturedUtc], [SnapshotId]", new { LensId = lensId, ProjectReference = projectReference, UserReference = userReference });
            var result = new List<QualityFlightSnapshot>();
            foreach (QualityFlightSnapshotRow row in rows)
            {
                QualityFlightSnapshot snapshot = SafeSnapshot(row);
                // Unreadable rows are skipped, so the returned list can be shorter than the number
                // of stored rows.
                if (snapshot != null) result.Add(snapshot);
            }
            return result;
        }

        public QualityFlightSnapshot Get(Guid snapshotId, Guid lensId, string projectReference, string userReference)
        {
            ValidateScope(lensId, projectReference, userReference);
            // An empty snapshot ID returns null without opening a connection.
            if (snapshotId == Guid.Empty) return null;
            using SqliteConnection connection = _connectionFactory.CreateConnection();
            return SafeSnapshot(connection.QuerySingleOrDefault<QualityFlightSnapshotRow>("SELECT * FROM [AiQualityFlightSnapshots]\r\nWHERE [SnapshotId] = @SnapshotId AND [LensId] = @LensId\r\n  AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference", new { SnapshotId = snapshotId, LensId = lensId, ProjectReference = projectReference, UserReference = userReference }));
        }

        public QualityFlightSnapshot GetByTrigger(Guid lensId, string projectReference, string userReference, string triggerInstanceKeyHash)
        {
            ValidateScope(lensId, projectReference, userReference);
            // Any hash whose length is not exactly 64 characters returns null instead of querying.
            if (triggerInstanceKeyHash.Length != 64) return null;
            using SqliteConnection connection = _connectionFactory.CreateConnection();
            return SafeSnapshot(connection.QuerySingleOrDefault<QualityFlightSnapshotRow>("SELECT * FROM [AiQualityFlightSnapshots]\r\nWHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference\r\n  AND [UserReference] = @UserReference AND [TriggerInstanceKeyHash] = @TriggerInstanceKeyHash", new { LensId = lensId, ProjectReference = projectReference, UserReference = userReference, TriggerInstanceKeyHash = triggerInstanceKeyHash }));
        }

        public QualityFlightSnapshot CreateOrGet(QualityFlightSnapshot snapshot, string projectReference, string userReference, string triggerInstanceKeyHash)
        {
            ArgumentNullException.ThrowIfNull(snapshot);
            ValidateScope(snapshot.LensId, projectReference, userReference);
            if (triggerInstanceKeyHash.Length != 64) throw new ArgumentException("The trigger-instance key hash is invalid.", nameof(triggerInstanceKeyHash));
            using SqliteConnection connection = _connectionFactory.CreateConnection();
            // The connection is opened explicitly because a transaction can only begin on an open
            // connection.
            connection.Open();
            using SqliteTransaction transaction = connection.BeginTransaction(IsolationLevel.Serializable);
            QualityFlightSnapshotRow existing = connection.QuerySingleOrDefault<QualityFlightSnapshotRow>("SELECT * FROM [AiQualityFlightSnapshots]\r\nWHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference\r\n  AND [UserReference] = @UserReference AND [TriggerInstanceKeyHash] = @TriggerInstanceKeyHash", new { snapshot.LensId, ProjectReference = projectReference, UserReference = userReference, TriggerInstanceKeyHash = triggerInstanceKeyHash }, transaction);
            if (existing != null)
            {
                // If the trigger hash already exists, the stored snapshot is returned and the
                // supplied one is discarded, so callers must use the return value. ToSnapshot is
                // used here instead of SafeSnapshot, so a corrupt existing row throws rather than
                // returning null.
                transaction.Commit();
                return ToSnapshot(existing);
            }
            int count = connection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiQualityFlightSnapshots]\r\nWHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference", new { LensId = snapshot.LensId, ProjectReference = projectReference, UserReference = userReference }, transaction);
            // The limit is checked only after the duplicate lookup. In a scope with 100 rows, a
            // repeated trigger still returns its snapshot, while a new trigger throws.
            if (count >= 100) throw new InvalidOperationException("The quality-flight snapshot limit has been reached.");
            connection.Execute("INSERT INTO [AiQualityFlightSnapshots]\r\n(\r\n\t[SnapshotId], [LensId], [ProjectReference], [UserReference], [DefinitionVersionId],\r\n\t[TriggerInstanceKeyHash], [ProtectedSnapshot], [CapturedUtc]\r\n)\r\nVALUES\r\n(\r\n\t@SnapshotId, @LensId, @ProjectReference, @UserReference, @DefinitionVersionId,\r\n\t@TriggerInstanceKeyHash, @ProtectedSnapshot, @CapturedUtc\r\n)", new { snapshot.SnapshotId, snapshot.LensId, ProjectReference = projectReference, UserReference = userReference, snapshot.DefinitionVersionId, TriggerInstanceKeyHash = triggerInstanceKeyHash, ProtectedSnapshot = SqlCeNTextParameter.Create(Protect(snapshot)), snapshot.CapturedUtc }, transaction);
            transaction.Commit();
            return snapshot;
        }

        private string Protect(QualityFlightSnapshot snapshot)
        {
            // The JSON text is encrypted as a whole, and the resulting protected string is what
            // goes into the ProtectedSnapshot column.
            return protector.Protect(JsonSerializer.Serialize(snapshot, jsonOptions));
        }

        private QualityFlightSnapshot SafeSnapshot(QualityFlightSnapshotRow row)
        {
            if (row == null) return null;
            // Only decryption, JSON and binding failures are caught, and any other exception
            // propagates to the caller.
            try { return ToSnapshot(row); }
            catch (Exception exception) when (exception is CryptographicException or JsonException or InvalidDataException)
            {
                AiHandledExceptionLogger.Log(_logger, exception, "A quality-flight snapshot could not be read and was omitted.");
                return null;
            }
        }

        private QualityFlightSnapshot ToSnapshot(QualityFlightSnapshotRow row)
        {
            QualityFlightSnapshot snapshot = JsonSerializer.Deserialize<QualityFlightSnapshot>(protector.Unprotect(row.ProtectedSnapshot), jsonOptions) ?? throw new InvalidDataException("The protected quality-flight snapshot is empty.");
            // The IDs inside the decrypted payload must match the row's plain columns, so a
            // protected payload copied into a row with other IDs is rejected.
            if (snapshot.SnapshotId != row.SnapshotId || snapshot.LensId != row.LensId || snapshot.DefinitionVersionId != row.DefinitionVersionId) throw new InvalidDataException("The protected quality-flight snapshot binding is invalid.");
            return snapshot;
        }

        private static void ValidateScope(Guid lensId, string projectReference, string userReference)
        {
            if (lensId == Guid.Empty) throw new ArgumentException("The lens ID is required.", nameof(lensId));
            // Whitespace-only references count as missing, so each scope always has a non-blank
            // project and user key.
            if (string.IsNullOrWhiteSpace(projectReference)) throw new ArgumentException("The project reference is required.", nameof(projectReference));
            if (string.IsNullOrWhiteSpace(userReference)) throw new ArgumentException("The user reference is required.", nameof(userReference));
        }
    }

    /// <summary>
    /// Dapper fills this row by matching the table's column names to these property names, so
    /// renaming a property breaks the SELECT * mapping.
    /// </summary>
    internal sealed class QualityFlightSnapshotRow
    {
        public Guid SnapshotId { get; set; }
        public Guid LensId { get; set; }
        public string ProjectReference { get; set; } = string.Empty;
        public string UserReference { get; set; } = string.Empty;
        public Guid DefinitionVersionId { get; set; }
        public string TriggerInstanceKeyHash { get; set; } = string.Empty;
        public string ProtectedSnapshot { get; set; } = string.Empty;
        public DateTime CapturedUtc { get; set; }
    }
}
