/*
 * Exposes a GUI setting item's element and role as descriptions for display, and turns an edited
 * role description back into the enum value stored on the item.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Main.Project.Settings;

internal sealed class ItemSettingWrapper(ProjectGuiSettingItem item)
{
    public ProjectGuiSettingItem Item { get; } = item;

    public string Element => StringHelper.GetEnumDescription(Item.Element, true);

    public string Role
    {
        get => StringHelper.GetEnumDescription(Item.Role, true);
        set => Item.Role = GuiSettingsHelper.GetRoleByDescription(value);
    }
}
