/*
 * Top bar user control for pages without login; its only declared server control is one hyperlink.
 */
using System;
using System.Web.UI.WebControls;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public class TopBarAnonymousControl : SybeNixUserControlBase
    {
        protected HyperLink HyperLink2;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
