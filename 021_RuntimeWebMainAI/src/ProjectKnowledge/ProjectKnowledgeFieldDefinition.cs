namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Capabilities default to filterable, sortable and groupable; free-text search must be turned on
/// per field.
/// </summary>
public sealed record ProjectKnowledgeFieldDefinition(
    string Name,
    string DisplayName,
    ProjectKnowledgeFieldType Type,
    bool Filterable = true,
    bool Sortable = true,
    bool Groupable = true,
    bool Searchable = false,
    bool Selectable = true);
