/*
 * Bundles a chat turn with its answer-challenge result and a flag marking whether it was reused.
 */
using RuntimeWebMain.AI.AnswerChallenge;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed record ProjectAiChatChallengeResponse(
   ProjectAiChatTurn Turn,
   AiAnswerChallengeResult Result,
   bool IsReused);
