/*
 * Immutable records capturing earlier question-and-answer turns of a project chat, each optionally
 * carrying the result references it cited and a summary of result counts and truncation.
 */
namespace RuntimeWebMain.AI.ProjectChat;

public sealed record ProjectAiChatConversationContextTurn(
    string Question,
    string Answer)
{
    /// <summary>
    /// Defaults to an empty array, so a turn built without references yields an empty list rather
    /// than null.
    /// </summary>
    public IReadOnlyList<ProjectAiChatConversationReference> ResultReferences { get; init; } =
        Array.Empty<ProjectAiChatConversationReference>();

    public ProjectAiChatConversationResultSummary? ResultSummary { get; init; }
}

public sealed record ProjectAiChatConversationReference(
    int Position,
    string SourceId,
    string SourceKind,
    string ObjectReference,
    string DisplayName,
    string? Entity = null,
    string? ObjectId = null)
{
    public string? ResultId { get; init; }

    public string? ResultTitle { get; init; }
}

/// <summary>
/// Holds counts exactly as supplied; nothing here relates the displayed counts to the authorized
/// match count.
/// </summary>
public sealed record ProjectAiChatConversationResultSummary(
    long AuthorizedMatchCount,
    int DisplayedRowCount,
    int VisibleSourceCount,
    bool IsTruncated);
