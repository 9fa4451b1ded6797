/*
 * Creates new projects for the admin area by copying a template folder into a hidden staging
 * folder beside the target, resetting the copy's unique ID, then moving it into place. For SQL
 * projects, the target database is checked and the project's data is imported first, and the
 * folder is moved from inside the import. ResolveCreationTarget and ValidateCreationRoot turn the
 * request plus stored defaults into a validated folder and database target, which both the create
 * and preview endpoints use. A shared creation gate admits one creation at a time, and a finally
 * block removes the staging folder and any unfinished published folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class AdminController : AdminMvcBaseController
{
    [ValidateAntiForgeryToken]
    [HttpPost("opened-projects/create")]
    public async Task<IActionResult> CreateProject(AdminCreateProjectRequest request)
    {
        Response.Headers.CacheControl = "no-store";
        CancellationToken cancellation = HttpContext.RequestAborted;
        // Any Accept value containing application/json, in any case, switches every outcome of
        // this action from redirects and views to JSON bodies.
        bool wantsJson = Request.Headers.Accept.Any(value => value?.Contains("application/json", StringComparison.OrdinalIgnoreCase) == true);
        DirectoryInfo? stageRoot = null;
        DirectoryInfo? publishedFolder = null;
        // These flags let the finally block undo only what was actually done: release the gate
        // only if it was entered, and delete the published folder only if creation never
        // committed.
        bool gateEntered = false;
        bool creationCommitted = false;
        bool cleanupFailed = false;
        string? creationErrorKey = null;
        bool cancelled = false;
        try
        {
            // Waiting on the gate can throw on cancellation before it is entered, which is why
            // gateEntered is set only after the wait returns.
            await ProjectCreationGate.WaitAsync(cancellation);
            gateEntered = true;

            FastWebApiHost host = CreateProjectRuntimeHost();
            CreationTarget target = ResolveCreationTarget(host, request, GetCreationDefaults(host));
            // FillWithExampleValues chooses between the template folder with sample data and the
            // blank template.
            DirectoryInfo sourceFolder = request.FillWithExampleValues
                ? host.StationaryNewFolder
                : host.StationaryNewBlankFolder;
            if (!sourceFolder.Exists)
                throw new ProjectCreationValidationException("TemplateMissing", null);

            string? sqlPassword = null;
            if (target.Kind == SqlProjectKind)
            {
                // The last argument asks for the stored password either when overrides are off or
                // when the request explicitly opts for it; otherwise the password typed in the
                // request is passed.
                sqlPassword = ResolveCreationSqlPassword(
                    target.Server,
                    target.SqlUserName,
                    target.UseIntegratedSecurity,
                    request.UseOverrides ? request.SqlPassword : null,
                    !request.UseOverrides || request.UseStoredSqlPassword);
            }
            SqlConnectionStringBuilder? sqlConnection = target.Kind == SqlProjectKind
                ? ProjectCreationSql.CreateConnection(
                    target.Server,
                    target.Database,
                    target.UseIntegratedSecurity,
                    target.SqlUserName,
                    sqlPassword)
                : null;
            // Checking the SQL target before any files are copied means a bad server or database
            // fails fast, with nothing to clean up but the gate.
            if (sqlConnection is not null)
                await ProjectCreationSql.CheckTargetAsync(sqlConnection, target.CreateDatabaseIfMissing, cancellation);

            cancellation.ThrowIfCancellationRequested();
            // Staging happens in a sibling of the target folder, on the same volume, so the later
            // Directory.Move is a rename rather than a copy. The ".garravio-create-" prefix is rejected
            // as a project name in ResolveCreationTarget, so a real project can never collide with
            // a staging folder.
            stageRoot = Directory.CreateDirectory(Path.Combine(
                target.Folder.Parent!.FullName,
                $"{".garravio-create-"}{Guid.NewGuid():N}"));
            // The staged project keeps the final folder name, so moving it only changes its parent
            // directory.
            DirectoryInfo stagedProject = new(Path.Combine(stageRoot.FullName, target.Folder.Name));
            // The returned ID is the project's freshly reset unique ID, used below to build login
            // URLs for the new project.
            string projectId = CopyAndInitializeNewProject(host, sourceFolder, stagedProject, cancellation);

            if (sqlConnection is null)
            {
                Directory.Move(stagedProject.FullName, target.Folder.FullName);
                publishedFolder = target.Folder;
            }
            else
            {
                Project project = new(new ProjectCreationInformation
                {
                    Context = ProjectContext.Create(host)
                });
                try
                {
                    // The project is loaded from the staging folder in CheckOnly mode so the
                    // import reads the staged files before they are published.
                    host.SetCurrentProject(project);
                    project.Load(stagedProject, ProjectLoadMode.CheckOnly);
                    await ProjectCreationSql.ImportAsync(
                        project,
                        sqlConnection,
                        target.CreateDatabaseIfMissing,
                        () =>
                        {
                            // The import decides when to run this callback, so the folder becomes
                            // visible at the target only at the point the import chooses;
                            // publishedFolder records that for cleanup.
                            Directory.Move(stagedProject.FullName, target.Folder.FullName);
                            publishedFolder = target.Folder;
                        },
                        cancellation);
                }
                finally
                {
                    // The project is closed here only when the callback never ran, so a failed or
                    // cancelled import leaves no open project behind.
                    if (publishedFolder is null)
                        project.Close(null, true);
                }
            }

            // Setting this before registering means a registration failure can no longer trigger
            // deletion of the published folder.
            creationCommitted = true;
            RegisterCreatedProject(target.Folder);
            if (wantsJson)
            {
                // openUrl becomes the ReturnUrl of projectUrl, so logging in through that link
                // lands on the project's user list, while switchUrl only logs in.
                string openUrl = Url.Action(
                    "Index",
                    "ProjectUsers",
                    new { area = "Project" })!;
                return Json(new
                {
                    success = true,
                    message = AdminWebLocalization.ProjectCreated(target.Folder.Name),
                    folderPath = target.Folder.FullName,
                    database = target.Database,
                    switchUrl = Url.Action(
                        "Login",
                        "Account",
                        new { area = "Project", Project = projectId }),
                    projectUrl = Url.Action(
                        "Login",
                        "Account",
                        new { area = "Project", Project = projectId, ReturnUrl = openUrl })
                });
            }
            // Erfolg queues the success toast that is shown after the redirect to the
            // opened-projects page.
            ToastNotification.Erfolg(AdminWebLocalization.ProjectCreated(target.Folder.Name), null);
            return RedirectToAction(nameof(OpenedProjects));
        }
        catch (ProjectCreationValidationException exception)
        {
            LogCreationValidation(exception);
            // Each catch only picks a localized message; the response is built once after the
            // finally block so cleanup always runs first.
            creationErrorKey = ProjectCreationOperationLocalization.Get(exception.ResourceKey);
        }
        catch (ProjectCreationSqlException exception)
        {
            LogCreationFailure(exception, "create SQL project");
            creationErrorKey = ProjectCreationOperationLocalization.Get(exception.ErrorKey);
        }
        catch (OperationCanceledException exception) when (cancellation.IsCancellationRequested)
        {
            LogCreationFailure(exception, "cancel project creation");
            creationErrorKey = ProjectCreationOperationLocalization.Get("CreationCancelled");
            cancelled = true;
        }
        catch (IOException exception) when (publishedFolder is null
            && stageRoot is not null
            && IsCreationDestinationCollision(exception))
        {
            LogCreationFailure(exception, "publish project folder");
            creationErrorKey = ProjectCreationOperationLocalization.Get("FolderExists");
        }
        catch (Exception exception)
        {
            LogCreationFailure(exception, "create project");
            creationErrorKey = ProjectCreationOperationLocalization.Get("CreationFailed");
        }
        finally
        {
            // On the success path the result has already been returned, so a failed staging
            // cleanup there is only logged by TryRemoveCreatedFolder.
            if (!creationCommitted)
                cleanupFailed = !TryRemoveCreatedFolder(publishedFolder);
            if (!TryRemoveCreatedFolder(stageRoot))
                cleanupFailed = true;
            if (gateEntered)
                ProjectCreationGate.Release();
        }

        // A cleanup failure replaces the earlier error message, since leftover folders are what
        // the administrator must deal with next.
        if (cleanupFailed)
            creationErrorKey = ProjectCreationOperationLocalization.Get("FolderCleanupFailed");
        // Clearing the password and ModelState keeps the re-rendered form from echoing the posted
        // password, because the view then reads the model rather than the posted values.
        request.SqlPassword = null;
        ModelState.Clear();
        // Cancellation answers with status 499 and every other failure with 400.
        return wantsJson
            ? StatusCode(cancelled ? 499 : 400, new { success = false, message = creationErrorKey })
            : ShowOpenedProjects(request, creationErrorKey);
    }

    /// <summary>
    /// Failures are logged and swallowed so a project already on disk is still reported as created.
    /// </summary>
    private void RegisterCreatedProject(DirectoryInfo folder)
    {
        try
        {
            ServerProjectInfoCentral.AddProject(folder.FullName, AppHost);
        }
        catch (Exception exception)
        {
            LogCreationFailure(exception, "register completed project");
        }
    }

    /// <summary>
    /// Keeps the low 16 bits of HResult and matches two codes; for example, HResult 0x800700B7
    /// gives 0xB7, which is 183.
    /// </summary>
    private static bool IsCreationDestinationCollision(IOException exception)
    {
        int error = exception.HResult & 0xFFFF;
        return error is 80 or 183;
    }

    /// <summary>
    /// Returns true for a null or already missing folder, so the finally block can call it
    /// unconditionally; false means deletion threw and was logged.
    /// </summary>
    private bool TryRemoveCreatedFolder(DirectoryInfo? folder)
    {
        if (folder is null || !Directory.Exists(folder.FullName))
            return true;
        try
        {
            Directory.Delete(folder.FullName, recursive: true);
            return true;
        }
        catch (Exception exception)
        {
            LogCreationFailure(exception, "clean up project folder");
            return false;
        }
    }

    /// <summary>
    /// Hidden and system entries of the template are skipped while copying, and cancellation can
    /// stop the copy between entries. Refresh updates the cached DirectoryInfo before the
    /// configuration file name is adjusted and the project is reopened to reset its ID.
    /// </summary>
    internal static string CopyAndInitializeNewProject(
        FastWebApiHost runtimeHost,
        DirectoryInfo sourceFolder,
        DirectoryInfo destinationFolder,
        CancellationToken cancellation = default)
    {
        SybeNixFileHelper.CopyFolderTree(
            sourceFolder.FullName,
            destinationFolder.FullName,
            CreateProjectCopyFileEventsSink(cancellation));
        destinationFolder.Refresh();
        new ProjectHelper().AdjustConfigurationFileName(destinationFolder);
        return ResetCreatedProjectUniqueId(runtimeHost, destinationFolder);
    }

    /// <summary>
    /// Returns an empty defaults model when the runtime host cannot be built or read, so the
    /// opened-projects page can still render.
    /// </summary>
    private AdminProjectCreationDefaultsModel GetOpenedProjectsCreationDefaults()
    {
        try
        {
            return GetCreationDefaults(CreateProjectRuntimeHost());
        }
        catch (Exception exception)
        {
            LogCreationFailure(exception, "read project creation defaults");
            return new AdminProjectCreationDefaultsModel();
        }
    }

    /// <summary>
    /// Returns null instead of throwing, after logging the message to both the ASP.NET logger and
    /// LogCentral.
    /// </summary>
    private string? GetCreateProjectProjectsFolderPathSafely()
    {
        try
        {
            return CreateProjectRuntimeHost().ProjectsFolder.FullName;
        }
        catch (Exception exception)
        {
            Logger.LogWarning(exception, exception.Message);
            LogCentral.Current.Warn(exception.Message);
            return null;
        }
    }

    /// <summary>
    /// Each call builds and initializes a separate host, so the create and preview requests never
    /// share one host's current project.
    /// </summary>
    private FastWebApiHost CreateProjectRuntimeHost()
    {
        FastWebApiHost host = new(AppHost.HttpContextAccessor);
        host.Initialize();
        return host;
    }

    private static CopyFileEventsSync CreateProjectCopyFileEventsSink(CancellationToken cancellation)
    {
        return new CopyFileEventsSync
        {
            ProgressFolder = delegate(DirectoryInfo sourceFolderPath, DirectoryInfo _)
            {
                return CanCopyCreationEntry(sourceFolderPath, cancellation);
            },
            ProgressFile = delegate(FileInfo sourceFilePath, FileInfo _)
            {
                return CanCopyCreationEntry(sourceFilePath, cancellation);
            }
        };
    }

    /// <summary>
    /// Returning false skips the entry; throwing on cancellation aborts the whole copy. For
    /// example, a file with the Hidden attribute is left out of the new project.
    /// </summary>
    private static bool CanCopyCreationEntry(FileSystemInfo fileSystemInfo, CancellationToken cancellation)
    {
        cancellation.ThrowIfCancellationRequested();
        return (fileSystemInfo.Attributes & FileAttributes.Hidden) == 0
            && (fileSystemInfo.Attributes & FileAttributes.System) == 0;
    }

    private static string ResetCreatedProjectUniqueId(
        FastWebApiHost runtimeHost,
        DirectoryInfo destinationFolder)
    {
        // The project gets its context from the given host and is set as that host's current
        // project before loading.
        Project project = new(new ProjectCreationInformation
        {
            Context = ProjectContext.Create(runtimeHost)
        });

        try
        {
            runtimeHost.SetCurrentProject(project);
            project.Load(destinationFolder, ProjectLoadMode.CheckOnly);
            project.ResetUniqueID();
            // Both the project and its settings are stored before the ID is read, so the returned
            // string matches what is now on disk.
            project.Store(null);
            project.Settings.Store();
            return project.UniqueIDAsString;
        }
        finally
        {
            // Closing in finally runs on success too, so the staged folder is not left held open
            // by this project object.
            project.Close(null, true);
        }
    }
    /// <summary>
    /// Compares full paths ignoring case after trimming trailing separators. Appending a separator
    /// before the prefix test keeps sibling names apart: with root C:\Projects, C:\Projects\A
    /// matches but C:\ProjectsOld does not.
    /// </summary>
    private static bool IsFolderInsideOrEqual(string rootFolderPath, string candidateFolderPath)
    {
        string root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootFolderPath));
        string candidate = Path.TrimEndingDirectorySeparator(Path.GetFullPath(candidateFolderPath));
        if (string.Equals(root, candidate, StringComparison.OrdinalIgnoreCase))
            return true;

        string rootWithSeparator = Path.EndsInDirectorySeparator(root)
            ? root
            : root + Path.DirectorySeparatorChar;
        return candidate.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase);
    }

    [HttpPost("opened-projects/create/preview")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public IActionResult PreviewProjectCreation(AdminCreateProjectRequest request)
    {
        Response.Headers.CacheControl = "no-store";
        try
        {
            // Runs the same resolution as creation without touching disk or SQL, so the form can
            // show where a project would go; for vistadb the server and database come back empty.
            FastWebApiHost host = CreateProjectRuntimeHost();
            CreationTarget target = ResolveCreationTarget(host, request, GetCreationDefaults(host));
            return Json(new
            {
                success = true,
                folderPath = target.Folder.FullName,
                database = target.Database,
                sqlServer = target.Server
            });
        }
        catch (ProjectCreationValidationException exception)
        {
            LogCreationValidation(exception);
            return BadRequest(new
            {
                success = false,
                message = ProjectCreationOperationLocalization.Get(exception.ResourceKey)
            });
        }
        catch (Exception exception)
        {
            LogCreationFailure(exception, "preview");
            return BadRequest(new
            {
                success = false,
                message = ProjectCreationOperationLocalization.Get("CreationFailed")
            });
        }
    }

    private static CreationTarget ResolveCreationTarget(
        FastWebApiHost host,
        AdminCreateProjectRequest request,
        AdminProjectCreationDefaultsModel defaults)
    {
        // A null name becomes empty, so a missing name and a blank one both end in NameRequired.
        string projectName = request.ProjectName?.Trim() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(projectName))
            throw new ProjectCreationValidationException("NameRequired", null);
        // The Path.GetFileName check rejects names that contain directory parts, and the dot and
        // reserved-name checks reject names Windows would alter or refuse.
        if (projectName.Length > 128
            || !SybeNixStringHelper.IsValidDirectoryName(projectName, ' ')
            || !string.Equals(Path.GetFileName(projectName), projectName, StringComparison.Ordinal)
            || projectName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
            || projectName.EndsWith('.')
            || IsReservedWindowsName(projectName)
            || projectName.StartsWith(".garravio-create-", StringComparison.OrdinalIgnoreCase))
            throw new ProjectCreationValidationException("InvalidProjectName", null);

        // With overrides off the request's folder is ignored and the default folder is used; an
        // empty value later falls back to the host's projects folder.
        DirectoryInfo root = ValidateCreationRoot(
            host,
            request.UseOverrides ? request.FolderPath : defaults.FolderPath,
            checkWritable: false);
        DirectoryInfo folder = new(Path.Combine(root.FullName, projectName));
        if (!ServerProjectInfoCentral.IsAllowedProjectFolderPath(folder)
            || ServerProjectInfoCentral.IsExcludedFromProjectDiscovery(folder))
            throw new ProjectCreationValidationException("InvalidFolder", null);
        // A file with the same path also blocks creation, since the final move needs the path to
        // be free.
        if (folder.Exists || System.IO.File.Exists(folder.FullName))
            throw new ProjectCreationValidationException("FolderExists", null);

        // A null DatabaseKind override falls back to the default, and the same null fallback
        // applies to the SQL fields below.
        string databaseKind = NormalizeProjectDatabaseKind(
            request.UseOverrides ? (request.DatabaseKind ?? defaults.DatabaseKind) : defaults.DatabaseKind);
        // VistaDB targets need no server, user or database, so those are empty and the create step
        // skips every SQL step.
        if (databaseKind == "vistadb")
            return new(folder, "vistadb", "", "", true, "", false);

        string server = (request.UseOverrides ? (request.SqlServer ?? defaults.SqlServer) : defaults.SqlServer).Trim();
        string user = (request.UseOverrides ? (request.SqlUserName ?? defaults.SqlUserName) : defaults.SqlUserName).Trim();
        bool integrated = request.UseOverrides ? (request.UseIntegratedSecurity ?? defaults.UseIntegratedSecurity) : defaults.UseIntegratedSecurity;
        ValidateCreationSqlIdentity(server, user, integrated);
        if (server.Length > 255 || user.Length > 128)
            throw new ProjectCreationValidationException("InvalidSqlConnection", null);
        // An explicit database name is validated as given; otherwise it is built from the
        // configured pattern and the project name.
        string database = request.UseOverrides && !string.IsNullOrWhiteSpace(request.SqlDatabase)
            ? ProjectCreationNames.ValidateDatabaseName(request.SqlDatabase.Trim())
            : ProjectCreationNames.BuildDatabaseName(defaults.SqlDatabasePattern, projectName);
        bool createDatabase = request.UseOverrides
            ? (request.CreateDatabaseIfMissing ?? defaults.CreateDatabaseIfMissing)
            : defaults.CreateDatabaseIfMissing;
        return new(folder, SqlProjectKind, server, database, integrated, user, createDatabase);
    }

    private static DirectoryInfo ValidateCreationRoot(
        FastWebApiHost host,
        string? input,
        bool checkWritable)
    {
        // A blank input falls back to the host's projects folder, and the result must be an
        // absolute path of at most 1024 characters.
        string requested = string.IsNullOrWhiteSpace(input)
            ? host.ProjectsFolder.FullName
            : input.Trim();
        if (requested.Length > 1024 || !Path.IsPathFullyQualified(requested))
            throw new ProjectCreationValidationException("InvalidFolder", null);
        string fullPath = TryGetFullPath(requested)
            ?? throw new ProjectCreationValidationException("InvalidFolder", null);
        DirectoryInfo folder = new(fullPath);
        if (!folder.Exists || !IsExistingProjectFolderInConfiguredRoot(host, folder))
            throw new ProjectCreationValidationException("InvalidFolder", null);
        // Every ancestor up to the volume root must be allowed, not excluded and not a reparse
        // point, so no link anywhere on the path can redirect where projects are written.
        for (DirectoryInfo? current = folder; current is not null; current = current.Parent)
        {
            if (!ServerProjectInfoCentral.IsAllowedProjectFolderPath(current)
                || ServerProjectInfoCentral.IsExcludedFromProjectDiscovery(current)
                || (current.Attributes & FileAttributes.ReparsePoint) != 0)
                throw new ProjectCreationValidationException("InvalidFolder", null);
        }
        if (checkWritable)
        {
            // The probe uses the staging prefix, which project names cannot take, and is opened
            // with CreateNew and DeleteOnClose so it never overwrites a file and is removed when
            // disposed.
            string probe = Path.Combine(folder.FullName,
                $"{".garravio-create-"}{Guid.NewGuid():N}.tmp");
            try
            {
                using FileStream stream = new(
                    probe,
                    FileMode.CreateNew,
                    FileAccess.Write,
                    FileShare.None,
                    1,
                    FileOptions.DeleteOnClose);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                throw new ProjectCreationValidationException("FolderNotWritable", exception);
            }
        }
        return folder;
    }

    /// <summary>
    /// Only the part before the first dot counts, trimmed at the end: com1.txt yields com1, which
    /// has length 4, ends in a digit and starts with COM, so it is reserved; COM10 has length 5 and
    /// is not.
    /// </summary>
    private static bool IsReservedWindowsName(string name)
    {
        string value = name.Split('.', 2)[0].TrimEnd();
        return value.Equals("CON", StringComparison.OrdinalIgnoreCase)
            || value.Equals("PRN", StringComparison.OrdinalIgnoreCase)
            || value.Equals("AUX", StringComparison.OrdinalIgnoreCase)
            || value.Equals("NUL", StringComparison.OrdinalIgnoreCase)
            || value.Length == 4 && char.IsDigit(value[3])
                && (value.StartsWith("COM", StringComparison.OrdinalIgnoreCase)
                    || value.StartsWith("LPT", StringComparison.OrdinalIgnoreCase));
    }
    
    [HttpGet("opened-projects")]
    public IActionResult OpenedProjects()
    {
        // Renders the page with no posted request and no error message.
        return ShowOpenedProjects(null, null);
    }
}
