namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns {
    
    
    public partial class ConfirmFinishTestRun {
        
        /// <summary>
        /// ConfirmCloseFinishPopupControl control.
        /// </summary>
        protected global::DevExpress.Web.ASPxPopupControl ConfirmCloseFinishPopupControl;
        
        /// <summary>
        /// PopupControlContentControl1 control.
        /// </summary>
        protected global::DevExpress.Web.PopupControlContentControl PopupControlContentControl1;
        
        /// <summary>
        /// Localize1 control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Localize Localize1;
    }
}
