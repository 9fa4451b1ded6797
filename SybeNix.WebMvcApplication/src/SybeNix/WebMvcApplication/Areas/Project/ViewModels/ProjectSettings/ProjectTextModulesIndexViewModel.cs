/*
 * Feeds the text-modules page with a manage permission, the category choices and the existing
 * modules, and both lists start empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTextModulesIndexViewModel
{
	public bool CanManageTextModules { get; set; }

	public List<ProjectTextModuleCategoryOptionViewModel> CategoryOptions { get; set; } = [];

	public List<ProjectTextModuleNameViewModel> ExistingTextModules { get; set; } = [];
}
