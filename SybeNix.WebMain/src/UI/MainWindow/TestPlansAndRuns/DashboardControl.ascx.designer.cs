namespace SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns
{
    public partial class DashboardControl
    {
        protected DevExpress.XtraCharts.Web.WebChartControl DashboardTestResultsChartControl;
        protected System.Web.UI.HtmlControls.HtmlTableRow PackageNamePanel;
        protected System.Web.UI.WebControls.Literal NodeTypeName;
        protected System.Web.UI.WebControls.Literal TestObjectNameLabel;
        protected System.Web.UI.HtmlControls.HtmlTableRow TestPlansSummaryPanel;
        protected System.Web.UI.WebControls.Localize Localize2;
        protected System.Web.UI.WebControls.Literal TestPlansSummaryLabel;
        protected System.Web.UI.HtmlControls.HtmlTableRow TestPackagesSummaryPanel;
        protected System.Web.UI.WebControls.Localize Localize3;
        protected System.Web.UI.WebControls.Literal TestPackagesSummaryLabel;
        protected System.Web.UI.HtmlControls.HtmlTableRow TestRunsSummaryPanel;
        protected System.Web.UI.WebControls.Localize Localize4;
        protected System.Web.UI.WebControls.Literal TestRunsSummaryLabel;
        protected System.Web.UI.HtmlControls.HtmlTableRow SpacerPanel;
        protected System.Web.UI.HtmlControls.HtmlTableRow ModifiedPanel;
        protected System.Web.UI.WebControls.Localize Localize5;
        protected System.Web.UI.WebControls.Literal ModifiedLabel;
        protected System.Web.UI.HtmlControls.HtmlTableRow CreatedPanel;
        protected System.Web.UI.WebControls.Localize Localize6;
        protected System.Web.UI.WebControls.Literal CreatedLabel;
        protected System.Web.UI.WebControls.Localize Localize8;
        protected System.Web.UI.WebControls.Localize Localize9;
        protected System.Web.UI.WebControls.Localize Localize10;
        protected System.Web.UI.WebControls.Repeater DashboardChartLegendRepeater;
        protected System.Web.UI.HtmlControls.HtmlTableRow ChartLegendSummary;
        protected System.Web.UI.WebControls.Localize Localize11;
        protected System.Web.UI.WebControls.Literal ChartLegendSummaryTotalSummaryCountItemsControl;
        protected System.Web.UI.WebControls.Literal ChartLegendSummaryTotalSummaryPercentControl;
        protected System.Web.UI.HtmlControls.HtmlTableRow DashboardMenuCell;
        protected DevExpress.Web.ASPxButton ASPxPopupMenuClientLinkControl;
        protected DevExpress.Web.ASPxPopupMenu ASPxPopupMenu1;
    }
}
