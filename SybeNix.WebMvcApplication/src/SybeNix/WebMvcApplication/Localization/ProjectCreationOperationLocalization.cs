/*
 * Looks up project creation texts in their own resource set under the current UI culture, throwing
 * MissingManifestResourceException with the key as message when no string exists.
 */
using System.Globalization;
using System.Resources;
namespace SybeNix.WebMvcApplication.Localization;
public static class ProjectCreationOperationLocalization {
    private static readonly ResourceManager Text = new(
        "SybeNix.WebMvcApplication.Localization.ProjectCreationOperationRes",
        typeof(ProjectCreationOperationLocalization).Assembly);
    public static string Get(string key) =>
        Text.GetString(key, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException(key);
}
