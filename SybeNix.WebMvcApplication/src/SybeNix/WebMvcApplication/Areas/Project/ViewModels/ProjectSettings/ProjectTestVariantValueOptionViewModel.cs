/*
 * An id and text pair that lists one variant value as a choice.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantValueOptionViewModel
{
	public int Id { get; set; }

	public string Text { get; set; } = string.Empty;
}
