/*
 * Reads CI integration texts from the embedded CiIntegrationRes resources under the current UI
 * culture; a key with no entry yields the Rejected text instead.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class CiIntegrationLocalization
{
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.CiIntegrationRes",
        typeof(CiIntegrationLocalization).Assembly);

    public static string Get(string key) => Resources.GetString(
        key, CultureInfo.CurrentUICulture)
        ?? Resources.GetString("Rejected", CultureInfo.CurrentUICulture)!;
}
