/*
 * Describes a menu field: its items are kept as one "##--##"-joined string in DynamicSettings, and
 * MenuItemPairs turns each item into a key/value pair. The menu's button text and width use the
 * same keys, "ButtonText" and "ButtonWidth", as the button field kind. Every read re-splits the
 * stored string, so MenuItemPairs does all its parsing again on each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoMenu : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoMenu(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.Menu) {
	}

	[LocalizableCategory("SR_Menu_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_MenuItems_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_MenuItems_Description", typeof(Resources))]
	public string[] MenuItems {
		get {
			string value = ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["MenuItems"], string.Empty);
			// With nothing stored, the split gives one empty item, which MenuItemPairs turns into
			// an empty pair.
			return value.Split(new string[] { "##--##" }, StringSplitOptions.None);
		}
		set {
			string result = (value == null || value.Length <= 0) ? string.Empty : string.Join("##--##", value);
			AssociatedStyleField.DynamicSettings["MenuItems"] = result;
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

	[LocalizableCategory("SR_Menu_Category", typeof(Resources))]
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

	[LocalizableCategory("SR_Menu_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_ButtonText_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_ButtonText_Description", typeof(Resources))]
	[DefaultValue("")]
	public string ButtonText {
		get {
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ButtonText"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["ButtonText"] = value;
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public RuntimeBase.Code.Collections.MyTuple<string, string>[] MenuItemPairs {
		get {
			List<RuntimeBase.Code.Collections.MyTuple<string, string>> result = new List<RuntimeBase.Code.Collections.MyTuple<string, string>>();
			foreach (string s in MenuItems) {
				// Example: "save := Save file" gives ("save", "Save file"); "a:=b:=c" keeps only
				// ("a", "b"). Because of RemoveEmptyEntries, ":=x" splits to one part, so the
				// whole trimmed item ":=x" becomes both key and value.
				string[] keyValue = s.Split(new string[] { ":=" }, StringSplitOptions.RemoveEmptyEntries);
				// An item with no ":=" uses its trimmed text as both key and value.
				if (keyValue.Length <= 1) {
					result.Add(new RuntimeBase.Code.Collections.MyTuple<string, string>(s.Trim(), s.Trim()));
				}
				else {
					result.Add(new RuntimeBase.Code.Collections.MyTuple<string, string>(keyValue[0].Trim(), keyValue[1].Trim()));
				}
			}
			return result.ToArray();
		}
	}
}
}
