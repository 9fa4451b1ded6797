/*
 * A left-tree popup menu control for test runs that registers under the key "TestRun" with the
 * client fill function fillTestRunPopupMenu. It adds nothing to the base load behavior.
 */
using System;
using DevExpress.Web;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.Base;

namespace SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus
{
    public class TestRunTreeMenu : BasePopupMenuUserControl
    {
        protected TreePopupMenu TestRunPopupMenu;

        public override string FillFunctionName
        {
            get { return "fillTestRunPopupMenu"; }
        }
        public override TreePopupMenu Menu
        {
            get { return TestRunPopupMenu; }
        }
        public override string Key
        {
            get { return "TestRun"; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
