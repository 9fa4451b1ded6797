/*
 * Acts as the fixed top node of the test case library in the DevExpress virtual-mode tree list,
 * with no database object behind it. ConfigureNode marks it as a non-leaf root with a constant key
 * and a title from the project settings. PopulateChildren adds one node per root test unit fetched
 * for the current user. The constant key is written in both ConfigureNode and GetNodeKeyValue, and
 * the two must match.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class TestCaseLibraryRootTreeItem : IVirtualListItem
    {
        #region IListItem Members

        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            var uac = TreeMenuUserActionsFactory.ParseFromItem(TreeMenuUserActionsFactory.RootType.TestCases);
            
            // ID and UniqueID below reuse this key, making all three the same string.
            args.NodeKeyValue = "e6690307-0f48-4b5f-892f-37896f8b0dc6"; // GUID.
            args.SetNodeValue("ID", args.NodeKeyValue);
            args.SetNodeValue("UniqueID", args.NodeKeyValue);
            args.SetNodeValue("ParentHierarchyIDs", @"");

            // Always expandable, even if no root test units exist.
            args.IsLeaf = false;
            args.SetNodeValue("Title", WebFormsHost.Current.CurrentProject.Settings.TestUnitRootNodeName);
            args.SetNodeValue("IconUrl", @"~/design/tree/testunit-root.png");
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", @"TestCaseLibraryNode");
            args.SetNodeValue("UAC", uac.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            // Build the entire tree

            if (args.Children == null)
            {
                // Made only when absent, so children already in the list are kept and appended to.
                args.Children = new List<object>();
            }

            Project project = WebFormsHost.Current.CurrentProject;
            var currentUser = project.Settings.CurrentUser;

            var rootTestUnits = project.TestUnitManager.GetRootTestUnitsAC(currentUser);
            foreach (var testUnit in rootTestUnits)
            {
                // Each unit goes through TestUnitTreeListItem.GetItem, in the order
                // GetRootTestUnitsAC returns them.
                args.Children.Add(TestUnitTreeListItem.GetItem(testUnit));
            }
        }

        public void PopulateContent(ASPxCallbackPanel panel)
        {
        }

        public Runtime.Code.BusinessLogic.Base.DBObjectBase GetRelatedDbObject()
        {
            // Null because the library root is not backed by a database object.
            return null;
        }

        public string GetNodeKeyValue()
        {
            return "e6690307-0f48-4b5f-892f-37896f8b0dc6";
        }

        public string GetVisualParentPath()
        {
            return null;
        }

        #endregion
    }
}
