/*
 * Carries a test result id, a project id, a setting key and the current advanced settings, asking
 * for the list values of that bug tracker setting.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultBugTrackerConfigurationListValuesRequest
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public string? SettingKey { get; set; }

    /// <summary>
    /// Defaults to an empty list, so it is never null unless a caller sets it so.
    /// </summary>
    public List<TestLibraryBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } = new();
}
