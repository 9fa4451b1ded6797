/*
 * Describes a hyperlink field with string values, offering the same label text and URL settings as
 * the editable hyperlink kind, each stored in the style field's DynamicSettings under the
 * property's name.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoHyperLink : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoHyperLink(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.HyperLink) {
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		// NetType is string; it is hidden from property grids and from designer serialization, so
		// it is not saved with the component.
		get {
			return typeof(string);
		}
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
	[DefaultValue("")]
	public string LabelText {
		get {
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["LabelText"] = value;
		}
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_Url_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_Url_Description", typeof(Resources))]
	[DefaultValue("")]
	public string Url {
		get {
			// Returns whatever ConvertHelper.ToString makes of the stored "Url" entry; the setter
			// writes the value unchanged.
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["Url"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["Url"] = value;
		}
	}
}
}
