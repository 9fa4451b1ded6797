/*
 * Keeps AI action preview receipts in the [AiActionPreviews] table through Dapper, encrypting each
 * draft and result as JSON with one data protector before it is written. TryInsert claims an
 * idempotency index, FindByToken and FindByIdempotencyIndex read rows back through Map, and the
 * state moves from Prepared to Committing through TryBeginCommit, then to Committed or Failed.
 * Each update's WHERE clause names the state it expects, so only one caller wins a transition.
 * Every method opens and disposes its own connection; the protector is the only state shared
 * between calls, and DeleteExpired purges rows once their retention time is reached.
 */
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Capabilities;
using System.Data;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Stores AI action preview receipts in the dedicated control-plane SQLite database
/// with respect for the administrative persistence coordination and explicit
/// transaction-local parameter bounds.
/// </summary>
public sealed class SqlCeAiActionPreviewPersistence : IAiActionPreviewPersistence
{
    /// <summary>
    /// Only hands out connections; no connection is kept between calls, and each method disposes
    /// its own at the end.
    /// </summary>
    private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;
    /// <summary>
    /// Rows can only be read back by a protector with the same purpose string, or Unprotect in Map
    /// throws.
    /// </summary>
    private readonly IDataProtector _protector;

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlCeAiActionPreviewPersistence"/> class.
    /// </summary>
    /// <param name="connectionFactory">The coordinated control-plane connection factory.</param>
    /// <param name="dataProtectionProvider">The data-protection provider used for draft and result confidentiality.</param>
    public SqlCeAiActionPreviewPersistence(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider)
    {
        _connectionFactory = connectionFactory;
        // The purpose string remains stable across restarts so a preview token survives
        // normal process recycle.
        _protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.ActionPreviews.v1");
    }

    /// <summary>
    /// Finds a preview by its opaque token.
    /// </summary>
    public AiActionPreviewPersistenceRecord? FindByToken(string token)
    {
        // QuerySingleOrDefault gives null when no row matches, which Map turns into a null record,
        // and throws if more than one row matches.
        using var connection = _connectionFactory.CreateConnection();
        var row = connection.QuerySingleOrDefault<Row>("""
            SELECT * FROM [AiActionPreviews] WHERE [Token] = @Token
            """, new { Token = token });

        // Map decrypts the stored draft, so a row with an unreadable payload throws here instead
        // of returning null.
        return Map(row);
    }

    /// <summary>
    /// Finds a preview by its durable idempotency index.
    /// </summary>
    public AiActionPreviewPersistenceRecord? FindByIdempotencyIndex(string idempotencyIndex)
    {
        // Same lookup pattern as FindByToken, keyed by the idempotency index instead of the token.
        using var connection = _connectionFactory.CreateConnection();
        var row = connection.QuerySingleOrDefault<Row>("""
            SELECT * FROM [AiActionPreviews] WHERE [IdempotencyIndex] = @IdempotencyIndex
            """, new { IdempotencyIndex = idempotencyIndex });

        return Map(row);
    }

    /// <summary>
    /// Atomically inserts a preview unless a final idempotency owner already exists.
    /// </summary>
    public bool TryInsert(AiActionPreviewPersistenceRecord record)
    {
        ArgumentNullException.ThrowIfNull(record);

        using var connection = _connectionFactory.CreateConnection();
        // BeginTransaction needs an open connection, so the connection is opened explicitly here.
        connection.Open();
        // The count and the insert share this serializable transaction, so they act as one step
        // for this index.
        using var transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        var existing = connection.ExecuteScalar<int>("""
            SELECT COUNT(*) FROM [AiActionPreviews] WHERE [IdempotencyIndex] = @IdempotencyIndex
            """, new { record.IdempotencyIndex }, transaction);
        // Any row with this index blocks the insert, whatever its state or expiry, until
        // DeleteExpired removes it; the caller can then load the owner with
        // FindByIdempotencyIndex.
        if (existing > 0)
        {
            // Committing a transaction that wrote nothing still ends it cleanly before returning
            // false.
            transaction.Commit();
            return false;
        }

        // A new row always starts without a result, and ModifiedUtc is set to CreatedUtc. Offsets
        // are converted to UTC DateTime values because Map reads the columns back as plain UTC
        // times.
        connection.Execute("""
            INSERT INTO [AiActionPreviews]
            (
                [Token], [IdempotencyIndex], [RequestFingerprint], [ProtectedDraft], [ProtectedResult],
                [State], [CreatedUtc], [ExpiresUtc], [RetainUntilUtc], [ModifiedUtc]
            )
            VALUES
            (
                @Token, @IdempotencyIndex, @RequestFingerprint, @ProtectedDraft, NULL,
                @State, @CreatedUtc, @ExpiresUtc, @RetainUntilUtc, @ModifiedUtc
            )
            """, new
        {
            record.Token,
            record.IdempotencyIndex,
            record.RequestFingerprint,
            ProtectedDraft = SqlCeNTextParameter.Create(ProtectDraft(record.Draft)),
            State = (int)record.State,
            CreatedUtc = record.CreatedUtc.UtcDateTime,
            ExpiresUtc = record.ExpiresAtUtc.UtcDateTime,
            RetainUntilUtc = record.RetainUntilUtc.UtcDateTime,
            ModifiedUtc = record.CreatedUtc.UtcDateTime
        }, transaction);

        transaction.Commit();

        return true;
    }

