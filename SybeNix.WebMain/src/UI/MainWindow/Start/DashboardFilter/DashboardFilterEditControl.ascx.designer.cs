namespace SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter
{
    public partial class DashboardFilterEditControl
    {
        protected global::DevExpress.Web.ASPxSplitter sFilterEdit;
        protected global::DevExpress.Web.ASPxListBox lbFilters;
        protected global::DevExpress.Web.ASPxPageControl FilterEditTab;
        protected global::DevExpress.Web.ContentControl ContentControl1;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::DevExpress.Web.ASPxTextBox tbTreePath;
        protected global::System.Web.UI.WebControls.Localize Localize2;
        protected global::DevExpress.Web.ASPxTextBox tbFilterName;
        protected global::System.Web.UI.WebControls.Localize Localize3;
        protected FilterItemsControl fiTestResults;
        protected global::System.Web.UI.WebControls.Repeater AttributesDataList;
        protected global::DevExpress.Web.ContentControl ContentControl2;
        protected global::System.Web.UI.WebControls.Localize Localize4;
        protected global::DevExpress.Web.ASPxListBox lbFilterPermissions;
        protected global::DevExpress.Web.ASPxButton cmdDeletePermissions;
        protected global::System.Web.UI.WebControls.Localize Localize5;
        protected global::DevExpress.Web.ASPxComboBox cbUserGroups;
        protected global::DevExpress.Web.ASPxCheckBox cbReadPermission;
        protected global::DevExpress.Web.ASPxCheckBox cbFullPermission;
        protected global::DevExpress.Web.ASPxButton cmdAddPermission;
        protected global::DevExpress.Web.ASPxButton btnAddFilter;
        protected global::DevExpress.Web.ASPxButton btnDeleteFilter;
        protected global::DevExpress.Web.ASPxButton btnMoreOptions;
        protected global::DevExpress.Web.ASPxPopupMenu pmFilterMoreOptions;
        protected global::DevExpress.Web.ASPxPopupControl pcFilterUrl;
        protected global::DevExpress.Web.PopupControlContentControl PopupControlContentControl2;
        protected global::DevExpress.Web.ASPxTextBox ASPxTextBox1;
        protected global::DevExpress.Web.ASPxCallback DashboardFilterCallback;
        protected global::DevExpress.Web.ASPxLoadingPanel MainLoadingPanel;
    }
}
