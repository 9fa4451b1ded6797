using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Resolves localised strings from a dedicated resource manager bound to
/// <see cref="LibraryMaintenanceResources"/>.
/// </summary>
public static class LibraryMaintenanceLocalization
{
    /// <summary>
    /// Returns the localised string for <paramref name="key"/> in the current UI
    /// culture; an unknown key yields the invariant "Invalid" entry instead.
    /// </summary>
    public static string Get(string key)
    {
        // ResourceManager returns null for a key missing from every culture in the fallback chain,
        // so a mistyped or unknown key shows the "Invalid" entry rather than a blank label. If
        // "Invalid" is itself missing, this still returns null.
        return Resources.GetString(key, CultureInfo.CurrentUICulture)
               ?? Resources.GetString("Invalid", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The resource manager for the maintenance resource.
    /// </summary>
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.LibraryMaintenanceResources",
        typeof(LibraryMaintenanceLocalization).Assembly);
}
