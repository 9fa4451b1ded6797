/*
 * Gives anonymous guests access to a release acceptance invitation: a guest trades the invitation
 * secret for a session ticket, then views the review and submits an answer. Before any action
 * runs, security headers are applied, and a request over insecure transport gets the unavailable
 * view instead. Exchange checks the secret under a login-protection attempt and stores it in the
 * session; Index and Respond read that ticket back, reload the project and reread the guest review
 * with the stored secret on every request. Expected failures are logged and rendered as the same
 * unavailable view.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.ViewModels;
using SybeNix.WebLoginProtection;
using System.IO;

namespace SybeNix.WebMvcApplication.Controllers;

/// <summary>
/// The route constraints make both ids GUIDs, and responses are marked not to be cached or stored.
/// </summary>
[AllowAnonymous]
[Route("acceptance/{projectId:guid}/{invitationId:guid}")]
[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
public sealed class AcceptanceInvitationController(
    IHttpContextAccessor accessor,
    IAppSettings settings,
    IProjectAppRepositories repositories,
    IAppEnvironment environment,
    IMemoryCaching caching,
    ILogger<AcceptanceInvitationController> logger,
    AcceptanceInvitationSession sessions,
    LoginProtectionService protection) : Controller {
    /// <summary>
    /// Every action renders this one view; the view model's Exchange, Guest and Error values decide
    /// what it shows.
    /// </summary>
    private const string GuestView = "~/Views/AcceptanceInvitation/Index.cshtml";
    /// <summary>
    /// A new store comes with each controller instance, and every read or write of the invitation
    /// goes through it with the project and the secret.
    /// </summary>
    private readonly ReleaseAcceptanceInvitationStore store = new();
    /// <summary>
    /// Headers are applied before the transport check, so the refusal carries them too. Setting
    /// context.Result means the action itself is not run.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context) {
        AcceptanceInvitationSecurityMiddleware.ApplyHeaders(this.Response);
        if (!AcceptanceInvitationSession.IsSecureTransport(this.Request)) {
            context.Result = this.Unavailable();
        }
        base.OnActionExecuting(context);
    }

    /// <summary>
    /// The bare invitation route redirects to the review page, with route values built from the
    /// settings.
    /// </summary>
    [HttpGet]
    public IActionResult LegacyIndex(Guid projectId, Guid invitationId) =>
        this.RedirectToAction(nameof(this.Index),
            AcceptanceInvitationNavigation.RouteValues(projectId, invitationId, settings));
    /// <summary>
    /// The method-preserving redirect keeps the POST and its form body, so the request reaches
    /// Exchange as a POST.
    /// </summary>
    [HttpPost("exchange")][ValidateAntiForgeryToken][RequestSizeLimit(8192)]
    public IActionResult LegacyExchange(Guid projectId, Guid invitationId) =>
        this.RedirectToActionPreserveMethod(nameof(this.Exchange), null,
            AcceptanceInvitationNavigation.RouteValues(projectId, invitationId, settings));
    [HttpPost("response")][ValidateAntiForgeryToken][RequestSizeLimit(65536)]
    public IActionResult LegacyRespond(Guid projectId, Guid invitationId) =>
        this.RedirectToActionPreserveMethod(nameof(this.Respond), null,
            AcceptanceInvitationNavigation.RouteValues(projectId, invitationId, settings));
    /// <summary>
    /// With no session ticket, the view shows the secret exchange form. With a ticket, the review
    /// is reread using the stored secret.
    /// </summary>
    [HttpGet("review")]
    public IActionResult Index(Guid projectId, Guid invitationId) {
        AcceptanceInvitationSession.Ticket? ticket = sessions.Read(this.HttpContext, projectId, invitationId);
        if (ticket == null) {
            return this.View(GuestView, new AcceptanceInvitationViewModel {
                Exchange = true,
                ProjectId = projectId,
                InvitationId = invitationId
            });
        }
        try {
            using FullLoadedProjectInfo info = this.Load(projectId);
            return info.Project == null
                ? this.Unavailable()
                : this.View(GuestView, new AcceptanceInvitationViewModel {
                    ProjectId = projectId,
                    InvitationId = invitationId,
                    Guest = this.store.ReadGuest(info.Project, invitationId, ticket.Secret)
                });
        }
        catch (Exception exception) when (Expected(exception)) {
            LogRejected(exception);
            return this.Unavailable();
        }
    }

    /// <summary>
    /// The attempt key joins both ids in "N" form with the client address, or "unknown" if there is
    /// none, so throttling is per invitation and address.
    /// </summary>
    [HttpPost("review/exchange")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(8192)]
    public IActionResult Exchange(Guid projectId, Guid invitationId, string secret) {
        using LoginAttempt? attempt = protection.Begin("acceptance-invitation",
            projectId.ToString("N") + ":" + invitationId.ToString("N"),
            this.HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown");
        // Reject writes to the response first; passing true keeps the status it set instead of
        // overwriting it with 404.
        if (!attempt.IsAllowed) {
            WebLoginProtectionIntegration.Reject(this.Response, attempt);
            return this.Unavailable(true);
        }
        try {
            // Blank secrets or secrets over 256 characters fail the attempt without loading the
            // project, for example a 300-character string.
            if (string.IsNullOrWhiteSpace(secret) || secret.Length > 256) {
                attempt.Complete(false);
                return this.Unavailable();
            }
            using FullLoadedProjectInfo info = this.Load(projectId);
            if (info.Project == null) {
                attempt.Complete(false);
                return this.Unavailable();
            }
            // This read is the check on the secret. Any Expected exception it throws goes to the
            // catch and is counted as a failed attempt.
            ReleaseAcceptanceGuestReview validated = this.store.ReadGuest(info.Project, invitationId, secret);
            // Completing the attempt can still refuse success; in that case no session is written.
            if (!attempt.Complete(true)) {
                return this.Unavailable();
            }
            // The session ticket expires when the invitation review expires.
            sessions.Write(this.HttpContext, projectId, invitationId, secret, validated.ExpiresUtc);
            return this.RedirectToAction(nameof(this.Index),
                AcceptanceInvitationNavigation.RouteValues(projectId, invitationId, settings));
        }
        catch (Exception exception) when (Expected(exception)) {
            LogRejected(exception);
            attempt.Complete(false);
            return this.Unavailable();
        }
    }

    [HttpPost("review/response")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(65536)]
    public IActionResult Respond(Guid projectId, Guid invitationId, AcceptanceInvitationResponseRequest request) {
        // Without a ticket, the request is refused before the project is loaded.
        AcceptanceInvitationSession.Ticket? ticket = sessions.Read(this.HttpContext, projectId, invitationId);
        if (ticket == null) {
            return this.Unavailable();
        }
        try {
            using FullLoadedProjectInfo info = this.Load(projectId);
            if (info.Project == null) {
                return this.Unavailable();
            }
            // The review is read before validation so that invalid input can be shown again
            // alongside the current review.
            ReleaseAcceptanceGuestReview review = this.store.ReadGuest(info.Project, invitationId, ticket.Secret);
            // Open points are split on CR or LF, trimmed, and emptied of blank lines, so
            // "a\r\n\r\n b " gives ["a","b"].
            string[] points = (request.OpenPoints ?? "")
                .Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // The answer needs confirmation, a non-empty RequestId and one of three outcomes. The
            // comment may be at most 4000 characters, with at most 100 points of up to 2000
            // characters each. A conditional approval must have open points.
            if (!this.ModelState.IsValid || !request.Confirm || request.RequestId == Guid.Empty ||
                request.Outcome is not (ReleaseAcceptanceOutcome.Approved or ReleaseAcceptanceOutcome.ApprovedWithConditions or ReleaseAcceptanceOutcome.Rejected)
                || request.Comment?.Length > 4000 || points.Length > 100 || points.Any(point => point.Length > 2000)
                || request.Outcome == ReleaseAcceptanceOutcome.ApprovedWithConditions && string.IsNullOrWhiteSpace(request.OpenPoints)) {
                // The same RequestId is passed back so that the resubmitted form keeps it.
                return this.View(GuestView, new AcceptanceInvitationViewModel {
                    Guest = review,
                    ProjectId = projectId,
                    InvitationId = invitationId,
                    RequestId = request.RequestId,
                    Error = AcceptanceInvitationLocalization.Get("ResponseRequired")
                });
            }
            ReleaseAcceptanceInvitationResponse answered = this.store.Respond(info.Project, invitationId,
                ticket.Secret, new ReleaseAcceptanceInvitationReply(request.RequestId, request.Outcome!.Value,
                    request.Comment, points));
            // The notification key joins the invitation id and the answered request id.
            NotificationChannelPublisher.Release("acceptance_answered",
                info.Project, review.Review.TargetName, null, "acceptance:" + invitationId.ToString("N") + ":" +
                    answered.RequestId.ToString("N"));
            return this.RedirectToAction(nameof(this.Index),
                AcceptanceInvitationNavigation.RouteValues(projectId, invitationId, settings));
        }
        catch (Exception exception) when (Expected(exception)) {
            LogRejected(exception);
            return this.Unavailable();
        }
    }
    /// <summary>
    /// A new ProjectAppManager is built on each call. With ThrowOnException false, a missing
    /// project shows up as info.Project being null and is not thrown.
    /// </summary>
    private FullLoadedProjectInfo Load(Guid projectId) => FullProjectLoader.GetInfoByUnique(projectId.ToString("D"),
        new ProjectAppManager(accessor, settings, repositories, environment, logger, caching),
        new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });
    /// <summary>
    /// Unless preserveStatus is true, the response becomes 404 and the view gets only a localized
    /// error.
    /// </summary>
    private IActionResult Unavailable(bool preserveStatus = false) {
        if (!preserveStatus) {
            this.Response.StatusCode = StatusCodes.Status404NotFound;
        }
        return this.View(GuestView, new AcceptanceInvitationViewModel {
            Error = AcceptanceInvitationLocalization.Get("Unavailable")
        });
    }

    /// <summary>
    /// Only these exception types become the unavailable view; any other exception is not caught by
    /// the actions.
    /// </summary>
    private static bool Expected(Exception exception) => exception is
        UnauthorizedAccessException or ReleaseReviewConflictException or
        SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException or
        InvalidDataException or JsonException or Newtonsoft.Json.JsonException or ArgumentException;
    /// <summary>
    /// The exception is logged as a warning under one fixed message.
    /// </summary>
    private void LogRejected(Exception exception) => logger.LogWarning(exception,
        "Acceptance guest request rejected.");
}
