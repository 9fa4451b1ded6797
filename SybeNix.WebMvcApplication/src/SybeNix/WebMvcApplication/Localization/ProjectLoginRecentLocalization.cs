/*
 * Looks up recent-login texts in the embedded ProjectLoginRecentRes resources for the current UI
 * culture, throwing MissingManifestResourceException with the key when no entry exists.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ProjectLoginRecentLocalization
{
    private static readonly ResourceManager Text = new("SybeNix.WebMvcApplication.Localization.ProjectLoginRecentRes", typeof(ProjectLoginRecentLocalization).Assembly);

    public static string Get(string key)
    {
        return Text.GetString(key, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException(key);
    }
}
