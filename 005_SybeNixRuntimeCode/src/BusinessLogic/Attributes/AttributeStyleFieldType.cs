using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    /// <summary>
    /// Values may be stored as integers; append new field types at the end to keep existing ones
    /// stable.
    /// </summary>
    public enum AttributeStyleFieldType
    {
        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLine", typeof(Resources))]
        TextBoxSingleLine,
        [Browsable(false)] Text = TextBoxSingleLine,
        [Browsable(false)] SingleLine = TextBoxSingleLine,

        [LocalizableDescription("SR_AttributeStyleFieldType_NumericIntegerUpDown", typeof(Resources))]
        NumericIntegerUpDown,
        [Browsable(false)] Integer = NumericIntegerUpDown,
        [Browsable(false)] Numeric = NumericIntegerUpDown,

        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxMultiLine", typeof(Resources))]
        TextBoxMultiLine,
        [Browsable(false)] MultiLine = TextBoxMultiLine,
        [Browsable(false)] MultiLineText = TextBoxMultiLine,

        [LocalizableDescription("SR_AttributeStyleFieldType_DatePicker", typeof(Resources))]
        DatePicker,
        [Browsable(false)] Date = DatePicker,

        [LocalizableDescription("SR_AttributeStyleFieldType_CheckBox", typeof(Resources))]
        CheckBox,
        [Browsable(false)] Bool = CheckBox,
        [Browsable(false)] Check = CheckBox,

        [LocalizableDescription("SR_AttributeStyleFieldType_DropDownList", typeof(Resources))]
        DropDownList,
        [Browsable(false)] DropDown = DropDownList,

        [LocalizableDescription("SR_AttributeStyleFieldType_HyperLink", typeof(Resources))]
        HyperLink,

        [LocalizableDescription("SR_AttributeStyleFieldType_Menu", typeof(Resources))]
        Menu,

        [LocalizableDescription("SR_AttributeStyleFieldType_Button", typeof(Resources))]
        Button,

        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLinePassword", typeof(Resources))]
        TextBoxSingleLinePassword,
        [Browsable(false)]
        Password = TextBoxSingleLinePassword,

        [LocalizableDescription("SR_AttributeStyleFieldType_SimpleHtmlWysiwygEditor", typeof(Resources))]
        SimpleHtmlWysiwygEditor,

        [LocalizableDescription("SR_AttributeStyleFieldType_EditableHyperLink", typeof(Resources))]
        EditableHyperLink,
        [Browsable(false)] URL = EditableHyperLink,
        [Browsable(false)] Url = EditableHyperLink,

        [LocalizableDescription("SR_AttributeStyleFieldType_MultiSelectDropDownList", typeof(Resources))]
        MultiSelectDropDownList,
        [Browsable(false)]
        MultiSelectDropDown = MultiSelectDropDownList,
        [Browsable(false)]
        MultiSelect = MultiSelectDropDownList,

        /// <summary>
        /// Read-only field whose text comes from an SQL source rather than user input.
        /// </summary>
        [LocalizableDescription("SR_AttributeStyleFieldType_ReadOnlyTextBoxSingleLineSqlSource", typeof(Resources))]
        ReadOnlyTextBoxSingleLineSqlSource,

        [Browsable(false)]
        String,
        [Browsable(false)]
        Number,
        [Browsable(false)]
        Boolean,
        [Browsable(false)]
        UserList,
        [Browsable(false)]
        UserDefinedList,
        [Browsable(false)]
        DateOrDateTime,
        [Browsable(false)]
        Time,
        [Browsable(false)]
        Markup,
        [Browsable(false)]
        VersionNumber,
        /// <summary>
        /// A traffic-light value that the test library's promoted fields edit.
        /// </summary>
        [Browsable(false)]
        Traffic,
        /// <summary>
        /// Text fields of special content that the test case search lists as text.
        /// </summary>
        [Browsable(false)]
        Email,
        [Browsable(false)]
        PasswordText,
        [Browsable(false)]
        PasswordHex,
        [Browsable(false)]
        PasswordBin,
        [Browsable(false)]
        NetworkPath,
        [Browsable(false)]
        SystemInfoString,
        [Browsable(false)]
        DataSize
    }
}
