using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI.Investigations;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>Helpers the pieces of this controller call: the JSON body, the full-text searches, status texts.</summary>
    public sealed partial class ProjectAiChatController
    {
        private static readonly JsonSerializerOptions RequestJsonOptions = new(JsonSerializerDefaults.Web);

        /// <summary>The request body read as JSON; null when it is empty or no valid JSON of that shape.</summary>
        private async Task<T?> ReadJsonAsync<T>(CancellationToken cancellationToken) where T : class
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<T>(Request.Body, RequestJsonOptions, cancellationToken);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private KnowledgeBaseFulltextRuntimeFactory CreateKnowledgeBaseFulltextRuntimeFactory() => new();

        /// <summary>The investigation status as the page names it.</summary>
        private static string ToString(AiInvestigationStatus status) => status switch
        {
            AiInvestigationStatus.Draft => ProjectAiInvestigationLocalization.Draft,
            AiInvestigationStatus.Running => ProjectAiInvestigationLocalization.Running,
            AiInvestigationStatus.Succeeded => ProjectAiInvestigationLocalization.Succeeded,
            AiInvestigationStatus.Cancelled => ProjectAiInvestigationLocalization.Cancelled,
            AiInvestigationStatus.Failed => ProjectAiInvestigationLocalization.Failed,
            _ => status.ToString()
        };

        /// <summary>The gateway's error answer, with the wait before a retry read through the given member.</summary>
        private IActionResult MapGatewayError(AiErrorModel error, Func<AiErrorModel, int?> getRetryAfter)
        {
            error.RetryAfterSeconds = getRetryAfter(error);
            return MapGatewayError(error);
        }

        /// <summary>
        /// After a provider call for a project, the AI references held live for it are dropped. This server
        /// holds none between requests (each request resolves its context references anew), so there is
        /// nothing to drop.
        /// </summary>
        private static void InvalidateLiveProjectAiReferences(Guid projectId)
        {
        }
    }
}
