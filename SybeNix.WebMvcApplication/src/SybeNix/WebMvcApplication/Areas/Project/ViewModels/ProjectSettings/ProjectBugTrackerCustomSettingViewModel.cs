/*
 * One custom setting's descriptive strings plus IsReadOnly, with no logic; ValueType is plain
 * text, so nothing checks Value against it.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectBugTrackerCustomSettingViewModel
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public string ValueType { get; set; }
    public string Value { get; set; }
    public bool IsReadOnly { get; set; }
}
