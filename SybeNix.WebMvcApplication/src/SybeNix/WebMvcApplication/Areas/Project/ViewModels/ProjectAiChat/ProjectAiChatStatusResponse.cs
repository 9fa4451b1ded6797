/*
 * Reports an execution's status, an optional error message and whether it can still be cancelled.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed record ProjectAiChatStatusResponse(
   Guid ExecutionId,
   AiExecutionStatus Status,
   string? ErrorMessage,
   bool CanCancel);
