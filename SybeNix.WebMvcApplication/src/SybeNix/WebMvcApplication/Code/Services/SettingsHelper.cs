/*
 * Loads a settings object of type T from a JSON file in the running assembly's folder and binds
 * the section named after the type.
 */
using Microsoft.Extensions.Configuration;

namespace SybeNix.WebMvcApplication.Code.Services;

public static class SettingsHelper
{
    public static string GetBaseFolderPath()
    {
        var assembly = typeof(Program).Assembly;
        var folderPath = Path.GetDirectoryName(assembly.Location);
        return folderPath;
    }

    public static T BuildSettings<T>(string fileName, bool optional) where T : new()
    {
        IConfigurationBuilder configurationBuilder = new ConfigurationBuilder().SetBasePath(GetBaseFolderPath()).AddJsonFile(fileName, optional: optional, reloadOnChange: true);
        // Build throws when the file is missing and optional is false.
        IConfigurationRoot configurationRoot = configurationBuilder.Build();
        string sectionName = (typeof(T).Name);
        // The section name is the type's simple name; a missing section gives a new T with default
        // values.
        return configurationRoot.GetSection(sectionName).Get<T>() ?? new T();
    }

}
