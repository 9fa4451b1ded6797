/*
 * Turns a chat question and the earlier turns of the conversation into a semantic planning result;
 * the status enum separates a plan from an unmapped question or an unavailable planner.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public interface IProjectKnowledgeSemanticPlanner
{
    /// <summary>
    /// Clarification is off unless the caller passes true.
    /// </summary>
    Task<ProjectKnowledgeSemanticPlanningResult> CreatePlanAsync(
        string question,
        IReadOnlyList<ProjectAiChatConversationContextTurn> previousTurns,
        AiRequestContext context,
        CancellationToken cancellationToken,
        bool includeClarification = false);
}

public enum ProjectKnowledgeSemanticPlanningStatus
{
    Planned = 1,
    NotMapped = 2,
    Unavailable = 3
}
