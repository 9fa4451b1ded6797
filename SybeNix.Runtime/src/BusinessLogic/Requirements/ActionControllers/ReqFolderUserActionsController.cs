/*
 * Answers whether the user may run each action on a requirement folder. Every check except
 * CanPaste passes if the user has one of the listed roles, or if the project's object permission
 * manager grants the user a permission on the folder in shallow check mode. ReqManager counts for
 * import/export, delete, copy, cut and edit, but not for adding documents or folders. Copy needs
 * only Read permission, while the other item checks need FullAccess.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers
{
    /// <summary>
    /// Specific Requirement Folder actions
    /// </summary>
    public sealed class ReqFolderUserActionsController : BusinessLogicUserActionControllerBase
    {
        public ReqFolderUserActionsController(Project project, User user) : base(project, user)
        {
        }

        /// <summary>
        /// Paste is not restricted by role or permission and returns true.
        /// </summary>
        public bool CanPaste()
        {
            return true;
        }

        /// <summary>
        /// ProjectManager, ReqManager or Administrator, or FullAccess on the folder.
        /// </summary>
        public bool CanImportExport(ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.ReqManager,
                                        BusinessLogic.UserManagement.UserRole.Administrator) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }

        /// <summary>
        /// Only ProjectManager or Administrator count here. A ReqManager needs FullAccess on the
        /// folder.
        /// </summary>
        public bool CanAddNewReqDocument(ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.Administrator) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }

        /// <summary>
        /// Same rule as adding a document: ProjectManager or Administrator, otherwise FullAccess on
        /// the folder.
        /// </summary>
        public bool CanAddNewReqFolder(ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.Administrator) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }

        /// <summary>
        /// ProjectManager, ReqManager or Administrator, or FullAccess on the folder.
        /// </summary>
        public bool CanDeleteReqFolder(ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.ReqManager,
                                        BusinessLogic.UserManagement.UserRole.Administrator) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }

        /// <summary>
        /// The only folder check that accepts Read permission in place of FullAccess.
        /// </summary>
        public bool CanCopyReqFolder(ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.ReqManager,
                                        BusinessLogic.UserManagement.UserRole.Administrator) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Read, ChildCheckMode.Shallow);
        }

        /// <summary>
        /// Same rule as delete: the three roles, or FullAccess on the folder.
        /// </summary>
        public bool CanCutReqFolder(ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.ReqManager,
                                        BusinessLogic.UserManagement.UserRole.Administrator) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }

        /// <summary>
        /// The three roles, or FullAccess on the folder.
        /// </summary>
        public bool CanEditReqFolder(ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.ReqManager,
                                        BusinessLogic.UserManagement.UserRole.Administrator) || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }
    }
}
