/*
 * Renders a dashboard filter picker for one tree node. It has a button that shows the active
 * filter, a repeater of menu items for the node's own and shared filters plus delete and edit
 * entries, and an edit popup whose URL carries the node's details. The host supplies the node
 * through TreeNode or by handling NeedTreeNode, then calls Fill; a pcFilters callback rebuilds
 * only the menu. The active filter comes from the request's "filter" value and counts only when it
 * belongs to the same node key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.UI.Entrance;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.WebMain.Code.AppHost;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using MenuItem = DevExpress.Web.MenuItem;

namespace SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter
{
    public class DashboardFilterControl : SybeNixUserControlBase
    {
        #region Fields
        /// <summary>
        /// Backing store for TreeNode; while it is null, every read of TreeNode raises NeedTreeNode
        /// again.
        /// </summary>
        private IVirtualListItem _item;
        #endregion

        #region Control Fields
        protected ASPxButton bFilter;
        protected ASPxPopupControl pcFilters;
        protected Repeater rpcFilters;
        protected ASPxPopupControl pcFilterEdit;
        #endregion

        #region Properties

        /// <summary>
        /// Raised by the TreeNode getter while no node is set, so the host can assign TreeNode
        /// lazily; the sender is this control and the args are null.
        /// </summary>
        public event EventHandler NeedTreeNode;

        public IVirtualListItem TreeNode
        {
            get
            {
                // Fill and fillFilterMenu dereference the result, so a node must be set, directly
                // or by a handler, before they run.
                if (_item == null && NeedTreeNode != null) NeedTreeNode(this, null);
                return _item;
            }
            set { _item = value; }
        }
        /// <summary>
        /// Recomputes currentFilter on each read, so each use repeats the filter lookup.
        /// </summary>
        private bool hasFilter { get { return currentFilter != null; } }

        private Runtime.Code.BusinessLogic.Filtering.DashboardFilter currentFilter
        {
            get
            {
                // The filter is rejected when its ID is unknown or it belongs to another node key,
                // so an ID carried over from another node shows no active filter.
                Runtime.Code.BusinessLogic.Filtering.DashboardFilter filter = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(ConvertHelper.ToInt32(Request["filter"]));
                if (filter == null || TreeNode.GetNodeKeyValue() != filter.TreeNodeKeyValue)
                    return null;
                return filter;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Returning early when filters are disabled skips creating the child controls at this
        /// point.
        /// </summary>
        protected override void EnsureChildControls()
        {
            if (!ProjectFeatureChecker.AllowFilters)
                return;
            base.EnsureChildControls();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!ProjectFeatureChecker.AllowFilters)
                return;

            // The include is keyed by this control's type and "DashboardFilterControl", so several
            // instances on one page add it once.
            ScriptManager.RegisterClientScriptInclude(
                this, GetType(), "DashboardFilterControl",
                ResolveClientUrl("DashboardFilterControl.ascx.js.axd")
            );
        }
        
        /// <summary>
        /// Builds the items in a fixed order: own filters, then shared ones, then delete (only with
        /// an active filter), then edit. For example, two own filters, one shared filter and an
        /// active filter give Own1, Own2, |Shared1, |Delete, Edit. With no shared filter and no
        /// active filter, the result is Own1, Own2, |Edit.
        /// </summary>
        private void fillFilterMenu()
        {
            List<MenuItem> items = new List<MenuItem>();

            // One QueryString is reused, and each item reads AllUrl right after "filter" is set,
            // so each link keeps the page's other parameters and differs only in filter ID.
            QueryString qs = new QueryString(Page);
            Runtime.Code.BusinessLogic.Filtering.DashboardFilterCollection filters = WebFormsHost.Current.CurrentProject.FilterManager.GetUserRelatedDashboardFiltersByTreeNode(TreeNode.GetNodeKeyValue());
            foreach (Runtime.Code.BusinessLogic.Filtering.DashboardFilter filter in filters)
            {
                qs["filter"] = filter.ID.ToString(CultureInfo.InvariantCulture);
                MenuItem item = new MenuItem
                    {
                        Name = filter.Name,
                        Text = filter.DisplayName,
                        BeginGroup = false,
                        NavigateUrl = qs.AllUrl
                    };
                items.Add(item);
            }

            // Only the first shared filter starts a group, which separates the shared filters from
            // the user's own.
            bool beginGroup = true;
            filters = WebFormsHost.Current.CurrentProject.FilterManager.GetSharedDashboardFiltersByTreeNode(TreeNode.GetNodeKeyValue());
            foreach (Runtime.Code.BusinessLogic.Filtering.DashboardFilter filter in filters)
            {
                qs["filter"] = filter.ID.ToString(CultureInfo.InvariantCulture);
                MenuItem item = new MenuItem
                    {
                        Name = filter.Name,
                        Text = filter.DisplayName,
                        BeginGroup = beginGroup,
                        NavigateUrl = qs.AllUrl
                    };
                items.Add(item);
                beginGroup = false;
            }

            // Reset so the closing entries get one separator: delete takes it when present,
            // otherwise edit does.
            beginGroup = true;
            if (hasFilter)
            {
                // Links to the current URL without "filter", so following it leaves no filter
                // active.
                MenuItem item = new MenuItem
                {
                    Name = "deleteFilter",
                    Text = SafeGetLocalResourceObject("deleteFilter.Text"),
                    BeginGroup = true,
                    NavigateUrl = new QueryString(Page).RemoveParameter("filter").AllUrl
                };
                items.Add(item);
                beginGroup = false;
            }

            {
                // Edit is added in every case and calls the client function showEditMenu instead
                // of navigating.
                MenuItem item = new MenuItem
                {
                    Name = "editFilter",
                    Text = SafeGetLocalResourceObject("editFilter.Text"),
                    BeginGroup = beginGroup,
                    NavigateUrl = "javascript:showEditMenu()"
                };
                items.Add(item);
            }

            rpcFilters.DataSource = items;
            rpcFilters.DataBind();
        }

        public void Fill()
        {
            Runtime.Code.BusinessLogic.Filtering.DashboardFilter filter = currentFilter;
            // The caption changes only when a filter is active; otherwise the markup text stays.
            // For a filter displayed as Weekly, the caption becomes the localized bFilter.Text
            // plus ": Weekly".
            if (filter != null)
            {
                bFilter.Text = (hasFilter
                                    ? (SafeGetLocalResourceObject("bFilter.Text") + ": " + filter.DisplayName)
                                    : SafeGetLocalResourceObject("bFilter.Text"));
            }

            fillFilterMenu();

            // The edit popup URL carries the node key, visual parent path, and the related
            // object's ID, type and table name as query parameters.
            QueryString qs = new QueryString("~/UI/MainWindow/Start/DashboardFilter/DashboardFilterEditPopup", false);
            qs["NodeKeyValue"] = TreeNode.GetNodeKeyValue();
            qs["VisualParentPath"] = TreeNode.GetVisualParentPath();
            qs["RelatedDbObjectId"] = TreeNode.GetRelatedDbObject().ID.ToString(CultureInfo.InvariantCulture);
            qs["RelatedDbObjectType"] = TreeNode.GetRelatedDbObject().UserReadableObjectType;
            qs["RelatedDbObjectTableName"] = TreeNode.GetRelatedDbObject().TableName;
            if (hasFilter)
            {
                qs["CurrentFilterId"] = currentFilter.ID.ToString(CultureInfo.InvariantCulture);
            }
            pcFilterEdit.ContentUrl = qs.AllUrl;
        }
        #endregion

        #region UI Events

        /// <summary>
        /// A pcFilters callback rebuilds only the menu items; the button caption and edit URL stay
        /// as they were.
        /// </summary>
        protected void OnpcFiltersWindowCallback(object source, PopupWindowCallbackArgs e)
        {
            fillFilterMenu();
        }
        #endregion

    }
}
