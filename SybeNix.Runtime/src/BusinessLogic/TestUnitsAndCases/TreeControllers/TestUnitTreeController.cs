/*
 * Decides whether the current user may see a test unit. This is true when user management is
 * disabled or the user is a project manager; otherwise it needs any permission on the unit, with
 * children checked deeply.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

public sealed class TestUnitTreeController : BusinessLogicUserActionControllerBase
{
	public TestUnitTreeController(Project project, User user)
		: base(project, user)
	{
	}

	public bool CanViewTestUnit(TestUnit unit)
	{
		return Project.Settings.IsUserManagementDisabled
			|| UserManager.UserHasRole(User, UserRole.ProjectManager)
			|| Project.ObjectPermissionManager.HasUserPermissionOnObject(
				User,
				unit,
				AllowedObjectPermissions.Any,
				ChildCheckMode.Deep
			);
	}

}
