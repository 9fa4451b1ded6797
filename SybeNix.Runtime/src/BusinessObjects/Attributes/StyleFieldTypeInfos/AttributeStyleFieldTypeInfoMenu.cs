/*
 * Describes a menu style field whose values are strings, with its settings held in the associated
 * style field's DynamicSettings. The menu entries are stored there as a single string, with each
 * entry separated by the marker "##--##". MenuItems converts between that string and an array.
 * MenuItemPairs then splits each entry into a pair of display text and value. Button width and
 * text are kept under their own keys in the same way as for other button-style fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos;
using Ralvenor.VoyagerLibrary.Common.Collections;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoMenu : AttributeStyleFieldTypeInfoBase
	{

		#region Constructors

		public AttributeStyleFieldTypeInfoMenu(AttributeStyleField associatedStyleField)
			: base(associatedStyleField, AttributeStyleFieldType.Menu)
		{
		}

		#endregion

		#region Additional Properties

		/// <summary>
		/// An unset or empty setting splits into an array holding one empty entry, not an empty
		/// array. Entries that contain "##--##" themselves cannot round-trip, because the same
		/// marker joins and splits them.
		/// </summary>
		[LocalizableDisplayName("SR_MenuItems_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_MenuItems_Description", typeof(Resources))]
		[LocalizableCategory("SR_Menu_Category", typeof(Resources))]
		public string[] MenuItems
		{
			get
			{
				return
					ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["MenuItems"], string.Empty).Split(
						new[] { "##--##" }, StringSplitOptions.None);
			}
			set
			{
				// Assigning null or an empty array stores an empty string, which reads back as the
				// single empty entry described above.
				AssociatedStyleField.DynamicSettings["MenuItems"] = 
					(value != null && value.Length > 0) 
					? 
					string.Join("##--##", value)
					: 
					string.Empty;
			}
		}

		#endregion

		#region Overrides of AttributeStyleFieldTypeInfoBase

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

		#endregion

		#region Additional Properties

		[DefaultValue(0)]
		[LocalizableCategory("SR_Menu_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_ButtonWidth_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_ButtonWidth_Description", typeof(Resources))]
		public int ButtonWidth
		{
			get { return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["ButtonWidth"]); }
			set { AssociatedStyleField.DynamicSettings["ButtonWidth"] = value; }
		}

		[LocalizableDisplayName("SR_ButtonText_DisplayName", typeof(Resources))]
		[DefaultValue("")]
		[LocalizableCategory("SR_Menu_Category", typeof(Resources))]
		[LocalizableDescription("SR_ButtonText_Description", typeof(Resources))]
		public string ButtonText
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ButtonText"]); }
			set { AssociatedStyleField.DynamicSettings["ButtonText"] = value; }
		}


		/// <summary>
		/// Built fresh from MenuItems on every read. For example, "Open := open.cmd" becomes
		/// ("Open", "open.cmd"), while "Save" becomes ("Save", "Save").
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MyTuple<string, string>[] MenuItemPairs
		{
			get
			{
				var result = new List<MyTuple<string, string>>();
				foreach (var menuItem in MenuItems)
				{
					// Empty pieces are dropped and only the first two pieces are used. So
					// "a:=b:=c" gives ("a", "b"), and ":=x" splits into a single piece, so the
					// whole trimmed entry ":=x" is used for both parts.
					var split = menuItem.Split(new[] { ":=" }, StringSplitOptions.RemoveEmptyEntries);
					if (split.Length <= 1)
						result.Add(new MyTuple<string, string>(menuItem.Trim(), menuItem.Trim()));
					else
						result.Add(new MyTuple<string, string>(split[0].Trim(), split[1].Trim()));
				}
				return result.ToArray();
			}
		}

		#endregion

	}
}
