/*
 * Runs a built-in question pack against a project without any provider calls. The pack is found,
 * the user's roles and feature access are checked, then each step is planned, validated and
 * executed, and its tables, counts and answer passport are collected into one run result. One
 * timestamp is taken before the loop and shared by every step's plan and the run's GeneratedUtc.
 * Steps run in order; a step whose plan cannot be built or validated is recorded as Unavailable
 * and the others still run.
 */
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QuestionPacks;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.QuestionPacks;

public sealed record AiQuestionPackRunResult(
    string PackId,
    string Version,
    string Title,
    DateTime GeneratedUtc,
    IReadOnlyList<AiQuestionPackStepRunResult> Steps);

/// <summary>
/// Lists the built-in question packs a user's roles may see and runs one: every step is planned
/// from its question, validated and executed as a read-only project-knowledge query with the
/// user's own rights. A pack makes no provider calls.
/// </summary>
public sealed class AiQuestionPackRunner(
    AiFeatureAvailabilityService availability,
    ProjectKnowledgeQuestionPlanner planner,
    ProjectKnowledgePlanValidator planValidator,
    ProjectKnowledgeExecutionService execution,
    ProjectKnowledgeEvidenceBuilder evidenceBuilder,
    IAiAnswerPassportBuilder passportBuilder)
{
    private readonly AiQuestionPackCatalog catalog = new();

    public IReadOnlyList<AiQuestionPackDefinition> List(User user) => AiQuestionPackRolePolicy.Filter(catalog.All, user);

    public async Task<AiQuestionPackRunResult> RunAsync(string packId, Project project, User user, AiAccessAction action, bool auditDenied, CancellationToken cancellationToken)
    {
        // An unknown pack throws KeyNotFoundException, while a role or access denial throws
        // UnauthorizedAccessException; both carry the same localized message.
        AiQuestionPackDefinition definition = catalog.Find(packId) ?? throw new KeyNotFoundException(AiQuestionPackLocalization.PackUnavailable);
        if (!AiQuestionPackRolePolicy.CanRun(definition, user) ||
            !(await availability.EvaluateAccessAsync(project, user, action, auditDenied, cancellationToken)).IsAllowed)
            throw new UnauthorizedAccessException(AiQuestionPackLocalization.PackUnavailable);

        DateTime now = DateTime.UtcNow;
        var planBuilder = new AiQuestionPackPlanBuilder(planner);
        List<AiQuestionPackStepRunResult> steps = [];
        foreach (AiQuestionPackStepDefinition step in definition.Steps)
        {
            // Cancellation is checked before each step, so a cancelled run stops between steps and
            // returns no partial result.
            cancellationToken.ThrowIfCancellationRequested();
            ProjectKnowledgeQueryPlan? plan = planBuilder.TryCreate(step, now);
            // A failed plan yields zero matches, zero sources and no tables, instead of failing
            // the whole pack.
            if (plan is null || !planValidator.Validate(plan).IsValid)
            {
                steps.Add(new(step.Id, step.Title.Current, step.Question.Current, step.IsRequired, AiQuestionPackStepStatus.Unavailable,
                    0, 0, [], [], null, AiQuestionPackLocalization.StepFailed));
                continue;
            }

            ProjectKnowledgeResult result = execution.Execute(plan, project, user, cancellationToken);
            var evidence = evidenceBuilder.Build(step.Question.Current, project.UniqueIDAsString, result);
            AiQuestionPackTableResult[] tables = [.. result.Steps.Select(item => new AiQuestionPackTableResult(item.Title, item.Columns, item.Rows, item.TotalCount, item.IsTruncated))];
            // Uses TotalCount when reported, otherwise the rows returned; steps with TotalCount
            // 120 (50 rows shown) and a null count with 8 rows give 128.
            long matches = result.Steps.Sum(item => item.TotalCount ?? item.Rows.Count);
            // Sources are counted once each across all steps, compared by ordinal id.
            int sources = result.Steps.SelectMany(item => item.Sources).Select(source => source.SourceId).Distinct(StringComparer.Ordinal).Count();
            // Zero matches means Empty even if a table is truncated; otherwise any truncated table
            // makes the step Limited.
            AiQuestionPackStepStatus status = matches == 0 ? AiQuestionPackStepStatus.Empty
                : tables.Any(table => table.IsTruncated) ? AiQuestionPackStepStatus.Limited
                : AiQuestionPackStepStatus.Complete;
            string message = status switch
            {
                AiQuestionPackStepStatus.Empty => AiQuestionPackLocalization.Empty,
                AiQuestionPackStepStatus.Limited => AiQuestionPackLocalization.Limited,
                _ => AiQuestionPackLocalization.Complete
            };
            steps.Add(new(step.Id, step.Title.Current, step.Question.Current, step.IsRequired, status, matches, sources, tables,
                result.Notes, passportBuilder.Build(evidence, plan), message));
        }

        return new AiQuestionPackRunResult(definition.Id, definition.Version, definition.Title.Current, now, steps);
    }
}
