/*
 * Describes an editable hyperlink style field whose values are strings. Its label text and URL
 * live in the associated style field's DynamicSettings under the keys "LabelText" and "Url".
 * Reading or writing either property goes straight through to that shared settings store, so the
 * class holds no state of its own.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoEditableHyperLink : AttributeStyleFieldTypeInfoBase
	{

		#region Constructors

		public AttributeStyleFieldTypeInfoEditableHyperLink(AttributeStyleField associatedStyleField)
			: base(associatedStyleField, AttributeStyleFieldType.EditableHyperLink)
		{
		}

		#endregion

		#region Overrides of AttributeStyleFieldTypeInfoBase

		/// <summary>
		/// Kept out of the property grid and designer serialization because the value type is fixed
		/// rather than configurable.
		/// </summary>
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

		#endregion

		#region Additional Properties

		[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
		[DefaultValue("")]
		public string LabelText
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]); }
			set { AssociatedStyleField.DynamicSettings["LabelText"] = value; }
		}

		[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_Url_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_Url_Description", typeof(Resources))]
		[DefaultValue("")]
		public string Url
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["Url"]); }
			set { AssociatedStyleField.DynamicSettings["Url"] = value; }
		}

		#endregion
	}
}
