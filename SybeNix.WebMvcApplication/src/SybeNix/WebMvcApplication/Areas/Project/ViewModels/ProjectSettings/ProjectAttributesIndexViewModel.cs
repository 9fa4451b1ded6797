/*
 * Carries attributes page state: the manage permission, the enabled flag, the attribute count and
 * the style fields offered for selection.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectAttributesIndexViewModel
{
	public bool CanManageProjectAttributes { get; set; }

	public bool AttributesEnabled { get; set; }

	public int AttributeCount { get; set; }

	public List<ProjectAttributeStyleFieldOptionViewModel> AvailableAttributeStyleFields { get; set; } = new();
}
