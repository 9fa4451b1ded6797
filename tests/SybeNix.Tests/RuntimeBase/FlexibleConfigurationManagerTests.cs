/*
 * Checks how FlexibleConfigurationManager.AppSettings merges its sources after Reload. Values from
 * config.json in the output folder override the exe config's appSettings, a per-user config file
 * overrides config.json, and values from the Reload callback fill in only the keys that neither
 * file sets. Each test writes its files, reloads, asserts, and then deletes the files and reloads
 * with null so that later tests see the plain settings. The Collection attribute puts the class in
 * the xUnit collection named "Application settings", whose classes xUnit runs one after another.
 */
using System.Configuration;
using SybeNix.RuntimeBase.Code.Config;
using Xunit;

namespace SybeNix.Tests.RuntimeBase;

/// <summary>
/// The JSON files are read from the test's own output folder, the app settings from the test host's config file.
/// </summary>
[Collection("Application settings")]
public sealed class FlexibleConfigurationManagerTests
{
    private static readonly string BaseFolder = AppDomain.CurrentDomain.BaseDirectory;

    [Fact]
    public void JsonSettingsFileIsMergedOverAppSettings()
    {
        var globalFile = Path.Combine(BaseFolder, "config.json");
        File.WriteAllText(globalFile, """
            {"Settings":[{"Name":"rbBoth","Value":"json"},{"Name":"rbOnlyXml","Value":""},
            {"Name":"rbFolder","Value":"$(SpecialFolder.ConfigurationFilePath)/data"}]}
            """);
        // These keys are written into the host's config file so the JSON values have app settings
        // to override or leave alone.
        setAppSettings(("rbBoth", "xml"), ("rbOnlyXml", "xml"));
        try
        {
            var settings = FlexibleConfigurationManager.AppSettings;
            settings.Reload(null);

            Assert.Equal("json", settings["rbBoth"]);
            // An empty JSON value never clears an app setting.
            Assert.Equal("xml", settings["rbOnlyXml"]);
            // The $(SpecialFolder.ConfigurationFilePath) placeholder expands to the folder of
            // config.json, so the value becomes that folder plus "/data".
            Assert.Equal(Path.GetDirectoryName(globalFile) + "/data", settings["rbFolder"]);
            // A key that no source names reads as null rather than throwing.
            Assert.Null(settings["rbMissing"]);
        }
        finally
        {
            File.Delete(globalFile);
            // Passing null values removes both keys again, which leaves the config file as it was
            // before the test.
            setAppSettings(("rbBoth", null), ("rbOnlyXml", null));
            FlexibleConfigurationManager.AppSettings.Reload(null);
        }
    }

    [Fact]
    public void UserFileBeatsGlobalFileWhichBeatsAdditionalValues()
    {
        var globalFile = Path.Combine(BaseFolder, "config.json");
        var userFile = Path.Combine(BaseFolder, $"config.{Environment.UserName}.json");
        File.WriteAllText(globalFile, """{"Settings":[{"Name":"rbKey","Value":"global"},{"Name":"rbGlobal","Value":"global"}]}""");
        File.WriteAllText(userFile, """{"Settings":[{"Name":"rbKey","Value":"user"}]}""");
        try
        {
            var settings = FlexibleConfigurationManager.AppSettings;
            // The additional values lose to both files. rbKey comes from the user file and
            // rbGlobal from the global file, so only rbExtra, which no file sets, keeps
            // "additional".
            settings.Reload(() => new Dictionary<string, string> { ["rbKey"] = "additional", ["rbGlobal"] = "additional", ["rbExtra"] = "additional" });

            Assert.Equal("user", settings["rbKey"]);
            Assert.Equal("global", settings["rbGlobal"]);
            Assert.Equal("additional", settings["rbExtra"]);
        }
        finally
        {
            File.Delete(globalFile);
            File.Delete(userFile);
            FlexibleConfigurationManager.AppSettings.Reload(null);
        }
    }

    // Adds, changes or (value null) removes app settings in the test host's config file.
    private static void setAppSettings(params (string Key, string Value)[] pairs)
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        foreach (var (key, value) in pairs)
        {
            // Removing the key first makes Add act as a replace for keys that are already present.
            configuration.AppSettings.Settings.Remove(key);
            if (value != null) configuration.AppSettings.Settings.Add(key, value);
        }
        configuration.Save(ConfigurationSaveMode.Modified);
        // RefreshSection makes the next read of appSettings load the saved file instead of the
        // cached section.
        ConfigurationManager.RefreshSection("appSettings");
    }
}
