/*
 * Wraps an attribute for a filter list, using its name as the label; Values always returns null.
 */
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMain.Code.RepeaterItems.Attributes
{
    public class AttributeFilterRepeaterItem : RepeaterItemBase<AttributeFilterRepeaterItem, Attribute>
    {
        public string LabelIntelligent
        {
            get { return Item.Name; }
        }

        public string Values
        {
            get { return null; }
        }

    }
}
