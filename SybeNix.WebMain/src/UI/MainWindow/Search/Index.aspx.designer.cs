namespace SybeNix.WebMain.UI.MainWindow.Search
{
	public partial class Index
	{
		protected global::System.Web.UI.WebControls.Localize Localize1;
		protected global::SybeNix.WebMain.UI.MainWindow.Search.SearchControl SearchControl;
		protected global::DevExpress.Web.ASPxCallbackPanel DetailsPanel;
	}
}
