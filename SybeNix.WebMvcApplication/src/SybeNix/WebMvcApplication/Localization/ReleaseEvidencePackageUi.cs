/*
 * Reads release-evidence-package labels from the ReleaseEvidencePackageUi resources in the current
 * UI culture; an absent key yields the "Unavailable" entry rather than an exception.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ReleaseEvidencePackageUi
{
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.ReleaseEvidencePackageUi",
        typeof(ReleaseEvidencePackageUi).Assembly);

    public static string Get(string key)
    {
        return Resources.GetString(key, CultureInfo.CurrentUICulture)
               ?? Resources.GetString("Unavailable", CultureInfo.CurrentUICulture)!;
    }
}
