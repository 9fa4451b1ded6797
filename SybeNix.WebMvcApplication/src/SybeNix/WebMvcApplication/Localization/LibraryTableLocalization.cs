/*
 * Resolves strings from the LibraryTableRes resource for the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class LibraryTableLocalization
{
    private static readonly ResourceManager Text = new(
        "SybeNix.WebMvcApplication.Localization.LibraryTableRes",
        typeof(LibraryTableLocalization).Assembly);

    public static string Get(string key)
    {
        // A missing key throws with the key as its message, instead of yielding null or a fallback
        // string.
        return Text.GetString(key, CultureInfo.CurrentUICulture)
               ?? throw new MissingManifestResourceException(key);
    }
}
