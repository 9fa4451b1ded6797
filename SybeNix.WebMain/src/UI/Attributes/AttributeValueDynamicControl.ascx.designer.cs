namespace SybeNix.WebMain.UI.Attributes
{
    public partial class AttributeValueDynamicControl
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell AttributeNameColumn;
        protected global::System.Web.UI.WebControls.Literal AttributeNameLiteral;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell AttributeValueColumn;
        protected global::System.Web.UI.WebControls.PlaceHolder AttributeValuePlaceHolderControl;
    }
}
