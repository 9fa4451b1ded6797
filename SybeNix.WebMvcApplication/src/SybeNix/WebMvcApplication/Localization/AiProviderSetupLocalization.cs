/*
 * Supplies the display text for the AI provider setup, permission, governance, usage and health
 * pages. Nearly every member is a read-only property that fetches one WorkflowText resource each
 * time it is read, and a few members return fixed literals instead. Bool overloads choose between
 * a base resource and its "_2" variant, and format helpers fill resource placeholders using
 * CultureInfo.CurrentCulture. Switch-based helpers turn enum values, health findings and repair
 * actions into text, and the health helpers pass scenario ids through ScenarioDisplayName first.
 * SelectText and HealthState return properties declared elsewhere in this class, so editing one of
 * those properties also changes what the switches produce. Nothing here keeps state, so members
 * can be called in any order.
 */
namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Provides system-language labels for the AI provider and profile administration
/// pages.
/// </summary>
public static class AiProviderSetupLocalization
{
    /// <summary>
    /// Each property is expression-bodied, so WorkflowText is read again on every access and
    /// nothing is cached here; the view gets whatever WorkflowText returns at that moment. Most
    /// properties read the key named AiProviderSetup_ followed by the property's own name, so a
    /// resource key and its property can be found from each other.
    /// </summary>
    public static string ProjectAdministration => WorkflowText.AiProviderSetup_ProjectAdministration;
    /// <summary>
    /// The two resources cover the allowed and the denied state. A true value selects the text
    /// without a suffix, and false selects the "_2" variant. The same pattern holds for
    /// AccessDecision, AiInstallationStatus, ExternalTrafficStatus and ProtectedSecretStatus.
    /// </summary>
    public static string CurrentAiAccess(bool allowed) =>
        allowed ? WorkflowText.AiProviderSetup_CurrentAiAccess : WorkflowText.AiProviderSetup_CurrentAiAccess_2;
    /// <summary>
    /// The key is referenced as a WorkflowText member, not as a string, so renaming or removing the
    /// resource makes this line fail to compile instead of failing quietly at run time.
    /// </summary>
    public static string ProjectAdminAccessHint => WorkflowText.AiProviderSetup_ProjectAdminAccessHint;
    public static string ProjectRule => WorkflowText.AiProviderSetup_ProjectRule;
    /// <summary>
    /// The project rule labels read plain resources. Whether AI is actually enabled for a project
    /// is not decided in this class; these properties only return text.
    /// </summary>
    public static string EnableAiInProject => WorkflowText.AiProviderSetup_EnableAiInProject;
    public static string DisabledProjectRuleHint => WorkflowText.AiProviderSetup_DisabledProjectRuleHint;
    /// <summary>
    /// The project-level labels are separate resources from the global ones further down, such as
    /// GlobalDefaultAccess, so the two levels can be worded differently.
    /// </summary>
    public static string DefaultForProjectUsers => WorkflowText.AiProviderSetup_DefaultForProjectUsers;
    public static string InheritGlobalDefault => WorkflowText.AiProviderSetup_InheritGlobalDefault;
    /// <summary>
    /// Allow, Deny, DenyAllowList and Inherit are four independent keys. CurrentAiAccess and
    /// AccessDecision read their own keys, not these, so rewording these choice labels does not
    /// change the status texts.
    /// </summary>
    public static string Allow => WorkflowText.AiProviderSetup_Allow;
    public static string Deny => WorkflowText.AiProviderSetup_Deny;
    public static string DenyAllowList => WorkflowText.AiProviderSetup_DenyAllowList;
    /// <summary>
    /// Inherit and InheritGlobalDefault are two different resources, so a view that shows one as an
    /// option and the other as an explanation can word them independently.
    /// </summary>
    public static string Inherit => WorkflowText.AiProviderSetup_Inherit;
    public static string DeviatingRules => WorkflowText.AiProviderSetup_DeviatingRules;
    /// <summary>
    /// ExplicitDenyWins and ExplicitDenyHint only return text. The precedence they describe is
    /// applied wherever access rules are evaluated, not here.
    /// </summary>
    public static string ExplicitDenyWins => WorkflowText.AiProviderSetup_ExplicitDenyWins;
    public static string ExplicitDenyHint => WorkflowText.AiProviderSetup_ExplicitDenyHint;
    public static string SaveAiPermissions => WorkflowText.AiProviderSetup_SaveAiPermissions;
    /// <summary>
    /// AiAccess is the bare label. AiAccessFor, right below, formats a different key with a display
    /// name, so the two are translated separately and can differ in wording.
    /// </summary>
    public static string AiAccess => WorkflowText.AiProviderSetup_AiAccess;
    /// <summary>
    /// Inserts the display name into {0} with the current culture. The name is passed as given, so
    /// any HTML encoding is left to the view that renders the result.
    /// </summary>
    public static string AiAccessFor(string displayName) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_AiAccessFor, displayName);
    /// <summary>
    /// The access and global-default labels that follow are plain lookups with no parameters.
    /// </summary>
    public static string AccessForProjectUsers => WorkflowText.AiProviderSetup_AccessForProjectUsers;
    public static string GlobalAccessIntro => WorkflowText.AiProviderSetup_GlobalAccessIntro;
    public static string GlobalDefaultAccess => WorkflowText.AiProviderSetup_GlobalDefaultAccess;
    public static string SaveDefault => WorkflowText.AiProviderSetup_SaveDefault;
    public static string GlobalDenyHint => WorkflowText.AiProviderSetup_GlobalDenyHint;
    /// <summary>
    /// LoginName labels the input for a global per-login rule. RuleFor, further down, is the
    /// variant that puts a given login name into a heading.
    /// </summary>
    public static string LoginName => WorkflowText.AiProviderSetup_LoginName;
    public static string Rule => WorkflowText.AiProviderSetup_Rule;
    /// <summary>
    /// InvalidAccessRule and AccessRuleSaved are status messages and carry no details. Any
    /// information about which rule failed must be shown by the caller next to the message.
    /// </summary>
    public static string InvalidAccessRule => WorkflowText.AiProviderSetup_InvalidAccessRule;
    public static string AccessRuleSaved => WorkflowText.AiProviderSetup_AccessRuleSaved;
    public static string AddRule => WorkflowText.AiProviderSetup_AddRule;
    public static string GlobalLoginRuleHint => WorkflowText.AiProviderSetup_GlobalLoginRuleHint;
    /// <summary>
    /// Only the column label. This class does no date formatting, so converting a timestamp and
    /// choosing its format is left to whoever renders the value.
    /// </summary>
    public static string ChangedUtc => WorkflowText.AiProviderSetup_ChangedUtc;
    /// <summary>
    /// Inserts the login name into {0} of the rule heading.
    /// </summary>
    public static string RuleFor(string loginName) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_RuleFor, loginName);
    /// <summary>
    /// SaveRule reads its own key. It is not formatted with a login name the way the heading from
    /// RuleFor is.
    /// </summary>
    public static string SaveRule => WorkflowText.AiProviderSetup_SaveRule;
    /// <summary>
    /// The delete-rule title, text and button label are three separate keys. No code ties them
    /// together, so a view that shows them together must reference all three.
    /// </summary>
    public static string DeleteAccessRuleTitle => WorkflowText.AiProviderSetup_DeleteAccessRuleTitle;
    public static string DeleteAccessRuleText => WorkflowText.AiProviderSetup_DeleteAccessRuleText;
    public static string DeleteRule => WorkflowText.AiProviderSetup_DeleteRule;
    /// <summary>
    /// NoGlobalUserRules is the text for an empty rule list. It is returned unchanged whether or
    /// not the list is empty, and choosing when to show it is up to the caller.
    /// </summary>
    public static string NoGlobalUserRules => WorkflowText.AiProviderSetup_NoGlobalUserRules;
    /// <summary>
    /// True returns the base AccessDecision resource and false returns AccessDecision_2. There is
    /// no third result, so a caller with an inherited or undecided outcome must turn it into a bool
    /// before calling.
    /// </summary>
    public static string AccessDecision(bool allowed) =>
        allowed ? WorkflowText.AiProviderSetup_AccessDecision : WorkflowText.AiProviderSetup_AccessDecision_2;
    public static string AiPermissionsTitle => WorkflowText.AiProviderSetup_AiPermissionsTitle;
    /// <summary>
    /// ProjectSettings is the label for a navigation target. The route itself is built elsewhere.
    /// </summary>
    public static string ProjectSettings => WorkflowText.AiProviderSetup_ProjectSettings;
    /// <summary>
    /// Returned exactly as stored. Nothing here joins it to a name, so any space between a name and
    /// this suffix must be in the resource or added by the caller.
    /// </summary>
    public static string InactiveSuffix => WorkflowText.AiProviderSetup_InactiveSuffix;
    /// <summary>
    /// The create and edit titles for a governance limit are two keys, so a shared form must pick
    /// one based on whether it is creating or editing.
    /// </summary>
    public static string CreateGovernanceLimitTitle => WorkflowText.AiProviderSetup_CreateGovernanceLimitTitle;
    public static string EditGovernanceLimitTitle => WorkflowText.AiProviderSetup_EditGovernanceLimitTitle;
    /// <summary>
    /// ValidScope and Reference are field labels. The scope is not checked here; validation
    /// messages come from other properties such as InvalidAccessRule.
    /// </summary>
    public static string ValidScope => WorkflowText.AiProviderSetup_ValidScope;
    public static string Reference => WorkflowText.AiProviderSetup_Reference;
    /// <summary>
    /// RequestsPerMinute through RequestBytes are labels only. No units, ranges or number formats
    /// are applied in this class, so limit values are formatted wherever they are displayed.
    /// </summary>
    public static string RequestsPerMinute => WorkflowText.AiProviderSetup_RequestsPerMinute;
    public static string ConcurrentExecutions => WorkflowText.AiProviderSetup_ConcurrentExecutions;
    public static string OutputTokens => WorkflowText.AiProviderSetup_OutputTokens;
    public static string InputCharacters => WorkflowText.AiProviderSetup_InputCharacters;
    public static string RequestBytes => WorkflowText.AiProviderSetup_RequestBytes;
    /// <summary>
    /// Warning and hard-limit labels exist for both tokens and costs. Which threshold applies is
    /// decided outside this class, and these properties only name the fields.
    /// </summary>
    public static string TokenWarning => WorkflowText.AiProviderSetup_TokenWarning;
    public static string TokenHardLimit => WorkflowText.AiProviderSetup_TokenHardLimit;
    /// <summary>
    /// CostCurrency labels the currency field. The cost amounts themselves are not formatted with a
    /// currency symbol in this class.
    /// </summary>
    public static string CostCurrency => WorkflowText.AiProviderSetup_CostCurrency;
    public static string CostWarning => WorkflowText.AiProviderSetup_CostWarning;
    public static string CostHardLimit => WorkflowText.AiProviderSetup_CostHardLimit;
    /// <summary>
    /// EnableLimit and EnableAssignment are separate checkbox labels, even though their wording may
    /// be similar.
    /// </summary>
    public static string EnableLimit => WorkflowText.AiProviderSetup_EnableLimit;
    public static string CreateScenarioAssignmentTitle => WorkflowText.AiProviderSetup_CreateScenarioAssignmentTitle;
    public static string EditScenarioAssignmentTitle => WorkflowText.AiProviderSetup_EditScenarioAssignmentTitle;
    /// <summary>
    /// Labels the raw scenario id field. ScenarioDisplayName, at the end of the class, is what
    /// turns known ids into readable names.
    /// </summary>
    public static string ScenarioId => WorkflowText.AiProviderSetup_ScenarioId;
    public static string ProviderProfile => WorkflowText.AiProviderSetup_ProviderProfile;
    /// <summary>
    /// PleaseChoose is the text for an empty first option. Selecting nothing and the resulting
    /// validation are handled by the form, not here.
    /// </summary>
    public static string PleaseChoose => WorkflowText.AiProviderSetup_PleaseChoose;
    public static string ProjectReference => WorkflowText.AiProviderSetup_ProjectReference;
    /// <summary>
    /// MaximumSensitivity and Sensitivity, further down, are two keys: one for the assignment form
    /// field and one for the list column.
    /// </summary>
    public static string MaximumSensitivity => WorkflowText.AiProviderSetup_MaximumSensitivity;
    public static string EnableAssignment => WorkflowText.AiProviderSetup_EnableAssignment;
    /// <summary>
    /// The usage table column labels follow. Tokens, Costs and Duration do no number or time
    /// formatting.
    /// </summary>
    public static string ProjectAndUser => WorkflowText.AiProviderSetup_ProjectAndUser;
    public static string Tokens => WorkflowText.AiProviderSetup_Tokens;
    public static string Costs => WorkflowText.AiProviderSetup_Costs;
    public static string Duration => WorkflowText.AiProviderSetup_Duration;
    /// <summary>
    /// NoExecutions is the empty-state text for the usage list, and UsageTitle is the page heading.
    /// </summary>
    public static string NoExecutions => WorkflowText.AiProviderSetup_NoExecutions;
    public static string UsageTitle => WorkflowText.AiProviderSetup_UsageTitle;
    /// <summary>
    /// True returns the base AiInstallationStatus resource and false returns
    /// AiInstallationStatus_2. For example, an installation with AI switched off shows the _2 text.
    /// </summary>
    public static string AiInstallationStatus(bool enabled) =>
        enabled ? WorkflowText.AiProviderSetup_AiInstallationStatus : WorkflowText.AiProviderSetup_AiInstallationStatus_2;
    /// <summary>
    /// Same two-way choice for external traffic. Passing false yields ExternalTrafficStatus_2,
    /// which is independent of the installation status above, so both can be shown side by side.
    /// </summary>
    public static string ExternalTrafficStatus(bool enabled) =>
        enabled ? WorkflowText.AiProviderSetup_ExternalTrafficStatus : WorkflowText.AiProviderSetup_ExternalTrafficStatus_2;
    /// <summary>
    /// The global switch labels read plain resources. The switches are stored and enforced outside
    /// this class.
    /// </summary>
    public static string GlobalSwitches => WorkflowText.AiProviderSetup_GlobalSwitches;
    public static string EnableAiFeatures => WorkflowText.AiProviderSetup_EnableAiFeatures;
    public static string AllowExternalAiTraffic => WorkflowText.AiProviderSetup_AllowExternalAiTraffic;
    public static string AllowPerRequestProfileOverride => WorkflowText.AiProviderSetup_AllowPerRequestProfileOverride;
    public static string AllowContentLogging => WorkflowText.AiProviderSetup_AllowContentLogging;
    /// <summary>
    /// ContentLoggingWarning is its own resource and is not tied to AllowContentLogging in code, so
    /// a view must show both if it wants the warning next to the checkbox.
    /// </summary>
    public static string ContentLoggingWarning => WorkflowText.AiProviderSetup_ContentLoggingWarning;
    public static string SaveSwitches => WorkflowText.AiProviderSetup_SaveSwitches;
    /// <summary>
    /// The profile list labels follow. NoProfiles is the empty-list text.
    /// </summary>
    public static string ProviderProfiles => WorkflowText.AiProviderSetup_ProviderProfiles;
    public static string CreateProfile => WorkflowText.AiProviderSetup_CreateProfile;
    public static string NoProfiles => WorkflowText.AiProviderSetup_NoProfiles;
    /// <summary>
    /// Profile, DataZone, DataApproval, Secret and Actions read like column headers, and each is a
    /// separate key.
    /// </summary>
    public static string Profile => WorkflowText.AiProviderSetup_Profile;
    public static string DataZone => WorkflowText.AiProviderSetup_DataZone;
    public static string DataApproval => WorkflowText.AiProviderSetup_DataApproval;
    public static string Secret => WorkflowText.AiProviderSetup_Secret;
    public static string Actions => WorkflowText.AiProviderSetup_Actions;
    /// <summary>
    /// Active and Inactive are full status words, unlike InactiveSuffix above, which is meant to be
    /// appended.
    /// </summary>
    public static string Active => WorkflowText.AiProviderSetup_Active;
    public static string Inactive => WorkflowText.AiProviderSetup_Inactive;
    public static string EditProfile => WorkflowText.AiProviderSetup_EditProfile;
    /// <summary>
    /// ProbeConnectionAndCapabilities is an action label. Probe results are reported through
    /// TechnicalProbeSucceeded, TechnicalProbeFailed and related messages further down.
    /// </summary>
    public static string ProbeConnectionAndCapabilities => WorkflowText.AiProviderSetup_ProbeConnectionAndCapabilities;
    /// <summary>
    /// The remove-profile title, text and button follow the same three-key pattern as the other
    /// delete confirmations in this class.
    /// </summary>
    public static string RemoveProfileTitle => WorkflowText.AiProviderSetup_RemoveProfileTitle;
    public static string RemoveProfileText => WorkflowText.AiProviderSetup_RemoveProfileText;
    public static string RemoveProfile => WorkflowText.AiProviderSetup_RemoveProfile;
    /// <summary>
    /// Formats the number of uses of a profile into {0} using the current UI culture, so digit
    /// grouping follows the user's language.
    /// </summary>
    public static string ProfileInUse(int count) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_ProfileInUse, count);
    /// <summary>
    /// The scenario assignment list labels follow, with NoAssignments as the empty-list text.
    /// </summary>
    public static string ScenarioAssignments => WorkflowText.AiProviderSetup_ScenarioAssignments;
    public static string CreateAssignment => WorkflowText.AiProviderSetup_CreateAssignment;
    public static string NoAssignments => WorkflowText.AiProviderSetup_NoAssignments;
    public static string Scenario => WorkflowText.AiProviderSetup_Scenario;
    /// <summary>
    /// Scope is the list column label. HealthScope further down is a different helper that maps a
    /// scope kind to text for the health page.
    /// </summary>
    public static string Scope => WorkflowText.AiProviderSetup_Scope;
    public static string Sensitivity => WorkflowText.AiProviderSetup_Sensitivity;
    public static string EditAssignment => WorkflowText.AiProviderSetup_EditAssignment;
    public static string DeleteAssignmentTitle => WorkflowText.AiProviderSetup_DeleteAssignmentTitle;
    public static string DeleteAssignmentText => WorkflowText.AiProviderSetup_DeleteAssignmentText;
    public static string DeleteAssignment => WorkflowText.AiProviderSetup_DeleteAssignment;
    /// <summary>
    /// The governance limit list labels follow. RequestLimits and MonthlyLimits read like group
    /// headers over the limit fields above.
    /// </summary>
    public static string GovernanceLimits => WorkflowText.AiProviderSetup_GovernanceLimits;
    public static string CreateLimit => WorkflowText.AiProviderSetup_CreateLimit;
    public static string NoGovernanceLimits => WorkflowText.AiProviderSetup_NoGovernanceLimits;
    public static string RequestLimits => WorkflowText.AiProviderSetup_RequestLimits;
    public static string MonthlyLimits => WorkflowText.AiProviderSetup_MonthlyLimits;
    public static string EditLimit => WorkflowText.AiProviderSetup_EditLimit;
    public static string DeleteLimitTitle => WorkflowText.AiProviderSetup_DeleteLimitTitle;
    public static string DeleteLimitText => WorkflowText.AiProviderSetup_DeleteLimitText;
    public static string DeleteLimit => WorkflowText.AiProviderSetup_DeleteLimit;
    /// <summary>
    /// The audit event and usage section labels follow. TimeUtc only labels the column and does not
    /// convert times.
    /// </summary>
    public static string RecentAuditEvents => WorkflowText.AiProviderSetup_RecentAuditEvents;
    public static string UsageAndCosts => WorkflowText.AiProviderSetup_UsageAndCosts;
    public static string TimeUtc => WorkflowText.AiProviderSetup_TimeUtc;
    public static string Event => WorkflowText.AiProviderSetup_Event;
    public static string Administrator => WorkflowText.AiProviderSetup_Administrator;
    public static string Metadata => WorkflowText.AiProviderSetup_Metadata;
    /// <summary>
    /// The profile form titles follow. Create and edit use separate keys, like the other
    /// create/edit pairs here.
    /// </summary>
    public static string CreateProfileTitle => WorkflowText.AiProviderSetup_CreateProfileTitle;
    public static string EditProfileTitle => WorkflowText.AiProviderSetup_EditProfileTitle;
    /// <summary>
    /// ProviderKind labels the provider select.
    /// </summary>
    public static string ProviderKind => WorkflowText.AiProviderSetup_ProviderKind;
    /// <summary>
    /// Kept as a fixed literal and not taken from the resources, because the provider's product
    /// name is the same in every language.
    /// </summary>
    public static string OpenRouter => "OpenRouter";
    /// <summary>
    /// Example base URL shown as an input placeholder. It is a fixed literal that is never
    /// translated.
    /// </summary>
    public static string ProviderBaseUrlPlaceholder => "https://provider.example/v1";
    /// <summary>
    /// A fixed literal like ProviderBaseUrlPlaceholder above, while the neighbouring placeholders
    /// below come from resources. Translators cannot change it, and it reads the same in every
    /// language.
    /// </summary>
    public static string DocumentationUrlPlaceholder => "https://...";
    /// <summary>
    /// ModelId and the data approval fields that follow are plain resources. Their placeholders are
    /// translated resources too, unlike the two URL placeholders.
    /// </summary>
    public static string ModelId => WorkflowText.AiProviderSetup_ModelId;
    public static string DataApprovalIntro => WorkflowText.AiProviderSetup_DataApprovalIntro;
    /// <summary>
    /// Each data approval field has a label and a placeholder as two keys, for example
    /// DataResidency and DataResidencyPlaceholder.
    /// </summary>
    public static string DataDestinationPlaceholder => WorkflowText.AiProviderSetup_DataDestinationPlaceholder;
    public static string DataResidency => WorkflowText.AiProviderSetup_DataResidency;
    public static string DataResidencyPlaceholder => WorkflowText.AiProviderSetup_DataResidencyPlaceholder;
    public static string RetentionPolicy => WorkflowText.AiProviderSetup_RetentionPolicy;
    public static string RetentionPolicyPlaceholder => WorkflowText.AiProviderSetup_RetentionPolicyPlaceholder;
    /// <summary>
    /// ResponsiblePartyShort and ResponsiblePartyProfilePlaceholder are the profile form variants.
    /// ResponsibleParty, ResponsiblePartyHint and ResponsiblePartyPlaceholder further down are
    /// separate keys used by the setup flow.
    /// </summary>
    public static string ResponsiblePartyShort => WorkflowText.AiProviderSetup_ResponsiblePartyShort;
    public static string ResponsiblePartyProfilePlaceholder => WorkflowText.AiProviderSetup_ResponsiblePartyProfilePlaceholder;
    /// <summary>
    /// FallbackModels only labels the field. How a list of fallback models is entered or parsed is
    /// not defined here.
    /// </summary>
    public static string FallbackModels => WorkflowText.AiProviderSetup_FallbackModels;
    /// <summary>
    /// SecretSource labels the select whose options are turned into text by SelectText.
    /// </summary>
    public static string SecretSource => WorkflowText.AiProviderSetup_SecretSource;
    public static string SecretReference => WorkflowText.AiProviderSetup_SecretReference;
    public static string ApprovedModelCapabilities => WorkflowText.AiProviderSetup_ApprovedModelCapabilities;
    public static string ApprovedModelCapabilitiesIntro => WorkflowText.AiProviderSetup_ApprovedModelCapabilitiesIntro;
    /// <summary>
    /// The capability labels are plain lookups. Whether a model supports a capability is decided
    /// outside this class.
    /// </summary>
    public static string StructuredJsonOutput => WorkflowText.AiProviderSetup_StructuredJsonOutput;
    public static string JsonSchema => WorkflowText.AiProviderSetup_JsonSchema;
    public static string MaximumOutputTokens => WorkflowText.AiProviderSetup_MaximumOutputTokens;
    /// <summary>
    /// ProviderDefault labels the choice of leaving a setting to the provider. It is a resource,
    /// not an empty value, so it is translated.
    /// </summary>
    public static string ProviderDefault => WorkflowText.AiProviderSetup_ProviderDefault;
    public static string ProviderFallbacks => WorkflowText.AiProviderSetup_ProviderFallbacks;
    public static string ZeroDataRetention => WorkflowText.AiProviderSetup_ZeroDataRetention;
    public static string ParametersRequired => WorkflowText.AiProviderSetup_ParametersRequired;
    public static string SaveProfile => WorkflowText.AiProviderSetup_SaveProfile;
    /// <summary>
    /// SelectText also returns this property for AiSecretSourceKind.ProtectedLocal, so the select
    /// option and this label always show the same text.
    /// </summary>
    public static string ProtectedLocalSecret => WorkflowText.AiProviderSetup_ProtectedLocalSecret;
    /// <summary>
    /// True returns the base ProtectedSecretStatus resource and false returns
    /// ProtectedSecretStatus_2, so a profile without a stored secret gets the _2 text.
    /// </summary>
    public static string ProtectedSecretStatus(bool available) =>
        available ? WorkflowText.AiProviderSetup_ProtectedSecretStatus : WorkflowText.AiProviderSetup_ProtectedSecretStatus_2;
    /// <summary>
    /// NewSecret and SetOrReplace are the secret input and submit labels. NewApiKey and
    /// VerifyAndReplace further down are different keys used by the setup pages.
    /// </summary>
    public static string NewSecret => WorkflowText.AiProviderSetup_NewSecret;
    public static string SetOrReplace => WorkflowText.AiProviderSetup_SetOrReplace;
    /// <summary>
    /// The delete-secret title, text and button follow the same three-key confirmation pattern.
    /// </summary>
    public static string DeleteProviderSecretTitle => WorkflowText.AiProviderSetup_DeleteProviderSecretTitle;
    public static string DeleteProviderSecretText => WorkflowText.AiProviderSetup_DeleteProviderSecretText;
    public static string DeleteSecret => WorkflowText.AiProviderSetup_DeleteSecret;
    /// <summary>
    /// NoPlaintextSecretStored is a fixed statement from the resources. Nothing here checks how
    /// secrets are actually stored.
    /// </summary>
    public static string NoPlaintextSecretStored => WorkflowText.AiProviderSetup_NoPlaintextSecretStored;
    /// <summary>
    /// ConfiguredCapabilities reads a resource, while Csv below is a fixed literal.
    /// </summary>
    public static string ConfiguredCapabilities => WorkflowText.AiProviderSetup_ConfiguredCapabilities;
    /// <summary>
    /// A format name that is fixed in every language.
    /// </summary>
    public static string Csv => "CSV";
    /// <summary>
    /// Preset groups come as title and description pairs. Each of the four groups has both keys.
    /// </summary>
    public static string FeaturedPresets => WorkflowText.AiProviderSetup_FeaturedPresets;
    public static string FeaturedPresetsDescription => WorkflowText.AiProviderSetup_FeaturedPresetsDescription;
    public static string LocalPresets => WorkflowText.AiProviderSetup_LocalPresets;
    public static string LocalPresetsDescription => WorkflowText.AiProviderSetup_LocalPresetsDescription;
    public static string CloudPresets => WorkflowText.AiProviderSetup_CloudPresets;
    public static string CloudPresetsDescription => WorkflowText.AiProviderSetup_CloudPresetsDescription;
    public static string GeneralPresets => WorkflowText.AiProviderSetup_GeneralPresets;
    public static string GeneralPresetsDescription => WorkflowText.AiProviderSetup_GeneralPresetsDescription;
    /// <summary>
    /// The preset search labels follow. NoMatchingPresets is the empty-result text, and PresetCount
    /// further down formats the number of matches.
    /// </summary>
    public static string SearchPresets => WorkflowText.AiProviderSetup_SearchPresets;
    public static string SearchPresetsPlaceholder => WorkflowText.AiProviderSetup_SearchPresetsPlaceholder;
    public static string NoMatchingPresets => WorkflowText.AiProviderSetup_NoMatchingPresets;
    public static string ClearPresetSearch => WorkflowText.AiProviderSetup_ClearPresetSearch;
    /// <summary>
    /// Singular and plural are separate resources. Exactly 1 uses the fixed singular text with no
    /// number, and every other count, including 0, formats the plural text with the count. For
    /// example, 3 fills {0} with "3".
    /// </summary>
    public static string PresetCount(int count) =>
        count == 1
            ? WorkflowText.AiProviderSetup_PresetCount
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_PresetCount_2, count);
    /// <summary>
    /// Inserts the provider name into {0}. The same single-argument pattern is used by
    /// CloudProviderGuidanceIntro and CloudApiKeyHint.
    /// </summary>
    public static string ConnectProvider(string providerName) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_ConnectProvider, providerName);
    /// <summary>
    /// The local-server hints are parameterless, unlike the cloud hints below, which insert a
    /// provider name.
    /// </summary>
    public static string LocalhostServerHint => WorkflowText.AiProviderSetup_LocalhostServerHint;
    public static string LocalEndpointSecurityHint => WorkflowText.AiProviderSetup_LocalEndpointSecurityHint;
    public static string LocalModelQualityHint => WorkflowText.AiProviderSetup_LocalModelQualityHint;
    /// <summary>
    /// Uses the same one-argument shape as ConnectProvider but reads its own key. string.Format
    /// renders a null providerName as an empty string, and a resource that used {1} would throw
    /// FormatException because only one argument is passed.
    /// </summary>
    public static string CloudProviderGuidanceIntro(string providerName) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_CloudProviderGuidanceIntro, providerName);
    /// <summary>
    /// Inserts providerName into {0} of the API key hint, using the current culture like the other
    /// format helpers. Its resource must also use only index 0.
    /// </summary>
    public static string CloudApiKeyHint(string providerName) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_CloudApiKeyHint, providerName);
    /// <summary>
    /// ExternalProviderDataHint and LiveModelListHint are general hints with no provider name in
    /// them, even though they sit next to the provider-specific ones.
    /// </summary>
    public static string ExternalProviderDataHint => WorkflowText.AiProviderSetup_ExternalProviderDataHint;
    public static string LiveModelListHint => WorkflowText.AiProviderSetup_LiveModelListHint;
    /// <summary>
    /// The per-provider template descriptions and guidance texts from here on come in groups of two
    /// to five members. Nothing in code forces every group to have the same set of keys, so a view
    /// can only reference members that exist for that provider.
    /// </summary>
    public static string OllamaTemplateDescription => WorkflowText.AiProviderSetup_OllamaTemplateDescription;
    public static string OllamaGuidanceIntro => WorkflowText.AiProviderSetup_OllamaGuidanceIntro;
    public static string OllamaSetupHint => WorkflowText.AiProviderSetup_OllamaSetupHint;
    public static string LmStudioTemplateDescription => WorkflowText.AiProviderSetup_LmStudioTemplateDescription;
    public static string LmStudioGuidanceIntro => WorkflowText.AiProviderSetup_LmStudioGuidanceIntro;
    public static string LmStudioSetupHint => WorkflowText.AiProviderSetup_LmStudioSetupHint;
    public static string LmStudioAuthenticationHint => WorkflowText.AiProviderSetup_LmStudioAuthenticationHint;
    public static string LlamaCppTemplateDescription => WorkflowText.AiProviderSetup_LlamaCppTemplateDescription;
    public static string LlamaCppGuidanceIntro => WorkflowText.AiProviderSetup_LlamaCppGuidanceIntro;
    public static string LlamaCppSetupHint => WorkflowText.AiProviderSetup_LlamaCppSetupHint;
    public static string LlamaCppChatTemplateHint => WorkflowText.AiProviderSetup_LlamaCppChatTemplateHint;
    public static string VllmTemplateDescription => WorkflowText.AiProviderSetup_VllmTemplateDescription;
    public static string VllmGuidanceIntro => WorkflowText.AiProviderSetup_VllmGuidanceIntro;
    public static string VllmSetupHint => WorkflowText.AiProviderSetup_VllmSetupHint;
    public static string VllmChatTemplateHint => WorkflowText.AiProviderSetup_VllmChatTemplateHint;
    public static string VllmSecurityHint => WorkflowText.AiProviderSetup_VllmSecurityHint;
    public static string Gpt4AllTemplateDescription => WorkflowText.AiProviderSetup_Gpt4AllTemplateDescription;
    public static string Gpt4AllGuidanceIntro => WorkflowText.AiProviderSetup_Gpt4AllGuidanceIntro;
    public static string Gpt4AllSetupHint => WorkflowText.AiProviderSetup_Gpt4AllSetupHint;
    public static string Gpt4AllLocalDocsHint => WorkflowText.AiProviderSetup_Gpt4AllLocalDocsHint;
    public static string LocalAiTemplateDescription => WorkflowText.AiProviderSetup_LocalAiTemplateDescription;
    public static string LocalAiGuidanceIntro => WorkflowText.AiProviderSetup_LocalAiGuidanceIntro;
    public static string LocalAiSetupHint => WorkflowText.AiProviderSetup_LocalAiSetupHint;
    public static string LocalAiAuthenticationHint => WorkflowText.AiProviderSetup_LocalAiAuthenticationHint;
    public static string TextGenerationWebUiTemplateDescription => WorkflowText.AiProviderSetup_TextGenerationWebUiTemplateDescription;
    public static string TextGenerationWebUiGuidanceIntro => WorkflowText.AiProviderSetup_TextGenerationWebUiGuidanceIntro;
    public static string TextGenerationWebUiSetupHint => WorkflowText.AiProviderSetup_TextGenerationWebUiSetupHint;
    public static string JanTemplateDescription => WorkflowText.AiProviderSetup_JanTemplateDescription;
    public static string JanGuidanceIntro => WorkflowText.AiProviderSetup_JanGuidanceIntro;
    public static string JanSetupHint => WorkflowText.AiProviderSetup_JanSetupHint;
    public static string JanAuthenticationHint => WorkflowText.AiProviderSetup_JanAuthenticationHint;
    public static string LiteLlmTemplateDescription => WorkflowText.AiProviderSetup_LiteLlmTemplateDescription;
    public static string LiteLlmGuidanceIntro => WorkflowText.AiProviderSetup_LiteLlmGuidanceIntro;
    public static string LiteLlmSetupHint => WorkflowText.AiProviderSetup_LiteLlmSetupHint;
    public static string LiteLlmRoutingHint => WorkflowText.AiProviderSetup_LiteLlmRoutingHint;
    /// <summary>
    /// The cloud groups from here to the end of this block each have exactly a description and one
    /// hint. One group's hint is named RoutingHint and the others GuidanceHint.
    /// </summary>
    public static string GroqTemplateDescription => WorkflowText.AiProviderSetup_GroqTemplateDescription;
    public static string GroqGuidanceHint => WorkflowText.AiProviderSetup_GroqGuidanceHint;
    public static string MistralTemplateDescription => WorkflowText.AiProviderSetup_MistralTemplateDescription;
    public static string MistralGuidanceHint => WorkflowText.AiProviderSetup_MistralGuidanceHint;
    public static string DeepSeekTemplateDescription => WorkflowText.AiProviderSetup_DeepSeekTemplateDescription;
    public static string DeepSeekGuidanceHint => WorkflowText.AiProviderSetup_DeepSeekGuidanceHint;
    public static string TogetherTemplateDescription => WorkflowText.AiProviderSetup_TogetherTemplateDescription;
    public static string TogetherGuidanceHint => WorkflowText.AiProviderSetup_TogetherGuidanceHint;
    public static string HuggingFaceTemplateDescription => WorkflowText.AiProviderSetup_HuggingFaceTemplateDescription;
    public static string HuggingFaceRoutingHint => WorkflowText.AiProviderSetup_HuggingFaceRoutingHint;
    public static string XAiTemplateDescription => WorkflowText.AiProviderSetup_XAiTemplateDescription;
    public static string XAiGuidanceHint => WorkflowText.AiProviderSetup_XAiGuidanceHint;
    public static string CerebrasTemplateDescription => WorkflowText.AiProviderSetup_CerebrasTemplateDescription;
    public static string CerebrasGuidanceHint => WorkflowText.AiProviderSetup_CerebrasGuidanceHint;
    /// <summary>
    /// Setup page headings and navigation labels follow. SetupTitle and AdminTitle are separate
    /// keys for two different page titles.
    /// </summary>
    public static string SetupTitle => WorkflowText.AiProviderSetup_SetupTitle;
    public static string AdminTitle => WorkflowText.AiProviderSetup_AdminTitle;
    public static string BackToAdministration => WorkflowText.AiProviderSetup_BackToAdministration;
    public static string SetupIntro => WorkflowText.AiProviderSetup_SetupIntro;
    /// <summary>
    /// QuickSetup and ExpertSetup name the two setup paths, and QuickSetupAction is the separate
    /// button label for the first.
    /// </summary>
    public static string QuickSetup => WorkflowText.AiProviderSetup_QuickSetup;
    public static string QuickSetupAction => WorkflowText.AiProviderSetup_QuickSetupAction;
    public static string ExpertSetup => WorkflowText.AiProviderSetup_ExpertSetup;
    public static string ManageTemplates => WorkflowText.AiProviderSetup_ManageTemplates;
    public static string Connections => WorkflowText.AiProviderSetup_Connections;
    public static string Provider => WorkflowText.AiProviderSetup_Provider;
    /// <summary>
    /// The provider catalog descriptions that follow each read their own key. Template names and
    /// descriptions further down come in name/description pairs.
    /// </summary>
    public static string ProviderCatalog => WorkflowText.AiProviderSetup_ProviderCatalog;
    public static string OpenRouterDescription => WorkflowText.AiProviderSetup_OpenRouterDescription;
    public static string OpenAiDescription => WorkflowText.AiProviderSetup_OpenAiDescription;
    public static string AzureOpenAiDescription => WorkflowText.AiProviderSetup_AzureOpenAiDescription;
    public static string AnthropicDescription => WorkflowText.AiProviderSetup_AnthropicDescription;
    public static string GoogleGeminiDescription => WorkflowText.AiProviderSetup_GoogleGeminiDescription;
    public static string OpenAiCompatibleName => WorkflowText.AiProviderSetup_OpenAiCompatibleName;
    public static string OpenAiCompatibleDescription => WorkflowText.AiProviderSetup_OpenAiCompatibleDescription;
    /// <summary>
    /// PowerfulTemplateName has no generic description key next to it; the powerful variant's
    /// description is provider-specific, as in OpenAiPowerfulDescription above.
    /// </summary>
    public static string PowerfulTemplateName => WorkflowText.AiProviderSetup_PowerfulTemplateName;
    public static string OpenAiBalancedDescription => WorkflowText.AiProviderSetup_OpenAiBalancedDescription;
    public static string OpenAiPowerfulDescription => WorkflowText.AiProviderSetup_OpenAiPowerfulDescription;
    public static string OpenAiEconomicalDescription => WorkflowText.AiProviderSetup_OpenAiEconomicalDescription;
    public static string AnthropicBalancedDescription => WorkflowText.AiProviderSetup_AnthropicBalancedDescription;
    public static string GeminiBalancedDescription => WorkflowText.AiProviderSetup_GeminiBalancedDescription;
    public static string GeminiEconomicalDescription => WorkflowText.AiProviderSetup_GeminiEconomicalDescription;
    public static string GenericManualDescription => WorkflowText.AiProviderSetup_GenericManualDescription;
    /// <summary>
    /// The deployment and compatible template name/description pairs follow. Each name and
    /// description is its own key.
    /// </summary>
    public static string AzureDeploymentTemplateName => WorkflowText.AiProviderSetup_AzureDeploymentTemplateName;
    public static string AzureDeploymentTemplateDescription => WorkflowText.AiProviderSetup_AzureDeploymentTemplateDescription;
    public static string CompatibleTemplateName => WorkflowText.AiProviderSetup_CompatibleTemplateName;
    public static string CompatibleTemplateDescription => WorkflowText.AiProviderSetup_CompatibleTemplateDescription;
    /// <summary>
    /// This provider group also has its own template name, guidance title and API-key-required
    /// message, which the other per-provider groups above do not have.
    /// </summary>
    public static string AnythingLlmTemplateName => WorkflowText.AiProviderSetup_AnythingLlmTemplateName;
    public static string AnythingLlmTemplateDescription => WorkflowText.AiProviderSetup_AnythingLlmTemplateDescription;
    public static string AnythingLlmGuidanceTitle => WorkflowText.AiProviderSetup_AnythingLlmGuidanceTitle;
    public static string AnythingLlmGuidanceIntro => WorkflowText.AiProviderSetup_AnythingLlmGuidanceIntro;
    public static string AnythingLlmApiKeyHint => WorkflowText.AiProviderSetup_AnythingLlmApiKeyHint;
    public static string AnythingLlmWorkspaceHint => WorkflowText.AiProviderSetup_AnythingLlmWorkspaceHint;
    public static string AnythingLlmNetworkHint => WorkflowText.AiProviderSetup_AnythingLlmNetworkHint;
    public static string AnythingLlmLocalityHint => WorkflowText.AiProviderSetup_AnythingLlmLocalityHint;
    public static string AnythingLlmApiKeyRequired => WorkflowText.AiProviderSetup_AnythingLlmApiKeyRequired;
    /// <summary>
    /// ProtectedApiKeyRequired is the general message. The provider-specific required message just
    /// above is a separate key.
    /// </summary>
    public static string ProtectedApiKeyRequired => WorkflowText.AiProviderSetup_ProtectedApiKeyRequired;
    /// <summary>
    /// The generic template pairs follow: balanced, economical, strict and manual, each with a name
    /// and a description.
    /// </summary>
    public static string BalancedTemplateName => WorkflowText.AiProviderSetup_BalancedTemplateName;
    public static string BalancedTemplateDescription => WorkflowText.AiProviderSetup_BalancedTemplateDescription;
    public static string EconomicalTemplateName => WorkflowText.AiProviderSetup_EconomicalTemplateName;
    public static string EconomicalTemplateDescription => WorkflowText.AiProviderSetup_EconomicalTemplateDescription;
    public static string StrictTemplateName => WorkflowText.AiProviderSetup_StrictTemplateName;
    public static string StrictTemplateDescription => WorkflowText.AiProviderSetup_StrictTemplateDescription;
    public static string ManualTemplateName => WorkflowText.AiProviderSetup_ManualTemplateName;
    public static string ManualTemplateDescription => WorkflowText.AiProviderSetup_ManualTemplateDescription;
    /// <summary>
    /// ApiKey and ApiKeyHint label the key input on the setup flow.
    /// </summary>
    public static string ApiKey => WorkflowText.AiProviderSetup_ApiKey;
    public static string ApiKeyHint => WorkflowText.AiProviderSetup_ApiKeyHint;
    /// <summary>
    /// ShowOrHideApiKey, ShowApiKey and HideApiKey are three keys. This class does not pick between
    /// show and hide, so the caller chooses the text that fits the current toggle state.
    /// </summary>
    public static string ShowOrHideApiKey => WorkflowText.AiProviderSetup_ShowOrHideApiKey;
    public static string ShowApiKey => WorkflowText.AiProviderSetup_ShowApiKey;
    public static string HideApiKey => WorkflowText.AiProviderSetup_HideApiKey;
    public static string NewApiKey => WorkflowText.AiProviderSetup_NewApiKey;
    /// <summary>
    /// SecretMissing and SecretNotSet are different resources. Choosing between them depends on
    /// state that this class does not see.
    /// </summary>
    public static string SecretMissing => WorkflowText.AiProviderSetup_SecretMissing;
    public static string SecretNotSet => WorkflowText.AiProviderSetup_SecretNotSet;
    /// <summary>
    /// DataRegion labels the routing select. The routing options below are also what SelectText
    /// returns for AiDataZone values.
    /// </summary>
    public static string DataRegion => WorkflowText.AiProviderSetup_DataRegion;
    /// <summary>
    /// GlobalRouting is returned by SelectText for AiDataZone.Global, and EuRouting below for
    /// AiDataZone.Eu.
    /// </summary>
    public static string GlobalRouting => WorkflowText.AiProviderSetup_GlobalRouting;
    public static string EuRouting => WorkflowText.AiProviderSetup_EuRouting;
    /// <summary>
    /// EuHint is a standalone hint and is not returned by SelectText.
    /// </summary>
    public static string EuHint => WorkflowText.AiProviderSetup_EuHint;
    /// <summary>
    /// OnPremisesRouting, ExternalEuRouting and ExternalOtherRouting are SelectText's texts for the
    /// matching AiDataZone members, so changing them changes those select options.
    /// </summary>
    public static string OnPremisesRouting => WorkflowText.AiProviderSetup_OnPremisesRouting;
    public static string ExternalEuRouting => WorkflowText.AiProviderSetup_ExternalEuRouting;
    public static string ExternalOtherRouting => WorkflowText.AiProviderSetup_ExternalOtherRouting;
    /// <summary>
    /// BaseUrl labels the endpoint field. Its placeholder is the fixed ProviderBaseUrlPlaceholder
    /// literal, and InvalidBaseUrl further down is the error message.
    /// </summary>
    public static string BaseUrl => WorkflowText.AiProviderSetup_BaseUrl;
    public static string AzureEndpointHint => WorkflowText.AiProviderSetup_AzureEndpointHint;
    /// <summary>
    /// A data zone, secret source, API mode or data collection mode as the setup pages' selects show it: in words where the
    /// resources hold them, else by its declared name.
    /// </summary>
    public static string SelectText(System.Enum value) => value switch
    {
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.OnPremises => OnPremisesRouting,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.ExternalEU => ExternalEuRouting,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.ExternalOther => ExternalOtherRouting,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.Eu => EuRouting,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.Global => GlobalRouting,
        RuntimeWebMain.AI.AiSecretSourceKind.ProtectedLocal => ProtectedLocalSecret,
        RuntimeWebMain.AI.AiSecretSourceKind.AzureEntraIdentity => AzureEntraAuthentication,
        RuntimeWebMain.AI.AiOpenAiApiMode.ChatCompletions => ChatCompletionsApi,
        RuntimeWebMain.AI.AiOpenAiApiMode.Responses => ResponsesApi,
        RuntimeWebMain.AI.AiOpenRouterDataCollectionMode.Allow => DataCollectionAllow,
        RuntimeWebMain.AI.AiOpenRouterDataCollectionMode.Deny => DataCollectionDeny,
        _ => value.DeclaredName(),
    };
    /// <summary>
    /// CompatibleEndpointHint is the endpoint hint for compatible servers, next to
    /// AzureEndpointHint above.
    /// </summary>
    public static string CompatibleEndpointHint => WorkflowText.AiProviderSetup_CompatibleEndpointHint;
    public static string Authentication => WorkflowText.AiProviderSetup_Authentication;
    /// <summary>
    /// ApiKeyAuthentication and NoAuthentication are read by their own property names. SelectText
    /// does not map any secret source kind to them, so a view shows them by referencing these
    /// properties directly.
    /// </summary>
    public static string ApiKeyAuthentication => WorkflowText.AiProviderSetup_ApiKeyAuthentication;
    /// <summary>
    /// SelectText returns this property for AiSecretSourceKind.AzureEntraIdentity, so rewording it
    /// changes that select option as well.
    /// </summary>
    public static string AzureEntraAuthentication => WorkflowText.AiProviderSetup_AzureEntraAuthentication;
    public static string NoAuthentication => WorkflowText.AiProviderSetup_NoAuthentication;
    /// <summary>
    /// EntraHint is a standalone hint and is not returned by SelectText.
    /// </summary>
    public static string EntraHint => WorkflowText.AiProviderSetup_EntraHint;
    public static string ApiMode => WorkflowText.AiProviderSetup_ApiMode;
    /// <summary>
    /// SelectText returns ResponsesApi for AiOpenAiApiMode.Responses and ChatCompletionsApi for
    /// AiOpenAiApiMode.ChatCompletions.
    /// </summary>
    public static string ResponsesApi => WorkflowText.AiProviderSetup_ResponsesApi;
    public static string ChatCompletionsApi => WorkflowText.AiProviderSetup_ChatCompletionsApi;
    /// <summary>
    /// The template and model discovery labels follow. DiscoverModels, CheckingModels and
    /// ModelsReady read like the stages of one discovery action.
    /// </summary>
    public static string Template => WorkflowText.AiProviderSetup_Template;
    public static string ChooseSafeRecommendation => WorkflowText.AiProviderSetup_ChooseSafeRecommendation;
    public static string DiscoverModels => WorkflowText.AiProviderSetup_DiscoverModels;
    public static string ModelsReady => WorkflowText.AiProviderSetup_ModelsReady;
    /// <summary>
    /// EnterApiKeyFirst, AllowExternalTrafficFirst and VerifyApiKeyFirst are precondition messages.
    /// The checks that trigger them are outside this class.
    /// </summary>
    public static string EnterApiKeyFirst => WorkflowText.AiProviderSetup_EnterApiKeyFirst;
    public static string AllowExternalTrafficFirst => WorkflowText.AiProviderSetup_AllowExternalTrafficFirst;
    public static string CheckingModels => WorkflowText.AiProviderSetup_CheckingModels;
    /// <summary>
    /// ModelCheckFailed is the general failure text. The more specific discovery errors near the
    /// end of the list, such as KeyRejected and RateLimited, are separate keys.
    /// </summary>
    public static string ModelCheckFailed => WorkflowText.AiProviderSetup_ModelCheckFailed;
    public static string VerifyApiKeyFirst => WorkflowText.AiProviderSetup_VerifyApiKeyFirst;
    /// <summary>
    /// ManualModel and ManualModelHint cover entering a model id by hand. ModelNotChecked is the
    /// matching status text.
    /// </summary>
    public static string ManualModel => WorkflowText.AiProviderSetup_ManualModel;
    public static string ManualModelHint => WorkflowText.AiProviderSetup_ManualModelHint;
    public static string ModelNotChecked => WorkflowText.AiProviderSetup_ModelNotChecked;
    public static string Model => WorkflowText.AiProviderSetup_Model;
    public static string ModelAndApproval => WorkflowText.AiProviderSetup_ModelAndApproval;
    /// <summary>
    /// Recommended, Context, Price and InputOutput read like model list column labels. No prices or
    /// context sizes are formatted here.
    /// </summary>
    public static string Recommended => WorkflowText.AiProviderSetup_Recommended;
    public static string Context => WorkflowText.AiProviderSetup_Context;
    public static string Price => WorkflowText.AiProviderSetup_Price;
    public static string InputOutput => WorkflowText.AiProviderSetup_InputOutput;
    /// <summary>
    /// The responsible-party label, hint and placeholder used by the setup flow are three keys,
    /// separate from the short profile-form variants above.
    /// </summary>
    public static string ResponsibleParty => WorkflowText.AiProviderSetup_ResponsibleParty;
    public static string ResponsiblePartyHint => WorkflowText.AiProviderSetup_ResponsiblePartyHint;
    public static string ResponsiblePartyPlaceholder => WorkflowText.AiProviderSetup_ResponsiblePartyPlaceholder;
    /// <summary>
    /// InternalNotes and InternalNotesHint label a free-text field. No length limit is applied in
    /// this class.
    /// </summary>
    public static string InternalNotes => WorkflowText.AiProviderSetup_InternalNotes;
    public static string InternalNotesHint => WorkflowText.AiProviderSetup_InternalNotesHint;
    /// <summary>
    /// The activation section labels follow. EnableAi, EnableEgress and ActivateProfile are three
    /// separate checkbox labels.
    /// </summary>
    public static string Activation => WorkflowText.AiProviderSetup_Activation;
    public static string EnableAi => WorkflowText.AiProviderSetup_EnableAi;
    public static string EnableEgress => WorkflowText.AiProviderSetup_EnableEgress;
    public static string ActivateProfile => WorkflowText.AiProviderSetup_ActivateProfile;
    /// <summary>
    /// SetupSubmit is the setup form's submit text. Save, Back and Cancel further down are generic
    /// keys used elsewhere.
    /// </summary>
    public static string SetupSubmit => WorkflowText.AiProviderSetup_SetupSubmit;
    public static string Advanced => WorkflowText.AiProviderSetup_Advanced;
    /// <summary>
    /// ProfileId and ConnectionId label the advanced id fields. ProfileIdAlreadyUsed,
    /// ConnectionIdAlreadyUsed, NoFreeProfileId and NoFreeConnectionId further down are the
    /// matching error texts.
    /// </summary>
    public static string ProfileId => WorkflowText.AiProviderSetup_ProfileId;
    public static string ConnectionId => WorkflowText.AiProviderSetup_ConnectionId;
    public static string DisplayName => WorkflowText.AiProviderSetup_DisplayName;
    /// <summary>
    /// Optional is a single shared marker text and is not combined with any field label in this
    /// class.
    /// </summary>
    public static string Optional => WorkflowText.AiProviderSetup_Optional;
    public static string Summary => WorkflowText.AiProviderSetup_Summary;
    /// <summary>
    /// Protected, Zdr and NoCollection read like short summary badges, and each is its own key.
    /// </summary>
    public static string Protected => WorkflowText.AiProviderSetup_Protected;
    public static string Zdr => WorkflowText.AiProviderSetup_Zdr;
    public static string NoCollection => WorkflowText.AiProviderSetup_NoCollection;
    /// <summary>
    /// ActivationAfterSuccessfulProbe is an explanatory text only; the rule it states is enforced
    /// elsewhere.
    /// </summary>
    public static string ActivationAfterSuccessfulProbe => WorkflowText.AiProviderSetup_ActivationAfterSuccessfulProbe;
    public static string Back => WorkflowText.AiProviderSetup_Back;
    public static string Save => WorkflowText.AiProviderSetup_Save;
    public static string Cancel => WorkflowText.AiProviderSetup_Cancel;
    /// <summary>
    /// The template management actions follow, each as its own key.
    /// </summary>
    public static string NewTemplate => WorkflowText.AiProviderSetup_NewTemplate;
    public static string Duplicate => WorkflowText.AiProviderSetup_Duplicate;
    public static string Edit => WorkflowText.AiProviderSetup_Edit;
    public static string Delete => WorkflowText.AiProviderSetup_Delete;
    /// <summary>
    /// BuiltIn and Custom label where a template comes from. Both are resources, so they are
    /// translated.
    /// </summary>
    public static string BuiltIn => WorkflowText.AiProviderSetup_BuiltIn;
    public static string Custom => WorkflowText.AiProviderSetup_Custom;
    public static string Documentation => WorkflowText.AiProviderSetup_Documentation;
    /// <summary>
    /// The template management section texts follow. NoCustomTemplates is the empty-list text for
    /// custom templates.
    /// </summary>
    public static string BuiltInTemplatesIntro => WorkflowText.AiProviderSetup_BuiltInTemplatesIntro;
    public static string BuiltInRecommendations => WorkflowText.AiProviderSetup_BuiltInRecommendations;
    public static string CustomTemplates => WorkflowText.AiProviderSetup_CustomTemplates;
    public static string NoCustomTemplates => WorkflowText.AiProviderSetup_NoCustomTemplates;
    public static string TemplateEditIntro => WorkflowText.AiProviderSetup_TemplateEditIntro;
    /// <summary>
    /// The template edit form field labels follow.
    /// </summary>
    public static string ExplanationAndRecommendation => WorkflowText.AiProviderSetup_ExplanationAndRecommendation;
    public static string PreferredModelId => WorkflowText.AiProviderSetup_PreferredModelId;
    public static string ModelSelection => WorkflowText.AiProviderSetup_ModelSelection;
    public static string DataCollection => WorkflowText.AiProviderSetup_DataCollection;
    /// <summary>
    /// EnforceParameterSupport, ProviderOrder and ProviderAllowList are routing option labels.
    /// OneIdPerLine is the input hint; splitting the lines happens outside this class.
    /// </summary>
    public static string EnforceParameterSupport => WorkflowText.AiProviderSetup_EnforceParameterSupport;
    public static string ProviderOrder => WorkflowText.AiProviderSetup_ProviderOrder;
    public static string ProviderAllowList => WorkflowText.AiProviderSetup_ProviderAllowList;
    public static string OneIdPerLine => WorkflowText.AiProviderSetup_OneIdPerLine;
    /// <summary>
    /// The four selection labels read like one set of model selection options, and each is its own
    /// key.
    /// </summary>
    public static string SelectionRecommended => WorkflowText.AiProviderSetup_SelectionRecommended;
    public static string SelectionEconomical => WorkflowText.AiProviderSetup_SelectionEconomical;
    public static string SelectionStrict => WorkflowText.AiProviderSetup_SelectionStrict;
    public static string SelectionManual => WorkflowText.AiProviderSetup_SelectionManual;
    /// <summary>
    /// SelectText returns DataCollectionAllow for AiOpenRouterDataCollectionMode.Allow and
    /// DataCollectionDeny for .Deny. Its constant patterns check the enum type as well as the
    /// value, so another enum's member with the same number does not get these texts.
    /// </summary>
    public static string DataCollectionAllow => WorkflowText.AiProviderSetup_DataCollectionAllow;
    public static string DataCollectionDeny => WorkflowText.AiProviderSetup_DataCollectionDeny;
    /// <summary>
    /// NoConnections is the empty-list text for the connection overview. LastCheck and NeverChecked
    /// label the last probe time or its absence.
    /// </summary>
    public static string NoConnections => WorkflowText.AiProviderSetup_NoConnections;
    public static string LastCheck => WorkflowText.AiProviderSetup_LastCheck;
    public static string NeverChecked => WorkflowText.AiProviderSetup_NeverChecked;
    /// <summary>
    /// Status, Ready and CheckFailed are connection status texts and are separate from the health
    /// page's HealthReady and HealthAttention.
    /// </summary>
    public static string Status => WorkflowText.AiProviderSetup_Status;
    public static string Ready => WorkflowText.AiProviderSetup_Ready;
    public static string CheckFailed => WorkflowText.AiProviderSetup_CheckFailed;
    /// <summary>
    /// CheckConnection and VerifyAndReplace are action labels on a saved connection.
    /// </summary>
    public static string CheckConnection => WorkflowText.AiProviderSetup_CheckConnection;
    public static string VerifyAndReplace => WorkflowText.AiProviderSetup_VerifyAndReplace;
    /// <summary>
    /// The documented data approval labels follow for the connection view.
    /// </summary>
    public static string DocumentedDataApproval => WorkflowText.AiProviderSetup_DocumentedDataApproval;
    public static string DataDestination => WorkflowText.AiProviderSetup_DataDestination;
    public static string RegionDecision => WorkflowText.AiProviderSetup_RegionDecision;
    public static string Retention => WorkflowText.AiProviderSetup_Retention;
    /// <summary>
    /// The delete-connection title, text and button use the same three-key pattern, and
    /// ConnectionDeleted is the confirmation message after it.
    /// </summary>
    public static string DeleteConnectionTitle => WorkflowText.AiProviderSetup_DeleteConnectionTitle;
    public static string DeleteConnectionText => WorkflowText.AiProviderSetup_DeleteConnectionText;
    public static string DeleteConnection => WorkflowText.AiProviderSetup_DeleteConnection;
    public static string ConnectionDeleted => WorkflowText.AiProviderSetup_ConnectionDeleted;
    /// <summary>
    /// The result messages that follow are plain texts with no placeholders, so they cannot name
    /// the affected connection or template.
    /// </summary>
    public static string SecretReplaced => WorkflowText.AiProviderSetup_SecretReplaced;
    public static string ConnectionSaved => WorkflowText.AiProviderSetup_ConnectionSaved;
    public static string TemplateSaved => WorkflowText.AiProviderSetup_TemplateSaved;
    public static string TemplateDeleted => WorkflowText.AiProviderSetup_TemplateDeleted;
    /// <summary>
    /// SetupSucceeded and SetupSavedInactive are two outcomes of the setup submit. Which one
    /// applies is decided where the setup is saved.
    /// </summary>
    public static string SetupSucceeded => WorkflowText.AiProviderSetup_SetupSucceeded;
    public static string SetupSavedInactive => WorkflowText.AiProviderSetup_SetupSavedInactive;
    public static string Saved => WorkflowText.AiProviderSetup_Saved;
    /// <summary>
    /// The validation and error messages that follow are parameterless. Any detail about the
    /// failing input must be shown separately by the caller.
    /// </summary>
    public static string ConsentRequired => WorkflowText.AiProviderSetup_ConsentRequired;
    public static string InvalidTemplate => WorkflowText.AiProviderSetup_InvalidTemplate;
    public static string TemplateNotFound => WorkflowText.AiProviderSetup_TemplateNotFound;
    public static string InvalidModel => WorkflowText.AiProviderSetup_InvalidModel;
    public static string ProfileIdAlreadyUsed => WorkflowText.AiProviderSetup_ProfileIdAlreadyUsed;
    public static string ConnectionIdAlreadyUsed => WorkflowText.AiProviderSetup_ConnectionIdAlreadyUsed;
    /// <summary>
    /// The probe outcome texts follow. AiMustBeEnabledForProbe and ExternalEgressDisabledProbe
    /// cover the probe being refused before it starts.
    /// </summary>
    public static string AiMustBeEnabledForProbe => WorkflowText.AiProviderSetup_AiMustBeEnabledForProbe;
    public static string TechnicalProbeSucceeded => WorkflowText.AiProviderSetup_TechnicalProbeSucceeded;
    public static string TechnicalProbeFailed => WorkflowText.AiProviderSetup_TechnicalProbeFailed;
    /// <summary>
    /// GlobalAiDisabledAfterProbe and ProfileDisabledAfterProbe are two separate messages for a
    /// probe that ran while AI or the profile was switched off.
    /// </summary>
    public static string GlobalAiDisabledAfterProbe => WorkflowText.AiProviderSetup_GlobalAiDisabledAfterProbe;
    public static string ProfileDisabledAfterProbe => WorkflowText.AiProviderSetup_ProfileDisabledAfterProbe;
    public static string GlobalAiDisabledProbeHint => WorkflowText.AiProviderSetup_GlobalAiDisabledProbeHint;
    public static string GlobalAiDisabledTitle => WorkflowText.AiProviderSetup_GlobalAiDisabledTitle;
    public static string ExternalEgressDisabledProbe => WorkflowText.AiProviderSetup_ExternalEgressDisabledProbe;
    /// <summary>
    /// ProviderAdapterMissing, ProviderSecretUnavailable and ProviderProbeException cover probe
    /// failures, each as its own key.
    /// </summary>
    public static string ProviderAdapterMissing => WorkflowText.AiProviderSetup_ProviderAdapterMissing;
    public static string ProviderSecretUnavailable => WorkflowText.AiProviderSetup_ProviderSecretUnavailable;
    public static string ProviderProbeException => WorkflowText.AiProviderSetup_ProviderProbeException;
    public static string NoFreeProfileId => WorkflowText.AiProviderSetup_NoFreeProfileId;
    public static string NoFreeConnectionId => WorkflowText.AiProviderSetup_NoFreeConnectionId;
    /// <summary>
    /// IncompleteSetup, InvalidProvider and InvalidBaseUrl are setup validation messages.
    /// </summary>
    public static string IncompleteSetup => WorkflowText.AiProviderSetup_IncompleteSetup;
    public static string InvalidProvider => WorkflowText.AiProviderSetup_InvalidProvider;
    public static string InvalidBaseUrl => WorkflowText.AiProviderSetup_InvalidBaseUrl;
    /// <summary>
    /// ModelMayBeEnteredManually is an informational text, not an error, though it sits among the
    /// validation messages.
    /// </summary>
    public static string ModelMayBeEnteredManually => WorkflowText.AiProviderSetup_ModelMayBeEnteredManually;
    /// <summary>
    /// RoutingChanged and ConnectionNotFound are status messages for the connection pages.
    /// </summary>
    public static string RoutingChanged => WorkflowText.AiProviderSetup_RoutingChanged;
    public static string ConnectionNotFound => WorkflowText.AiProviderSetup_ConnectionNotFound;
    /// <summary>
    /// The provider-specific data destination, residency and retention texts that follow are fixed
    /// approval values read from resources. InvalidOpenRouterDataZone is the matching error.
    /// </summary>
    public static string OpenRouterDataDestination => WorkflowText.AiProviderSetup_OpenRouterDataDestination;
    public static string OpenRouterEuResidency => WorkflowText.AiProviderSetup_OpenRouterEuResidency;
    public static string OpenRouterGlobalResidency => WorkflowText.AiProviderSetup_OpenRouterGlobalResidency;
    public static string OpenRouterRetention => WorkflowText.AiProviderSetup_OpenRouterRetention;
    public static string InvalidOpenRouterDataZone => WorkflowText.AiProviderSetup_InvalidOpenRouterDataZone;
    /// <summary>
    /// ConnectionHasNoProfile, StaticSecretNotUsed and IncompleteDiscoveryRequest are parameterless
    /// error texts.
    /// </summary>
    public static string ConnectionHasNoProfile => WorkflowText.AiProviderSetup_ConnectionHasNoProfile;
    public static string StaticSecretNotUsed => WorkflowText.AiProviderSetup_StaticSecretNotUsed;
    public static string IncompleteDiscoveryRequest => WorkflowText.AiProviderSetup_IncompleteDiscoveryRequest;
    /// <summary>
    /// Returned as stored. Joining it to a copied name, including any separating space, is done by
    /// the caller.
    /// </summary>
    public static string CopySuffix => WorkflowText.AiProviderSetup_CopySuffix;
    /// <summary>
    /// The model discovery errors that follow each read one key. Nothing here maps response codes
    /// to them; that is done where the model list is fetched.
    /// </summary>
    public static string InvalidKey => WorkflowText.AiProviderSetup_InvalidKey;
    public static string KeyRejected => WorkflowText.AiProviderSetup_KeyRejected;
    public static string ModelListForbidden => WorkflowText.AiProviderSetup_ModelListForbidden;
    public static string RateLimited => WorkflowText.AiProviderSetup_RateLimited;
    public static string ProviderUnavailable => WorkflowText.AiProviderSetup_ProviderUnavailable;
    public static string ModelListUnavailable => WorkflowText.AiProviderSetup_ModelListUnavailable;
    public static string InvalidModelList => WorkflowText.AiProviderSetup_InvalidModelList;
    public static string NoCompatibleModels => WorkflowText.AiProviderSetup_NoCompatibleModels;
    /// <summary>
    /// The delete-template title and text. Unlike the other delete pairs, the button text is the
    /// generic Delete above.
    /// </summary>
    public static string DeleteTemplateTitle => WorkflowText.AiProviderSetup_DeleteTemplateTitle;
    public static string DeleteTemplateText => WorkflowText.AiProviderSetup_DeleteTemplateText;

    /// <summary>
    /// The health-page texts follow from here. They cover the overall state titles, the finding and
    /// repair texts, and the scope labels used when checking the AI configuration.
    /// </summary>
    public static string HealthTitle => WorkflowText.AiProviderSetup_HealthTitle;
    /// <summary>
    /// The health page navigation and heading texts follow as plain lookups.
    /// </summary>
    public static string HealthKicker => WorkflowText.AiProviderSetup_HealthKicker;
    public static string HealthIntro => WorkflowText.AiProviderSetup_HealthIntro;
    public static string HealthOpen => WorkflowText.AiProviderSetup_HealthOpen;
    public static string HealthCheckAgain => WorkflowText.AiProviderSetup_HealthCheckAgain;
    public static string HealthBackToAi => WorkflowText.AiProviderSetup_HealthBackToAi;
    public static string HealthReturnToProject => WorkflowText.AiProviderSetup_HealthReturnToProject;
    /// <summary>
    /// The ready, repairable and attention titles and details are plain properties and are not
    /// chosen by HealthState, which returns the shorter HealthReady, HealthRepairable and
    /// HealthAttention texts.
    /// </summary>
    public static string HealthReadyTitle => WorkflowText.AiProviderSetup_HealthReadyTitle;
    public static string HealthRepairableTitle => WorkflowText.AiProviderSetup_HealthRepairableTitle;
    public static string HealthAttentionTitle => WorkflowText.AiProviderSetup_HealthAttentionTitle;
    public static string HealthReadyDetail => WorkflowText.AiProviderSetup_HealthReadyDetail;
    public static string HealthRepairableDetail => WorkflowText.AiProviderSetup_HealthRepairableDetail;
    public static string HealthAttentionDetail => WorkflowText.AiProviderSetup_HealthAttentionDetail;
    /// <summary>
    /// HealthNoExternalRequest is an explanatory text on the health page and carries no state of
    /// its own.
    /// </summary>
    public static string HealthNoExternalRequest => WorkflowText.AiProviderSetup_HealthNoExternalRequest;
    /// <summary>
    /// The four health section labels follow, one per area checked.
    /// </summary>
    public static string HealthInstallation => WorkflowText.AiProviderSetup_HealthInstallation;
    public static string HealthProfiles => WorkflowText.AiProviderSetup_HealthProfiles;
    public static string HealthVerification => WorkflowText.AiProviderSetup_HealthVerification;
    public static string HealthScenarios => WorkflowText.AiProviderSetup_HealthScenarios;
    /// <summary>
    /// HealthState returns this for AiConfigurationHealthState.Ready.
    /// </summary>
    public static string HealthReady => WorkflowText.AiProviderSetup_HealthReady;
    /// <summary>
    /// HealthState returns this for every state other than Ready and Repairable, including any enum
    /// member added later, so it doubles as the fallback.
    /// </summary>
    public static string HealthAttention => WorkflowText.AiProviderSetup_HealthAttention;
    /// <summary>
    /// HealthState returns this for AiConfigurationHealthState.Repairable.
    /// </summary>
    public static string HealthRepairable => WorkflowText.AiProviderSetup_HealthRepairable;
    /// <summary>The overall state of the AI setup in words: ready, can be repaired, or needs attention.</summary>
    public static string HealthState(SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthState state) => state switch
    {
        SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthState.Ready => HealthReady,
        SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthState.Repairable => HealthRepairable,
        _ => HealthAttention,
    };
    /// <summary>
    /// Formats the ready count into {0} and the total into {1}, for example 2 and 5. The resource
    /// string decides the wording, such as "2 of 5".
    /// </summary>
    public static string HealthOfScenarios(int ready, int total) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthOfScenarios, ready, total);
    /// <summary>
    /// HealthFindings labels the findings list, and HealthNoFindings is its empty-list text. The
    /// individual findings are rendered through HealthIssueTitle and HealthIssueDetail.
    /// </summary>
    public static string HealthFindings => WorkflowText.AiProviderSetup_HealthFindings;
    public static string HealthNoFindings => WorkflowText.AiProviderSetup_HealthNoFindings;
    /// <summary>
    /// The repair preview texts follow. Each planned repair is described by
    /// HealthRepairDescription, and HealthRepairSucceeded picks the message after the repair.
    /// </summary>
    public static string HealthRepairPreview => WorkflowText.AiProviderSetup_HealthRepairPreview;
    public static string HealthRepairPreviewIntro => WorkflowText.AiProviderSetup_HealthRepairPreviewIntro;
    public static string HealthApplyRepairs => WorkflowText.AiProviderSetup_HealthApplyRepairs;
    /// <summary>
    /// The repair confirmation title and text are two keys, following the same pattern as the
    /// delete confirmations.
    /// </summary>
    public static string HealthRepairConfirmTitle => WorkflowText.AiProviderSetup_HealthRepairConfirmTitle;
    public static string HealthRepairConfirmText => WorkflowText.AiProviderSetup_HealthRepairConfirmText;
    /// <summary>
    /// HealthConfigurationChanged is a parameterless message, so it cannot say what changed.
    /// </summary>
    public static string HealthConfigurationChanged => WorkflowText.AiProviderSetup_HealthConfigurationChanged;
    /// <summary>
    /// Picks the success message after repairs ran. Only the Ready state gets the full-success
    /// text. Every other state, repairable or needing attention, gets the second text, which
    /// reports that findings still remain.
    /// </summary>
    public static string HealthRepairSucceeded(
        SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthState state) =>
        state == SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthState.Ready
            ? WorkflowText.AiProviderSetup_HealthRepairSucceeded
            : WorkflowText.AiProviderSetup_HealthRepairSucceeded_2;
    /// <summary>
    /// The manual action labels follow, each naming a page to open. The links themselves are built
    /// outside this class.
    /// </summary>
    public static string HealthManualActions => WorkflowText.AiProviderSetup_HealthManualActions;
    public static string HealthOpenGlobalSettings => WorkflowText.AiProviderSetup_HealthOpenGlobalSettings;
    public static string HealthOpenProviderSetup => WorkflowText.AiProviderSetup_HealthOpenProviderSetup;
    public static string HealthOpenAssignments => WorkflowText.AiProviderSetup_HealthOpenAssignments;
    /// <summary>
    /// HealthTechnicalDetails labels the technical details section of the health page.
    /// </summary>
    public static string HealthTechnicalDetails => WorkflowText.AiProviderSetup_HealthTechnicalDetails;
    /// <summary>
    /// Labels the scope of an assignment on the health page. A null scope, or any kind other than
    /// Project or Installation, shows a single dash instead of throwing, so rows without an
    /// assignment still render a cell.
    /// </summary>
    public static string HealthScope(
        SybeNix.WebMvcApplication.Code.AI.Governance.AiAssignmentScopeKind? scopeKind) =>
        scopeKind switch
        {
            SybeNix.WebMvcApplication.Code.AI.Governance.AiAssignmentScopeKind.Project =>
                WorkflowText.AiProviderSetup_HealthScope_Project,
            SybeNix.WebMvcApplication.Code.AI.Governance.AiAssignmentScopeKind.Installation =>
                WorkflowText.AiProviderSetup_HealthScope_Installation,
            _ => "–",
        };
    /// <summary>
    /// HealthAdminRequired is a plain text. The permission check it relates to is made outside this
    /// class.
    /// </summary>
    public static string HealthAdminRequired => WorkflowText.AiProviderSetup_HealthAdminRequired;
    /// <summary>
    /// Picks the title for a health finding from its kind. Any kind not listed, including one added
    /// to the enum later, falls back to a generic title, so this never throws for an unknown kind.
    /// It must be extended alongside HealthIssueDetail, whose fallback is empty instead.
    /// </summary>
    public static string HealthIssueTitle(SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssue issue) =>
        issue.Kind switch
        {
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.AiDisabled =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_AiDisabled,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.NoEnabledProfile =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_NoEnabledProfile,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.SecretMissing =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_SecretMissing,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.DataApprovalMissing =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_DataApprovalMissing,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ExternalEgressDisabled =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ExternalEgressDisabled,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ProviderProbeMissing =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ProviderProbeMissing,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ProviderProbeFailed =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ProviderProbeFailed,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioAssignmentMissing =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ScenarioAssignmentMissing,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioAssignmentDisabled =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ScenarioAssignmentDisabled,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioProfileMissing =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ScenarioProfileMissing,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioProfileDisabled =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ScenarioProfileDisabled,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioAssignmentsAmbiguous =>
                WorkflowText.AiProviderSetup_HealthIssueTitle_ScenarioAssignmentsAmbiguous,
            _ => WorkflowText.AiProviderSetup_HealthIssueTitle,
        };
    /// <summary>
    /// Builds the detail sentence for a health finding. The profile-related kinds fill placeholder
    /// {0} with issue.ProfileId, and the scenario-related kinds pass the scenario through
    /// ScenarioDisplayName so the admin sees a readable name. An unlisted kind yields an empty
    /// string, not a generic text, so a view that shows the detail must cope with an empty string.
    /// </summary>
    public static string HealthIssueDetail(SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssue issue) =>
        issue.Kind switch
        {
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.AiDisabled =>
                WorkflowText.AiProviderSetup_HealthIssueDetail_AiDisabled,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.NoEnabledProfile =>
                WorkflowText.AiProviderSetup_HealthIssueDetail_NoEnabledProfile,
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.SecretMissing =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_SecretMissing, issue.ProfileId),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.DataApprovalMissing =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_DataApprovalMissing, issue.ProfileId),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ExternalEgressDisabled =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ExternalEgressDisabled, issue.ProfileId),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ProviderProbeMissing =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ProviderProbeMissing, issue.ProfileId),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ProviderProbeFailed =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ProviderProbeFailed, issue.ProfileId),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioAssignmentMissing =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ScenarioAssignmentMissing, ScenarioDisplayName(issue.ScenarioId)),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioAssignmentDisabled =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ScenarioAssignmentDisabled, ScenarioDisplayName(issue.ScenarioId)),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioProfileMissing =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ScenarioProfileMissing, ScenarioDisplayName(issue.ScenarioId), issue.ProfileId),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioProfileDisabled =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ScenarioProfileDisabled, issue.ProfileId, ScenarioDisplayName(issue.ScenarioId)),
            SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationIssueKind.ScenarioAssignmentsAmbiguous =>
                string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthIssueDetail_ScenarioAssignmentsAmbiguous, ScenarioDisplayName(issue.ScenarioId)),
            _ => string.Empty,
        };
    /// <summary>
    /// Describes one planned repair. Only ReconnectInstallationAssignment names both the previous
    /// and the target profile, with format arguments {0} scenario, {1} previous and {2} target.
    /// Every other repair kind uses the shorter text with {0} scenario and {1} target, so its
    /// resource string must not reference {2}.
    /// </summary>
    public static string HealthRepairDescription(
        SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationRepairAction action) =>
        action.Kind == SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationRepairKind.ReconnectInstallationAssignment
            ? string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthRepairDescription_ReconnectInstallationAssignment, ScenarioDisplayName(action.ScenarioId), action.PreviousProfileId, action.TargetProfileId)
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, WorkflowText.AiProviderSetup_HealthRepairDescription, ScenarioDisplayName(action.ScenarioId), action.TargetProfileId);

    /// <summary>
    /// Maps a scenario id to its localized display name; only the eight listed ids get a translated
    /// name. Any other non-null id is returned unchanged, so an unknown or newly added scenario
    /// still shows its raw id rather than a blank. A null id falls back to the generic scenario
    /// label. The match is exact and case-sensitive, so "Review/Tests-v1" is not treated as
    /// "review/tests-v1". The ids carry version suffixes such as "-v1", and a "-v2" id would fall
    /// through to the raw-id branch until it is added here.
    /// </summary>
    public static string ScenarioDisplayName(string scenarioId) =>
        scenarioId switch
        {
            "project-ai-chat-v1" => WorkflowText.AiProviderSetup_ScenarioDisplayName_Id,
            "review/requirements-v1" => WorkflowText.AiProviderSetup_ScenarioDisplayName_ScenarioId,
            "review/tests-v1" => WorkflowText.AiProviderSetup_ScenarioDisplayName_ScenarioId_2,
            "generate/tests-from-requirement-v1" => WorkflowText.AiProviderSetup_ScenarioDisplayName_ScenarioId_3,
            "design/test-data-v1" => WorkflowText.AiProviderSetup_ScenarioDisplayName_ScenarioId_4,
            "project-ai-test-selection" => WorkflowText.AiProviderSetup_ScenarioDisplayName_ScenarioId_5,
            "requirement-maintenance" => WorkflowText.AiProviderSetup_ScenarioDisplayName_ScenarioId_6,
            "automation-draft" => WorkflowText.AiProviderSetup_ScenarioDisplayName_AutomationDraft,
            _ => scenarioId ?? WorkflowText.AiProviderSetup_ScenarioDisplayName,
        };
}
