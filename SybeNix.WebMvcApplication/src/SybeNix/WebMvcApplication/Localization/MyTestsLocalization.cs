/*
 * Looks up strings in the MyTestsRes resources for the current UI culture, and throws
 * MissingManifestResourceException naming the key when no entry exists.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class MyTestsLocalization
{
    private static readonly ResourceManager Resources = new("SybeNix.WebMvcApplication.Localization.MyTestsRes",
        typeof(MyTestsLocalization).Assembly);

    public static string Get(string key) => Resources.GetString(key, CultureInfo.CurrentUICulture)
                                            ?? throw new MissingManifestResourceException(key);
}
