namespace SybeNix.WebMain.UI.Helper.Controls
{
    public partial class GridViewToolBox
    {
        protected global::System.Web.UI.WebControls.HyperLink ShowHideToolboxControl;

        protected global::System.Web.UI.WebControls.LinkButton ResetLayoutControl;
    }
}
