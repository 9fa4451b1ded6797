/*
 * Decides what a user may see in the test plan tree. Checks combine role membership with object
 * permissions on the plan, using the project and user passed to the constructor.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers
{
    public sealed class TestPlanTreeController : BusinessLogicUserActionControllerBase
    {
        public TestPlanTreeController(Project project, User user)
            : base(project, user)
        {
        }

        public bool CanViewTestPlan(TestPlan plan)
        {
            // Project managers see every plan. Others need some permission on the plan, looked up
            // shallowly.
            return UserManager.UserHasRole(User, UserRole.ProjectManager)
                || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, plan, AllowedObjectPermissions.Any, ChildCheckMode.Shallow);
        }

        public bool CanViewTestTemplate(TestPlan item)
        {
            // The plan is not read. Testers are left out here, unlike in CanViewChildren on
            // containers.
            return UserManager.UserHasRole(User,
                UserRole.Administrator,
                UserRole.ProjectManager,
                UserRole.TestManager);
        }
    }
}
