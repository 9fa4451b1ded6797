namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
	public partial class TestCaseReviewDetailControl
	{
		protected global::DevExpress.Web.ASPxMemo TestCaseEditReviewCommentControl;
		protected global::DevExpress.Web.ASPxComboBox TestCaseEditReviewStatusControl;
		protected global::DevExpress.Web.ASPxButton CmdSave;
		protected global::DevExpress.Web.ASPxCallback TestCaseEditReviewCallback;
	}
}
