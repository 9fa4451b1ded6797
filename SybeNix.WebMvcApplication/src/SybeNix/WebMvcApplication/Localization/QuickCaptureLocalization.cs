/*
 * Reads quick-capture texts from QuickCaptureRes in the current UI culture, throwing
 * MissingManifestResourceException with the key when no entry exists for it.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class QuickCaptureLocalization
{
    private static readonly ResourceManager Text = new("SybeNix.WebMvcApplication.Localization.QuickCaptureRes", typeof(QuickCaptureLocalization).Assembly);

    public static string Get(string key)
    {
        return Text.GetString(key, CultureInfo.CurrentUICulture)
               ?? throw new MissingManifestResourceException(key);
    }
}
