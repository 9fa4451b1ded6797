/*
 * Presents one test container package as a node of the DevExpress virtual-mode tree list and, when
 * it is expanded, lists its child packages. ConfigureNode sets the key, leaf flag and column
 * values. PopulateChildren passes the current user to GetChildPackagesAC and wraps each package it
 * returns through GetItem.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class PackageTreeListItem : TreeListItemBase<PackageTreeListItem, TestContainer>, IVirtualListItem
    {
        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            var uac = TreeMenuUserActionsFactory.ParseFromItem(Item); 
            
            args.NodeKeyValue = GetNodeKeyValue();
            // The leaf state comes from HasChildPackages, which takes no user, so a node can show
            // as expandable and still get no children if GetChildPackagesAC returns none for this
            // user.
            args.IsLeaf = !Item.HasChildPackages;
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("UniqueID", Item.UniqueID);
            // The parent link comes from ParentID here, where the environment node uses
            // ParentHierarchyItemID.
            args.SetNodeValue("ParentID", Item.ParentID);
            args.SetNodeValue("ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item));
            args.SetNodeValue("IconUrl", @"~/design/tree/testcontainer-package.png");
            args.SetNodeValue("TitleCssClass", string.Empty);
            // Package nodes get no Type value.
            args.SetNodeValue("UAC", uac.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            // When there are no child packages, args.Children is left as it was, possibly null.
            if (!Item.HasChildPackages) return;

            if (args.Children == null) args.Children = new List<object>();

            User currentUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

            if (Item.HasChildPackages)
            {
                // Children appear in the order GetChildPackagesAC returns them.
                foreach (TestContainer childPackage in Item.GetChildPackagesAC(currentUser))
                {
                    args.Children.Add(GetItem(childPackage));
                }
            }
        }

        public void PopulateContent(ASPxCallbackPanel panel)
        {
        }

        public DBObjectBase GetRelatedDbObject()
        {
            return Item;
        }

        public string GetNodeKeyValue()
        {
            // Same ID_UniqueID form as the key set in ConfigureNode, e.g. ID 12 and UniqueID "x9"
            // give "12_x9".
            return string.Format("{0}_{1}", Item.ID, Item.UniqueID);
        }

        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }
    }
}
