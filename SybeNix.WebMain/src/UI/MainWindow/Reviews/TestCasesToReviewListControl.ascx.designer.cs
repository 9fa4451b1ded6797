namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
    public partial class TestCasesToReviewListControl
    {
        protected global::DevExpress.Web.ASPxGridView TestCasesToReviewGridViewControl;
        protected global::System.Web.UI.WebControls.ObjectDataSource TestCasesToReviewDataSource;
    }
}
