/*
 * Implements admin operations on AI provider profiles, their locally protected secrets, custom
 * setup templates and usage reporting. Secret changes first resolve the profile and reject any
 * profile whose secret does not live in the local protected store, then write or delete at the
 * profile's secret reference. Probing runs the probe service and stores a copy of the profile with
 * the detected capabilities, but only when the probe succeeds. Template editing builds a view
 * model from a custom template, a template key or a default built-in template, and saving turns
 * the edited text back into a template keyed by its Guid. Every mutating operation finishes with
 * an audit entry, written only after the store call returned without throwing.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed partial class AiAdminService
{
    /// <summary>
    /// Builds a new profile that copies every setting from the given profile except IsEnabled and
    /// ConfiguredCapabilities, which come from the arguments.
    /// </summary>
    private static AiProviderProfile CloneProfile(
        AiProviderProfile profile,
        bool enabled,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderCapabilitiesModel capabilities)
    {
        return new AiProviderProfile
        {
            ProfileId = profile.ProfileId,
            DisplayName = profile.DisplayName,
            ProviderKind = profile.ProviderKind,
            DataZone = profile.DataZone,
            IsEnabled = enabled,
            IsTestOnly = profile.IsTestOnly,
            BaseUrl = profile.BaseUrl,
            ModelId = profile.ModelId,
            OpenAiApiMode = profile.OpenAiApiMode,
            OpenRouterOptions = profile.OpenRouterOptions,
            DataGovernance = profile.DataGovernance,
            FallbackModelIds = profile.FallbackModelIds,
            ConfiguredCapabilities = capabilities,
            SecretReference = profile.SecretReference
        };
    }

    public async Task SetProtectedSecretAsync(SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiSecretEditViewModel model, string actor, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        var profile = await GetProtectedSecretProfileAsync(model.ProfileId, cancellationToken);
        // The null-forgiving operator is sound here because GetProtectedSecretProfileAsync has
        // already thrown when SecretReference is null. A null SecretValue is stored as an empty
        // string rather than rejected.
        await this.protectedSecretStore.SetAsync(profile.SecretReference!.Reference, model.SecretValue ?? string.Empty, cancellationToken);
        // The audit records only the secret source kind, never the secret value.
        await this.WriteAuditAsync("secret-set", profile.ProfileId, actor, new Dictionary<string, string> { ["secretSource"] = profile.SecretReference.SourceKind.ToString() }, cancellationToken);
    }

    public async Task DeleteProtectedSecretAsync(string profileId, string actor, CancellationToken cancellationToken)
    {
        var profile = await GetProtectedSecretProfileAsync(profileId, cancellationToken);
        // Unlike SetProtectedSecretAsync, the deletion is audited without any detail entries.
        await this.protectedSecretStore.DeleteAsync(profile.SecretReference!.Reference, cancellationToken);
        await this.WriteAuditAsync("secret-deleted", profile.ProfileId, actor, null, cancellationToken);
    }

    public async Task<AiProfileProbeOutcome> ProbeProfileAsync(string profileId, IAiSettings settings, string actor, CancellationToken cancellationToken)
    {
        // This looks the profile up directly instead of through GetProtectedSecretProfileAsync, so
        // profiles with any secret source can be probed.
        var profile = await this.profileStore.GetAsync(profileId, cancellationToken) ?? throw new KeyNotFoundException("Das KI-Providerprofil wurde nicht gefunden.");
        var outcome = await this.probeService.ProbeAsync(profile, settings, cancellationToken);
        // A failed probe, or a successful one without capabilities, leaves the stored profile
        // untouched, yet the audit below is still written with success set to False.
        if (outcome.IsSuccess && outcome.Capabilities is not null)
        {
            // The copy keeps IsEnabled and every other setting; only ConfiguredCapabilities is
            // replaced with what the probe reported.
            await this.profileAdministrationStore.UpsertAsync(CloneWithCapabilities(profile, outcome.Capabilities), cancellationToken);
        }
        await this.WriteAuditAsync("profile-probed", profileId, actor, new Dictionary<string, string> { ["success"] = outcome.IsSuccess.ToString(), ["providerKind"] = profile.ProviderKind.DeclaredName() }, cancellationToken);
        return outcome;
    }

    private async Task<AiProviderProfile> GetProtectedSecretProfileAsync(string profileId, CancellationToken cancellationToken)
    {
        var profile = await this.profileStore.GetAsync(profileId, cancellationToken) ?? throw new KeyNotFoundException("Das KI-Providerprofil wurde nicht gefunden.");
        // A null SecretReference makes the left side null, which never equals LocalProtectedStore,
        // so profiles without a secret reference are rejected too.
        if (profile.SecretReference?.SourceKind != AiSecretSourceKind.LocalProtectedStore)
        {
            throw new InvalidOperationException("Das Profil verwendet keinen lokal geschützten Secret-Store.");
        }
        return profile;
    }

    /// <summary>
    /// Same copy as CloneProfile, but the enabled flag is taken from the original profile instead
    /// of from an argument.
    /// </summary>
    private static AiProviderProfile CloneWithCapabilities(AiProviderProfile profile, SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderCapabilitiesModel capabilities)
    {
        return new AiProviderProfile
        {
            ProfileId = profile.ProfileId,
            DisplayName = profile.DisplayName,
            ProviderKind = profile.ProviderKind,
            DataZone = profile.DataZone,
            IsEnabled = profile.IsEnabled,
            IsTestOnly = profile.IsTestOnly,
            BaseUrl = profile.BaseUrl,
            ModelId = profile.ModelId,
            OpenAiApiMode = profile.OpenAiApiMode,
            OpenRouterOptions = profile.OpenRouterOptions,
            DataGovernance = profile.DataGovernance,
            FallbackModelIds = profile.FallbackModelIds,
            ConfiguredCapabilities = capabilities,
            SecretReference = profile.SecretReference
        };
    }

    public async Task<SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiSetupTemplateEditViewModel> GetSetupTemplateEditModelAsync(
        Guid? templateId,
        string? sourceTemplateKey,
        CancellationToken cancellationToken)
    {
        AiSetupTemplate? source = null;
        // Source precedence is templateId, then a non-blank sourceTemplateKey, then the built-in
        // default; a whitespace-only key counts as absent and falls through to the default.
        if (templateId.HasValue)
        {
            source = await this.providerSetupStore.GetCustomTemplateAsync(templateId.Value, cancellationToken)
                ?? throw new KeyNotFoundException(SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.TemplateNotFound);
        }
        else if (!string.IsNullOrWhiteSpace(sourceTemplateKey))
        {
            source = await this.FindTemplateAsync(sourceTemplateKey!, cancellationToken)
                ?? throw new KeyNotFoundException(SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.TemplateNotFound);
        }
        else
        {
            source = this.providerCatalog.FindBuiltInTemplate("builtin:openrouter-balanced-zdr");
        }

        // With a templateId the model edits that custom template in place and keeps its name;
        // otherwise it is a new copy with no TemplateId, so saving creates a new Guid, and the
        // name gets the copy suffix, e.g. "Balanced – " followed by CopySuffix.
        return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiSetupTemplateEditViewModel
        {
            TemplateId = templateId,
            SourceTemplateKey = templateId.HasValue ? null : sourceTemplateKey,
            DisplayName = templateId.HasValue ? source.DisplayName : source.DisplayName + " – " + SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.CopySuffix,
            ProviderKind = source.ProviderKind,
            Description = source.Description,
            DocumentationUrl = source.DocumentationUrl,
            ModelId = source.ModelId,
            SelectionStrategy = source.SelectionStrategy,
            RequireZeroDataRetention = source.RequireZeroDataRetention,
            DataCollectionMode = source.DataCollectionMode,
            AllowProviderFallbacks = source.AllowProviderFallbacks,
            RequireParameters = source.RequireParameters,
            ProviderOrderText = string.Join(Environment.NewLine, source.ProviderOrder),
            AllowedProvidersText = string.Join(Environment.NewLine, source.AllowedProviders)
        };
    }

    public async Task SaveSetupTemplateAsync(SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiSetupTemplateEditViewModel model, string actor, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        // A missing TemplateId means a new template; an existing Guid makes the upsert overwrite
        // that same template.
        var templateId = model.TemplateId ?? Guid.NewGuid();
        var template = new AiSetupTemplate
        {
            TemplateKey = $"custom:{templateId:D}",
            CustomTemplateId = templateId,
            DisplayName = (model.DisplayName ?? string.Empty).Trim(),
            ProviderKind = model.ProviderKind,
            Description = (model.Description ?? string.Empty).Trim(),
            DocumentationUrl = NormalizeOptional(model.DocumentationUrl),
            ModelId = NormalizeOptional(model.ModelId),
            SelectionStrategy = model.SelectionStrategy,
            RequireZeroDataRetention = model.RequireZeroDataRetention,
            DataCollectionMode = model.DataCollectionMode,
            AllowProviderFallbacks = model.AllowProviderFallbacks,
            RequireParameters = model.RequireParameters,
            ProviderOrder = SplitLines(model.ProviderOrderText),
            AllowedProviders = SplitLines(model.AllowedProvidersText)
        };
        await this.providerSetupStore.UpsertCustomTemplateAsync(template, cancellationToken);
        // Templates are not tied to a profile, so the audit entry passes null as the profile id.
        await this.WriteAuditAsync("setup-template-saved", null, actor, new Dictionary<string, string> { ["templateId"] = templateId.ToString("D"), ["providerKind"] = template.ProviderKind.DeclaredName() }, cancellationToken);
    }

    public async Task DeleteSetupTemplateAsync(Guid templateId, string actor, CancellationToken cancellationToken)
    {
        // The lookup makes a missing or unknown id fail with KeyNotFoundException before any
        // delete is attempted.
        var existing = await this.providerSetupStore.GetCustomTemplateAsync(templateId, cancellationToken)
            ?? throw new KeyNotFoundException(SybeNix.WebMvcApplication.Localization.AiProviderSetupLocalization.TemplateNotFound);
        // The template is soft-deleted rather than removed.
        await this.providerSetupStore.SoftDeleteCustomTemplateAsync(templateId, cancellationToken);
        await this.WriteAuditAsync("setup-template-deleted", null, actor, new Dictionary<string, string> { ["templateId"] = templateId.ToString("D") }, cancellationToken);
    }

    public async Task<SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiUsageViewModel> GetUsageAsync(CancellationToken cancellationToken)
    {
        // The admin page shows at most 500 report items, while the exports below ask for up to
        // 5000.
        var items = await this.reportingStore.ListRecentAsync(500, cancellationToken);
        return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiUsageViewModel
        {
            Rows = items.Select(ToUsageViewModel).ToArray()
        };
    }

    public async Task<byte[]> ExportUsageCsvAsync(CancellationToken cancellationToken)
    {
        var items = await this.reportingStore.ListRecentAsync(5000, cancellationToken);
        return SybeNix.WebMvcApplication.Code.AI.Reporting.AiUsageCsvExporter.Export(items);
    }

    public async Task<byte[]> ExportUsageExcelAsync(CancellationToken cancellationToken)
    {
        var items = await this.reportingStore.ListRecentAsync(5000, cancellationToken);
        // The Excel export also goes through AiUsageCsvExporter, via its ExportWorkbook method,
        // over the same 5000-item limit as the CSV export.
        return SybeNix.WebMvcApplication.Code.AI.Reporting.AiUsageCsvExporter.ExportWorkbook(items);
    }

    /// <summary>
    /// Maps a report item to a display row field by field, with no formatting or conversion of
    /// tokens, costs or durations.
    /// </summary>
    private static SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiUsageRowViewModel ToUsageViewModel(SybeNix.WebMvcApplication.Code.AI.Reporting.AiExecutionReportItem item)
    {
        return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiUsageRowViewModel
        {
            ExecutionId = item.ExecutionId,
            CreatedUtc = item.CreatedUtc,
            Status = item.Status,
            ScenarioId = item.ScenarioId,
            ProfileId = item.ProfileId,
            ProviderKind = item.ProviderKind,
            ProjectReference = item.ProjectReference,
            UserReference = item.UserReference,
            TotalTokens = item.TotalTokens,
            CostAmount = item.CostAmount,
            CostCurrency = item.CostCurrency,
            CostSource = item.CostSource,
            DurationMilliseconds = item.DurationMilliseconds
        };
    }

    /// <summary>
    /// Holds three mutable flags and two lists: Guids of created assignments and assignment objects
    /// that were updated.
    /// </summary>
    private sealed class SetupPersistenceState
    {
        public bool ConnectionStored { get; set; }

        public bool SecretStored { get; set; }

        public bool ProfileStored { get; set; }

        /// <summary>
        /// The lists are get-only and start empty, so callers can add to them but never replace
        /// them or see null.
        /// </summary>
        public List<Guid> CreatedAssignmentIds { get; } = new List<Guid>();

        public List<SybeNix.WebMvcApplication.Code.AI.Governance.AiScenarioAssignment> UpdatedAssignments { get; } = new List<SybeNix.WebMvcApplication.Code.AI.Governance.AiScenarioAssignment>();
    }
}
