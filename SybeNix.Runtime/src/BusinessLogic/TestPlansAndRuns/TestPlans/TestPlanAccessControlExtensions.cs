using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Extension methods for access control on TestPlan.
    /// </summary>
    public static class TestPlanAccessControlExtensions
    {
        /// <summary>
        /// Gets the test runs filtered by access control.
        /// </summary>
        /// <param name="item">The test plan.</param>
        /// <param name="user">The user.</param>
        /// <returns>The access-controlled test run collection.</returns>
        public static TestRuns.TestRunCollection GetTestRunsAC(this TestPlan item, User user)
        {
            // The collection is only as large as the plan's own TestRuns minus those the
            // controller hides; an empty plan yields an empty collection, not null.
            var permissionController = new TestRunTreeController(item.Project, user);
            // Filtering happens in memory after the full run list is loaded, so the cost tracks
            // the plan's total run count, not the visible count.
            return new TestRuns.TestRunCollection(item.TestRuns.Where(permissionController.CanViewTestRun));
        }

        /// <summary>
        /// Gets the template root planned test units filtered by access control.
        /// </summary>
        /// <param name="item">The test plan.</param>
        /// <param name="user">The user.</param>
        /// <returns>The access-controlled planned test unit collection.</returns>
        public static PlannedTestUnits.PlannedTestUnitCollection GetTemplateRootPlannedTestUnitsAC(this TestPlan item, User user)
        {
            // Only template root units are checked here; children under a visible root are not
            // filtered by this method.
            var permissionController = new PlannedTestUnits.PlannedTestUnitTreeController(item.Project, user);
            return new PlannedTestUnits.PlannedTestUnitCollection(item.TemplateRootPlannedTestUnits.Where(permissionController.CanViewPlannedTestUnit));
        }
    }
}
