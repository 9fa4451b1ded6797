using Ralvenor.VoyagerLibrary.WebForms;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
	/// <summary>
	/// Action flags and URLs for a test unit node. All four URLs start as NoClick, and the factory
	/// replaces each one only when the matching flag is true. A disallowed action is therefore
	/// never left with a null URL in the JSON sent to the client.
	/// </summary>
	public class TestUnitTreeUserAction
		: Base.TreeUserActionBase
	{
		public TestUnitTreeUserAction()
		{
			UrlAddTestCase = NoClick;
			UrlAddTestUnit = NoClick;
			UrlDeleteTestUnit = NoClick;
			UrlEditTestUnit = NoClick;
		}

		//AddTestCase
		public bool CanAddTestCase { get; set; }
		public string UrlAddTestCase { get; set; }
		//AddTestUnit
		public bool CanAddTestUnit { get; set; }
		public string UrlAddTestUnit { get; set; }
		//EditTestUnit
		public bool CanEditTestUnit
		{
			get;
			set;
		}
		public string UrlEditTestUnit
		{
			get;
			set;
		}
		//DeleteTestUnit
		public bool CanDeleteTestUnit
		{
			get;
			set;
		}
		public string UrlDeleteTestUnit
		{
			get;
			set;
		}
	}
}
