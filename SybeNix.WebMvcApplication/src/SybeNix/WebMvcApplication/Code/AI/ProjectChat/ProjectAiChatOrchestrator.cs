/*
 * Submits a user's project chat message to the AI gateway, and lets the same user poll or cancel
 * only executions recorded in their own chat history. A submission binds and checks the request
 * context, then loads the stored conversation if a chat id is given. It keeps the earlier turns
 * that still qualify and trims them to the memory limits. It then builds the evidence in stages
 * (glossary, collected evidence, guidelines, suggested actions, turn origin, answer passport),
 * sends the request and records the turn. The gateway execution and the history store are the
 * shared state: a recorded turn is what later authorizes GetAsync and CancelAsync.
 */
using System.Globalization;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.Glossary;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.Context;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

public sealed class ProjectAiChatOrchestrator(
    IProjectAiChatEvidenceCollector evidenceCollector,
    ProjectAiChatRequestFactory requestFactory,
    IProjectAiChatHistoryStore historyStore,
    IAiGateway gateway,
    AiApiRequestContextResolver contextResolver,
    AiKnowledgeGuidelineResolutionService knowledgeGuidelines,
    ProjectGlossaryResolutionService glossary,
    ProjectAiContextResolver projectAiContextResolver,
    ProjectAiChatSuggestedActionResolver suggestedActionResolver,
    ProjectAiChatTurnOriginValidator turnOriginValidator,
    ProjectAiWorkbenchSuggestionService workbenchSuggestionService,
    IAiAnswerPassportBuilder answerPassportBuilder,
    ProjectAiChatMemorySettingsService memorySettings,
    ProjectAiChatConversationWindowBuilder conversationWindowBuilder,
    ProjectAiChatConversationReferenceBuilder conversationReferenceBuilder,
    Microsoft.Extensions.Logging.ILogger<ProjectAiChatOrchestrator>? logger = null)
{
    /// <summary>
    /// Returns the gateway receipt together with the final evidence and the chat and turn stored
    /// for it.
    /// </summary>
    public async Task<ProjectAiChatSubmission> SubmitAsync(
        Guid? chatId,
        string message,
        ProjectAiContextEnvelope? contextEnvelope,
        ProjectAiChatTurnOrigin requestedOrigin,
        Project project,
        User user,
        HttpContext httpContext,
        int maximumOutputTokens,
        int? providerMaximumContextTokens,
        CancellationToken cancellationToken)
    {
        // Checking the bound context first means a caller whose context does not match fails
        // before any history is read.
        AiRequestContext boundContext = ResolveBoundContext(project, user, httpContext);

        ProjectAiChatConversation? storedConversation = null;
        // A null chat id starts a new conversation, so no history is loaded and AppendTurnAsync
        // receives null.
        if (chatId is not null)
        {
            storedConversation = await historyStore.GetAsync(
                chatId.Value, project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), cancellationToken);
            // The lookup is keyed by project and user, so another user's chat looks the same as a
            // missing one and both are reported as unauthorized.
            if (storedConversation is null)
                throw Unauthorized(AiWebLocalization.ProjectChatWrongSession);

            // A chat may have only one pending turn; a second submission while one runs is refused
            // before any evidence work is done.
            if (storedConversation.Turns.Any(turn => turn.Status == ProjectAiChatTurnStatus.Pending))
                throw new InvalidOperationException(AiWebLocalization.ProjectChatRequestRunning);
        }

        ProjectAiChatTurnOrigin preparedTurnOrigin =
            turnOriginValidator.Validate(storedConversation, requestedOrigin, message);
        // Keeps only succeeded turns with a non-blank answer whose stored context still resolves
        // for this user. For example, three turns where one failed and one points at an entity the
        // user can no longer resolve leave one turn. With no conversation the window is empty.
        ProjectAiChatConversationContextTurn[] conversationWindow =
            storedConversation?.Turns
                .Where(turn => turn.Status == ProjectAiChatTurnStatus.Succeeded
                    && !string.IsNullOrWhiteSpace(turn.Answer))
                .Where(turn => IsStoredContextAuthorized(
                    turn.Evidence.Context,
                    project,
                    user,
                    cancellationToken))
                .Select(turn => conversationReferenceBuilder.Create(
                    turn.Question, turn.Answer!, turn.Evidence))
                .ToArray()
            ?? [];
        // The window is trimmed to limits derived from the provider's context size, and this
        // bounded list is what both evidence collection and the request use.
        IReadOnlyList<ProjectAiChatConversationContextTurn> boundedWindow =
            conversationWindowBuilder.Build(
                conversationWindow,
                memorySettings.GetEffectiveLimits(providerMaximumContextTokens));

        ProjectGlossaryResolution glossaryResolution = await glossary.ResolveAsync(
            project,
            message,
            CultureInfo.CurrentUICulture.Name,
            cancellationToken);
        // Evidence is collected for the glossary's canonical text, not for the raw message.
        ProjectAiChatEvidenceSet evidence = await evidenceCollector.CollectAsync(
            glossaryResolution.CanonicalText,
            boundedWindow,
            contextEnvelope,
            project,
            user,
            boundContext,
            cancellationToken);
        // The question is set back to the exact text the user typed, so the stored turn keeps
        // their wording while the glossary resolution travels alongside it.
        evidence = evidence with
        {
            Intent = evidence.Intent with { Question = message },
            GlossaryResolution = glossaryResolution
        };

        AiKnowledgeGuidelineResolution guidelineResolution = await knowledgeGuidelines.ResolveAsync(
            project,
            "project-ai-chat-v1",
            boundContext,
            cancellationToken);
        evidence = AiKnowledgeGuidelineChatEvidenceAugmenter.Add(evidence, guidelineResolution);

        ProjectAiChatSuggestedAction? workbenchSuggestion =
            await workbenchSuggestionService.ResolveAsync(
                evidence, project, user, cancellationToken);
        // The workbench suggestion, if any, is passed as a one-element array; otherwise null is
        // passed.
        evidence = evidence with
        {
            SuggestedActions = suggestedActionResolver.Resolve(
                evidence,
                AiCapabilitySurface.ProjectChat,
                workbenchSuggestion is null ? null : new[] { workbenchSuggestion })
        };
        evidence = evidence with { TurnOrigin = preparedTurnOrigin };

        // The passport is rebuilt after every other evidence change so that it reflects all of
        // them; moving this step earlier would leave later changes out of it.
        evidence = evidence with
        {
            AnswerPassport = answerPassportBuilder.Refresh(evidence)
        };
        // A fresh id per submission gives each request its own prompt namespace, and the same
        // string is passed for both namespace arguments.
        Guid promptCacheId = Guid.NewGuid();
        string promptNamespace = $"project-chat-{promptCacheId.ToString("N", CultureInfo.InvariantCulture)}";
        AiExecutionRequestModel request = requestFactory.Create(
            evidence,
            promptNamespace,
            promptNamespace,
            maximumOutputTokens,
            boundedWindow);
        // The execution exists from here on. If recording the turn fails, no stored turn
        // references it, so GetAsync and CancelAsync would refuse it; the catch below cancels it
        // instead.
        AiExecutionReceiptModel receipt = await gateway.SubmitAsync(request, boundContext, cancellationToken);
        try
        {
            ProjectAiChatTurnAppendResult result = await historyStore.AppendTurnAsync(
                chatId,
                project.UniqueIDAsString,
                user.ID.ToString(CultureInfo.InvariantCulture),
                evidence.Intent.Question,
                evidence,
                receipt.ExecutionId,
                receipt.CreatedUtc,
                cancellationToken);
            return new ProjectAiChatSubmission(receipt, evidence, result.Chat, result.Turn);
        }
        catch (Exception persistenceException)
        {
            try
            {
                // CancellationToken.None lets the cleanup run even when the request's own token
                // has already been cancelled.
                await gateway.CancelAsync(
                    receipt.ExecutionId,
                    boundContext,
                    CancellationToken.None);
            }
            catch (AiGatewayException cleanupException)
            {
                // Only gateway failures during cleanup are logged and swallowed. Any other
                // exception from the cancel call replaces the original persistence error.
                AiHandledExceptionLogger.Log(
                    logger,
                    cleanupException,
                    "AI project-chat cleanup could not cancel the orphaned execution.");
            }

            // Rethrows the persistence exception unchanged once cleanup has been attempted.
            throw;
        }
    }

    /// <summary>
    /// Checks ownership against the chat history before the bound context is resolved and the
    /// gateway is queried.
    /// </summary>
    public async Task<AiExecutionSnapshotModel> GetAsync(
        Guid executionId,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        await EnsureChatExecutionAsync(executionId, project, user, cancellationToken);
        return await gateway.GetAsync(
            executionId,
            ResolveBoundContext(project, user, httpContext),
            cancellationToken);
    }

    public async Task CancelAsync(
        Guid executionId,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        await EnsureChatExecutionAsync(executionId, project, user, cancellationToken);
        await gateway.CancelAsync(
            executionId,
            ResolveBoundContext(project, user, httpContext),
            cancellationToken);
    }

    /// <summary>
    /// An execution counts as owned only when a stored turn for this project and user records its
    /// id; otherwise the call fails as unauthorized.
    /// </summary>
    private async Task EnsureChatExecutionAsync(
        Guid executionId,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        bool owns = await historyStore.ContainsExecutionAsync(
            executionId, project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), cancellationToken);
        if (!owns)
            throw Unauthorized(AiWebLocalization.ProjectChatExecutionWrongContext);
    }

    /// <summary>
    /// The resolved context must belong to an application user, and its project and user references
    /// must match the route's project and user. The project id is compared ignoring case and the
    /// user id exactly; user ID 42 must appear as "42".
    /// </summary>
    private AiRequestContext ResolveBoundContext(
        Project project,
        User user,
        HttpContext httpContext)
    {
        AiRequestContext context = contextResolver.Resolve(httpContext)
            ?? throw Unauthorized(AiWebLocalization.ProjectContextUnavailable);
        string userReference = user.ID.ToString(CultureInfo.InvariantCulture);
        if (context.CallerKind != AiCallerKind.ApplicationUser
            || !string.Equals(context.ProjectReference, project.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(context.UserReference, userReference, StringComparison.Ordinal))
        {
            throw Unauthorized(AiWebLocalization.ProjectContextMismatch);
        }

        return context;
    }

    private static AiGatewayException Unauthorized(string message)
    {
        return new AiGatewayException(new AiErrorModel
        {
            Code = AiErrorCode.Unauthorized,
            Message = message
        });
    }

    /// <summary>
    /// Re-resolves a stored turn's context references, tagged "stored-chat", to confirm the user
    /// may still see them. The resolver's result is discarded, since only whether it throws
    /// matters. A missing snapshot or one with no references passes. An ArgumentException drops the
    /// turn from the window, while any other exception propagates and fails the whole submission.
    /// </summary>
    private bool IsStoredContextAuthorized(
        ProjectAiContextSnapshot? snapshot,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        if (snapshot is null || snapshot.References.Count == 0)
            return true;
        try
        {
            projectAiContextResolver.Resolve(
                new ProjectAiContextEnvelope(
                    snapshot.Version,
                    snapshot.References.Select(reference => new ProjectAiContextReference(
                        reference.Entity,
                        reference.Id,
                        "stored-chat")).ToArray()),
                project,
                user,
                cancellationToken);
            return true;
        }
        catch (ArgumentException exception)
        {
            AiHandledExceptionLogger.Log(
                logger,
                exception,
                "Stored AI project-chat context is no longer authorized and was omitted.");
            return false;
        }
    }
}
