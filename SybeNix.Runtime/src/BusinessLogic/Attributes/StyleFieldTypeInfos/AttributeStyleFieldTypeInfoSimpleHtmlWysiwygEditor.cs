/*
 * Describes a simple HTML WYSIWYG editor field with string values: it shows HeightInLines in the
 * property grid and reports that its values are not HTML-encoded.
 */
using System;
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor (AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.SimpleHtmlWysiwygEditor) {
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		get {
			return typeof(string);
		}
	}

	/// <summary>
	/// The override only changes the Browsable attribute; get and set go straight to the base
	/// property.
	/// </summary>
	[Browsable(true)]
	public override int HeightInLines {
		get {
			return base.HeightInLines;
		}
		set {
			base.HeightInLines = value;
		}
	}

	public override bool CanHtmlEncodeValue {
		get {
			return false;
		}
	}
}
}
