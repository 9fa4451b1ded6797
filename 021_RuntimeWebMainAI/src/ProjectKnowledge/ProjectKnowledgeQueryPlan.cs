#nullable enable
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// One step of a query plan; a plan is a sequence of these. Limit defaults to 50 rows, and a null
/// Relations means the step has no constraints on other entities.
/// </summary>
[method: JsonConstructor, System.Text.Json.Serialization.JsonConstructor]
public sealed record ProjectKnowledgeQueryStep(
    string StepId,
    ProjectKnowledgeOperation Operation,
    string Entity,
    IReadOnlyList<string> Fields,
    IReadOnlyList<ProjectKnowledgeFilter> Filters,
    string? SearchText = null,
    string? GroupBy = null,
    string? SortBy = null,
    bool SortDescending = false,
    int Limit = 50,
    IReadOnlyList<ProjectKnowledgeRelationConstraint>? Relations = null
)
{
    /// <summary>
    /// A step by its callers' names: Alias for the step id, OrderBy and Descending for the sort, and the related
    /// names that the step fetches (see <see cref="RelationFetchMode"/>).
    /// </summary>
    public ProjectKnowledgeQueryStep(string Alias, ProjectKnowledgeOperation Operation, string Entity, IEnumerable<string> Fields,
        IReadOnlyList<ProjectKnowledgeFilter> Filters, string? SearchText = null, string? GroupBy = null, string? OrderBy = null,
        bool Descending = false, int Limit = 50, IReadOnlyList<ProjectKnowledgeRelationConstraint>? Relations = null,
        string? LookupNameField = null, string? RelationName = null, bool RelationFetchMode = false)
        : this(Alias, Operation, Entity, Fields.ToArray(), Filters, SearchText, GroupBy, OrderBy, Descending, Limit, Relations)
    {
        this.LookupNameField = LookupNameField;
        this.RelationName = RelationName;
        this.RelationFetchMode = RelationFetchMode;
    }

    /// <summary>The field of the <see cref="RelationName"/> entity that names a related row; none names it by its id.</summary>
    public string? LookupNameField { get; init; }

    /// <summary>The related entity (one of the step entity's relationships) whose rows the step fetches.</summary>
    public string? RelationName { get; init; }

    /// <summary>
    /// With a <see cref="RelationName"/>, a listing step also fetches the names of the rows each row relates to there,
    /// shown as one more column.
    /// </summary>
    public bool RelationFetchMode { get; init; }
}

public sealed record ProjectKnowledgeFilter(
    string Field,
    ProjectKnowledgeFilterOperator Operator,
    string Value
);

/// <summary>
/// Constrains the step's entity by its relation to TargetEntity, whose rows must match
/// TargetFilters.
/// </summary>
public sealed record ProjectKnowledgeRelationConstraint(
    string TargetEntity,
    ProjectKnowledgeRelationOperator Operator,
    IReadOnlyList<ProjectKnowledgeFilter> TargetFilters
);
