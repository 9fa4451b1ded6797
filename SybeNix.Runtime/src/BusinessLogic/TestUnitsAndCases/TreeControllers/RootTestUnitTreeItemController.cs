/*
 * Tells whether the current user holds the project manager role and no role ranked above it, using
 * the project and user passed to the base controller.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

public class RootTestUnitTreeItemController : Base.BusinessLogicUserActionControllerBase
{
	public RootTestUnitTreeItemController(Project project, User user)
		: base(project, user)
	{
	}

	public bool IsOnlyProjectManager()
	{
		return User.HasRole(UserRole.ProjectManager)
			&& !User.HasRoleGreaterThan(UserRole.ProjectManager);
	}

}
