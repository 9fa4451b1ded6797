namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
	public partial class CurrentTestRuns
	{
		protected global::System.Web.UI.WebControls.Localize Localize1;

		protected global::System.Web.UI.WebControls.HyperLink HyperLink1;

		protected global::SybeNix.WebMain.Code.UI.PersistentStateGridView TestRunsGridView;

		protected global::DevExpress.Web.ASPxCallback CurrentTestRunsCallback;
	}
}
