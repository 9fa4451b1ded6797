namespace SybeNix.WebMvcApplication.Localization {
    using System;
    
    public partial class WorkflowText {
        
        /// <summary>
        ///   Looks up a localized string similar to No reviewed question matches the current filter..
        /// </summary>
        public static string AiQuestionPack_Empty {
            get {
                return ResourceManager.GetString("AiQuestionPack_Empty", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adjust the search, category, or favorite filter..
        /// </summary>
        public static string AiQuestionPack_EmptyExplanation {
            get {
                return ResourceManager.GetString("AiQuestionPack_EmptyExplanation", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Favorite.
        /// </summary>
        public static string AiQuestionPack_Favorite {
            get {
                return ResourceManager.GetString("AiQuestionPack_Favorite", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conditional.
        /// </summary>
        public static string AiQuestionPack_Limited {
            get {
                return ResourceManager.GetString("AiQuestionPack_Limited", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Matches.
        /// </summary>
        public static string AiQuestionPack_MatchCount {
            get {
                return ResourceManager.GetString("AiQuestionPack_MatchCount", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} matches.
        /// </summary>
        public static string AiQuestionPack_MatchCountFormat {
            get {
                return ResourceManager.GetString("AiQuestionPack_MatchCountFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum rows.
        /// </summary>
        public static string AiQuestionPack_MaximumRows {
            get {
                return ResourceManager.GetString("AiQuestionPack_MaximumRows", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} rows.
        /// </summary>
        public static string AiQuestionPack_MaximumRowsFormat {
            get {
                return ResourceManager.GetString("AiQuestionPack_MaximumRowsFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run the preview first, then run the question through the project AI Chat composer.
        ///
        ///MCP only lists this recipe and returns the versioned instruction..
        /// </summary>
        public static string AiQuestionPack_McpRunInstruction {
            get {
                return ResourceManager.GetString("AiQuestionPack_McpRunInstruction", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No AI cost.
        /// </summary>
        public static string AiQuestionPack_NoAiCost {
            get {
                return ResourceManager.GetString("AiQuestionPack_NoAiCost", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reviewed question pack could not be loaded..
        /// </summary>
        public static string AiQuestionPack_PackUnavailable {
            get {
                return ResourceManager.GetString("AiQuestionPack_PackUnavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview.
        /// </summary>
        public static string AiQuestionPack_Preview {
            get {
                return ResourceManager.GetString("AiQuestionPack_Preview", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A conditional question needs an inspected context first. The preview cannot choose or load project rows on your behalf..
        /// </summary>
        public static string AiQuestionPack_PreviewLimited {
            get {
                return ResourceManager.GetString("AiQuestionPack_PreviewLimited", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview result.
        /// </summary>
        public static string AiQuestionPack_PreviewTitle {
            get {
                return ResourceManager.GetString("AiQuestionPack_PreviewTitle", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provider calls.
        /// </summary>
        public static string AiQuestionPack_ProviderCalls {
            get {
                return ResourceManager.GetString("AiQuestionPack_ProviderCalls", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} provider calls.
        /// </summary>
        public static string AiQuestionPack_ProviderCallsFormat {
            get {
                return ResourceManager.GetString("AiQuestionPack_ProviderCallsFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read only.
        /// </summary>
        public static string AiQuestionPack_ReadOnly {
            get {
                return ResourceManager.GetString("AiQuestionPack_ReadOnly", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result.
        /// </summary>
        public static string AiQuestionPack_ResultTitle {
            get {
                return ResourceManager.GetString("AiQuestionPack_ResultTitle", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run preview.
        /// </summary>
        public static string AiQuestionPack_Run {
            get {
                return ResourceManager.GetString("AiQuestionPack_Run", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run the preview again.
        /// </summary>
        public static string AiQuestionPack_RunAgain {
            get {
                return ResourceManager.GetString("AiQuestionPack_RunAgain", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The preview could not be completed..
        /// </summary>
        public static string AiQuestionPack_RunFailed {
            get {
                return ResourceManager.GetString("AiQuestionPack_RunFailed", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backend is running the fixed plan..
        /// </summary>
        public static string AiQuestionPack_Running {
            get {
                return ResourceManager.GetString("AiQuestionPack_Running", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Every reviewed question ships with fixed, read-only steps to run without AI.  Browse the catalog independently: unfinished question plans, Git checkpoints, AI Chat sessions, temporary runs, and attachments never affect this view..
        /// </summary>
        public static string AiQuestionPack_SectionDescription {
            get {
                return ResourceManager.GetString("AiQuestionPack_SectionDescription", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deterministic question library.
        /// </summary>
        public static string AiQuestionPack_SectionEyebrow {
            get {
                return ResourceManager.GetString("AiQuestionPack_SectionEyebrow", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Common testing questions.
        /// </summary>
        public static string AiQuestionPack_SectionTitle {
            get {
                return ResourceManager.GetString("AiQuestionPack_SectionTitle", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} sections.
        /// </summary>
        public static string AiQuestionPack_SectionsFormat {
            get {
                return ResourceManager.GetString("AiQuestionPack_SectionsFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deterministic Project Explorer snapshot.
        /// </summary>
        public static string AiQuestionPack_SnapshotHint {
            get {
                return ResourceManager.GetString("AiQuestionPack_SnapshotHint", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source facts.
        /// </summary>
        public static string AiQuestionPack_SourceCount {
            get {
                return ResourceManager.GetString("AiQuestionPack_SourceCount", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} source facts.
        /// </summary>
        public static string AiQuestionPack_SourceCountFormat {
            get {
                return ResourceManager.GetString("AiQuestionPack_SourceCountFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backend could not finish this fixed step..
        /// </summary>
        public static string AiQuestionPack_StepFailed {
            get {
                return ResourceManager.GetString("AiQuestionPack_StepFailed", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unavailable.
        /// </summary>
        public static string AiQuestionPack_Unavailable {
            get {
                return ResourceManager.GetString("AiQuestionPack_Unavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from favorites.
        /// </summary>
        public static string AiQuestionPack_Unfavorite {
            get {
                return ResourceManager.GetString("AiQuestionPack_Unfavorite", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current AI execution is not available for this user..
        /// </summary>
        public static string AiWeb_AiUnavailableForUser {
            get {
                return ResourceManager.GetString("AiWeb_AiUnavailableForUser", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The authenticated user context is unavailable..
        /// </summary>
        public static string AiWeb_AuthenticatedContextUnavailable {
            get {
                return ResourceManager.GetString("AiWeb_AuthenticatedContextUnavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The execution was cancelled..
        /// </summary>
        public static string AiWeb_ExecutionCancelled {
            get {
                return ResourceManager.GetString("AiWeb_ExecutionCancelled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The completed execution does not contain a placed and verified continuation result..
        /// </summary>
        public static string AiWeb_ExecutionHasNoResult {
            get {
                return ResourceManager.GetString("AiWeb_ExecutionHasNoResult", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The execution was interrupted..
        /// </summary>
        public static string AiWeb_ExecutionInterrupted {
            get {
                return ResourceManager.GetString("AiWeb_ExecutionInterrupted", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be an absolute HTTP or HTTPS URL with a host..
        /// </summary>
        public static string AiWeb_FieldInvalidUrl {
            get {
                return ResourceManager.GetString("AiWeb_FieldInvalidUrl", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must not exceed {1} {2}..
        /// </summary>
        public static string AiWeb_FieldMaximumLength {
            get {
                return ResourceManager.GetString("AiWeb_FieldMaximumLength", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be between {1} and {2}..
        /// </summary>
        public static string AiWeb_FieldRange {
            get {
                return ResourceManager.GetString("AiWeb_FieldRange", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} is required..
        /// </summary>
        public static string AiWeb_FieldRequired {
            get {
                return ResourceManager.GetString("AiWeb_FieldRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The request exceeds the configured governance limits..
        /// </summary>
        public static string AiWeb_GovernanceLimitRejected {
            get {
                return ResourceManager.GetString("AiWeb_GovernanceLimitRejected", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The required attachment reference, kind, or file name is missing or invalid..
        /// </summary>
        public static string AiWeb_InvalidAttachmentMetadata {
            get {
                return ResourceManager.GetString("AiWeb_InvalidAttachmentMetadata", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid request JSON..
        /// </summary>
        public static string AiWeb_InvalidRequestJson {
            get {
                return ResourceManager.GetString("AiWeb_InvalidRequestJson", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The normalized login name is required..
        /// </summary>
        public static string AiWeb_LoginNameRequired {
            get {
                return ResourceManager.GetString("AiWeb_LoginNameRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The AI Chat title cannot be empty..
        /// </summary>
        public static string AiWeb_MissingChatTitle {
            get {
                return ResourceManager.GetString("AiWeb_MissingChatTitle", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pin status is required..
        /// </summary>
        public static string AiWeb_MissingPinStatus {
            get {
                return ResourceManager.GetString("AiWeb_MissingPinStatus", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project-bound chat execution belongs to a different project context..
        /// </summary>
        public static string AiWeb_ProjectChatExecutionWrongContext {
            get {
                return ResourceManager.GetString("AiWeb_ProjectChatExecutionWrongContext", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A project-bound chat request is already running in this project context..
        /// </summary>
        public static string AiWeb_ProjectChatRequestRunning {
            get {
                return ResourceManager.GetString("AiWeb_ProjectChatRequestRunning", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The execution does not belong to the supplied project session..
        /// </summary>
        public static string AiWeb_ProjectChatWrongSession {
            get {
                return ResourceManager.GetString("AiWeb_ProjectChatWrongSession", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The requested project context is not available for this user..
        /// </summary>
        public static string AiWeb_ProjectContextMismatch {
            get {
                return ResourceManager.GetString("AiWeb_ProjectContextMismatch", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project-bound AI context is unavailable..
        /// </summary>
        public static string AiWeb_ProjectContextUnavailable {
            get {
                return ResourceManager.GetString("AiWeb_ProjectContextUnavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The requirement review is unavailable..
        /// </summary>
        public static string AiWeb_RequirementReviewUnavailable {
            get {
                return ResourceManager.GetString("AiWeb_RequirementReviewUnavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The requirement review does not belong to the supplied project..
        /// </summary>
        public static string AiWeb_RequirementReviewWrongProject {
            get {
                return ResourceManager.GetString("AiWeb_RequirementReviewWrongProject", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semantic planning was cancelled..
        /// </summary>
        public static string AiWeb_SemanticPlanningCancelled {
            get {
                return ResourceManager.GetString("AiWeb_SemanticPlanningCancelled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The planning stream ended before a final result was received..
        /// </summary>
        public static string AiWeb_SemanticPlanningIncomplete {
            get {
                return ResourceManager.GetString("AiWeb_SemanticPlanningIncomplete", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semantic planning ended without a definitive result or cancellation acknowledgement. Repeat a read-only preview before changing data..
        /// </summary>
        public static string AiWeb_SemanticPlanningOutcomeUnknown {
            get {
                return ResourceManager.GetString("AiWeb_SemanticPlanningOutcomeUnknown", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semantic planning timed out..
        /// </summary>
        public static string AiWeb_SemanticPlanningTimedOut {
            get {
                return ResourceManager.GetString("AiWeb_SemanticPlanningTimedOut", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test-case review is unavailable..
        /// </summary>
        public static string AiWeb_TestCaseReviewUnavailable {
            get {
                return ResourceManager.GetString("AiWeb_TestCaseReviewUnavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test-case review does not belong to the supplied project..
        /// </summary>
        public static string AiWeb_TestCaseReviewWrongProject {
            get {
                return ResourceManager.GetString("AiWeb_TestCaseReviewWrongProject", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test-design review is unavailable..
        /// </summary>
        public static string AiWeb_TestDesignUnavailable {
            get {
                return ResourceManager.GetString("AiWeb_TestDesignUnavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test-design review does not belong to the supplied project..
        /// </summary>
        public static string AiWeb_TestDesignWrongProject {
            get {
                return ResourceManager.GetString("AiWeb_TestDesignWrongProject", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test-generation preview is unavailable..
        /// </summary>
        public static string AiWeb_TestGenerationUnavailable {
            get {
                return ResourceManager.GetString("AiWeb_TestGenerationUnavailable", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test-generation preview does not belong to the supplied project..
        /// </summary>
        public static string AiWeb_TestGenerationWrongProject {
            get {
                return ResourceManager.GetString("AiWeb_TestGenerationWrongProject", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reproduce, capture evidence, and create a defect task with traceable follow-up steps..
        /// </summary>
        public static string DefectWorkflow_Description {
            get {
                return ResourceManager.GetString("DefectWorkflow_Description", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report a defect.
        /// </summary>
        public static string DefectWorkflow_Title {
            get {
                return ResourceManager.GetString("DefectWorkflow_Title", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active key.
        /// </summary>
        public static string McpCapabilityExplorer_ActiveKey {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ActiveKey", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage user keys, project MCP settings, and explicit pinned CRUD permissions..
        /// </summary>
        public static string McpCapabilityExplorer_AdminIntro {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_AdminIntro", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        public static string McpCapabilityExplorer_All {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_All", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        public static string McpCapabilityExplorer_ApplySelection {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ApplySelection", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Available.
        /// </summary>
        public static string McpCapabilityExplorer_Available {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Available", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back to Project MCP Capabilities.
        /// </summary>
        public static string McpCapabilityExplorer_Back {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Back", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blocked.
        /// </summary>
        public static string McpCapabilityExplorer_Blocked {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Blocked", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Voyager / Participate / Project MCP Capabilities.
        /// </summary>
        public static string McpCapabilityExplorer_Breadcrumb {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Breadcrumb", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Capability IDs.
        /// </summary>
        public static string McpCapabilityExplorer_CapabilityIds {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_CapabilityIds", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read-only catalog selection.
        /// </summary>
        public static string McpCapabilityExplorer_CatalogSelection {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_CatalogSelection", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conditional.
        /// </summary>
        public static string McpCapabilityExplorer_Conditional {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Conditional", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inspect read-only operation contracts and stable capability IDs.  Access status is evaluated server-side from user keys, administrator context, and project settings..
        /// </summary>
        public static string McpCapabilityExplorer_DashboardDescription {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_DashboardDescription", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disabled.
        /// </summary>
        public static string McpCapabilityExplorer_Disabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Disabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Domain.
        /// </summary>
        public static string McpCapabilityExplorer_DomainFilter {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_DomainFilter", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to domains.
        /// </summary>
        public static string McpCapabilityExplorer_Domains {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Domains", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string McpCapabilityExplorer_Enabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Enabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expired key.
        /// </summary>
        public static string McpCapabilityExplorer_ExpiredKey {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ExpiredKey", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Global MCP.
        /// </summary>
        public static string McpCapabilityExplorer_GlobalMcp {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_GlobalMcp", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Granted.
        /// </summary>
        public static string McpCapabilityExplorer_Granted {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Granted", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inactive key.
        /// </summary>
        public static string McpCapabilityExplorer_InactiveKey {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_InactiveKey", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to API key #{0} ({1}).
        /// </summary>
        public static string McpCapabilityExplorer_KeyOption {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_KeyOption", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prefix.
        /// </summary>
        public static string McpCapabilityExplorer_KeyPrefix {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_KeyPrefix", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key for access evaluation.
        /// </summary>
        public static string McpCapabilityExplorer_KeySelection {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_KeySelection", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCP Trust Center.
        /// </summary>
        public static string McpCapabilityExplorer_Kicker {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Kicker", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage keys.
        /// </summary>
        public static string McpCapabilityExplorer_ManageKeys {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ManageKeys", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is the neutral global contract catalog. Protocol RPC methods and MCP tools/list are intentionally excluded..
        /// </summary>
        public static string McpCapabilityExplorer_NeutralCatalog {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_NeutralCatalog", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start every write with no action until the transport is evaluated, then add the exact capability ID for one named action.  Creating, updating, and deleting scenario plans remain separate because each type has a different exact ID..
        /// </summary>
        public static string McpCapabilityExplorer_NextStep {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_NextStep", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No user keys exist for this account..
        /// </summary>
        public static string McpCapabilityExplorer_NoKeys {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_NoKeys", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No capabilities match the current filters..
        /// </summary>
        public static string McpCapabilityExplorer_NoMatches {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_NoMatches", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not granted.
        /// </summary>
        public static string McpCapabilityExplorer_NotGranted {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_NotGranted", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Capability Explorer.
        /// </summary>
        public static string McpCapabilityExplorer_OpenExplorer {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_OpenExplorer", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project access.
        /// </summary>
        public static string McpCapabilityExplorer_ProjectAccess {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ProjectAccess", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a project to add project parameters and transport settings.  Active user keys and global private settings are always shown..
        /// </summary>
        public static string McpCapabilityExplorer_ProjectIntro {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ProjectIntro", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project MCP.
        /// </summary>
        public static string McpCapabilityExplorer_ProjectMcp {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ProjectMcp", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to protocol RPC methods are listed for review and are not callable as tools.
        /// </summary>
        public static string McpCapabilityExplorer_ProtocolMetadata {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ProtocolMetadata", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protocol methods are shown for transparency. tools/list exposes only callable operation definitions..
        /// </summary>
        public static string McpCapabilityExplorer_ProtocolMetadataHint {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ProtocolMetadataHint", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read only.
        /// </summary>
        public static string McpCapabilityExplorer_ReadOnly {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ReadOnly", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Why.
        /// </summary>
        public static string McpCapabilityExplorer_Reason {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select one of your active user keys to evaluate its effective grants on this page..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_AdministratorContextRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_AdministratorContextRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a project-scoped key, or enable Project access for this global key..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_GlobalKeyProjectAccessDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_GlobalKeyProjectAccessDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable the global MCP setting in private configuration..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_GlobalMcpDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_GlobalMcpDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use an active, unexpired key for the selected account..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_KeyInactive {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_KeyInactive", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose an active user key to see whether a grant can resolve..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_NoKeySelected {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_NoKeySelected", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose the target project for project keys, or select a project-scoped key..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_ProjectContextRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_ProjectContextRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable either global MCP transport or project MCP for the selected explicit target project..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_ProjectMcpDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_ProjectMcpDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set the advertised EFFECTIVE_PROJECT_ID in private configuration or provide agent.project_id..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_TargetProjectRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_TargetProjectRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use a project-scoped key for the explicit target project..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_PersonalProjectKeyRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_PersonalProjectKeyRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use a project key whose personal entitlement includes this project and permission..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_PersonalProjectKeyRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_PersonalProjectKeyRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The API key personal entitlement for the selected target project does not include this project permission..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_ProjectPermissionRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_ProjectPermissionRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use a project key with this project permission for the selected target project..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_ProjectPermissionRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_ProjectPermissionRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable the required feature in private Project Management integration settings..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_ProjectFeatureDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_ProjectFeatureDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable this Project MCP feature in Project Management integration settings..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_ProjectFeatureDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_ProjectFeatureDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grant the exact scenario-plan write capability for this model/action..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_WriteCapabilityMissing {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_WriteCapabilityMissing", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable configured writes in Project Management integration settings..
        /// </summary>
        public static string McpCapabilityExplorer_Reason_WritesDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Reason_WritesDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next step.
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign in with administrator context to evaluate another account..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_AdministratorContextRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_AdministratorContextRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch to a project-scoped key or enable Project access on this global key..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_GlobalKeyProjectAccessDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_GlobalKeyProjectAccessDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Global MCP in the application's private configuration source..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_GlobalMcpDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_GlobalMcpDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Return to API keys and reactivate or create an eligible active key..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_KeyInactive {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_KeyInactive", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select an API key, then return to this same page..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_NoKeySelected {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_NoKeySelected", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a project here, or open a project-scoped key from API Access Control..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_ProjectContextRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_ProjectContextRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Project MCP in the selected project's private Project Management integration settings..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_ProjectMcpDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_ProjectMcpDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configure EFFECTIVE_PROJECT_ID as private administrator configuration, or send an explicit agent.project_id selector on each project operation..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_TargetProjectRequired {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_TargetProjectRequired", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose another capability or grant the exact catalog capability ID.  Read capabilities do not authorize scenario-plan writes..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_WriteCapabilityMissing {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_WriteCapabilityMissing", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Project Write Operations in the private Project Management integration settings. Private source configuration cannot be changed from this Web Client page..
        /// </summary>
        public static string McpCapabilityExplorer_Recommendation_WritesDisabled {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Recommendation_WritesDisabled", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requires administrator.
        /// </summary>
        public static string McpCapabilityExplorer_RequiresAdmin {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_RequiresAdmin", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requires project key.
        /// </summary>
        public static string McpCapabilityExplorer_RequiresProject {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_RequiresProject", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Revoked key.
        /// </summary>
        public static string McpCapabilityExplorer_RevokedKey {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_RevokedKey", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        public static string McpCapabilityExplorer_SearchLabel {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_SearchLabel", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search name, description, or tool.
        /// </summary>
        public static string McpCapabilityExplorer_SearchPlaceholder {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_SearchPlaceholder", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Effective configuration is evaluated read-only on this page. Global MCP, Project MCP, project selection, selected-key scopes, project access, permissions, grants, and required features are resolved together.  Private source configuration and SQL are not changed by this page..
        /// </summary>
        public static string McpCapabilityExplorer_SettingsSnapshot {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_SettingsSnapshot", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing {0} of {1}.
        /// </summary>
        public static string McpCapabilityExplorer_ShowingCount {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_ShowingCount", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string McpCapabilityExplorer_StatusFilter {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_StatusFilter", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCP Capability Explorer.
        /// </summary>
        public static string McpCapabilityExplorer_Title {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Title", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total.
        /// </summary>
        public static string McpCapabilityExplorer_Total {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Total", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string McpCapabilityExplorer_TypeFilter {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_TypeFilter", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Why.
        /// </summary>
        public static string McpCapabilityExplorer_Why {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Why", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to create, update, or delete scenario-plan writes.
        /// </summary>
        public static string McpCapabilityExplorer_Write {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_Write", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Write Actions.
        /// </summary>
        public static string McpCapabilityExplorer_WriteActions {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_WriteActions", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Write Capabilities.
        /// </summary>
        public static string McpCapabilityExplorer_WriteCapabilities {
            get {
                return ResourceManager.GetString("McpCapabilityExplorer_WriteCapabilities", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}) verified locally.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_AuthorizedMatches {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_AuthorizedMatches", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} pattern clusters among the {1} rows used.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CalculationClustersFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CalculationClustersFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} exact values for {1} matching rows.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CalculationExactFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CalculationExactFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} deterministic groups.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CalculationGroupsFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CalculationGroupsFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Risk award: {0} points from {1} rows.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CalculationRiskFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CalculationRiskFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} rows used.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CalculationRowsFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CalculationRowsFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} requirements found among {1} rows.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CalculationSearchFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CalculationSearchFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latest {0}: {1}; change: {2}; comparison: {3}.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CalculationTrendFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CalculationTrendFormat", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculations.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_Calculations {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_Calculations", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deterministic proof.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_Capability {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_Capability", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Claim classes.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_ClaimClasses {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimClasses", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_ClaimDescription {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimDescription", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Counts or percentages computed from the complete accepted bounded result.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_ClaimDescription_DerivedMetric {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimDescription_DerivedMetric", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_ClaimDescription_Fact {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimDescription_Fact", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_ClaimDescription_ModelInterpretation {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimDescription_ModelInterpretation", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_ClaimLabel {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimLabel", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Derived.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_ClaimLabel_DerivedMetric {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimLabel_DerivedMetric", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_ClaimLabel_Fact {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_ClaimLabel_Fact", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_Complete {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_Complete", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Completeness.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CompletenessLabel {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CompletenessLabel", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access and limits.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_Constraints {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_Constraints", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export:.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CsvMetadataPrefix {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CsvMetadataPrefix", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current snapshot: {0}.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_CurrentSnapshot {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_CurrentSnapshot", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Derived metrics.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_DerivedMetricCount {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_DerivedMetricCount", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deterministic read-only evidence.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_DeterministicBadge {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_DeterministicBadge", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rows displayed.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_DisplayedRows {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_DisplayedRows", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Evaluated.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_EvaluatedAt {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_EvaluatedAt", Culture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Evaluated at: {0}.
        /// </summary>
        public static string ProjectAiChatAnswerPassport_EvaluatedFormat {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_EvaluatedFormat", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_FactCount {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_FactCount", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_Legacy {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_Legacy", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_Limitation {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation", Culture);
            }
        }
        
        public static string ProjectAiChatAnswerPassport_Limitation_DataQualityLimited {
            get {
                return ResourceManager.GetString("ProjectAiChatAnswerPassport_Limitation_DataQualityLimited", Culture);
            }
        }
    }
}
