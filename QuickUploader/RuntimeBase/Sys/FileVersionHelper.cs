/*
 * Reads a file's version resource or its assembly manifest version, and returns an empty Version,
 * 0.0, when the version is absent.
 */
using System.Diagnostics;
using System.Reflection;

namespace QuickUploader.RuntimeBase.Sys;

internal sealed class FileVersionHelper
{
    public static Version GetFileVersion(string filePath)
    {
        var version = FileVersionInfo.GetVersionInfo(filePath).FileVersion;
        return version != null ? new Version(version) : new Version();
    }

    public static Version GetAssemblyVersion(string filePath)
    {
        return AssemblyName.GetAssemblyName(filePath).Version ?? new Version();
    }
}
