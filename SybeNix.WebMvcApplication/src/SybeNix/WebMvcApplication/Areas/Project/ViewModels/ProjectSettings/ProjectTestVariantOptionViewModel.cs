/*
 * A named variant option with its values; Name and Values start empty, not null, so a fresh
 * instance needs no null checks.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantOptionViewModel
{
	public int Id { get; set; }

	public string Name { get; set; } = string.Empty;

	public List<ProjectTestVariantValueOptionViewModel> Values { get; set; } = [];
}
