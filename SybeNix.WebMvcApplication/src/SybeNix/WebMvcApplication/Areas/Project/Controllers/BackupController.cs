/*
 * Serves a project's backup page and its JSON and file endpoints. Through these it creates zip
 * backups, lists, uploads and downloads archives, restores an archive into a new project folder,
 * copies the current project, exports it into a fresh VistaDB-based archive that can also be
 * uploaded, and imports or exports a portable archive of a test run. Most actions first load the
 * current project and the user by ID, check a create, restore or configure permission, and take
 * the backup environment from the project's host, returning early when any of these is missing.
 * Names and paths from requests are cleaned and kept inside the backup or projects folder by
 * comparing full paths. Steps that open or move project databases close server connections before
 * and after.
 */
using System.Globalization;
using System.Net.Mime;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using VistaDB;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.Runtime.Code.BackupAndRestore.Backup.Targets;
using SybeNix.Runtime.Code.BackupAndRestore.Restore;
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.BusinessLogic.Internationalization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Every action sits under the project policy and the "project/backup" route. The JSON actions run
/// inside DoCallExceptionWrapped, so an exception thrown by a helper reaches the base controller's
/// handler rather than the client directly. Guard failures return different kinds of result:
/// not-found results, 403 results, or JSON bodies with IsSuccess false and a message.
/// </summary>
[Area("Project")]
[Authorize(PolicyNames.RequireProject)]
[Route("project/backup")]
public sealed class BackupController : ProjectMvcBaseController
{
    /// <summary>
    /// These are the two normalized values of a copy request's destination database kind.
    /// NormalizeCopyDestinationDatabaseKind maps any input other than "sql-server", compared
    /// case-insensitively, to "vistadb". Comparisons against these constants also ignore case.
    /// </summary>
    private const string CopyDestinationVistaDbKind = "vistadb";
    private const string CopyDestinationSqlServerKind = "sql-server";
    /// <summary>
    /// Only PortableRejected writes to this logger. The export upload logs through LogCentral
    /// instead.
    /// </summary>
    private ILogger<BackupController> logger;

    public BackupController(ILogger<BackupController> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// UploadProjectExportArchive returns this record after the upload call completes. When no
    /// upload is requested, Export keeps it null and reports Uploaded as false, with empty receiver
    /// fields.
    /// </summary>
    private sealed record ProjectExportUploadResult(
        bool Uploaded,
        string ReceiverEMail,
        string ReceiverCaption);

    /// <summary>
    /// Adapts the uploader's logging interface to LogCentral. A null message is passed on as an
    /// empty string.
    /// </summary>
    private sealed class ProjectExportUploadLoggingSink : QuickUploader.WebApiAccessor.Models.ISimpleLoggingSink
    {
        public void LogInfo(string message)
        {
            LogCentral.Current.LogInfo(message ?? "");
        }

        public void LogWarn(string message)
        {
            LogCentral.Current.LogWarn(message ?? "");
        }

        public void LogError(string message)
        {
            LogCentral.Current.LogError(message ?? "");
        }
    }

    private const string ProjectExportSupportReceiverEMail = "project-upload@vendor.example";
    private const string ProjectExportSenderEMail = "noreply@vendor.example";
    /// <summary>
    /// These two keys hold the user's last chosen "include attachments" and "include project
    /// resources" options in per-user storage. RestoreCreateBackupOption reads them, and
    /// SaveCreateBackupOptions writes them after a successful backup.
    /// </summary>
    private const string BackupIncludeAttachmentsPersistenceKey = "BackupIncludeAttachmentsControl.Checked";
    private const string BackupIncludeProjectResourcesPersistenceKey = "backupIncludeProjectResourcesCheckEdit.Checked";

    [HttpGetAttribute("archive/download")]
    public IActionResult DownloadArchive([FromQuery] string archiveRelativePath)
    {
        // Downloading a listed archive needs restore permission, while Download needs create
        // permission. The relative path is checked by TryResolveBackupArchiveFile. That check
        // rejects rooted paths, paths that leave the backup folder, missing files and names that
        // are not backup archive names.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanRestoreBackup(project, user))
            {
                return HttpForbiddenResult();
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return NotFound(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            if (!TryResolveBackupArchiveFile(backupEnvironment, archiveRelativePath, out FileInfo archiveFile, out string errorMessage))
            {
                return BadRequest(errorMessage);
            }

            return PhysicalFile(archiveFile.FullName, MediaTypeNames.Application.Zip, archiveFile.Name);
        });
    }

    /// <summary>
    /// Collects every "*.zip" below the backup folder, including subfolders such as "Uploaded", and
    /// keeps only files named as backup archives. The list is ordered newest write time first. A
    /// missing backup folder yields an empty array rather than an exception.
    /// </summary>
    private static BackupRestoreArchiveViewModel[] GetRestoreArchives(IBackupEnvironment backupEnvironment)
    {
        DirectoryInfo backupFolder = backupEnvironment.FolderStorageManager.BackupFolder;
        if (!backupFolder.Exists)
        {
            return Array.Empty<BackupRestoreArchiveViewModel>();
        }

        return backupFolder
            .GetFiles("*.zip", SearchOption.AllDirectories)
            .Where(IsBackupArchiveFile)
            .OrderByDescending(file => file.LastWriteTime)
            .Select(file => CreateRestoreArchiveViewModel(backupEnvironment, file))
            .ToArray();
    }

    private static BackupRestoreArchiveViewModel CreateRestoreArchiveViewModel(
        IBackupEnvironment backupEnvironment,
        FileInfo file)
    {
        DirectoryInfo backupFolder = backupEnvironment.FolderStorageManager.BackupFolder;
        DirectoryInfo projectsFolder = backupEnvironment.FolderStorageManager.ProjectsFolder;
        // The project name is read from the archive file name. When nothing usable comes back, the
        // whole file name, extension included, serves as both the display name and the start of
        // the folder suggestion.
        string webProjectName = ProjectBackupController.ExtractWebProjectNameFromZipFileName(file.Name, usePatternWebLike: true);
        if (string.IsNullOrWhiteSpace(webProjectName))
        {
            webProjectName = file.Name;
        }

        // Folder name fallbacks run in order: the cleaned display name, then the cleaned file name
        // without extension, then the fixed "Restored project". For example, a name made only of
        // characters that cleaning removes ends at "Restored project".
        string suggestedProjectFolderName = SybeNixStringHelper.MakeValidFolderName(webProjectName);
        if (string.IsNullOrWhiteSpace(suggestedProjectFolderName))
        {
            suggestedProjectFolderName = SybeNixStringHelper.MakeValidFolderName(Path.GetFileNameWithoutExtension(file.Name));
        }

        if (string.IsNullOrWhiteSpace(suggestedProjectFolderName))
        {
            suggestedProjectFolderName = "Restored project";
        }

        // The helper returns a full path that does not yet exist in the projects folder, and only
        // its last segment is kept as the suggestion. The name is computed when the list is built,
        // so Restore still checks that the folder is absent.
        string uniqueProjectFolderPath = SybeNixFileHelper.GetUniqueFolderNameInFolder(
            projectsFolder.FullName,
            suggestedProjectFolderName);

        return new BackupRestoreArchiveViewModel
        {
            RelativePath = Path.GetRelativePath(backupFolder.FullName, file.FullName),
            DisplayName = webProjectName,
            FileName = file.Name,
            SuggestedProjectFolderName = Path.GetFileName(uniqueProjectFolderPath),
            FileSizeCaption = FormattingHelperLanguageAware.FormatFileSize(file.Length),
            ModifiedAtCaption = file.LastWriteTime.ToString("g", CultureInfo.CurrentCulture),
            ServerPath = file.FullName
        };
    }

    /// <summary>
    /// Requires the file to exist and its name to pass IsBackupArchiveFileName. GetRestoreArchives
    /// and TryResolveBackupArchiveFile both apply this filter.
    /// </summary>
    private static bool IsBackupArchiveFile(FileInfo file)
    {
        return file.Exists && IsBackupArchiveFileName(file.Name);
    }

    [HttpPostAttribute("archive/upload")]
    [Produces(MediaTypeNames.Application.Json)]
    public async Task<IActionResult> UploadArchive([FromForm(Name = "backupArchive")] IFormFile backupArchive)
    {
        // The upload is accepted only from users with restore permission and only when the client
        // file name ends in ".zip". Its content is checked after saving by opening it as a zip
        // archive. The stored file gets a backup-style name in the "Uploaded" subfolder, so it
        // appears in the restore list.
        return await DoCallExceptionWrapped(async () =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanRestoreBackup(project, user))
            {
                return JsonArchiveUploadForbidden();
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return JsonArchiveUploadError(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            // A missing form field and a zero-byte file are both rejected before anything is
            // written to disk.
            if (backupArchive == null || backupArchive.Length <= 0)
            {
                return JsonArchiveUploadError(WebUiRes.UiPleaseSelectABackupArchive_Manual);
            }

            // Only the client-supplied extension is checked here. The real format check is
            // IsReadableZipArchive, after the bytes are on disk.
            if (!Path.GetExtension(backupArchive.FileName).Equals(".zip", StringComparison.OrdinalIgnoreCase))
            {
                return JsonArchiveUploadError(WebUiRes.UiTheSelectedBackupArchiveIsInvalid_Manual);
            }

            DirectoryInfo uploadFolder = GetRestoreArchiveUploadFolder(backupEnvironment);
            FileInfo targetFile = GetUniqueUploadedRestoreArchiveFile(uploadFolder, backupArchive.FileName);

            try
            {
                // The stream is closed before Refresh and the zip check, so the file is complete
                // when its length is read and when OpenRead opens it.
                await using (FileStream targetStream = System.IO.File.Create(targetFile.FullName))
                {
                    await backupArchive.CopyToAsync(targetStream);
                }

                // FileInfo caches its state. Without Refresh, Length and Exists could still
                // describe the file as it was before the write.
                targetFile.Refresh();

                if (!IsReadableZipArchive(targetFile))
                {
                    // A file that is not a readable zip is deleted, so it never shows up in the
                    // restore list.
                    ZspSafeFileOperations.SafeDeleteFile(targetFile.FullName);
                    return JsonArchiveUploadError(WebUiRes.UiTheSelectedBackupArchiveIsInvalid_Manual);
                }

                return Json(new BackupArchiveUploadResponse
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiBackupArchiveUploaded_Manual,
                    FileName = targetFile.Name,
                    FileSizeCaption = FormattingHelperLanguageAware.FormatFileSize(targetFile.Length),
                    ServerPath = targetFile.FullName,
                    RestoreArchive = CreateRestoreArchiveViewModel(backupEnvironment, targetFile)
                });
            }
            catch (Exception)
            {
                // Any failure during the copy or the checks removes the partial file. The
                // exception is then rethrown to the wrapper.
                ZspSafeFileOperations.SafeDeleteFile(targetFile.FullName);
                throw;
            }
        });
    }

