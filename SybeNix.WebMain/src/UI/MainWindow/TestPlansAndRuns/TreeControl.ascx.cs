#region Using

using System;
using System.Collections.Generic;

using DevExpress.Utils;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.WebForms;

using SybeNix.Runtime.Properties;
using SybeNix.WebMain.Code.UI.MainTreeItems;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;

using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;

using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

#endregion

namespace SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns {
    /// <summary>
    /// Displays the test containers and test plans in a tree and provides links to launch test runs.
    /// </summary>
    public partial class TreeControl : SybeNixUserControlBase {

        #region Properties

        /// <summary>
        /// Needs to be used by the main page for registering to the treelist focus changing event.
        /// <br/>
        /// When the node focus has changed in the main tree list, this function assigns the newly
        /// focused node identifier to a specific hidden control to report it back to the backend
        /// via the callback route.
        /// </summary>
        public string OnClientFocusedNodeChanged {
            // This assigns the client-side handler for focus changes; the page uses it to copy the
            // focused node key into a hidden field for the callback.
            get { return this.TreeList.ClientSideEvents.FocusedNodeChanged; }
            set { this.TreeList.ClientSideEvents.FocusedNodeChanged = value; }
        }

        /// <summary>
        /// Gets or sets the client-side handler that is called when the tree list is initialized.
        /// </summary>
        public string OnClientInit {
            get { return this.TreeList.ClientSideEvents.Init; }
            set { this.TreeList.ClientSideEvents.Init = value; }
        }

        /// <summary>
        /// Gets the item of the currently focused tree node.
        /// </summary>
        public IVirtualListItem SelectedObject {
            // This returns null when no node is focused or the node object is not an
            // IVirtualListItem.
            get { return this.TreeList.GetVirtualNodeObject(this.TreeList.FocusedNode) as IVirtualListItem; }
        }

        #endregion

        #region Events Management

        /// <summary>
        /// When the page has been loaded, the tree is being focused.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            // Focus is set only on the first request; postbacks and callbacks keep whatever node
            // the user focused.
            if (!this.IsPostBack) this.initialize();
        }

        /// <summary>
        /// Retrieves the children of the test container or the test package. 
        /// When the backend initializes the tree list control or when a node is expanded,
        /// the control provides the keys of the parent objects one by one and requests the objects
        /// relevant for them via this event.
        /// The control issues the event as many times as there is objects requests pending. 
        /// This method adds the requested objects to the tree list control. 
        /// </summary>
        protected void packageTreeListVirtualModeCreateChildren(object sender, TreeListVirtualModeCreateChildrenEventArgs e) {
            this.doHandleVirtualModeCreateChildrenEvent(e);
        }

        /// <summary>
        /// When the tree control engine requests a node to be created, it calls 
        /// this method to indicate that a node needs to be properly populated.
        /// </summary>
        protected void packageTreeListVirtualModeNodeCreating(object sender, TreeListVirtualModeNodeCreatingEventArgs e) {
            this.doHandleVirtualModeNodeCreatingEvent(e);
        }

        #endregion

        #region Helpers

        private void doHandleVirtualModeNodeCreatingEvent(TreeListVirtualModeNodeCreatingEventArgs e) {
            // Let's try to cast the node object to what we can work with.
            IVirtualListItem treeItem = e.NodeObject as IVirtualListItem;

            // If this item can render itself, we call the rendering method.
            if (treeItem != null) {
                // Node objects that do not implement IVirtualListItem are left without any field
                // values.
                treeItem.ConfigureNode(e);
            }
        }

        /// <summary>
        /// Customizes the tree list item rows.
        /// </summary>
        protected void packageTreeListHtmlRowPrepared(object sender, TreeListHtmlRowEventArgs e) {

            // We are interested only in data rows.
            if (e.RowKind == TreeListRowKind.Data) {
                // First of all, find the icon image of the node.
                ASPxImage icon = this.TreeList.FindDataCellTemplateControl(
                    e.NodeKey, this.TreeList.Columns["Title"] as TreeListDataColumn, "Icon") as ASPxImage;

                // If the image has been found, we update it with the correct image URL.
                if (icon != null) {
                    // The icon URL comes from the row's own "IconUrl" field, so every node type
                    // supplies its icon through its data.
                    icon.ImageUrl = (string)e.GetValue("IconUrl");
                }

                // Now attach the reaction events.
                e.Row.Attributes.Add("onMouseOver",
                    string.Format("OnNodeHover('{0}', '{1}')", e.Row.ClientID, e.NodeKey));

                // The row client ID and node key are written into single-quoted JavaScript
                // arguments, so both must contain no quote characters.
                e.Row.Attributes.Add("onMouseOut",
                    string.Format("OnCancelNodeHover('{0}', '{1}')", e.Row.ClientID, e.NodeKey));
            }

        }

