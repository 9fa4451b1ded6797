/*
 * Serves the test plans and runs page. On every request it registers the page's client script, and
 * on the first request it writes the project's configured root node name into the heading. The
 * callback handlers each receive a JSON string in e.Parameter and turn it into a dictionary with
 * JavaScriptSerializer. The tab header handler writes the date range of matching test runs into a
 * literal. The dashboard handler rebuilds the dashboard panel around a newly loaded
 * DashboardControl.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Resources;
using System.Web.Script.Serialization;
using SybeNix.Runtime;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using Ralvenor.VoyagerLibrary.WebForms.Base;

namespace SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns
{
    public partial class Index : AuthenticatedPageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registered on every request, postbacks and callbacks included, so the page script is
            // always included in the response.
            ScriptManager.RegisterClientScriptInclude(this, GetType(), "Packages1", ResolveClientUrl("Index.aspx.js"));

            if (!IsPostBack)
            {
                Localize1.Text = WebFormsHost.Current.CurrentProject.Settings.TestPlanRootNodeName;
            }
        }

        protected void onPackageTabHeaderCallback(object sender, CallbackEventArgsBase e)
        {
            Literal tabHeaderLiteral = (Literal)FindControlExtended((Control)sender, "PackageTabHeaderLiteral");
            // If the template holds no literal named PackageTabHeaderLiteral, the callback does
            // nothing and leaves the header unchanged.
            if (tabHeaderLiteral != null)
            {
                var serializer = new JavaScriptSerializer();
                dynamic obj = serializer.DeserializeObject(e.Parameter);

                // The LIKE pattern is a prefix match, so it takes in every test run whose
                // ParentHierarchyIDs starts with the given value, including runs further down that
                // branch.
                string query = "SELECT MIN(ValidFrom) as ValidFrom, MAX(ValidTo) as ValidTo FROM [TestRuns] WHERE [ParentHierarchyIDs] LIKE '{0}%'";
                string phIds = ConvertHelper.ToString(obj["phIds"]) ?? string.Empty;
                // Single quotes in phIds are doubled so that the value stays inside the SQL string
                // literal. A missing phIds becomes an empty prefix, which matches all runs.
                query = string.Format(query, phIds.Replace("'", "''"));
                var row = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteRow(query);
                string strRange = string.Empty;
                if (row != null)
                {
                    // MIN and MAX without GROUP BY still return one row, with NULLs when no run
                    // matches. Those NULLs, and any value that cannot be converted, become
                    // DateTime.MinValue, which here means "no date".
                    var from = ConvertHelper.ToDateTime(row["ValidFrom"], DateTime.MinValue);
                    var to = ConvertHelper.ToDateTime(row["ValidTo"], DateTime.MinValue);
                    if (from != DateTime.MinValue && to != DateTime.MinValue)
                        strRange = string.Format(Resources.Resources.UI_Packages_Index_onPackageTabHeaderCallback_Start__0____End__1_, from.ToLongDateString(), to.ToLongDateString());
                    else
                    {
                        // Reached only when at least one bound is missing, so at most one of the
                        // next two formats applies. With both missing, the header is set to an
                        // empty string.
                        if (from != DateTime.MinValue)
                            strRange = string.Format(Resources.Resources.UI_Packages_Index_onPackageTabHeaderCallback_Start__0_, from.ToLongDateString());
                        if (to != DateTime.MinValue)
                            strRange = string.Format(Resources.Resources.UI_Packages_Index_onPackageTabHeaderCallback_End__0_, to.ToLongDateString());
                    }
                }
                tabHeaderLiteral.Text = strRange;
            }
        }

        protected void onDashboardCallbackPanelCallback(object sender, CallbackEventArgsBase e)
        {
            var serializer = new JavaScriptSerializer();
            dynamic obj = serializer.DeserializeObject(e.Parameter);

            if (obj["command"] == "refresh")
            {
                var id = ConvertHelper.ToString(obj["PackageId"]);
                if (!string.IsNullOrEmpty(id))
                {
                    DashboardCallbackPanel.Controls.Clear();
                    var control = (DashboardControl)LoadControl("DashboardControl.ascx");
                    // Only the part before the first underscore is passed on as the id. For
                    // example, "17_3" becomes "17", and "17" stays "17".
                    control.Refresh(id.Split('_')[0],
                                    obj["TypeName"],
                                    obj["Width"],
                                    obj["Height"]);
                    DashboardCallbackPanel.Controls.Add(control);
                }
            }
        }

        protected void onTestCasesCallbackPanelCallback(object sender, CallbackEventArgsBase e)
        {
            var serializer = new JavaScriptSerializer();
            dynamic obj = serializer.DeserializeObject(e.Parameter);

            if (obj["command"] == "refresh")
            {
            }
        }
    }
}