    /// <summary>
    /// Returns the "Uploaded" subfolder of the backup folder, creating it if needed;
    /// CreateDirectory simply returns an existing folder. The containment check guards the combined
    /// full path before anything is created.
    /// </summary>
    private static DirectoryInfo GetRestoreArchiveUploadFolder(IBackupEnvironment backupEnvironment)
    {
        DirectoryInfo backupFolder = backupEnvironment.FolderStorageManager.BackupFolder;
        string uploadFolderPath = Path.GetFullPath(Path.Combine(backupFolder.FullName, "Uploaded"));
        if (!IsFolderInsideOrEqual(backupFolder.FullName, uploadFolderPath))
        {
            throw new InvalidOperationException("The uploaded backup archive folder is outside the backup folder.");
        }

        return Directory.CreateDirectory(uploadFolderPath);
    }

    private static FileInfo GetUniqueUploadedRestoreArchiveFile(DirectoryInfo uploadFolder, string uploadedFileName)
    {
        // Picks the first free file name in the upload folder. The first try is the cleaned name
        // itself; later tries insert " (n)" starting at 2. For example, if "Backup - a.zip"
        // exists, the next try is "Backup - a (2).zip", then "Backup - a (3).zip". The loop has no
        // upper bound and ends at the first name that does not exist.
        string targetFileName = CreateUploadedRestoreArchiveFileName(uploadedFileName);
        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(targetFileName);
        string fileExtension = Path.GetExtension(targetFileName);
        string uploadFolderFullPathWithTrailingSeparator = EnsureTrailingSeparator(Path.GetFullPath(uploadFolder.FullName));

        for (int suffixNumber = 0; ; suffixNumber++)
        {
            string candidateFileName = suffixNumber == 0
                ? targetFileName
                : $"{fileNameWithoutExtension} ({suffixNumber + 1}){fileExtension}";
            string candidateFullName = Path.GetFullPath(Path.Combine(uploadFolder.FullName, candidateFileName));

            // The upload folder path is given a trailing separator before the prefix test.
            // Otherwise a candidate in a sibling folder whose name starts with "Uploaded" would
            // also pass the test.
            if (!candidateFullName.StartsWith(uploadFolderFullPathWithTrailingSeparator, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The uploaded backup archive path is outside the upload folder.");
            }

            FileInfo candidateFile = new(candidateFullName);
            if (!candidateFile.Exists)
            {
                return candidateFile;
            }
        }
    }

    private static string CreateUploadedRestoreArchiveFileName(string uploadedFileName)
    {
        // Path.GetFileName drops any folder part of the client name, so "x/y/data.zip" becomes
        // "data.zip" before cleaning. A null or empty name yields the base name "Uploaded backup".
        string rawFileName = Path.GetFileName(uploadedFileName ?? string.Empty);
        string safeFileName = SybeNixStringHelper.MakeValidFileName(rawFileName, UploadedRestoreArchiveFileNameParameters);
        string baseFileName = Path.GetFileNameWithoutExtension(safeFileName);
        if (string.IsNullOrWhiteSpace(baseFileName))
        {
            baseFileName = "Uploaded backup";
        }

        // A name that already matches a backup archive name is kept as cleaned, so re-uploading a
        // downloaded backup keeps its original name.
        if (IsBackupArchiveFileName(safeFileName))
        {
            return safeFileName;
        }

        // Any other name is wrapped, so it matches IsBackupArchiveFileName. For example,
        // "data.zip" uploaded at 14:05:09 becomes "Backup---data---2024-03-01-14_05_09.zip".
        // Underscores replace colons, which are invalid in file names.
        string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss", CultureInfo.InvariantCulture);
        return SybeNixStringHelper.MakeValidFileName($"Backup - {baseFileName} - {timestamp}.zip", UploadedRestoreArchiveFileNameParameters);
    }

    // Each invalid character becomes one '-' and the case stays, so "Backup - " becomes the web-like
    // "Backup---" prefix that IsBackupArchiveFileName and the project name extraction read.
    private static readonly ValidFileOrFolderNameParameters UploadedRestoreArchiveFileNameParameters = new() { AllowRewrite = false, ForceLowerCase = false };

    /// <summary>
    /// Accepts a ".zip" name that starts with either "Backup - " or "Backup---", ignoring case. For
    /// example, "backup---x.ZIP" passes, while "Export - x.zip" and "Backup - x.7z" do not.
    /// </summary>
    private static bool IsBackupArchiveFileName(string fileName)
    {
        if (!fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return fileName.StartsWith("Backup - ", StringComparison.OrdinalIgnoreCase) ||
               fileName.StartsWith("Backup---", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Opening the archive and counting entries reads the zip's central directory without
    /// decompressing any entry. Any exception, such as a truncated file or a non-zip file, turns
    /// into false.
    /// </summary>
    private static bool IsReadableZipArchive(FileInfo file)
    {
        try
        {
            using System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(file.FullName);
            _ = archive.Entries.Count;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    [HttpPostAttribute("copy")]
    [Produces(MediaTypeNames.Application.Json)]
    public IActionResult Copy([FromBody] BackupProjectCopyRequest request)
    {
        // The copy is built from two steps: a backup of the current project, then a restore of
        // that archive into a new folder in the projects folder. It therefore needs both create
        // and restore permission. When SQL Server is chosen, the restored VistaDB data is then
        // moved into the given empty SQL database. The backup archive stays in the backup
        // destination folder and is reported in the response.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanCreateBackup(project, user) || !CanRestoreBackup(project, user))
            {
                return JsonCopyForbidden();
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return JsonCopyError(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            RuntimeAppBaseHost appHost = project.Context.Host;
            if (appHost == null)
            {
                return JsonCopyError(WebUiRes.UiRestoreIsNotAvailableForThisHost_Manual);
            }

            if (request == null)
            {
                return JsonCopyError(WebUiRes.UiProjectCouldNotBeCopied_Manual);
            }

            // Unlike Restore, a copy never fails because the requested folder exists. A free
            // folder name is chosen instead, and only the final name is used from here on.
            if (!TryResolveUniqueCopyProjectFolder(
                    backupEnvironment,
                    request.NewProjectFolderName,
                    out string copyProjectFolderName,
                    out DirectoryInfo destinationFolder,
                    out string errorMessage))
            {
                return JsonCopyError(errorMessage);
            }

            string destinationDatabaseKind = NormalizeCopyDestinationDatabaseKind(request.DestinationDatabaseKind);
            SqlServerMoveConfiguration? destinationSqlServerConfiguration = null;

            // SQL settings are validated only for the sql-server kind. This step may connect to
            // the server and create the database, and it rejects a target that already has tables,
            // all before any backup is written.
            if (string.Equals(destinationDatabaseKind, CopyDestinationSqlServerKind, StringComparison.OrdinalIgnoreCase) &&
                !TryCreateCopySqlServerDestinationConfiguration(
                    request,
                    out destinationSqlServerConfiguration,
                    out string sqlServerCopyError))
            {
                return JsonCopyError(sqlServerCopyError);
            }

            bool includeAttachments = request.IncludeAttachments;
            bool includeProjectResources = request.IncludeProjectResources;

            // The backup runs before the copy options are saved, so failed copies do not change
            // the user's stored defaults.
            FileInfo? tempBackupFile = CreateProjectBackupArchive(
                project,
                backupEnvironment,
                includeAttachments,
                includeProjectResources);
            if (tempBackupFile == null)
            {
                // The configuration is disposed here because the restore and the move, which would
                // otherwise end its lifetime, are never reached.
                destinationSqlServerConfiguration?.Dispose();
                return JsonCopyError(WebUiRes.UiBackupCouldNotBeCreated_Manual);
            }

            SaveCreateBackupOptions(user, includeAttachments, includeProjectResources);

            try
            {
                BackupProjectRestoreOperationResult restoreResult = RestoreProjectBackupArchiveAsNewProject(
                    appHost,
                    backupEnvironment,
                    tempBackupFile,
                    copyProjectFolderName);

                // MoveRestoredCopyProjectDatabaseToSqlServer disposes the destination
                // configuration in its own finally block. Clearing the local reference keeps the
                // outer finally from disposing it a second time.
                if (destinationSqlServerConfiguration != null)
                {
                    MoveRestoredCopyProjectDatabaseToSqlServer(
                        appHost,
                        restoreResult.DestinationFolderPath,
                        destinationSqlServerConfiguration);
                    destinationSqlServerConfiguration = null;
                }

                return Json(new BackupProjectCopyResponse
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiProjectCopiedSuccessfully_Manual,
                    BackupFileName = tempBackupFile.Name,
                    BackupFileSizeCaption = FormattingHelperLanguageAware.FormatFileSize(tempBackupFile.Length),
                    BackupServerPath = tempBackupFile.FullName,
                    RestoreArchive = CreateRestoreArchiveViewModel(backupEnvironment, tempBackupFile),
                    DestinationFolderPath = restoreResult.DestinationFolderPath ?? string.Empty,
                    DestinationDatabaseCaption = GetCopyDestinationDatabaseCaption(destinationDatabaseKind),
                    RestoredProjectUniqueId = restoreResult.RestoredProjectUniqueId,
                    RestoredProjectLoginUrl = Url.Action(
                        nameof(AccountController.Login),
                        "Account",
                        new
                        {
                            area="Project",
                            projectId = restoreResult.RestoredProjectUniqueId
                        }) ?? string.Empty,
                    Warnings = restoreResult.Warnings
                });
            }
            finally
            {
                destinationSqlServerConfiguration?.Dispose();
            }
        });
    }

    /// <summary>
    /// Checks the fields in a fixed order and stops at the first failure: server name, database
    /// name, user name when integrated security is off, and the new-database name when creation is
    /// requested. After that it may create the database, requires it to be empty, and only then
    /// builds an initialized move configuration. The configuration out value stays null on every
    /// failure.
    /// </summary>
    private static bool TryCreateCopySqlServerDestinationConfiguration(
        BackupProjectCopyRequest request,
        out SqlServerMoveConfiguration? destinationConfiguration,
        out string errorMessage)
    {
        destinationConfiguration = null;

        if (string.IsNullOrWhiteSpace(request.DestinationSqlServerName))
        {
            errorMessage = "Bitte geben Sie den SQL-Servernamen an.";
            return false;
        }

        if (string.IsNullOrWhiteSpace(request.DestinationSqlServerDatabaseName))
        {
            errorMessage = "Bitte geben Sie die SQL-Zieldatenbank an.";
            return false;
        }

        if (!request.DestinationSqlServerUseIntegratedSecurity &&
            string.IsNullOrWhiteSpace(request.DestinationSqlServerUserName))
        {
            errorMessage = "Bitte geben Sie den SQL-Benutzernamen an.";
            return false;
        }

        if (request.DestinationSqlServerCreateDatabase)
        {
            string databaseNameValidationMessage =
                SqlServerDatabaseProvisioningHelper.ValidateNewDatabaseName(
                    request.DestinationSqlServerDatabaseName);

            if (!string.IsNullOrEmpty(databaseNameValidationMessage))
            {
                errorMessage = databaseNameValidationMessage;
                return false;
            }
        }

        SqlConnectionStringBuilder connectionStringBuilder =
            CreateCopySqlServerConnectionStringBuilder(request);

        // This is the first step that contacts the server. Connection or creation errors are not
        // caught here, so they propagate through Copy to the exception wrapper.
        SqlServerDatabaseProvisioningHelper.EnsureDatabaseExistsIfRequested(
            connectionStringBuilder,
            request.DestinationSqlServerCreateDatabase);

        // Emptiness means zero base tables. For example, a database holding one user table is
        // rejected, while one holding only views passes.
        if (GetCopySqlServerTargetTableCount(connectionStringBuilder) > 0)
        {
            errorMessage = "Die SQL-Zieldatenbank muss leer sein.";
            return false;
        }

        destinationConfiguration = new SqlServerMoveConfiguration
        {
            AlternativeConnectionStringForConfigFile =
                CreateCopySqlServerConfigConnectionString(connectionStringBuilder, request)
        };

        destinationConfiguration.Initialize(connectionStringBuilder);
        errorMessage = string.Empty;
        return true;
    }

    private static SqlConnectionStringBuilder CreateCopySqlServerConnectionStringBuilder(
        BackupProjectCopyRequest request)
    {
        // Server and database names are trimmed, but the password is used exactly as given, with
        // null turned into an empty string. With integrated security, neither a user ID nor a
        // password is set.
        SqlConnectionStringBuilder connectionStringBuilder =
            new SqlConnectionStringBuilder
            {
                DataSource = request.DestinationSqlServerName.Trim(),
                InitialCatalog = request.DestinationSqlServerDatabaseName.Trim(),
                IntegratedSecurity = request.DestinationSqlServerUseIntegratedSecurity
            };

        if (!request.DestinationSqlServerUseIntegratedSecurity)
        {
            connectionStringBuilder.UserID = request.DestinationSqlServerUserName.Trim();
            connectionStringBuilder.Password = request.DestinationSqlServerPassword ?? string.Empty;
        }

        return connectionStringBuilder;
    }

    private static string CreateCopySqlServerConfigConnectionString(
        SqlConnectionStringBuilder connectionStringBuilder,
        BackupProjectCopyRequest request)
    {
        // Builds the connection string that goes into the copied project's configuration. With
        // integrated security, or with an empty password, it equals the builder's own string.
        if (request.DestinationSqlServerUseIntegratedSecurity)
        {
            return connectionStringBuilder.ConnectionString;
        }

        SqlConnectionStringBuilder configBuilder =
            new SqlConnectionStringBuilder(connectionStringBuilder.ConnectionString);

        string password = request.DestinationSqlServerPassword ?? string.Empty;
        if (string.IsNullOrEmpty(password))
        {
            return configBuilder.ConnectionString;
        }

        // The builder may quote or escape password values containing special characters. Setting a
        // 32-character hex marker first and then replacing it places the protected password text
        // into the string exactly as CheckProtect returns it.
        string unencryptedMarker = Guid.NewGuid().ToString("N");
        configBuilder.Password = unencryptedMarker;

        return configBuilder
            .ConnectionString
            .Replace(
                unencryptedMarker,
                EncryptionHelper.CheckProtect(password, true, true));
    }

    /// <summary>
    /// Counts rows of INFORMATION_SCHEMA.TABLES whose type is BASE TABLE. The count applies to the
    /// builder's initial catalog, which is the target database. ExecuteScalar's result is converted
    /// to int.
    /// </summary>
    private static int GetCopySqlServerTargetTableCount(
        SqlConnectionStringBuilder connectionStringBuilder)
    {
        using SqlConnection connection =
            new SqlConnection(connectionStringBuilder.ConnectionString);

        connection.Open();

        using SqlCommand command = connection.CreateCommand();
        command.CommandText =
            "SELECT COUNT(1) " +
            "FROM INFORMATION_SCHEMA.TABLES " +
            "WHERE TABLE_TYPE = 'BASE TABLE'";

        return Convert.ToInt32(command.ExecuteScalar());
    }

    /// <summary>
    /// Loads the freshly restored copy as its own Project instance and uses it as the move source.
    /// ProjectMover then moves the data into the SQL Server destination. Afterward the loaded
    /// project's configuration is adjusted to point at the new database. This method owns
    /// destinationConfiguration and disposes it in every case.
    /// </summary>
    private static void MoveRestoredCopyProjectDatabaseToSqlServer(
        RuntimeAppBaseHost runtimeHost,
        string? destinationFolderPath,
        IMoveConfiguration destinationConfiguration)
    {
        if (string.IsNullOrWhiteSpace(destinationFolderPath))
        {
            throw new InvalidOperationException("The copied project destination path is empty.");
        }

        DirectoryInfo destinationFolder = new DirectoryInfo(destinationFolderPath);

        Runtime.Code.BusinessLogic.Projects.Project? moveSourceProject = null;
        IMoveConfiguration? sourceConfiguration = null;

        try
        {
            // Server connections are closed before the restored project is loaded and again in
            // finally, matching the pattern used in the export database step.
            ServerProjectHelper.FullyCloseConnections();

            moveSourceProject = new Runtime.Code.BusinessLogic.Projects.Project(
                new ProjectCreationInformation
                {
                    Context = ProjectContext.Create(
                        runtimeHost)
                });

            moveSourceProject.Load(
                destinationFolder,
                ProjectLoadMode.DoNotModifyBlankStationaryData);

            sourceConfiguration = MoveConfigurationHelper.Create(moveSourceProject);

            using ProjectMover mover = new ProjectMover(
                sourceConfiguration,
                destinationConfiguration,
                _ => { });

            // AdjustProjectConfiguration runs only after Move has finished, so the project's
            // configuration is switched to SQL Server only when the data is already there.
            mover.Move();
            mover.AdjustProjectConfiguration(moveSourceProject);
        }
        catch
        {
            // On any failure, the whole restored copy folder is deleted before the exception is
            // rethrown, so a half-moved copy does not remain in the projects folder.
            _ = destinationFolder.SafeDeleteDirectory();
            throw;
        }
        finally
        {
            sourceConfiguration?.Dispose();
            destinationConfiguration.Dispose();
            moveSourceProject?.Close(refreshUICache: false);

            ServerProjectHelper.FullyCloseConnections();
        }
    }

    /// <summary>
    /// For example, "SQL-Server" becomes "sql-server", while null, an empty string or "vistadb" all
    /// become "vistadb".
    /// </summary>
    private static string NormalizeCopyDestinationDatabaseKind(string? value)
    {
        return string.Equals(value, CopyDestinationSqlServerKind, StringComparison.OrdinalIgnoreCase)
            ? CopyDestinationSqlServerKind
            : CopyDestinationVistaDbKind;
    }

    private static string GetCopyDestinationDatabaseCaption(string destinationDatabaseKind)
    {
        return string.Equals(destinationDatabaseKind, CopyDestinationSqlServerKind, StringComparison.OrdinalIgnoreCase)
            ? "SQL Server"
            : "VistaDB";
    }

    [HttpPostAttribute("create")]
    [Produces(MediaTypeNames.Application.Json)]
    public IActionResult Create([FromBody] BackupCreateRequest request)
    {
        // Each include flag is chosen from the first available source: the request's value, then
        // the user's stored choice, then the scheduled-backup default. For example, a request with
        // IncludeAttachments null and no stored value uses ScheduledBackupIncludeAttachments. The
        // resolved flags are saved back to the user only after the archive exists.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanCreateBackup(project, user))
            {
                return JsonError(WebUiRes.UiYouDoNotHavePermissionForThisAction_C73B9982);
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return JsonError(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            ProjectBackupSettings settings = new ProjectBackupSettings(project, backupEnvironment);

            bool includeAttachments = request?.IncludeAttachments ??
                                       RestoreCreateBackupOption(user,
                                           BackupIncludeAttachmentsPersistenceKey,
                                           settings.ScheduledBackupIncludeAttachments);

            bool includeProjectResources = request?.IncludeProjectResources ??
                                            RestoreCreateBackupOption(user,
                                                BackupIncludeProjectResourcesPersistenceKey,
                                                settings.ScheduledBackupIncludeProjectResources);

            FileInfo tempBackupFile = CreateProjectBackupArchive(
                project,
                backupEnvironment,
                includeAttachments,
                includeProjectResources);
            if (tempBackupFile == null)
            {
                return JsonError(WebUiRes.UiBackupCouldNotBeCreated_Manual);
            }

            SaveCreateBackupOptions(user, includeAttachments, includeProjectResources);

            return Json(new BackupCreateResponse
            {
                IsSuccess = true,
                Message = WebUiRes.UiBackupCreatedSuccessfully_Manual,
                FileName = tempBackupFile.Name,
                DownloadUrl = Url.Action(nameof(Download), new { fileName = tempBackupFile.Name }) ?? string.Empty,
                FileSizeBytes = tempBackupFile.Length,
                FileSizeCaption = FormattingHelperLanguageAware.FormatFileSize(tempBackupFile.Length),
                ServerPath = tempBackupFile.FullName,
                RestoreArchive = CreateRestoreArchiveViewModel(backupEnvironment, tempBackupFile)
            });
        });
    }

    [HttpGetAttribute("create/attachments-size")]
    [Produces(MediaTypeNames.Application.Json)]
    public IActionResult CreateAttachmentsSize()
    {
        // Reports the total size of the project's attachments folder, so the client can show it
        // before creating a backup. A missing folder counts as 0, and a size of 0 gets an empty
        // caption instead of a formatted one.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanCreateBackup(project, user))
            {
                return JsonError(WebUiRes.UiYouDoNotHavePermissionForThisAction_C73B9982);
            }

            DirectoryInfo attachmentsBaseFolder = project.AttachmentsBaseFolderPath;
            long size = attachmentsBaseFolder.Exists
                ? FolderSizeCalculator.CalculateSizeOfFolder(attachmentsBaseFolder.FullName, new Cancelable(p => CancelMode.DoNotCancel))
                : 0;

            return Json(new BackupCreateAttachmentSizeResponse
            {
                IsSuccess = true,
                FileSizeBytes = size,
                FileSizeCaption = size > 0 ? FormattingHelperLanguageAware.FormatFileSize(size) : string.Empty
            });
        });
    }

    [HttpGetAttribute("download/{fileName}")]
    public IActionResult Download([FromRoute] string fileName)
    {
        // Download needs create permission. It accepts only a bare file name passing
        // IsBackupFileNameSafe and looks in the configured backup destination folder, which can
        // differ from the default backup folder used by DownloadArchive.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanCreateBackup(project, user))
            {
                return HttpForbiddenResult();
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return NotFound(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            if (!IsBackupFileNameSafe(fileName))
            {
                return BadRequest(WebUiRes.UiTheBackupFileNameIsInvalid_Manual);
            }

            ProjectBackupSettings settings = new ProjectBackupSettings(project, backupEnvironment);
            DirectoryInfo backupFolder = settings.GetDestinationFolderPath(createIfNotExist: false);
            // GetBackupFileInFolder repeats a containment check on the full path and returns null
            // for anything outside the folder. Null and a missing file both produce the not-found
            // result.
            FileInfo backupFile = GetBackupFileInFolder(backupFolder, fileName);
            if (backupFile == null || !backupFile.Exists)
            {
                return NotFound(string.Format(WebUiRes.UiPathWasNotFound_Manual, fileName));
            }

            return PhysicalFile(backupFile.FullName, MediaTypeNames.Application.Zip, backupFile.Name);
        });
    }

    [HttpGetAttribute("")]
    public IActionResult Index()
    {
        // No permission is checked here. CreateModel turns the user's create, configure and
        // restore rights into flags for the view, and builds a model holding only the project name
        // when the host offers no backup environment.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            // The portable archive option is offered only when the service allows it for this user
            // and the demo budget option is disabled. PortableContext applies the same two checks
            // plus a shared-visitor check.
            ViewData["CanUsePortableArchive"] =
                PortableArchiveService.CanUse(project, user) &&
                !HttpContext.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled;
            return View("~/Areas/Project/Views/ProjectBackup/Index.cshtml", CreateModel(project, user, backupEnvironment));
        });
    }

    [HttpPostAttribute("export")]
    [Produces(MediaTypeNames.Application.Json)]
    public async Task<IActionResult> Export([FromBody] BackupProjectExportRequest request)
    {
        // The export is written into the backup destination folder, which is created if needed,
        // and is then optionally uploaded. A null request is treated as a request with default
        // values. If the upload throws, the archive remains on disk and the wrapper handles the
        // error.
        return await DoCallExceptionWrapped(async () =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanCreateBackup(project, user))
            {
                return JsonError(WebUiRes.UiYouDoNotHavePermissionForThisAction_C73B9982);
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return JsonError(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            RuntimeAppBaseHost appHost = project.Context.Host;
            if (appHost == null)
            {
                return JsonError(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            BackupProjectExportRequest requestOrDefault = request ?? new BackupProjectExportRequest();
            string receiverEMail = GetProjectExportUploadReceiverEMail(requestOrDefault);
            // The receiver address is validated only when an upload is requested. For a plain
            // export it is empty and unused.
            if (requestOrDefault.AlsoUpload && !StringHelper.IsValidEMailAddress(receiverEMail))
            {
                return JsonError(WebUiRes.UiTheEMailAddressIsInvalid_13E42224);
            }

            ProjectBackupSettings settings = new ProjectBackupSettings(project, backupEnvironment);
            FileInfo exportFile = CreateProjectExportArchive(
                project,
                appHost,
                settings.GetDestinationFolderPath(createIfNotExist: true),
                requestOrDefault.IncludeAttachments,
                requestOrDefault.CreateZetaAdminUser);
            if (exportFile == null)
            {
                return JsonError(WebUiRes.UiProjectExportCouldNotBeCreated_Manual);
            }

            ProjectExportUploadResult? uploadResult = null;
            if (requestOrDefault.AlsoUpload)
            {
                uploadResult = await UploadProjectExportArchive(project, exportFile, requestOrDefault, receiverEMail);
            }

            // The message switches to the "created and uploaded" text only when an upload result
            // exists and reports success.
            return Json(new BackupProjectExportResponse
            {
                IsSuccess = true,
                Message = uploadResult?.Uploaded == true
                    ? WebUiRes.UiProjectExportCreatedAndUploaded_Manual
                    : WebUiRes.UiProjectExportCreated_Manual,
                FileName = exportFile.Name,
                DownloadUrl = Url.Action(nameof(Download), new { fileName = exportFile.Name }) ?? string.Empty,
                FileSizeBytes = exportFile.Length,
                FileSizeCaption = FormattingHelperLanguageAware.FormatFileSize(exportFile.Length),
                ServerPath = exportFile.FullName,
                Uploaded = uploadResult?.Uploaded ?? false,
                UploadReceiverEMail = uploadResult?.ReceiverEMail ?? string.Empty,
                UploadReceiverCaption = uploadResult?.ReceiverCaption ?? string.Empty
            });
        });
    }

    private static FileInfo CreateProjectExportArchive(
        Runtime.Code.BusinessLogic.Projects.Project project,
        RuntimeAppBaseHost runtimeHost,
        DirectoryInfo destinationFolder,
        bool includeAttachments,
        bool createZetaAdminUser)
    {
        // Each export works in its own temporary folder, named by a new GUID. The outer finally
        // deletes it whether the export succeeds or fails.
        string tempSessionFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        try
        {
            DirectoryInfo exportFolder = CreateProjectExportFolder(project, runtimeHost, tempSessionFolderPath);

            // CreateProjectExportDatabase returns the loaded destination project, and from this
            // point this method owns it. The inner finally closes it on every path.
            Runtime.Code.BusinessLogic.Projects.Project exportProject = CreateProjectExportDatabase(project, runtimeHost, exportFolder);
            try
            {
                if (includeAttachments)
                {
                    CopyProjectExportAttachments(project, exportProject);
                }

                if (createZetaAdminUser)
                {
                    CreateZetaExportAdministrator(exportProject);
                }

                // The source config file name is read first, and the export project is then closed
                // with connections released. Only after that are its config file renamed and its
                // folder compressed, so those files are no longer held open.
                string sourceConfigFileName = project.ConfigFilePath.Name;
                FileInfo destinationConfigFilePath = exportProject.ConfigFilePath;
                exportProject.Close(refreshUICache: false);
                ServerProjectHelper.FullyCloseConnections();

                RenameProjectExportConfigFile(destinationConfigFilePath, sourceConfigFileName);

                FileInfo archive = CompressProjectExportFolder(project, exportFolder, destinationFolder);
                // Null tells the caller that no archive file was produced, and Export turns that
                // into its error response.
                return archive.Exists ? archive : null;
            }
            finally
            {
                exportProject.Close(refreshUICache: false);
                ServerProjectHelper.FullyCloseConnections();
            }
        }
        finally
        {
            _ = tempSessionFolderPath.SafeDeleteDirectory();
        }
    }

    private static DirectoryInfo CreateProjectExportFolder(
        Runtime.Code.BusinessLogic.Projects.Project project,
        RuntimeAppBaseHost runtimeHost,
        string tempFolderPath)
    {
        // The export folder takes the project's base folder name, falling back to the project name
        // when there is no base folder. The blank stationary template is copied into it, giving
        // the database move a fresh project layout to fill.
        string exportFolderName = project.BaseFolderPath?.Name ?? project.Name;
        DirectoryInfo exportFolder = new DirectoryInfo(Path.Combine(tempFolderPath, exportFolderName));
        CopyFileEventsSync copyFileEvents = new CopyFileEventsSync
        {
            ProgressFile = (_, _) => true
        };

        SybeNixFileHelper.CopyFolderTree(
            runtimeHost.StationaryNewBlankFolder.FullName,
            exportFolder.FullName,
            copyFileEvents);

        return exportFolder;
    }

    /// <summary>
    /// Moves the source project's data into a new VistaDB file inside the export folder, then loads
    /// that folder as a project and adjusts its configuration to the new database. On success, the
    /// caller owns and must close the returned project.
    /// </summary>
    private static Runtime.Code.BusinessLogic.Projects.Project CreateProjectExportDatabase(
        Runtime.Code.BusinessLogic.Projects.Project sourceProject,
        RuntimeAppBaseHost runtimeHost,
        DirectoryInfo exportFolder)
    {
        ServerProjectHelper.FullyCloseConnections();

        IMoveConfiguration sourceConfiguration = null;
        IMoveConfiguration destinationConfiguration = null;
        Runtime.Code.BusinessLogic.Projects.Project destinationProject = null;
        try
        {
            sourceConfiguration = MoveConfigurationHelper.Create(sourceProject);
            VistaDBConvertHelper.CheckConvertToVistaDBLatest(exportFolder);

            string destinationVistaDbPath = Path.Combine(exportFolder.FullName, Runtime.Code.BusinessLogic.Projects.Project.FixVistaDBFileName);
            destinationConfiguration = new VistaDBMoveConfiguration();
            destinationConfiguration.Initialize(new VistaDBConnectionStringBuilder
            {
                DataSource = destinationVistaDbPath,
                OpenMode = VistaDBDatabaseOpenMode.AutoNoWait,
                Pooling = true
            });

            using (ProjectMover moveTool = new ProjectMover(sourceConfiguration, destinationConfiguration, _ => { }))
            {
                // Once the mover holds both configurations, the local references are cleared. The
                // finally block then disposes them only when failure came before the mover was
                // built.
                sourceConfiguration = null;
                destinationConfiguration = null;
                moveTool.Move();

                destinationProject = new Runtime.Code.BusinessLogic.Projects.Project(new ProjectCreationInformation
                {
                    Context = ProjectContext.Create(runtimeHost)
                });
                // The project is loaded from the export folder that now contains the moved
                // database, without modifying the template's blank data.
                destinationProject.Load(exportFolder, ProjectLoadMode.DoNotModifyBlankStationaryData);
                moveTool.AdjustProjectConfiguration(destinationProject);
            }

            Runtime.Code.BusinessLogic.Projects.Project result = destinationProject;
            // Clearing the local before returning keeps the finally block from closing the project
            // being handed to the caller. If any step after Load throws, finally does close it.
            destinationProject = null;
            return result;
        }
        finally
        {
            sourceConfiguration?.Dispose();
            destinationConfiguration?.Dispose();
            destinationProject?.Close(refreshUICache: false);
            ServerProjectHelper.FullyCloseConnections();
        }
    }

    /// <summary>
    /// Copies the whole attachments tree from the source project into the export project's
    /// attachments folder. Nothing is copied when the source folder does not exist.
    /// </summary>
    private static void CopyProjectExportAttachments(
        Runtime.Code.BusinessLogic.Projects.Project sourceProject,
        Runtime.Code.BusinessLogic.Projects.Project destinationProject)
    {
        DirectoryInfo sourceAttachmentsFolder = sourceProject.AttachmentsBaseFolderPath;
        if (!sourceAttachmentsFolder.Exists)
        {
            return;
        }

        CopyFileEventsSync copyFileEvents = new CopyFileEventsSync
        {
            ProgressFile = (_, _) => true
        };

        SybeNixFileHelper.CopyFolderTree(
            sourceAttachmentsFolder.FullName,
            destinationProject.AttachmentsBaseFolderPath.FullName,
            copyFileEvents);
    }

    /// <summary>
    /// Adds an administrator user to the exported project, unless user management is disabled
    /// there. It reuses the first group with the Administrator role, or creates and stores a new
    /// one, and adds a newly stored user to that group.
    /// </summary>
    private static void CreateZetaExportAdministrator(Runtime.Code.BusinessLogic.Projects.Project destinationProject)
    {
        if (destinationProject.Settings.IsUserManagementDisabled)
        {
            return;
        }

        UserGroup adminGroup = destinationProject.UserManager.GetAllUserGroups().FirstOrDefault(group => group.Role == UserRole.Administrator);
        if (adminGroup == null)
        {
            adminGroup = destinationProject.UserManager.CreateNewUserGroup();
            adminGroup.Role = UserRole.Administrator;
            adminGroup.Name = "Export Administrators";
            adminGroup.Store();
        }

        User zetaAdmin = destinationProject.UserManager.CreateNewUser();
        zetaAdmin.SamName = "vendor_admin";
        zetaAdmin.Name = "Export Administrator";
        zetaAdmin.Store();
        adminGroup.AddUser(zetaAdmin);
    }

    /// <summary>
    /// Gives the export project's config file the same file name as the source project's config
    /// file. A name equal to the current one, ignoring case, needs no move. Otherwise an existing
    /// file under the target name is overwritten.
    /// </summary>
    private static void RenameProjectExportConfigFile(FileInfo destinationConfigFilePath, string sourceConfigFileName)
    {
        string targetConfigFilePath = Path.Combine(
            destinationConfigFilePath.DirectoryName ?? string.Empty,
            sourceConfigFileName);

        if (string.Equals(destinationConfigFilePath.FullName, targetConfigFilePath, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        System.IO.File.Move(destinationConfigFilePath.FullName, targetConfigFilePath, overwrite: true);
    }

    private static FileInfo CompressProjectExportFolder(
        Runtime.Code.BusinessLogic.Projects.Project project,
        DirectoryInfo exportFolder,
        DirectoryInfo destinationFolder)
    {
        destinationFolder.Create();

        // A project name that cleans to nothing falls back to the fixed folder name "Projekt"
        // inside the archive name.
        string projectName = project.BaseFolderPath?.Name ?? project.Name;
        string safeFolderName = SybeNixStringHelper.MakeValidFolderName(projectName);
        if (string.IsNullOrWhiteSpace(safeFolderName))
        {
            safeFolderName = "Projekt";
        }

        // The time stamp and the tick count keep names unique even within the same second. For
        // example: "Export - Demo - 20240301-140509-638449…garravio.zip". The ".garravio.zip" ending is what
        // Download accepts.
        string archivePath = Path.Combine(
            destinationFolder.FullName,
            $"Export - {safeFolderName} - {DateTime.Now:yyyyMMdd-HHmmss}-{DateTime.Now.Ticks}.garravio.zip");

        CompressHeterogeneousInfos compressItems = new CompressHeterogeneousInfos();
        // Everything below the export folder is added recursively, with entry paths kept relative
        // to that folder.
        compressItems.AddFolder(
            exportFolder.FullName,
            new ZipEventSink
            {
                BeforeAddFile = (_, _) => true
            },
            DeepMode.Deep,
            PathSaveMode.KeepRelativePathsFromStartFolder);

        Cancelable progress = new Cancelable(_ => CancelMode.DoNotCancel);
        CompressionHelper.CompressHeterogeneousToFile(compressItems, progress, archivePath);

        return new FileInfo(archivePath);
    }

    /// <summary>
    /// Returns an empty string when no upload is requested. Otherwise it returns the fixed support
    /// receiver address when UploadToZetaSupport is set, or the trimmed DiscreteReceiverEMail when
    /// it is not.
    /// </summary>
    private static string GetProjectExportUploadReceiverEMail(BackupProjectExportRequest request)
    {
        if (!request.AlsoUpload)
        {
            return string.Empty;
        }

        return request.UploadToZetaSupport
            ? ProjectExportSupportReceiverEMail
            : request.DiscreteReceiverEMail.Trim();
    }

    /// <summary>
    /// Uploads the single export file to one receiver through the uploader's high-level manager,
    /// using a 1200-second request timeout. The host's proxy is used when the host provides one.
    /// Progress is written to the log. When the upload call completes without throwing, the result
    /// always reports success, with the receiver address and a caption.
    /// </summary>
    private async Task<ProjectExportUploadResult> UploadProjectExportArchive(
        Runtime.Code.BusinessLogic.Projects.Project project,
        FileInfo exportFile,
        BackupProjectExportRequest request,
        string receiverEMail)
    {
        bool isZetaSupportUpload = request.UploadToZetaSupport;
        bool referenceOnly = StringHelper.IsValidEMailAddress(receiverEMail);
        RuntimeAppBaseHost runtimeHost = project.Context.Host;

        QuickUploader.WebApiAccessor.Models.ServerInformation serverInformation = new()
        {
            ApiKey = "<API_KEY>",
            EMail = "quick-uploader@vendor.example",
            Proxy = runtimeHost is SybeNix.Runtime.Code.AppHost.IApplicationServerInformationProvider proxyProvider
                ? proxyProvider.Proxy
                : null,
            BaseUrl = "https://upload-api.vendor.example/",
            RequestTimeoutSeconds = 1200,
            LoggingSink = new ProjectExportUploadLoggingSink()
        };

        QuickUploader.WebApiAccessor.HighLevelManager uploadManager = new(serverInformation);

        string projectName = project.Name;
        // The receiver sees the file under a fixed download name with the export's last extension.
        // For example, "Export - Demo - ….garravio.zip" has the extension ".zip", so the file is
        // offered as "Daten.zip".
        string downloadOnlyFileName = "Daten" + System.IO.Path.GetExtension(exportFile.FullName);
        
        await uploadManager.UploadFilesOrFolders(
            new[] { exportFile.FullName },
            Array.Empty<string>(),
            string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiProjectExportSubjectFormat_Manual, AppVersionInfo.Version, projectName, "DFF66417-65B8-4069-8F4A-568204307156"),
            projectName,
            new[] { receiverEMail },
            new LanguageHelper(AppSettings).CurrentLanguage,
            passwordHandling: new(){
                Use = !referenceOnly,
                Password = GarravioKnownSettings.GarravioPassword,
                PasswordMode = QuickUploader.WebApiAccessor.Models.UploadPasswordMode.Enforce
            },
            cleanFileNamesNeeded: true,
            progressDelegate: async pi => 
            { 
                await Task.CompletedTask;
                LogCentral.Current.Info($"Projekt-Export-Upload: {pi.ProgressPercentage}% {pi.ProgressText}"); 
            },
            default,
            customFileName: downloadOnlyFileName,
            projectInformationFilesSenderEMail: ProjectExportSenderEMail);

        return new ProjectExportUploadResult(
            true,
            receiverEMail,
            isZetaSupportUpload ? "Vendor Support" : receiverEMail);
    }

    /// <summary>
    /// The backup environment is the host itself, when the host implements IBackupEnvironment.
    /// Otherwise this returns null, and callers report that backup is unavailable.
    /// </summary>
    private static IBackupEnvironment GetBackupEnvironment(Runtime.Code.BusinessLogic.Projects.Project project)
    {
        return project.Context.Host as IBackupEnvironment;
    }

    /// <summary>
    /// Each permission check returns false for a null user. For any other user, it asks a
    /// ProjectUserActionsController built for this project and user.
    /// </summary>
    private static bool CanCreateBackup(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
        return user != null && new ProjectUserActionsController(project, user).CanCreateBackup();
    }

    private static bool CanConfigureBackup(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
        return user != null && new ProjectUserActionsController(project, user).CanConfigureBackup();
    }

    private static bool CanRestoreBackup(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
        return user != null && new ProjectUserActionsController(project, user).CanRestoreBackup();
    }

    /// <summary>
    /// Builds the Index view model. When there is no backup environment, only the project name is
    /// set and every other field keeps its default value. ScheduledBackupDue is true only when the
    /// user may create backups, scheduled backups are wanted, and the settings say one is due now.
    /// </summary>
    private static BackupIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user, IBackupEnvironment backupEnvironment)
    {
        if (backupEnvironment == null)
        {
            return new BackupIndexViewModel
            {
                ProjectName = project.Name
            };
        }

        ProjectBackupSettings settings = new ProjectBackupSettings(project, backupEnvironment);
        bool canCreateBackup = CanCreateBackup(project, user);

        return new BackupIndexViewModel
        {
            ProjectName = project.Name,
            CanCreateBackup = canCreateBackup,
            CanConfigureBackup = CanConfigureBackup(project, user),
            CanRestoreBackup = CanRestoreBackup(project, user),
            ScheduledBackupEnabled = settings.WantScheduledBackup,
            ScheduledBackupDue = canCreateBackup && settings.WantScheduledBackup && settings.ShouldCreateScheduledBackupNow,
            IncludeAttachmentsDefault = RestoreCreateBackupOption(
                user,
                BackupIncludeAttachmentsPersistenceKey,
                settings.ScheduledBackupIncludeAttachments),
            IncludeProjectResourcesDefault = RestoreCreateBackupOption(
                user,
                BackupIncludeProjectResourcesPersistenceKey,
                settings.ScheduledBackupIncludeProjectResources),

            BackupDestinationFolderPath = settings.GetDestinationFolderPath(createIfNotExist: false).FullName,
            BackupDefaultDestinationFolderPath = backupEnvironment.FolderStorageManager.BackupFolder.FullName,
            ScheduledBackupFrequencyDays = settings.ScheduledBackupFrequencyDays,
            ScheduledBackupDeleteOldBackups = settings.ScheduledBackupDeleteOldBackups,
            ProjectsFolderPath = backupEnvironment.FolderStorageManager.ProjectsFolder.FullName,
            SuggestedCopyProjectFolderName = CreateSuggestedCopyProjectFolderName(backupEnvironment, project),
            RestoreArchives = GetRestoreArchives(backupEnvironment)
        };
    }

    /// <summary>
    /// Proposes a free folder name for a copy. The source's base folder name, or the project name
    /// when that is blank, is placed into the localized copy-name format and cleaned. If cleaning
    /// leaves nothing, the localized default is used. Finally the result is made unique within the
    /// projects folder.
    /// </summary>
    private static string CreateSuggestedCopyProjectFolderName(
        IBackupEnvironment backupEnvironment,
        Runtime.Code.BusinessLogic.Projects.Project project)
    {
        string sourceProjectFolderName = project.BaseFolderPath?.Name;
        if (string.IsNullOrWhiteSpace(sourceProjectFolderName))
        {
            sourceProjectFolderName = project.Name;
        }

        string baseName = string.Format(
            CultureInfo.CurrentUICulture,
            WebUiRes.UiCopyNameFormat_Manual,
            sourceProjectFolderName);

        string safeBaseName = SybeNixStringHelper.MakeValidFolderName(baseName);
        if (string.IsNullOrWhiteSpace(safeBaseName))
        {
            safeBaseName = WebUiRes.UiProjectCopy_Manual;
        }

        DirectoryInfo projectsFolder = backupEnvironment.FolderStorageManager.ProjectsFolder;
        string uniqueFolderPath = SybeNixFileHelper.GetUniqueFolderNameInFolder(
            projectsFolder.FullName,
            safeBaseName);

        return Path.GetFileName(uniqueFolderPath);
    }

    /// <summary>
    /// Stored values may come back as a bool, a string, or an int. A string counts only when
    /// bool.TryParse accepts it, and an int is true when nonzero. For example, "True" gives true, 0
    /// gives false, and "yes" falls back to defaultValue.
    /// </summary>
    private static bool RestoreCreateBackupOption(User user, string key, bool defaultValue)
    {
        object value = ((IPersistentPairStorage)user).RetrieveValue(key, defaultValue);

        return value switch
        {
            bool boolValue => boolValue,
            string stringValue when bool.TryParse(stringValue, out bool parsedValue) => parsedValue,
            int intValue => intValue != 0,
            _ => defaultValue
        };
    }

    /// <summary>
    /// Both options are persisted and then flushed together, so later reads, including the Index
    /// defaults, see the new values.
    /// </summary>
    private static void SaveCreateBackupOptions(User user, bool includeAttachments, bool includeProjectResources)
    {
        IPersistentPairStorage userStorage = user;
        userStorage.PersistValue(BackupIncludeAttachmentsPersistenceKey, includeAttachments);
        userStorage.PersistValue(BackupIncludeProjectResourcesPersistenceKey, includeProjectResources);
        userStorage.Flush();
    }

    /// <summary>
    /// Writes a zip backup into the backup destination folder, which is created if needed, with no
    /// cancellation. For SQL Server projects, the blank stationary VistaDB file path is passed
    /// along; for other projects it is null. Returns null when no path is returned or the file does
    /// not exist.
    /// </summary>
    private static FileInfo CreateProjectBackupArchive(Runtime.Code.BusinessLogic.Projects.Project project, IBackupEnvironment backupEnvironment, bool includeAttachments, bool includeProjectResources)
    {
        ProjectBackupSettings settings = new ProjectBackupSettings(project, backupEnvironment);
        BackupTargetWriterBase targetWriter = new ZipFileBackupTargetWriter(project);
        CoreBackupController backupController = new CoreBackupController(project, backupEnvironment, targetWriter);
        string archivePath = backupController.CreateBackup(new CoreBackupInformation
        {
            BackupDestinationFolderPath = settings.GetDestinationFolderPath(createIfNotExist: true),
            IncludeAttachment = includeAttachments,
            IncludeProjectResources = includeProjectResources,
            Progress = new Cancelable(_ => CancelMode.DoNotCancel),
            VistaDBFilePathStationaryNewBlank = project.Settings.IsSqlServerDatabase ? settings.VistaDBFilePathStationaryNewBlank : null
        });

        if (string.IsNullOrWhiteSpace(archivePath))
        {
            return null;
        }

        FileInfo archive = new FileInfo(archivePath);
        return archive.Exists ? archive : null;
    }

    private BackupProjectRestoreOperationResult RestoreProjectBackupArchiveAsNewProject(
        RuntimeAppBaseHost runtimeHost,
        IBackupEnvironment backupEnvironment,
        FileInfo backupArchiveFile,
        string restoreProjectFolderName)
    {
        // Restores the archive into a new project folder named restoreProjectFolderName, gives the
        // restored project a new unique ID, and registers it in ServerProjectInfoCentral.
        // Connections are closed before the restore and after the registration.
        ServerProjectHelper.FullyCloseConnections();

        Cancelable cancelable = new Cancelable(_ => CancelMode.DoNotCancel);
        ProjectRestoreBackupController restoreController = new ProjectRestoreBackupController(runtimeHost, backupEnvironment, cancelable);

        RestoreBackupResult restoreResult = restoreController.RestoreBackup(new RestoreBackupInformation
        {
            BackupZipFilePath = backupArchiveFile,
            NewWebName = restoreProjectFolderName,
            Progress = cancelable
        });

        // If loading or resetting the ID fails, ResetRestoredProjectUniqueId deletes the restored
        // folder and rethrows, so this method does not register the project.
        string restoredProjectUniqueId = ResetRestoredProjectUniqueId(runtimeHost, restoreResult.DestinationFolderPath);

        ServerProjectInfoCentral.AddProject(restoreResult.DestinationFolderPath, Am);
        ServerProjectHelper.FullyCloseConnections();

        return new BackupProjectRestoreOperationResult
        {
            DestinationFolderPath = restoreResult.DestinationFolderPath,
            RestoredProjectUniqueId = restoredProjectUniqueId,
            Warnings = restoreResult.Warnings.Where(warning => !string.IsNullOrWhiteSpace(warning)).ToArray()
        };
    }

    private static bool TryResolveBackupArchiveFile(
        IBackupEnvironment backupEnvironment,
        string archiveRelativePath,
        out FileInfo archiveFile,
        out string errorMessage)
    {
        // The out value is set before any check so it is never null, even on failure. Callers use
        // it only when the method returns true.
        archiveFile = new FileInfo(Path.Combine(Path.GetTempPath(), "invalid-backup.zip"));

        if (string.IsNullOrWhiteSpace(archiveRelativePath))
        {
            errorMessage = WebUiRes.UiPleaseSelectABackupArchive_Manual;
            return false;
        }

        string trimmedRelativePath = archiveRelativePath.Trim();
        // Rooted paths and paths with invalid characters are rejected before any path is combined.
        if (Path.IsPathRooted(trimmedRelativePath) || trimmedRelativePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            errorMessage = WebUiRes.UiTheBackupFileNameIsInvalid_Manual;
            return false;
        }

        try
        {
            DirectoryInfo backupFolder = backupEnvironment.FolderStorageManager.BackupFolder;
            string backupFolderFullPath = Path.GetFullPath(backupFolder.FullName);
            string archiveFullPath = Path.GetFullPath(Path.Combine(backupFolderFullPath, trimmedRelativePath));
            string backupFolderFullPathWithTrailingSeparator = EnsureTrailingSeparator(backupFolderFullPath);

            // The combined path is normalized with GetFullPath before the prefix check, so ".."
            // segments are resolved first. For example, "../other/Backup - x.zip" resolves outside
            // the backup folder and is rejected, while "Uploaded/Backup - x.zip" stays inside.
            if (!archiveFullPath.StartsWith(backupFolderFullPathWithTrailingSeparator, StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = WebUiRes.UiTheBackupFileNameIsInvalid_Manual;
                return false;
            }

            archiveFile = new FileInfo(archiveFullPath);
            if (!archiveFile.Exists)
            {
                errorMessage = string.Format(WebUiRes.UiPathWasNotFound_Manual, trimmedRelativePath);
                return false;
            }

            if (!IsBackupArchiveFile(archiveFile))
            {
                errorMessage = WebUiRes.UiTheBackupFileNameIsInvalid_Manual;
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }
        catch (Exception)
        {
            errorMessage = WebUiRes.UiTheBackupFileNameIsInvalid_Manual;
            return false;
        }
    }

    /// <summary>
    /// Unlike the copy variant, a restore target must not exist yet: an existing folder is an
    /// error, not a prompt to pick another name. The out folder defaults to the projects folder on
    /// failure.
    /// </summary>
    private static bool TryResolveRestoreProjectFolder(
        IBackupEnvironment backupEnvironment,
        string requestedProjectFolderName,
        out string restoreProjectFolderName,
        out DirectoryInfo destinationFolder,
        out string errorMessage)
    {
        restoreProjectFolderName = string.Empty;
        destinationFolder = backupEnvironment.FolderStorageManager.ProjectsFolder;

        if (string.IsNullOrWhiteSpace(requestedProjectFolderName))
        {
            errorMessage = WebUiRes.UiPleaseEnterANewProjectFolderName_Manual;
            return false;
        }

        restoreProjectFolderName = SybeNixStringHelper.MakeValidFolderName(requestedProjectFolderName.Trim());
        if (string.IsNullOrWhiteSpace(restoreProjectFolderName))
        {
            errorMessage = WebUiRes.UiPleaseEnterANewProjectFolderName_Manual;
            return false;
        }

        DirectoryInfo projectsFolder = backupEnvironment.FolderStorageManager.ProjectsFolder;
        // The cleaned name is combined with the projects folder and normalized, and the result
        // must stay inside that folder.
        string destinationFolderPath = Path.GetFullPath(Path.Combine(projectsFolder.FullName, restoreProjectFolderName));
        if (!IsFolderInsideOrEqual(projectsFolder.FullName, destinationFolderPath))
        {
            errorMessage = WebUiRes.UiTheRestoreDestinationMustBeInsideTheProjectsFolder_Manual;
            return false;
        }

        destinationFolder = new DirectoryInfo(destinationFolderPath);
        if (destinationFolder.Exists)
        {
            errorMessage = WebUiRes.UiTheRestoreDestinationFolderAlreadyExists_Manual;
            return false;
        }

        errorMessage = string.Empty;
        return true;
    }

    /// <summary>
    /// Cleans the requested name, lets GetUniqueFolderNameInFolder choose a free folder for it in
    /// the projects folder, and returns the final folder name actually used. The name can therefore
    /// differ from the cleaned request when that folder already exists.
    /// </summary>
    private static bool TryResolveUniqueCopyProjectFolder(
        IBackupEnvironment backupEnvironment,
        string requestedProjectFolderName,
        out string copyProjectFolderName,
        out DirectoryInfo destinationFolder,
        out string errorMessage)
    {
        copyProjectFolderName = string.Empty;
        destinationFolder = backupEnvironment.FolderStorageManager.ProjectsFolder;

        if (string.IsNullOrWhiteSpace(requestedProjectFolderName))
        {
            errorMessage = WebUiRes.UiPleaseEnterANewProjectFolderName_Manual;
            return false;
        }

        copyProjectFolderName = SybeNixStringHelper.MakeValidFolderName(requestedProjectFolderName.Trim());
        if (string.IsNullOrWhiteSpace(copyProjectFolderName))
        {
            errorMessage = WebUiRes.UiPleaseEnterANewProjectFolderName_Manual;
            return false;
        }

        DirectoryInfo projectsFolder = backupEnvironment.FolderStorageManager.ProjectsFolder;
        string uniqueDestinationFolderPath =
            SybeNixFileHelper.GetUniqueFolderNameInFolder(projectsFolder.FullName, copyProjectFolderName);
        string destinationFolderPath = Path.GetFullPath(uniqueDestinationFolderPath);

        if (!IsFolderInsideOrEqual(projectsFolder.FullName, destinationFolderPath))
        {
            errorMessage = WebUiRes.UiTheRestoreDestinationMustBeInsideTheProjectsFolder_Manual;
            return false;
        }

        destinationFolder = new DirectoryInfo(destinationFolderPath);
        copyProjectFolderName = destinationFolder.Name;
        errorMessage = string.Empty;
        return true;
    }


    /// <summary>
    /// A blank request means the default backup folder. A relative path is resolved against that
    /// folder, and an absolute path must lie inside it or equal it. For example, "weekly" becomes
    /// the "weekly" subfolder of the backup folder. The folder is created, and any exception along
    /// the way is reported as "could not be created".
    /// </summary>
    private static bool TryResolveBackupDestinationFolder(SybeNix.Runtime.Code.BackupAndRestore.Backup.IBackupEnvironment backupEnvironment, string requestedFolderPath, out DirectoryInfo destinationFolder, out string errorMessage)
    {
        DirectoryInfo defaultBackupFolder = backupEnvironment.FolderStorageManager.BackupFolder;
        string candidateFolderPath = string.IsNullOrWhiteSpace(requestedFolderPath)
            ? defaultBackupFolder.FullName
            : requestedFolderPath.Trim();

        try
        {
            string candidateFolderFullPath = Path.IsPathRooted(candidateFolderPath)
                ? Path.GetFullPath(candidateFolderPath)
                : Path.GetFullPath(Path.Combine(defaultBackupFolder.FullName, candidateFolderPath));

            if (!IsFolderInsideOrEqual(defaultBackupFolder.FullName, candidateFolderFullPath))
            {
                destinationFolder = defaultBackupFolder;
                errorMessage = WebUiRes.UiTheBackupDestinationFolderMustBeInsideTheBackupFolder_Manual;
                return false;
            }

            destinationFolder = Directory.CreateDirectory(candidateFolderFullPath);
            errorMessage = string.Empty;
            return true;
        }
        catch
        {
            destinationFolder = defaultBackupFolder;
            errorMessage = WebUiRes.UiTheBackupDestinationFolderCouldNotBeCreated_Manual;
            return false;
        }
    }

    /// <summary>
    /// Returns null when the combined full path lies outside the folder. Download treats null the
    /// same as a missing file.
    /// </summary>
    private static FileInfo GetBackupFileInFolder(DirectoryInfo backupFolder, string fileName)
    {
        string backupFolderFullPath = EnsureTrailingSeparator(Path.GetFullPath(backupFolder.FullName));
        string filePath = Path.GetFullPath(Path.Combine(backupFolder.FullName, fileName));
        if (!filePath.StartsWith(backupFolderFullPath, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return new FileInfo(filePath);
    }

    /// <summary>
    /// The trailing separator makes prefix checks exact. For example, "C:\Backup" is a string
    /// prefix of "C:\Backup2\x.zip", but "C:\Backup\" is not.
    /// </summary>
    private static string EnsureTrailingSeparator(string folderPath)
    {
        return folderPath.EndsWith(Path.DirectorySeparatorChar)
            ? folderPath
            : folderPath + Path.DirectorySeparatorChar;
    }

    private static bool IsBackupFileNameSafe(string fileName)
    {
        // Download only serves a bare file name ending in ".garravio.zip", which is the export naming,
        // or named as a backup archive ("Backup - … .zip"), which is what the create action writes.
        // Names with folder parts or invalid characters are rejected, and so are other zip names.
        return !string.IsNullOrWhiteSpace(fileName) &&
               string.Equals(Path.GetFileName(fileName), fileName, StringComparison.Ordinal) &&
               fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
               (fileName.EndsWith(".garravio.zip", StringComparison.OrdinalIgnoreCase) || IsBackupArchiveFileName(fileName));
    }

    /// <summary>
    /// Both paths are normalized and stripped of trailing separators, then compared without regard
    /// to case. Equal paths count as inside. For example, with root "/data/backup", the candidate
    /// "/data/backup/x" passes while "/data/backup-old" fails.
    /// </summary>
    private static bool IsFolderInsideOrEqual(string rootFolderPath, string candidateFolderPath)
    {
        string rootFullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootFolderPath));
        string candidateFullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(candidateFolderPath));

        return string.Equals(rootFullPath, candidateFullPath, StringComparison.OrdinalIgnoreCase)
            || candidateFullPath.StartsWith(rootFullPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    private const string PortableView = "~/Areas/Project/Views/ProjectBackup/PortableArchive.cshtml";

    /// <summary>
    /// Shows the portable archive page after the same access checks used by the export and import
    /// actions. The response is never cached.
    /// </summary>
    [HttpGetAttribute("portable")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> PortableArchive()
    {
        (Runtime.Code.BusinessLogic.Projects.Project project, _, IActionResult? error) = await PortableContext();
        return error ?? View(PortableView, PortableModel(project));
    }

    [HttpPostAttribute("portable/export")]
    [ValidateAntiForgeryToken]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> ExportPortableArchive(
        [FromForm] int runId,
        CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project project, User user, IActionResult? error) = await PortableContext();
        if (error != null)
        {
            return error;
        }

        try
        {
            PortableArchiveData data = PortableArchiveService.Capture(
                project,
                user,
                runId,
                cancellationToken);

            return File(
                PortableArchivePackage.Write(data),
                MediaTypeNames.Application.Zip,
                "garravio-project-archive.zip");
        }
        catch (PortableArchiveException exception)
        {
            return PortableRejected(project, exception);
        }
    }

    [HttpPostAttribute("portable/import")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(21037056)]
    [RequestFormLimits(MultipartBodyLengthLimit = 20971520)]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> ImportPortableArchive(
        [FromForm] IFormFile archive,
        [FromForm] bool confirmed,
        CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project project, User user, IActionResult? error) = await PortableContext();
        if (error != null)
        {
            return error;
        }

        try
        {
            // Import requires an explicit confirmation flag and a non-empty file. Either failure
            // becomes the "InvalidPackage" code, which PortableRejected answers with status 400.
            if (!confirmed || archive == null || archive.Length <= 0)
            {
                throw new PortableArchiveException("InvalidPackage");
            }

            if (archive.Length > 20971520)
            {
                throw new PortableArchiveException("TooLarge");
            }

            using MemoryStream data = new MemoryStream((int)archive.Length);
            await archive.CopyToAsync(data, cancellationToken);

            // The package is parsed from the in-memory bytes before Restore runs, so a malformed
            // package is rejected before anything is written to the project.
            PortableArchiveReceipt receipt = PortableArchiveService.Restore(
                project,
                user,
                PortableArchivePackage.Read(data.ToArray()),
                cancellationToken);

            return View(PortableView, PortableModel(project, receipt));
        }
        catch (PortableArchiveException exception)
        {
            return PortableRejected(project, exception);
        }
    }

    /// <summary>
    /// Returns either an error result or the project and user. The error is a not-found result for
    /// a missing project or user, or 403 when the service disallows use, the demo budget option is
    /// enabled, or the request comes from a shared visitor. The asynchronous visitor check runs
    /// only when the earlier conditions pass.
    /// </summary>
    private async Task<(Runtime.Code.BusinessLogic.Projects.Project? Project, User? User, IActionResult? Error)> PortableContext()
    {
        Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
        if (project == null)
        {
            return (null, null, ProjectNotFound());
        }

        User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
            return (project, null, UserNotFound());
        }

        if (!PortableArchiveService.CanUse(project, user) ||
            HttpContext.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled ||
            await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
        {
            return (project, user, HttpForbiddenResult());
        }

        return (project, user, null);
    }

    private IActionResult PortableRejected(
        Runtime.Code.BusinessLogic.Projects.Project project,
        PortableArchiveException exception)
    {
        // Logs the rejection code and the exception's stack trace at warning level.
        logger.LogWarning(
            "Portable project archive rejected ({Code}) at {StackTrace}",
            exception.Code,
            exception.StackTrace);

        // Maps the exception code to the status code of the re-rendered page. For example,
        // "TooLarge" gives 413 and "TargetNotEmpty" gives 409, while any unknown code gives 400.
        Response.StatusCode = exception.Code switch
        {
            "Forbidden" => StatusCodes.Status403Forbidden,
            "TooLarge" => StatusCodes.Status413PayloadTooLarge,
            "TargetNotEmpty" => StatusCodes.Status409Conflict,
            _ => StatusCodes.Status400BadRequest
        };

        return View(PortableView, PortableModel(project, error: PortableArchiveText.Get(exception.Code)));
    }

    private static PortableArchiveViewModel PortableModel(
        Runtime.Code.BusinessLogic.Projects.Project project,
        PortableArchiveReceipt? receipt = null,
        string? error = null)
    {
        // Offers completed test runs only, highest ID first, each with its intelligent title.
        PortableArchiveRunOption[] runOptions = project.TestRunManager
            .GetAllTestRunsDeepFlat()
            .Where(run => run.State == TestRunState.Completed)
            .OrderByDescending(run => run.ID)
            .Select(run => new PortableArchiveRunOption(
                run.ID,
                run.TitleIntelligent))
            .ToArray();

        return new PortableArchiveViewModel(
            runOptions,
            receipt == null && PortableArchiveService.IsEmptyImportTarget(project),
            receipt,
            error);
    }

    /// <summary>
    /// Create, CreateAttachmentsSize and Export share this helper, so their failures use
    /// BackupCreateResponse. Like the other *Error helpers, it returns status 200 with IsSuccess
    /// false, while the *Forbidden helpers return 403.
    /// </summary>
    private IActionResult JsonError(string message)
    {
        return Json(new BackupCreateResponse
        {
            IsSuccess = false,
            Message = message
        });
    }

    private IActionResult JsonSettingsError(string message)
    {
        return Json(new BackupSettingsSaveResponse
        {
            IsSuccess = false,
            Message = message
        });
    }

    private IActionResult JsonRestoreError(string message)
    {
        return Json(new BackupRestoreResponse
        {
            IsSuccess = false,
            Message = message
        });
    }

    private IActionResult JsonRestoreForbidden()
    {
        return StatusCode(StatusCodes.Status403Forbidden, new BackupRestoreResponse
        {
            IsSuccess = false,
            Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
        });
    }

    private IActionResult JsonArchiveUploadError(string message)
    {
        return Json(new BackupArchiveUploadResponse
        {
            IsSuccess = false,
            Message = message
        });
    }

    private IActionResult JsonArchiveUploadForbidden()
    {
        return StatusCode(StatusCodes.Status403Forbidden, new BackupArchiveUploadResponse
        {
            IsSuccess = false,
            Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
        });
    }

    private IActionResult JsonCopyError(string message)
    {
        return Json(new BackupProjectCopyResponse
        {
            IsSuccess = false,
            Message = message
        });
    }

    private IActionResult JsonCopyForbidden()
    {
        return StatusCode(StatusCodes.Status403Forbidden, new BackupProjectCopyResponse
        {
            IsSuccess = false,
            Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
        });
    }

    private IActionResult JsonForbidden()
    {
        return StatusCode(StatusCodes.Status403Forbidden, new BackupSettingsSaveResponse
        {
            IsSuccess = false,
            Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
        });
    }

    [HttpPostAttribute("restore")]
    [Produces(MediaTypeNames.Application.Json)]
    public IActionResult Restore([FromBody] BackupRestoreRequest request)
    {
        // Restores a chosen archive from the backup folder into a new folder that must not exist
        // yet. The current project is left untouched. Restore permission is required, and the
        // response carries a login link for the restored project's new unique ID along with any
        // restore warnings.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanRestoreBackup(project, user))
            {
                return JsonRestoreForbidden();
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return JsonRestoreError(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            RuntimeAppBaseHost appHost = project.Context.Host;
            if (appHost == null)
            {
                return JsonRestoreError(WebUiRes.UiRestoreIsNotAvailableForThisHost_Manual);
            }

            if (request == null)
            {
                return JsonRestoreError(WebUiRes.UiTheBackupCouldNotBeRestored_Manual);
            }

            if (!TryResolveBackupArchiveFile(
                    backupEnvironment,
                    request.BackupArchiveRelativePath,
                    out FileInfo archiveFile,
                    out string archiveErrorMessage))
            {
                return JsonRestoreError(archiveErrorMessage);
            }

            if (!TryResolveRestoreProjectFolder(
                    backupEnvironment,
                    request.NewProjectFolderName,
                    out string restoreProjectFolderName,
                    out DirectoryInfo destinationFolder,
                    out string folderErrorMessage))
            {
                return JsonRestoreError(folderErrorMessage);
            }

            BackupProjectRestoreOperationResult restoreResult = RestoreProjectBackupArchiveAsNewProject(
                appHost,
                backupEnvironment,
                archiveFile,
                restoreProjectFolderName);

            return Json(new BackupRestoreResponse
            {
                IsSuccess = true,
                Message = WebUiRes.UiBackupRestoredSuccessfully_Manual,
                DestinationFolderPath = restoreResult.DestinationFolderPath,
                RestoredProjectUniqueId = restoreResult.RestoredProjectUniqueId,
                RestoredProjectLoginUrl = Url.Action(
                    nameof(AccountController.Login),
                    "Account",
                    new
                    {
                        area="Project",
                        projectId = restoreResult.RestoredProjectUniqueId
                    }) ?? string.Empty,
                Warnings = restoreResult.Warnings
            });
        });
    }

    /// <summary>
    /// Loads the restored project normally, resets its unique ID and returns the new ID as a
    /// string, closing the project in finally. If loading or resetting throws, the whole restored
    /// folder is deleted and the exception is rethrown. An empty path throws before anything is
    /// loaded.
    /// </summary>
    private static string ResetRestoredProjectUniqueId(
        RuntimeAppBaseHost runtimeHost,
        string destinationFolderPath)
    {
        if (string.IsNullOrWhiteSpace(destinationFolderPath))
        {
            throw new InvalidOperationException("The restored project destination path is empty.");
        }

        DirectoryInfo destinationFolder = new DirectoryInfo(destinationFolderPath);

        try
        {
            Runtime.Code.BusinessLogic.Projects.Project restoredProject = new Runtime.Code.BusinessLogic.Projects.Project(
                new ProjectCreationInformation
                {
                    Context = ProjectContext.Create(runtimeHost)
                });

            try
            {
                restoredProject.Load(destinationFolder, ProjectLoadMode.Normal);
                restoredProject.ResetUniqueID();
                return restoredProject.UniqueIDAsString;
            }
            finally
            {
                restoredProject.Close(refreshUICache: true);
            }
        }
        catch
        {
            _ = destinationFolder.SafeDeleteDirectory();
            throw;
        }
    }

    [HttpPostAttribute("settings")]
    [Produces(MediaTypeNames.Application.Json)]
    public IActionResult SaveSettings([FromBody] BackupSettingsSaveRequest request)
    {
        // Saves scheduled-backup options and the backup destination folder. Configure permission
        // is required, and the frequency must be between 1 and 50 days. For example, 0 or 51 is
        // rejected before the destination folder is resolved or created.
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanConfigureBackup(project, user))
            {
                return JsonForbidden();
            }

            IBackupEnvironment backupEnvironment = GetBackupEnvironment(project);
            if (backupEnvironment == null)
            {
                return JsonSettingsError(WebUiRes.UiBackupIsNotAvailableForThisHost_Manual);
            }

            if (request == null)
            {
                return JsonSettingsError(WebUiRes.UiTheBackupSettingsCouldNotBeSaved_Manual);
            }

            if (request.ScheduledBackupFrequencyDays is < 1 or > 50)
            {
                return JsonSettingsError(WebUiRes.UiTheBackupFrequencyMustBeBetween1And50Days_Manual);
            }

            if (!TryResolveBackupDestinationFolder(
                    backupEnvironment,
                    request.BackupDestinationFolderPath,
                    out DirectoryInfo destinationFolder,
                    out string errorMessage))
            {
                return JsonSettingsError(errorMessage);
            }

            // The settings object applies the request's values. The destination is then set, and
            // project.Settings.Store persists the result.
            ProjectBackupSettings settings = new ProjectBackupSettings(project, backupEnvironment)
            {
                WantScheduledBackup = request.ScheduledBackupEnabled,
                ScheduledBackupIncludeAttachments = request.IncludeAttachments,
                ScheduledBackupIncludeProjectResources = request.IncludeProjectResources,
                ScheduledBackupFrequencyDays = request.ScheduledBackupFrequencyDays,
                ScheduledBackupDeleteOldBackups = request.ScheduledBackupDeleteOldBackups
            };

            settings.SetDestinationFolderPath(destinationFolder);
            project.Settings.Store();

            return Json(new BackupSettingsSaveResponse
            {
                IsSuccess = true,
                Message = WebUiRes.UiBackupSettingsSaved_Manual,
                BackupDestinationFolderPath = settings.GetDestinationFolderPath(createIfNotExist: false).FullName
            });
        });
    }

}
