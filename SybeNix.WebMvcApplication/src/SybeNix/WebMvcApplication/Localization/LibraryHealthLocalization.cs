/*
 * Returns the current UI culture's string for a key, or the Unknown resource when none exists.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

public static class LibraryHealthLocalization
{
    public static string Get(string key)
    {
        return LibraryHealthResources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? LibraryHealthResources.Unknown;
    }
}
