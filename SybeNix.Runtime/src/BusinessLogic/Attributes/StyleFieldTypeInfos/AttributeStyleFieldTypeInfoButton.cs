/*
 * Describes a button field's settings: its text, action URL and width live in the associated style
 * field's DynamicSettings under keys equal to the property names. This object keeps no state of
 * its own, so any edit goes straight into that shared settings store. The Localizable attributes
 * give each property its category, display name and description from Resources for a property
 * grid.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoButton : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoButton (AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.Button) {
	}

	[LocalizableCategory("SR_Button_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_ButtonText_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_ButtonText_Description", typeof(Resources))]
	[DefaultValue("")]
	public string ButtonText {
		get {
			// Reads go through ConvertHelper, so whatever object the settings hold under
			// "ButtonText" comes back as a string.
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ButtonText"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["ButtonText"] = value;
		}
	}

	[LocalizableCategory("SR_Button_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_ActionUrl_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_ActionUrl_Description", typeof(Resources))]
	[DefaultValue("")]
	public string ActionUrl {
		get {
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ActionUrl"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["ActionUrl"] = value;
		}
	}

	[LocalizableCategory("SR_Button_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_ButtonWidth_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_ButtonWidth_Description", typeof(Resources))]
	[DefaultValue(0)]
	public int ButtonWidth {
		get {
			return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["ButtonWidth"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["ButtonWidth"] = value;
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
