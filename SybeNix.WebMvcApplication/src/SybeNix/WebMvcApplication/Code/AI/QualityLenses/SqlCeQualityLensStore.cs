/*
 * Persists quality-lens definitions and per-viewer evaluation snapshots in two tables using
 * Dapper, keeping the ids, owner, visibility, version and timestamps in plain columns that the SQL
 * filters on, while the lens content and the whole snapshot are JSON-serialized and sealed with
 * ASP.NET Core Data Protection before storage. Reads go through the same protector in reverse, and
 * a row that fails to unprotect, deserialize or match its binding is logged and skipped rather
 * than failing the call. Updates and deletes use a version id as an optimistic-concurrency token,
 * and multi-statement writes run in serializable transactions.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.QualityLenses;

/// <summary>
/// Each public method opens its own connection from the factory and disposes it before returning,
/// so no connection or transaction is shared between calls.
/// </summary>
public sealed class SqlCeQualityLensStore : IQualityLensStore
{
    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
    private readonly ILogger<SqlCeQualityLensStore> logger;
    private readonly IDataProtector protector;
    private readonly JsonSerializerOptions jsonOptions;

    public SqlCeQualityLensStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider,
        ILogger<SqlCeQualityLensStore>? logger = null)
    {
        this.connectionFactory = connectionFactory;
        this.logger = logger!;
        // The purpose string isolates this protector: data protected under it can only be
        // unprotected by a protector created with the same string, so changing it would make every
        // stored definition and snapshot unreadable.
        protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.QualityLenses.v1");
        // Web defaults give camel-case names and case-insensitive reading; the same options are
        // used for serializing and deserializing, so both sides stay in agreement.
        jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    }

    /// <summary>
    /// Returns the lenses the user owns, of any visibility, plus every lens in the project marked
    /// Project-visible, newest modification first, each paired with that user's own snapshot if one
    /// exists.
    /// </summary>
    public IReadOnlyList<QualityLensListItem> List(string projectReference, string userReference)
    {
        ValidateScope(projectReference, userReference);
        using var connection = connectionFactory.CreateConnection();
        var rows = connection.Query<QualityLensRow>("""
            SELECT * FROM [AiQualityLenses]
            WHERE [ProjectReference] = @ProjectReference
              AND ([OwnerUserReference] = @UserReference OR [Visibility] = @ProjectVisibility)
            ORDER BY [ModifiedUtc] DESC
            """, new { ProjectReference = projectReference, UserReference = userReference, ProjectVisibility = (int)QualityLensVisibility.Project }).ToArray();
        // Snapshots are loaded for this viewer only, so another user's snapshot of a shared lens
        // is never attached; ToDictionary throws if two rows share a LensId, which the
        // one-row-per-lens-project-user upsert keeps from happening.
        var snapshots = connection.Query<QualityLensSnapshotRow>("""
            SELECT * FROM [AiQualityLensSnapshots]
            WHERE [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference
            """, new { ProjectReference = projectReference, UserReference = userReference })
            .ToDictionary(row => row.LensId);

        var items = new List<QualityLensListItem>(rows.Length);
        foreach (var row in rows)
        {
            // A single unreadable lens or snapshot drops only that list entry; the remaining
            // lenses are still returned.
            try
            {
                var definition = ToDefinition(row);
                QualityLensSnapshot? snapshot = null;
                if (snapshots.TryGetValue(row.LensId, out var snapshotRow))
                {
                    snapshot = ToSnapshot(snapshotRow);
                }
                items.Add(new QualityLensListItem(definition, snapshot));
            }
            catch (Exception exception) when (IsUnreadable(exception))
            {
                AiHandledExceptionLogger.Log(logger, exception, "A quality lens or viewer snapshot could not be read and was omitted.");
            }
        }

        return items;
    }

    /// <summary>
    /// Applies the same owner-or-project-visible rule as List, so a private lens of another user
    /// yields null as if it did not exist.
    /// </summary>
    public QualityLensDefinition? GetAccessible(Guid lensId, string projectReference, string userReference)
    {
        ValidateScope(projectReference, userReference);
        // The empty Guid is treated as "no lens" and answered without a database round trip.
        if (lensId == Guid.Empty)
        {
            return null;
        }

        using var connection = connectionFactory.CreateConnection();
        var row = connection.QuerySingleOrDefault<QualityLensRow>("""
            SELECT * FROM [AiQualityLenses]
            WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference
              AND ([OwnerUserReference] = @UserReference OR [Visibility] = @ProjectVisibility)
            """, new { LensId = lensId, ProjectReference = projectReference, UserReference = userReference, ProjectVisibility = (int)QualityLensVisibility.Project });

        return SafeDefinition(row);
    }

    /// <summary>
    /// Unlike GetAccessible, this ignores owner and visibility and only requires the lens to belong
    /// to the project.
    /// </summary>
    public QualityLensDefinition? GetProjectScoped(Guid lensId, string projectReference)
    {
        ValidateProject(projectReference);
        if (lensId == Guid.Empty)
        {
            return null;
        }

        using var connection = connectionFactory.CreateConnection();
        var row = connection.QuerySingleOrDefault<QualityLensRow>("""
            SELECT * FROM [AiQualityLenses] WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference
            """, new { LensId = lensId, ProjectReference = projectReference });

        return SafeDefinition(row);
    }

    /// <summary>
    /// Counts every lens in the project regardless of owner or visibility.
    /// </summary>
    public int Count(string projectReference)
    {
        ValidateProject(projectReference);
        using var connection = connectionFactory.CreateConnection();
        return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiQualityLenses] WHERE [ProjectReference] = @ProjectReference", new { ProjectReference = projectReference });
    }

    /// <summary>
    /// Unlike GetAccessible, an empty lensId is not short-circuited here; it simply finds no
    /// matching row.
    /// </summary>
    public QualityLensSnapshot? GetSnapshot(Guid lensId, string projectReference, string userReference)
    {
        ValidateScope(projectReference, userReference);
        using var connection = connectionFactory.CreateConnection();
        var row = connection.QuerySingleOrDefault<QualityLensSnapshotRow>("""
            SELECT * FROM [AiQualityLensSnapshots]
            WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference
            """, new { LensId = lensId, ProjectReference = projectReference, UserReference = userReference });

        if (row is null)
        {
            return null;
        }

        // A snapshot that fails ToSnapshot, including a binding mismatch, is logged and reported
        // as absent, the same as a missing row.
        try
        {
            return ToSnapshot(row);
        }
        catch (Exception exception) when (IsUnreadable(exception))
        {
            AiHandledExceptionLogger.Log(logger, exception, "A quality-lens viewer snapshot could not be read and was ignored.");
            return null;
        }
    }

    /// <summary>
    /// Shared by the two single-lens reads: null in gives null out, and an unreadable definition is
    /// logged and also gives null.
    /// </summary>
    private QualityLensDefinition? SafeDefinition(QualityLensRow? row)
    {
        if (row is null)
        {
            return null;
        }

        try
        {
            return ToDefinition(row);
        }
        catch (Exception exception) when (IsUnreadable(exception))
        {
            AiHandledExceptionLogger.Log(logger, exception, "A quality-lens definition could not be read and was ignored.");
            return null;
        }
    }

    /// <summary>
    /// Lists the failure categories treated as bad stored data; Unprotect raises
    /// CryptographicException for tampered or wrongly keyed payloads and the serializer raises
    /// JsonException for malformed JSON. Anything else propagates. ValidateScope's
    /// ArgumentException is thrown before any try block, so invalid arguments are never swallowed
    /// here.
    /// </summary>
    private static bool IsUnreadable(Exception exception) =>
        exception is CryptographicException or JsonException or InvalidDataException or ArgumentException;

    /// <summary>
    /// Null, empty and whitespace-only references are all rejected before any query runs.
    /// </summary>
    private static void ValidateScope(string projectReference, string userReference)
    {
        ValidateProject(projectReference);
        if (string.IsNullOrWhiteSpace(userReference))
        {
            throw new ArgumentException("The quality-lens user reference is required.", nameof(userReference));
        }
    }

    private static void ValidateProject(string projectReference)
    {
        if (string.IsNullOrWhiteSpace(projectReference))
        {
            throw new ArgumentException("The quality-lens project reference is required.", nameof(projectReference));
        }
    }

    /// <summary>
    /// Only the content fields go into the sealed payload; the ids, owner, visibility, version and
    /// timestamps are written to their own columns so the SQL can filter on them.
    /// </summary>
    private string ProtectDefinition(QualityLensDefinition definition)
    {
        var payload = new ProtectedDefinition(definition.ContractVersion, definition.Title, definition.Plan, definition.DisplayMode);
        var json = JsonSerializer.Serialize(payload, jsonOptions);
        return protector.Protect(json);
    }

    /// <summary>
    /// Rebuilds a definition by combining the unprotected content with the plain row columns; the
    /// row is authoritative for ids, owner, visibility, version and timestamps.
    /// </summary>
    private QualityLensDefinition ToDefinition(QualityLensRow row)
    {
        var json = protector.Unprotect(row.ProtectedDefinition);
        // A JSON body of "null" deserializes to null, which is turned into InvalidDataException so
        // IsUnreadable catches it like other bad data.
        var payload = JsonSerializer.Deserialize<ProtectedDefinition>(json, jsonOptions) ??
            throw new InvalidDataException("The protected quality-lens definition is empty.");
        // SpecifyKind only relabels the stored clock values as UTC without shifting them; the
        // visibility integer is cast back without a range check.
        return new QualityLensDefinition(
            row.LensId,
            payload.ContractVersion,
            row.ProjectReference,
            row.OwnerUserReference,
            (QualityLensVisibility)row.Visibility,
            payload.Title,
            payload.Plan,
            payload.DisplayMode,
            row.VersionId,
            DateTime.SpecifyKind(row.CreatedUtc, DateTimeKind.Utc),
            DateTime.SpecifyKind(row.ModifiedUtc, DateTimeKind.Utc));
    }

    /// <summary>
    /// Unlike definitions, the whole snapshot object is sealed, including its ids, which ToSnapshot
    /// later checks against the row.
    /// </summary>
    private string ProtectSnapshot(QualityLensSnapshot snapshot)
    {
        return protector.Protect(JsonSerializer.Serialize(snapshot, jsonOptions));
    }

    private QualityLensSnapshot ToSnapshot(QualityLensSnapshotRow row)
    {
        var json = protector.Unprotect(row.ProtectedSnapshot);
        var snapshot = JsonSerializer.Deserialize<QualityLensSnapshot>(json, jsonOptions) ??
            throw new InvalidDataException("The protected quality-lens snapshot is empty.");
        // The ids inside the sealed payload must equal the row's columns, so a protected blob
        // placed in another row, or one evaluated against a different definition version than
        // recorded, is rejected.
        if (snapshot.SnapshotId != row.SnapshotId || snapshot.LensId != row.LensId ||
            snapshot.DefinitionVersionId != row.DefinitionVersionId)
        {
            throw new InvalidDataException("The protected quality-lens snapshot binding is invalid.");
        }

        return snapshot;
    }

    /// <summary>
    /// Writes the definition exactly as given, taking ids, version and timestamps from the caller,
    /// and returns the same instance.
    /// </summary>
    public QualityLensDefinition Create(QualityLensDefinition definition)
    {
        ArgumentNullException.ThrowIfNull(definition);
        using var connection = connectionFactory.CreateConnection();
        connection.Execute("""
            INSERT INTO [AiQualityLenses]
            (
            	[LensId], [ProjectReference], [OwnerUserReference], [Visibility], [VersionId],
            	[ProtectedDefinition], [CreatedUtc], [ModifiedUtc]
            )
            VALUES
            (
            	@LensId, @ProjectReference, @OwnerUserReference, @Visibility, @VersionId,
            	@ProtectedDefinition, @CreatedUtc, @ModifiedUtc
            )
            """, new
        {
            definition.LensId,
            definition.ProjectReference,
            definition.OwnerUserReference,
            Visibility = (int)definition.Visibility,
            definition.VersionId,
            ProtectedDefinition = SqlCeNTextParameter.Create(ProtectDefinition(definition)),
            definition.CreatedUtc,
            definition.ModifiedUtc
        });
        return definition;
    }

    /// <summary>
    /// Succeeds only when exactly one row still carries expectedVersionId; if another writer has
    /// changed the version, or the lens is gone or in another project, no row matches and false is
    /// returned. ProjectReference and CreatedUtc are never changed.
    /// </summary>
    public bool Update(QualityLensDefinition definition, Guid expectedVersionId)
    {
        ArgumentNullException.ThrowIfNull(definition);
        using var connection = connectionFactory.CreateConnection();
        return connection.Execute("""
            UPDATE [AiQualityLenses]
            SET [OwnerUserReference] = @OwnerUserReference,
            	[Visibility] = @Visibility,
            	[VersionId] = @VersionId,
            	[ProtectedDefinition] = @ProtectedDefinition,
            	[ModifiedUtc] = @ModifiedUtc
            WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference AND [VersionId] = @ExpectedVersionId
            """, new
            {
                definition.LensId,
                definition.ProjectReference,
                definition.OwnerUserReference,
                Visibility = (int)definition.Visibility,
                definition.VersionId,
                ProtectedDefinition = SqlCeNTextParameter.Create(ProtectDefinition(definition)),
                definition.ModifiedUtc,
                ExpectedVersionId = expectedVersionId
            }) == 1;
    }

    /// <summary>
    /// Deletes a lens with its dependent snapshot rows as one unit, guarded by the same version
    /// check as Update.
    /// </summary>
    public bool Delete(Guid lensId, string projectReference, Guid expectedVersionId)
    {
        using var connection = connectionFactory.CreateConnection();
        // The connection must be opened explicitly before BeginTransaction; Dapper only auto-opens
        // for calls made without a transaction.
        connection.Open();
        // Serializable isolation keeps the counted row from being changed or removed between the
        // version check and the deletes.
        using var transaction = connection.BeginTransaction(System.Data.IsolationLevel.Serializable);
        var count = connection.ExecuteScalar<int>("""
            SELECT COUNT(*) FROM [AiQualityLenses]
            WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference AND [VersionId] = @ExpectedVersionId
            """, new { LensId = lensId, ProjectReference = projectReference, ExpectedVersionId = expectedVersionId }, transaction);
        // A count other than one means a stale version or a missing lens; the transaction is
        // rolled back and nothing is deleted.
        if (count != 1)
        {
            transaction.Rollback();
            return false;
        }

        // Dependent rows are removed before the lens row, and all three deletes commit together or
        // not at all.
        connection.Execute("DELETE FROM [AiQualityLensSnapshots] WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference", new { LensId = lensId, ProjectReference = projectReference }, transaction);
        connection.Execute("DELETE FROM [AiQualityFlightSnapshots] WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference", new { LensId = lensId, ProjectReference = projectReference }, transaction);
        connection.Execute("DELETE FROM [AiQualityLenses] WHERE [LensId] = @LensId AND [ProjectReference] = @ProjectReference", new { LensId = lensId, ProjectReference = projectReference }, transaction);
        transaction.Commit();
        return true;
    }

    /// <summary>
    /// Keeps at most one snapshot per lens, project and user, replacing the previous one; project
    /// and user come from the arguments, not from the snapshot.
    /// </summary>
    public void UpsertSnapshot(QualityLensSnapshot snapshot, string projectReference, string userReference)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        ValidateScope(projectReference, userReference);
        using var connection = connectionFactory.CreateConnection();
        connection.Open();
        // Serializable isolation keeps two concurrent upserts from both seeing no row and
        // inserting duplicates.
        using var transaction = connection.BeginTransaction(System.Data.IsolationLevel.Serializable);
        // Reading into a nullable Guid lets "no row" surface as null rather than as an empty Guid.
        var existing = connection.QuerySingleOrDefault<Guid?>("""
            SELECT [SnapshotId]
            FROM [AiQualityLensSnapshots]
            WHERE [LensId] = @LensId
            	AND [ProjectReference] = @ProjectReference
            	AND [UserReference] = @UserReference
            """, new { snapshot.LensId, ProjectReference = projectReference, UserReference = userReference }, transaction);

        // The update rewrites the SnapshotId too, so the row always carries the id sealed inside
        // its current payload, which ToSnapshot requires.
        if (existing.HasValue)
        {
            connection.Execute("""
                UPDATE [AiQualityLensSnapshots]
                SET [SnapshotId] = @SnapshotId,
                	[DefinitionVersionId] = @DefinitionVersionId,
                	[ProtectedSnapshot] = @ProtectedSnapshot,
                	[EvaluatedUtc] = @EvaluatedUtc
                WHERE [LensId] = @LensId
                	AND [ProjectReference] = @ProjectReference
                	AND [UserReference] = @UserReference
                """, new
                {
                    snapshot.SnapshotId,
                    snapshot.DefinitionVersionId,
                    ProtectedSnapshot = SqlCeNTextParameter.Create(ProtectSnapshot(snapshot)),
                    snapshot.EvaluatedUtc,
                    snapshot.LensId,
                    ProjectReference = projectReference,
                    UserReference = userReference
                }, transaction);
        }
        else
        {
            // ProtectSnapshot runs inside each branch, so the payload is sealed only for the
            // statement that actually executes.
            connection.Execute("""
                INSERT INTO [AiQualityLensSnapshots]
                (
                	[SnapshotId], [LensId], [ProjectReference], [UserReference],
                	[DefinitionVersionId], [ProtectedSnapshot], [EvaluatedUtc]
                )
                VALUES
                (
                	@SnapshotId, @LensId, @ProjectReference, @UserReference,
                	@DefinitionVersionId, @ProtectedSnapshot, @EvaluatedUtc
                )
                """, new
                {
                    snapshot.SnapshotId,
                    snapshot.LensId,
                    ProjectReference = projectReference,
                    UserReference = userReference,
                    snapshot.DefinitionVersionId,
                    ProtectedSnapshot = SqlCeNTextParameter.Create(ProtectSnapshot(snapshot)),
                    snapshot.EvaluatedUtc
                }, transaction);
        }

        transaction.Commit();
    }

    /// <summary>
    /// Payload sealed inside ProtectedDefinition; its property names, under the camel-case web
    /// options, form the stored JSON shape, so renaming one would leave older payloads without that
    /// value when read.
    /// </summary>
    private sealed record ProtectedDefinition(
        string ContractVersion,
        string Title,
        ProjectKnowledgeQueryPlan Plan,
        QualityLensDisplayMode DisplayMode);
}

/// <summary>
/// Dapper maps SELECT * columns to these properties by name; the string defaults keep them non-null
/// when a column is absent from the result.
/// </summary>
internal sealed class QualityLensRow
{
    public Guid LensId { get; set; }

    public string ProjectReference { get; set; } = string.Empty;

    public string OwnerUserReference { get; set; } = string.Empty;

    /// <summary>
    /// Holds the integer value of QualityLensVisibility as written by Create and Update.
    /// </summary>
    public int Visibility { get; set; }

    /// <summary>
    /// Concurrency token compared by Update and Delete against the caller's expected version.
    /// </summary>
    public Guid VersionId { get; set; }

    /// <summary>
    /// Data Protection output of the JSON content payload; it is not readable without the matching
    /// protector.
    /// </summary>
    public string ProtectedDefinition { get; set; } = string.Empty;

    public DateTime CreatedUtc { get; set; }

    public DateTime ModifiedUtc { get; set; }
}

/// <summary>
/// One row per lens, project and user, as enforced by UpsertSnapshot.
/// </summary>
internal sealed class QualityLensSnapshotRow
{
    public Guid SnapshotId { get; set; }

    public Guid LensId { get; set; }

    public string ProjectReference { get; set; } = string.Empty;

    public string UserReference { get; set; } = string.Empty;

    /// <summary>
    /// Must equal the DefinitionVersionId sealed in the snapshot payload, or ToSnapshot rejects the
    /// row.
    /// </summary>
    public Guid DefinitionVersionId { get; set; }

    public string ProtectedSnapshot { get; set; } = string.Empty;

    public DateTime EvaluatedUtc { get; set; }
}
