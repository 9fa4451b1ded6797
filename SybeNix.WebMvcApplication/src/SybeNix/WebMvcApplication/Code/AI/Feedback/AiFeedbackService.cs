/*
 * Records, lists and deletes a user's sentiment feedback on successful project chat answers and on
 * committed project actions. Each public method first proves that the caller owns the chat or the
 * action audit event, through the history store or the audit store. It then derives the project
 * and actor references and a subject string through AiFeedbackScopeHasher. The feedback store is
 * only called after that check. Both save methods validate the sentiment/reason pair before any
 * store lookup, and the service keeps no state of its own beyond the injected stores and clock.
 */
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.Feedback;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback;

/// <summary>
/// Owner-bound public mutations are intentionally separate from runtime-only capture.
/// A feedback row always carries the accountable actor/project from the authenticated context.
/// </summary>
public sealed record AiFeedbackPublicState(
    Guid? TurnId,
    Guid? AuditId,
    AiFeedbackSentiment Sentiment,
    AiFeedbackReason Reason,
    DateTime ModifiedUtc);

/// <summary>Never stores prompts, answers, citations or action outputs.</summary>
public sealed class AiFeedbackService
{
    private readonly IAiFeedbackStore store;
    private readonly IProjectAiChatHistoryStore historyStore;
    private readonly IAiAuditStore auditStore;
    private readonly TimeProvider timeProvider;

    public AiFeedbackService(IAiFeedbackStore store, IProjectAiChatHistoryStore historyStore,
        IAiAuditStore auditStore, TimeProvider timeProvider)
    { this.store = store; this.historyStore = historyStore; this.auditStore = auditStore; this.timeProvider = timeProvider; }

    public async Task<IReadOnlyList<AiFeedbackPublicState>> ListChatAsync(Guid chatId,
        Project project, User user, CancellationToken cancellationToken)
    {
        ProjectAiChatConversation conversation = await GetOwnedConversationAsync(chatId, project, user, cancellationToken);
        (string projectRef, string actorRef) = Scope(project, user);
        IReadOnlyList<AiFeedbackRecord> rows = await store.ListOwnedAsync(projectRef, actorRef, cancellationToken);
        // ToDictionary throws if the store returns two rows with the same subject pseudonym, so
        // this relies on at most one row per subject for a project and actor.
        Dictionary<string, AiFeedbackRecord> bySubject = rows.ToDictionary(item => item.SubjectPseudonym, StringComparer.Ordinal);
        // The result follows the order of conversation.Turns. It keeps only succeeded turns whose
        // hashed subject has a row, so the caller's rows for other chats are dropped.
        return conversation.Turns
            .Where(turn => turn.Status == ProjectAiChatTurnStatus.Succeeded)
            .Select(turn => (turn, subject: AiFeedbackScopeHasher.Subject(ChatSubject(chatId, turn.TurnId))))
            .Where(item => bySubject.ContainsKey(item.subject))
            .Select(item => ToPublic(bySubject[item.subject], item.turn.TurnId))
            .ToArray();
    }

    public async Task<AiFeedbackPublicState> SaveChatAsync(Guid chatId, Guid turnId, Project project, User user,
        AiFeedbackSentiment sentiment, AiFeedbackReason reason, CancellationToken cancellationToken)
    {
        ValidateChoice(sentiment, reason);
        ProjectAiChatConversation conversation = await GetOwnedConversationAsync(chatId, project, user, cancellationToken);
        // Feedback can only be given on a turn in this chat that succeeded. A missing, pending or
        // failed turn gives the same KeyNotFoundException.
        ProjectAiChatTurn turn = conversation.Turns.FirstOrDefault(item => item.TurnId == turnId && item.Status == ProjectAiChatTurnStatus.Succeeded)
            ?? throw new KeyNotFoundException("Die bewertbare Chatantwort wurde nicht gefunden.");
        (string projectRef, string actorRef) = Scope(project, user);
        DateTime now = UtcNow();
        // The same timestamp is passed three times, and the last argument is that time plus 180
        // days. For example, saving at 10:00 UTC gives an expiry of 10:00 UTC 180 days later.
        AiFeedbackRecord record = await store.UpsertAsync(new AiFeedbackRecord(Guid.NewGuid(), projectRef, actorRef,
            AiFeedbackScopeHasher.Subject(ChatSubject(chatId, turnId)), "project-ai-chat-v1",
            "project.knowledge.query", AiFeedbackResultKind.ChatAnswer, sentiment, reason, Outcome(turn),
            AiFeedbackSurface.ChatRail, now, now, now.AddDays(180d)), cancellationToken);
        // Chat feedback is reported with the turn id and a null audit id.
        return ToPublic(record, turnId);
    }

