/*
 * Master page for logged-in users that adds a navigation-bar placeholder beside the main content.
 * Its splitter also holds a top bar, a quick bar of project web user tools and a fixed-size
 * footer. On loads that are not callbacks it fills or hides the quick bar, then calls
 * HandleLoadInfoMessage(null).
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
    public class AuthenticatedSimpleSplittedMasterPage : SybeNixMasterPageBase
    {
        protected ContentPlaceHolder HeadContent;
        protected ASPxSplitter MS;
        protected SplitterContentControl SplitterContentControl1;
        protected TopBarAuthenticatedControl TopBar1;
        protected SplitterContentControl SplitterContentControl3;
        protected Repeater QuickBarItemsRepeater;
        protected SplitterContentControl SplitterContentControl5;
        protected ContentPlaceHolder NavBarContent;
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
        /// Size, MinSize and MaxSize all take the same value, so the footer height cannot vary from
        /// what is set here.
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

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsCallback)
            {
                this.checkFillHideQuickBarSplitterPane();

                this.Page.HandleLoadInfoMessage(null);
            }
        }

        /// <summary>
        /// The quick-bar pane is hidden by setting Visible to false when there is no current
        /// project or when the project's WebUserTools is null or has zero entries. In those cases
        /// the repeater is never bound. Otherwise the array is bound, one item per tool.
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
        /// Casts the outer master, throwing if it is not a CoreBaseMasterPage.
        /// </summary>
        public new CoreBaseMasterPage Master
        {
            get { return (CoreBaseMasterPage) base.Master; }
        }
    }
}
