/*
 * Holds the page-level data for the test results settings page: manage permission, editor height,
 * default order position for new entries, and project-wide bug tracker settings with help text.
 * The lists start empty, so views can enumerate them without null checks.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public int DescriptionEditorHeight { get; set; }
    public int DefaultCreateOrderPosition { get; set; }
    public bool HasBugTrackerConfiguration { get; set; }
    public List<string> BugTrackerSupportedAdvancedSettingNames { get; set; } = new();
    public string BugTrackerAdvancedSettingsHelpText { get; set; } = string.Empty;
    public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary.TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerProjectAdvancedSettings { get; set; } = new();
}
