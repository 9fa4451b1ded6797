/*
 * A left-tree popup menu control with the fixed key "-". It hands NoOptionsPopupMenu and the
 * client fill function fillNoOptionsPopupMenu to the base class registration, and its load handler
 * does nothing.
 */
using System;
using DevExpress.Web;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.Base;

namespace SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus
{
    public class NoOptionsTreeMenu : BasePopupMenuUserControl
    {
        protected TreePopupMenu NoOptionsPopupMenu;

        public override string FillFunctionName
        {
            get { return "fillNoOptionsPopupMenu"; }
        }
        public override TreePopupMenu Menu
        {
            get { return NoOptionsPopupMenu; }
        }
        public override string Key
        {
            get { return "-"; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
