/*
 * Reads project notification texts from the ProjectNotificationRes resources in the current UI
 * culture, throwing MissingManifestResourceException naming the key when no entry exists.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;
public static class ProjectNotificationLocalization
{
    private static readonly ResourceManager Text = new("SybeNix.WebMvcApplication.Localization.ProjectNotificationRes", typeof(ProjectNotificationLocalization).Assembly);
    public static string Get(string key)=>Text.GetString(key,CultureInfo.CurrentUICulture)??throw new MissingManifestResourceException(key);
}
