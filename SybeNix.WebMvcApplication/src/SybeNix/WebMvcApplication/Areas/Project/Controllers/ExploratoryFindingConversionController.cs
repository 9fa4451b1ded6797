/*
 * Lets a project user turn an exploratory testing finding into a test case in two steps: preview,
 * then commit. Index loads the finding's conversion context and starts a draft from the finding
 * text. Destinations returns destination lookups as JSON, either one page or a single item.
 * Preview asks the service for a preview and seals it into a data-protected token tied to the
 * current project and user, with an expiry. Revise and Commit read that token back, so the
 * committed draft and fingerprint come from the token and not from posted fields. Every action
 * first resolves the project, an active user and a per-request service through Context, and
 * DraftView rebuilds the form without losing the user's draft.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ExploratoryFindingConversion;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[ProjectFeature(ProjectFeature.ExploratoryTesting)][Area("Project")][Authorize(Policy = "project")]
[Route("project/exploratory/finding-conversion")][ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class ExploratoryFindingConversionController(IAppSettings settings, ILogger<ExploratoryFindingConversionController> logger) : ProjectMvcBaseController
{
  /// <summary>
  /// Resolved from the request's services on every access, so it can only be used while a request
  /// is being handled.
  /// </summary>
  private IDataProtectionProvider Protection => HttpContext.RequestServices.GetRequiredService<IDataProtectionProvider>();
  [HttpGet("")]
  public async Task<IActionResult> Index(Guid sessionId, Guid entryId)
  {
    var context = await Context();
    if (context.Item2 is not null) return context.Item2;
    try
    {
      // Starts with the first destination page (skip 0, take 50) with no search and no selection,
      // and copies the finding text into the draft description.
      var source = context.Item1.GetFindingConversionContext(sessionId, entryId, null, 0, 50, null);
      var model = new ExploratoryFindingConversionViewModel { Context = source, SharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext), Draft = new() { SessionId = sessionId, EntryId = entryId, Description = source.Source.FindingText }};
      return View(ViewPath, model);
    }
    catch (Exception exception) when (IsExpected(exception))
    {
      logger.LogWarning(exception, "Finding conversion context unavailable.");
      // Only expected domain or authorization exceptions become a localized 404; any other
      // exception propagates.
      return NotFound(ExploratoryFindingConversionLocalization.Get("Unavailable"));
    }
  }
  [HttpGet("destinations")]
  public async Task<IActionResult> Destinations(Guid sessionId, Guid entryId, string? query = null, int skip = 0, int take = 50, int? id = null)
  {
    var context = await Context();
    if (context.Item2 is not null) return context.Item2;
    try
    {
      // Invalid bound values, such as a non-numeric skip, are turned into the domain exception so
      // they get the same JSON 404 as other rejections.
      if (!ModelState.IsValid) throw new ExploratoryTestingException("InvalidInput");
      var source = context.Item1.GetFindingConversionContext(sessionId, entryId, query, skip, take, id);
      // With an id, a single destination is resolved to {id, title}, or a 404 if it is not found;
      // without one, a page of items is returned with a hasMore flag.
      if (id.HasValue)
      {
        var selected = source.SelectedDestination;
        return selected is null
          ? NotFound(new { message = ExploratoryFindingConversionLocalization.Get("DestinationUnavailable") })
          : Json(new { id = selected.TestUnitId, title = selected.Path });
      }
      return Json(new { items = source.Destinations.Select(item => new { id = item.TestUnitId, title = item.Path }), hasMore = source.HasMore });
    }
    catch (Exception exception) when (IsExpected(exception))
    {
      logger.LogWarning(exception, "Finding conversion destination lookup rejected.");
      return NotFound(new { message = ExploratoryFindingConversionLocalization.Get("Unavailable") });
    }
  }
  [HttpPost("preview"), ValidateAntiForgeryToken]
  public async Task<IActionResult> Preview(ExploratoryFindingConversionDraft draft)
  {
    var context = await Context();
    if (context.Item2 is not null) return context.Item2;
    var service = context.Item1;
    try
    {
      if (!ModelState.IsValid) throw new ExploratoryTestingException("InvalidInput");
      // Only the status is needed here, so take is 1; if the source is not "available", the draft
      // is shown again without building a preview.
      var source = service.GetFindingConversionContext(draft.SessionId, draft.EntryId, null, 0, 1, null);
      if (source.Status != "available") return await DraftView(service, draft);
      var preview = service.PreviewFindingConversion(draft.Request());
      // The token holds the preview, the project's unique id, the user id and an expiry 30 minutes
      // after the current UTC time; Revise and Commit read it back using the same project and
      // user.
      var token = FindingConversionPreviewProtection.Protect(Protection, this.GetCurrentProject().UniqueIDAsString, this.GetCurrentUserId(), preview, DateTime.UtcNow.AddMinutes(30));
      return View(ViewPath, new ExploratoryFindingConversionViewModel
      {
        Draft = ExploratoryFindingConversionDraft.From(preview.Draft),
        Preview = preview,
        PreviewToken = token,
        SharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)
      });
    }
    catch (Exception exception) when (IsExpected(exception))
    {
      logger.LogWarning(exception, "Finding conversion preview rejected.");
      return await Rejected(service, draft, exception);
    }
    catch (Exception exception)
    {
      // Unexpected failures are logged as errors and shown as a generic message on the re-rendered
      // draft instead of propagating.
      logger.LogError(exception, "Finding conversion preview failed; preserving the submitted draft.");
      return await DraftView(service, draft, ExploratoryFindingConversionLocalization.Get("Unknown"));
    }
  }
  [HttpPost("revise"), ValidateAntiForgeryToken]
  public async Task<IActionResult> Revise(string? previewToken)
  {
    var context = await Context();
    if (context.Item2 is not null) return context.Item2;
    var preview = ReadPreview(previewToken);
    // A missing, tampered or unreadable token, or one for another project or user, gives null here
    // and a 400.
    if (preview is null) return BadRequest(ExploratoryFindingConversionLocalization.Get("PreviewExpired"));
    return await DraftView(context.Item1, ExploratoryFindingConversionDraft.From(preview.Preview.Draft));
  }
  [HttpPost("commit"), ValidateAntiForgeryToken]
  public async Task<IActionResult> Commit(string? previewToken)
  {
    // Passing true makes Context reject shared demo visitors as forbidden before any token is
    // read.
    var context = await Context(true);
    if (context.Item2 is not null) return context.Item2;
    var preview = ReadPreview(previewToken);
    if (preview is null) return BadRequest(ExploratoryFindingConversionLocalization.Get("PreviewExpired"));
    var draft = ExploratoryFindingConversionDraft.From(preview.Preview.Draft);
    var service = context.Item1;
    try
    {
      // The expiry stored in the token is checked here: a preview made at minute 0 can be
      // committed until minute 30, and after that the domain exception leads to the rejection view
      // with the draft kept.
      if (preview.ExpiresUtc < DateTime.UtcNow) throw new ExploratoryTestingException("ConversionPreviewExpired");
      // Both the draft and the fingerprint come from the protected token, never from form fields.
      var receipt = service.ConvertFindingToTestCase(preview.Preview.Draft, preview.Preview.Fingerprint);
      // A receipt with a target redirects to the exploratory testing Index for the receipt's
      // session and entry; a null target shows the draft again with no error.
      return receipt.Target is not null
        ? RedirectToAction("Index", ExploratoryTestingNavigation.RouteValues(settings, new { sessionId = receipt.SessionId, entryId = receipt.EntryId }))
        : await DraftView(service, draft);
    }
    catch (Exception exception) when (IsExpected(exception))
    {
      logger.LogWarning(exception, "Finding conversion commit rejected.");
      return await Rejected(service, draft, exception);
    }
    catch (Exception exception)
    {
      logger.LogError(exception, "Finding conversion commit failed; preserving the submitted draft.");
      return await DraftView(service, draft, ExploratoryFindingConversionLocalization.Get("Unknown"));
    }
  }
  private FindingConversionProtectedPreview? ReadPreview(string? token)
  {
    // A null token is passed as an empty string so that Read's own failure handling deals with it;
    // the listed exception types turn into null, and any other exception propagates.
    try { return FindingConversionPreviewProtection.Read(Protection, token ?? string.Empty, this.GetCurrentProject().UniqueIDAsString, this.GetCurrentUserId()); }
    catch (Exception exception) when (exception is CryptographicException or JsonException or ArgumentException or FormatException)
    {
      logger.LogWarning(exception, "Finding conversion preview token rejected.");
      return null;
    }
  }
  /// <summary>
  /// The error text is a localized message chosen from the exception.
  /// </summary>
  private async Task<IActionResult> Rejected(ExploratoryTestingService service, ExploratoryFindingConversionDraft draft, Exception exception) => await DraftView(service, draft, ExploratoryFindingConversionLocalization.Error(exception));
  /// <summary>
  /// Always returns the form view with the given draft, reloading the context and, when
  /// TargetTestUnitId is positive, the selected destination.
  /// </summary>
  private async Task<IActionResult> DraftView(ExploratoryTestingService service, ExploratoryFindingConversionDraft draft, string? error = null)
  {
    var model = new ExploratoryFindingConversionViewModel { Draft = draft, Error = error, SharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext) };
    try
    {
      model.Context = service.GetFindingConversionContext(draft.SessionId, draft.EntryId, null, 0, 50, draft.TargetTestUnitId > 0 ? draft.TargetTestUnitId : null);
      model.SelectedDestination = model.Context.SelectedDestination?.Path;
      // When the source is available but the chosen destination is not found, the draft's
      // destination is cleared in place and the message is added after any existing error, with
      // empty parts dropped; a null earlier error leaves only the destination message.
      if (model.Context.Status == "available" && draft.TargetTestUnitId > 0 && model.Context.SelectedDestination is null)
      {
        draft.TargetTestUnitId = 0;
        model.Error = string.Join(" ", new[] { model.Error, ExploratoryFindingConversionLocalization.Get("DestinationUnavailable") }.Where(value => !string.IsNullOrEmpty(value)));
      }
    }
    catch (Exception exception) when (IsExpected(exception))
    {
      logger.LogWarning(exception, "Finding conversion draft source no longer available.");
      // This message replaces any earlier error, and the submitted draft is still shown.
      model.Error = ExploratoryFindingConversionLocalization.Get("UnavailableRetained");
    }
    catch (Exception exception)
    {
      logger.LogError(exception, "Finding conversion draft context reload failed; preserving submitted content.");
      // The context is cleared so that the view renders the preserved draft without source data.
      model.Context = null;
      model.Error = ExploratoryFindingConversionLocalization.Get("ReloadRetained");
    }
    return View(ViewPath, model);
  }
  /// <summary>
  /// Exactly one element of the returned pair is non-null: a missing project, a missing or inactive
  /// user, or a shared visitor on a write request gives an error result; otherwise a new service is
  /// built for this project and user.
  /// </summary>
  private async Task<(ExploratoryTestingService?, IActionResult?)> Context(bool write = false)
  {
    var project = this.GetCurrentProject();
    if (project is null) return (null, ProjectNotFound(null));
    var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
    if (user?.IsActive != true) return (null, UserNotFound(null));
    if (write && await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return (null, HttpForbiddenResult());
    return (new ExploratoryTestingService(project, user), null);
  }
  /// <summary>
  /// Only these two exception types count as expected and are turned into user-facing messages;
  /// callers treat every other exception as a failure.
  /// </summary>
  private static bool IsExpected(Exception exception) => exception is ExploratoryTestingException or UnauthorizedAccessException;
  /// <summary>
  /// Every HTML response, including previews and rejections, renders this one view.
  /// </summary>
  private const string ViewPath = "~/Areas/Project/Views/ExploratoryFindingConversion/Index.cshtml";
}
