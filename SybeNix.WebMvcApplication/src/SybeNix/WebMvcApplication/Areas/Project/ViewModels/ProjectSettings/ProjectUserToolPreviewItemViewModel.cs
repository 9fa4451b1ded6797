/*
 * One preview entry for a user tool, holding its title, its command line, and whether it begins a
 * new group.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectUserToolPreviewItemViewModel
{
	public string Title { get; set; } = string.Empty;

	public string CommandLine { get; set; } = string.Empty;

	public bool BeginsGroup { get; set; }
}
