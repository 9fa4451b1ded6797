/*
 * A nullable Key and Value string pair, with no logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectBugTrackerAdvancedSettingViewModel
{
    public string? Key { get; set; }
    public string? Value { get; set; }
}
