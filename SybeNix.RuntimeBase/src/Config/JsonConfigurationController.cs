using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MoreLinq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;

namespace SybeNix.RuntimeBase.Code.Config;

/// <summary>
/// This controller is supposed to read runtime configuration data from Json files
/// The data is then supposed to be used by the <see cref="Settings" /> class,
///     and all other classes that need access to configuration data.
/// </summary>
internal sealed class JsonConfigurationController
{
    private FileInfo _loadedFromFilePath;
    private readonly Dictionary<string, string?> _values = new();

    public JsonConfigurationController(Func<Dictionary<string, string?>?>? additionalJsonConfigurationValues)
    {
        // Sources are applied in array order, so a later one overwrites an earlier key: the user
        // file beats the global file, which beats the additional values.
        var allLoadedData = new[]
        {
            additionalJsonConfigurationValues?.Invoke(),
            // Any custom settings from a global json file
            load(tryGetGlobalFilePath()),
            // Any custom settings from a user json file will override the global file
            load(tryGetUserFilePath())
        }
            .Where(a => a != null);
        foreach (var loadedData in allLoadedData)
            if (loadedData != null)
            {
                // Empty or null values are skipped, so they never clear a value set by an earlier
                // source.
                loadedData
                    .Where(pair => !string.IsNullOrEmpty(pair.Value))
                    .ForEach(pair => { _values[pair.Key] = pair.Value; });
            }
    }

    private Dictionary<string, string?> load(FileInfo? jsonFilePath)
    {
        var result = new Dictionary<string, string?>();
        if (jsonFilePath != null && jsonFilePath.Exists)
        {
            var fileContents = File.ReadAllText(jsonFilePath.FullName);
            var rootObject = JsonConvert.DeserializeObject<RootObject>(fileContents);
            // Set before the settings are expanded, because replacePlaceholders reads this field
            // to resolve the configuration file placeholders for the file just read.
            _loadedFromFilePath = jsonFilePath;
            if (rootObject != null)
            {
                // A setting without a name is stored under the empty key; duplicate names in one
                // file keep the last value.
                rootObject.Settings?.ForEach(pair => { result[pair.Name ?? string.Empty] = replacePlaceholders(pair.Value); });
            }
        }

        return result;
    }

    private string? replacePlaceholders(string? value)
    {
        // Null and empty values pass through unchanged, so they are dropped later by the merge
        // filter.
        if (string.IsNullOrEmpty(value)) return value;

        // $(SpecialFolder.ConfigurationFilePath)
        value = value.ReplaceNoCase("$(SpecialFolder.ConfigurationFilePath)",
            _loadedFromFilePath?.Directory?.FullName);

        // $(SpecialFile.ConfigurationFilePath)
        value = value.ReplaceNoCase("$(SpecialFile.ConfigurationFilePath)",
            _loadedFromFilePath?.FullName);

        value = LogCentral.ExpandFilePathMacros(value);
        return value;
    }

    /// <summary>
    /// Returns 'config.Username@DOMAIN.json' or 'config.Username.json'
    ///   if that file exists in the folder where this SybeNix runtime is running from
    /// </summary>
    private static FileInfo? tryGetUserFilePath()
    {
        // Both candidate files are looked up next to the running binaries, not in the working
        // directory.
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        string fileName;

        // First check if a user- and domain-specific file exists e.g. config.Username@DOMAIN.json
        fileName = $"config.{Environment.UserName}@{Environment.UserDomainName}.json";
        var file = dir.CombineFile(fileName);
        if (file != null && file.Exists)
        {
            return file;
        }

        // if not, check if a user-specific file exists e.g. config.Username.json
        fileName = "config." + Environment.UserName + ".json";
        file = dir.CombineFile(fileName);
        // Returns null when neither user file exists; load treats null as "no settings".
        if (file == null || !file.Exists)
        {
            return null;
        }

        return file;
    }

    /// <summary>
    /// Returns 'config.json' if that file exists in the folder where this SybeNix runtime is running from
    /// </summary>
    private static FileInfo? tryGetGlobalFilePath()
    {
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        var file = dir.CombineFile("config.json");
        if (file == null || !file.Exists)
        {
            return null;
        }

        return file;
    }

    public Dictionary<string, string?> GetAll()
    {
        // Returns the live dictionary, so callers that change it change the merged configuration.
        return _values;
    }

    [DebuggerDisplay("{Name} = {Value}")]
    private sealed class Setting
    {
        public string? Name { get; set; }
        public string? Value { get; set; }
    }

    [DebuggerDisplay("{Settings.Count} settings")]
    private sealed class RootObject
    {
        public List<Setting>? Settings { get; set; }
    }
}
