namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
    public partial class QueryTestRunStartParameters
    {
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::System.Web.UI.WebControls.Localize Localize2;
        protected global::DevExpress.Web.ASPxComboBox testPlanComboBox;
        protected global::System.Web.UI.WebControls.Localize Localize3;
        protected global::DevExpress.Web.ASPxTextBox titleTextBox;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow EnvPanel1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow EnvPanel2;
        protected global::System.Web.UI.WebControls.Localize Localize4;
        protected global::DevExpress.Web.ASPxComboBox environmentComboBox;
        protected global::System.Web.UI.WebControls.Panel VariantsPanel;
        protected global::System.Web.UI.WebControls.Localize Localize5;
        protected global::SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariantsSequenceControl variantSequenceControl;
        protected global::DevExpress.Web.ASPxButton startButton;
        protected global::DevExpress.Web.ASPxButton cancelButton;
    }
}
