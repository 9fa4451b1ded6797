/*
 * Builds GUI setting items from the application configuration entries whose keys begin with the
 * setting prefix. It takes the rest of the key as the element name and the value as the role name.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.RuntimeBase.Code.Config;
using ZetaShortPaths;

namespace SybeNix.Main.Project.Settings;

internal static class ItemSettingsImporter
{
    public static ICollection<ProjectGuiSettingItem> Import()
    {
        var result = new List<ProjectGuiSettingItem>();

        MoreLinq.MoreEnumerable.ForEach(FlexibleConfigurationManager.AppSettings.All, pair =>
        {
            var key = pair.Key;
            if (key.StartsWithNoCase("projectGuiSettingItem."))
            {
                key = key.Substring("projectGuiSettingItem.".Length);
                // Entries whose element or role fails to parse, a null value included, are
                // skipped. Duplicates are all kept, and the applier uses the first.
                if (Enum.TryParse(key, out GuiElement element))
                    if (Enum.TryParse(pair.Value ?? string.Empty, out GuiUserRole role))
                        result.Add(new ProjectGuiSettingItem { Element = element, Role = role });
            }
        });

        return result;
    }
}
