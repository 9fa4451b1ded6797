using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// The injected services under the other names the pieces of this service call them by; each
    /// name is the same field (the constructor sets them through these names).
    /// </summary>
    public sealed partial class McpToolService
    {
        private McpToolCatalog abno { get => _catalog; init => _catalog = value; }
        private McpToolCatalog _toolCatalog => _catalog;
        private McpTestLibraryExportService abnp { get => _testLibraryExportService; init => _testLibraryExportService = value; }
        private McpProjectKnowledgeService abnq { get => _projectKnowledgeService; init => _projectKnowledgeService = value; }
        private SybeNix.WebMvcApplication.Code.AI.Actions.AiProjectActionService abnr { get => _aiActionService; init => _aiActionService = value; }
        private SybeNix.WebMvcApplication.Code.AI.Workbenches.IAiWorkbenchRouter abns { get => _aiWorkbenchRouter; init => _aiWorkbenchRouter = value; }
        private SybeNix.WebMvcApplication.Code.AI.Workbenches.IAiWorkbenchLaunchTicketService abnt { get => _aiWorkbenchLaunchTickets; init => _aiWorkbenchLaunchTickets = value; }
        private SybeNix.WebMvcApplication.Code.AI.Workbenches.AiWorkbenchResultReader abnu { get => _aiWorkbenchResults; init => _aiWorkbenchResults = value; }
        private SybeNix.WebMvcApplication.Code.AI.QualityLenses.IQualityLensStore abnv { get => _aiQualityLensStore; init => _aiQualityLensStore = value; }
        private SybeNix.WebMvcApplication.Code.AI.QualityLenses.QualityLensExecutionService abnw { get => _aiQualityLensExecution; init => _aiQualityLensExecution = value; }
        private SybeNix.WebMvcApplication.Code.AI.QualityLenses.QualityFlightRecorderService abnx { get => _aiFlightRecorder; init => _aiFlightRecorder = value; }
        private SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEvaluator abny { get => _aiAccessEvaluator; init => _aiAccessEvaluator = value; }
        private SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEvaluator _access => _aiAccessEvaluator;
        private SybeNix.WebMvcApplication.Code.AI.Glossary.ProjectGlossaryResolutionService abnz { get => _aiGlossaryResolution; init => _aiGlossaryResolution = value; }
        private SybeNix.WebMvcApplication.Code.AI.Investigations.AiInvestigationExecutionService aboa { get => _aiInvestigationExecution; init => _aiInvestigationExecution = value; }
        private SybeNix.WebMvcApplication.Code.AI.QuestionPacks.AiQuestionPackRunner abob { get => _aiQuestionPackRunner; init => _aiQuestionPackRunner = value; }
        private SybeNix.WebMvcApplication.Code.AI.Actions.AiActionAttachmentStagingService aboc { get => _aiActionAttachmentStaging; init => _aiActionAttachmentStaging = value; }
        private SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportService? abod { get => _requirementWordExportService; init => _requirementWordExportService = value; }
        private SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportTicketStore aboe { get => _requirementWordExportTicketStore; init => _requirementWordExportTicketStore = value; }
        private IWebHostEnvironment abof { get => _environment; init => _environment = value; }
        private IHttpContextAccessor abog { get => _httpContextAccessor; init => _httpContextAccessor = value; }
        private IHttpContextAccessor _httpAccessor => _httpContextAccessor;
        private SybeNix.WebMvcApplication.Code.Http.IViewRenderService? aboh { get => _viewRenderService; init => _viewRenderService = value; }
        private ILogger<McpToolService> aboi { get => _logger; init => _logger = value; }
    }
}
