/*
 * Gathers everything the AI administration page shows into one view model: AI feature settings,
 * provider profiles, provider connections, setup templates, installation-wide access settings and
 * rules, recent audit events, governance policies and scenario assignments. GetOverviewAsync reads
 * each store in turn, awaiting one call before starting the next, and maps the stored records into
 * list-item view models. Per-profile and per-connection details need extra awaited lookups inside
 * the loops. GetSetupTemplatesAsync gives a smaller view with only the templates, keeping built-in
 * and custom ones apart.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

namespace SybeNix.WebMvcApplication.Code.AI.Administration {
    public sealed partial class AiAdminService {
        public async Task<AdminAiOverviewViewModel> GetOverviewAsync(CancellationToken cancellationToken) {
            // Feature settings load synchronously, and only their flags are copied into the edit
            // model built at the end.
            AiSettings settings = featureSettingsStore.Load();
            IReadOnlyList<RuntimeWebMain.AI.AiProviderProfile> profiles = await profileStore.
                ListAsync(cancellationToken);
            List<AdminAiProfileListItemViewModel> profileItems = new List<
                AdminAiProfileListItemViewModel>();
            // Each profile costs one stored-record lookup and one secret-status call, run one
            // after another, so the time this takes grows with the number of profiles.
            foreach (RuntimeWebMain.AI.AiProviderProfile profile in profiles) {
                // The stored record may be null; ModifiedUtc then falls back to its default value
                // instead of failing.
                AiStoredProviderProfile stored = await profileAdministrationStore.GetStoredAsync(profile.ProfileId,
                    cancellationToken);
                // A profile in the Local data zone counts as governance-complete whatever its
                // DataGovernance holds; other zones rely on DataGovernance.IsComplete.
                profileItems.Add(new AdminAiProfileListItemViewModel {
                    ProfileId = profile.ProfileId,
                    DisplayName = profile.DisplayName,
                    ProviderKind = profile.ProviderKind,
                    DataZone = profile.DataZone,
                    ModelId = profile.ModelId,
                    IsEnabled = profile.IsEnabled,
                    SecretStatus = await GetSecretStatusAsync(profile, cancellationToken),
                    IsDataGovernanceComplete = profile.DataZone == AiDataZone.Local ||
                    profile.DataGovernance.IsComplete,
                    DataGovernanceStatus = CreateDataGovernanceStatus(profile),
                    ModifiedUtc = stored?.ModifiedUtc ?? default
                });
            }
            // Passes a fixed limit of 50, so the overview never asks for more than that many audit
            // events.
            IReadOnlyList<AiAuditEvent> rawEvents =
                await auditStore.ListRecentAsync(50, cancellationToken);
            IReadOnlyList<AiGovernancePolicy> governancePolicies =
                await governanceStore.ListAsync(cancellationToken);
            IReadOnlyList<AiScenarioAssignment> assignments = await assignmentStore.ListAsync(
                cancellationToken);
            // A missing installation scope falls back to
            // AiAccessScopeSettings.InstallationDefault, so DefaultEffect below always has a
            // value.
            AiAccessScopeSettings scopeSettings = await accessStore.GetScopeAsync(
                AiAccessScopeKind.Installation,
                "$installation",
                cancellationToken) ??
            AiAccessScopeSettings.InstallationDefault;
            // Uses the same Installation kind and "$installation" key as the scope lookup, so the
            // rules shown belong to the scope shown.
            IReadOnlyList<AiAccessRule> accessRules = await accessStore.ListRulesAsync(
                AiAccessScopeKind.Installation,
                "$installation",
                cancellationToken);
            IReadOnlyList<AiProviderConnection> connections = await providerSetupStore.
                ListConnectionsAsync(cancellationToken);
            IReadOnlyList<AiSetupTemplate> customTemplates = await providerSetupStore.
                ListCustomTemplatesAsync(cancellationToken);
            // Built-in templates come first, then custom ones; no duplicates are removed.
            AiSetupTemplate[] templates = [.. providerCatalog.ListBuiltInTemplates(),
                .. customTemplates];
            List<AdminAiProviderConnectionListItemViewModel> connectionItems = new
                List<AdminAiProviderConnectionListItemViewModel>();
            foreach (AiProviderConnection connection in connections) {
                // HasSecret is true only for Protected sources whose reference the protected store
                // reports as existing. Because && short-circuits, other source kinds skip the
                // store call and always show false.
                connectionItems.Add(new AdminAiProviderConnectionListItemViewModel {
                    ConnectionId = connection.ConnectionId,
                    DisplayName = connection.DisplayName,
                    ProviderKind = connection.ProviderKind,
                    DataZone = connection.DataZone,
                    SecretSourceKind = connection.SecretSourceKind,
                    HasSecret = connection.SecretSourceKind == AiSecretSourceKind.Protected &&
                    await protectedSecretStore.ExistsAsync(connection.SecretReference, cancellationToken),
                    LastProbeSucceeded = connection.LastProbeSucceeded,
                    LastProbeMessage = connection.LastProbeMessage,
                    LastProbeUtc = connection.LastProbeUtc,
                    InternalNotes = connection.InternalNotes
                });
            }
            // ProjectActionsEnabled comes from the separate project-action settings, not from the
            // AiSettings loaded above.
            return new AdminAiOverviewViewModel {
                ProviderCatalog = providerCatalog.ListProviders(),
                Connections = connectionItems,
                SetupTemplates = templates,
                Settings = new AdminAiFeatureSettingsEditModel {
                    Enabled = settings.Enabled,
                    ExternalEgressEnabled = settings.ExternalEgressEnabled,
                    ContentLoggingEnabled = settings.ContentLoggingEnabled,
                    PerRequestProfileOverrideEnabled =
                    settings.PerRequestProfileOverrideEnabled,
                    ProjectActionsEnabled = projectActionFeatureSettings.IsGlobalEnabled()
                },
                AccessSettings = new AdminAiAccessScopeEditModel {
                    DefaultEffect = scopeSettings.DefaultEffect
                },
                AccessRules = [.. accessRules.Select(rule => new AdminAiAccessRuleViewModel {
                    RuleId = rule.RuleId,
                    LoginName = rule.SubjectReference,
                    Effect = rule.Effect,
                    ModifiedUtc = rule.ModifiedUtc
                })],
                Profiles = profileItems,
                AuditEvents = [.. rawEvents.Select(ToAuditViewModel)],
                GovernancePolicies = [.. governancePolicies.Select(ToGovernanceViewModel)],
                ScenarioAssignments = [.. assignments.Select(ToAssignmentViewModel)]
            };
        }

        /// <summary>
        /// Unlike the overview, built-in and custom templates stay in separate lists here.
        /// </summary>
        public async Task<AdminAiSetupTemplatesViewModel>
        GetSetupTemplatesAsync(CancellationToken cancellationToken) {
            return new AdminAiSetupTemplatesViewModel {
                BuiltInTemplates = providerCatalog.ListBuiltInTemplates(),
                CustomTemplates = await providerSetupStore.ListCustomTemplatesAsync(cancellationToken)
            };
        }
    }
}
