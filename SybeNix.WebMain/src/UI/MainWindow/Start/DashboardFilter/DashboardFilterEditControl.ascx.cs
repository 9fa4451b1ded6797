/*
 * A WebForms user control that edits dashboard filters for the tree node named by the request
 * value NodeKeyValue. The first load binds the list of the user's filters for that node, the user
 * groups, the test results and the promoted attributes, and registers the client script. After
 * that, the client sends DevExpress callbacks whose parameter is a JSON object holding a command
 * string. Each handler deserializes that object and branches on the command, then either rebinds
 * the affected list or, in DashboardFilterCallback_Callback, returns JSON that describes the
 * filter. The filters and their permissions are read and written through the current project's
 * FilterManager and ObjectPermissionManager.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SybeNix.WebMain.Code;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.Core.Common;
using System.Web.Script.Serialization;
using System.Globalization;
using DevExpress.Web;

namespace SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter
{
    using DashboardFilter = SybeNix.Runtime.Code.BusinessLogic.Filtering.DashboardFilter;

    public partial class DashboardFilterEditControl : SybeNixUserControlBase
    {
        #region Page events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Page_Load also runs on callback requests, so the lists are rebound and the script
            // include is registered on every request.
            load();
        }

        #endregion

        #region Ajax/Callback events

        protected void lbFiltersCallback(object sender, CallbackEventArgsBase e)
        {
            // In this handler the deserialized parameter is itself the viewstate, with command at
            // its top level. Any command other than "load" does nothing.
            dynamic viewstate = new JavaScriptSerializer().DeserializeObject(e.Parameter);

            if (viewstate["command"] == "load")
            {
                fillFilterList();
            }
        }

        protected void lbFilterRightsCallback(object sender, CallbackEventArgsBase e)
        {
            dynamic parameter = new JavaScriptSerializer().DeserializeObject(e.Parameter);
            dynamic viewstate = parameter["viewstate"];
            // The filter is looked up before the command is checked, so every command here reads
            // SelectedFilterID.
            DashboardFilter filter = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(ConvertHelper.ToInt32(viewstate["SelectedFilterID"]));

            if (parameter["command"] == "add")
            {
                bool readPermission = ConvertHelper.ToBoolean(viewstate["ReadPermission"]);
                bool fullPermission = ConvertHelper.ToBoolean(viewstate["FullPermission"]);

                ObjectPermission newPermission = WebFormsHost.Current.CurrentProject.ObjectPermissionManager.CreateNewObjectPermission();
                newPermission.Object = filter;
                newPermission.UserGroupID = ConvertHelper.ToInt32(viewstate["SelectedUserGroupID"]);
                // The two checkboxes map to a permission value: both checked gives ReadAndEdit,
                // only full gives Edit, only read gives Read, and neither gives None, which is
                // still stored as a permission row.
                newPermission.AllowedPermissions = readPermission && fullPermission ?
                                                         AllowedObjectPermissions.ReadAndEdit : fullPermission ?
                                                         AllowedObjectPermissions.Edit : readPermission ?
                                                         AllowedObjectPermissions.Read : AllowedObjectPermissions.None;
                newPermission.Store();

                fillFilterPermissionsList(filter);
            }
            else if (parameter["command"] == "load")
            {
                fillFilterPermissionsList(filter);
            }
            else if (parameter["command"] == "delete")
            {
                // The permission is found by SelectedPermissionID alone. The filter looked up
                // above is used only to rebind the list afterwards.
                ObjectPermission selectedObjectPermissionProfile =
                               WebFormsHost.Current.CurrentProject.ObjectPermissionManager.GetObjectPermissionByID(
                                   ConvertHelper.ToInt32(viewstate["SelectedPermissionID"]));

                selectedObjectPermissionProfile.Delete();

                fillFilterPermissionsList(filter);
            }
        }

        /// <summary>
        /// All three lists are rebound whatever the callback parameter holds.
        /// </summary>
        protected void OnAttributesCallbackPanel(object sender, CallbackEventArgsBase e)
        {
            fillFilterList();
            fillFilterItems();
            fillUserGroupList();
        }

        protected void DashboardFilterCallback_Callback(object source, CallbackEventArgs e)
        {
            dynamic parameter = new JavaScriptSerializer().DeserializeObject(e.Parameter);
            dynamic viewstate = parameter["viewstate"];

            // A new filter object is created for every command. The "add" branch keeps and stores
            // it, while the other known commands replace it with the filter loaded by ID.
            DashboardFilter filter = WebFormsHost.Current.CurrentProject.FilterManager.CreateNewFilter();

            if (parameter["command"] == "add")
            {
                // The new filter gets a unique default name, and its tree position comes from the
                // VisualParentPath and NodeKeyValue request values.
                filter.Name = getAutomaticFilterName();
                filter.TreePath = Request["VisualParentPath"];
                filter.TreeNodeKeyValue = Request["NodeKeyValue"];
                filter.Store();
            }
            else if (parameter["command"] == "load")
            {
                filter = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(ConvertHelper.ToInt32(viewstate["SelectedFilterID"]));
            }
            else if (parameter["command"] == "store")
            {
                filter = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(ConvertHelper.ToInt32(viewstate["LoadedFilterID"]));
                // An empty or null FilterName keeps the stored name, so a blank text box cannot
                // clear it.
                filter.Name = (!string.IsNullOrEmpty(viewstate["FilterName"]) ? viewstate["FilterName"] : filter.Name);

                // The parameters are replaced wholesale. Any key that the client leaves out of
                // FilterParameters is removed, and every value is converted to a string before it
                // is added.
                filter.ParameterCollection.Clear();
                foreach (dynamic item in viewstate["FilterParameters"])
                {
                    string key = ConvertHelper.ToString(item.Key);
                    List<string> values = new List<string>();
                    foreach (dynamic value in item.Value)
                    {
                        values.Add(ConvertHelper.ToString(value));
                    }
                    filter.ParameterCollection.Add(key, values);
                }
                filter.Store();
            }
            else if (parameter["command"] == "delete")
            {
                filter = WebFormsHost.Current.CurrentProject.FilterManager.GetFilterByID(ConvertHelper.ToInt32(viewstate["SelectedFilterID"]));
                filter.Delete();
            }


            // The link points to ~/start with the filter ID, formatted in the invariant culture,
            // as the filter query value. After "delete" this ID still belongs to the deleted
            // filter.
            var url = new QueryString("~/start", false);
            url["filter"] = filter.ID.ToString(CultureInfo.InvariantCulture);
            // The command is echoed back with the filter's fields, so the client can tell which
            // request this result answers.
            e.Result = new 
            { 
                command = parameter["command"],
                result = new
                {
                    FilterID = filter.ID,
                    FilterName = filter.Name,
                    FilterTreePath = filter.TreePath,
                    FilterUrl = url.AllUrl,
                    FilterParameters = filter.ParameterCollection
                }
            }.ToJson();
        }
        #endregion

        #region Private helpers

        private void load()
        {
            ScriptManager.RegisterClientScriptInclude(this, GetType(), "DashboardFilterEditControl", ResolveClientUrl("DashboardFilterEditControl.ascx.js.axd"));
            fillFilterList();
            fillUserGroupList();
            fillFilterItems();
        }

        private string getAutomaticFilterName()
        {
            // Names are compared only with the user's filters on this node. For example, if the
            // resource text is "New filter" and both "New filter" and "New filter (1)" exist, the
            // loop tries the bare name, then (1), then (2), and returns "New filter (2)". If only
            // "New filter (1)" exists, the bare name is returned.
            string newFilterName = SafeGetLocalResourceObject("newFilterName");
            DashboardFilterCollection userSpecificFiltersForNode =
                WebFormsHost.Current.CurrentProject.FilterManager.GetUserRelatedDashboardFiltersByTreeNode(
                    Request["NodeKeyValue"]);

            int startCount = 0;
            // The StartsWith test only narrows the candidates, and the HashSet makes each check in
            // the loop a plain lookup.
            var existingNames = new HashSet<string>(from f in userSpecificFiltersForNode where f.Name.StartsWith(newFilterName) select f.Name);
            while (existingNames.Contains(startCount == 0 ? newFilterName : newFilterName + " (" + startCount + ")"))
            {
                startCount++;
            }

            return startCount == 0 ? newFilterName : newFilterName + " (" + startCount + ")";
        }

        private void fillFilterList()
        {
            lbFilters.DataSource = WebFormsHost.Current.CurrentProject.FilterManager.GetUserRelatedDashboardFiltersByTreeNode(Request["NodeKeyValue"]);
            lbFilters.DataBind();
        }

        private void fillFilterItems()
        {
            TestResultCollection tests = WebFormsHost.Current.CurrentProject.TestRunManager.GetAllTestResults();
            // An empty test result is inserted at index 0, so the first entry offered by
            // fiTestResults is a blank one.
            tests.Insert(0, TestResult.GetEmpty(WebFormsHost.Current.CurrentProject));
            fiTestResults.DataSource = tests;
            fiTestResults.DataBind();

            // The related object comes from the RelatedDbObjectId and RelatedDbObjectTableName
            // request values. The attribute repeater is bound only when that object implements
            // IAttributeAware, and otherwise it stays unbound.
            var aareq = getRelatedDbObject() as  IAttributeAware;
            if (aareq != null)
            {
                AttributesDataList.DataSource = getPromotedAttributesForResultItems(aareq);
                AttributesDataList.DataBind();
            }
        }

        private DBObjectBase getRelatedDbObject()
        {
            return WebFormsHost.Current.CurrentProject.LoadDynamicDBObject(ConvertHelper.ToInt32(Request["RelatedDbObjectId"]), Request["RelatedDbObjectTableName"]);
        }

        /// <summary>
        /// Fill the user group box with all user groups
        /// </summary>
        private void fillUserGroupList()
        {
            cbUserGroups.DataSource = WebFormsHost.Current.CurrentProject.UserManager.GetAllUserGroups();
            cbUserGroups.DataBind();

            // The first group is preselected, so the add-permission form starts with a group
            // chosen.
            cbUserGroups.SelectedIndex = 0;
        }

        /// <summary>
        /// get all permissions and add them to the listbox
        /// </summary>
        private void fillFilterPermissionsList(DashboardFilter filter)
        {
            // The list shows only the permissions attached to this one filter, so it is refilled
            // after every add or delete.
            lbFilterPermissions.DataSource = WebFormsHost.Current.CurrentProject.ObjectPermissionManager.GetPermissionsForObject(filter);
            lbFilterPermissions.DataBind();
        }

        private IEnumerable<object> getPromotedAttributesForResultItems(IAttributeAware aaw)
        {
            // Only promoted attributes with a non-empty Value and ObjectType
            // "RunnableTestCaseResultItems" are kept, and they are grouped by Name in name order.
            // For example, Priority=High, Priority=Low and Area=UI give two groups: Area with one
            // attribute, followed by Priority with two.
            return (from a in aaw.PromotedAttributesDeep.DistinctCollection where (!String.IsNullOrEmpty(a.Value) && a.ObjectType == "RunnableTestCaseResultItems") group a by a.Name into b orderby b.Key select new { SchemaName = b.Key, Attributes = b.ToArray() });
        }

        #endregion
    }
}
