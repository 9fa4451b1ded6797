/*
 * Stores global knowledge guidelines in a SQLite table, where each row holds a revision counter,
 * audit columns and the guideline serialized to JSON and then encrypted with ASP.NET Core Data
 * Protection. Reads decrypt, deserialize and revalidate every row, and throw if a payload fails
 * validation or carries an id that differs from its row key. Saves normalize and validate first,
 * then apply optimistic concurrency inside a transaction: the caller passes the revision it last
 * saw, with 0 meaning the guideline does not exist yet. Deletes use the same revision check. All
 * work runs synchronously and is returned as completed tasks.
 */
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;

/// <summary>
/// SQLite-backed encrypted global guideline rows owned by the WebMvcApplication admin store.
/// </summary>
public sealed class SqlCeAiKnowledgeGuidelineGlobalStore : IAiKnowledgeGuidelineGlobalStore
{
    /// <summary>
    /// Web defaults are used for both serializing and deserializing, so stored payloads round-trip
    /// with the same property naming.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
    private readonly IDataProtector protector;

    public SqlCeAiKnowledgeGuidelineGlobalStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider)
    {
        this.connectionFactory = connectionFactory;
        // Data Protection isolates payloads by purpose string, so changing this value would leave
        // every existing row undecryptable.
        protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.KnowledgeGuidelines.Global.v1");
    }

    /// <inheritdoc />
    public Task<IReadOnlyList<AiKnowledgeGuidelineGlobalRecord>> ListAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        using SqliteConnection connection = connectionFactory.CreateConnection();
        // Rows come back newest modification first, and each one is decrypted and validated, so a
        // single unreadable row makes the whole listing throw.
        IReadOnlyList<AiKnowledgeGuidelineGlobalRecord> rows = connection.Query<AiKnowledgeGuidelineGlobalRow>(
            "SELECT * FROM [AiKnowledgeGuidelines] ORDER BY [ModifiedUtc] DESC")
            .Select(Unprotect)
            .ToArray();

        return Task.FromResult(rows);
    }

    /// <inheritdoc />
    public Task<AiKnowledgeGuidelineGlobalRecord?> GetAsync(Guid id, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // An empty id returns null without opening a connection.
        if (id == Guid.Empty)
        {
            return Task.FromResult<AiKnowledgeGuidelineGlobalRecord?>(null);
        }

        using SqliteConnection connection = connectionFactory.CreateConnection();
        AiKnowledgeGuidelineGlobalRow? row = connection.QuerySingleOrDefault<AiKnowledgeGuidelineGlobalRow>(
            "SELECT * FROM [AiKnowledgeGuidelines] WHERE [GuidelineId] = @Id",
            new { Id = id });

        return Task.FromResult(row is null ? null : Unprotect(row));
    }

    /// <inheritdoc />
    public Task<AiKnowledgeGuidelineGlobalSaveResult> SaveAsync(
        AiKnowledgeGuideline guideline,
        long expectedRevision,
        string? actor,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(guideline);

        // The normalized copy is what gets validated, encrypted, stored and returned.
        AiKnowledgeGuideline normalized = ProjectAiKnowledgeGuidelineDocumentCodec.Normalize(guideline);
        IReadOnlyList<AiKnowledgeGuidelineValidationIssue> issues =
            ProjectAiKnowledgeGuidelineDocumentCodec.ValidateGlobal(normalized);
        if (issues.Count > 0)
        {
            return Task.FromResult(AiKnowledgeGuidelineGlobalSaveResult.Invalid(issues));
        }

        using SqliteConnection connection = connectionFactory.CreateConnection();
        // The connection is opened explicitly so that a transaction can begin, and both the
        // revision read and the write run inside it.
        connection.Open();
        using SqliteTransaction transaction = connection.BeginTransaction();

        AiKnowledgeGuidelineGlobalRow? current = connection.QuerySingleOrDefault<AiKnowledgeGuidelineGlobalRow>(
            "SELECT * FROM [AiKnowledgeGuidelines] WHERE [GuidelineId] = @Id",
            new { Id = normalized.Id },
            transaction);
        // A missing row counts as revision 0. For example, an expected revision of 0 with no row
        // inserts revision 1, an expected 3 with a stored 3 updates the row to 4, and an expected
        // 2 with a stored 3 returns Conflict(3).
        long currentRevision = current?.Revision ?? 0;
        if (expectedRevision != currentRevision)
        {
            transaction.Rollback();
            return Task.FromResult(AiKnowledgeGuidelineGlobalSaveResult.Conflict(currentRevision));
        }

        // Checked arithmetic throws OverflowException at long.MaxValue instead of wrapping to a
        // negative revision.
        long nextRevision = checked(currentRevision + 1);
        // Only the guideline itself is encrypted; the revision and audit fields stay in plain
        // columns.
        string protectedPayload = protector.Protect(JsonSerializer.Serialize(normalized, JsonOptions));
        if (current is null)
        {
            // CreatedUtc and ModifiedUtc are taken from the guideline's own timestamps rather than
            // from the clock.
            connection.Execute(
                """
                INSERT INTO [AiKnowledgeGuidelines]
                ([GuidelineId], [Revision], [ProtectedPayload], [CreatedUtc], [ModifiedUtc], [ModifiedBy])
                VALUES (@Id, @Revision, @ProtectedPayload, @CreatedUtc, @ModifiedUtc, @ModifiedBy)
                """,
                new
                {
                    Id = normalized.Id,
                    Revision = nextRevision,
                    ProtectedPayload = protectedPayload,
                    CreatedUtc = normalized.CreatedUtc,
                    ModifiedUtc = normalized.UpdatedUtc,
                    ModifiedBy = LimitActor(actor)
                },
                transaction);
        }
        else
        {
            // The WHERE clause repeats the revision guard that the earlier read inside this
            // transaction already matched.
            connection.Execute(
                """
                UPDATE [AiKnowledgeGuidelines]
                SET [Revision] = @Revision, [ProtectedPayload] = @ProtectedPayload,
                	[ModifiedUtc] = @ModifiedUtc, [ModifiedBy] = @ModifiedBy
                WHERE [GuidelineId] = @Id AND [Revision] = @ExpectedRevision
                """,
                new
                {
                    Id = normalized.Id,
                    Revision = nextRevision,
                    ProtectedPayload = protectedPayload,
                    ModifiedUtc = normalized.UpdatedUtc,
                    ModifiedBy = LimitActor(actor),
                    ExpectedRevision = expectedRevision
                },
                transaction);
        }

        transaction.Commit();
        // The returned revision is the value the caller must pass as expectedRevision on its next
        // save or delete.
        return Task.FromResult(AiKnowledgeGuidelineGlobalSaveResult.Success(
            new AiKnowledgeGuidelineGlobalRecord(normalized, nextRevision, LimitActor(actor))));
    }

    /// <inheritdoc />
    public Task<AiKnowledgeGuidelineGlobalDeleteResult> DeleteAsync(Guid id, long expectedRevision, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        using SqliteConnection connection = connectionFactory.CreateConnection();
        // This read runs outside any transaction, so the DELETE below guards on the revision again
        // to catch a change made in between.
        AiKnowledgeGuidelineGlobalRow? current = connection.QuerySingleOrDefault<AiKnowledgeGuidelineGlobalRow>(
            "SELECT * FROM [AiKnowledgeGuidelines] WHERE [GuidelineId] = @Id",
            new { Id = id });
        if (current is null)
        {
            return Task.FromResult(AiKnowledgeGuidelineGlobalDeleteResult.Missing());
        }
        if (current.Revision != expectedRevision)
        {
            return Task.FromResult(AiKnowledgeGuidelineGlobalDeleteResult.Conflict(current.Revision));
        }

        int rows = connection.Execute(
            "DELETE FROM [AiKnowledgeGuidelines] WHERE [GuidelineId] = @Id AND [Revision] = @ExpectedRevision",
            new { Id = id, ExpectedRevision = expectedRevision });

        // If a concurrent update removed the match, zero rows are affected and the conflict
        // reports the caller's expected revision, not the newer stored one.
        return Task.FromResult(rows == 1
            ? AiKnowledgeGuidelineGlobalDeleteResult.Success()
            : AiKnowledgeGuidelineGlobalDeleteResult.Conflict(expectedRevision));
    }

    /// <summary>
    /// Turns a stored row back into a record. Decryption fails for payloads protected under another
    /// purpose or key, and the id comparison rejects a valid payload that was copied into a
    /// different row.
    /// </summary>
    private AiKnowledgeGuidelineGlobalRecord Unprotect(AiKnowledgeGuidelineGlobalRow row)
    {
        string payload = protector.Unprotect(row.ProtectedPayload);
        AiKnowledgeGuideline guideline = JsonSerializer.Deserialize<AiKnowledgeGuideline>(payload, JsonOptions)
            ?? throw new InvalidOperationException("A protected knowledge guideline is invalid.");
        IReadOnlyList<AiKnowledgeGuidelineValidationIssue> issues =
            ProjectAiKnowledgeGuidelineDocumentCodec.ValidateGlobal(guideline);
        if (issues.Count > 0 || guideline.Id != row.GuidelineId)
        {
            throw new InvalidOperationException("A protected knowledge guideline failed validation.");
        }

        return new AiKnowledgeGuidelineGlobalRecord(guideline, row.Revision, row.ModifiedBy);
    }

    /// <summary>
    /// Trims the actor name, turns a null, empty or whitespace-only name into null, and keeps at
    /// most 300 characters; for example, a 305-character name after trimming is stored as its first
    /// 300 characters.
    /// </summary>
    private static string? LimitActor(string? actor)
    {
        string? trimmed = actor?.Trim();
        return string.IsNullOrEmpty(trimmed) ? null : trimmed[..Math.Min(trimmed.Length, 300)];
    }
}

/// <summary>
/// Dapper maps the SELECT * columns onto these properties by name, so the property names must match
/// the table's column names.
/// </summary>
internal sealed class AiKnowledgeGuidelineGlobalRow
{
    public Guid GuidelineId { get; set; }
    public long Revision { get; set; }
    /// <summary>
    /// Defaults to an empty string so the property is never null before Dapper assigns it.
    /// </summary>
    public string ProtectedPayload { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; }
    public DateTime ModifiedUtc { get; set; }
    public string? ModifiedBy { get; set; }
}
