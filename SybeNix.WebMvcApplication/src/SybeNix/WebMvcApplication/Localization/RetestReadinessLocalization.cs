/*
 * Reads RetestReadinessRes texts for the current UI culture. An unknown key throws
 * MissingManifestResourceException with the key as its message and never falls back to another
 * text.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class RetestReadinessLocalization
{
    private static readonly ResourceManager Text = new(
        "SybeNix.WebMvcApplication.Localization.RetestReadinessRes",
        typeof(RetestReadinessLocalization).Assembly);

    public static string Get(string key) =>
        Text.GetString(key, CultureInfo.CurrentUICulture)
        ?? throw new MissingManifestResourceException(key);
}
