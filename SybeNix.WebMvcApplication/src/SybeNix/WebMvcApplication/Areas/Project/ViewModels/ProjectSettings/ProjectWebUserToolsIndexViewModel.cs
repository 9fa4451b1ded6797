/*
 * Feeds the web user-tools page with a manage permission, the raw command-line text and a list of
 * preview entries.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectWebUserToolsIndexViewModel
{
	public bool CanManageProjectSettings { get; set; }

	public string RawWebUserToolCommandLines { get; set; } = string.Empty;

	public List<ProjectWebUserToolPreviewItemViewModel> PreviewItems { get; set; } = [];
}