    /// <summary>
    /// Atomically marks a prepared preview as being committed.
    /// </summary>
    public bool TryBeginCommit(string token, DateTimeOffset modifiedAtUtc)
    {
        using var connection = _connectionFactory.CreateConnection();
        // A single conditional update acts as compare-and-set. One affected row means this caller
        // won; zero means the token is unknown or already left Prepared, for example a second
        // commit of the same token.
        var affected = connection.Execute("""
            UPDATE [AiActionPreviews]
            SET [State] = @Committing, [ModifiedUtc] = @ModifiedUtc
            WHERE [Token] = @Token AND [State] = @Prepared
            """, new
        {
            Token = token,
            Committing = (int)AiActionPreviewState.Committing,
            Prepared = (int)AiActionPreviewState.Prepared,
            ModifiedUtc = modifiedAtUtc.UtcDateTime
        });

        return affected == 1;
    }

    /// <summary>
    /// Completes a committing preview with a protected bounded result.
    /// </summary>
    public void MarkCommitted(string token, JObject result, DateTimeOffset modifiedAtUtc)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The result is stored as compact JSON, protected like the draft, so Map can parse it back
        // into a JObject.
        var affected = connection.Execute("""
            UPDATE [AiActionPreviews]
            SET [State] = @Committed, [ProtectedResult] = @ProtectedResult, [ModifiedUtc] = @ModifiedUtc
            WHERE [Token] = @Token AND [State] = @Committing
            """, new
        {
            Token = token,
            Committed = (int)AiActionPreviewState.Committed,
            Committing = (int)AiActionPreviewState.Committing,
            ProtectedResult = SqlCeNTextParameter.Create(_protector.Protect(result.ToString(Formatting.None))),
            ModifiedUtc = modifiedAtUtc.UtcDateTime
        });

