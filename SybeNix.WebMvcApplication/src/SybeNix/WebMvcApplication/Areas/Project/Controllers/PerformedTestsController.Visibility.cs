/*
 * Each view check for a tree item kind is passed to the matching business tree controller, which
 * is created anew for the project and user on every call, so nothing is cached between checks.
 * Environments have no check of their own: one is visible only when it has a test plan and that
 * plan is visible.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
  using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
  using SybeNix.Runtime.Code.BusinessLogic.Base;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
  using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

  /// <summary>
  /// The view checks of the performed-tests tree, each handed to the business tree controller.
  /// </summary>
  public sealed partial class PerformedTestsController
  {
    /// <summary>
    /// The bug tracker settings lookup pairs this with an edit check before a folder's settings are
    /// changed.
    /// </summary>
    private static bool CanViewTestContainer(Project project, User user, TestContainer container) =>
      new TestContainerTreeController(project, user).CanViewTestContainer(container);

    /// <summary>
    /// The plan check is also used on its own for environments, through their test plan.
    /// </summary>
    private static bool CanViewTestPlan(Project project, User user, TestPlan plan) =>
      new TestPlanTreeController(project, user).CanViewTestPlan(plan);

    private static bool CanViewPlannedTestUnit(Project project, User user, PlannedTestUnit plannedUnit) =>
      new PlannedTestUnitTreeController(project, user).CanViewPlannedTestUnit(plannedUnit);

    private static bool CanViewPlannedTestCase(Project project, User user, PlannedTestCase plannedCase) =>
      new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedCase);

    /// <summary>
    /// An environment belongs to its test plan and is visible with it.
    /// </summary>
    private static bool CanViewTestEnvironment(Project project, User user, TestEnvironment environment) =>
      !DBObjectBase.IsNullOrEmpty(environment.TestPlan) && CanViewTestPlan(project, user, environment.TestPlan);
  }
}
