/*
 * Packs a finding-conversion preview, together with its project, user and expiry, into a Data
 * Protection token and reads it back. Read returns the preview only when the token names the same
 * project and user.
 */
using System;
using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExploratoryTesting;

public sealed record FindingConversionProtectedPreview(string ProjectId, int UserId, DateTime ExpiresUtc, ExploratoryFindingConversionPreview Preview);

public static class FindingConversionPreviewProtection
{
    public static string Protect(IDataProtectionProvider provider, string projectId, int userId, ExploratoryFindingConversionPreview preview, DateTime expiresUtc)
    {
        IDataProtector protector = provider.CreateProtector(Purpose);
        FindingConversionProtectedPreview value = new(projectId, userId, expiresUtc, preview);
        return protector.Protect(JsonSerializer.Serialize(value));
    }

    public static FindingConversionProtectedPreview Read(IDataProtectionProvider provider, string token, string projectId, int userId)
    {
        IDataProtector protector = provider.CreateProtector(Purpose);
        // If the token cannot be unprotected, Unprotect throws rather than returning null.
        FindingConversionProtectedPreview value = JsonSerializer.Deserialize<FindingConversionProtectedPreview>(protector.Unprotect(token));
        // A null result or a project or user mismatch yields null. ExpiresUtc is returned without
        // being checked here.
        return value?.ProjectId == projectId && value.UserId == userId ? value : null;
    }

    /// <summary>
    /// Protect and Read must use the same purpose string, because tokens protected under a
    /// different purpose fail to unprotect.
    /// </summary>
    private const string Purpose = "SybeNix.ExploratoryFindingConversion.v1";
}
