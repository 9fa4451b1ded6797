/*
 * Master page for logged-in users whose splitter holds a top bar, a quick bar of the current
 * project's web user tools, the main content and a footer. On every load that is not a callback,
 * it first fills or collapses the quick bar and then calls HandleLoadInfoMessage(null). The footer
 * properties let content pages show, hide or fix the height of the footer pane. Splitter exposes
 * the splitter itself.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public class AuthenticatedCleanMasterPage : SybeNixMasterPageBase
    {
        protected ContentPlaceHolder HeadContent;
        protected ASPxSplitter MS;
        protected SplitterContentControl SplitterContentControl1;
        protected TopBarAuthenticatedControl TopBar1;
        protected SplitterContentControl SplitterContentControl3;
        protected Repeater QuickBarItemsRepeater;
        protected SplitterContentControl SplitterContentControl5;
        protected HtmlGenericControl MyInfoTextControl;
        protected ContentPlaceHolder MCPH;
        protected SplitterContentControl SplitterContentControl4;
        protected ContentPlaceHolder FooterContentPlaceHolder;

        /// <summary>
        /// Gives outside code direct access to the layout splitter, so it can reach panes other
        /// than the footer.
        /// </summary>
        public ASPxSplitter Splitter
        {
            get { return this.MS; }
        }


        public bool FooterVisible
        {
            get { return this.MS.GetPaneByName("FooterSplitterPane").Visible; }
            set { this.MS.GetPaneByName("FooterSplitterPane").Visible = value; }
        }


        /// <summary>
        /// Setting Size, MinSize and MaxSize together fixes the footer at exactly that height.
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
            // Callbacks skip this whole block, so the quick bar is bound and the info message
            // handled only on full requests and postbacks.
            if (!this.Page.IsCallback)
            {
                this.checkFillHideQuickBarSplitterPane();

                this.Page.HandleLoadInfoMessage(null);
            }
        }

        /// <summary>
        /// When there is no current project, or its WebUserTools array is null or empty, the
        /// quick-bar pane is collapsed and the repeater stays unbound. Otherwise each tool becomes
        /// one repeater item. This page sets Collapsed on the pane, whereas the split master pages
        /// set Visible to false.
        /// </summary>
        private void checkFillHideQuickBarSplitterPane()
        {
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = WebFormsHost.Current.CurrentProject;
            if (project == null)
            {
                this.MS.GetPaneByName("QuickBarSplitterPane").Collapsed = true;
                return;
            }

            WebUserTool[] tools = project.Settings.WebUserTools;
            if (tools == null || tools.Length == 0)
            {
                this.MS.GetPaneByName("QuickBarSplitterPane").Collapsed = true;
                return;
            }

            this.QuickBarItemsRepeater.DataSource = tools;
            this.QuickBarItemsRepeater.DataBind();
        }


        public new CoreBaseMasterPage Master
        {
            get { return (CoreBaseMasterPage) base.Master; }
        }
    }
}
