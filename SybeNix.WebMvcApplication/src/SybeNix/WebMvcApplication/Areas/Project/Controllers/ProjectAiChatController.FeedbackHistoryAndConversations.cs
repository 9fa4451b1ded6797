/*
 * Handles a project's AI chat feedback, chat history management and the static data for the chat
 * page. Every endpoint follows the same order. It resolves the project and user with
 * GetProjectAndUser and returns that failure result if there is one. It then checks AI access and
 * returns 404 when access is denied. Finally it calls the feedback service or the history store,
 * keyed by the project's UniqueIDAsString and the user's ID written in invariant culture. Handled
 * exceptions are logged through AiControllerExceptionDiagnostics: KeyNotFoundException becomes 404
 * and ArgumentException becomes 400.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NToastNotify;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Code.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Models;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    /// <summary>
    /// Removes the feedback stored for one turn of one chat. A denied AI check and a missing chat
    /// or turn both return 404, so the caller cannot tell the two cases apart.
    /// </summary>
    [HttpDelete("chats/{chatId:guid}/turns/{turnId:guid}/feedback")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> DeleteChatFeedback(Guid chatId, Guid turnId, CancellationToken cancellationToken)
    {
        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        // The whole tuple from GetProjectAndUser is passed along, including a failure result that
        // is known to be null at this point.
        if (!await IsAiAvailableAsync(
                (project, user, ensureFailureResult),
                AiAccessAction.Chat,
                cancellationToken))
            return NotFound();

        try
        {
            // Only KeyNotFoundException is caught here, so any other exception from the service
            // propagates to the pipeline.
            await _feedbackService.DeleteChatAsync(chatId, turnId, project, user, cancellationToken);
            return Ok(new { isSuccess = true });
        }
        catch (KeyNotFoundException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(DeleteChatFeedback));
            return NotFound();
        }
    }

    /// <summary>
    /// Saves feedback on a project action, identified by its audit id plus the capability named in
    /// the body. The state returned by the service is sent back as JSON. Access is gated by
    /// CanAccessProjectChatAsync rather than the AiAccessAction.Chat check that the chat endpoints
    /// use.
    /// </summary>
    [HttpPost("actions/{auditId:guid}/feedback")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> SaveActionFeedback(Guid auditId, [FromBody] ProjectAiFeedbackEditRequest request, CancellationToken cancellationToken)
    {
        // The body is checked before the project and user are resolved, so a missing body gets a
        // 400 even when that lookup would have failed.
        if (request is null) return BadRequest(new { errorMessage = AiFeedbackLocalization.Invalid });
        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        if (!await CanAccessProjectChatAsync(project, user, cancellationToken)) return NotFound();

        try
        {
            // Sentiment and reason go to the service exactly as the client sent them. Any
            // validation is left to the service, and an ArgumentException from it becomes a 400
            // with the generic localized message rather than the exception text.
            var state = await _feedbackService.SaveActionAsync(
                auditId, request.CapabilityId, project, user,
                request.Sentiment, request.Reason, cancellationToken);
            return Ok(state);
        }
        catch (ArgumentException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(SaveActionFeedback));
            return BadRequest(new { errorMessage = AiFeedbackLocalization.Invalid });
        }
        catch (KeyNotFoundException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(SaveActionFeedback));
            return NotFound();
        }
    }

    /// <summary>
    /// Deletes action feedback. The capability comes from the query string, not the body, and is
    /// passed to the service as given. A value the service rejects with ArgumentException becomes a
    /// 400.
    /// </summary>
    [HttpDelete("actions/{auditId:guid}/feedback")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> DeleteActionFeedback(Guid auditId, [FromQuery] string capabilityId, CancellationToken cancellationToken)
    {
        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        if (!await CanAccessProjectChatAsync(project, user, cancellationToken)) return NotFound();

        try
        {
            await _feedbackService.DeleteActionAsync(auditId, capabilityId, project, user, cancellationToken);
            return Ok(new { isSuccess = true });
        }
        catch (ArgumentException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(DeleteActionFeedback));
            return BadRequest(new { errorMessage = AiFeedbackLocalization.Invalid });
        }
        catch (KeyNotFoundException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(DeleteActionFeedback));
            return NotFound();
        }
    }

    private string CreateFeedbackListUrlTemplate()
    {
        // The replace ignores case, so the marker is still found whatever letter case the route
        // generator used when formatting it.
        return
            (this.Url.Action(
                nameof(this.ListChatFeedback),
                new
                {
                    chatId = FeedbackChatMarker
                }) ?? string.Empty)
            .Replace(
                FeedbackChatMarker.ToString(),
                "__chatId__",
                StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Same technique with two markers, replaced one after the other. The chat marker and the turn
    /// marker must have different text, or the first Replace would also overwrite the turn segment.
    /// </summary>
    private string CreateFeedbackTurnUrlTemplate()
    {
        return
            (this.Url.Action(
                nameof(this.SaveChatFeedback),
                new
                {
                    chatId = FeedbackChatMarker,
                    turnId = FeedbackTurnMarker
                }) ?? string.Empty)
            .Replace(
                FeedbackChatMarker.ToString(),
                "__chatId__",
                StringComparison.OrdinalIgnoreCase)
            .Replace(
                FeedbackTurnMarker.ToString(),
                "__turnId__",
                StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// For the route actions/{auditId}/feedback, the marker in that segment is swapped out, giving
    /// actions/__auditId__/feedback.
    /// </summary>
    private string CreateFeedbackActionUrlTemplate()
    {
        return
            (this.Url.Action(
                nameof(this.SaveActionFeedback),
                new { auditId = FeedbackAuditMarker }) ?? string.Empty)
            .Replace(FeedbackAuditMarker.ToString(), "__auditId__", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the stored chats for the current project and user as JSON, after the same AI
    /// availability check used by the other chat endpoints.
    /// </summary>
    [HttpGet("chats")]
    [Produces("application/json")]
    public async Task<IActionResult> History(CancellationToken cancellationToken)
    {
        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        if (!await IsAiAvailableAsync(
                (project, user, ensureFailureResult),
                AiAccessAction.Chat,
                cancellationToken))
            return NotFound();
            // The user id is written with the invariant culture so the store key does not depend
            // on the culture of the request.
            var chats = await _historyStore.ListAsync(project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), cancellationToken);
        return Ok(chats);
    }

    /// <summary>
    /// Loads one conversation. The store is queried with the project and user as well as the chat
    /// id, and a null result from the store becomes a 404.
    /// </summary>
    [HttpGet("chats/{chatId:guid}")]
    [Produces("application/json")]
    public async Task<IActionResult> Chat(Guid chatId, CancellationToken cancellationToken)
    {
        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        if (!await IsAiAvailableAsync(
                (project, user, ensureFailureResult),
                AiAccessAction.Chat,
                cancellationToken))
            return NotFound();
        var conversation = await _historyStore.GetAsync(chatId, project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), cancellationToken);
        // ReauthorizeConversationContext runs first, and RelocalizeSuggestedActions then works on
        // whatever conversation it returns.
        return conversation is null
            ? NotFound()
            : Ok(
                RelocalizeSuggestedActions(
                    ReauthorizeConversationContext(
                        conversation,
                        project,
                        user,
                        cancellationToken)));
    }

    /// <summary>
    /// Returns a new conversation built with record with-expressions, replacing only the Evidence
    /// of each turn. The conversation passed in is not changed.
    /// </summary>
    private ProjectAiChatConversation RelocalizeSuggestedActions(
        ProjectAiChatConversation conversation)
    {
        var localizedTurns = new List<ProjectAiChatTurn>();
        // For each turn, the suggested actions are run through the resolver's Relocalize. A
        // missing answer passport is filled with CreateLegacy, which receives the turn's original
        // evidence, not the relocalized copy. An existing passport is kept unchanged.
        localizedTurns.AddRange(conversation.Turns.Select(turn => turn with
        {
            Evidence = turn.Evidence with
            {
                SuggestedActions = this._suggestedActionResolver.Relocalize(turn.Evidence.SuggestedActions),
                AnswerPassport = turn.Evidence.AnswerPassport
                                 ?? this._answerPassportBuilder.CreateLegacy(turn.Evidence)
            }
        }));

        // The collection expression copies the relocalized turns into the Turns property, keeping
        // the same order as the stored turns.
        var localizedConversation = conversation with { Turns = [.. localizedTurns] };
        return localizedConversation;
    }

    /// <summary>
    /// Renames a chat. Title validation happens in the history store, not here.
    /// </summary>
    [HttpPost("chats/{chatId:guid}/rename")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> Rename(Guid chatId, [FromBody] ProjectAiChatRenameRequest request, CancellationToken cancellationToken)
    {
        // A null body means no title was sent, so the missing-title message is returned.
        if (request is null)
            return BadRequest(new { errorMessage = AiWebLocalization.MissingChatTitle });

        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        if (!await IsAiAvailableAsync(
                (project, user, ensureFailureResult),
                AiAccessAction.Chat,
                cancellationToken))
            return NotFound();
        try
        {
            await _historyStore.RenameAsync(chatId, project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), request.Title, cancellationToken);
        }
        catch (ArgumentException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(Rename));
            // Unlike the feedback endpoints, the exception's own message is sent to the client as
            // the error text.
            return BadRequest(new { errorMessage = exception.Message });
        }
        catch (KeyNotFoundException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(Rename));
            return NotFound();
        }

        // Success is reported only after RenameAsync completes without a handled exception.
        return Ok(new { isSuccess = true });
    }

    /// <summary>
    /// Sets or clears the pinned flag of a chat from the body's IsPinned value. Only a missing chat
    /// is mapped, to 404.
    /// </summary>
    [HttpPost("chats/{chatId:guid}/pin")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> Pin(Guid chatId, [FromBody] ProjectAiChatPinRequest request, CancellationToken cancellationToken)
    {
        if (request is null)
            return BadRequest(new { errorMessage = AiWebLocalization.MissingPinStatus });

        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        if (!await IsAiAvailableAsync(
                (project, user, ensureFailureResult),
                AiAccessAction.Chat,
                cancellationToken))
            return NotFound();
        try
        {
            await _historyStore.SetPinnedAsync(chatId, project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), request.IsPinned, cancellationToken);
        }
        catch (KeyNotFoundException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(Pin));
            return NotFound();
        }

        return Ok(new { isSuccess = true });
    }

    /// <summary>
    /// Deletes a chat for the current project and user. A chat the store cannot find for that pair
    /// becomes a 404.
    /// </summary>
    [HttpDelete("chats/{chatId:guid}")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> Delete(Guid chatId, CancellationToken cancellationToken)
    {
        var (project, user, ensureFailureResult) = GetProjectAndUser();
        if (ensureFailureResult is not null) return ensureFailureResult;
        if (!await IsAiAvailableAsync(
                (project, user, ensureFailureResult),
                AiAccessAction.Chat,
                cancellationToken))
            return NotFound();
        try
        {
            await _historyStore.DeleteAsync(chatId, project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), cancellationToken);
        }
        catch (KeyNotFoundException exception)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(
                this._logger,
                exception,
                nameof(ProjectAiChatController),
                nameof(Delete));
            return NotFound();
        }

        return Ok(new { isSuccess = true });
    }

    /// <summary>
    /// Marks the turn tied to an execution as finished with a failure. AiExecutionStatus.Cancelled
    /// maps to a Cancelled turn, and every other status maps to Error. A null error is replaced by
    /// a model with AiErrorCode.Unknown before CreateSafeErrorMessage runs. The completion time is
    /// taken from UtcNow.
    /// </summary>
    private Task PersistTerminalFailureAsync(Guid executionId, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiExecutionStatus executionStatus, AiErrorModel? error, CancellationToken cancellationToken)
        => _historyStore.FailTurnAsync(
            executionId,
            project.UniqueIDAsString,
            user.ID.ToString(CultureInfo.InvariantCulture),
            executionStatus == AiExecutionStatus.Cancelled ? ProjectAiChatTurnStatus.Cancelled : ProjectAiChatTurnStatus.Error,
            CreateSafeErrorMessage(error ?? new AiErrorModel
            {
                Code = AiErrorCode.Unknown
            }),
            DateTime.UtcNow,
            cancellationToken);

    /// <summary>
    /// Builds the capability cards in a fixed order. Ask, search and investigate cards always come
    /// first. A briefings card follows only when question packs exist, then the lenses card, which
    /// is always added. Word export and project actions cards come last, each only when its flag is
    /// set. With every flag false there are 4 cards, and with all true there are 7.
    /// </summary>
    private static IReadOnlyList<ProjectAiCapabilityCardViewModel> CreateCapabilityCards(
        bool hasQuestionPacks,
        bool projectActionsAvailable,
        bool requirementWordExportAvailable,
        string qualityLensesUrl)
    {
        var cards = new List<ProjectAiCapabilityCardViewModel>();
        // Local helper that maps positional arguments onto card properties. The action text fills
        // ActionText and draft fills DraftQuestion. The caption slot carries a short kind string
        // such as "example", "link" or "actions".
        void Add(
            string id,
            string icon,
            string title,
            string copy,
            string caption,
            string action,
            string draft)
        {
            cards.Add(new ProjectAiCapabilityCardViewModel
            {
                Id = id,
                Icon = icon,
                Title = title,
                Copy = copy,
                Caption = caption,
                ActionText = action,
                DraftQuestion = draft
            });
        }

        // Capability ids are string literals, so they must match whatever ids the consumers of
        // these cards expect.
        Add(
            "project.knowledge.query",
            "bi-chat-square-text",
            ProjectAiChatLocalization.CapabilityAskTitle,
            ProjectAiChatLocalization.CapabilityAskDescription,
            "example",
            ProjectAiChatLocalization.CapabilityTryQuestion,
            ProjectAiChatLocalization.CapabilityAskExample);
        Add(
            "project.knowledge.content-search",
            "bi-search",
            ProjectAiChatLocalization.CapabilitySearchTitle,
            ProjectAiChatLocalization.CapabilitySearchDescription,
            "example",
            ProjectAiChatLocalization.CapabilityTryQuestion,
            ProjectAiChatLocalization.CapabilitySearchExample);
        Add(
            "project.ai-investigation.run",
            "bi-signpost-split",
            ProjectAiChatLocalization.CapabilityInvestigateTitle,
            ProjectAiChatLocalization.CapabilityInvestigateDescription,
            "investigation",
            ProjectAiChatLocalization.CapabilityPrepareInvestigation,
            ProjectAiChatLocalization.CapabilityInvestigateExample);

        // The briefings card reuses the id of the first card, so Id alone does not identify a card
        // in the list. Its draft is a fixed literal rather than localized text.
        if (hasQuestionPacks)
            Add(
                "project.knowledge.query",
                "bi-collection",
                ProjectAiChatLocalization.CapabilityBriefingsTitle,
                ProjectAiChatLocalization.CapabilityBriefingsDescription,
                "section",
                ProjectAiChatLocalization.CapabilityOpenBriefings,
                "ProjectAiQuestionPacksTitle");

        // For this card the draft slot carries the quality lenses URL passed in, not a question,
        // and the caption is "link".
        Add(
            "project.quality-lens.read",
            "bi-speedometer2",
            ProjectAiChatLocalization.CapabilityLensesTitle,
            ProjectAiChatLocalization.CapabilityLensesDescription,
            "link",
            ProjectAiChatLocalization.CapabilityOpenLenses,
            qualityLensesUrl);

        // Cards with an empty draft supply no question text, unlike the example cards above.
        if (requirementWordExportAvailable)
            Add(
                "project.requirement.word-export",
                "bi-file-earmark-word",
                ProjectAiChatLocalization.CapabilityRequirementWordExportTitle,
                ProjectAiChatLocalization.CapabilityRequirementWordExportDescription,
                "word-export",
                ProjectAiChatLocalization.OpenRequirementWordExport,
                string.Empty);

        // This card is added last, so when all flags are set the project actions card is the final
        // entry.
        if (projectActionsAvailable)
            Add(
                "project.test-case.create",
                "bi-lightning-charge",
                ProjectAiChatLocalization.CapabilityActionsTitle,
                ProjectAiChatLocalization.CapabilityActionsDescription,
                "actions",
                ProjectAiChatLocalization.OpenProjectActions,
                string.Empty);

        return cards;
    }

    /// <summary>
    /// Returns every intent in ProjectAiChatIntentCatalog.All, in catalog order, followed by six
    /// fixed examples. Each example is built from an id and localized question, title, description
    /// and caption strings. The ids of the appended examples are not checked against the catalog's
    /// ids.
    /// </summary>
    private static IReadOnlyList<RuntimeWebMain.AI.ProjectChat.ProjectAiChatIntent> CreateExamples()
    {
        return
        [
            ..RuntimeWebMain.AI.ProjectChat.ProjectAiChatIntentCatalog.All,
            new(
                "test-runs-by-status-chart",
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestRunStatusExampleQuestion,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestRunStatusExampleTitle,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestRunStatusExampleDescription,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestRunStatusExampleCaption),
            new(
                "test-results-by-outcome-chart",
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestResultExampleQuestion,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestResultExampleTitle,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestResultExampleDescription,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestResultExampleCaption),
            new(
                "test-run-quality-history",
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.HistoryExampleQuestion,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.HistoryExampleTitle,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.HistoryExampleDescription,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.HistoryExampleCaption),
            new(
                "release-risk-snapshot",
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.ReleaseRiskExampleQuestion,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.ReleaseRiskExampleTitle,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.ReleaseRiskExampleDescription,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.ReleaseRiskExampleCaption),
            new(
                "test-failure-clusters",
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.FailureClusterExampleQuestion,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.FailureClusterExampleTitle,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.FailureClusterExampleDescription,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.FailureClusterExampleCaption),
            new(
                "requirements-without-visible-tests",
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TraceabilityExampleQuestion,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TraceabilityExampleTitle,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TraceabilityExampleDescription,
                RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TraceabilityExampleCaption)
        ];
    }
}
