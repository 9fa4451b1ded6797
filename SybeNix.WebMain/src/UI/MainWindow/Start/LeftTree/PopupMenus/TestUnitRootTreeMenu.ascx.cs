/*
 * A left-tree popup menu for the test unit root whose key and visibility follow
 * ProjectFeatureChecker.AllowEditingTestUnits. When editing is allowed, it registers as
 * "TestCaseLibraryNode". Otherwise the menu is hidden and registers under "-", the key
 * NoOptionsTreeMenu uses.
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
    public class TestUnitRootTreeMenu : BasePopupMenuUserControl
    {
        protected TreePopupMenu TestUnitRootPopupMenu;

        public override string FillFunctionName
        {
            get { return "fillTestUnitRootPopupMenu"; }
        }
        public override TreePopupMenu Menu
        {
            get { return TestUnitRootPopupMenu; }
        }
        public override string Key
        {
            get { return (ProjectFeatureChecker.AllowEditingTestUnits ? "TestCaseLibraryNode" : "-"); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Menu.Visible = ProjectFeatureChecker.AllowEditingTestUnits;
        }
    }
}
