/*
 * Validates an administrator's AI provider request, lists the models a provider offers, and runs
 * quick setup for a new connection and profile. SetupProviderAsync resolves the catalog entry and
 * template, fills blank fields from the template, validates the request, and rejects profile or
 * connection IDs that already exist. It then builds a connection, a profile and the probe
 * settings, and hands them to PersistProbeAndActivateAsync. That method writes the records in a
 * fixed order and tracks each write in a SetupPersistenceState. If any step throws, it passes that
 * state to RollBackFailedSetupAsync and rethrows. Both entry points read the stored feature
 * settings so that external egress is allowed only with consent.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Providers.AzureOpenAI;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Code.AI.Secrets;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed partial class AiAdminService
{
    /// <summary>
    /// Checks the request and returns the provider's discovered models, putting the template's
    /// model first as the recommendation when discovery found it. Every check runs before the
    /// discovery call, so nothing is sent to the provider until consent, provider, data zone,
    /// template and secret have passed.
    /// </summary>
    public async Task<AiProviderDiscoveryResult> DiscoverProviderModelsAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderDiscoverRequest model,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        var current = featureSettingsStore.Load();

        // A non-on-premises zone needs external egress, either enabled globally in the stored
        // settings or consented to in this request. For example, an ExternalEu request with egress
        // off and no consent throws before any network call.
        if (model.DataZone != AiDataZone.OnPremises &&
            !current.ExternalEgressEnabled &&
            !model.ExternalEgressConsent)
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.ConsentRequired,
                nameof(model));
        }

        var provider = GetQuickSetupProvider(model.ProviderKind);
        // The zone check uses the catalog entry from GetQuickSetupProvider, so a provider without
        // quick setup has already thrown.
        if (!provider.SupportedDataZones.Contains(model.DataZone))
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidBaseUrl,
                nameof(model.DataZone));
        }

        var template = await FindTemplateAsync(model.TemplateKey, cancellationToken).ConfigureAwait(false)
                       ?? throw new ArgumentException(
                           SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidTemplate,
                           nameof(model));
        // A template must belong to the requested provider kind, so a template key cannot apply
        // one provider's defaults to another provider.
        if (template.ProviderKind != model.ProviderKind)
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidTemplate,
                nameof(model));
        }

        ValidateTemplateSecret(template, model.SecretSourceKind, model.SecretValue);

        var result = await providerDiscoveryClient.DiscoverAsync(new AiProviderDiscoveryRequest
        {
            ProviderKind = model.ProviderKind,
            DataZone = model.DataZone,
            SecretSourceKind = model.SecretSourceKind,
            SecretValue = model.SecretValue,
            BaseUrl = model.BaseUrl ?? template.DefaultBaseUrl ?? provider.DefaultBaseUrl,
            OpenAiApiMode = model.OpenAiApiMode,
            SelectionStrategy = template.SelectionStrategy
        }, cancellationToken).ConfigureAwait(false);

        // The template's model is recommended only when it is set and appears in the discovered
        // list under an exact, case-sensitive match. For example, a template model "m-1" with only
        // "M-1" discovered returns the client's result unchanged.
        if (string.IsNullOrWhiteSpace(template.ModelId) ||
            !result.Models.Any(item => string.Equals(item.ModelId, template.ModelId, StringComparison.Ordinal)))
        {
            return result;
        }

        // The copy keeps the discovered models and retrieval time and replaces only the
        // recommendation.
        return new SybeNix.WebMvcApplication.Code.AI.Providers.Discovery.AiProviderDiscoveryResult
        {
            Models = result.Models,
            RecommendedModelId = template.ModelId,
            RetrievedUtc = result.RetrievedUtc
        };
    }

    /// <summary>
    /// Looks up the catalog entry and throws when it does not allow quick setup, so both discovery
    /// and setup accept only quick-setup providers.
    /// </summary>
    AiProviderCatalogEntry GetQuickSetupProvider(AiProviderKind providerKind)
    {
        var provider = providerCatalog.GetProvider(providerKind);
        if (!provider.SupportsQuickSetup)
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidProvider);

        return provider;
    }

    /// <summary>
    /// Validates and prepares the setup, then persists and probes it. A failed probe does not
    /// throw. It returns an outcome with IsSuccess false, and the stored records stay in place.
    /// </summary>
    public async Task<AiProviderSetupOutcome> SetupProviderAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        RuntimeWebMain.Services.IAiSettings runtimeSettings,
        string actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        ArgumentNullException.ThrowIfNull(runtimeSettings);
        var provider = GetQuickSetupProvider(model.ProviderKind);

        var template = await FindTemplateAsync(model.TemplateKey, cancellationToken).ConfigureAwait(false)
                       ?? throw new ArgumentException(
                           SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidTemplate,
                           nameof(model.TemplateKey));
        if (template.ProviderKind != model.ProviderKind)
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidTemplate,
                nameof(model.TemplateKey));
        }

        // Template defaults must be applied before validation, because a blank DisplayName or
        // BaseUrl the template can fill would otherwise fail ValidateSetupRequest.
        ApplyTemplateDefaults(model, template);
        var responsibleParty = ResolveResponsibleParty(model.ResponsibleParty, actor);
        ValidateSetupRequest(model, provider, template);

        // The Trim calls here are safe only because ValidateSetupRequest has already rejected
        // blank ProfileId and ConnectionId values.
        if (await profileStore.GetAsync(model.ProfileId.Trim(), cancellationToken).ConfigureAwait(false) is not null)
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.ProfileIdAlreadyUsed,
                nameof(model.ProfileId));

        if (await providerSetupStore.GetConnectionAsync(model.ConnectionId.Trim(), cancellationToken).ConfigureAwait(false)
            is not null)
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.ConnectionIdAlreadyUsed,
                nameof(model.ConnectionId));

        var selectedModel =
            await ResolveSelectedModelAsync(model, provider, template, cancellationToken).ConfigureAwait(false);
        // Building the probe settings can still throw, if AI is disabled or egress consent is
        // missing. This happens before anything is written, so there is nothing to roll back.
        var probeSettings = CreateEffectiveSettings(model);
        var connection = CreateConnection(model, provider, template, responsibleParty);
        // The profile is built as enabled. PersistProbeAndActivateAsync first stores a disabled
        // clone and decides the final enabled state from the probe.
        var temporaryProfile = CreateProviderProfile(model, template, selectedModel, connection, true);
        return await PersistProbeAndActivateAsync(model, template, connection, temporaryProfile, probeSettings,
            runtimeSettings, actor, cancellationToken).ConfigureAwait(false);
    }

    public Task<AiProviderSetupOutcome> SetupOpenRouterAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        RuntimeWebMain.Services.IAiSettings runtimeSettings,
        string actor,
        CancellationToken cancellationToken)
    {
        return SetupProviderAsync(model, runtimeSettings, actor, cancellationToken);
    }

    /// <summary>
    /// Merges the stored feature settings with this request's opt-ins into settings used only for
    /// the probe. Nothing is saved here; StoreApprovedFeatureSettings receives them later along
    /// with the probe outcome.
    /// </summary>
    RuntimeWebMain.Services.AiSettings CreateEffectiveSettings(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model)
    {
        var current = featureSettingsStore.Load();
        // The probe needs AI enabled, either already stored or requested now.
        if (!current.Enabled && !model.EnableAiFeatures)
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.AiMustBeEnabledForProbe,
                nameof(model.EnableAiFeatures));
        }

        if (model.DataZone != AiDataZone.OnPremises &&
            !current.ExternalEgressEnabled &&
            !model.EnableExternalEgress)
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.ConsentRequired,
                nameof(model.EnableExternalEgress));
        }

        // Flags are only ever widened here. For example, stored Enabled false with
        // EnableAiFeatures true gives Enabled true. An OnPremises request never turns on
        // ExternalEgressEnabled, even when EnableExternalEgress is ticked.
        return new RuntimeWebMain.Services.AiSettings
        {
            Enabled = current.Enabled || model.EnableAiFeatures,
            ExternalEgressEnabled = current.ExternalEgressEnabled ||
                                    (model.DataZone != AiDataZone.OnPremises && model.EnableExternalEgress),
            ContentLoggingEnabled = current.ContentLoggingEnabled,
            PerRequestProfileOverrideEnabled = current.PerRequestProfileOverrideEnabled
        };
    }

    /// <summary>
    /// Writes the records in order: connection, optional protected secret, disabled profile,
    /// binding. It then probes, records the probe result, and rewrites the profile with its final
    /// enabled state and capabilities. The state flags record which writes completed, so the catch
    /// block knows what to undo.
    /// </summary>
    async Task<AiProviderSetupOutcome> PersistProbeAndActivateAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiSetupTemplate template,
        AiProviderConnection connection,
        RuntimeWebMain.AI.AiProviderProfile profile,
        RuntimeWebMain.Services.AiSettings effectiveSettings,
        RuntimeWebMain.Services.IAiSettings runtimeSettings,
        string actor,
        CancellationToken cancellationToken)
    {
        var state = new SetupPersistenceState();
        try
        {
            await providerSetupStore.UpsertConnectionAsync(connection, cancellationToken).ConfigureAwait(false);
            state.ConnectionStored = true;
            // For ProtectedLocal, CreateConnection always sets a non-empty SecretReference and
            // ValidateSetupRequest requires a non-blank SecretValue, which is what the
            // null-forgiving operators rely on.
            if (connection.SecretSourceKind == RuntimeWebMain.AI.AiSecretSourceKind.ProtectedLocal)
            {
                await protectedSecretStore.SetAsync(connection.SecretReference!, model.SecretValue!, cancellationToken)
                    .ConfigureAwait(false);
                state.SecretStored = true;
            }

            // The profile is stored disabled before the probe, so it is not active while it is
            // still unverified.
            await profileAdministrationStore.UpsertAsync(CloneProfile(profile, false, profile.ConfiguredCapabilities),
                cancellationToken).ConfigureAwait(false);
            state.ProfileStored = true;
            await providerSetupStore.UpsertBindingAsync(new AiProviderProfileBinding
            {
                ProfileId = profile.ProfileId,
                ConnectionId = connection.ConnectionId,
                TemplateKey = template.TemplateKey
            }, cancellationToken).ConfigureAwait(false);

            var probe = await probeService.ProbeAsync(profile, effectiveSettings, cancellationToken)
                .ConfigureAwait(false);
            await providerSetupStore.UpdateProbeAsync(connection.ConnectionId, probe.IsSuccess, probe.Message,
                cancellationToken).ConfigureAwait(false);
            StoreApprovedFeatureSettings(probe.IsSuccess, effectiveSettings, runtimeSettings);

            // The profile is activated only when the probe succeeds and the admin asked for
            // activation. Probed capabilities replace the configured ones only on success and when
            // the probe returned them.
            var finalProfile = CloneProfile(profile, probe.IsSuccess && model.ActivateProfile,
                probe.IsSuccess && probe.Capabilities is not null
                    ? probe.Capabilities
                    : profile.ConfiguredCapabilities);
            await profileAdministrationStore.UpsertAsync(finalProfile, cancellationToken).ConfigureAwait(false);
            // Standard assignments are created only for an enabled profile. The shared state is
            // passed along so that a later failure can undo them too.
            if (finalProfile.IsEnabled)
                await CreateMissingStandardAssignmentsAsync(finalProfile.ProfileId, state, cancellationToken)
                    .ConfigureAwait(false);

            await WriteSetupAuditAsync(model, template, connection, finalProfile, probe.IsSuccess, actor,
                cancellationToken).ConfigureAwait(false);
            return new AiProviderSetupOutcome
            {
                IsSuccess = probe.IsSuccess,
                ProfileId = profile.ProfileId,
                ConnectionId = connection.ConnectionId,
                Message = probe.Message
            };
        }
        catch
        {
            await RollBackFailedSetupAsync(state, connection, profile).ConfigureAwait(false);
            throw;
        }
    }

    /// <summary>
    /// Orders templates for one provider kind. Recommended templates come first, then ascending
    /// PopularityRank, then built-in before custom, then display name ignoring case in the current
    /// culture.
    /// </summary>
    async Task<IReadOnlyList<AiSetupTemplate>> ListSetupTemplatesAsync(
        AiProviderKind providerKind,
        CancellationToken cancellationToken)
    {
        var customTemplates = await providerSetupStore.ListCustomTemplatesAsync(cancellationToken).ConfigureAwait(false);
        return providerCatalog.ListBuiltInTemplates(providerKind)
            .Concat(customTemplates.Where(item => item.ProviderKind == providerKind))
            .OrderByDescending(item => item.IsRecommended)
            .ThenBy(item => item.PopularityRank)
            .ThenByDescending(item => item.IsBuiltIn)
            .ThenBy(item => item.DisplayName, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// A built-in template wins over any custom one. Custom keys have the form "custom:" followed
    /// by a GUID, and slicing from index 7 skips that seven-character prefix. Any other unknown
    /// key, or a bad GUID, returns null, which callers turn into InvalidTemplate.
    /// </summary>
    async Task<AiSetupTemplate?> FindTemplateAsync(string templateKey, CancellationToken cancellationToken)
    {
        var builtIn = providerCatalog.FindBuiltInTemplate(templateKey);
        if (builtIn is not null) return builtIn;
        if (!templateKey.StartsWith("custom:", StringComparison.Ordinal) ||
            !Guid.TryParse(templateKey[7..], out var customId)) return null;
        return await providerSetupStore.GetCustomTemplateAsync(customId, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Tries the basis itself, then basis-2 up to basis-100, and returns the first ID with no
    /// stored profile. For example, with "chat" taken and "chat-2" free it returns "chat-2". It
    /// throws after all 100 candidates are taken.
    /// </summary>
    async Task<string> FindAvailableProfileIdAsync(string basis, CancellationToken cancellationToken)
    {
        for (var index = 1; index <= 100; index++)
        {
            var candidate = index == 1 ? basis : $"{basis}-{index}";
            if (await profileStore.GetAsync(candidate, cancellationToken).ConfigureAwait(false) is null)
                return candidate;
        }

        throw new InvalidOperationException(
            SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.NoFreeProfileId);
    }

    /// <summary>
    /// Same numbering as the profile search, but it checks the connection store.
    /// </summary>
    async Task<string> FindAvailableConnectionIdAsync(string basis, CancellationToken cancellationToken)
    {
        for (var index = 1; index <= 100; index++)
        {
            var candidate = index == 1 ? basis : $"{basis}-{index}";
            if (!await providerSetupStore.ConnectionIdExistsAsync(candidate, cancellationToken).ConfigureAwait(false))
                return candidate;
        }

        throw new InvalidOperationException(
            SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.NoFreeConnectionId);
    }

    /// <summary>
    /// Runs the template's secret rule first, so its specific message takes priority over the
    /// generic IncompleteSetup error.
    /// </summary>
    static void ValidateSetupRequest(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider,
        AiSetupTemplate template)
    {
        ValidateTemplateSecret(template, model.SecretSourceKind, model.SecretValue);

        // ProtectedLocal needs a non-blank secret, Entra workload identity needs provider support
        // for Entra, and None needs anonymous support. Any other source kind is rejected.
        var secretSourceIsSupported = model.SecretSourceKind switch
        {
            RuntimeWebMain.AI.AiSecretSourceKind.ProtectedLocal => !string.IsNullOrWhiteSpace(model.SecretValue),
            RuntimeWebMain.AI.AiSecretSourceKind.EntraWorkloadIdentity => provider
                .SupportsAzureEntraAuthentication,
            RuntimeWebMain.AI.AiSecretSourceKind.None => provider.SupportsAnonymousAuthentication,
            _ => false
        };
        if (!provider.SupportedDataZones.Contains(model.DataZone) || string.IsNullOrWhiteSpace(model.ProfileId) ||
            string.IsNullOrWhiteSpace(model.ConnectionId) || string.IsNullOrWhiteSpace(model.DisplayName) ||
            !secretSourceIsSupported || !Enum.IsDefined(model.OpenAiApiMode))
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.IncompleteSetup,
                nameof(model));
        }

        // ResolveBaseUrl is called only for its exception. A provider that requires a base URL,
        // with no value that can be normalized, is rejected here, before any store is queried.
        ResolveBaseUrl(model, provider);
    }

    static void ValidateTemplateSecret(
        AiSetupTemplate template,
        RuntimeWebMain.AI.AiSecretSourceKind secretSourceKind,
        string? secretValue)
    {
        // A template that requires a protected secret forces ProtectedLocal with a non-blank
        // value. Other templates accept any source that passes the later checks.
        if (template.RequiresProtectedSecret &&
            (secretSourceKind != RuntimeWebMain.AI.AiSecretSourceKind.ProtectedLocal ||
             string.IsNullOrWhiteSpace(secretValue)))
        {
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.ProtectedApiKeyRequired,
                nameof(secretValue));
        }
    }

    /// <summary>
    /// Changes the model in place and fills only blank fields, so values the admin entered always
    /// take priority over template defaults.
    /// </summary>
    static void ApplyTemplateDefaults(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiSetupTemplate template)
    {
        if (string.IsNullOrWhiteSpace(model.BaseUrl) && !string.IsNullOrWhiteSpace(template.DefaultBaseUrl))
            model.BaseUrl = template.DefaultBaseUrl;
        if (string.IsNullOrWhiteSpace(model.DisplayName) && !string.IsNullOrWhiteSpace(template.DefaultDisplayName))
            model.DisplayName = template.DefaultDisplayName;
    }

    /// <summary>
    /// Uses the same BaseUrl fallback chain as the discovery request above, where again only null
    /// falls back.
    /// </summary>
    static AiProviderDiscoveryRequest CreateDiscoveryRequest(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider,
        AiSetupTemplate template)
    {
        return new AiProviderDiscoveryRequest
        {
            ProviderKind = model.ProviderKind,
            DataZone = model.DataZone,
            SecretSourceKind = model.SecretSourceKind,
            SecretValue = model.SecretValue,
            BaseUrl = model.BaseUrl ?? template.DefaultBaseUrl ?? provider.DefaultBaseUrl,
            OpenAiApiMode = model.OpenAiApiMode,
            SelectionStrategy = template.SelectionStrategy
        };
    }

    /// <summary>
    /// Creates and modifies use one captured timestamp, so both match on creation. Only
    /// ProtectedLocal gets a secret reference, made from "connection:" and the trimmed connection
    /// ID; every other source kind gets an empty string.
    /// </summary>
    static AiProviderConnection CreateConnection(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider,
        AiSetupTemplate template,
        string responsibleParty)
    {
        var now = DateTime.UtcNow;
        var secretReference = model.SecretSourceKind == RuntimeWebMain.AI.AiSecretSourceKind.ProtectedLocal
            ? "connection:" + model.ConnectionId.Trim()
            : string.Empty;

        return new AiProviderConnection
        {
            ConnectionId = model.ConnectionId.Trim(),
            DisplayName = model.DisplayName.Trim(),
            ProviderKind = model.ProviderKind,
            DataZone = model.DataZone,
            BaseUrl = ResolveBaseUrl(model, provider),
            DataGovernance = CreateGovernance(model, provider, responsibleParty),
            InternalNotes = NormalizeOptional(model.InternalNotes),
            DocumentationUrl = template.DocumentationUrl ?? provider.DocumentationUrl,
            SecretSourceKind = model.SecretSourceKind,
            SecretReference = secretReference,
            CreatedUtc = now,
            ModifiedUtc = now
        };
    }

    /// <summary>
    /// OpenRouter ignores any entered URL and uses the fixed endpoint for its zone. Azure OpenAI
    /// and OpenAI-compatible URLs are normalized by their adapters, and one trailing slash run is
    /// trimmed from the absolute URI. If normalization fails, the provider's default is used unless
    /// the provider requires a base URL, in which case it throws.
    /// </summary>
    static string ResolveBaseUrl(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider)
    {
        if (model.ProviderKind == AiProviderKind.OpenRouter)
            return OpenRouterBaseUrl(model.DataZone);

        if (model.ProviderKind == AiProviderKind.AzureOpenAI &&
            AzureOpenAiProviderAdapter.TryCreateApiBase(model.BaseUrl, out var azureBaseUri))
            return azureBaseUri!.AbsoluteUri.TrimEnd('/');

        if (model.ProviderKind == AiProviderKind.OpenAiCompatible &&
            AiProviderDiscoveryClient.TryCreateCompatibleBase(model.BaseUrl, model.DataZone, out var baseUri))
            return baseUri!.AbsoluteUri.TrimEnd('/');

        if (provider.RequiresBaseUrl)
            throw new ArgumentException(
                SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.InvalidBaseUrl);

        return provider.DefaultBaseUrl;
    }

    static RuntimeWebMain.AI.AiProfileDataGovernance CreateGovernance(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider,
        string responsibleParty)
    {
        // The destination names the provider and its resolved URL. Only OnPremises and ExternalEu
        // have their own residency text; every other zone gets ExternalOtherRouting.
        return new RuntimeWebMain.AI.AiProfileDataGovernance
        {
            DataDestination = model.ProviderKind == AiProviderKind.OpenRouter
                ? SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.OpenRouterDataDestination
                : string.Concat(provider.DisplayName, " API (", ResolveBaseUrl(model, provider), ")"),
            DataResidency = model.DataZone switch
            {
                AiDataZone.OnPremises => SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization
                    .OnPremisesRouting,
                AiDataZone.ExternalEu => SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization
                    .ExternalEuRouting,
                _ => SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.ExternalOtherRouting
            },
            RetentionPolicy = model.ProviderKind == AiProviderKind.OpenRouter
                ? SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.OpenRouterRetention
                : SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.NoCollection,
            ResponsibleParty = responsibleParty
        };
    }

    /// <summary>
    /// The configured value wins. Otherwise the acting user is used, cut to 300 characters, so a
    /// 350-character name keeps its first 300. With neither, the result is "setup-" plus a GUID as
    /// 32 hex digits without hyphens.
    /// </summary>
    static string ResolveResponsibleParty(string? configuredValue, string? actor)
    {
        var normalized = NormalizeOptional(configuredValue);
        if (normalized is not null) return normalized;
        var user = NormalizeOptional(actor);
        if (user is not null) return user.Length <= 300 ? user : user[..300];
        return "setup-" + Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Only ExternalEu selects the EU endpoint; every other zone gets the global one.
    /// </summary>
    static string OpenRouterBaseUrl(AiDataZone dataZone)
    {
        return dataZone == AiDataZone.ExternalEu
            ? "https://eu.openrouter.ai/api/v1"
            : "https://openrouter.ai/api/v1";
    }

    /// <summary>
    /// Describes a model entered by hand with baseline text-in, text-out capabilities, streaming
    /// and token usage. Structured output, JSON schema and reasoning effort are marked as supported
    /// only for Azure OpenAI.
    /// </summary>
    static AiDiscoveredModelInfo CreateManualModel(AiProviderKind providerKind, string modelId)
    {
        return new AiDiscoveredModelInfo
        {
            ModelId = modelId,
            DisplayName = modelId,
            Capabilities = new AiProviderCapabilitiesModel
            {
                InputKinds = [AiContentPartKind.Text],
                OutputKinds = [AiOutputPartKind.Text],
                SupportsStreaming = true,
                ReportsTokenUsage = true,
                SupportsStructuredOutput = providerKind == AiProviderKind.AzureOpenAI,
                SupportsJsonSchema = providerKind == AiProviderKind.AzureOpenAI,
                SupportsReasoningEffort = providerKind == AiProviderKind.AzureOpenAI
            }
        };
    }

    /// <summary>
    /// The zone, base URL and governance are taken from the connection, so the profile matches
    /// exactly what was stored for it.
    /// </summary>
    static RuntimeWebMain.AI.AiProviderProfile CreateProviderProfile(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProviderSetupViewModel model,
        AiSetupTemplate template,
        AiDiscoveredModelInfo selectedModel,
        AiProviderConnection connection,
        bool enabled)
    {
        return new RuntimeWebMain.AI.AiProviderProfile
        {
            ProfileId = model.ProfileId.Trim(),
            DisplayName = model.DisplayName.Trim(),
            ProviderKind = model.ProviderKind,
            DataZone = connection.DataZone,
            IsEnabled = enabled,
            BaseUrl = connection.BaseUrl,
            OpenAiApiMode = model.ProviderKind is AiProviderKind.OpenRouter or AiProviderKind.AzureOpenAI
                ? RuntimeWebMain.AI.AiOpenAiApiMode.ChatCompletions
                : model.ProviderKind == AiProviderKind.HuggingFace
                    ? RuntimeWebMain.AI.AiOpenAiApiMode.Responses
                    : model.OpenAiApiMode,
            ModelId = selectedModel.ModelId,
            OpenRouterOptions = CreateOpenRouterOptions(model.ProviderKind, template),
            DataGovernance = connection.DataGovernance,
            ConfiguredCapabilities = selectedModel.Capabilities,
            SecretReference = new RuntimeWebMain.AI.AiSecretReference
            {
                SourceKind = connection.SecretSourceKind,
                Reference = connection.SecretReference
            }
        };
    }

    /// <summary>
    /// Non-OpenRouter profiles get default options. For OpenRouter, the template's routing and
    /// retention settings are copied.
    /// </summary>
    static RuntimeWebMain.AI.AiOpenRouterProfileOptions CreateOpenRouterOptions(
        AiProviderKind providerKind,
        AiSetupTemplate template)
    {
        if (providerKind != AiProviderKind.OpenRouter)
            return new RuntimeWebMain.AI.AiOpenRouterProfileOptions();
        return new RuntimeWebMain.AI.AiOpenRouterProfileOptions
        {
            RequireZeroDataRetention = template.RequireZeroDataRetention,
            DataCollectionMode = template.DataCollectionMode,
            AllowProviderFallbacks = template.AllowProviderFallbacks,
            RequireParameters = template.RequireParameters,
            ProviderOrder = template.ProviderOrder,
            AllowedProviders = template.AllowedProviders
        };
    }
}
