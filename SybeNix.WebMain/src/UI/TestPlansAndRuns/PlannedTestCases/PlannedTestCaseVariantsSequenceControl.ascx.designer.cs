namespace SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases
{
	public partial class PlannedTestCaseVariantsSequenceControl
	{
		protected global::SybeNix.WebMain.Code.UI.PersistentStateGridView VariantsGridView;

		protected global::DevExpress.Web.ASPxButton buttonMoveUp;

		protected global::DevExpress.Web.ASPxButton buttonMoveDown;
	}
}
