/*
 * Immutable records that describe an investigation plan: a question, its steps and a budget that
 * caps steps, rows, source kinds, duration and provider calls. Each step wraps one project
 * knowledge query.
 */
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.Investigations;

public sealed record AiInvestigationBudget(
    int MaximumSteps,
    int MaximumRows,
    int MaximumSourceKinds,
    int MaximumDurationSeconds,
    int MaximumProviderCalls)
{
    /// <summary>
    /// Four steps, 400 rows, four source kinds, 120 seconds and one provider call.
    /// </summary>
    public static AiInvestigationBudget Default { get; } = new(4, 400, 4, 120, 1);
}

public sealed record AiInvestigationPlan(
    Guid PlanId,
    string ContractVersion,
    string Question,
    IReadOnlyList<AiInvestigationPlanStep> Steps,
    AiInvestigationBudget Budget,
    DateTime CreatedUtc);

/// <summary>
/// Unless overridden, a step is selected, uses the "project.knowledge.query" capability, has no
/// reason and is not an advisory source.
/// </summary>
public sealed record AiInvestigationPlanStep(
    string StepId,
    string SourceKind,
    ProjectKnowledgeQueryStep Query,
    IReadOnlyList<string> DependsOn,
    bool IsSelected = true,
    string CapabilityId = "project.knowledge.query",
    string? Reason = null,
    bool IsAdvisorySource = false);
