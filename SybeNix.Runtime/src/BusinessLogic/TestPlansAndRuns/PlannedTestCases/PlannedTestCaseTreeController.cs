/*
 * Decides whether the controller's user may see a planned test case in the tree: project managers
 * and administrators always can, and anyone else needs some permission on the case, checked with
 * ChildCheckMode.Deep.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseTreeController : BusinessLogicTreeControllerBase
{
    public PlannedTestCaseTreeController(Project project, User user) : base(project, user)
    {
    }

    /// <summary>
    /// The role check runs first, so the permission lookup only happens for other users.
    /// </summary>
    public bool CanViewPlannedTestCase(PlannedTestCase plannedTestCase) =>
        UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator)
        || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, plannedTestCase, AllowedObjectPermissions.Any, ChildCheckMode.Deep);
}
