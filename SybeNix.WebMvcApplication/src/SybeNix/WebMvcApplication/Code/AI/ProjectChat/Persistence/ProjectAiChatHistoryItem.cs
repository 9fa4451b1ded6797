/*
 * Summary record of one chat: title, pin state, timestamps and turn count.
 */
namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

public sealed record ProjectAiChatHistoryItem(
	Guid ChatId, string Title, bool IsPinned, DateTime CreatedUtc, DateTime ModifiedUtc, int TurnCount);
