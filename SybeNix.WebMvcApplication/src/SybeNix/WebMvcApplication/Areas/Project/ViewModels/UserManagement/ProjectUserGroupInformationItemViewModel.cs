/*
 * Declares a sealed class with no members, so it carries no data.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

public sealed class ProjectUserGroupInformationItemViewModel
{
}
