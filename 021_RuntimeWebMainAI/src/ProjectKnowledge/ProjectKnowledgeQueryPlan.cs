#nullable enable
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// One step of a query plan; a plan is a sequence of these. Limit defaults to 50 rows, and a null
/// Relations means the step has no constraints on other entities.
/// </summary>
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
);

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
