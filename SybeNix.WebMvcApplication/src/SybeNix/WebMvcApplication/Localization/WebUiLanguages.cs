/*
 * Returns the active cultures that have WebResources texts, with English always allowed, and falls
 * back to English alone.
 */
using System.Linq;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

internal static class WebUiLanguages
{
    internal static System.Globalization.CultureInfo[] Installed(RuntimeWebMain.BusinessLogic.Internationalization.LanguageHelper languages)
    {
        var allLanguages = languages.GetAllActiveCultures();
        var resources = new ResourceManager(typeof(WebResources));
        // Because tryParents is false, only a resource set for the exact culture counts, so
        // "de-CH" is dropped when only "de" has one.
        var supported = allLanguages.Where(culture => culture.Name == "en" || resources.GetResourceSet(culture, true, false) != null).ToArray();
        if (supported.Length > 0)
        {
            return supported;
        }

        // Ensures the result is never empty, even when no active language qualifies.
        return [System.Globalization.CultureInfo.GetCultureInfo("en")];
    }
}
