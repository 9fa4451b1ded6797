/*
 * Answers whether the current user may act on a test plan from the test template side. Each check
 * builds a fresh TestPlanUserActionsController from this controller's Project and User and returns
 * that controller's answer, so the test-plan rules govern both screens.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;

public class TestTemplateUserActionsController : BusinessLogicUserActionControllerBase
{
    //
    // --- Constructors
    //
    public TestTemplateUserActionsController(Project project, User user) : base(project, user)
    {
    }

    //
    // --- Public methods
    //
    public bool CanAddTestUnitsAndTestCasesToTestPlan(TestPlan testPlan)
    {
        // A new controller is built on every call, so no state carries over between checks.
        TestPlanUserActionsController testPlanUserActionsController =
            new TestPlanUserActionsController(Project, User);
        return testPlanUserActionsController.CanAddTestUnitsAndTestCasesToTestPlan(testPlan);
    }

    public bool CanPastePlannedItemsToTestTemplate(TestPlan testPlan)
    {
        // Pasting planned items uses the same rule as adding test units and test cases, so it is
        // allowed exactly when that is.
        return CanAddTestUnitsAndTestCasesToTestPlan(testPlan);
    }

    public bool CanStartNewTestRunOnTestPlan(TestPlan testPlan)
    {
        TestPlanUserActionsController testPlanUserActionsController =
            new TestPlanUserActionsController(Project, User);
        return testPlanUserActionsController.CanStartNewTestRunOnTestPlan(testPlan);
    }
}
