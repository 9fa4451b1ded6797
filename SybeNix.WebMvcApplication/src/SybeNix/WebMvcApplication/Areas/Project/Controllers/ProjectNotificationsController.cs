/*
 * Serves the project-area notification pages: a list filtered by kind, the menu partial, opening
 * one notification to follow its link, marking all as read, and viewing and saving delivery
 * preferences with the digest opt-in. Every action runs its body through InProject, which checks
 * model state, resolves the current project and active user, refuses shared demo visitors, and
 * maps denied access and pending schema upgrades to responses. Notification reads and writes go
 * through ProjectNotificationService, while the digest opt-in lives in NotificationDigestStore,
 * resolved per request. DigestUnavailableReason is shared by the preferences page and the save
 * action, so both apply the same checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NToastNotify;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Code.Notifications;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Notifications;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// NoStore keeps browsers and proxies from caching these responses, so read state and
    /// preferences are fetched again on each request.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/notifications")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class ProjectNotificationsController : ProjectMvcBaseController
    {
        public ProjectNotificationsController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings,
            Code.Services.IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<ProjectNotificationsController> logger,
            IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature) : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger,
            toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        [HttpGet("")]
        public Task<IActionResult> Index(NotificationKind? kind, int beforeId = 0)
        {
            return InProject((project, user) =>
            {
                // Model binding accepts numeric enum values that have no declared member (for
                // example kind=999), so Enum.IsDefined rejects them here rather than passing them
                // on to Read.
                if (beforeId < 0 || (kind.HasValue && !Enum.IsDefined(kind.Value)))
                    return BadRequest();

                // The current filter and beforeId go to the view through ViewData, alongside at
                // most 30 notifications returned by Read.
                ViewData["ProjectName"] = project.Name;
                ViewData["NotificationKind"] = kind;
                ViewData["NotificationBefore"] = beforeId;
                return View(ProjectNotificationService.Read(project, user, kind, beforeId, 30));
            });
        }

        [HttpGet("menu")]
        public Task<IActionResult> Menu()
        {
            return InProject((project, user) =>
            {
                // The menu uses the same Read call with no kind filter, beforeId 0 and the same
                // limit of 30.
                return PartialView("_MenuItems", ProjectNotificationService.Read(project, user, null, 0, 30));
            });
        }

        [HttpPost("{id:int}/open")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> Open(int id)
        {
            return InProject((project, user) =>
            {
                var notification = ProjectNotificationService.Open(project, user, id);
                // The stored target must be a local URL and start with /project/; a local path
                // such as /admin/x passes IsLocalUrl but fails the prefix check, and either
                // failure answers NotFound instead of redirecting.
                if (notification == null || !Url.IsLocalUrl(notification.TargetPath) ||
                    !notification.TargetPath.StartsWith("/project/", StringComparison.OrdinalIgnoreCase))
                    return NotFound();

                // Prefixing "~" makes Url.Content resolve the path against the application's base
                // path, and LocalRedirect throws if the result is not local.
                return LocalRedirect(Url.Content("~" + notification.TargetPath));
            });
        }

        [HttpPost("mark-all-read")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> MarkAllRead(NotificationKind? kind)
        {
            return InProject((project, user) =>
            {
                if (kind.HasValue && !Enum.IsDefined(kind.Value))
                    return BadRequest();

                // kind is validated, but it is only used for the redirect back to the filtered
                // list; MarkAllRead itself is called without it.
                ProjectNotificationService.MarkAllRead(project, user);
                // Ajax callers get 204 and no toast; normal form posts get a toast and a redirect.
                if (IsAjaxRequest)
                    return NoContent();

                ToastNotification.Erfolg(ProjectNotificationLocalization.Get("AllRead"));
                return RedirectToAction(nameof(Index), new { kind });
            });
        }

        [HttpGet("preferences")]
        public Task<IActionResult> Preferences()
        {
            return InProject((project, user) =>
            {
                ViewData["ProjectName"] = project.Name;
                // Enum.GetValues lists every member, so two members sharing one numeric value
                // would appear twice and make ToDictionary throw on the duplicate key; Distinct
                // prevents that.
                var channels = Enum.GetValues<NotificationKind>().Distinct().ToDictionary(
                    kind => kind,
                    kind => ProjectNotificationService.GetChannels(project, user, kind));
                var digestEnabled = HttpContext.RequestServices.GetRequiredService<NotificationDigestStore>()
                    .IsEnabled(project.UniqueID, user.UniqueID);
                // Active can return null when the project has no digest schedule; the schedule
                // text and time zone below are then null.
                var digest = NotificationDigestSchedule.Active(HttpContext.RequestServices, project.UniqueID);
                var unavailableReason = DigestUnavailableReason(project, user, digest);
                return View(new NotificationPreferencesPage(
                    channels,
                    digestEnabled,
                    unavailableReason,
                    digest is null ? null : ScheduleDisplay.Describe(digest),
                    digest is null ? null : TimeZoneInfo.TryFindSystemTimeZoneById(digest.TimeZoneId, out var timeZone)
                        ? timeZone.DisplayName
                        : digest.TimeZoneId));
            });
        }

        [HttpPost("preferences")]
        [ValidateAntiForgeryToken]
        public Task<IActionResult> SavePreferences(Dictionary<NotificationKind, NotificationChannels> channels, bool? digestEnabled = null,
            bool? originalDigestEnabled = null)
        {
            return InProject((project, user) =>
            {
                var values = Enum.GetValues<NotificationKind>().Distinct().ToArray();
                // The post must hold exactly one entry for each kind. ReminderDue may use only
                // ProjectBell, and the other kinds ProjectBell and/or Mail. For example,
                // ReminderDue set to Mail leaves Mail after masking with ~ProjectBell, which is
                // nonzero, so the request is rejected.
                if (channels == null || channels.Count != values.Length || values.Any(kind => !channels.TryGetValue(kind, out var value) ||
                    (value & ~(kind == NotificationKind.ReminderDue
                        ? NotificationChannels.ProjectBell
                        : NotificationChannels.ProjectBell | NotificationChannels.Mail)) != 0))
                    return BadRequest();
                ProjectNotificationService.SetChannels(project, user, channels);
                // The digest setting changes only when both the requested and original values are
                // posted and they differ, so a form without the toggle leaves the stored opt-in as
                // it is.
                if (digestEnabled is bool requestedDigest && originalDigestEnabled is bool originalDigest && requestedDigest != originalDigest)
                {
                    var digest = NotificationDigestSchedule.Active(HttpContext.RequestServices, project.UniqueID);
                    // Enabling is checked again against the current state; the channels are
                    // already saved at this point, so only the digest change is refused. Turning
                    // the digest off is not checked.
                    if (requestedDigest && DigestUnavailableReason(project, user, digest) != null)
                    {
                        ToastNotification.Warn(ProjectNotificationLocalization.Get("DigestUnavailableAfterSave"));
                        return RedirectToAction(nameof(Preferences));
                    }

                    // The current UI culture name is stored along with the opt-in.
                    HttpContext.RequestServices.GetRequiredService<NotificationDigestStore>()
                        .SetEnabled(project.UniqueID, user.UniqueID, requestedDigest, CultureInfo.CurrentUICulture.Name);
                }

                ToastNotification.Erfolg(ProjectNotificationLocalization.Get("PreferencesSaved"));
                return RedirectToAction(nameof(Preferences));
            });
        }

        /// <summary>
        /// Returns a localization key explaining why the digest cannot be offered, or null when it
        /// can. The checks run in order, so a user without a valid e-mail address gets
        /// "DigestUnavailableMail" even when SMTP and the schedule are also missing.
        /// </summary>
        private static string DigestUnavailableReason(Runtime.Code.BusinessLogic.Projects.Project project, User user, ScheduledJob schedule)
        {
            if (!System.Net.Mail.MailAddress.TryCreate(user.EMail, out _))
                return "DigestUnavailableMail";
            if (!project.Settings.IsSmtpClientConfigured || StatusShareDelivery.TrustedBase(project) == null)
                return "DigestUnavailableDelivery";
            return schedule == null ? "DigestUnavailable" : null;
        }

        private Task<IActionResult> InProject(Func<Runtime.Code.BusinessLogic.Projects.Project, User, IActionResult> operation)
        {
            return DoCallExceptionWrapped(async () =>
            {
                if (!ModelState.IsValid)
                    return BadRequest();

                var project = this.GetCurrentProject();
                var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
                // Shared visitors of the public demo are refused even when they map to an active
                // user.
                if (project == null || user == null || !user.IsActive || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                    return HttpForbiddenResult();

                // The operation scope stays open while the operation runs and is disposed when the
                // wrapper returns.
                using var operationScope = new ProjectRequestOperationScope(HttpContext, project, user.ID);
                try
                {
                    // The operation runs synchronously; exceptions other than the two caught here
                    // propagate to DoCallExceptionWrapped.
                    return operation(project, user);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.LogInformation(ex, "Notification access was denied for the current project session.");
                    return HttpForbiddenResult();
                }
                catch (ProjectSchemaUpgradeRequiredException ex)
                {
                    Logger.LogInformation(ex, "The project schema must be upgraded before accessing notifications.");
                    return Conflict(WorkflowText.AdminWeb_ProjectUpgradeRequired);
                }
            });
        }
    }
}
