using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles
{
	/// <summary>
	/// Possible types of AttributeStyleField Types.
	/// </summary>
	public enum QuickStyleFieldType
	{
		/// <summary>
		/// No data.
		/// </summary>
		None = 0,
	
		/// <summary>
		/// Single Line Textbox.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_TextBoxSingleLine", typeof(Resources))]
		TextBoxSingleLine = 1,

		/// <summary>
		/// A Numeric up down textbox, allowing only integers.
		/// The value is ensured to be between 0 and int.maxvalue.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_NumericIntegerUpDown", typeof(Resources))]
		NumericIntegerUpDown = 2,

		/// <summary>
		/// Multi Line Textbox.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_TextBoxMultiLine", typeof(Resources))]
		TextBoxMultiLine = 3,

		/// <summary>
		/// Calendar.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_DatePicker", typeof(Resources))]
		DatePicker = 4,

		/// <summary>
		/// CheckBox boolean values.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_CheckBox", typeof(Resources))]
		CheckBox = 5,

		/// <summary>
		/// DropDown allowing multiple options.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_DropDownList", typeof(Resources))]
		DropDownList = 6,

		/// <summary>
		/// Custom List Items, that can contain a link.
		/// </summary>
		[LocalizableDescription("SR_AttributeStyleFieldType_EditableHyperLink", typeof(Resources))]
		EditableHyperLink = 7
	}
}
