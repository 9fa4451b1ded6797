/*
 * A string Id and its Text, with no logic, both null until set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReviewStateOptionViewModel
{
    public string Id { get; set; }
    public string Text { get; set; }
}
