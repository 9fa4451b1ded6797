/*
 * A left-tree popup menu control for test plans that registers under the key "TestPlan" with the
 * client fill function fillTestPlanPopupMenu. It adds nothing to the base load behavior.
 */
using System;
using DevExpress.Web;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.Base;

namespace SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus
{
    public class TestPlanTreeMenu : BasePopupMenuUserControl
    {
        protected TreePopupMenu TestPlanPopupMenu;

        public override string FillFunctionName
        {
            get { return "fillTestPlanPopupMenu"; }
        }
        public override TreePopupMenu Menu
        {
            get { return TestPlanPopupMenu; }
        }
        public override string Key
        {
            get { return "TestPlan"; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
