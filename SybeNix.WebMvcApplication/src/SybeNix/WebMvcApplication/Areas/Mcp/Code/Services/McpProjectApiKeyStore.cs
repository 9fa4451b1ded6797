/*
 * Keeps each user's MCP API key records as one JSON array in a single dynamic setting of that
 * user, and lists, creates, revokes, soft-deletes and validates those keys. Every operation first
 * reads the whole array with LoadRecords. Create, Revoke, Delete and a successful Validate change
 * records in memory and then write the full list back with SaveRecords, which also flushes the
 * settings. Validate takes no user: it scans the project's active users for a stored hash that
 * matches the presented secret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Manages per-project HTTP MCP API keys on the current user's settings object.
/// </summary>
public sealed class McpProjectApiKeyStore
{
    /// <summary>
    /// Name of the dynamic user setting that holds the serialized key array; LoadRecords and
    /// SaveRecords both read and write it.
    /// </summary>
    public const string SettingsKey = "McpApiKeysJson";
    private const int MaxKeysPerUser = 20;

    /// <summary>
    /// Hides soft-deleted records but keeps revoked and expired ones, so the list can show their
    /// state; newest keys come first.
    /// </summary>
    public IReadOnlyList<McpApiKeyPublicInfo> List(User user)
    {
        return LoadRecords(user)
            .Where(r => r.DeletedAtUtc == null)
            .Select(r => McpApiKeyRecordMapper.ToPublicInfo(r))
            .OrderByDescending(r => r.CreatedAtUtc)
            .ToArray();
    }

    public McpCreatedApiKey Create(User user, string? label, DateTime? expiresAtUtc, IEnumerable<string>? allowedWriteCapabilities = null)
    {
        var records = LoadRecords(user);
        // Only records the mapper treats as active right now count toward the limit, so deleted or
        // inactive keys leave room for new ones.
        var activeCount = records.Count(r => McpApiKeyRecordMapper.IsActive(r, DateTime.UtcNow));

        if (activeCount >= MaxKeysPerUser)
        {
            throw new McpApiKeyLimitException(
                $"A user can have at most {MaxKeysPerUser} active MCP API keys.");
        }

        // The plain secret comes back through the out parameter and is handed to the caller
        // together with the public info.
        var record = McpApiKeyRecordMapper.CreateRecord(
            label,
            expiresAtUtc,
            out var secret,
            isGlobalAdminKey: false,
            allowedWriteCapabilities,
            isGlobalContextAutoAttachEnabled: false);
        records.Add(record);
        SaveRecords(user, records);

        return new McpCreatedApiKey
        {
            Info = McpApiKeyRecordMapper.ToPublicInfo(record),
            Secret = secret
        };
    }

    /// <summary>
    /// Ids match case-insensitively, and soft-deleted records cannot be revoked, which then yields
    /// false.
    /// </summary>
    public bool Revoke(User user, string keyId)
    {
        var records = LoadRecords(user);
        var record = records.FirstOrDefault(r =>
            r.Id.Equals(keyId, StringComparison.OrdinalIgnoreCase) &&
            r.DeletedAtUtc == null);

        if (record == null)
            return false;

        // The null-coalescing assignment keeps the time of the first revocation when a key is
        // revoked again.
        record.RevokedAtUtc ??= DateTime.UtcNow;
        SaveRecords(user, records);
        return true;
    }

    public bool Delete(User user, string keyId)
    {
        var records = LoadRecords(user);
        var record = records.FirstOrDefault(r =>
            r.Id.Equals(keyId, StringComparison.OrdinalIgnoreCase) &&
            r.DeletedAtUtc == null);

        if (record == null)
            return false;

        // Soft delete: the record stays in the stored array, but List, Revoke and Delete no longer
        // find it.
        record.DeletedAtUtc = DateTime.UtcNow;
        SaveRecords(user, records);
        return true;
    }

    public McpApiKeyValidationResult Validate(Project project, string? secret)
    {
        if (string.IsNullOrWhiteSpace(secret))
        {
            return new McpApiKeyValidationResult
            {
                IsValid = false,
                FailureMessage = "Missing MCP API key."
            };
        }

        var now = DateTime.UtcNow;

        // Every active user of the project is scanned, so one call can read the settings of many
        // users.
        foreach (var user in project.UserManager
                     .GetAllUsers(Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.ResultSetUsing)
                     .Where(u => u is { IsActive: true }))
        {
            if (User.IsNullOrEmpty(user))
                continue;

            var records = LoadRecords(user);
            foreach( var record in records )
            {
                if( !McpApiKeyRecordMapper.IsActive( record, now ) )
                    continue;

                if( !McpApiKeySecretHelper.VerifySecret( secret, record.SecretHash ) )
                    continue;

                // The offboarding check runs only after a secret matches, so it is done only for
                // the user who owns the matching key.
                if( SybeNix.Runtime.Code.BusinessLogic.UserManagement.ProjectScimOffboarding.IsOffboarded(
                        project,
                        user.ID ) )
                {
                    // Leaves only this user's inner loop, so an offboarded owner's key is not
                    // accepted and the scan continues with the next user.
                    break;
                }

                // Usage statistics are written on every successful validation, so each accepted
                // call saves that user's whole array.
                record.LastUsedAtUtc = now;
                record.UseCount++;
                SaveRecords( user, records );

                return new McpApiKeyValidationResult
                {
                    IsValid = true,
                    Record = record,
                    User = user
                };
            }
        }

        return new McpApiKeyValidationResult
        {
            IsValid = false,
            FailureMessage = "Invalid MCP API key for the selected project."
        };
    }

    internal static List<McpApiKeyRecord> LoadRecords(User user)
    {
        // A missing, non-string or blank setting yields an empty list, and so does malformed JSON
        // in the catch below.
        if( user.DynamicSettings[SettingsKey] is not string json || string.IsNullOrWhiteSpace( json ) )
            return new List<McpApiKeyRecord>();

        try
        {
            return JsonConvert.DeserializeObject<List<McpApiKeyRecord>>( json ) ?? new List<McpApiKeyRecord>();
        }
        catch( JsonException )
        {
            return new List<McpApiKeyRecord>();
        }
    }

    /// <summary>
    /// Replaces the stored array with the whole in-memory list, so callers must pass every record
    /// they loaded, not only the changed one.
    /// </summary>
    internal static void SaveRecords( User user, List<McpApiKeyRecord> records )
    {
        user.DynamicSettings[SettingsKey] = JsonConvert.SerializeObject( records );
        user.DynamicSettings.Flush();
    }
}
