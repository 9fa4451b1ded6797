/*
 * Describes a multi-select drop-down field: items are stored as one "##--##"-joined string in
 * DynamicSettings, and the default value expands to several selected entries, one per line.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoMultiSelectDropDownList : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoMultiSelectDropDownList(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.MultiSelectDropDownList) {
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_DropDownItems_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_DropDownItems_Description", typeof(Resources))]
	public string[] DropDownItems {
		get {
			string value = ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DropDownItems"], string.Empty);
			// Falls back to an empty array if the conversion yields null or an empty string.
			return string.IsNullOrEmpty(value) ? new string[] { } : value.Split(new string[] { "##--##" }, StringSplitOptions.None);
		}
		set {
			// Same encoding as the single-select drop-down: {"A","B"} is stored as "A##--##B", and
			// null or empty as an empty string.
			string result = (value == null || value.Length <= 0) ? string.Empty : string.Join("##--##", value);
			AssociatedStyleField.DynamicSettings["DropDownItems"] = result;
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string[] DefaultValuesExpanded {
		get {
			// DefaultValueExpanded comes from the base class; on Windows, where
			// Environment.NewLine is "\r\n", "A\r\nB\r\n" yields {"A","B"} because blank entries
			// are removed.
			string result = DefaultValueExpanded;
			if (!string.IsNullOrEmpty(result)) {
				return result.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			}
			// Null or empty defaults give an empty array, never null.
			return new string[] { };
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
