namespace SybeNix.WebMvcApplication.Localization {
    public partial class WorkflowText {
        public static global::System.Globalization.CultureInfo Culture {get; set;}
        public static string AdminWeb_ActiveThreadCount {
            get {
                return ResourceManager.GetString("AdminWeb_ActiveThreadCount", Culture);
            }
        }
        public static string AdminWeb_AddCount {
            get {
                return ResourceManager.GetString("AdminWeb_AddCount", Culture);
            }
        }
        public static string AdminWeb_AiManagementDescription {
            get {
                return ResourceManager.GetString("AdminWeb_AiManagementDescription", Culture);
            }
        }
        public static string AdminWeb_Authentication {
            get {
                return ResourceManager.GetString("AdminWeb_Authentication", Culture);
            }
        }
        public static string AdminWeb_AvailableMoveDirections {
            get {
                return ResourceManager.GetString("AdminWeb_AvailableMoveDirections", Culture);
            }
        }
        public static string AdminWeb_AvailableVersion {
            get {
                return ResourceManager.GetString("AdminWeb_AvailableVersion", Culture);
            }
        }
        public static string AdminWeb_Back {
            get {
                return ResourceManager.GetString("AdminWeb_Back", Culture);
            }
        }
        public static string AdminWeb_Breadcrumb {
            get {
                return ResourceManager.GetString("AdminWeb_Breadcrumb", Culture);
            }
        }
        public static string AdminWeb_BuildDate {
            get {
                return ResourceManager.GetString("AdminWeb_BuildDate", Culture);
            }
        }
        public static string AdminWeb_CheckProjectMove {
            get {
                return ResourceManager.GetString("AdminWeb_CheckProjectMove", Culture);
            }
        }
        public static string AdminWeb_CheckProjectMoveTitle {
            get {
                return ResourceManager.GetString("AdminWeb_CheckProjectMoveTitle", Culture);
            }
        }
        public static string AdminWeb_CheckedAt {
            get {
                return ResourceManager.GetString("AdminWeb_CheckedAt", Culture);
            }
        }
        public static string AdminWeb_CleanupCaches {
            get {
                return ResourceManager.GetString("AdminWeb_CleanupCaches", Culture);
            }
        }
        public static string AdminWeb_CleanupCachesConfirmation {
            get {
                return ResourceManager.GetString("AdminWeb_CleanupCachesConfirmation", Culture);
            }
        }
        public static string AdminWeb_ClearOpenedProjects {
            get {
                return ResourceManager.GetString("AdminWeb_ClearOpenedProjects", Culture);
            }
        }
        public static string AdminWeb_ClearOpenedProjectsConfirmation {
            get {
                return ResourceManager.GetString("AdminWeb_ClearOpenedProjectsConfirmation", Culture);
            }
        }
        public static string AdminWeb_ClientVersionReported {
            get {
                return ResourceManager.GetString("AdminWeb_ClientVersionReported", Culture);
            }
        }
        public static string AdminWeb_CompletedWorkItems {
            get {
                return ResourceManager.GetString("AdminWeb_CompletedWorkItems", Culture);
            }
        }
        public static string AdminWeb_ConfigureTarget {
            get {
                return ResourceManager.GetString("AdminWeb_ConfigureTarget", Culture);
            }
        }
        public static string AdminWeb_CreateNewProject {
            get {
                return ResourceManager.GetString("AdminWeb_CreateNewProject", Culture);
            }
        }
        public static string AdminWeb_CreateProjectFromTemplateHint {
            get {
                return ResourceManager.GetString("AdminWeb_CreateProjectFromTemplateHint", Culture);
            }
        }
        public static string AdminWeb_CreateSqlDatabaseHint {
            get {
                return ResourceManager.GetString("AdminWeb_CreateSqlDatabaseHint", Culture);
            }
        }
        public static string AdminWeb_CreateSqlDatabaseIfNeeded {
            get {
                return ResourceManager.GetString("AdminWeb_CreateSqlDatabaseIfNeeded", Culture);
            }
        }
        public static string AdminWeb_Dashboard {
            get {
                return ResourceManager.GetString("AdminWeb_Dashboard", Culture);
            }
        }
        public static string AdminWeb_Database {
            get {
                return ResourceManager.GetString("AdminWeb_Database", Culture);
            }
        }
        public static string AdminWeb_DirectDownload {
            get {
                return ResourceManager.GetString("AdminWeb_DirectDownload", Culture);
            }
        }
        public static string AdminWeb_EvaluatedProjects {
            get {
                return ResourceManager.GetString("AdminWeb_EvaluatedProjects", Culture);
            }
        }
        public static string AdminWeb_ExecuteMove {
            get {
                return ResourceManager.GetString("AdminWeb_ExecuteMove", Culture);
            }
        }
        public static string AdminWeb_FileVersion {
            get {
                return ResourceManager.GetString("AdminWeb_FileVersion", Culture);
            }
        }
        public static string AdminWeb_FillWithExampleData {
            get {
                return ResourceManager.GetString("AdminWeb_FillWithExampleData", Culture);
            }
        }
        public static string AdminWeb_HitCount {
            get {
                return ResourceManager.GetString("AdminWeb_HitCount", Culture);
            }
        }
        public static string AdminWeb_InspectProject {
            get {
                return ResourceManager.GetString("AdminWeb_InspectProject", Culture);
            }
        }
        public static string AdminWeb_InvalidProjectFolderName {
            get {
                return ResourceManager.GetString("AdminWeb_InvalidProjectFolderName", Culture);
            }
        }
        public static string AdminWeb_ItemsInCache {
            get {
                return ResourceManager.GetString("AdminWeb_ItemsInCache", Culture);
            }
        }
        public static string AdminWeb_LiveStatistics {
            get {
                return ResourceManager.GetString("AdminWeb_LiveStatistics", Culture);
            }
        }
        public static string AdminWeb_LiveStatisticsDescription {
            get {
                return ResourceManager.GetString("AdminWeb_LiveStatisticsDescription", Culture);
            }
        }
        public static string AdminWeb_LocalBridgeExtension {
            get {
                return ResourceManager.GetString("AdminWeb_LocalBridgeExtension", Culture);
            }
        }
        public static string AdminWeb_LocalBridgeExtensionDescription {
            get {
                return ResourceManager.GetString("AdminWeb_LocalBridgeExtensionDescription", Culture);
            }
        }
        public static string AdminWeb_McpApiKeys {
            get {
                return ResourceManager.GetString("AdminWeb_McpApiKeys", Culture);
            }
        }
        public static string AdminWeb_McpApiKeysDescription {
            get {
                return ResourceManager.GetString("AdminWeb_McpApiKeysDescription", Culture);
            }
        }
        public static string AdminWeb_MissCount {
            get {
                return ResourceManager.GetString("AdminWeb_MissCount", Culture);
            }
        }
        public static string AdminWeb_MoveRequiresValidatedTarget {
            get {
                return ResourceManager.GetString("AdminWeb_MoveRequiresValidatedTarget", Culture);
            }
        }
        public static string AdminWeb_NotCheckedYet {
            get {
                return ResourceManager.GetString("AdminWeb_NotCheckedYet", Culture);
            }
        }
        public static string AdminWeb_Open {
            get {
                return ResourceManager.GetString("AdminWeb_Open", Culture);
            }
        }
        public static string AdminWeb_OpenExistingProject {
            get {
                return ResourceManager.GetString("AdminWeb_OpenExistingProject", Culture);
            }
        }
        public static string AdminWeb_OpenExternally {
            get {
                return ResourceManager.GetString("AdminWeb_OpenExternally", Culture);
            }
        }
        public static string AdminWeb_OpenStandardExampleProject {
            get {
                return ResourceManager.GetString("AdminWeb_OpenStandardExampleProject", Culture);
            }
        }
        public static string AdminWeb_OpenStandardExampleProjectHint {
            get {
                return ResourceManager.GetString("AdminWeb_OpenStandardExampleProjectHint", Culture);
            }
        }
        public static string AdminWeb_OpenedProjects {
            get {
                return ResourceManager.GetString("AdminWeb_OpenedProjects", Culture);
            }
        }
        public static string AdminWeb_OpenedProjectsDashboardDescription {
            get {
                return ResourceManager.GetString("AdminWeb_OpenedProjectsDashboardDescription", Culture);
            }
        }
        public static string AdminWeb_Password {
            get {
                return ResourceManager.GetString("AdminWeb_Password", Culture);
            }
        }
        public static string AdminWeb_Project {
            get {
                return ResourceManager.GetString("AdminWeb_Project", Culture);
            }
        }
        public static string AdminWeb_ProjectBackupConfirmed {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectBackupConfirmed", Culture);
            }
        }
        public static string AdminWeb_ProjectBackupFunctions {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectBackupFunctions", Culture);
            }
        }
        public static string AdminWeb_ProjectBackupFunctionsHint {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectBackupFunctionsHint", Culture);
            }
        }
        public static string AdminWeb_ProjectClientsConfirmed {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectClientsConfirmed", Culture);
            }
        }
        public static string AdminWeb_ProjectCloseHint {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectCloseHint", Culture);
            }
        }
        public static string AdminWeb_ProjectConfirmRequired {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectConfirmRequired", Culture);
            }
        }
        public static string AdminWeb_ProjectCreated {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectCreated", Culture);
            }
        }
        public static string AdminWeb_ProjectCurrent {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectCurrent", Culture);
            }
        }
        public static string AdminWeb_ProjectFolder {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectFolder", Culture);
            }
        }
        public static string AdminWeb_ProjectFolderAlreadyExists {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectFolderAlreadyExists", Culture);
            }
        }
        public static string AdminWeb_ProjectFolderExcluded {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectFolderExcluded", Culture);
            }
        }
        public static string AdminWeb_ProjectFolderPathHint {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectFolderPathHint", Culture);
            }
        }
        public static string AdminWeb_ProjectFeatures {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectFeatures", Culture);
            }
        }
        public static string AdminWeb_ProjectFeaturesSaveFailed {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectFeaturesSaveFailed", Culture);
            }
        }
        public static string AdminWeb_ProjectInspectionFailed {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectInspectionFailed", Culture);
            }
        }
        public static string AdminWeb_ProjectMaintenance {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectMaintenance", Culture);
            }
        }
        public static string AdminWeb_ProjectMaintenanceBusy {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectMaintenanceBusy", Culture);
            }
        }
        public static string AdminWeb_ProjectMaintenanceDescription {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectMaintenanceDescription", Culture);
            }
        }
        public static string AdminWeb_ProjectMaintenancePreparation {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectMaintenancePreparation", Culture);
            }
        }
        public static string AdminWeb_ProjectMcpApiKeys {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectMcpApiKeys", Culture);
            }
        }
        public static string AdminWeb_ProjectMcpApiKeysDescription {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectMcpApiKeysDescription", Culture);
            }
        }
        public static string AdminWeb_ProjectMoveChecking {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectMoveChecking", Culture);
            }
        }
        public static string AdminWeb_ProjectNewer {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectNewer", Culture);
            }
        }
        public static string AdminWeb_ProjectSchema {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectSchema", Culture);
            }
        }
        public static string AdminWeb_ProjectTargetSchema {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectTargetSchema", Culture);
            }
        }
        public static string AdminWeb_ProjectTemplateMissing {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectTemplateMissing", Culture);
            }
        }
        public static string AdminWeb_ProjectUpgradeConfirmation {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectUpgradeConfirmation", Culture);
            }
        }
        public static string AdminWeb_ProjectUpgradeFailed {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectUpgradeFailed", Culture);
            }
        }
        public static string AdminWeb_ProjectUpgradeRequired {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectUpgradeRequired", Culture);
            }
        }
        public static string AdminWeb_ProjectUpgradeSucceeded {
            get {
                return ResourceManager.GetString("AdminWeb_ProjectUpgradeSucceeded", Culture);
            }
        }
        public static string AdminWeb_QueueItems {
            get {
                return ResourceManager.GetString("AdminWeb_QueueItems", Culture);
            }
        }
        public static string AdminWeb_QueueLog {
            get {
                return ResourceManager.GetString("AdminWeb_QueueLog", Culture);
            }
        }
        public static string AdminWeb_QueuedWorkItems {
            get {
                return ResourceManager.GetString("AdminWeb_QueuedWorkItems", Culture);
            }
        }
        public static string AdminWeb_Refresh {
            get {
                return ResourceManager.GetString("AdminWeb_Refresh", Culture);
            }
        }
        public static string AdminWeb_RemoveCount {
            get {
                return ResourceManager.GetString("AdminWeb_RemoveCount", Culture);
            }
        }
        public static string AdminWeb_ScavengeRunCount {
            get {
                return ResourceManager.GetString("AdminWeb_ScavengeRunCount", Culture);
            }
        }
        public static string AdminWeb_Server {
            get {
                return ResourceManager.GetString("AdminWeb_Server", Culture);
            }
        }
        public static string AdminWeb_SourceDatabase {
            get {
                return ResourceManager.GetString("AdminWeb_SourceDatabase", Culture);
            }
        }
        public static string AdminWeb_SqlServerAuthentication {
            get {
                return ResourceManager.GetString("AdminWeb_SqlServerAuthentication", Culture);
            }
        }
        public static string AdminWeb_StartCheckHint {
            get {
                return ResourceManager.GetString("AdminWeb_StartCheckHint", Culture);
            }
        }
        public static string AdminWeb_TargetValidationHint {
            get {
                return ResourceManager.GetString("AdminWeb_TargetValidationHint", Culture);
            }
        }
        public static string AdminWeb_ThreadsInUseCount {
            get {
                return ResourceManager.GetString("AdminWeb_ThreadsInUseCount", Culture);
            }
        }
        public static string AdminWeb_UnreadableProjects {
            get {
                return ResourceManager.GetString("AdminWeb_UnreadableProjects", Culture);
            }
        }
        public static string AdminWeb_UpdateCheckDescription {
            get {
                return ResourceManager.GetString("AdminWeb_UpdateCheckDescription", Culture);
            }
        }
        public static string AdminWeb_UpdateCheckIntro {
            get {
                return ResourceManager.GetString("AdminWeb_UpdateCheckIntro", Culture);
            }
        }
        public static string AdminWeb_UpdateInformation {
            get {
                return ResourceManager.GetString("AdminWeb_UpdateInformation", Culture);
            }
        }
        public static string AdminWeb_Updated {
            get {
                return ResourceManager.GetString("AdminWeb_Updated", Culture);
            }
        }
        public static string AdminWeb_UpgradeCancel {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeCancel", Culture);
            }
        }
        public static string AdminWeb_UpgradeChecking {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeChecking", Culture);
            }
        }
        public static string AdminWeb_UpgradeClose {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeClose", Culture);
            }
        }
        public static string AdminWeb_UpgradeConnectionLost {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeConnectionLost", Culture);
            }
        }
        public static string AdminWeb_UpgradeProject {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeProject", Culture);
            }
        }
        public static string AdminWeb_UpgradeRefreshFailed {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeRefreshFailed", Culture);
            }
        }
        public static string AdminWeb_UpgradeRunning {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeRunning", Culture);
            }
        }
        public static string AdminWeb_UpgradeUnknown {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeUnknown", Culture);
            }
        }
        public static string AdminWeb_UpgradeVerifying {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeVerifying", Culture);
            }
        }
        public static string AdminWeb_UpgradeWaiting {
            get {
                return ResourceManager.GetString("AdminWeb_UpgradeWaiting", Culture);
            }
        }
        public static string AdminWeb_UserName {
            get {
                return ResourceManager.GetString("AdminWeb_UserName", Culture);
            }
        }
        public static string AdminWeb_ValidateConfiguration {
            get {
                return ResourceManager.GetString("AdminWeb_ValidateConfiguration", Culture);
            }
        }
        public static string AdminWeb_Version {
            get {
                return ResourceManager.GetString("AdminWeb_Version", Culture);
            }
        }
        public static string AdminWeb_VistaDbProjectFile {
            get {
                return ResourceManager.GetString("AdminWeb_VistaDbProjectFile", Culture);
            }
        }
        public static string AdminWeb_WindowsAuthentication {
            get {
                return ResourceManager.GetString("AdminWeb_WindowsAuthentication", Culture);
            }
        }
        public static string AdminWeb_WorkItemGroups {
            get {
                return ResourceManager.GetString("AdminWeb_WorkItemGroups", Culture);
            }
        }
        public static string AiActionSettings_AdminMcpIntro {
            get {
                return ResourceManager.GetString("AiActionSettings_AdminMcpIntro", Culture);
            }
        }
        public static string AiActionSettings_Disabled {
            get {
                return ResourceManager.GetString("AiActionSettings_Disabled", Culture);
            }
        }
        public static string AiActionSettings_EnableForProject {
            get {
                return ResourceManager.GetString("AiActionSettings_EnableForProject", Culture);
            }
        }
        public static string AiActionSettings_EnableGlobally {
            get {
                return ResourceManager.GetString("AiActionSettings_EnableGlobally", Culture);
            }
        }
        public static string AiActionSettings_Enabled {
            get {
                return ResourceManager.GetString("AiActionSettings_Enabled", Culture);
            }
        }
        public static string AiActionSettings_GlobalApprovalManagedInAiAdministration {
            get {
                return ResourceManager.GetString("AiActionSettings_GlobalApprovalManagedInAiAdministration", Culture);
            }
        }
        public static string AiActionSettings_GlobalApprovalRequired {
            get {
                return ResourceManager.GetString("AiActionSettings_GlobalApprovalRequired", Culture);
            }
        }
        public static string AiActionSettings_GlobalDescription {
            get {
                return ResourceManager.GetString("AiActionSettings_GlobalDescription", Culture);
            }
        }
        public static string AiActionSettings_ManageGlobalApproval {
            get {
                return ResourceManager.GetString("AiActionSettings_ManageGlobalApproval", Culture);
            }
        }
        public static string AiActionSettings_McpApiKeysTitle {
            get {
                return ResourceManager.GetString("AiActionSettings_McpApiKeysTitle", Culture);
            }
        }
        public static string AiActionSettings_ProjectDescription {
            get {
                return ResourceManager.GetString("AiActionSettings_ProjectDescription", Culture);
            }
        }
        public static string AiActionSettings_ProjectMcpIntro {
            get {
                return ResourceManager.GetString("AiActionSettings_ProjectMcpIntro", Culture);
            }
        }
        public static string AiActionSettings_ProjectSettingsDescription {
            get {
                return ResourceManager.GetString("AiActionSettings_ProjectSettingsDescription", Culture);
            }
        }
        public static string AiActionSettings_ProjectSettingsTitle {
            get {
                return ResourceManager.GetString("AiActionSettings_ProjectSettingsTitle", Culture);
            }
        }
        public static string AiActionSettings_ProtectionLayers {
            get {
                return ResourceManager.GetString("AiActionSettings_ProtectionLayers", Culture);
            }
        }
        public static string AiActionSettings_Title {
            get {
                return ResourceManager.GetString("AiActionSettings_Title", Culture);
            }
        }
        public static string AiFeedback_Cancel {
            get {
                return ResourceManager.GetString("AiFeedback_Cancel", Culture);
            }
        }
        public static string AiFeedback_ChooseReason {
            get {
                return ResourceManager.GetString("AiFeedback_ChooseReason", Culture);
            }
        }
        public static string AiFeedback_Helpful {
            get {
                return ResourceManager.GetString("AiFeedback_Helpful", Culture);
            }
        }
        public static string AiFeedback_Invalid {
            get {
                return ResourceManager.GetString("AiFeedback_Invalid", Culture);
            }
        }
        public static string AiFeedback_NotHelpful {
            get {
                return ResourceManager.GetString("AiFeedback_NotHelpful", Culture);
            }
        }
        public static string AiFeedback_Privacy {
            get {
                return ResourceManager.GetString("AiFeedback_Privacy", Culture);
            }
        }
        public static string AiFeedback_Prompt {
            get {
                return ResourceManager.GetString("AiFeedback_Prompt", Culture);
            }
        }
        public static string AiFeedback_Reason {
            get {
                return ResourceManager.GetString("AiFeedback_Reason", Culture);
            }
        }
        public static string AiFeedback_Reason_ActionFailed {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_ActionFailed", Culture);
            }
        }
        public static string AiFeedback_Reason_Incomplete {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_Incomplete", Culture);
            }
        }
        public static string AiFeedback_Reason_Misunderstood {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_Misunderstood", Culture);
            }
        }
        public static string AiFeedback_Reason_Other {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_Other", Culture);
            }
        }
        public static string AiFeedback_Reason_Overstated {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_Overstated", Culture);
            }
        }
        public static string AiFeedback_Reason_TooVerbose {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_TooVerbose", Culture);
            }
        }
        public static string AiFeedback_Reason_UnsuitableSource {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_UnsuitableSource", Culture);
            }
        }
        public static string AiFeedback_Reason_WrongScope {
            get {
                return ResourceManager.GetString("AiFeedback_Reason_WrongScope", Culture);
            }
        }
        public static string AiFeedback_Removed {
            get {
                return ResourceManager.GetString("AiFeedback_Removed", Culture);
            }
        }
        public static string AiFeedback_SaveFailed {
            get {
                return ResourceManager.GetString("AiFeedback_SaveFailed", Culture);
            }
        }
        public static string AiFeedback_Saved {
            get {
                return ResourceManager.GetString("AiFeedback_Saved", Culture);
            }
        }
        public static string AiFeedback_WhyNotHelpful {
            get {
                return ResourceManager.GetString("AiFeedback_WhyNotHelpful", Culture);
            }
        }
        public static string AiProviderSetup_AccessDecision {
            get {
                return ResourceManager.GetString("AiProviderSetup_AccessDecision", Culture);
            }
        }
        public static string AiProviderSetup_AccessDecision_2 {
            get {
                return ResourceManager.GetString("AiProviderSetup_AccessDecision_2", Culture);
            }
        }
        public static string AiProviderSetup_AccessForProjectUsers {
            get {
                return ResourceManager.GetString("AiProviderSetup_AccessForProjectUsers", Culture);
            }
        }
        public static string AiProviderSetup_AccessRuleSaved {
            get {
                return ResourceManager.GetString("AiProviderSetup_AccessRuleSaved", Culture);
            }
        }
        public static string AiProviderSetup_Actions {
            get {
                return ResourceManager.GetString("AiProviderSetup_Actions", Culture);
            }
        }
        public static string AiProviderSetup_ActivateProfile {
            get {
                return ResourceManager.GetString("AiProviderSetup_ActivateProfile", Culture);
            }
        }
        public static string AiProviderSetup_Activation {
            get {
                return ResourceManager.GetString("AiProviderSetup_Activation", Culture);
            }
        }
        public static string AiProviderSetup_ActivationAfterSuccessfulProbe {
            get {
                return ResourceManager.GetString("AiProviderSetup_ActivationAfterSuccessfulProbe", Culture);
            }
        }
        public static string AiProviderSetup_Active {
            get {
                return ResourceManager.GetString("AiProviderSetup_Active", Culture);
            }
        }
        public static string AiProviderSetup_AddRule {
            get {
                return ResourceManager.GetString("AiProviderSetup_AddRule", Culture);
            }
        }
        public static string AiProviderSetup_AdminTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_AdminTitle", Culture);
            }
        }
        public static string AiProviderSetup_Administrator {
            get {
                return ResourceManager.GetString("AiProviderSetup_Administrator", Culture);
            }
        }
        public static string AiProviderSetup_Advanced {
            get {
                return ResourceManager.GetString("AiProviderSetup_Advanced", Culture);
            }
        }
        public static string AiProviderSetup_AiAccess {
            get {
                return ResourceManager.GetString("AiProviderSetup_AiAccess", Culture);
            }
        }
        public static string AiProviderSetup_AiAccessFor {
            get {
                return ResourceManager.GetString("AiProviderSetup_AiAccessFor", Culture);
            }
        }
        public static string AiProviderSetup_AiInstallationStatus {
            get {
                return ResourceManager.GetString("AiProviderSetup_AiInstallationStatus", Culture);
            }
        }
        public static string AiProviderSetup_AiInstallationStatus_2 {
            get {
                return ResourceManager.GetString("AiProviderSetup_AiInstallationStatus_2", Culture);
            }
        }
        public static string AiProviderSetup_AiMustBeEnabledForProbe {
            get {
                return ResourceManager.GetString("AiProviderSetup_AiMustBeEnabledForProbe", Culture);
            }
        }
        public static string AiProviderSetup_AiPermissionsTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_AiPermissionsTitle", Culture);
            }
        }
        public static string AiProviderSetup_Allow {
            get {
                return ResourceManager.GetString("AiProviderSetup_Allow", Culture);
            }
        }
        public static string AiProviderSetup_AllowContentLogging {
            get {
                return ResourceManager.GetString("AiProviderSetup_AllowContentLogging", Culture);
            }
        }
        public static string AiProviderSetup_AllowExternalAiTraffic {
            get {
                return ResourceManager.GetString("AiProviderSetup_AllowExternalAiTraffic", Culture);
            }
        }
        public static string AiProviderSetup_AllowExternalTrafficFirst {
            get {
                return ResourceManager.GetString("AiProviderSetup_AllowExternalTrafficFirst", Culture);
            }
        }
        public static string AiProviderSetup_AllowPerRequestProfileOverride {
            get {
                return ResourceManager.GetString("AiProviderSetup_AllowPerRequestProfileOverride", Culture);
            }
        }
        public static string AiProviderSetup_AnthropicBalancedDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnthropicBalancedDescription", Culture);
            }
        }
        public static string AiProviderSetup_AnthropicDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnthropicDescription", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmApiKeyHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmApiKeyHint", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmApiKeyRequired {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmApiKeyRequired", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmGuidanceIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmGuidanceIntro", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmGuidanceTitle {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmGuidanceTitle", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmLocalityHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmLocalityHint", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmNetworkHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmNetworkHint", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmTemplateDescription", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmTemplateName", Culture);
            }
        }
        public static string AiProviderSetup_AnythingLlmWorkspaceHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_AnythingLlmWorkspaceHint", Culture);
            }
        }
        public static string AiProviderSetup_ApiKey {
            get {
                return ResourceManager.GetString("AiProviderSetup_ApiKey", Culture);
            }
        }
        public static string AiProviderSetup_ApiKeyAuthentication {
            get {
                return ResourceManager.GetString("AiProviderSetup_ApiKeyAuthentication", Culture);
            }
        }
        public static string AiProviderSetup_ApiKeyHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_ApiKeyHint", Culture);
            }
        }
        public static string AiProviderSetup_ApiMode {
            get {
                return ResourceManager.GetString("AiProviderSetup_ApiMode", Culture);
            }
        }
        public static string AiProviderSetup_ApprovedModelCapabilities {
            get {
                return ResourceManager.GetString("AiProviderSetup_ApprovedModelCapabilities", Culture);
            }
        }
        public static string AiProviderSetup_ApprovedModelCapabilitiesIntro {
            get {
                return ResourceManager.GetString("AiProviderSetup_ApprovedModelCapabilitiesIntro", Culture);
            }
        }
        public static string AiProviderSetup_Authentication {
            get {
                return ResourceManager.GetString("AiProviderSetup_Authentication", Culture);
            }
        }
        public static string AiProviderSetup_AzureDeploymentTemplateDescription {
            get {
                return ResourceManager.GetString("AiProviderSetup_AzureDeploymentTemplateDescription", Culture);
            }
        }
        public static string AiProviderSetup_AzureDeploymentTemplateName {
            get {
                return ResourceManager.GetString("AiProviderSetup_AzureDeploymentTemplateName", Culture);
            }
        }
        public static string AiProviderSetup_AzureEndpointHint {
            get {
                return ResourceManager.GetString("AiProviderSetup_AzureEndpointHint", Culture);
            }
        }
    }
}
