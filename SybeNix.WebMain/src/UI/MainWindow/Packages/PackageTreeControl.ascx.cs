/*
 * Shows the current project's package hierarchy in a DevExpress tree list in virtual mode, where
 * nodes are created on demand. For the root request, it lists the root packages the user may read,
 * or all of them when the user is a manager. Deeper levels and each node's setup are delegated to
 * the IVirtualListItem stored as the node object. Two properties pass client-side script handlers
 * through to the tree, and SelectedObject returns the item behind the focused node.
 */
using System;
using System.Collections.Generic;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI.MainTreeItems;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;

namespace SybeNix.WebMain.UI.MainWindow.Packages
{
    public class PackageTreeControl : SybeNixUserControlBase
    {
        protected ASPxTreeList PackageTreeList;

        public string OnClientFocusedNodeChanged
        {
            get { return this.PackageTreeList.ClientSideEvents.FocusedNodeChanged; }
            set { this.PackageTreeList.ClientSideEvents.FocusedNodeChanged = value; }
        }
        /// <summary>
        /// ClientSideEvents is cast to the general DevExpress ClientSideEvents type to get at its
        /// Init handler script.
        /// </summary>
        public string OnClientInit
        {
            get { return ((DevExpress.Web.ClientSideEvents) this.PackageTreeList.ClientSideEvents).Init; }
            set { ((DevExpress.Web.ClientSideEvents) this.PackageTreeList.ClientSideEvents).Init = value; }
        }

        /// <summary>
        /// The `as` cast yields null when the focused node's object is not an IVirtualListItem.
        /// </summary>
        public IVirtualListItem SelectedObject
        {
            get { return this.PackageTreeList.GetVirtualNodeObject(this.PackageTreeList.FocusedNode) as IVirtualListItem; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
                this.initialize();
        }

        protected void packageTreeListVirtualModeCreateChildren(object sender, TreeListVirtualModeCreateChildrenEventArgs e)
        {
            this.doHandleVirtualModeCreateChildrenEvent(e);
        }

        protected void packageTreeListVirtualModeNodeCreating(object sender, TreeListVirtualModeNodeCreatingEventArgs e)
        {
            this.doHandleVirtualModeNodeCreatingEvent(e);
        }

        /// <summary>
        /// Node objects that are not IVirtualListItem are passed over without configuration.
        /// </summary>
        private void doHandleVirtualModeNodeCreatingEvent(TreeListVirtualModeNodeCreatingEventArgs e)
        {
            IVirtualListItem item = e.NodeObject as IVirtualListItem;
            if (item != null)
                item.ConfigureNode(e);
        }

        /// <summary>
        /// For data rows only, sets the "Icon" image in the Title column template to the row's
        /// IconUrl. The direct string cast throws if that value has another type; a null value
        /// passes as null.
        /// </summary>
        protected void packageTreeListHtmlRowPrepared(object sender, TreeListHtmlRowEventArgs e)
        {
            if(e.RowKind == TreeListRowKind.Data)
            {
                DevExpress.Web.ASPxImage iconUrl =
                    PackageTreeList.FindDataCellTemplateControl(e.NodeKey,
                                                   PackageTreeList.Columns["Title"] as TreeListDataColumn,
                                                   "Icon") as DevExpress.Web.ASPxImage;
                if(iconUrl != null)
                    iconUrl.ImageUrl = (string) e.GetValue("IconUrl");
            }
        }

        /// <summary>
        /// Runs on the first request only and gives the tree list input focus.
        /// </summary>
        private void initialize()
        {
            this.PackageTreeList.Focus();
        }

        /// <summary>
        /// Nothing is created until the current project is loaded. A null NodeObject marks the root
        /// request, which always receives a new list, empty if no package qualifies. Any other node
        /// hands the event to its own item to fill the children.
        /// </summary>
        private void doHandleVirtualModeCreateChildrenEvent(TreeListVirtualModeCreateChildrenEventArgs e)
        {
            if (WebFormsHost.Current.CurrentProject.IsLoaded)
            {
                if (e.NodeObject == null)
                {
                    Project project = WebFormsHost.Current.CurrentProject;
                    User currentUser = project.Settings.CurrentUser;
                    e.Children = new List<object>();
                    var rootPackages = project.TestContainerManager.GetRootPackages();
                    foreach (var rootPackage in rootPackages)
                    {
                        // The object permission check runs first; the Manager role is tested only
                        // when that check fails. Read permission is checked with
                        // ChildCheckMode.DeniedByParent.
                        if(project.ObjectPermissionManager.HasUserPermissionOnObject(currentUser,
                                                                                     rootPackage,
                                                                                     AllowedObjectPermissions.Read,
                                                                                     ChildCheckMode.DeniedByParent) ||
                           UserManager.UserHasRole(currentUser, UserRole.Manager))
                        {
                            e.Children.Add(PackageTreeListItem.GetItem(rootPackage));
                        }
                    }
                }
                else
                {
                    IVirtualListItem vitem = e.NodeObject as IVirtualListItem;
                    if (vitem != null)
                        vitem.PopulateChildren(e);
                }
            }
        }
    }
}
