using System;
using System.ComponentModel;
using System.Net;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;

/// <summary>
/// Base class, encapsulates all relevant attributes and properties for defining an
/// attribute field style
/// </summary>
public abstract class AttributeStyleFieldTypeInfoBase
{
  /// <summary>
  /// CTOR
  /// </summary>
  /// <param name="associatedStyleField"></param>
  /// <param name="styleFieldType"></param>
  protected AttributeStyleFieldTypeInfoBase(AttributeStyleField associatedStyleField, AttributeStyleFieldType styleFieldType)
  {
    AssociatedStyleField = associatedStyleField;
    StyleFieldType = styleFieldType;
  }

  /// <summary>
  /// The associated field owning this field type info
  /// </summary>
  [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public AttributeStyleField AssociatedStyleField { get; }

  /// <summary>
  /// The desired style field type
  /// </summary>
  [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public AttributeStyleFieldType StyleFieldType { get; }

  /// <summary>
  /// The .net base type of the attribute
  /// </summary>
  [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public abstract Type NetType { get; }

  /// <summary>
  /// Null or empty value depending on net type
  /// </summary>
  [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object NullValue
  {
    get
    {
      object ret;

      // This must list every field type that CreateByFieldType handles. An unlisted type throws
      // here even though it can be created.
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
          ret = null;
          break;

        case AttributeStyleFieldType.NumericIntegerUpDown:
          // Value types get their default value, while text-like types get null.
          ret = 0;
          break;

        case AttributeStyleFieldType.DatePicker:
          ret = DateTime.MinValue;
          break;

        case AttributeStyleFieldType.CheckBox:
          ret = false;
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }

      return ret;
    }
  }

  /// <summary>
  /// If the field is a required one
  /// </summary>
  [LocalizableCategory("SR_Basic_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_IsRequired_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_IsRequired_Description", typeof(Resources))]
  [DefaultValue(false)]
  [TypeConverter(typeof(BooleanLocalizedConverter))]
  public bool IsRequired
  {
    get
    {
      var obj = AssociatedStyleField.DynamicSettings["IsRequired"];

      // A missing setting reads as false.
      return obj.ToBoolean();
    }
    // Stored as a bool, while the other flags are stored as "1"/"0". The getters depend on
    // ToBoolean accepting both forms.
    set => AssociatedStyleField.DynamicSettings["IsRequired"] = value;
  }

  /// <summary>
  /// If the field may occur multiple times
  /// </summary>
  [LocalizableCategory("SR_Basic_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_AllowMultipleInstances_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_AllowMultipleInstances_Description", typeof(Resources))]
  [DefaultValue(false)]
  [TypeConverter(typeof(BooleanLocalizedConverter))]
  public bool AllowMultipleInstances
  {
    get
    {
      var obj = AssociatedStyleField.DynamicSettings["AllowMultipleInstances"];

      return obj.ToBoolean();
    }
    set => AssociatedStyleField.DynamicSettings["AllowMultipleInstances"] = value ? "1" : "0";
  }

  /// <summary>
  /// If the field is promoted
  /// </summary>
  [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_IsPromoted_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_IsPromoted_Description", typeof(Resources))]
  [DefaultValue(false)]
  [TypeConverter(typeof(BooleanLocalizedConverter))]
  public bool IsPromoted
  {
    get
    {
      var obj = AssociatedStyleField.DynamicSettings["IsPromoted"];

      return obj.ToBoolean();
    }
    set => AssociatedStyleField.DynamicSettings["IsPromoted"] = value ? "1" : "0";
  }

  /// <summary>
  /// If the field is shown everywhere
  /// </summary>
  [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_ShowEverywhere_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_ShowEverywhere_Description", typeof(Resources))]
  [DefaultValue(true)]
  [TypeConverter(typeof(BooleanLocalizedConverter))]
  public bool ShowEverywhere
  {
    get
    {
      var obj = AssociatedStyleField.DynamicSettings["ShowEverywhere"];

      // Defaults to true when the setting is missing, which matches DefaultValue(true).
      return obj.ToBoolean(true);
    }
    set => AssociatedStyleField.DynamicSettings["ShowEverywhere"] = value ? "1" : "0";
  }

  /// <summary>
  /// If the field should also be part of list views
  /// </summary>
  [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_ShowInLists_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_ShowInLists_Description", typeof(Resources))]
  [DefaultValue(false)]
  [TypeConverter(typeof(BooleanLocalizedConverter))]
  public bool ShowInLists
  {
    get
    {
      // The setting key is "IsDisplayedInLists", not the property name. Keep this key so existing
      // stored settings still match.
      var obj = AssociatedStyleField.DynamicSettings["IsDisplayedInLists"];

      return obj.ToBoolean();
    }
    set => AssociatedStyleField.DynamicSettings["IsDisplayedInLists"] = value ? "1" : "0";
  }

  /// <summary>
  /// Flag if the promote text label should be visible
  /// </summary>
  [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_ShowPromotionTextLabel_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_ShowPromotionTextLabel_Description", typeof(Resources))]
  [DefaultValue(true)]
  [TypeConverter(typeof(BooleanLocalizedConverter))]
  public bool ShowPromotionTextLabel
  {
    get
    {
      var obj = AssociatedStyleField.DynamicSettings["ShowPromotionTextLabel"];

      return obj.ToBoolean(true);
    }
    set => AssociatedStyleField.DynamicSettings["ShowPromotionTextLabel"] = value ? "1" : "0";
  }

  /// <summary>
  /// Flag if the promote text label should take space in the table or not. This setting
  /// only applies if ShowPromotionTextLabel is true, as otherwise the space will never
  /// be there...
  /// </summary>
  [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_UsePromotionTextLabel_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_UsePromotionTextLabel_Description", typeof(Resources))]
  [DefaultValue(true)]
  [TypeConverter(typeof(BooleanLocalizedConverter))]
  public bool UsePromotionTextLabelSpace
  {
    get
    {
      var obj = AssociatedStyleField.DynamicSettings["UsePromotionTextLabelSpace"];

      return obj.ToBoolean(true);
    }
    set => AssociatedStyleField.DynamicSettings["UsePromotionTextLabelSpace"] = value ? "1" : "0";
  }

  /// <summary>
  /// The label text that should be displayed in front of the attribute field
  /// </summary>
  [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_PromotionTextLabel_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_PromotionTextLabel_Description", typeof(Resources))]
  [DefaultValue("")]
  public string PromotionTextLabel
  {
    get
    {
      var obj = AssociatedStyleField.DynamicSettings["PromotionTextLabel"];

      return ConvertHelper.ToString(obj);
    }
    set => AssociatedStyleField.DynamicSettings["PromotionTextLabel"] = value;
  }

  /// <summary>
  /// The default value for the attribute
  /// </summary>
  [LocalizableCategory("SR_Basic_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_DefaultValue_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_DefaultValue_Description", typeof(Resources))]
  [DefaultValue("")]
  public string DefaultValue
  {
    get => ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DefaultValue"]);
    set => AssociatedStyleField.DynamicSettings["DefaultValue"] = value;
  }

  /// <summary>
  /// The default value for the attribute with expanded tiny-placeholders
  /// </summary>
  [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string DefaultValueExpanded
  {
    get
    {
      var ret = DefaultValue;

      if (!string.IsNullOrEmpty(ret))
      {
        // Host placeholders are expanded first, then tiny placeholders. An empty default skips
        // both steps, and the host must implement IPlaceholdersExpander or this cast throws.
        ret = AssociatedStyleField.Project.Settings.ExpandTinyPlaceholders(((IPlaceholdersExpander)AssociatedStyleField.Project.Context.Host).ExpandPlaceHolders(ret), null);
      }

      return ret;
    }
  }

  /// <summary>
  /// If no promote text label is set, the style name is returned. In the end, the text will always end with one colon past the left
  /// over text.
  /// </summary>
  [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string PromotionTextLabelIntelli
  {
    get
    {
      var labelText = PromotionTextLabel;

      // Falls back to the field name when no label is set. For example, "Priority ::" becomes
      // "Priority:". An empty name stays empty, with no colon added.
      return CheckAddColon(string.IsNullOrEmpty(labelText) ? AssociatedStyleField.Name : labelText);
    }
  }

  /// <summary>
  /// The default width for this field in the data grids in pixel
  /// </summary>
  [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
  [LocalizableDisplayName("SR_DefaultWidthInGrids_DisplayName", typeof(Resources))]
  [LocalizableDescription("SR_DefaultWidthInGrids_Description", typeof(Resources))]
  [DefaultValue(75)]
  public int DefaultWidthInGrids
  {
    // A missing or unreadable value gives 75 pixels.
    get => AssociatedStyleField.DynamicSettings["DefaultWidthInGrids"].ToInt32(75);
    set => AssociatedStyleField.DynamicSettings["DefaultWidthInGrids"] = value;
  }

  /// <summary>
  /// Height for multi-line attributes in lines
  /// </summary>
  [Browsable(false), LocalizableCategory("SR_Promotion_Category", typeof(Resources)), LocalizableDisplayName("SR_HeightInLines_DisplayName", typeof(Resources)),
   LocalizableDescription("SR_HeightInLines_Description", typeof(Resources)), DefaultValue(1)]
  public virtual int HeightInLines
  {
    get => AssociatedStyleField.DynamicSettings["HeightInLines"].ToInt32(1);
    set => AssociatedStyleField.DynamicSettings["HeightInLines"] = value;
  }

  #region Public Methods
  /// <summary>
  /// Makes sure the label text ends with exactly one colon
  /// </summary>
  /// <param name="labelText"></param>
  /// <returns></returns>
  public static string CheckAddColon(string labelText)
  {
    // Trims first so that a colon followed by spaces is also caught. For example, " Status: : "
    // becomes "Status: :" after trimming, then "Status: " after the colons are removed, then
    // "Status: :" once a colon is added back. Only colons at the very end are removed.
    return string.IsNullOrEmpty(labelText) ? labelText : labelText.Trim().TrimEnd(':') + ":";
  }

  /// <summary>
  /// Makes sure the label text ends without any colon
  /// </summary>
  /// <param name="labelText"></param>
  /// <returns></returns>
  public static string CheckRemoveColon(string labelText)
  {
    return string.IsNullOrEmpty(labelText) ? labelText : labelText.Trim().TrimEnd(':');
  }

  public static AttributeStyleFieldTypeInfoBase CreateByFieldType(AttributeStyleField attributeStyleField)
  {
    AttributeStyleFieldTypeInfoBase ret;

    // Each enum value needs a case here and in NullValue. A value without one throws, and for
    // FieldInfo that happens on first use.
    switch (attributeStyleField.FieldType)
    {
      case AttributeStyleFieldType.TextBoxSingleLine:
      case AttributeStyleFieldType.String:
        ret = new AttributeStyleFieldTypeInfoTextBoxSingleLine(attributeStyleField);
        break;

      case AttributeStyleFieldType.NumericIntegerUpDown:
        ret = new AttributeStyleFieldTypeInfoNumericIntegerUpDown(attributeStyleField);
        break;

      case AttributeStyleFieldType.TextBoxMultiLine:
      case AttributeStyleFieldType.Markup:
        ret = new AttributeStyleFieldTypeInfoTextBoxMultiLine(attributeStyleField);
        break;

      case AttributeStyleFieldType.DatePicker:
        ret = new AttributeStyleFieldTypeInfoDatePicker(attributeStyleField);
        break;

      case AttributeStyleFieldType.CheckBox:
        ret = new AttributeStyleFieldTypeInfoCheckBox(attributeStyleField);
        break;

      case AttributeStyleFieldType.DropDownList:
        ret = new AttributeStyleFieldTypeInfoDropDownList(attributeStyleField);
        break;

      case AttributeStyleFieldType.MultiSelectDropDownList:
        ret = new AttributeStyleFieldTypeInfoMultiSelectDropDownList(attributeStyleField);
        break;

      case AttributeStyleFieldType.HyperLink:
        ret = new AttributeStyleFieldTypeInfoHyperLink(attributeStyleField);
        break;

      case AttributeStyleFieldType.EditableHyperLink:
        ret = new AttributeStyleFieldTypeInfoEditableHyperLink(attributeStyleField);
        break;

      case AttributeStyleFieldType.Menu:
        ret = new AttributeStyleFieldTypeInfoMenu(attributeStyleField);
        break;

      case AttributeStyleFieldType.Button:
        ret = new AttributeStyleFieldTypeInfoButton(attributeStyleField);
        break;

      case AttributeStyleFieldType.TextBoxSingleLinePassword:
        ret = new AttributeStyleFieldTypeInfoTextBoxSingleLinePassword(attributeStyleField);
        break;

      case AttributeStyleFieldType.SimpleHtmlWysiwygEditor:
        ret = new AttributeStyleFieldTypeInfoSimpleHtmlWysiwygEditor(attributeStyleField);
        break;

      case AttributeStyleFieldType.ReadOnlyTextBoxSingleLineSqlSource:
        ret = new AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource(attributeStyleField);
        break;        

      default:
        throw new ArgumentOutOfRangeException();
    }

    return ret;
  }

  /// <summary>
  /// Flags if the value can be html encoded by the FormatValue function.
  /// </summary>
  [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public virtual bool CanHtmlEncodeValue => true;

  /// <summary>
  /// Formats the given value for display in attribute editor controls or reports
  /// </summary>
  /// <param name="value">The value to format</param>
  /// <param name="contextObject">Optional: Within which context the value is to be used.</param>
  /// <param name="htmlEncodeIfApplicable">Optional: if true, then the value is html encoded (Html.Encode) -- if applicable. Note that some attribute style field types must not be html encoded...</param>
  /// <returns></returns>
  public virtual string FormatValue(string value, DBObjectBase contextObject, bool htmlEncodeIfApplicable)
  {
    // Null or empty values are returned unchanged. Subclasses that set CanHtmlEncodeValue to false
    // never get encoded, even when the caller asks for it.
    if (!string.IsNullOrEmpty(value) && htmlEncodeIfApplicable && CanHtmlEncodeValue)
    {
      return WebUtility.HtmlEncode(value);
    }

    return value;
  }
  #endregion
}
