/*
 * Links a chat turn to its parent turn and origin kind.
 */
namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>
/// ActionId stays null unless an action is given.
/// </summary>
public sealed record ProjectAiChatTurnOrigin(Guid ParentTurnId, ProjectAiChatTurnOriginKind Kind, string? ActionId = null);
