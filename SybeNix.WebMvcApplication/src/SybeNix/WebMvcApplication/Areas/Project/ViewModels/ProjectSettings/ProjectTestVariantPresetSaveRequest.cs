/*
 * Saves a preset by id with its name, category and combinations. The list starts empty, but the
 * name and category have no default and may be null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantPresetSaveRequest
{
	public int Id { get; set; }

	public string Name { get; set; }

	public string CategoryName { get; set; }

	public List<ProjectTestVariantPresetCombinationSaveRequest> Combinations { get; set; } = [];
}
