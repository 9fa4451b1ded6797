/*
 * Keeps AI attachments in the AiExecutionAttachments table, with the content encrypted by a Data
 * Protection protector and the row tagged with a hash of the creating request context. Creation
 * checks the metadata, protects and base64-encodes the bytes, inserts a row under a new GUID
 * reference and returns a ticket. Each read path looks the row up by that reference and passes it
 * through EnsureOwnedAndAvailable, which needs an unexpired row, a matching scope hash and an
 * ExecutionId that is either empty or equal to the caller's. BindAsync and ConsumeForAction write
 * ExecutionId inside serializable transactions, so a row ends up claimed by one id.
 */
using System.Data;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence;

/// <summary>
/// Mutable type with public setters only, the shape Dapper maps query columns onto by name; only
/// EventId, EventKind and TimeStampUtc are non-nullable.
/// </summary>
internal sealed class AiAuditEventRow
{
    public Guid EventId { get; set; }

    public string EventKind { get; set; } = string.Empty;

    public DateTime TimeStampUtc { get; set; }

    public Guid? ExecutionId { get; set; }

    public string? ProfileId { get; set; }

    public string? ScenarioId { get; set; }

    public string? UserReference { get; set; }

    public string? ProjectReference { get; set; }

    public string? CorrelationId { get; set; }

    public string? MetadataJson { get; set; }
}

/// <summary>
/// Datenbankbasierte, per Data Protection geschützte und an den Anfragekontext gebundene Ablage von KI-Ausführungsanhängen.
/// </summary>
public sealed class SqlCeAiExecutionAttachmentStore : IAiActionAttachmentStore, IAiExecutionAttachmentStore
{
    private IAiAdminDatabaseConnectionFactory connectionFactory;
    private RuntimeWebMain.Services.IAiSettings settings;
    private readonly IDataProtector protector;

    /// <summary>
    /// Reuses CreateCore and adds the uppercase SHA-256 hex of the plaintext, so a caller can
    /// compare it with the hash that ReadForAction computes over the decrypted bytes.
    /// </summary>
    public AiActionAttachmentTicket CreateForAction(
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content,
        RuntimeWebMain.AI.AiRequestContext context,
        DateTime createdUtc,
        DateTime expiresUtc)
    {
        var ticket = CreateCore(fileName, mimeType, content, context, createdUtc, expiresUtc);
        return new(
            ticket.ReferenceId,
            ticket.FileName,
            ticket.MimeType,
            ticket.ByteLength,
            Sha256(content.Span),
            ticket.ExpiresUtc);
    }

    /// <summary>
    /// Runs the same checks and decryption as ConsumeForAction but never writes ExecutionId.
    /// </summary>
    public AiActionAttachmentContent InspectForAction(
        string referenceId,
        Guid consumptionId,
        RuntimeWebMain.AI.AiRequestContext context,
        DateTime nowUtc) =>
        ReadForAction(referenceId, consumptionId, context, nowUtc, false);

    /// <summary>
    /// Claims the attachment for consumptionId on first use; a repeat call with the same id returns
    /// the content again, while a different id fails the ownership check.
    /// </summary>
    public AiActionAttachmentContent ConsumeForAction(
        string referenceId,
        Guid consumptionId,
        RuntimeWebMain.AI.AiRequestContext context,
        DateTime nowUtc) =>
        ReadForAction(referenceId, consumptionId, context, nowUtc, true);

    private AiActionAttachmentContent ReadForAction(
        string referenceId,
        Guid consumptionId,
        RuntimeWebMain.AI.AiRequestContext context,
        DateTime nowUtc,
        bool consume)
    {
        // An all-zero consumption id is refused, so it can never be written into ExecutionId.
        if (!Guid.TryParse(referenceId, out var id) || consumptionId == Guid.Empty)
        {
            throw new InvalidOperationException("Die KI-Aktionsanhangsreferenz ist ungültig.");
        }

        var scope = AiExecutionScopeHasher.Create(context);
        using var db = connectionFactory.CreateConnection();
        db.Open();
        // Serializable isolation keeps the read, the ownership check and the claiming UPDATE
        // together, so two concurrent consumers can't both see ExecutionId as NULL and both claim
        // the row.
        using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
        var row = Get(db, transaction, id);
        EnsureOwnedAndAvailable(row, scope, nowUtc, consumptionId);
        // A row that is already bound reached this point only because its ExecutionId equals
        // consumptionId, so the update is skipped and the call stays repeatable.
        if (consume && row!.ExecutionId is null)
        {
            var affected = db.Execute(
                """
                UPDATE [AiExecutionAttachments]
                  SET [ExecutionId] = @ConsumptionId
                  WHERE [ReferenceId] = @ReferenceId AND [ExecutionId] IS NULL
                """,
                new
                {
                    ReferenceId = id,
                    ConsumptionId = consumptionId
                },
                transaction);
            // The IS NULL condition makes the UPDATE touch zero rows if another writer claimed the
            // attachment first.
            if (affected != 1)
            {
                throw new InvalidOperationException("Der KI-Aktionsanhang wurde bereits verwendet.");
            }
        }

        // Unprotect throws if the payload was protected under another purpose or key; the length
        // check then catches content that does not match the stored ByteLength.
        var bytes = protector.Unprotect(Convert.FromBase64String(row!.ProtectedContent));
        if (bytes.Length != row.ByteLength)
        {
            throw new InvalidOperationException("Der geschützte KI-Aktionsanhang ist inkonsistent.");
        }
        // Commit runs only after decryption succeeds, so a failure above disposes the transaction
        // uncommitted and the claim is rolled back.
        transaction.Commit();
        return new(row.ReferenceId.ToString("D"), row.FileName, row.MimeType, bytes, Sha256(bytes), row.ExpiresUtc);
    }

