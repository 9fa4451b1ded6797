/*
 * Reads a named string value under one fixed registry subkey, trying the current user hive first
 * and falling back to the local machine hive.
 */
using Microsoft.Win32;

namespace SybeNix.RuntimeBase.Code.Config;

/// <summary>
/// This controller is supposed to read Windows Registry Settings
/// </summary>
public static class RegistryConfigurationManager
{
    public static string? GetValue(string key)
    {
        string subKey = @"Software\SybeNix Management";

        string? value = doGetFromRegistry(Registry.CurrentUser, subKey, key);
        if (value != null) return value;

        value = doGetFromRegistry(Registry.LocalMachine, subKey, key);
        return value;
    }

    private static string? doGetFromRegistry(RegistryKey baseKey, string subKeyPath, string key)
    {
        // An exception, a missing subkey or a non-string value all give null, which sends GetValue
        // on to the machine hive.
        try
        {
            using (RegistryKey? subkey = baseKey.OpenSubKey(subKeyPath))
            {
                return subkey?.GetValue(key) as string;
            }
        }
        catch
        {
            return null;
        }
    }
}
