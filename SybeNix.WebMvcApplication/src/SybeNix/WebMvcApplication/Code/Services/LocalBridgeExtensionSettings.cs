/*
 * Settings with an Enabled flag, true by default, and a public base URL.
 */
namespace SybeNix.WebMvcApplication.Code.Services;

public sealed class LocalBridgeExtensionSettings
{
    public bool Enabled { get; set; } = true;
    public string PublicBaseUrl { get; set; }
}
