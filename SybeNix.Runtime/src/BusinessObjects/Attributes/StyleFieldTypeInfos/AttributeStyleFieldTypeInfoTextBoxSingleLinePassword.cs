/*
 * Describes a password text box style field whose values are strings. For display, every value is
 * replaced by a fixed resource text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoTextBoxSingleLinePassword : AttributeStyleFieldTypeInfoBase
	{

		#region Constructors

		public AttributeStyleFieldTypeInfoTextBoxSingleLinePassword(AttributeStyleField associatedStyleField)
			: base(associatedStyleField, AttributeStyleFieldType.TextBoxSingleLinePassword)
		{
		}

		#endregion

		#region Overrides of AttributeStyleFieldTypeInfoBase

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Type NetType
		{
			get
			{
				return typeof (string);
			}
		}

		/// <summary>
		/// The value argument is ignored, so any stored value, including null or empty, is shown as
		/// the same resource string.
		/// </summary>
		public override string FormatValue(string value)
		{
			return Resources.AttributeStyleFieldTypeInfoTextBoxSingleLinePassword_FormatValue__hidden_;
		}

		#endregion
	}
}
