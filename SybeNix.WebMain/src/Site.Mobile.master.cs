/*
 * Mobile master page code-behind whose Page_Load handler does nothing.
 */
using System;

namespace SybeNix.WebMain
{
    public partial class Site_Mobile : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
