/*
 * Registers the AI execution stack with dependency injection: settings, clock and options, the
 * SqlCe-backed stores, policy and governance services, the gateway and processor, provider
 * adapters, discovery clients, the API authorization policy and the background worker. Nearly all
 * services are singletons, and AutomationDraftOrchestrator is scoped. Several concrete classes are
 * registered once and exposed under their interfaces through factories, so each interface resolves
 * to that same instance.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.WebMvcApplication.Code.AI.AutomationDraft;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Code.AI.Health;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenAI;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenAICompatible;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;
using SybeNix.WebMvcApplication.Code.AI.Reporting;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

public static class AiExecutionServiceCollectionExtensions
{
    public static IServiceCollection AddAiExecutionFoundation(
        this IServiceCollection services,
        IAiSettings settings)
    {
        // The caller's settings object is registered as IAiSettings. The clock is the system
        // TimeProvider, and AiExecutionOptions is a default-constructed instance.
        services.AddSingleton(settings);
        services.AddSingleton(TimeProvider.System);
        services.AddSingleton(new AiExecutionOptions());
        services.AddSingleton<SqlCeAiExecutionStore>();
        // Forwarding the interface to the concrete singleton means the store and its interface
        // share one instance.
        services.AddSingleton<IAiExecutionStore>(provider =>
            provider.GetRequiredService<SqlCeAiExecutionStore>());
        services.AddSingleton<SqlCeAiExecutionAttachmentStore>();
        services.AddSingleton<IAiExecutionAttachmentStore>(provider =>
            provider.GetRequiredService<SqlCeAiExecutionAttachmentStore>());
        // One attachment store instance serves both the execution attachment interface and the
        // action attachment interface.
        services.AddSingleton<IAiActionAttachmentStore>(provider =>
            provider.GetRequiredService<SqlCeAiExecutionAttachmentStore>());
        services.AddSingleton<IAiScenarioResolver, SqlCeAiScenarioResolver>();
        services.AddSingleton<SqlCeAiGovernanceStore>();
        services.AddSingleton<IAiGovernanceStore>(provider =>
            provider.GetRequiredService<SqlCeAiGovernanceStore>());
        services.AddSingleton<IAiScenarioAssignmentStore, SqlCeAiScenarioAssignmentStore>();
        services.AddSingleton<IAiExecutionReportingStore, SqlCeAiExecutionReportingStore>();
        services.AddSingleton<AiFoundationHealthService>();
        services.AddSingleton<AiGovernanceAdmissionService>();
        services.AddSingleton<AiPolicyEvaluator>();
        services.AddSingleton<IAiExecutionContentResolver, DefaultAiExecutionContentResolver>();
        services.AddSingleton<AiExecutionService>();
        // IAiGateway resolves to the same AiExecutionService singleton that was registered
        // directly.
        services.AddSingleton<IAiGateway>(provider =>
            provider.GetRequiredService<AiExecutionService>());
        services.AddSingleton<AiExecutionProcessor>();
        // The gateway checks access through the evaluator; the processor picks one adapter per
        // provider kind.
        services.AddSingleton<IAiExecutionAccessAuthorizer>(provider =>
            provider.GetRequiredService<AiAccessEvaluator>());
        // Each adapter is added as another IAiProviderAdapter, so resolving
        // IEnumerable<IAiProviderAdapter> yields all three in this registration order.
        services.AddSingleton<IAiProviderAdapter, OpenAiCompatibleProviderAdapter>();
        services.AddSingleton<IAiProviderAdapter, OpenAiProviderAdapter>();
        services.AddSingleton<IAiProviderAdapter, OpenRouterProviderAdapter>();
        services.AddSingleton<IOpenRouterDiscoveryClient, OpenRouterDiscoveryClient>();
        services.AddSingleton<IAiProviderDiscoveryClient, AiProviderDiscoveryClient>();
        services.AddSingleton<AiExecutionConcurrencyLimiter>();
        services.AddSingleton<AiApiRequestContextResolver>();
        services.AddSingleton<AiCapabilitiesService>();
        // Scoped, unlike the surrounding registrations, so one orchestrator is created per scope.
        services.AddScoped<AutomationDraftOrchestrator>();
        services.AddSingleton<IAuthorizationHandler, AiApiAuthorizationHandler>();
        services.AddAuthorization(authorization =>
        {
            // AiApiPolicy requires an authenticated user from one of the three named schemes,
            // together with AiApiAuthorizationRequirement, which is passed to the registered
            // IAuthorizationHandler instances.
            authorization.AddPolicy("AiApiPolicy", policy =>
            {
                policy.RequireAuthenticatedUser();
                policy.AddAuthenticationSchemes(
                    "AdminScheme",
                    "ProjectScheme",
                    "ApiKeyAuthentication");
                policy.Requirements.Add(new AiApiAuthorizationRequirement());
            });
        });
        // The worker is registered as a hosted service, so the host starts it with the
        // application.
        services.AddHostedService<AiExecutionWorker>();
        return services;
    }
}
