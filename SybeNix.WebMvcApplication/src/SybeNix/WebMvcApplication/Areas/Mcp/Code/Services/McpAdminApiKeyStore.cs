/*
 * Keeps the global set of MCP API keys as one JSON array in a single row of the SQLite [Values]
 * table, and lists, creates, revokes, deletes and validates keys over it. Reads go through
 * LoadRecords, which drops soft-deleted entries. Every write goes through ChangeRecords: it
 * reloads the array inside a transaction, applies a callback, and rewrites the whole row only if
 * the callback returns true. Validate matches a secret against a plain read, repeats the check in
 * a write transaction to record usage, and otherwise falls back to a separately configured key.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Client.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed class McpAdminApiKeyStore
{
    public const string SettingsKey = "McpAdminApiKeysJson";
    /// <summary>
    /// Counts only active keys, so revoked, expired or deleted entries never block a new one.
    /// </summary>
    private const int MaxAdminKeys = 10;
    private readonly Func<SqliteConnection> _connectionFactory;

    public McpAdminApiKeyStore()
        : this(AdminDatabaseStorageHelper.GetConnection)
    { }

    /// <summary>
    /// Every method disposes the connection it gets, so each call to the factory must yield a new
    /// connection.
    /// </summary>
    internal McpAdminApiKeyStore(Func<SqliteConnection> connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    public IReadOnlyList<McpApiKeyPublicInfo> List()
    {
        using var db = _connectionFactory();
        // The list is sorted newest first, and administrative capabilities are kept when each
        // key's write list is normalized.
        return LoadRecords(db)
            .Select(r => McpApiKeyRecordMapper.ToPublicInfo(r, allowAdministrativeCapabilities: true))
            .OrderByDescending(r => r.CreatedAtUtc)
            .ToArray();
    }

    public McpCreatedApiKey Create(
        string? label,
        DateTime? expiresAtUtc,
        bool allowProjectAccess,
        IEnumerable<string>? allowedWriteCapabilities = null)
    {
        // The secret is made before the limit check, so a rejected call just discards it; only its
        // hash and display prefix are stored.
        var record = McpApiKeyRecordMapper.CreateRecord(
            label,
            expiresAtUtc,
            out var secret,
            allowProjectAccess,
            allowedWriteCapabilities,
            allowAdministrativeCapabilities: true);
        ChangeRecords(records =>
        {
            // This runs inside the write transaction, so the count reflects stored state at write
            // time. With 10 active keys, the 11th call throws before Commit and nothing is
            // written.
            if (records.Count(r => McpApiKeyRecordMapper.IsActive(r, DateTime.UtcNow)) >= MaxAdminKeys)
            {
                throw new McpApiKeyLimitException(
                    $"The global MCP configuration can have at most {MaxAdminKeys} active API keys.");
            }

            records.Add(record);
            return true;
        });
        return new McpCreatedApiKey
        {
            Info = McpApiKeyRecordMapper.ToPublicInfo(record, allowAdministrativeCapabilities: true),
            Secret = secret
        };
    }

    public bool Revoke(string? keyId)
    {
        return ChangeRecords(records =>
        {
            // A null or unknown id matches nothing and returns false without writing.
            var record = records.Find(r => r.Id.Equals(keyId, StringComparison.OrdinalIgnoreCase));
            if (record is null)
            {
                return false;
            }

            // An already revoked key keeps its first revocation time, but the call still returns
            // true and rewrites the row.
            record.RevokedAtUtc ??= DateTime.UtcNow;
            return true;
        });
    }

    public bool Delete(string? keyId)
    {
        return ChangeRecords(records =>
            records.RemoveAll(r => r.Id.Equals(keyId, StringComparison.OrdinalIgnoreCase)) > 0);
    }

    public McpApiKeyValidationResult Validate(string? secret)
    {
        if (string.IsNullOrWhiteSpace(secret))
        {
            return new McpApiKeyValidationResult { IsValid = false, FailureMessage = "Missing MCP API key." };
        }

        using var db = _connectionFactory();
        var now = DateTime.UtcNow;
        // This first pass reads without a transaction to find a matching active key.
        var candidate = LoadRecords(db).Find(r => McpApiKeyRecordMapper.IsActive(r, now)
            && McpApiKeySecretHelper.VerifySecret(secret, r.SecretHash));
        if (candidate is not null)
        {
            McpApiKeyRecord? used = null;
            ChangeRecords(records =>
            {
                // The key is checked again inside the transaction because it may have been
                // revoked, deleted or expired since the first read. In that case no usage is
                // recorded and validation falls through to the legacy check.
                var updated = records.Find(r => r.Id == candidate.Id);
                var updateNow = DateTime.UtcNow;
                if (updated is null
                    || !McpApiKeyRecordMapper.IsActive(updated, updateNow)
                    || !McpApiKeySecretHelper.VerifySecret(secret, updated.SecretHash))
                {
                    return false;
                }

                updated.LastUsedAtUtc = updateNow;
                updated.UseCount++;
                used = updated;
                return true;
            });
            if (used is not null)
            {
                return new McpApiKeyValidationResult
                {
                    IsValid = true,
                    Record = used
                };
            }
        }

        // Reached only when no stored key matched; success is reported with IsLegacyAdminKey and
        // no Record.
        var legacy = ApiKeyHelper.ApiKey;
        if (!string.IsNullOrWhiteSpace(legacy) && ApiKeySecretComparer.Matches(legacy, secret))
        {
            return new McpApiKeyValidationResult
            {
                IsValid = true,
                IsLegacyAdminKey = true
            };
        }

        return new McpApiKeyValidationResult
        {
            IsValid = false,
            FailureMessage = "Invalid global MCP API key."
        };
    }

    private static List<McpApiKeyRecord> LoadRecords(SqliteConnection db, SqliteTransaction? transaction = null)
    {
        var json = db.ExecuteScalar<string>(
            "SELECT [Value] FROM [Values] WHERE Name = @SettingsKey",
            new { SettingsKey },
            transaction);
        if (string.IsNullOrWhiteSpace(json))
        {
            return new List<McpApiKeyRecord>();
        }

        var records = JsonConvert.DeserializeObject<List<McpApiKeyRecord>>(json)
            ?? throw new JsonSerializationException("Invalid global MCP key registry.");
        // Soft-deleted entries are dropped here, so the next write through ChangeRecords removes
        // them from storage as well.
        records.RemoveAll(static record => record.DeletedAtUtc.HasValue);
        return records;
    }

    private bool ChangeRecords(Func<List<McpApiKeyRecord>, bool> change)
    {
        using var db = _connectionFactory();
        db.Open();
        using var transaction = db.BeginTransaction();
        var records = LoadRecords(db, transaction);
        // When the callback returns false, the transaction is never committed, so disposal rolls
        // it back and the row stays as it was.
        if (!change(records))
        {
            return false;
        }

        // Deleting and then inserting replaces the row without assuming it already exists.
        db.Execute(
            "DELETE FROM [Values] WHERE Name = @SettingsKey",
            new { SettingsKey },
            transaction);

        if (records.Count > 0)
        {
            db.Execute(
                "INSERT INTO [Values] (Name, [Value]) VALUES (@SettingsKey, @Json)",
                new { SettingsKey, Json = JsonConvert.SerializeObject(records) },
                transaction);
        }

        transaction.Commit();
        return true;
    }
}

public sealed class McpApiKeyLimitException : InvalidOperationException
{
    public McpApiKeyLimitException(string message) : base(message) { }
}
