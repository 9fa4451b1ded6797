/*
 * Reports an execution's status together with an optional answer and optional provider and model
 * captions.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed record ProjectAiChatResultResponse(
   Guid ExecutionId,
   AiExecutionStatus Status,
   string? Answer,
   string? ProviderCaption,
   string? ModelCaption);