        // Zero rows means the token is gone or no longer Committing, for example after MarkFailed
        // or DeleteExpired; that case throws rather than passing silently.
        if (affected != 1)
        {
            throw new InvalidOperationException("The durable AI action receipt could not be completed.");
        }
    }

    /// <summary>
    /// Records that a committing preview failed.
    /// </summary>
    public void MarkFailed(string token, DateTimeOffset modifiedAtUtc)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Unlike MarkCommitted, the affected count is ignored, so a token that is not Committing
        // is left unchanged without an error.
        connection.Execute("""
            UPDATE [AiActionPreviews]
            SET [State] = @Failed, [ModifiedUtc] = @ModifiedUtc
            WHERE [Token] = @Token AND [State] = @Committing
            """, new
        {
            Token = token,
            Failed = (int)AiActionPreviewState.Failed,
            Committing = (int)AiActionPreviewState.Committing,
            ModifiedUtc = modifiedAtUtc.UtcDateTime
        });
    }

    /// <summary>
    /// Deletes rows whose receipt retention window has passed.
    /// </summary>
    public void DeleteExpired(DateTimeOffset nowUtc)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The comparison includes the boundary: a row retained until exactly nowUtc is deleted,
        // whatever its state.
        connection.Execute("""
            DELETE FROM [AiActionPreviews] WHERE [RetainUntilUtc] <= @NowUtc
            """, new { NowUtc = nowUtc.UtcDateTime });
    }

    /// <summary>
    /// Flattens the actor into scalar fields, the JSON objects into compact strings and the
    /// lifetime into ticks, then protects the whole JSON document as one string.
    /// </summary>
    private string ProtectDraft(AiActionPreviewDraft draft)
    {
        var protectedDraft = new ProtectedDraft
        {
            ProjectId = draft.Actor.ProjectId,
            UserId = draft.Actor.UserId,
            CredentialId = draft.Actor.CredentialId,
            Surface = (int)draft.Actor.Surface,
            CapabilityId = draft.CapabilityId,
            IdempotencyKey = draft.IdempotencyKey,
            ArgumentsJson = draft.Arguments.ToString(Formatting.None),
            TargetFingerprint = draft.TargetFingerprint,
            PreviewJson = draft.Preview.ToString(Formatting.None),
            LifetimeTicks = draft.Lifetime.Ticks
        };

        return _protector.Protect(JsonConvert.SerializeObject(protectedDraft));
    }

    /// <summary>
    /// Reverses ProtectDraft: it decrypts, deserializes and rebuilds the draft, then decrypts the
    /// result if one is present.
    /// </summary>
    private AiActionPreviewPersistenceRecord? Map(Row? row)
    {
        if (row is null)
        {
            return null;
        }

        // A tampered or foreign payload throws here rather than yielding a record.
        var serialized = _protector.Unprotect(row.ProtectedDraft);
        var protectedDraft = JsonConvert.DeserializeObject<ProtectedDraft>(serialized)
            ?? throw new InvalidOperationException("The protected AI action preview is invalid.");
        // LifetimeTicks counts 100-nanosecond units, so a stored 3000000000 becomes a five-minute
        // lifetime.
        var draft = new AiActionPreviewDraft(
            new AiActionActorBinding(protectedDraft.ProjectId, protectedDraft.UserId, protectedDraft.CredentialId,
                (AiCapabilitySurface)protectedDraft.Surface),
            protectedDraft.CapabilityId,
            protectedDraft.IdempotencyKey,
            JObject.Parse(protectedDraft.ArgumentsJson),
            protectedDraft.TargetFingerprint,
            JObject.Parse(protectedDraft.PreviewJson),
            TimeSpan.FromTicks(protectedDraft.LifetimeTicks));

        // Stored times come back with no DateTimeKind; SpecifyKind marks them UTC so each
        // DateTimeOffset gets a zero offset instead of the local one.
        return new AiActionPreviewPersistenceRecord(
            row.Token,
            row.IdempotencyIndex,
            row.RequestFingerprint,
            draft,
            (AiActionPreviewState)row.State,
            row.ProtectedResult is null ? null : JObject.Parse(_protector.Unprotect(row.ProtectedResult)),
            new DateTimeOffset(DateTime.SpecifyKind(row.CreatedUtc, DateTimeKind.Utc)),
            new DateTimeOffset(DateTime.SpecifyKind(row.ExpiresUtc, DateTimeKind.Utc)),
            new DateTimeOffset(DateTime.SpecifyKind(row.RetainUntilUtc, DateTimeKind.Utc)));
    }

    /// <summary>
    /// Represents one AI action preview row returned by Dapper.
    /// </summary>
    /// <remarks>
    /// PERSISTENCE CONTRACT: this type is the Dapper materialization target
    /// for <c>[AiActionPreviews]</c>. Its property names and CLR types must remain strictly
    /// aligned with the physical column names and storage types.
    /// </remarks>
    private sealed class Row
    {
        /// <summary>
        /// No ModifiedUtc property exists, so Dapper leaves that column from SELECT * unmapped and
        /// records never carry it.
        /// </summary>
        public string Token { get; set; } = string.Empty;
        public string IdempotencyIndex { get; set; } = string.Empty;
        public string RequestFingerprint { get; set; } = string.Empty;
        public string ProtectedDraft { get; set; } = string.Empty;
        /// <summary>
        /// Null until MarkCommitted stores a result.
        /// </summary>
        public string? ProtectedResult { get; set; }
        /// <summary>
        /// Holds the AiActionPreviewState as its integer value, matching the casts used in the
        /// updates.
        /// </summary>
        public int State { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime ExpiresUtc { get; set; }
        public DateTime RetainUntilUtc { get; set; }
    }

    /// <summary>
    /// Defines the JSON inside the encrypted draft; renaming a property would leave existing rows
    /// with defaults for that field when read back.
    /// </summary>
    private sealed class ProtectedDraft
    {
        public string ProjectId { get; set; } = string.Empty;

        public int UserId { get; set; }

        public string CredentialId { get; set; } = string.Empty;

        public int Surface { get; set; }

        public string CapabilityId { get; set; } = string.Empty;

        public string IdempotencyKey { get; set; } = string.Empty;

        /// <summary>
        /// The "{}" default keeps JObject.Parse working when the field is absent from the stored
        /// JSON.
        /// </summary>
        public string ArgumentsJson { get; set; } = "{}";

        public string TargetFingerprint { get; set; } = string.Empty;

        public string PreviewJson { get; set; } = "{}";

        /// <summary>
        /// Stored as ticks so TimeSpan.FromTicks restores the exact lifetime.
        /// </summary>
        public long LifetimeTicks { get; set; }
    }
}
