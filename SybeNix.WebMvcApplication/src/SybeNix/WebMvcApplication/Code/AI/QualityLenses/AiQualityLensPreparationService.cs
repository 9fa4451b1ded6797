using System.Globalization;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QualityLenses;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.QualityLenses;

public enum AiQualityLensPreparationStatus
{
    Started,
    Conflict,
    NotFound,
    RequestInvalid,
    InputRejected,
    Unavailable
}

public readonly record struct AiQualityLensRunId(Guid Value);

/// <summary>A lens prepared from an answer and its first evaluation; the run id is the lens id.</summary>
public sealed record AiQualityLensPreparationRun(AiQualityLensRunId RunId, QualityLensEvaluationResult Evaluation);

/// <summary>
/// NetworkCallStarted tells whether a provider was called (none is: the lens is made from the answer's stored
/// query); Error carries a provider's error when one is.
/// </summary>
public sealed record AiQualityLensPreparationResult(
    AiQualityLensPreparationStatus Status,
    AiQualityLensPreparationRun? Run = null,
    bool WasExisting = false,
    bool NetworkCallStarted = false,
    string? ErrorMessage = null,
    AiErrorModel? Error = null);

/// <summary>
/// Prepares a quality lens from a succeeded chat answer, found by the turn's number in the chat store: the
/// answer's structured query becomes the user's personal lens (through the project's lens-create action, so its
/// checks and its idempotency hold; the question is the title), and the lens is evaluated for the first time.
/// </summary>
public sealed class AiQualityLensPreparationService(
    ProjectAiChatAvailabilityService availability,
    IProjectAiChatHistoryStore historyStore,
    AiProjectActionService actions,
    AiProjectActionFeatureSettingsService actionSettings,
    QualityLensExecutionService lensExecution)
{
    public async Task<AiQualityLensPreparationResult> PrepareFromTurnAsync(
        int sourceTurnId,
        string idempotencyKey,
        AiCapabilitySurface surface,
        Project project,
        User user,
        AiRequestContext requestContext,
        CancellationToken cancellationToken,
        bool routeAlreadyAuthorized = false)
    {
        if (sourceTurnId <= 0 || string.IsNullOrWhiteSpace(idempotencyKey))
            return new(AiQualityLensPreparationStatus.RequestInvalid);
        // Unless the caller's route checked it, the user needs chat access and the project's AI actions.
        if (!routeAlreadyAuthorized &&
            (!(await availability.EvaluateAccessAsync(project, user, AiAccessAction.Chat, true, cancellationToken)).IsAllowed ||
             !actionSettings.IsEffectiveEnabled(project)))
            return new(AiQualityLensPreparationStatus.NotFound);
        string userReference = user.ID.ToString(CultureInfo.InvariantCulture);
        ProjectAiChatTurn? turn = await historyStore.FindTurnAsync(sourceTurnId, project.UniqueIDAsString, userReference, cancellationToken);
        if (turn is null || turn.Status != ProjectAiChatTurnStatus.Succeeded)
            return new(AiQualityLensPreparationStatus.NotFound, ErrorMessage: QualityLensLocalization.SourceAnswerUnavailable);
        ProjectKnowledgeQueryPlan? plan = QualityLensPlanFactory.FromEvidence(turn.Evidence);
        if (plan is null)
            return new(AiQualityLensPreparationStatus.InputRejected, ErrorMessage: QualityLensLocalization.StructuredQueryRequired);

        string title = turn.Question.Trim();
        if (title.Length > 120) title = title[..119] + "…";
        var authorization = new AiActionAuthorizationContext(
            new AiActionActorBinding(project.UniqueIDAsString, user.ID, "quality-lens-preparation:" + userReference, AiCapabilitySurface.Web),
            actionSettings.IsEffectiveEnabled(project),
            new HashSet<string>([AiCapabilityIds.QualityLensCreate]));
        try
        {
            AiActionPreviewHandle preview = actions.Prepare(project, user, authorization, AiCapabilityIds.QualityLensCreate, idempotencyKey, new JObject
            {
                ["title"] = title,
                ["visibility"] = QualityLensVisibility.Personal.ToString(),
                ["displayMode"] = QualityLensDisplayMode.Table.ToString(),
                ["plan"] = JObject.FromObject(plan)
            });
            AiActionCommitHandle commit = actions.Commit(project, user, authorization, AiCapabilityIds.QualityLensCreate, preview.Token);
            Guid lensId = commit.Result["lensId"]!.Value<Guid>();
            QualityLensEvaluationResult? evaluation = await lensExecution.RefreshAsync(lensId, project, user, surface, cancellationToken, routeAlreadyAuthorized);
            return evaluation is null
                ? new(AiQualityLensPreparationStatus.NotFound)
                : new(AiQualityLensPreparationStatus.Started, new(new(lensId), evaluation), preview.IsReplay || commit.IsReplay);
        }
        catch (AiActionException exception)
        {
            return new(exception.Code switch
            {
                AiActionErrorCode.IdempotencyConflict or AiActionErrorCode.Conflict => AiQualityLensPreparationStatus.Conflict,
                AiActionErrorCode.InvalidRequest or AiActionErrorCode.InvalidArguments or AiActionErrorCode.Validation => AiQualityLensPreparationStatus.RequestInvalid,
                _ => AiQualityLensPreparationStatus.Unavailable
            }, ErrorMessage: exception.Message);
        }
    }
}
