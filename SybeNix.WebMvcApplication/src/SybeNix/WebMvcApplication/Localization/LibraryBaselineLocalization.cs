/*
 * Returns localized LibraryBaselineRes strings by key for the current UI culture.
 */
using System.Resources;
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization
{
    public static class LibraryBaselineLocalization
    {
        private static readonly ResourceManager Resources = new ResourceManager(
            "SybeNix.WebMvcApplication.Localization.LibraryBaselineRes",
            typeof(LibraryBaselineLocalization).Assembly);

        public static string Get(string key)
        {
            // An unknown key gives null from GetString, so the Unknown entry's text is returned,
            // or null if that entry is missing as well.
            return Resources.GetString(key, CultureInfo.CurrentUICulture)
                   ?? Resources.GetString("Unknown", CultureInfo.CurrentUICulture);
        }
    }
}
