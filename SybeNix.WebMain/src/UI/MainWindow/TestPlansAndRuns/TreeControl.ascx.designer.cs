namespace SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns {

    public partial class TreeControl {

        protected global::DevExpress.Web.ASPxTreeList.ASPxTreeList TreeList;

        protected global::DevExpress.Web.ASPxPopupMenu PopupMenu;
    }
}
