/*
 * Serves the admin pages for application info, live runtime statistics, the local bridge
 * browser-extension distribution and server log files. Live statistics load every registered
 * project, deduplicated case-insensitively by unique ID, and sum each project's SQL cache counters
 * into one model alongside a ThreadPoolManager snapshot. The page and the JSON data endpoint share
 * that model. The cleanup POST clears project caches, SQL connection pools and the queue log,
 * forces a full garbage collection, then recomputes the statistics. Each log-file action first
 * calls FlushServerLogFiles and then lists, zips or deletes the files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using BugTrackerApi;
using DevExpress.XtraPrinting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Sys;
using SybeNix.AppVersion;
using SybeNix.LicensingV05;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.BusinessLogic;
using SybeNix.RuntimeClientServerShared;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Client.Code.Helper;
using SybeNix.WebMvcApplication.Code;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.LocalBridge;
using SybeNix.WebMvcApplication.Code.Logging;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using LoggingStatus = SybeNix.WebMvcApplication.Code.Logging.WebLoggingStatus;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class AdminController : AdminMvcBaseController
{
    private AdminInfoViewModel CreateAdminInfoModel()
    {
        // The build date is the last write time of the file at AppVersionInfo.Location; with no
        // location the current time is used, so BuildDateAgo then shows almost no elapsed time.
        DateTime buildDate = string.IsNullOrEmpty(AppVersionInfo.Location) ? DateTime.Now : new FileInfo(AppVersionInfo.Location).LastWriteTime;
        // Only the count is used, and it is taken from the raw registration list, so unlike the
        // live statistics duplicate unique IDs are not merged here.
        int registeredProjectCount = ServerProjectInfoCentral.GetRegisteredProjects().Length;

        AdminInfoViewModel model = new AdminInfoViewModel
        {
            ApplicationTitle = AppVersionInfo.AppNameCore,
            Version = AppVersionInfo.Version.ToString(3),
            FileVersion = AppVersionInfo.FileVersion.ToString(),
            BuildDate = buildDate,
            BuildDateText = buildDate.ToString("g"),
            BuildDateAgo = DateHelper.FormatAgo(buildDate, DateTime.Now),
            HomeUrl = OnlineCommandUrlHelper.CreateOnlineCommandUrl("CmdHome"),
            ManualUrl = OnlineCommandUrlHelper.CreateOnlineCommandUrl("CmdOnlineManual"),
            SupportUrl = OnlineCommandUrlHelper.SupportPageUrl
        };

        // Facts are added in display order and every value goes through CreateFact, so an empty
        // environment name, for example, shows as "-"; a null WebRootPath shows the NotSet text
        // instead.
        model.RuntimeFacts.AddRange(new[]
        {
            CreateFact(AdminRes.AspNetCoreEnvironment, WebHostEnvironment.EnvironmentName),
            CreateFact(".NET", RuntimeInformation.FrameworkDescription),
            CreateFact(AdminRes.OperatingSystem, RuntimeInformation.OSDescription),
            CreateFact(AdminRes.ProcessArchitecture, RuntimeInformation.ProcessArchitecture.ToString()),
            CreateFact(AdminRes.ContentRoot, WebHostEnvironment.ContentRootPath),
            CreateFact(AdminRes.WebRoot, WebHostEnvironment.WebRootPath ?? AdminRes.NotSet),
            CreateFact(AdminRes.ApplicationFolder, SybeNix.RuntimeBase.BusinessLogic.Environment.AppBaseFolderPath),
            CreateFact(AdminRes.ProgramFolder, SettingsHelper.GetBaseFolderPath()),
            CreateFact(AdminRes.RegisteredProjects, registeredProjectCount.ToString(CultureInfo.CurrentUICulture)),
            CreateFact(AdminRes.RuntimeCulture, CultureInfo.CurrentCulture.Name),
            CreateFact(AdminRes.RuntimeUiCulture, CultureInfo.CurrentUICulture.Name)
        });

        return model;
    }

    /// <summary>
    /// Null, empty or whitespace-only values become "-", e.g. "  " yields "-", so every fact row
    /// shows a value.
    /// </summary>
    private static AdminInfoFactViewModel CreateFact(string label, string value)
    {
        return new AdminInfoFactViewModel
        {
            Label = label,
            Value = string.IsNullOrWhiteSpace(value) ? "-" : value
        };
    }

    /// <summary>
    /// Returns null when the number is blank or no key content can be extracted; otherwise the
    /// parts are joined with "; ", giving the maximum user count and, when present, the expiration
    /// text.
    /// </summary>
    private static string CreateAdminLicenseInformation(string licenseNumber)
    {
        if (string.IsNullOrWhiteSpace(licenseNumber))
        {
            return null;
        }

        LicenseKeyContent licenseContent = LicensingManager.ExtractLicenseKey(licenseNumber, false);
        if (licenseContent == null)
        {
            return null;
        }

        // MaxUsers uses "N0" in the UI culture, so 1500 renders as "1,500" under en-US.
        List<string> parts = new()
        {
            $"{AdminRes.MaxUsers}: {licenseContent.MaxUsers.ToString("N0", CultureInfo.CurrentUICulture)}"
        };

        // The expiration is added only when the date lies strictly between DateTime.MinValue and
        // DateTime.MaxValue, so either boundary value leaves it out of the summary.
        if (licenseContent.LicenseExpireDate > DateTime.MinValue && licenseContent.LicenseExpireDate < DateTime.MaxValue)
        {
            parts.Add(string.Format(CultureInfo.CurrentUICulture, AdminRes.LicenseExpirationDate, licenseContent.LicenseExpireDate.ToString("d", CultureInfo.CurrentUICulture)));
        }

        return string.Join("; ", parts);
    }

    /// <summary>
    /// Renders the page with the same model the data endpoint returns as JSON, so both carry the
    /// same statistics shape.
    /// </summary>
    [HttpGet("live-statistics")]
    public IActionResult LiveStatistics()
    {
        return DoCallExceptionWrapped(() =>
        {
            return View("~/Areas/Admin/Views/Home/LiveStatistics.cshtml", CreateLiveStatisticsModel());
        });
    }

    [HttpGet("live-statistics/data")]
    [Produces("application/json")]
    public IActionResult LiveStatisticsData()
    {
        return DoCallExceptionWrapped(() =>
        {
            return Json(CreateLiveStatisticsModel());
        });
    }

    /// <summary>
    /// The order matters: caches, pools and the queue log are released first so the garbage
    /// collection can reclaim them, and the statistics are built only afterwards so the response
    /// reflects the state after cleanup. clearedProjectCaches counts only projects whose three
    /// clears all succeeded.
    /// </summary>
    [HttpPost("live-statistics/gc")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public IActionResult CleanupLiveStatisticsRuntime()
    {
        return DoCallExceptionWrapped(() =>
        {
            int clearedProjectCaches = ClearRegisteredProjectCaches();
            SqlConnection.ClearAllPools();
            ThreadPoolManager.Instance.ClearQueueItemLog();
            RunFullGarbageCollection();

            return Json(new
            {
                success = true,
                clearedProjectCaches,
                statistics = CreateLiveStatisticsModel()
            });
        });
    }

    /// <summary>
    /// Combines the summed project cache counters with one read of
    /// ThreadPoolManager.Instance.StatusInformation. Null queue texts become empty strings and the
    /// others are trimmed. The refresh time is local time in the "G" pattern.
    /// </summary>
    private AdminLiveStatisticsViewModel CreateLiveStatisticsModel()
    {
        AdminLiveStatisticsCacheViewModel cache = CreateAggregatedProjectSqlCacheStatistics(out int projectCount, out int failedProjectCount);
        ThreadPoolManagerStatusInformation threadPool = ThreadPoolManager.Instance.StatusInformation;

        return new AdminLiveStatisticsViewModel
        {
            SqlCache = cache,
            ThreadPool = new AdminLiveStatisticsThreadPoolViewModel
            {
                ActiveThreadCount = threadPool.NumberOfActiveThreads,
                ThreadsInUseCount = threadPool.NumberOfThreadsInUse,
                QueuedWorkItems = threadPool.NumberOfQueuedWorkItems,
                CompletedWorkItems = threadPool.NumberOfCompletedWorkItems,
                WorkItemGroups = threadPool.NumberOfWorkItemsGroups
            },
            QueueEntryNames = threadPool.QueueEntryNames?.Trim() ?? string.Empty,
            QueueEntryLog = threadPool.QueueEntryLog?.Trim() ?? string.Empty,
            ProjectCacheProjectCount = projectCount,
            ProjectCacheFailedProjectCount = failedProjectCount,
            RefreshedAtFormatted = DateTime.Now.ToString("G", CultureInfo.CurrentUICulture)
        };
    }

    /// <summary>
    /// Loads each deduplicated project and adds its cache status into one accumulator. projectCount
    /// counts only projects that exposed a status; projects without a host, cache manager or status
    /// are skipped silently, and only thrown exceptions raise failedProjectCount. Example: three
    /// projects, one with no cache manager and one that throws, give projectCount 1 and
    /// failedProjectCount 1.
    /// </summary>
    private AdminLiveStatisticsCacheViewModel CreateAggregatedProjectSqlCacheStatistics(out int projectCount, out int failedProjectCount)
    {
        projectCount = 0;
        failedProjectCount = 0;
        AdminLiveStatisticsCacheViewModel target = new();

        foreach (ServerProjectInfo project in GetRegisteredLiveStatisticsProjects())
        {
            try
            {
                // The using block disposes the loaded project info on every iteration, including
                // when continue leaves the block early.
                using (FullLoadedProjectInfo fullProject = FullProjectLoader.GetInfoByUnique(
                    project.ProjectUniqueID,
                    Am,
                    new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true }))
                {
                    // The null-conditional chain yields null when the host, its cache manager or
                    // its status is missing.
                    DataCacheManagerStatusInformation cacheInfo = fullProject.Host?.CacheManager?.StatusInformation;
                    if (cacheInfo == null)
                    {
                        continue;
                    }

                    projectCount++;
                    AddCacheStatus(target, cacheInfo);
                }
            }
            catch (Exception ex)
            {
                failedProjectCount++;
                Logger.LogWarning(ex, "Live statistics could not read project cache information.");
            }
        }

        return target;
    }

    /// <summary>
    /// Counts a project only when its Project is non-null and all three clears return; if one clear
    /// throws, the warning is logged, the project is not counted and any clears already done stay
    /// in effect. The data querier cache is invalidated first, then the application and persistent
    /// caches are cleared.
    /// </summary>
    private int ClearRegisteredProjectCaches()
    {
        int clearedProjectCaches = 0;

        foreach (ServerProjectInfo project in GetRegisteredLiveStatisticsProjects())
        {
            try
            {
                using FullLoadedProjectInfo fullProject = FullProjectLoader.GetInfoByUnique(
                    project.ProjectUniqueID,
                    Am,
                    new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });

                Project runtimeProject = fullProject.Project;
                if (runtimeProject == null)
                {
                    continue;
                }

                runtimeProject.DataQuerier.CacheManager.InvalidateData();
                runtimeProject.ApplicationCacheManager.ClearAll();
                runtimeProject.PersistentCacheManager.ClearAll();
                clearedProjectCaches++;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, "Live statistics could not clear a registered project cache.");
            }
        }

        return clearedProjectCaches;
    }

    /// <summary>
    /// Sums the six counters into the target, which starts from zeroed values, so repeated calls
    /// total the counts across all projects.
    /// </summary>
    private static void AddCacheStatus(AdminLiveStatisticsCacheViewModel target, DataCacheManagerStatusInformation info)
    {
        target.HitCount += info.HitCount;
        target.MissCount += info.MissCount;
        target.ItemsInCacheCount += info.ItemsInCacheCount;
        target.AddCount += info.AddCount;
        target.RemoveCount += info.RemoveCount;
        target.ScavengeRunCount += info.ScavengeRunCount;
    }

    /// <summary>
    /// The second Collect reclaims objects whose finalizers ran during WaitForPendingFinalizers; a
    /// single pass would leave them in memory until a later collection.
    /// </summary>
    private static void RunFullGarbageCollection()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    /// <summary>
    /// Drops blank unique IDs and keeps the first project of each ID group, compared
    /// case-insensitively, so "ABC" and "abc" are loaded and counted once.
    /// </summary>
    private static ServerProjectInfo[] GetRegisteredLiveStatisticsProjects()
    {
        return ServerProjectInfoCentral.GetRegisteredProjects()
            .Where(project => !string.IsNullOrWhiteSpace(project.ProjectUniqueID))
            .GroupBy(project => project.ProjectUniqueID, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.First())
            .ToArray();
    }

    /// <summary>
    /// Reads the extension artifact from the content root and derives the hosting URLs from the
    /// settings. Only the five listed exception types render the not-ready page; any other
    /// exception leaves this lambda and goes to DoCallExceptionWrapped.
    /// </summary>
    [HttpGet("local-bridge-extension")]
    public IActionResult LocalBridgeExtension()
    {
        return DoCallExceptionWrapped(() =>
        {
            // This cast runs outside the try, so an InvalidCastException is not caught by the
            // filter below.
            LocalBridgeExtensionSettings settings = ((AppSettings)AppSettings).LocalBridgeExtension;
            // Declared outside the try so that if Read succeeded but building the hosting info
            // failed, the not-ready page still shows the artifact's ID, version and hash; without
            // an artifact the ID falls back to the placeholder text.
            LocalBridgeExtensionArtifact artifact = null;

            try
            {
                artifact = LocalBridgeExtensionArtifactReader.Read(WebHostEnvironment.ContentRootPath);
                LocalBridgeExtensionHostingInfo hostingInfo = LocalBridgeExtensionHostingInfo.Create(settings, artifact);
                return View("~/Areas/Admin/Views/Home/LocalBridgeExtension.cshtml", CreateReadyModel(settings.PublicBaseUrl, hostingInfo));
            }
            catch (Exception ex) when (
                ex is FileNotFoundException ||
                ex is DirectoryNotFoundException ||
                ex is InvalidDataException ||
                ex is InvalidOperationException ||
                ex is JsonException)
            {
                AdminControllerExceptionDiagnostics.LogHandledException(abus, ex, nameof(AdminController), nameof(LocalBridgeExtension));
                return View("~/Areas/Admin/Views/Home/LocalBridgeExtension.cshtml", new LocalBridgeExtensionAdminViewModel
                {
                    IsReady = false,
                    StatusMessage = CreateNotReadyStatusMessage(ex),
                    ConfiguredPublicBaseUrl = settings.PublicBaseUrl ?? string.Empty,
                    ExtensionId = artifact?.ExtensionId ?? "YOUR_EXTENSION_ID",
                    Version = artifact?.Version ?? string.Empty,
                    CrxSha256 = artifact?.CrxSha256 ?? string.Empty
                });
            }
        });
    }

    /// <summary>
    /// Maps the exception type to a status text: missing files or folders mean the package is
    /// missing, bad data or JSON mean it is invalid, and InvalidOperationException means the public
    /// URL is invalid. Any other type gets the generic not-ready text.
    /// </summary>
    private static string CreateNotReadyStatusMessage(Exception exception)
    {
        return exception switch
        {
            FileNotFoundException or DirectoryNotFoundException => AdminRes.LocalBridgePackageMissing,
            InvalidDataException or JsonException => AdminRes.LocalBridgePackageInvalid,
            InvalidOperationException => AdminRes.LocalBridgePublicUrlInvalid,
            _ => AdminRes.LocalBridgeDistributionNotReady
        };
    }

    /// <summary>
    /// Copies the artifact fields and all derived URLs and browser settings from hostingInfo; only
    /// the configured base URL is null-guarded, becoming empty.
    /// </summary>
    private static LocalBridgeExtensionAdminViewModel CreateReadyModel(string configuredPublicBaseUrl, LocalBridgeExtensionHostingInfo hostingInfo)
    {
        return new LocalBridgeExtensionAdminViewModel
        {
            IsReady = true,
            StatusMessage = AdminRes.LocalBridgeDistributionReady,
            ConfiguredPublicBaseUrl = configuredPublicBaseUrl ?? string.Empty,
            ExtensionId = hostingInfo.Artifact.ExtensionId,
            Version = hostingInfo.Artifact.Version,
            CrxSha256 = hostingInfo.Artifact.CrxSha256,
            UpdateManifestUrl = hostingInfo.UpdateManifestUrl,
            CrxUrl = hostingInfo.CrxUrl,
            ChecksumsUrl = hostingInfo.ChecksumsUrl,
            MetadataUrl = hostingInfo.MetadataUrl,
            ReadmeUrl = hostingInfo.ReadmeUrl,
            ChromeExtensionSettings = hostingInfo.ChromeExtensionSettings,
            EdgeExtensionSettings = hostingInfo.EdgeExtensionSettings,
            ForceInstallValue = hostingInfo.ForceInstallValue
        };
    }


    [HttpGet("log-files")]
    public IActionResult LogFiles()
    {
        return DoCallExceptionWrapped(() =>
        {
            return View("~/Areas/Admin/Views/Home/LogFiles.cshtml", CreateServerLogFilesModel());
        });
    }

    /// <summary>
    /// When no log files exist the user gets a warning toast and is sent back to the list instead
    /// of receiving an empty archive. The file name carries the local time in yyyyMMdd-HHmmss form.
    /// </summary>
    [HttpGet("log-files/download")]
    [Produces("application/zip")]
    public IActionResult DownloadLogFiles()
    {
        return DoCallExceptionWrapped(() =>
        {
            FlushServerLogFiles();
            IReadOnlyList<FileInfo> files = GetServerLogFiles();
            if (files.Count == 0)
            {
                ToastNotification.Warn(AdminRes.ServerLogFilesNoFiles);
                return RedirectToAction(nameof(LogFiles));
            }

            using MemoryStream memoryStream = new();
            // leaveOpen is true and the archive is disposed before ToArray, because the zip's
            // closing directory is written only on dispose; reading the stream earlier would give
            // an incomplete archive.
            using (ZipArchive archive = new(memoryStream, ZipArchiveMode.Create, true))
            {
                AddServerLogFilesToArchive(archive, files);
            }

            return File(
                memoryStream.ToArray(),
                "application/zip",
                $"app-server-log-files-{DateTime.Now:yyyyMMdd-HHmmss}.zip");
        });
    }

    /// <summary>
    /// Shows a success toast with the deleted count, or the no-files warning when nothing was
    /// deleted, and separately warns when some files could not be deleted. So 0 deleted and 2
    /// failed shows both warnings. It then redirects to the list page.
    /// </summary>
    [HttpPost("log-files/delete")]
    [ValidateAntiForgeryToken]
    public IActionResult DeleteLogFiles()
    {
        return DoCallExceptionWrapped(() =>
        {
            FlushServerLogFiles();
            DeleteLogFilesResult result = DeleteServerLogFiles();
            if (result.DeletedCount > 0)
            {
                ToastNotification.Erfolg(string.Format(CultureInfo.CurrentUICulture, AdminRes.ServerLogFilesDeleted, result.DeletedCount));
            }
            else
            {
                ToastNotification.Warn(AdminRes.ServerLogFilesNoFiles);
            }

            if (result.FailedCount > 0)
            {
                ToastNotification.Warn(string.Format(CultureInfo.CurrentUICulture, AdminRes.ServerLogFilesDeleteSkipped, result.FailedCount));
            }

            return RedirectToAction(nameof(LogFiles));
        });
    }

    /// <summary>
    /// Builds the log-files page model. A supplied change result provides the logging status;
    /// otherwise the status is read from the configuration manager. Both optional arguments are
    /// passed through to CreateWebLoggingModel.
    /// </summary>
    private AdminServerLogFilesViewModel CreateServerLogFilesModel(WebLoggingChangeResult changeResult = null, bool? requestedEnabledState = null)
    {
        FlushServerLogFiles();
        LoggingStatus status = changeResult?.Status ?? _webLoggingConfigurationManager.GetStatus();
        // Each folder keeps its own file list so the folder rows can show per-folder counts and
        // whether the folder exists, alongside the merged file list.
        List<(DirectoryInfo Folder, List<FileInfo> Files)> folders = GetServerLogFolders()
            .Select(folder => (Folder: folder, Files: GetFiles(folder).ToList()))
            .ToList();
        // Files from all folders are merged and ordered newest first, with ties ordered by name
        // ignoring case.
        List<FileInfo> files = folders
            .SelectMany(x => x.Files)
            .OrderByDescending(x => x.LastWriteTimeUtc)
            .ThenBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();

        // With no files the total size is formatted from 0 and LastModifiedFormatted is null,
        // since Max would throw on an empty list.
        return new AdminServerLogFilesViewModel
        {
            Logging = CreateWebLoggingModel(status, changeResult, requestedEnabledState),
            Folders = folders
                .Select(x => new AdminServerLogFolderViewModel
                {
                    Path = x.Folder.FullName,
                    Exists = x.Folder.Exists,
                    FileCount = x.Files.Count
                })
                .ToList(),
            Files = files.Select(file => new AdminServerLogFileViewModel
            {
                Name = file.Name,
                FolderPath = file.DirectoryName ?? string.Empty,
                SizeBytes = file.Length,
                SizeFormatted = FormatFileSize(file.Length),
                LastModified = file.LastWriteTime,
                LastModifiedFormatted = file.LastWriteTime.ToString("g", CultureInfo.CurrentUICulture)
            }).ToList(),
            TotalSizeFormatted = FormatFileSize(files.Sum(x => x.Length)),
            LastModifiedFormatted = files.Count == 0 ? null : files.Max(x => x.LastWriteTime).ToString("g", CultureInfo.CurrentUICulture)
        };
    }
}
