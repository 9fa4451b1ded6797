/*
 * Feeds the test-variants page with three permission flags and the variant switch in two forms,
 * RawUseTestVariants and UseTestVariants. It also holds three display names, the
 * preset-application rule and the global default preset id. Lists of preset choices and existing
 * variants start empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantsIndexViewModel
{
	public bool CanManageProjectSettings { get; set; }

	public bool CanChangeTestVariantSettings { get; set; }

	public bool CanDeactivateTestVariants { get; set; }

	public bool RawUseTestVariants { get; set; }

	public bool UseTestVariants { get; set; }

	public string TestVariantTreeEntryDisplayName { get; set; } = string.Empty;

	public string TestVariantTreeEntryToolTipName { get; set; } = string.Empty;

	public string TestVariantListEntryDisplayName { get; set; } = string.Empty;

	public bool ApplyingPresetRemovesOtherVariants { get; set; }

	public int GlobalDefaultPresetId { get; set; }

	public List<ProjectTestVariantPresetOptionViewModel> PresetOptions { get; set; } = [];

	public List<ProjectTestVariantNameViewModel> ExistingVariants { get; set; } = [];
}
