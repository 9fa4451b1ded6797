/*
 * Generates random link tokens for status report definitions and seals JSON-serialized values with
 * ASP.NET Core Data Protection. Each payload is scoped by project id and use string, so Read only
 * opens data protected with that same pair.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;

namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

internal sealed record StatusReportDefinition(
    int CreatorId, Guid CreatorUniqueId, string CreatorName,
    string TargetKind, string TargetId, Guid LinkId, string Token,
    string Culture, StatusReportInput Input) {

    /// <summary>
    /// Draws 32 random bytes and hex-encodes them, giving a 64-character lowercase token.
    /// </summary>
    internal static string CreateToken() =>
        Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
}

internal sealed class StatusReportProtection(IDataProtectionProvider dataProtection) {

    private IDataProtectionProvider dataProtectionProvider = dataProtection;

    internal string Protect<T>(Guid projectId, string use, T value) =>
        Protector(projectId, use).Protect(JsonSerializer.Serialize(value));

    /// <summary>
    /// A payload that deserializes to null becomes an InvalidOperationException rather than a null
    /// result.
    /// </summary>
    internal T Read<T>(Guid projectId, string use, string value) =>
        JsonSerializer.Deserialize<T>(
            Protector(projectId, use).Unprotect(value)) ??
        throw new InvalidOperationException("Invalid status report data.");

    private IDataProtector Protector(Guid projectId, string use) =>
        dataProtectionProvider.CreateProtector(
            "Garravio.StatusReports.v1", projectId.ToString("D"), use);
}
