/*
 * Enumerates the field kinds an attribute style can use, numbered implicitly from 0 to 41. Members
 * carrying a LocalizableDescription are the visible kinds, numbered 0 to 13, and every other
 * member is marked Browsable(false). The hidden ones are either aliases that equal an earlier
 * member or extra types appended at the end. Because aliases share a number, one stored value
 * answers to several names, and any of those names passes through Enum.Parse to the same value.
 */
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
        /// <summary>
        /// Value 0, so it is also what an unassigned field of this enum type holds.
        /// </summary>
        [LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLine", typeof(Resources))]
        TextBoxSingleLine,
        /// <summary>
        /// An alias equals its target, so a switch cannot carry case labels for both, because C#
        /// rejects duplicate case values.
        /// </summary>
        [Browsable(false)] Text = TextBoxSingleLine,
        [Browsable(false)] SingleLine = TextBoxSingleLine,

        /// <summary>
        /// An implicit member takes the previous member plus one, so after SingleLine (0) this is
        /// 1. Every alias here repeats the member just before it, which is why inserting one does
        /// not shift the numbers that follow; an alias pointing elsewhere would shift them.
        /// </summary>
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

        [LocalizableDescription("SR_AttributeStyleFieldType_DropDownList", typeof(Resources))]
        DropDownList,
        [Browsable(false)] DropDown = DropDownList,

        /// <summary>
        /// HyperLink is 6, one past DropDown's 5, since DropDown repeats DropDownList.
        /// </summary>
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

        /// <summary>
        /// MultiSelectDropDownList is 12, and ReadOnlyTextBoxSingleLineSqlSource, the last shown
        /// type, is 13.
        /// </summary>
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

        /// <summary>
        /// The hidden types without descriptions continue the count: String is 14, Number 15, and
        /// so on up to Traffic at 23.
        /// </summary>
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

        // Names the desktop client's attribute columns switch on (so they are members, not static names): the existing
        // field type each stands for; on Mono, ToString() may return one of these for its member.
        [Browsable(false)] Check = CheckBox,
        [Browsable(false)] Checkbox = CheckBox,
        /// <summary>
        /// Shares CheckBox's value 4, so a stored 4 cannot tell which of these names was meant.
        /// </summary>
        [Browsable(false)] ReadOnlyTrueFalse = CheckBox,
        [Browsable(false)] ReadOnlyPcDateTime = DatePicker,
        /// <summary>
        /// Points at String (14), not at TextBoxSingleLine (0), unlike ReadOnlyPlainText below.
        /// </summary>
        [Browsable(false)] TextOneLine = String,
        [Browsable(false)] ReadOnlyPlainText = TextBoxSingleLine,
        [Browsable(false)] SavedPlainText = TextBoxMultiLine,
        [Browsable(false)] ReadOnlyString = ReadOnlyTextBoxSingleLineSqlSource,
        [Browsable(false)] EnumAsText = DropDownList,
        [Browsable(false)] SavedChoiceText = DropDownList,
        [Browsable(false)] Dictionary = UserDefinedList,
        [Browsable(false)] PredefinedLink = HyperLink,
        [Browsable(false)] SavedHyperLink = EditableHyperLink,
        [Browsable(false)] TextEditableHyperlink = EditableHyperLink,
        [Browsable(false)] HTML = SimpleHtmlWysiwygEditor,
        [Browsable(false)] SavedRichTextAsPlainText = SimpleHtmlWysiwygEditor,
        /// <summary>
        /// RichText maps to Markup (21) while HTML above maps to SimpleHtmlWysiwygEditor (10), so
        /// the two stay different values.
        /// </summary>
        [Browsable(false)] RichText = Markup,
        [Browsable(false)] HtmlTextAsString = Markup,
        [Browsable(false)] SavedWholeNumberAsListing = NumericIntegerUpDown,
        [Browsable(false)] NumericDouble = Number,
        [Browsable(false)] DecimalNumber = Number,
        [Browsable(false)] SavedTrueFalse = Boolean,
        [Browsable(false)] TimeSpanAsText = Time,
        [Browsable(false)] StartingDateTimeOfExecution = DateOrDateTime,
        [Browsable(false)] SavedPcDateTime = DateOrDateTime,
        [Browsable(false)] User = UserList,
        [Browsable(false)] Login = UserList,
        /// <summary>
        /// As the last alias, Version is 22. Separator below is pinned to Traffic + 1 (24) because
        /// an implicit value would follow this member, become 23 and coincide with Traffic.
        /// </summary>
        [Browsable(false)] Version = VersionNumber,

        // Field types of other versions that the client's attribute columns name and that no field type here stands
        // for; nothing creates them.
        [Browsable(false)] Separator = Traffic + 1,
        /// <summary>
        /// From Separator the count runs on implicitly, so Label is 25 and ShellCommand is 35.
        /// </summary>
        [Browsable(false)] Label,
        [Browsable(false)] Autoincrement,
        [Browsable(false)] EnduringTimeOfExecution,
        [Browsable(false)] Email,
        [Browsable(false)] Priority,
        [Browsable(false)] Status,
        [Browsable(false)] Reference,
        [Browsable(false)] SavedRichText,
        [Browsable(false)] DependsUponTestCaseId,
        [Browsable(false)] IdSelectedDataObject,
        [Browsable(false)] ShellCommand,
        // Text fields of special content that the test case search lists as text.
        [Browsable(false)] PasswordText,
        [Browsable(false)] PasswordHex,
        [Browsable(false)] PasswordBin,
        [Browsable(false)] NetworkPath,
        [Browsable(false)] SystemInfoString,
        /// <summary>
        /// DataSize is 41, the highest value, so a member appended after it gets 42.
        /// </summary>
        [Browsable(false)] DataSize
    }
}
