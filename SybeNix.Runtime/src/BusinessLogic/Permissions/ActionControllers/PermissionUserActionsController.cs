using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;

/// <summary>
/// User action controller for permissions.
/// </summary>
public sealed class PermissionUserActionsController : BusinessLogicUserActionControllerBase
{
    public PermissionUserActionsController(Project project, User user) : base(project, user)
    {
    }

    /// <summary>
    /// Determines wether the user can edit the permissions of a target object.
    /// </summary>
    /// <param name="permittableObject">Permittable object.</param>
    /// <returns>Yes or no.</returns>
    public bool CanEditPermissions(IPermittableObject permittableObject)
    {
        // With user management disabled nobody may edit permissions, administrators included;
        // otherwise the role check or shallow full access on the object alone is enough.
        return !Project.Settings.IsUserManagementDisabled &&
            (UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager) ||
             Project.ObjectPermissionManager
                 .HasUserPermissionOnObject(User, permittableObject, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow));
    }
}
