namespace SybeNix.WebMvcApplication.Localization {
    public partial class WorkflowText {
        public static string AiProviderSetup_HealthIssueTitle_ProviderProbeMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ProviderProbeMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_ScenarioAssignmentDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ScenarioAssignmentDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_ScenarioAssignmentMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ScenarioAssignmentMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_ScenarioAssignmentsAmbiguous {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ScenarioAssignmentsAmbiguous", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_ScenarioProfileDisabled {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ScenarioProfileDisabled", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_ScenarioProfileMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_ScenarioProfileMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthIssueTitle_SecretMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthIssueTitle_SecretMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthKicker {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthKicker", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthManualActions {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthManualActions", Culture);
            }
        }

        public static string AiProviderSetup_HealthNoExternalRequest {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthNoExternalRequest", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthNoFindings {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthNoFindings", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthOfScenarios {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthOfScenarios", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthOpen {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthOpen", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthOpenAssignments {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthOpenAssignments", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthOpenGlobalSettings {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthOpenGlobalSettings", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthOpenProviderSetup {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthOpenProviderSetup", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthProfiles {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthProfiles", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthReady {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthReady", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthReadyDetail {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthReadyDetail", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthReadyTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthReadyTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairConfirmText {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairConfirmText", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairConfirmTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairConfirmTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairDescription_ReconnectInstallationAssignment {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairDescription_ReconnectInstallationAssignment", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairPreview {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairPreview", Culture);
            }
        }

        public static string AiProviderSetup_HealthRepairPreviewIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairPreviewIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairSucceeded {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairSucceeded", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairSucceeded_2{
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairSucceeded_2", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairable {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairable", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairableDetail {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairableDetail", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthRepairableTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthRepairableTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthReturnToProject {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthReturnToProject", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthScenarios {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthScenarios", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthScope_Installation {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthScope_Installation", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthScope_Project {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthScope_Project", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthTechnicalDetails {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthTechnicalDetails", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_HealthVerification {
            get {
                return ResourceManager.GetString("AiProviderSetup_HealthVerification", Culture);
            }
        }
        
        public static string AiProviderSetup_HideApiKey {
            get {
                return ResourceManager.GetString("AiProviderSetup_HideApiKey", Culture);
            }
        }
        
        public static string AiProviderSetup_HuggingFaceRoutingHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_HuggingFaceRoutingHint", Culture);
            }
        }
        
        public static string AiProviderSetup_HuggingFaceTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_HuggingFaceTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_Inactive {
            get {
                return ResourceManager.GetString("AiProviderSetup_Inactive", Culture);
            }
        }
        
        public static string AiProviderSetup_InactiveSuffix {
            get {
                return ResourceManager.GetString("AiProviderSetup_InactiveSuffix", Culture);
            }
        }
        
        public static string AiProviderSetup_IncompleteDiscoveryRequest {
            get {
                return ResourceManager.GetString("AiProviderSetup_IncompleteDiscoveryRequest", Culture);
            }
        }
        
        public static string AiProviderSetup_IncompleteSetup {
            get {
                return ResourceManager.GetString("AiProviderSetup_IncompleteSetup", Culture);
            }
        }
        
        public static string AiProviderSetup_Inherit {
            get {
                return ResourceManager.GetString("AiProviderSetup_Inherit", Culture);
            }
        }
        
        public static string AiProviderSetup_InheritGlobalDefault {
            get {
                return ResourceManager.GetString("AiProviderSetup_InheritGlobalDefault", Culture);
            }
        }
        
        public static string AiProviderSetup_InputCharacters {
            get {
                return ResourceManager.GetString("AiProviderSetup_InputCharacters", Culture);
            }
        }
        
        public static string AiProviderSetup_InputOutput {
            get {
                return ResourceManager.GetString("AiProviderSetup_InputOutput", Culture);
            }
        }

        public static string AiProviderSetup_InternalNotes {
            get {
                return ResourceManager.GetString("AiProviderSetup_InternalNotes", Culture);
            }
        }

        public static string AiProviderSetup_InternalNotesHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_InternalNotesHint", Culture);
            }
        }

        public static string AiProviderSetup_InvalidAccessRule {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidAccessRule", Culture);
            }
        }
        
        public static string AiProviderSetup_InvalidBaseUrl {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidBaseUrl", Culture);
            }
        }
        
        public static string AiProviderSetup_InvalidKey {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidKey", Culture);
            }
        }
        
        public static string AiProviderSetup_InvalidModel {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidModel", Culture);
            }
        }
        
        public static string AiProviderSetup_InvalidModelList {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidModelList", Culture);
            }
        }
        
