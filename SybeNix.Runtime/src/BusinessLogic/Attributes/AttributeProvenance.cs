/*
 * Builds provenance metadata telling where an attribute shown for a target comes from. The source
 * is "default" when there is no stored attribute (null or ID not above 0), "direct" when it is
 * stored on the target itself (same ID and exactly equal type), and "inherited" otherwise. Field
 * and style details come from the resolved field ID.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public static class AttributeProvenance
    {
        public static AttributeProvenanceMetadata Create(IAttributeAware target, Attribute? actual, AttributeStyleField? displayedField = null)
        {
            ArgumentNullException.ThrowIfNull(target, nameof(target));

            bool hasActual = actual != null && actual.ID > 0;
            // The field ID comes from the attribute when one is given, otherwise from
            // displayedField. Example: an unsaved attribute with field ID 0 and a displayedField
            // with ID 7 gives 7 through the fallback below. When the ID is still 0, no field or
            // style is loaded.
            int fieldID = actual == null
                ? displayedField != null ? displayedField.ID : 0
                : (int)actual.AttributeStyleFieldID;
            if (!hasActual && fieldID == 0)
            {
                fieldID = displayedField != null ? displayedField.ID : 0;
            }

            Project? project = actual?.Project ?? displayedField?.Project ?? target.Project;
            AttributeStyleField? field = fieldID > 0 && project != null
                ? project.AttributeManager.GetAttributeStyleFieldByID(fieldID)
                : null;
            AttributeStyle? style = field?.AttributeStyle;
            bool isDirect = hasActual && actual.ObjectID == target.ID && string.Equals(actual.ObjectType, target.Type, StringComparison.Ordinal);

            return new AttributeProvenanceMetadata(
                hasActual ? actual.ID : 0,
                fieldID,
                field?.Name,
                style?.ID,
                style?.Name,
                field?.FieldType.DeclaredName(),
                hasActual ? actual.ObjectType : null,
                hasActual ? actual.ObjectID : null,
                !hasActual ? "default" : isDirect ? "direct" : "inherited",
                actual?.Entail ?? false
            );
        }
    }
}
