/*
 * Feeds the user-tools page with a manage permission, the raw command-line text and a list of
 * preview entries.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectUserToolsIndexViewModel
{
	public bool CanManageProjectSettings { get; set; }

	public string RawUserToolCommandLines { get; set; } = string.Empty;

	public List<ProjectUserToolPreviewItemViewModel> PreviewItems { get; set; } = [];
}
