/*
 * Pairs a text module's id with its name, which starts empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTextModuleNameViewModel
{
	public int Id { get; set; }

	public string Name { get; set; } = string.Empty;
}
