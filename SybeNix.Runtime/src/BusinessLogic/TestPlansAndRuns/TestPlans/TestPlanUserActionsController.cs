using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
	/// <summary>
	/// The role rules of test plans, in step with those of the test containers that hold them.
	/// </summary>
	public class TestPlanUserActionsController : BusinessLogicUserActionControllerBase
	{
		public TestPlanUserActionsController(Project project, User user) : base(project, user)
		{
		}

		/// <summary>
		/// Testers may edit plans, though they may not add to, copy or delete them.
		/// </summary>
		/// <summary>
		/// Project managers and administrators, with an enabled bug tracker that imports comments.
		/// </summary>
		public bool CanImportCommentsFromBugTracker(TestPlan testPlan)
		{
			var bugTrackerModule = Project.Context.Host.BugTrackerModule;
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator)
				&& bugTrackerModule != null && bugTrackerModule.IsEnabled && bugTrackerModule.EnableImportTestRunCommentsFromBugTracker;
		}

		public bool CanShowLastCommentImportResultsFromBugTracker(TestPlan testPlan)
		{
			return CanImportCommentsFromBugTracker(testPlan);
		}

		public bool CanEditTestPlan(TestPlan testPlan)
		{
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator, UserRole.Tester);
		}

		public bool CanAddTestUnitsAndTestCasesToTestPlan(TestPlan testPlan)
		{
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator);
		}

		/// <summary>
		/// Running tests is the testers' work, so they may start runs as the managers may.
		/// </summary>
		public bool CanStartNewTestRunOnTestPlan(TestPlan testPlan)
		{
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator, UserRole.Tester);
		}

		public bool CanCopyTestPlan(TestPlan testPlan)
		{
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator);
		}

		public bool CanCutTestPlan(TestPlan testPlan)
		{
			return CanCopyTestPlan(testPlan);
		}

		/// <summary>
		/// A plan holding a run imported from a vendor package cannot be deleted.
		/// </summary>
		public bool CanDeleteTestPlan(TestPlan testPlan)
		{
			return CanCopyTestPlan(testPlan) && testPlan.TestRuns.All(run => run.VendorImportSource == null);
		}

		/// <summary>
		/// Archiving and restoring from the archive are for administrators only.
		/// </summary>
		public bool CanArchiveTestPlan(TestPlan testPlan)
		{
			return UserManager.UserHasRole(User, UserRole.Administrator);
		}

		/// <summary>
		/// Copying a plan as a new one is for administrators only, as for test containers.
		/// </summary>
		public bool CanCopyAsNewTestPlan(TestPlan testPlan)
		{
			return UserManager.UserHasRole(User, UserRole.Administrator);
		}
	}
}
