namespace SybeNix.WebMvcApplication.Localization {
    public partial class WorkflowText {
        
        public static string AiProviderSetup_QuickSetupAction {
            get {
                return ResourceManager.GetString("AiProviderSetup_QuickSetupAction", Culture);
            }
        }
        
        public static string AiProviderSetup_RateLimited {
            get {
                return ResourceManager.GetString("AiProviderSetup_RateLimited", Culture);
            }
        }
        
        public static string AiProviderSetup_Ready {
            get {
                return ResourceManager.GetString("AiProviderSetup_Ready", Culture);
            }
        }
        
        public static string AiProviderSetup_RecentAuditEvents {
            get {
                return ResourceManager.GetString("AiProviderSetup_RecentAuditEvents", Culture);
            }
        }
        
        public static string AiProviderSetup_Recommended {
            get {
                return ResourceManager.GetString("AiProviderSetup_Recommended", Culture);
            }
        }
        
        public static string AiProviderSetup_Reference {
            get {
                return ResourceManager.GetString("AiProviderSetup_Reference", Culture);
            }
        }
        
        public static string AiProviderSetup_RegionDecision {
            get {
                return ResourceManager.GetString("AiProviderSetup_RegionDecision", Culture);
            }
        }
        
        public static string AiProviderSetup_RemoveProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_RemoveProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_RemoveProfileText {
            get {
                return ResourceManager.GetString("AiProviderSetup_RemoveProfileText", Culture);
            }
        }
        
        public static string AiProviderSetup_RemoveProfileTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_RemoveProfileTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_RequestBytes {
            get {
                return ResourceManager.GetString("AiProviderSetup_RequestBytes", Culture);
            }
        }
        
        public static string AiProviderSetup_RequestLimits {
            get {
                return ResourceManager.GetString("AiProviderSetup_RequestLimits", Culture);
            }
        }
        
        public static string AiProviderSetup_RequestsPerMinute {
            get {
                return ResourceManager.GetString("AiProviderSetup_RequestsPerMinute", Culture);
            }
        }
        
        public static string AiProviderSetup_ResponsesApi {
            get {
                return ResourceManager.GetString("AiProviderSetup_ResponsesApi", Culture);
            }
        }
        
        public static string AiProviderSetup_ResponsibleParty {
            get {
                return ResourceManager.GetString("AiProviderSetup_ResponsibleParty", Culture);
            }
        }
        
