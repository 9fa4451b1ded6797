/*
 * Maps release-context kinds and statuses to display labels from the shared WebUiRes resources in
 * the current UI culture, falling back to the raw key when a text is missing.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Localization;

public static class ProjectReleaseContextWebLocalization
{
    /// <summary>
    /// Any other kind gets the Version label, including values cast outside the enum.
    /// </summary>
    public static string Kind(ProjectReleaseContextKind kind) => kind switch
    {
        ProjectReleaseContextKind.Release => Get("UiReleaseContextKindRelease_Manual"),
        ProjectReleaseContextKind.Build => Get("UiReleaseContextKindBuild_Manual"),
        ProjectReleaseContextKind.Sprint => Get("UiReleaseContextKindSprint_Manual"),
        ProjectReleaseContextKind.Milestone => Get("UiReleaseContextKindMilestone_Manual"),
        _ => Get("UiReleaseContextKindVersion_Manual")
    };

    /// <summary>
    /// Unlisted statuses, including any value cast outside the enum, display as Archived.
    /// </summary>
    public static string Status(ProjectReleaseContextStatus status) => status switch
    {
        ProjectReleaseContextStatus.Planned => Get("UiReleaseContextStatusPlanned_Manual"),
        ProjectReleaseContextStatus.Active => Get("UiReleaseContextStatusActive_Manual"),
        ProjectReleaseContextStatus.Frozen => Get("UiReleaseContextStatusFrozen_Manual"),
        ProjectReleaseContextStatus.Completed => Get("UiReleaseContextStatusCompleted_Manual"),
        _ => Get("UiReleaseContextStatusArchived_Manual")
    };

    public static string Get(string key)
    {
        var value = WebUiRes.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
        // Returning the key instead of throwing means a missing translation shows as literal text
        // such as "UiReleaseContextStatusFrozen_Manual".
        return value ?? key;
    }
}
