/*
 * Describes a drop-down field: its item list is stored as one string in DynamicSettings, joined
 * with the "##--##" separator, and split back into an array on every read; a flag says whether
 * free text may be typed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoDropDownList : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoDropDownList(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.DropDownList) {
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_DropDownItems_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_DropDownItems_Description", typeof(Resources))]
	public string[] DropDownItems {
		get {
			string value = ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DropDownItems"], string.Empty);
			// An empty stored value yields a one-element array holding an empty string, not an
			// empty array.
			return value.Split(new string[] {"##--##"}, StringSplitOptions.None);
		}
		set {
			// Null or empty arrays store an empty string; {"Red","Green"} stores "Red##--##Green".
			// An item that itself contains "##--##" comes back as two items.
			string result = (value == null || value.Length <= 0)? string.Empty : string.Join("##--##", value);
			AssociatedStyleField.DynamicSettings["DropDownItems"] = result;
		}
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_TextEnterable_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_TextEnterable_Description", typeof(Resources))]
	[DefaultValue(false)]
	[TypeConverter(typeof(BooleanLocalizedConverter))]
	public bool TextEnterable {
		get {
			return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["TextEnterable"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["TextEnterable"] = value;
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		get {
			return typeof(string);
		}
	}
}
}