    public async Task DeleteChatAsync(Guid chatId, Guid turnId, Project project, User user,
        CancellationToken cancellationToken)
    {
        ProjectAiChatConversation conversation = await GetOwnedConversationAsync(chatId, project, user, cancellationToken);
        // Deletion uses the same rule as saving. A turn that cannot be rated is reported as not
        // found rather than silently ignored.
        if (!conversation.Turns.Any(item => item.TurnId == turnId && item.Status == ProjectAiChatTurnStatus.Succeeded))
            throw new KeyNotFoundException("Die bewertbare Chatantwort wurde nicht gefunden.");
        (string projectRef, string actorRef) = Scope(project, user);
        await store.DeleteOwnedAsync(projectRef, actorRef, AiFeedbackScopeHasher.Subject(ChatSubject(chatId, turnId)), cancellationToken);
    }

    public async Task<AiFeedbackPublicState> SaveActionAsync(Guid auditId, string capabilityId, Project project, User user,
        AiFeedbackSentiment sentiment, AiFeedbackReason reason, CancellationToken cancellationToken)
    {
        ValidateChoice(sentiment, reason);
        AiAuditEvent audit = await GetOwnedActionAuditAsync(auditId, capabilityId, project, user, cancellationToken);
        (string projectRef, string actorRef) = Scope(project, user);
        DateTime now = UtcNow();
        // The outcome is fixed to ActionCommitted, because GetOwnedActionAuditAsync only returns
        // events of kind project-action-committed.
        AiFeedbackRecord record = await store.UpsertAsync(new AiFeedbackRecord(Guid.NewGuid(), projectRef, actorRef,
            AiFeedbackScopeHasher.Subject(ActionSubject(audit.EventId)), "garravio.ai.project-action",
            capabilityId, AiFeedbackResultKind.Action, sentiment, reason, AiFeedbackOutcomeClass.ActionCommitted,
            AiFeedbackSurface.ActionBubble, now, now, now.AddDays(180d)), cancellationToken);
        return ToPublic(record, auditId: auditId);
    }

    public async Task DeleteActionAsync(Guid auditId, string capabilityId, Project project, User user,
        CancellationToken cancellationToken)
    {
        // The returned event is discarded. The call is only there to throw when the audit is
        // missing, foreign or bound to another capability.
        await GetOwnedActionAuditAsync(auditId, capabilityId, project, user, cancellationToken);
        (string projectRef, string actorRef) = Scope(project, user);
        await store.DeleteOwnedAsync(projectRef, actorRef, AiFeedbackScopeHasher.Subject(ActionSubject(auditId)), cancellationToken);
    }

    private async Task<ProjectAiChatConversation> GetOwnedConversationAsync(Guid chatId, Project project,
        User user, CancellationToken cancellationToken)
    {
        // An empty chat id is rejected before any store access.
        if (chatId == Guid.Empty) throw new ArgumentException("Der Chatbezug fehlt.");
        // The lookup is scoped by the raw project id and the invariant-culture user id. A null
        // result, whether the chat does not exist or is not visible to this pair, becomes
        // KeyNotFoundException.
        ProjectAiChatConversation conversation = await historyStore.GetAsync(chatId, project.UniqueIDAsString,
            user.ID.ToString(CultureInfo.InvariantCulture), cancellationToken);
        return conversation ?? throw new KeyNotFoundException("Der Chat wurde nicht gefunden.");
    }

