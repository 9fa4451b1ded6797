using System.IO;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

/// <summary>
/// Saves and loads an Excel import's settings as JSON files: the automatic one of the last run, kept in the settings
/// folder, and the ones the user chooses.
/// </summary>
internal static class ExcelImportInformationPersistanceManager
{
    private const string lastFolderKey = "ImportTestCasesFromExcelForm.LastPersistanceFolderPath";

    /// <summary>
    /// The folder a settings file was last chosen in; the settings folder (holding the automatic file) before that.
    /// </summary>
    public static DirectoryInfo LastPersistanceFolderPath
    {
        get
        {
            var path = ConvertHelper.ToString(PersistanceHelper.RestoreValue(lastFolderKey, string.Empty));
            return string.IsNullOrEmpty(path) ? MainHost.Current.MiscSettingsFolderPath : new DirectoryInfo(path);
        }
        set => PersistanceHelper.SaveValue(lastFolderKey, value?.FullName ?? string.Empty);
    }

    public static void SaveToAutoJsonFile(ExcelImportInformationLight info)
    {
        var folder = MainHost.Current.MiscSettingsFolderPath;
        folder.Create();
        File.WriteAllText(Path.Combine(folder.FullName, "ExcelImport.LastSettings.json"), JsonConvert.SerializeObject(info, Formatting.Indented));
    }

    public static ExcelImportInformationLight LoadFromJsonFile(FileInfo fileInfo) =>
        JsonConvert.DeserializeObject<ExcelImportInformationLight>(File.ReadAllText(fileInfo.FullName));
}
