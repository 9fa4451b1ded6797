/*
 * Replays the stored queries behind an earlier AI answer and hands both the original and the
 * replayed evidence to an analyzer that judges the answer challenge. Evaluate builds a replay plan
 * from the original evidence's rich results. It runs that plan through the knowledge execution
 * service and turns the result into an evidence set with the evidence builder. If no result
 * carries an export query, or the replay throws a ProjectKnowledgeQueryException, the actual
 * evidence stays null and analysis still goes ahead. The analyzer also receives the current UTC
 * time and whether a non-blank answer was supplied.
 */
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.AnswerChallenge;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.AnswerChallenge;

public sealed class AiAnswerChallengeExecutionService
{
    private readonly ProjectKnowledgeExecutionService knowledgeExecution;
    private readonly ProjectKnowledgeEvidenceBuilder evidenceBuilder;
    private readonly IAiAnswerChallengeAnalyzer analyzer;
    private readonly ILogger<AiAnswerChallengeExecutionService>? logger;

    public AiAnswerChallengeExecutionService(
        ProjectKnowledgeExecutionService knowledgeExecution,
        ProjectKnowledgeEvidenceBuilder evidenceBuilder,
        IAiAnswerChallengeAnalyzer analyzer,
        ILogger<AiAnswerChallengeExecutionService>? logger = null)
    {
        this.knowledgeExecution = knowledgeExecution;
        this.evidenceBuilder = evidenceBuilder;
        this.analyzer = analyzer;
        this.logger = logger;
    }

    public AiAnswerChallengeResult Evaluate(
        Guid sourceTurnId,
        string? answer,
        ProjectAiChatEvidenceSet originalEvidence,
        Project project,
        User user,
        CancellationToken cancellationToken = default)
    {
        // The null checks run before the cancellation check, so a null argument throws
        // ArgumentNullException even when the token is already cancelled.
        ArgumentNullException.ThrowIfNull(originalEvidence);
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);

        cancellationToken.ThrowIfCancellationRequested();

        // Each record carries its own immutable query contract. The historical
        // passport is only an outer envelope and may be missing for partial
        // results or records whose optional replay contract is unavailable.
        ProjectKnowledgeQueryPlan? replayPlan = CreateReplayPlan(originalEvidence);
        ProjectAiChatEvidenceSet? actualEvidence = null;

        if (replayPlan is not null)
        {
            try
            {
                ProjectKnowledgeResult actualResult = knowledgeExecution.Execute(
                    replayPlan,
                    project,
                    user,
                    cancellationToken);

                // The replayed evidence reuses the original question, so only the retrieved
                // results differ from the stored evidence.
                actualEvidence = evidenceBuilder.Build(
                    originalEvidence.Intent.Question,
                    project.UniqueIDAsString,
                    actualResult);
            }
            catch (ProjectKnowledgeQueryException exception)
            {
                // Only query exceptions are caught here, and they are logged only when a logger
                // was injected. Any other exception from execution or building reaches the caller.
                logger?.LogWarning(
                    exception,
                    "Stored answer challenge query for turn {TurnId} is no longer replayable.",
                    sourceTurnId);
            }
        }

        // Replay failure remains a domain result instead of a transport error.
        // Correction and explicit abstention can still be challenged without a
        // runtime replay of the original evidence.
        AiAnswerChallengeRequest request = new(
            sourceTurnId,
            originalEvidence,
            actualEvidence,
            !string.IsNullOrWhiteSpace(answer));

        return analyzer.Analyze(request, DateTime.UtcNow, cancellationToken);
    }

    private static ProjectKnowledgeQueryPlan? CreateReplayPlan(ProjectAiChatEvidenceSet evidence)
    {
        // Skips results without an export query and drops duplicate ResultIds by ordinal
        // comparison, keeping the first. It keeps at most four steps, uses each result's id as its
        // step id and clamps each limit to 1..200. For example, a limit of 0 becomes 1 and a limit
        // of 500 becomes 200.
        ProjectKnowledgeQueryStep[]? steps = evidence.RichResults
            .Where(result => result.ExportQuery is not null)
            .DistinctBy(result => result.ResultId, StringComparer.Ordinal)
            .Take(4)
            .Select(result => result.ExportQuery! with
            {
                StepId = result.ResultId,
                Limit = Math.Clamp(
                    result.ExportQuery!.Limit,
                    1,
                    200)
            })
            .ToArray();

        if (steps.Length == 0)
            return null;

        string? recordedVersion = evidence.AnswerPassport?.QueryContractVersion;
        // A supported recorded version is reused. Otherwise the version is v2 if any step has
        // relations, else v1. For example, a missing passport with one step holding two relations
        // gives v2.
        string queryContractVersion = ProjectKnowledgeContract.IsSupportedVersion(recordedVersion)
            ? recordedVersion!
            : steps.Any(step => step.Relations?.Count > 0)
                ? "project-knowledge-query/v2"
                : "project-knowledge-query/v1";

        return new ProjectKnowledgeQueryPlan(queryContractVersion, steps);
    }
}
