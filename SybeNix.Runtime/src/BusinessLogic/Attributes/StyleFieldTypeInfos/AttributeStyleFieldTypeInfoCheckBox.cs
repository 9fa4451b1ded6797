/*
 * Describes a check box field: a label text kept in the style field's DynamicSettings under
 * "LabelText", bool as the value type, and display formatting that turns a stored value into the
 * localized word for true or false.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoCheckBox : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoCheckBox(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.CheckBox) {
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

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		get {
			return typeof(bool);
		}
	}

	/// <summary>
	/// Ignores contextObject and htmlEncodeIfApplicable; only a value that ConvertHelper.ToBoolean
	/// reads as false gives the False resource, and every other value gives the True one.
	/// </summary>
	public override string FormatValue(string value, SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase contextObject, bool htmlEncodeIfApplicable) {
		if (ConvertHelper.ToBoolean(value) == false) {
			return Resources.SR_BooleanLocalizedConverter_False;
		} else {
			return Resources.SR_BooleanLocalizedConverter_True;
		}
	}
}
}
