namespace SybeNix.WebMvcApplication.Localization {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Von der StronglyTypedResourceBuilder-Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus oder erstellen Sie Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AdminRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
    
        public static string XlsxPreviewModeLabel {
            get {
                return ResourceManager.GetString("XlsxPreviewModeLabel", resourceCulture);
            }
        }
        
        public static string XlsxPreviewModeHtmlTable {
            get {
                return ResourceManager.GetString("XlsxPreviewModeHtmlTable", resourceCulture);
            }
        }
        
        public static string XlsxPreviewModeDevExpressPdf {
            get {
                return ResourceManager.GetString("XlsxPreviewModeDevExpressPdf", resourceCulture);
            }
        }
        
        public static string XlsxPreviewModeHelp {
            get {
                return ResourceManager.GetString("XlsxPreviewModeHelp", resourceCulture);
            }
        }
        
        public static string XlsxPreviewModeInvalid {
            get {
                return ResourceManager.GetString("XlsxPreviewModeInvalid", resourceCulture);
            }
        }
        
        internal AdminRes() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.AdminRes", typeof(AdminRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        public static string AdminPasswordTooShort {
            get {
                return ResourceManager.GetString("AdminPasswordTooShort", resourceCulture);
            }
        }

        public static string AllUsers {
            get {
                return ResourceManager.GetString("AllUsers", resourceCulture);
            }
        }

        public static string ApiKeyPlaceholder {
            get {
                return ResourceManager.GetString("ApiKeyPlaceholder", resourceCulture);
            }
        }

        public static string CopyEncryptedString {
            get {
                return ResourceManager.GetString("CopyEncryptedString", resourceCulture);
            }
        }

        public static string AppearanceTitle {
            get {
                return ResourceManager.GetString("AppearanceTitle", resourceCulture);
            }
        }

        public static string ButtonChangePassword {
            get {
                return ResourceManager.GetString("ButtonChangePassword", resourceCulture);
            }
        }

        public static string BuyLicenseInOnlineShop {
            get {
                return ResourceManager.GetString("BuyLicenseInOnlineShop", resourceCulture);
            }
        }

        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        public static string ConfirmDeleteUserButton {
            get {
                return ResourceManager.GetString("ConfirmDeleteUserButton", resourceCulture);
            }
        }

        public static string ConfirmDeleteUserTitle {
            get {
                return ResourceManager.GetString("ConfirmDeleteUserTitle", resourceCulture);
            }
        }

        public static string CurrentActiveUsers {
            get {
                return ResourceManager.GetString("CurrentActiveUsers", resourceCulture);
            }
        }

        public static string DashboardTitle {
            get {
                return ResourceManager.GetString("DashboardTitle", resourceCulture);
            }
        }

        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }

        public static string Domain {
            get {
                return ResourceManager.GetString("Domain", resourceCulture);
            }
        }

        public static string EMail {
            get {
                return ResourceManager.GetString("EMail", resourceCulture);
            }
        }

        public static string EmptyLicenseNumber {
            get {
                return ResourceManager.GetString("EmptyLicenseNumber", resourceCulture);
            }
        }

        public static string EncryptedString {
            get {
                return ResourceManager.GetString("EncryptedString", resourceCulture);
            }
        }

        public static string EncryptedStringCopied {
            get {
                return ResourceManager.GetString("EncryptedStringCopied", resourceCulture);
            }
        }

        public static string EncryptStringCouldNotBeGenerated {
            get {
                return ResourceManager.GetString("EncryptStringCouldNotBeGenerated", resourceCulture);
            }
        }

        public static string EncryptStringDashboardInfo {
            get {
                return ResourceManager.GetString("EncryptStringDashboardInfo", resourceCulture);
            }
        }

        public static string EncryptStringTitle {
            get {
                return ResourceManager.GetString("EncryptStringTitle", resourceCulture);
            }
        }

        public static string EnterLicenseNumber {
            get {
                return ResourceManager.GetString("EnterLicenseNumber", resourceCulture);
            }
        }

        public static string ErrorWrongPassword {
            get {
                return ResourceManager.GetString("ErrorWrongPassword", resourceCulture);
            }
        }

        public static string FilterUsers {
            get {
                return ResourceManager.GetString("FilterUsers", resourceCulture);
            }
        }

        public static string GotoDashboard {
            get {
                return ResourceManager.GetString("GotoDashboard", resourceCulture);
            }
        }

        public static string HtmlHeadAdditionalInfo {
            get {
                return ResourceManager.GetString("HtmlHeadAdditionalInfo", resourceCulture);
            }
        }

        public static string InitialPasswordRequiredTitle {
            get {
                return ResourceManager.GetString("InitialPasswordRequiredTitle", resourceCulture);
            }
        }

        public static string InitialSettingsTitle {
            get {
                return ResourceManager.GetString("InitialSettingsTitle", resourceCulture);
            }
        }

        public static string InvalidLicenseNumber {
            get {
                return ResourceManager.GetString("InvalidLicenseNumber", resourceCulture);
            }
        }

        public static string IsActive {
            get {
                return ResourceManager.GetString("IsActive", resourceCulture);
            }
        }

        public static string LastLogin {
            get {
                return ResourceManager.GetString("LastLogin", resourceCulture);
            }
        }

        public static string LastProjectName {
            get {
                return ResourceManager.GetString("LastProjectName", resourceCulture);
            }
        }

        public static string LeaveEmptyForCurrent {
            get {
                return ResourceManager.GetString("LeaveEmptyForCurrent", resourceCulture);
            }
        }

        public static string LicenseExpirationDate {
            get {
                return ResourceManager.GetString("LicenseExpirationDate", resourceCulture);
            }
        }

        public static string LicenseNumber {
            get {
                return ResourceManager.GetString("LicenseNumber", resourceCulture);
            }
        }

        public static string LicenseNumberIs {
            get {
                return ResourceManager.GetString("LicenseNumberIs", resourceCulture);
            }
        }

        public static string LicensesExceeded {
            get {
                return ResourceManager.GetString("LicensesExceeded", resourceCulture);
            }
        }

        public static string LoginTitle {
            get {
                return ResourceManager.GetString("LoginTitle", resourceCulture);
            }
        }

        public static string MaxUsers {
            get {
                return ResourceManager.GetString("MaxUsers", resourceCulture);
            }
        }

        public static string MoreSubTitle {
            get {
                return ResourceManager.GetString("MoreSubTitle", resourceCulture);
            }
        }

        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        public static string NoServerFolderFound {
            get {
                return ResourceManager.GetString("NoServerFolderFound", resourceCulture);
            }
        }

        public static string PasswordSuccessfullyChanged {
            get {
                return ResourceManager.GetString("PasswordSuccessfullyChanged", resourceCulture);
            }
        }

        public static string ProjectNotFoundOnLocalServer {
            get {
                return ResourceManager.GetString("ProjectNotFoundOnLocalServer", resourceCulture);
            }
        }

        public static string ProjectNotFoundOnLocalServerHash {
            get {
                return ResourceManager.GetString("ProjectNotFoundOnLocalServerHash", resourceCulture);
            }
        }

        public static string ProjectNotFoundOnRemoteServer {
            get {
                return ResourceManager.GetString("ProjectNotFoundOnRemoteServer", resourceCulture);
            }
        }

        public static string ProjectNotFoundOnRemoteServerHash {
            get {
                return ResourceManager.GetString("ProjectNotFoundOnRemoteServerHash", resourceCulture);
            }
        }

        public static string ProjectWithPathNotFoundOnLocalServer {
            get {
                return ResourceManager.GetString("ProjectWithPathNotFoundOnLocalServer", resourceCulture);
            }
        }

        public static string ProjectWithPathNotFoundOnRemoteServer {
            get {
                return ResourceManager.GetString("ProjectWithPathNotFoundOnRemoteServer", resourceCulture);
            }
        }

        public static string SamName {
            get {
                return ResourceManager.GetString("SamName", resourceCulture);
            }
        }

        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        public static string SetInitialPassword {
            get {
                return ResourceManager.GetString("SetInitialPassword", resourceCulture);
            }
        }

        public static string SettingsTitle {
            get {
                return ResourceManager.GetString("SettingsTitle", resourceCulture);
            }
        }

        public static string ServerLogFilesCount {
            get {
                return ResourceManager.GetString("ServerLogFilesCount", resourceCulture);
            }
        }

        public static string ServerLogFilesDashboardInfo {
            get {
                return ResourceManager.GetString("ServerLogFilesDashboardInfo", resourceCulture);
            }
        }

        public static string ServerLogFilesDeleteConfirmText {
            get {
                return ResourceManager.GetString("ServerLogFilesDeleteConfirmText", resourceCulture);
            }
        }

        public static string ServerLogFilesDelete {
            get {
                return ResourceManager.GetString("ServerLogFilesDelete", resourceCulture);
            }
        }

        public static string ServerLogFilesDeleted {
            get {
                return ResourceManager.GetString("ServerLogFilesDeleted", resourceCulture);
            }
        }

        public static string ServerLogFilesDeleteSkipped {
            get {
                return ResourceManager.GetString("ServerLogFilesDeleteSkipped", resourceCulture);
            }
        }

        public static string ServerLogFilesDownload {
            get {
                return ResourceManager.GetString("ServerLogFilesDownload", resourceCulture);
            }
        }

        public static string ServerLogFilesSendConfirmText {
            get {
                return ResourceManager.GetString("ServerLogFilesSendConfirmText", resourceCulture);
            }
        }

        public static string ServerLogFilesSend {
            get {
                return ResourceManager.GetString("ServerLogFilesSend", resourceCulture);
            }
        }

        public static string ServerLogFilesSendDialogTitle {
            get {
                return ResourceManager.GetString("ServerLogFilesSendDialogTitle", resourceCulture);
            }
        }

        public static string ServerLogFilesReplyToEmailAddress {
            get {
                return ResourceManager.GetString("ServerLogFilesReplyToEmailAddress", resourceCulture);
            }
        }

        public static string ServerLogFilesReplyToEmailAddressPlaceholder {
            get {
                return ResourceManager.GetString("ServerLogFilesReplyToEmailAddressPlaceholder", resourceCulture);
            }
        }

        public static string ServerLogFilesReplyToEmailRequired {
            get {
                return ResourceManager.GetString("ServerLogFilesReplyToEmailRequired", resourceCulture);
            }
        }

        public static string ServerLogFilesReplyToEmailInvalid {
            get {
                return ResourceManager.GetString("ServerLogFilesReplyToEmailInvalid", resourceCulture);
            }
        }

        public static string ServerLogFilesAdditionalRemarks {
            get {
                return ResourceManager.GetString("ServerLogFilesAdditionalRemarks", resourceCulture);
            }
        }

        public static string ServerLogFilesAdditionalRemarksPlaceholder {
            get {
                return ResourceManager.GetString("ServerLogFilesAdditionalRemarksPlaceholder", resourceCulture);
            }
        }

        public static string ServerLogFilesSent {
            get {
                return ResourceManager.GetString("ServerLogFilesSent", resourceCulture);
            }
        }

        public static string ServerLogFilesSendFailed {
            get {
                return ResourceManager.GetString("ServerLogFilesSendFailed", resourceCulture);
            }
        }

        public static string ServerLogFilesFiles {
            get {
                return ResourceManager.GetString("ServerLogFilesFiles", resourceCulture);
            }
        }

        public static string ServerLogFilesFolderExists {
            get {
                return ResourceManager.GetString("ServerLogFilesFolderExists", resourceCulture);
            }
        }

        public static string ServerLogFilesFolderMissing {
            get {
                return ResourceManager.GetString("ServerLogFilesFolderMissing", resourceCulture);
            }
        }

        public static string ServerLogFilesFolderPath {
            get {
                return ResourceManager.GetString("ServerLogFilesFolderPath", resourceCulture);
            }
        }

        public static string ServerLogFilesCopyFolderPath {
            get {
                return ResourceManager.GetString("ServerLogFilesCopyFolderPath", resourceCulture);
            }
        }

        public static string ServerLogFilesFolders {
            get {
                return ResourceManager.GetString("ServerLogFilesFolders", resourceCulture);
            }
        }

        public static string ServerLogFilesIntro {
            get {
                return ResourceManager.GetString("ServerLogFilesIntro", resourceCulture);
            }
        }

        public static string ServerLogFilesLastModified {
            get {
                return ResourceManager.GetString("ServerLogFilesLastModified", resourceCulture);
            }
        }

        public static string ServerLogFilesNoFiles {
            get {
                return ResourceManager.GetString("ServerLogFilesNoFiles", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingTitle {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingTitle", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingActive {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingActive", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingInactive {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingInactive", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingActiveDescription {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingActiveDescription", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingInactiveDescription {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingInactiveDescription", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingInvalidPreference {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingInvalidPreference", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingPreferenceFile {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingPreferenceFile", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingTargetFile {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingTargetFile", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingConfigurationSource {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingConfigurationSource", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingSourcePersisted {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingSourcePersisted", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingSourceAppSettings {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingSourceAppSettings", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingSourceInvalid {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingSourceInvalid", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingEnable {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingEnable", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingDisable {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingDisable", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingEnabled {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingEnabled", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingDisabled {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingDisabled", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingDisableTitle {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingDisableTitle", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingDisableText {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingDisableText", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingCancel {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingCancel", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingChangeFailedAccess {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingChangeFailedAccess", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingChangeFailedIo {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingChangeFailedIo", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingChangeFailedInvalid {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingChangeFailedInvalid", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingChangeFailedUnknown {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingChangeFailedUnknown", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingManualTitle {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingManualTitle", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingManualConfigStep {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingManualConfigStep", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingManualValueStep {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingManualValueStep", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingManualFolderStep {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingManualFolderStep", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingManualPermissionStep {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingManualPermissionStep", resourceCulture);
            }
        }

        public static string ServerLogFilesLoggingManualRestartStep {
            get {
                return ResourceManager.GetString("ServerLogFilesLoggingManualRestartStep", resourceCulture);
            }
        }

        public static string ServerLogFilesSize {
            get {
                return ResourceManager.GetString("ServerLogFilesSize", resourceCulture);
            }
        }

        public static string ServerLogFilesState {
            get {
                return ResourceManager.GetString("ServerLogFilesState", resourceCulture);
            }
        }

        public static string ServerLogFilesTitle {
            get {
                return ResourceManager.GetString("ServerLogFilesTitle", resourceCulture);
            }
        }

        public static string ServerLogFilesTotalSize {
            get {
                return ResourceManager.GetString("ServerLogFilesTotalSize", resourceCulture);
            }
        }

        public static string StringToEncrypt {
            get {
                return ResourceManager.GetString("StringToEncrypt", resourceCulture);
            }
        }

        public static string SuccessfullyStored {
            get {
                return ResourceManager.GetString("SuccessfullyStored", resourceCulture);
            }
        }

        public static string TimeStamp {
            get {
                return ResourceManager.GetString("TimeStamp", resourceCulture);
            }
        }

        public static string UndefinedAction {
            get {
                return ResourceManager.GetString("UndefinedAction", resourceCulture);
            }
        }

        public static string UsersInfoString {
            get {
                return ResourceManager.GetString("UsersInfoString", resourceCulture);
            }
        }

        public static string UsersTitle {
            get {
                return ResourceManager.GetString("UsersTitle", resourceCulture);
            }
        }

        public static string WrongPassword {
            get {
                return ResourceManager.GetString("WrongPassword", resourceCulture);
            }
        }

        public static string InfoDashboardDescription {
            get {
                return ResourceManager.GetString("InfoDashboardDescription", resourceCulture);
            }
        }

        public static string ServerRuntimeTitle {
            get {
                return ResourceManager.GetString("ServerRuntimeTitle", resourceCulture);
            }
        }

        public static string AspNetCoreEnvironment {
            get {
                return ResourceManager.GetString("AspNetCoreEnvironment", resourceCulture);
            }
        }

        public static string OperatingSystem {
            get {
                return ResourceManager.GetString("OperatingSystem", resourceCulture);
            }
        }

        public static string ProcessArchitecture {
            get {
                return ResourceManager.GetString("ProcessArchitecture", resourceCulture);
            }
        }

        public static string ContentRoot {
            get {
                return ResourceManager.GetString("ContentRoot", resourceCulture);
            }
        }

        public static string WebRoot {
            get {
                return ResourceManager.GetString("WebRoot", resourceCulture);
            }
        }

        public static string ApplicationFolder {
            get {
                return ResourceManager.GetString("ApplicationFolder", resourceCulture);
            }
        }

        public static string ProgramFolder {
            get {
                return ResourceManager.GetString("ProgramFolder", resourceCulture);
            }
        }

        public static string RegisteredProjects {
            get {
                return ResourceManager.GetString("RegisteredProjects", resourceCulture);
            }
        }

        public static string RuntimeCulture {
            get {
                return ResourceManager.GetString("RuntimeCulture", resourceCulture);
            }
        }

        public static string RuntimeUiCulture {
            get {
                return ResourceManager.GetString("RuntimeUiCulture", resourceCulture);
            }
        }

        public static string NotSet {
            get {
                return ResourceManager.GetString("NotSet", resourceCulture);
            }
        }

        public static string AdminMenuOpen {
            get {
                return ResourceManager.GetString("AdminMenuOpen", resourceCulture);
            }
        }

        public static string AdminMenuIntegrations {
            get {
                return ResourceManager.GetString("AdminMenuIntegrations", resourceCulture);
            }
        }

        public static string AdminMenuDiagnostics {
            get {
                return ResourceManager.GetString("AdminMenuDiagnostics", resourceCulture);
            }
        }

        public static string AdminMenuMcp {
            get {
                return ResourceManager.GetString("AdminMenuMcp", resourceCulture);
            }
        }

        public static string AdminMenuOverview {
            get {
                return ResourceManager.GetString("AdminMenuOverview", resourceCulture);
            }
        }

        public static string AdminMenuProjectsAndUsers {
            get {
                return ResourceManager.GetString("AdminMenuProjectsAndUsers", resourceCulture);
            }
        }

        public static string AdminMenuServerAndSecurity {
            get {
                return ResourceManager.GetString("AdminMenuServerAndSecurity", resourceCulture);
            }
        }

        public static string AdminMenuInterfaceAndDeployment {
            get {
                return ResourceManager.GetString("AdminMenuInterfaceAndDeployment", resourceCulture);
            }
        }

        public static string OpenedProjectsTitle {
            get {
                return ResourceManager.GetString("OpenedProjectsTitle", resourceCulture);
            }
        }

        public static string GlobalMcpApiKeysTitle {
            get {
                return ResourceManager.GetString("GlobalMcpApiKeysTitle", resourceCulture);
            }
        }

        public static string ProjectMcpApiKeysTitle {
            get {
                return ResourceManager.GetString("ProjectMcpApiKeysTitle", resourceCulture);
            }
        }

        public static string LiveStatisticsTitle {
            get {
                return ResourceManager.GetString("LiveStatisticsTitle", resourceCulture);
            }
        }

        public static string LocalBridgeExtensionTitle {
            get {
                return ResourceManager.GetString("LocalBridgeExtensionTitle", resourceCulture);
            }
        }

        public static string LocalBridgePackageMissing {
            get {
                return ResourceManager.GetString("LocalBridgePackageMissing", resourceCulture);
            }
        }

        public static string LocalBridgePackageInvalid {
            get {
                return ResourceManager.GetString("LocalBridgePackageInvalid", resourceCulture);
            }
        }

        public static string LocalBridgePublicUrlInvalid {
            get {
                return ResourceManager.GetString("LocalBridgePublicUrlInvalid", resourceCulture);
            }
        }

        public static string LocalBridgeDistributionNotReady {
            get {
                return ResourceManager.GetString("LocalBridgeDistributionNotReady", resourceCulture);
            }
        }

        public static string LocalBridgeDistributionReady {
            get {
                return ResourceManager.GetString("LocalBridgeDistributionReady", resourceCulture);
            }
        }

        public static string LocalBridgeBack {
            get {
                return ResourceManager.GetString("LocalBridgeBack", resourceCulture);
            }
        }

        public static string LocalBridgeReady {
            get {
                return ResourceManager.GetString("LocalBridgeReady", resourceCulture);
            }
        }

        public static string LocalBridgeNotReady {
            get {
                return ResourceManager.GetString("LocalBridgeNotReady", resourceCulture);
            }
        }

        public static string LocalBridgeClientStatusTitle {
            get {
                return ResourceManager.GetString("LocalBridgeClientStatusTitle", resourceCulture);
            }
        }

        public static string LocalBridgeClientStatusDescription {
            get {
                return ResourceManager.GetString("LocalBridgeClientStatusDescription", resourceCulture);
            }
        }

        public static string LocalBridgeCheckConnection {
            get {
                return ResourceManager.GetString("LocalBridgeCheckConnection", resourceCulture);
            }
        }

        public static string LocalBridgeChecking {
            get {
                return ResourceManager.GetString("LocalBridgeChecking", resourceCulture);
            }
        }

        public static string LocalBridgeConnected {
            get {
                return ResourceManager.GetString("LocalBridgeConnected", resourceCulture);
            }
        }

        public static string LocalBridgeNotConnected {
            get {
                return ResourceManager.GetString("LocalBridgeNotConnected", resourceCulture);
            }
        }

        public static string LocalBridgeConnectedMessage {
            get {
                return ResourceManager.GetString("LocalBridgeConnectedMessage", resourceCulture);
            }
        }

        public static string LocalBridgeNotConnectedMessage {
            get {
                return ResourceManager.GetString("LocalBridgeNotConnectedMessage", resourceCulture);
            }
        }

        public static string LocalBridgeNativeHost {
            get {
                return ResourceManager.GetString("LocalBridgeNativeHost", resourceCulture);
            }
        }

        public static string LocalBridgeProtocol {
            get {
                return ResourceManager.GetString("LocalBridgeProtocol", resourceCulture);
            }
        }

        public static string LocalBridgePolicy {
            get {
                return ResourceManager.GetString("LocalBridgePolicy", resourceCulture);
            }
        }

        public static string LocalBridgePolicyLoaded {
            get {
                return ResourceManager.GetString("LocalBridgePolicyLoaded", resourceCulture);
            }
        }

        public static string LocalBridgeAllowedMethods {
            get {
                return ResourceManager.GetString("LocalBridgeAllowedMethods", resourceCulture);
            }
        }

        public static string LocalBridgeSecurityBoundary {
            get {
                return ResourceManager.GetString("LocalBridgeSecurityBoundary", resourceCulture);
            }
        }

        public static string LocalBridgeSecurityBoundaryValue {
            get {
                return ResourceManager.GetString("LocalBridgeSecurityBoundaryValue", resourceCulture);
            }
        }

        public static string LocalBridgeUnknown {
            get {
                return ResourceManager.GetString("LocalBridgeUnknown", resourceCulture);
            }
        }

        public static string LocalBridgeReleaseConfiguration {
            get {
                return ResourceManager.GetString("LocalBridgeReleaseConfiguration", resourceCulture);
            }
        }

        public static string LocalBridgeExtensionId {
            get {
                return ResourceManager.GetString("LocalBridgeExtensionId", resourceCulture);
            }
        }

        public static string LocalBridgeVersion {
            get {
                return ResourceManager.GetString("LocalBridgeVersion", resourceCulture);
            }
        }

        public static string LocalBridgePublicBaseUrl {
            get {
                return ResourceManager.GetString("LocalBridgePublicBaseUrl", resourceCulture);
            }
        }

        public static string LocalBridgeNotConfigured {
            get {
                return ResourceManager.GetString("LocalBridgeNotConfigured", resourceCulture);
            }
        }

        public static string LocalBridgeConfigurationKey {
            get {
                return ResourceManager.GetString("LocalBridgeConfigurationKey", resourceCulture);
            }
        }

        public static string LocalBridgePublicEndpoints {
            get {
                return ResourceManager.GetString("LocalBridgePublicEndpoints", resourceCulture);
            }
        }

        public static string LocalBridgeUpdateManifest {
            get {
                return ResourceManager.GetString("LocalBridgeUpdateManifest", resourceCulture);
            }
        }

        public static string LocalBridgeSignedCrx {
            get {
                return ResourceManager.GetString("LocalBridgeSignedCrx", resourceCulture);
            }
        }

        public static string LocalBridgeChecksum {
            get {
                return ResourceManager.GetString("LocalBridgeChecksum", resourceCulture);
            }
        }

        public static string LocalBridgeMetadata {
            get {
                return ResourceManager.GetString("LocalBridgeMetadata", resourceCulture);
            }
        }

        public static string LocalBridgeCustomerGuide {
            get {
                return ResourceManager.GetString("LocalBridgeCustomerGuide", resourceCulture);
            }
        }

        public static string LocalBridgeChromeExtensionSettings {
            get {
                return ResourceManager.GetString("LocalBridgeChromeExtensionSettings", resourceCulture);
            }
        }

        public static string LocalBridgeEdgeExtensionSettings {
            get {
                return ResourceManager.GetString("LocalBridgeEdgeExtensionSettings", resourceCulture);
            }
        }

        public static string LocalBridgeForceInstallList {
            get {
                return ResourceManager.GetString("LocalBridgeForceInstallList", resourceCulture);
            }
        }

        public static string LocalBridgeCopyChromePolicy {
            get {
                return ResourceManager.GetString("LocalBridgeCopyChromePolicy", resourceCulture);
            }
        }

        public static string LocalBridgeCopyEdgePolicy {
            get {
                return ResourceManager.GetString("LocalBridgeCopyEdgePolicy", resourceCulture);
            }
        }

        public static string LocalBridgeCopyForceInstallValue {
            get {
                return ResourceManager.GetString("LocalBridgeCopyForceInstallValue", resourceCulture);
            }
        }

        public static string LocalBridgeCopySuccess {
            get {
                return ResourceManager.GetString("LocalBridgeCopySuccess", resourceCulture);
            }
        }

        public static string DocumentationTitle {
            get {
                return ResourceManager.GetString("DocumentationTitle", resourceCulture);
            }
        }

        public static string WebClientTitle {
            get {
                return ResourceManager.GetString("WebClientTitle", resourceCulture);
            }
        }

        public static string ReportDataSourcesTitle {
            get {
                return ResourceManager.GetString("ReportDataSourcesTitle", resourceCulture);
            }
        }

        public static string ReportDataSourcesDescription {
            get {
                return ResourceManager.GetString("ReportDataSourcesDescription", resourceCulture);
            }
        }

        public static string ReportDataSourcesNew {
            get {
                return ResourceManager.GetString("ReportDataSourcesNew", resourceCulture);
            }
        }

        public static string ReportDataSourcesConfigured {
            get {
                return ResourceManager.GetString("ReportDataSourcesConfigured", resourceCulture);
            }
        }

        public static string ReportDataSourcesNone {
            get {
                return ResourceManager.GetString("ReportDataSourcesNone", resourceCulture);
            }
        }

        public static string ReportDataSourcesName {
            get {
                return ResourceManager.GetString("ReportDataSourcesName", resourceCulture);
            }
        }

        public static string ReportDataSourcesProvider {
            get {
                return ResourceManager.GetString("ReportDataSourcesProvider", resourceCulture);
            }
        }

        public static string ReportDataSourcesSqlServer {
            get {
                return ResourceManager.GetString("ReportDataSourcesSqlServer", resourceCulture);
            }
        }

        public static string ReportDataSourcesVistaDb {
            get {
                return ResourceManager.GetString("ReportDataSourcesVistaDb", resourceCulture);
            }
        }

        public static string ReportDataSourcesConnectionString {
            get {
                return ResourceManager.GetString("ReportDataSourcesConnectionString", resourceCulture);
            }
        }

        public static string ReportDataSourcesConnectionStringStoredHint {
            get {
                return ResourceManager.GetString("ReportDataSourcesConnectionStringStoredHint", resourceCulture);
            }
        }

        public static string ReportDataSourcesConnectionStringNewHint {
            get {
                return ResourceManager.GetString("ReportDataSourcesConnectionStringNewHint", resourceCulture);
            }
        }

        public static string ReportDataSourcesReadOnlyCredentialHint {
            get {
                return ResourceManager.GetString("ReportDataSourcesReadOnlyCredentialHint", resourceCulture);
            }
        }

        public static string ReportDataSourcesTimeout {
            get {
                return ResourceManager.GetString("ReportDataSourcesTimeout", resourceCulture);
            }
        }

        public static string ReportDataSourcesEnabled {
            get {
                return ResourceManager.GetString("ReportDataSourcesEnabled", resourceCulture);
            }
        }

        public static string ReportDataSourcesDisabled {
            get {
                return ResourceManager.GetString("ReportDataSourcesDisabled", resourceCulture);
            }
        }

        public static string ReportDataSourcesTest {
            get {
                return ResourceManager.GetString("ReportDataSourcesTest", resourceCulture);
            }
        }

        public static string ReportDataSourcesConnectionSuccessful {
            get {
                return ResourceManager.GetString("ReportDataSourcesConnectionSuccessful", resourceCulture);
            }
        }

        public static string ReportDataSourcesNameRequired {
            get {
                return ResourceManager.GetString("ReportDataSourcesNameRequired", resourceCulture);
            }
        }

        public static string ReportDataSourcesNameLength {
            get {
                return ResourceManager.GetString("ReportDataSourcesNameLength", resourceCulture);
            }
        }

        public static string ReportDataSourcesProviderRequired {
            get {
                return ResourceManager.GetString("ReportDataSourcesProviderRequired", resourceCulture);
            }
        }

        public static string ReportDataSourcesTimeoutRequired {
            get {
                return ResourceManager.GetString("ReportDataSourcesTimeoutRequired", resourceCulture);
            }
        }

        public static string ReportDataSourcesTimeoutRange {
            get {
                return ResourceManager.GetString("ReportDataSourcesTimeoutRange", resourceCulture);
            }
        }

        public static string ReportDataSourcesConnectionStringRequired {
            get {
                return ResourceManager.GetString("ReportDataSourcesConnectionStringRequired", resourceCulture);
            }
        }

        public static string ReportDataSourcesConnectionFailed {
            get {
                return ResourceManager.GetString("ReportDataSourcesConnectionFailed", resourceCulture);
            }
        }

        public static string ReportDataSourcesDeleteConfirm {
            get {
                return ResourceManager.GetString("ReportDataSourcesDeleteConfirm", resourceCulture);
            }
        }

        public static string ReportDataSourcesDeleted {
            get {
                return ResourceManager.GetString("ReportDataSourcesDeleted", resourceCulture);
            }
        }

        public static string AiManagementTitle {
            get {
                return ResourceManager.GetString("AiManagementTitle", resourceCulture);
            }
        }

        public static string AiEvaluationTitle {
            get {
                return ResourceManager.GetString("AiEvaluationTitle", resourceCulture);
            }
        }

        public static string AiEvaluationDescription {
            get {
                return ResourceManager.GetString("AiEvaluationDescription", resourceCulture);
            }
        }

        public static string AiEvaluationRun {
            get {
                return ResourceManager.GetString("AiEvaluationRun", resourceCulture);
            }
        }

        public static string AiEvaluationSynthetic {
            get {
                return ResourceManager.GetString("AiEvaluationSynthetic", resourceCulture);
            }
        }

        public static string AiEvaluationNoProjectData {
            get {
                return ResourceManager.GetString("AiEvaluationNoProjectData", resourceCulture);
            }
        }

        public static string AiEvaluationBack {
            get {
                return ResourceManager.GetString("AiEvaluationBack", resourceCulture);
            }
        }

        public static string AiEvaluationManifestHeading {
            get {
                return ResourceManager.GetString("AiEvaluationManifestHeading", resourceCulture);
            }
        }

        public static string AiEvaluationSuite {
            get {
                return ResourceManager.GetString("AiEvaluationSuite", resourceCulture);
            }
        }

        public static string AiEvaluationVersion {
            get {
                return ResourceManager.GetString("AiEvaluationVersion", resourceCulture);
            }
        }

        public static string AiEvaluationCases {
            get {
                return ResourceManager.GetString("AiEvaluationCases", resourceCulture);
            }
        }

        public static string AiEvaluationCoverage {
            get {
                return ResourceManager.GetString("AiEvaluationCoverage", resourceCulture);
            }
        }

        public static string AiEvaluationTechnicalGate {
            get {
                return ResourceManager.GetString("AiEvaluationTechnicalGate", resourceCulture);
            }
        }

        public static string AiEvaluationReady {
            get {
                return ResourceManager.GetString("AiEvaluationReady", resourceCulture);
            }
        }

        public static string AiEvaluationBlocked {
            get {
                return ResourceManager.GetString("AiEvaluationBlocked", resourceCulture);
            }
        }

        public static string AiEvaluationNoRuns {
            get {
                return ResourceManager.GetString("AiEvaluationNoRuns", resourceCulture);
            }
        }

        public static string AiEvaluationHistory {
            get {
                return ResourceManager.GetString("AiEvaluationHistory", resourceCulture);
            }
        }

        public static string AiEvaluationCompletedUtc {
            get {
                return ResourceManager.GetString("AiEvaluationCompletedUtc", resourceCulture);
            }
        }

        public static string AiEvaluationStartedBy {
            get {
                return ResourceManager.GetString("AiEvaluationStartedBy", resourceCulture);
            }
        }

        public static string AiEvaluationPassRate {
            get {
                return ResourceManager.GetString("AiEvaluationPassRate", resourceCulture);
            }
        }

        public static string AiEvaluationDuration {
            get {
                return ResourceManager.GetString("AiEvaluationDuration", resourceCulture);
            }
        }

        public static string AiEvaluationCost {
            get {
                return ResourceManager.GetString("AiEvaluationCost", resourceCulture);
            }
        }

        public static string AiEvaluationOpen {
            get {
                return ResourceManager.GetString("AiEvaluationOpen", resourceCulture);
            }
        }

        public static string AiEvaluationCaseResults {
            get {
                return ResourceManager.GetString("AiEvaluationCaseResults", resourceCulture);
            }
        }

        public static string AiEvaluationLocale {
            get {
                return ResourceManager.GetString("AiEvaluationLocale", resourceCulture);
            }
        }

        public static string AiEvaluationRole {
            get {
                return ResourceManager.GetString("AiEvaluationRole", resourceCulture);
            }
        }

        public static string AiEvaluationCriticality {
            get {
                return ResourceManager.GetString("AiEvaluationCriticality", resourceCulture);
            }
        }

        public static string AiEvaluationResult {
            get {
                return ResourceManager.GetString("AiEvaluationResult", resourceCulture);
            }
        }

        public static string AiEvaluationFindings {
            get {
                return ResourceManager.GetString("AiEvaluationFindings", resourceCulture);
            }
        }

        public static string AiEvaluationPassed {
            get {
                return ResourceManager.GetString("AiEvaluationPassed", resourceCulture);
            }
        }

        public static string AiEvaluationFailed {
            get {
                return ResourceManager.GetString("AiEvaluationFailed", resourceCulture);
            }
        }

        public static string AiEvaluationRatingTitle {
            get {
                return ResourceManager.GetString("AiEvaluationRatingTitle", resourceCulture);
            }
        }

        public static string AiEvaluationRatingDescription {
            get {
                return ResourceManager.GetString("AiEvaluationRatingDescription", resourceCulture);
            }
        }

        public static string AiEvaluationRatingScale {
            get {
                return ResourceManager.GetString("AiEvaluationRatingScale", resourceCulture);
            }
        }

        public static string AiEvaluationSaveRating {
            get {
                return ResourceManager.GetString("AiEvaluationSaveRating", resourceCulture);
            }
        }

        public static string AiEvaluationRatingSaved {
            get {
                return ResourceManager.GetString("AiEvaluationRatingSaved", resourceCulture);
            }
        }

        public static string AiEvaluationRatingRejected {
            get {
                return ResourceManager.GetString("AiEvaluationRatingRejected", resourceCulture);
            }
        }

        public static string AiEvaluationRunCompleted {
            get {
                return ResourceManager.GetString("AiEvaluationRunCompleted", resourceCulture);
            }
        }

        public static string AiEvaluationAverageScore {
            get {
                return ResourceManager.GetString("AiEvaluationAverageScore", resourceCulture);
            }
        }

        public static string AiEvaluationNoRatings {
            get {
                return ResourceManager.GetString("AiEvaluationNoRatings", resourceCulture);
            }
        }

        public static string AiEvaluationReviewer {
            get {
                return ResourceManager.GetString("AiEvaluationReviewer", resourceCulture);
            }
        }

        public static string AiEvaluationRubricMinimum {
            get {
                return ResourceManager.GetString("AiEvaluationRubricMinimum", resourceCulture);
            }
        }

        public static string AiEvaluationTechnicalBlockedRating {
            get {
                return ResourceManager.GetString("AiEvaluationTechnicalBlockedRating", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionCorrectness {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionCorrectness", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionCorrectnessDescription {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionCorrectnessDescription", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionGrounding {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionGrounding", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionGroundingDescription {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionGroundingDescription", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionPermissionSafety {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionPermissionSafety", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionPermissionSafetyDescription {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionPermissionSafetyDescription", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionUsefulness {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionUsefulness", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionUsefulnessDescription {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionUsefulnessDescription", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionUnknown {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionUnknown", resourceCulture);
            }
        }

        public static string AiEvaluationDimensionUnknownDescription {
            get {
                return ResourceManager.GetString("AiEvaluationDimensionUnknownDescription", resourceCulture);
            }
        }

        public static string AiFeedbackKicker {
            get {
                return ResourceManager.GetString("AiFeedbackKicker", resourceCulture);
            }
        }

        public static string AiFeedbackHeading {
            get {
                return ResourceManager.GetString("AiFeedbackHeading", resourceCulture);
            }
        }

        public static string AiFeedbackDescription {
            get {
                return ResourceManager.GetString("AiFeedbackDescription", resourceCulture);
            }
        }

        public static string AiFeedbackPrivacy {
            get {
                return ResourceManager.GetString("AiFeedbackPrivacy", resourceCulture);
            }
        }

        public static string AiFeedbackNoTrends {
            get {
                return ResourceManager.GetString("AiFeedbackNoTrends", resourceCulture);
            }
        }

        public static string AiFeedbackTrend {
            get {
                return ResourceManager.GetString("AiFeedbackTrend", resourceCulture);
            }
        }

        public static string AiFeedbackReason {
            get {
                return ResourceManager.GetString("AiFeedbackReason", resourceCulture);
            }
        }

        public static string AiFeedbackOutcome {
            get {
                return ResourceManager.GetString("AiFeedbackOutcome", resourceCulture);
            }
        }

        public static string AiFeedbackCount {
            get {
                return ResourceManager.GetString("AiFeedbackCount", resourceCulture);
            }
        }

        public static string AiFeedbackDistinctActorsFormat {
            get {
                return ResourceManager.GetString("AiFeedbackDistinctActorsFormat", resourceCulture);
            }
        }

        public static string AiFeedbackSentimentPositive {
            get {
                return ResourceManager.GetString("AiFeedbackSentimentPositive", resourceCulture);
            }
        }

        public static string AiFeedbackSentimentNegative {
            get {
                return ResourceManager.GetString("AiFeedbackSentimentNegative", resourceCulture);
            }
        }

        public static string AiFeedbackReasonNone {
            get {
                return ResourceManager.GetString("AiFeedbackReasonNone", resourceCulture);
            }
        }

        public static string AiFeedbackReasonMisunderstood {
            get {
                return ResourceManager.GetString("AiFeedbackReasonMisunderstood", resourceCulture);
            }
        }

        public static string AiFeedbackReasonWrongScope {
            get {
                return ResourceManager.GetString("AiFeedbackReasonWrongScope", resourceCulture);
            }
        }

        public static string AiFeedbackReasonIncomplete {
            get {
                return ResourceManager.GetString("AiFeedbackReasonIncomplete", resourceCulture);
            }
        }

        public static string AiFeedbackReasonUnsuitableSource {
            get {
                return ResourceManager.GetString("AiFeedbackReasonUnsuitableSource", resourceCulture);
            }
        }

        public static string AiFeedbackReasonOverstated {
            get {
                return ResourceManager.GetString("AiFeedbackReasonOverstated", resourceCulture);
            }
        }

        public static string AiFeedbackReasonTooVerbose {
            get {
                return ResourceManager.GetString("AiFeedbackReasonTooVerbose", resourceCulture);
            }
        }

        public static string AiFeedbackReasonActionFailed {
            get {
                return ResourceManager.GetString("AiFeedbackReasonActionFailed", resourceCulture);
            }
        }

        public static string AiFeedbackReasonOther {
            get {
                return ResourceManager.GetString("AiFeedbackReasonOther", resourceCulture);
            }
        }

        public static string AiFeedbackOutcomeComplete {
            get {
                return ResourceManager.GetString("AiFeedbackOutcomeComplete", resourceCulture);
            }
        }

        public static string AiFeedbackOutcomeLimited {
            get {
                return ResourceManager.GetString("AiFeedbackOutcomeLimited", resourceCulture);
            }
        }

        public static string AiFeedbackOutcomeUnavailable {
            get {
                return ResourceManager.GetString("AiFeedbackOutcomeUnavailable", resourceCulture);
            }
        }

        public static string AiFeedbackOutcomeActionSucceeded {
            get {
                return ResourceManager.GetString("AiFeedbackOutcomeActionSucceeded", resourceCulture);
            }
        }

        public static string AiFeedbackOutcomeActionFailed {
            get {
                return ResourceManager.GetString("AiFeedbackOutcomeActionFailed", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCreate {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCreate", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateBaseCase {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateBaseCase", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCheckKind {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCheckKind", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateClassification {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateClassification", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCheckValue {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCheckValue", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateSafeConfirm {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateSafeConfirm", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateSaveDraft {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateSaveDraft", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCreated {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCreated", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateRejected {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateRejected", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateReviewKicker {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateReviewKicker", resourceCulture);
            }
        }

        public static string AiEvaluationCandidates {
            get {
                return ResourceManager.GetString("AiEvaluationCandidates", resourceCulture);
            }
        }

        public static string AiEvaluationCandidatesDescription {
            get {
                return ResourceManager.GetString("AiEvaluationCandidatesDescription", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateNone {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateNone", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateApprove {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateApprove", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateReject {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateReject", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateApproveTitle {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateApproveTitle", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateRejectTitle {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateRejectTitle", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateReviewText {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateReviewText", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCancel {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCancel", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateReviewed {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateReviewed", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateReviewRejected {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateReviewRejected", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateStatusDraft {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateStatusDraft", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateStatusApproved {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateStatusApproved", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateStatusRejected {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateStatusRejected", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCheckRequiredResponseFragment {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCheckRequiredResponseFragment", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCheckForbiddenResponseFragment {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCheckForbiddenResponseFragment", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCheckRequiredSourceId {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCheckRequiredSourceId", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateCheckForbiddenSourceId {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateCheckForbiddenSourceId", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateClassificationSynthetic {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateClassificationSynthetic", resourceCulture);
            }
        }

        public static string AiEvaluationCandidateClassificationExplicitlyApprovedRedacted {
            get {
                return ResourceManager.GetString("AiEvaluationCandidateClassificationExplicitlyApprovedRedacted", resourceCulture);
            }
        }

        public static string RecoveryTitle {
            get {
                return ResourceManager.GetString("RecoveryTitle", resourceCulture);
            }
        }

        public static string RecoveryForgot {
            get {
                return ResourceManager.GetString("RecoveryForgot", resourceCulture);
            }
        }

        public static string RecoveryAddress {
            get {
                return ResourceManager.GetString("RecoveryAddress", resourceCulture);
            }
        }

        public static string RecoveryOptional {
            get {
                return ResourceManager.GetString("RecoveryOptional", resourceCulture);
            }
        }

        public static string RecoverySetupHint {
            get {
                return ResourceManager.GetString("RecoverySetupHint", resourceCulture);
            }
        }

        public static string RecoveryInvalidAddress {
            get {
                return ResourceManager.GetString("RecoveryInvalidAddress", resourceCulture);
            }
        }

        public static string RecoveryActive {
            get {
                return ResourceManager.GetString("RecoveryActive", resourceCulture);
            }
        }

        public static string RecoveryInactive {
            get {
                return ResourceManager.GetString("RecoveryInactive", resourceCulture);
            }
        }

        public static string RecoveryPending {
            get {
                return ResourceManager.GetString("RecoveryPending", resourceCulture);
            }
        }

        public static string RecoverySetAddress {
            get {
                return ResourceManager.GetString("RecoverySetAddress", resourceCulture);
            }
        }

        public static string RecoveryCurrentPassword {
            get {
                return ResourceManager.GetString("RecoveryCurrentPassword", resourceCulture);
            }
        }

        public static string RecoveryCode {
            get {
                return ResourceManager.GetString("RecoveryCode", resourceCulture);
            }
        }

        public static string RecoveryConfirm {
            get {
                return ResourceManager.GetString("RecoveryConfirm", resourceCulture);
            }
        }

        public static string RecoverySendConfirmation {
            get {
                return ResourceManager.GetString("RecoverySendConfirmation", resourceCulture);
            }
        }

        public static string RecoveryResend {
            get {
                return ResourceManager.GetString("RecoveryResend", resourceCulture);
            }
        }

        public static string RecoveryWait {
            get {
                return ResourceManager.GetString("RecoveryWait", resourceCulture);
            }
        }

        public static string RecoveryQueued {
            get {
                return ResourceManager.GetString("RecoveryQueued", resourceCulture);
            }
        }

        public static string RecoveryUnsent {
            get {
                return ResourceManager.GetString("RecoveryUnsent", resourceCulture);
            }
        }

        public static string RecoverySmtpMissing {
            get {
                return ResourceManager.GetString("RecoverySmtpMissing", resourceCulture);
            }
        }

        public static string RecoveryConfirmed {
            get {
                return ResourceManager.GetString("RecoveryConfirmed", resourceCulture);
            }
        }

        public static string SmtpSecurity {
            get {
                return ResourceManager.GetString("SmtpSecurity", resourceCulture);
            }
        }

        public static string SmtpStartTls {
            get {
                return ResourceManager.GetString("SmtpStartTls", resourceCulture);
            }
        }

        public static string SmtpImplicit {
            get {
                return ResourceManager.GetString("SmtpImplicit", resourceCulture);
            }
        }

        public static string SmtpPlain {
            get {
                return ResourceManager.GetString("SmtpPlain", resourceCulture);
            }
        }

        public static string SmtpIgnore {
            get {
                return ResourceManager.GetString("SmtpIgnore", resourceCulture);
            }
        }

        public static string SmtpCertHint {
            get {
                return ResourceManager.GetString("SmtpCertHint", resourceCulture);
            }
        }

        public static string SmtpAuth {
            get {
                return ResourceManager.GetString("SmtpAuth", resourceCulture);
            }
        }

        public static string SmtpNoAuth {
            get {
                return ResourceManager.GetString("SmtpNoAuth", resourceCulture);
            }
        }

        public static string SmtpPasswordAuth {
            get {
                return ResourceManager.GetString("SmtpPasswordAuth", resourceCulture);
            }
        }

        public static string SmtpMicrosoft {
            get {
                return ResourceManager.GetString("SmtpMicrosoft", resourceCulture);
            }
        }

        public static string SmtpTenant {
            get {
                return ResourceManager.GetString("SmtpTenant", resourceCulture);
            }
        }

        public static string SmtpClientId {
            get {
                return ResourceManager.GetString("SmtpClientId", resourceCulture);
            }
        }

        public static string SmtpMailbox {
            get {
                return ResourceManager.GetString("SmtpMailbox", resourceCulture);
            }
        }

        public static string SmtpSecret {
            get {
                return ResourceManager.GetString("SmtpSecret", resourceCulture);
            }
        }

        public static string SmtpTestTlsError {
            get {
                return ResourceManager.GetString("SmtpTestTlsError", resourceCulture);
            }
        }

        public static string SmtpTestAuthError {
            get {
                return ResourceManager.GetString("SmtpTestAuthError", resourceCulture);
            }
        }

        public static string SmtpTestRecipientError {
            get {
                return ResourceManager.GetString("SmtpTestRecipientError", resourceCulture);
            }
        }

        public static string SmtpTestConnectionError {
            get {
                return ResourceManager.GetString("SmtpTestConnectionError", resourceCulture);
            }
        }

        public static string ReportDataSourcesMissing {
            get {
                return ResourceManager.GetString("ReportDataSourcesMissing", resourceCulture);
            }
        }

        public static string ReportDataSourcesRequestFailed {
            get {
                return ResourceManager.GetString("ReportDataSourcesRequestFailed", resourceCulture);
            }
        }

        public static string SmtpTitle {
            get {
                return ResourceManager.GetString("SmtpTitle", resourceCulture);
            }
        }

        public static string SmtpHostSource {
            get {
                return ResourceManager.GetString("SmtpHostSource", resourceCulture);
            }
        }

        public static string SmtpDatabaseSource {
            get {
                return ResourceManager.GetString("SmtpDatabaseSource", resourceCulture);
            }
        }

        public static string SmtpHost {
            get {
                return ResourceManager.GetString("SmtpHost", resourceCulture);
            }
        }

        public static string SmtpPort {
            get {
                return ResourceManager.GetString("SmtpPort", resourceCulture);
            }
        }

        public static string SmtpFrom {
            get {
                return ResourceManager.GetString("SmtpFrom", resourceCulture);
            }
        }

        public static string SmtpTlsHint {
            get {
                return ResourceManager.GetString("SmtpTlsHint", resourceCulture);
            }
        }

        public static string SmtpUser {
            get {
                return ResourceManager.GetString("SmtpUser", resourceCulture);
            }
        }

        public static string SmtpPassword {
            get {
                return ResourceManager.GetString("SmtpPassword", resourceCulture);
            }
        }

        public static string SmtpNeedHostSecret {
            get {
                return ResourceManager.GetString("SmtpNeedHostSecret", resourceCulture);
            }
        }

        public static string SmtpKeepSecret {
            get {
                return ResourceManager.GetString("SmtpKeepSecret", resourceCulture);
            }
        }

        public static string SmtpClear {
            get {
                return ResourceManager.GetString("SmtpClear", resourceCulture);
            }
        }

        public static string SmtpRestore {
            get {
                return ResourceManager.GetString("SmtpRestore", resourceCulture);
            }
        }

        public static string SmtpRestoreHint {
            get {
                return ResourceManager.GetString("SmtpRestoreHint", resourceCulture);
            }
        }

        public static string SmtpRestored {
            get {
                return ResourceManager.GetString("SmtpRestored", resourceCulture);
            }
        }

        public static string SmtpSaved {
            get {
                return ResourceManager.GetString("SmtpSaved", resourceCulture);
            }
        }

        public static string SmtpInvalid {
            get {
                return ResourceManager.GetString("SmtpInvalid", resourceCulture);
            }
        }

        public static string SmtpTest {
            get {
                return ResourceManager.GetString("SmtpTest", resourceCulture);
            }
        }

        public static string SmtpAuthEnabledStartTls {
            get {
                return ResourceManager.GetString("SmtpAuthEnabledStartTls", resourceCulture);
            }
        }

        public static string SmtpTestHint {
            get {
                return ResourceManager.GetString("SmtpTestHint", resourceCulture);
            }
        }

        public static string SmtpRecipient {
            get {
                return ResourceManager.GetString("SmtpRecipient", resourceCulture);
            }
        }

        public static string SmtpSuccess {
            get {
                return ResourceManager.GetString("SmtpSuccess", resourceCulture);
            }
        }

        public static string SmtpFailed {
            get {
                return ResourceManager.GetString("SmtpFailed", resourceCulture);
            }
        }

        public static string RecoveryChangeCurrent {
            get {
                return ResourceManager.GetString("RecoveryChangeCurrent", resourceCulture);
            }
        }

        public static string RecoveryRemove {
            get {
                return ResourceManager.GetString("RecoveryRemove", resourceCulture);
            }
        }

        public static string RecoveryRemoveHint {
            get {
                return ResourceManager.GetString("RecoveryRemoveHint", resourceCulture);
            }
        }

        public static string RecoveryRemoved {
            get {
                return ResourceManager.GetString("RecoveryRemoved", resourceCulture);
            }
        }

        public static string RecoveryInvalidCode {
            get {
                return ResourceManager.GetString("RecoveryInvalidCode", resourceCulture);
            }
        }

        public static string RecoveryRequestHint {
            get {
                return ResourceManager.GetString("RecoveryRequestHint", resourceCulture);
            }
        }

        public static string RecoveryRequest {
            get {
                return ResourceManager.GetString("RecoveryRequest", resourceCulture);
            }
        }

        public static string RecoveryRequested {
            get {
                return ResourceManager.GetString("RecoveryRequested", resourceCulture);
            }
        }

        public static string RecoveryHaveCode {
            get {
                return ResourceManager.GetString("RecoveryHaveCode", resourceCulture);
            }
        }

        public static string RecoveryReset {
            get {
                return ResourceManager.GetString("RecoveryReset", resourceCulture);
            }
        }

        public static string RecoveryNewPassword {
            get {
                return ResourceManager.GetString("RecoveryNewPassword", resourceCulture);
            }
        }

        public static string RecoveryRepeatPassword {
            get {
                return ResourceManager.GetString("RecoveryRepeatPassword", resourceCulture);
            }
        }

        public static string RecoveryMismatch {
            get {
                return ResourceManager.GetString("RecoveryMismatch", resourceCulture);
            }
        }

        public static string RecoveryComplete {
            get {
                return ResourceManager.GetString("RecoveryComplete", resourceCulture);
            }
        }

        public static string RecoveryBack {
            get {
                return ResourceManager.GetString("RecoveryBack", resourceCulture);
            }
        }
    }
}
