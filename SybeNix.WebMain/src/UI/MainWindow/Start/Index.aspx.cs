/*
 * Hosts the start page's tree and a callback panel whose content is rebuilt from JSON the client
 * sends. On init, a hidden dashboard control is placed in the panel. On load, the page registers
 * its script and applies an optional filter parameter; on a first request that is neither a
 * postback nor a callback, it also focuses the tree node whose key is kept in session. Each panel
 * callback stores the sent focused node key in that session entry, and a refresh command replaces
 * the panel content with a control chosen by the sent node type.
 */
using System;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.UI.MainWindow.Start.LeftTree;

namespace SybeNix.WebMain.UI.MainWindow.Start {
    public class StartIndex : AuthenticatedPageBase {
        protected Localize Localize1;
        protected TreeControl Tree;
        protected ASPxLoadingPanel MainLoadingPanel;
        protected ASPxCallbackPanel ContentCallbackPanel;

        /// <summary>
        /// True when any request collection carries a filter value, even an empty one.
        /// </summary>
        private bool hasFilter {
            get { return (Request["filter"] != null); }
        }
        /// <summary>
        /// Backed by session state, so the focused node is remembered across requests of the same
        /// session.
        /// </summary>
        private string focusedTreeNodeKey {
            get { return ConvertHelper.ToString(Session["UI_Start_Index_FocusedTreeNodeKey"]); }
            set { Session["UI_Start_Index_FocusedTreeNodeKey"] = value; }
        }

        #region Private Methoden
        #region Events
        protected void Page_Init(object sender, EventArgs e) {
            init();
        }

        protected void Page_Load(object sender, EventArgs e) {
            load();
        }
        #endregion Events

        #region Button Click Events
        /// <summary>
        /// The parameter is a JSON object. FocusedNodeKey is stored on every callback, but content
        /// is only rebuilt when Command is refresh, so other commands just update the remembered
        /// focus.
        /// </summary>
        protected void OnContentCallbackPanel(object sender, CallbackEventArgsBase e) {
            dynamic dynInput = new JavaScriptSerializer().DeserializeObject(e.Parameter);
            focusedTreeNodeKey = dynInput["FocusedNodeKey"];

            if (dynInput["Command"] == "refresh") {
                loadContent(dynInput);
            }
        }

        #endregion Button Click Events
        #region Methoden
        private void init() {
            preLoadControls();
        }

        private void load() {
            ScriptManager.RegisterClientScriptInclude(this, GetType(), "Start", ResolveClientUrl("Index.aspx.js.axd"));

            // Runs before restoreState so that a permitted filter's node key is already in session
            // when the tree is focused.
            handleActionParams();

            restoreState();
        }

        private void restoreState() {
            if (!IsPostBack && !IsCallback) {
                // Falls back to a fixed node key when the session holds none. This runs only on
                // the initial request, so postbacks and callbacks keep the client's own focus.
                Tree.FocusNode(focusedTreeNodeKey ?? "8938636c-16de-4cc4-af57-5fbb4252d70b");
            }
        }

        /// <summary>
        /// Example: with ?filter=5 and a filter the user may read, the session key and the
        /// MainStateBag entry both become that filter's TreeNodeKeyValue. Without rights, the error
        /// text is set and the browser is redirected to the same URL minus filter. An ID that finds
        /// no filter changes nothing.
        /// </summary>
        private void handleActionParams() {
            if (hasFilter) {
                var filter = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(ConvertHelper.ToInt32(Request["filter"]));
                if (filter != null) {
                    if (hasFilterPermissions(filter)) {
                        focusedTreeNodeKey = filter.TreeNodeKeyValue;
                        MainStateBag["Filter.TreeNodeKeyValue"] = filter.TreeNodeKeyValue;
                    } else {
                        ErrorText = (string)GetLocalResourceObject("ErrorNoFilterRights");
                        var qs = new QueryString(this);
                        qs.RemoveParameter("filter");
                        Response.Redirect(qs.AllUrl);
                    }
                }
            }
        }

