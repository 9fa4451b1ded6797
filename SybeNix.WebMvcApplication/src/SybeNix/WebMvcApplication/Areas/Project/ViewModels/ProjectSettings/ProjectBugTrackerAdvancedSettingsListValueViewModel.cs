/*
 * Three settable strings, Name, Value and Text, with no logic; each starts null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectBugTrackerAdvancedSettingsListValueViewModel
{
    public string Name { get; set; }
    public string Value { get; set; }
    public string Text { get; set; }
}
