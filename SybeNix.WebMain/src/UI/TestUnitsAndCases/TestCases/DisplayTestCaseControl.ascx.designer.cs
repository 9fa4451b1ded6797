namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
    public partial class DisplayTestCaseControl
    {
        protected global::DevExpress.Web.ASPxPanel TestCaseContentPanel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titlecompact;
        protected global::System.Web.UI.WebControls.Label TitleLabel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl contentcompact;
        protected global::System.Web.UI.WebControls.Label VisualPathControl;
        protected global::System.Web.UI.WebControls.Label EstimatedDurationControl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow DependsPanel;
        protected global::DevExpress.Web.ASPxHyperLink DependsControl;
        protected global::System.Web.UI.WebControls.Repeater AttributesRepeater;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow TagPanel;
        protected global::System.Web.UI.WebControls.Label TagControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReviewPanel;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TestCaseReviewEditStateControl;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TestCaseReviewMostRecentCommentControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DescriptionPanel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DescriptionControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TestVariantHeadlineControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DetailsPanel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PrerequisitesControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TestStepsControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpectedResultsControl;
        protected global::System.Web.UI.WebControls.Panel AttachmentsPanel;
        protected global::System.Web.UI.WebControls.Repeater AttachmentsRepeater;
        protected global::System.Web.UI.WebControls.Label AttachmentCountLabel;
        protected global::SybeNix.WebMain.UI.Helper.Controls.NoDataToDisplay NoTestCaseToDisplayPanel;
    }
}
