/*
 * Identifies the preset to apply by its id, and an unbound id stays 0.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantApplyPresetRequest
{
	public int PresetId { get; set; }
}
