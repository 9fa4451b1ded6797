using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    /// <summary>
    /// Leaf node for a single test case. Its key and its "UniqueID" value are both "ID_UniqueID",
    /// so a parent key built the same way finds it.
    /// </summary>
    public class TestCaseTreeListItem : TreeListItemBase<TestCaseTreeListItem, TestCase>, IVirtualListItem
    {
        #region Methods

        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            // The action object is built before any node value is set, so a failure in the factory
            // leaves the node without a key.
            TestCaseTreeUserAction l_oAction = TreeMenuUserActionsFactory.ParseFromItem(Item);

            args.NodeKeyValue = GetNodeKeyValue();

            // Test cases never get children, so the tree shows no expand button and never calls
            // PopulateChildren here.
            args.IsLeaf = true;
            args.SetNodeValue("ID", Item.ID);
            // UniqueID is the composite key, not Item.UniqueID; the KeyMember lookup described
            // below must see the same string as NodeKeyValue.
            args.SetNodeValue("UniqueID", args.NodeKeyValue);
            args.SetNodeValue("ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item));
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("IconUrl", "~/design/tree/testcase.png");
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", "TestCase");
            // "UAC" carries the allowed actions as JSON for the client script that builds the node
            // menu.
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
        /// Get the visual parent path. This is the path where a test case node will be rendered.
        /// </summary>
        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }

        #endregion
    }
}
