/*
 * An Id, Title and IsSelected flag as settable values, with no logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReleaseContextOptionViewModel
{
    public int Id { get; set; }
    public string Title { get; set; }
    public bool IsSelected { get; set; }
}
