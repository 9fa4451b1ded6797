/*
 * Serves an anonymous guest-testing page for one project and invitation, and only over secure
 * transport. A tester first posts the 64-character emailed secret to Exchange. Exchange
 * rate-limits attempts per invitation and client address, and once the invitation is read
 * successfully it stores the secret in a session ticket. Every later view and save reads that
 * ticket back and passes its secret to the invitation service together with the freshly loaded
 * project. Expected failures become a neutral 404 "unavailable" page, while save conflicts
 * redirect to Index with a resultNotice value for the view.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RuntimeWebMain.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.GuestTesting;
using SybeNix.WebMvcApplication.Code.Services;
namespace SybeNix.WebMvcApplication.Controllers;
/// <summary>
/// Guest-Team-Tester-Ansicht zu einer einmaligen Einladung.
/// </summary>
[AllowAnonymous]
[Route("guest-testing/{projectId:guid}/{invitationId:guid}")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class GuestTesterController : Controller
{
    private readonly IHttpContextAccessor httpContextAccessor;

    private readonly IAppSettings settings;

    private readonly IProjectAppRepositories repositories;

    private readonly IAppEnvironment environment;

    private readonly IMemoryCaching caching;

    private readonly ILogger<GuestTesterController> logger;

    /// <summary>
    /// Reads and writes the per-invitation ticket that carries the secret from Exchange to every
    /// later request.
    /// </summary>
    private readonly GuestTesterSession sessions;

    private readonly GuestTesterInvitations invitations;

    /// <summary>
    /// Counts Exchange attempts; each attempt begun there is completed with a success flag and
    /// disposed in a finally block.
    /// </summary>
    private readonly LoginProtectionService protection;

    public GuestTesterController(
        IHttpContextAccessor accessor, IAppSettings settings, IProjectAppRepositories repositories,
        IAppEnvironment environment, IMemoryCaching caching, ILogger<GuestTesterController> logger,
        GuestTesterSession sessions, GuestTesterInvitations invitations, LoginProtectionService protection)
    {
        httpContextAccessor = accessor;
        this.settings = settings;
        this.repositories = repositories;
        this.environment = environment;
        this.caching = caching;
        this.logger = logger;
        this.sessions = sessions;
        this.invitations = invitations;
        this.protection = protection;
    }

    /// <inheritdoc />
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Headers are applied before the transport check, so even the rejected response carries
        // them.
        AcceptanceInvitationSecurityMiddleware.ApplyHeaders(Response);
        // Setting context.Result short-circuits the action, so an insecure request gets the 404
        // unavailable view and no action code runs.
        if (!AcceptanceInvitationSession.IsSecureTransport(Request))
            context.Result = Unavailable();
        base.OnActionExecuting(context);
    }

    /// <summary>
    /// Zeigt die Eingabemaske oder die Ausführungsmaske einer Einladung an.
    /// </summary>
    /// <param name="projectId">Die Projektreferenz.</param>
    /// <param name="invitationId">Die Einladung.</param>
    /// <returns>Die Maske oder eine neutrale Unavailable-Antwort.</returns>
    [HttpGet]
    public IActionResult Index(Guid projectId, Guid invitationId, string? resultNotice = null, int? advanceFrom = null)
    {
        // Looks up the ticket that Exchange wrote for this exact project and invitation pair.
        AcceptanceInvitationSession.Ticket ticket = sessions.Read(HttpContext, projectId, invitationId);
        // Without a ticket the page is shown in its entry state (first flag true) so the tester
        // can submit the secret; no project is loaded.
        if (ticket is null)
            return View("Index", new GuestTesterPage(true, false, null, null, null));
        try
        {
            using FullLoadedProjectInfo loaded = Load(projectId);
            if (loaded.Project is null) return Unavailable();
            GuestTesterRun run = invitations.ReadRun(loaded.Project, projectId, invitationId, ticket.Secret);
            // advanceFrom is passed on only after a successful save; for example, resultNotice
            // "conflict" with advanceFrom 7 gives null, so the view does not move past a row that
            // failed to save.
            return View("Index", new GuestTesterPage(false, false, run, resultNotice,
                resultNotice == "saved" ? advanceFrom : null));
        }
        catch (Exception caught) when (Expected(caught))
        {
            // Only exception types accepted by Expected are turned into the unavailable page; any
            // other exception propagates.
            logger.LogWarning(caught, "Guest tester access rejected.");
            return Unavailable();
        }
    }

    /// <summary>
    /// Tauscht einen per E-Mail erhaltenen Einmalschlüssel in die sichere Sitzung.
    /// </summary>
    /// <param name="projectId">Die Projektreferenz.</param>
    /// <param name="invitationId">Die Einladung.</param>
    /// <param name="secret">Der E-Mail-Schlüssel.</param>
    [HttpPost("exchange")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(8192L)]
    public IActionResult Exchange(Guid projectId, Guid invitationId, string secret)
    {
        // The limiter key joins both ids in "N" format (32 hex digits each) with a colon. The
        // client is the remote IP, or "unknown" when the connection has no remote address.
        LoginAttempt attempt = protection.Begin("guest-testing", projectId.ToString("N") + ":" + invitationId.ToString("N"),
            HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown");
        try
        {
            if (!attempt.IsAllowed)
            {
                // Unavailable(true) keeps whatever status code is already on the response instead
                // of overwriting it with 404.
                WebLoginProtectionIntegration.Reject(Response, attempt);
                return Unavailable(true);
            }
            try
            {
                using FullLoadedProjectInfo loaded = Load(projectId);
                // A missing secret, or one that is not exactly 64 characters long, counts as a
                // failed attempt before any invitation lookup.
                if (secret is null || secret.Length != 64 || loaded.Project is null)
                {
                    attempt.Complete(false);
                    return Unavailable();
                }
                // If ReadGuest throws an exception accepted by Expected, the catch below records a
                // failed attempt.
                GuestTesterInvitation valid = invitations.ReadGuest(loaded.Project, projectId, invitationId, secret);
                // The ticket is written only if completing the attempt returns true; otherwise
                // even a valid secret ends on the unavailable page.
                if (!attempt.Complete(true)) return Unavailable();
                // The session ticket is given the invitation's own expiry time.
                sessions.Write(HttpContext, projectId, invitationId, secret, valid.ExpiresUtc);
                // Redirecting turns the POST into a GET, so reloading the page does not resubmit
                // the secret.
                return RedirectToAction(nameof(Index), new { projectId, invitationId });
            }
            catch (Exception caught) when (Expected(caught))
            {
                logger.LogWarning(caught, "Guest tester link rejected.");
                attempt.Complete(false);
                return Unavailable();
            }
        }
        finally
        {
            // The finally block disposes the attempt on every path, including the early returns
            // above.
            attempt?.Dispose();
        }
    }

    /// <summary>
    /// Builds a new ProjectAppManager on each call, and callers dispose the returned info through
    /// using. With ThrowOnException false, callers treat a null Project as unavailable.
    /// </summary>
    private FullLoadedProjectInfo Load(Guid projectId) =>
        FullProjectLoader.GetInfoByUnique(projectId.ToString("D"),
            new ProjectAppManager(httpContextAccessor, settings, repositories, environment, logger, caching),
            new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });

    /// <summary>
    /// Zeigt dieselbe Meldung bei fehlender oder abgelaufener Einladung an.
    /// </summary>
    private IActionResult Unavailable(bool preserveStatus = false)
    {
        // The default 404 makes missing, expired and rejected invitations look the same; only the
        // blocked-Exchange path preserves the existing status.
        if (!preserveStatus) Response.StatusCode = 404;
        // The second flag marks the unavailable state, with no run and no notice.
        return View("Index", new GuestTesterPage(false, true, null, null, null));
    }

    /// <summary>
    /// Bestimmt, ob ein Fehler als benutzerbezogene Antwort zulässig ist.
    /// </summary>
    /// <param name="exception">Der Fehler.</param>
    /// <returns>True bei zulässigen Fehlerarten.</returns>
    private static bool Expected(Exception exception) =>
        exception is UnauthorizedAccessException or ReleaseReviewConflictException or
            ProjectSchemaUpgradeRequiredException or InvalidDataException or JsonException;

    /// <summary>
    /// Speichert ein ausgewähltes Ergebnis innerhalb der Einladung.
    /// </summary>
    [HttpPost("result")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(1000000)]
    [RequestFormLimits(ValueLengthLimit = 100000)]
    public IActionResult SaveResult(Guid projectId, Guid invitationId, int variantId, int resultId, int revision, string? notes, bool advance = false) =>
        SaveGuestExecution(projectId, invitationId, advance ? variantId : null,
            (project, secret) => invitations.SaveResult(project, projectId, invitationId, secret, variantId, resultId, notes,
                revision));

    /// <summary>
    /// Speichert alle offenen Zeilen als einen einzigen Ergebnis-Batch.
    /// </summary>
    [HttpPost("quick-result")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(8000000L)]
    [RequestFormLimits(ValueLengthLimit = 100000, ValueCountLimit = 10208)]
    public IActionResult SaveQuickResult(Guid projectId, Guid invitationId, int variantId, int revision, string? notes,
        List<GuestQuickResultRowForm> rows, bool advance = false) =>
        SaveGuestExecution(projectId, invitationId, advance ? variantId : null,
            (project, secret) => invitations.SaveQuickResult(project, projectId, invitationId, secret, variantId,
                rows.Select(row => new GuestTesterQuickRowInput(row.RowId,
                    row.Cells.Select(cell => new GuestTesterQuickCellInput(cell.FieldId, cell.Value)).ToArray()))
                    .ToArray(),
                notes, revision));

    /// <summary>
    /// Führt eine Speicherung innerhalb der Einladung aus und leitet zur Maske zurück.
    /// </summary>
    /// <param name="projectId">Die Projektreferenz.</param>
    /// <param name="invitationId">Die Einladung.</param>
    /// <returns>Die Weiterleitung zur Maske oder die neutrale Nicht-Verfügbar-Antwort.</returns>
    private IActionResult SaveGuestExecution(Guid projectId, Guid invitationId, int? advanceFrom,
        Action<Project, string> save)
    {
        // Unlike Index, a missing ticket here yields the unavailable page, because a save cannot
        // start from the entry form.
        AcceptanceInvitationSession.Ticket ticket = sessions.Read(HttpContext, projectId, invitationId);
        if (ticket is null) return Unavailable();
        // Invalid form binding redirects with "invalid" before the project is loaded, so the save
        // delegate never runs.
        if (!ModelState.IsValid)
            return RedirectToAction(nameof(Index), new { projectId, invitationId, resultNotice = "invalid" });
        try
        {
            using FullLoadedProjectInfo loaded = Load(projectId);
            if (loaded.Project is null) return Unavailable();
            // The delegate gets the loaded project and the ticket secret; SaveResult and
            // SaveQuickResult each supply their own call to the invitation service.
            save(loaded.Project, ticket.Secret);
            // advanceFrom is the variant id only when the form set advance, and Index forwards it
            // only together with "saved".
            return RedirectToAction(nameof(Index), new { projectId, invitationId, resultNotice = "saved", advanceFrom });
        }
        catch (Exception caught) when (caught is ReleaseReviewConflictException or LockException or
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.TestPrerequisiteException)
        {
            // Conflicts, locks and prerequisite failures are recoverable, so the tester returns to
            // the form. This catch must stay above the Expected one, because
            // ReleaseReviewConflictException also matches Expected and would otherwise produce a
            // 404.
            logger.LogInformation(caught, "Guest tester result could not be saved.");
            return RedirectToAction(nameof(Index), new { projectId, invitationId, resultNotice = "conflict" });
        }
        catch (Exception caught) when (Expected(caught))
        {
            logger.LogWarning(caught, "Guest tester result was denied.");
            return Unavailable();
        }
    }

    /// <summary>
    /// Liest einen begrenzten Tester-Screenshot unverändert ein.
    /// </summary>
    /// <param name="projectId">Die Projektreferenz.</param>
    /// <param name="invitationId">Die Einladung.</param>
    /// <param name="variantId">Die Variante.</param>
    /// <param name="revision">Die geöffnete Revision.</param>
    /// <param name="image">Der hochgeladene Bildinhalt.</param>
    /// <returns>Die aktualisierte Prüfmaske.</returns>
    [HttpPost("screenshot")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(5308416L)]
    [RequestFormLimits(MultipartBodyLengthLimit = 5242880L)]
    public async Task<IActionResult> UploadScreenshot(Guid projectId, Guid invitationId, int variantId, int revision,
        IFormFile image)
    {
        // Screenshots need the same session ticket as saves.
        AcceptanceInvitationSession.Ticket ticket = sessions.Read(HttpContext, projectId, invitationId);
        if (ticket is null) return Unavailable();
        try
        {
            using FullLoadedProjectInfo loaded = Load(projectId);
            if (loaded.Project is null) return Unavailable();
            // The 5242880-byte cap matches MultipartBodyLengthLimit, and the request limit of
            // 5308416 leaves 65536 bytes for the rest of the form. An empty, missing or oversized
            // image is thrown as a conflict so that it redirects with "imageInvalid".
            if (!ModelState.IsValid || image is null || image.Length is <= 0 or > 5242880)
                throw new ReleaseReviewConflictException("GuestTesterImageInvalid");
            using MemoryStream buffer = new MemoryStream((int)image.Length);
            // Copying stops if the client aborts; the resulting cancellation matches neither catch
            // filter and propagates.
            await image.CopyToAsync(buffer, HttpContext.RequestAborted);
            invitations.AddScreenshot(loaded.Project, projectId, invitationId, ticket.Secret, variantId, revision,
                buffer.ToArray());
            return RedirectToAction(nameof(Index), new { projectId, invitationId, resultNotice = "imageSaved" });
        }
        catch (Exception caught) when (caught is ReleaseReviewConflictException or LockException)
        {
            // Invalid images and lock failures both end here, because this filter is checked
            // before Expected.
            logger.LogInformation(caught, "Guest tester screenshot could not be saved.");
            return RedirectToAction(nameof(Index), new { projectId, invitationId, resultNotice = "imageInvalid" });
        }
        catch (Exception caught) when (Expected(caught))
        {
            logger.LogWarning(caught, "Guest tester screenshot was denied.");
            return Unavailable();
        }
    }
}

/// <summary>
/// Hält eine im Browser erfasste Zeile sprachneutral fest.
/// </summary>
public sealed class GuestQuickResultRowForm
{
    /// <summary>
    /// Die gerenderte Zeile als stabile Referenz.
    /// </summary>
    public int RowId { get; set; }

    /// <summary>
    /// Die Werte der Zeile.
    /// </summary>
    public List<GuestQuickResultCellForm> Cells { get; set; } = new List<GuestQuickResultCellForm>();
}

/// <summary>
/// Hält einen Wert einer Schnellerfassungszeile sprachneutral fest.
/// </summary>
public sealed class GuestQuickResultCellForm
{
    /// <summary>
    /// Das Feld als stabile Referenz.
    /// </summary>
    public int FieldId { get; set; }

    /// <summary>
    /// Die Texteingabe.
    /// </summary>
    public string? Value { get; set; }
}
