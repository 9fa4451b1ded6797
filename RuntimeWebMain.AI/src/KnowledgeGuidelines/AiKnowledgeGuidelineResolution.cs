using System;
using System.Collections.Generic;

#nullable disable

namespace RuntimeWebMain.AI.KnowledgeGuidelines;

/// <summary>
/// Kandidat für die Wissens-Auflösung.
/// </summary>
public sealed record AiKnowledgeGuidelineCandidate(
    Guid Id,
    AiKnowledgeGuidelineResolutionScope ScopeKind,
    int ContentVersion,
    string Title,
    string Content,
    int Priority,
    bool IsActive,
    DateTime? ValidFromUtc,
    DateTime? ValidUntilUtc,
    IReadOnlyList<string> ScenarioIds,
    bool OnPremisesOnly,
    DateTime UpdatedUtc);

/// <summary>
/// Konflikt, wenn mehrere Einträge denselben Auflösungsschlüssel haben.
/// </summary>
public sealed record AiKnowledgeGuidelineConflict(
    string NormalizedTitle,
    Guid SelectedId,
    IReadOnlyList<Guid> CandidateIds);

/// <summary>
/// Gültiger Eintrag nach Scope-Auflösung.
/// </summary>
public sealed record AiResolvedKnowledgeGuideline(
    Guid Id,
    AiKnowledgeGuidelineResolutionScope ScopeKind,
    int ContentVersion,
    string Title,
    string Content,
    int Priority,
    bool OnPremisesOnly,
    string SourceId);

/// <summary>
/// Rückgabe der Auflösungsrunde.
/// </summary>
public sealed record AiKnowledgeGuidelineResolution(
    IReadOnlyList<AiResolvedKnowledgeGuideline> Guidelines,
    IReadOnlyList<AiKnowledgeGuidelineConflict> Conflicts,
    int ExcludedByDataZoneCount,
    bool IsTruncated)
{
    /// <summary>
    /// A resolution by its callers' names: the guidelines left out for the data zone, and whether the count or
    /// character budget cut the list.
    /// </summary>
    internal AiKnowledgeGuidelineResolution(IEnumerable<AiResolvedKnowledgeGuideline> Guidelines,
        IReadOnlyList<AiKnowledgeGuidelineConflict> Conflicts, int GuidelineExclusionCount, bool IsBudgetLimited)
        : this(Guidelines.ToList(), Conflicts, GuidelineExclusionCount, IsBudgetLimited)
    {
    }
}
