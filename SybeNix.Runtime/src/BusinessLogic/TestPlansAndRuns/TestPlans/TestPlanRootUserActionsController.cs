using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
	/// <summary>
	/// The root has no object permissions; its rules follow the role rules of test containers and plans.
	/// </summary>
	public class TestPlanRootUserActionsController : BusinessLogicUserActionControllerBase
	{
		public TestPlanRootUserActionsController(Project project, User user) : base(project, user)
		{
		}

		public bool CanAddTestPlanToTestPlanRoot()
		{
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator);
		}

		public bool CanAddTestContainerToTestPlanRoot()
		{
			return CanAddTestPlanToTestPlanRoot();
		}

		/// <summary>
		/// Visibility depends only on the project setting, not on the user.
		/// </summary>
		public bool IsVisibleAddTestContainerToTestPlanRoot()
		{
			return Project.Settings.TestContainersEnabled;
		}

		public bool CanPasteToTestPlanRoot()
		{
			return CanAddTestPlanToTestPlanRoot();
		}

		public bool CanSortTestPlanRootChildren()
		{
			return CanAddTestPlanToTestPlanRoot();
		}

		public bool CanShowLastCommentImportResultsFromBugTracker()
		{
			if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
			{
				BugTrackerModuleBase mod = Project.Context.Host.BugTrackerModule;
				return mod != null && mod.IsEnabled && mod.EnableImportTestRunCommentsFromBugTracker;
			}

			return false;
		}

		public bool CanImportCommentsFromBugTracker()
		{
			return CanShowLastCommentImportResultsFromBugTracker();
		}
	}
}