        /// <summary>
        /// Access is granted when the current user created the filter, matched by SamName, or holds
        /// Read permission on it, checked in SemanticChild mode.
        /// </summary>
        private bool hasFilterPermissions(Runtime.Code.BusinessLogic.Filtering.DashboardFilter filter) {
            return (filter.UserCreated.SamName == WebFormsHost.Current.CurrentProject.Settings.CurrentUserSamName || WebFormsHost.Current.CurrentProject.ObjectPermissionManager.HasUserPermissionOnObject(WebFormsHost.Current.CurrentProject.Settings.CurrentUser, filter, Runtime.Code.BusinessLogic.Permissions.AllowedObjectPermissions.Read, Runtime.Code.BusinessLogic.Permissions.ChildCheckMode.SemanticChild));
        }

        #region Control-Loading:
        /// <summary>
        /// Runs at Init so a hidden control with ID Dashboard is in the panel before load. Its
        /// NeedTreeNode handler hands it the tree's current selection on demand.
        /// </summary>
        private void preLoadControls() {
            var dashboard = (DashboardControl)LoadControl("DashboardControl.ascx");
            dashboard.ID = "Dashboard";
            dashboard.Visible = false;
            dashboard.NeedTreeNode += (sender, args) => {
                                          dashboard.SelectedTreeObject = Tree.SelectedObject;
                                      };

            ContentCallbackPanel.Controls.Add(dashboard);
        }

        private void loadContent(dynamic input) {
            // Cleared first so the preloaded or previous content is replaced rather than stacked.
            ContentCallbackPanel.Controls.Clear();

            int id = ConvertHelper.ToInt32(input["ID"]);
            string type = ConvertHelper.ToString(input["Type"]);

            switch (type) {
                case "PerformedTestsNode":
                case "TestCaseLibraryNode":
                case "TestTemplateNode":
                    var overview = (OverviewControl)LoadControl("OverviewControl.ascx");
                    overview.ID = "Overview";
                    ContentCallbackPanel.Controls.Add(overview);
                    // The control is added to the panel before Refresh so it is in the page tree
                    // while it builds. Width and Height are passed on as the client sent them.
                    overview.Refresh(id, type, input["Width"], input["Height"]);
                    break;
                case "TestUnit":
                    var testUnitControl = (CoreLoadUserControl) LoadControl("TestUnitControl.ascx");
                    testUnitControl.ID = "TestUnit";
                    ContentCallbackPanel.Controls.Add(testUnitControl);
                    testUnitControl.CoreLoad(WebFormsHost.Current.CurrentProject.TestUnitManager.GetTestUnitByID(id));
                    break;
                case "PlannedTestUnit":
                    // Planned units reuse the test unit control but load their object from the
                    // test run manager.
                    var plannedTestUnitControl = (CoreLoadUserControl)LoadControl("TestUnitControl.ascx");
                    plannedTestUnitControl.ID = "PlannedTestUnit";
                    ContentCallbackPanel.Controls.Add(plannedTestUnitControl);
                    plannedTestUnitControl.CoreLoad(WebFormsHost.Current.CurrentProject.TestRunManager.GetPlannedTestUnitByID(id));
                    break;
                case "TestCase":
                    var testCaseControl = (CoreLoadUserControl)LoadControl("TestCaseControl.ascx");
                    testCaseControl.ID = "TestCase";
                    ContentCallbackPanel.Controls.Add(testCaseControl);
                    testCaseControl.CoreLoad(WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(id));
                    break;
                case "PlannedTestCase":
                    var plannedTestCaseControl = (CoreLoadUserControl)LoadControl("TestCaseControl.ascx");
                    plannedTestCaseControl.ID = "TestCase";
                    ContentCallbackPanel.Controls.Add(plannedTestCaseControl);
                    plannedTestCaseControl.CoreLoad(WebFormsHost.Current.CurrentProject.TestRunManager.GetPlannedTestCaseByID(id));
                    break;
                case "TestContainer":
                case "TestPlan":
                case "TestEnvironment":
                case "TestRun":

                    var dashboardControl = (DashboardControl) LoadControl("DashboardControl.ascx");
                    dashboardControl.ID = "Dashboard";
                    dashboardControl.NeedTreeNode += (sender, args) => {
                                                         dashboardControl.SelectedTreeObject = Tree.SelectedObject;
                                                     };
                    ContentCallbackPanel.Controls.Add(dashboardControl);
                    dashboardControl.Refresh(id, type, input["Width"], input["Height"]);
                    dashboardControl.DataBind();
                    break;
                default:
                    // Any other type ends the callback with an ArgumentException whose message is
                    // the type name.
                    throw new ArgumentException(type);
            }
        }

        #endregion Control-Loading
        #endregion Methoden
        #endregion Private Methoden
    }
}
