/*
 * Serves the admin pages for project maintenance: it lists projects, inspects each one's schema
 * and password-migration state, and runs a confirmed schema upgrade or a password-only migration.
 * ReadProjectMaintenance builds the page by merging the registered and available projects. It
 * reads the schema state straight from the database through ReadProjectSchemaStatus, so it can do
 * this before a project is loaded. UpgradeProject records an operation in UpgradeProgress and
 * checks the schema state. It then opens the project through OpenForConfirmedProjectUpgrade, whose
 * CheckOpen handler upgrades during load, and afterwards verifies the schema and refreshes the
 * server's project info. Clients poll ProjectUpgradeState with the same operation id to follow the
 * stages.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Database;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class AdminController : AdminMvcBaseController
{
    /// <summary>
    /// Guid.Empty opens the glossary editor in create mode; any other id reopens that entry.
    /// </summary>
    IActionResult RedirectToProjectGlossary(Guid id) =>
        id == Guid.Empty
            ? RedirectToAction("ProjectGlossary", new { create = true })
            : RedirectToAction("ProjectGlossary", new { id });

    /// <summary>
    /// Any code other than "conflict" or "not_found", null included, falls through to the generic
    /// Invalid message.
    /// </summary>
    static string ProjectGlossaryError(string code) => code switch
    {
        "conflict" => ProjectGlossaryLocalization.RevisionConflict,
        "not_found" => ProjectGlossaryLocalization.NotFound,
        _ => ProjectGlossaryLocalization.Invalid
    };

    // --- Project Maintenance ---
    [HttpGet("projects")]
    public IActionResult ProjectMaintenance(string projectUnique)
    {
        var view = ReadProjectMaintenance(projectUnique);
        return View("~/Areas/Admin/Views/Home/ProjectMaintenance.cshtml", view);
    }


    [HttpGet("projects/upgrade/status")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult ProjectUpgradeState(Guid operationId)
    {
        // An id that UpgradeProgress does not know yields 404, and the no-store cache setting
        // keeps each poll from reading a stale snapshot.
        var snapshot = UpgradeProgress.Read(operationId);
        return snapshot == null ? NotFound() : Json(snapshot);
    }

    [HttpPost("projects/upgrade")]
    [ValidateAntiForgeryToken]
    public IActionResult UpgradeProject(AdminProjectUpgradeRequest request)
    {
        // The request needs both confirmations, a project id and a non-empty operation id chosen
        // by the client, because that id is the key the status endpoint polls.
        if (!request.BackupConfirmed || !request.ClientsStopped ||
            string.IsNullOrWhiteSpace(request.ProjectUnique) ||
            request.OperationId == Guid.Empty)
            return BadRequest(new { error = AdminWebLocalization.ProjectConfirmRequired });
        // When TryBegin refuses and gives back a snapshot, the caller gets that snapshot as JSON;
        // with no snapshot the answer is 409.
        if (!UpgradeProgress.TryBegin(
            request.OperationId,
            out var running))
            return running == null ? Conflict(new { error = AdminWebLocalization.ProjectMaintenanceBusy }) : Json(running);

        try
        {
            ServerProjectInfoCentral.GetAllAvailableProjects(Am);
            ProjectUpgradeStatus status = ReadProjectSchemaStatus(
                request.ProjectUnique);
            // A null status means the project has no connection string, so neither check applies
            // and the open below decides. A newer database schema ends the operation without
            // changes.
            if (status?.IsNewer == true)
                return Json(UpgradeProgress.Complete(request.OperationId, false, AdminWebLocalization.ProjectNewer));
            // Password-only mode needs the current schema, the same rule the CheckOpen handler
            // enforces by throwing.
            if (request.MigratePasswordsOnly && status?.RequiresUpgrade == true)
                return Json(UpgradeProgress.Complete(request.OperationId, false, AdminWebLocalization.ProjectUpgradeRequired));

            UpgradeProgress.Report(request.OperationId, "upgrading");
            ProjectPasswordMigrationStatus migration;
            string message;
            bool complete;
            // Passing !MigratePasswordsOnly lets the load upgrade the schema and migrate passwords
            // inside the CheckOpen handler. The using block disposes the project before the result
            // message is built.
            using (FullLoadedProjectInfo openedProject = OpenForConfirmedProjectUpgrade(
                request.ProjectUnique,
                !request.MigratePasswordsOnly))
            {
                var project = openedProject.Project;
                if (project == null)
                    return Json(UpgradeProgress.Complete(request.OperationId, false, WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F));
                // In full-upgrade mode the converter has already migrated passwords during load,
                // so only the status is read here.
                migration = request.MigratePasswordsOnly
                    ? ProjectWriteProtocol.MigrateLocalPasswords(project)
                    : ProjectWriteProtocol.ReadPasswordMigrationStatus(project);
                UpgradeProgress.Report(request.OperationId, "verifying");
                ProjectUpgradeStatus final = ProjectUpgradeConverter.ReadStatus(project);
                // This check runs after the load; throwing here reaches the catch, which completes
                // the operation as failed.
                if (final.RequiresUpgrade || final.IsNewer)
                    throw new InvalidOperationException("Project schema upgrade did not reach the current schema.");
                // The refresh happens only after verification, so the server's project info
                // reflects the upgraded folder.
                ServerProjectInfoCentral.RefreshProject(
                    project.BaseFolderPath?.FullName,
                    Am);
            }
            message = ProjectWriteProtocol.DescribePasswordMigrationStatus(migration);
            // A full upgrade counts as complete whatever the password state; password-only mode is
            // complete only when migration reports Complete.
            complete = !request.MigratePasswordsOnly ||
                migration == ProjectPasswordMigrationStatus.Complete;
            if (!request.MigratePasswordsOnly)
                message = AdminWebLocalization.ProjectUpgradeSucceeded + " " + message;
            Logger.LogInformation(
                "Server administrator finished project maintenance for {ProjectUnique}; password status: {Status}",
                request.ProjectUnique,
                migration);
            return Json(UpgradeProgress.Complete(request.OperationId, complete, message));
        }
        catch (Exception exception)
        {
            // Every failure, from the open, the handler or the verification, still completes the
            // operation, so pollers get a final state.
            Logger.LogError(exception, "Project schema upgrade failed for {ProjectUnique}", request.ProjectUnique);
            return Json(UpgradeProgress.Complete(
                request.OperationId,
                false,
                AdminWebLocalization.ProjectUpgradeFailed));
        }
    }

    AdminProjectMaintenanceViewModel ReadProjectMaintenance(string projectUnique)
    {
        // The two sources are merged and grouped case-insensitively by unique id, and the first
        // entry's folder supplies the display name, falling back to the id. For example, "ABC"
        // registered and "abc" available produce one entry keyed "ABC".
        var projects = ServerProjectInfoCentral.GetRegisteredProjects()
            .Concat(GetAvailableProjectsSafely())
            .Where(project => !string.IsNullOrWhiteSpace(project.ProjectUniqueID))
            .GroupBy(project => project.ProjectUniqueID, StringComparer.OrdinalIgnoreCase)
            .Select(group => new AdminProjectMaintenanceEntry(
                group.Key,
                GetProjectDisplayName(group.First().BaseFolderPath) ?? group.Key))
            .OrderBy(project => project.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();
        AdminProjectFeatures features = null;
        ProjectPasswordMigrationStatus? passwordStatus = null;
        ProjectUpgradeStatus status = null;
        // An error passed through TempData from an earlier request takes precedence, because the
        // later assignments use ??=.
        string error = TempData["ProjectMaintenanceError"] as string;
        if (!string.IsNullOrWhiteSpace(projectUnique))
            try
            {
                status = ReadProjectSchemaStatus(projectUnique);
                // The project is opened only when its schema is exactly current; a null, newer or
                // outdated schema leaves features and password status null.
                if (status is { IsNewer: false, RequiresUpgrade: false })
                {
                    using FullLoadedProjectInfo opened = FullProjectLoader.GetInfoByUnique(
                        projectUnique,
                        Am,
                        new GetInfoOfProjectParameters
                        {
                            ThrowOnException = false
                        });
                    if (opened.Project is { } project)
                    {
                        features = AdminProjectFeatures.Read(project.Settings);
                        passwordStatus = ProjectWriteProtocol.ReadPasswordMigrationStatus(project);
                    }
                }
                // A null status means the project could not be resolved or has no connection
                // string.
                error ??= status == null
                    ? WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F
                    : null;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Project schema inspection failed for {ProjectUnique}", projectUnique);
                error ??= AdminWebLocalization.ProjectInspectionFailed;
            }
        return new AdminProjectMaintenanceViewModel
        {
            Projects = projects,
            ProjectUnique = projectUnique,
            ProjectName = projects.FirstOrDefault(project => string.Equals(project.ProjectUnique, projectUnique, StringComparison.OrdinalIgnoreCase))?.Name,
            Features = features,
            Status = status,
            PasswordMigrationStatus = passwordStatus,
            Error = error,
            Message = TempData["ProjectMaintenanceMessage"] as string
        };
    }

    /// <summary>
    /// Reads the schema status from the database without loading the project, so it also works on
    /// outdated schemas. It returns null for an unknown project or an empty connection string.
    /// </summary>
    ProjectUpgradeStatus ReadProjectSchemaStatus(string projectUnique)
    {
        ServerProjectInfo project =
            ServerProjectInfoCentral.GetProjectInfoByUniqueId(projectUnique, Am, false);
        if (string.IsNullOrWhiteSpace(project?.ConnectionString))
            return null;
        // The connection is created only to tell which provider the connection string targets, and
        // the provider name is chosen from its type.
        using var connection = ProjectDatabaseHelper.GetProjectConnection(project.ConnectionString);
        return ProjectUpgradeConverter.ReadStatus(
            new SmartConnectionString(
                project.ConnectionString,
                connection is VistaDB.Provider.VistaDBConnection
                    ? "VistaDB.NET20"
                    : "System.Data.SqlClient"));
    }

    /// <summary>
    /// Builds its own runtime host and project and loads the project folder with an upgrade hook
    /// attached. An unknown project or missing folder returns an info with no project, which the
    /// caller checks for.
    /// </summary>
    FullLoadedProjectInfo OpenForConfirmedProjectUpgrade(
        string projectUnique,
        bool allowSchemaUpgrade)
    {
        ServerProjectInfo project =
            ServerProjectInfoCentral.GetProjectInfoByUniqueId(projectUnique, Am, false);
        if (project?.BaseFolderPath == null)
            return new FullLoadedProjectInfo(null, null, false);
        FastWebApiHost host = CreateProjectRuntimeHost();
        var runtime = new Project(new ProjectCreationInformation
        {
            Context = ProjectContext.Create(host)
        });
        // The host and its bug-tracker module must point at the runtime before loading, because
        // the converter in the handler uses host.BugTrackerModule.
        host.SetCurrentProject(runtime);
        host.BugTrackerModule.Project = runtime;
        // Fires during Load: it returns when the schema is current, throws in password-only mode,
        // and otherwise upgrades the database and migrates passwords.
        EventHandler<ProjectCheckOpenEventArgs> allow = delegate
        {
            if (!ProjectUpgradeConverter.ReadStatus(runtime).RequiresUpgrade)
                return;
            if (!allowSchemaUpgrade)
                throw new InvalidOperationException("Password migration requires the current project schema.");
            using var converter = new ProjectUpgradeConverter(runtime, host.BugTrackerModule, false);
            converter.UpgradeDatabaseAndMigratePasswords();
        };
        runtime.CheckOpen.Add(allow);
        try
        {
            runtime.Load(new System.IO.DirectoryInfo(project.BaseFolderPath));
            return new FullLoadedProjectInfo(host, runtime, false);
        }
        catch
        {
            // On failure the partly loaded runtime is closed before the exception is rethrown; on
            // success the returned info owns it and the caller disposes it.
            runtime.Close(null, false);
            throw;
        }
        finally
        {
            // Keeps the handler delegate reachable until Load has finished.
            GC.KeepAlive(allow);
        }
    }
}
