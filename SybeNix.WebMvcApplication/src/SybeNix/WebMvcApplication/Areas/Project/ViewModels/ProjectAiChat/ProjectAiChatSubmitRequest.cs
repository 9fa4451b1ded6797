/*
 * Body of a chat message submission: an optional existing chat ID, the message text, optional
 * context, and optional data linking the new turn to an earlier one.
 */
using System;

using Newtonsoft.Json.Linq;

using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed class ProjectAiChatSubmitRequest
{
   public Guid? ChatId { get; init; }

   public string Message { get; init; } = string.Empty;

   public ProjectAiContextEnvelope? Context { get; init; }

   public Guid? ParentTurnId { get; init; }

   public ProjectAiChatTurnOriginKind? OriginKind { get; init; }

   public string? SuggestedActionId { get; init; }

   /// <summary>
   /// Builds an origin only when both ParentTurnId and OriginKind are set, passing
   /// SuggestedActionId through even if it is null; with ParentTurnId set but OriginKind missing,
   /// the result is null.
   /// </summary>
   public ProjectAiChatTurnOrigin? CreateTurnOrigin()
   {
      if (ParentTurnId is null || OriginKind is null) return null;
      return new ProjectAiChatTurnOrigin(ParentTurnId.Value, OriginKind.Value, SuggestedActionId);
   }
}
