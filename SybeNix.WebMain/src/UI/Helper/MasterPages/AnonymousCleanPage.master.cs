/*
 * Master page for pages without login that lays out content in a DevExpress splitter with a footer
 * pane. Content pages can show, hide or resize that footer through two properties. Every load,
 * including postbacks, calls the page's HandleLoadInfoMessage with null.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public class AnonymousCleanPage : SybeNixMasterPageBase
    {
        protected ContentPlaceHolder HeadContent;
        protected ASPxSplitter MS;
        protected SplitterContentControl SplitterContentControl1;
        protected SplitterContentControl SplitterContentControl5;
        protected ContentPlaceHolder MCPH;
        protected SplitterContentControl SplitterContentControl4;
        protected ContentPlaceHolder FooterContentPlaceHolder;

        public bool FooterVisible
        {
            get { return this.MS.GetPaneByName("FooterSplitterPane").Visible; }
            set { this.MS.GetPaneByName("FooterSplitterPane").Visible = value; }
        }

        /// <summary>
        /// The setter writes the same value to Size, MinSize and MaxSize, so the footer is pinned
        /// to that height. For example, 40px becomes both its lower and upper limit. The getter
        /// reads only Size.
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
            this.Page.HandleLoadInfoMessage(null);
        }

        /// <summary>
        /// Hides the base Master with a cast to CoreBaseMasterPage. This throws
        /// InvalidCastException if the page sits inside any other master type, and gives null if
        /// there is no outer master.
        /// </summary>
        public new CoreBaseMasterPage Master
        {
            get { return (CoreBaseMasterPage) base.Master; }
        }
    }
}
