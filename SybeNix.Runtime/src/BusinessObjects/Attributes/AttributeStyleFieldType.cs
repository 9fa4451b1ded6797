using System;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes
{
	/// <summary>
	/// Possible types of AttributeStyleField Types.
	/// </summary>
	public enum AttributeStyleFieldType
	{
		/// <summary>
		/// Single Line Textbox.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLine", typeof(Resources))]
		TextBoxSingleLine = 0,

		/// <summary>
		/// A Numeric up down textbox, allowing only integers.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_NumericIntegerUpDown", typeof(Resources))]
		NumericIntegerUpDown = 1,

		/// <summary>
		/// Multi Line Textbox.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_TextBoxMultiLine", typeof(Resources))]
		TextBoxMultiLine = 2,

		/// <summary>
		/// Calendar.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_DatePicker", typeof(Resources))]
		DatePicker = 3,

		/// <summary>
		/// CheckBox boolean values.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_CheckBox", typeof(Resources))]
		CheckBox = 4,

		/// <summary>
		/// DropDown list.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_DropDownList", typeof(Resources))]
		DropDownList = 5,

		/// <summary>
		/// Hyperlink.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_HyperLink", typeof(Resources))]
		HyperLink = 6,

		/// <summary>
		/// Menu.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_Menu", typeof(Resources))]
		Menu = 7,

		/// <summary>
		/// Button.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_Button", typeof(Resources))]
		Button = 8,

		/// <summary>
		/// Single line password textbox.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLinePassword", typeof(Resources))]
		TextBoxSingleLinePassword = 9,

		/// <summary>
		/// Simple HTML WYSIWYG editor.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_SimpleHtmlWysiwygEditor", typeof(Resources))]
		SimpleHtmlWysiwygEditor = 10,

		/// <summary>
		/// Editable hyperlink.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_EditableHyperLink", typeof(Resources))]
		EditableHyperLink = 11,

		/// <summary>
		/// DropDown allowing multiple selections.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_MultiSelectDropDownList", typeof(Resources))]
		MultiSelectDropDownList = 12,

		/// <summary>
		/// Read-only single line textbox filled from an SQL source.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_ReadOnlyTextBoxSingleLineSqlSource", typeof(Resources))]
		ReadOnlyTextBoxSingleLineSqlSource = 13
	}
}
