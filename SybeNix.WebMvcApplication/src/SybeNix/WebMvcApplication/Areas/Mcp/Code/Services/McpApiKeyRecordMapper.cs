/*
 * Converts stored MCP key records to their public view, decides whether a key is usable at a given
 * moment, and builds new records with a fresh secret. The admin store relies on IsActive for its
 * limit and validation checks and on CreateRecord for new keys.
 */
using System;
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public static class McpApiKeyRecordMapper
{
    public static McpApiKeyPublicInfo ToPublicInfo(
        McpApiKeyRecord record,
        DateTime? nowUtc = null,
        bool allowAdministrativeCapabilities = false)
    {
        // Callers that omit nowUtc, as the admin store does, get the current time for the IsActive
        // flag.
        var now = nowUtc ?? DateTime.UtcNow;
        return new McpApiKeyPublicInfo
        {
            Id = record.Id,
            Label = record.Label,
            SecretPrefix = record.SecretPrefix,
            CreatedAtUtc = record.CreatedAtUtc,
            ExpiresAtUtc = record.ExpiresAtUtc,
            RevokedAtUtc = record.RevokedAtUtc,
            LastUsedAtUtc = record.LastUsedAtUtc,
            UseCount = record.UseCount,
            IsActive = IsActive(record, now),
            AllowProjectAccess = record.AllowProjectAccess,
            AllowedWriteCapabilities = McpWriteCapabilityPolicy.Normalize(
                record.AllowedWriteCapabilities,
                allowAdministrativeCapabilities)
        };
    }

    public static bool IsActive(McpApiKeyRecord record, DateTime nowUtc)
    {
        if (record.DeletedAtUtc.HasValue)
        {
            return false;
        }

        if (record.RevokedAtUtc.HasValue)
        {
            return false;
        }

        // Expiry is exclusive: a key expiring at 12:00 is already inactive when checked at exactly
        // 12:00.
        if (record.ExpiresAtUtc.HasValue && record.ExpiresAtUtc.Value <= nowUtc)
        {
            return false;
        }

        return true;
    }

    public static McpApiKeyRecord CreateRecord(
        string? label,
        DateTime? expiresAtUtc,
        out string secret,
        bool allowProjectAccess = false,
        IEnumerable<string>? allowedWriteCapabilities = null,
        bool allowAdministrativeCapabilities = false)
    {
        // The plain secret leaves only through the out parameter; the record keeps its hash and a
        // short display prefix.
        secret = McpApiKeySecretHelper.GenerateSecret();
        // The Id is a GUID in "N" format, 32 hex digits without hyphens, and the expiry is
        // converted to UTC before storing.
        return new McpApiKeyRecord
        {
            Id = Guid.NewGuid().ToString("N"),
            Label = McpApiKeySecretHelper.NormalizeLabel(label),
            SecretHash = McpApiKeySecretHelper.HashSecret(secret),
            SecretPrefix = McpApiKeySecretHelper.GetDisplayPrefix(secret),
            CreatedAtUtc = DateTime.UtcNow,
            ExpiresAtUtc = McpApiKeySecretHelper.NormalizeUtc(expiresAtUtc),
            AllowProjectAccess = allowProjectAccess,
            AllowedWriteCapabilities = McpWriteCapabilityPolicy.Normalize(
                allowedWriteCapabilities,
                allowAdministrativeCapabilities)
        };
    }
}
