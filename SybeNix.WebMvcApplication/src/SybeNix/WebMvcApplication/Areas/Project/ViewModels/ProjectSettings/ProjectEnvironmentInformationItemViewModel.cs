/*
 * Group, Key, Value and ToolTip strings with no logic, each null until set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectEnvironmentInformationItemViewModel
{
    public string Group { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public string ToolTip { get; set; }
}
