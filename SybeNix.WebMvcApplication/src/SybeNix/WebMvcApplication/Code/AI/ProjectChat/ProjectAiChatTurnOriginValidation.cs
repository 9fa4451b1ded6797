/*
 * Checks, before the submission goes ahead, that a follow-up claiming to come from an earlier turn
 * fits that turn's state. Validate looks up the parent turn in the conversation. It accepts a
 * retry of a succeeded turn, a regeneration of a failed or cancelled turn with the same question,
 * and a suggested action from a succeeded turn. Every other case throws ArgumentException with a
 * localized message. ProjectAiChatSubmission groups the receipt, evidence, chat summary and turn
 * into one result.
 */
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>
/// Prüft, ob ein Retry/Regeneration oder ein bestätigter Wechsel logisch
/// aus der vom Besucher ausgelösten Frage dieses Chats kommen darf.
/// </summary>
public sealed class ProjectAiChatTurnOriginValidator
{
	private readonly ProjectAiChatSuggestedActionResolver suggestedActionResolver;

	public ProjectAiChatTurnOriginValidator(ProjectAiChatSuggestedActionResolver suggestedActionResolver)
	{
		this.suggestedActionResolver = suggestedActionResolver;
	}

	/// <summary>
	/// Returns null when no origin is requested and the origin unchanged when it is accepted, and
	/// otherwise throws; the parent must exist in the given conversation.
	/// </summary>
	public ProjectAiChatTurnOrigin? Validate(
		ProjectAiChatConversation conversation, ProjectAiChatTurnOrigin? requestedOrigin, string message)
	{
		if (requestedOrigin is null)
		{
			return null;
		}
		if (conversation is null || requestedOrigin.ParentTurnId == Guid.Empty)
		{
			throw new ArgumentException(ProjectAiChatLocalization.TurnOriginUnavailable);
		}
		ProjectAiChatTurn? parent = conversation.Turns
			.FirstOrDefault(turn => turn.TurnId == requestedOrigin.ParentTurnId);
		if (parent is null)
		{
			throw new ArgumentException(ProjectAiChatLocalization.TurnOriginUnavailable);
		}
		switch (requestedOrigin.Kind)
		{
			// A retry is allowed only from a succeeded parent and only without an action id; a set
			// action id breaks to the final throw.
			case ProjectAiChatTurnOriginKind.Retry when parent.Status == ProjectAiChatTurnStatus.Succeeded:
				if (!string.IsNullOrWhiteSpace(requestedOrigin.ActionId))
				{
					break;
				}
				return requestedOrigin;
			// A regeneration must repeat the parent's question exactly, compared ordinally against
			// the trimmed message, and must carry no action id.
			case ProjectAiChatTurnOriginKind.Regenerate when parent.Status is
				ProjectAiChatTurnStatus.Failed or ProjectAiChatTurnStatus.Cancelled:
				if (string.Equals(parent.Question, message.Trim(), StringComparison.Ordinal) &&
					string.IsNullOrWhiteSpace(requestedOrigin.ActionId))
				{
					return requestedOrigin;
				}
				break;
			// The helper throws by itself when the action does not check out.
			case ProjectAiChatTurnOriginKind.SuggestedAction when parent.Status == ProjectAiChatTurnStatus.Succeeded:
				ValidateSuggestedProviderAction(parent, requestedOrigin.ActionId, message);
				return requestedOrigin;
		}
		// Reached by each kind and status combination not matched above and by each break.
		throw new ArgumentException(ProjectAiChatLocalization.TurnOriginUnavailable);
	}

	/// <summary>
	/// The action must exist on the parent's evidence under the given id and, after relocalizing,
	/// be a provider request whose question argument equals the trimmed message; for example, the
	/// argument "Why?" accepts the message " Why? " but not "why?".
	/// </summary>
	private void ValidateSuggestedProviderAction(ProjectAiChatTurn parent, string? actionId, string message)
	{
		var action = parent.Evidence.SuggestedActions
			.FirstOrDefault(item => string.Equals(item.ActionId, actionId, StringComparison.Ordinal));
		var relocalized = action is null ? null : suggestedActionResolver.Relocalize(action);
		if (relocalized?.Mode != ProjectAiChatSuggestedActionMode.ProviderRequest ||
			!relocalized.RequiresProviderRequest ||
			!relocalized.Arguments.TryGetValue(
				"question", out string? questionArgument) ||
			!string.Equals(questionArgument, message.Trim(), StringComparison.Ordinal))
		{
			throw new ArgumentException(ProjectAiChatLocalization.SuggestedActionUnavailable);
		}
	}
}

public sealed record ProjectAiChatSubmission(
	SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiExecutionReceiptModel Receipt,
	ProjectAiChatEvidenceSet Evidence,
	ProjectAiChatHistoryItem Chat,
	ProjectAiChatTurn Turn);
