/*
 * Presents one test environment as a node of a DevExpress virtual-mode tree list. ConfigureNode
 * fills the node's key, leaf flag and column values, and PopulateChildren supplies the test runs
 * under it when the node is expanded. Each child is a TestRunTreeListItem wrapping one run, and it
 * is added only if the current user has permission on that run or holds the Administrator role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class EnvironmentTreeListItem : TreeListItemBase<EnvironmentTreeListItem, TestEnvironment>, IVirtualListItem
    {
        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            var uac = TreeMenuUserActionsFactory.ParseFromItem(Item);

            // The key is ID and UniqueID joined by an underscore, e.g. ID 7 and UniqueID "a1" give
            // "7_a1", the same string GetNodeKeyValue returns.
            args.NodeKeyValue = GetNodeKeyValue();
            // A node with no test runs is a leaf, matching PopulateChildren, which returns early
            // in that case.
            args.IsLeaf = Item.TestRuns.Count == 0;
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("UniqueID", Item.UniqueID);
            args.SetNodeValue("ParentID", Item.ParentHierarchyItemID);
            args.SetNodeValue("ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item));
            args.SetNodeValue("IconUrl", @"~/design/tree/testenvironment.png");
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", @"TestEnvironment");
            // The user actions for this node are serialized to JSON and kept as a node value.
            args.SetNodeValue("UAC", uac.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            if (Item.TestRuns.Count <= 0) return;

            if (args.Children == null) args.Children = new List<object>();

            // Read once per expand and reused for every run's permission check.
            User currentUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

            if (Item.TestRuns.Count > 0)
            {
                foreach (TestRun testRun in Item.TestRuns)
                {
                    // Runs keep their Item.TestRuns order. The role check runs only when the
                    // object permission is missing, so an administrator still sees a run without
                    // permission, and any other user skips it.
                    if (Item.Project.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, testRun))
                    {
                        var treeItem = new TestRunTreeListItem();
                        treeItem.Item = testRun;
                        args.Children.Add(treeItem);
                    }
                    else if (UserManager.UserHasRole(currentUser, UserRole.Administrator))
                    {
                        var treeItem = new TestRunTreeListItem();
                        treeItem.Item = testRun;
                        args.Children.Add(treeItem);
                    }
                }
            }
        }

        /// <summary>
        /// Empty, so selecting an environment adds nothing to the content panel.
        /// </summary>
        public void PopulateContent(ASPxCallbackPanel panel)
        {
        }

        public DBObjectBase GetRelatedDbObject()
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
