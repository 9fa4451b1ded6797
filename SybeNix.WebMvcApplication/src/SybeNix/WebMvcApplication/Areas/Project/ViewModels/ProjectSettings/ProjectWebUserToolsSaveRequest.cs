/*
 * Posts the raw web user-tool command lines, and the string stays null when unbound.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectWebUserToolsSaveRequest
{
	public string RawWebUserToolCommandLines { get; set; }
}
