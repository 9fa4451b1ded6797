/*
 * Sets the visibility of ribbon pages and bar items from per-element GUI rules. Both extension
 * methods wrap their control's visibility setter in a delegate and pass it to one shared routine.
 * That routine takes the rule from the loaded project's GUI settings, or else from settings
 * imported once from application configuration.
 */
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace SybeNix.Main.Project.Settings;

public static class GuiSettingsMainMenuVisibilityApplier
{
    private delegate void SetVisibleDelegate(bool visible);

    public static void ApplyGuiVisiblity(this RibbonPage item, GuiElement element)
    {
        coreApply(delegate (bool sv) { item.Visible = sv; }, element);
    }

    public static void ApplyGuiVisiblity(this BarItem item, GuiElement element)
    {
        coreApply(delegate (bool sv) { item.Visibility = sv ? BarItemVisibility.Always : BarItemVisibility.Never; }, element);
    }

    /// <summary>
    /// Only the first setting matching the element is applied. If none matches, or a project is
    /// loaded but no user is set, the setter is never called and the control keeps its visibility.
    /// </summary>
    private static void coreApply(SetVisibleDelegate setVisible, GuiElement element)
    {
        var project = MainHost.Current.CurrentProject;
        if (project is { IsLoaded: true })
        {
            var user = MainHost.Current.CurrentUser;
            if (user != null)
                foreach (var settingItemGui in project.Settings.GuiSettings)
                    if (settingItemGui.Element == element)
                    {
                        var rg = settingItemGui.Role;
                        var role = rg.MapRole();
                        // Shown for AllUsers, or when the user holds the mapped role or higher; a
                        // role mapping to null hides it.
                        setVisible(rg == GuiUserRole.AllUsers || role != null && user.HasRoleOrGreater(role.Value));
                        break;
                    }
        }
        else
        {
            foreach (var settingItemGui in GlobalSettings.Value)
                if (settingItemGui.Element == element)
                {
                    var rg = settingItemGui.Role;
                    // No user is checked here, so only AllUsers shows the control.
                    setVisible(rg == GuiUserRole.AllUsers);
                    break;
                }
        }
    }

    /// <summary>
    /// Imported on first use and cached, so later configuration changes go unseen.
    /// </summary>
    private static readonly Lazy<ICollection<ProjectGuiSettingItem>> GlobalSettings =
        new(() => ItemSettingsImporter.Import());
}
