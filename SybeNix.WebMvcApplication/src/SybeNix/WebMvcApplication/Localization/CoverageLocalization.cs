/*
 * Reads coverage strings from embedded resources in the current UI culture, and fails loudly when
 * one is absent.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class CoverageLocalization
{
    private static readonly ResourceManager Resources = new("SybeNix.WebMvcApplication.Localization.CoverageResources", typeof(CoverageLocalization).Assembly);

    public static string Get(string key)
    {
        // A key with no resource throws MissingManifestResourceException naming that key.
        return Resources.GetString(key, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException(key);
    }
}
