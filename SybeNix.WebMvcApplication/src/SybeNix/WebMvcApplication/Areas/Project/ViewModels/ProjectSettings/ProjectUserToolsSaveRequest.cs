/*
 * Posts the raw user-tool command lines, and the string has no default, so it may be null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectUserToolsSaveRequest
{
	public string RawUserToolCommandLines { get; set; }
}
