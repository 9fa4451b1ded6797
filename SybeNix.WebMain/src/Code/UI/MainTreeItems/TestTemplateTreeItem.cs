/*
 * Shows a test plan's template as its own tree node. TestPlanTreeListItem adds this node first
 * under the plan when the user's template setting is on. It wraps the same TestPlan as the plan
 * node, so its key gets a "_template" suffix to keep it apart from the plan node's key. Its
 * children are the plan's template root planned test units, fetched for the current user and
 * wrapped via PlannedTestUnitTreeItem.GetItem. PopulateContent empties the given panel and adds
 * nothing to it.
 */
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;
using System.Collections.Generic;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class TestTemplateTreeItem : TreeListItemBase<TestTemplateTreeItem, TestPlan>, IVirtualListItem
    {
        #region Methods

        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            // Item is a TestPlan, so the node gets the plan's action set.
            TestPlanTreeUserAction l_oAction = TreeMenuUserActionsFactory.ParseFromItem(Item);

            args.NodeKeyValue = GetNodeKeyValue();

            args.SetNodeValue("ID", Item.ID);
            // The UniqueID column holds the full suffixed key rather than the plan's raw UniqueID.
            args.SetNodeValue("UniqueID", args.NodeKeyValue);
            args.SetNodeValue("ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item));
            // The node is a leaf exactly when the plan has no template root units, the same check
            // PopulateChildren makes.
            args.IsLeaf = !Item.HasTemplateRootPlannedTestUnits;
            args.SetNodeValue("Title", "Vorlage");
            args.SetNodeValue("IconUrl", "~/design/tree/testtemplate.png");
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", "TestTemplateNode");
            args.SetNodeValue("UAC", l_oAction.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            if (Item.HasTemplateRootPlannedTestUnits)
            {
                // An existing children list is kept and appended to.
                if (args.Children == null) args.Children = new List<object>();

                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User l_oUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

                foreach (PlannedTestUnit l_oTestUnit in Item.GetTemplateRootPlannedTestUnitsAC(l_oUser))
                {
                    args.Children.Add(PlannedTestUnitTreeItem.GetItem(l_oTestUnit));
                }
            }
        }

        public void PopulateContent(DevExpress.Web.ASPxCallbackPanel panel)
        {
            panel.Controls.Clear();
        }

        public SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase GetRelatedDbObject()
        {
            return Item;
        }

        /// <summary>
        /// Gets the node key value, formatted: <see cref="IDbObject.ID"/>_<see cref="IDbObject.UniqueID"/>_template.
        /// The TreeList showing this node should have a KeyMember and ParentKeyMember set to "UniqueID".
        /// </summary>
        public string GetNodeKeyValue()
        {
            // Example: a plan with ID 12 and UniqueID u gives "12_u_template", while the plan
            // node's own key is "12_u".
            return Item.ID + "_" + Item.UniqueID + "_template";
        }

        /// <summary>
        /// Get the visual parent path. This is the path where a test template node will be rendered.
        /// </summary>
        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }

        #endregion
    }
}
