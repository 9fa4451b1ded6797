/*
 * Decides whether the current user may see a requirement document in the tree. Administrators and
 * project managers always may. Other users need some permission on the document, checked with Deep
 * child checking, before it is shown.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers
{
    public sealed class ReqDocumentTreeController : BusinessLogicUserActionControllerBase
    {
        #region Constructor

        public ReqDocumentTreeController(
            Project project, User user)
            : base(project, user)
        {
        }

        #endregion

        #region View

        public bool CanViewDocument(
            ReqDocument item)
        {
            return
                UserManager.UserHasRole(User, UserRole.Administrator) ||
                UserManager.UserHasRole(User, UserRole.ProjectManager) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Any, ChildCheckMode.Deep);
        }

        #endregion
    }
}
