namespace SybeNix.WebMvcApplication.Localization {


    /// <summary>
    ///   Provides strongly typed localized workflow strings.
    /// </summary>
    public partial class WorkflowText {

        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.WorkflowText", typeof(WorkflowText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        public static string SystemHealth_CheckedAt {
            get => ResourceManager.GetString("SystemHealth_CheckedAt", Culture);
        }

        public static string SystemHealth_ConfigurationChanged {
            get => ResourceManager.GetString("SystemHealth_ConfigurationChanged", Culture);
        }

        public static string SystemHealth_DashboardDescription {
            get => ResourceManager.GetString("SystemHealth_DashboardDescription", Culture);
        }

        public static string SystemHealth_DirectAction {
            get => ResourceManager.GetString("SystemHealth_DirectAction", Culture);
        }

        public static string SystemHealth_Findings {
            get => ResourceManager.GetString("SystemHealth_Findings", Culture);
        }

        public static string SystemHealth_Information {
            get => ResourceManager.GetString("SystemHealth_Information", Culture);
        }

        public static string SystemHealth_Intro {
            get => ResourceManager.GetString("SystemHealth_Intro", Culture);
        }

        public static string SystemHealth_Kicker {
            get => ResourceManager.GetString("SystemHealth_Kicker", Culture);
        }

        public static string SystemHealth_LicenseSummary {
            get => ResourceManager.GetString("SystemHealth_LicenseSummary", Culture);
        }

        public static string SystemHealth_LicenseSummary_HasValue {
            get => ResourceManager.GetString("SystemHealth_LicenseSummary_HasValue", Culture);
        }

        public static string SystemHealth_LicenseSummary_expired {
            get => ResourceManager.GetString("SystemHealth_LicenseSummary_expired", Culture);
        }

        public static string SystemHealth_LicenseSummary_invalid {
            get => ResourceManager.GetString("SystemHealth_LicenseSummary_invalid", Culture);
        }

        public static string SystemHealth_LicenseSummary_missing {
            get => ResourceManager.GetString("SystemHealth_LicenseSummary_missing", Culture);
        }

        public static string SystemHealth_LicenseSummary_valid {
            get => ResourceManager.GetString("SystemHealth_LicenseSummary_valid", Culture);
        }

        public static string SystemHealth_NeedsAttention {
            get => ResourceManager.GetString("SystemHealth_NeedsAttention", Culture);
        }

        public static string SystemHealth_OverallDetail {
            get => ResourceManager.GetString("SystemHealth_OverallDetail", Culture);
        }

        public static string SystemHealth_OverallDetail_2 {
            get => ResourceManager.GetString("SystemHealth_OverallDetail_2", Culture);
        }

        public static string SystemHealth_OverallDetail_Ready {
            get => ResourceManager.GetString("SystemHealth_OverallDetail_Ready", Culture);
        }

        public static string SystemHealth_OverallDetail_Repairable {
            get => ResourceManager.GetString("SystemHealth_OverallDetail_Repairable", Culture);
        }

        public static string SystemHealth_OverallTitle {
            get => ResourceManager.GetString("SystemHealth_OverallTitle", Culture);
        }

        public static string SystemHealth_OverallTitle_Ready {
            get => ResourceManager.GetString("SystemHealth_OverallTitle_Ready", Culture);
        }

        public static string SystemHealth_OverallTitle_Repairable {
            get => ResourceManager.GetString("SystemHealth_OverallTitle_Repairable", Culture);
        }

        public static string SystemHealth_PassiveCheck {
            get => ResourceManager.GetString("SystemHealth_PassiveCheck", Culture);
        }

        public static string SystemHealth_Ready {
            get => ResourceManager.GetString("SystemHealth_Ready", Culture);
        }

        public static string SystemHealth_RepairConfirmText {
            get => ResourceManager.GetString("SystemHealth_RepairConfirmText", Culture);
        }

        public static string SystemHealth_RepairConfirmTitle {
            get => ResourceManager.GetString("SystemHealth_RepairConfirmTitle", Culture);
        }

        public static string SystemHealth_RepairDescription_CreateLogDirectory {
            get => ResourceManager.GetString("SystemHealth_RepairDescription_CreateLogDirectory", Culture);
        }

        public static string SystemHealth_RepairDescription_RepairAiAssignments {
            get => ResourceManager.GetString("SystemHealth_RepairDescription_RepairAiAssignments", Culture);
        }

        public static string SystemHealth_RepairIntro {
            get => ResourceManager.GetString("SystemHealth_RepairIntro", Culture);
        }

        public static string SystemHealth_RepairPreview {
            get => ResourceManager.GetString("SystemHealth_RepairPreview", Culture);
        }

        public static string SystemHealth_RepairSucceeded {
            get => ResourceManager.GetString("SystemHealth_RepairSucceeded", Culture);
        }

        public static string SystemHealth_Repairable {
            get => ResourceManager.GetString("SystemHealth_Repairable", Culture);
        }

        public static string SystemHealth_StorageSummary {
            get => ResourceManager.GetString("SystemHealth_StorageSummary", Culture);
        }

        public static string SystemHealth_StorageSummary_2 {
            get => ResourceManager.GetString("SystemHealth_StorageSummary_2", Culture);
        }

        public static string SystemHealth_StorageSummary_3 {
            get => ResourceManager.GetString("SystemHealth_StorageSummary_3", Culture);
        }

        public static string SystemHealth_StorageSummary_4 {
            get => ResourceManager.GetString("SystemHealth_StorageSummary_4", Culture);
        }

        public static string SystemHealth_StorageSummary_5 {
            get => ResourceManager.GetString("SystemHealth_StorageSummary_5", Culture);
        }

        public static string SystemHealth_TechnicalDetails {
            get => ResourceManager.GetString("SystemHealth_TechnicalDetails", Culture);
        }

        public static string SystemHealth_Title {
            get => ResourceManager.GetString("SystemHealth_Title", Culture);
        }

        public static string WebEdit_Conflict {
            get => ResourceManager.GetString("WebEdit_Conflict", Culture);
        }

        public static string AdminWeb_ExampleProjectInvalid {
            get => ResourceManager.GetString("AdminWeb_ExampleProjectInvalid", Culture);
        }

        public static string AdminWeb_ExampleProjectNotFound {
            get => ResourceManager.GetString("AdminWeb_ExampleProjectNotFound", Culture);
        }

        public static string AdminWeb_ExampleProjectOpened {
            get => ResourceManager.GetString("AdminWeb_ExampleProjectOpened", Culture);
        }
    }
}
