/*
 * Reads change-impact texts from ChangeImpactRes, falling back to its Unknown entry.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ChangeImpactLocalization
{
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.ChangeImpactRes",
        typeof(ChangeImpactLocalization).Assembly);

    /// <summary>
    /// Hyphens become underscores, so "not-in-baseline" resolves to the not_in_baseline entry.
    /// </summary>
    public static string Get(string key) => Resources.GetString(
        key.Replace('-', '_'), CultureInfo.CurrentUICulture)
        ?? Resources.GetString("Unknown", CultureInfo.CurrentUICulture)!;
}