    private async Task<AiAuditEvent> GetOwnedActionAuditAsync(Guid auditId, string capabilityId, Project project,
        User user, CancellationToken cancellationToken)
    {
        // The capability id must resolve in AiCapabilityCatalog. An unknown id is an argument
        // error, not a not-found error.
        if (auditId == Guid.Empty || AiCapabilityCatalog.Get(capabilityId) is null)
            throw new ArgumentException("Der Aktionsbezug ist ungültig.");
        AiAuditEvent audit = await auditStore.GetAsync(auditId, cancellationToken);
        // Every mismatch throws the same KeyNotFoundException: missing event, wrong kind, other
        // project, other user, or a capabilityId in the metadata that is absent or different. So
        // the caller cannot tell a foreign action from a missing one.
        if (audit is null || !string.Equals(audit.EventKind, "project-action-committed", StringComparison.Ordinal) ||
            !string.Equals(audit.ProjectReference, project.UniqueIDAsString, StringComparison.Ordinal) ||
            !string.Equals(audit.UserReference, user.ID.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal) ||
            !audit.Metadata.TryGetValue("capabilityId", out string? bound) || !string.Equals(bound, capabilityId, StringComparison.Ordinal))
            throw new KeyNotFoundException("Die bewertbare Projektaktion wurde nicht gefunden.");
        return audit;
    }

    /// <summary>
    /// Complete maps to ChatComplete and Insufficient maps to ChatInsufficient. Any other
    /// completeness, or a missing answer passport, maps to ChatNeedsReview.
    /// </summary>
    private static AiFeedbackOutcomeClass Outcome(ProjectAiChatTurn turn) =>
        turn.Evidence.AnswerPassport?.Completeness == RuntimeWebMain.AI.AnswerPassport.AiAnswerPassportCompleteness.Complete
            ? AiFeedbackOutcomeClass.ChatComplete
            : turn.Evidence.AnswerPassport?.Completeness == RuntimeWebMain.AI.AnswerPassport.AiAnswerPassportCompleteness.Insufficient
                ? AiFeedbackOutcomeClass.ChatInsufficient
                : AiFeedbackOutcomeClass.ChatNeedsReview;

    /// <summary>
    /// Both values must be defined enum members. Positive must carry reason None, and Negative must
    /// carry a reason other than None. For example, Negative with None is rejected, while other
    /// defined sentiments pass with any defined reason.
    /// </summary>
    private static void ValidateChoice(AiFeedbackSentiment sentiment, AiFeedbackReason reason)
    {
        if (!Enum.IsDefined(sentiment) || !Enum.IsDefined(reason) ||
            (sentiment == AiFeedbackSentiment.Positive && reason != AiFeedbackReason.None) ||
            (sentiment == AiFeedbackSentiment.Negative && reason == AiFeedbackReason.None))
            throw new ArgumentException("Die Feedbackauswahl ist ungültig.");
    }

    /// <summary>
    /// Callers set only one of turnId or auditId, so the public state says whether it belongs to a
    /// chat turn or an action.
    /// </summary>
    private static AiFeedbackPublicState ToPublic(AiFeedbackRecord record, Guid? turnId = null, Guid? auditId = null) =>
        new(turnId, auditId, record.Sentiment, record.Reason, record.ModifiedUtc);

    /// <summary>
    /// Store queries use the hasher's output for the project and actor, not the raw project id or
    /// user id.
    /// </summary>
    private static (string Project, string Actor) Scope(Project project, User user) =>
        (AiFeedbackScopeHasher.Project(project.UniqueIDAsString), AiFeedbackScopeHasher.Actor(user.ID.ToString(CultureInfo.InvariantCulture)));

    /// <summary>
    /// The D format writes each Guid as 32 hex digits with hyphens, giving "chat:&lt;chat
    /// id&gt;:turn:&lt;turn id&gt;". Both ids are needed, so the same turn id in another chat
    /// yields a different subject.
    /// </summary>
    private static string ChatSubject(Guid chatId, Guid turnId) => $"chat:{chatId:D}:turn:{turnId:D}";

    /// <summary>
    /// The "action:" prefix keeps action subjects apart from chat subjects before hashing.
    /// </summary>
    private static string ActionSubject(Guid auditId) => $"action:{auditId:D}";

    /// <summary>
    /// Time comes from the injected TimeProvider, so a fixed provider gives a fixed timestamp and
    /// expiry.
    /// </summary>
    private DateTime UtcNow() => timeProvider.GetUtcNow().UtcDateTime;
}
