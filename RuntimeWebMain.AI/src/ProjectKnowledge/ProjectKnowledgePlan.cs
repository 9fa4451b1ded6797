/*
 * Immutable records describe a project-knowledge result, where a step holds columns, rows and
 * sources, and a schema lists entity definitions that can be found by name.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed record ProjectKnowledgeStepResult(
    string StepId,
    string Entity,
    ProjectKnowledgeOperation Operation,
    string Title,
    long? TotalCount,
    IReadOnlyList<ProjectKnowledgeColumn> Columns,
    IReadOnlyList<ProjectKnowledgeRow> Rows,
    IReadOnlyList<ProjectKnowledgeSource> Sources,
    bool IsTruncated = false)
{
    /// <summary>
    /// Defaults to an empty list instead of null, and can only be set in an object initializer.
    /// </summary>
    public IReadOnlyList<string> AppliedConstraints { get; init; } = Array.Empty<string>();
}

public sealed record ProjectKnowledgeColumn(string Name, string DisplayName, ProjectKnowledgeFieldType Type);
public sealed record ProjectKnowledgeRow(IReadOnlyDictionary<string, string?> Values, IReadOnlyList<string> SourceIds);
public sealed record ProjectKnowledgeSource(string SourceId, string DisplayName, string SourceKind, string ProjectReference, string ObjectReference, string? Url, AiSensitivity Sensitivity = AiSensitivity.WorkspaceDerived);
public sealed record ProjectKnowledgeSchema(string Version, IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities)
{
    public bool TryGetEntity(string name, out ProjectKnowledgeEntityDefinition definition)
    {
        // Matching ignores case under ordinal rules, so "Task" and "task" find the same entity. If
        // names repeat, the first one in Entities wins. With no match, definition is null and
        // false is returned.
        definition = Entities.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))!;
        return definition != null;
    }
}
