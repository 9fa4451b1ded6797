/*
 * Exposes the item being edited and looks up an attribute's current value by name.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Main.Attributes
{
    public interface IPromotedAttributesContext
    {
        DBObjectBase ItemToEdit { get; }

        string GetLiveAttributeValue(string attributeName);
    }
}
