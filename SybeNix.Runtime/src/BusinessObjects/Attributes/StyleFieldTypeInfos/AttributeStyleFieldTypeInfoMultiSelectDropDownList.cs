/*
 * Describes a multi-select drop-down style field whose values are strings. The selectable items
 * are stored in the associated style field's DynamicSettings as one string joined with "##--##",
 * and DropDownItems converts that string to and from an array. DefaultValuesExpanded turns the
 * base class's expanded default value into the list of preselected items, one per line.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoMultiSelectDropDownList : AttributeStyleFieldTypeInfoBase
	{

		#region Constructors

		public AttributeStyleFieldTypeInfoMultiSelectDropDownList(AttributeStyleField associatedStyleField)
			: base(associatedStyleField, AttributeStyleFieldType.MultiSelectDropDownList)
		{
		}

		#endregion

		#region Additional Properties

		[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
		[LocalizableDescription("SR_DropDownItems_Description", typeof(Resources))]
		[LocalizableDisplayName("SR_DropDownItems_DisplayName", typeof(Resources))]
		public string[] DropDownItems
		{
			get
			{
				// An unset or empty setting yields a one-element array containing an empty string.
				// The setter below stores null or an empty array as an empty string.
				return
					ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DropDownItems"], string.Empty).Split(
						new[] { "##--##" }, StringSplitOptions.None);
			}
			set
			{
				AssociatedStyleField.DynamicSettings["DropDownItems"] =
					(value != null && value.Length > 0)
						? string.Join("##--##", value)
						: string.Empty;
			}
		}

		#endregion

		#region Overrides of AttributeStyleFieldTypeInfoBase

		/// <summary>
		/// Null or empty yields an empty array. Otherwise the value is split on Environment.NewLine
		/// with blank lines dropped, so "A\r\n\r\nB" on Windows gives ["A", "B"].
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] DefaultValuesExpanded
		{
			get
			{
				var valuesAsString = DefaultValueExpanded;
				if (string.IsNullOrEmpty(valuesAsString))
					return new string[0];
				else
					return valuesAsString.Split(new[] { Environment.NewLine },
					                            StringSplitOptions.RemoveEmptyEntries);
			}
		}


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Type NetType
		{
			get
			{
				return typeof (string);
			}
		}

		#endregion
	}
}
