namespace SybeNix.WebMain.UI.MainWindow.Start
{
    public partial class DisplayTestCaseControl
    {
        protected global::DevExpress.Web.ASPxPanel TestCaseContentPanel;
        protected global::DevExpress.Web.PanelContent PC;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titlecompact;
        protected global::System.Web.UI.WebControls.Localize Localize4;
        protected global::System.Web.UI.WebControls.Label TitleLabel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl contentcompact;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::System.Web.UI.WebControls.Label VisualPathControl;
        protected global::System.Web.UI.WebControls.Localize Localize2;
        protected global::System.Web.UI.WebControls.Label EstimatedDurationControl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow DependsPanel;
        protected global::System.Web.UI.WebControls.Localize Localize3;
        protected global::DevExpress.Web.ASPxHyperLink DependsControl;
        protected global::System.Web.UI.WebControls.Repeater AttributesRepeater;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow TagPanel;
        protected global::System.Web.UI.WebControls.Localize Localize15;
        protected global::System.Web.UI.WebControls.Label TagControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReviewPanel;
        protected global::System.Web.UI.WebControls.Localize Localize12345;
        protected global::System.Web.UI.WebControls.Localize Localize5;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TestCaseReviewEditStateControl;
        protected global::System.Web.UI.WebControls.Localize Localize6;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TestCaseReviewMostRecentCommentControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DescriptionPanel;
        protected global::System.Web.UI.WebControls.Localize Localize7;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DescriptionControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TestVariantHeadlineControl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DetailsPanel;
        protected global::System.Web.UI.WebControls.Localize Localize8;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PrerequisitesControl;
        protected global::System.Web.UI.WebControls.Localize Localize9;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TestStepsControl;
        protected global::System.Web.UI.WebControls.Localize Localize10;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpectedResultsControl;
        protected global::System.Web.UI.WebControls.Panel AttachmentsPanel;
        protected global::System.Web.UI.WebControls.Localize Localize11;
        protected global::System.Web.UI.WebControls.Localize Localize12;
        protected global::System.Web.UI.WebControls.Localize Localize13;
        protected global::System.Web.UI.WebControls.Repeater AttachmentsRepeater;
        protected global::System.Web.UI.WebControls.Label AttachmentCountLabel;
        protected global::System.Web.UI.WebControls.Localize Localize14;
        protected global::SybeNix.WebMain.UI.Helper.Controls.NoDataToDisplay NoTestCaseToDisplayPanel;
    }
}
