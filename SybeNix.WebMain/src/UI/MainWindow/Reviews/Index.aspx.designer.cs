namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
	public partial class Index
	{
		protected global::System.Web.UI.WebControls.Localize Localize1;
		protected global::SybeNix.WebMain.UI.MainWindow.Reviews.TestCasesToReviewListControl TestCaseToReviewListControl;
		protected global::DevExpress.Web.ASPxCallbackPanel DetailsTopPanel;
		protected global::DevExpress.Web.PanelContent PanelContent2;
		protected global::SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.DisplayTestCaseControl DisplayTestCaseControlTop;
		protected global::DevExpress.Web.ASPxCallbackPanel DetailsMainPanel;
		protected global::DevExpress.Web.PanelContent PanelContent1;
		protected global::SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.DisplayTestCaseControl DisplayTestCaseControlBottom;
		protected global::SybeNix.WebMain.UI.MainWindow.Reviews.TestCaseReviewDetailControl TestCaseReviewDetailControl;
	}
}
