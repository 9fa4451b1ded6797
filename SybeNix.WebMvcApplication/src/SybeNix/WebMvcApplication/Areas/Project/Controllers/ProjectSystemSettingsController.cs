/*
 * Serves a project's system-settings page as HTML and offers JSON endpoints to save settings,
 * refresh the model, read the change log and clear it. Every action runs inside
 * DoCallExceptionWrapped and follows the same guard order: resolve the current project, look up
 * the current user through that project's user manager, then check permissions. Reads need only
 * CanViewProjectSystemSettings, while Save and ClearChangeLog also need
 * CanManageProjectSystemSettings. CreateModel builds the one view model used by Index, Save and
 * Refresh, so the page and the JSON responses have the same shape.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using ProjectExtensions = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions;

/// <summary>
/// The "project" policy applies to every action before the action's own role checks run.
/// </summary>
[Authorize(Policy = "project")]
[Route("project/system-settings")]
[Area("Project")]
public sealed class ProjectSystemSettingsController : ProjectMvcBaseController
{
    /// <summary>
    /// These tokens are compared with the trimmed, lower-cased mode from Save. CreateModel also
    /// sends them as option Ids, so the client posts back the same strings it received.
    /// </summary>
    private const string AlternativeConnectionStringModeKeep = "keep";
    private const string AlternativeConnectionStringModeSet = "set";
    private const string AlternativeConnectionStringModeClear = "clear";

    public ProjectSystemSettingsController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectSystemSettingsController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
        : base(
            httpContextAccessor,
            environment,
            settings,
            repositories,
            authorizationService,
            logger,
            toastNotification,
            viewRenderer,
            webHostEnvironment,
            memoryCaching,
            anonymousIdFeature)
    {
    }

    /// <summary>
    /// Only view permission is checked here, so a user who may view but not manage still gets the
    /// page; the model's CanManageProjectSettings tells the view whether editing is allowed.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index()
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = ProjectExtensions.GetCurrentProject(this);
            if (project == null)
            {
                return ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            if (user == null)
            {
                return UserNotFound(null);
            }

            // Unlike the JSON endpoints, this action answers a denied user with
            // HttpForbiddenResult rather than a JSON 403 body.
            if (!CanViewProjectSystemSettings(user))
            {
                return HttpForbiddenResult();
            }

            var model = CreateModel(project, user);
            return View("~/Areas/Project/Views/ProjectSystemSettings/Index.cshtml", model);
        });
    }

    [HttpPost("save")]
    [Produces("application/json")]
    public IActionResult Save([FromBody] ProjectSystemSettingsSaveRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = ProjectExtensions.GetCurrentProject(this);
            if (project == null)
            {
                return ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            if (user == null)
            {
                return UserNotFound(null);
            }

            // The || short-circuits, so CanManageProjectSystemSettings is reached only for a user
            // who already holds a viewing role.
            if (!CanViewProjectSystemSettings(user) || !CanManageProjectSystemSettings(project, user))
            {
                return JsonForbidden();
            }

            // The body is checked after the permission checks, so an unauthorized caller with an
            // empty body gets 403 rather than a validation error.
            if (request == null)
            {
                return JsonError(WebUiRes.UiTheSystemSettingsCouldNotBeSaved_Manual);
            }

            // A missing mode falls back to "keep". For example, " SET " becomes "set", while an
            // unknown value such as "replace" fails the next check.
            string alternativeConnectionStringMode =
                (request.AlternativeConnectionStringMode ?? AlternativeConnectionStringModeKeep)
                .Trim()
                .ToLowerInvariant();
            if (!IsValidAlternativeConnectionStringMode(alternativeConnectionStringMode))
            {
                return JsonError(WebUiRes.UiTheAlternativeConnectionStringModeIsInvalid_Manual);
            }

            // Only "set" needs a non-blank string. "clear" ignores whatever string was submitted.
            if (alternativeConnectionStringMode == AlternativeConnectionStringModeSet &&
                string.IsNullOrWhiteSpace(request.AlternativeConnectionString))
            {
                return JsonError(WebUiRes.UiTheAlternativeConnectionStringIsRequired_Manual);
            }

            // All validation happens above, so a rejected request leaves every setting as it was.
            project.Settings.PreventXss = request.PreventXss;
            project.Settings.AllowProjectManagerEditProjectSettings = request.AllowProjectManagerEditProjectSettings;
            project.Settings.EnableExperimentalPerformanceOptimizationFeatures =
                request.EnableExperimentalPerformanceOptimizationFeatures;
            project.Settings.EnableChangeLog = request.EnableChangeLog;
            project.Settings.RawAlternativeResourcesFolderPath =
                NormalizeOptionalText(request.AlternativeResourcesFolderPath);
            // This Store covers only the fields set directly on project.Settings.
            // ConfigurationSettings has its own Store call below.
            project.Settings.Store();

            project.Settings.ConfigurationSettings.AlternativeTitle = NormalizeOptionalText(request.AlternativeTitle);
            project.Settings.ConfigurationSettings.EnableStateImageBackgroundQueuing =
                request.EnableStateImageBackgroundQueuing;
            project.Settings.ConfigurationSettings.Store();

            // No Store call follows this assignment on the property grid provider.
            project.Settings.PropertyGridProvider.Version = NormalizeOptionalText(request.Version);

            // The model is built before the connection-string change is applied, so its configured
            // flag and provider name still show the old state. The block below overwrites them for
            // "set" and "clear".
            var refreshedModel = CreateModel(project, user);
            ApplyAlternativeConnectionStringSettings(
                project,
                request,
                alternativeConnectionStringMode);
            // For "set" the model reports configured true and the trimmed submitted provider name.
            // For "clear" it reports false and an empty name. For "keep" it keeps the values
            // CreateModel read.
            if (alternativeConnectionStringMode != AlternativeConnectionStringModeKeep)
            {
                refreshedModel.AlternativeConnectionStringConfigured =
                    alternativeConnectionStringMode == AlternativeConnectionStringModeSet;
                refreshedModel.AlternativeConnectionStringProviderName =
                    alternativeConnectionStringMode == AlternativeConnectionStringModeSet
                        ? NormalizeOptionalText(request.AlternativeConnectionStringProviderName)
                        : string.Empty;
            }

            return Json(new
            {
                success = true,
                message = WebUiRes.UiSystemSettingsSaved_Manual,
                model = refreshedModel
            });
        });
    }

    /// <summary>
    /// Returns the raw change log and its entry count. Only view permission is required, and
    /// nothing is changed.
    /// </summary>
    [HttpGet("change-log")]
    [Produces("application/json")]
    public IActionResult ChangeLog()
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = ProjectExtensions.GetCurrentProject(this);
            if (project == null)
            {
                return ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            if (user == null)
            {
                return UserNotFound(null);
            }

            if (!CanViewProjectSystemSettings(user))
            {
                return JsonForbidden();
            }

            return Json(new
            {
                success = true,
                changeLog = project.ChangeLogManager.GetRawChangeLog(),
                changeLogSize = project.ChangeLogManager.GetChangeLogSize()
            });
        });
    }

    /// <summary>
    /// Rebuilds the model from the project's current settings without changing anything, for
    /// clients that want to reload the form.
    /// </summary>
    [HttpGet("refresh")]
    [Produces("application/json")]
    public IActionResult Refresh()
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = ProjectExtensions.GetCurrentProject(this);
            if (project == null)
            {
                return ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            if (user == null)
            {
                return UserNotFound(null);
            }

            if (!CanViewProjectSystemSettings(user))
            {
                return JsonForbidden();
            }

            return Json(new
            {
                success = true,
                message = WebUiRes.UiSystemSettingsRefreshed_Manual,
                model = CreateModel(project, user)
            });
        });
    }

    /// <summary>
    /// Clearing needs manage permission. The size is read again after ClearChangeLog, so the
    /// response carries whatever count the manager reports afterwards.
    /// </summary>
    [HttpPost("change-log/clear")]
    [Produces("application/json")]
    public IActionResult ClearChangeLog()
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = ProjectExtensions.GetCurrentProject(this);
            if (project == null)
            {
                return ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            if (user == null)
            {
                return UserNotFound(null);
            }

            if (!CanViewProjectSystemSettings(user) || !CanManageProjectSystemSettings(project, user))
            {
                return JsonForbidden();
            }

            project.ChangeLogManager.ClearChangeLog();
            return Json(new
            {
                success = true,
                message = WebUiRes.UiChangeLogCleared_Manual,
                changeLogSize = project.ChangeLogManager.GetChangeLogSize()
            });
        });
    }

    /// <summary>
    /// A null user yields false without calling HasRole. Otherwise the user is checked against the
    /// Administrator and ProjectManager roles.
    /// </summary>
    internal static bool CanViewProjectSystemSettings(SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        return user != null && user.HasRole(
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.Administrator,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.ProjectManager);
    }

    /// <summary>
    /// A new ProjectUserActionsController is built for each call, and the decision rests entirely
    /// on its CanEditProjectSettings. This method does not check for a null user itself; every
    /// caller has already passed a non-null user.
    /// </summary>
    internal static bool CanManageProjectSystemSettings(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        ProjectUserActionsController projectUserActionsController = new(project, user);
        return projectUserActionsController.CanEditProjectSettings();
    }

    /// <summary>
    /// Converts null text settings to empty strings so the view and JSON never carry null for them.
    /// It also adds the change-log count and a fixed list of three mode options.
    /// </summary>
    private static ProjectSystemSettingsIndexViewModel CreateModel(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        var configurationSettings = project.Settings.ConfigurationSettings;
        var propertyGridProvider = project.Settings.PropertyGridProvider;

        // Only whether an alternative connection string exists is exposed, as a flag from the raw
        // configuration value; the string itself is not placed in the model.
        var model = new ProjectSystemSettingsIndexViewModel
        {
            CanManageProjectSettings = CanManageProjectSystemSettings(project, user),
            PreventXss = project.Settings.PreventXss,
            AllowProjectManagerEditProjectSettings = project.Settings.AllowProjectManagerEditProjectSettings,
            EnableExperimentalPerformanceOptimizationFeatures =
                project.Settings.EnableExperimentalPerformanceOptimizationFeatures,
            EnableChangeLog = project.Settings.EnableChangeLog,
            ChangeLogEntryCount = project.ChangeLogManager.GetChangeLogSize(),
            AlternativeResourcesFolderPath = project.Settings.RawAlternativeResourcesFolderPath ?? string.Empty,
            ConfigurationVersion = configurationSettings.Version ?? string.Empty,
            CommandTimeoutSeconds = configurationSettings.CommandTimeoutSeconds,
            AlternativeConnectionStringConfigured =
                !string.IsNullOrWhiteSpace(configurationSettings.RawAlternativeConnectionString),
            AlternativeConnectionStringProviderName =
                propertyGridProvider.AlternativeConnectionStringProviderName ?? string.Empty,
            AlternativeConnectionStringModeOptions = new List<ProjectSystemSettingsConnectionStringModeOptionViewModel>
            {
                new ProjectSystemSettingsConnectionStringModeOptionViewModel
                {
                    // The options keep the order keep, set, clear, and each Id matches a mode
                    // constant that Save accepts.
                    Id = AlternativeConnectionStringModeKeep,
                    Text = WebUiRes.UiKeepExistingAlternativeConnectionString_Manual
                },
                new ProjectSystemSettingsConnectionStringModeOptionViewModel
                {
                    Id = AlternativeConnectionStringModeSet,
                    Text = WebUiRes.UiReplaceAlternativeConnectionString_Manual
                },
                new ProjectSystemSettingsConnectionStringModeOptionViewModel
                {
                    Id = AlternativeConnectionStringModeClear,
                    Text = WebUiRes.UiClearAlternativeConnectionString_Manual
                }
            },
            AlternativeTitle = configurationSettings.AlternativeTitle ?? string.Empty,
            EnableStateImageBackgroundQueuing = configurationSettings.EnableStateImageBackgroundQueuing
        };
        return model;
    }

    /// <summary>
    /// Turns null into an empty string and trims whitespace; for example, "  v2 " becomes "v2". It
    /// is used for paths, titles, the version and provider names.
    /// </summary>
    private static string NormalizeOptionalText(string value)
    {
        return (value ?? string.Empty).Trim();
    }

    /// <summary>
    /// The comparison is exact and case-sensitive, which is why Save trims and lower-cases the mode
    /// before calling this.
    /// </summary>
    private static bool IsValidAlternativeConnectionStringMode(string value)
    {
        return value == AlternativeConnectionStringModeKeep ||
               value == AlternativeConnectionStringModeSet ||
               value == AlternativeConnectionStringModeClear;
    }

    private static void ApplyAlternativeConnectionStringSettings(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectSystemSettingsSaveRequest request,
        string mode)
    {
        // With "keep", both provider fields stay unchanged no matter what the request carries.
        if (mode == AlternativeConnectionStringModeKeep)
        {
            return;
        }

        SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties.ProjectSettingsPropertyGridProvider propertyGridProvider =
            project.Settings.PropertyGridProvider;

        // With "set", the provider name is trimmed, but the connection string is assigned exactly
        // as submitted.
        if (mode == AlternativeConnectionStringModeSet)
        {
            propertyGridProvider.AlternativeConnectionStringProviderName =
                NormalizeOptionalText(request.AlternativeConnectionStringProviderName);
            propertyGridProvider.AlternativeConnectionString = request.AlternativeConnectionString;
            return;
        }

        // Only "clear" reaches this point, because the mode was validated earlier; both fields are
        // set to empty strings.
        propertyGridProvider.AlternativeConnectionStringProviderName = string.Empty;
        propertyGridProvider.AlternativeConnectionString = string.Empty;
    }

    /// <summary>
    /// The response goes out with HTTP 200 and success false, so clients must read the flag rather
    /// than the status code.
    /// </summary>
    private IActionResult JsonError(string message)
    {
        return Json(new
        {
            success = false,
            message = message
        });
    }

    /// <summary>
    /// Unlike JsonError, this sets a real 403 status code while still sending the same success and
    /// message JSON shape.
    /// </summary>
    private IActionResult JsonForbidden()
    {
        return StatusCode(403, new
        {
            success = false,
            message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
        });
    }
}
