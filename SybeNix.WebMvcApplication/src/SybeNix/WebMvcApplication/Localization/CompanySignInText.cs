/*
 * Reads company sign-in strings from embedded resources in the caller's current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class CompanySignInText
{
    private static readonly ResourceManager Resources = new("SybeNix.WebMvcApplication.Localization.CompanySignInRes", typeof(CompanySignInText).Assembly);

    public static string Get(string key)
    {
        // A missing key yields the key itself instead of null.
        return Resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
    }
}
