/*
 * Adapts a test container to a node of a DevExpress virtual-mode tree list. ConfigureNode fills
 * the node's key, leaf flag and column values. These include an icon picked from the container's
 * package, archive and active flags, and the action set serialized to JSON. PopulateChildren
 * appends child containers, wrapped as further container items, and then child test plans, wrapped
 * as TestPlanTreeListItem. Both kinds of children are fetched through the AC methods with the
 * current project user.
 */
using System;
using System.Collections.Generic;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.UI.MainTreeUserActions;

namespace SybeNix.WebMain.Code.UI.MainTreeItems
{
    public class TestContainerTreeListItem : TreeListItemBase<TestContainerTreeListItem, TestContainer>, IVirtualListItem
    {
        #region Methods

        public void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args)
        {
            TestContainerTreeUserAction l_oAction = TreeMenuUserActionsFactory.ParseFromItem(Item);

            args.NodeKeyValue = GetNodeKeyValue();

            // A container is a leaf only when it has neither child containers nor child test
            // plans. PopulateChildren checks the same two conditions before adding anything.
            args.IsLeaf = !Item.HasChildTestContainers && Item.ChildTestPlans.Count == 0;
            args.SetNodeValue("Title", Item.TitleIntelligent);
            args.SetNodeValue("ID", Item.ID);
            args.SetNodeValue("UniqueID", Item.UniqueID);
            args.SetNodeValue("ParentID", Item.ParentID);
            args.SetNodeValue("ParentHierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item));
            args.SetNodeValue("IconUrl", getIconUrl());
            args.SetNodeValue("TitleCssClass", string.Empty);
            args.SetNodeValue("Type", "TestContainer");
            // UAC carries the container's action set as JSON.
            args.SetNodeValue("UAC", l_oAction.ToJson());
        }

        public void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args)
        {
            if (Item.HasChildTestContainers || Item.ChildTestPlans.Count > 0)
            {
                // An existing children list is kept and appended to; a new one is created only
                // when none was supplied.
                if (args.Children == null) args.Children = new List<object>();

                // The current project user is passed to both child lookups below.
                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User l_oUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

                if (Item.HasChildTestContainers)
                {
                    foreach (TestContainer l_oTestContainer in Item.GetChildTestContainersAC(l_oUser))
                    {
                        // GetItem builds a TestContainerTreeListItem here, because T is this
                        // class.
                        args.Children.Add(GetItem(l_oTestContainer));
                    }
                }

                // Test plans are appended after all child containers, so containers come first in
                // the children list.
                if (Item.ChildTestPlans.Count > 0)
                {
                    foreach (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan l_oTestPlan in Item.GetChildTestPlansAC(l_oUser))
                    {
                        // The object initializer wraps the plan the same way
                        // TestPlanTreeListItem.GetItem would.
                        args.Children.Add(new TestPlanTreeListItem { Item = l_oTestPlan });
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
        /// Get the visual parent path. This is the path where a test container node will be rendered.
        /// </summary>
        public string GetVisualParentPath()
        {
            return Item.FullVisualPath;
        }

        #endregion

        #region Data

        /// <summary>
        /// Checks run in order: an active, non-archived package; then an active archive; then any
        /// inactive container; otherwise the plain icon. Example: an active archived package fails
        /// the first check because it is archived, so it gets the archive icon. An inactive package
        /// skips the first two checks and gets the inactive icon.
        /// </summary>
        private string getIconUrl()
        {
            if (Item.IsPackage && Item.IsActive && !Item.IsArchive)
            {
                return "~/design/tree/testcontainer-package.png";
            }
            else if (Item.IsArchive && Item.IsActive)
            {
                return "~/design/tree/testcontainer-archive.png";
            }
            else if (!Item.IsActive)
            {
                return "~/design/tree/testcontainer-inactive.png";
            }
            else
            {
                return "~/design/tree/testcontainer.png";
            }
        }

        #endregion
    }
}
