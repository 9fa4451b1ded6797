/*
 * Adjusts a query plan about test results so tester filters take one form and each tester count
 * can come with an overall count. Positive tester filters on test_result and test_result_detail
 * steps are moved onto testerIdentity with Contains. Then, before each count step filtered by
 * tester, a copy of that step without the tester filters is inserted. This happens only while the
 * plan stays within four steps and no equivalent step already exists. Each inserted step gets an
 * id derived from its source step's id, unique among the plan's steps and at most 64 characters
 * long.
 */
namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed class ProjectKnowledgeSemanticPlanNormalizer
{
    private const int MaxQuerySteps = 4;

    private static readonly string[] testerIdentityFields =
    [
        "tester",
        "testerDisplayName",
        "testerSamName",
        "testerIdentity"
    ];

    /// <summary>The envelope's plan, normalized; none when the model mapped none.</summary>
    public ProjectKnowledgeQueryPlan? Normalize(SemanticPlanWire wire) => wire.Plan is null ? null : Normalize(wire.Plan);

    public ProjectKnowledgeQueryPlan Normalize(ProjectKnowledgeQueryPlan plan)
    {
        ArgumentNullException.ThrowIfNull(plan);
        // Filters are rewritten first so the baseline and the equivalence checks see
        // testerIdentity, whatever tester field the model used.
        var normalizedSteps = plan.Steps.Select(NormalizeTesterFilters).ToArray();
        var finalSteps = new List<ProjectKnowledgeQueryStep>();

        for (var index = 0; index < normalizedSteps.Length; index++)
        {
            var step = normalizedSteps[index];
            var baseline = CreateTesterBaseline(step);
            var remainingStepCount = normalizedSteps.Length - index;
            // Adding the baseline must leave at most four steps in total. For example, a
            // three-step plan starting with a tester count gets 0 + 3 < 4 and grows to four steps,
            // while a four-step plan gets no baseline. Each insertion also uses up room for the
            // steps that follow.
            if (baseline is not null &&
                finalSteps.Count + remainingStepCount < MaxQuerySteps &&
                !normalizedSteps.Any(candidate => Equivalent(candidate, baseline)) &&
                !finalSteps.Any(candidate => Equivalent(candidate, baseline)))
            {
                // The used ids include all normalized steps, not just earlier ones, so the new id
                // cannot clash with a later step either.
                finalSteps.Add(baseline with
                {
                    StepId = UniqueBaselineStepId(step.StepId, [.. normalizedSteps, .. finalSteps])
                });
            }

            finalSteps.Add(step);
        }

        return plan with { Steps = finalSteps };
    }

    private static ProjectKnowledgeQueryStep NormalizeTesterFilters(ProjectKnowledgeQueryStep step)
    {
        // Steps on any other entity keep their filters unchanged.
        if (step.Entity is not ("test_result" or "test_result_detail"))
        {
            return step;
        }

        return step with
        {
            Filters = step.Filters.Select(filter =>
                    IsPositiveTesterFilter(filter)
                        ? filter with
                        {
                            Field = "testerIdentity",
                            Operator = ProjectKnowledgeFilterOperator.Contains
                        }
                        : filter)
                .ToArray()
        };
    }

    private static ProjectKnowledgeQueryStep? CreateTesterBaseline(ProjectKnowledgeQueryStep step)
    {
        if (step.Operation != ProjectKnowledgeOperation.Count ||
            step.Entity is not ("test_result" or "test_result_detail") ||
            !step.Filters.Any(IsTesterIdentityFilter))
        {
            return null;
        }

        return step with
        {
            Filters = step.Filters.Where(filter => !IsTesterIdentityFilter(filter)).ToArray()
        };
    }

    /// <summary>
    /// Only Equals, Contains and In count as positive. Any other operator stays on its original
    /// field, so CreateTesterBaseline keeps that filter in the overall count.
    /// </summary>
    private static bool IsPositiveTesterFilter(ProjectKnowledgeFilter filter) =>
        testerIdentityFields.Contains(filter.Field, StringComparer.OrdinalIgnoreCase) &&
        filter.Operator is ProjectKnowledgeFilterOperator.Equals
            or ProjectKnowledgeFilterOperator.Contains
            or ProjectKnowledgeFilterOperator.In;

    private static bool IsTesterIdentityFilter(ProjectKnowledgeFilter filter) =>
        string.Equals(filter.Field, "testerIdentity", StringComparison.OrdinalIgnoreCase);

    private static bool Equivalent(
        ProjectKnowledgeQueryStep candidate,
        ProjectKnowledgeQueryStep baseline) =>
        candidate.Operation == baseline.Operation &&
        string.Equals(candidate.Entity, baseline.Entity, StringComparison.OrdinalIgnoreCase) &&
        candidate.Filters.SequenceEqual(baseline.Filters) &&
        string.Equals(candidate.SearchText, baseline.SearchText, StringComparison.Ordinal) &&
        (candidate.Relations ?? []).SequenceEqual(baseline.Relations ?? []);

    private static string UniqueBaselineStepId(
        string sourceStepId,
        IReadOnlyList<ProjectKnowledgeQueryStep> existingSteps)
    {
        var used = existingSteps.Select(step => step.StepId).ToHashSet(StringComparer.Ordinal);
        var baseId = $"overall-{sourceStepId}";
        // For example, source id "q1" gives "overall-q1"; if that is taken, "overall-q1-2", then
        // "overall-q1-3". Long ids are cut so the suffix still fits within 64 characters.
        var candidate = baseId.Length <= 64 ? baseId : baseId[..64];
        var suffix = 2;
        while (used.Contains(candidate))
        {
            var suffixText = $"-{suffix}";
            candidate = $"{baseId[..Math.Min(baseId.Length, 64 - suffixText.Length)]}{suffixText}";
            suffix++;
        }

        return candidate;
    }
}
