/*
 * Describes a date picker field whose value type is DateTime and whose display text is a
 * culture-dependent short date and time.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoDatePicker : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoDatePicker (AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.DatePicker) {
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		get {
			return typeof(DateTime);
		}
	}

	public override string FormatValue (string value, DBObjectBase contextObject, bool htmlEncodeIfApplicable) {
		DateTime dtValue = ConvertHelper.ToDateTime(value);
		// A DateTime cannot lie outside MinValue..MaxValue, so this test catches exactly the two
		// boundary values, and both are shown as an empty string.
		if (dtValue <= DateTime.MinValue || dtValue >= DateTime.MaxValue) {
			return string.Empty;
		}
		// "g" is the general pattern of the current culture: short date plus short time without
		// seconds.
		return dtValue.ToString("g");
	}
}
}
