/*
 * Provides a user action controller for test environment trees that adds nothing of its own and
 * only passes the project and user to its base class.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    public class TestEnvironmentTreeController
        :
        BusinessLogicUserActionControllerBase
    {
        public TestEnvironmentTreeController(Project project, User user)
            :
            base(project, user)
        {
        }
    }
}
