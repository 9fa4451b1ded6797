/*
 * Decides which root nodes of a project tree a user may see. Each Can method first grants access
 * by role and otherwise scans the root items for one the user has permission on, stopping at the
 * first match. The workbook root depends only on the review setting. Test containers and
 * requirement folders are scanned only when the project enables them. ValidateObjectEventArgs
 * carries a DBObjectBase to event handlers.
 */
using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Base
{
    public class RootNodeTreeController : BusinessLogicTreeControllerBase
    {
        public RootNodeTreeController(Project project, User user) : base(project, user)
        {
        }

        public bool CanViewWorkbook()
        {
            // False unless the project is loaded and has review settings; otherwise EnableReview
            // decides.
            if (Project is { IsLoaded: true, Settings: { ReviewSettings: { } reviewSettings } })
            {
                return reviewSettings.EnableReview;
            }

            return false;
        }

        public bool CanViewTestPlanRoot()
        {
            // The Tester role is enough for the test plan root but not for the test unit root.
            return UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager, UserRole.Tester) ||
                   hasPermissionsOnAnyRootTestContainerOrTestPlan(Project, User);
        }

        public bool CanViewTestUnitRoot()
        {
            return UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.TestManager) ||
                   hasPermissionsOnAnyRootTestUnit(Project, User);
        }

        public bool CanViewReqRoot()
        {
            // Both requirements and requirement folders must be enabled; otherwise the root stays
            // hidden whatever the user's roles.
            if (Project is { Settings: { RequirementsEnabled: true, ReqFoldersEnabled: true } })
            {
                return UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager, UserRole.ReqManager) ||
                       hasPermissionsOnAnyRootReqFolderOrReqDocument(Project, User);
            }

            return false;
        }

        /// <summary>
        /// Checks root folders before root documents and returns true at the first one the user can
        /// view.
        /// </summary>
        private static bool hasPermissionsOnAnyRootReqFolderOrReqDocument(Project project, User currentUser)
        {
            if (project.Settings.ReqFoldersEnabled)
            {
                ReqFolderTreeController reqFolderTreeController = new(project, currentUser);
                if (project.RequirementsManager.GetRootFolders().Any(reqFolderTreeController.CanViewFolder))
                {
                    return true;
                }
            }

            ReqDocumentTreeController reqDocumentTreeController = new(project, currentUser);
            return project.RequirementsManager.GetRootDocuments().Any(reqDocumentTreeController.CanViewDocument);
        }

        private static bool hasPermissionsOnAnyRootTestContainerOrTestPlan(Project? project, User? currentUser)
        {
            // Inactive containers count only when the user's tree setting shows them; a null user
            // or missing settings means false.
            bool showInactiveItems = currentUser?.ProjectSettings?.TreeShowInactiveItems ?? false;
            // Null containers are skipped. Administrators see any container, including archived
            // ones. Other users never see archived containers. Project managers see any
            // non-archived one, and everyone else needs some permission on the container or its
            // descendants (Deep).
            if ((project?.Settings?.TestContainersEnabled ?? false) && project.TestContainerManager.GetRootTestContainers().Any(testContainer => testContainer is not null && (showInactiveItems || testContainer.IsActive) &&
                    (UserManager.UserHasRole(currentUser, UserRole.Administrator) ||
                     !testContainer.IsArchive &&
                     (UserManager.UserHasRole(currentUser, UserRole.ProjectManager) ||
                      project.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, testContainer, AllowedObjectPermissions.Any, ChildCheckMode.Deep))))) return true;

            // A null project, or a null result, gives false.
            TestPlanCollection? rootTestPlans = project?.TestPlanManager.GetAllRootTestPlans();
            if (rootTestPlans is null)
            {
                return false;
            }

            // Root test plans are checked with ChildCheckMode.Shallow, unlike the Deep check used
            // for containers and test units.
            return rootTestPlans.Any(testPlan => project!.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, testPlan, AllowedObjectPermissions.Any, ChildCheckMode.Shallow));
        }

        private static bool hasPermissionsOnAnyRootTestUnit(Project project, User currentUser)
        {
            return project.TestUnitManager.GetRootTestUnits().Any(rootTestUnit => project.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, rootTestUnit, AllowedObjectPermissions.Any, ChildCheckMode.Deep));
        }
    }

    /// <summary>
    /// The object is fixed at construction and read-only afterwards.
    /// </summary>
    public class ValidateObjectEventArgs(DBObjectBase obj) : EventArgs
    {
        public DBObjectBase Obj { get; } = obj;
    }

}
