/*
 * Wraps a style field's string-keyed DynamicSettings bag in typed properties that a property grid
 * can show with localized category, name and description. CreateByFieldType picks the concrete
 * info class from the field's FieldType, and each subclass adds its own settings and may override
 * NetType, FormatValue or HeightInLines. Every setting is read through ConvertHelper, often with a
 * fallback that matches its DefaultValue attribute, and written back under the same key. The info
 * object holds only the field reference and the type, so any number of info objects over one field
 * share the same stored values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos 
{
	/// <summary>
	/// Base of the per-type settings views; subclasses pass their own AttributeStyleFieldType to
	/// the constructor and supply NetType.
	/// </summary>
	public abstract class AttributeStyleFieldTypeInfoBase 
		{
		/// <summary>
		/// All settings live in this field's DynamicSettings; the info object keeps no copy of its
		/// own.
		/// </summary>
		private readonly AttributeStyleField _associatedStyleField;
		/// <summary>
		/// Fixed at construction by the subclass and used by NullValue to choose the empty value.
		/// </summary>
		private readonly AttributeStyleFieldType _styleFieldType;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public abstract Type NetType
			{
			get;
			}

		/// <summary>
		/// No null check here; with a null field every settings property and
		/// PromotionTextLabelIntelli throw NullReferenceException on first access.
		/// </summary>
		protected AttributeStyleFieldTypeInfoBase(AttributeStyleField associatedStyleField,
			AttributeStyleFieldType styleFieldType)
			{
			_associatedStyleField = associatedStyleField;
			_styleFieldType = styleFieldType;
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public AttributeStyleField AssociatedStyleField
			{
			get { return _associatedStyleField; }
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AttributeStyleFieldType StyleFieldType
			{
			get { return _styleFieldType; }
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object NullValue
			{
			get
				{
				// Gives the empty value for the field's kind: null for the text-like and list-like
				// kinds, boxed 0 for the integer kind, default(DateTime) for dates and false for
				// check boxes. default(DateTime) equals DateTime.MinValue, which the date picker's
				// FormatValue turns into an empty string. When a new AttributeStyleFieldType is
				// added, this switch and the one in CreateByFieldType must both get a case.
				switch (StyleFieldType)
					{
						case AttributeStyleFieldType.TextBoxSingleLine:
						case AttributeStyleFieldType.TextBoxMultiLine:
						case AttributeStyleFieldType.DropDownList:
						case AttributeStyleFieldType.HyperLink:
						case AttributeStyleFieldType.Menu:
						case AttributeStyleFieldType.Button:
						case AttributeStyleFieldType.TextBoxSingleLinePassword:
						case AttributeStyleFieldType.SimpleHtmlWysiwygEditor:
						case AttributeStyleFieldType.EditableHyperLink:
						case AttributeStyleFieldType.MultiSelectDropDownList:
						case AttributeStyleFieldType.ReadOnlyTextBoxSingleLineSqlSource:
							return null;
						case AttributeStyleFieldType.NumericIntegerUpDown:
							return 0;
						case AttributeStyleFieldType.DatePicker:
							return (DateTime)default(DateTime);
						case AttributeStyleFieldType.CheckBox:
							return false;
						default:
							// Any enum value without a case lands here, including an unnamed
							// number cast to the enum.
							throw new ArgumentOutOfRangeException();
					}
				}
			}

		#region Main Category/Common Settings



		[LocalizableCategory("SR_Basic_Category", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDisplayName("SR_IsRequired_DisplayName",
			typeof (Resources))]
		[LocalizableDescription("SR_IsRequired_Description", typeof (Resources))]
		[DefaultValue(false)]
		public bool IsRequired
			{
			// No fallback is passed, so a missing key reads as false, matching
			// DefaultValue(false).
			get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["IsRequired"]); }
			set
				{
				// Stores the bool itself, while the sibling flags store "1" or "0", so the raw
				// settings hold both forms for booleans.
				AssociatedStyleField.DynamicSettings["IsRequired"] = value;
				}
			}

		[LocalizableCategory("SR_Basic_Category", typeof (Resources))]
		[LocalizableDescription("SR_AllowMultipleInstances_Description", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDisplayName("SR_AllowMultipleInstances_DisplayName",
			typeof (Resources))]
		[DefaultValue(false)]
		public bool AllowMultipleInstances
			{
			get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["AllowMultipleInstances"]); }
			// Stored as "1" or "0"; the getter reads it back through ConvertHelper.ToBoolean.
			set { AssociatedStyleField.DynamicSettings["AllowMultipleInstances"] = value ? "1" : "0"; }
			}



		#endregion
		#region Promotion category

		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDisplayName("SR_IsPromoted_DisplayName",
			typeof (Resources))]
		[LocalizableDescription("SR_IsPromoted_Description", typeof (Resources))]
		[DefaultValue(false)]
		public bool IsPromoted
			{
			get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["IsPromoted"]); }
			set
				{
				AssociatedStyleField.DynamicSettings["IsPromoted"] = value ? "1" : "0";
				}
			}

		[LocalizableDescription("SR_ShowEverywhere_Description", typeof (Resources))]
		[LocalizableDisplayName("SR_ShowEverywhere_DisplayName",
			typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[DefaultValue(true)]
		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		public bool ShowEverywhere
			{
			// The fallback true keeps a field with no stored key visible everywhere, in line with
			// DefaultValue(true).
			get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["ShowEverywhere"], true); }
			set { AssociatedStyleField.DynamicSettings["ShowEverywhere"] = value ? "1" : "0"; }
			}

		[LocalizableDisplayName("SR_ShowInLists_DisplayName", typeof (Resources))]
		[DefaultValue(false)]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDescription("SR_ShowInLists_Description", typeof (Resources))]
		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		public bool ShowInLists
			{
			// The stored key is "IsDisplayedInLists", not the property name; changing either key
			// string would make existing stored values unreadable.
			get { return ConvertHelper.ToBoolean(this.AssociatedStyleField.DynamicSettings["IsDisplayedInLists"]); }
			set
				{
				this.AssociatedStyleField.DynamicSettings["IsDisplayedInLists"] = value ? "1" : "0";
				}
			}


		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		[LocalizableDescription("SR_ShowPromotionTextLabel_Description", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDisplayName("SR_ShowPromotionTextLabel_DisplayName",
			typeof (Resources))]
		[DefaultValue(true)]
		public bool ShowPromotionTextLabel
			{
			// Fallback true, so a missing key shows the label, as DefaultValue(true) declares.
			get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["ShowPromotionTextLabel"], true); }
			set { AssociatedStyleField.DynamicSettings["ShowPromotionTextLabel"] = value ? "1" : "0"; }
			}

		[LocalizableDescription("SR_UsePromotionTextLabel_Description", typeof (Resources))]
		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		[DefaultValue(true)]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDisplayName("SR_UsePromotionTextLabel_DisplayName",
			typeof (Resources))]
		public bool UsePromotionTextLabelSpace
			{
			get
				{
				// Fallback true, matching DefaultValue(true) on this property.
				return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["UsePromotionTextLabelSpace"], true);
				}
			set { AssociatedStyleField.DynamicSettings["UsePromotionTextLabelSpace"] = value ? "1" : "0"; }
			}



		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		[LocalizableDisplayName("SR_PromotionTextLabel_DisplayName",
			typeof (Resources))]
		[LocalizableDescription("SR_PromotionTextLabel_Description", typeof (Resources))]
		[DefaultValue("")]
		public string PromotionTextLabel
			{
			// Stored as given; PromotionTextLabelIntelli is the place that adds the colon and the
			// fallback to the field name.
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["PromotionTextLabel"]); }
			set { AssociatedStyleField.DynamicSettings["PromotionTextLabel"] = value; }
			}




		#endregion
		#region Advanced category

		/// <summary>
		/// Kept as raw text with a multi-line editor; placeholders in it are only expanded when
		/// read through DefaultValueExpanded.
		/// </summary>
		[DefaultValue("")]
		[LocalizableDisplayName("SR_DefaultValue_DisplayName", typeof (Resources))]
		[Editor(typeof (MultilineStringEditor), typeof (UITypeEditor))]
		[LocalizableCategory("SR_Basic_Category", typeof (Resources))]
		[LocalizableDescription("SR_DefaultValue_Description", typeof (Resources))]
		public string DefaultValue
			{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DefaultValue"]); }
			set { AssociatedStyleField.DynamicSettings["DefaultValue"] = value; }
			}


		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DefaultValueExpanded
			{
			get
				{
				string s = this.DefaultValue;
				// Null and empty text are returned unchanged without touching Host.Current; only
				// non-empty text goes through ExpandPlaceHolders.
				if (!string.IsNullOrEmpty(s))

					{
					return Host.Current.ExpandPlaceHolders(s);
					}
				return s;
				}
			}



		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PromotionTextLabelIntelli
			{
			get
				{
				// An empty or missing label falls back to the field's Name, and both paths end in
				// CheckAddColon, so the result ends with exactly one colon. For example, an empty
				// label on a field named "Price " gives "Price:".
				string s = PromotionTextLabel;
				if (string.IsNullOrEmpty(s))
					{
					return CheckAddColon(_associatedStyleField.Name);
					}
				return CheckAddColon(s);
				}
			}

		[DefaultValue(75)]
		[LocalizableDescription("SR_DefaultWidthInGrids_Description", typeof (Resources))]
		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		[LocalizableDisplayName("SR_DefaultWidthInGrids_DisplayName",
			typeof (Resources))]
		public int DefaultWidthInGrids
			{
			get
				{
				// A missing or unconvertible entry reads as 75, the same as DefaultValue(75).
				return ConvertHelper.ToInt32(this.AssociatedStyleField.DynamicSettings["DefaultWidthInGrids"], 75);
				}
			set
				{
				this.AssociatedStyleField.DynamicSettings["DefaultWidthInGrids"] = value;
				}
			}


		[LocalizableCategory("SR_Promotion_Category", typeof (Resources))]
		[LocalizableDescription("SR_HeightInLines_Description", typeof (Resources))]
		[Browsable(false)]
		[DefaultValue(1)]
		[LocalizableDisplayName("SR_HeightInLines_DisplayName",
			typeof (Resources))]
		public virtual int HeightInLines
			{
			get
				{
					return ConvertHelper.ToInt32(this.AssociatedStyleField.DynamicSettings["HeightInLines"], 1);
				}
			set {
				this.AssociatedStyleField.DynamicSettings["HeightInLines"] = value;
				}
			}
		#endregion

		/// <summary>
		/// Null and empty input are returned as they are. Otherwise outer whitespace is trimmed,
		/// every trailing colon is stripped and one colon is appended. For example, "  Amount:: "
		/// becomes "Amount::", then "Amount", then "Amount:". Whitespace-only input such as " "
		/// trims to "" and returns ":".
		/// </summary>
		public static string CheckAddColon(string labelText)
			{
			if (string.IsNullOrEmpty(labelText))
				{
				return labelText;
				}
			// TrimEnd(':') removes only colons, so "Total: :" keeps its inner space and comes back
			// as "Total: :".
			return labelText.Trim().TrimEnd(':') + ":";
			}

		/// <summary>
		/// Mirrors CheckAddColon without the append. For example, " Name:: " gives "Name", and " "
		/// gives an empty string.
		/// </summary>
		public static string CheckRemoveColon(string labelText)
			{
			if (string.IsNullOrEmpty(labelText))
				{
				return labelText;
				}
			return labelText.Trim().TrimEnd(':');
			}


		/// <summary>
		/// Maps the field's FieldType to its info class. A null field throws NullReferenceException
		/// when FieldType is read, and an unmapped type throws ArgumentOutOfRangeException. The
		/// returned object wraps the given field, it is not a detached copy.
		/// </summary>
		public static AttributeStyleFieldTypeInfoBase CreateByFieldType(AttributeStyleField attributeStyleField)
			{
			switch (attributeStyleField.FieldType)
				{
				case AttributeStyleFieldType.TextBoxSingleLine:
					return new AttributeStyleFieldTypeInfoTextBoxSingleLine(attributeStyleField);
				case AttributeStyleFieldType.NumericIntegerUpDown:
					return new AttributeStyleFieldTypeInfoNumericIntegerUpDown(attributeStyleField);
				case AttributeStyleFieldType.TextBoxMultiLine:
					return new AttributeStyleFieldTypeInfoTextBoxMultiLine(attributeStyleField);
				case AttributeStyleFieldType.DatePicker:
					return new AttributeStyleFieldTypeInfoDatePicker(attributeStyleField);
				case AttributeStyleFieldType.CheckBox:
					return new AttributeStyleFieldTypeInfoCheckBox(attributeStyleField);
				case AttributeStyleFieldType.DropDownList:
					return new AttributeStyleFieldTypeInfoDropDownList(attributeStyleField);
				case AttributeStyleFieldType.MultiSelectDropDownList:
					return new AttributeStyleFieldTypeInfoMultiSelectDropDownList(attributeStyleField);
				case AttributeStyleFieldType.HyperLink:
					return new AttributeStyleFieldTypeInfoHyperLink(attributeStyleField);
				case AttributeStyleFieldType.EditableHyperLink:
					return new AttributeStyleFieldTypeInfoEditableHyperLink(attributeStyleField);
				case AttributeStyleFieldType.Menu:
					return new AttributeStyleFieldTypeInfoMenu(attributeStyleField);
				case AttributeStyleFieldType.Button:
					return new AttributeStyleFieldTypeInfoButton(attributeStyleField);
				case AttributeStyleFieldType.TextBoxSingleLinePassword:
					return new AttributeStyleFieldTypeInfoTextBoxSingleLinePassword(attributeStyleField);
				case AttributeStyleFieldType.SimpleHtmlWysiwygEditor:
					return new AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor(attributeStyleField);
				case AttributeStyleFieldType.ReadOnlyTextBoxSingleLineSqlSource:
					return new AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource(attributeStyleField);
				default:
					throw new ArgumentOutOfRangeException();
				}
			}

		/// <summary>
		/// The default leaves the stored text as it is for display; subclasses override it where
		/// the stored form differs from what users should see.
		/// </summary>
		public virtual string FormatValue(string value)
			{
			return value;
			}
		}

	/// <summary>
	/// Check-box field whose stored value is shown as localized true or false text, with an
	/// optional label of its own.
	/// </summary>
	public class AttributeStyleFieldTypeInfoCheckBox : AttributeStyleFieldTypeInfoBase 
		{
		public AttributeStyleFieldTypeInfoCheckBox(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.CheckBox)
			{
			}

		#region Main Category
		[LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
		[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
		[LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
		[DefaultValue("")]
		public string LabelText
			{
			// Per-field label text, stored as given under "LabelText".
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]); }
			set { AssociatedStyleField.DynamicSettings["LabelText"] = value; }
			}
		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Type NetType
			{
			get { return typeof (bool); }
			}

		public override string FormatValue(string value)
			{
			// Whatever ConvertHelper does not read as true, including null or empty input, is
			// shown as the localized false text.
			if (!ConvertHelper.ToBoolean(value))
				{
				return Resources.SR_BooleanLocalizedConverter_False;
				}
			return Resources.SR_BooleanLocalizedConverter_True;
			}
		}

	public class AttributeStyleFieldTypeInfoDatePicker : AttributeStyleFieldTypeInfoBase 
		{
		public AttributeStyleFieldTypeInfoDatePicker(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.DatePicker)
			{
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Type NetType
			{
			get { return typeof (DateTime); }
			}

		/// <summary>
		/// Values ConvertHelper turns into DateTime.MinValue or DateTime.MaxValue show as empty.
		/// Any other value is formatted with "g", the current culture's short date plus short time
		/// pattern.
		/// </summary>
		public override string FormatValue(string value)
			{
			DateTime d = ConvertHelper.ToDateTime(value);
			// The <= and >= comparisons against the extremes work as equality tests, since no
			// DateTime lies outside them. They cover the NullValue for dates, which is MinValue.
			if (d <= DateTime.MinValue || d >= DateTime.MaxValue)
				{
				return string.Empty;
				}
			return d.ToString("g");
			}
		}

	/// <summary>
	/// Drop-down field whose list of choices is kept in a single string entry.
	/// </summary>
	public class AttributeStyleFieldTypeInfoDropDownList : AttributeStyleFieldTypeInfoBase 
		{
		public AttributeStyleFieldTypeInfoDropDownList(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.DropDownList)
			{
			}

		#region Main category
		[LocalizableDescription("SR_DropDownItems_Description", typeof (Resources))]
		[LocalizableCategory("SR_Miscellaneous_Category", typeof (Resources))]
		[LocalizableDisplayName("SR_DropDownItems_DisplayName",
			typeof (Resources))]
		public string[] DropDownItems
			{
			// The items are stored as one string joined with "##--##". For example,
			// "Red##--##Blue" reads as ["Red","Blue"]. A missing or empty entry splits into a
			// one-element array holding "", not an empty array. Each read builds a new array, so
			// editing elements of the result changes nothing stored; assign a whole array to save.
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DropDownItems"], string.Empty).Split(new string[] {"##--##"}, StringSplitOptions.None); }
			set
				{
				string strValue;
				// A null or empty array is stored as an empty string, so reading it back gives
				// [""]. An item that itself contains "##--##" comes back as two items.
				if (value == null || value.Length <= 0)
					{
					strValue = string.Empty;
					}
				else
					{
					strValue = string.Join("##--##", value);
					}
				AssociatedStyleField.DynamicSettings["DropDownItems"] = strValue;
				}
			}
		#endregion

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Type NetType
			{
			get { return typeof (string); }
			}
		}

	/// <summary>
	/// Hyperlink field with a display label and a target address, both stored as plain text.
	/// </summary>
	public class AttributeStyleFieldTypeInfoHyperLink : AttributeStyleFieldTypeInfoBase 
		{
		public AttributeStyleFieldTypeInfoHyperLink(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.HyperLink)
			{
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Type NetType
			{
			get { return typeof (string); }
			}

		#region Main category
		[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
		[DefaultValue("")]
		public string LabelText
			{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]); }
			set { AssociatedStyleField.DynamicSettings["LabelText"] = value; }
			}

		[LocalizableCategory("SR_Miscellaneous_Category", typeof (Resources))]
		[LocalizableDisplayName("SR_Url_DisplayName", typeof (Resources))]
		[LocalizableDescription("SR_Url_Description", typeof (Resources))]
		[DefaultValue("")]
		public string Url
			{
			// Stored as given under "Url"; nothing here checks its form.
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["Url"]); }
			set { AssociatedStyleField.DynamicSettings["Url"] = value; }
			}
		#endregion
		}

	/// <summary>
	/// Multi-line text field; it differs from the base only by showing HeightInLines in the grid.
	/// </summary>
	public class AttributeStyleFieldTypeInfoTextBoxMultiLine : AttributeStyleFieldTypeInfoBase 
		{
		public AttributeStyleFieldTypeInfoTextBoxMultiLine(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.TextBoxMultiLine)
			{
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Type NetType
			{
			get { return typeof (string); }
			}

		/// <summary>
		/// Overrides only to turn Browsable back on; reading and writing still go through the base
		/// "HeightInLines" key with its fallback of 1.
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

	/// <summary>
	/// Integer up-down field with stored lower and upper limits.
	/// </summary>
	public class AttributeStyleFieldTypeInfoNumericIntegerUpDown : AttributeStyleFieldTypeInfoBase 
		{
		public AttributeStyleFieldTypeInfoNumericIntegerUpDown(AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.NumericIntegerUpDown)
			{
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Type NetType
			{
			get { return typeof (int); }
			}

		#region Main category
		[LocalizableCategory("SR_Miscellaneous_Category", typeof (Resources))]
		[LocalizableDisplayName("SR_MinValue_DisplayName", typeof (Resources))]
		[LocalizableDescription("SR_MinValue_Description", typeof (Resources))]
		[DefaultValue(0)]
		public int MinValue
			{
			// A missing entry reads as 0, matching DefaultValue(0).
			get { return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["MinValue"], 0); }
			set { AssociatedStyleField.DynamicSettings["MinValue"] = value; }
			}

		[LocalizableCategory("SR_Miscellaneous_Category", typeof (Resources))]
		[LocalizableDescription("SR_MaxValue_Description", typeof (Resources))]
		[DefaultValue(100)]
		[LocalizableDisplayName("SR_MaxValue_DisplayName", typeof (Resources))]
		public int MaxValue
			{
			// A missing entry reads as 100, matching DefaultValue(100). The two limits are stored
			// independently, so MinValue and MaxValue are not compared against each other here.
			get { return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["MaxValue"], 100); }
			set { AssociatedStyleField.DynamicSettings["MaxValue"] = value; }
			}
		#endregion
		}

}
