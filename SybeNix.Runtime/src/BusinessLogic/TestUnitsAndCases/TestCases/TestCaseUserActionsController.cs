/*
 * Answers whether the controller's user may act on a test case, using the project's object
 * permission manager or the user's roles. Most actions share one write-access check on the test
 * case. Viewing uses an any-permission check instead. Updating from the bug tracker depends on
 * role and module settings.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	public class TestCaseUserActionsController : BusinessLogicUserActionControllerBase
	{
		public TestCaseUserActionsController(Project project, User user) : base(project, user)
		{
		}

		#region Regular

		public bool CanViewTestCase(TestCase testCase)
		{
			// Asks about the controller's user with AllowedObjectPermissions.Any and
			// ChildCheckMode.Shallow, so any permission on the object is enough.
			bool canView = Project.ObjectPermissionManager.HasUserPermissionOnObject(User, testCase, AllowedObjectPermissions.Any, ChildCheckMode.Shallow);
			return canView;
		}

		public bool CanEditTestCase(TestCase item)
		{
			// Unlike CanViewTestCase, no user is passed, so whose access is checked is decided
			// inside the permission manager.
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		public bool CanDeleteTestCase(TestCase item)
		{
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		public bool CanCopyTestCase(TestCase item)
		{
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		public bool CanCutTestCase(TestCase item)
		{
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		public bool CanShowLinkedItems(TestCase item)
		{
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		public bool CanExportTestCasesToExcel(TestCase item)
		{
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		public bool CanImportExport(TestCase item)
		{
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		public bool CanUpdateTestCasesFromBugTracker(TestCase item)
		{
			// Only project managers or administrators qualify. Even then, a missing bug tracker
			// module, a disabled module or disabled test case import gives false.
			if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
			{
				BugTrackerModuleBase mod = Project.Context.Host.BugTrackerModule;
				return (mod != null) && (mod.IsEnabled && mod.EnableTestCaseImportFromBugTracker);
			}

			return false;
		}

		public bool CanDragTestCase(TestCase item)
		{
			return Project.ObjectPermissionManager.UserHasWriteAbleAccessToObject(item);
		}

		#endregion
	}
}
