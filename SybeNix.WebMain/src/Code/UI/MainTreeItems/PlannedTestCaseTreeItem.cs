/*
 * Presents one planned test case as a leaf of the DevExpress virtual-mode tree list. When the node
 * is shown, it loads the test case display control into the content panel.
 */
using System;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using System.Web.UI;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.AppHost;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class PlannedTestCaseTreeItem : TreeListItemBase<PlannedTestCaseTreeItem, PlannedTestCase>, IVirtualListItem
    {
        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            var uac = TreeMenuUserActionsFactory.ParseFromItem(Item); 
            
            args.NodeKeyValue = GetNodeKeyValue();
            // Always a leaf, which is why PopulateChildren adds nothing.
            args.IsLeaf = true;
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("IconUrl", @"~/design/tree/plannedtestcase.png");
            // This column holds the combined ID_UniqueID string, the same as the node key. The
            // package and environment nodes store Item.UniqueID alone.
            args.SetNodeValue("UniqueID", Item.ID + "_" + Item.UniqueID);
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", @"PlannedTestCase");
            args.SetNodeValue("UAC", uac.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
        }

        public void PopulateContent(ASPxCallbackPanel panel)
        {
            // The loaded control must derive from SybeNixUserControlBase or the cast throws.
            var ctrl = (SybeNixUserControlBase)Page.LoadControl("~/UI/TestUnitsAndCases/DisplayTestCaseControl.ascx");
            // No item data is handed to the control here; it is only added to the panel's control
            // tree.
            panel.Controls.Add(ctrl);
        }

        public Runtime.Code.BusinessLogic.Base.DBObjectBase GetRelatedDbObject()
        {
            return Item;
        }

        public string GetNodeKeyValue()
        {
            // For example, ID 3 and UniqueID "q7" give "3_q7".
            return string.Format("{0}_{1}", Item.ID, Item.UniqueID);
        }

        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }
    }
}
