/*
 * An empty sealed class with no members, so instances hold no data.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantPresetInformationItemViewModel
{
}
