/*
 * Answers whether a user may perform test environment actions. The answers depend on the user's
 * roles and, for bug tracker comment imports, also on the settings of the host's bug tracker
 * module.
 */
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    public class TestEnvironmentUserActionsController
        :
        BusinessLogicUserActionControllerBase
    {
        public TestEnvironmentUserActionsController(Project project, User user)
            :
            base(project, user)
        {
        }

        /// <summary>
        /// The item is not consulted: editing is decided by role alone, through UserHasRole over
        /// ProjectManager, TestManager, Administrator and Tester.
        /// </summary>
        public bool CanEditTestEnvironment(TestEnvironment item)
        {
            return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator, UserRole.Tester);
        }

        /// <summary>
        /// Requires the ProjectManager or Administrator role and a host bug tracker module that
        /// exists, is enabled and allows importing test run comments. The null check comes first,
        /// so a missing module yields false.
        /// </summary>
        public bool CanShowLastCommentImportResultsFromBugTracker(TestEnvironment item)
        {
            if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
            {
                BugTrackerModuleBase module = Project.Context.Host.BugTrackerModule;
                return module != null && module.IsEnabled && module.EnableImportTestRunCommentsFromBugTracker;
            }
            else
                return false;
        }

        /// <summary>
        /// Uses the same rule as CanShowLastCommentImportResultsFromBugTracker, so both methods
        /// always give the same answer.
        /// </summary>
        public bool CanImportCommentsFromBugTracker(TestEnvironment item)
        {
            if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
            {
                BugTrackerModuleBase module = Project.Context.Host.BugTrackerModule;
                return module != null && module.IsEnabled && module.EnableImportTestRunCommentsFromBugTracker;
            }
            else
                return false;
        }
    }
}
