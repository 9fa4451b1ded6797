/*
 * Lets an anonymous guest view a project's shared status with a secret tied to one invitation.
 * Every action first gets the strict security headers, and over insecure transport its result is
 * replaced by the unavailable page. Exchange checks the posted secret under login-attempt
 * throttling, loads the project, validates the secret through the store, stores it in the
 * status-share session for eight hours and redirects to Index. Index reads that session ticket
 * back and renders the guest view with it. Expected failures all give the same 404 page, so the
 * causes look alike from outside.
 */
namespace SybeNix.WebMvcApplication.Controllers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.ViewModels;

[AllowAnonymous]
[Route("shared-status/{projectId:guid}/{invitationId:guid}")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class StatusShareGuestController(
    IHttpContextAccessor accessor,
    RuntimeWebMain.Services.IAppSettings settings,
    IProjectAppRepositories repositories,
    RuntimeWebMain.Services.IAppEnvironment environment,
    RuntimeWebMain.Services.IMemoryCaching caching,
    ILogger<StatusShareGuestController> logger,
    StatusShareSession sessions,
    SybeNix.WebLoginProtection.LoginProtectionService protection)
    : Controller
{
    /// <summary>
    /// Both the normal page and every error page render this one view.
    /// </summary>
    const string GuestView = "~/Views/StatusShareGuest/Index.cshtml";
    /// <summary>
    /// A new store exists for each controller instance, and so for each request.
    /// </summary>
    readonly StatusShareStore store = new();

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        AcceptanceInvitationSecurityMiddleware.ApplyHeaders(Response);
        // Setting context.Result stops the action from running, so no secret is read or checked
        // over insecure transport.
        if (!AcceptanceInvitationSession.IsSecureTransport(Request))
            context.Result = Unavailable();
        base.OnActionExecuting(context);
    }

    [HttpGet]
    public IActionResult Index(Guid projectId, Guid invitationId)
    {
        // Without a session ticket the view shows the secret entry form (Exchange = true) instead
        // of an error.
        var ticket = sessions.Read(HttpContext, projectId, invitationId);
        if (ticket == null)
            return View(GuestView, new StatusShareGuestViewModel { Exchange = true });
        try
        {
            using var loaded = Load(projectId);
            if (loaded.Project == null) return Unavailable();
            var model = new StatusShareGuestViewModel
            {
                Guest = store.ReadGuest(loaded.Project, invitationId, ticket.Secret)
            };
            return View(GuestView, model);
        }
        catch (Exception exception) when (Expected(exception))
        {
            LogRejected(exception);
            return Unavailable();
        }
    }

    [HttpPost("exchange")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(8192)]
    public IActionResult Exchange(Guid projectId, Guid invitationId, string secret)
    {
        // Attempts are keyed by project, invitation and client IP, so throttling one invitation
        // does not affect another.
        using var attempt = protection.Begin("status-share", projectId.ToString("N") + ":" + invitationId.ToString("N"),
            HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown");
        // When throttled, Reject writes its own response details, and Unavailable(true) keeps that
        // status instead of replacing it with 404.
        if (!attempt.IsAllowed) { WebLoginProtectionIntegration.Reject(Response, attempt); return Unavailable(true); }
        try
        {
            // An empty secret or one over 256 characters counts as a failed attempt without
            // loading the project.
            if (string.IsNullOrWhiteSpace(secret) || secret.Length > 256) { attempt.Complete(false); return Unavailable(); }
            using var loaded = Load(projectId);
            if (loaded.Project == null) { attempt.Complete(false); return Unavailable(); }
            // The result is discarded and only a throw matters: an expected exception reaches the
            // catch and is recorded as a failed attempt.
            _ = store.ReadGuest(loaded.Project, invitationId, secret);
            // Complete(true) can still refuse, and then no session is written.
            if (!attempt.Complete(true)) return Unavailable();
            // The session ends eight hours after the exchange in UTC, so an exchange at 09:00 UTC
            // lasts until 17:00 UTC.
            sessions.Write(HttpContext, projectId, invitationId, secret, DateTime.UtcNow.AddHours(8));
            return RedirectToAction(nameof(Index), new { projectId, invitationId });
        }
        catch (Exception exception) when (Expected(exception))
        {
            LogRejected(exception); attempt.Complete(false); return Unavailable();
        }
    }

    /// <summary>
    /// Callers treat a null Project in the result as unavailable.
    /// </summary>
    FullLoadedProjectInfo Load(Guid projectId)
        => FullProjectLoader.GetInfoByUnique(projectId.ToString("D"),
            new ProjectAppManager(accessor, settings, repositories, environment, logger, caching),
            new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });

    /// <summary>
    /// preserveStatus keeps a status code that has already been set, as after a throttling
    /// rejection.
    /// </summary>
    IActionResult Unavailable(bool preserveStatus=false)
    {
        if (!preserveStatus) Response.StatusCode = StatusCodes.Status404NotFound;
        return View(GuestView, new StatusShareGuestViewModel
        {
            Error = AcceptanceInvitationLocalization.Get("ShareUnavailable")
        });
    }

    /// <summary>
    /// Only these exception types are turned into the unavailable page, and any other exception
    /// propagates.
    /// </summary>
    static bool Expected(Exception exception)
        => exception is UnauthorizedAccessException or
            ReleaseReviewConflictException or
            ProjectReleaseComparisonException or
            InvalidDataException or System.Text.Json.JsonException or
            Newtonsoft.Json.JsonException or ArgumentException;

    void LogRejected(Exception exception) => logger.LogWarning(exception, "Status share guest request rejected.");
}
