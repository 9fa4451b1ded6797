/*
 * Builds a multi-line, culture-formatted description of where an attribute value comes from, based
 * on the descriptor that AttributeProvenance.Create derives from the target, the attribute and the
 * optional style field. Lines are added in a fixed order: source kind, then field, style and type
 * (or missing/free), then the owning object, then promoted or entail status. They are joined with
 * the environment newline.
 */
#nullable enable
using System.Collections.Generic;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Properties;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;

/// <summary>
/// Builds user-readable provenance text from one explicit runtime metadata descriptor.
/// </summary>
public static class AttributeProvenanceViewHelper
{
    public static string Describe(
        IAttributeAware target,
        SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute actual,
        AttributeStyleField? field = null)
    {
        var metadata = AttributeProvenance.Create(target, actual, field);
        var lines = new List<string>();
        // A null or unrecognised source kind matches the discard arm, so it is shown as Direct.
        lines.Add(metadata.SourceKind switch
        {
            "default" => AttributeProvenanceRes.Default,
            "inherited" => AttributeProvenanceRes.Inherited,
            _ => AttributeProvenanceRes.Direct
        });
        // Without a field name, a field id above zero shows the Missing text with that id, and any
        // other id shows Free.
        if (metadata.FieldName != null)
        {
            lines.Add(Format(AttributeProvenanceRes.Field, metadata.FieldName, metadata.AttributeStyleFieldId));
            lines.Add(Format(AttributeProvenanceRes.Style, metadata.StyleName ?? string.Empty, metadata.StyleId));
            // The type line is skipped silently when the target has no project or the manager
            // cannot resolve the field id.
            var owningField = target.Project?.AttributeManager.GetAttributeStyleFieldByID(metadata.AttributeStyleFieldId);
            if (owningField is not null) lines.Add(Format(AttributeProvenanceRes.Type, FieldTypeCaption(owningField.FieldType)));
        }
        else lines.Add(metadata.AttributeStyleFieldId > 0 ? Format(AttributeProvenanceRes.Missing, metadata.AttributeStyleFieldId) : AttributeProvenanceRes.Free);
        if (metadata.OwnerObjectId is > 0)
        {
            IAttributeAware? owner = target;
            // Keys of the form "Type:ID" stop the walk up ParentAttributeAware if the parent chain
            // repeats an object. The walk also ends at the matching owner or at a null parent. If
            // no match is found, owner is null and the caption falls back to
            // metadata.OwnerObjectType, then to an empty string.
            var visited = new HashSet<string>();
            while (owner is not null && visited.Add($"{owner.Type}:{owner.ID}") && (owner.ID != metadata.OwnerObjectId || owner.Type != metadata.OwnerObjectType)) owner = owner.ParentAttributeAware;
            lines.Add(Format(AttributeProvenanceRes.Owner, (owner as DBObjectBase)?.UserReadableObjectType ?? metadata.OwnerObjectType ?? string.Empty, metadata.OwnerObjectId));
        }
        // Passing a field marks the text as promoted and suppresses the entail line.
        if (field is not null) lines.Add(AttributeProvenanceRes.Promoted);
        else lines.Add(metadata.Entail ? AttributeProvenanceRes.Entail : AttributeProvenanceRes.NoEntail);
        return string.Join(System.Environment.NewLine, lines);
    }

    /// <summary>
    /// Looks up the caption under a key built from the declared enum name, in the current UI
    /// culture. The raw declared name is returned when no resource exists.
    /// </summary>
    public static string FieldTypeCaption(AttributeStyleFieldType type) => SybeNix.Runtime.Properties.Resources.ResourceManager.GetString($"SR_AttributeStyleFieldType_{type.DeclaredName()}", CultureInfo.CurrentUICulture) ?? type.DeclaredName();

    /// <summary>
    /// Numbers are formatted with the current culture. A template whose placeholders exceed the
    /// supplied values throws FormatException.
    /// </summary>
    private static string Format(string template, params object[] values) => string.Format(CultureInfo.CurrentCulture, template, values);
}
