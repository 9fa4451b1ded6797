/*
 * Updates the test-variant settings. ApplyingPresetRemovesOtherVariants is nullable, so it is null
 * when the request omits it, and the three display names have no defaults.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantSettingsUpdateRequest
{
	public bool UseTestVariants { get; set; }

	public bool? ApplyingPresetRemovesOtherVariants { get; set; }

	public string TestVariantTreeEntryDisplayName { get; set; }

	public string TestVariantTreeEntryToolTipName { get; set; }

	public string TestVariantListEntryDisplayName { get; set; }
}
