namespace SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns
{
    public partial class Index
    {
        protected global::System.Web.UI.WebControls.Localize Localize1;

        protected TreeControl PackageTreeContainer;

        protected global::DevExpress.Web.ASPxLoadingPanel MainLoadingPanel;

        protected global::DevExpress.Web.ASPxPageControl TabControl;

        protected global::DevExpress.Web.ContentControl DashboardContentControl;

        protected global::DevExpress.Web.PanelContent PC1;

        protected global::DevExpress.Web.ASPxCallbackPanel DashboardCallbackPanel;

        protected global::DevExpress.Web.PanelContent PanelContent2;

        protected global::System.Web.UI.WebControls.Localize Localize2;
    }
}
