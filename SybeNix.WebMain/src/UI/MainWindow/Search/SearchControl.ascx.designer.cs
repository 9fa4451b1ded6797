namespace SybeNix.WebMain.UI.MainWindow.Search
{
	public partial class SearchControl
	{
		protected global::System.Web.UI.WebControls.Panel SearchPanel;
		protected global::DevExpress.Web.ASPxTextBox SearchTextControl;
		protected global::DevExpress.Web.ASPxButton CmdSearch;
		protected global::DevExpress.Web.ASPxGridView SearchResultControl;
	}
}
