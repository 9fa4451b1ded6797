/*
 * Backs the preset editor with the name and category plus the category choices. It also holds the
 * variants available for combinations, the existing combinations and the information items. Two
 * integer limits, MaxCombinationCount and AddWarningThreshold, default to 0.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantPresetDetailViewModel
{
	public int Id { get; set; }

	public string Name { get; set; } = string.Empty;

	public string CategoryName { get; set; } = string.Empty;

	public List<string> CategoryOptions { get; set; } = [];

	public List<ProjectTestVariantOptionViewModel> AvailableVariants { get; set; } = [];

	public List<ProjectTestVariantPresetCombinationViewModel> Combinations { get; set; } = [];

	public List<ProjectTestVariantPresetInformationItemViewModel> InformationItems { get; set; } = [];

	public int MaxCombinationCount { get; set; }

	public int AddWarningThreshold { get; set; }
}