        public static string AiProviderSetup_ResponsiblePartyHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_ResponsiblePartyHint", Culture);
            }
        }
        
        public static string AiProviderSetup_ResponsiblePartyPlaceholder {
            get {
                return ResourceManager.GetString("AiProviderSetup_ResponsiblePartyPlaceholder", Culture);
            }
        }
        
        public static string AiProviderSetup_ResponsiblePartyProfilePlaceholder {
            get {
                return ResourceManager.GetString("AiProviderSetup_ResponsiblePartyProfilePlaceholder", Culture);
            }
        }
        
        public static string AiProviderSetup_ResponsiblePartyShort {
            get {
                return ResourceManager.GetString("AiProviderSetup_ResponsiblePartyShort", Culture);
            }
        }
        
        public static string AiProviderSetup_Retention {
            get {
                return ResourceManager.GetString("AiProviderSetup_Retention", Culture);
            }
        }
        
        public static string AiProviderSetup_RetentionPolicy {
            get {
                return ResourceManager.GetString("AiProviderSetup_RetentionPolicy", Culture);
            }
        }
        
        public static string AiProviderSetup_RetentionPolicyPlaceholder {
            get {
                return ResourceManager.GetString("AiProviderSetup_RetentionPolicyPlaceholder", Culture);
            }
        }
        
        public static string AiProviderSetup_RoutingChanged {
            get {
                return ResourceManager.GetString("AiProviderSetup_RoutingChanged", Culture);
            }
        }
        
        public static string AiProviderSetup_Rule {
            get {
                return ResourceManager.GetString("AiProviderSetup_Rule", Culture);
            }
        }
        
        public static string AiProviderSetup_RuleFor {
            get {
                return ResourceManager.GetString("AiProviderSetup_RuleFor", Culture);
            }
        }
        
        public static string AiProviderSetup_Save {
            get {
                return ResourceManager.GetString("AiProviderSetup_Save", Culture);
            }
        }
        
        public static string AiProviderSetup_SaveAiPermissions {
            get {
                return ResourceManager.GetString("AiProviderSetup_SaveAiPermissions", Culture);
            }
        }
        
        public static string AiProviderSetup_SaveDefault {
            get {
                return ResourceManager.GetString("AiProviderSetup_SaveDefault", Culture);
            }
        }
        
        public static string AiProviderSetup_SaveProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_SaveProfile", Culture);
            }
        }
        
        public static string AiProviderSetup_SaveRule {
            get {
                return ResourceManager.GetString("AiProviderSetup_SaveRule", Culture);
            }
        }
        
        public static string AiProviderSetup_SaveSwitches {
            get {
                return ResourceManager.GetString("AiProviderSetup_SaveSwitches", Culture);
            }
        }
        
        public static string AiProviderSetup_Scenario {
            get {
                return ResourceManager.GetString("AiProviderSetup_Scenario", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioAssignments {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioAssignments", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_AutomationDraft {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_AutomationDraft", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_Id {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_Id", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_ScenarioId {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_ScenarioId", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_ScenarioId_2 {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_ScenarioId_2", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_ScenarioId_3 {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_ScenarioId_3", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_ScenarioId_4 {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_ScenarioId_4", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_ScenarioId_5 {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_ScenarioId_5", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioDisplayName_ScenarioId_6 {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioDisplayName_ScenarioId_6", Culture);
            }
        }
        
        public static string AiProviderSetup_ScenarioId {
            get {
                return ResourceManager.GetString("AiProviderSetup_ScenarioId", Culture);
            }
        }
        
        public static string AiProviderSetup_Scope {
            get {
                return ResourceManager.GetString("AiProviderSetup_Scope", Culture);
            }
        }
        
        public static string AiProviderSetup_SearchPresets {
            get {
                return ResourceManager.GetString("AiProviderSetup_SearchPresets", Culture);
            }
        }
        
        public static string AiProviderSetup_SearchPresetsPlaceholder {
            get {
                return ResourceManager.GetString("AiProviderSetup_SearchPresetsPlaceholder", Culture);
            }
        }
        
        public static string AiProviderSetup_Secret {
            get {
                return ResourceManager.GetString("AiProviderSetup_Secret", Culture);
            }
        }
        
        public static string AiProviderSetup_SecretMissing {
            get {
                return ResourceManager.GetString("AiProviderSetup_SecretMissing", Culture);
            }
        }
        
        public static string AiProviderSetup_SecretNotSet {
            get {
                return ResourceManager.GetString("AiProviderSetup_SecretNotSet", Culture);
            }
        }
        
        public static string AiProviderSetup_SecretReference {
            get {
                return ResourceManager.GetString("AiProviderSetup_SecretReference", Culture);
            }
        }
        
        public static string AiProviderSetup_SecretReplaced {
            get {
                return ResourceManager.GetString("AiProviderSetup_SecretReplaced", Culture);
            }
        }
        
        public static string AiProviderSetup_SecretSource {
            get {
                return ResourceManager.GetString("AiProviderSetup_SecretSource", Culture);
            }
        }
        
        public static string AiProviderSetup_SelectionEconomical {
            get {
                return ResourceManager.GetString("AiProviderSetup_SelectionEconomical", Culture);
            }
        }
        
        public static string AiProviderSetup_SelectionManual {
            get {
                return ResourceManager.GetString("AiProviderSetup_SelectionManual", Culture);
            }
        }
        
        public static string AiProviderSetup_SelectionRecommended {
            get {
                return ResourceManager.GetString("AiProviderSetup_SelectionRecommended", Culture);
            }
        }
        
        public static string AiProviderSetup_SelectionStrict {
            get {
                return ResourceManager.GetString("AiProviderSetup_SelectionStrict", Culture);
            }
        }
        
        public static string AiProviderSetup_Sensitivity {
            get {
                return ResourceManager.GetString("AiProviderSetup_Sensitivity", Culture);
            }
        }
        
        public static string AiProviderSetup_SetOrReplace {
            get {
                return ResourceManager.GetString("AiProviderSetup_SetOrReplace", Culture);
            }
        }
        
        public static string AiProviderSetup_SetupIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_SetupIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_SetupSavedInactive {
            get {
                return ResourceManager.GetString("AiProviderSetup_SetupSavedInactive", Culture);
            }
        }
        
        public static string AiProviderSetup_Saved {
            get {
                return ResourceManager.GetString("AiProviderSetup_Saved", Culture);
            }
        }
        
        public static string AiProviderSetup_SetupSubmit {
            get {
                return ResourceManager.GetString("AiProviderSetup_SetupSubmit", Culture);
            }
        }
        
        public static string AiProviderSetup_SetupSucceeded {
            get {
                return ResourceManager.GetString("AiProviderSetup_SetupSucceeded", Culture);
            }
        }
        
        public static string AiProviderSetup_SetupTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_SetupTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_ShowApiKey {
            get {
                return ResourceManager.GetString("AiProviderSetup_ShowApiKey", Culture);
            }
        }
        
        public static string AiProviderSetup_ShowOrHideApiKey {
            get {
                return ResourceManager.GetString("AiProviderSetup_ShowOrHideApiKey", Culture);
            }
        }
        
        public static string AiProviderSetup_StaticSecretNotUsed {
            get {
                return ResourceManager.GetString("AiProviderSetup_StaticSecretNotUsed", Culture);
            }
        }
        
        public static string AiProviderSetup_Status {
            get {
                return ResourceManager.GetString("AiProviderSetup_Status", Culture);
            }
        }
        
        public static string AiProviderSetup_StrictTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_StrictTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_StrictTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_StrictTemplateName", Culture);
            }
        }
        
        public static string AiProviderSetup_StructuredJsonOutput {
            get {
                return ResourceManager.GetString("AiProviderSetup_StructuredJsonOutput", Culture);
            }
        }
        
        public static string AiProviderSetup_Summary {
            get {
                return ResourceManager.GetString("AiProviderSetup_Summary", Culture);
            }
        }
        
        public static string AiProviderSetup_TechnicalProbeFailed {
            get {
                return ResourceManager.GetString("AiProviderSetup_TechnicalProbeFailed", Culture);
            }
        }
        
        public static string AiProviderSetup_TechnicalProbeSucceeded {
            get {
                return ResourceManager.GetString("AiProviderSetup_TechnicalProbeSucceeded", Culture);
            }
        }
        
        public static string AiProviderSetup_Template {
            get {
                return ResourceManager.GetString("AiProviderSetup_Template", Culture);
            }
        }
        
        public static string AiProviderSetup_TemplateDeleted {
            get {
                return ResourceManager.GetString("AiProviderSetup_TemplateDeleted", Culture);
            }
        }
        
        public static string AiProviderSetup_TemplateEditIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_TemplateEditIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_TemplateNotFound {
            get {
                return ResourceManager.GetString("AiProviderSetup_TemplateNotFound", Culture);
            }
        }
        
        public static string AiProviderSetup_TemplateSaved {
            get {
                return ResourceManager.GetString("AiProviderSetup_TemplateSaved", Culture);
            }
        }
        
        public static string AiProviderSetup_TextGenerationWebUiGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_TextGenerationWebUiGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_TextGenerationWebUiSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_TextGenerationWebUiSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_TextGenerationWebUiTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_TextGenerationWebUiTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_TimeUtc {
            get {
                return ResourceManager.GetString("AiProviderSetup_TimeUtc", Culture);
            }
        }
        
        public static string AiProviderSetup_TogetherGuidanceHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_TogetherGuidanceHint", Culture);
            }
        }
        
        public static string AiProviderSetup_TogetherTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_TogetherTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_TokenHardLimit {
            get {
                return ResourceManager.GetString("AiProviderSetup_TokenHardLimit", Culture);
            }
        }
        
        public static string AiProviderSetup_TokenWarning {
            get {
                return ResourceManager.GetString("AiProviderSetup_TokenWarning", Culture);
            }
        }
        
        public static string AiProviderSetup_Tokens {
            get {
                return ResourceManager.GetString("AiProviderSetup_Tokens", Culture);
            }
        }
        
        public static string AiProviderSetup_UsageAndCosts {
            get {
                return ResourceManager.GetString("AiProviderSetup_UsageAndCosts", Culture);
            }
        }
        
        public static string AiProviderSetup_UsageTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_UsageTitle", Culture);
            }
        }
        
        public static string AiProviderSetup_ValidScope {
            get {
                return ResourceManager.GetString("AiProviderSetup_ValidScope", Culture);
            }
        }
        
        public static string AiProviderSetup_VerifyAndReplace {
            get {
                return ResourceManager.GetString("AiProviderSetup_VerifyAndReplace", Culture);
            }
        }
        
        public static string AiProviderSetup_VerifyApiKeyFirst {
            get {
                return ResourceManager.GetString("AiProviderSetup_VerifyApiKeyFirst", Culture);
            }
        }
        
        public static string AiProviderSetup_VllmChatTemplateHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_VllmChatTemplateHint", Culture);
            }
        }
        
        public static string AiProviderSetup_VllmGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_VllmGuidanceIntro", Culture);
            }
        }
        
        public static string AiProviderSetup_VllmSecurityHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_VllmSecurityHint", Culture);
            }
        }
        
        public static string AiProviderSetup_VllmSetupHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_VllmSetupHint", Culture);
            }
        }
        
        public static string AiProviderSetup_VllmTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_VllmTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_XAiGuidanceHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_XAiGuidanceHint", Culture);
            }
        }
        
        public static string AiProviderSetup_XAiTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_XAiTemplateDescription", Culture);
            }
        }
        
        public static string AiProviderSetup_Zdr {
            get {
                return ResourceManager.GetString("AiProviderSetup_Zdr", Culture);
            }
        }
        
        public static string AiProviderSetup_ZeroDataRetention {
            get {
                return ResourceManager.GetString("AiProviderSetup_ZeroDataRetention", Culture);
            }
        }
        
        public static string AiProvider_AnthropicContentTypeUnsupported {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicContentTypeUnsupported", Culture);
            }
        }
        
        public static string AiProvider_AnthropicEndpointInvalid {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicEndpointInvalid", Culture);
            }
        }
        
        public static string AiProvider_AnthropicInvalidOrOversizedResult {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicInvalidOrOversizedResult", Culture);
            }
        }
        
        public static string AiProvider_AnthropicMessageEmpty {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicMessageEmpty", Culture);
            }
        }
        
        public static string AiProvider_AnthropicMessageRequired {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicMessageRequired", Culture);
            }
        }
        
        public static string AiProvider_AnthropicMessageRoleInvalid {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicMessageRoleInvalid", Culture);
            }
        }
        
        public static string AiProvider_AnthropicModelMissing {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicModelMissing", Culture);
            }
        }
        
        public static string AiProvider_AnthropicOutputTokenLimitInvalid {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicOutputTokenLimitInvalid", Culture);
            }
        }
        
        public static string AiProvider_AnthropicParametersUnsupported {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicParametersUnsupported", Culture);
            }
        }
        
        public static string AiProvider_AnthropicProbeFailed {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicProbeFailed", Culture);
            }
        }
        
        public static string AiProvider_AnthropicProbeSucceeded {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicProbeSucceeded", Culture);
            }
        }
        
        public static string AiProvider_AnthropicProfileInvalid {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicProfileInvalid", Culture);
            }
        }
        
        public static string AiProvider_AnthropicResponseFormatInvalid {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicResponseFormatInvalid", Culture);
            }
        }
        
        public static string AiProvider_AnthropicSystemInstructionsTextOnly {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicSystemInstructionsTextOnly", Culture);
            }
        }
        
        public static string AiProvider_AnthropicTransportFailed {
            get {
                return ResourceManager.GetString("AiProvider_AnthropicTransportFailed", Culture);
            }
        }
        
        public static string AiProvider_AzureEmbeddingTransportFailed {
            get {
                return ResourceManager.GetString("AiProvider_AzureEmbeddingTransportFailed", Culture);
            }
        }
        
        public static string AiProvider_AzureInvalidEmbeddings {
            get {
                return ResourceManager.GetString("AiProvider_AzureInvalidEmbeddings", Culture);
            }
        }
        
        public static string AiProvider_AzureInvalidOrOversizedResult {
            get {
                return ResourceManager.GetString("AiProvider_AzureInvalidOrOversizedResult", Culture);
            }
        }
        
        public static string AiProvider_AzureProbeFailed {
            get {
                return ResourceManager.GetString("AiProvider_AzureProbeFailed", Culture);
            }
        }
        
        public static string AiProvider_AzureProbeSucceeded {
            get {
                return ResourceManager.GetString("AiProvider_AzureProbeSucceeded", Culture);
            }
        }
        
        public static string AiProvider_AzureProfileInvalid {
            get {
                return ResourceManager.GetString("AiProvider_AzureProfileInvalid", Culture);
            }
        }
        
        public static string AiProvider_AzureTransportFailed {
            get {
                return ResourceManager.GetString("AiProvider_AzureTransportFailed", Culture);
            }
        }
        
        public static string AiProvider_CompatibleApiModeInvalid {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleApiModeInvalid", Culture);
            }
        }
        
        public static string AiProvider_CompatibleAttachmentsUserMessagesOnly {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleAttachmentsUserMessagesOnly", Culture);
            }
        }
        
        public static string AiProvider_CompatibleBaseUrlInvalid {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleBaseUrlInvalid", Culture);
            }
        }
        
        public static string AiProvider_CompatibleChatContentTypeUnsupported {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleChatContentTypeUnsupported", Culture);
            }
        }
        
        public static string AiProvider_CompatibleEmbeddingProbeSucceeded {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleEmbeddingProbeSucceeded", Culture);
            }
        }
        
        public static string AiProvider_CompatibleEndpointLeavesAuthority {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleEndpointLeavesAuthority", Culture);
            }
        }
        
        public static string AiProvider_CompatibleMessageRoleInvalid {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleMessageRoleInvalid", Culture);
            }
        }
        
        public static string AiProvider_CompatibleModelEndpointProbeSucceeded {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleModelEndpointProbeSucceeded", Culture);
            }
        }
        
        public static string AiProvider_CompatibleModelQueryInvalidResponse {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleModelQueryInvalidResponse", Culture);
            }
        }
        
        public static string AiProvider_CompatibleMultimodalUserMessagesOnly {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleMultimodalUserMessagesOnly", Culture);
            }
        }
        
        public static string AiProvider_CompatibleProbeFailed {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleProbeFailed", Culture);
            }
        }
        
        public static string AiProvider_CompatibleProbeInvalidResponse {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleProbeInvalidResponse", Culture);
            }
        }
        
        public static string AiProvider_CompatibleProbeSucceeded {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleProbeSucceeded", Culture);
            }
        }
        
        public static string AiProvider_CompatibleProviderFileReferenceMissing {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleProviderFileReferenceMissing", Culture);
            }
        }
        
        public static string AiProvider_CompatibleResponsesContentTypeUnsupported {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleResponsesContentTypeUnsupported", Culture);
            }
        }
        
        public static string AiProvider_CompatibleResponsesParametersUnsupported {
            get {
                return ResourceManager.GetString("AiProvider_CompatibleResponsesParametersUnsupported", Culture);
            }
        }
        
        public static string AiProvider_DemoAiBudgetExceeded {
            get {
                return ResourceManager.GetString("AiProvider_DemoAiBudgetExceeded", Culture);
            }
        }
        
        public static string AiProvider_DemoAiOperationNotAllowed {
            get {
                return ResourceManager.GetString("AiProvider_DemoAiOperationNotAllowed", Culture);
            }
        }
        
        public static string AiProvider_DemoAiUnavailable {
            get {
                return ResourceManager.GetString("AiProvider_DemoAiUnavailable", Culture);
            }
        }
        
        public static string AiProvider_EmbeddingInputsEmpty {
            get {
                return ResourceManager.GetString("AiProvider_EmbeddingInputsEmpty", Culture);
            }
        }
        
        public static string AiProvider_GeminiContentTypeUnsupported {
            get {
                return ResourceManager.GetString("AiProvider_GeminiContentTypeUnsupported", Culture);
            }
        }
        
        public static string AiProvider_GeminiEmbeddingTransportFailed {
            get {
                return ResourceManager.GetString("AiProvider_GeminiEmbeddingTransportFailed", Culture);
            }
        }
        
        public static string AiProvider_GeminiEndpointInvalid {
            get {
                return ResourceManager.GetString("AiProvider_GeminiEndpointInvalid", Culture);
            }
        }
        
        public static string AiProvider_GeminiInvalidOrOversizedEmbeddingResult {
            get {
                return ResourceManager.GetString("AiProvider_GeminiInvalidOrOversizedEmbeddingResult", Culture);
            }
        }
        
        public static string AiProvider_GeminiInvalidOrOversizedResult {
            get {
                return ResourceManager.GetString("AiProvider_GeminiInvalidOrOversizedResult", Culture);
            }
        }
        
        public static string AiProvider_GeminiMessageEmpty {
            get {
                return ResourceManager.GetString("AiProvider_GeminiMessageEmpty", Culture);
            }
        }
        
        public static string AiProvider_GeminiMessageRequired {
            get {
                return ResourceManager.GetString("AiProvider_GeminiMessageRequired", Culture);
            }
        }
        
        public static string AiProvider_GeminiMessageRoleInvalid {
            get {
                return ResourceManager.GetString("AiProvider_GeminiMessageRoleInvalid", Culture);
            }
        }
        
        public static string AiProvider_GeminiModelIdInvalid {
            get {
                return ResourceManager.GetString("AiProvider_GeminiModelIdInvalid", Culture);
            }
        }
        
        public static string AiProvider_GeminiProbeFailed {
            get {
                return ResourceManager.GetString("AiProvider_GeminiProbeFailed", Culture);
            }
        }
        
        public static string AiProvider_GeminiProbeSucceeded {
            get {
                return ResourceManager.GetString("AiProvider_GeminiProbeSucceeded", Culture);
            }
        }
        
        public static string AiProvider_GeminiProfileInvalid {
            get {
                return ResourceManager.GetString("AiProvider_GeminiProfileInvalid", Culture);
            }
        }
        
        public static string AiProvider_GeminiProviderFileReferenceInvalid {
            get {
                return ResourceManager.GetString("AiProvider_GeminiProviderFileReferenceInvalid", Culture);
            }
        }
        
        public static string AiProvider_GeminiReasoningLevelInvalid {
            get {
                return ResourceManager.GetString("AiProvider_GeminiReasoningLevelInvalid", Culture);
            }
        }
        
        public static string AiProvider_GeminiResponseFormatInvalid {
            get {
                return ResourceManager.GetString("AiProvider_GeminiResponseFormatInvalid", Culture);
            }
        }
        
        public static string AiProvider_GeminiSystemInstructionsTextOnly {
            get {
                return ResourceManager.GetString("AiProvider_GeminiSystemInstructionsTextOnly", Culture);
            }
        }
        
        public static string AiProvider_GeminiTransportFailed {
            get {
                return ResourceManager.GetString("AiProvider_GeminiTransportFailed", Culture);
            }
        }
        
        public static string AiProvider_InvalidResponseFormat {
            get {
                return ResourceManager.GetString("AiProvider_InvalidResponseFormat", Culture);
            }
        }
        
        public static string AiProvider_JsonSchemaInvalid {
            get {
                return ResourceManager.GetString("AiProvider_JsonSchemaInvalid", Culture);
            }
        }
        
        public static string AiProvider_OpenAiEndpointInvalid {
            get {
                return ResourceManager.GetString("AiProvider_OpenAiEndpointInvalid", Culture);
            }
        }
        
        public static string AiProvider_OpenAiProfileInvalid {
            get {
                return ResourceManager.GetString("AiProvider_OpenAiProfileInvalid", Culture);
            }
        }
        
        public static string AiProvider_ProviderAuthenticationRejected {
            get {
                return ResourceManager.GetString("AiProvider_ProviderAuthenticationRejected", Culture);
            }
        }
        
        public static string AiProvider_ProviderCallModelMissing {
            get {
                return ResourceManager.GetString("AiProvider_ProviderCallModelMissing", Culture);
            }
        }
        
        public static string AiProvider_ProviderCallTransportFailed {
            get {
                return ResourceManager.GetString("AiProvider_ProviderCallTransportFailed", Culture);
            }
        }
        
        public static string AiProvider_ProviderCouldNotCreateResponse {
            get {
                return ResourceManager.GetString("AiProvider_ProviderCouldNotCreateResponse", Culture);
            }
        }
        
        public static string AiProvider_ProviderEmbeddingModelMissing {
            get {
                return ResourceManager.GetString("AiProvider_ProviderEmbeddingModelMissing", Culture);
            }
        }
        
        public static string AiProvider_ProviderEmbeddingTransportFailed {
            get {
                return ResourceManager.GetString("AiProvider_ProviderEmbeddingTransportFailed", Culture);
            }
        }
        
        public static string AiProvider_ProviderInvalidOrOversizedEmbeddingResult {
            get {
                return ResourceManager.GetString("AiProvider_ProviderInvalidOrOversizedEmbeddingResult", Culture);
            }
        }
        
        public static string AiProvider_ProviderInvalidOrOversizedResult {
            get {
                return ResourceManager.GetString("AiProvider_ProviderInvalidOrOversizedResult", Culture);
            }
        }
        
        public static string AiProvider_ProviderLimitReached {
            get {
                return ResourceManager.GetString("AiProvider_ProviderLimitReached", Culture);
            }
        }
        
        public static string AiProvider_ProviderRejectedInvalidRequest {
            get {
                return ResourceManager.GetString("AiProvider_ProviderRejectedInvalidRequest", Culture);
            }
        }
        
        public static string AiProvider_ProviderRejectedWithHttpStatus {
            get {
                return ResourceManager.GetString("AiProvider_ProviderRejectedWithHttpStatus", Culture);
            }
        }
        
        public static string AiProvider_ProviderTemporarilyUnavailable {
            get {
                return ResourceManager.GetString("AiProvider_ProviderTemporarilyUnavailable", Culture);
            }
        }
        
        public static string AiProvider_StructuredOutputJsonSchemaMissing {
            get {
                return ResourceManager.GetString("AiProvider_StructuredOutputJsonSchemaMissing", Culture);
            }
        }
        
        public static string AiProvider_ToolMessagesNotAllowed {
            get {
                return ResourceManager.GetString("AiProvider_ToolMessagesNotAllowed", Culture);
            }
        }
        
        public static string AiQuestionPack_AskInChat {
            get {
                return ResourceManager.GetString("AiQuestionPack_AskInChat", Culture);
            }
        }
        
        public static string AiQuestionPack_BrowserLocal {
            get {
                return ResourceManager.GetString("AiQuestionPack_BrowserLocal", Culture);
            }
        }
        
        public static string AiQuestionPack_Close {
            get {
                return ResourceManager.GetString("AiQuestionPack_Close", Culture);
            }
        }
        
        public static string AiQuestionPack_Complete {
            get {
                return ResourceManager.GetString("AiQuestionPack_Complete", Culture);
            }
        }
        
        public static string AiQuestionPack_CurrentSnapshot {
            get {
                return ResourceManager.GetString("AiQuestionPack_CurrentSnapshot", Culture);
            }
        }
    }
}
