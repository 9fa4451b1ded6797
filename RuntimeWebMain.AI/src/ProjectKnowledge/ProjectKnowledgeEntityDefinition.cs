/*
 * Describes one entity that project knowledge queries can reach: its fields, the operations
 * allowed on it, the names of the entities it relates to, and how sensitive it is. Lookups by
 * field name and by relationship name ignore case.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed record ProjectKnowledgeEntityDefinition(
    string Name,
    string DisplayName,
    IReadOnlyList<ProjectKnowledgeFieldDefinition> Fields,
    IReadOnlyList<ProjectKnowledgeOperation> Operations,
    IReadOnlyList<string>? Relationships = null,
    AiSensitivity Sensitivity = AiSensitivity.Operational)
{
    /// <summary>
    /// An entity built without relationships relates to nothing.
    /// </summary>
    public IReadOnlyList<string> Relationships { get; init; } = Relationships ?? [];

    /// <summary>An entity without relationships, by its callers' name for Sensitivity.</summary>
    internal ProjectKnowledgeEntityDefinition(string name, string displayName, IReadOnlyList<ProjectKnowledgeFieldDefinition> fields,
        IReadOnlyList<ProjectKnowledgeOperation> operations, AiSensitivity sensitivity)
        : this(name, displayName, fields, operations, Sensitivity: sensitivity)
    {
    }

    /// <summary>
    /// Matches on Name only and never on DisplayName, so "Status" finds a field named "status".
    /// </summary>
    public bool HasField(string name) =>
        Fields.Any(field => string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Relationships is never null here, because the property turns a null argument into an empty
    /// list; with no relationships the answer is false.
    /// </summary>
    public bool HasRelationship(string targetEntity) =>
        Relationships.Any(name => string.Equals(name, targetEntity, StringComparison.OrdinalIgnoreCase));
}
