using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers {

	public class TestContainerUserActionsController : BusinessLogicUserActionControllerBase {

		public TestContainerUserActionsController(Project project, User user) : base(project, user) {
		}

		/// <summary>
		/// Managers and administrators may delete only when no run anywhere beneath the container
		/// came from a vendor import; an empty container can always be deleted.
		/// </summary>
		public bool CanDeleteTestContainer(TestContainer testContainer) {
			if (UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator)) {
				return testContainer.ChildTestPlansDeepFlat.All(plan => plan.TestRuns.All(run => run.VendorImportSource == null));
			} else {
				return false;
			}
		}

		public bool CanCopyTestContainer(TestContainer testContainer) {
			return UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator);
		}

		public bool CanCutTestContainer(TestContainer testContainer) {
			return UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator);
		}

		public bool CanPasteToTestContainer(TestContainer testContainer) {
			// Paste and sort follow the same role rule as copy.
			return this.CanCopyTestContainer(testContainer);
		}

		public bool CanSortChildren(TestContainer testContainer) {
			return this.CanCopyTestContainer(testContainer);
		}

		/// <summary>
		/// Designates if the current user can add new test container to the test container passed in
		/// as a parameter
		/// </summary>
		/// <param name="testContainer">Test container to which the new test container would be added</param>
		/// <returns>True if the operation is allowed, false if not.</returns>
		public bool CanAddNewTestContainerToTestContainer(TestContainer testContainer) {
			return UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator);
		}

		/// <summary>
		/// Designates if the current user can add new test plan to the test container passed in 
		/// as a parameter
		/// </summary>
		/// <param name="testContainer">Test container to which the new test plan would be added</param>
		/// <returns>True if the operation is allowed, false if not</returns>
		public bool CanAddNewTestPlanToTestContainer(TestContainer testContainer) {
			return UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator);
		}

		/// <summary>
		/// Designates if the current user can edit a test container passed in as a parameter
		/// </summary>
		/// <param name="testContainer">Test container to be edited</param>
		/// <returns>True if the test container can be edited, false if not</returns>
		public bool CanEditTestContainer(TestContainer testContainer) {
			// Testers may edit containers, though they may not add to, copy or delete them.
			return UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.TestManager, UserRole.Administrator, UserRole.Tester);
		}

		public bool CanArchiveTestContainer(TestContainer testContainer) {
			// Archiving is for administrators only and is refused if the container is already
			// archived.
			return testContainer.IsArchive == false && UserManagement.UserManager.UserHasRole(this.User, UserRole.Administrator);
		}

		public bool CanCopyAsNewTestContainer(TestContainer testContainer) {
			return UserManagement.UserManager.UserHasRole(this.User, UserRole.Administrator);
		}

		public bool CanCopyPackage(TestContainer testContainer) {
			// Only packages can be copied this way, and only by administrators.
			return testContainer.IsPackage && UserManagement.UserManager.UserHasRole(this.User, UserRole.Administrator);
		}

		public bool CanShowLastCommentImportResultsFromBugTracker(TestContainer item) {
			if (UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.Administrator)) {

				BugTracker.BugTrackerModuleBase bugTrackerModule = this.Project.Context.Host.BugTrackerModule;
				// Needs an enabled bug tracker module with comment import switched on; a missing
				// module gives false rather than an error.
				return bugTrackerModule != null && bugTrackerModule.IsEnabled && bugTrackerModule.EnableImportTestRunCommentsFromBugTracker;
			} else {
				return false;
			}
		}

		public bool CanImportCommentsFromBugTracker(TestContainer item) {
			if (UserManagement.UserManager.UserHasRole(this.User, UserRole.ProjectManager, UserRole.Administrator)) {

				BugTracker.BugTrackerModuleBase bugTrackerModule = this.Project.Context.Host.BugTrackerModule;
				return bugTrackerModule != null && bugTrackerModule.IsEnabled && bugTrackerModule.EnableImportTestRunCommentsFromBugTracker;
			} else {
				return false;
			}
		}

	}

}
