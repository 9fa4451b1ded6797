/*
 * Wires the project AI chat controller to its services. The constructor receives every
 * collaborator through dependency injection and stores each one in a field. The private properties
 * below then expose those same fields under additional names. No alias holds state of its own, so
 * a call through any name reaches the instance the constructor received. Swapping a service
 * therefore only means changing its constructor parameter and its field, while every alias follows
 * automatically.
 */
using Microsoft.AspNetCore.Authorization;
using RuntimeWebMain.AI.AnswerChallenge;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.AnswerChallenge;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Context;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.Investigations;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The injected services. The pieces of this controller call several of them under other
    /// names too; each such name is the same service.
    /// </summary>
    public sealed partial class ProjectAiChatController
    {
        /// <summary>
        /// Each parameter is stored unchanged, and the constructor does nothing beyond assignment.
        /// Services are therefore only used later, when an action method runs, never while the
        /// controller is being built.
        /// </summary>
        public ProjectAiChatController(
            IAuthorizationService authorizationService,
            ILogger<ProjectAiChatController> logger,
            ProjectAiChatAvailabilityService availabilityService,
            ProjectAiChatOrchestrator orchestrator,
            IProjectAiChatHistoryStore historyStore,
            ProjectAiChatExcelExportService excelExportService,
            AiProjectActionService actionService,
            AiProjectActionFeatureSettingsService actionSettings,
            ProjectAiContextResolver contextResolver,
            ProjectAiChatSuggestedActionResolver suggestedActionResolver,
            IAiWorkbenchRouter workbenchRouter,
            IAiWorkbenchLaunchTicketService workbenchLaunchTicketService,
            AiWorkbenchTargetLinkBuilder workbenchLinkBuilder,
            IAiAnswerPassportBuilder answerPassportBuilder,
            AiAnswerChallengeExecutionService challengeExecutionService,
            AiAnswerChallengeEvidenceBuilder challengeEvidenceBuilder,
            AiInvestigationExecutionService investigationExecutionService,
            AiQuestionPackRunner questionPackRunner,
            AiFeedbackService feedbackService,
            AiActionAttachmentStagingService actionAttachmentStagingService,
            AiApiRequestContextResolver apiContextResolver,
            ProjectAiKnowledgeGuidelineEditorService guidelineEditorService,
            RequirementWordExportService requirementWordExportService,
            RequirementWordExportTicketStore requirementWordExportTicketStore,
            ProjectAiChatMemorySettingsService memorySettings,
            AiQualityLensPreparationService aiQualityLensPreparationService)
        {
            // Each assignment targets the field named after its parameter, and the aliases below
            // return those fields. Renaming a field means updating each alias that reads it, or
            // the aliases will no longer compile.
            _authorizationService = authorizationService;
            _logger = logger;
            _availabilityService = availabilityService;
            _orchestrator = orchestrator;
            _historyStore = historyStore;
            _excelExportService = excelExportService;
            _actionService = actionService;
            _actionSettings = actionSettings;
            _contextResolver = contextResolver;
            _suggestedActionResolver = suggestedActionResolver;
            _workbenchRouter = workbenchRouter;
            _workbenchLaunchTicketService = workbenchLaunchTicketService;
            _workbenchLinkBuilder = workbenchLinkBuilder;
            _answerPassportBuilder = answerPassportBuilder;
            _challengeExecutionService = challengeExecutionService;
            _challengeEvidenceBuilder = challengeEvidenceBuilder;
            _investigationExecutionService = investigationExecutionService;
            _questionPackRunner = questionPackRunner;
            _feedbackService = feedbackService;
            _actionAttachmentStagingService = actionAttachmentStagingService;
            _apiContextResolver = apiContextResolver;
            _guidelineEditorService = guidelineEditorService;
            _requirementWordExportService = requirementWordExportService;
            _requirementWordExportTicketStore = requirementWordExportTicketStore;
            _memorySettings = memorySettings;
            _aiQualityLensPreparationService = aiQualityLensPreparationService;
        }

        /// <summary>
        /// This field is assigned once in the constructor, and because it is readonly no action
        /// method can replace it afterwards.
        /// </summary>
        private readonly AiQualityLensPreparationService _aiQualityLensPreparationService;

        /// <summary>
        /// Each alias is an expression-bodied getter, so it reads its field on every access and
        /// adds no copy or caching. Code using the alias and code using the field see the same
        /// object.
        /// </summary>
        private IAuthorizationService authorizationService => _authorizationService;
        /// <summary>
        /// This exposes the typed logger through the non-generic ILogger interface. Messages
        /// written through either name go to the same logger category.
        /// </summary>
        private ILogger _projectAiLogger => _logger;
        private ProjectAiChatAvailabilityService aiAccessEvaluator => _availabilityService;
        /// <summary>
        /// These three names all return the one history store. Turns completed, cancelled or failed
        /// through any of them land in the same store.
        /// </summary>
        private IProjectAiChatHistoryStore _chatStore => _historyStore;
        private IProjectAiChatHistoryStore _projectAiChatHistoryStore => _historyStore;
        private IProjectAiChatHistoryStore aiProjectChatConversationStore => _historyStore;
        private AiProjectActionService _actions => _actionService;
        /// <summary>
        /// Both names return the one action feature settings service, so a setting read through
        /// either name gives the same result.
        /// </summary>
        private AiProjectActionFeatureSettingsService _optionsAccessor => _actionSettings;
        private AiProjectActionFeatureSettingsService aiOperationOptions => _actionSettings;
        private ProjectAiContextResolver _projectAiContextReferenceResolver => _contextResolver;
        /// <summary>
        /// The ticket and link aliases return the same workbench services that the constructor
        /// received under their longer names.
        /// </summary>
        private IAiWorkbenchLaunchTicketService _workbenchTickets => _workbenchLaunchTicketService;
        private AiWorkbenchTargetLinkBuilder _workbenchLinks => _workbenchLinkBuilder;
        private AiInvestigationExecutionService aiInvestigationRunner => _investigationExecutionService;
        private AiQuestionPackRunner aiQuestionPackService => _questionPackRunner;
        /// <summary>
        /// Both names return the same API request context resolver, so context resolved through
        /// either name comes from one instance.
        /// </summary>
        private AiApiRequestContextResolver _aiApiRequestContextResolver => _apiContextResolver;
        private AiApiRequestContextResolver _aiCaller => _apiContextResolver;
        private ProjectAiKnowledgeGuidelineEditorService _knowledgeGuidelineEditorService => _guidelineEditorService;
        /// <summary>
        /// These two forward to Am and AppSettings rather than to constructor parameters, so their
        /// values are not supplied by this constructor.
        /// </summary>
        private ProjectAppManager SharedObjects => Am;
        private IAppSettings SettingsSet => AppSettings;
    }
}
