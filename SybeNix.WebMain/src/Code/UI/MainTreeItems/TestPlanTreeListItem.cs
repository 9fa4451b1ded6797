using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using System.Collections.Generic;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    /// <summary>
    /// Tree node for a test plan. Its children are an optional template node, then either
    /// environments or runs.
    /// </summary>
    public class TestPlanTreeListItem : TreeListItemBase<TestPlanTreeListItem, TestPlan>, IVirtualListItem
    {
        #region Methods

        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            TestPlanTreeUserAction l_oAction = TreeMenuUserActionsFactory.ParseFromItem(Item);

            args.NodeKeyValue = GetNodeKeyValue();

            // Leaf depends on test runs and the template setting. With the template setting on,
            // PopulateChildren adds a template child to a run-less plan, so the node is not a
            // leaf.
            args.IsLeaf = !Item.HasTestRuns && !WebFormsHost.Current.CurrentProject.Settings.CurrentUser.ProjectSettings.TreeShowTestTemplateIfAvailable;
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("UniqueID", Item.UniqueID);
            args.SetNodeValue("ParentID", Item.ParentHierarchyItemID);
            args.SetNodeValue("ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item));
            args.SetNodeValue("IconUrl", "~/design/tree/testplan.png");
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", "TestPlan");
            args.SetNodeValue("UAC", l_oAction.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            // If the Child List is Null, initialize it
            if (args.Children == null) args.Children = new List<object>();

            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User l_oUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

            // If the user wants to see the template first, add it as the first node
            if (l_oUser.ProjectSettings.TreeShowTestTemplateIfAvailable)
            {
                // The template node wraps the same TestPlan; its key ends in "_template", so it
                // does not collide with this plan's key.
                args.Children.Add(new TestTemplateTreeItem { Item = Item });
            }

            // Check if the item has any test runs
            if (Item.HasTestRuns)
            {
                // Distinct environments used by the runs the user can access. Runs with a null
                // environment add no entry.
                List<TestEnvironment> l_lEnv = new List<TestEnvironment>();

                // Get a list of used environments
                foreach (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun l_oRun in Item.GetTestRunsAC(l_oUser))
                {
                    TestEnvironment l_oTestEnv = l_oRun.TestEnvironment;
                    // Environments are compared by ID, not reference, so two run objects sharing
                    // an environment add it once.
                    if (l_oTestEnv != null && l_lEnv.Find(env => env != null && env.ID == l_oTestEnv.ID) == null)
                    {
                        l_lEnv.Add(l_oTestEnv);
                    }
                }

                // Sort the environment list
                l_lEnv.Sort();

                if (l_lEnv.Count > 0)
                {
                    bool bShowEnvironments, bShowRuns;
                    // Only one environment used, no need to show it? Or only one predefined environment.
                    if (l_oUser.ProjectSettings.TreeHideEnvironmentIfOnlyOne &&
                        (Item.Project.TestEnvironmentManager.GetAllPredefinedEnvironments().Count <= 1) &&
                        l_lEnv.Count <= 1)
                    {
                        // Exactly one of the two flags is true, so runs appear either under
                        // environment nodes or directly under the plan, never both.
                        bShowEnvironments = false;
                        bShowRuns = true;
                    }
                    // Include environment
                    else
                    {
                        bShowEnvironments = true;
                        bShowRuns = false;
                    }

                    if (bShowEnvironments)
                    {
                        foreach (TestEnvironment l_oEnv in l_lEnv)
                        {
                            args.Children.Add(new EnvironmentTreeListItem { Item = l_oEnv });
                        }
                    }
                    if (bShowRuns)
                    {
                        foreach (TestEnvironment l_oEnv in l_lEnv)
                        {
                            // Runs are read from the plan's run list; here there is exactly one
                            // environment, so each run is added once.
                            foreach (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun l_oTestRun in Item.GetTestRunsAC(l_oUser))
                            {
                                args.Children.Add(new TestRunTreeListItem { Item = l_oTestRun });
                            }
                        }
                    }
                }
            }
        }

        public void PopulateContent(DevExpress.Web.ASPxCallbackPanel panel) { }

        public SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase GetRelatedDbObject()
        {
            return Item;
        }

        /// <summary>
        /// Gets the node key value, formatted: <see cref="IDbObject.ID"/>_<see cref="IDbObject.UniqueID"/>.
        /// The TreeList showing this node should have a KeyMember and ParentKeyMember set to "UniqueID".
        /// </summary>
        public string GetNodeKeyValue()
        {
            return Item.ID + "_" + Item.UniqueID;
        }

        /// <summary>
        /// Get the visual parent path. This is the path where a test plan node will be rendered.
        /// </summary>
        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }

        #endregion
    }
}
