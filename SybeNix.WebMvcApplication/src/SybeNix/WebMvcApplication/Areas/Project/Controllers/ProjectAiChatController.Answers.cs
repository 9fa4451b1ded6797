/*
 * Handles a POST that challenges an earlier answer in a user's project chat and records the
 * challenge as a new chat turn. It checks project, user and AI chat access, loads the conversation
 * scoped to project and user, and evaluates the challenged turn's answer and evidence. If a turn
 * already holds evidence for the same challenge id, that turn is returned with the replay flag set
 * instead of being stored again. Otherwise the result is appended as a turn, completed with a
 * summary, and re-read so the response shows the stored turn. Handled invalid-operation and
 * missing-key failures are logged and returned as 409 and 404.
 */
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI.AnswerChallenge;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>Project-scoped AI chat for the selected project.</summary>
public sealed partial class ProjectAiChatController
{
    [HttpPost("answer-challenge/{turnId:guid}")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ChallengeAnswer(Guid turnId, Guid chatId, CancellationToken cancellationToken)
    {
        var projectAndUser = GetProjectAndUser();
        var (project, applicationUser, actionResult) = projectAndUser;
        // A non-null action result means project or user resolution failed and that response is
        // returned unchanged.
        if (actionResult != null) return actionResult;
        if (!await IsAiAvailableAsync(projectAndUser, AiAccessAction.Chat, cancellationToken)) return NotFound();
        var userId = applicationUser.ID.ToString(CultureInfo.InvariantCulture);
        var conversation = await _historyStore.GetAsync(chatId, project.UniqueIDAsString, userId, cancellationToken);
        var turn = conversation?.Turns.SingleOrDefault(item => item.TurnId == turnId);
        // A challenge is also refused while any turn in the conversation is still pending.
        if (!CanChallenge(turn) || conversation!.Turns.Any(item =>
                item.Status == ProjectAiChatTurnStatus.Pending))
            return NotFound(new { message = ProjectAiChatLocalization.AnswerChallengeUnavailable });
        try
        {
            var result = _challengeExecutionService.Evaluate(turn!.TurnId, turn.Answer, turn.Evidence, project, applicationUser, cancellationToken);
            // Matching by challenge id keeps a repeated request from adding a second turn for the
            // same challenge.
            var replay = conversation.Turns.FirstOrDefault(item => AiAnswerChallengeEvidenceBuilder.ContainsChallenge(item.Evidence, result.ChallengeId));
            if (replay != null) return Ok(new ProjectAiChatChallengeResponse(replay, result, true));
            // The origin links the new turn back to the challenged turn with the Challenge kind.
            var record = _challengeEvidenceBuilder.Build(result, project.UniqueIDAsString) with
            {
                TurnOrigin = new ProjectAiChatTurnOrigin(
                    turn.TurnId,
                    ProjectAiChatTurnOriginKind.Challenge,
                    null),
            };
            // Suggested actions are resolved after the origin is set, so the resolver sees the
            // finished record.
            record = record with
            {
                SuggestedActions = _suggestedActionResolver.Resolve(
                    record,
                    AiCapabilitySurface.ProjectChat,
                    null)
            };
            // The same generated id is passed to append and then to complete, tying both calls to
            // one turn.
            var responseId = Guid.NewGuid();
            var appended = await _historyStore.AppendTurnAsync(chatId, project.UniqueIDAsString, userId,
                AiAnswerChallengeLocalization.StoredQuestion, record, responseId, result.ChallengedUtc, cancellationToken);
            await _historyStore.CompleteTurnAsync(responseId, project.UniqueIDAsString, userId,
                AiAnswerChallengeLocalization.Summary(result), string.Empty, string.Empty, DateTime.UtcNow, cancellationToken);
            // Reloading returns the persisted, completed turn; if it cannot be found, the request
            // ends with 409.
            conversation = await _historyStore.GetAsync(chatId, project.UniqueIDAsString, userId, cancellationToken);
            var completed = conversation?.Turns.SingleOrDefault(item => item.TurnId == appended.Turn.TurnId);
            return completed == null
                ? StatusCode(StatusCodes.Status409Conflict, new { message = ProjectAiChatLocalization.AnswerChallengeFailed })
                : Ok(new ProjectAiChatChallengeResponse(completed, result, false));
        }
        catch (InvalidOperationException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(_logger, exception, nameof(ProjectAiChatController), nameof(ChallengeAnswer));
            return Conflict(new { message = ProjectAiChatLocalization.AnswerChallengeFailed });
        }
        catch (KeyNotFoundException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(_logger, exception, nameof(ProjectAiChatController), nameof(ChallengeAnswer));
            return NotFound(new { message = ProjectAiChatLocalization.AnswerChallengeUnavailable });
        }
    }
}
