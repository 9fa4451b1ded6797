/*
 * Adapts a test unit to a node of the virtual-mode tree list. ConfigureNode marks the node a leaf
 * when the unit has no children. PopulateChildren, guarded by the same flag, appends child units
 * wrapped as further unit items, then child test cases wrapped as TestCaseTreeListItem. Both kinds
 * are fetched for the current project user. PopulateContent loads a test unit display user control
 * into the given panel through the current page.
 */
using System.Collections.Generic;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class TestUnitTreeListItem : TreeListItemBase<TestUnitTreeListItem, TestUnit>, IVirtualListItem
    {
        #region Methods

        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            TestUnitTreeUserAction l_oAction = TreeMenuUserActionsFactory.ParseFromItem(Item);

            args.NodeKeyValue = GetNodeKeyValue();

            // HasChildren alone decides leaf status; PopulateChildren then checks the unit and
            // case flags separately inside it.
            args.IsLeaf = !Item.HasChildren;
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("IconUrl", "~/design/tree/testunit.png");
            // Built the same way as GetNodeKeyValue, so this column equals the node key.
            args.SetNodeValue("UniqueID", Item.ID + "_" + Item.UniqueID);
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", "TestUnit");
            args.SetNodeValue("UAC", l_oAction.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            if (Item.HasChildren)
            {
                // An existing children list is kept and appended to.
                if (args.Children == null) args.Children = new List<object>();

                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User l_oUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

                // Sub-units are added before test cases, each group in the order its AC method
                // returns it.
                if (Item.HasChildTestUnits)
                {
                    foreach (TestUnit l_oTestUnit in Item.GetChildTestUnitsAC(l_oUser))
                    {
                        // GetItem builds a TestUnitTreeListItem here, because T is this class.
                        args.Children.Add(GetItem(l_oTestUnit));
                    }
                }
                if (Item.HasChildTestCases)
                {
                    foreach (SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase l_oTestCase in Item.GetChildTestCasesAC(l_oUser))
                    {
                        args.Children.Add(TestCaseTreeListItem.GetItem(l_oTestCase));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the control without clearing the panel first; TestTemplateTreeItem clears the panel
        /// instead.
        /// </summary>
        public void PopulateContent(DevExpress.Web.ASPxCallbackPanel panel)
        {
            // Page is the current handler cast to SybeNixPageBase. Outside such a page it is null,
            // and this line throws.
            SybeNix.WebMain.Code.Base.SybeNixUserControlBase l_oTestUnitForm = (SybeNix.WebMain.Code.Base.SybeNixUserControlBase)Page.LoadControl("~/UI/TestUnitsAndCases/DisplayTestUnitControl.ascx");
            panel.Controls.Add(l_oTestUnitForm);
        }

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
        /// Get the visual parent path. This is the path where a test unit node will be rendered.
        /// </summary>
        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }

        #endregion
    }
}
