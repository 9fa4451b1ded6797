namespace SybeNix.WebMain.UI.MainWindow.Packages
{
	public partial class DashboardControl
	{
		protected global::DevExpress.XtraCharts.Web.WebChartControl DashboardTestResultsChartControl;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow PackageNamePanel;
		protected global::System.Web.UI.WebControls.Localize Localize1;
		protected global::System.Web.UI.WebControls.Literal PackageNameLabel;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow TestPlansSummaryPanel;
		protected global::System.Web.UI.WebControls.Localize Localize2;
		protected global::System.Web.UI.WebControls.Literal TestPlansSummaryLabel;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow TestPackagesSummaryPanel;
		protected global::System.Web.UI.WebControls.Localize Localize3;
		protected global::System.Web.UI.WebControls.Literal TestPackagesSummaryLabel;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow TestRunsSummaryPanel;
		protected global::System.Web.UI.WebControls.Localize Localize4;
		protected global::System.Web.UI.WebControls.Literal TestRunsSummaryLabel;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow ModifiedPanel;
		protected global::System.Web.UI.WebControls.Localize Localize5;
		protected global::System.Web.UI.WebControls.Literal ModifiedLabel;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow CreatedPanel;
		protected global::System.Web.UI.WebControls.Localize Localize6;
		protected global::System.Web.UI.WebControls.Literal CreatedLabel;
		protected global::System.Web.UI.WebControls.Localize Localize8;
		protected global::System.Web.UI.WebControls.Localize Localize9;
		protected global::System.Web.UI.WebControls.Localize Localize10;
		protected global::System.Web.UI.WebControls.Repeater DashboardChartLegendRepeater;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow ChartLegendSummary;
		protected global::System.Web.UI.WebControls.Localize Localize11;
		protected global::System.Web.UI.WebControls.Literal ChartLegendSummaryTotalSummaryCountItemsControl;
		protected global::System.Web.UI.WebControls.Literal ChartLegendSummaryTotalSummaryPercentControl;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow DashboardMenuCell;
		protected global::DevExpress.Web.ASPxButton ASPxPopupMenuClientLinkControl;
		protected global::DevExpress.Web.ASPxPopupMenu ASPxPopupMenu1;
	}
}
