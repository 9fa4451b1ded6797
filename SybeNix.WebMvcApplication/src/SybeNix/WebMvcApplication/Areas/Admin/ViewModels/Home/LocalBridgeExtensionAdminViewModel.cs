/*
 * Carries the status and download details of a local bridge browser extension for an admin page:
 * readiness, a status message, identifiers, version, a CRX SHA-256 hash, several URLs and the
 * Chrome and Edge settings text. Every property but IsReady is an init-only string that defaults
 * to empty rather than null.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class LocalBridgeExtensionAdminViewModel
{
    public bool IsReady { get; init; }

    public string StatusMessage { get; init; } = string.Empty;

    public string ConfiguredPublicBaseUrl { get; init; } = string.Empty;

    public string ExtensionId { get; init; } = string.Empty;

    public string Version { get; init; } = string.Empty;

    public string CrxSha256 { get; init; } = string.Empty;

    public string UpdateManifestUrl { get; init; } = string.Empty;

    public string CrxUrl { get; init; } = string.Empty;

    public string ChecksumsUrl { get; init; } = string.Empty;

    public string MetadataUrl { get; init; } = string.Empty;

    public string ReadmeUrl { get; init; } = string.Empty;

    public string ChromeExtensionSettings { get; init; } = string.Empty;

    public string EdgeExtensionSettings { get; init; } = string.Empty;

    public string ForceInstallValue { get; init; } = string.Empty;
}
