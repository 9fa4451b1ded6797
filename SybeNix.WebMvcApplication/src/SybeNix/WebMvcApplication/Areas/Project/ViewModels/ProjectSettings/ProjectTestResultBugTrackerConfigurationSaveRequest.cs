/*
 * Carries one test result's bug tracker configuration: the target project id, the add-by-default
 * flag and its advanced settings.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultBugTrackerConfigurationSaveRequest
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public bool AddToBugTrackingByDefault { get; set; }

    /// <summary>
    /// Defaults to an empty list, so it is never null unless a caller sets it so.
    /// </summary>
    public List<TestLibraryBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } = new();
}
