/*
 * Actions for the root of the test unit tree; the add URL is NoClick until the factory finds
 * adding allowed.
 */
using Ralvenor.VoyagerLibrary.WebForms;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
	public class TestUnitRootTreeUserAction
		: Base.TreeUserActionBase
	{
		public TestUnitRootTreeUserAction()
		{
			UrlAddTestUnit = NoClick;
		}

		//AddTestUnitRoot
		public bool CanAddTestUnit { get; set; }
		public string UrlAddTestUnit { get; set; }
	}
}
