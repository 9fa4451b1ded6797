/*
 * Reads automation draft texts from the embedded AutomationDraftRes resources.
 */
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class AutomationDraftLocalization
{
    private static readonly ResourceManager Text = new(
        "SybeNix.WebMvcApplication.Localization.AutomationDraftRes",
        typeof(AutomationDraftLocalization).Assembly);

    /// <summary>
    /// Uses CurrentUICulture with parent-culture fallback. A key absent everywhere throws
    /// MissingManifestResourceException naming the key, rather than returning null.
    /// </summary>
    public static string Get(string key) =>
        Text.GetString(key, System.Globalization.CultureInfo.CurrentUICulture)
        ?? throw new MissingManifestResourceException(key);
}