        public static string AiProviderSetup_InvalidOpenRouterDataZone {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidOpenRouterDataZone", Culture);
            }
        }
        
        public static string AiProviderSetup_InvalidProvider {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidProvider", Culture);
            }
        }
        
        public static string AiProviderSetup_InvalidTemplate {
            get {
                return ResourceManager.GetString("AiProviderSetup_InvalidTemplate", Culture);
            }
        }
        
        public static string AiProviderSetup_JanAuthenticationHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_JanAuthenticationHint", Culture);
            }
        }
        
        public static string AiProviderSetup_JanGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_JanGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_JanSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_JanSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_JanTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_JanTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_JsonSchema {
            get {
                return ResourceManager.GetString("AiProviderSetup_JsonSchema", Culture);
            }
        }
        
        public static string AiProviderSetup_KeyRejected {
            get {
                return ResourceManager.GetString("AiProviderSetup_KeyRejected", Culture);
            }
        }
        
        public static string AiProviderSetup_LastCheck {
            get {
                return ResourceManager.GetString("AiProviderSetup_LastCheck", Culture);
            }
        }
        
        public static string AiProviderSetup_LiteLlmGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_LiteLlmGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_LiteLlmRoutingHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LiteLlmRoutingHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LiteLlmSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LiteLlmSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LiteLlmTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_LiteLlmTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_LiveModelListHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LiveModelListHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LlamaCppChatTemplateHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LlamaCppChatTemplateHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LlamaCppGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_LlamaCppGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_LlamaCppSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LlamaCppSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LlamaCppTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_LlamaCppTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_LmStudioAuthenticationHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LmStudioAuthenticationHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LmStudioGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_LmStudioGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_LmStudioSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LmStudioSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LmStudioTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_LmStudioTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalAiAuthenticationHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalAiAuthenticationHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalAiGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalAiGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalAiSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalAiSetupHint", Culture);
            }
        }

        public static string AiProviderSetup_LocalAiTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalAiTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalEndpointSecurityHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalEndpointSecurityHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalModelQualityHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalModelQualityHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalPresets {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalPresets", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalPresetsDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalPresetsDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_LocalhostServerHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_LocalhostServerHint", Culture);
            }
        }
        
        public static string AiProviderSetup_LoginName {
            get {
                return ResourceManager.GetString("AiProviderSetup_LoginName", Culture);
            }
        }
        
        public static string AiProviderSetup_ManageTemplates {
            get {
                return ResourceManager.GetString("AiProviderSetup_ManageTemplates", Culture);
            }
        }
        
        public static string AiProviderSetup_ManualModel {
            get {
                return ResourceManager.GetString("AiProviderSetup_ManualModel", Culture);
            }
        }
        
        public static string AiProviderSetup_ManualModelHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_ManualModelHint", Culture);
            }
        }
        
        public static string AiProviderSetup_ManualTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_ManualTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_ManualTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_ManualTemplateName", Culture);
            }
        }
        
        public static string AiProviderSetup_MaximumOutputTokens {
            get {
                return ResourceManager.GetString("AiProviderSetup_MaximumOutputTokens", Culture);
            }
        }
        
        public static string AiProviderSetup_MaximumSensitivity {
            get {
                return ResourceManager.GetString("AiProviderSetup_MaximumSensitivity", Culture);
            }
        }
        
        public static string AiProviderSetup_Metadata {
            get {
                return ResourceManager.GetString("AiProviderSetup_Metadata", Culture);
            }
        }
        
        public static string AiProviderSetup_MistralGuidanceHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_MistralGuidanceHint", Culture);
            }
        }
        
        public static string AiProviderSetup_MistralTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_MistralTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_Model {
            get {
                return ResourceManager.GetString("AiProviderSetup_Model", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelAndApproval {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelAndApproval", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelCheckFailed {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelCheckFailed", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelId {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelId", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelListForbidden {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelListForbidden", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelListUnavailable {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelListUnavailable", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelMayBeEnteredManually {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelMayBeEnteredManually", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelNotChecked {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelNotChecked", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelSelection {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelSelection", Culture);
            }
        }
        
        public static string AiProviderSetup_ModelsReady {
            get {
                return ResourceManager.GetString("AiProviderSetup_ModelsReady", Culture);
            }
        }
        
        public static string AiProviderSetup_MonthlyLimits {
            get {
                return ResourceManager.GetString("AiProviderSetup_MonthlyLimits", Culture);
            }
        }
        
        public static string AiProviderSetup_NeverChecked {
            get {
                return ResourceManager.GetString("AiProviderSetup_NeverChecked", Culture);
            }
        }
        
        public static string AiProviderSetup_NewApiKey {
            get {
                return ResourceManager.GetString("AiProviderSetup_NewApiKey", Culture);
            }
        }
        
        public static string AiProviderSetup_NewSecret {
            get {
                return ResourceManager.GetString("AiProviderSetup_NewSecret", Culture);
            }
        }
        
        public static string AiProviderSetup_NewTemplate {
            get {
                return ResourceManager.GetString("AiProviderSetup_NewTemplate", Culture);
            }
        }
        
        public static string AiProviderSetup_NoAssignments {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoAssignments", Culture);
            }
        }
        
        public static string AiProviderSetup_NoAuthentication {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoAuthentication", Culture);
            }
        }
        
        public static string AiProviderSetup_NoCollection {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoCollection", Culture);
            }
        }
        
        public static string AiProviderSetup_NoCompatibleModels {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoCompatibleModels", Culture);
            }
        }
        
        public static string AiProviderSetup_NoConnections {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoConnections", Culture);
            }
        }
        
        public static string AiProviderSetup_NoCustomTemplates {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoCustomTemplates", Culture);
            }
        }
        
        public static string AiProviderSetup_NoExecutions {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoExecutions", Culture);
            }
        }
        
        public static string AiProviderSetup_NoFreeConnectionId {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoFreeConnectionId", Culture);
            }
        }
        
        public static string AiProviderSetup_NoFreeProfileId {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoFreeProfileId", Culture);
            }
        }
        
        public static string AiProviderSetup_NoGlobalUserRules {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoGlobalUserRules", Culture);
            }
        }
        
        public static string AiProviderSetup_NoGovernanceLimits {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoGovernanceLimits", Culture);
            }
        }
        
        public static string AiProviderSetup_NoMatchingPresets {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoMatchingPresets", Culture);
            }
        }
        
        public static string AiProviderSetup_NoPlaintextSecretStored {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoPlaintextSecretStored", Culture);
            }
        }
        
        public static string AiProviderSetup_NoProfiles {
            get {
                return ResourceManager.GetString("AiProviderSetup_NoProfiles", Culture);
            }
        }
        
        public static string AiProviderSetup_OllamaGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_OllamaGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_OllamaSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_OllamaSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_OllamaTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_OllamaTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_OnPremisesRouting {
            get {
                return ResourceManager.GetString("AiProviderSetup_OnPremisesRouting", Culture);
            }
        }
        
        public static string AiProviderSetup_OneIdPerLine {
            get {
                return ResourceManager.GetString("AiProviderSetup_OneIdPerLine", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenAiBalancedDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenAiBalancedDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenAiCompatibleDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenAiCompatibleDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenAiCompatibleName {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenAiCompatibleName", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenAiDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenAiDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenAiEconomicalDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenAiEconomicalDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenAiPowerfulDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenAiPowerfulDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenRouterDataDestination {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenRouterDataDestination", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenRouterDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenRouterDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenRouterEuResidency {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenRouterEuResidency", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenRouterGlobalResidency {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenRouterGlobalResidency", Culture);
            }
        }
        
        public static string AiProviderSetup_OpenRouterRetention {
            get {
                return ResourceManager.GetString("AiProviderSetup_OpenRouterRetention", Culture);
            }
        }
        
        public static string AiProviderSetup_Optional {
            get {
                return ResourceManager.GetString("AiProviderSetup_Optional", Culture);
            }
        }

        public static string AiProviderSetup_OutputTokens {
            get {
                return ResourceManager.GetString("AiProviderSetup_OutputTokens", Culture);
            }
        }
        
        public static string AiProviderSetup_ParametersRequired {
            get {
                return ResourceManager.GetString("AiProviderSetup_ParametersRequired", Culture);
            }
        }
        
        public static string AiProviderSetup_PleaseChoose {
            get {
                return ResourceManager.GetString("AiProviderSetup_PleaseChoose", Culture);
            }
        }
        
        public static string AiProviderSetup_PowerfulTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_PowerfulTemplateName", Culture);
            }
        }
        
        public static string AiProviderSetup_PreferredModelId {
            get {
                return ResourceManager.GetString("AiProviderSetup_PreferredModelId", Culture);
            }
        }
        
        public static string AiProviderSetup_PresetCount {
            get {
                return ResourceManager.GetString("AiProviderSetup_PresetCount", Culture);
            }
        }
        
        public static string AiProviderSetup_PresetCount_2 {
            get {
                return ResourceManager.GetString("AiProviderSetup_PresetCount_2", Culture);
            }
        }
        
        public static string AiProviderSetup_Price {
            get {
                return ResourceManager.GetString("AiProviderSetup_Price", Culture);
            }
        }
        
        public static string AiProviderSetup_ProbeConnectionAndCapabilities {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProbeConnectionAndCapabilities", Culture);
            }
        }
        
        public static string AiProviderSetup_Profile {
            get {
                return ResourceManager.GetString("AiProviderSetup_Profile", Culture);
            }
        }
        
        public static string AiProviderSetup_ProfileDisabledAfterProbe {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProfileDisabledAfterProbe", Culture);
            }
        }
        
        public static string AiProviderSetup_ProfileId {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProfileId", Culture);
            }
        }
        
        public static string AiProviderSetup_ProfileIdAlreadyUsed {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProfileIdAlreadyUsed", Culture);
            }
        }
        
        public static string AiProviderSetup_ProfileInUse {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProfileInUse", Culture);
            }
        }
        
        public static string AiProviderSetup_ProjectAdminAccessHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProjectAdminAccessHint", Culture);
            }
        }
        
        public static string AiProviderSetup_ProjectAdministration {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProjectAdministration", Culture);
            }
        }
        
        public static string AiProviderSetup_ProjectAndUser {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProjectAndUser", Culture);
            }
        }
        
        public static string AiProviderSetup_ProjectReference {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProjectReference", Culture);
            }
        }
        
        public static string AiProviderSetup_ProjectRule {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProjectRule", Culture);
            }
        }
        
        public static string AiProviderSetup_ProjectSettings {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProjectSettings", Culture);
            }
        }
        
        public static string AiProviderSetup_Protected {
            get {
                return ResourceManager.GetString("AiProviderSetup_Protected", Culture);
            }
        }
        
        public static string AiProviderSetup_ProtectedApiKeyRequired {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProtectedApiKeyRequired", Culture);
            }
        }
        
        public static string AiProviderSetup_ProtectedLocalSecret {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProtectedLocalSecret", Culture);
            }
        }
        
        public static string AiProviderSetup_ProtectedSecretStatus {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProtectedSecretStatus", Culture);
            }
        }
        
        public static string AiProviderSetup_ProtectedSecretStatus_2 {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProtectedSecretStatus_2", Culture);
            }
        }
        
        public static string AiProviderSetup_Provider {
            get {
                return ResourceManager.GetString("AiProviderSetup_Provider", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderAdapterMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderAdapterMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderAllowList {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderAllowList", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderCatalog {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderCatalog", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderDefault {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderDefault", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderFallbacks {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderFallbacks", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderKind {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderKind", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderOrder {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderOrder", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderProbeException {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderProbeException", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderProfiles {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderProfiles", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderSecretUnavailable {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderSecretUnavailable", Culture);
            }
        }
        
        public static string AiProviderSetup_ProviderUnavailable {
            get {
                return ResourceManager.GetString("AiProviderSetup_ProviderUnavailable", Culture);
            }
        }
      
        public static string AiProviderSetup_QuickSetup {
            get {
                return ResourceManager.GetString("AiProviderSetup_QuickSetup", Culture);
            }
        }
    }
}
