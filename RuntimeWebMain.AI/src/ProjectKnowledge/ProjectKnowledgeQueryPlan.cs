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
    /// rows that the step would fetch (see <see cref="RelationFetchMode"/>).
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

    /// <summary>The field that names a row of the <see cref="RelationName"/> entity.</summary>
    public string? LookupNameField { get; init; }

    /// <summary>A related entity whose rows the step would fetch; the executor fetches none, and no caller asks it to.</summary>
    public string? RelationName { get; init; }

    /// <summary>Whether the step fetches the <see cref="RelationName"/> rows; every caller passes false.</summary>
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
