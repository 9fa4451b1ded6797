namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
    public partial class PerformTests
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LocalCss01;
        protected global::DevExpress.Web.ASPxLoadingPanel MainLoadingPanel;
        protected global::DevExpress.Web.ASPxPopupControl LockedItemPopup;
        protected global::DevExpress.Web.ASPxLabel LockedItemErrorMessageLabel;
        protected global::DevExpress.Web.ASPxCallback AsyncServerCallback;
        protected global::SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.ConfirmFinishTestRun ConfirmFinishTestRun;
        protected global::SybeNix.WebMain.UI.Bugtracker.EditBugTrackerItemControl EditBugTrackerItem;
        protected global::DevExpress.Web.ASPxSplitter ContentSplitter;
        protected global::System.Web.UI.WebControls.Label TestUnitLabel;
        protected global::DevExpress.Web.ASPxLabel TestCasePathLabel;
        protected global::DevExpress.Web.ASPxPanel MainLeftContent;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::DevExpress.Web.ASPxComboBox TestResultComboBox;
        protected global::SybeNix.WebMain.UI.Attributes.PromotedAttributesControl AttributesControl;
        protected global::DevExpress.Web.ASPxPageControl TabControl;
        protected global::DevExpress.Web.ContentControl ContentControl1;
        protected global::SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases.TestResultHtmlEditControl HtmlEditControl;
        protected global::DevExpress.Web.ContentControl ContentControl2;
        protected global::SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases.TestResultAttachmentsControl TestResultAttachments;
        protected global::DevExpress.Web.ContentControl ContentControl3;
        protected global::SybeNix.WebMain.UI.Bugtracker.MultiBugTrackerItemControl MultiBugTrackerItems;
        protected global::SybeNix.WebMain.UI.Bugtracker.SingleBugTrackerItemControl SingleBugTicketControl;
        protected global::DevExpress.Web.ASPxCallbackPanel DisplayTestCaseCallbackPanel;
        protected global::SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.DisplayTestCaseControl DisplayTestCase;
        protected global::DevExpress.Web.ASPxButton PreviousButton;
        protected global::DevExpress.Web.ASPxButton NextButton;
        protected global::DevExpress.Web.ASPxComboBox DirectJumpComboBox;
        protected global::DevExpress.Web.ASPxButton CloseButton;
    }
}
