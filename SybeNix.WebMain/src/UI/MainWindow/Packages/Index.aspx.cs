/*
 * Code-behind of the packages page: it registers the page's two client scripts and answers three
 * callbacks, each carrying a JSON parameter string that is deserialized into a dictionary. One
 * fills a tab header with the first start and last end date of the test runs under a hierarchy
 * path. One rebuilds the dashboard control for a package, and one refreshes the package's test
 * case list. Each callback works only from its own parameter and keeps no state between requests.
 */
namespace SybeNix.WebMain.UI.MainWindow.Packages
{
    using DevExpress.Web;
    using Resources;
    using System;
    using System.Data;
    using System.Web.Script.Serialization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Ralvenor.VoyagerLibrary.Core.Common;
    using Ralvenor.VoyagerLibrary.WebForms.Base;
    using SybeNix.WebMain.Code.AppHost;
    using SybeNix.WebMain.Code.Base;

    public partial class Index : AuthenticatedPageBase
    {
        /// <summary>
        /// Page_Load event.
        /// </summary>
        /// <param name="sender">Event source object.</param>
        /// <param name="e">Event args.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "Packages1", ResolveClientUrl("Index.aspx.js"));
            ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "Packages2", ResolveClientUrl("PackageTestCasesControl.ascx.js.axd"));
        }

        protected void onPackageTabHeaderCallback(object sender, CallbackEventArgsBase e)
        {
            // The literal is found by searching upward and recursively from the sender; if none is
            // found, the callback does nothing.
            var literal = (Literal)FindControlExtended((Control)sender, "PackageTabHeaderLiteral", FindControlMode.FindControlAllRecurseAscending);
            if (literal != null)
            {
                dynamic parameter = new JavaScriptSerializer().DeserializeObject(e.Parameter);
                string sql = "SELECT MIN(ValidFrom) as ValidFrom, MAX(ValidTo) as ValidTo FROM [TestRuns] WHERE [ParentHierarchyIDs] LIKE '{0}%'";
                string phIds = ConvertHelper.ToString(parameter["phIds"]);
                // Single quotes are doubled so the path stays inside the SQL string literal. The
                // trailing % makes LIKE match every run whose parent hierarchy IDs start with this
                // path.
                sql = String.Format(sql, (phIds ?? string.Empty).Replace("'", "''"));
                DataRow validFromTo = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteRow(sql);
                string htmlText = string.Empty;
                if (validFromTo != null)
                {
                    // DateTime.MinValue, passed here as the default, marks a missing date.
                    DateTime validFrom = ConvertHelper.ToDateTime(validFromTo["ValidFrom"], DateTime.MinValue);
                    DateTime validTo = ConvertHelper.ToDateTime(validFromTo["ValidTo"], DateTime.MinValue);
                    if (validFrom != DateTime.MinValue && validTo != DateTime.MinValue)
                    {
                        htmlText = string.Format(Resources.UI_Packages_Index_onPackageTabHeaderCallback_Start__0____End__1_, validFrom.ToLongDateString(), validTo.ToLongDateString());
                    }
                    else
                    {
                        // Only one of these two checks can be true here, because the case where
                        // both dates exist is handled above. If neither date exists, the header
                        // stays empty.
                        if (validFrom != DateTime.MinValue)
                        {
                            htmlText = string.Format(Resources.UI_Packages_Index_onPackageTabHeaderCallback_Start__0_, validFrom.ToLongDateString());
                        }
                        if (validTo != DateTime.MinValue)
                        {
                            htmlText = string.Format(Resources.UI_Packages_Index_onPackageTabHeaderCallback_End__0_, validTo.ToLongDateString());
                        }
                    }
                }
                literal.Text = htmlText;
            }
        }

        protected void onDashboardCallbackPanelCallback(object sender, CallbackEventArgsBase e)
        {
            dynamic parameter = new JavaScriptSerializer().DeserializeObject(e.Parameter);
            if (parameter["command"] == "refresh")
            {
                // The package ID may arrive as a node key such as "42_abc"; only the part before
                // the first '_' is used, so 42 is passed on.
                dynamic packageId = ConvertHelper.ToString(parameter["PackageId"]);
                if (!string.IsNullOrEmpty(packageId))
                {
                    // Any dashboard left from an earlier callback is removed, and a freshly loaded
                    // control is filled and then added to the panel.
                    DashboardCallbackPanel.Controls.Clear();
                    DashboardControl dashboardControl = (DashboardControl)LoadControl("DashboardControl.ascx");
                    dashboardControl.Refresh(packageId.Split('_')[0], parameter["Width"], parameter["Height"]);
                    DashboardCallbackPanel.Controls.Add(dashboardControl);
                }
            }
        }

        protected void onTestCasesCallbackPanelCallback(object sender, CallbackEventArgsBase e)
        {
            dynamic parameter = new JavaScriptSerializer().DeserializeObject(e.Parameter);

            if (parameter["command"] == "refresh")
            {
                // Both the numeric container ID and its hierarchy path come from the parameter's
                // "data" object.
                PackageTestCases.Refresh(ConvertHelper.ToInt32(parameter["data"]["id"]), ConvertHelper.ToString(parameter["data"]["phIds"]));
            }
        }
    }
}
