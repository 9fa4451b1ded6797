namespace SybeNix.WebMvcApplication.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class WorkflowText {
        
        public static string ProjectAiInvestigation_PlanFailed {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_PlanFailed", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_PreparingPlan {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_PreparingPlan", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_ProgressFormat {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_ProgressFormat", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_Question {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_Question", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_RecentInvestigations {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_RecentInvestigations", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_Report {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_Report", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_RequestFailed {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_RequestFailed", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_ResultCountFormat {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_ResultCountFormat", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_ResultLimitFormat {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_ResultLimitFormat", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_Resume {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_Resume", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_Running {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_Running", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_SelectAtLeastOne {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_SelectAtLeastOne", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_SelectSources {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_SelectSources", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_Sources {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_Sources", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_Start {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_Start", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_StepFormat {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_StepFormat", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_StepStatus_Planned {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_StepStatus_Planned", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_StepStatus_Running {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_StepStatus_Running", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_StepStatus_Skipped {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_StepStatus_Skipped", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_StepStatus_Succeeded {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_StepStatus_Succeeded", Culture);
            }
        }
        
        public static string ProjectAiInvestigation_Succeeded {
            get {
                return ResourceManager.GetString("ProjectAiInvestigation_Succeeded", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Active {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Active", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ApprovedProfiles {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ApprovedProfiles", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Back {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Back", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_BackToAiAdmin {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_BackToAiAdmin", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_BackToChat {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_BackToChat", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Cancel {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Cancel", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Conflict {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Conflict", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ConflictHint {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ConflictHint", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ContentLabel {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ContentLabel", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Delete {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Delete", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_DeleteText {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_DeleteText", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_DeleteTextGlobal {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_DeleteTextGlobal", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_DeleteTitle {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_DeleteTitle", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Deleted {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Deleted", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_EditorIntro {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_EditorIntro", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Empty {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Empty", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_EmptyGlobal {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_EmptyGlobal", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Enabled {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Enabled", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_GlobalIntro {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_GlobalIntro", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_GlobalTitle {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_GlobalTitle", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Inactive {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Inactive", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Intro {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Intro", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Invalid {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Invalid", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_InvalidDocument {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_InvalidDocument", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Manage {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Manage", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_New {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_New", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_NotFound {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_NotFound", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_OnPremisesOnly {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_OnPremisesOnly", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_PriorityLabel {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_PriorityLabel", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ProviderScope {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ProviderScope", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_RevisionConflict {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_RevisionConflict", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Save {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Save", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Saved {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Saved", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Scenario {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Scenario", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Scenario_2 {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Scenario_2", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Scenario_3 {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Scenario_3", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Scenario_4 {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Scenario_4", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Scenario_project_ai_chat_v1 {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Scenario_project_ai_chat_v1", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Scenario_test_planning {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Scenario_test_planning", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Scenarios {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Scenarios", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ScopeGlobal {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ScopeGlobal", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ScopeLabel {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ScopeLabel", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ScopeProject {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ScopeProject", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_SourceIntro {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_SourceIntro", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_SourceTitle {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_SourceTitle", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Title {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Title", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_TitleLabel {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_TitleLabel", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ValidFrom {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ValidFrom", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_ValidUntil {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_ValidUntil", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_Version {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_Version", Culture);
            }
        }
        
        public static string ProjectAiKnowledgeGuideline_VersionLabel {
            get {
                return ResourceManager.GetString("ProjectAiKnowledgeGuideline_VersionLabel", Culture);
            }
        }
        
        public static string ProjectGlossary_Active {
            get {
                return ResourceManager.GetString("ProjectGlossary_Active", Culture);
            }
        }
        
        public static string ProjectGlossary_After {
            get {
                return ResourceManager.GetString("ProjectGlossary_After", Culture);
            }
        }
        
        public static string ProjectGlossary_Alias {
            get {
                return ResourceManager.GetString("ProjectGlossary_Alias", Culture);
            }
        }
        
        public static string ProjectGlossary_Ambiguity {
            get {
                return ResourceManager.GetString("ProjectGlossary_Ambiguity", Culture);
            }
        }
        
        public static string ProjectGlossary_Back {
            get {
                return ResourceManager.GetString("ProjectGlossary_Back", Culture);
            }
        }
        
        public static string ProjectGlossary_BackToAiAdmin {
            get {
                return ResourceManager.GetString("ProjectGlossary_BackToAiAdmin", Culture);
            }
        }
        
        public static string ProjectGlossary_Before {
            get {
                return ResourceManager.GetString("ProjectGlossary_Before", Culture);
            }
        }
        
        public static string ProjectGlossary_Cancel {
            get {
                return ResourceManager.GetString("ProjectGlossary_Cancel", Culture);
            }
        }
        
        public static string ProjectGlossary_Canonical {
            get {
                return ResourceManager.GetString("ProjectGlossary_Canonical", Culture);
            }
        }
        
        public static string ProjectGlossary_CanonicalQuestion {
            get {
                return ResourceManager.GetString("ProjectGlossary_CanonicalQuestion", Culture);
            }
        }
        
        public static string ProjectGlossary_Confirm {
            get {
                return ResourceManager.GetString("ProjectGlossary_Confirm", Culture);
            }
        }
        
        public static string ProjectGlossary_Conflict {
            get {
                return ResourceManager.GetString("ProjectGlossary_Conflict", Culture);
            }
        }
        
        public static string ProjectGlossary_ConflictHint {
            get {
                return ResourceManager.GetString("ProjectGlossary_ConflictHint", Culture);
            }
        }
        
        public static string ProjectGlossary_Delete {
            get {
                return ResourceManager.GetString("ProjectGlossary_Delete", Culture);
            }
        }
        
        public static string ProjectGlossary_DeleteText {
            get {
                return ResourceManager.GetString("ProjectGlossary_DeleteText", Culture);
            }
        }
        
        public static string ProjectGlossary_DeleteTextGlobal {
            get {
                return ResourceManager.GetString("ProjectGlossary_DeleteTextGlobal", Culture);
            }
        }
        
        public static string ProjectGlossary_DeleteTitle {
            get {
                return ResourceManager.GetString("ProjectGlossary_DeleteTitle", Culture);
            }
        }
        
        public static string ProjectGlossary_Deleted {
            get {
                return ResourceManager.GetString("ProjectGlossary_Deleted", Culture);
            }
        }
        
        public static string ProjectGlossary_Description {
            get {
                return ResourceManager.GetString("ProjectGlossary_Description", Culture);
            }
        }
        
        public static string ProjectGlossary_EditorIntro {
            get {
                return ResourceManager.GetString("ProjectGlossary_EditorIntro", Culture);
            }
        }
        
        public static string ProjectGlossary_Empty {
            get {
                return ResourceManager.GetString("ProjectGlossary_Empty", Culture);
            }
        }
        
        public static string ProjectGlossary_EmptyGlobal {
            get {
                return ResourceManager.GetString("ProjectGlossary_EmptyGlobal", Culture);
            }
        }
        
        public static string ProjectGlossary_Enabled {
            get {
                return ResourceManager.GetString("ProjectGlossary_Enabled", Culture);
            }
        }
        
        public static string ProjectGlossary_Expires {
            get {
                return ResourceManager.GetString("ProjectGlossary_Expires", Culture);
            }
        }
        
        public static string ProjectGlossary_Export {
            get {
                return ResourceManager.GetString("ProjectGlossary_Export", Culture);
            }
        }
        
        public static string ProjectGlossary_GlobalIntro {
            get {
                return ResourceManager.GetString("ProjectGlossary_GlobalIntro", Culture);
            }
        }
        
        public static string ProjectGlossary_GlobalTitle {
            get {
                return ResourceManager.GetString("ProjectGlossary_GlobalTitle", Culture);
            }
        }
        
        public static string ProjectGlossary_Import {
            get {
                return ResourceManager.GetString("ProjectGlossary_Import", Culture);
            }
        }
        
        public static string ProjectGlossary_ImportHint {
            get {
                return ResourceManager.GetString("ProjectGlossary_ImportHint", Culture);
            }
        }
        
        public static string ProjectGlossary_ImportTooLarge {
            get {
                return ResourceManager.GetString("ProjectGlossary_ImportTooLarge", Culture);
            }
        }
        
        public static string ProjectGlossary_ImportInvalid {
            get {
                return ResourceManager.GetString("ProjectGlossary_ImportInvalid", Culture);
            }
        }
        
        public static string ProjectGlossary_ImportSummary {
            get {
                return ResourceManager.GetString("ProjectGlossary_ImportSummary", Culture);
            }
        }
        
        public static string ProjectGlossary_Inactive {
            get {
                return ResourceManager.GetString("ProjectGlossary_Inactive", Culture);
            }
        }
        
        public static string ProjectGlossary_Intro {
            get {
                return ResourceManager.GetString("ProjectGlossary_Intro", Culture);
            }
        }
        
        public static string ProjectGlossary_Invalid {
            get {
                return ResourceManager.GetString("ProjectGlossary_Invalid", Culture);
            }
        }
        
        public static string ProjectGlossary_InvalidDocument {
            get {
                return ResourceManager.GetString("ProjectGlossary_InvalidDocument", Culture);
            }
        }
        
        public static string ProjectGlossary_Kind {
            get {
                return ResourceManager.GetString("ProjectGlossary_Kind", Culture);
            }
        }
        
        public static string ProjectGlossary_KindName_Abbreviation {
            get {
                return ResourceManager.GetString("ProjectGlossary_KindName_Abbreviation", Culture);
            }
        }
        
        public static string ProjectGlossary_KindName_Criticality {
            get {
                return ResourceManager.GetString("ProjectGlossary_KindName_Criticality", Culture);
            }
        }
        
        public static string ProjectGlossary_KindName_Entity {
            get {
                return ResourceManager.GetString("ProjectGlossary_KindName_Entity", Culture);
            }
        }
        
        public static string ProjectGlossary_KindName_ReleaseTerm {
            get {
                return ResourceManager.GetString("ProjectGlossary_KindName_ReleaseTerm", Culture);
            }
        }
        
        public static string ProjectGlossary_KindName_Status {
            get {
                return ResourceManager.GetString("ProjectGlossary_KindName_Status", Culture);
            }
        }
        
        public static string ProjectGlossary_KindName_Synonym {
            get {
                return ResourceManager.GetString("ProjectGlossary_KindName_Synonym", Culture);
            }
        }
        
        public static string ProjectGlossary_Locale {
            get {
                return ResourceManager.GetString("ProjectGlossary_Locale", Culture);
            }
        }
        
        public static string ProjectGlossary_LocaleAll {
            get {
                return ResourceManager.GetString("ProjectGlossary_LocaleAll", Culture);
            }
        }
        
        public static string ProjectGlossary_LocaleEnglish {
            get {
                return ResourceManager.GetString("ProjectGlossary_LocaleEnglish", Culture);
            }
        }
        
        public static string ProjectGlossary_LocaleGerman {
            get {
                return ResourceManager.GetString("ProjectGlossary_LocaleGerman", Culture);
            }
        }
        
        public static string ProjectGlossary_Manage {
            get {
                return ResourceManager.GetString("ProjectGlossary_Manage", Culture);
            }
        }
        
        public static string ProjectGlossary_New {
            get {
                return ResourceManager.GetString("ProjectGlossary_New", Culture);
            }
        }
        
        public static string ProjectGlossary_NotFound {
            get {
                return ResourceManager.GetString("ProjectGlossary_NotFound", Culture);
            }
        }
        
        public static string ProjectGlossary_PreviewCreate {
            get {
                return ResourceManager.GetString("ProjectGlossary_PreviewCreate", Culture);
            }
        }
        
        public static string ProjectGlossary_PreviewIntro {
            get {
                return ResourceManager.GetString("ProjectGlossary_PreviewIntro", Culture);
            }
        }
        
        public static string ProjectGlossary_PreviewTitle {
            get {
                return ResourceManager.GetString("ProjectGlossary_PreviewTitle", Culture);
            }
        }
        
        public static string ProjectGlossary_PreviewUpdate {
            get {
                return ResourceManager.GetString("ProjectGlossary_PreviewUpdate", Culture);
            }
        }
        
        public static string ProjectGlossary_Priority {
            get {
                return ResourceManager.GetString("ProjectGlossary_Priority", Culture);
            }
        }
        
        public static string ProjectGlossary_ProjectWins {
            get {
                return ResourceManager.GetString("ProjectGlossary_ProjectWins", Culture);
            }
        }
        
        public static string ProjectGlossary_RevisionConflict {
            get {
                return ResourceManager.GetString("ProjectGlossary_RevisionConflict", Culture);
            }
        }
        
        public static string ProjectGlossary_Risk {
            get {
                return ResourceManager.GetString("ProjectGlossary_Risk", Culture);
            }
        }
        
        public static string ProjectGlossary_Save {
            get {
                return ResourceManager.GetString("ProjectGlossary_Save", Culture);
            }
        }
        
        public static string ProjectGlossary_Saved {
            get {
                return ResourceManager.GetString("ProjectGlossary_Saved", Culture);
            }
        }
        
        public static string ProjectGlossary_ScopeGlobal {
            get {
                return ResourceManager.GetString("ProjectGlossary_ScopeGlobal", Culture);
            }
        }
        
        public static string ProjectGlossary_ScopeProject {
            get {
                return ResourceManager.GetString("ProjectGlossary_ScopeProject", Culture);
            }
        }
        
        public static string ProjectGlossary_SelectImportFile {
            get {
                return ResourceManager.GetString("ProjectGlossary_SelectImportFile", Culture);
            }
        }
        
        public static string ProjectGlossary_Title {
            get {
                return ResourceManager.GetString("ProjectGlossary_Title", Culture);
            }
        }
        
        public static string ProjectGlossary_UsedTerms {
            get {
                return ResourceManager.GetString("ProjectGlossary_UsedTerms", Culture);
            }
        }
        
        public static string ProjectGlossary_Version {
            get {
                return ResourceManager.GetString("ProjectGlossary_Version", Culture);
            }
        }
        
        public static string Retest_AcceptOld {
            get {
                return ResourceManager.GetString("Retest_AcceptOld", Culture);
            }
        }
        
        public static string Retest_Analyze {
            get {
                return ResourceManager.GetString("Retest_Analyze", Culture);
            }
        }
        
        public static string Retest_Continue {
            get {
                return ResourceManager.GetString("Retest_Continue", Culture);
            }
        }
        
        public static string Retest_Count {
            get {
                return ResourceManager.GetString("Retest_Count", Culture);
            }
        }
        
        public static string Retest_Expired {
            get {
                return ResourceManager.GetString("Retest_Expired", Culture);
            }
        }
        
        public static string Retest_DashboardAction {
            get {
                return ResourceManager.GetString("Retest_DashboardAction", Culture);
            }
        }
        
        public static string Retest_DashboardCreate {
            get {
                return ResourceManager.GetString("Retest_DashboardCreate", Culture);
            }
        }
        
        public static string Retest_DashboardCreated {
            get {
                return ResourceManager.GetString("Retest_DashboardCreated", Culture);
            }
        }
        
        public static string Retest_DashboardRequired {
            get {
                return ResourceManager.GetString("Retest_DashboardRequired", Culture);
            }
        }
        
        public static string Retest_DashboardFailed {
            get {
                return ResourceManager.GetString("Retest_DashboardFailed", Culture);
            }
        }
        
        public static string Retest_DashboardBlocked {
            get {
                return ResourceManager.GetString("Retest_DashboardBlocked", Culture);
            }
        }
        
        public static string Retest_DashboardUntested {
            get {
                return ResourceManager.GetString("Retest_DashboardUntested", Culture);
            }
        }
        
        public static string Retest_Failed {
            get {
                return ResourceManager.GetString("Retest_Failed", Culture);
            }
        }
        
        public static string Retest_Invalid {
            get {
                return ResourceManager.GetString("Retest_Invalid", Culture);
            }
        }
        
        public static string Retest_ReleaseContextInvalid {
            get {
                return ResourceManager.GetString("Retest_ReleaseContextInvalid", Culture);
            }
        }
        
        public static string Retest_NoReference {
            get {
                return ResourceManager.GetString("Retest_NoReference", Culture);
            }
        }
        
        public static string Retest_OldTemplateRun {
            get {
                return ResourceManager.GetString("Retest_OldTemplateRun", Culture);
            }
        }
        
        public static string Retest_Outdated {
            get {
                return ResourceManager.GetString("Retest_Outdated", Culture);
            }
        }
        
        public static string Retest_PreviousResult {
            get {
                return ResourceManager.GetString("Retest_PreviousResult", Culture);
            }
        }
        
        public static string Retest_Provenance {
            get {
                return ResourceManager.GetString("Retest_Provenance", Culture);
            }
        }
        
        public static string Retest_Reasons {
            get {
                return ResourceManager.GetString("Retest_Reasons", Culture);
            }
        }
        
        public static string Retest_Recommended {
            get {
                return ResourceManager.GetString("Retest_Recommended", Culture);
            }
        }
        
        public static string Retest_Reference {
            get {
                return ResourceManager.GetString("Retest_Reference", Culture);
            }
        }
        
        public static string Retest_ReferenceHint {
            get {
                return ResourceManager.GetString("Retest_ReferenceHint", Culture);
            }
        }
        
        public static string Retest_Required {
            get {
                return ResourceManager.GetString("Retest_Required", Culture);
            }
        }
        
        public static string Retest_Search {
            get {
                return ResourceManager.GetString("Retest_Search", Culture);
            }
        }
        
        public static string Retest_SelectionCount {
            get {
                return ResourceManager.GetString("Retest_SelectionCount", Culture);
            }
        }
        
        public static string Retest_Sync {
            get {
                return ResourceManager.GetString("Retest_Sync", Culture);
            }
        }
        
        public static string Retest_Title {
            get {
                return ResourceManager.GetString("Retest_Title", Culture);
            }
        }
        
        public static string Retest_UnavailableSource {
            get {
                return ResourceManager.GetString("Retest_UnavailableSource", Culture);
            }
        }
        
        public static string Retest_Unchanged {
            get {
                return ResourceManager.GetString("Retest_Unchanged", Culture);
            }
        }
        
        public static string Retest_Validate {
            get {
                return ResourceManager.GetString("Retest_Validate", Culture);
            }
        }
        
        public static string SystemHealth_ActionLabel_AiHealth {
            get {
                return ResourceManager.GetString("SystemHealth_ActionLabel_AiHealth", Culture);
            }
        }
        
        public static string SystemHealth_ActionLabel_LogFiles {
            get {
                return ResourceManager.GetString("SystemHealth_ActionLabel_LogFiles", Culture);
            }
        }
        
        public static string SystemHealth_ActionLabel_OpenedProjects {
            get {
                return ResourceManager.GetString("SystemHealth_ActionLabel_OpenedProjects", Culture);
            }
        }
        
        public static string SystemHealth_ActionLabel_Settings {
            get {
                return ResourceManager.GetString("SystemHealth_ActionLabel_Settings", Culture);
            }
        }
        
        public static string SystemHealth_AiSummary {
            get {
                return ResourceManager.GetString("SystemHealth_AiSummary", Culture);
            }
        }
        
        public static string SystemHealth_AiSummary_2 {
            get {
                return ResourceManager.GetString("SystemHealth_AiSummary_2", Culture);
            }
        }
        
        public static string SystemHealth_AiSummary_3 {
            get {
                return ResourceManager.GetString("SystemHealth_AiSummary_3", Culture);
            }
        }
        
        public static string SystemHealth_AiSummary_4 {
            get {
                return ResourceManager.GetString("SystemHealth_AiSummary_4", Culture);
            }
        }
        
        public static string SystemHealth_ApplyRepairs {
            get {
                return ResourceManager.GetString("SystemHealth_ApplyRepairs", Culture);
            }
        }
        
        public static string SystemHealth_BackToDashboard {
            get {
                return ResourceManager.GetString("SystemHealth_BackToDashboard", Culture);
            }
        }
        
        public static string SystemHealth_BackendFailureSummary {
            get {
                return ResourceManager.GetString("SystemHealth_BackendFailureSummary", Culture);
            }
        }
        
        public static string SystemHealth_BackendFailureSummary_invalid_response {
            get {
                return ResourceManager.GetString("SystemHealth_BackendFailureSummary_invalid_response", Culture);
            }
        }
        
        public static string SystemHealth_BackendFailureSummary_timeout {
            get {
                return ResourceManager.GetString("SystemHealth_BackendFailureSummary_timeout", Culture);
            }
        }
        
        public static string SystemHealth_BackendFailureSummary_unhealthy {
            get {
                return ResourceManager.GetString("SystemHealth_BackendFailureSummary_unhealthy", Culture);
            }
        }
        
        public static string SystemHealth_Cancel {
            get {
                return ResourceManager.GetString("SystemHealth_Cancel", Culture);
            }
        }
        
        public static string SystemHealth_CheckAgain {
            get {
                return ResourceManager.GetString("SystemHealth_CheckAgain", Culture);
            }
        }
        
        public static string SystemHealth_CheckSummary_AdministrationDatabase {
            get {
                return ResourceManager.GetString("SystemHealth_CheckSummary_AdministrationDatabase", Culture);
            }
        }
        
        public static string SystemHealth_CheckSummary_Information {
            get {
                return ResourceManager.GetString("SystemHealth_CheckSummary_Information", Culture);
            }
        }
        
        public static string SystemHealth_CheckSummary_LoadedProjects {
            get {
                return ResourceManager.GetString("SystemHealth_CheckSummary_LoadedProjects", Culture);
            }
        }
        
        public static string SystemHealth_CheckSummary_Ready {
            get {
                return ResourceManager.GetString("SystemHealth_CheckSummary_Ready", Culture);
            }
        }
        
        public static string SystemHealth_CheckSummary_Ready_2 {
            get {
                return ResourceManager.GetString("SystemHealth_CheckSummary_Ready_2", Culture);
            }
        }
        
        public static string SystemHealth_CheckTitle_AdministrationDatabase {
            get {
                return ResourceManager.GetString("SystemHealth_CheckTitle_AdministrationDatabase", Culture);
            }
        }
        
        public static string SystemHealth_CheckTitle_AiConfiguration {
            get {
                return ResourceManager.GetString("SystemHealth_CheckTitle_AiConfiguration", Culture);
            }
        }
        
        public static string SystemHealth_CheckTitle_Backend {
            get {
                return ResourceManager.GetString("SystemHealth_CheckTitle_Backend", Culture);
            }
        }
        
        public static string SystemHealth_CheckTitle_License {
            get {
                return ResourceManager.GetString("SystemHealth_CheckTitle_License", Culture);
            }
        }
        
        public static string SystemHealth_CheckTitle_LoadedProjects {
            get {
                return ResourceManager.GetString("SystemHealth_CheckTitle_LoadedProjects", Culture);
            }
        }
        
        public static string SystemHealth_CheckTitle_Storage {
            get {
                return ResourceManager.GetString("SystemHealth_CheckTitle_Storage", Culture);
            }
        }
    }
}
