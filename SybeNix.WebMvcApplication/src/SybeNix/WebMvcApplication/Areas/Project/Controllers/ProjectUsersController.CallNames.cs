/*
 * Extension methods that let code holding a ProjectUsersController instance reach the controller's
 * static permission checks and save helpers. Each method ignores the controller argument and
 * returns whatever the static member returns, so behaviour, null handling and exceptions are those
 * of the static member.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The user controller's pieces call its static checks and savers through the controller
/// instance ("this."); each name hands on to the static member.
/// </summary>
internal static class ProjectUsersControllerCallNames
{
    /// <summary>
    /// A null user is passed on as is; how it is judged is left to the static check.
    /// </summary>
    internal static bool CanViewProjectUsers(this ProjectUsersController controller, User? user)
        => ProjectUsersController.CanViewProjectUsers(user);

    internal static bool CanManageProjectUsers(this ProjectUsersController controller, Project project, User? user)
        => ProjectUsersController.CanManageProjectUsers(project, user);

    /// <summary>
    /// The selected ids are passed through unfiltered, so an empty list or one with duplicates
    /// reaches the static method unchanged.
    /// </summary>
    internal static void UpdateUserGroupMemberships(this ProjectUsersController controller, Project project, User targetUser,
        IEnumerable<int> selectedUserGroupIds)
        => ProjectUsersController.UpdateUserGroupMemberships(project, targetUser, selectedUserGroupIds);

    internal static void SaveUserDynamicAttributes(this ProjectUsersController controller, IAttributeAware attributeAware,
        IReadOnlyCollection<ProjectUserDynamicAttributeSaveValue> values)
        => ProjectUsersController.SaveUserDynamicAttributes(attributeAware, values);

    internal static string SaveUserObjectAttributesIfRequested(this ProjectUsersController controller, Project project,
        IAttributeAware attributeAware, ProjectUserUpdateBasicsRequest request)
        => ProjectUsersController.SaveUserObjectAttributesIfRequested(project, attributeAware, request);
}
