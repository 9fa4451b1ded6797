/*
 * Holds the project, and for the derived controllers the user, that business logic works against.
 * BusinessLogicUserActionControllerBase also decides whether that user may reorder an item, using
 * UserManager roles and the project's ObjectPermissionManager.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Base
{
    public abstract class BusinessLogicControllerBase
    {
        protected BusinessLogicControllerBase(Project project)
        {
            this.Project = project;
        }

        public Project Project { get; }
    }

    public class BusinessLogicTreeControllerBase : BusinessLogicControllerBase
    {
        public BusinessLogicTreeControllerBase(Project project, User user) : base(project)
        {
            this.User = user;
        }

        public User User { get; }
    }

    public class BusinessLogicUserActionControllerBase : BusinessLogicControllerBase
    {
        public BusinessLogicUserActionControllerBase(Project project, User user) : base(project)
        {
            this.User = user;
        }

        public User User { get; }

        /// <summary>
        /// Moving up uses the same permission rule as moving down, so changing CanMoveItemDown
        /// changes both.
        /// </summary>
        public bool CanMoveItemUp(DBObjectBase item)
        {
            return CanMoveItemDown(item);
        }

        /// <summary>
        /// Administrators and project managers may always move items. Test managers may move an
        /// item only when Project.ObjectPermissionManager reports write access to it. Any other
        /// role gets false.
        /// </summary>
        public bool CanMoveItemDown(DBObjectBase item)
        {
            return (UserManager.UserHasRole(this.User, UserRole.Administrator, UserRole.ProjectManager) ||
                   (UserManager.UserHasRole(this.User, UserRole.TestManager)
                   && Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item)));
        }
    }
}
