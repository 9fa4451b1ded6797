namespace SybeNix.WebMain.UI.MainWindow.Packages
{
	public partial class PackageTestCasesControl
	{
		protected global::DevExpress.Web.ASPxPanel NoItemPanel;
		protected global::System.Web.UI.WebControls.Localize Localize1;
		protected global::DevExpress.Web.ASPxTimer UpdateLockedColumnTimer;
		protected global::DevExpress.Web.ASPxCallback TestCasesCallback;
		protected global::DevExpress.Web.ASPxPopupControl BatchEditItemsPopup;
		protected global::DevExpress.Web.ASPxLabel SelectedRowCountLabel;
		protected global::DevExpress.Web.ASPxComboBox BatchEditItemsTestResultComboBox;
		protected global::System.Web.UI.WebControls.ObjectDataSource BatchEditItemsTestResultComboBoxDataSource;
		protected global::DevExpress.Web.ASPxMemo BatchEditItemsDescriptionMemo;
		protected global::DevExpress.Web.ASPxGridView TestCasesGridView;
		protected global::DevExpress.Web.ASPxPanel TestCasesFurtherActionsPanel;
		protected global::DevExpress.Web.ASPxButton BatchEditItems;
	}
}
