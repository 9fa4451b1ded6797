/*
 * Fills an overview panel with a title, a description and item counts for a tree node picked by
 * its type string. The four-argument Refresh sizes the content panel, shows it, hides the no-data
 * control and then calls the two-argument Refresh. That method picks the labels and the section to
 * show from the node type, using the current project or one test plan as the source. It ends with
 * updateUI, which shows the description section only when some description text is present. Each
 * case only ever sets a section to visible and never hides one.
 */
using System.Globalization;
using System.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.MainWindow.Start
{
    /// <summary>
    /// Displays an overview of item counts for the selected tree node.
    /// </summary>
	public class OverviewControl : SybeNixUserControlBase
    {
        protected SybeNix.WebMain.UI.Helper.Controls.NoDataToDisplay NoDataToDisplay;
        protected DevExpress.Web.ASPxPanel OverviewContentPanel;
        protected DevExpress.Web.PanelContent PC;
        protected System.Web.UI.HtmlControls.HtmlGenericControl titlecompact;
        protected System.Web.UI.WebControls.Label TitleLabel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl contentcompact;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SectionTestPlan;
        protected System.Web.UI.WebControls.Label lCountTestPlans;
        protected System.Web.UI.WebControls.Label lCountTestPackages;
        protected System.Web.UI.WebControls.Label lCountTestRuns;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SectionTestUnit;
        protected System.Web.UI.WebControls.Label lCountTestUnits;
        protected System.Web.UI.WebControls.Label lCountTestCases;
        protected System.Web.UI.WebControls.Label lTotalTime;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SectionDescription;
        protected System.Web.UI.WebControls.Label DescriptionLabel;

        /// <summary>
        /// Width and height go through ConvertHelper.ToInt32, and the integer Unit constructor
        /// makes pixel units. The panel is shown here first so that the default case of the inner
        /// Refresh can hide it again.
        /// </summary>
        public void Refresh(object pId, object type, object width, object height)
        {
            NoDataToDisplay.ClientVisible = false;
            OverviewContentPanel.ClientVisible = true;
            OverviewContentPanel.Height = new System.Web.UI.WebControls.Unit(ConvertHelper.ToInt32(height));
            OverviewContentPanel.Width = new System.Web.UI.WebControls.Unit(ConvertHelper.ToInt32(width));
            Refresh(pId, type);
        }

        public void Refresh(object pId, object type)
        {
            // The id is used only by the TestTemplateNode case, where it selects the test plan.
            int id = ConvertHelper.ToInt32(pId);
            string nodeType = ConvertHelper.ToString(type);

            var project = WebFormsHost.Current.CurrentProject;

            // The type string must match a case exactly. The three handled node types fill
            // different label groups and reveal either the test plan section or the test unit
            // section.
            switch (nodeType)
            {
                case "PerformedTestsNode":
                    TitleLabel.Text = (string)GetLocalResourceObject("PerformedTestsNode.Text");
                    // The text is HTML-encoded because a Label writes its Text into the page
                    // without encoding.
                    DescriptionLabel.Text = HttpUtility.HtmlEncode(project.Settings.Description);

                    // Counts come from the deep-flat collections and are formatted with the
                    // invariant culture, so the digits do not depend on the user's culture.
                    lCountTestPlans.Text = WebFormsHost.Current.CurrentProject.TestPlanManager.GetAllTestPlansDeepFlat().Count.ToString(CultureInfo.InvariantCulture);
                    lCountTestRuns.Text = WebFormsHost.Current.CurrentProject.TestRunManager.GetAllTestRunsDeepFlat().Count.ToString(CultureInfo.InvariantCulture);
                    lCountTestPackages.Text = WebFormsHost.Current.CurrentProject.TestContainerManager.GetAllTestContainersDeepFlat().Count.ToString(CultureInfo.InvariantCulture);

                    SectionTestPlan.Visible = true;
                    break;
                case "TestCaseLibraryNode":
                    TitleLabel.Text = (string)GetLocalResourceObject("TestCaseLibraryNode.Text");
                    DescriptionLabel.Text = HttpUtility.HtmlEncode(project.Settings.Description);


                    lCountTestUnits.Text = WebFormsHost.Current.CurrentProject.TestUnitManager.GetAllTestUnits().Count.ToString(CultureInfo.InvariantCulture);
                    lCountTestCases.Text = WebFormsHost.Current.CurrentProject.TestCaseManager.GetAllTestCasesDeepFlat().Count.ToString(CultureInfo.InvariantCulture);
                    // The estimated duration covers planned test cases from all test plans in the
                    // project, not from one plan.
                    var plannedTestCaseColl = WebFormsHost.Current.CurrentProject.TestPlanManager.GetAllPlannedTestCasesDeepFlat(new ItemGetInformation());
                    lTotalTime.Text = SybeNixStringHelper.FormatTimeSpan(plannedTestCaseColl.EstimatedDuration);
                    SectionTestUnit.Visible = true;
                    break;
                case "TestTemplateNode":
                    var testPlan = WebFormsHost.Current.CurrentProject.TestPlanManager.GetTestPlanByID(id);
                    // The localized resource is a format string, and its placeholder receives the
                    // encoded plan name.
                    TitleLabel.Text = string.Format((string)GetLocalResourceObject("TestTemplateNode.Text"), HttpUtility.HtmlEncode(testPlan.Name));
                    DescriptionLabel.Text = HttpUtility.HtmlEncode(testPlan.Description);

                    // These counts come from the plan's template collections, while the duration
                    // below comes from the plan's planned test cases.
                    lCountTestUnits.Text = testPlan.TemplateAllPlannedTestUnitsDeepFlat.Count.ToString(CultureInfo.InvariantCulture);
                    lCountTestCases.Text = testPlan.TemplateAllPlannedTestCasesDeepFlat.Count.ToString(CultureInfo.InvariantCulture);
                    var planPlannedTestCases = testPlan.GetAllPlannedTestCasesDeepFlat(new ItemGetInformation());
                    lTotalTime.Text = SybeNixStringHelper.FormatTimeSpan(planPlannedTestCases.EstimatedDuration);

                    SectionTestUnit.Visible = true;
                    break;
                // Planned test units and cases leave all labels and sections unchanged, but
                // updateUI still runs.
                case "PlannedTestUnit": break;
                case "PlannedTestCase": break;
                // Any unrecognised type swaps back to the no-data control and hides the content
                // panel.
                default:
                    NoDataToDisplay.ClientVisible = true;
                    OverviewContentPanel.ClientVisible = false;
                    break;
            }
            updateUI();
        }

        private void updateUI()
        {
            // The section is hidden on null or empty text. Node types that do not set
            // DescriptionLabel keep whatever text it already had.
            SectionDescription.Visible = !string.IsNullOrEmpty(DescriptionLabel.Text);
        }
    }
}
