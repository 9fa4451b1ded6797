/*
 * Master page for logged-in users with the fullest splitter layout: top bar, quick bar, navigation
 * header and content, several link panes, main content and footer. On loads that are not callbacks
 * it fills or hides the quick bar and passes the splitter to CheckHideSplitterPanes. It then calls
 * HandleLoadInfoMessage(null). Footer visibility and a fixed footer height can be set by content
 * pages.
 */
using System;
using System.Web.UI.WebControls;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public class AuthenticatedSplittedMasterPage : SybeNixMasterPageBase
    {
        protected ContentPlaceHolder HeadContent;
        protected ASPxSplitter MS;
        protected SplitterContentControl SplitterContentControl1;
        protected TopBarAuthenticatedControl TopBar1;
        protected SplitterContentControl SplitterContentControl3;
        protected Repeater QuickBarItemsRepeater;
        protected SplitterContentControl SplitterContentControl2;
        protected ContentPlaceHolder NavBarHeader;
        protected SplitterContentControl SplitterContentControl5;
        protected ContentPlaceHolder NavBarContent;
        protected SplitterContentControl SplitterContentControl8;
        protected HyperLink HyperLink2;
        protected SplitterContentControl SplitterContentControl5b;
        protected HyperLink OutlookPanelLink5;
        protected SplitterContentControl SplitterContentControl7;
        protected HyperLink HyperLink1;
        protected SplitterContentControl SplitterContentControl5d;
        protected HyperLink OutlookPanelLink2;
        protected SplitterContentControl SplitterContentControl5f;
        protected HyperLink OutlookPanelLink4;
        protected SplitterContentControl SplitterContentControl6;
        protected ContentPlaceHolder MCPH;
        protected SplitterContentControl SplitterContentControl4;
        protected ContentPlaceHolder FooterContentPlaceHolder;

        public bool FooterVisible
        {
            get { return this.MS.GetPaneByName("FooterSplitterPane").Visible; }
            set { this.MS.GetPaneByName("FooterSplitterPane").Visible = value; }
        }


        /// <summary>
        /// The setter pins the footer by giving Size, MinSize and MaxSize the same value.
        /// </summary>
        public Unit FooterHeight
        {
            get { return this.MS.GetPaneByName("FooterSplitterPane").Size; }
            set
            {
                SplitterPane pane = this.MS.GetPaneByName("FooterSplitterPane");
                pane.Size = value;
                pane.MinSize = value;
                pane.MaxSize = value;
            }
        }


        /// <summary>
        /// CheckHideSplitterPanes runs after the quick-bar step, so it sees whatever visibility
        /// that step gave the quick-bar pane. None of this runs during callbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsCallback)
            {
                this.initOutlookNavbar();
                this.checkFillHideQuickBarSplitterPane();
                CheckHideSplitterPanes(this.MS);
                this.Page.HandleLoadInfoMessage(null);
            }
        }

        private void initOutlookNavbar()
        {
        }

        /// <summary>
        /// No current project, or a null or empty WebUserTools array, sets the quick-bar pane's
        /// Visible to false and leaves the repeater unbound. Otherwise the tools are bound to the
        /// repeater.
        /// </summary>
        private void checkFillHideQuickBarSplitterPane()
        {
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = WebFormsHost.Current.CurrentProject;
            if (project == null)
            {
                this.MS.GetPaneByName("QuickBarSplitterPane").Visible = false;
                return;
            }

            WebUserTool[] tools = project.Settings.WebUserTools;
            if (tools == null || tools.Length == 0)
            {
                this.MS.GetPaneByName("QuickBarSplitterPane").Visible = false;
                return;
            }

            this.QuickBarItemsRepeater.DataSource = tools;
            this.QuickBarItemsRepeater.DataBind();
        }


        /// <summary>
        /// Throws InvalidCastException if the outer master is of another type.
        /// </summary>
        public new CoreBaseMasterPage Master
        {
            get { return (CoreBaseMasterPage) base.Master; }
        }
    }
}
