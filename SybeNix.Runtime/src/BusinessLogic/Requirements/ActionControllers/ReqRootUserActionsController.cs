/*
 * Answers whether the user may run each action on the requirement root using roles alone, since
 * these checks take no object to test permissions against. The option to add a folder to the root
 * is shown only when the project setting enables requirement folders, separately from whether
 * adding is permitted.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers
{
    /// <summary>
    /// Specific Requirement Root actions
    /// </summary>
    public sealed class ReqRootUserActionsController : BusinessLogicUserActionControllerBase
    {
        public ReqRootUserActionsController(Project project, User user) : base(project, user)
        {
        }

        /// <summary>
        /// Paste on the root is not restricted and returns true.
        /// </summary>
        public bool CanPaste()
        {
            return true;
        }

        /// <summary>
        /// The same roles as import/export on a folder, without the object permission alternative.
        /// </summary>
        public bool CanImportExport()
        {
            return UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.ReqManager,
                                           BusinessLogic.UserManagement.UserRole.Administrator);
        }

        /// <summary>
        /// Depends only on the project setting and not on the user.
        /// </summary>
        public bool IsVisibleAddReqFolderToReqRoot()
        {
            return Project.Settings.ReqFoldersEnabled;
        }

        public bool CanAddNewReqDocument()
        {
            return UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.Administrator);
        }

        public bool CanAddNewReqFolder()
        {
            // ReqManager is not enough here, just as for adding on a folder.
            return UserManager.UserHasRole(User, BusinessLogic.UserManagement.UserRole.ProjectManager, BusinessLogic.UserManagement.UserRole.Administrator);
        }
    }
}
