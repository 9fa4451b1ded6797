/*
 * Describes an integer up-down field: its value type is Int32, with lower and upper bounds stored
 * in the style field's DynamicSettings under "MinValue" and "MaxValue".
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoNumericIntegerUpDown : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoNumericIntegerUpDown (AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.NumericIntegerUpDown) {
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		get {
			return typeof(Int32);
		}
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_MinValue_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_MinValue_Description", typeof(Resources))]
	[DefaultValue(0)]
	public int MinValue {
		get {
			// The 0 passed to ConvertHelper matches [DefaultValue(0)], as the 100 in MaxValue
			// matches its attribute.
			return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["MinValue"], 0);
		}
		set {
			// Each bound is stored as given; nothing here compares MinValue with MaxValue or keeps
			// them in order.
			AssociatedStyleField.DynamicSettings["MinValue"] = value;
		}
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_MaxValue_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_MaxValue_Description", typeof(Resources))]
	[DefaultValue(100)]
	public int MaxValue {
		get {
			return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["MaxValue"], 100);
		}
		set {
			AssociatedStyleField.DynamicSettings["MaxValue"] = value;
		}
	}
}
}
