using System.Globalization;
using RuntimeWebMain.AI.AnswerChallenge;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.AnswerChallenge;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>
/// Body of a turn challenge: the answer and question as the page shows them and the execution id of the
/// turn they were shown from; each one given must match the stored turn.
/// </summary>
public sealed record AnswerChallengeRequest(string? AnswerText, string? RequestText, string? ConsistencyToken);

public enum ProjectAiChatOperationStatus
{
    Ok,
    BadRequest,
    Forbidden,
    NotFound,
    MethodNotAllowed
}

/// <summary>The outcome of a chat operation and, when Ok, the value the client gets.</summary>
public sealed record ProjectAiChatOperationResult(ProjectAiChatOperationStatus StatusCode, object? Value = null);

/// <summary>
/// The chat's services a chat operation is routed to: access, history, the answer challenge and the
/// suggested follow-up actions.
/// </summary>
public sealed class ProjectAiRoutingService(
    ProjectAiChatAvailabilityService availability,
    IProjectAiChatHistoryStore historyStore,
    AiAnswerChallengeExecutionService challengeExecution,
    AiAnswerChallengeEvidenceBuilder challengeEvidence,
    ProjectAiChatSuggestedActionResolver suggestedActions)
{
    public ProjectAiChatAvailabilityService Availability { get; } = availability;
    public IProjectAiChatHistoryStore HistoryStore { get; } = historyStore;
    public AiAnswerChallengeExecutionService ChallengeExecution { get; } = challengeExecution;
    public AiAnswerChallengeEvidenceBuilder ChallengeEvidence { get; } = challengeEvidence;
    public ProjectAiChatSuggestedActionResolver SuggestedActions { get; } = suggestedActions;
}

/// <summary>The request's report localization for what a chat operation renders; the challenge renders none.</summary>
public sealed class RequestDevExpressReportLocalizationScope;

/// <summary>The chat's project tools over the knowledge-base full-text search of one source.</summary>
public sealed class MelneLiaLinkedChainMcpToolService(ProjectAppManager sharedObjects, KnowledgeBaseFulltextSearchService searchService);

/// <summary>The capability context of the project's tools: the request's shared objects, settings and services.</summary>
public sealed class ProjectToolCapabilityContextService(ProjectAppManager sharedObjects, IAppSettings settingsSet, IServiceProvider services);

/// <summary>
/// A project-chat service made for one request. Its answer challenge re-checks one displayed answer of a
/// chat turn against the current data and appends the verdict to the chat as a turn of its own.
/// </summary>
public sealed class ProjectAiChatService(
    ProjectAppManager sharedObjects,
    IAppSettings settingsSet,
    RequestDevExpressReportLocalizationScope localizationScope,
    MelneLiaLinkedChainMcpToolService toolService,
    ProjectToolCapabilityContextService capabilityContext,
    ProjectAiRoutingService routing)
{
    public ProjectAiChatOperationResult ChallengeAnswer(Project project, User user, Guid chatId, Guid turnId, string? answerText,
        string? requestText, string? consistencyToken, CancellationToken cancellationToken)
    {
        if (!routing.Availability.EvaluateAccessAsync(project, user, AiAccessAction.Chat, true, cancellationToken).GetAwaiter().GetResult().IsAllowed)
            return new(ProjectAiChatOperationStatus.Forbidden);
        var userId = user.ID.ToString(CultureInfo.InvariantCulture);
        var store = routing.HistoryStore;
        var conversation = store.GetAsync(chatId, project.UniqueIDAsString, userId, cancellationToken).GetAwaiter().GetResult();
        var turn = conversation?.Turns.SingleOrDefault(item => item.TurnId == turnId);
        if (conversation is null || turn is null) return new(ProjectAiChatOperationStatus.NotFound);
        // What the page shows must be the stored turn; another answer, question or execution is a stale page.
        if ((answerText is not null && !string.Equals(answerText, turn.Answer, StringComparison.Ordinal)) ||
            (requestText is not null && !string.Equals(requestText, turn.Question, StringComparison.Ordinal)) ||
            (!string.IsNullOrEmpty(consistencyToken) && !string.Equals(consistencyToken, turn.ExecutionId.ToString("D"), StringComparison.OrdinalIgnoreCase)))
            return new(ProjectAiChatOperationStatus.BadRequest);
        // Only a succeeded answer without a protocol check, in a chat with no answer in progress, can be challenged.
        if (turn.Status != ProjectAiChatTurnStatus.Succeeded ||
            turn.Evidence.RichResults.Any(result => result.Kind == ProjectAiChatRichResultKind.ProtocolCheck) ||
            conversation.Turns.Any(item => item.Status == ProjectAiChatTurnStatus.Pending))
            return new(ProjectAiChatOperationStatus.MethodNotAllowed);
        try
        {
            var result = routing.ChallengeExecution.Evaluate(turn.TurnId, turn.Answer, turn.Evidence, project, user, cancellationToken);
            // The same challenge stored before is returned as a replay instead of a second turn.
            var replay = conversation.Turns.FirstOrDefault(item => AiAnswerChallengeEvidenceBuilder.ContainsChallenge(item.Evidence, result.ChallengeId));
            if (replay != null) return new(ProjectAiChatOperationStatus.Ok, new ProjectAiChatChallengeResponse(replay, result, true));
            var record = routing.ChallengeEvidence.Build(result, project.UniqueIDAsString) with
            {
                TurnOrigin = new ProjectAiChatTurnOrigin(turn.TurnId, ProjectAiChatTurnOriginKind.Challenge, null)
            };
            record = record with { SuggestedActions = routing.SuggestedActions.Resolve(record, AiCapabilitySurface.ProjectChat, null) };
            var responseId = Guid.NewGuid();
            var appended = store.AppendTurnAsync(chatId, project.UniqueIDAsString, userId, AiAnswerChallengeLocalization.StoredQuestion,
                record, responseId, result.ChallengedUtc, cancellationToken).GetAwaiter().GetResult();
            store.CompleteTurnAsync(responseId, project.UniqueIDAsString, userId, AiAnswerChallengeLocalization.Summary(result),
                string.Empty, string.Empty, DateTime.UtcNow, cancellationToken).GetAwaiter().GetResult();
            var completed = store.GetAsync(chatId, project.UniqueIDAsString, userId, cancellationToken).GetAwaiter().GetResult()
                ?.Turns.SingleOrDefault(item => item.TurnId == appended.Turn.TurnId);
            return completed == null
                ? new(ProjectAiChatOperationStatus.MethodNotAllowed)
                : new(ProjectAiChatOperationStatus.Ok, new ProjectAiChatChallengeResponse(completed, result, false));
        }
        catch (InvalidOperationException)
        {
            return new(ProjectAiChatOperationStatus.MethodNotAllowed);
        }
        catch (KeyNotFoundException)
        {
            return new(ProjectAiChatOperationStatus.NotFound);
        }
    }
}
