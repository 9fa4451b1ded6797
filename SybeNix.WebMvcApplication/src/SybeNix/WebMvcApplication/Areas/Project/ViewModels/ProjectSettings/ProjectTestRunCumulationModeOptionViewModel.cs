/*
 * One selectable test run cumulation mode: numeric id and display text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestRunCumulationModeOptionViewModel
{
    public int Id { get; set; }
    public string Text { get; set; } = string.Empty;
}
