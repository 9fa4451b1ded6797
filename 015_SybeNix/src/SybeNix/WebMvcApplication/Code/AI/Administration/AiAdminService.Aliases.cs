namespace SybeNix.WebMvcApplication.Code.AI.Administration;

/// <summary>
/// The injected services under the other names the pieces of this service call them by; each
/// name is the same service.
/// </summary>
public sealed partial class AiAdminService
{
    private RuntimeWebMain.AI.IAiProfileStore wbz => profileStore;
    private RuntimeWebMain.AI.IAiProfileStore profiles => profileStore;
    private SybeNix.WebMvcApplication.Code.AI.Persistence.IAiProfileAdministrationStore wca => profileAdministrationStore;
    private SybeNix.WebMvcApplication.Code.AI.Secrets.IAiProtectedSecretAdministrationStore wcb => protectedSecretStore;
    private IAiFeatureSettingsStore wcc => featureSettingsStore;
    private SybeNix.WebMvcApplication.Code.AI.Persistence.IAiAuditStore wcd => auditStore;
    private SybeNix.WebMvcApplication.Code.AI.Governance.IAiGovernanceStore wce => governanceStore;
    private SybeNix.WebMvcApplication.Code.AI.Governance.IAiScenarioAssignmentStore wcf => assignmentStore;
    private SybeNix.WebMvcApplication.Code.AI.Reporting.IAiExecutionReportingStore wcg => reportingStore;
    private SybeNix.WebMvcApplication.Code.AI.Access.IAiAccessStore wch => accessStore;
    private SybeNix.WebMvcApplication.Code.AI.Evaluation.IAiEvaluationReportStore aiEvaluationAdminService => evaluationReportStore;
    private SybeNix.WebMvcApplication.Code.AI.Feedback.IAiFeedbackStore wcj => feedbackStore;
    private SybeNix.WebMvcApplication.Code.AI.Feedback.IAiEvaluationCandidateStore wck => evaluationCandidateStore;
    private SybeNix.WebMvcApplication.Code.AI.Feedback.IAiEvaluationCandidateStore aiFeedbackEvaluationCandidateStore => evaluationCandidateStore;
    private SybeNix.WebMvcApplication.Code.AI.Feedback.AiFeedbackEvaluationSuiteBuilder aiFeedbackEvaluationSuiteBuilder => feedbackEvaluationSuiteBuilder;
    private AiProfileProbeService wcm => probeService;
    private IAiProviderCatalog wcn => providerCatalog;
    private IAiProviderSetupStore wco => providerSetupStore;
    private IAiProviderSetupStore connections => providerSetupStore;
    private SybeNix.WebMvcApplication.Code.AI.Providers.Discovery.IAiProviderDiscoveryClient wcp => providerDiscoveryClient;
    private SybeNix.WebMvcApplication.Code.AI.Providers.Discovery.IAiProviderDiscoveryClient providerDiscoveryOrchestrator => providerDiscoveryClient;
    private SybeNix.WebMvcApplication.Code.AI.Actions.AiProjectActionFeatureSettingsService wcr => projectActionFeatureSettings;
    private Microsoft.Extensions.Logging.ILogger<AiAdminService>? wcs => logger;
    private Microsoft.Extensions.Hosting.IHostEnvironment env => hostEnvironment;

    private Task<SybeNix.WebMvcApplication.Code.AI.Providers.Discovery.AiDiscoveredModelInfo> ResolveSelectedModelAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider,
        AiSetupTemplate template,
        CancellationToken cancellationToken)
        => DiscoverSelectedProfileModelAsync(model, provider, template, cancellationToken);
}
