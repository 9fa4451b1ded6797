namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Items carry their own source, while CollectionSource describes where the whole set came from;
/// Notes stays null when absent.
/// </summary>
public sealed record ProjectKnowledgeDataSet(
    string Entity,
    string DisplayName,
    string ProjectReference,
    IReadOnlyList<ProjectKnowledgeItem> Items,
    ProjectKnowledgeSource CollectionSource,
    IReadOnlyList<string>? Notes = null);

/// <summary>
/// Values maps field names to values, and a value may be null.
/// </summary>
public sealed record ProjectKnowledgeItem(
    IReadOnlyDictionary<string, object?> Values,
    ProjectKnowledgeSource Source,
    IReadOnlyList<ProjectKnowledgeSource>? AdditionalSources = null);

public sealed record ProjectKnowledgeRelationDataSet(
    string SourceEntity,
    string TargetEntity,
    IReadOnlyList<ProjectKnowledgeRelationLink> Links,
    IReadOnlyList<string>? Notes = null);

/// <summary>
/// Links pair identifiers as strings, in the order source then target.
/// </summary>
public sealed record ProjectKnowledgeRelationLink(string SourceId, string TargetId);
