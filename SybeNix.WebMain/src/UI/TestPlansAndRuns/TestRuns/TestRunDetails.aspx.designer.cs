namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
    public partial class TestRunDetails
    {
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::System.Web.UI.WebControls.Label TestPlanNameLabel;
        protected global::System.Web.UI.WebControls.Label TestPlanPathLabel;
        protected global::SybeNix.WebMain.Code.UI.PersistentStateGridView PlannedTestCaseVariantsGridView;
        protected global::DevExpress.Web.ASPxButton backButton;
    }
}
