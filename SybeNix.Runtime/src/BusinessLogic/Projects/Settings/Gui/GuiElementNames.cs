/*
 * Adds static names to GuiElement for the web navigation's menu items. Each name returns an
 * existing element, so code can write GuiElement.GuiMenuItemSearch while roles and stored GUI
 * settings stay keyed by the real element. Several names return the same element, so they share
 * its role: a role stored for that element in the project's GUI settings applies to every name
 * that maps to it.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    // The menu item names the web navigation uses. Static members, not enum aliases: GetValues
    // lists every GuiElement and the default role is read by the name ToString() gives.
    public static class GuiElementNames
    {
        /// <summary>
        /// In a C# extension block, members are called on the type itself. For example,
        /// GuiElement.Find yields GuiElement.Search, so GetDefaultRole(GuiElement.Find) looks up
        /// the field named Search.
        /// </summary>
        extension(GuiElement)
        {
            public static GuiElement GuiMenuItemProjectSettings => GuiElement.GlobalSettings;
            public static GuiElement GuiMenuItemExternalTools => GuiElement.EditCannedExternalTools;
            public static GuiElement GuiMenuItemSearch => GuiElement.Search;
            public static GuiElement GuiMenuItemReport => GuiElement.ReportDesigner;
            public static GuiElement GuiMenuItemLinks => GuiElement.Tools;
            public static GuiElement GuiMenuItemUserSettingsPersonal => GuiElement.UserSettings;
            public static GuiElement GuiMenuItemBackup => GuiElement.CreateBackup;
            // Returns the same element as OpenProjectInWebUi below, so a role set for one covers
            // both.
            public static GuiElement GuiMenuItemSendProjectByEmail => GuiElement.OpenProjectInWeb;
            // GuiMenuItemProjectInfo, GuiMenuItemAboutInfo and VersionInfo all return AboutInfo.
            public static GuiElement GuiMenuItemProjectInfo => GuiElement.AboutInfo;
            public static GuiElement GuiMenuItemOnlineManual => GuiElement.Manual;
            public static GuiElement GuiMenuItemSupport => GuiElement.RemoteSupport;
            public static GuiElement GuiMenuItemCloseProject => GuiElement.CloseProject;
            public static GuiElement GuiMenuItemAboutInfo => GuiElement.AboutInfo;
            public static GuiElement GuiMenuItemUpdateCheck => GuiElement.CheckForUpdates;
            // GuiMenuItemReopenLastProject and StartupCenter both return StartCenter.
            public static GuiElement GuiMenuItemReopenLastProject => GuiElement.StartCenter;
            public static GuiElement GuiMenuItemOpenOtherProject => GuiElement.OpenFile;
            public static GuiElement GuiMenuItemCreateNewProject => GuiElement.NewProject;
            public static GuiElement GuiMenuItemSendProjectMessage => GuiElement.SendEMail;
            public static GuiElement GuiMenuItemWebAccess => GuiElement.InviteToWebAccess;
            // Reports returns ReportMail, while GuiMenuItemReport above returns ReportDesigner, so
            // the two names control different elements.
            public static GuiElement Reports => GuiElement.ReportMail;
            public static GuiElement OpenProjectInWebUi => GuiElement.OpenProjectInWeb;
            public static GuiElement OpenProject => GuiElement.OpenFile;
            public static GuiElement CreateNewProject => GuiElement.NewProject;
            public static GuiElement Find => GuiElement.Search;
            public static GuiElement UserTools => GuiElement.Tools;
            public static GuiElement OnlineManual => GuiElement.Manual;
            public static GuiElement ProjectSettings => GuiElement.GlobalSettings;
            public static GuiElement PersonalProjectSettings => GuiElement.UserSettings;
            public static GuiElement InviteToWeb => GuiElement.InviteToWebAccess;
            public static GuiElement Options => GuiElement.ProgramOptions;
            public static GuiElement StartupCenter => GuiElement.StartCenter;
            public static GuiElement LicensesToA => GuiElement.Licensing;
            public static GuiElement VersionInfo => GuiElement.AboutInfo;
            public static GuiElement MainPageRibbonStart => GuiElement.StartTab;
            public static GuiElement MainPageRibbonManage => GuiElement.ManageTab;
            public static GuiElement MainPageRibbonHelp => GuiElement.HelpTab;
            public static GuiElement ProjectBackup => GuiElement.CreateBackup;
            public static GuiElement CannedExternalTools => GuiElement.EditCannedExternalTools;
            public static GuiElement MailSendButton => GuiElement.SendEMail;
        }
    }
}
