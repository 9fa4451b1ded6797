namespace SybeNix.WebMvcApplication.Localization {
    public partial class WorkflowText {
        
        public static string ProjectAiChat_DeleteTestCaseDependency {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestCaseDependency", Culture);
            }
        }
        
        public static string ProjectAiChat_DeleteTestContainer {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestContainer", Culture);
            }
        }
        
        public static string ProjectAiChat_DeleteTestPlan {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestPlan", Culture);
            }
        }
        
        public static string ProjectAiChat_DeleteTestResultAttachment {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestResultAttachment", Culture);
            }
        }
        
        public static string ProjectAiChat_DeleteTestRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestRun", Culture);
            }
        }
        
        public static string ProjectAiChat_DeleteTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_DeleteTestUnit", Culture);
            }
        }
        
        public static string ProjectAiChat_DemoProjectUnavailable {
            get {
                return ResourceManager.GetString("ProjectAiChat_DemoProjectUnavailable", Culture);
            }
        }
        
        public static string ProjectAiChat_DependencyDestination {
            get {
                return ResourceManager.GetString("ProjectAiChat_DependencyDestination", Culture);
            }
        }
        
        public static string ProjectAiChat_DependencyOrderPosition {
            get {
                return ResourceManager.GetString("ProjectAiChat_DependencyOrderPosition", Culture);
            }
        }
        
        public static string ProjectAiChat_Details {
            get {
                return ResourceManager.GetString("ProjectAiChat_Details", Culture);
            }
        }
        
        public static string ProjectAiChat_DetectedFacts {
            get {
                return ResourceManager.GetString("ProjectAiChat_DetectedFacts", Culture);
            }
        }
        
        public static string ProjectAiChat_DirectionDown {
            get {
                return ResourceManager.GetString("ProjectAiChat_DirectionDown", Culture);
            }
        }
        
        public static string ProjectAiChat_DirectionFirst {
            get {
                return ResourceManager.GetString("ProjectAiChat_DirectionFirst", Culture);
            }
        }
        
        public static string ProjectAiChat_DirectionLast {
            get {
                return ResourceManager.GetString("ProjectAiChat_DirectionLast", Culture);
            }
        }
        
        public static string ProjectAiChat_DirectionUp {
            get {
                return ResourceManager.GetString("ProjectAiChat_DirectionUp", Culture);
            }
        }
        
        public static string ProjectAiChat_DuplicateVariantConfiguration {
            get {
                return ResourceManager.GetString("ProjectAiChat_DuplicateVariantConfiguration", Culture);
            }
        }
        
        public static string ProjectAiChat_EditQuestion {
            get {
                return ResourceManager.GetString("ProjectAiChat_EditQuestion", Culture);
            }
        }
        
        public static string ProjectAiChat_EditedTurnOriginFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_EditedTurnOriginFormat", Culture);
            }
        }
        
        public static string ProjectAiChat_EditingQuestion {
            get {
                return ResourceManager.GetString("ProjectAiChat_EditingQuestion", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentAssignmentImpact {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentAssignmentImpact", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentDescription", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentDescriptionHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentDescriptionHint", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentDescriptionTooLong {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentDescriptionTooLong", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentName {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentName", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentNamePlaceholder {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentNamePlaceholder", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentNameTooLong {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentNameTooLong", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentPolicyImpact {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentPolicyImpact", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentPolicyTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentPolicyTitle", Culture);
            }
        }
        
        public static string ProjectAiChat_EnvironmentTemplateSource {
            get {
                return ResourceManager.GetString("ProjectAiChat_EnvironmentTemplateSource", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorContentBlocked {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorContentBlocked", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorDisabled {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorDisabled", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorExternalEgressDisabled {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorExternalEgressDisabled", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorProfileNotAllowed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorProfileNotAllowed", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorProviderUnavailable {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorProviderUnavailable", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorRateLimited {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorRateLimited", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorRateLimitedRetryable {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorRateLimitedRetryable", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorUnauthorized {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorUnauthorized", Culture);
            }
        }
        
        public static string ProjectAiChat_ErrorUnknown {
            get {
                return ResourceManager.GetString("ProjectAiChat_ErrorUnknown", Culture);
            }
        }
        
        public static string ProjectAiChat_EvidenceSnapshot {
            get {
                return ResourceManager.GetString("ProjectAiChat_EvidenceSnapshot", Culture);
            }
        }
        
        public static string ProjectAiChat_ExampleTestCaseTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExampleTestCaseTitle", Culture);
            }
        }
        
        public static string ProjectAiChat_Examples {
            get {
                return ResourceManager.GetString("ProjectAiChat_Examples", Culture);
            }
        }
        
        public static string ProjectAiChat_ExcelDownloadAriaFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExcelDownloadAriaFormat", Culture);
            }
        }
        
        public static string ProjectAiChat_ExcelDownloadTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExcelDownloadTitle", Culture);
            }
        }

        public static string ProjectAiChat_DisplayedExcel {
            get {
                return ResourceManager.GetString("ProjectAiChat_DisplayedExcel", Culture);
            }
        }

        public static string ProjectAiChat_CurrentExcel {
            get {
                return ResourceManager.GetString("ProjectAiChat_CurrentExcel", Culture);
            }
        }
        
        public static string ProjectAiChat_ExecutionNoAnswer {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExecutionNoAnswer", Culture);
            }
        }
        
        public static string ProjectAiChat_ExecutionNoResult {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExecutionNoResult", Culture);
            }
        }
        
        public static string ProjectAiChat_ExpectedResults {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExpectedResults", Culture);
            }
        }
        
        public static string ProjectAiChat_ExternalProjectUserReadOnly {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExternalProjectUserReadOnly", Culture);
            }
        }
        
        public static string ProjectAiChat_ExternalUserGroupReadOnly {
            get {
                return ResourceManager.GetString("ProjectAiChat_ExternalUserGroupReadOnly", Culture);
            }
        }
        
        public static string ProjectAiChat_Facts {
            get {
                return ResourceManager.GetString("ProjectAiChat_Facts", Culture);
            }
        }
        
        public static string ProjectAiChat_FactsAndSourcesFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_FactsAndSourcesFormat", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureEnvironment {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureEnvironment", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureEnvironments {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureEnvironments", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureExactIndicator {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureExactIndicator", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureFirstOccurrence {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureFirstOccurrence", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureHypothesisNotCause {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureHypothesisNotCause", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureInvestigation {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureInvestigation", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureInvestigationRoom {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureInvestigationRoom", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureInvestigations {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureInvestigations", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureLastOccurrence {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureLastOccurrence", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureMoreInvestigations {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureMoreInvestigations", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureMoreOccurrences {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureMoreOccurrences", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureNextCheck {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureNextCheck", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureNoEvidence {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureNoEvidence", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureOccurrence {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureOccurrence", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureOccurrences {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureOccurrences", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureOpenSource {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureOpenSource", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureRun", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureRuns {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureRuns", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureTestCase", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureTestCases {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureTestCases", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureTimeline {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureTimeline", Culture);
            }
        }
        
        public static string ProjectAiChat_FailureVerifiedFacts {
            get {
                return ResourceManager.GetString("ProjectAiChat_FailureVerifiedFacts", Culture);
            }
        }
        
        public static string ProjectAiChat_FinishTestRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_FinishTestRun", Culture);
            }
        }
        
        public static string ProjectAiChat_FreeProjectChat {
            get {
                return ResourceManager.GetString("ProjectAiChat_FreeProjectChat", Culture);
            }
        }
        
        public static string ProjectAiChat_GeneratingAnswer {
            get {
                return ResourceManager.GetString("ProjectAiChat_GeneratingAnswer", Culture);
            }
        }
        
        public static string ProjectAiChat_HideChatHistory {
            get {
                return ResourceManager.GetString("ProjectAiChat_HideChatHistory", Culture);
            }
        }
        
        public static string ProjectAiChat_HideEvidence {
            get {
                return ResourceManager.GetString("ProjectAiChat_HideEvidence", Culture);
            }
        }
        
        public static string ProjectAiChat_ImportRequirementsFromWord {
            get {
                return ResourceManager.GetString("ProjectAiChat_ImportRequirementsFromWord", Culture);
            }
        }

        public static string ProjectAiChat_ImportTestLibraryFromProject {
            get {
                return ResourceManager.GetString("ProjectAiChat_ImportTestLibraryFromProject", Culture);
            }
        }
        
        public static string ProjectAiChat_IssueReference {
            get {
                return ResourceManager.GetString("ProjectAiChat_IssueReference", Culture);
            }
        }
        
        public static string ProjectAiChat_IssueReferenceHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_IssueReferenceHint", Culture);
            }
        }
        
        public static string ProjectAiChat_IssueReferencePlaceholder {
            get {
                return ResourceManager.GetString("ProjectAiChat_IssueReferencePlaceholder", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuideline {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuideline", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineActive {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineActive", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineContent {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineContent", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineDateInvalid {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineDateInvalid", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineLoadFailed", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineLoading", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelinePriority {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelinePriority", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineProviderScope {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineProviderScope", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineScenarioRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineScenarioRequired", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineScenarios {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineScenarios", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineTitle", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineValidFrom {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineValidFrom", Culture);
            }
        }
        
        public static string ProjectAiChat_KnowledgeGuidelineValidUntil {
            get {
                return ResourceManager.GetString("ProjectAiChat_KnowledgeGuidelineValidUntil", Culture);
            }
        }
        
        public static string ProjectAiChat_LinkDefect {
            get {
                return ResourceManager.GetString("ProjectAiChat_LinkDefect", Culture);
            }
        }
        
        public static string ProjectAiChat_LinkRequirementChapter {
            get {
                return ResourceManager.GetString("ProjectAiChat_LinkRequirementChapter", Culture);
            }
        }
        
        public static string ProjectAiChat_LocalAttachments {
            get {
                return ResourceManager.GetString("ProjectAiChat_LocalAttachments", Culture);
            }
        }
        
        public static string ProjectAiChat_MessageLabel {
            get {
                return ResourceManager.GetString("ProjectAiChat_MessageLabel", Culture);
            }
        }
        
        public static string ProjectAiChat_MessagePlaceholder {
            get {
                return ResourceManager.GetString("ProjectAiChat_MessagePlaceholder", Culture);
            }
        }
        
        public static string ProjectAiChat_MoreActionTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoreActionTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_MoreExamples {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoreExamples", Culture);
            }
        }
        
        public static string ProjectAiChat_MoreProjectImportSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoreProjectImportSources", Culture);
            }
        }
        
        public static string ProjectAiChat_MovePlannedTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_MovePlannedTestCase", Culture);
            }
        }
        
        public static string ProjectAiChat_MovePlannedTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_MovePlannedTestUnit", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveQuickRowDown {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveQuickRowDown", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveQuickRowUp {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveQuickRowUp", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveRequirementChapter {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveRequirementChapter", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveRequirementDocument {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveRequirementDocument", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveRequirementFolder {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveRequirementFolder", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveTestCase", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveTestContainer {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveTestContainer", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveTestPlan {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveTestPlan", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveTestUnit", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveVariantDown {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveVariantDown", Culture);
            }
        }
        
        public static string ProjectAiChat_MoveVariantUp {
            get {
                return ResourceManager.GetString("ProjectAiChat_MoveVariantUp", Culture);
            }
        }
        
        public static string ProjectAiChat_NewAiRequest {
            get {
                return ResourceManager.GetString("ProjectAiChat_NewAiRequest", Culture);
            }
        }
        
        public static string ProjectAiChat_NewChat {
            get {
                return ResourceManager.GetString("ProjectAiChat_NewChat", Culture);
            }
        }
        
        public static string ProjectAiChat_NewProjectChat {
            get {
                return ResourceManager.GetString("ProjectAiChat_NewProjectChat", Culture);
            }
        }
        
        public static string ProjectAiChat_No {
            get {
                return ResourceManager.GetString("ProjectAiChat_No", Culture);
            }
        }
        
        public static string ProjectAiChat_NoActionTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoActionTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoAttachments {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoAttachments", Culture);
            }
        }
        
        public static string ProjectAiChat_NoChangeManifests {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoChangeManifests", Culture);
            }
        }
        
        public static string ProjectAiChat_NoChangeMappings {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoChangeMappings", Culture);
            }
        }
        
        public static string ProjectAiChat_NoChats {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoChats", Culture);
            }
        }
        
        public static string ProjectAiChat_NoDataDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoDataDescription", Culture);
            }
        }
        
        public static string ProjectAiChat_NoDataSelected {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoDataSelected", Culture);
            }
        }
        
        public static string ProjectAiChat_NoDefectLinkTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoDefectLinkTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoDefectLinks {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoDefectLinks", Culture);
            }
        }
        
        public static string ProjectAiChat_NoDependencyTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoDependencyTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoExistingDependencies {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoExistingDependencies", Culture);
            }
        }
        
        public static string ProjectAiChat_NoFacts {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoFacts", Culture);
            }
        }
        
        public static string ProjectAiChat_NoKnowledgeGuidelines {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoKnowledgeGuidelines", Culture);
            }
        }
        
        public static string ProjectAiChat_NoLocalAttachments {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoLocalAttachments", Culture);
            }
        }
        
        public static string ProjectAiChat_NoMatchingChats {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoMatchingChats", Culture);
            }
        }
        
        public static string ProjectAiChat_NoMatchingRecords {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoMatchingRecords", Culture);
            }
        }
        
        public static string ProjectAiChat_NoObjectAttributeTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoObjectAttributeTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoObjectAttributes {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoObjectAttributes", Culture);
            }
        }
        
        public static string ProjectAiChat_NoObjectPermissionTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoObjectPermissionTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoPlannedVariantPromotedAttributeTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoPlannedVariantPromotedAttributeTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoProjectImportSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoProjectImportSources", Culture);
            }
        }
        
        public static string ProjectAiChat_NoProjectUserGroups {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoProjectUserGroups", Culture);
            }
        }
        
        public static string ProjectAiChat_NoProjectUsers {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoProjectUsers", Culture);
            }
        }
        
        public static string ProjectAiChat_NoPromotedAttributeTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoPromotedAttributeTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoPromotedFields {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoPromotedFields", Culture);
            }
        }
        
        public static string ProjectAiChat_NoQuickFields {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoQuickFields", Culture);
            }
        }
        
        public static string ProjectAiChat_NoReleaseContexts {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoReleaseContexts", Culture);
            }
        }
        
        public static string ProjectAiChat_NoRequirementLinkTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoRequirementLinkTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoReviewGroups {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoReviewGroups", Culture);
            }
        }
        
        public static string ProjectAiChat_NoReviewTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoReviewTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_NoVariantGroups {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoVariantGroups", Culture);
            }
        }
        
        public static string ProjectAiChat_NoVariantValue {
            get {
                return ResourceManager.GetString("ProjectAiChat_NoVariantValue", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectAttributes {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectAttributes", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectAttributesHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectAttributesHint", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionAssignment {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionAssignment", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionAssignmentRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionAssignmentRequired", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionCreateHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionCreateHint", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionDirect {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionDirect", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionEntail {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionEntail", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionFullAccess {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionFullAccess", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionGroup {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionGroup", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionGroupRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionGroupRequired", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionInheritedFrom {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionInheritedFrom", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionInheritedOverrideHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionInheritedOverrideHint", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionLoadFailed", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionLoading", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionRead {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionRead", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionRights {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionRights", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionTarget {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionTarget", Culture);
            }
        }
        
        public static string ProjectAiChat_ObjectPermissionValueRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_ObjectPermissionValueRequired", Culture);
            }
        }
        
        public static string ProjectAiChat_OpenActionResult {
            get {
                return ResourceManager.GetString("ProjectAiChat_OpenActionResult", Culture);
            }
        }
        
        public static string ProjectAiChat_OpenCapabilities {
            get {
                return ResourceManager.GetString("ProjectAiChat_OpenCapabilities", Culture);
            }
        }
        
        public static string ProjectAiChat_OpenNewTab {
            get {
                return ResourceManager.GetString("ProjectAiChat_OpenNewTab", Culture);
            }
        }
        
        public static string ProjectAiChat_OpenNewTabSuffix {
            get {
                return ResourceManager.GetString("ProjectAiChat_OpenNewTabSuffix", Culture);
            }
        }
        
        public static string ProjectAiChat_OpenProjectActions {
            get {
                return ResourceManager.GetString("ProjectAiChat_OpenProjectActions", Culture);
            }
        }
        
        public static string ProjectAiChat_OpenRequirementWordExport {
            get {
                return ResourceManager.GetString("ProjectAiChat_OpenRequirementWordExport", Culture);
            }
        }
        
        public static string ProjectAiChat_OpenSide {
            get {
                return ResourceManager.GetString("ProjectAiChat_OpenSide", Culture);
            }
        }
        
        public static string ProjectAiChat_PageTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_PageTitle", Culture);
            }
        }
        
        public static string ProjectAiChat_PerformReview {
            get {
                return ResourceManager.GetString("ProjectAiChat_PerformReview", Culture);
            }
        }
        
        public static string ProjectAiChat_PinChat {
            get {
                return ResourceManager.GetString("ProjectAiChat_PinChat", Culture);
            }
        }
        
        public static string ProjectAiChat_Pinned {
            get {
                return ResourceManager.GetString("ProjectAiChat_Pinned", Culture);
            }
        }
    }
}
