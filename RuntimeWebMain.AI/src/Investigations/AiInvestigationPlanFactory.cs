/*
 * Builds an investigation plan from a deterministic knowledge query plan, and rejects it if the
 * injected validator finds any issue. At most four query steps are kept, each bound to the
 * project-knowledge source with a normalized row limit and no dependencies.
 */
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.Investigations;

/// <summary>Creates an ordered, bounded investigation plan from the deterministic query.</summary>
public sealed class AiInvestigationPlanFactory
{
    private readonly AiInvestigationPlanValidator validator;

    public AiInvestigationPlanFactory(AiInvestigationPlanValidator validator)
    {
        this.validator = validator;
    }

    public AiInvestigationPlan Create(
        string question,
        ProjectKnowledgeQueryPlan queryPlan,
        DateTime createdUtc)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(question);
        ArgumentNullException.ThrowIfNull(queryPlan);
        // Keeping only four steps matches the validator's one-to-four step rule, so longer query
        // plans are cut rather than rejected.
        var steps = queryPlan.Steps.Take(4)
            .Select(step => new AiInvestigationPlanStep(
                step.StepId,
                "project-knowledge",
                Normalize(step),
                Array.Empty<string>(),
                true))
            .ToArray();
        // SpecifyKind only relabels the timestamp as UTC and does not convert it, so callers must
        // already pass a UTC value.
        var plan = new AiInvestigationPlan(
            Guid.NewGuid(),
            "ai-investigation/v1",
            question.Trim(),
            steps,
            AiInvestigationBudget.Default,
            DateTime.SpecifyKind(createdUtc, DateTimeKind.Utc));
        if (!validator.Validate(plan).IsValid)
        {
            throw new ArgumentException("The investigation plan is invalid.", nameof(queryPlan));
        }

        return plan;
    }

    /// <summary>
    /// Count steps always ask for one row; other limits are clamped, so 0 becomes 1 and 250 becomes
    /// 100.
    /// </summary>
    private static ProjectKnowledgeQueryStep Normalize(ProjectKnowledgeQueryStep step) =>
        step with
        {
            Limit = step.Operation == ProjectKnowledgeOperation.Count
                ? 1
                : Math.Clamp(
                    step.Limit,
                    1,
                    100)
        };
}
