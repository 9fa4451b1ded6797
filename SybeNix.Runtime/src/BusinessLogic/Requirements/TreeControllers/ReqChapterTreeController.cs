/*
 * Decides whether the current user may see a requirement chapter and whether a document or chapter
 * has chapters below it, for building the requirements tree. Child checks run a COUNT query
 * through the project's data querier, tagged with the ReqChapters cache entry.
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
    public sealed class ReqChapterTreeController : BusinessLogicTreeControllerBase
    {
        #region Constructor

        public ReqChapterTreeController(
            Project project, User user)
            : base(project, user)
        {
        }

        #endregion

        #region View

        /// <summary>
        /// Administrators and project managers always pass; anyone else needs some permission on
        /// the chapter, checked with Deep child checking.
        /// </summary>
        public bool CanViewChapter(
            ReqChapter item)
        {
            return
                UserManager.UserHasRole(User, UserRole.Administrator) ||
                UserManager.UserHasRole(User, UserRole.ProjectManager) ||
                Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.Any, ChildCheckMode.Deep);
        }

        #endregion

        #region Child checking

        /// <summary>
        /// Counts every chapter whose DocumentID matches, so nested chapters count too. A null
        /// item, or one with ID 0 or less, returns false without querying.
        /// </summary>
        public bool HasChildChapters(ReqDocument item)
        {
            if (item != null && item.ID > 0)
            {
                int anzChilds = ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                        $@"SELECT COUNT(*)
 	    								FROM [ReqChapters]
       									WHERE [DocumentID]={item.ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqChapters")));

                return Convert.ToInt32(anzChilds) > 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Looks only at direct children via ParentChapterID; for example, a chapter with one child
        /// returns true and a leaf returns false. The same null and ID guard applies.
        /// </summary>
        public bool HasChildChapters(ReqChapter item)
        {
            if (item != null && item.ID > 0)
            {
                int anzChilds = ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                        $@"SELECT COUNT(*)
 	    								FROM [ReqChapters]
       									WHERE [ParentChapterID]={item.ID}", new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ReqChapters")));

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
