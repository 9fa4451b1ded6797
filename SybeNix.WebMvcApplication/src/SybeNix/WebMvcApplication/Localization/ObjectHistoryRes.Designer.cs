using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ObjectHistoryRes
{
    private static readonly ResourceManager Resources =
        new("SybeNix.WebMvcApplication.Localization.ObjectHistoryResources", typeof(ObjectHistoryRes).Assembly);

    public static string Get(string key) => Resources.GetString(key, CultureInfo.CurrentUICulture)
                                            ?? throw new MissingManifestResourceException(key);
}
