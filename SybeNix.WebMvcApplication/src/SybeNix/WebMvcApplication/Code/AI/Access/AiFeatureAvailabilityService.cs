/*
 * Decides whether an AI feature is offered to a user. Access is evaluated first and a denial can
 * optionally be written to the audit store; capabilities are fetched only afterwards. A null
 * result means the feature is unavailable, whether because of a missing request context, denied
 * access, a disabled foundation or an unavailable scenario. The HttpContext overloads resolve the
 * request context and then delegate to the context-based method.
 */
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Access;

/// <summary>
/// Joins access control and the foundation's capabilities: an AI feature (named by its scenario
/// id) is available when the user may use the action and the scenario resolves to a profile.
/// </summary>
public sealed class AiFeatureAvailabilityService(
    AiAccessEvaluator accessEvaluator,
    AiCapabilitiesService capabilitiesService,
    AiApiRequestContextResolver contextResolver,
    IAiAuditStore auditStore)
{
    public async Task<AiAccessDecision> EvaluateAccessAsync(Project project, User user, AiAccessAction action, bool auditDenied, CancellationToken cancellationToken)
    {
        // The active-user requirement is always enforced here by passing true.
        AiAccessDecision decision = await accessEvaluator.EvaluateAsync(project, user, action, true, cancellationToken);
        // The evaluator denies a null project or user with InvalidContext, so the audit fields use
        // null-conditional access; only the project unique ID and the user's numeric ID are
        // recorded.
        if (!decision.IsAllowed && auditDenied)
        {
            await auditStore.WriteAsync(new AiAuditEvent
            {
                EventId = Guid.NewGuid(),
                TimeStampUtc = DateTime.UtcNow,
                EventKind = "ai-access-denied",
                ProjectReference = project?.UniqueIDAsString,
                UserReference = user?.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)
            }, cancellationToken);
        }
        return decision;
    }

    public Task<AiFoundationCapabilitiesModel?> GetAvailableCapabilitiesAsync(string featureKey, HttpContext context, Project project, User user, AiAccessAction action, bool auditDenied, CancellationToken cancellationToken) =>
        GetAvailableCapabilitiesForContextAsync(featureKey, contextResolver.Resolve(context), project, user, action, auditDenied, cancellationToken);

    public async Task<AiFoundationCapabilitiesModel?> GetAvailableCapabilitiesForContextAsync(string featureKey, AiRequestContext? context, Project project, User user, AiAccessAction action, bool auditDenied, CancellationToken cancellationToken)
    {
        // A null context returns before access is evaluated, so no denial audit is written in that
        // case.
        if (context is null || !(await EvaluateAccessAsync(project, user, action, auditDenied, cancellationToken)).IsAllowed)
            return null;
        AiFoundationCapabilitiesModel model = await capabilitiesService.GetAsync(featureKey, context, cancellationToken);
        // Both the enabled flag and scenario availability are required; otherwise the result is
        // null, just as for a denial.
        return model.IsEnabled && model.IsScenarioAvailable ? model : null;
    }

    /// <summary>
    /// Availability is simply whether the capabilities lookup returned a model.
    /// </summary>
    public async Task<bool> IsAvailableAsync(string featureKey, HttpContext context, Project project, User user, AiAccessAction action, bool auditDenied, CancellationToken cancellationToken) =>
        await GetAvailableCapabilitiesAsync(featureKey, context, project, user, action, auditDenied, cancellationToken) is not null;
}
