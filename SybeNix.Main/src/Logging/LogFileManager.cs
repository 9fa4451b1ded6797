/*
 * Switches file-based logging and profiling on and off, and collects, opens, deletes or sends the
 * files they produce. Logging counts as active exactly while "<entry assembly
 * name>.logging.config" exists in the misc settings folder. SetLoggingActive writes that file from
 * a log4net template, Configure loads it into LogCentral, and SetLoggingInactive deletes it. Both
 * setters also switch web logging through KestrelProcessController. Profiling uses a
 * ".profiling.config" file in the same way, but its active flag is read only once. The TryDetect
 * methods read folder paths back out of these files, and the folder operations work on the paths
 * they return.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.Main.AppHost.Kestrel;
using SybeNix.Main.ErrorHandling;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.FolderStorages;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.RuntimeBase.Code.App;
using SybeNix.RuntimeBase.Code.Sys;
using static MoreLinq.Extensions.ForEachExtension;

namespace SybeNix.Main.Logging;

public static class LogFileManager
{
    /// <summary>
    /// The existence check runs on the first read of IsProfilingActivated and is cached for the
    /// rest of the process. Later calls to SetProfilingActive or SetProfilingInactive do not change
    /// that property's value.
    /// </summary>
    private static readonly System.Lazy<bool> IsProfilingActivatedLazy = new System.Lazy<bool>(() => ProfilingConfigurationFilePath.Exists);

    public static void Initialize()
    {
        // Every configuration-file lookup by LogCentral gets an empty path from this handler.
        // Actual configuration happens only through Configure.
        LogCentral.FindConfigurationFilePath += _ => new LogCentralFindConfigurationFilePathResult { LogFileConfigurationPath = string.Empty };
        Ralvenor.VoyagerLibrary.Core.Logging.Logger.GloballyDisablePasswordProtection = true;
    }

    /// <summary>
    /// Needs MainHost.Current.FolderStorageManager to be set, because the config path is built from
    /// it. When logging is not active, LogCentral is left untouched.
    /// </summary>
    public static void Configure()
    {
        if(LogConfigurationFilePath.Exists)
        {
            LogCentral.Current.ConfigureLogging(new FileInfo(LogConfigurationFilePath.FullName));
        }
    }

    /// <summary>
    /// Recomputed on every access, so IsLoggingActivated and Configure always see the current state
    /// of the disk.
    /// </summary>
    static FileInfo LogConfigurationFilePath => new FileInfo(ZspPathHelper.Combine(MainHost.Current.FolderStorageManager.MiscSettingsFolderPath.FullName, ApplicationBaseName + ".logging.config"));

    static FileInfo ProfilingConfigurationFilePath => new FileInfo(ZspPathHelper.Combine(MainHost.Current.FolderStorageManager.MiscSettingsFolderPath.FullName, ApplicationBaseName + ".profiling.config"));

    /// <summary>
    /// For example, an entry assembly at "…\SybeNix.exe" gives "SybeNix", and so the files
    /// "SybeNix.logging.config" and "SybeNix.profiling.config".
    /// </summary>
    static string ApplicationBaseName => ZspPathHelper.GetFileNameWithoutExtension(SybeNixAssemblyInformation.EntryAssemblyLocation);

    public static string DefaultLogFolderPath
    {
        get
        {
            // A non-empty "logFilesFolderPath" app setting wins and is returned with its macros
            // expanded. Otherwise the default is returned still containing its macro, so callers
            // expand it again.
            string configFilePath = LogCentral.ExpandFilePathMacros(ConfigurationManager.AppSettings["logFilesFolderPath"]);
            if(configFilePath != null && configFilePath.Length > 0)
                return configFilePath;
            return "${CurrentUserStorageBaseFolderPath}\\LogFiles";
        }
    }

    private static string DefaultProfilingFolderPath
    {
        get
        {
            string configFilePath = LogCentral.ExpandFilePathMacros(ConfigurationManager.AppSettings["profilingFilesFolderPath"]);
            if(configFilePath != null && configFilePath.Length > 0)
                return configFilePath;
            return "${CurrentUserStorageBaseFolderPath}\\ProfilingSnapshots";
        }
    }

    public static bool IsLoggingActivated => LogConfigurationFilePath.Exists;
    public static bool IsProfilingActivated => IsProfilingActivatedLazy.Value;

    /// <summary>
    /// Two rolling appenders, each keeping the current file plus 9 backups of 2MB, which is about
    /// 20MB per log name. The root logger writes everything to the main file. The "TestResCumu"
    /// logger also writes to its own file, and by log4net's default additivity its messages reach
    /// the root file as well. The two brace placeholders are filled in by SetLoggingActive.
    /// </summary>
    private static string loggingConfigurationFileTemplate
    {
        get
        {
            string template =
                @"<?xml version=""1.0"" encoding=""UTF-8"" ?>
                <configuration>
                    <log4net>
                        <appender name=""RollingLogFileAppender"" type=""log4net.Appender.RollingFileAppender"">
                            <param name=""File"" value=""{LogFilePath}"" />
                            <param name=""AppendToFile"" value=""true"" />
                            <param name=""MaxSizeRollBackups"" value=""9"" />
                            <param name=""MaximumFileSize"" value=""2MB"" />
                            <param name=""RollingStyle"" value=""Size"" />
                            <param name=""StaticLogFileName"" value=""true"" />
                            <layout type=""log4net.Layout.PatternLayout"">
                                <param name=""Header"" value=""&#xD;&#xA;&#xD;&#xA;----------------------------------------&#xD;&#xA;"" />
                                <param name=""Footer"" value=""&#xD;&#xA;----------------------------------------&#xD;&#xA;&#xD;&#xA;"" />
                                <param name=""ConversionPattern"" value=""%d [%t] %-5p - %m%n"" />
                            </layout>
                        </appender>

                        <appender name=""TestResCumuAppender"" type=""log4net.Appender.RollingFileAppender"">
                            <param name=""File"" value=""{LogFilePathTestResCumu}"" />
                            <param name=""AppendToFile"" value=""true"" />
                            <param name=""MaxSizeRollBackups"" value=""9"" />
                            <param name=""MaximumFileSize"" value=""2MB"" />
                            <param name=""RollingStyle"" value=""Size"" />
                            <param name=""StaticLogFileName"" value=""true"" />
                            <layout type=""log4net.Layout.PatternLayout"">
                                <param name=""Header"" value=""&#xD;&#xA;&#xD;&#xA;----------------------------------------&#xD;&#xA;"" />
                                <param name=""Footer"" value=""&#xD;&#xA;----------------------------------------&#xD;&#xA;&#xD;&#xA;"" />
                                <param name=""ConversionPattern"" value=""%d [%t] %-5p - %m%n"" />
                            </layout>
                        </appender>

                        <root>
                            <level value=""ALL"" />
                            <appender-ref ref=""RollingLogFileAppender"" />
                        </root>

                        <logger name=""TestResCumu"">
                            <level value=""ALL"" />
                            <appender-ref ref=""TestResCumuAppender"" />
                        </logger>
                    </log4net>
                </configuration>";
            return template;
        }
    }

    /// <summary>
    /// The single placeholder is filled in with the snapshot folder by SetProfilingActive.
    /// </summary>
    private static string profilingConfigurationFileTemplate
    {
        get
        {
            string template =
                @"<?xml version=""1.0"" encoding=""UTF-8"" ?>
                <configuration>
                    <profiling>
                        <add key=""SnapshotFolderPath"" value=""{SnapshotFolderPath}"" />
                    </profiling>
                </configuration>";
            return template;
        }
    }

    public static string TryDetectCurrentLogFolderPath()
    {
        // dateiinhalt lesen und pfad extrahieren
        string filePath;
        if(LogConfigurationFilePath.Exists)
        {
            XmlDocument configDoc = XmlHelper.LoadXmlDocumentFromFile(LogConfigurationFilePath.FullName);
            // SelectSingleNode returns the first match in document order, which in a file written
            // from the template is the main RollingLogFileAppender's File parameter.
            XmlNode locator = configDoc.SelectSingleNode("/configuration/log4net/appender/param[attribute::name=\"File\" and attribute::value]");
            if(locator?.Attributes?["value"] != null)
            {
                filePath = locator.Attributes["value"].Value;
                // Forward slashes, as SetLoggingActive writes them, are turned back into
                // backslashes so the last separator can be found. For example,
                // "C:/Data/LogFiles/x.log" becomes "C:\Data\LogFiles".
                filePath = filePath.Replace('/', '\\');
                int pos = filePath.LastIndexOf('\\');
                // A value with no separator at all, or a missing or unreadable parameter, falls
                // through to the default folder.
                if(pos >= 0)
                {
                    filePath = filePath.Substring(0, pos); // cut file name
                    return LogCentral.ExpandFilePathMacros(filePath);
                }
            }
        }

        return LogCentral.ExpandFilePathMacros(DefaultLogFolderPath);
    }

    public static string TryDetectCurrentProfilingFolderPath()
    {
        if(ProfilingConfigurationFilePath.Exists)
        {
            XmlDocument configDoc = XmlHelper.LoadXmlDocumentFromFile(ProfilingConfigurationFilePath.FullName);
            XmlNode locator = configDoc.SelectSingleNode("/configuration/profiling/add[attribute::key=\"SnapshotFolderPath\" and attribute::value]");
            if(locator?.Attributes?["value"] != null)
            {
                // Unlike the log config, this value already names the folder itself, so nothing is
                // cut off.
                return LogCentral.ExpandFilePathMacros(locator.Attributes["value"].Value.Replace('/', '\\'));
            }
        }

        return LogCentral.ExpandFilePathMacros(DefaultProfilingFolderPath);
    }

    public static WebLoggingPreferenceWriteResult SetLoggingActive()
    {
        string logFilePath = DefaultLogFolderPath;
        // The folder is created at its expanded location, while the config file keeps the
        // unexpanded path, macros included.
        new DirectoryInfo(LogCentral.ExpandFilePathMacros(logFilePath)).CheckCreate();

        // The path is converted to backslashes to combine it, then to forward slashes for the
        // config. The user, domain and machine macros remain in the file name, giving one log file
        // per user and machine in a shared folder.
        string logFile1 = ZspPathHelper.Combine(logFilePath.Replace('/', '\\'), "(${Environment.UserDomainName}#${Environment.UserName} @ ${Environment.MachineName}) garravio.log").Replace('\\', '/');
        string logFile2 = ZspPathHelper.Combine(logFilePath.Replace('/', '\\'), "(${Environment.UserDomainName}#${Environment.UserName} @ ${Environment.MachineName}) garravio test-result-cumulation.log").Replace('\\', '/');

        string config = loggingConfigurationFileTemplate;
        config = config.Replace("{LogFilePath}", logFile1);
        config = config.Replace("{LogFilePathTestResCumu}", logFile2);
        // Overwrites any existing config. From this point IsLoggingActivated is true, but
        // LogCentral uses the new file only after Configure runs.
        UnicodeString.WriteTextFile(LogConfigurationFilePath, SybeNixXmlHelper.PrettyPrintXml(config), Encoding.UTF8);

        // The config file has already been written whatever this call reports, so its result
        // describes only the web logging side.
        return KestrelProcessController.TrySetWebLoggingEnabled(true);
    }

    public static void SetProfilingActive()
    {
        string configFolderPath = DefaultProfilingFolderPath;
        new DirectoryInfo(LogCentral.ExpandFilePathMacros(configFolderPath)).CheckCreate();

        string config = profilingConfigurationFileTemplate;
        // The folder path is stored unexpanded. TryDetectCurrentProfilingFolderPath expands it
        // when reading it back.
        config = config.Replace("{SnapshotFolderPath}", configFolderPath);
        UnicodeString.WriteTextFile(ProfilingConfigurationFilePath, SybeNixXmlHelper.PrettyPrintXml(config), System.Text.UnicodeEncoding.UTF8);
    }

    public static WebLoggingPreferenceWriteResult SetLoggingInactive()
    {
        LogConfigurationFilePath.SafeDelete();
        return KestrelProcessController.TrySetWebLoggingEnabled(false);
    }

    public static void SetProfilingInactive()
    {
        ProfilingConfigurationFilePath.SafeDelete();
    }

    /// <summary>
    /// Gathers candidate files from five places: the storage manager's log folder, the folder
    /// detected from the log config, the profiling folder, a "LogFiles" folder under the
    /// installation root, and the per-major-version AppData folder. "*.log.*" also matches rolled
    /// backups such as "x.log.1", and "*.dtp.*" does the same for profiling snapshots.
    /// </summary>
    internal static FileInfo[] GetLogAndProfilingFilesPaths()
    {
        List<FileInfo> result = new List<FileInfo>();

        // The null-conditional chain yields null when the storage manager or its log folder is
        // missing, and that null is then given to SafeDirectoryExists.
        string folderPath = MainHost.Current.FolderStorageManager?.LogFilesFolder?.FullName;
        if(ZspSafeFileOperations.SafeDirectoryExists(folderPath))
        {
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log"));
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log.*"));
        }

        folderPath = TryDetectCurrentLogFolderPath();
        if(ZspSafeFileOperations.SafeDirectoryExists(folderPath))
        {
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log"));
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log.*"));
        }

        folderPath = TryDetectCurrentProfilingFolderPath();
        if(ZspSafeFileOperations.SafeDirectoryExists(folderPath))
        {
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.xml"));
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.dtp"));
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.dtp.*"));
        }

        folderPath = MainHost.Current.FolderStorageManager?.RootInstallationFolder?.CombineDirectory("LogFiles")?.FullName;
        if(ZspSafeFileOperations.SafeDirectoryExists(folderPath))
        {
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log"));
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log.*"));
        }

        // The doubled braces produce a literal "${SpecialFolder.AppData}" macro for
        // ExpandFilePathMacros. The major version number selects the per-version folder name.
        folderPath = LogCentral.ExpandFilePathMacros($"${{SpecialFolder.AppData}}\\\\SybeNix Management {SybeNix.AppVersion.AppVersionInfo.VersionMajor}\\\\LogFiles");
        if(ZspSafeFileOperations.SafeDirectoryExists(folderPath))
        {
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log"));
            result.AddRange(ZspIOHelper.GetFiles(folderPath, "*.log.*"));
        }

        return result.ToArray();
    }

    /// <summary>
    /// Shows the report dialog and gives it a callback that builds the zip. The temp collector and
    /// zip file stay alive until the dialog closes, because the usings dispose them only after
    /// ShowDialog returns.
    /// </summary>
    public static void SendLogFilesToElteVan(System.Exception exception = null)
    {
        using(new WaitCursor(MainHost.GetIntelligentActiveForm()))
        using(TempLogFileCollector tlfc = new TempLogFileCollector())
        using(ZetaTemporaryFileCreator tfc = new ZetaTemporaryFileCreator(".zip"))
        using(ReportItemsForm reportForm = new ReportItemsForm(exception, bw =>
        {
            // Flushes buffered log entries first, so the zip includes everything logged up to the
            // moment of sending.
            if(LogCentral.IsConfigured)
                LogCentral.Current.Flush();
            bw?.EnableCancelButton();
            // Collect receives the exception so it can include material specific to it. Packing
            // the zip can be cancelled through the dialog.
            CompressionHelper.CompressHeterogeneousToFile(tlfc.Collect(exception), bw.GetCancelable(), tfc.FilePath);
            var result = new SendInfo();
            // The subject picks one wording when there is no exception and another for an error
            // report.
            result.EMailSubject = $"SybeNix Management {SybeNixAssemblyInformation.ApplicationBuildVersionShort} — {(exception == null ? "Protokolldateien" : "Fehlerbericht")}";
            result.FileName = "sybenix-log-files.zip";
            result.EMailReceiverAddresses = ["reported-items@support.example"];
            result.FilePath = tfc.FilePath;
            result.MustStartProfilingAfterUpload = false;
            return result;
        }, Resources.SendInfos, Resources.FurtherRemarks, Resources.SuccessfullySentLogFiles))
        {
            reportForm.ShowDialog(MainHost.GetIntelligentActiveForm());
        }
    }

    /// <summary>
    /// Gathers up to three candidate folders: the detected log folder, the detected profiling
    /// folder and the storage manager's log folder. It keeps only those that exist and are not
    /// empty, with identical path strings merged. For example, if the detected log folder equals
    /// LogFilesFolder, it is listed once.
    /// </summary>
    private static System.Collections.Generic.IList<string> getAllLogFileFolders()
    {
        List<string> someFolders =
            [
            TryDetectCurrentLogFolderPath(),
            TryDetectCurrentProfilingFolderPath(),
            MainHost.Current.FolderStorageManager?.LogFilesFolder.FullName];
        // Flushes before the emptiness check, so pending entries are on disk when it is decided
        // which folders to keep.
        LogCentral.Current.Flush();

        someFolders.RemoveAll(f => !ZspSafeFileOperations.SafeDirectoryExists(f) || (new DirectoryInfo(f).IsEmpty()));
        return [.. someFolders.ToHashSet().ToList().Where(i => i != null).Select((i) => i)];
    }

    public static void OpenLogFilesFolders()
    {
        var folders = getAllLogFileFolders();
        // Opens each remaining folder in the shell. The message box appears only when no folder
        // passed the filter.
        folders.ForEach(f => MainHost.Current.ShellExecute(f));
        if(!folders.Any())
            ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation { Owner = MainHost.GetIntelligentActiveForm(), Text = Resources.NoLogFilesFound, Caption = SybeNix.AppVersion.AppVersionInfo.AppName, Buttons = System.Windows.Forms.MessageBoxButtons.OK, Icon = System.Windows.Forms.MessageBoxIcon.Information });
    }

    public static void DeleteLogFiles()
    {
        using(new WaitCursor(owner: MainHost.GetIntelligentActiveForm(), waitCursorOption: WaitCursorOption.PaintMessages))
        {
            // Deletes the contents of each folder but leaves the folders themselves. Empty or
            // missing folders were already dropped by getAllLogFileFolders.
            getAllLogFileFolders().ForEach(ZspSafeFileOperations.SafeDeleteDirectoryContents);
        }
    }
}