    /// <summary>
    /// Returns 64 uppercase hex characters.
    /// </summary>
    private static string Sha256(ReadOnlySpan<byte> content) =>
        Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(content));

    public SqlCeAiExecutionAttachmentStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider,
        RuntimeWebMain.Services.IAiSettings settings)
    {
        this.connectionFactory = connectionFactory;
        this.settings = settings;
        // Content can only be unprotected by a protector created with this exact purpose string.
        protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.ExecutionAttachments.v1");
    }

    /// <summary>
    /// The work runs synchronously, and the token is checked once before it starts.
    /// </summary>
    public Task<RuntimeClientServerShared.CommunicationModels.AI.AiAttachmentTicketModel> CreateAsync(
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content,
        RuntimeWebMain.AI.AiRequestContext context,
        DateTime createdUtc,
        DateTime expiresUtc,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult(CreateCore(fileName, mimeType, content, context, createdUtc, expiresUtc));
    }

    private RuntimeClientServerShared.CommunicationModels.AI.AiAttachmentTicketModel CreateCore(
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content,
        RuntimeWebMain.AI.AiRequestContext context,
        DateTime createdUtc,
        DateTime expiresUtc)
    {
        ValidateMetadata(fileName, mimeType, content.Length, createdUtc, expiresUtc);
        // The returned reference is this GUID in "D" format, for example 8-4-4-4-12 hex digits
        // with hyphens.
        var id = Guid.NewGuid();
        using var db = connectionFactory.CreateConnection();
        // Dapper opens the closed connection for this single statement; the bytes are copied to an
        // array, protected and stored as base64 text.
        db.Execute(
            """
            INSERT INTO [AiExecutionAttachments]
            (
                [ReferenceId], [OwnerScopeHash], [FileName], [MimeType], [ByteLength],
                [ProtectedContent], [CreatedUtc], [ExpiresUtc]
            )
            VALUES
            (
                @ReferenceId, @OwnerScopeHash, @FileName, @MimeType, @ByteLength,
                @ProtectedContent, @CreatedUtc, @ExpiresUtc
            )
            """,
            new
            {
                ReferenceId = id,
                OwnerScopeHash = AiExecutionScopeHasher.Create(context),
                FileName = fileName,
                MimeType = mimeType,
                ByteLength = content.Length,
                ProtectedContent = SqlCeNTextParameter.Create(Convert.ToBase64String(protector.Protect(content.Span.ToArray()))),
                CreatedUtc = createdUtc,
                ExpiresUtc = expiresUtc
            });
        return new()
        {
            ReferenceId = id.ToString("D"),
            FileName = fileName,
            MimeType = mimeType,
            ByteLength = content.Length,
            ExpiresUtc = expiresUtc
        };
    }

    /// <summary>
    /// No execution id is passed to the check, so only rows not yet bound to any execution pass; an
    /// empty list passes without a query.
    /// </summary>
    public Task ValidateAsync(IReadOnlyCollection<string> referenceIds, RuntimeWebMain.AI.AiRequestContext context, DateTime nowUtc, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        foreach (var id in ParseReferences(referenceIds))
        {
            var row = Get(id);
            EnsureOwnedAndAvailable(row, AiExecutionScopeHasher.Create(context), nowUtc);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Either every reference is bound or none: any failed check throws before Commit and the whole
    /// transaction rolls back.
    /// </summary>
    public Task BindAsync(
        IReadOnlyCollection<string> referenceIds,
        Guid executionId,
        RuntimeWebMain.AI.AiRequestContext context,
        DateTime nowUtc,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var ids = ParseReferences(referenceIds);
        if (ids.Count == 0)
        {
            return Task.CompletedTask;
        }
        var scope = AiExecutionScopeHasher.Create(context);
        using var db = connectionFactory.CreateConnection();
        db.Open();
        using var transaction = db.BeginTransaction(IsolationLevel.Serializable);
        foreach (var id in ids)
        {
            var row = Get(db, transaction, id);
            // Rebinding a reference to the same executionId passes this check and simply rewrites
            // the same value.
            EnsureOwnedAndAvailable(row, scope, nowUtc, executionId);
            // The update has no ExecutionId condition and relies on the check just made inside the
            // same serializable transaction.
            db.Execute(
                "UPDATE [AiExecutionAttachments] SET [ExecutionId] = @ExecutionId WHERE [ReferenceId] = @ReferenceId",
                new { ExecutionId = executionId, ReferenceId = id },
                transaction);
        }
        transaction.Commit();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The Path.GetFileName comparison rejects any name carrying a directory part, e.g.
    /// "docs/a.txt" yields "a.txt", which differs. The MIME type is required even though the
    /// parameter is nullable, the length must lie between 1 and MaximumAttachmentBytes, and expiry
    /// must come strictly after creation.
    /// </summary>
    private void ValidateMetadata(string fileName, string? mimeType, int byteLength, DateTime createdUtc, DateTime expiresUtc)
    {
        if (string.IsNullOrWhiteSpace(fileName)
            || fileName.Length > 500
            || !string.Equals(Path.GetFileName(fileName), fileName, StringComparison.Ordinal)
            || string.IsNullOrWhiteSpace(mimeType)
            || mimeType.Length > 200
            || mimeType.Any(char.IsControl)
            || byteLength < 1
            || byteLength > settings.MaximumAttachmentBytes
            || createdUtc == default
            || expiresUtc <= createdUtc)
        {
            throw new ArgumentException("Die KI-Anhangsmetadaten sind ungültig.");
        }
    }

    /// <summary>
    /// Reads the content for an execution without binding it; the row must be unbound or already
    /// bound to executionId, and no transaction is used.
    /// </summary>
    public Task<AiResolvedExecutionAttachment> ResolveAsync(string referenceId, Guid executionId, RuntimeWebMain.AI.AiRequestContext context, DateTime nowUtc, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!Guid.TryParse(referenceId, out var id))
        {
            throw new InvalidOperationException("Die KI-Anhangsreferenz ist ungültig.");
        }
        var row = Get(id);
        EnsureOwnedAndAvailable(row, AiExecutionScopeHasher.Create(context), nowUtc, executionId);
        var bytes = protector.Unprotect(Convert.FromBase64String(row!.ProtectedContent));
        if (bytes.Length != row.ByteLength)
        {
            throw new InvalidOperationException("Der geschützte KI-Anhang ist inkonsistent.");
        }
        return Task.FromResult(new AiResolvedExecutionAttachment
        {
            FileName = row.FileName,
            MimeType = row.MimeType,
            Content = bytes
        });
    }

    public Task<int> DeleteExpiredAsync(DateTime nowUtc, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        using var db = connectionFactory.CreateConnection();
        // Deleting rows whose ExpiresUtc equals nowUtc matches EnsureOwnedAndAvailable, which
        // treats those rows as expired already; the result is the number of deleted rows.
        return Task.FromResult(db.Execute("DELETE FROM [AiExecutionAttachments] WHERE [ExpiresUtc] <= @NowUtc", new { NowUtc = nowUtc }));
    }

    /// <summary>
    /// Opens its own connection for a single lookup outside any transaction.
    /// </summary>
    private AiExecutionAttachmentRow? Get(Guid referenceId)
    {
        using var db = connectionFactory.CreateConnection();
        return Get(db, null, referenceId);
    }

    private static AiExecutionAttachmentRow? Get(IDbConnection db, IDbTransaction? transaction, Guid referenceId) =>
        db.QuerySingleOrDefault<AiExecutionAttachmentRow>(
            "SELECT * FROM [AiExecutionAttachments] WHERE [ReferenceId] = @ReferenceId",
            new { ReferenceId = referenceId },
            transaction);

    /// <summary>
    /// Missing, expired, foreign-scope and foreign-execution rows all raise the same message. When
    /// executionId is left null, any row that is already bound fails.
    /// </summary>
    private static void EnsureOwnedAndAvailable(AiExecutionAttachmentRow? row, string scopeHash, DateTime nowUtc, Guid? executionId = null)
    {
        if (row is null
            || row.ExpiresUtc <= nowUtc
            || !string.Equals(row.OwnerScopeHash, scopeHash, StringComparison.Ordinal)
            || (row.ExecutionId is not null && row.ExecutionId != executionId))
        {
            throw new InvalidOperationException("Der KI-Anhang wurde nicht gefunden oder ist nicht zugänglich.");
        }
    }

    private static IReadOnlyList<Guid> ParseReferences(IReadOnlyCollection<string> referenceIds)
    {
        ArgumentNullException.ThrowIfNull(referenceIds);
        var result = new List<Guid>(referenceIds.Count);
        // Duplicates are dropped by exact text, in first-seen order, so "AB…" and "ab…" spellings
        // of one GUID both pass and yield the same Guid twice.
        foreach (var raw in referenceIds.Distinct(StringComparer.Ordinal))
        {
            if (!Guid.TryParse(raw, out var id))
            {
                throw new InvalidOperationException("Eine KI-Anhangsreferenz ist ungültig.");
            }
            result.Add(id);
        }
        return result;
    }
}
