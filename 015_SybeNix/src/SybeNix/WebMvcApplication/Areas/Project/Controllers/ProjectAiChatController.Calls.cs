using System.Text.Json;
using RuntimeWebMain.AI.Investigations;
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
    }
}
