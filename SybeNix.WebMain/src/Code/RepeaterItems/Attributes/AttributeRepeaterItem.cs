/*
 * Wraps an attribute for display: its name, its formatted and raw values, and a column width.
 */
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMain.Code.RepeaterItems.Attributes
{
    public class AttributeRepeaterItem : RepeaterItemBase<AttributeRepeaterItem, Attribute>
    {
        public string LabelIntelligent
        {
            get { return Item.Name; }
        }

        public string ValueIntelligent
        {
            get { return Item.ValueFormatted; }
        }

        public string Value
        {
            get { return Item.Value; }
        }

        public string ColumnWidthPercentage
        { 
            get
            {
                // Integer division: 3 columns gives "33%". A count of 0 throws
                // DivideByZeroException.
                return ((100 / Item.AttributeStyle.AdvancedSettings.PromotionDisplayColumnCount) + "%");
            }
        }
    }
}
