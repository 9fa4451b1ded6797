/*
 * Decides whether the current user may see a requirement folder and whether a folder has
 * subfolders or documents, for building the requirements tree. The view check grants
 * administrators and project managers access outright and otherwise asks the permission manager
 * for any permission, with Deep child checking. Child checks run COUNT queries tagged with the
 * matching table's cache entry.
 */
using System;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers
{
    public sealed class ReqFolderTreeController : BusinessLogicUserActionControllerBase
    {
        #region Constructor

        public ReqFolderTreeController(
            Project project, User user)
            : base(project, user)
        {
        }

        #endregion

        #region View

        public bool CanViewFolder(
            ReqFolder item)
        {
            return
                UserManager.UserHasRole(User, UserRole.Administrator) ||
                UserManager.UserHasRole(User, UserRole.ProjectManager) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Any, ChildCheckMode.Deep);
        }

        #endregion

        #region Child checking

        /// <summary>
        /// Counts direct subfolders by ParentFolderID; a null folder, or one with ID 0 or less,
        /// returns false without a query.
        /// </summary>
        public bool HasChildFolders(ReqFolder item)
        {
            if (item != null && item.ID > 0)
            {
                int anzChilds = ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                        $@"SELECT COUNT(*)
 	    								FROM [ReqFolders]
       									WHERE [ParentFolderID]={item.ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqFolders")));

                return Convert.ToInt32(anzChilds) > 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts documents whose FolderID is this folder; for example, a folder holding two
        /// documents returns true. The same null and ID guard as above applies.
        /// </summary>
        public bool HasChildDocuments(ReqFolder item)
        {
            if (item != null && item.ID > 0)
            {
                int anzChilds = ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                        $@"SELECT COUNT(*)
 	    								FROM [ReqDocuments]
       									WHERE [FolderID]={item.ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqDocuments")));

                return Convert.ToInt32(anzChilds) > 0;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
