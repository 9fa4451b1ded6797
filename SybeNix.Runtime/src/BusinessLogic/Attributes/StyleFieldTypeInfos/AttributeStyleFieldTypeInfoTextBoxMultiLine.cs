/*
 * Describes a multi-line text box field with string values whose line height is shown in the
 * property grid and whose display text is post-processed for HTML output.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoTextBoxMultiLine : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoTextBoxMultiLine (AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.TextBoxMultiLine) {
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		get {
			return typeof(string);
		}
	}

	[Browsable(true)]
	public override int HeightInLines {
		get {
			return base.HeightInLines;
		}
		set {
			base.HeightInLines = value;
		}
	}

	public override string FormatValue(string value, SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase contextObject, bool htmlEncodeIfApplicable) {
		// The base formatting runs first; when htmlEncodeIfApplicable is true its result is passed
		// through HtmlHelper.FormatMultiLine, otherwise it is returned unchanged.
		string input = base.FormatValue(value, contextObject, htmlEncodeIfApplicable);
		if (htmlEncodeIfApplicable) {
			input = HtmlHelper.FormatMultiLine(input);
		}
		return input;
	}
}
}
