/*
 * Serializes an import preview to JSON and seals it in an ASP.NET Core data-protection token. It
 * reads the preview back only when the token's project and user match the caller's.
 */
using Microsoft.AspNetCore.DataProtection;
using System.Text.Json;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Standards;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record StandardImportProtectedPreview(
    string ProjectId,
    int UserId,
    DateTime ExpiresUtc,
    StandardsDraft Draft,
    string Fingerprint);

public static class StandardImportPreviewProtection
{
    /// <summary>
    /// Protectors built with a different purpose cannot unprotect these tokens, so changing this
    /// string makes every issued token unreadable.
    /// </summary>
    private const string Purpose = "SybeNix.ProjectStandards.v1";

    public static string Protect(
        IDataProtectionProvider provider,
        StandardImportProtectedPreview preview)
    {
        return provider.CreateProtector(Purpose).Protect(
            JsonSerializer.Serialize(preview));
    }

    public static StandardImportProtectedPreview? Read(
        IDataProtectionProvider provider,
        string token,
        string projectId,
        int userId)
    {
        var preview = JsonSerializer.Deserialize<StandardImportProtectedPreview>(
            provider.CreateProtector(Purpose).Unprotect(token));
        // A null deserialization fails the null-conditional comparison, so it yields null, the
        // same as a project or user mismatch.
        return preview?.ProjectId == projectId && preview.UserId == userId
            ? preview
            : null;
    }
}
