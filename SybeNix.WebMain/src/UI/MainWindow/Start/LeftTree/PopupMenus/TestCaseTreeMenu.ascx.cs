/*
 * A left-tree popup menu for test cases whose key and visibility follow
 * ProjectFeatureChecker.AllowEditingTestCases. When editing is allowed, it registers as
 * "TestCase". Otherwise the menu is hidden and registers under "-", the key NoOptionsTreeMenu
 * uses.
 */
using System;
using System.Web.UI;
using DevExpress.Web;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.UI.Entrance;
using SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.Base;
using SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus
{
    public class TestCaseTreeMenu : BasePopupMenuUserControl
    {
        protected TreePopupMenu TestCasePopupMenu;

        public override string FillFunctionName
        {
            get { return "fillTestCasePopupMenu"; }
        }
        public override TreePopupMenu Menu
        {
            get { return TestCasePopupMenu; }
        }
        public override string Key
        {
            get { return (ProjectFeatureChecker.AllowEditingTestCases ? "TestCase" : "-"); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs from the base OnLoad before the startup script is registered, and the script is
            // registered whether or not the menu is visible.
            Menu.Visible = ProjectFeatureChecker.AllowEditingTestCases;
        }
    }
}
