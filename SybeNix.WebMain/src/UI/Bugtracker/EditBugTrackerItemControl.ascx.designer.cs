namespace SybeNix.WebMain.UI.Bugtracker
{
    public partial class EditBugTrackerItemControl
    {
        protected global::DevExpress.Web.ASPxPopupControl EditBugTrackerItemDialog;

        protected global::DevExpress.Web.PopupControlContentControl PopupControlContentControl1;

        protected global::DevExpress.Web.ASPxCallbackPanel DynamicContentPopUpCallbackPanel;

        protected global::System.Web.UI.WebControls.Panel BugtrackerInfoContent;

        protected global::System.Web.UI.WebControls.Repeater BugtrackerInfoList;
    }
}
