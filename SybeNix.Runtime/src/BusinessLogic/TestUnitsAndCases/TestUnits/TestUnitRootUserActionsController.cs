/*
 * Answers whether a user may act on the root of the test unit tree. Project managers and
 * administrators may add, paste, import and export test units, and export test cases to Excel.
 * Pasting and Excel export reuse the add and import/export checks. Both bug tracker actions also
 * need the host's bug tracker module to be present, enabled and set to allow test case import.
 */
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
	/// <summary>
	/// The root has no object permissions, so only role checks apply.
	/// </summary>
	public class TestUnitRootUserActionsController : BusinessLogicUserActionControllerBase
	{
		public TestUnitRootUserActionsController(Project project, User user) : base(project, user)
		{
		}

		public bool CanAddNewTestUnit()
		{
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator);
		}

		public bool CanPaste()
		{
			return CanAddNewTestUnit();
		}

		public bool CanImportExport()
		{
			return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator);
		}

		public bool CanExportTestCasesToExcel()
		{
			return CanImportExport();
		}

		public bool CanUpdateTestCasesFromBugTracker()
		{
			if (UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.Administrator))
			{
				// A null module means none is configured. The null check runs before the module's
				// flags are read.
				BugTrackerModuleBase mod = Project.Context.Host.BugTrackerModule;
				return (mod != null) && (mod.IsEnabled && mod.EnableTestCaseImportFromBugTracker);
			}

			return false;
		}

		public bool CanImportTestCasesFromBugTracker()
		{
			return CanUpdateTestCasesFromBugTracker();
		}
	}
}
