/*
 * Lists the manager's root test containers that a TestContainerTreeController, built for the given
 * user, allows that user to view. When containers are disabled the result is empty.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers {

	public static class TestContainerManagerAccessControlExtensions {

		public static TestContainerCollection GetRootTestContainersAC(this TestContainerManager item, UserManagement.User user) {
			TestContainerTreeController controller = new TestContainerTreeController(item.Project, user);
			return new TestContainerCollection(item.GetRootTestContainers().Where(controller.CanViewTestContainer));
		}

	}

}
