/*
 * Supplies the captions for the AI action settings pages, covering both the global and the
 * per-project scope, as static getters that each forward to a WorkflowText member with the
 * AiActionSettings_ prefix. There is no state and no formatting, and each read returns whatever
 * WorkflowText yields at that moment.
 */
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization
{
    /// <summary>
    /// Stellt statische Oberflächentexte der KI-Aktionseinstellungen bereit.
    /// </summary>
    public static class AiActionSettingsLocalization
    {
        /// <summary>
        /// A getter rather than a stored value, so the text is read again on every access and
        /// follows any change in what WorkflowText returns.
        /// </summary>
        public static string Title { get { return WorkflowText.AiActionSettings_Title; } }
        public static string GlobalDescription { get { return WorkflowText.AiActionSettings_GlobalDescription; } }
        public static string ProjectDescription { get { return WorkflowText.AiActionSettings_ProjectDescription; } }
        public static string EnableGlobally { get { return WorkflowText.AiActionSettings_EnableGlobally; } }
        public static string EnableForProject { get { return WorkflowText.AiActionSettings_EnableForProject; } }
        public static string Enabled { get { return WorkflowText.AiActionSettings_Enabled; } }
        public static string Disabled { get { return WorkflowText.AiActionSettings_Disabled; } }
        public static string ProtectionLayers { get { return WorkflowText.AiActionSettings_ProtectionLayers; } }
        /// <summary>
        /// The three approval captions are separate resources, so each language must supply all of
        /// them for the approval section to read fully.
        /// </summary>
        public static string GlobalApprovalRequired { get { return WorkflowText.AiActionSettings_GlobalApprovalRequired; } }
        public static string ManageGlobalApproval { get { return WorkflowText.AiActionSettings_ManageGlobalApproval; } }
        public static string GlobalApprovalManagedInAiAdministration { get { return WorkflowText.AiActionSettings_GlobalApprovalManagedInAiAdministration; } }
        /// <summary>
        /// The key section shares one title, while the admin and project introductions are separate
        /// resources for the two scopes.
        /// </summary>
        public static string McpApiKeysTitle { get { return WorkflowText.AiActionSettings_McpApiKeysTitle; } }
        public static string AdminMcpIntro { get { return WorkflowText.AiActionSettings_AdminMcpIntro; } }
        public static string ProjectMcpIntro { get { return WorkflowText.AiActionSettings_ProjectMcpIntro; } }
        public static string ProjectSettingsTitle { get { return WorkflowText.AiActionSettings_ProjectSettingsTitle; } }
        public static string ProjectSettingsDescription { get { return WorkflowText.AiActionSettings_ProjectSettingsDescription; } }
    }
}
