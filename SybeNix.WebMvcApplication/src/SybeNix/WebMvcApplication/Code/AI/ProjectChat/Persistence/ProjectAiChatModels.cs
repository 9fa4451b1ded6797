/*
 * Immutable records for a stored project AI chat: a conversation holding its list of turns, and
 * the pair returned when a new turn is appended.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

/// <summary>
/// As records, these compare by value across every field and are changed through with-expressions,
/// which copy them rather than mutating them.
/// </summary>
public sealed record ProjectAiChatConversation(Guid ChatId,
    string Title,
    bool IsPinned,
    DateTime CreatedUtc,
    DateTime ModifiedUtc,
    IReadOnlyList<ProjectAiChatTurn> Turns);

public sealed record ProjectAiChatTurn(Guid TurnId,
    int SequenceNumber,
    Guid ExecutionId,
    ProjectAiChatTurnStatus Status,
    string Question,
    string Answer,
    RuntimeWebMain.AI.ProjectChat.ProjectAiChatEvidenceSet Evidence,
    string ProviderCaption,
    string ModelCaption,
    string ErrorMessage,
    DateTime CreatedUtc,
    DateTime? CompletedUtc);

public sealed record ProjectAiChatTurnAppendResult(ProjectAiChatHistoryItem Chat,
    ProjectAiChatTurn Turn);
