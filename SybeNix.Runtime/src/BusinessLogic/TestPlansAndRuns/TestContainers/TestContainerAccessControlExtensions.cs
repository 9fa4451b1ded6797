/*
 * Filters a test container's direct children down to those a given user may view, returning new
 * collections of child containers, child test plans or child packages. Each method builds a tree
 * controller for the container's project and that user, and keeps only the children whose view
 * check passes.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
    public static class TestContainerAccessControlExtensions
    {
        public static TestContainerCollection GetChildTestContainersAC(this TestContainer item, User user)
        {
            TestContainerTreeController controller = new TestContainerTreeController(item.Project, user);
            // A fresh controller is built on every call, so the result reflects the user passed
            // in, and the filtered children go into a new collection.
            return new TestContainerCollection(item.ChildTestContainers.Where(controller.CanViewTestContainer));
        }

        public static TestPlanCollection GetChildTestPlansAC(this TestContainer item, User user)
        {
            TestPlanTreeController controller = new TestPlanTreeController(item.Project, user);
            return new TestPlanCollection(item.ChildTestPlans.Where(controller.CanViewTestPlan));
        }

        /// <summary>
        /// Packages are filtered with the same container view check as ordinary child containers.
        /// </summary>
        public static TestContainerCollection GetChildPackagesAC(this TestContainer item, User user)
        {
            TestContainerTreeController controller = new TestContainerTreeController(item.Project, user);
            return new TestContainerCollection(item.ChildPackages.Where(controller.CanViewTestContainer));
        }
    }
}
