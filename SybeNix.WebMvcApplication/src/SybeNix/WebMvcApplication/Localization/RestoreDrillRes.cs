/*
 * Reads restore-drill texts from the RestoreDrillRes resources in the current UI culture,
 * substituting the "Unknown" entry for any key that has no text.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>Restore drill texts follow the operator interface culture.</summary>
public static class RestoreDrillRes
{
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.RestoreDrillRes",
        typeof(RestoreDrillRes).Assembly);

    public static string Text(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture) ??
        Resources.GetString("Unknown", CultureInfo.CurrentUICulture)!;
}
