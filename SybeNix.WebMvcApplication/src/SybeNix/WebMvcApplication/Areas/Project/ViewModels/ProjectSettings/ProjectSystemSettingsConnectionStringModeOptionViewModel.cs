/*
 * A string Id and Text option pair, without logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectSystemSettingsConnectionStringModeOptionViewModel
{
    public string Id { get; set; }
    public string Text { get; set; }
}
