namespace SybeNix.WebMvcApplication.Code.AI.Administration;

/// <summary>
/// The injected services under the other names the pieces of this service call them by; each
/// name is the same service.
/// </summary>
public sealed partial class AiAdminService
{
    private RuntimeWebMain.AI.IAiProfileStore profiles => profileStore;
    private SybeNix.WebMvcApplication.Code.AI.Feedback.IAiEvaluationCandidateStore aiFeedbackEvaluationCandidateStore => evaluationCandidateStore;
    private SybeNix.WebMvcApplication.Code.AI.Feedback.AiFeedbackEvaluationSuiteBuilder aiFeedbackEvaluationSuiteBuilder => feedbackEvaluationSuiteBuilder;
    private IAiProviderSetupStore connections => providerSetupStore;
    private Microsoft.Extensions.Hosting.IHostEnvironment env => hostEnvironment;

    private Task<SybeNix.WebMvcApplication.Code.AI.Providers.Discovery.AiDiscoveredModelInfo> ResolveSelectedModelAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider,
        AiSetupTemplate template,
        CancellationToken cancellationToken)
        => DiscoverSelectedProfileModelAsync(model, provider, template, cancellationToken);
}
