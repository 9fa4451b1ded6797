/*
 * Identifies the preset to make the default by its id, and an unbound id stays 0.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantDefaultPresetUpdateRequest
{
	public int PresetId { get; set; }
}
