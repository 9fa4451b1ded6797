/*
 * Adapts a test run to a leaf node of the virtual-mode tree list; it adds no children and puts
 * nothing into the content panel. ConfigureNode sets the key, the column values, the serialized
 * action set and an icon chosen from the run's state.
 */
using System;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class TestRunTreeListItem : TreeListItemBase<TestRunTreeListItem, TestRun>, IVirtualListItem
    {
        #region Methods

        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            TestRunTreeUserAction l_oAction = TreeMenuUserActionsFactory.ParseFromItem(Item);

            args.NodeKeyValue = GetNodeKeyValue();

            // Runs are always leaves, which matches the empty PopulateChildren below.
            args.IsLeaf = true;
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("UniqueID", Item.UniqueID);
            // ParentID comes from the run's ParentHierarchyItemID.
            args.SetNodeValue("ParentID", Item.ParentHierarchyItemID);
            args.SetNodeValue("ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item));
            args.SetNodeValue("IconUrl", getIconUrl());
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", "TestRun");
            // UAC carries the run's action set as JSON.
            args.SetNodeValue("UAC", l_oAction.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args) { }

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
        /// Get the visual parent path. This is the path where a test run node will be rendered.
        /// </summary>
        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }

        #endregion

        #region Helper

        /// <summary>
        /// Maps each run state to its own icon: Created, Running and Finished. Any other state
        /// value throws ArgumentOutOfRangeException, so ConfigureNode fails for that node instead
        /// of falling back to a default icon.
        /// </summary>
        private string getIconUrl()
        {
            switch (Item.State)
            {
                case TestRunState.Created:
                    return "~/design/tree/testrun.png";
                case TestRunState.Running:
                    return "~/design/tree/testrun-running.png";
                case TestRunState.Finished:
                    return "~/design/tree/testrun-finished.png";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
