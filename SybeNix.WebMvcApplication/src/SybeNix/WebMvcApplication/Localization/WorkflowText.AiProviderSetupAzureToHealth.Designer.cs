#pragma warning disable 1591

namespace SybeNix.WebMvcApplication.Localization {
    /// <summary>
    ///   Accessor-Klasse für lokalisierte Zeichenfolgen.
    /// </summary>
    public partial class WorkflowText {
        public static string AiProviderSetup_AzureEntraAuthentication {
            get {
                return ResourceManager.GetString("AiProviderSetup_AzureEntraAuthentication", Culture);
            }
        }
        
        public static string AiProviderSetup_AzureOpenAiDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_AzureOpenAiDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_Back {
            get {
                return ResourceManager.GetString("AiProviderSetup_Back", Culture);
            }
        }
        
        public static string AiProviderSetup_BackToAdministration {
            get {
                return ResourceManager.GetString("AiProviderSetup_BackToAdministration", Culture);
            }
        }
        
        public static string AiProviderSetup_BalancedTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_BalancedTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_BalancedTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_BalancedTemplateName", Culture);
            }
        }
        
        public static string AiProviderSetup_BaseUrl {
            get {
                return ResourceManager.GetString("AiProviderSetup_BaseUrl", Culture);
            }
        }
        
        public static string AiProviderSetup_BuiltIn {
            get {
                return ResourceManager.GetString("AiProviderSetup_BuiltIn", Culture);
            }
        }
        
        public static string AiProviderSetup_BuiltInRecommendations {
            get {
                return ResourceManager.GetString("AiProviderSetup_BuiltInRecommendations", Culture);
            }
        }
        
        public static string AiProviderSetup_BuiltInTemplatesIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_BuiltInTemplatesIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_Cancel {
            get {
                return ResourceManager.GetString("AiProviderSetup_Cancel", Culture);
            }
        }
        
        public static string AiProviderSetup_CerebrasGuidanceHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_CerebrasGuidanceHint", Culture);
            }
        }
        
        public static string AiProviderSetup_CerebrasTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_CerebrasTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_ChangedUtc {
            get {
                return ResourceManager.GetString("AiProviderSetup_ChangedUtc", Culture);
            }
        }
        
        public static string AiProviderSetup_ChatCompletionsApi {
            get {
                return ResourceManager.GetString("AiProviderSetup_ChatCompletionsApi", Culture);
            }
        }
        
        public static string AiProviderSetup_CheckConnection {
            get {
                return ResourceManager.GetString("AiProviderSetup_CheckConnection", Culture);
            }
        }

        public static string AiProviderSetup_CheckFailed {
            get {
                return ResourceManager.GetString("AiProviderSetup_CheckFailed", Culture);
            }
        }

        public static string AiProviderSetup_CheckingModels {
            get {
                return ResourceManager.GetString("AiProviderSetup_CheckingModels", Culture);
            }
        }

        public static string AiProviderSetup_ChooseSafeRecommendation {
            get {
                return ResourceManager.GetString("AiProviderSetup_ChooseSafeRecommendation", Culture);
            }
        }

        public static string AiProviderSetup_ClearPresetSearch {
            get {
                return ResourceManager.GetString("AiProviderSetup_ClearPresetSearch", Culture);
            }
        }

        public static string AiProviderSetup_CloudApiKeyHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_CloudApiKeyHint", Culture);
            }
        }
        
        public static string AiProviderSetup_CloudPresets {
            get {
                return ResourceManager.GetString("AiProviderSetup_CloudPresets", Culture);
            }
        }
        
        public static string AiProviderSetup_CloudPresetsDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_CloudPresetsDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_CloudProviderGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_CloudProviderGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_CompatibleEndpointHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_CompatibleEndpointHint", Culture);
            }
        }
        
        public static string AiProviderSetup_CompatibleTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_CompatibleTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_CompatibleTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_CompatibleTemplateName", Culture);
            }
        }
        
        public static string AiProviderSetup_ConcurrentExecutions {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConcurrentExecutions", Culture);
            }
        }
        
        public static string AiProviderSetup_ConfiguredCapabilities {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConfiguredCapabilities", Culture);
            }
        }
        
        public static string AiProviderSetup_ConnectProvider {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConnectProvider", Culture);
            }
        }
        
        public static string AiProviderSetup_ConnectionDeleted {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConnectionDeleted", Culture);
            }
        }
        
        public static string AiProviderSetup_ConnectionHasNoProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConnectionHasNoProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_ConnectionId {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConnectionId", Culture);
            }
        }
        
        public static string AiProviderSetup_ConnectionIdAlreadyUsed {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConnectionIdAlreadyUsed", Culture);
            }
        }
        
        public static string AiProviderSetup_ConnectionNotFound {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConnectionNotFound", Culture);
            }
        }
        
        public static string AiProviderSetup_ConnectionSaved {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConnectionSaved", Culture);
            }
        }
        
        public static string AiProviderSetup_Connections {
            get {
                return ResourceManager.GetString("AiProviderSetup_Connections", Culture);
            }
        }
        
        public static string AiProviderSetup_ConsentRequired {
            get {
                return ResourceManager.GetString("AiProviderSetup_ConsentRequired", Culture);
            }
        }
        
        public static string AiProviderSetup_ContentLoggingWarning {
            get {
                return ResourceManager.GetString("AiProviderSetup_ContentLoggingWarning", Culture);
            }
        }
        
        public static string AiProviderSetup_Context {
            get {
                return ResourceManager.GetString("AiProviderSetup_Context", Culture);
            }
        }
        
        public static string AiProviderSetup_CopySuffix {
            get {
                return ResourceManager.GetString("AiProviderSetup_CopySuffix", Culture);
            }
        }
        
        public static string AiProviderSetup_CostCurrency {
            get {
                return ResourceManager.GetString("AiProviderSetup_CostCurrency", Culture);
            }
        }
        
        public static string AiProviderSetup_CostHardLimit {
            get {
                return ResourceManager.GetString("AiProviderSetup_CostHardLimit", Culture);
            }
        }
        
        public static string AiProviderSetup_CostWarning {
            get {
                return ResourceManager.GetString("AiProviderSetup_CostWarning", Culture);
            }
        }
        
        public static string AiProviderSetup_Costs {
            get {
                return ResourceManager.GetString("AiProviderSetup_Costs", Culture);
            }
        }
        
        public static string AiProviderSetup_CreateAssignment {
            get {
                return ResourceManager.GetString("AiProviderSetup_CreateAssignment", Culture);
            }
        }
        
        public static string AiProviderSetup_CreateGovernanceLimitTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_CreateGovernanceLimitTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_CreateLimit {
            get {
                return ResourceManager.GetString("AiProviderSetup_CreateLimit", Culture);
            }
        }
        
        public static string AiProviderSetup_CreateProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_CreateProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_CreateProfileTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_CreateProfileTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_CreateScenarioAssignmentTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_CreateScenarioAssignmentTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_CurrentAiAccess {
            get {
                return ResourceManager.GetString("AiProviderSetup_CurrentAiAccess", Culture);
            }
        }
        
        public static string AiProviderSetup_CurrentAiAccess_2 {
            get {
                return ResourceManager.GetString("AiProviderSetup_CurrentAiAccess_2", Culture);
            }
        }
        
        public static string AiProviderSetup_Custom {
            get {
                return ResourceManager.GetString("AiProviderSetup_Custom", Culture);
            }
        }
        
        public static string AiProviderSetup_CustomTemplates {
            get {
                return ResourceManager.GetString("AiProviderSetup_CustomTemplates", Culture);
            }
        }
        
        public static string AiProviderSetup_DataApproval {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataApproval", Culture);
            }
        }
        
        public static string AiProviderSetup_DataApprovalIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataApprovalIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_DataCollection {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataCollection", Culture);
            }
        }
        
        public static string AiProviderSetup_DataCollectionAllow {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataCollectionAllow", Culture);
            }
        }
        
        public static string AiProviderSetup_DataCollectionDeny {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataCollectionDeny", Culture);
            }
        }
        
        public static string AiProviderSetup_DataDestination {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataDestination", Culture);
            }
        }

        public static string AiProviderSetup_DataDestinationPlaceholder {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataDestinationPlaceholder", Culture);
            }
        }
        
        public static string AiProviderSetup_DataRegion {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataRegion", Culture);
            }
        }
        
        public static string AiProviderSetup_DataResidency {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataResidency", Culture);
            }
        }

        public static string AiProviderSetup_DataResidencyPlaceholder {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataResidencyPlaceholder", Culture);
            }
        }
        
        public static string AiProviderSetup_DataZone {
            get {
                return ResourceManager.GetString("AiProviderSetup_DataZone", Culture);
            }
        }
        
        public static string AiProviderSetup_DeepSeekGuidanceHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeepSeekGuidanceHint", Culture);
            }
        }
        
        public static string AiProviderSetup_DeepSeekTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeepSeekTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_DefaultForProjectUsers {
            get {
                return ResourceManager.GetString("AiProviderSetup_DefaultForProjectUsers", Culture);
            }
        }
        
        public static string AiProviderSetup_Delete {
            get {
                return ResourceManager.GetString("AiProviderSetup_Delete", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteAccessRuleText {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteAccessRuleText", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteAccessRuleTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteAccessRuleTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteAssignment {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteAssignment", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteAssignmentText {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteAssignmentText", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteAssignmentTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteAssignmentTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteConnection {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteConnection", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteConnectionText {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteConnectionText", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteConnectionTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteConnectionTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteLimit {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteLimit", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteLimitText {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteLimitText", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteLimitTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteLimitTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteProviderSecretText {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteProviderSecretText", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteProviderSecretTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteProviderSecretTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteRule {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteRule", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteSecret {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteSecret", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteTemplateText {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteTemplateText", Culture);
            }
        }
        
        public static string AiProviderSetup_DeleteTemplateTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeleteTemplateTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_Deny {
            get {
                return ResourceManager.GetString("AiProviderSetup_Deny", Culture);
            }
        }
        
        public static string AiProviderSetup_DenyAllowList {
            get {
                return ResourceManager.GetString("AiProviderSetup_DenyAllowList", Culture);
            }
        }
        
        public static string AiProviderSetup_DeviatingRules {
            get {
                return ResourceManager.GetString("AiProviderSetup_DeviatingRules", Culture);
            }
        }
        
        public static string AiProviderSetup_DisabledProjectRuleHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_DisabledProjectRuleHint", Culture);
            }
        }
        
        public static string AiProviderSetup_DiscoverModels {
            get {
                return ResourceManager.GetString("AiProviderSetup_DiscoverModels", Culture);
            }
        }
        
        public static string AiProviderSetup_DisplayName {
            get {
                return ResourceManager.GetString("AiProviderSetup_DisplayName", Culture);
            }
        }
        
        public static string AiProviderSetup_Documentation {
            get {
                return ResourceManager.GetString("AiProviderSetup_Documentation", Culture);
            }
        }
        
        public static string AiProviderSetup_DocumentedDataApproval {
            get {
                return ResourceManager.GetString("AiProviderSetup_DocumentedDataApproval", Culture);
            }
        }
        
        public static string AiProviderSetup_Duplicate {
            get {
                return ResourceManager.GetString("AiProviderSetup_Duplicate", Culture);
            }
        }
        
        public static string AiProviderSetup_Duration {
            get {
                return ResourceManager.GetString("AiProviderSetup_Duration", Culture);
            }
        }
        
        public static string AiProviderSetup_EconomicalTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_EconomicalTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_EconomicalTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_EconomicalTemplateName", Culture);
            }
        }
        
        public static string AiProviderSetup_Edit {
            get {
                return ResourceManager.GetString("AiProviderSetup_Edit", Culture);
            }
        }
        
        public static string AiProviderSetup_EditAssignment {
            get {
                return ResourceManager.GetString("AiProviderSetup_EditAssignment", Culture);
            }
        }
        
        public static string AiProviderSetup_EditGovernanceLimitTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_EditGovernanceLimitTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_EditLimit {
            get {
                return ResourceManager.GetString("AiProviderSetup_EditLimit", Culture);
            }
        }
        
        public static string AiProviderSetup_EditProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_EditProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_EditProfileTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_EditProfileTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_EditScenarioAssignmentTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_EditScenarioAssignmentTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_EnableAi {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnableAi", Culture);
            }
        }
        
        public static string AiProviderSetup_EnableAiFeatures {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnableAiFeatures", Culture);
            }
        }
        
        public static string AiProviderSetup_EnableAiInProject {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnableAiInProject", Culture);
            }
        }
        
        public static string AiProviderSetup_EnableAssignment {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnableAssignment", Culture);
            }
        }
        
        public static string AiProviderSetup_EnableEgress {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnableEgress", Culture);
            }
        }
        
        public static string AiProviderSetup_EnableLimit {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnableLimit", Culture);
            }
        }
        
        public static string AiProviderSetup_EnforceParameterSupport {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnforceParameterSupport", Culture);
            }
        }
        
        public static string AiProviderSetup_EnterApiKeyFirst {
            get {
                return ResourceManager.GetString("AiProviderSetup_EnterApiKeyFirst", Culture);
            }
        }
        
        public static string AiProviderSetup_EntraHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_EntraHint", Culture);
            }
        }
        
        public static string AiProviderSetup_EuHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_EuHint", Culture);
            }
        }
        
        public static string AiProviderSetup_EuRouting {
            get {
                return ResourceManager.GetString("AiProviderSetup_EuRouting", Culture);
            }
        }
        
        public static string AiProviderSetup_Event {
            get {
                return ResourceManager.GetString("AiProviderSetup_Event", Culture);
            }
        }
        
        public static string AiProviderSetup_ExpertSetup {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExpertSetup", Culture);
            }
        }
        
        public static string AiProviderSetup_ExplanationAndRecommendation {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExplanationAndRecommendation", Culture);
            }
        }
        
        public static string AiProviderSetup_ExplicitDenyHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExplicitDenyHint", Culture);
            }
        }
        
        public static string AiProviderSetup_ExplicitDenyWins {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExplicitDenyWins", Culture);
            }
        }
        
        public static string AiProviderSetup_ExternalEgressDisabledProbe {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExternalEgressDisabledProbe", Culture);
            }
        }
        
        public static string AiProviderSetup_ExternalEuRouting {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExternalEuRouting", Culture);
            }
        }
        
        public static string AiProviderSetup_ExternalOtherRouting {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExternalOtherRouting", Culture);
            }
        }
        
        public static string AiProviderSetup_ExternalProviderDataHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExternalProviderDataHint", Culture);
            }
        }
        
        public static string AiProviderSetup_ExternalTrafficStatus {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExternalTrafficStatus", Culture);
            }
        }
        
        public static string AiProviderSetup_ExternalTrafficStatus_2 {
            get {
                return ResourceManager.GetString("AiProviderSetup_ExternalTrafficStatus_2", Culture);
            }
        }
        
        public static string AiProviderSetup_FallbackModels {
            get {
                return ResourceManager.GetString("AiProviderSetup_FallbackModels", Culture);
            }
        }
        
        public static string AiProviderSetup_FeaturedPresets {
            get {
                return ResourceManager.GetString("AiProviderSetup_FeaturedPresets", Culture);
            }
        }
        
        public static string AiProviderSetup_FeaturedPresetsDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_FeaturedPresetsDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_GeminiBalancedDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_GeminiBalancedDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_GeminiEconomicalDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_GeminiEconomicalDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_GeneralPresets {
            get {
                return ResourceManager.GetString("AiProviderSetup_GeneralPresets", Culture);
            }
        }
        
        public static string AiProviderSetup_GeneralPresetsDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_GeneralPresetsDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_GenericManualDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_GenericManualDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalAccessIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalAccessIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalAiDisabledAfterProbe {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalAiDisabledAfterProbe", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalAiDisabledProbeHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalAiDisabledProbeHint", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalAiDisabledTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalAiDisabledTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalDefaultAccess {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalDefaultAccess", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalDenyHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalDenyHint", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalLoginRuleHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalLoginRuleHint", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalRouting {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalRouting", Culture);
            }
        }
        
        public static string AiProviderSetup_GlobalSwitches {
            get {
                return ResourceManager.GetString("AiProviderSetup_GlobalSwitches", Culture);
            }
        }
        
        public static string AiProviderSetup_GoogleGeminiDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_GoogleGeminiDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_GovernanceLimits {
            get {
                return ResourceManager.GetString("AiProviderSetup_GovernanceLimits", Culture);
            }
        }
        
        public static string AiProviderSetup_Gpt4AllGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_Gpt4AllGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_Gpt4AllLocalDocsHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_Gpt4AllLocalDocsHint", Culture);
            }
        }
        
        public static string AiProviderSetup_Gpt4AllSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_Gpt4AllSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_Gpt4AllTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_Gpt4AllTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_GroqGuidanceHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_GroqGuidanceHint", Culture);
            }
        }
        
        public static string AiProviderSetup_GroqTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_GroqTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthAdminRequired {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthAdminRequired", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthApplyRepairs {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthApplyRepairs", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthAttention {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthAttention", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthAttentionDetail {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthAttentionDetail", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthAttentionTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthAttentionTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthBackToAi {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthBackToAi", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthCheckAgain {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthCheckAgain", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthConfigurationChanged {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthConfigurationChanged", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthFindings {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthFindings", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthInstallation {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthInstallation", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_AiDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_AiDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_DataApprovalMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_DataApprovalMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ExternalEgressDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ExternalEgressDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_NoEnabledProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_NoEnabledProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ProviderProbeFailed {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ProviderProbeFailed", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ProviderProbeMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ProviderProbeMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ScenarioAssignmentDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ScenarioAssignmentDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ScenarioAssignmentMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ScenarioAssignmentMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ScenarioAssignmentsAmbiguous {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ScenarioAssignmentsAmbiguous", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ScenarioProfileDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ScenarioProfileDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_ScenarioProfileMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_ScenarioProfileMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueDetail_SecretMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueDetail_SecretMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_AiDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_AiDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_DataApprovalMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_DataApprovalMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_ExternalEgressDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ExternalEgressDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_NoEnabledProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_NoEnabledProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_ProviderProbeFailed {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ProviderProbeFailed", Culture);
            }
        }
    }
}

#pragma warning restore 1591
