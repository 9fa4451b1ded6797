/*
 * A left-tree popup menu that, on each load, forces its alignment, shadow and gutter settings. It
 * also wires client events: closing calls handleTreeMenuCloseUp, and clicking an item hides the
 * menu and posts back.
 */
using System;
using System.Web.UI.WebControls;
using DevExpress.Web;

namespace SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.Base
{
    public class TreePopupMenu : ASPxPopupMenu
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            configureDefaults();
        }

        private void configureDefaults()
        {
            PopupVerticalAlign = PopupVerticalAlign.Below;
            PopupHorizontalAlign = PopupHorizontalAlign.LeftSides;
            ShowSubMenuShadow = false;
            GutterWidth = new Unit(0, UnitType.Pixel);

            ClientSideEvents.CloseUp = "function(s, e) { handleTreeMenuCloseUp(); }";
            // ClientInstanceName is formatted into the script, so it must be set by load; the
            // doubled braces are literal braces for String.Format.
            ClientSideEvents.ItemClick = String.Format("function(s, e) {{ {0}.Hide(); e.processOnServer = true; }}", ClientInstanceName);
        }
    }
}
