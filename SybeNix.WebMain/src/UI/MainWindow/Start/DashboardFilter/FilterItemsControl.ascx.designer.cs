namespace SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter
{
    public partial class FilterItemsControl
    {
        protected global::DevExpress.Web.ASPxDropDownEdit comboBox;
    }
}
