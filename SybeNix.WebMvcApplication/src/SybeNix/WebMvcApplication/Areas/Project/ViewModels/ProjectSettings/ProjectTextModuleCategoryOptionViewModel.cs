/*
 * A value and text pair that lists one text-module category as a choice, keyed by Value rather
 * than Id.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTextModuleCategoryOptionViewModel
{
	public int Value { get; set; }

	public string Text { get; set; } = string.Empty;
}
