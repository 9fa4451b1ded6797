/*
 * Handles the admin saves of AI provider profiles and provider connections, and picks the model
 * for the setup flow. SaveProfileAsync checks the posted enums and provider policy, then compares
 * the profile id with the stored profile. It builds a complete new profile, upserts it and writes
 * an audit entry. SaveProviderConnectionAsync rebuilds a connection around the stored one's
 * identity and secret, then re-saves each still-existing bound profile through CloneForConnection.
 * DiscoverSelectedProfileModelAsync asks the discovery client for models and falls back to a
 * manually entered model where the provider allows it.
 */
using System.Security.Cryptography;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed partial class AiAdminService
{
    public async Task SaveProfileAsync(AdminAiProfileEditViewModel model,
                                       string? actor, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        // Enum.IsDefined rejects numeric values that have no named member, such as an out-of-range
        // integer bound from a form post, before anything is read or stored.
        if(!Enum.IsDefined(model.ProviderKind)
            || !Enum.IsDefined(model.DataZone)
            || !Enum.IsDefined(model.SecretSourceKind)
            || !Enum.IsDefined(model.OpenAiApiMode)
            || !Enum.IsDefined(model.OpenRouterDataCollectionMode))
        {
            throw new ArgumentException("Providerart, Datenzone oder Secret-Quelle ist ungültig.",
                                        nameof(model));
        }

        // The policy is checked with whether the host runs in development, before the profile
        // store is read.
        AiAdminProviderPolicy.EnsureCanConfigure(model.ProviderKind,
                                                 env.IsDevelopment());

        // Trimming makes " p1 " and "p1" the same key; a null or blank id skips the lookup, so
        // existing stays null.
        string profileId = model.ProfileId?.Trim() ?? string.Empty;
        AiProviderProfile? existing = string.IsNullOrWhiteSpace(profileId)
            ? null
            : await profiles.GetAsync(profileId, cancellationToken);
        // A new profile must not collide with a stored one, and an edit must find one; both checks
        // run before anything is written.
        if(model.IsNew && existing is not null)
        {
            throw new ArgumentException("Die Profil-ID ist bereits vergeben.",
                                        nameof(model));
        }
        if(!model.IsNew && existing is null)
        {
            throw new ArgumentException("Das zu bearbeitende Providerprofil wurde nicht gefunden.",
                                        nameof(model));
        }

        // For a new profile, no earlier capabilities are passed in.
        AiProviderCapabilitiesModel? configuredCapabilities =
            CreateConfiguredCapabilities(model, existing?.ConfiguredCapabilities);
        // The profile is built whole rather than merged into existing, so any property not set
        // here gets its default on every save; a new property must be mapped here or it is lost on
        // edit.
        AiProviderProfile profile = new()
        {
            ProfileId = profileId,
            DisplayName = model.DisplayName?.Trim() ?? string.Empty,
            ProviderKind = model.ProviderKind,
            DataZone = model.DataZone,
            IsEnabled = model.IsEnabled,
            IsTestOnly = model.ProviderKind == AiProviderKind.Mock,
            BaseUrl = NormalizeOptional(model.BaseUrl),
            ModelId = NormalizeOptional(model.ModelId),
            OpenAiApiMode = model.ProviderKind is AiProviderKind.OpenAi or
                AiProviderKind.AzureOpenAi
                    ? AiOpenAiApiMode.ChatCompletions
                    : model.OpenAiApiMode,
            OpenRouterOptions = new()
            {
                RequireZeroDataRetention = model.OpenRouterRequireZeroDataRetention,
                DataCollectionMode = model.OpenRouterDataCollectionMode,
                AllowProviderFallbacks = model.OpenRouterAllowProviderFallbacks,
                RequireParameters = model.OpenRouterRequireParameters,
                ProviderOrder = SplitLines(model.OpenRouterProviderOrderText),
                AllowedProviders =
                    SplitLines(model.OpenRouterAllowedProvidersText)
            },
            DataGovernance = new()
            {
                DataDestination = NormalizeOptional(model.DataDestination),
                DataResidency = NormalizeOptional(model.DataResidency),
                RetentionPolicy = NormalizeOptional(model.RetentionPolicy),
                ResponsibleParty = NormalizeOptional(model.ResponsibleParty)
            },
            FallbackModelIds = SplitLines(model.FallbackModelIdsText),
            ConfiguredCapabilities = configuredCapabilities,
            // A protected secret keeps the key it is stored under (a wizard-made profile's is its
            // connection's); a profile that had none is keyed by its id.
            SecretReference = CreateSecretReference(model.SecretSourceKind,
                                                    model.SecretReference,
                                                    existing?.SecretReference is
                                                        { SourceKind: AiSecretSourceKind.ProtectedProfileSecret } stored
                                                        ? stored.Reference
                                                        : profileId)
        };
        // The audit entry is written only after the upsert returns, so a failed save leaves no
        // "profile-saved" record.
        await profileStore.UpsertAsync(profile, cancellationToken);
        // dataGovernanceComplete is reported true for the Local zone whatever the governance
        // fields hold; for other zones it follows DataGovernance.IsComplete.
        await WriteAuditAsync("profile-saved", profileId, actor, new Dictionary<string, string>
        {
            ["providerKind"] = profile.ProviderKind.DeclaredName(),
            ["dataZone"] = profile.DataZone.DeclaredName(),
            ["enabled"] = profile.IsEnabled.ToString(),
            ["dataGovernanceComplete"] = profile.DataZone == AiDataZone.Local ||
                                         profile.DataGovernance.IsComplete
                                             ? bool.TrueString
                                             : bool.FalseString,
            ["secretSource"] = profile.SecretReference?.SourceKind.ToString() ??
                                AiSecretSourceKind.NotConfigured.ToString(),
            ["structuredOutput"] =
                configuredCapabilities.SupportsStructuredOutput.ToString(),
            ["jsonSchema"] =
                configuredCapabilities.SupportsJsonSchema.ToString()
        }, cancellationToken);
    }

    public async Task SaveProviderConnectionAsync(
        AdminAiProviderConnectionEditViewModel model,
        string? actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        AiProviderConnection? existing =
            await GetConnectionAsync(model.ConnectionId, cancellationToken);

        // OpenRouter connections accept only the two external-allowed zones; any other zone is
        // rejected before the connection or its profiles are written.
        bool isOpenRouter = existing.ProviderKind == AiProviderKind.OpenRouter;
        if(isOpenRouter &&
            model.DataZone is not (AiDataZone.UsExternalAllowed
                or AiDataZone.EuropeanUnionExternalAllowed))
        {
            throw new ArgumentException(
                AiProviderSetupLocalization.InvalidOpenRouterDataZone,
                nameof(model.DataZone));
        }

        // A zone change counts as a routing change; it resets the probe state and is passed on to
        // every re-saved bound profile.
        bool routingChanged = existing.DataZone != model.DataZone;
        // ConnectionId, ProviderKind, the secret source and reference, and CreatedUtc come from
        // the stored connection, so this form cannot change them. For OpenRouter the base URL is
        // derived from the chosen zone; other kinds keep the stored URL.
        AiProviderConnection next = new()
        {
            ConnectionId = existing.ConnectionId,
            DisplayName = model.DisplayName?.Trim() ?? string.Empty,
            ProviderKind = existing.ProviderKind,
            DataZone = model.DataZone,
            BaseUrl = existing.ProviderKind == AiProviderKind.OpenRouter
                ? OpenRouterBaseUrl(model.DataZone)
                : existing.BaseUrl,
            DataGovernance = new()
            {
                DataDestination = NormalizeOptional(model.DataDestination),
                DataResidency = NormalizeOptional(model.DataResidency),
                RetentionPolicy = NormalizeOptional(model.RetentionPolicy),
                ResponsibleParty = NormalizeOptional(model.ResponsibleParty)
            },
            InternalNotes = NormalizeOptional(model.InternalNotes),
            DocumentationUrl = NormalizeOptional(model.DocumentationUrl),
            SecretSourceKind = existing.SecretSourceKind,
            SecretReference = existing.SecretReference,
            LastProbeSucceeded = routingChanged ? null : existing.LastProbeSucceeded,
            LastProbeMessage = routingChanged
                ? AiProviderSetupLocalization.RoutingChanged
                : existing.LastProbeMessage,
            LastProbeUtc = routingChanged ? null : existing.LastProbeUtc,
            CreatedUtc = existing.CreatedUtc,
            ModifiedUtc = DateTime.UtcNow
        };
        // The connection and each profile are saved by separate awaits, so a failure partway
        // through leaves the connection and the earlier profiles already saved.
        await connections.UpsertConnectionAsync(next, cancellationToken);
        IReadOnlyList<AiProviderProfileBinding> bindings =
            await connections.ListBindingsAsync(existing.ConnectionId, cancellationToken);
        foreach(AiProviderProfileBinding binding in bindings)
        {
            AiProviderProfile? profile =
                await profiles.GetAsync(binding.ProfileId, cancellationToken);
            // A binding whose profile no longer exists is skipped without error.
            if(profile is not null)
            {
                await profileStore.UpsertAsync(CloneForConnection(profile, next,
                                                                  routingChanged),
                                               cancellationToken);
            }
        }
        // This entry is keyed by no profile id; the connection id goes into the details instead.
        await WriteAuditAsync("provider-connection-saved", null, actor,
                              new Dictionary<string, string>
                              {
                                  ["connectionId"] = existing.ConnectionId,
                                  ["dataZoneChanged"] = routingChanged.ToString()
                              }, cancellationToken);
    }

    public async Task<AiDiscoveredModelInfo> DiscoverSelectedProfileModelAsync(
        AdminAiProviderSetupViewModel model,
        AiProviderCatalogEntry provider,
        AiSetupTemplate template,
        CancellationToken cancellationToken)
    {
        AiProviderDiscoveryResult? discovery = null;
        // The filter catches discovery errors only when the provider allows manual entry and a
        // model id was typed. In every other case the exception propagates, and when it is caught,
        // discovery stays null.
        try
        {
            discovery = await providerDiscoveryClient.DiscoverAsync(
                CreateDiscoveryRequest(model, provider, template),
                cancellationToken);
        }
        catch(AiProviderDiscoveryException exception) when(
            provider.SupportsManualModelEntry &&
            !string.IsNullOrWhiteSpace(model.ModelId))
        {
            RuntimeWebMain.AI.AiHandledExceptionLogger.Log(logger, exception,
                "AI provider model discovery failed; the explicitly configured model will be used.");
        }

        // Precedence is the trimmed typed id, then the template's id, then discovery's
        // recommendation. For example, " m1 " becomes "m1", and with no typed id a template id
        // wins over the recommended one.
        string? modelId = !string.IsNullOrWhiteSpace(model.ModelId)
            ? model.ModelId.Trim()
            : template.ModelId ?? discovery?.RecommendedModelId;
        if(string.IsNullOrWhiteSpace(modelId))
        {
            throw new ArgumentException(AiProviderSetupLocalization.InvalidModel,
                                        nameof(model.ModelId));
        }

        // The match ignores case, so a typed "M1" returns a discovered "m1"; the first match is
        // taken.
        AiDiscoveredModelInfo? discovered = discovery?.Models.FirstOrDefault(
            candidate => string.Equals(candidate.Model.ModelId, modelId,
                                       StringComparison.OrdinalIgnoreCase));
        if(discovered is not null)
        {
            return discovered;
        }
        // Reached when discovery failed, or returned no entry for the id. Only providers that
        // allow manual entry may continue with an undiscovered model.
        if(!provider.SupportsManualModelEntry)
        {
            throw new ArgumentException(AiProviderSetupLocalization.InvalidModel,
                                        nameof(model.ModelId));
        }
        // The manual model uses the view model's ProviderKind, not the catalog entry's.
        return CreateManualModel(model.ProviderKind, modelId);
    }
}

/// <summary>
/// Deriving from InvalidOperationException means existing catches of that type also catch this
/// exception; it offers only a message constructor.
/// </summary>
public sealed class AiProfileInUseException : InvalidOperationException
{
    public AiProfileInUseException(string message) : base(message)
    {
    }
}

/// <summary>
/// ProfileId, ConnectionId and Message are required at construction, while IsSuccess defaults to
/// false unless set.
/// </summary>
public sealed class AiProviderSetupOutcome
{
    public bool IsSuccess { get; init; }

    public required string ProfileId { get; init; }

    public required string ConnectionId { get; init; }

    public required string Message { get; init; }
}
