/*
 * Exports the Windows Application and System event logs as .evtx files into the given folder
 * through the wevtapi EvtExportLog call. It yields the path of each export that succeeds. A failed
 * export is logged with its Win32 error code and skipped, so the caller can receive zero, one or
 * two paths. Like the other exporters it is a lazy iterator, so the work happens during
 * enumeration.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;

namespace SybeNix.Main.Logging;

public static class EventViewerExporter
{
    public static System.Collections.Generic.IEnumerable<string> ExportToFolder(DirectoryInfo tempFolderPath)
    {
        tempFolderPath.CheckCreate();
        // The event logs are Windows' own (wevtapi); other systems have none to export.
        if(System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
            yield break;

        FileInfo applicationLogFile = tempFolderPath.CombineFile("eventlog-application.evtx");
        // A zero session handle targets the local computer. The query "*" selects all events, and
        // ChannelPath tells the API that "Application" names a log channel rather than an .evtx
        // file.
        if(EvtExportLog(System.IntPtr.Zero, "Application", "*", applicationLogFile.FullName, EvtExportLogFlags.ChannelPath))
            yield return applicationLogFile.FullName;
        else
            LogCentral.Current.Info("Ignoriere Win32-LE '{0}' beim Log-Export.", Marshal.GetLastWin32Error());

        FileInfo systemLogFile = tempFolderPath.CombineFile("eventlog-system.evtx");
        if(EvtExportLog(System.IntPtr.Zero, "System", "*", systemLogFile.FullName, EvtExportLogFlags.ChannelPath))
            yield return systemLogFile.FullName;
        else
            LogCentral.Current.Info("Ignoriere Win32-LE '{0}' beim Log-Export.", Marshal.GetLastWin32Error());
    }

    /// <summary>
    /// Mirrors the native export flag values. Only ChannelPath is used here.
    /// </summary>
    [System.FlagsAttribute()]
    private enum EvtExportLogFlags
    {
        ChannelPath = 1,
        LogFilePath = 2,
        TolerateQueryErrors = 4096,
    }

    [DllImport("wevtapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
    static extern bool EvtExportLog(System.IntPtr sessionHandle, [MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] string query, [MarshalAs(UnmanagedType.LPTStr)] string targetPath, [MarshalAs(UnmanagedType.I4)] EvtExportLogFlags flags);
}
