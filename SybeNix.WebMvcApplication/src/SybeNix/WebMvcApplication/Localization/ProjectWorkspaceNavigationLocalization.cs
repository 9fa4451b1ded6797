/*
 * Supplies workspace navigation labels from ProjectWorkspaceNavigationRes in the current UI
 * culture, composing the requirements-and-coverage entry from a template plus the coverage title.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

internal static class ProjectWorkspaceNavigationLocalization
{
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.ProjectWorkspaceNavigationRes",
        typeof(ProjectWorkspaceNavigationLocalization).Assembly);

    /// <summary>
    /// Expression-bodied, so each access looks the text up again in the culture current at that
    /// moment.
    /// </summary>
    internal static string Library => Get("Library");
    internal static string Analysis => Get("Analysis");
    internal static string Reports => Get("Reports");

    /// <summary>
    /// In the template, {0} receives the caller's requirements label and {1} the "Title" text from
    /// CoverageLocalization.
    /// </summary>
    internal static string RequirementsAndCoverage(string requirements) => string.Format(
        CultureInfo.CurrentUICulture,
        Get("RequirementsAndCoverage"),
        requirements,
        CoverageLocalization.Get("Title"));

    private static string Get(string key)
    {
        return Resources.GetString(key, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException(key);
    }
}
