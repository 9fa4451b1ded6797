/*
 * Shows a summary of one test run picked by the route's "id" value, with its name, its parent path
 * and a grid of all its planned test case variants. The back button returns to the test run list.
 */
using System;
using System.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
    public partial class TestRunDetails : AuthenticatedPageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            object testPlanID = Page.RouteData.Values["id"];
            // An unknown ID throws a not-found (404) error, which the site shows on its error page.
            Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun = WebFormsHost.Current.CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(testPlanID));
            if (testRun == null)
            {
                throw new HttpException(404, "Test run not found.");
            }
            // Name and path are HTML-encoded because they go into plain label text.
            TestPlanNameLabel.Text = HttpUtility.HtmlEncode(testRun.Name);
            TestPlanPathLabel.Text = HttpUtility.HtmlEncode(testRun.FullVisualParentPath);

            // Variants are fetched as one flat collection with lazy reload and wrapped as repeater
            // items for the grid on every load, postbacks included.
            Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariantCollection plannedTestCaseInstances =
                testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
                {
                    AdHocCache = null,
                    IgnoreTestRunCumulationSettings = false,
                    ItemGetMethod = ItemGetMethod.LazyReload
                });
            PlannedTestCaseVariantsGridView.DataSource = PlannedTestCaseVariantRepeaterItem.GetItemsFromArray(plannedTestCaseInstances);
            PlannedTestCaseVariantsGridView.DataBind();
        }

        protected void backButton_Click(object sender, EventArgs e)
        {
            new QueryString { BeforeUrl = "~/testruns" }.RedirectIntelligent();
        }
    }
}
