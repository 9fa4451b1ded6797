/*
 * Serializes GUI setting items to JSON and writes it to config.<user name>.json in the user's
 * Documents folder, returning that file. Each entry is named with Prefix plus the element name,
 * which is the key format the importer reads back.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.Sys;
using ZetaShortPaths;

namespace SybeNix.Main.Project.Settings;

internal static class ItemSettingsExporter
{
    /// <summary>
    /// Must equal the literal prefix the importer strips from configuration keys.
    /// </summary>
    public const string Prefix = "projectGuiSettingItem";

    public static FileInfo Export(IEnumerable<ItemSettingWrapper> itemSettingWrappers)
    {
        var json = doExport(itemSettingWrappers);
        var fn = "config." + Environment.UserName + ".json";
        var fi = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)).CombineFile(fn);
        var s = json.AsString();
        fi.WriteAllText(s, Encoding.UTF8);
        return fi;
    }

    private static JObject doExport(IEnumerable<ItemSettingWrapper> itemSettingWrappers)
    {
        var obj = new JObject();
        var arr = new JArray();
        foreach (var itemSettingWrapper in itemSettingWrappers)
        {
            // Every role is written under its declared enum name, which the importer parses back.
            var lit = itemSettingWrapper.Item.Role.DeclaredName();
            var li = new JObject
            {
                new JProperty("name", $"{Prefix}.{itemSettingWrapper.Item.Element}"),
                new JProperty("value", lit)
            };
            arr.Add(li);
        }

        // Result shape: {"settings":[{"name":…,"value":…},…]}; empty input gives an empty array.
        obj.Add("settings", arr);
        return obj;
    }
}
