/*
 * Presents one planned test unit as a node of the DevExpress virtual-mode tree list, whose
 * children are further planned test units and planned test cases. ConfigureNode sets the key, leaf
 * flag and columns. PopulateChildren fetches both kinds of children for the current user.
 * PopulateContent loads the test unit display control into the content panel.
 */
using System;
using System.Collections.Generic;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using System.Web.UI;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.AppHost;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class PlannedTestUnitTreeItem : TreeListItemBase<PlannedTestUnitTreeItem, PlannedTestUnit>, IVirtualListItem
    {
        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            var uac = TreeMenuUserActionsFactory.ParseFromItem(Item); 
            
            args.NodeKeyValue = GetNodeKeyValue();
            // Leaf only when HasChildren is false. This flag takes no user, so an expandable node
            // may yield no children if both lookups below return nothing.
            args.IsLeaf = !Item.HasChildren;
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("IconUrl", @"~/design/tree/plannedtestunit.png");
            // Same combined value as the node key, e.g. ID 5 and UniqueID "k2" give "5_k2".
            args.SetNodeValue("UniqueID", Item.ID + "_" + Item.UniqueID);
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", @"PlannedTestUnit");
            args.SetNodeValue("UAC", uac.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            // Returns before touching args.Children, so a node without children may leave it null.
            if (!Item.HasChildren) return;

            if (args.Children == null) args.Children = new List<object>();

            User currentUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

            // Child plannedtestunit
            foreach (PlannedTestUnit childPtu in Item.GetChildPlannedTestUnitsAC(currentUser))
            {
                // Child units are added first, so in the tree they come before the unit's test
                // cases.
                args.Children.Add(PlannedTestUnitTreeItem.GetItem(childPtu));
            }

            // Child plannedtestcase
            foreach (PlannedTestCase childPtc in Item.GetChildPlannedTestCasesAC(currentUser))
            {
                // Cases follow all child units, in the order GetChildPlannedTestCasesAC returns
                // them.
                args.Children.Add(PlannedTestCaseTreeItem.GetItem(childPtc));
            }
        }

        public void PopulateContent(ASPxCallbackPanel panel)
        {
            // The loaded control must derive from SybeNixUserControlBase or the cast throws.
            var ctrl = (SybeNixUserControlBase)Page.LoadControl("~/UI/TestUnitsAndCases/DisplayTestUnitControl.ascx");
            panel.Controls.Add(ctrl);
        }

        public Runtime.Code.BusinessLogic.Base.DBObjectBase GetRelatedDbObject()
        {
            return Item;
        }

        public string GetNodeKeyValue()
        {
            return string.Format("{0}_{1}", Item.ID, Item.UniqueID);
        }

        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }
    }
}
