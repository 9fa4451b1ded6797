/*
 * Answers whether the given user may continue a test run, start a new one, or edit a planned test
 * case, starting from a planned test case variant. The planned test case, test run and test plan
 * are read once in the constructor and reused by each check.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseVariantUserActionsController : BusinessLogicUserActionControllerBase
{
   private readonly PlannedTestCase _plannedTestCase;
   private readonly PlannedTestCaseVariant _plannedTestCaseVariant;
   private readonly TestPlan _testPlan;
   private readonly TestRun _testRun;

   /// <summary>
   /// Dereferences the variant and its planned test case immediately, so both must be non-null; the
   /// run and plan are captured as they are at construction.
   /// </summary>
   public PlannedTestCaseVariantUserActionsController(Project project, User user, PlannedTestCaseVariant plannedTestCaseVariant)
      : base(project, user)
   {
      _plannedTestCaseVariant = plannedTestCaseVariant;
      _plannedTestCase = plannedTestCaseVariant.PlannedTestCase;
      _testRun = _plannedTestCase.TestRun;
      _testPlan = _plannedTestCase.TestPlan;
   }

   /// <summary>
   /// Template-context cases are refused outright. Otherwise the run must be Planned or Paused, a
   /// user must be present, and the user must be an administrator, hold full access on the plan, or
   /// share a group with whoever last edited the run.
   /// </summary>
   public bool CanContinueTestRun()
   {
      if (_plannedTestCase.IsTemplateContext)
      {
         return false;
      }

      return _testRun.State is TestRunState.Planned or TestRunState.Paused
             && !DBObjectBase.IsNullOrEmpty(User)
             && (UserManager.UserHasRole(User, UserRole.Administrator)
                 || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, _testPlan, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow)
                 || _testRun.Project.UserManager.AreUsersInSameGroup(_testRun.UserLastEdited, User));
   }

   /// <summary>
   /// Needs a test plan whose template has children, plus either the administrator role or full
   /// access on the plan.
   /// </summary>
   public bool CanStartNewTestRun()
   {
      return _testPlan?.TemplateHasChildren == true &&
             (UserManager.UserHasRole(User, UserRole.Administrator)
              || _testPlan.Project.ObjectPermissionManager.HasUserPermissionOnObject(User, _testPlan, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow));
   }

   /// <summary>
   /// Refused for runs with a vendor import source; otherwise needs the user setting that allows
   /// dialogs for planned items and one of three roles.
   /// </summary>
   public bool CanEditPlannedTestCase()
   {
      return _testRun?.VendorImportSource == null
             && User.ProjectSettings.CanOpenDialogsForPlannedItems
             && UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager);
   }
}
