/*
 * Request bodies for project AI chat: feedback on a capability, and a two-step action where
 * prepare sends arguments under an idempotency key and commit names a preview token.
 */
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed class ProjectAiFeedbackEditRequest
{
   public string CapabilityId { get; init; } = string.Empty;

   public RuntimeWebMain.AI.Feedback.AiFeedbackSentiment Sentiment { get; init; }

   public RuntimeWebMain.AI.Feedback.AiFeedbackReason Reason { get; init; }
}

public sealed class ProjectAiChatActionPrepareRequest
{
   public string CapabilityId { get; init; } = string.Empty;

   public string IdempotencyKey { get; init; } = string.Empty;

   /// <summary>
   /// Starts as an empty JObject, so a body without arguments yields no properties instead of null.
   /// </summary>
   public JObject Arguments { get; init; } = new();
}

public sealed class ProjectAiChatActionCommitRequest
{
   public string CapabilityId { get; init; } = string.Empty;

   public string PreviewToken { get; init; } = string.Empty;
}
