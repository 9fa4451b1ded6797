/*
 * Administers stored AI provider connections: it loads them for editing, replaces their protected
 * secret after a discovery call, deletes them while disabling their bound profiles, and probes
 * them through the first bound profile. It also holds the setup helpers that merge capability
 * flags, create or repair standard scenario assignments, approve feature settings and write the
 * setup audit entry. Setup steps record what they wrote in a SetupPersistenceState, and
 * RollBackFailedSetupAsync reads that same state to undo a partial setup. Connection lookups go
 * through GetConnectionAsync, so a missing connection surfaces as KeyNotFoundException before any
 * other work is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Code.AI.Secrets;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Administration
{
    /// <summary>Administrative application service for AI settings and profiles.</summary>
    public sealed partial class AiAdminService
    {
        /// <summary>
        /// Builds a new capabilities model from the stored one and the edit form. When nothing is
        /// stored, it starts from plain text input and text output. Only the structured-output and
        /// JSON-schema flags and the output token limit come from the form. Tool calling is always
        /// switched off, and every other value is copied from the source.
        /// </summary>
        private static AiProviderCapabilitiesModel CreateConfiguredCapabilities(AdminAiProfileEditViewModel model, AiProviderCapabilitiesModel existing)
        {
            AiProviderCapabilitiesModel source = existing ?? new AiProviderCapabilitiesModel
            {
                InputKinds = new List<AiContentPartKind> { AiContentPartKind.Text },
                OutputKinds = new List<AiOutputPartKind> { AiOutputPartKind.Text }
            };
            bool supportsJsonSchema = model.SupportsJsonSchema;
            // JSON schema support implies structured output. For example, SupportsJsonSchema true
            // with SupportsStructuredOutput false still yields supportsStructuredOutput true, and
            // StructuredData is added to the outputs.
            bool supportsStructuredOutput = model.SupportsStructuredOutput || supportsJsonSchema;
            // StructuredData is removed first and re-added only when the flag is set, so clearing
            // both checkboxes also drops it from the output kinds. The set also collapses
            // duplicate kinds.
            HashSet<AiOutputPartKind> outputKinds = source.OutputKinds
                .Where(kind => kind != AiOutputPartKind.StructuredData)
                .ToHashSet();
            if (supportsStructuredOutput)
            {
                outputKinds.Add(AiOutputPartKind.StructuredData);
            }
            // ToList gives the returned model its own lists rather than the source's, so later
            // changes to one do not show up in the other.
            return new AiProviderCapabilitiesModel
            {
                InputKinds = source.InputKinds.ToList(),
                OutputKinds = outputKinds.ToList(),
                SupportsStreaming = source.SupportsStreaming,
                SupportsStructuredOutput = supportsStructuredOutput,
                SupportsJsonSchema = supportsJsonSchema,
                SupportsToolCalling = false,
                SupportsEmbeddings = source.SupportsEmbeddings,
                ReportsTokenUsage = source.ReportsTokenUsage,
                ReportsCost = source.ReportsCost,
                SupportsReasoningEffort = source.SupportsReasoningEffort,
                SupportsSeed = source.SupportsSeed,
                MaximumContextTokens = source.MaximumContextTokens,
                MaximumOutputTokens = model.MaximumOutputTokens,
                MaximumAttachmentBytes = source.MaximumAttachmentBytes
            };
        }

        /// <summary>
        /// Produces a short German summary; enum values are joined by their names. For example,
        /// Text input, Text and StructuredData output, schema on and embeddings off give "Eingaben:
        /// Text; Ausgaben: Text, StructuredData; JSON-Schema: ja; Embeddings: nein".
        /// </summary>
        private static string CreateCapabilitySummary(AiProviderCapabilitiesModel capabilities)
        {
            string inputs = string.Join(", ", capabilities.InputKinds);
            string outputs = string.Join(", ", capabilities.OutputKinds);
            return $"Eingaben: {inputs}; Ausgaben: {outputs}; "
                + $"JSON-Schema: {(capabilities.SupportsJsonSchema ? "ja" : "nein")}; "
                + $"Embeddings: {(capabilities.SupportsEmbeddings ? "ja" : "nein")}";
        }

        /// <summary>Loads an existing provider connection for a focused edit screen.</summary>
        public async Task<AdminAiProviderConnectionEditViewModel> GetProviderConnectionEditModelAsync(
            string connectionId,
            CancellationToken cancellationToken)
        {
            AiProviderConnection connection = await GetConnectionAsync(connectionId, cancellationToken);
            return new AdminAiProviderConnectionEditViewModel
            {
                ConnectionId = connection.ConnectionId,
                DisplayName = connection.DisplayName,
                ProviderKind = connection.ProviderKind,
                DataZone = connection.DataZone,
                SecretSourceKind = connection.SecretSourceKind,
                HasSecret = connection.SecretSourceKind == AiSecretSourceKind.DatabaseProtected
                    && await protectedSecretStore.ExistsAsync(connection.SecretReference, cancellationToken),
                DocumentationUrl = connection.DocumentationUrl,
                InternalNotes = connection.InternalNotes,
                DataDestination = connection.DataGovernance.DataDestination ?? string.Empty,
                DataResidency = connection.DataGovernance.DataResidency ?? string.Empty,
                RetentionPolicy = connection.DataGovernance.RetentionPolicy ?? string.Empty,
                ResponsibleParty = connection.DataGovernance.ResponsibleParty ?? string.Empty,
                LastProbeSucceeded = connection.LastProbeSucceeded,
                LastProbeMessage = connection.LastProbeMessage,
                LastProbeUtc = connection.LastProbeUtc
            };
        }

        /// <summary>Replaces the encrypted secret after successful service probing.</summary>
        public async Task ReplaceProviderConnectionSecretAsync(
            string connectionId,
            string secretValue,
            bool externalEgressConsent,
            string actor,
            CancellationToken cancellationToken)
        {
            AiProviderConnection connection = await GetConnectionAsync(connectionId, cancellationToken);
            // Only connections whose secret lives in the protected database store can have it
            // replaced here. Any other source kind is rejected before settings are read or the
            // provider is contacted.
            if (connection.SecretSourceKind != AiSecretSourceKind.DatabaseProtected)
            {
                throw new InvalidOperationException(AiProviderSetupLocalization.StaticSecretNotUsed);
            }
            AiSettings settings = featureSettingsStore.Load();
            // Per-call consent is required only while external egress is globally disabled. Either
            // the setting or the consent flag is enough.
            if (!settings.ExternalEgressEnabled && !externalEgressConsent)
            {
                throw new ArgumentException(AiProviderSetupLocalization.ConsentRequired, nameof(externalEgressConsent));
            }
            IReadOnlyList<AiProviderProfileBinding> bindings = await providerSetupStore.ListBindingsAsync(connectionId, cancellationToken);
            // Only the first binding is consulted, and only to pick the OpenAI API mode. With no
            // binding, or a binding whose profile no longer loads, the mode falls back to
            // ChatCompletions.
            AiProviderProfileBinding binding = bindings.FirstOrDefault();
            AiProviderProfile profile = binding == null
                ? null
                : await profileStore.GetAsync(binding.ProfileId, cancellationToken);
            // The discovery call uses the new secret value before anything is persisted. If it
            // throws, the old stored secret stays untouched and no probe state or audit entry is
            // written.
            AiProviderDiscoveryResult discovery = await providerDiscoveryClient.DiscoverAsync(
                new AiProviderDiscoveryRequest
                {
                    ProviderKind = connection.ProviderKind,
                    DataZone = connection.DataZone,
                    SecretSourceKind = AiSecretSourceKind.DatabaseProtected,
                    SecretValue = secretValue,
                    BaseUrl = connection.BaseUrl,
                    OpenAiApiMode = profile?.OpenAiApiMode ?? AiOpenAiApiMode.ChatCompletions,
                    SelectionStrategy = AiModelSelectionStrategy.Recommended
                },
                cancellationToken);
            // The secret is stored first, and the connection's probe state is then recorded as
            // successful with a fixed German message. If the probe update fails after SetAsync,
            // the new secret is already in place.
            await protectedSecretStore.SetAsync(connection.SecretReference, secretValue, cancellationToken);
            await providerSetupStore.UpdateProbeAsync(
                connectionId,
                succeeded: true,
                "API-Key und Modellzugriff wurden erfolgreich geprüft.",
                cancellationToken);
            // The audit entry carries no profile id, only the connection id, and never the secret
            // value.
            await WriteAuditAsync("provider-connection-secret-replaced", null, actor, new Dictionary<string, string>
            {
                ["connectionId"] = connectionId
            }, cancellationToken);
        }

        /// <summary>Removes connection metadata and managed secrets and deactivates its bound profiles.</summary>
        public async Task DeleteProviderConnectionAsync(
            string connectionId,
            string actor,
            CancellationToken cancellationToken)
        {
            AiProviderConnection connection = await GetConnectionAsync(connectionId, cancellationToken);
            IReadOnlyList<AiProviderProfileBinding> bindings = await providerSetupStore.ListBindingsAsync(connectionId, cancellationToken);
            // Every bound profile that still exists is stored again as a disabled clone with its
            // configured capabilities unchanged. Bindings whose profile no longer loads are
            // skipped.
            foreach (AiProviderProfileBinding binding in bindings)
            {
                AiProviderProfile profile = await profileStore.GetAsync(binding.ProfileId, cancellationToken);
                if (profile != null)
                {
                    await profileAdministrationStore.UpsertAsync(CloneProfile(profile, false, profile.ConfiguredCapabilities), cancellationToken);
                }
            }
            // Only managed secrets are deleted; other source kinds hold no entry in the protected
            // store. The connection itself is soft-deleted last, after its profiles and secret are
            // handled.
            if (connection.SecretSourceKind == AiSecretSourceKind.DatabaseProtected)
            {
                await protectedSecretStore.DeleteAsync(connection.SecretReference, cancellationToken);
            }
            await providerSetupStore.SoftDeleteConnectionAsync(connectionId, cancellationToken);
            await WriteAuditAsync("provider-connection-deleted", null, actor, new Dictionary<string, string>
            {
                ["connectionId"] = connectionId
            }, cancellationToken);
        }

        /// <summary>Executes a bounded test request with a stored provider connection.</summary>
        public async Task<AiProfileProbeOutcome> ProbeProviderConnectionAsync(
            string connectionId,
            IAiSettings settings,
            string actor,
            CancellationToken cancellationToken)
        {
            AiProviderConnection connection = await GetConnectionAsync(connectionId, cancellationToken);
            IReadOnlyList<AiProviderProfileBinding> bindings = await providerSetupStore.ListBindingsAsync(connectionId, cancellationToken);
            // A connection without a binding, or whose first bound profile is missing, cannot be
            // probed. Both cases raise the same ConnectionHasNoProfile error.
            AiProviderProfileBinding binding = bindings.FirstOrDefault()
                ?? throw new InvalidOperationException(AiProviderSetupLocalization.ConnectionHasNoProfile);
            AiProviderProfile profile = await profileStore.GetAsync(binding.ProfileId, cancellationToken)
                ?? throw new InvalidOperationException(AiProviderSetupLocalization.ConnectionHasNoProfile);
            // The probe runs on a clone built with the flag true, as opposed to the false used
            // when deleting, so a disabled profile can still be tested.
            AiProfileProbeOutcome outcome = await probeService.ProbeAsync(CloneProfile(profile, true, profile.ConfiguredCapabilities), settings, cancellationToken);
            // Probed capabilities replace the configured ones only on success with a non-null
            // result. The stored profile keeps its own IsEnabled value.
            if (outcome.IsSuccess && outcome.Capabilities != null)
            {
                await profileAdministrationStore.UpsertAsync(CloneProfile(
                    profile,
                    profile.IsEnabled,
                    outcome.Capabilities), cancellationToken);
            }
            // The audit entry and the probe state update are written on both success and failure.
            // The outcome is then returned unchanged to the caller.
            await WriteAuditAsync("provider-probe", profile.ProfileId, actor, new Dictionary<string, string>
            {
                ["success"] = outcome.IsSuccess.ToString(),
                ["connectionId"] = connectionId
            }, cancellationToken);
            await providerSetupStore.UpdateProbeAsync(connectionId, outcome.IsSuccess, outcome.Message, cancellationToken);
            return outcome;
        }
        /// <summary>
        /// Central lookup for the public methods: it turns a null result from the setup store into
        /// KeyNotFoundException with a localized message.
        /// </summary>
        private async Task<AiProviderConnection> GetConnectionAsync(string connectionId, CancellationToken cancellationToken)
        {
            AiProviderConnection connection = await providerSetupStore.GetConnectionAsync(connectionId, cancellationToken);
            return connection ?? throw new KeyNotFoundException(AiProviderSetupLocalization.ConnectionNotFound);
        }

        /// <summary>
        /// Rebuilds a profile so that data zone, base URL, data governance and secret reference
        /// come from the connection, while model settings stay from the profile. IsEnabled is true
        /// only when disable is false and the profile was enabled. For example, disable false with
        /// an enabled profile gives true, and disable true always gives false.
        /// </summary>
        private static AiProviderProfile CloneForConnection(AiProviderProfile profile, AiProviderConnection connection, bool disable)
        {
            return new AiProviderProfile
            {
                ProfileId = profile.ProfileId,
                DisplayName = profile.DisplayName,
                ProviderKind = profile.ProviderKind,
                DataZone = connection.DataZone,
                IsEnabled = !disable && profile.IsEnabled,
                IsTestOnly = profile.IsTestOnly,
                BaseUrl = connection.BaseUrl,
                ModelId = profile.ModelId,
                OpenAiApiMode = profile.OpenAiApiMode,
                OpenRouterOptions = profile.OpenRouterOptions,
                DataGovernance = connection.DataGovernance,
                FallbackModelIds = profile.FallbackModelIds,
                ConfiguredCapabilities = profile.ConfiguredCapabilities,
                SecretReference = new AiSecretReference
                {
                    SourceKind = connection.SecretSourceKind,
                    Reference = connection.SecretReference
                }
            };
        }
        /// <summary>
        /// Ensures each standard provider scenario has an enabled installation-scope assignment
        /// pointing at a usable profile, recording every write in state for rollback. The
        /// assignment list is loaded once, before the loop. Scenario ids are matched
        /// case-insensitively.
        /// </summary>
        private async Task CreateMissingStandardAssignmentsAsync(
            string profileId,
            SetupPersistenceState state,
            CancellationToken cancellationToken)
        {
            IReadOnlyList<AiScenarioAssignment> existing = await assignmentStore.ListAsync(cancellationToken);

            foreach (string scenarioId in AiStandardScenarioCatalog.ProviderScenarioIds)
            {
                AiScenarioAssignment[] installationAssignments = existing
                    .Where(item => item.ScopeKind == AiAssignmentScopeKind.Installation
                        && string.Equals(item.ScenarioId, scenarioId, StringComparison.OrdinalIgnoreCase))
                    .ToArray();
                // A single disabled installation assignment blocks the scenario entirely, even if
                // enabled ones exist beside it.
                if (installationAssignments.Any(item => !item.IsEnabled))
                {
                    // A disabled mapping is an explicit administrative prohibition.
                    continue;
                }
                AiScenarioAssignment[] enabledAssignments = installationAssignments
                    .Where(item => item.IsEnabled)
                    .ToArray();
                if (enabledAssignments.Length > 0)
                {
                    // An enabled assignment counts as usable as soon as one target profile still
                    // loads. The loop stops at the first hit.
                    bool hasUsableTarget = false;
                    foreach (AiScenarioAssignment assignment in enabledAssignments)
                    {
                        AiProviderProfile assignedProfile = await profileStore.GetAsync(assignment.ProfileId, cancellationToken);
                        if (assignedProfile != null)
                        {
                            hasUsableTarget = true;
                            break;
                        }
                    }
                    if (hasUsableTarget)
                    {
                        continue; // Never widen an existing mapping silently.
                    }
                    // Repair happens only when exactly one enabled assignment exists and its
                    // profile is gone. Two or more dangling assignments are left as they are.
                    AiScenarioAssignment repairCandidate = enabledAssignments.Length == 1
                        && enabledAssignments[0].ScopeKind == AiAssignmentScopeKind.Installation
                        ? enabledAssignments[0]
                        : null;
                    if (repairCandidate != null)
                    {
                        // The original record is saved before the upsert, so rollback can write it
                        // back. The replacement keeps the original id, scope, sensitivity limit
                        // and creation time, and only the profile id changes.
                        state.UpdatedAssignments.Add(repairCandidate);
                        await assignmentStore.UpsertAsync(new AiScenarioAssignment
                        {
                            AssignmentId = repairCandidate.AssignmentId,
                            ScopeKind = repairCandidate.ScopeKind,
                            ScenarioId = repairCandidate.ScenarioId,
                            ProfileId = profileId,
                            IsEnabled = true,
                            MaximumSensitivity = repairCandidate.MaximumSensitivity,
                            CreatedUtc = repairCandidate.CreatedUtc
                        }, cancellationToken);
                    }
                    continue; // Never widen an existing mapping silently.
                }

                // No installation assignment exists for this scenario, so a new one is created for
                // the profile with Confidential as its sensitivity limit.
                Guid assignmentId = Guid.NewGuid();
                await assignmentStore.UpsertAsync(new AiScenarioAssignment
                {
                    AssignmentId = assignmentId,
                    ScopeKind = AiAssignmentScopeKind.Installation,
                    ScenarioId = scenarioId,
                    ProfileId = profileId,
                    IsEnabled = true,
                    MaximumSensitivity = AiSensitivity.Confidential
                }, cancellationToken);
                // The id is recorded only after the upsert returns, so rollback deletes only
                // assignments that were actually written.
                state.CreatedAssignmentIds.Add(assignmentId);
            }
        }

        /// <summary>
        /// The AI enable switch is adopted only when the probe succeeded, while the egress choice
        /// is always taken from the effective settings. Content logging and per-request override
        /// keep their stored values. The store is written only if Enabled or ExternalEgressEnabled
        /// changed. For example, stored Enabled false, requested true and a failed probe keep
        /// false, and if egress is also unchanged nothing is written.
        /// </summary>
        private void StoreApprovedFeatureSettings(bool probeSucceeded, AiSettings effectiveSettings, IAiSettings runtimeSettings)
        {
            AiSettings existingSettings = featureSettingsStore.Load();
            AiSettings approvedSettings = new AiSettings
            {
                Enabled = probeSucceeded ? effectiveSettings.Enabled : existingSettings.Enabled,
                ExternalEgressEnabled = effectiveSettings.ExternalEgressEnabled,
                ContentLoggingEnabled = existingSettings.ContentLoggingEnabled,
                PerRequestProfileOverrideEnabled = existingSettings.PerRequestProfileOverrideEnabled
            };
            if (existingSettings.Enabled != approvedSettings.Enabled
                || existingSettings.ExternalEgressEnabled != approvedSettings.ExternalEgressEnabled)
            {
                featureSettingsStore.Store(approvedSettings, runtimeSettings);
            }
        }

        private Task WriteSetupAuditAsync(
            AdminAiProviderSetupViewModel model,
            AiSetupTemplate template,
            AiProviderConnection connection,
            AiProviderProfile finalProfile,
            bool probeSucceeded,
            string actor,
            CancellationToken cancellationToken)
        {
            // The audit stores names and ids only; the secret value is never included. A null
            // model id is logged as an empty string.
            return WriteAuditAsync(
                "provider-setup",
                finalProfile.ProfileId,
                actor,
                new Dictionary<string, string>
                {
                    ["providerKind"] = model.ProviderKind.DeclaredName(),
                    ["connectionId"] = connection.ConnectionId,
                    ["templateKey"] = template.TemplateKey,
                    ["modelId"] = finalProfile.ModelId ?? string.Empty,
                    ["secretSourceKind"] = connection.SecretSourceKind.DeclaredName(),
                    ["probeSucceeded"] = probeSucceeded.ToString(),
                    ["enabled"] = finalProfile.IsEnabled.ToString()
                },
                cancellationToken);
        }

        /// <summary>
        /// Undoes a failed setup from the state record: it restores repaired assignments, then
        /// deletes created ones. Each step has its own try/catch that logs and continues, so one
        /// failure does not stop the rest. CancellationToken.None keeps a cancelled request from
        /// cutting the rollback short.
        /// </summary>
        private async Task RollBackFailedSetupAsync(
            SetupPersistenceState state,
            AiProviderConnection connection,
            AiProviderProfile profile)
        {
            foreach (AiScenarioAssignment assignment in state.UpdatedAssignments)
            {
                try
                {
                    await assignmentStore.UpsertAsync(assignment, CancellationToken.None);
                }
                catch (Exception rollbackException)
                {
                    AiHandledExceptionLogger.Log(
                        logger,
                        rollbackException,
                        "AI provider setup rollback could not restore a repaired assignment.");
                }
            }

            foreach (Guid assignmentId in state.CreatedAssignmentIds)
            {
                try
                {
                    await assignmentStore.DeleteAsync(assignmentId, CancellationToken.None);
                }
                catch (Exception rollbackException)
                {
                    AiHandledExceptionLogger.Log(
                        logger,
                        rollbackException,
                        "AI provider setup rollback could not delete a newly created assignment.");
                }
            }

            // Once the profile was stored, rollback only disables it and returns, so the secret
            // and the connection are kept in that case.
            if (state.ProfileStored)
            {
                try
                {
                    await profileAdministrationStore.UpsertAsync(CloneProfile(profile, false, profile.ConfiguredCapabilities), CancellationToken.None);
                }
                catch (Exception rollbackException)
                {
                    AiHandledExceptionLogger.Log(
                        logger,
                        rollbackException,
                        "AI provider setup rollback could not disable the stored profile.");
                }
                return;
            }

            // Reached only when no profile was stored: the managed secret is removed first, then
            // the connection is soft-deleted.
            if (state.SecretStored)
            {
                try
                {
                    await protectedSecretStore.DeleteAsync(connection.SecretReference, CancellationToken.None);
                }
                catch (Exception rollbackException)
                {
                    AiHandledExceptionLogger.Log(
                        logger,
                        rollbackException,
                        "AI provider setup rollback could not delete the stored secret.");
                }
            }

            if (state.ConnectionStored)
            {
                try
                {
                    await providerSetupStore.SoftDeleteConnectionAsync(connection.ConnectionId, CancellationToken.None);
                }
                catch (Exception rollbackException)
                {
                    AiHandledExceptionLogger.Log(
                        logger,
                        rollbackException,
                        "AI provider setup rollback could not deactivate the stored connection.");
                }
            }
        }

        /// <summary>Creates a provider setup page model with suggested defaults.</summary>
        public Task<AdminAiProviderSetupViewModel> GetProviderSetupModelAsync(CancellationToken cancellationToken)
        {
            // Without a requested provider family, the overload below falls back to OpenAI.
            return GetProviderSetupModelAsync(null, cancellationToken);
        }

        /// <summary>Creates a provider setup page model with suggested defaults for one provider family.</summary>
        public async Task<AdminAiProviderSetupViewModel> GetProviderSetupModelAsync(
            AiProviderKind? requestedProviderKind,
            CancellationToken cancellationToken)
        {
            AiProviderKind providerKind = requestedProviderKind ?? AiProviderKind.OpenAi;
            AiProviderCatalogEntry provider = GetQuickSetupProvider(providerKind);
            AiSettings settings = featureSettingsStore.Load();
            IReadOnlyList<AiSetupTemplate> templates = await ListSetupTemplatesAsync(providerKind, cancellationToken);
            // The recommended template wins; otherwise the first template is used. First throws if
            // the provider has no templates at all.
            AiSetupTemplate template = templates.FirstOrDefault(item => item.IsRecommended) ?? templates.First();
            // Template defaults take precedence over catalog defaults, and the data zone falls
            // back to the provider's first supported zone. Profile and connection ids are the
            // first free ones derived from the catalog key. Both enable checkboxes start checked.
            return new AdminAiProviderSetupViewModel
            {
                ProfileId = await FindAvailableProfileIdAsync(provider.CatalogKey, cancellationToken),
                ConnectionId = await FindAvailableConnectionIdAsync(provider.CatalogKey, cancellationToken),
                DisplayName = template.DefaultDisplayName ?? provider.DisplayName,
                ProviderKind = providerKind,
                DataZone = template.DefaultDataZone ?? provider.SupportedDataZones[0],
                SecretSourceKind = template.DefaultSecretSourceKind ?? AiSecretSourceKind.DatabaseProtected,
                OpenAiApiMode = template.DefaultOpenAiApiMode ?? provider.DefaultOpenAiApiMode,
                BaseUrl = template.DefaultBaseUrl ?? provider.DefaultBaseUrl,
                TemplateKey = template.TemplateKey,
                ExternalEgressAlreadyEnabled = settings.ExternalEgressEnabled,
                AiAlreadyEnabled = settings.Enabled,
                EnableAiFeatures = true,
                EnableExternalEgress = true,
                Providers = providerCatalog.ListProviders(),
                Templates = templates
            };
        }

        /// <summary>Loads provider and setup template choices without replacing user input.</summary>
        public async Task PopulateProviderSetupModelAsync(
            AdminAiProviderSetupViewModel model,
            CancellationToken cancellationToken)
        {
            // Refreshes the global setting flags and the provider and template lists on a posted
            // model, leaving the user's other input as submitted. The submitted secret is cleared
            // so a re-rendered form does not carry it back.
            AiSettings settings = featureSettingsStore.Load();
            model.ExternalEgressAlreadyEnabled = settings.ExternalEgressEnabled;
            model.AiAlreadyEnabled = settings.Enabled;
            model.Providers = providerCatalog.ListProviders();
            model.Templates = await ListSetupTemplatesAsync(model.ProviderKind, cancellationToken);
            model.SecretValue = null;
        }

    }
}
