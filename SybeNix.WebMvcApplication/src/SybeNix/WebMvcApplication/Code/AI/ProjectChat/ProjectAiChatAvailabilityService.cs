using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Administration;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat
{
    /// <summary>
    /// Checks whether the project-aware AI chat is available for a project and current user.
    /// </summary>
    public sealed class ProjectAiChatAvailabilityService
    {
        /// <summary>
        /// Both dependencies arrive through the constructor and are stored without checks; every
        /// member delegates to one of them and keeps no state of its own.
        /// </summary>
        private readonly AiFeatureAvailabilityService featureAvailability;
        private readonly AiConfigurationHealthService configurationHealth;

        /// <summary>
        /// Initializes a new instance of the AI chat availability checker.
        /// </summary>
        /// <param name="featureAvailabilityService">The access and health aggregation service.</param>
        /// <param name="configurationHealthService">The AI configuration health inspection service.</param>
        public ProjectAiChatAvailabilityService(
            AiFeatureAvailabilityService featureAvailabilityService,
            AiConfigurationHealthService configurationHealthService)
        {
            featureAvailability = featureAvailabilityService;
            configurationHealth = configurationHealthService;
        }

        /// <summary>
        /// Inspects AI configuration health independently from access-control availability.
        /// </summary>
        /// <param name="projectReference">The optional external reference of the selected project.</param>
        /// <param name="cancellationToken">The token that cancels project-wide configuration lookup.</param>
        /// <returns>The secret-free configuration health report.</returns>
        public Task<AiConfigurationHealthReport> GetConfigurationHealthAsync(
            string projectReference,
            CancellationToken cancellationToken)
        {
            // Health inspection runs apart from access evaluation, so a report can be produced
            // even for a user who would be denied; the project reference may be absent.
            return configurationHealth.InspectAsync(projectReference, cancellationToken);
        }

        /// <summary>
        /// Evaluates one AI feature access action.
        /// </summary>
        public Task<AiAccessDecision> EvaluateAccessAsync(
            Project project,
            User user,
            AiAccessAction action,
            bool auditDenied,
            CancellationToken cancellationToken)
        {
            // Passes straight through to the shared service; auditDenied decides whether a denial
            // is persisted, so callers that only probe visibility can avoid writing audit entries.
            return featureAvailability.EvaluateAccessAsync(project, user, action, auditDenied, cancellationToken);
        }

        /// <summary>
        /// Builds the neutral capability payload for the authorized project AI chat being opened.
        /// </summary>
        public async Task<AiFoundationCapabilitiesModel> GetAvailableCapabilitiesAsync(
            HttpContext context,
            Project project,
            User user,
            AiAccessAction action,
            bool auditDenied,
            CancellationToken cancellationToken)
        {
            // The literal "project-ai-chat-v1" is the feature key passed to the shared
            // availability service; it must match the key used in IsAvailableAsync, or the
            // capabilities built here would describe a different feature than the one that was
            // checked.
            AiFoundationCapabilitiesModel model = await featureAvailability.GetAvailableCapabilitiesAsync(
                "project-ai-chat-v1",
                context,
                project,
                user,
                action,
                auditDenied,
                cancellationToken);
            return model;
        }

        /// <summary>
        /// Evaluates whether the project AI chat is available to the user and runtime.
        /// </summary>
        /// <param name="context">The current HTTP context.</param>
        /// <param name="project">The authorized selected project.</param>
        /// <param name="user">The current user.</param>
        /// <param name="action">The protected action being checked.</param>
        /// <param name="auditDenied">Whether to persist a denied access decision.</param>
        /// <param name="cancellationToken">The token that cancels model and permission checks.</param>
        /// <returns>True when the feature may be shown and used.</returns>
        public async Task<bool> IsAvailableAsync(
            HttpContext context,
            Project project,
            User user,
            AiAccessAction action,
            bool auditDenied,
            CancellationToken cancellationToken)
        {
            // Uses the same "project-ai-chat-v1" key as GetAvailableCapabilitiesAsync so the
            // yes/no answer and the capability payload come from one feature definition; changing
            // one key without the other splits them.
            bool result = await featureAvailability.IsAvailableAsync(
                "project-ai-chat-v1",
                context,
                project,
                user,
                action,
                auditDenied,
                cancellationToken);
            return result;
        }
    }
}
