namespace SybeNix.WebMvcApplication.Localization {
    public partial class WorkflowText {

        public static string ProjectAiChat_ReleaseContextLinksHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextLinksHint", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextLoadFailed", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextLoading", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextRequirements {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextRequirements", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextStartDate {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextStartDate", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextStatus {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextStatus", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextTestPlans {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextTestPlans", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextTestRuns {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextTestRuns", Culture);
            }
        }
        
        public static string ProjectAiChat_ReleaseContextTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextTitle", Culture);
            }
        }
        
        public static string ProjectAiChat_RemoveAttribute {
            get {
                return ResourceManager.GetString("ProjectAiChat_RemoveAttribute", Culture);
            }
        }
        
        public static string ProjectAiChat_RemoveContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_RemoveContext", Culture);
            }
        }
        
        public static string ProjectAiChat_RemoveProjectUserGroupMembers {
            get {
                return ResourceManager.GetString("ProjectAiChat_RemoveProjectUserGroupMembers", Culture);
            }
        }
        
        public static string ProjectAiChat_RemoveQuickRow {
            get {
                return ResourceManager.GetString("ProjectAiChat_RemoveQuickRow", Culture);
            }
        }
        
        public static string ProjectAiChat_RemoveVariant {
            get {
                return ResourceManager.GetString("ProjectAiChat_RemoveVariant", Culture);
            }
        }
        
        public static string ProjectAiChat_RenameChat {
            get {
                return ResourceManager.GetString("ProjectAiChat_RenameChat", Culture);
            }
        }
        
        public static string ProjectAiChat_RenameTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_RenameTestCase", Culture);
            }
        }
        
        public static string ProjectAiChat_RenameTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_RenameTestUnit", Culture);
            }
        }
        
        public static string ProjectAiChat_ReopenTestRun {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReopenTestRun", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderDirection {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderDirection", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderPlannedTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderPlannedTestCase", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderPlannedTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderPlannedTestUnit", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderPredefinedTestEnvironment {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderPredefinedTestEnvironment", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderRequirementChapter {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderRequirementChapter", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderRequirementDocument {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderRequirementDocument", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderRequirementFolder {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderRequirementFolder", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderTestCase", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderTestCaseDependency {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderTestCaseDependency", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderTestContainer {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderTestContainer", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderTestPlan {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderTestPlan", Culture);
            }
        }
        
        public static string ProjectAiChat_ReorderTestUnit {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReorderTestUnit", Culture);
            }
        }
        
        public static string ProjectAiChat_ReplacePlannedTestCaseVariantQuickRows {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReplacePlannedTestCaseVariantQuickRows", Culture);
            }
        }
        
        public static string ProjectAiChat_ReplaceTestCaseQuickRows {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReplaceTestCaseQuickRows", Culture);
            }
        }
        
        public static string ProjectAiChat_ReplaceTestCaseVariants {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReplaceTestCaseVariants", Culture);
            }
        }
        
        public static string ProjectAiChat_RequestFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequestFailed", Culture);
            }
        }
        
        public static string ProjectAiChat_RequestQueued {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequestQueued", Culture);
            }
        }
        
        public static string ProjectAiChat_RequiredField {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequiredField", Culture);
            }
        }
        
        public static string ProjectAiChat_RequiredTestCaseDestination {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequiredTestCaseDestination", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementChapterDestination {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementChapterDestination", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementDescription", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementDescriptionHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementDescriptionHint", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementLink {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementLink", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementParent {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementParent", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportChapterCount {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportChapterCount", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportDocx {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportDocx", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportEyebrow {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportEyebrow", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportFailed", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportFormat", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportGenerate {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportGenerate", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportGenerating {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportGenerating", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportHint", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportHtml {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportHtml", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportInvalidRequest {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportInvalidRequest", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportLoading", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportMoreTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportMoreTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportNoTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportNoTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportOdt {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportOdt", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportPdf {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportPdf", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportPrivacyNote {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportPrivacyNote", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportReady {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportReady", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportRtf {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportRtf", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportSearch {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportSearch", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportSelectTarget {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportSelectTarget", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportTarget {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportTarget", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportText {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportText", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportTitle", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportTooLarge {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportTooLarge", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportUnavailable {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportUnavailable", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordExportUnsupportedFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordExportUnsupportedFormat", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportAttachments {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportAttachments", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportChangeReviewState {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportChangeReviewState", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportChapterPrefix {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportChapterPrefix", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportChapterSuffix {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportChapterSuffix", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportCreatedChapters {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportCreatedChapters", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportDestination {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportDestination", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportDocuments {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportDocuments", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportExistingHandling {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportExistingHandling", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportFile {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportFile", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportFileHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportFileHint", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportFileRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportFileRequired", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportHeadings {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportHeadings", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportHint", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportIgnoreExisting {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportIgnoreExisting", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportLoadFailed", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportLoaded {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportLoaded", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportLoading", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportNoSelection {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportNoSelection", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportOverwriteExisting {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportOverwriteExisting", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportOverwrittenChapters {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportOverwrittenChapters", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportReviewChanges {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportReviewChanges", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportReviewState {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportReviewState", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportReviewUnavailable {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportReviewUnavailable", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportSelectAll {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportSelectAll", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportSelectNone {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportSelectNone", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportSelectionCount {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportSelectionCount", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportSkipExisting {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportSkipExisting", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportSkippedChapters {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportSkippedChapters", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportStaging {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportStaging", Culture);
            }
        }
        
        public static string ProjectAiChat_RequirementWordImportWorkbench {
            get {
                return ResourceManager.GetString("ProjectAiChat_RequirementWordImportWorkbench", Culture);
            }
        }
        
        public static string ProjectAiChat_ResetDescendantEnvironmentAssignments {
            get {
                return ResourceManager.GetString("ProjectAiChat_ResetDescendantEnvironmentAssignments", Culture);
            }
        }
        
        public static string ProjectAiChat_ResetDescendantEnvironmentAssignmentsHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ResetDescendantEnvironmentAssignmentsHint", Culture);
            }
        }
        
        public static string ProjectAiChat_RestoreTestContainer {
            get {
                return ResourceManager.GetString("ProjectAiChat_RestoreTestContainer", Culture);
            }
        }
        
        public static string ProjectAiChat_RestoreTestPlan {
            get {
                return ResourceManager.GetString("ProjectAiChat_RestoreTestPlan", Culture);
            }
        }
        
        public static string ProjectAiChat_Retry {
            get {
                return ResourceManager.GetString("ProjectAiChat_Retry", Culture);
            }
        }
        
        public static string ProjectAiChat_RetryAfterSecondsFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_RetryAfterSecondsFormat", Culture);
            }
        }
        
        public static string ProjectAiChat_RetryTurnOriginFormat {
            get {
                return ResourceManager.GetString("ProjectAiChat_RetryTurnOriginFormat", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewComment {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewComment", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewCommentCount {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewCommentCount", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewCommentHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewCommentHint", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewCommentMinimum {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewCommentMinimum", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewCommentTooLong {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewCommentTooLong", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewContextHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewContextHint", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewCurrentState {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewCurrentState", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewDecision {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewDecision", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewDecisionEditing {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewDecisionEditing", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewDecisionForReview {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewDecisionForReview", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewDecisionReadyToTest {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewDecisionReadyToTest", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewEditorEyebrow {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewEditorEyebrow", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewEditorFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewEditorFailed", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewEditorLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewEditorLoading", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewEditorTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewEditorTitle", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewGroup {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewGroup", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewStateArchived {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewStateArchived", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewStateEditing {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewStateEditing", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewStateForReview {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewStateForReview", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewStateReadyToTest {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewStateReadyToTest", Culture);
            }
        }
        
        public static string ProjectAiChat_ReviewTarget {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReviewTarget", Culture);
            }
        }
        
        public static string ProjectAiChat_Risk {
            get {
                return ResourceManager.GetString("ProjectAiChat_Risk", Culture);
            }
        }
        
        public static string ProjectAiChat_RiskAdministrativeWrite {
            get {
                return ResourceManager.GetString("ProjectAiChat_RiskAdministrativeWrite", Culture);
            }
        }
        
        public static string ProjectAiChat_RiskDestructiveWrite {
            get {
                return ResourceManager.GetString("ProjectAiChat_RiskDestructiveWrite", Culture);
            }
        }
        
        public static string ProjectAiChat_RiskDraftOnly {
            get {
                return ResourceManager.GetString("ProjectAiChat_RiskDraftOnly", Culture);
            }
        }
        
        public static string ProjectAiChat_RiskNonDestructiveWrite {
            get {
                return ResourceManager.GetString("ProjectAiChat_RiskNonDestructiveWrite", Culture);
            }
        }
        
        public static string ProjectAiChat_RiskSecretWrite {
            get {
                return ResourceManager.GetString("ProjectAiChat_RiskSecretWrite", Culture);
            }
        }
        
        public static string ProjectAiChat_RiskStructuralWrite {
            get {
                return ResourceManager.GetString("ProjectAiChat_RiskStructuralWrite", Culture);
            }
        }
        
        public static string ProjectAiChat_Save {
            get {
                return ResourceManager.GetString("ProjectAiChat_Save", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchActionDestinations {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchActionDestinations", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchActionSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchActionSources", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchAllowedEnvironmentTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchAllowedEnvironmentTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchChangeManifests {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchChangeManifests", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchChangeMappings {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchChangeMappings", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchChats {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchChats", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchDefectLinkOwners {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchDefectLinkOwners", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchDependencies {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchDependencies", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchEnvironmentTemplates {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchEnvironmentTemplates", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchKnowledgeGuidelines {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchKnowledgeGuidelines", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchObjectPermissionTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchObjectPermissionTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchPlannedContentDestinations {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchPlannedContentDestinations", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchPlannedLibraryTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchPlannedLibraryTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchPlannedSynchronizationTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchPlannedSynchronizationTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchPlanningAttachmentOwners {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchPlanningAttachmentOwners", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchProjectImportSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchProjectImportSources", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchProjectUserGroups {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchProjectUserGroups", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchProjectUsers {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchProjectUsers", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchQuickTestResults {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchQuickTestResults", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchReleaseContexts {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchReleaseContexts", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchRequiredTestCases {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchRequiredTestCases", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchRequirementChapters {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchRequirementChapters", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchRequirementParents {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchRequirementParents", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchRequirementWordImportDestinations {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchRequirementWordImportDestinations", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchReviewTargets {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchReviewTargets", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchTargetTestUnits {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchTargetTestUnits", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchTestEnvironments {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchTestEnvironments", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchTestPlanningParents {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchTestPlanningParents", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchTestResults {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchTestResults", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchTestRunPlans {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchTestRunPlans", Culture);
            }
        }
        
        public static string ProjectAiChat_SearchTestRuns {
            get {
                return ResourceManager.GetString("ProjectAiChat_SearchTestRuns", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectAtLeastOneEnvironment {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectAtLeastOneEnvironment", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectAttachment {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectAttachment", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectAttributeSourceFirst {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectAttributeSourceFirst", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectAttributeTemplate {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectAttributeTemplate", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectDefectLink {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectDefectLink", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectDependency {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectDependency", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectDestination {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectDestination", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectPlannedContentDestination {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectPlannedContentDestination", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectProjectImportSource {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectProjectImportSource", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectReleaseContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectReleaseContext", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectRequiredTestCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectRequiredTestCase", Culture);
            }
        }
        
        public static string ProjectAiChat_SelectRequirementChapter {
            get {
                return ResourceManager.GetString("ProjectAiChat_SelectRequirementChapter", Culture);
            }
        }
    }
}