        /// <summary>
        /// Initializes this control by focusing on it.
        /// </summary>
        private void initialize() {
            this.TreeList.Focus();
        }

        private void doHandleVirtualModeCreateChildrenEvent(TreeListVirtualModeCreateChildrenEventArgs e) {
            // While no project is loaded, e.Children is left untouched and the tree shows no nodes
            // at any level.
            if (WebFormsHost.Current.CurrentProject.IsLoaded) {
                // First: is it a root request?
                if (e.NodeObject == null) {
                    Project currentProject = WebFormsHost.Current.CurrentProject;
                    User currentUser = currentProject.Settings.CurrentUser;

                    // A root request is recognised by a null node object. The list is created
                    // before any permission check, so a user with no visible items gets an empty
                    // root instead of no children at all.
                    e.Children = new List<object>();

                    // Load the root containers.
                    TestContainerCollection rootContainers =
                        currentProject.TestContainerManager.GetRootTestContainers();

                    // We need to iterate over all root containers and check the permissions.
                    foreach (TestContainer testContainer in rootContainers) {
                        // An administrator sees every root container regardless of object
                        // permissions; other users need edit or view permission on the container
                        // itself. The permission check runs first, so it is evaluated for
                        // administrators too.
                        if (currentProject.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, testContainer,
                            AllowedObjectPermissions.DoEdit | AllowedObjectPermissions.DoView) ||
                            UserManager.UserHasRole(currentUser, UserRole.Administrator)) {
                            // Containers are obtained through the shared GetItem factory, whereas
                            // plans below are wrapped in a new TestPlanTreeListItem each time.
                            e.Children.Add(TreeListItemBase<TestContainerTreeListItem, TestContainer>.GetItem(testContainer));
                        }
                    }

                    TestPlanCollection testPlans = currentProject.TestPlanManager.GetAllRootTestPlans();

                    foreach (TestPlan testPlan in testPlans) {
                        // Root test plans are added after all root containers, so containers
                        // always come before loose plans at the top level. The same
                        // admin-or-permission rule applies as for containers.
                        if (currentProject.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, testPlan,
                            AllowedObjectPermissions.DoEdit | AllowedObjectPermissions.DoView) ||
                            UserManager.UserHasRole(currentUser, UserRole.Administrator)) {
                            e.Children.Add(new TestPlanTreeListItem { Item = testPlan });
                        }
                    }
                }
                else {
                    // Otherwise, we let the individual nodes to deliver the children.
                    IVirtualListItem item = e.NodeObject as IVirtualListItem;
                    if (item != null) {
                        // Nodes below the root fill their own children; an object that is not an
                        // IVirtualListItem gets none, so its branch stays empty.
                        item.PopulateChildren(e);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the client-side click and hover handlers to the cells of the "Edit" column.
        /// </summary>
        protected void packageTreeListHtmlDataCellPrepared(object sender, TreeListHtmlDataCellEventArgs e) {
            // Let's find the action column.
            if (e.Column.Name == "Edit") {

                // What is it now?
                string nodeType = ConvertHelper.ToString(e.GetValue("Type"));
                string nodeId = ConvertHelper.ToString(e.GetValue("ID"));
                // The UAC value is only passed through to the client click handler; it is not
                // interpreted here.
                string uac = ConvertHelper.ToString(e.GetValue("UAC"));

                // For any other node type the URL stays null and an empty launch URL is passed on,
                // so the client handler is still attached but receives no target.
                QueryString url = null;

                // If it is a plan, produce the url to start a new run of the plan.
                if (nodeType == "TestPlan") {
                    // A plan row gets a link that starts a new run of that plan, e.g. a plan with
                    // ID 42 yields a "~/testrun/new" URL carrying plan=42.
                    url = new QueryString { BeforeUrl = "~/testrun/new" };
                    url.Parameters.Add("plan", nodeId);
                }

                // If it is a run, produce the url to open a new run window.
                if (nodeType == "TestRun") {
                    // A run row gets a link that opens the existing run by its ID under
                    // "~/testrun/run".
                    url = new QueryString { BeforeUrl = "~/testrun/run" };
                    url.Parameters.Add("run", nodeId);
                }

                // Now form up the launch url.
                string launchUrl = url != null ? url.AllUrl : string.Empty;

                // Add the call to the clicking event.
                e.Cell.Attributes.Add("onClick",
                    string.Format("OnCellClick(this,'{0}', '{1}', '{2}', '{3}');",
                    e.NodeKey, nodeType, launchUrl, uac));

                // Only the leave handler is attached to the cell; the hover start is handled by
                // the row's onMouseOver handler.
                e.Cell.Attributes.Add("onMouseLeave",
                    string.Format("OnCancelCellHover(this,'{0}', '{1}');", e.NodeKey, nodeType)
                    );
            }
        }

        #endregion
    }
}
