/*
 * Decides whether a user may see a planned test unit. Project managers and administrators always
 * may; others need any permission on the unit, checked in deep child mode.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

public class PlannedTestUnitTreeController : BusinessLogicTreeControllerBase {

  public PlannedTestUnitTreeController(Project project, User user)
    : base(project, user) { }

  public bool CanViewPlannedTestUnit(PlannedTestUnit plannedTestUnit) {

    return UserManager.UserHasRole(User,
             UserRole.ProjectManager,
             UserRole.Administrator
           )
           || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, plannedTestUnit,
             AllowedObjectPermissions.Any,
             ChildCheckMode.Deep);
  }
}
