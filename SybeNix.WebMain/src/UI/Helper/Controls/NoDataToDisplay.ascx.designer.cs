namespace SybeNix.WebMain.UI.Helper.Controls
{
    public partial class NoDataToDisplay
    {
        protected global::DevExpress.Web.ASPxPanel NoTestCaseToDisplayPanel;

        protected global::DevExpress.Web.PanelContent PanelContent1;

        protected global::System.Web.UI.WebControls.Localize Localize1;
    }
}
