/*
 * Acts as the fixed top node for test plans in the DevExpress virtual-mode tree list, with no
 * database object of its own. ConfigureNode marks it as a non-leaf root with a constant key and a
 * title taken from the project settings. PopulateChildren fetches the root test containers and
 * root test plans for the current user and lists the containers first. The constant key is written
 * in both ConfigureNode and GetNodeKeyValue, and the two must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class PerformedTestsRootTreeItem : IVirtualListItem
    {
        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            var uac = TreeMenuUserActionsFactory.ParseFromItem(TreeMenuUserActionsFactory.RootType.TestPlans);

            // ID and UniqueID below reuse this key, so all three values of the root are the same
            // string.
            args.NodeKeyValue = "8938636c-16de-4cc4-af57-5fbb4252d70b"; // GUID.
            args.SetNodeValue("ID", args.NodeKeyValue);
            args.SetNodeValue("UniqueID", args.NodeKeyValue);
            // Empty because nothing sits above this node in the hierarchy.
            args.SetNodeValue("ParentHierarchyIDs", @"");

            // Always expandable, even when the project holds no containers or plans; expanding it
            // then yields an empty list.
            args.IsLeaf = false;
            args.SetNodeValue("Title", WebFormsHost.Current.CurrentProject.Settings.TestPlanRootNodeName);
            args.SetNodeValue("IconUrl", @"~/design/tree/testplan-root.png");
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", @"PerformedTestsNode");
            args.SetNodeValue("UAC", uac.ToJson()); 
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            // Build the entire tree

            if (args.Children == null)
            {
                // Created only when the tree list passes none, so any children already present are
                // appended to rather than replaced.
                args.Children = new List<object>();
            }

            Project project = WebFormsHost.Current.CurrentProject;
            var currentUser = project.Settings.CurrentUser;

            TestContainerCollection rootTestContainers = project.TestContainerManager.GetRootTestContainersAC(currentUser);
            foreach (TestContainer testContainer in rootTestContainers)
            {
                // Containers go through TestContainerTreeListItem.GetItem, while each plan below
                // gets a new TestPlanTreeListItem.
                args.Children.Add(TestContainerTreeListItem.GetItem(testContainer));
            }

            TestPlanCollection rootTestPlans = project.TestPlanManager.GetAllRootTestPlansAC(currentUser);
            foreach (TestPlan testPlan in rootTestPlans)
            {
                var item = new TestPlanTreeListItem();
                item.Item = testPlan;
                args.Children.Add(item);
            }
        }

        public void PopulateContent(ASPxCallbackPanel panel)
        {
        }

        public Runtime.Code.BusinessLogic.Base.DBObjectBase GetRelatedDbObject()
        {
            // Null because the root is not backed by a database object.
            return null;
        }

        #region IListItem Members

        public string GetNodeKeyValue()
        {
            return "8938636c-16de-4cc4-af57-5fbb4252d70b";
        }

        public string GetVisualParentPath()
        {
            // Null because the root has no parent path.
            return null;
        }

        #endregion
    }
}
