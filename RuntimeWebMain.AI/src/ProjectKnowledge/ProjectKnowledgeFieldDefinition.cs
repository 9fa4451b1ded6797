/*
 * Describes one field of an entity and what queries may do with it. Unless told otherwise, a field
 * can be filtered, sorted, grouped and selected, but not searched.
 */
namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// The internal constructor takes no sortable flag, so every field made through it stays sortable.
/// </summary>
public sealed record ProjectKnowledgeFieldDefinition(
    string Name,
    string DisplayName,
    ProjectKnowledgeFieldType Type,
    bool Filterable = true,
    bool Sortable = true,
    bool Groupable = true,
    bool Searchable = false,
    bool Selectable = true)
{
    /// <summary>A field by its callers' names; what is not given keeps its default.</summary>
    internal ProjectKnowledgeFieldDefinition(string name, string displayName, ProjectKnowledgeFieldType type,
        bool? filterable, bool? groupable, bool? selectable, bool? searchable)
        : this(name, displayName, type, Filterable: filterable ?? true, Groupable: groupable ?? true,
            Searchable: searchable ?? false, Selectable: selectable ?? true)
    {
    }
}
