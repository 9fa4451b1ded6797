/*
 * An id and text pair that lists one preset as a choice.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantPresetOptionViewModel
{
	public int Id { get; set; }

	public string Text { get; set; } = string.Empty;
}
