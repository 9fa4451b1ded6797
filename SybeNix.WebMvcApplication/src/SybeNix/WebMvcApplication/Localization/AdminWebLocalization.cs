/*
 * Exposes the captions of the admin pages as static read-only properties, most of which forward to
 * a WorkflowText member with the AdminWeb_ prefix, while a few return fixed literals that are the
 * same in every language. The class holds no state: each getter reads its source again on every
 * access, so a view gets whatever WorkflowText yields at render time. Six methods insert one
 * argument into a resource template with string.Format, two with CurrentCulture and four with
 * CurrentUICulture as format provider. Two captions are looked up by key string through
 * WorkflowText.ResourceManager instead of a typed member.
 */
using System.Globalization;
using RuntimeWebMain.AI.Feedback;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Liefert die Oberflächentexte der Administrationsseiten.
/// </summary>
public static class AdminWebLocalization
{
    /// <summary>
    /// These are getters rather than initialized static fields, so the text is fetched from
    /// WorkflowText on every read and whatever it returns at that moment is used; storing the
    /// result in a static field would keep the first value ever read for all later requests.
    /// </summary>
    public static string Breadcrumb { get { return WorkflowText.AdminWeb_Breadcrumb; } }
    public static string Back { get { return WorkflowText.AdminWeb_Back; } }
    /// <summary>
    /// Not localized: the unit suffix is a literal and stays the same in every UI language, as do
    /// the other literal-returning properties below such as SHA-256, SQL-Cache, ThreadPool,
    /// ProjectUniqueID and Backend.
    /// </summary>
    public static string SecondsAbbreviation { get { return "s"; } }
    public static string Sha256 { get { return "SHA-256"; } }
    /// <summary>
    /// Returns a configuration key path rather than display text, written with colon-separated
    /// segments in the form .NET configuration uses for nested sections, so it is not translated.
    /// </summary>
    public static string LocalBridgePublicBaseUrlSetting { get { return "AppSettings:LocalBridgeExtension:PublicBaseUrl"; } }
    public static string AiManagementDescription { get { return WorkflowText.AdminWeb_AiManagementDescription; } }
    public static string OpenedProjects { get { return WorkflowText.AdminWeb_OpenedProjects; } }
    /// <summary>
    /// Inserts count at the template's {0} with CurrentUICulture as provider, so count 3 yields the
    /// template with 3 in place of the placeholder; the provider only affects how the int is
    /// written, such as its negative sign. A translated template that refers to {1} or higher makes
    /// string.Format throw FormatException, because only one argument is passed.
    /// </summary>
    public static string OpenedProjectsDashboardDescription(int count) { return string.Format(CultureInfo.CurrentUICulture, WorkflowText.AdminWeb_OpenedProjectsDashboardDescription, count); }
    public static string McpApiKeys { get { return WorkflowText.AdminWeb_McpApiKeys; } }
    public static string McpApiKeysDescription { get { return WorkflowText.AdminWeb_McpApiKeysDescription; } }
    public static string ProjectMcpApiKeys { get { return WorkflowText.AdminWeb_ProjectMcpApiKeys; } }
    public static string ProjectMcpApiKeysDescription { get { return WorkflowText.AdminWeb_ProjectMcpApiKeysDescription; } }
    public static string LiveStatistics { get { return WorkflowText.AdminWeb_LiveStatistics; } }
    public static string LiveStatisticsDescription { get { return WorkflowText.AdminWeb_LiveStatisticsDescription; } }
    public static string UpdateCheckDescription { get { return WorkflowText.AdminWeb_UpdateCheckDescription; } }
    public static string LocalBridgeExtension { get { return WorkflowText.AdminWeb_LocalBridgeExtension; } }
    public static string LocalBridgeExtensionDescription { get { return WorkflowText.AdminWeb_LocalBridgeExtensionDescription; } }
    public static string Dashboard { get { return WorkflowText.AdminWeb_Dashboard; } }
    public static string Updated { get { return WorkflowText.AdminWeb_Updated; } }
    public static string Refresh { get { return WorkflowText.AdminWeb_Refresh; } }
    public static string CleanupCaches { get { return WorkflowText.AdminWeb_CleanupCaches; } }
    public static string CleanupCachesConfirmation { get { return WorkflowText.AdminWeb_CleanupCachesConfirmation; } }
    /// <summary>
    /// Fixed label, kept identical across languages.
    /// </summary>
    public static string SqlCache { get { return "SQL-Cache"; } }
    public static string HitCount { get { return WorkflowText.AdminWeb_HitCount; } }
    public static string MissCount { get { return WorkflowText.AdminWeb_MissCount; } }
    public static string ItemsInCache { get { return WorkflowText.AdminWeb_ItemsInCache; } }
    public static string AddCount { get { return WorkflowText.AdminWeb_AddCount; } }
    public static string RemoveCount { get { return WorkflowText.AdminWeb_RemoveCount; } }
    public static string ScavengeRunCount { get { return WorkflowText.AdminWeb_ScavengeRunCount; } }
    public static string EvaluatedProjects { get { return WorkflowText.AdminWeb_EvaluatedProjects; } }
    public static string UnreadableProjects { get { return WorkflowText.AdminWeb_UnreadableProjects; } }
    /// <summary>
    /// Literal label naming the thread pool section, not translated.
    /// </summary>
    public static string ThreadPool { get { return "ThreadPool"; } }
    public static string ActiveThreadCount { get { return WorkflowText.AdminWeb_ActiveThreadCount; } }
    public static string ThreadsInUseCount { get { return WorkflowText.AdminWeb_ThreadsInUseCount; } }
    public static string QueuedWorkItems { get { return WorkflowText.AdminWeb_QueuedWorkItems; } }
    public static string CompletedWorkItems { get { return WorkflowText.AdminWeb_CompletedWorkItems; } }
    public static string WorkItemGroups { get { return WorkflowText.AdminWeb_WorkItemGroups; } }
    public static string QueueItems { get { return WorkflowText.AdminWeb_QueueItems; } }
    public static string QueueLog { get { return WorkflowText.AdminWeb_QueueLog; } }
    public static string ClearOpenedProjectsConfirmation { get { return WorkflowText.AdminWeb_ClearOpenedProjectsConfirmation; } }
    public static string ClearOpenedProjects { get { return WorkflowText.AdminWeb_ClearOpenedProjects; } }
    public static string CreateNewProject { get { return WorkflowText.AdminWeb_CreateNewProject; } }
    public static string CreateProjectFromTemplateHint { get { return WorkflowText.AdminWeb_CreateProjectFromTemplateHint; } }
    /// <summary>
    /// Uses CurrentCulture rather than the CurrentUICulture of the neighbouring methods, but since
    /// path is a string the provider does not change how it is rendered, and a null path is
    /// inserted as an empty string. As with every formatting method here, the template may only
    /// reference index 0.
    /// </summary>
    public static string ProjectTemplateMissing(string path) { return string.Format(CultureInfo.CurrentCulture, WorkflowText.AdminWeb_ProjectTemplateMissing, path); }
    /// <summary>
    /// Same pattern as ProjectTemplateMissing: name is inserted verbatim, and a null name becomes
    /// an empty string.
    /// </summary>
    public static string ProjectCreated(string name) { return string.Format(CultureInfo.CurrentCulture, WorkflowText.AdminWeb_ProjectCreated, name); }
    public static string InvalidProjectFolderName { get { return WorkflowText.AdminWeb_InvalidProjectFolderName; } }
    public static string ProjectFolderAlreadyExists { get { return WorkflowText.AdminWeb_ProjectFolderAlreadyExists; } }
    public static string ProjectFolderExcluded { get { return WorkflowText.AdminWeb_ProjectFolderExcluded; } }
    public static string FillWithExampleData { get { return WorkflowText.AdminWeb_FillWithExampleData; } }
    public static string OpenExistingProject { get { return WorkflowText.AdminWeb_OpenExistingProject; } }
    public static string ProjectFolder { get { return WorkflowText.AdminWeb_ProjectFolder; } }
    public static string ProjectFolderPathHint { get { return WorkflowText.AdminWeb_ProjectFolderPathHint; } }
    public static string Open { get { return WorkflowText.AdminWeb_Open; } }
    public static string OpenStandardExampleProject { get { return WorkflowText.AdminWeb_OpenStandardExampleProject; } }
    public static string OpenStandardExampleProjectHint { get { return WorkflowText.AdminWeb_OpenStandardExampleProjectHint; } }
    /// <summary>
    /// Returns the identifier name itself as a literal, so this label reads the same in all
    /// languages.
    /// </summary>
    public static string ProjectUniqueId { get { return "ProjectUniqueID"; } }
    public static string CheckProjectMove { get { return WorkflowText.AdminWeb_CheckProjectMove; } }
    public static string CheckProjectMoveTitle { get { return WorkflowText.AdminWeb_CheckProjectMoveTitle; } }
    public static string ProjectMoveChecking { get { return WorkflowText.AdminWeb_ProjectMoveChecking; } }
    public static string Project { get { return WorkflowText.AdminWeb_Project; } }
    public static string SourceDatabase { get { return WorkflowText.AdminWeb_SourceDatabase; } }
    public static string AvailableMoveDirections { get { return WorkflowText.AdminWeb_AvailableMoveDirections; } }
    public static string ConfigureTarget { get { return WorkflowText.AdminWeb_ConfigureTarget; } }
    public static string TargetValidationHint { get { return WorkflowText.AdminWeb_TargetValidationHint; } }
    public static string VistaDbProjectFile { get { return WorkflowText.AdminWeb_VistaDbProjectFile; } }
    public static string Server { get { return WorkflowText.AdminWeb_Server; } }
    public static string Database { get { return WorkflowText.AdminWeb_Database; } }
    public static string Authentication { get { return WorkflowText.AdminWeb_Authentication; } }
    public static string WindowsAuthentication { get { return WorkflowText.AdminWeb_WindowsAuthentication; } }
    public static string SqlServerAuthentication { get { return WorkflowText.AdminWeb_SqlServerAuthentication; } }
    public static string UserName { get { return WorkflowText.AdminWeb_UserName; } }
    public static string Password { get { return WorkflowText.AdminWeb_Password; } }
    public static string CreateSqlDatabaseIfNeeded { get { return WorkflowText.AdminWeb_CreateSqlDatabaseIfNeeded; } }
    public static string CreateSqlDatabaseHint { get { return WorkflowText.AdminWeb_CreateSqlDatabaseHint; } }
    public static string ValidateConfiguration { get { return WorkflowText.AdminWeb_ValidateConfiguration; } }
    public static string ExecuteMove { get { return WorkflowText.AdminWeb_ExecuteMove; } }
    public static string MoveRequiresValidatedTarget { get { return WorkflowText.AdminWeb_MoveRequiresValidatedTarget; } }
    public static string ProjectMaintenance { get { return WorkflowText.AdminWeb_ProjectMaintenance; } }
    public static string ProjectMaintenanceDescription { get { return WorkflowText.AdminWeb_ProjectMaintenanceDescription; } }
    public static string InspectProject { get { return WorkflowText.AdminWeb_InspectProject; } }
    public static string UpgradeProject { get { return WorkflowText.AdminWeb_UpgradeProject; } }
    public static string ProjectCurrent { get { return WorkflowText.AdminWeb_ProjectCurrent; } }
    public static string ProjectUpgradeRequired { get { return WorkflowText.AdminWeb_ProjectUpgradeRequired; } }
    public static string ProjectNewer { get { return WorkflowText.AdminWeb_ProjectNewer; } }
    public static string ProjectSchema { get { return WorkflowText.AdminWeb_ProjectSchema; } }
    public static string ProjectTargetSchema { get { return WorkflowText.AdminWeb_ProjectTargetSchema; } }
    /// <summary>
    /// Looked up by key string instead of a typed WorkflowText member, so the compiler does not
    /// check that the resource AdminWeb_MigrateProjectPasswords exists. ResourceManager.GetString
    /// returns null when no resource matches the key in the culture or its fallbacks, and the
    /// trailing ! only silences the nullable warning, so callers receive null in that case. Passing
    /// WorkflowText.Culture makes the lookup use that culture; when it is null, ResourceManager
    /// uses the current UI culture.
    /// </summary>
    public static string MigrateProjectPasswords { get { return WorkflowText.ResourceManager.GetString("AdminWeb_MigrateProjectPasswords", WorkflowText.Culture)!; } }
    /// <summary>
    /// Same key-based lookup as MigrateProjectPasswords; the key string must match the resource
    /// name exactly, and renaming the resource without updating this literal makes the getter
    /// return null.
    /// </summary>
    public static string MigrateProjectPasswordsConfirmation { get { return WorkflowText.ResourceManager.GetString("AdminWeb_MigrateProjectPasswordsConfirmation", WorkflowText.Culture)!; } }
    public static string ProjectMaintenancePreparation { get { return WorkflowText.AdminWeb_ProjectMaintenancePreparation; } }
    public static string ProjectBackupConfirmed { get { return WorkflowText.AdminWeb_ProjectBackupConfirmed; } }
    public static string ProjectClientsConfirmed { get { return WorkflowText.AdminWeb_ProjectClientsConfirmed; } }
    public static string ProjectUpgradeConfirmation { get { return WorkflowText.AdminWeb_ProjectUpgradeConfirmation; } }
    public static string ProjectConfirmRequired { get { return WorkflowText.AdminWeb_ProjectConfirmRequired; } }
    public static string ProjectUpgradeSucceeded { get { return WorkflowText.AdminWeb_ProjectUpgradeSucceeded; } }
    public static string ProjectUpgradeFailed { get { return WorkflowText.AdminWeb_ProjectUpgradeFailed; } }
    public static string ProjectInspectionFailed { get { return WorkflowText.AdminWeb_ProjectInspectionFailed; } }
    public static string ProjectMaintenanceBusy { get { return WorkflowText.AdminWeb_ProjectMaintenanceBusy; } }
    public static string ProjectBackupFunctions { get { return WorkflowText.AdminWeb_ProjectBackupFunctions; } }
    public static string ProjectBackupFunctionsHint { get { return WorkflowText.AdminWeb_ProjectBackupFunctionsHint; } }
    public static string ProjectCloseHint { get { return WorkflowText.AdminWeb_ProjectCloseHint; } }
    public static string UpgradeChecking { get { return WorkflowText.AdminWeb_UpgradeChecking; } }
    public static string UpgradeRunning { get { return WorkflowText.AdminWeb_UpgradeRunning; } }
    public static string UpgradeVerifying { get { return WorkflowText.AdminWeb_UpgradeVerifying; } }
    public static string UpgradeWaiting { get { return WorkflowText.AdminWeb_UpgradeWaiting; } }
    public static string UpgradeConnectionLost { get { return WorkflowText.AdminWeb_UpgradeConnectionLost; } }
    public static string UpgradeUnknown { get { return WorkflowText.AdminWeb_UpgradeUnknown; } }
    public static string UpgradeClose { get { return WorkflowText.AdminWeb_UpgradeClose; } }
    public static string UpgradeCancel { get { return WorkflowText.AdminWeb_UpgradeCancel; } }
    public static string UpgradeRefreshFailed { get { return WorkflowText.AdminWeb_UpgradeRefreshFailed; } }
    public static string UpdateCheckIntro { get { return WorkflowText.AdminWeb_UpdateCheckIntro; } }
    public static string Version { get { return WorkflowText.AdminWeb_Version; } }
    public static string FileVersion { get { return WorkflowText.AdminWeb_FileVersion; } }
    public static string BuildDate { get { return WorkflowText.AdminWeb_BuildDate; } }
    public static string Backend { get { return "Backend"; } }
    /// <summary>
    /// Inserts the version text verbatim; the UI culture provider has no effect on a string
    /// argument, and only placeholder {0} is filled.
    /// </summary>
    public static string AvailableVersion(string version) { return string.Format(CultureInfo.CurrentUICulture, WorkflowText.AdminWeb_AvailableVersion, version); }
    public static string ClientVersionReported(string version) { return string.Format(CultureInfo.CurrentUICulture, WorkflowText.AdminWeb_ClientVersionReported, version); }
    /// <summary>
    /// For a plain {0} item the DateTime is written with the UI culture's general pattern, short
    /// date followed by long time, unless the template itself gives a format such as {0:t}; no time
    /// zone conversion happens here, so the value appears exactly as the caller supplied it.
    /// </summary>
    public static string CheckedAt(DateTime value) { return string.Format(CultureInfo.CurrentUICulture, WorkflowText.AdminWeb_CheckedAt, value); }
    public static string UpdateInformation { get { return WorkflowText.AdminWeb_UpdateInformation; } }
    public static string DirectDownload { get { return WorkflowText.AdminWeb_DirectDownload; } }
    public static string OpenExternally { get { return WorkflowText.AdminWeb_OpenExternally; } }
    public static string NotCheckedYet { get { return WorkflowText.AdminWeb_NotCheckedYet; } }
    public static string StartCheckHint { get { return WorkflowText.AdminWeb_StartCheckHint; } }
}
