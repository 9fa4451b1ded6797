namespace SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases
{
	public partial class TestResultAttachmentsControl
	{
		protected global::DevExpress.Web.ASPxPanel TestResultAttachmentsPanel;

		protected global::DevExpress.Web.ASPxPanel NoItemPanel;

		protected global::System.Web.UI.WebControls.Localize Localize1;

		protected global::DevExpress.Web.ASPxGridView AttachmentsGridView;

		protected global::System.Web.UI.WebControls.ObjectDataSource AttachmentsDataSource;

		protected global::DevExpress.Web.ASPxLabel AttachmentCountLabel;

		protected global::System.Web.UI.WebControls.Panel UploadPanel;

		protected global::System.Web.UI.WebControls.Localize Localize2;

		protected global::DevExpress.Web.ASPxUploadControl UploadAttachment;
	}
}
