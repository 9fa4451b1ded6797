/*
 * Decides, for each test unit, whether the user may write to it, and derives every edit, delete,
 * copy, cut, drag, paste, add and import/export action from that one check. Updating test cases
 * from the bug tracker depends only on the user's role and the host's bug tracker module, not on
 * the unit passed in. Quick test cases also need the project's quick-style setting.
 */
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
	public class TestUnitUserActionsController : BusinessLogicUserActionControllerBase
	{
		public TestUnitUserActionsController(Project project, User user) : base(project, user)
		{
		}

		/// <summary>
		/// Administrators and project managers may always write; everyone else needs full access
		/// to the unit.
		/// </summary>
		private bool CanWrite(TestUnit item)
		{
			// The || short-circuits, so the object permission lookup on the unit runs only when
			// the user has neither role.
			return UserManager.UserHasRole(User, UserRole.Administrator, UserRole.ProjectManager)
				|| Project.ObjectPermissionManager.HasUserPermissionOnObject(User, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
		}

		public bool CanEditTestUnit(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanDeleteTestUnit(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanCopyTestUnit(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanCutTestUnit(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanDragTestUnit(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanPasteToTestUnit(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanAddTestUnit(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanAddTestCase(TestUnit item)
		{
			return CanWrite(item);
		}

		/// <summary>
		/// Quick test cases need the project setting besides the right to add test cases.
		/// </summary>
		public bool CanAddQuickTestCase(TestUnit item)
		{
			// The setting is read first, so when it is off the write check is never evaluated.
			return Project.Settings.SettingsQuickStyles.AllowQuickTestCases && CanAddTestCase(item);
		}

		public bool CanImportExport(TestUnit item)
		{
			return CanWrite(item);
		}

		public bool CanUpdateTestCasesFromBugTracker(TestUnit item)
		{
			if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
			{
				BugTrackerModuleBase mod = Project.Context.Host.BugTrackerModule;
				// This is true only when a module exists, is enabled and has test case import
				// turned on. A null module gives false without its flags being read.
				return (mod != null) && (mod.IsEnabled && mod.EnableTestCaseImportFromBugTracker);
			}

			return false;
		}

		/// <summary>
		/// Importing issues as test cases also writes into the unit.
		/// </summary>
		public bool CanImportTestCasesFromBugTracker(TestUnit item)
		{
			return CanUpdateTestCasesFromBugTracker(item) && CanWrite(item);
		}
	}
}
