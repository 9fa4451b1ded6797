/*
 * Defines the data shapes that the admin AI pages bind forms to and render from: provider
 * discovery, setup templates, provider connections, profiles, secrets, usage rows, audit events,
 * governance policies, scenario assignments, feature switches and chat memory limits. Apart from
 * the derived IsNew flag on the template form, the only logic is in the chat memory model, which
 * copies its mode and four limits to and from a ProjectAiChatMemoryConfiguration. Edit models
 * carry validation attributes and initializers that set the values a blank form starts from, while
 * list and row models are mostly init-only snapshots. Every list property defaults to an empty
 * list rather than null.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Localization;
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

/// <summary>
/// Describes a provider discovery request without putting the raw Admin connection shape into the
/// AI runtime contract.
/// </summary>
public sealed class AdminAiProviderDiscoverRequest
{
    /// <summary>
    /// Required and capped at 300 characters by its attributes.
    /// </summary>
    [AiRequired]
    [AiStringLength(300)]
    public string TemplateKey { get; set; } = string.Empty;

    public AiProviderKind ProviderKind { get; set; }

    /// <summary>
    /// Defaults to Interactive when the field is not posted.
    /// </summary>
    public AiSecretSourceKind SecretSourceKind { get; set; } = AiSecretSourceKind.Interactive;

    public string? SecretValue { get; set; }

    /// <summary>
    /// Optional: the Url attribute lets null pass, so the check applies only when a value is
    /// supplied, and a failure reports the FieldInvalidUrl text from AiWebLocalization.
    /// </summary>
    [AiStringLength(1000)]
    [Url(ErrorMessageResourceType = typeof(AiWebLocalization), ErrorMessageResourceName = "FieldInvalidUrl")]
    public string? BaseUrl { get; set; }

    /// <summary>
    /// A blank request starts in the Eu zone and, through the next property, in Responses API mode.
    /// </summary>
    public AiDataZone DataZone { get; set; } = AiDataZone.Eu;

    public AiOpenAiApiMode OpenAiApiMode { get; set; } = AiOpenAiApiMode.Responses;

    /// <summary>
    /// Defaults to false, so consent has to be posted explicitly as true.
    /// </summary>
    public bool ExternalEgressConsent { get; set; }
}

/// <summary>
/// Edit form for a setup template; a blank instance starts as an OpenRouter template with
/// Recommended model selection, zero data retention required, data collection denied, provider
/// fallbacks allowed and parameters required.
/// </summary>
public sealed class AdminAiSetupTemplateEditViewModel
{
    public Guid? TemplateId { get; set; }

    /// <summary>
    /// Derived rather than bound: a null TemplateId makes the form a new template, and any value
    /// makes it an edit of that template.
    /// </summary>
    public bool IsNew => !TemplateId.HasValue;

    public string? SourceTemplateKey { get; set; }

    [AiRequired]
    [AiStringLength(300)]
    public string DisplayName { get; set; } = string.Empty;

    public AiProviderKind ProviderKind { get; set; } = AiProviderKind.OpenRouter;

    [AiRequired]
    [AiStringLength(4000)]
    public string Description { get; set; } = string.Empty;

    [AiStringLength(1000)]
    [Url(ErrorMessageResourceType = typeof(AiWebLocalization), ErrorMessageResourceName = "FieldInvalidUrl")]
    public string? DocumentationUrl { get; set; }

    [AiStringLength(300)]
    public string? ModelId { get; set; }

    public AiModelSelectionStrategy SelectionStrategy { get; set; } = AiModelSelectionStrategy.Recommended;

    /// <summary>
    /// Free text of up to 4000 characters; nothing here splits it into a provider list, and the
    /// same holds for AllowedProvidersText.
    /// </summary>
    [AiStringLength(4000)]
    public string? ProviderOrderText { get; set; }

    [AiStringLength(4000)]
    public string? AllowedProvidersText { get; set; }

    public bool RequireZeroDataRetention { get; set; } = true;

    public AiOpenRouterDataCollectionMode DataCollectionMode { get; set; } =
        AiOpenRouterDataCollectionMode.Deny;

    public bool AllowProviderFallbacks { get; set; } = true;

    public bool RequireParameters { get; set; } = true;
}

/// <summary>
/// Keeps built-in and custom templates in separate lists.
/// </summary>
public sealed class AdminAiSetupTemplatesViewModel
{
    public IReadOnlyList<AiSetupTemplate> BuiltInTemplates { get; init; } = [];

    public IReadOnlyList<AiSetupTemplate> CustomTemplates { get; init; } = [];
}

/// <summary>
/// Init-only row for the connection list; the required modifiers make the compiler reject an object
/// initializer that omits ConnectionId or DisplayName.
/// </summary>
public sealed class AdminAiProviderConnectionListItemViewModel
{
    public required string ConnectionId { get; init; }

    public required string DisplayName { get; init; }

    public AiProviderKind ProviderKind { get; init; }

    public AiDataZone DataZone { get; init; }

    public AiSecretSourceKind SecretSourceKind { get; init; }

    /// <summary>
    /// The row carries only a flag for the secret; it has no member for the secret value.
    /// </summary>
    public bool HasSecret { get; init; }

    /// <summary>
    /// Nullable so that an absent probe result stays distinct from a failed one (false).
    /// </summary>
    public bool? LastProbeSucceeded { get; init; }

    public string? LastProbeMessage { get; init; }

    public DateTime? LastProbeUtc { get; init; }

    public string? InternalNotes { get; init; }
}

/// <summary>
/// Edit form for a provider connection; unlike the profile edit model, the four data governance
/// texts (destination, residency, retention, responsible party) are required here.
/// </summary>
public sealed class AdminAiProviderConnectionEditViewModel
{
    [AiRequired]
    [AiStringLength(200)]
    public string ConnectionId { get; set; } = string.Empty;

    [AiRequired]
    [AiStringLength(300)]
    public string DisplayName { get; set; } = string.Empty;

    public AiProviderKind ProviderKind { get; set; }

    public AiDataZone DataZone { get; set; }

    public AiSecretSourceKind SecretSourceKind { get; set; }

    [AiStringLength(1000)]
    [Url(ErrorMessageResourceType = typeof(AiWebLocalization), ErrorMessageResourceName = "FieldInvalidUrl")]
    public string? DocumentationUrl { get; set; }

    [AiRequired]
    [AiStringLength(500)]
    public string DataDestination { get; set; } = string.Empty;

    [AiRequired]
    [AiStringLength(300)]
    public string DataResidency { get; set; } = string.Empty;

    [AiRequired]
    [AiStringLength(500)]
    public string RetentionPolicy { get; set; } = string.Empty;

    [AiRequired]
    [AiStringLength(300)]
    public string ResponsibleParty { get; set; } = string.Empty;

    [AiStringLength(10000)]
    public string? InternalNotes { get; set; }

    /// <summary>
    /// These status members have no validation attributes and mirror the HasSecret and probe fields
    /// of the list row.
    /// </summary>
    public bool HasSecret { get; set; }

    public bool? LastProbeSucceeded { get; set; }

    public string? LastProbeMessage { get; set; }

    public DateTime? LastProbeUtc { get; set; }
}

public sealed class AdminAiUsageViewModel
{
    public IReadOnlyList<AdminAiUsageRowViewModel> Rows { get; init; } = [];
}

/// <summary>
/// One row per AI execution, with token, cost and duration values that may each be absent.
/// </summary>
public sealed class AdminAiUsageRowViewModel
{
    public Guid ExecutionId { get; init; }

    public DateTime CreatedUtc { get; init; }

    public AiExecutionStatus Status { get; init; }

    public AiProviderKind ProviderKind { get; init; }

    public string ScenarioId { get; init; } = string.Empty;

    public string ProfileId { get; init; } = string.Empty;

    public string? ProjectReference { get; init; }

    public string? UserReference { get; init; }

    public long? TotalTokens { get; init; }

    /// <summary>
    /// Amount, currency and source are separate nullable values; nothing here ties their presence
    /// together.
    /// </summary>
    public decimal? CostAmount { get; init; }

    public string? CostCurrency { get; init; }

    public AiCostSource? CostSource { get; init; }

    public long? DurationMilliseconds { get; init; }
}

public sealed class AdminAiOverviewViewModel
{
    /// <summary>
    /// The only settable and nullable member of this model, so a view has to check it for null
    /// before reading the report.
    /// </summary>
    public AiConfigurationHealthReport? Health { get; set; }

    /// <summary>
    /// Settings and AccessSettings start as fresh instances, so form helpers can bind to them even
    /// when the caller sets nothing.
    /// </summary>
    public AdminAiFeatureSettingsEditModel Settings { get; init; } =
        new AdminAiFeatureSettingsEditModel();

    public IReadOnlyList<AiProviderCatalogEntry> ProviderCatalog { get; init; } = [];

    public IReadOnlyList<AdminAiProviderConnectionListItemViewModel> Connections { get; init; } = [];

    public IReadOnlyList<AiSetupTemplate> SetupTemplates { get; init; } = [];

    public AdminAiAccessScopeEditModel AccessSettings { get; init; } =
        new AdminAiAccessScopeEditModel();

    public IReadOnlyList<AdminAiAccessRuleViewModel> AccessRules { get; init; } = [];

    public IReadOnlyList<AdminAiProfileListItemViewModel> Profiles { get; init; } = [];

    public IReadOnlyList<AdminAiAuditEventViewModel> AuditEvents { get; init; } = [];

    public IReadOnlyList<AdminAiGovernancePolicyViewModel> GovernancePolicies { get; init; } = [];

    public IReadOnlyList<AdminAiScenarioAssignmentViewModel> ScenarioAssignments { get; init; } = [];
}

public sealed class AdminAiHealthViewModel
{
    /// <summary>
    /// Required, so a health page model cannot be initialized without a report; ReturnUrl stays
    /// optional.
    /// </summary>
    public required AiConfigurationHealthReport Report { get; init; }

    public string? ReturnUrl { get; init; }
}

/// <summary>
/// Every switch defaults to false, so a fresh instance has each feature off.
/// </summary>
public sealed class AdminAiFeatureSettingsEditModel
{
    public bool Enabled { get; set; }

    public bool ExternalEgressEnabled { get; set; }

    public bool ContentLoggingEnabled { get; set; }

    public bool PerRequestProfileOverrideEnabled { get; set; }

    public bool ProjectActionsEnabled { get; set; }
}

/// <summary>
/// Edit form for project chat memory that converts to and from ProjectAiChatMemoryConfiguration;
/// EffectiveLimits travels alongside but is not copied into the configuration.
/// </summary>
public sealed class AdminAiChatMemoryEditViewModel
{
    public ProjectAiChatMemoryMode Mode { get; set; }

    /// <summary>
    /// Each limit has a declared range and a default inside it: 6 turns in 0 to 20, 2,000 question
    /// characters in 500 to 4,000, 4,000 answer characters in 1,000 to 8,000 and 16,000 tokens in
    /// 2,000 to 64,000.
    /// </summary>
    [AiRange(0, 20)]
    public int MaximumHistoryTurns { get; set; } = 6;

    [AiRange(500, 4000)]
    public int MaximumPreviousQuestionCharacters { get; set; } = 2_000;

    [AiRange(1_000, 8_000)]
    public int MaximumPreviousAnswerCharacters { get; set; } = 4_000;

    [AiRange(2_000, 64_000)]
    public int MaximumHistoryTokens { get; set; } = 16_000;

    /// <summary>
    /// Carries no range attribute and is left out of ToConfiguration.
    /// </summary>
    public ProjectAiChatMemoryLimits EffectiveLimits { get; set; }

    /// <summary>
    /// Copies Mode and the four limits as they stand; it does not clamp or check them, so
    /// out-of-range values pass through unless validation has already rejected them.
    /// </summary>
    public ProjectAiChatMemoryConfiguration ToConfiguration()
    {
        return new ProjectAiChatMemoryConfiguration
        {
            Mode = Mode,
            MaximumHistoryTurns = MaximumHistoryTurns,
            MaximumPreviousQuestionCharacters = MaximumPreviousQuestionCharacters,
            MaximumPreviousAnswerCharacters = MaximumPreviousAnswerCharacters,
            MaximumHistoryTokens = MaximumHistoryTokens,
        };
    }

    /// <summary>
    /// Inverse of ToConfiguration plus the effective limits: calling From and then ToConfiguration
    /// yields the same mode and four limits, so 6 turns and 16,000 tokens come back unchanged.
    /// </summary>
    public static AdminAiChatMemoryEditViewModel From(
        ProjectAiChatMemoryConfiguration configuration,
        ProjectAiChatMemoryLimits effectiveLimits)
    {
        return new AdminAiChatMemoryEditViewModel
        {
            Mode = configuration.Mode,
            MaximumHistoryTurns = configuration.MaximumHistoryTurns,
            MaximumPreviousQuestionCharacters = configuration.MaximumPreviousQuestionCharacters,
            MaximumPreviousAnswerCharacters = configuration.MaximumPreviousAnswerCharacters,
            MaximumHistoryTokens = configuration.MaximumHistoryTokens,
            EffectiveLimits = effectiveLimits,
        };
    }
}

/// <summary>
/// Profile list row; SecretStatus and DataGovernanceStatus are ready-made strings, and
/// IsDataGovernanceComplete is a separate flag beside them.
/// </summary>
public sealed class AdminAiProfileListItemViewModel
{
    public string ProfileId { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public AiProviderKind ProviderKind { get; init; }

    public AiDataZone DataZone { get; init; }

    public string? ModelId { get; init; }
    public bool IsEnabled { get; init; }

    public bool IsDataGovernanceComplete { get; init; }

    public string SecretStatus { get; init; } = string.Empty;

    public string DataGovernanceStatus { get; init; } = string.Empty;

    public DateTime ModifiedUtc { get; init; }
}

/// <summary>
/// Edit form for an AI profile; a blank instance is a disabled Generic, OnPremise profile in
/// Responses mode, and IsNew is a plain settable flag here rather than derived as on the setup
/// template form.
/// </summary>
public sealed class AdminAiProfileEditViewModel
{
    public bool IsNew { get; set; }

    [AiRequired]
    [AiStringLength(200)]
    public string ProfileId { get; set; } = string.Empty;

    [AiRequired]
    [AiStringLength(300)]
    public string DisplayName { get; set; } = string.Empty;

    public AiProviderKind ProviderKind { get; set; } = AiProviderKind.Generic;

    public AiDataZone DataZone { get; set; } = AiDataZone.OnPremise;

    public AiOpenAiApiMode OpenAiApiMode { get; set; } = AiOpenAiApiMode.Responses;

    public bool IsEnabled { get; set; }

    /// <summary>
    /// BaseUrl and ModelId carry no length or Url attribute, unlike the matching fields on the
    /// discovery and template models.
    /// </summary>
    public string? BaseUrl { get; set; }

    public string? ModelId { get; set; }

    public string? OpenRouterProviderOrderText { get; set; }

    public string? OpenRouterAllowedProvidersText { get; set; }

    public bool OpenRouterRequireZeroDataRetention { get; set; } = true;

    public AiOpenRouterDataCollectionMode OpenRouterDataCollectionMode { get; set; } =
        AiOpenRouterDataCollectionMode.Deny;

    public bool OpenRouterAllowProviderFallbacks { get; set; } = true;

    public bool OpenRouterRequireParameters { get; set; } = true;

    /// <summary>
    /// Free text; nothing here parses it into model ids.
    /// </summary>
    public string? FallbackModelIdsText { get; set; }

    /// <summary>
    /// The governance texts are optional here and only length-limited, whereas the connection edit
    /// model requires them.
    /// </summary>
    [AiStringLength(500)]
    public string? DataDestination { get; set; }

    [AiStringLength(300)]
    public string? DataResidency { get; set; }

    [AiStringLength(500)]
    public string? RetentionPolicy { get; set; }

    [AiStringLength(300)]
    public string? ResponsibleParty { get; set; }

    public AiSecretSourceKind SecretSourceKind { get; set; }

    public string? SecretReference { get; set; }

    /// <summary>
    /// The form sees only whether a protected secret exists; SecretReference is a separate value.
    /// </summary>
    public bool HasProtectedSecret { get; set; }

    /// <summary>
    /// Null leaves the limit unset; a set value has a declared range starting at 1.
    /// </summary>
    [AiRange(1, int.MaxValue)]
    public int? MaximumOutputTokens { get; set; }

    public bool SupportsStructuredOutput { get; set; }

    public bool SupportsJsonSchema { get; set; }

    /// <summary>
    /// Defaults to the localized NeverChecked text from AiProviderSetupLocalization.
    /// </summary>
    public string CapabilitySummary { get; set; } = AiProviderSetupLocalization.NeverChecked;
}

/// <summary>
/// Pairs a profile id with a secret value; the value is nullable and has no validation attributes.
/// </summary>
public sealed class AdminAiSecretEditViewModel
{
    public string ProfileId { get; set; } = string.Empty;

    public string? SecretValue { get; set; }
}

public sealed class AdminAiAuditEventViewModel
{
    public DateTime TimeStampUtc { get; init; }

    public string EventKind { get; init; } = string.Empty;

    public string? ProfileId { get; init; }

    public string? UserReference { get; init; }

    /// <summary>
    /// A single string, empty rather than null by default.
    /// </summary>
    public string Metadata { get; init; } = string.Empty;
}

/// <summary>
/// List row in which the request and monthly limits are already flattened into strings.
/// </summary>
public sealed class AdminAiGovernancePolicyViewModel
{
    public Guid PolicyId { get; init; }

    public AiGovernanceScopeKind ScopeKind { get; init; }

    public string ScopeReference { get; init; } = string.Empty;

    public bool IsEnabled { get; init; }

    public string RequestLimits { get; init; } = string.Empty;

    public string MonthlyLimits { get; init; } = string.Empty;
}

/// <summary>
/// Edit form for a governance policy; a blank instance is an enabled Installation-scope policy
/// whose ScopeReference is "installation".
/// </summary>
public sealed class AdminAiGovernancePolicyEditViewModel
{
    public Guid PolicyId { get; set; }

    public AiGovernanceScopeKind ScopeKind { get; set; } = AiGovernanceScopeKind.Installation;

    [AiRequired]
    [AiStringLength(300)]
    public string ScopeReference { get; set; } = "installation";

    public bool IsEnabled { get; set; } = true;

    /// <summary>
    /// Each count limit is nullable, so null means no value, and a set value has a declared range
    /// starting at 1; 0 requests per minute, for example, falls outside it.
    /// </summary>
    [AiRange(1, int.MaxValue)]
    public int? MaximumRequestsPerMinute { get; set; }

    [AiRange(1, int.MaxValue)]
    public int? MaximumConcurrentExecutions { get; set; }

    [AiRange(1L, long.MaxValue)]
    public long? MaximumInputCharacters { get; set; }

    [AiRange(1L, long.MaxValue)]
    public long? MaximumRequestBytes { get; set; }

    [AiRange(1, int.MaxValue)]
    public int? MaximumOutputTokens { get; set; }

    /// <summary>
    /// Warning and hard limits are validated independently; no member here compares them.
    /// </summary>
    [AiRange(1L, long.MaxValue)]
    public long? MonthlyTokenWarningLimit { get; set; }

    [AiRange(1L, long.MaxValue)]
    public long? MonthlyTokenHardLimit { get; set; }

    /// <summary>
    /// Cost limits have no range attribute, unlike the token limits; CostCurrency is capped at 20
    /// characters.
    /// </summary>
    public decimal? MonthlyCostWarningLimit { get; set; }

    public decimal? MonthlyCostHardLimit { get; set; }

    [AiStringLength(20)]
    public string? CostCurrency { get; set; }
}

public sealed class AdminAiScenarioAssignmentViewModel
{
    public Guid AssignmentId { get; init; }

    public string ScenarioId { get; init; } = string.Empty;

    public string ProfileId { get; init; } = string.Empty;

    public AiAssignmentScopeKind ScopeKind { get; init; }

    public string? ProjectReference { get; init; }

    public bool IsEnabled { get; init; }

    public AiSensitivity MaximumSensitivity { get; init; }
}

/// <summary>
/// Edit form for assigning a scenario to a profile; a blank instance is an enabled Project-scope
/// assignment capped at Confidential sensitivity.
/// </summary>
public sealed class AdminAiScenarioAssignmentEditViewModel
{
    public Guid AssignmentId { get; set; }

    [AiRequired]
    [AiStringLength(200)]
    public string ScenarioId { get; set; } = string.Empty;

    [AiRequired]
    [AiStringLength(200)]
    public string ProfileId { get; set; } = string.Empty;

    public AiAssignmentScopeKind ScopeKind { get; set; } = AiAssignmentScopeKind.Project;

    /// <summary>
    /// Optional and length-limited; nothing here requires it when ScopeKind is Project.
    /// </summary>
    [AiStringLength(300)]
    public string? ProjectReference { get; set; }

    public bool IsEnabled { get; set; } = true;

    public AiSensitivity MaximumSensitivity { get; set; } = AiSensitivity.Confidential;

    /// <summary>
    /// Profiles offered for selection, empty by default and carrying no validation.
    /// </summary>
    public IReadOnlyList<AdminAiProfileListItemViewModel> Profiles { get; set; } =
        Array.Empty<AdminAiProfileListItemViewModel>();
}
