/*
 * Returns the resource string for a key in the current UI culture, or the key itself when no entry
 * exists.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

public static class LocalFactorText
{
    public static string Get(string key) => LocalFactorRes.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
}
