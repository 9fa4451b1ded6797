namespace SybeNix.WebMain.UI.Attributes
{
    public partial class PromotedAttributesControl
    {
        protected global::System.Web.UI.WebControls.Panel PromotedAttributesContent;
        protected global::System.Web.UI.WebControls.Repeater AttributesDataList;
    }
}
