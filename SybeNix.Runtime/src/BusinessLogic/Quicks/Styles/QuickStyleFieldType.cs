/*
 * Names the control kinds a quick style field can use, numbered 0 to 7, and keeps many further
 * names as aliases that share those numbers. The aliases are marked Browsable(false), so only None
 * and the seven described kinds remain browsable.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    public enum QuickStyleFieldType
    {
        /// <summary>
        /// None is 0 and so the default value of the type. Result_OK, Status and CheckControl share
        /// that 0.
        /// </summary>
        None = 0,
        // Names callers use as constants (case labels, patterns), so they stay members; the names used only as values
        // are static members in EnumAliasNames.cs. On Mono, ToString() may still return one of these for its member.
        [Browsable(false)] Result_OK = None,
        [Browsable(false)] Status = None,
        // The result fields: their main type decides between a check box and a list of results.
        [Browsable(false)] CheckControl = None,

        /// <summary>
        /// The primary values are explicit, so member order does not change any number. Each alias
        /// takes its number from the primary it names.
        /// </summary>
        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLine", typeof(Resources))]
        TextBoxSingleLine = 1,
        /// <summary>
        /// A switch can have only one case per value, so a case for Generic_TextBox beside one for
        /// TextBoxSingleLine does not compile, since both are 1.
        /// </summary>
        [Browsable(false)] Generic_TextBox = TextBoxSingleLine,
        [Browsable(false)] Text = TextBoxSingleLine,
        /// <summary>
        /// Text and TEXT differ only in case and are both 1, so Enum.Parse with ignoreCase yields 1
        /// whichever one it matches.
        /// </summary>
        [Browsable(false)] TEXT = TextBoxSingleLine,
        [Browsable(false)] NormalText = TextBoxSingleLine,

        [LocalizableDescription("SR_AttributeStyleFieldType_NumericIntegerUpDown", typeof(Resources))]
        NumericIntegerUpDown = 2,
        [Browsable(false)] Integer = NumericIntegerUpDown,
        [Browsable(false)] Generic_NumericUpDown = NumericIntegerUpDown,
        [Browsable(false)] Number = NumericIntegerUpDown,
        [Browsable(false)] IntegerNumber = NumericIntegerUpDown,

        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxMultiLine", typeof(Resources))]
        TextBoxMultiLine = 3,
        /// <summary>
        /// Generic_Label resolves to 3, the multi-line text box; no separate label kind exists.
        /// </summary>
        [Browsable(false)] Generic_Label = TextBoxMultiLine,
        [Browsable(false)] Memo = TextBoxMultiLine,
        [Browsable(false)] TEXTAREA = TextBoxMultiLine,
        [Browsable(false)] MultiLineText = TextBoxMultiLine,

        [LocalizableDescription("SR_AttributeStyleFieldType_DatePicker", typeof(Resources))]
        DatePicker = 4,
        [Browsable(false)] Date = DatePicker,
        /// <summary>
        /// Generic_AttachmentList resolves to 4, the date picker's value.
        /// </summary>
        [Browsable(false)] Generic_AttachmentList = DatePicker,

        [LocalizableDescription("SR_AttributeStyleFieldType_CheckBox", typeof(Resources))]
        CheckBox = 5,
        [Browsable(false)] Bool = CheckBox,
        [Browsable(false)] Generic_CheckBox = CheckBox,
        /// <summary>
        /// Radio resolves to 5, the check box's value.
        /// </summary>
        [Browsable(false)] Radio = CheckBox,
        [Browsable(false)] OptCheckBox = CheckBox,

        [LocalizableDescription("SR_AttributeStyleFieldType_DropDownList", typeof(Resources))]
        DropDownList = 6,
        [Browsable(false)] Generic_DropDown = DropDownList,
        /// <summary>
        /// Dropdown and DropDown differ only in case and are both 6.
        /// </summary>
        [Browsable(false)] Dropdown = DropDownList,
        [Browsable(false)] DropDown = DropDownList,
        [Browsable(false)] DropDownListControl = DropDownList,

        [LocalizableDescription("SR_AttributeStyleFieldType_EditableHyperLink", typeof(Resources))]
        EditableHyperLink = 7,
        [Browsable(false)] Generic_Hyperlink = EditableHyperLink,
        /// <summary>
        /// HyperLink and Hyperlink, like Generic_Hyperlink, are all 7.
        /// </summary>
        [Browsable(false)] HyperLink = EditableHyperLink,
        [Browsable(false)] Hyperlink = EditableHyperLink
    }
}
