namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
    public partial class TestCaseReviewMasterPage
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;
        protected global::DevExpress.Web.ASPxSplitter MS;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl1;
        protected global::SybeNix.WebMain.UI.Helper.MasterPages.TopBarAuthenticatedControl TopBar1;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl3;
        protected global::System.Web.UI.WebControls.Repeater QuickBarItemsRepeater;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl2;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder NavBarHeader;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl5;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder NavBarContent;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl8;
        protected global::System.Web.UI.WebControls.HyperLink HyperLink2;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl5b;
        protected global::System.Web.UI.WebControls.HyperLink OutlookPanelLink5;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl5c;
        protected global::System.Web.UI.WebControls.HyperLink OutlookPanelLink1;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl5d;
        protected global::System.Web.UI.WebControls.HyperLink OutlookPanelLink2;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl5f;
        protected global::System.Web.UI.WebControls.HyperLink OutlookPanelLink4;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl6a;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MCTPH;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl6b;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MCPH;
        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl6;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MCBPH;

        public new global::SybeNix.WebMain.UI.Helper.MasterPages.CoreBaseMasterPage Master
        {
            get
            {
                return (global::SybeNix.WebMain.UI.Helper.MasterPages.CoreBaseMasterPage)base.Master;
            }
        }
    }
}
