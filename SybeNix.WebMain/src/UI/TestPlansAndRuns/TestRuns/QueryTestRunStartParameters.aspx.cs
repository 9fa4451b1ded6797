/*
 * Shows the form that starts a new test run: the user picks a test plan and a title, and also an
 * environment and variants when the controller asks for them. On the first request the plans are
 * sorted by name and a plan is preselected when there is only one or when a "plan" query value is
 * given. The title and variant control are then filled from that selection. The start button
 * validates the form, then creates and stores the run from the inputs. It fills the run from its
 * plan's template with the chosen variants and redirects to ~/testrun/run for the new run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
    public partial class QueryTestRunStartParameters : AuthenticatedPageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The controller is created on every request, postbacks included, because the panel
            // visibility below is recomputed each time from the selected plan.
            TestPlanController controller = new TestPlanController(WebFormsHost.Current.CurrentProject);
            if (!IsPostBack)
            {
                TestPlanCollection allPlansForUser =
                    controller.GetAllTestPlansForUser(WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
                List<TestPlanRepeaterItem> planItems =
                    new List<TestPlanRepeaterItem>(TestPlanRepeaterItem.GetItemsFromArray(allPlansForUser));
                // Ordinal comparison sorts by character code, so uppercase names come before
                // lowercase ones: "Zeta" sorts before "alpha".
                planItems.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));
                testPlanComboBox.DataSource = planItems.ToArray();
                testPlanComboBox.DataBind();
                int preselectTestPlanID = ConvertHelper.ToInt32(Request["plan"]);

                // With one plan, that plan is selected and the box stays editable. Otherwise a
                // positive "plan" value is looked up, and the box is disabled even when no item
                // matched it.
                if (allPlansForUser.Count == 1)
                {
                    testPlanComboBox.SelectedIndex = 0;
                }
                else if (preselectTestPlanID > 0)
                {
                    foreach (ListEditItem item in testPlanComboBox.Items)
                    {
                        if (ConvertHelper.ToInt32(item.Value) == preselectTestPlanID)
                        {
                            testPlanComboBox.SelectedItem = item;
                            break;
                        }
                    }
                    testPlanComboBox.ClientEnabled = false;
                }

                // Setting the selection in code raises no change event, so the handler is called
                // directly to fill the default title and the variant control for the preselected
                // plan, or for no plan.
                testPlanComboBox_SelectedIndexChanged(null, null);
            }

            // Recomputed on each request from the plan selected now, so a postback after a plan
            // change updates whether variants are asked for.
            VariantsPanel.Visible = controller.MustShowVariantsSelectionForStartingNewTestRun(TestPlan);

            // Environments are bound only on the first request, and on postbacks the box keeps its
            // items; when no environment is required, both environment rows are hidden.
            if (controller.MustShowEnvironmentSelectionForStartingNewTestRun(WebFormsHost.Current.CurrentProject.Settings.CurrentUser))
            {
                if (!IsPostBack)
                {
                    string[] allEnvironments =
                        WebFormsHost.Current.CurrentProject.TestEnvironmentManager.GetAllPredefinedEnvironments()
                            .Select(f => f.Name).ToArray();
                    environmentComboBox.DataSource = allEnvironments;
                    environmentComboBox.DataBind();
                    if (allEnvironments.Length == 1)
                    {
                        environmentComboBox.SelectedIndex = 0;
                    }
                }
            }
            else
            {
                EnvPanel1.Visible = EnvPanel2.Visible = false;
            }
        }

        protected TestPlan TestPlan
        {
            get
            {
                // Returns null while nothing is selected; otherwise each read looks the plan up
                // again by the selected value.
                if (testPlanComboBox.SelectedItem == null)
                    return null;

                int testPlanID = ConvertHelper.ToInt32(testPlanComboBox.SelectedItem.Value);
                return WebFormsHost.Current.CurrentProject.TestPlanManager.GetTestPlanByID(testPlanID);
            }
        }

        protected TestRun TestRun
        {
            get
            {
                TestRun result =
                    WebFormsHost.Current.CurrentProject.TestRunManager.GetTestRunByID(
                        ConvertHelper.ToInt32(Request["run"]));
                // Falls back to CreateNewTestRun when no run has the ID from the "run" query
                // value.
                return result ?? WebFormsHost.Current.CurrentProject.TestRunManager.CreateNewTestRun();
            }
        }

        protected void testPlanComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The default title depends on the selected plan, so changing the plan replaces any
            // title the user typed.
            titleTextBox.Text = WebFormsHost.Current.CurrentProject.Settings.GetNewTestRunDefaultName(TestPlan);
            variantSequenceControl.TestPlan = TestPlan;
        }

        private bool validateForm()
        {
            if (DBObjectBase.IsNullOrEmpty(TestPlan))
            {
                // Each failed check appends its message plus the separator to ErrorText, so all
                // problems are reported together.
                ErrorText += Resources.Resources.UI_TestPlansAndRuns_TestRuns_QueryTestRunStartParameters_validateForm_Please_select_a_test_plan_ + PageBase.ErrorTextSeparator;
            }
            // A title made only of spaces counts as empty.
            if (string.IsNullOrEmpty(titleTextBox.Text.Trim()))
            {
                ErrorText += Resources.Resources.UI_TestPlansAndRuns_TestRuns_QueryTestRunStartParameters_validateForm_Please_enter_a_title_ + PageBase.ErrorTextSeparator;
            }
            // Visible reads false when a containing row or panel is hidden, so the environment and
            // variant checks never block a start when those inputs are not shown.
            if (environmentComboBox.Visible)
            {
                if (environmentComboBox.SelectedIndex < 0)
                {
                    ErrorText += Resources.Resources.UI_TestPlansAndRuns_TestRuns_QueryTestRunStartParameters_validateForm_Please_select_an_environment_ + PageBase.ErrorTextSeparator;
                }
            }
            if (variantSequenceControl.Visible)
            {
                if (variantSequenceControl.SelectedVariantValues.Count <= 0)
                {
                    ErrorText += Resources.Resources.UI_TestPlansAndRuns_TestRuns_QueryTestRunStartParameters_validateForm_Please_select_at_least_one_variant_ + PageBase.ErrorTextSeparator;
                }
            }
            return string.IsNullOrEmpty(ErrorText);
        }

        protected void startButton_Click(object sender, EventArgs e)
        {
            if (validateForm())
            {
                // Store comes before the template fill, and the redirect reads the run's ID
                // afterwards; the environment comes from getEnvironmentName.
                TestRun newTestRun = WebFormsHost.Current.CurrentProject.TestRunManager.CreateNewTestRun();
                newTestRun.Name = titleTextBox.Text.Trim();
                newTestRun.TestPlan = TestPlan;
                newTestRun.CheckSetEnvironment(getEnvironmentName());
                newTestRun.Store();
                newTestRun.Clear();
				Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunController.FillTestRunFromTemplate(newTestRun, variantSequenceControl.SelectedVariantValues);
                // The "c" parameter carries the current tick count, so each start produces a
                // distinct URL.
                QueryString qs =
                    new QueryString {BeforeUrl = "~/testrun/run"}.RemoveAllParameters().
                        SetParameter("run", newTestRun.ID.ToString(CultureInfo.InvariantCulture)).
                        SetParameter("c", DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
                qs.RedirectIntelligent();
            }
        }

        private string getEnvironmentName()
        {
            string result = environmentComboBox.Text.Trim();
            // An empty choice falls back to the first predefined environment, or to null when none
            // exist; for example, with environments A and B and nothing chosen, A is used.
            if (string.IsNullOrEmpty(result))
            {
                string[] allEnvironments =
                    WebFormsHost.Current.CurrentProject.TestEnvironmentManager.GetAllPredefinedEnvironments()
                        .Select(e => e.Name).ToArray();
                return allEnvironments.Length != 0 ? allEnvironments[0] : null;
            }
            return result.Trim();
        }
    }
}
