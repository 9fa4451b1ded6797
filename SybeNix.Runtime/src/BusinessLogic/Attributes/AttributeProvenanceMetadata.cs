/*
 * Immutable record that groups an attribute's ID with descriptors of its style field, its style,
 * its owner object and its source kind.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public sealed record AttributeProvenanceMetadata(int AttributeId, int AttributeStyleFieldId, string FieldName, int? StyleId, string StyleName, string FieldType, string OwnerObjectType, int? OwnerObjectId, string SourceKind, bool Entail);
}
