/*
 * Declares the stored history of a project's AI chat, with every read and write scoped by a
 * project reference and a user reference together. A turn is opened by AppendTurnAsync under an
 * execution id the caller supplies. It is later closed by CompleteTurnAsync or FailTurnAsync,
 * which find it by that same execution id rather than by chat id. ContainsExecutionAsync looks up
 * such an id, and the other members list, load, rename, pin and delete whole chats. The status
 * enum records how a turn ended and maps several names onto the same stored values.
 */
using RuntimeWebMain.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

public interface IProjectAiChatHistoryStore
{
    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<ProjectAiChatHistoryItem>> ListAsync(
        string projectReference,
        string userReference,
        System.Threading.CancellationToken cancellationToken);

    System.Threading.Tasks.Task<ProjectAiChatConversation> GetAsync(
        System.Guid chatId,
        string projectReference,
        string userReference,
        System.Threading.CancellationToken cancellationToken);

    System.Threading.Tasks.Task<bool> ContainsExecutionAsync(
        System.Guid executionId,
        string projectReference,
        string userReference,
        System.Threading.CancellationToken cancellationToken);

    /// <summary>
    /// The turn stored under a number (its row in the store) in one of the user's chats of the
    /// project; null when there is none there.
    /// </summary>
    System.Threading.Tasks.Task<ProjectAiChatTurn> FindTurnAsync(
        long turnNumber,
        string projectReference,
        string userReference,
        System.Threading.CancellationToken cancellationToken);

    /// <summary>
    /// The chat id may be null only here; every other chat-level member requires one. The store is
    /// given the creation time by the caller and does not read a clock.
    /// </summary>
    System.Threading.Tasks.Task<ProjectAiChatTurnAppendResult> AppendTurnAsync(
        System.Guid? chatId,
        string projectReference,
        string userReference,
        string question,
        ProjectAiChatEvidenceSet? evidence,
        System.Guid executionId,
        System.DateTime createdUtc,
        System.Threading.CancellationToken cancellationToken);

    /// <summary>
    /// Stores the answer with its provider and model captions, and the completion time comes from
    /// the caller. The model caption may be null, but the provider caption may not.
    /// </summary>
    System.Threading.Tasks.Task CompleteTurnAsync(
        System.Guid executionId,
        string projectReference,
        string userReference,
        string answer,
        string providerCaption,
        string? modelCaption,
        System.DateTime completedUtc,
        System.Threading.CancellationToken cancellationToken);

    /// <summary>
    /// How the turn ended is given by status, and errorMessage may be null.
    /// </summary>
    System.Threading.Tasks.Task FailTurnAsync(
        System.Guid executionId,
        string projectReference,
        string userReference,
        ProjectAiChatTurnStatus status,
        string? errorMessage,
        System.DateTime completedUtc,
        System.Threading.CancellationToken cancellationToken);

    System.Threading.Tasks.Task RenameAsync(
        System.Guid chatId,
        string projectReference,
        string userReference,
        string title,
        System.Threading.CancellationToken cancellationToken);

    System.Threading.Tasks.Task SetPinnedAsync(
        System.Guid chatId,
        string projectReference,
        string userReference,
        bool isPinned,
        System.Threading.CancellationToken cancellationToken);

    System.Threading.Tasks.Task DeleteAsync(
        System.Guid chatId,
        string projectReference,
        string userReference,
        System.Threading.CancellationToken cancellationToken);
}

/// <summary>
/// Numbering starts at 1, so default(ProjectAiChatTurnStatus), which is 0, matches no named member.
/// </summary>
public enum ProjectAiChatTurnStatus
{
    Pending = 1,
    Succeeded = 2,
    Failed = 3,
    Cancelled = 4,
    Rejected = 5,
    /// <summary>
    /// These aliases add names without adding values: Error is 3 like Failed, and Complete is 2
    /// like Succeeded.
    /// </summary>
    Error = Failed,
    Complete = Succeeded,
    // The store keeps a partial or cut-off answer as a succeeded turn.
    Incomplete = Succeeded,
    /// <summary>
    /// Four names share the value 2, so a switch can list only one of them as a case label.
    /// Converting 2 back to a name may return any of the four.
    /// </summary>
    Truncated = Succeeded
}
