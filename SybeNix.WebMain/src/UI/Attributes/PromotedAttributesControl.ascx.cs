/*
 * Lists an item's promoted attributes in a repeater laid out as a grid. CoreLoad reads the item's
 * effective attribute style, collects one attribute per promoted field, and binds the collection;
 * it also stores the style's column count for the item-bound handler, which shows a separator only
 * after every Nth item, so separators act as row breaks.
 */
using System.Web.UI.WebControls;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;

namespace SybeNix.WebMain.UI.Attributes
{
    public partial class PromotedAttributesControl : SybeNixUserControlBase
    {
        /// <summary>
        /// Counts the separators bound so far; together with the column count it decides which
        /// separators are shown.
        /// </summary>
        private int _currentColumnIndex;
        private int _promotionDisplayColumnCount;

        protected void attributesDataListItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Separator)
            {
                // With a column count of 3, the first two separators get counter values 1 and 2
                // and are hidden, and the third gets 3 and is shown, so a row ends after every
                // third attribute.
                e.Item.Visible = ++_currentColumnIndex % _promotionDisplayColumnCount == 0;
            }
        }

        public void CoreLoad(PlannedTestCaseResultItem item)
        {
            // The result item must implement IAttributeAware, or this cast throws.
            var itemWithPromoAttributes = (IAttributeAware)item;
            var attributeCollection = new AttributeCollection();
            var effectiveStyle = itemWithPromoAttributes.EffectiveDefaulAttributeStyleForThisElement;
            // Without an effective style no attribute is added and the column count keeps its
            // previous value.
            if (effectiveStyle != null)
            {
                var promoAttrIDs = effectiveStyle.PromotedFields;
                if (promoAttrIDs.Count > 0)
                {
                    foreach (var attStyleField in promoAttrIDs)
                    {
                        var attrOrNull = itemWithPromoAttributes.GetAttribute(attStyleField);
                        // A promoted attribute not yet stored on this item comes as a new one with the
                        // field's default; it is stored so that its editor gets its own ID.
                        if (attrOrNull.IsEmpty)
                            attrOrNull.Store();
                        attributeCollection.AddWebSupportedOnly(attrOrNull);
                    }
                }
                // The separator handler divides by this count.
                _promotionDisplayColumnCount = effectiveStyle.AdvancedSettings.PromotionDisplayColumnCount;
            }
            AttributesDataList.DataSource = AttributeRepeaterItem.GetItems(attributeCollection.ToArray());
            AttributesDataList.DataBind();
        }
    }
}
