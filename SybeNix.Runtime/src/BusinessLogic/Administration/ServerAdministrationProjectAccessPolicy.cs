/*
 * Decides whether a user may see or initialize server administration for a project. The first
 * Evaluate turns the project and user into three flags. Each flag stays false unless the project
 * is loaded and the user is non-empty and active. The second Evaluate maps those flags to the
 * result.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Administration;

public readonly record struct ServerAdministrationProjectAccess(
	bool CanShow,
	bool CanInitialize);

public static class ServerAdministrationProjectAccessPolicy
{
	public static ServerAdministrationProjectAccess Evaluate(Project project, User user)
	{
		bool hasActiveProjectUser = project != null && project.IsLoaded && !DBObjectBase.IsNullOrEmpty(user) && user.IsActive;
		bool isProjectAdministrator = hasActiveProjectUser && UserManager.UserHasRole(user, UserRole.Administrator);
		bool isUserManagementDisabled = hasActiveProjectUser && project.Settings.IsUserManagementDisabled;
		return Evaluate(hasActiveProjectUser, isProjectAdministrator, isUserManagementDisabled);
	}

	public static ServerAdministrationProjectAccess Evaluate(bool hasActiveProjectUser, bool isProjectAdministrator, bool isUserManagementDisabled)
	{
		// Without an active project user, both permissions are false whatever the other flags say.
		if (!hasActiveProjectUser)
		{
			return default;
		}
		// Example: not an administrator but user management disabled gives CanShow true and
		// CanInitialize false.
		return new ServerAdministrationProjectAccess(
			CanShow: isProjectAdministrator || isUserManagementDisabled,
			CanInitialize: isProjectAdministrator);
	}
}
