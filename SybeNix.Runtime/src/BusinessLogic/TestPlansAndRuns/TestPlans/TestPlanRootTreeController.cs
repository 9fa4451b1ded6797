using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Business logic controller for the test plan root tree.
    /// </summary>
    public class TestPlanRootTreeController : BusinessLogicUserActionControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestPlanRootTreeController"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="user">The user.</param>
        public TestPlanRootTreeController(Project project, User user) : base(project, user)
        {
        }

        /// <summary>
        /// Determines whether the user can view the dashboard.
        /// </summary>
        /// <param name="item">The permittable object.</param>
        /// <returns><c>true</c> if the user can view the dashboard; otherwise <c>false</c>.</returns>
        public bool CanViewDashboard(IPermittableObject item)
        {
            // Project managers and administrators skip the object check; everyone else needs a
            // permission directly on the item, since the check is shallow and does not look at
            // children.
            return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator)
                   || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow);
        }
    }
}
