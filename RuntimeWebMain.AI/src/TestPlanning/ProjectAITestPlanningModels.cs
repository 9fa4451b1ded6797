namespace RuntimeWebMain.AI.TestPlanning;

/// <summary>
/// Describes a safe, read-only input envelope for later test-plan drafting.
/// </summary>
public sealed record ProjectAiTestPlanDraftInput(
    Guid ReleaseContextId,
    string ReleaseContextTitle,
    DateOnly? StartDate,
    DateOnly? EndDate,
    string? ExternalReference,
    IReadOnlyList<ProjectAiTestPlanVisibleObject> Requirements,
    IReadOnlyList<ProjectAiTestPlanVisibleObject> TestPlans,
    IReadOnlyList<ProjectAiTestPlanVisibleObject> TestRuns,
    IReadOnlyList<ProjectAiTestPlanVisibleObject> RiskSignals,
    IReadOnlyList<ProjectAiTestPlanVisibleObject> ChangeManifests,
    DateTime ObservedUtc,
    IReadOnlyList<ProjectAiTestPlanVisibleObject>? KnowledgeGuidelines = null);

/// <summary>Visible object reference allowed into a draft proposal envelope.</summary>
public sealed record ProjectAiTestPlanVisibleObject(
    ProjectAiTestPlanEvidenceKind Kind,
    string Reference,
    string Title);

/// <summary>Bounded evidence reference that must remain visible and non-authoritative.</summary>
public sealed record ProjectAiTestPlanEvidence(
    string Kind,
    string Reference,
    string Title,
    DateTime ObservedUtc);

/// <summary>
/// Describes a test-plan draft proposal. It is proposal-only and does not
/// replace user review.
/// </summary>
public sealed record ProjectAiTestPlanDraftProposal(
    string SuggestedTitle,
    IReadOnlyList<int> SuggestedTestPlanIds,
    IReadOnlyList<ProjectAiTestPlanEvidence> Sources,
    IReadOnlyList<string> DataGapCodes,
    IReadOnlyList<string> SuggestedScopeFacts,
    IReadOnlyList<string> SuggestedRiskFacts);
