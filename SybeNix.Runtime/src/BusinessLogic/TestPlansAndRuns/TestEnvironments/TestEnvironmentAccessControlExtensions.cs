/*
 * Returns the subset of a test environment's runs that the given user may view, by checking each
 * run against a TestRunTreeController created for the environment's project and that user.
 */
using System.Linq;

using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    public static class TestEnvironmentAccessControlExtensions
    {
        public static TestRunCollection GetTestRunsAC(this TestEnvironment item, User user)
        {
            TestRunTreeController controller = new TestRunTreeController(item.Project, user);
            return new TestRunCollection(item.TestRuns.Where(tr => controller.CanViewTestRun(tr)));
        }
    }
}
