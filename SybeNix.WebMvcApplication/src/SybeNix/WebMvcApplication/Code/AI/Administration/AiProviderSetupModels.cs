/*
 * Holds the setup vocabulary for AI providers and the contracts behind it: health state, issue and
 * repair kinds for a configuration check, model selection strategies and template groups, plus
 * stores for feature settings, a provider catalog with built-in templates, and provider
 * connections with custom templates and profile bindings.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using System.ComponentModel.DataAnnotations;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Administration
{
    /// <summary>
    /// Ready is 0, so a default health reads as Ready; Repairable is kept apart from
    /// NeedsAttention.
    /// </summary>
    public enum AiConfigurationHealthState
    {
        Ready,
        NeedsAttention,
        Repairable,
    }

    public enum AiConfigurationIssueKind
    {
        AiDisabled,
        NoEnabledProfile,
        SecretMissing,
        DataApprovalMissing,
        ExternalEgressDisabled,
        ProviderProbeMissing,
        ProviderProbeFailed,
        ScenarioAssignmentMissing,
        ScenarioAssignmentDisabled,
        ScenarioProfileMissing,
        ScenarioProfileDisabled,
        ScenarioAssignmentsAmbiguous,
    }

    public enum AiConfigurationRepairKind
    {
        CreateInstallationAssignment,
        ReconnectInstallationAssignment,
    }

    /// <summary>
    /// Numbered 1 to 4, so a default 0 is not a valid strategy.
    /// </summary>
    public enum AiModelSelectionStrategy
    {
        Recommended=1,
        Economical=2,
        Strict=3,
        Manual=4
    }

    /// <summary>
    /// General is 0 and so the default group.
    /// </summary>
    public enum AiSetupTemplateGroup { General, Local, Cloud }

    public interface IAiFeatureSettingsStore
    {
        AiSettings Load();
        void ApplyTo(IAiSettings target);
        /// <summary>
        /// Takes both the settings to store and a runtime IAiSettings target, while Load and
        /// ApplyTo each deal with one side.
        /// </summary>
        void Store(AiSettings source, IAiSettings runtimeTarget);
    }

    public interface IAiProviderCatalog {
        IReadOnlyList<AiProviderCatalogEntry> ListProviders(); AiProviderCatalogEntry GetProvider(AiProviderKind providerKind);
        /// <summary>
        /// providerKind defaults to null, so a call may leave the kind unset.
        /// </summary>
        IReadOnlyList<AiSetupTemplate> ListBuiltInTemplates(AiProviderKind? providerKind=null); AiSetupTemplate FindBuiltInTemplate(string templateKey);
    }

    public interface IAiProviderSetupStore {
        Task<IReadOnlyList<AiProviderConnection>> ListConnectionsAsync(CancellationToken cancellationToken);
        Task<AiProviderConnection> GetConnectionAsync(string connectionId, CancellationToken cancellationToken);
        Task<bool> ConnectionIdExistsAsync(string connectionId, CancellationToken cancellationToken);
        Task UpsertConnectionAsync(AiProviderConnection connection, CancellationToken cancellationToken);
        /// <summary>
        /// Records a probe outcome as a success flag and message under a connection id.
        /// </summary>
        Task UpdateProbeAsync(string connectionId, bool succeeded, string message, CancellationToken cancellationToken);
        /// <summary>
        /// Connections and custom templates are removed through soft delete calls; connection ids
        /// are strings, template ids Guids.
        /// </summary>
        Task SoftDeleteConnectionAsync(string connectionId, CancellationToken cancellationToken);
        Task<IReadOnlyList<AiSetupTemplate>> ListCustomTemplatesAsync(CancellationToken cancellationToken);
        Task<AiSetupTemplate> GetCustomTemplateAsync(Guid templateId, CancellationToken cancellationToken);
        Task UpsertCustomTemplateAsync(AiSetupTemplate template, CancellationToken cancellationToken);
        Task SoftDeleteCustomTemplateAsync(Guid templateId, CancellationToken cancellationToken);
        Task UpsertBindingAsync(AiProviderProfileBinding binding, CancellationToken cancellationToken);
        Task<AiProviderProfileBinding> GetBindingAsync(string profileId, CancellationToken cancellationToken);
        /// <summary>
        /// Lists bindings by connection id, while GetBindingAsync looks one up by profile id.
        /// </summary>
        Task<IReadOnlyList<AiProviderProfileBinding>> ListBindingsAsync(string connectionId, CancellationToken cancellationToken);
    }
}
