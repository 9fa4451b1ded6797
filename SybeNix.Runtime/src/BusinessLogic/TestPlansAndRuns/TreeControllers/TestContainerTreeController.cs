/*
 * Answers visibility questions about test containers for the project and user passed to the
 * constructor. Each check combines role tests from UserManager with object permission lookups
 * through the project's ObjectPermissionManager.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers
{
    public sealed class TestContainerTreeController : BusinessLogicTreeControllerBase
    {
        public TestContainerTreeController(Project project, User user)
            : base(project, user)
        {
        }

        public bool CanViewTestContainer(TestContainer testContainer)
        {
            // Administrators pass even for archived containers. Other users need a non-archived
            // container plus either the ProjectManager role or any permission found with
            // ChildCheckMode.Deep.
            return UserManager.UserHasRole(User, UserRole.Administrator)
                || (!testContainer.IsArchive && (UserManager.UserHasRole(User, UserRole.ProjectManager)
                    || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, testContainer, AllowedObjectPermissions.Any, ChildCheckMode.Deep)));
        }

        public bool CanViewDashboard(IPermittableObject item)
        {
            // This check ignores archive state and uses Shallow mode.
            return UserManager.UserHasRole(User, UserRole.ProjectManager)
                || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow);
        }

        public bool CanViewChildren(TestContainer item)
        {
            // The item argument is not read, so the result depends only on whether the user holds
            // one of these four roles.
            return UserManager.UserHasRole(User,
                UserRole.Administrator,
                UserRole.ProjectManager,
                UserRole.TestManager,
                UserRole.Tester);
        }
    }
}
