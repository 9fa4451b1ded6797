/*
 * Checks an investigation plan against fixed contract rules and collects every issue it finds
 * instead of stopping at the first one. Plan-level checks come first, then per-step checks fill
 * the set of step ids that the dependency check later relies on. The step queries are rewrapped as
 * a query plan for the injected query validator, and row and entity totals are measured against
 * the plan's budget.
 */
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.Investigations;

public sealed class AiInvestigationPlanValidator
{
    private readonly ProjectKnowledgePlanValidator queryValidator;

    public AiInvestigationPlanValidator(ProjectKnowledgePlanValidator queryValidator)
    {
        this.queryValidator = queryValidator;
    }

    public AiInvestigationValidationResult Validate(AiInvestigationPlan? plan)
    {
        var issues = new List<AiInvestigationValidationIssue>();
        // A null plan returns right away with a single MissingPlan issue, since no later check
        // could run.
        if (plan is null) return AiInvestigationValidationResult.Invalid(AiInvestigationValidationCode.MissingPlan);
        if (!string.Equals(plan.ContractVersion, "ai-investigation/v1", StringComparison.Ordinal))
        {
            issues.Add(new(AiInvestigationValidationCode.UnsupportedVersion));
        }
        if (string.IsNullOrWhiteSpace(plan.Question) || plan.Question.Length > 2_000)
        {
            issues.Add(new(AiInvestigationValidationCode.InvalidQuestion));
        }

        if (plan.Steps.Count is < 1 or > 4)
        {
            issues.Add(new(AiInvestigationValidationCode.InvalidStepCount));
        }
        if (plan.Budget != AiInvestigationBudget.Default)
        {
            issues.Add(new(AiInvestigationValidationCode.InvalidBudget));
        }

        // Ordinal comparison makes ids that differ only in case count as different steps.
        var ids = new HashSet<string>(StringComparer.Ordinal);
        // Only the first five steps are checked here, so only their ids enter the set that the
        // dependency check uses.
        foreach (var step in plan.Steps.Take(5))
        {
            // An id is rejected when it is blank, differs from its query's own step id, or repeats
            // an id already added to the set.
            if (string.IsNullOrWhiteSpace(step.StepId)
                || !string.Equals(step.StepId, step.Query.StepId, StringComparison.Ordinal)
                || !ids.Add(step.StepId))
            {
                issues.Add(new(AiInvestigationValidationCode.InvalidStepId, step.StepId));
            }
            if (!string.Equals(step.SourceKind, "project-knowledge", StringComparison.Ordinal)
                || string.IsNullOrWhiteSpace(step.Query.Entity))
            {
                issues.Add(new(AiInvestigationValidationCode.ExternalSourceNotAllowed, step.StepId));
            }
        }

        // The queries are checked again with the query validator's own contract version, so any
        // rule of that validator also applies to every investigation step.
        var queryPlan = new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v2",
            plan.Steps.Select(step => step.Query).ToArray());
        if (!queryValidator.Validate(queryPlan).IsValid)
        {
            issues.Add(new(AiInvestigationValidationCode.InvalidQueryPlan));
        }

        // Count steps are charged one row each and other steps are charged their limit, so a Count
        // step plus a List step with limit 50 costs 51 rows against MaximumRows.
        if (plan.Steps.Sum(step => step.Query.Operation == ProjectKnowledgeOperation.Count
            ? 1
            : step.Query.Limit) > plan.Budget.MaximumRows)
        {
            issues.Add(new(AiInvestigationValidationCode.RowBudgetExceeded));
        }
        // Entities that differ only in case count as one source toward MaximumSourceKinds.
        if (plan.Steps.Select(step => step.Query.Entity)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Count() > plan.Budget.MaximumSourceKinds)
        {
            issues.Add(new(AiInvestigationValidationCode.SourceBudgetExceeded));
        }

        ValidateDependencies(plan.Steps, ids, issues);
        return issues.Count == 0
            ? AiInvestigationValidationResult.Valid()
            : new AiInvestigationValidationResult(false, issues);
    }

    /// <summary>
    /// First flags any dependency that names an unknown step or the step itself, then runs a
    /// depth-first search for cycles.
    /// </summary>
    private static void ValidateDependencies(
        IReadOnlyList<AiInvestigationPlanStep> steps,
        IReadOnlySet<string> stepIds,
        ICollection<AiInvestigationValidationIssue> issues)
    {
        foreach (var step in steps)
        {
            if (step.DependsOn.Any(dependency =>
                    !stepIds.Contains(dependency)
                    || string.Equals(dependency, step.StepId, StringComparison.Ordinal)))
            {
                issues.Add(new(AiInvestigationValidationCode.InvalidDependency, step.StepId));
            }
        }

        var visiting = new HashSet<string>(StringComparer.Ordinal);
        var visited = new HashSet<string>(StringComparer.Ordinal);
        // Visit returns false when it reaches a step already on the current path, which is a
        // cycle; finished steps are remembered in visited so each is explored once.
        bool Visit(string stepId)
        {
            if (visited.Contains(stepId)) return true;
            if (!visiting.Add(stepId)) return false;
            foreach (var dependency in steps.First(item => string.Equals(item.StepId, stepId, StringComparison.Ordinal)).DependsOn)
            {
                // Unknown dependencies are skipped here because they were already reported as
                // InvalidDependency.
                if (!stepIds.Contains(dependency)) continue;
                if (!Visit(dependency))
                {
                    return false;
                }
            }
            visiting.Remove(stepId);
            visited.Add(stepId);
            return true;
        }
        // Any stops at the first cycle, so a plan gets at most one CircularDependency issue
        // however many cycles it has.
        if (steps.Any(step => !visited.Contains(step.StepId) && !Visit(step.StepId)))
        {
            issues.Add(new(AiInvestigationValidationCode.CircularDependency));
        }
    }
}
