/*
 * Builds the object attribute list and the "add attribute" style field choices for an object's
 * edit view. Attribute rows come from the object's cumulated effective attributes, so they include
 * both directly set and inherited values. Each row is marked as direct when its owning object ID
 * and type match the edited object. Style fields come from the object's effective default
 * attribute style. Promoted fields are filtered out, and so are single-instance fields that
 * already have an attribute.
 */
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;

/// <summary>
/// Builds the object attributes and style field view models for the object edit views.
/// </summary>
public static class PerformedTestsObjectAttributesViewModelHelper
{
    /// <summary>
    /// Both the attribute feature and its tabs must be enabled in the project settings for the
    /// section to appear.
    /// </summary>
    public static bool HasObjectAttributesSection(Runtime.Code.BusinessLogic.Projects.Project project)
    {
        return project.Settings.SettingsAttributeStyles.AttributesEnabled &&
               project.Settings.SettingsAttributeStyles.AttributeTabsEnabled;
    }

    public static List<PerformedTestsObjectAttributeViewModel> CreateObjectAttributeModels(IAttributeAware attributeAware)
    {
        // Sorted by category, then name, both without regard to case in the current culture; ID is
        // the final tie-breaker so rows with equal names keep a stable order.
        return attributeAware.CumulatedEffectiveAttributes
            .Cast<Runtime.Code.BusinessLogic.Attributes.Attribute>()
            .OrderBy(attribute => attribute.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(attribute => attribute.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(attribute => attribute.ID)
            .Select(attribute => ToObjectAttributeModel(attributeAware, attribute))
            .ToList();
    }

    public static List<PerformedTestsObjectAttributeStyleFieldViewModel> CreateObjectAttributeStyleFieldModels(IAttributeAware attributeAware)
    {
        // A missing default style, a style without fields, or an empty field list all yield an
        // empty list.
        var styleFields = attributeAware.EffectiveDefaultAttributeStyleForThisElement?.Fields;
        if (styleFields is not { Count: > 0 })
        {
            return new List<PerformedTestsObjectAttributeStyleFieldViewModel>();
        }

        return styleFields
            .Cast<AttributeStyleField>()
            .Where(field => IsObjectAttributeStyleFieldAvailable(attributeAware, field))
            .Select(field => new PerformedTestsObjectAttributeStyleFieldViewModel
            {
                Id = field.ID,
                Caption = CreateObjectAttributeStyleFieldCaption(field),
                Name = CreateObjectAttributeName(field),
                DefaultValue = field.FieldInfo.DefaultValueExpanded ?? string.Empty,
                AllowMultipleInstances = field.FieldInfo.AllowMultipleInstances
            })
            .ToList();
    }

    /// <summary>
    /// Decides whether a field can still be offered for a new attribute.
    /// </summary>
    public static bool IsObjectAttributeStyleFieldAvailable(IAttributeAware attributeAware, AttributeStyleField field)
    {
        if (field.FieldInfo.IsPromoted)
        {
            return false;
        }

        // Multi-instance fields stay available however many attributes already use them.
        if (field.FieldInfo.AllowMultipleInstances)
        {
            return true;
        }

        // Inherited attributes count too, so a single-instance field set on a parent is not
        // offered again here.
        return !attributeAware.CumulatedEffectiveAttributes.Cast<Runtime.Code.BusinessLogic.Attributes.Attribute>()
            .Any(attribute => attribute.AttributeStyleFieldID == field.ID);
    }

    public static bool IsDirectObjectAttribute(
        IAttributeAware attributeAware,
        Runtime.Code.BusinessLogic.Attributes.Attribute attribute)
    {
        // Both the object ID and the ordinal object type must match, since equal IDs on different
        // object types are different owners.
        return attribute is not null &&
               attribute.ObjectID == attributeAware.ID &&
               string.Equals(attribute.ObjectType, attributeAware.Type, StringComparison.Ordinal);
    }

    private static PerformedTestsObjectAttributeViewModel ToObjectAttributeModel(
        IAttributeAware attributeAware,
        Runtime.Code.BusinessLogic.Attributes.Attribute attribute)
    {
        // This flag picks between the direct and inherited source captions shown for the row.
        var isDirect = IsDirectObjectAttribute(attributeAware, attribute);

        return new PerformedTestsObjectAttributeViewModel
        {
            ProvenanceDescription = AttributeProvenanceViewHelper.Describe(attributeAware, attribute, null),
            ClientKey = attribute.ID,
            Id = attribute.ID,
            AttributeStyleFieldId = (int)attribute.AttributeStyleFieldID,
            CategoryName = attribute.UICategoryName,
            Name = attribute.Name ?? string.Empty,
            Value = attribute.Value ?? string.Empty,
            ValueFormatted = attribute.ValueFormatted,
            Entail = attribute.Entail,
            IsDirect = isDirect,
            SourceCaption = isDirect ? WebUiRes.UiDirect_7FD39342 : WebUiRes.UiInherited_D4104297
        };
    }

    private static string CreateObjectAttributeName(AttributeStyleField field)
    {
        // The attribute name is the field's promotion label after CheckRemoveColon is applied.
        return Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos.AttributeStyleFieldTypeInfoBase.CheckRemoveColon(field.FieldInfo.PromotionTextLabelIntelli);
    }

    private static string CreateObjectAttributeStyleFieldCaption(AttributeStyleField field)
    {
        var fieldName = field.Name ?? string.Empty;
        var styleName = field.AttributeStyle?.Name?.Trim() ?? string.Empty;

        // The style name is trimmed but the field name is not, and they are compared ignoring
        // case, so style "Status" with field "status" gives just "status".
        if (string.IsNullOrWhiteSpace(styleName) || string.Equals(fieldName, styleName, StringComparison.CurrentCultureIgnoreCase))
        {
            return fieldName;
        }

        // Otherwise both names are joined, e.g. style "Review" and field "Owner" give "Review -
        // Owner".
        return styleName + " - " + fieldName;
    }
}
