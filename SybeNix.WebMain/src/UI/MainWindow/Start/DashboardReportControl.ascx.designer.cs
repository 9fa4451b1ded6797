namespace SybeNix.WebMain.UI.MainWindow.Start
{
  public partial class DashboardReportControl
  {
    protected global::DevExpress.Web.ASPxButton ASPxPopupMenuClientLinkControl;

    protected global::DevExpress.Web.ASPxPopupMenu ASPxPopupMenu1;
  }
}
