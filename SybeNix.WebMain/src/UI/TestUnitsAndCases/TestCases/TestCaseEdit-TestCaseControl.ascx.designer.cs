namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
    public partial class TestCaseEditTestCaseControl
    {
        protected global::DevExpress.Web.ASPxTextBox TitleControl;
        protected global::System.Web.UI.WebControls.Label VisualPathControl;
    }
}
