/*
 * Turns a chat answer's evidence into an optional workbench navigation action. The intent router
 * matches the question and context to a capability, then the workbench router prepares a launch
 * with the chat's context references, and only after that check is the action built from the
 * matched capability's fields.
 */
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.Workbenches;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>
/// Offers at most one workbench next to a chat answer: the workbench whose phrases the question
/// matches, and only when the router would let this user open it with the chat's context.
/// </summary>
public sealed class ProjectAiWorkbenchSuggestionService(IAiWorkbenchRouter router)
{
    /// <summary>
    /// The intent router is created with the service rather than injected, so it carries no
    /// per-request state from the caller.
    /// </summary>
    private readonly AiWorkbenchIntentRouter intentRouter = new();

    public async Task<ProjectAiChatSuggestedAction?> ResolveAsync(ProjectAiChatEvidenceSet evidence, Project project, User user, CancellationToken cancellationToken)
    {
        AiWorkbenchIntentMatch? match = intentRouter.Resolve(evidence.Intent.Question, evidence.Context);
        if (match is null)
            return null;

        // A chat with no context sends an empty reference list; each reference keeps only its
        // entity and id.
        var references = evidence.Context?.References.Select(reference => new ProjectAiContextReference(reference.Entity, reference.Id)).ToArray() ?? [];
        AiWorkbenchPrepareResult prepared = await router.PrepareAsync(
            new AiWorkbenchLaunchRequest(match.Capability.CapabilityId, new ProjectAiContextEnvelope("project-ai-context/v1", references)),
            project, user, cancellationToken);
        // Only the Unavailable status drops the suggestion; every other prepare status still lets
        // it through.
        if (prepared.Status == AiWorkbenchPrepareStatus.Unavailable)
            return null;

        AiWorkbenchCapability capability = match.Capability;
        // The action id is the capability id prefixed with "workbench:". Confirmation is always
        // required, while a provider request is flagged only for provider-backed capabilities.
        return new ProjectAiChatSuggestedAction(
            "workbench:" + capability.CapabilityId,
            capability.CapabilityId,
            ProjectAiChatSuggestedActionMode.Navigation,
            capability.Title,
            capability.Description,
            new Dictionary<string, string> { ["capabilityId"] = capability.CapabilityId },
            RequiresProviderRequest: capability.IsProviderBacked,
            RequiresConfirmation: true);
    }
}
