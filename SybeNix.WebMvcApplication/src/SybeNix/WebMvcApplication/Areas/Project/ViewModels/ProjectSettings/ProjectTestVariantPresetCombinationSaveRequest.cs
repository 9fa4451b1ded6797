/*
 * One combination inside a preset save, holding its id, a primary flag and the chosen value ids.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantPresetCombinationSaveRequest
{
	public int Id { get; set; }

	public bool IsPrimary { get; set; }

	public List<int> ValueIds { get; set; } = [];
}
