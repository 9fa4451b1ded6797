/*
 * Answers, for one user and one project, whether each menu action is allowed. The constructor
 * works out two role flags once from the base class's Project and User. The Can methods combine
 * these flags with the project's load state and individual project settings. Both flags require a
 * loaded project and a non-empty user, and the project-manager flag also holds for administrators,
 * so actions gated on it are open to both roles. The flags are fixed at construction, so a change
 * of role or load state needs a new instance.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// This file maps all business logic actions the user can invoke in a context-free (user, project) manner to
    /// the boolean result, whether the user is permitted to invoke it on the specific project.
    /// </summary>
    public class ProjectUserActionsController : BusinessLogicUserActionControllerBase
    {
        private readonly bool _genericCanAdministrator;
        private readonly bool _genericCanProjectManager;

        public ProjectUserActionsController(
            Project project,
            User user)
            : base(project, user)
        {
            _genericCanAdministrator = Project.IsLoaded &&
                                       !DBObjectBase.IsNullOrEmpty(User) &&
                                       UserManager.UserHasRole(User, UserRole.Administrator);

            _genericCanProjectManager = Project.IsLoaded &&
                                        !DBObjectBase.IsNullOrEmpty(User) && UserManager.UserHasRole(User,
                                            UserRole.ProjectManager, UserRole.Administrator);
        }

        #region Project -> Project Summary

        public bool CanCopyProject()
        {
            return _genericCanAdministrator;
        }

        public bool CanMoveProject()
        {
            // Allowed only while no project is loaded, the reverse of the load checks in the other
            // project actions.
            return !Project.IsLoaded;
        }

        #endregion

        #region Project -> Search

        public bool CanSearch()
        {
            return Project.IsLoaded;
        }

        #endregion

        #region Project -> Close Project

        public bool CanCloseProject()
        {
            return Project.IsLoaded;
        }

        #endregion

        #region Project -> Refresh

        public bool CanRefreshProject()
        {
            return Project.IsLoaded;
        }

        #endregion

        #region Project -> Filter

        public bool CanFilter()
        {
            return Project.IsLoaded;
        }

        #endregion

        #region Project -> Project Settings

        public bool CanEditProjectSettings()
        {
            // Administrators always may edit. A project manager may only when
            // AllowProjectManagerEditProjectSettings is set, so with that setting false the result
            // is false.
            return _genericCanAdministrator || (_genericCanProjectManager && Project.Settings.AllowProjectManagerEditProjectSettings);
        }

        public bool CanEditUserManagement()
        {
            return _genericCanAdministrator;
        }

        public bool CanEditAttributeStyles()
        {
            return _genericCanProjectManager && Project.Settings.SettingsAttributeStyles.AttributesEnabled;
        }

        public bool CanEditVariants()
        {
            return _genericCanProjectManager && Project.Settings.RawUseTestVariants;
        }

        public bool CanEditQuickStyles()
        {
            return _genericCanProjectManager && Project.Settings.SettingsQuickStyles.AllowQuickTestCases;
        }

        public bool CanSendEMail()
        {
            return Project.IsLoaded;
        }

        public bool CanEditCannedExternalTools()
        { 
            // The administrator flag is checked first and already requires a loaded project. The
            // null-conditional checks make a null Settings object yield false instead of being
            // dereferenced.
            return _genericCanAdministrator && Project?.IsLoaded == true && Project.Settings?.EnableExternalToolCallingDuringTestRuns == true;
        }

        #endregion

        #region Project -> Project Settings -> Personal Settings

        public bool CanPersonalSettings()
        {
            return Project.IsLoaded && !DBObjectBase.IsNullOrEmpty(User);
        }

        #endregion
        #region Project -> Project Settings -> Jira

        public bool CanConfigureBugTracker()
        {
            // Checks roles only, without testing whether the project is loaded or the user is
            // non-empty, unlike the backup actions below.
            return UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager);
        }
        #endregion

        #region Project -> Project Settings -> Brand Management

        public bool CanOpenProjectInWeb()
        {
            return Project.IsLoaded && User != null;
        }

        public bool CanInviteWebAccessUsers()
        {
            // Re-checks load state and role on every call instead of using the constructor flags,
            // and tests User with != null rather than the empty check the flags use.
            return Project.IsLoaded && User != null && UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager);
        }

        #endregion

        #region Project -> Project Settings -> Backup

        public bool CanOptions()
        {
            // Returns true for every user and project state.
            return true;
        }

        public bool CanCreateBackup()
        {
            return Project.IsLoaded && User != null && UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager);
        }

        public bool CanRestoreBackup()
        {
            return Project.IsLoaded && User != null && UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager); ;
        }

        public bool CanConfigureBackup()
        {
            return Project.IsLoaded && User != null && UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager);
        }

        #endregion
    }
}
