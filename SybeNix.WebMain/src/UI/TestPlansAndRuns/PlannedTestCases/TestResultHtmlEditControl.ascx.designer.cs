namespace SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases
{
	public partial class TestResultHtmlEditControl
	{
		protected global::DevExpress.Web.ASPxMemo TextMarkdownTextBox;

		protected global::DevExpress.Web.ASPxHtmlEditor.ASPxHtmlEditor TextHtmlTextBox;
	}
}
