using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.Helper.Sanitization;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;

/// <summary>
/// The promoted attributes of an element for the dynamic attribute editors, and the way an edited value is stored.
/// </summary>
public static class AttributeViewModelHelper
{
    /// <summary>
    /// One model per promoted field of the element's effective style, in the style's order. A field without an
    /// attribute on the element shows its expanded default value.
    /// </summary>
    public static List<AttributeViewModel> CreatePromotedAttributes(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, IAttributeAware attributeAware)
    {
        AttributeStyleFieldCollection fields = attributeAware.EffectiveDefaultAttributeStyleForThisElement?.PromotedFields;
        if (fields == null)
            return [];

        List<AttributeViewModel> result = [];
        foreach (AttributeStyleField field in fields)
        {
            var attribute = attributeAware.GetAttribute(field);
            var model = new AttributeViewModel
            {
                ID = field.ID,
                Key = field.Name,
                Value = attribute?.Value ?? field.FieldInfo.DefaultValueExpanded ?? string.Empty,
                TypeString = field.FieldType.DeclaredName(),
                IsRequired = field.FieldInfo.IsRequired
            };
            switch (field.FieldInfo)
            {
                case AttributeStyleFieldTypeInfoNumericIntegerUpDown numeric:
                    model.MinValue = numeric.MinValue;
                    model.MaxValue = numeric.MaxValue;
                    break;
                case AttributeStyleFieldTypeInfoDropDownList dropDown:
                    // The same expansion the stored value is checked against.
                    model.DropDownItems = dropDown.DropDownItems.Select(item => project.Settings.ExpandTinyPlaceholders(item) ?? string.Empty).ToArray();
                    model.TextEnterable = dropDown.TextEnterable;
                    break;
                case AttributeStyleFieldTypeInfoMultiSelectDropDownList multiSelect:
                    model.DropDownItems = multiSelect.DropDownItems;
                    break;
                case AttributeStyleFieldTypeInfoCheckBox checkBox:
                    model.LabelText = checkBox.LabelText;
                    break;
                case AttributeStyleFieldTypeInfoEditableHyperLink hyperLink:
                    model.LabelText = hyperLink.LabelText;
                    break;
                case AttributeStyleFieldTypeInfoTextBoxSingleLine textBox when textBox.HistoryOfDistinctValues && attribute != null:
                    model.TextSuggestions = textBox.GetHistoryItems(attribute);
                    break;
            }
            result.Add(model);
        }
        return result;
    }

    /// <summary>
    /// Editors send dates as yyyy-MM-dd, check boxes as true/false and multiple choices separated by semicolons;
    /// rich text is sanitized. Other values are stored as sent, null as empty.
    /// </summary>
    public static string PrepareEditableValueForStorage(AttributeStyleField field, string value)
    {
        value ??= string.Empty;
        switch (field.FieldType)
        {
            case AttributeStyleFieldType.DatePicker:
                return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                    ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    : string.Empty;
            case AttributeStyleFieldType.CheckBox:
                return (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase)) ? "true" : "false";
            case AttributeStyleFieldType.MultiSelectDropDownList:
                return string.Join(";", value.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            case AttributeStyleFieldType.SimpleHtmlWysiwygEditor:
                return value.SanitizeHtml(SanitizeAllows.Anchors | SanitizeAllows.Images);
            default:
                return value;
        }
    }

    /// <summary>An empty message when the value may be stored; a required field needs a non-blank value.</summary>
    public static string GetRequiredValueValidationMessage(AttributeStyleField field, string value) =>
        field.FieldInfo.IsRequired && string.IsNullOrWhiteSpace(value)
            ? $"{field.Name}: {WebUiRes.UiRequiredField_Manual}"
            : string.Empty;
}
