/*
 * Reads texts for the current UI culture from resources named after this class's full type name. A
 * missing key throws InvalidOperationException carrying the key.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

internal static class RetestTrackerNoteText
{
    private static readonly ResourceManager Resources = new(typeof(RetestTrackerNoteText));

    internal static string Get(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture)
        ?? throw new InvalidOperationException(key);
}
