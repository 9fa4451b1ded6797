/*
 * Looks up TestStabilityRes text for the current UI culture and throws
 * MissingManifestResourceException naming any absent key.
 */
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class TestStabilityLocalization
{
    public static string Get(string key) =>
        TestStabilityRes.ResourceManager.GetString(
            key,
            System.Globalization.CultureInfo.CurrentUICulture)
        ?? throw new MissingManifestResourceException(key);
}
