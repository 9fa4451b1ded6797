/*
 * Permission checks that tell whether the user may perform each action on a planned test unit.
 * They combine the user's roles, object permissions from the project's permission manager, and the
 * state of the unit's test run and plan. Some checks defer to the test plan actions controller.
 * Project and user come from the base constructor.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

public class PlannedTestUnitUserActionsController : BusinessLogicUserActionControllerBase {

  public PlannedTestUnitUserActionsController(Project project, User user)
    : base(project, user) { }

  /// <summary>
  /// Returns false in the template context, without a run, or when the run state is anything other
  /// than Free or Finished. Otherwise the unit needs direct test cases and a user must be set. Then
  /// administrators qualify, as do users with full access on the plan or users sharing a group with
  /// the run's last editor.
  /// </summary>
  public bool CanContinueTestRun(PlannedTestUnit plannedTestUnit) {

    if (plannedTestUnit.IsTemplateContext) {
      return false;
    }
    
    TestRun testRun = plannedTestUnit.TestRun;
    if (testRun == null) {
      return false;
    }

    if (testRun.State != TestRunState.Free
        && testRun.State != TestRunState.Finished) {
      return false;
    }

    return plannedTestUnit.GetChildPlannedTestCases(false).Count > 0
           && !DBObjectBase.IsNullOrEmpty(User)
           && (UserManager.UserHasRole(User, UserRole.Administrator)
               || testRun.Project.ObjectPermissionManager.HasUserPermissionOnObject(User,
                 testRun.TestPlan, AllowedObjectPermissions.FullAccess,
                 ChildCheckMode.Shallow)
               || testRun.Project.UserManager.AreUsersInSameGroup(testRun.UserLastEdited, User));
  }

  /// <summary>
  /// Administrators pass directly; everyone else falls back to the plan-level check for starting a
  /// run.
  /// </summary>
  public bool CanStartNewTestRun(PlannedTestUnit plannedTestUnit) {

    return UserManager.UserHasRole(User, UserRole.Administrator)
           || new
             TestPlanUserActionsController(
               Project, User).CanStartNewTestRunOnTestPlan(plannedTestUnit.TestPlan);
  }

  /// <summary>
  /// Never allowed for runs that have an import source. When the plan already has runs, the project
  /// setting for late adding and removing must also be on.
  /// </summary>
  public bool CanDeletePlannedTestUnit(PlannedTestUnit plannedTestUnit) {
    return plannedTestUnit.TestRun?.VendorImportSource == null 
      && UserManager.UserHasRole(User,
           UserRole.Administrator,
           UserRole.ProjectManager,
           UserRole.TestManager)
           && (!plannedTestUnit.TestPlan.HasTestRuns
               || Project.Settings.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans
             );
  }

  /// <summary>
  /// Performs no check beyond CanDeletePlannedTestUnit.
  /// </summary>
  public bool DeepCheckCanDeletePlannedTestUnit(PlannedTestUnit plannedTestUnit) {
    return CanDeletePlannedTestUnit(plannedTestUnit);
  }

  /// <summary>
  /// Cut, copy and paste share one rule: an allowed role plus a unit in template context on a plan
  /// with no runs. The property pattern also yields false when the unit or its TestPlan is null.
  /// </summary>
  public bool CanCutPlannedTestUnit(PlannedTestUnit plannedTestUnit) {

    if (UserManager.UserHasRole(User,
          UserRole.Administrator,
          UserRole.ProjectManager,
          UserRole.TestManager)) {
      // Only allow on test plans.
      return plannedTestUnit is
      {
        IsTemplateContext: true,
        TestPlan.HasTestRuns: false
      };
    }

    return false;
  }

  public bool CanCopyPlannedTestUnit(PlannedTestUnit plannedTestUnit) {

    if (UserManager.UserHasRole(User,
          UserRole.Administrator,
          UserRole.ProjectManager,
          UserRole.TestManager)) {
      // Only allow on test plans.
      return plannedTestUnit is
      {
        IsTemplateContext: true,
        TestPlan.HasTestRuns: false
      };
    }

    return false;
  }

  public bool CanPastePlannedTestUnit(PlannedTestUnit plannedTestUnit) {

    if (UserManager.UserHasRole(User,
          UserRole.Administrator,
          UserRole.ProjectManager,
          UserRole.TestManager)) {
      // Only allow on test plans.
      return plannedTestUnit is
      {
        IsTemplateContext: true,
        TestPlan.HasTestRuns: false
      };
    }

    return false;
  }

  /// <summary>
  /// Also needs the user's project setting that permits dialogs for planned items. Testers qualify
  /// here, unlike for deletion.
  /// </summary>
  public bool CanEditPlannedTestUnit(PlannedTestUnit plannedTestUnit) {
    return plannedTestUnit.TestRun?.VendorImportSource == null 
      && User.ProjectSettings.CanOpenDialogsForPlannedItems
      && UserManager.UserHasRole(User,
           UserRole.Administrator,
           UserRole.ProjectManager,
           UserRole.TestManager,
           UserRole.Tester);
  }

  /// <summary>
  /// Blocks units in import-sourced runs, then applies the plan-level check.
  /// </summary>
  public bool CanAddTestUnitsAndTestCasesToTestPlan(PlannedTestUnit plannedTestUnit) {

    return plannedTestUnit.TestRun?.VendorImportSource == null 
      && new
      TestPlanUserActionsController(Project, User).CanAddTestUnitsAndTestCasesToTestPlan(
        plannedTestUnit.TestPlan);
  }

  /// <summary>
  /// Dragging depends on writable access to the object, not on roles.
  /// </summary>
  public bool CanDragPlannedTestUnit(PlannedTestUnit item) {

    return item.TestRun?.VendorImportSource == null 
           && Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
  }
}
