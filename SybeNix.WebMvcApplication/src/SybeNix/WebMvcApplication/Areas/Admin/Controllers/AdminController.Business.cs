/*
 * Adds projects to the server's list of opened projects, keeps the stored defaults used when
 * creating projects, tests SQL Server connections, saves per-project feature switches and edits
 * glossary entries. To open an existing folder, the posted path is resolved against the projects
 * folder and must lie inside a configured root and pass the allow-list. The project info is then
 * read, the project is registered centrally, and connections are closed before the redirect.
 * Creation defaults are normalized and validated before a store built from the request's
 * data-protection provider saves them. The SQL probe and the project-move helper fall back to the
 * stored password when none is posted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using SybeNix.WebMvcApplication.Areas.Admin.Controllers;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

using DemoAiBudgetOptions = global::SybeNix.WebMvcApplication.Code.AI.Demo.DemoAiBudgetOptions;
using ProjectGlossaryAdminMutationResult = global::SybeNix.WebMvcApplication.Code.AI.Administration.ProjectGlossaryAdminMutationResult;
using WorkflowAdministrationResource = global::SybeNix.WebMvcApplication.Localization.WorkflowText;
using UpgradeRes = global::SybeNix.WebMvcApplication.Localization.WebUiRes;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers
{
    public sealed partial class AdminController : AdminMvcBaseController
    {
        /// <summary>
        /// Every branch ends in a redirect to the opened-projects list, so a bad path or a folder
        /// that is not a project is reported only as a warning toast. The whole body runs inside
        /// DoCallExceptionWrapped.
        /// </summary>
        [HttpPost("opened-projects/open-existing")]
        [ValidateAntiForgeryToken]
        public IActionResult OpenExistingProject(AdminOpenExistingProjectRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var runtimeHost = CreateProjectRuntimeHost();
                // A missing path becomes an empty string, so the resolver's blank check rejects it
                // with the "enter a folder" message instead of failing on null.
                var candidatePath = request.ProjectFolderPath?.Trim() ?? string.Empty;
                if (!TryResolveExistingProjectFolder(runtimeHost, candidatePath, out var candidateProjectFolder, out var validationError))
                {
                    ToastNotification.Warn(validationError);
                    return RedirectToAction(nameof(OpenedProjects));
                }

                // A null result and an info without a unique ID are treated alike: either way the
                // folder is refused as not being a loadable project.
                var projectInfo = ServerProjectHelper.GetInfo(candidateProjectFolder, Am, true, false);
                if (projectInfo == null || string.IsNullOrWhiteSpace(projectInfo.ProjectUniqueID))
                {
                    ToastNotification.Warn("Der Ordner enthält kein gültiges SybeNix Management-Projekt.");
                    return RedirectToAction(nameof(OpenedProjects));
                }

                // The project is registered under the BaseFolderPath reported by the project info
                // and falls back to the resolved folder only when that is null.
                // FullyCloseConnections runs only after registration.
                ServerProjectInfoCentral.AddProject(projectInfo.BaseFolderPath ?? candidateProjectFolder.FullName, Am);
                ServerProjectHelper.FullyCloseConnections();

                // The toast shows the display name when one is found and otherwise the bare folder
                // name.
                var projectName = GetProjectDisplayName(projectInfo.BaseFolderPath) ?? candidateProjectFolder.Name;
                ToastNotification.Erfolg($"Projekt \"{projectName}\" wurde geöffnet.");
                return RedirectToAction(nameof(OpenedProjects));
            });
        }

        /// <summary>
        /// Runs its checks in a fixed order: blank input, unresolvable path, outside every allowed
        /// root, folder missing, excluded by server configuration. The first failure sets the
        /// message and returns false. projectFolder is preset to the projects folder, so the out
        /// value is never null even on failure, and callers must ignore it when false comes back.
        /// Because the root check comes before the existence check, a path outside the roots gets
        /// the root message whether or not that folder exists.
        /// </summary>
        private static bool TryResolveExistingProjectFolder(
            FastWebApiHost runtimeHost,
            string projectFolderPath,
            out DirectoryInfo projectFolder,
            out string errorMessage)
        {
            projectFolder = runtimeHost.ProjectsFolder;

            if (string.IsNullOrWhiteSpace(projectFolderPath))
            {
                errorMessage = "Bitte geben Sie einen Projektordner an.";
                return false;
            }

            if (!TryGetExistingProjectFullPath(runtimeHost, projectFolderPath, out var fullProjectFolderPath))
            {
                errorMessage = "Der Projektordnerpfad ist ungültig.";
                return false;
            }

            // From here on the out value holds the normalized candidate, even if a later check
            // fails.
            projectFolder = new DirectoryInfo(fullProjectFolderPath);

            if (!IsExistingProjectFolderInConfiguredRoot(runtimeHost, projectFolder))
            {
                errorMessage = "Der Projektordner muss im Server-Projektordner oder in einem konfigurierten Projektsuchpfad liegen.";
                return false;
            }

            if (!projectFolder.Exists)
            {
                errorMessage = "Der Projektordner wurde nicht gefunden.";
                return false;
            }

            // Containment in a root is not enough on its own: the central allow-list can still
            // exclude a folder that lies inside an allowed root.
            if (!ServerProjectInfoCentral.IsAllowedProjectFolderPath(projectFolder))
            {
                errorMessage = "Der Projektordner ist in der Serverkonfiguration ausgeschlossen.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Rooted input is used unchanged, and relative input is combined with the projects folder.
        /// GetFullPath then resolves any ".." segments. For example, with projects folder C:\P the
        /// input "Demo" gives C:\P\Demo, while "..\X" gives C:\X, which the root check later
        /// refuses. Exceptions from bad characters or bad formats are logged and turned into false.
        /// </summary>
        private static bool TryGetExistingProjectFullPath(
            FastWebApiHost runtimeHost,
            string projectFolderPath,
            out string fullPath)
        {
            try
            {
                var combinedPath = Path.IsPathRooted(projectFolderPath)
                    ? projectFolderPath
                    : Path.Combine(runtimeHost.ProjectsFolder.FullName, projectFolderPath);

                fullPath = Path.GetFullPath(combinedPath);
                return true;
            }
            catch (Exception ex)
            {
                RuntimeWebMain.AI.AiHandledExceptionLogger.Log(null, ex, "Resolving an existing project path failed.");
                fullPath = string.Empty;
                return false;
            }
        }

        private static bool IsExistingProjectFolderInConfiguredRoot(
            FastWebApiHost runtimeHost,
            DirectoryInfo projectFolder)
        {
            // The allowed roots are every configured search path plus the projects folder. Each is
            // normalized, and blank or unnormalizable entries are dropped. Duplicates are removed
            // case-insensitively, so C:\P and c:\p count once. The query is lazy, and Any stops at
            // the first root that IsFolderInsideOrEqual accepts.
            var allowedRoots = ServerProjectInfoCentral
                .ProjectSearchFolderPaths
                .Concat(new[] { runtimeHost.ProjectsFolder.FullName })
                .Select(TryGetFullPath)
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .Distinct(StringComparer.OrdinalIgnoreCase);

            // The null-forgiving operator holds because the Where above removed every null or
            // blank root.
            return allowedRoots.Any(rootPath => IsFolderInsideOrEqual(rootPath!, projectFolder.FullName));
        }

        /// <summary>
        /// Returns null for blank input or for a path that cannot be normalized, so a single broken
        /// configured path is filtered out instead of throwing in the middle of the root
        /// enumeration.
        /// </summary>
        private static string? TryGetFullPath(string? path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception ex)
            {
                RuntimeWebMain.AI.AiHandledExceptionLogger.Log(null, ex, "Normalizing a configured project path failed.");
                return null;
            }
        }

        /// <summary>
        /// Follows the same register-and-redirect steps as opening an existing folder, but the
        /// folder is chosen from the UI language and the messages come from the workflow resource
        /// file.
        /// </summary>
        [HttpPost("opened-projects/open-standard-example")]
        [ValidateAntiForgeryToken]
        public IActionResult OpenStandardExampleProject()
        {
            return DoCallExceptionWrapped(() =>
            {
                var runtimeHost = CreateProjectRuntimeHost();
                var projectFolder = GetStandardExampleProjectFolder(runtimeHost);
                // As the desktop's first start copies the example project there, the first opening
                // makes it in the projects folder from the example values.
                if (!projectFolder.Exists && runtimeHost.StationaryNewFolder.Exists)
                    CopyAndInitializeNewProject(runtimeHost, runtimeHost.StationaryNewFolder, projectFolder);
                // Existence is checked again because the copy only happens when a stationary
                // folder exists. The allow-list can also exclude even the standard folder.
                if (!projectFolder.Exists || !ServerProjectInfoCentral.IsAllowedProjectFolderPath(projectFolder))
                {
                    ToastNotification.Warn(WorkflowAdministrationResource.ResourceManager.GetString("AdminWeb_ExampleProjectNotFound"));
                    return RedirectToAction(nameof(OpenedProjects));
                }

                var projectInfo = ServerProjectHelper.GetInfo(projectFolder, Am, true, false);
                if (projectInfo == null || string.IsNullOrWhiteSpace(projectInfo.ProjectUniqueID))
                {
                    ToastNotification.Warn(WorkflowAdministrationResource.ResourceManager.GetString("AdminWeb_ExampleProjectInvalid"));
                    return RedirectToAction(nameof(OpenedProjects));
                }

                ServerProjectInfoCentral.AddProject(projectInfo.BaseFolderPath ?? projectFolder.FullName, Am);
                ServerProjectHelper.FullyCloseConnections();

                var projectName = GetProjectDisplayName(projectInfo.BaseFolderPath) ?? projectFolder.Name;
                // The localized resource text is used as a format string whose {0} receives the
                // project name.
                ToastNotification.Erfolg(string.Format(WorkflowAdministrationResource.ResourceManager.GetString("AdminWeb_ExampleProjectOpened")!, projectName));
                return RedirectToAction(nameof(OpenedProjects));
            });
        }

        /// <summary>
        /// For languages other than "de" and "en" it looks for a folder named Example- plus the
        /// upper-cased code, first under the projects folder and then under each search path. It
        /// takes the first allowed candidate that contains a .ztproj file of the same name. For
        /// example, "fr" needs Example-FR\Example-FR.ztproj. If there is no such folder, or the
        /// language is de or en, it returns "Standard" under the projects folder, which may not
        /// exist yet.
        /// </summary>
        private static DirectoryInfo GetStandardExampleProjectFolder(FastWebApiHost runtimeHost)
        {
            var projectsFolder = runtimeHost.ProjectsFolder.FullName;
            var language = runtimeHost.UsedUILanguage2;
            var exampleFolderName = language is "de" or "en" ? null : "Example-" + language.ToUpperInvariant();
            if (exampleFolderName is not null)
            {
                foreach (var root in ServerProjectInfoCentral.ProjectSearchFolderPaths.Prepend(projectsFolder))
                {
                    if (string.IsNullOrWhiteSpace(root))
                    {
                        continue;
                    }

                    var candidate = new DirectoryInfo(Path.Combine(root, exampleFolderName));
                    if (ServerProjectInfoCentral.IsAllowedProjectFolderPath(candidate)
                        && System.IO.File.Exists(Path.Combine(candidate.FullName, exampleFolderName + ".ztproj")))
                    {
                        return candidate;
                    }
                }
            }

            return new DirectoryInfo(Path.Combine(projectsFolder, "Standard"));
        }

        /// <summary>
        /// Each access builds a new store from the request's data-protection provider, so nothing
        /// is cached on the controller between reads and saves except what the store itself
        /// persists.
        /// </summary>
        private ProjectCreationDefaultsStore CreationDefaultsStore =>
            new(HttpContext.RequestServices.GetRequiredService<
                Microsoft.AspNetCore.DataProtection.IDataProtectionProvider>());

        [HttpGet("project-creation-defaults")]
        public IActionResult ProjectCreationDefaults()
        {
            // no-store keeps browsers and proxies from caching a page that shows SQL connection
            // settings.
            Response.Headers.CacheControl = "no-store";
            return View("~/Areas/Admin/Views/Home/ProjectCreationDefaults.cshtml",
                GetCreationDefaults(CreateProjectRuntimeHost()));
        }

        /// <summary>
        /// On success it follows post-redirect-get, and the notice travels in TempData. On a
        /// validation or other failure it stays on the form and shows a localized error through
        /// ViewData.
        /// </summary>
        [HttpPost("project-creation-defaults")]
        [ValidateAntiForgeryToken]
        public IActionResult ProjectCreationDefaults(
            AdminProjectCreationDefaultsModel request)
        {
            Response.Headers.CacheControl = "no-store";
            try
            {
                var runtime = CreateProjectRuntimeHost();
                // The folder is validated against the creation roots and replaced by its full path
                // before anything is saved.
                request.FolderPath = ValidateCreationRoot(runtime, request.FolderPath, true).FullName;
                NormalizeCreationDefaults(request);
                CreationDefaultsStore.Save(request);
                TempData["ProjectCreationDefaultsNotice"] = ProjectCreationOperationLocalization.Get("DefaultsSaved");
                return RedirectToAction(nameof(ProjectCreationDefaults));
            }
            catch (ProjectCreationValidationException exception)
            {
                LogCreationValidation(exception);
                ViewData["Error"] = ProjectCreationOperationLocalization.Get(exception.ResourceKey);
            }
            catch (Exception exception)
            {
                LogCreationFailure(exception, "save defaults");
                ViewData["Error"] = ProjectCreationOperationLocalization.Get("DefaultsFailed");
            }

            // ModelState is cleared so the view renders the changed model values, such as the
            // blanked password and the recomputed flag, rather than the raw posted values that tag
            // helpers would otherwise prefer.
            ModelState.Clear();
            // The posted password is never sent back to the browser.
            request.SqlPassword = null;
            var current = CreationDefaultsStore.Read().defaults;
            // The "password stored" hint appears only when the stored password would actually be
            // used. That needs SQL authentication, the same server compared case-insensitively and
            // the same user compared case-sensitively. For example, stored "SRV1"/"sa" matches
            // posted "srv1"/"sa" but not "srv1"/"SA".
            request.HasStoredSqlPassword = current.HasStoredSqlPassword
                && !request.UseIntegratedSecurity
                && string.Equals(request.SqlServer, current.SqlServer, StringComparison.OrdinalIgnoreCase)
                && string.Equals(request.SqlUserName, current.SqlUserName, StringComparison.Ordinal);
            return View("~/Areas/Admin/Views/Home/ProjectCreationDefaults.cshtml", request);
        }

        /// <summary>
        /// Connects to the master database with the posted password, or with the stored one when
        /// none is posted. The create-if-missing flag and the request-abort token are passed to the
        /// probe. Every failure returns 400 with a localized message: validation errors use their
        /// resource key, SQL errors use their ErrorKey, and anything else reports "SqlUnavailable".
        /// Unlike saving, the probe does not validate the folder path.
        /// </summary>
        [HttpPost("project-creation-defaults/probe")]
        [ValidateAntiForgeryToken]
        [Produces("application/json")]
        public async Task<IActionResult> ProbeProjectCreationSql(
            AdminProjectCreationDefaultsModel request)
        {
            Response.Headers.CacheControl = "no-store";
            try
            {
                NormalizeCreationDefaults(request);
                var password = ResolveCreationSqlPassword(
                    request.SqlServer, request.SqlUserName, request.UseIntegratedSecurity,
                    request.SqlPassword, useStored: true);
                var builder = ProjectCreationSql.CreateConnection(request.SqlServer, "master",
                    request.UseIntegratedSecurity, request.SqlUserName, password);
                await ProjectCreationSql.ProbeAsync(
                    builder, request.CreateDatabaseIfMissing, HttpContext.RequestAborted);
                return Json(new
                {
                    success = true,
                    message = ProjectCreationOperationLocalization.Get("ProbeSucceeded")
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
            catch (ProjectCreationSqlException exception)
            {
                LogCreationFailure(exception, "check SQL connection");
                return BadRequest(new
                {
                    success = false,
                    message = ProjectCreationOperationLocalization.Get(exception.ErrorKey)
                });
            }
            catch (Exception exception)
            {
                LogCreationFailure(exception, "check SQL connection");
                return BadRequest(new
                {
                    success = false,
                    message = ProjectCreationOperationLocalization.Get("SqlUnavailable")
                });
            }
        }

        /// <summary>
        /// Returns the stored defaults, filling an empty folder path with the server's projects
        /// folder.
        /// </summary>
        private AdminProjectCreationDefaultsModel GetCreationDefaults(FastWebApiHost runtime)
        {
            var d = CreationDefaultsStore.Read().defaults;
            if (string.IsNullOrEmpty(d.FolderPath)) d.FolderPath = runtime.ProjectsFolder.FullName;
            return d;
        }

        /// <summary>
        /// Accepts only the exact SqlProjectKind value or "vistadb". The match is case-sensitive,
        /// so null, "VistaDB" or any other value throws InvalidDatabaseKind.
        /// </summary>
        private static string NormalizeProjectDatabaseKind(string? kind) => kind switch
        {
            SqlProjectKind => SqlProjectKind,
            "vistadb" => "vistadb",
            _ => throw new ProjectCreationValidationException("InvalidDatabaseKind"),
        };

        /// <summary>
        /// Trims the text fields, turning null into an empty string, and enforces the length limits
        /// of 255 for the server, 128 for the user and 256 for the password. The SQL checks also
        /// run for a vistadb project whenever a server was entered.
        /// </summary>
        private static void NormalizeCreationDefaults(
            AdminProjectCreationDefaultsModel request)
        {
            request.DatabaseKind = NormalizeProjectDatabaseKind(request.DatabaseKind);
            request.SqlDatabasePattern = request.SqlDatabasePattern?.Trim() ?? string.Empty;
            request.SqlServer = request.SqlServer?.Trim() ?? string.Empty;
            request.SqlUserName = request.SqlUserName?.Trim() ?? string.Empty;
            // The password is not trimmed, and a null password passes because comparing a null
            // length with 256 yields false.
            if (request.SqlServer.Length > 255 || request.SqlUserName.Length > 128
                || request.SqlPassword?.Length > 256)
                throw new ProjectCreationValidationException("InvalidSqlConnection");
            if (request.DatabaseKind == SqlProjectKind || !string.IsNullOrEmpty(request.SqlServer))
            {
                // The generated name is discarded. The pattern is only exercised here with the
                // sample project name "Projekt" before it is saved.
                ProjectCreationNames.BuildDatabaseName(request.SqlDatabasePattern, "Projekt");
                ValidateCreationSqlIdentity(request.SqlServer, request.SqlUserName, request.UseIntegratedSecurity);
            }
        }

        /// <summary>
        /// A server is always required. A user name is required only for SQL authentication.
        /// </summary>
        private static void ValidateCreationSqlIdentity(string server, string? user, bool integratedSecurity)
        {
            if (string.IsNullOrWhiteSpace(server) || (!integratedSecurity && string.IsNullOrWhiteSpace(user)))
                throw new ProjectCreationValidationException("InvalidSqlConnection");
        }

        /// <summary>
        /// Integrated security needs no password, so it returns null. Otherwise a posted password
        /// takes precedence, and the stored one is read only for exactly this server and user pair
        /// when useStored is set. The length is checked again because a stored value never went
        /// through NormalizeCreationDefaults.
        /// </summary>
        private string? ResolveCreationSqlPassword(
            string server, string? user, bool integratedSecurity, string? password, bool useStored)
        {
            if (integratedSecurity) return null;
            if (string.IsNullOrEmpty(password) && useStored)
                password = CreationDefaultsStore.ReadPasswordFor(server, user);
            if (string.IsNullOrEmpty(password))
                throw new ProjectCreationValidationException("SqlPasswordRequired");
            if (password.Length > 256) throw new ProjectCreationValidationException("InvalidSqlConnection");
            return password;
        }

        /// <summary>
        /// Builds suggested move targets from the saved defaults, with the database name taken from
        /// the saved pattern and the project name. It returns null when no server is configured or
        /// when reading fails, and that failure is logged. Only the fact that a password is stored
        /// is passed on, never the password itself.
        /// </summary>
        private AdminProjectCreationMoveDefaults? GetProjectCreationMoveDefaults(string projectName)
        {
            try
            {
                var defaults = CreationDefaultsStore.Read().defaults;
                if (string.IsNullOrEmpty(defaults.SqlServer)) return null;
                var databaseName = ProjectCreationNames.BuildDatabaseName(defaults.SqlDatabasePattern, projectName);
                return new(defaults.SqlServer, databaseName, defaults.UseIntegratedSecurity,
                    defaults.SqlUserName, defaults.CreateDatabaseIfMissing, defaults.HasStoredSqlPassword);
            }
            catch (Exception exception)
            {
                LogCreationFailure(exception, "read SQL move defaults");
                return null;
            }
        }

        /// <summary>
        /// Returns null when nothing needs to be done or the lookup succeeds, and otherwise a
        /// localized error text. It does nothing for integrated security, when the stored password
        /// was not requested, or when a password was already posted. On success it writes the
        /// stored password into the request itself, so the later move steps read it from there.
        /// </summary>
        private string? ResolveStoredMoveSqlPassword(AdminProjectMovePreflightValidationRequest request)
        {
            if (request.DestinationSqlServerUseIntegratedSecurity
                || !request.UseStoredSqlPassword
                || !string.IsNullOrEmpty(request.DestinationSqlServerPassword)) return null;
            try
            {
                request.DestinationSqlServerPassword = CreationDefaultsStore.ReadPasswordFor(
                    request.DestinationSqlServerName, request.DestinationSqlServerUserName);
                return string.IsNullOrEmpty(request.DestinationSqlServerPassword)
                    ? ProjectCreationOperationLocalization.Get("SqlPasswordRequired") : null;
            }
            catch (Exception exception)
            {
                LogCreationFailure(exception, "read password for project move");
                return ProjectCreationOperationLocalization.Get("DefaultsFailed");
            }
        }

        /// <summary>
        /// Only the resource key and an HResult are logged at debug level. The inner exception's
        /// HResult is preferred when there is one.
        /// </summary>
        private void LogCreationValidation(ProjectCreationValidationException exception)
            => Logger.LogDebug("Project creation validation: {Reason} (HResult {Code}).",
                exception.ResourceKey, exception.InnerException?.HResult ?? exception.HResult);

        /// <summary>
        /// Writes only the operation, the type name (the provider's type for SQL errors), the
        /// HResult and the SQL error key and number, and not the exception message.
        /// </summary>
        private void LogCreationFailure(Exception exception, string operation)
        {
            var providerException = exception as ProjectCreationSqlException;
            Logger.LogWarning(
                "Project creation operation {Operation} failed ({Type}, HResult {Code}, SQL {Reason}/{Number}).",
                operation,
                providerException?.ProviderExceptionType ?? exception.GetType().Name,
                exception.HResult,
                providerException?.ErrorKey,
                providerException?.ProviderNumber);
        }

        /// <summary>
        /// Returns 404 in demo mode, 400 for a missing project key or an invalid model, 404 when
        /// the schema status or the project cannot be found, and 409 when the schema is newer or
        /// needs an upgrade. Otherwise it locks the project, checks edit rights and applies the
        /// posted features together with the posted original values. Any exception is logged and
        /// reported through TempData, and the response redirects to the maintenance page.
        /// </summary>
        [HttpPost("projects/features")]
        [ValidateAntiForgeryToken]
        public IActionResult SaveProjectFeatures([FromForm] string projectUnique,
            [FromForm] AdminProjectFeatures features,
            [FromForm(Name = "original")] Dictionary<string, bool>? original,
            [FromServices] DemoAiBudgetOptions demo)
        {
            if (demo.Enabled) return NotFound();
            if (string.IsNullOrWhiteSpace(projectUnique) || !ModelState.IsValid)
                return BadRequest();
            try
            {
                var schemaStatus = ReadProjectSchemaStatus(projectUnique);
                if (schemaStatus is null) return NotFound();
                if (schemaStatus.IsNewer || schemaStatus.RequiresUpgrade) return Conflict();
                using var info = FullProjectLoader.GetInfoByUnique(projectUnique, Am,
                    new GetInfoOfProjectParameters { ThrowOnException = false });
                var project = info.Project;
                if (project is null) return NotFound();
                // The lock is held until the end of the try block, so the edit check and the
                // apply-or-rollback both happen under it.
                using var guard = project.LockManager.Lock(project);
                guard.CheckCanEdit(true);
                // A snapshot of the current settings is taken before applying, so a failed partial
                // apply can be written back.
                var rollback = AdminProjectFeatures.Read(project.Settings);
                try { features.Apply(project.Settings, original); }
                catch (Exception primary) {
                    // If the rollback also fails, both exceptions are wrapped together. Otherwise
                    // the bare throw rethrows the original failure with its stack trace for the
                    // outer log.
                    try { rollback.Apply(project.Settings, null); }
                    catch (Exception rollbackFailure) { throw new AggregateException(primary, rollbackFailure); }
                    throw;
                }
                TempData["ProjectMaintenanceMessage"] = UpgradeRes.UiSaved_B3F1BC21;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Saving feature settings failed for {ProjectUnique}", projectUnique);
                TempData["ProjectMaintenanceError"] = WorkflowAdministrationResource.AdminWeb_ProjectFeaturesSaveFailed;
            }
            return RedirectToAction(nameof(ProjectMaintenance), new { projectUnique });
        }

        /// <summary>
        /// Returns 404 only when a requested entry to edit was not found. Otherwise it shows the
        /// glossary view, which may be in create mode.
        /// </summary>
        [HttpGet("ai/project-glossary")]
        public Task<IActionResult> ProjectGlossary(Guid? edit, bool createNew, CancellationToken cancellationToken)
            => DoCallExceptionWrapped<IActionResult>(async () =>
            {
                var model = await _projectGlossaryAdminService.CreateModelAsync(edit, createNew, cancellationToken);
                return !model.RequestedEditorNotFound
                    ? View("~/Areas/Admin/Views/Home/ProjectGlossary.cshtml", model)
                    : NotFound();
            });

        /// <summary>
        /// An invalid model or a failed save shows an error toast and reopens the editor for the
        /// posted Id. A success opens the editor for the Id returned by the service, which gives a
        /// newly created entry its page. The user name passed to the service may be null.
        /// </summary>
        [HttpPost("ai/project-glossary/save")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> SaveProjectGlossary(AdminProjectGlossarySaveRequest request, CancellationToken cancellationToken)
            => DoCallExceptionWrapped<IActionResult>(async () =>
            {
                if (!ModelState.IsValid)
                {
                    ToastNotification.Error(ProjectGlossaryLocalization.Invalid);
                    return RedirectToProjectGlossary(request.Id);
                }

                var result = await _projectGlossaryAdminService.SaveAsync(request, User.Identity?.Name, cancellationToken);
                if (!result.IsSuccess)
                {
                    ToastNotification.Error(ProjectGlossaryError(result.Code));
                    return RedirectToProjectGlossary(request.Id);
                }

                ToastNotification.Erfolg(ProjectGlossaryLocalization.Saved);
                return RedirectToAction(nameof(ProjectGlossary), new { edit = result.Id });
            });

        /// <summary>
        /// The posted revision goes to the service with the Id. A "conflict" result reopens the
        /// editor for the same entry, while any other failure, like a success, returns to the plain
        /// glossary page.
        /// </summary>
        [HttpPost("ai/project-glossary/delete")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> DeleteProjectGlossary(Guid id, long revision, CancellationToken cancellationToken)
            => DoCallExceptionWrapped<IActionResult>(async () =>
            {
                var result = await _projectGlossaryAdminService.DeleteAsync(id, revision, User.Identity?.Name, cancellationToken);
                if (!result.IsSuccess)
                {
                    ToastNotification.Error(ProjectGlossaryError(result.Code));
                    return RedirectToAction(nameof(ProjectGlossary), result.Code == "conflict"
                        ? new { edit = id } : null);
                }

                ToastNotification.Erfolg(ProjectGlossaryLocalization.Deleted);
                return RedirectToAction(nameof(ProjectGlossary));
            });
    }
}
