/*
 * A page that only hosts a DashboardFilterEditControl; its load handler is empty.
 */
using System;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter
{
    public class DashboardFilterEditPopup : SybeNixPageBase
    {
        protected DashboardFilterEditControl DashboardFilterEdit;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
