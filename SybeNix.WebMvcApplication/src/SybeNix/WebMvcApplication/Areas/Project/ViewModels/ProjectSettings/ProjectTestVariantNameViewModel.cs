/*
 * Pairs a variant id with its name, and Name has no default, so it may be null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantNameViewModel
{
	public int Id { get; set; }

	public string Name { get; set; }
}
