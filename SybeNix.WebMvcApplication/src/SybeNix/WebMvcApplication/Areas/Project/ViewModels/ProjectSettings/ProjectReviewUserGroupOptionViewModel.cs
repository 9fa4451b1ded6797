/*
 * One selectable user group for review settings: numeric id and display text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReviewUserGroupOptionViewModel
{
    public int Id { get; set; }
    public string Text { get; set; } = string.Empty;
}
