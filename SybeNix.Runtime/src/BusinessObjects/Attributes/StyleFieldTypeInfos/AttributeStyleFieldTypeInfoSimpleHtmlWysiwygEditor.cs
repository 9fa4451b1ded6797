/*
 * Describes an HTML editor style field whose values are strings. It makes the inherited line
 * height visible in the property grid.
 */
using System;
using System.ComponentModel;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor : AttributeStyleFieldTypeInfoBase
	{
		public AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.SimpleHtmlWysiwygEditor)
		{
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Type NetType
		{
			get
			{
				return typeof (string);
			}
		}

		/// <summary>
		/// Only the Browsable(true) attribute changes here; getting and setting pass straight to
		/// the base implementation.
		/// </summary>
		[Browsable(true)]
		public override int HeightInLines
		{
			get
			{
				return base.HeightInLines;
			}
			set
			{
				base.HeightInLines = value;
			}
		}
	}
}
