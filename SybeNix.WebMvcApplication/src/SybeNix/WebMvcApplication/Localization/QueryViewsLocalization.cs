/*
 * Reads query-view texts from the QueryViewsRes resources in the current UI culture; a missing key
 * throws MissingManifestResourceException carrying that key.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class QueryViewsLocalization
{
    private static readonly ResourceManager Text = new("SybeNix.WebMvcApplication.Localization.QueryViewsRes", typeof(QueryViewsLocalization).Assembly);

    public static string Get(string key)
    {
        return Text.GetString(key, CultureInfo.CurrentUICulture)
               ?? throw new MissingManifestResourceException(key);
    }
}
