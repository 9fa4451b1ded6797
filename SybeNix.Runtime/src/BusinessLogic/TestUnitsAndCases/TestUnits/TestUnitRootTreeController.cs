using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
	/// <summary>
	/// Business logic controller for the test unit root tree.
	/// </summary>
	public class TestUnitRootTreeController : BusinessLogicUserActionControllerBase
	{
		public TestUnitRootTreeController(Project project, User user) : base(project, user)
		{
		}

		/// <summary>
		/// The root's details page shows what the root itself shows, so it needs the same right.
		/// </summary>
		public bool CanViewDetailsHtmlContent()
		{
			return new RootNodeTreeController(Project, User).CanViewTestUnitRoot();
		}
	}
}
