/*
 * Stores CI connections, staged artifacts and operations in three SQLite tables. Each row holds a
 * JSON payload encrypted with Data Protection, beside a few plain columns used in WHERE clauses
 * such as Revision, ExpiresUtc, PreviewToken and State. Every write opens a serializable
 * transaction, re-reads the row, checks it against what the caller expects, and only then inserts
 * or updates; otherwise it throws CiIntegrationException with Conflict or IdempotencyConflict.
 * Connections use a revision counter. Artifacts and operations are keyed by caller-supplied IDs,
 * so a repeated Stage or Reserve returns the stored record instead of adding a second row.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.CiIntegration;

public sealed class CiIntegrationStore
{
    /// <summary>
    /// Each call yields a new connection already passed through ConfigureConnection, and each
    /// method disposes the connection it gets.
    /// </summary>
    private readonly Func<SqliteConnection> connections;
    private readonly IDataProtector protector;

    public CiIntegrationStore(IDataProtectionProvider protection, Func<SqliteConnection>? connections = null)
    {
        AdminDatabaseStorageHelper.ConfigureDapper();
        this.connections = () =>
        {
            // Without an injected factory, AdminDatabaseStorageHelper.GetConnection supplies the
            // connection.
            var connection = (connections ?? AdminDatabaseStorageHelper.GetConnection)();
            AdminDatabaseStorageHelper.ConfigureConnection(connection);
            return connection;
        };
        // Payloads protected under another purpose string will not unprotect here, so changing
        // this string makes existing rows unreadable.
        protector = protection.CreateProtector("SybeNixManagement.CiIntegration.v1");
    }

    internal CiConnection? Connection(Guid id)
    {
        using var connection = connections();
        var document = connection.QuerySingleOrDefault<Document>(
            "SELECT [Revision], [Payload] FROM [CiConnections] WHERE [ID]=@Id",
            new { Id = id });
        // Returns null for an unknown ID, but a row whose payload fails to unprotect or
        // deserialize throws.
        return document is null ? null : Decode<CiConnection>(document.Payload);
    }

    internal IReadOnlyList<CiConnection> Connections()
    {
        using var connection = connections();
        // Every stored connection is decrypted, so one unreadable payload makes the whole call
        // throw.
        return connection.Query<string>("SELECT [Payload] FROM [CiConnections]")
            .Select(Decode<CiConnection>)
            .ToArray();
    }

    internal CiConnection Save(CiConnectionInput input, long expectedRevision, string? secret)
    {
        // Called first so bad input is rejected before any database connection is opened; its
        // return value is not used.
        CiEndpoint.Base(input);
        // A null secret keeps the stored one. A supplied secret must be at most 4096 characters
        // with no control characters. A negative revision is rejected outright.
        if (expectedRevision < 0 || secret is { Length: > 4096 } ||
            secret?.Any(char.IsControl) == true)
        {
            throw new CiIntegrationException("InvalidConnection");
        }

        using var connection = connections();
        connection.Open();
        using var transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        var document = connection.QuerySingleOrDefault<Document>(
            "SELECT [Revision],[Payload] FROM [CiConnections] WHERE [ID]=@Id",
            new { Id = input.Id }, transaction);
        // A missing row counts as revision 0, so creating a connection needs expectedRevision 0. A
        // row at revision 3 accepts only expectedRevision 3 and is saved as revision 4.
        var existingRevision = document?.Revision ?? 0;
        if (existingRevision != expectedRevision)
        {
            throw new CiIntegrationException("Conflict");
        }

        var existing = document is null ? null : Decode<CiConnection>(document.Payload);
        // The new secret is used if given, else the stored one, else an empty string, which the
        // next check rejects. So the first save must include a non-blank secret.
        var stored = new CiConnection(
            input,
            checked(expectedRevision + 1),
            secret ?? existing?.Secret ?? "");
        if (string.IsNullOrWhiteSpace(stored.Secret))
        {
            throw new CiIntegrationException("SecretRequired");
        }

        // Expected feeds the UPDATE's WHERE clause so it only matches the revision read above.
        var changed = new
        {
            input.Id,
            stored.Revision,
            Payload = SqlCeNTextParameter.Create(Encode(stored)),
            Expected = expectedRevision
        };
        if (document is null)
        {
            connection.Execute("""
                INSERT INTO [CiConnections] ([ID],[Revision],[Payload])
                VALUES (@Id,@Revision,@Payload)
                """, changed, transaction);
        }
        else if (connection.Execute("""
                UPDATE [CiConnections]
                   SET [Revision]=@Revision,[Payload]=@Payload
                 WHERE [ID]=@Id AND [Revision]=@Expected
                """, changed, transaction) != 1)
        {
            // The UPDATE matched no row. The transaction is disposed uncommitted, so nothing is
            // written.
            throw new CiIntegrationException("Conflict");
        }

        transaction.Commit();
        return stored;
    }

    /// <summary>
    /// Serializes to JSON and then encrypts; Decode reverses both steps.
    /// </summary>
    internal string Encode<T>(T value) =>
        protector.Protect(JsonSerializer.Serialize(value));

    /// <summary>
    /// A payload that deserializes to null becomes InvalidStoredData instead of a null result.
    /// </summary>
    internal T Decode<T>(string value) =>
        JsonSerializer.Deserialize<T>(protector.Unprotect(value)) ??
        throw new CiIntegrationException("InvalidStoredData");

    /// <summary>
    /// Returns the uppercase hex SHA-256 of the UTF-8 bytes, always 64 characters.
    /// </summary>
    public static string Hash(string value) =>
        Hash(Encoding.UTF8.GetBytes(value));

    public static string Hash(byte[] value) =>
        Convert.ToHexString(SHA256.HashData(value));

    /// <summary>
    /// Empties the Bytes of artifacts whose ExpiresUtc is before utcNow but keeps their rows. Each
    /// one goes through UpdateArtifact in its own transaction. Artifacts that are already empty are
    /// skipped, so a second run with the same time changes nothing.
    /// </summary>
    public void RemoveExpiredArtifacts(DateTime utcNow)
    {
        // Only a Utc-kind value is accepted, because it is compared directly with the stored
        // ExpiresUtc column.
        if (utcNow.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("UTC required.", nameof(utcNow));
        }

        using var connection = connections();
        var payloads = connection.Query<string>(
            "SELECT [Payload] FROM [CiArtifacts] WHERE [ExpiresUtc]<@Now",
            new { Now = utcNow }).ToArray();
        foreach (var payload in payloads)
        {
            var artifact = Decode<CiArtifact>(payload);
            if (artifact.Bytes.Length != 0)
            {
                // Byte length is part of UpdateArtifact's conflict check. If the artifact changed
                // meanwhile, this throws Conflict and stops the loop.
                UpdateArtifact(artifact, artifact with { Bytes = [] });
            }
        }
    }

    internal CiArtifact? Artifact(Guid id)
    {
        using var connection = connections();
        var payload = connection.QuerySingleOrDefault<string>(
            "SELECT [Payload] FROM [CiArtifacts] WHERE [ID]=@Id",
            new { Id = id });
        return payload is null ? null : Decode<CiArtifact>(payload);
    }

    /// <summary>
    /// Idempotent insert keyed by ImportId. A retry that matches the stored artifact on every
    /// compared field returns the stored copy, not the argument; any difference throws
    /// IdempotencyConflict. Fields outside the comparison, such as ExpiresUtc and Bytes, may differ
    /// without error.
    /// </summary>
    internal CiArtifact Stage(CiArtifact artifact)
    {
        using var connection = connections();
        connection.Open();
        using var transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        var existing = connection.QuerySingleOrDefault<string>(
            "SELECT [Payload] FROM [CiArtifacts] WHERE [ID]=@Id",
            new { Id = artifact.ImportId }, transaction);
        if (existing is not null)
        {
            var value = Decode<CiArtifact>(existing);
            if (value.ProjectId != artifact.ProjectId ||
                value.TestRunId != artifact.TestRunId ||
                value.UserId != artifact.UserId ||
                value.IdentityHash != artifact.IdentityHash ||
                value.ConnectionId != artifact.ConnectionId ||
                value.ConnectionRevision != artifact.ConnectionRevision ||
                value.BuildNumber != artifact.BuildNumber ||
                value.Hash != artifact.Hash)
            {
                throw new CiIntegrationException("IdempotencyConflict");
            }

            transaction.Commit();
            return value;
        }

        connection.Execute("""
            INSERT INTO [CiArtifacts] ([ID],[ExpiresUtc],[Payload])
            VALUES (@Id,@ExpiresUtc,@Payload)
            """, new
            {
                Id = artifact.ImportId,
                artifact.ExpiresUtc,
                Payload = SqlCeNTextParameter.Create(Encode(artifact))
            }, transaction);
        transaction.Commit();
        return artifact;
    }

    /// <summary>
    /// Looks up by the plain PreviewToken column, without decrypting other rows.
    /// </summary>
    internal CiArtifact? ArtifactByToken(string token)
    {
        using var connection = connections();
        var payload = connection.QuerySingleOrDefault<string>(
            "SELECT [Payload] FROM [CiArtifacts] WHERE [PreviewToken]=@Token", new { Token = token });
        return payload is null ? null : Decode<CiArtifact>(payload);
    }

    /// <summary>
    /// Compare-and-swap on one artifact. The stored copy must still match before in hash, preview
    /// token, receipt and byte length, or Conflict is thrown. QuerySingle throws if the row is
    /// missing. The read uses before.ImportId and the write uses after.ImportId, as in the
    /// with-copy RemoveExpiredArtifacts passes.
    /// </summary>
    internal void UpdateArtifact(CiArtifact before, CiArtifact after)
    {
        using var connection = connections();
        connection.Open();
        using var transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        var current = connection.QuerySingle<string>(
            "SELECT [Payload] FROM [CiArtifacts] WHERE [ID]=@Id", new { Id = before.ImportId }, transaction);
        var decoded = Decode<CiArtifact>(current);
        if (decoded.Hash != before.Hash ||
            decoded.PreviewToken != before.PreviewToken ||
            decoded.ReceiptJson != before.ReceiptJson ||
            decoded.Bytes.Length != before.Bytes.Length)
        {
            throw new CiIntegrationException("Conflict");
        }

        // The PreviewToken and ExpiresUtc columns are rewritten with the payload, so lookups by
        // token and the expiry sweep see the new values.
        connection.Execute("""
            UPDATE [CiArtifacts]
               SET [PreviewToken]=@PreviewToken,[ExpiresUtc]=@ExpiresUtc,[Payload]=@Payload
             WHERE [ID]=@Id
            """, new
            {
                Id = after.ImportId,
                after.PreviewToken,
                after.ExpiresUtc,
                Payload = SqlCeNTextParameter.Create(Encode(after))
            },
            transaction);
        transaction.Commit();
    }

    internal CiOperation? Operation(Guid id)
    {
        using var connection = connections();
        var payload = connection.QuerySingleOrDefault<string>(
            "SELECT [Payload] FROM [CiOperations] WHERE [ID]=@Id", new { Id = id });
        return payload is null ? null : Decode<CiOperation>(payload);
    }

    /// <summary>
    /// Reserves an operation ID. If the ID already holds the same request hash, project, user and
    /// identity, it returns the stored operation with Created false. A different request under that
    /// ID throws IdempotencyConflict. Otherwise it inserts the operation with Created true.
    /// </summary>
    internal (CiOperation Operation, bool Created) Reserve(CiOperation operation)
    {
        using var connection = connections();
        connection.Open();
        using var transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        var existing = connection.QuerySingleOrDefault<string>(
            "SELECT [Payload] FROM [CiOperations] WHERE [ID]=@Id",
            new { Id = operation.Id }, transaction);
        if (existing is not null)
        {
            var value = Decode<CiOperation>(existing);
            if (value.RequestHash != operation.RequestHash ||
                value.ProjectId != operation.ProjectId ||
                value.UserId != operation.UserId ||
                value.IdentityHash != operation.IdentityHash)
            {
                throw new CiIntegrationException("IdempotencyConflict");
            }

            transaction.Commit();
            return (value, false);
        }

        // State is stored as the enum name, which Transition matches against.
        connection.Execute("""
            INSERT INTO [CiOperations] ([ID],[State],[Payload])
            VALUES (@Id,@State,@Payload)
            """, new
            {
                Id = operation.Id,
                State = operation.State.ToString(),
                Payload = SqlCeNTextParameter.Create(Encode(operation))
            },
            transaction);
        transaction.Commit();
        return (operation, true);
    }

    /// <summary>
    /// Moves an operation from before to after only if the stored operation compares equal to
    /// before under CiOperation's != operator. Any mismatch throws Conflict and nothing is written.
    /// </summary>
    internal CiOperation Transition(CiOperation before, CiOperation after)
    {
        using var connection = connections();
        connection.Open();
        using var transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        var current = connection.QuerySingle<string>(
            "SELECT [Payload] FROM [CiOperations] WHERE [ID]=@Id", new { Id = before.Id }, transaction);
        var decoded = Decode<CiOperation>(current);
        if (decoded != before)
        {
            throw new CiIntegrationException("Conflict");
        }

        // The State guard is a second check in SQL. For example, Queued to Running updates only a
        // row whose State column still reads Queued.
        var changed = connection.Execute("""
            UPDATE [CiOperations]
               SET [State]=@State,[Payload]=@Payload
             WHERE [ID]=@Id AND [State]=@Expected
            """, new
            {
                Id = before.Id,
                State = after.State.ToString(),
                Expected = before.State.ToString(),
                Payload = SqlCeNTextParameter.Create(Encode(after))
            },
            transaction);
        if (changed != 1)
        {
            throw new CiIntegrationException("Conflict");
        }

        transaction.Commit();
        return after;
    }

    /// <summary>
    /// Dapper target for the Revision and Payload columns of CiConnections.
    /// </summary>
    private sealed class Document
    {
        public long Revision { get; set; }
        public string Payload { get; set; } = "";
    }
}
