/*
 * Wraps an attribute style for list display, showing its name or a resource fallback text.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.Main.Attributes;

public sealed class AttributeStyleInListModel
{
    public AttributeStyle Style { get; set; }

    public override string ToString()
    {
        // A style whose name is null also gets the fallback.
        return Style?.Name ?? Properties.Resources.SR_TestResultEditForm_UpdateUI_None;
    }
}
