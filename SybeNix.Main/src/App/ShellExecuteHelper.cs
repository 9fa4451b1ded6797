using System.Diagnostics;
using System.IO;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.App;

/// <summary>
/// Shows files in the system's file manager.
/// </summary>
public static class ShellExecuteHelper
{
    /// <summary>
    /// Opens the file's folder with the file selected in Windows Explorer; where there is no Explorer, the folder.
    /// </summary>
    public static void OpenExplorerAndSelectFile(FileInfo file)
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{file.FullName}\"") { UseShellExecute = true });
        else
            MainHost.Current.ShellExecute(file.DirectoryName);
    }
}
