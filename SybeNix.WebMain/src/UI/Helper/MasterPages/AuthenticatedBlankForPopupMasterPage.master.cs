/*
 * Master page for pop-up windows that holds only head and main content placeholders. It calls
 * HandleLoadInfoMessage(null) on full requests and postbacks, and skips it on callbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public class AuthenticatedBlankForPopupMasterPage : SybeNixMasterPageBase
    {
        protected ContentPlaceHolder HeadContent;
        protected ContentPlaceHolder MCPH;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsCallback)
            {
                this.Page.HandleLoadInfoMessage(null);
            }
        }

        /// <summary>
        /// The cast throws if the outer master is not a CoreBaseMasterPage.
        /// </summary>
        public new CoreBaseMasterPage Master
        {
            get { return (CoreBaseMasterPage)base.Master; }
        }
    }
}
