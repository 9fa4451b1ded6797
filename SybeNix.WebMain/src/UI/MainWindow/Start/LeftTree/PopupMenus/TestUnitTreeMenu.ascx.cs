/*
 * A left-tree popup menu for test units that uses the same AllowEditingTestUnits flag as
 * TestUnitRootTreeMenu. When editing is allowed, it registers as "TestUnit" with
 * fillTestUnitPopupMenu. Otherwise its menu is hidden and registers under "-", the key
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
    public class TestUnitTreeMenu : BasePopupMenuUserControl
    {
        protected TreePopupMenu TestUnitPopupMenu;
        protected TestUnitEditPopupContainerControl TestUnitEditControl;

        public override string FillFunctionName
        {
            get { return "fillTestUnitPopupMenu"; }
        }
        public override TreePopupMenu Menu
        {
            get { return TestUnitPopupMenu; }
        }
        public override string Key
        {
            get { return (ProjectFeatureChecker.AllowEditingTestUnits ? "TestUnit" : "-"); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs from the base OnLoad before the script registration, which still happens when
            // the menu is hidden.
            Menu.Visible = ProjectFeatureChecker.AllowEditingTestUnits;
        }
    }
}
