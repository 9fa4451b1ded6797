/*
 * Collects the server's log files, packs them into a support ZIP and uploads it; it also deletes
 * those log files, switches web logging on or off and clears the opened-projects list. To send
 * logs, SendLogFilesToSupport checks the reply address and flushes both loggers. It then lists
 * files through GetServerLogFolders, GetFiles and GetServerLogFiles.
 * CreateServerLogFilesSupportArchive writes a ZIP to a unique temp path,
 * UploadServerLogFilesArchive sends it, and the temp file is deleted afterwards. Read, export and
 * delete failures for single files are caught through IsExpectedLogFileAccessException and logged
 * as warnings, so one bad file does not stop the batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NLog;
using NToastNotify;
using QuickUploader.WebApiAccessor;
using QuickUploader.WebApiAccessor.Models;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Logging;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers
{
  public sealed partial class AdminController : AdminMvcBaseController
  {
    /// <summary>
    /// Merges the files of every log folder into one list, newest first. Grouping by full path,
    /// ignoring case, keeps one FileInfo per path if two configured folders overlap. The
    /// newest-first order also decides naming in AddServerLogFilesToArchive, where the newest of
    /// several same-named files keeps the plain name.
    /// </summary>
    private static IReadOnlyList<FileInfo> GetServerLogFiles()
    {
      return GetServerLogFolders()
        .SelectMany(GetFiles)
        .GroupBy(x => x.FullName, StringComparer.OrdinalIgnoreCase)
        .Select(x => x.First())
        .OrderByDescending(x => x.LastWriteTimeUtc)
        .ToList();
    }

    private static IReadOnlyList<DirectoryInfo> GetServerLogFolders()
    {
      // The array is built eagerly, so callers can enumerate the folders more than once, as
      // CreateAdditionalServerEnvironmentInfo does.
      return SystemHealthStorageProbe.GetLogDirectories(SettingsHelper.GetBaseFolderPath())
        .Select(path => new DirectoryInfo(path))
        .ToArray();
    }

    /// <summary>
    /// A lazy iterator, so folders are only read while SelectMany pulls from it. A missing folder
    /// yields nothing. Each pattern is searched in the top folder only.
    /// </summary>
    private static IEnumerable<FileInfo> GetFiles(DirectoryInfo folder)
    {
      if (!folder.Exists)
      {
        yield break;
      }

      // A file can match more than one pattern; this set makes sure it is yielded once.
      var returnedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      foreach (string pattern in ServerLogFilePatterns)
      {
        FileInfo[] files;

        try
        {
          files = folder.GetFiles(pattern, SearchOption.TopDirectoryOnly);
        }
        catch (Exception exception) when (IsExpectedLogFileAccessException(exception))
        {
          // A failure for one pattern is only logged, and the loop moves on to the next pattern
          // instead of ending the enumeration.
          LogCentral.Current.Warn(exception, "Server log file enumeration failed.");
          continue;
        }

        foreach (FileInfo file in files)
        {
          if (returnedPaths.Add(file.FullName))
          {
            yield return file;
          }
        }
      }
    }

    private static void AddServerLogFilesToArchive(ZipArchive archive, IReadOnlyList<FileInfo> files)
    {
      // Log files from different folders may share a name. A counter suffix keeps entry names
      // unique within the archive.
      var usedEntryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      foreach (FileInfo file in files)
      {
        string entryName = file.Name;

        // The Add in the loop condition both tests and reserves the name. Example: three files
        // named app.log give app.log, then app-2.log, then app-3.log, because the third tries
        // app-2.log first and finds it taken.
        for (int i = 2; !usedEntryNames.Add(entryName); i++)
        {
          entryName = Path.GetFileNameWithoutExtension(file.Name) + "-" + i.ToString(CultureInfo.InvariantCulture) + file.Extension;
        }

        // Each file is added through a Try method, so a file that cannot be read does not abort
        // the whole archive.
        TryAddServerLogFileToArchive(archive, file, entryName);
      }
    }

    private static void TryAddServerLogFileToArchive(ZipArchive archive, FileInfo file, string entryName)
    {
      try
      {
        ZipArchiveEntry entry = archive.CreateEntry(entryName, CompressionLevel.Fastest);

        using (Stream entryStream = entry.Open())
        using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
        {
          fileStream.CopyTo(entryStream);
        }
      }
      catch (Exception exception) when (IsExpectedLogFileAccessException(exception))
      {
        LogCentral.Current.Warn(exception, "Server log file '" + file.FullName + "' could not be added to ZIP.");
      }
    }

    /// <summary>
    /// Enumerates the files afresh and tries each one. Files that are locked or denied are counted
    /// as failed instead of ending the loop, so the result reports both counts. Unlike the static
    /// helpers, it logs through the instance Logger.
    /// </summary>
    private DeleteLogFilesResult DeleteServerLogFiles()
    {
      int deletedCount = 0;
      int failedCount = 0;

      foreach (FileInfo file in GetServerLogFiles())
      {
        try
        {
          file.Delete();
          deletedCount++;
        }
        catch (Exception exception) when (IsExpectedLogFileAccessException(exception))
        {
          failedCount++;
          Logger.LogWarning(exception, "Server log file '{FilePath}' could not be deleted.", file.FullName);
        }
      }

      return new DeleteLogFilesResult(deletedCount, failedCount);
    }

    /// <summary>
    /// Both logging pipelines are flushed so that buffered entries reach disk before the files are
    /// read. The NLog flush waits at most two seconds.
    /// </summary>
    private static void FlushServerLogFiles()
    {
      LogCentral.Current.Flush();
      NLog.LogManager.Flush(TimeSpan.FromSeconds(2));
    }

    /// <summary>
    /// Only I/O and access errors count as expected; any other exception passes through every catch
    /// filter that uses this method.
    /// </summary>
    private static bool IsExpectedLogFileAccessException(Exception exception)
    {
      return exception is IOException || exception is UnauthorizedAccessException;
    }

    /// <summary>
    /// Divides by 1024 until the value is below 1024 or the unit is GB. Example: 1536 gives 1.5 KB;
    /// 500 gives 500 B, taken from the raw byte count; 5 TB stays in GB as 5,120.0 GB. Both formats
    /// use the current culture.
    /// </summary>
    private static string FormatFileSize(long bytes)
    {
      string[] units = { "B", "KB", "MB", "GB" };
      double size = bytes;
      int unitIndex = 0;

      while (size >= 1024d && unitIndex < units.Length - 1)
      {
        size /= 1024d;
        unitIndex++;
      }

      return unitIndex == 0
        ? $"{bytes:N0} {units[unitIndex]}"
        : $"{size:N1} {units[unitIndex]}";
    }

    /// <summary>
    /// On success a toast is shown and the browser is redirected to LogFiles. On failure the
    /// LogFiles view is rendered directly with the failed result and requested state, so the page
    /// can show why it failed and the manual steps.
    /// </summary>
    [HttpPost ]
    [ValidateAntiForgeryToken ]
    [Route("log-files/logging") ]
    public IActionResult ChangeWebLogging(bool enabled)
    {
      return DoCallExceptionWrapped(() =>
      {
        WebLoggingChangeResult changeResult = _webLoggingConfigurationManager.TrySetEnabled(enabled);

        if (changeResult.IsSuccess)
        {
          ToastNotification.Erfolg(enabled ? AdminRes.ServerLogFilesLoggingEnabled : AdminRes.ServerLogFilesLoggingDisabled);
          return RedirectToAction(nameof(LogFiles));
        }

        return View("~/Areas/Admin/Views/Home/LogFiles.cshtml", CreateServerLogFilesModel(changeResult, enabled));
      });
    }

    private static SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminWebLoggingViewModel CreateWebLoggingModel(
      SybeNix.WebMvcApplication.Code.Logging.WebLoggingStatus status,
      SybeNix.WebMvcApplication.Code.Logging.WebLoggingChangeResult changeResult,
      bool? requestedEnabledState)
    {
      // True only if a result exists, it failed and a state was requested. A null changeResult
      // gives null == false, which is false, so a plain status display shows no failure text and
      // no instructions.
      bool isChangeFailed = changeResult?.IsSuccess == false && requestedEnabledState.HasValue;

      return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminWebLoggingViewModel
      {
        IsEnabled = status.IsEnabled,
        PreferenceIsValid = status.PreferenceIsValid,
        ConfigurationSource = GetWebLoggingConfigurationSourceText(status.Source),
        PreferenceFilePath = status.PreferenceFilePath,
        LogFilePath = status.LogFilePath,
        ChangeFailureMessage = isChangeFailed
          ? GetWebLoggingFailureText(changeResult.FailureKind)
          : null,
        ManualInstructions = isChangeFailed
          ? CreateManualWebLoggingInstructions(status, requestedEnabledState.Value)
          : Array.Empty<string>()
      };
    }

    /// <summary>
    /// An unknown source throws, whereas GetWebLoggingFailureText falls back to a generic text for
    /// an unknown failure kind.
    /// </summary>
    private static string GetWebLoggingConfigurationSourceText(SybeNix.WebMvcApplication.Code.Logging.WebLoggingConfigurationSource source)
    {
      return source switch
      {
        SybeNix.WebMvcApplication.Code.Logging.WebLoggingConfigurationSource.Persisted => AdminRes.ServerLogFilesLoggingSourcePersisted,
        SybeNix.WebMvcApplication.Code.Logging.WebLoggingConfigurationSource.AppSettings => AdminRes.ServerLogFilesLoggingSourceAppSettings,
        SybeNix.WebMvcApplication.Code.Logging.WebLoggingConfigurationSource.Invalid => AdminRes.ServerLogFilesLoggingSourceInvalid,
        _ => throw new ArgumentOutOfRangeException(nameof(source))
      };
    }

    private static string GetWebLoggingFailureText(SybeNix.WebMvcApplication.Code.Logging.WebLoggingFailureKind failureKind)
    {
      return failureKind switch
      {
        SybeNix.WebMvcApplication.Code.Logging.WebLoggingFailureKind.AccessDenied => AdminRes.ServerLogFilesLoggingChangeFailedAccess,
        SybeNix.WebMvcApplication.Code.Logging.WebLoggingFailureKind.Io => AdminRes.ServerLogFilesLoggingChangeFailedIo,
        SybeNix.WebMvcApplication.Code.Logging.WebLoggingFailureKind.InvalidConfiguration => AdminRes.ServerLogFilesLoggingChangeFailedInvalid,
        _ => AdminRes.ServerLogFilesLoggingChangeFailedUnknown
      };
    }

    private static IReadOnlyList<string> CreateManualWebLoggingInstructions(
      SybeNix.WebMvcApplication.Code.Logging.WebLoggingStatus status,
      bool enabled)
    {
      // Five steps, in this order: the preference file, the value to set, the log folder,
      // permissions and a restart. The value step inserts the literal words enabled or disabled,
      // untranslated, while the texts around them are localized.
      return
      [
        string.Format(System.Globalization.CultureInfo.CurrentUICulture, AdminRes.ServerLogFilesLoggingManualConfigStep, status.PreferenceFilePath),
        string.Format(System.Globalization.CultureInfo.CurrentUICulture, AdminRes.ServerLogFilesLoggingManualValueStep, enabled ? "enabled" : "disabled"),
        string.Format(System.Globalization.CultureInfo.CurrentUICulture, AdminRes.ServerLogFilesLoggingManualFolderStep, status.LogFolderPath),
        AdminRes.ServerLogFilesLoggingManualPermissionStep,
        AdminRes.ServerLogFilesLoggingManualRestartStep
      ];
    }

    private static void CreateServerLogFilesSupportArchive(IReadOnlyList<FileInfo> files, string archivePath)
    {
      // CreateNew fails if the path already exists; callers pass a GUID-based temp path. Disposing
      // the archive writes the ZIP directory and, since leaveOpen is false, also closes the file
      // stream.
      using (var archiveStream = new FileStream(archivePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
      using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create, false))
      {
        // Log files go in first, then environment info, event logs and crash dumps. The last two
        // return early on non-Windows systems.
        AddServerLogFilesToArchive(archive, files);
        AddServerEnvironmentInfoToArchive(archive);
        TryAddWindowsEventLogExportsToArchive(archive);
        TryAddWindowsCrashDumpsToArchive(archive);
      }
    }

    private static void AddServerEnvironmentInfoToArchive(ZipArchive archive)
    {
      // The shared logging information and the extra details are joined with a newline, and the
      // outer whitespace is trimmed.
      string text = (LoggingInformation.All + Environment.NewLine + CreateAdditionalServerEnvironmentInfo()).Trim();
      AddStringArchiveEntry(archive, SystemEnvironmentArchiveEntryName, text);
    }

    private static string CreateAdditionalServerEnvironmentInfo()
    {
      var builder = new StringBuilder();

      builder.AppendLine($"Application version: {AppVersionInfo.Version}");
      builder.AppendLine($"File version: {AppVersionInfo.FileVersion}");
      builder.AppendLine($"OS: {RuntimeInformation.OSDescription}");
      builder.AppendLine($"Process architecture: {RuntimeInformation.ProcessArchitecture}");
      builder.AppendLine($"Machine name: {Environment.MachineName}");
      builder.AppendLine($"User: {Environment.UserDomainName}\\{Environment.UserName}");
      builder.AppendLine($"Current directory: {Environment.CurrentDirectory}");
      builder.AppendLine($"Base directory: {AppContext.BaseDirectory}");

      // Lists every configured log folder with its existence flag, including folders that are
      // missing, which helps explain an empty archive.
      foreach (DirectoryInfo folder in GetServerLogFolders())
      {
        builder.AppendLine($"Server log folder: {folder.FullName} (exists: {folder.Exists})");
      }

      return builder.ToString().Trim();
    }

    private static void AddStringArchiveEntry(ZipArchive archive, string entryName, string text)
    {
      ZipArchiveEntry entry = archive.CreateEntry(entryName, CompressionLevel.Fastest);

      // UTF8Encoding(true) writes a byte order mark, so text editors detect the entry as UTF-8.
      using (var writer = new StreamWriter(entry.Open(), new UTF8Encoding(true)))
      {
        writer.Write(text);
      }
    }

    private static void TryAddWindowsEventLogExportsToArchive(ZipArchive archive)
    {
      if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
      {
        return;
      }

      // Each call gets its own temp folder through a GUID. The finally block removes it even if an
      // export throws.
      DirectoryInfo exportFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"garravio-eventlog-export-{Guid.NewGuid():N}"));

      try
      {
        TryAddWindowsEventLogExportToArchive(archive, exportFolder, "Application", EventLogApplicationArchiveEntryName);
        TryAddWindowsEventLogExportToArchive(archive, exportFolder, "System", EventLogSystemArchiveEntryName);
      }
      finally
      {
        TryDeleteDirectory(exportFolder);
      }
    }

    private static void TryAddWindowsEventLogExportToArchive(ZipArchive archive, DirectoryInfo folder, string channelName, string archiveEntryName)
    {
      string exportFilePath = Path.Combine(folder.FullName, archiveEntryName);

      try
      {
        // The query "*" exports every event of the named channel. With the ChannelPath flag, the
        // second argument is read as a channel name, not a file path.
        bool exported = EvtExportLog(IntPtr.Zero, channelName, "*", exportFilePath, EvtExportLogFlags.ChannelPath);

        // The archive entry is added only when the call reports success and the export file really
        // exists.
        if (exported && System.IO.File.Exists(exportFilePath))
        {
          archive.CreateEntryFromFile(exportFilePath, archiveEntryName, CompressionLevel.Fastest);
        }
        else
        {
          // A failed export is logged at info level, not as a warning, and the archive goes on
          // without that channel.
          LogCentral.Current.Info("Ignoring Win32 error '{0}' while exporting Windows event log channel '{1}'.", Marshal.GetLastWin32Error(), channelName);
        }
      }
      catch (Exception exception) when (IsExpectedLogFileAccessException(exception) || exception is ExternalException)
      {
        LogCentral.Current.Warn(exception, "Windows event log channel '" + channelName + "' could not be exported.");
      }
    }

    private static void TryAddWindowsCrashDumpsToArchive(ZipArchive archive)
    {
      if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
      {
        return;
      }

      // Looks for crash dumps in the local application data folder of the account the process runs
      // under.
      var crashDumpsFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), WindowsCrashDumpsFolderName));

      if (!crashDumpsFolder.Exists)
      {
        return;
      }

      foreach (FileInfo crashDump in GetCrashDumpFiles(crashDumpsFolder))
      {
        try
        {
          // Every top-level file in the folder is added, unfiltered, under a crash-dumps/ prefix
          // so dumps stay apart from log files of the same name.
          archive.CreateEntryFromFile(crashDump.FullName, "crash-dumps/" + crashDump.Name, CompressionLevel.Fastest);
        }
        catch (Exception exception) when (IsExpectedLogFileAccessException(exception))
        {
          LogCentral.Current.Warn(exception, "Crash dump '" + crashDump.FullName + "' could not be added to support ZIP.");
        }
      }
    }

    private static IReadOnlyList<FileInfo> GetCrashDumpFiles(DirectoryInfo folder)
    {
      try
      {
        // If the folder cannot be read, this returns an empty list after a warning, so the
        // caller's loop simply adds nothing.
        return folder.GetFiles();
      }
      catch (Exception exception) when (IsExpectedLogFileAccessException(exception))
      {
        LogCentral.Current.Warn(exception, "Crash dump folder '" + folder.FullName + "' could not be read.");
        return Array.Empty<FileInfo>();
      }
    }

    private static void TryDeleteDirectory(DirectoryInfo folder)
    {
      try
      {
        if (folder.Exists)
        {
          folder.Delete(true);
        }
      }
      catch (Exception exception) when (IsExpectedLogFileAccessException(exception))
      {
        LogCentral.Current.Warn(exception, "Temporary folder '" + folder.FullName + "' could not be deleted.");
      }
    }

    /// <summary>
    /// An invalid reply address, or no log files, ends with a warning toast before any archive is
    /// built. Any exception from building or uploading is caught, whatever its type, and shown to
    /// the user with its message. The temp ZIP is deleted in every case, and the request always
    /// ends with a redirect to LogFiles.
    /// </summary>
    [HttpPost ]
    [ValidateAntiForgeryToken ]
    [Route("log-files/send") ]
    public async Task<IActionResult> SendLogFilesToSupport([FromForm] string replyToEmailAddress, [FromForm] string additionalRemarks)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // A null address becomes empty and is trimmed before validation, so an empty or
        // whitespace-only address is rejected.
        string normalizedReplyToEmailAddress = (replyToEmailAddress ?? string.Empty).Trim();

        if (!StringHelper.IsValidEMailAddress(normalizedReplyToEmailAddress))
        {
          ToastNotification.Warn(AdminRes.ServerLogFilesReplyToEmailInvalid);
          return RedirectToAction(nameof(LogFiles));
        }

        string normalizedAdditionalRemarks = (additionalRemarks ?? string.Empty).Trim();

        // The loggers are flushed before the file list is read, so the archive holds recent
        // entries.
        FlushServerLogFiles();
        IReadOnlyList<FileInfo> files = GetServerLogFiles();

        if (files.Count == 0)
        {
          ToastNotification.Warn(AdminRes.ServerLogFilesNoFiles);
          return RedirectToAction(nameof(LogFiles));
        }

        string archivePath = Path.Combine(Path.GetTempPath(), $"garravio-server-log-files-{Guid.NewGuid():N}.zip");

        try
        {
          CreateServerLogFilesSupportArchive(files, archivePath);
          await UploadServerLogFilesArchive(new FileInfo(archivePath), normalizedReplyToEmailAddress, normalizedAdditionalRemarks);

          ToastNotification.Erfolg(AdminRes.ServerLogFilesSent);
        }
        catch (Exception exception)
        {
          Logger.LogWarning(exception, "Server log files could not be sent to Fabrikam Support.");
          LogCentral.Current.Warn(exception, "Server log files could not be sent to Fabrikam Support.");
          ToastNotification.Warn(string.Format(CultureInfo.CurrentUICulture, AdminRes.ServerLogFilesSendFailed, exception.Message));
        }
        finally
        {
          TryDeleteTemporaryServerLogFilesArchive(archivePath);
        }

        return RedirectToAction(nameof(LogFiles));
      });
    }

    private static async Task UploadServerLogFilesArchive(
      FileInfo archiveFile,
      string replyToEmailAddress,
      string additionalRemarks)
    {
      // RequestTimeoutSeconds of 1200 allows each upload request twenty minutes. Upload progress
      // is written to the log through ServerLogFilesUploadLoggingSink.
      ServerInformation serverInformation = new ServerInformation
      {
        ApiKey = "YOUR-API-KEY",
        EMail = "uploader@upload-service.example",
        BaseUrl = "https://upload-api.example/",
        RequestTimeoutSeconds = 1200,
        LoggingSink = new ServerLogFilesUploadLoggingSink()
      };

      HighLevelManager manager = new HighLevelManager(serverInformation);

      // Uploads the single archive path with no folders. The title carries the application
      // version, the remarks text carries the reply address, and the content is sent to the one
      // support receiver. Progress callbacks are written to the log, and no cancellation token is
      // passed.
      await manager.UploadFilesOrFolders(
        new[] { archiveFile.FullName },
        Array.Empty<string>(),
        string.Format(CultureInfo.InvariantCulture, "SybeNix Management {0} - Server-Protokolldateien ({1})", AppVersionInfo.Version, "GROUP-ACCESS-KEY"),
        CreateServerLogFilesAdditionalRemarks(replyToEmailAddress, additionalRemarks),
        new[] { ServerLogFilesSupportReceiverEMail },
        "de",
        new PasswordHandling
        {
          Use = true,
          Password = GarravioKnownSettings.GarravioPassword,
          PasswordMode = UploadPasswordMode.WebSiteUrlPlusId
        },
        true,
        async progress =>
        {
          await Task.CompletedTask;
          LogCentral.Current.Info($"Server-Logdateien-Upload: {progress.ProgressPercentage}% {progress.ProgressText}");
        },
        CancellationToken.None,
        ServerLogFilesUploadPublicFileName,
        replyToEmailAddress);
    }

    private static string CreateServerLogFilesAdditionalRemarks(string replyToEmailAddress, string additionalRemarks)
    {
      var builder = new StringBuilder();

      builder.AppendLine("Server-Logdateien");

      if (replyToEmailAddress.Length > 0)
      {
        builder.AppendLine();
        builder.AppendLine($"E-Mail-Adresse: mailto:{replyToEmailAddress}");
      }

      if (additionalRemarks.Length > 0)
      {
        builder.AppendLine();
        builder.AppendLine("Weitere Anmerkungen:");
        builder.AppendLine($"{additionalRemarks.TrimEnd('.')}.");
      }

      return builder.ToString().Trim();
    }

    private static void TryDeleteTemporaryServerLogFilesArchive(string archivePath)
    {
      try
      {
        // File.Delete does not throw for a missing file, so this also works when archive creation
        // failed before the file was written.
        System.IO.File.Delete(archivePath);
      }
      catch (Exception exception) when (IsExpectedLogFileAccessException(exception))
      {
        LogCentral.Current.Warn(exception, "Temporary server log file archive '" + archivePath + "' could not be deleted.");
      }
    }

    /// <summary>
    /// Deletes every entry of the opened-projects list. The toast shows the number removed,
    /// formatted with thousands separators, or says the list was already empty when the count is
    /// zero.
    /// </summary>
    [HttpPost ]
    [ValidateAntiForgeryToken ]
    [Route("opened-projects/clear") ]
    public IActionResult ClearOpenedProjects()
    {
      return DoCallExceptionWrapped(() =>
      {
        int removedCount = AdminDatabaseLoadedProjectsManager.DeleteAll();
        ToastNotification.Info(removedCount > 0
          ? $"{removedCount:N0} Einträge wurden aus der Meldeliste entfernt."
          : "Die Meldeliste war bereits leer.");
        return RedirectToAction(nameof(OpenedProjects));
      });
    }
  }
}
