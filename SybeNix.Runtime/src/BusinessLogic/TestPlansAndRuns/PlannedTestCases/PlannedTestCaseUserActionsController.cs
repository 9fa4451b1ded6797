/*
 * Answers whether the controller's user may take each action on a planned test case, combining
 * user roles, object permissions, a project setting and the state of the case's test run and test
 * plan. A run with a vendor import source blocks editing, deleting and dragging, whatever the
 * user's role.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseUserActionsController : BusinessLogicUserActionControllerBase
{
    public PlannedTestCaseUserActionsController(Project project, User user) : base(project, user)
    {
    }

    /// <summary>
    /// Requires a real run outside template context that is New or Started, and a non-empty user
    /// who is an administrator, has full access to the run's test plan, or shares a group with the
    /// user who last edited the run.
    /// </summary>
    public bool CanContinueTestRun(PlannedTestCase plannedTestCase)
    {
        if (plannedTestCase.IsTemplateContext)
            return false;

        var testRun = plannedTestCase.TestRun;
        if (testRun.State is not TestRuns.TestRunState.New and not TestRuns.TestRunState.Started)
            return false;

        return DBObjectBase.IsNullOrEmpty(User) == false
               && (UserManager.UserHasRole(User, UserRole.Administrator)
                   || testRun.Project.ObjectPermissionManager.HasUserPermissionOnObject(User, testRun.TestPlan, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow)
                   || testRun.Project.UserManager.AreUsersInSameGroup(testRun.UserLastEdited, User));
    }

    /// <summary>
    /// Requires the plan's template to have children, plus administrator role or full access on the
    /// plan.
    /// </summary>
    public bool CanStartNewTestRun(PlannedTestCase plannedTestCase)
    {
        var testPlan = plannedTestCase.TestPlan;

        return testPlan.TemplateHasChildren
               && (UserManager.UserHasRole(User, UserRole.Administrator) || 
                   plannedTestCase.Project.ObjectPermissionManager.HasUserPermissionOnObject(User, testPlan, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow));
    }

    public bool CanEditPlannedTestCase(PlannedTestCase plannedTestCase)
    {
        if (plannedTestCase.TestRun?.VendorImportSource != null)
            return false;

        return
            User.ProjectSettings.CanOpenDialogsForPlannedItems
            && UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager);
    }

    /// <summary>
    /// Allowed for the three manager roles, but only while the plan has no test runs unless the
    /// project allows late adding and removing.
    /// </summary>
    public bool CanDeletePlannedTestCase(PlannedTestCase plannedTestCase)
    {
        if (plannedTestCase.TestRun?.VendorImportSource != null)
            return false;

        return UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager)
               && (Project.Settings.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans || !plannedTestCase.TestPlan.HasTestRuns);
    }

    /// <summary>
    /// Uses exactly the same rule as CanDeletePlannedTestCase.
    /// </summary>
    public bool DeepCheckCanDeletePlannedTestUnit(PlannedTestCase plannedTestCase) => CanDeletePlannedTestCase(plannedTestCase);

    /// <summary>
    /// Copying is limited to template items of plans that have no runs yet.
    /// </summary>
    public bool CanCopyPlannedTestCase(PlannedTestCase plannedTestCase) 
        => plannedTestCase.IsTemplateContext
           && UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager)
           && !plannedTestCase.TestPlan.HasTestRuns;

    /// <summary>
    /// A null case, or a null test plan, yields false.
    /// </summary>
    public bool CanCutPlannedTestCase(PlannedTestCase? plannedTestCase) 
        => UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager)
           && plannedTestCase?.IsTemplateContext == true
           && plannedTestCase.TestPlan?.HasTestRuns == false;

    /// <summary>
    /// Hides the base member and always returns true.
    /// </summary>
    public new bool CanShowLinkedItems(PlannedTestCase plannedTestCase) => true;

    /// <summary>
    /// Depends only on write access to the item, with no role check.
    /// </summary>
    public bool CanDragPlannedTestCase(PlannedTestCase item)
    {
        if (item.TestRun?.VendorImportSource != null)
            return false;
        
        return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
    }
}
