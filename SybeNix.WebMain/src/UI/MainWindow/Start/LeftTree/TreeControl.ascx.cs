/*
 * Shows the project's test tree in a DevExpress tree list that runs in virtual mode. Nodes are
 * built only when needed: the root level gets two fixed items, and each deeper item fills its own
 * children and configures its own node. Nodes are keyed as ID plus "_" plus UniqueID, and both
 * callback handlers rebuild that key from a JSON message. One callback refreshes a node's title on
 * the server side. The other deletes the object and tells every SignalR client to remove its node,
 * while the rendering handlers attach client hover and click script keyed by the same node key.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using SybeNix.WebMain.Code.Base;
using DevExpress.Web.ASPxTreeList;
using Microsoft.AspNet.SignalR;
using SybeNix.WebMain.Code.UI.MainTreeItems;
using SybeNix.WebMain.Code.UI.MainTreeItems.Base;
using SybeNix.WebMain.Code.AppHost;
using System.Web.Script.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using DevExpress.Web;

namespace SybeNix.WebMain.UI.MainWindow.Start.LeftTree
{
    public class TreeControl : SybeNixUserControlBase
    {
        #region OnClient Event Handlers

        /// <summary>
        /// Passes straight through to the tree list's client FocusedNodeChanged handler, so the
        /// value is client script text, not a server method.
        /// </summary>
        public string OnClientFocusedNodeChanged
        {
            get { return MainTreeList.ClientSideEvents.FocusedNodeChanged; }
            set { MainTreeList.ClientSideEvents.FocusedNodeChanged = value; }
        }

        public string OnClientInit
        {
            get { return MainTreeList.ClientSideEvents.Init; }
            set { MainTreeList.ClientSideEvents.Init = value; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns null when the focused node's object doesn't implement IVirtualListItem.
        /// </summary>
        public IVirtualListItem SelectedObject
        {
            get
            {
                object nodeObject = MainTreeList.GetVirtualNodeObject(MainTreeList.FocusedNode);
                return nodeObject as IVirtualListItem;
            }
        }

        #endregion

        #region Eventhandler

        protected void Page_Load(object sender, EventArgs e)
        {
            // These run before the IsPostBack check, so the includes are registered on postbacks
            // as well. Each key is registered against this control's type, so each script is
            // emitted once per page.
            ScriptManager.RegisterClientScriptInclude(this.Page, GetType(), "TreeControlGeneral", ResolveClientUrl("TreeControl.ascx.General.js.axd"));
            ScriptManager.RegisterClientScriptInclude(this.Page, GetType(), "TreeControlPopupMenus", ResolveClientUrl("TreeControl.ascx.PopupMenus.js.axd"));
            ScriptManager.RegisterClientScriptInclude(this.Page, GetType(), "TreeControlSignalR", ResolveClientUrl("TreeControl.ascx.SignalR.js.axd"));

            // The tree takes focus only on the first load, not on each postback.
            if (!IsPostBack)
            {
                initialize();
            }
        }

        protected void MainTreeList_VirtualModeCreateChildren(object sender, TreeListVirtualModeCreateChildrenEventArgs e)
        {
            doHandleVirtualModeCreateChildrenEvent(e);
        }

        protected void MainTreeList_VirtualModeNodeCreating(object sender, TreeListVirtualModeNodeCreatingEventArgs e)
        {
            doHandleVirtualModeNodeCreatingEvent(e);
        }

        /// <summary>
        /// Nodes whose object isn't an IVirtualListItem keep the tree's default node settings.
        /// </summary>
        private static void doHandleVirtualModeNodeCreatingEvent(TreeListVirtualModeNodeCreatingEventArgs e)
        {
            IVirtualListItem item = e.NodeObject as IVirtualListItem;
            if (item != null)
                item.ConfigureNode(e);
        }

        protected void MainTreeList_CustomCallback(object sender, TreeListCustomCallbackEventArgs e)
        {
            try
            {
                // The argument is a JSON object with a "message" field and an ID field named after
                // the object kind, for example {"message":"updateTestCase","testCaseID":5}. A JSON
                // object comes back as a string-keyed dictionary, so a missing field fails the
                // lookup and goes to the catch below.
                dynamic deserializedMessage = new JavaScriptSerializer().DeserializeObject(e.Argument);

                string message = ConvertHelper.ToString(deserializedMessage["message"]);

                if (message == "updateTestCase")
                {
                    int testCaseID = ConvertHelper.ToInt32(deserializedMessage["testCaseID"]);

                    dynamic testCase = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(testCaseID);
                    if (testCase != null)
                    {
                        // This key must match the key the tree gave the node. For ID 5 and
                        // UniqueID "x" it is "5_x". In virtual mode a node under a parent that was
                        // never expanded isn't found, and nothing changes.
                        string nodeKey = testCase.ID + "_" + testCase.UniqueID;
                        TreeListNode treeListNode = MainTreeList.FindNodeByKeyValue(nodeKey);
                        if (treeListNode != null)
                        {
                            treeListNode.SetValue("Title", testCase.TitleIntelligent);

                            // The tree is rebound so the changed Title is rendered back to the
                            // client.
                            MainTreeList.DataBind();
                        }
                    }
                }
                // This is not an else-if, but a message can match at most one of the two checks.
                // Any other message is ignored.
                if (message == "updateTestUnit")
                {
                    int testUnitID = ConvertHelper.ToInt32(deserializedMessage["testUnitID"]);

                    dynamic testUnit = WebFormsHost.Current.CurrentProject.TestUnitManager.GetTestUnitByID(testUnitID);

                    if (testUnit != null)
                    {
                        string nodeKey = testUnit.ID + "_" + testUnit.UniqueID;
                        TreeListNode treeListNode = MainTreeList.FindNodeByKeyValue(nodeKey);
                        if (treeListNode != null)
                        {
                            treeListNode.SetValue("Title", testUnit.TitleIntelligent);

                            MainTreeList.DataBind();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // The error is logged and then rethrown, so the client callback still sees the
                // failure.
                LogCentral.Current.LogError("Error during callback.", err);
                throw;
            }
        }

        protected void TreeCallback_Callback(object source, CallbackEventArgs e)
        {
            try
            {
                dynamic deserializedMessage = new JavaScriptSerializer().DeserializeObject(e.Parameter);

                string message = ConvertHelper.ToString(deserializedMessage["message"]);
                if (message == "deleteTestCase")
                {
                    int testCaseID = ConvertHelper.ToInt32(deserializedMessage["testCaseID"]);

                    dynamic testCase = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(testCaseID);
                    if (testCase != null)
                    {
                        // The key is taken before Delete is called. It is then sent to clients so
                        // that each one can remove the matching node.
                        string testCaseUniqueID = testCase.ID + "_" + testCase.UniqueID;
                        testCase.Delete();

                        IHubContext context = GlobalHost.ConnectionManager.GetHubContext<TestCaseTreeHub>();

                        // The removal is broadcast to all connected clients, the caller included.
                        // The server-side tree is not rebound here.
                        context.Clients.All.NotifyTreeNodeRemoved(testCaseUniqueID);
                    }
                }
                else if (message == "deleteTestUnit")
                {
                    int testUnitID = ConvertHelper.ToInt32(deserializedMessage["testUnitID"]);

                    dynamic testUnit = WebFormsHost.Current.CurrentProject.TestUnitManager.GetTestUnitByID(testUnitID);
                    if (testUnit != null)
                    {
                        string testUnitUniqueID = testUnit.ID + "_" + testUnit.UniqueID;
                        testUnit.Delete();

                        IHubContext context = GlobalHost.ConnectionManager.GetHubContext<TestCaseTreeHub>();

                        context.Clients.All.NotifyTreeNodeRemoved(testUnitUniqueID);
                    }
                }
            }
            catch (Exception err)
            {
                LogCentral.Current.LogError("Error during callback.", err);
                throw;
            }
        }

        protected void MainTreeList_Callback(object sender, TreeListCustomCallbackEventArgs e)
        {

        }

        protected void MainTreeList_HtmlRowPrepared(object sender, TreeListHtmlRowEventArgs e)
        {
            // Header, footer and other row kinds get no icon and no hover handlers.
            if (e.RowKind == TreeListRowKind.Data)
            {
                // The icon lives in the Title column's data cell template under the ID "Icon". Its
                // URL comes from the node's IconUrl field.
                ASPxImage iconImg = (ASPxImage)MainTreeList.FindDataCellTemplateControl(e.NodeKey,
                    (TreeListDataColumn)MainTreeList.Columns["Title"], "Icon");
                if (iconImg != null)
                    iconImg.ImageUrl = (string)e.GetValue("IconUrl");

                e.Row.Attributes.Add("onMouseOver", string.Format("OnNodeHover('{0}', '{1}')", e.Row.ClientID, e.NodeKey));
                e.Row.Attributes.Add("onMouseOut", string.Format("OnCancelNodeHover('{0}', '{1}')", e.Row.ClientID, e.NodeKey));
            }
        }

        #endregion Eventhandler

        #region Privates

        private void initialize()
        {
            MainTreeList.Focus();
        }

        private static void doHandleVirtualModeCreateChildrenEvent(TreeListVirtualModeCreateChildrenEventArgs e)
        {
            // If no project is loaded, Children is never set, so the tree shows no nodes.
            if (WebFormsHost.Current.CurrentProject.IsLoaded)
            {
                // A null node object means the root level. Performed tests comes first, then the
                // test case library.
                if (e.NodeObject == null)
                {
                    e.Children = new List<object>
                    {
                        new PerformedTestsRootTreeItem(),
                        new TestCaseLibraryRootTreeItem()
                    };
                }
                else
                {
                    IVirtualListItem item = e.NodeObject as IVirtualListItem;

                    if (item != null)
                        item.PopulateChildren(e);
                }
            }
        }
        

        #endregion Privates

        /// <summary>
        /// In virtual mode a node exists only once its ancestors are expanded. So while the key
        /// isn't found, this expands one level deeper and searches again. For example, a node three
        /// levels down is found after ExpandToLevel(0), ExpandToLevel(1) and ExpandToLevel(2).
        /// After 1000 tries it stops and focuses nothing. Levels expanded along the way stay
        /// expanded.
        /// </summary>
        public void FocusNode(string nodeKey)
        {
            int maximal = 0;
            TreeListNode node = MainTreeList.FindNodeByKeyValue(nodeKey);
            while (node == null && maximal < 1000)
            {
                MainTreeList.ExpandToLevel(maximal);
                ++maximal;
                node = MainTreeList.FindNodeByKeyValue(nodeKey);
            }

            if (node != null)
                node.Focus();
        }

        protected void MainTreeList_HtmlDataCellPrepared(object sender, TreeListHtmlDataCellEventArgs e)
        {
            // Only the "Edit" column gets a click handler. It passes the node key, type, ID and
            // UAC value to the client's OnCellClick and returns its result from onclick.
            if (e.Column.Name == "Edit")
            {
                string type = ConvertHelper.ToString(e.GetValue("Type"));
                string id = ConvertHelper.ToString(e.GetValue("ID"));
                string isUserAuthorizationConfigured = ConvertHelper.ToString(e.GetValue("UAC"));

                e.Cell.Attributes.Add("onClick", string.Format("return OnCellClick(this,'{0}', '{1}', '{2}', '{3}');", 
                    new object[] { e.NodeKey, type, id, isUserAuthorizationConfigured }));

                e.Cell.Attributes.Add("onMouseLeave", string.Format("OnCancelCellHover(this,'{0}', '{1}');", e.NodeKey, type));
            }
        }

		/// <summary>
		/// These fields are bound by ID to controls declared in the control's markup, so each name
		/// must match its control ID there.
		/// </summary>
		protected ASPxTreeList MainTreeList;
		protected ASPxCallback TreeCallback;
		protected SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestCaseTreeMenu TestCaseTreePopupMenuControl;
		protected SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestPlanTreeMenu TestPlanTreePopupMenuControl;
		protected SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestRunTreeMenu TestRunTreePopupMenuControl;
		protected SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestUnitRootTreeMenu TestUnitRootTreePopupMenuControl;
		protected SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestUnitTreeMenu TestUnitTreePopupMenuControl;
		protected SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.NoOptionsTreeMenu NoOptionsTreePopupMenuControl;
	}
}
