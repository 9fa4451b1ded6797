using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    /// <summary>
    /// Description keys use the AttributeStyleFieldType prefix, not this enum's own name.
    /// </summary>
    public enum QuickStyleFieldType
    {
        /// <summary>
        /// None is 0 and, unlike every other member, has no description attribute. It is the value
        /// of unset fields.
        /// </summary>
        None = 0,

        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLine", typeof(Resources))]
        TextBoxSingleLine = 1,

        [LocalizableDescription("SR_AttributeStyleFieldType_NumericIntegerUpDown", typeof(Resources))]
        NumericIntegerUpDown = 2,

        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxMultiLine", typeof(Resources))]
        TextBoxMultiLine = 3,

        [LocalizableDescription("SR_AttributeStyleFieldType_DatePicker", typeof(Resources))]
        DatePicker = 4,

        [LocalizableDescription("SR_AttributeStyleFieldType_CheckBox", typeof(Resources))]
        CheckBox = 5,

        [LocalizableDescription("SR_AttributeStyleFieldType_DropDownList", typeof(Resources))]
        DropDownList = 6,

        [LocalizableDescription("SR_AttributeStyleFieldType_EditableHyperLink", typeof(Resources))]
        EditableHyperLink = 7
    }
}
