/*
 * Serves the project's mail and web-access settings page to project admins and owners, and accepts
 * JSON saves and refreshes for it. Each action first resolves the current project and then the
 * current user from that project's user manager, stopping with a not-found result if either is
 * missing, and only then checks roles. Save trims and validates the request, and returns at the
 * first failed check before any setting is touched. It then writes all values into the project's
 * settings object and calls Store once. Every action builds the same view model, which says
 * whether an SMTP password exists but never carries its value.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/mail-settings")]
    public sealed class ProjectMailSettingsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Password modes the client sends with a save. With keep the stored SMTP password stays as
        /// it is, set replaces it, and clear empties it. Save trims and lowercases the incoming
        /// mode before comparing it with these values.
        /// </summary>
        private const string PasswordModeKeep = "keep";
        private const string PasswordModeSet = "set";
        private const string PasswordModeClear = "clear";

        public ProjectMailSettingsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectMailSettingsController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // Viewing needs the ProjectAdmin or ProjectOwner role. A viewer who cannot edit
                // still gets the page, and CanManageProjectSettings in the model tells the view
                // which case applies.
                if (!CanViewProjectMailSettings(currentUser))
                {
                    return HttpForbiddenResult();
                }

                return View("~/Areas/Project/Views/ProjectMailSettings/Index.cshtml", CreateModel(project, currentUser));
            });
        }

        /// <summary>
        /// Failures are returned as JSON with IsSuccess false. Only a permission failure uses status
        /// 403; validation errors still return an OK status with a message.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectMailSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // Saving needs both the viewing role and the edit-settings right. A user with edit
                // rights but neither role is still refused with 403.
                if (!CanViewProjectMailSettings(currentUser) || !CanManageProjectMailSettings(project, currentUser))
                {
                    return JsonForbidden();
                }

                // This null check comes after the permission checks, so an unauthorized caller
                // with an empty body gets 403 rather than a validation message.
                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheMailSettingsCouldNotBeSaved_Manual);
                }

                // An empty URL is accepted and stored as empty. Any other value must be an
                // absolute http or https URL.
                string webAccessBaseUrl = (request.WebAccessBaseUrl ?? string.Empty).Trim();

                if (!IsValidWebAccessBaseUrl(webAccessBaseUrl))
                {
                    return JsonError(WebUiRes.UiTheWebAccessBaseUrlIsInvalid_Manual);
                }

                string defaultSenderAddress = (request.EMailDefaultSenderAddress ?? string.Empty).Trim();

                // The sender address is optional on its own, but it becomes required below as soon
                // as an SMTP server is given.
                if (defaultSenderAddress.Length > 0 && !StringHelper.IsValidEMailAddress(defaultSenderAddress))
                {
                    return JsonError(WebUiRes.UiTheEMailAddressIsInvalid_13E42224);
                }

                string smtpServer = (request.SmtpServer ?? string.Empty).Trim();

                if (smtpServer.Length > 0 && defaultSenderAddress.Length <= 0)
                {
                    return JsonError(WebUiRes.UiTheDefaultSenderAddressIsRequiredForSmtp_Manual);
                }

                // The range is checked on the raw value before normalizing. Zero passes, while -1
                // or 70000 are rejected.
                if (request.SmtpPort < 0 || request.SmtpPort > 65535)
                {
                    return JsonError(WebUiRes.UiTheSmtpPortIsInvalid_Manual);
                }

                // Ports 0 and 25 are both stored as 0. For example, 25 gives 0 and 587 stays 587.
                int smtpPort = NormalizeSmtpPort(request.SmtpPort);

                // A missing mode defaults to keep, and " SET " becomes "set" before validation.
                string passwordMode = (request.SmtpPasswordMode ?? PasswordModeKeep).Trim().ToLowerInvariant();

                if (!IsValidPasswordMode(passwordMode))
                {
                    return JsonError(WebUiRes.UiTheSmtpPasswordModeIsInvalid_Manual);
                }

                // Replace needs a non-empty password; it is stored exactly as entered.
                if (passwordMode == PasswordModeSet && string.IsNullOrEmpty(request.SmtpUserPassword))
                {
                    return JsonError(WebUiRes.UiTheSmtpPasswordIsRequired_Manual);
                }

                // Every check has passed here. All fields are assigned before the single Store
                // call, so a rejected request never leaves a partial change.
                project.Settings.WebAccessBaseUrl = webAccessBaseUrl;
                project.Settings.WarnTooOldBrowsers = request.WarnTooOldBrowsers;
                project.Settings.WarnTooOldBrowsersUserCanHidePermanently = request.WarnTooOldBrowsersUserCanHidePermanently;
                project.Settings.EMailDefaultSenderEnforce = request.EMailDefaultSenderEnforce;
                project.Settings.EMailDefaultSenderAddress = defaultSenderAddress;
                project.Settings.EMailDefaultSenderDisplayName = (request.EMailDefaultSenderDisplayName ?? string.Empty).Trim();
                project.Settings.SmtpServer = smtpServer;
                project.Settings.SmtpPort = smtpPort;
                project.Settings.SmtpEnableSsl = request.SmtpEnableSsl;
                project.Settings.SmtpUseDefaultCredentials = request.SmtpUseDefaultCredentials;
                project.Settings.SmtpUserName = (request.SmtpUserName ?? string.Empty).Trim();
                project.Settings.SmtpUserDomain = (request.SmtpUserDomain ?? string.Empty).Trim();

                // With keep neither branch runs and the old password stays. Because the model
                // never returns the password, the form can be resubmitted without the password
                // being known.
                if (passwordMode == PasswordModeSet)
                {
                    project.Settings.SmtpUserPassword = request.SmtpUserPassword;
                }
                else if (passwordMode == PasswordModeClear)
                {
                    project.Settings.SmtpUserPassword = string.Empty;
                }

                // The response model is built after Store from the same settings object, so the
                // client sees the values as saved and normalized, such as port 25 shown as 0.
                project.Settings.Store();

                return Json(new
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiMailSettingsSaved_Manual,
                    Model = CreateModel(project, currentUser)
                });
            });
        }

        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // Unlike Index, this uses the JSON 403 form, because the client reads IsSuccess
                // and Message from the response.
                if (!CanViewProjectMailSettings(currentUser))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiMailSettingsRefreshed_Manual,
                    Model = CreateModel(project, currentUser)
                });
            });
        }

        /// <summary>
        /// A null user yields false rather than an exception. Otherwise the user is checked against
        /// the admin and owner roles.
        /// </summary>
        internal static bool CanViewProjectMailSettings(User user)
        {
            return user != null && user.HasRole(UserRole.ProjectAdmin, UserRole.ProjectOwner);
        }

        /// <summary>
        /// Builds a new ProjectUserActionsController for this project and user on each call and
        /// leaves the edit-settings rule to it. CreateModel calls this again, so a save runs it
        /// twice.
        /// </summary>
        internal static bool CanManageProjectMailSettings(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            ProjectUserActionsController actions = new ProjectUserActionsController(project, user);
            return actions.CanEditProjectSettings();
        }

        /// <summary>
        /// Null string settings become empty strings in the model. HasSmtpUserPassword is true for
        /// any non-empty stored password. The option Ids are the same constants that Save accepts,
        /// so the select list and validation stay in step.
        /// </summary>
        private static ProjectMailSettingsIndexViewModel CreateModel(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectMailSettingsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectMailSettings(project, user),

                WebAccessBaseUrl = project.Settings.WebAccessBaseUrl ?? string.Empty,
                WarnTooOldBrowsers = project.Settings.WarnTooOldBrowsers,
                WarnTooOldBrowsersUserCanHidePermanently = project.Settings.WarnTooOldBrowsersUserCanHidePermanently,
                EMailDefaultSenderEnforce = project.Settings.EMailDefaultSenderEnforce,
                EMailDefaultSenderAddress = project.Settings.EMailDefaultSenderAddress ?? string.Empty,
                EMailDefaultSenderDisplayName = project.Settings.EMailDefaultSenderDisplayName ?? string.Empty,
                SmtpServer = project.Settings.SmtpServer ?? string.Empty,
                SmtpPort = project.Settings.SmtpPort,
                SmtpEnableSsl = project.Settings.SmtpEnableSsl,
                SmtpUseDefaultCredentials = project.Settings.SmtpUseDefaultCredentials,
                SmtpUserName = project.Settings.SmtpUserName ?? string.Empty,
                SmtpUserDomain = project.Settings.SmtpUserDomain ?? string.Empty,
                HasSmtpUserPassword = !string.IsNullOrEmpty(project.Settings.SmtpUserPassword),

                PasswordModeOptions = new System.Collections.Generic.List<ProjectMailSettingsPasswordModeOptionViewModel>
                {
                    new ProjectMailSettingsPasswordModeOptionViewModel
                    {
                        Id = PasswordModeKeep,
                        Text = WebUiRes.UiKeepExistingPassword_Manual
                    },

                    new ProjectMailSettingsPasswordModeOptionViewModel
                    {
                        Id = PasswordModeSet,
                        Text = WebUiRes.UiReplacePassword_Manual
                    },

                    new ProjectMailSettingsPasswordModeOptionViewModel
                    {
                        Id = PasswordModeClear,
                        Text = WebUiRes.UiClearPassword_Manual
                    }
                }
            };
        }

        private static bool IsValidWebAccessBaseUrl(string value)
        {
            if (value.Length <= 0)
            {
                return true;
            }

            return Uri.TryCreate(value, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Maps zero, negatives and 25 to 0, so port 25 and an unset port are stored the same way.
        /// Save has already rejected negatives before calling this.
        /// </summary>
        private static int NormalizeSmtpPort(int value)
        {
            if (value <= 0 || value == 25)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// Expects a value that is already trimmed and lowercased. Comparison is exact, so any
        /// other spelling is rejected.
        /// </summary>
        private static bool IsValidPasswordMode(string value)
        {
            return value == PasswordModeKeep
                || value == PasswordModeSet
                || value == PasswordModeClear;
        }

        /// <summary>
        /// The anonymous payload keeps the IsSuccess and Message shape that the client reads from
        /// every response.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                IsSuccess = false,
                Message = message
            });
        }

        /// <summary>
        /// Sends status 403 with the same IsSuccess and Message shape as JsonError, so the client
        /// can show the permission message in the usual way.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(403, new
            {
                IsSuccess = false,
                Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }
    }
}
