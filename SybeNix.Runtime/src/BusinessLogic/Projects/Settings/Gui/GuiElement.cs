/*
 * Enumerates GUI elements. Each element has a default user role, set through
 * GuiElementDefaultRole, and a caption key in GuiSettingsResources. The keys are string literals
 * equal to the member names, not nameof, so renaming a member keeps its old key. Only the first
 * member has an explicit value, and the rest count up from it, so the order of the members fixes
 * every number.
 */
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    /// <summary>
    /// Values run from OpenProjectInWeb at 0 to HamburgerMenuSuperReports at 26. Adding a member
    /// anywhere but at the end renumbers everything after it; for example, inserting one after
    /// Search moves Tools from 5 to 6.
    /// </summary>
    public enum GuiElement
    {
        /// <summary>
        /// Most elements default to GuiUserRole.All, which is 0 and so also the default value of a
        /// GuiUserRole.
        /// </summary>
        [GuiElementDefaultRole(GuiUserRole.All), 
            LocalizableDescription("OpenProjectInWeb", typeof(GuiSettingsResources))]
        OpenProjectInWeb = 0,


        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("OpenFile", typeof(GuiSettingsResources))]
        OpenFile,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("CloseProject", typeof(GuiSettingsResources))]
        CloseProject,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("NewProject", typeof(GuiSettingsResources))]
        NewProject,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("Search", typeof(GuiSettingsResources))]
        Search,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("Tools", typeof(GuiSettingsResources))]
        Tools,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("Manual", typeof(GuiSettingsResources))]
        Manual,


        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("Filter", typeof(GuiSettingsResources))]
        Filter,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("SendEMail", typeof(GuiSettingsResources))]
        SendEMail,

        /// <summary>
        /// GlobalSettings, at 9, is the first element that defaults to Administrator. Eight
        /// elements share that default in all: GlobalSettings, ProgramOptions, Licensing,
        /// ReportDesigner, CheckForUpdates, EditCannedExternalTools, ServerAdministration and
        /// HamburgerMenuSuperReports.
        /// </summary>
        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("GlobalSettings", typeof(GuiSettingsResources))]
        GlobalSettings,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("UserSettings", typeof(GuiSettingsResources))]
        UserSettings,

        /// <summary>
        /// InviteToWebAccess, at 11, is the only element whose default role is None.
        /// </summary>
        [GuiElementDefaultRole(GuiUserRole.None),
            LocalizableDescription("InviteToWebAccess", typeof(GuiSettingsResources))]
        InviteToWebAccess,

        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("ProgramOptions", typeof(GuiSettingsResources))]
        ProgramOptions,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("StartCenter", typeof(GuiSettingsResources))]
        StartCenter,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("RemoteSupport", typeof(GuiSettingsResources))]
        RemoteSupport,

        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("Licensing", typeof(GuiSettingsResources))]
        Licensing,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("AboutInfo", typeof(GuiSettingsResources))]
        AboutInfo,

        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("ReportDesigner", typeof(GuiSettingsResources))]
        ReportDesigner,

        /// <summary>
        /// StartTab, ManageTab and HelpTab are 18, 19 and 20, and all default to All.
        /// </summary>
        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("StartTab", typeof(GuiSettingsResources))]
        StartTab,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("ManageTab", typeof(GuiSettingsResources))]
        ManageTab,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("HelpTab", typeof(GuiSettingsResources))]
        HelpTab,

        /// <summary>
        /// CreateBackup, at 21, is the only element that defaults to ProjectManager.
        /// </summary>
        [GuiElementDefaultRole(GuiUserRole.ProjectManager),
            LocalizableDescription("CreateBackup", typeof(GuiSettingsResources))]
        CreateBackup,

        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("CheckForUpdates", typeof(GuiSettingsResources))]
        CheckForUpdates,

        [GuiElementDefaultRole(GuiUserRole.All),
            LocalizableDescription("ReportMail", typeof(GuiSettingsResources))]
        ReportMail,

        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("EditCannedExternalTools", typeof(GuiSettingsResources))]
        EditCannedExternalTools,

        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("ServerAdministration", typeof(GuiSettingsResources))]
        ServerAdministration,

        /// <summary>
        /// This is the last member, at 26. Members appended after it leave every earlier number
        /// unchanged.
        /// </summary>
        [GuiElementDefaultRole(GuiUserRole.Administrator),
            LocalizableDescription("HamburgerMenuSuperReports", typeof(GuiSettingsResources))]
        HamburgerMenuSuperReports
    }
}
