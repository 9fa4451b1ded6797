/*
 * Answers a submission with the new execution's id, status and creation time, plus the chat
 * history item and turn.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed record ProjectAiChatSubmitResponse(
   Guid ExecutionId,
   AiExecutionStatus Status,
   DateTime CreatedUtc,
   ProjectAiChatHistoryItem Chat,
   ProjectAiChatTurn Turn);
