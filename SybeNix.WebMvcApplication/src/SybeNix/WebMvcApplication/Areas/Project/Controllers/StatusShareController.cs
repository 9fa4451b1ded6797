/*
 * Handles the project-area actions for sharing a plan, release or test-run status. These cover a
 * share dialog, a one-off file export, stored expiring links that carry a token, and scheduled
 * status-report subscriptions. Each action resolves the project and user through Actor and returns
 * its error result when either is missing. Report actions also require CanUseReports. Create links
 * the link store to the subscription service: it stores a link, may try to create a subscription,
 * and revokes the link when that fails or when only a schedule was wanted. Results are either
 * rendered into the dialog or passed to the Links page through TempData notice and error keys.
 */
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Configuration;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.ViewModels;
using static SybeNix.WebMvcApplication.Areas.Project.Code.Http.ProjectMvcResponseFactory;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Authorize(Policy = "project")]
[Area("Project")]
[Route("project")]
// Shared-link actions may carry status tokens in the URL.
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class StatusShareController : ProjectMvcBaseController
{
	private ILogger<StatusShareController> logger;
	/// <summary>
	/// The constructor always replaces this null initializer, so every instance has its own
	/// StatusShareStore before any action runs.
	/// </summary>
	private readonly StatusShareStore store = null;

	/// <summary>
	/// Creates a new type of controller StatusShare that is used to handle
	/// certain actions from views.
	/// It receives some components per injection.
	/// </summary>
	public StatusShareController(ILogger<StatusShareController> logger)
	{
		this.store = new StatusShareStore();
		this.logger = logger;
	}

	/// <summary>
	/// Shared visitors never get a share target, so for them this ends either in the test-run
	/// fallback or in a forbidden result.
	/// </summary>
	[HttpGet("share/{kind}/{id}")]
	public async Task<IActionResult> Dialog(string kind, string id)
	{
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		bool visitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
		StatusShareProjection target = visitor ? null :
			StatusShareTargets.Read(project, user, kind, id);
		// Test runs open the dialog without a shareable status.
		if (target == null && kind == "run" && int.TryParse(id, out var runId))
		{
			try
			{
				// A numeric run id, e.g. "42", gives a dialog showing only the run title; CanShare
				// and CanSchedule keep their defaults, so neither option is offered.
				var selection = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback
					.ResultFeedbackService().Read(project, user, runId);
				return RenderDialog(new StatusShareDialogModel
				{
					Kind = kind,
					TargetId = id,
					Title = selection.TestRunTitle
				});
			}
			catch (Exception ex) when (
				ex is SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback.ResultFeedbackException or
				UnauthorizedAccessException)
			{
				// Only these two exception types are caught and logged; control then falls through
				// to the null-target check below, which returns forbidden.
				logger.LogInformation(ex, "Run file export not available.");
			}
		}
		if (target == null) { return HttpForbiddenResult(); }
		return RenderDialog(new StatusShareDialogModel { Kind = kind, TargetId = id, Title = target.Title, CanShare = true, CanSchedule = await CanUseReports() });
	}

	/// <summary>
	/// Creates a single, non-secret export of one selected release or plan.
	/// It is not stored and does not create a revocable public link.
	/// </summary>
	[HttpPost("share/{kind}/{id}/file/{format}")]
	[ValidateAntiForgeryToken]
	[RequestSizeLimit(8192)]
	public IActionResult Download(string kind, string id, string format, bool includeErrors, bool includeFindings)
	{
		// Only plan or release kinds in html or xlsx format are exported; anything else, e.g. kind
		// "run", is a 404 before the actor is even resolved.
		if (kind is not ("plan" or "release") || format is not ("html" or "xlsx")) { return NotFound(); }
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		var bytes = StatusShareFiles.Export(project, user, kind, id, format, includeErrors, includeFindings);
		// A null result means the export was refused for this project and user.
		if (bytes == null) { return HttpForbiddenResult(); }
		var type = format == "html" ? "text/html; charset=utf-8" :
			"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
		// The download name is "status.html" or "status.xlsx", depending on the format.
		return File(bytes, type, "status." + format);
	}

	/// <summary>
	/// Queues the exact status version computed from the submitted
	/// configuration and expiration. Recipients receive no token in mail.
	/// </summary>
	[HttpPost("share/{kind}/{id}")]
	[ValidateAntiForgeryToken]
	[RequestSizeLimit(8192)]
	public async Task<IActionResult> Create(string kind, string id, int days, Guid requestId,
		bool includeErrors, bool includeFindings, string email)
	{
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		var model = new StatusShareDialogModel { Kind = kind, TargetId = id, Days = days, RequestId = requestId, IncludeErrors = includeErrors, IncludeFindings = includeFindings, Email = email };
		// The literal id "schedule" marks a schedule request; the email field then carries an
		// index into the recipient choices, not an address. With three choices, "2" passes the
		// check below, while "3", "-1" or "abc" fail.
		bool scheduleRequest = id == "schedule";
		bool schedulingAvailable = await CanUseReports();
		int savedStatusReporting = 0;
		if (scheduleRequest
			&& (!schedulingAvailable
			|| !int.TryParse(email, out savedStatusReporting)
			|| savedStatusReporting < 0
			|| savedStatusReporting >= RalvenorStatusReportRecipientPolicy.Choices.Count))
		{
			// The rejected schedule request re-renders the dialog with a report input whose
			// Preference is 0.
			model.Error = StatusReportUiText.Get("Invalid");
			model.Report = new StatusReportInput { Preference = 0 };
			return RenderDialog(model);
		}
		// A schedule request passes no email, because its email field held an index.
		var stored = store.Create(project, user, kind, id, days, requestId, includeErrors, includeFindings,
			!scheduleRequest && schedulingAvailable, scheduleRequest ? 1 : 0, scheduleRequest ? null : email);
		if (stored == null) { return HttpForbiddenResult(); }
		model.Token = stored.Token; model.ExpiresAtUtc = stored.ExpiresAtUtc;
		// ExpectedRevision holds the stored link id, which later serves as the subscription
		// recipient and as the key for the default report.
		model.Revision = stored.Revision; model.ExpectedRevision = stored.Id; model.Report = stored.Input;
		// The token goes after the '#' fragment, so browsers do not send it to the server when the
		// link is opened; it is URL-escaped so any character survives.
		model.CreatedLink = $"/shared-status/{project.UniqueID:D}/{stored.Id:D}#s=" + Uri.EscapeDataString(stored.Token);
		// Schedule options are only read for schedule requests; if none exist, the link just
		// stored is revoked and the request is refused.
		var versionForSchedule = scheduleRequest ? store.Options(project, user, kind, id) : null;
		if (scheduleRequest && versionForSchedule == null)
		{
			store.Revoke(project, user, stored.Id);
			return HttpForbiddenResult();
		}
		// A subscription is only attempted when reports are usable and the request is either a
		// schedule or a dialog request. A plain full-page share just renders the created link.
		if ((scheduleRequest || IsDialogRequest) && schedulingAvailable)
		{
			var target = scheduleRequest ? null : StatusShareTargets.Read(project, user, kind, id);
			// A schedule request uses the report settings saved in the user's configuration;
			// otherwise a default report is built around the new link id.
			StatusReportInput reportInput = scheduleRequest
				? SybeNix.WebMvcApplication.Code.Configuration.RalvenorConfigurationOptions.LoadStatusReportInput(
					UserExtensions.GetUserConfiguration(project, user))
				: StatusShare.CreateDefaultReport(project, user, model.ExpectedRevision);
			// For a schedule request the recipient is the saved choice, already range-checked as
			// an index into Choices. Otherwise it is the stored link id.
			bool scheduled = Subscriptions.TryCreate(project, user, kind, id, target?.Title,
				scheduleRequest ? RalvenorStatusReportRecipientPolicy.Choices[savedStatusReporting] : model.ExpectedRevision.ToString(),
				new DateTime(versionForSchedule?.ActiveUntilInclusiveUtcTicks ?? stored.ExpiresAtUtc.Ticks, DateTimeKind.Utc), reportInput,
				out var storedSchedule, out string scheduleError);
			// When no subscription can be created, the link stored above is revoked and the
			// request is refused.
			if (!scheduled)
			{
				store.Revoke(project, user, stored.Id);
				return HttpForbiddenResult();
			}
			if (scheduleRequest)
			{
				// For a schedule request the link is revoked once the subscription succeeds. The
				// outcome reaches the Links page as "Saved", as "Invalid" when nothing was stored,
				// or as the scheduling error.
				store.Revoke(project, user, stored.Id);
				if (scheduleError == null) { return storedSchedule != null ? ReportResult("Saved") : ReportResult("Invalid", error: true); }
				TempData["StatusReportError"] = scheduleError;
				return RedirectToAction(nameof(Links));
			}
			// A scheduling error is shown in the dialog, while the created link stays valid.
			if (scheduleError != null) { model.ReportError = scheduleError; }
			else if (storedSchedule != null) { model.ReportSaved = true; model.Report = storedSchedule.Input; model.NextReport = storedSchedule.Next; }
		}
		return RenderDialog(model);
	}

	[HttpGet("shared-links")]
	public async Task<IActionResult> Links()
	{
		// Shared visitors are refused before the project and user are resolved.
		bool visitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
		if (visitor) { return HttpForbiddenResult(); }
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		// A dialog request follows a redirect here before its script opens this page, where the notice or error is kept to be shown.
		if (IsDialogRequest) { TempData.Keep("StatusReportNotice"); TempData.Keep("StatusReportError"); }
		var links = store.List(project, user);
		// Resolve every distinct target once, not once per listed link row.
		var titles = links.Select(link => (link.TargetKind, link.TargetId)).Distinct()
			.ToDictionary(key => key, key => StatusShareTargets.GetTitle(project, user, key.TargetKind, key.TargetId));
		// When reports are not usable, an empty subscription list is shown instead of querying the
		// service.
		bool reports = await CanUseReports();
		try
		{
			var subscriptions = reports ? Subscriptions.List(project, user) : Array.Empty<StatusReportSubscription>();
			return View("Links", new StatusShareListPage(links.Select(link =>
				new StatusShareListRow(link, titles[(link.TargetKind, link.TargetId)])).ToList(), subscriptions));
		}
		catch (UnauthorizedAccessException ex) { LogReportRejection(ex); return HttpForbiddenResult(); }
	}

	/// <summary>
	/// Listed exceptions are logged. A schema upgrade gives a 409 with the upgrade message, every
	/// other listed exception a 404, and success redirects to the list.
	/// </summary>
	[HttpPost("shared-links/{id:guid}/revoke")]
	[ValidateAntiForgeryToken]
	public async Task<IActionResult> Revoke(Guid id)
	{
		bool visitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
		if (visitor) { return HttpForbiddenResult(); }
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		try { store.Revoke(project, user, id); }
		catch (Exception ex) when (ex is UnauthorizedAccessException or ArgumentException or
			ReleaseReviewConflictException or KeyNotFoundException or ProjectSchemaUpgradeRequiredException)
		{
			logger.LogInformation(ex, "Status link revocation rejected.");
			if (ex is ProjectSchemaUpgradeRequiredException) { return Conflict(WorkflowText.AdminWeb_ProjectUpgradeRequired); }
			return NotFound();
		}
		return RedirectToAction(nameof(Links));
	}

	/// <summary>
	/// The result is either the project and user with a null result, or two nulls with a not-found
	/// result, so callers must check the third item first.
	/// </summary>
	private (SybeNix.Runtime.Code.BusinessLogic.Projects.Project, User, IActionResult) Actor()
	{
		var project = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions.GetCurrentProject(this);
		if (project == null) { return (null, null, ProjectNotFound(null)); }
		var user = project.UserManager.GetUserByID(
			SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions.GetCurrentUserId(this));
		if (user != null) { return (project, user, null); }
		return (null, null, UserNotFound(null));
	}

	/// <summary>
	/// The subscription service is resolved from request services on each access, not held by the
	/// controller.
	/// </summary>
	private StatusReportSubscriptions Subscriptions
		=> HttpContext.RequestServices.GetRequiredService<StatusReportSubscriptions>();

	/// <summary>
	/// All three conditions must hold; the checks short-circuit, so the async shared-visitor check
	/// only runs over secure transport with the demo AI budget disabled.
	/// </summary>
	private async Task<bool> CanUseReports() => AcceptanceInvitationSession.IsSecureTransport(Request)
		&& !HttpContext.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled
		&& !await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);

	[HttpGet("shared-links/schedules/{scheduleId:long}/edit")]
	public async Task<IActionResult> EditReport(long scheduleId)
	{
		if (!await CanUseReports()) { return HttpForbiddenResult(); }
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		var row = Subscriptions.Get(project, user, scheduleId);
		// Disabled or missing schedules are treated alike as not found.
		if (row == null || !row.Enabled) { return NotFound(); }
		// The dialog opens on the report tab in edit mode, carrying the stored revision that
		// SaveReport posts back.
		return RenderDialog(new() { Kind = row.Kind, TargetId = row.TargetId, Title = row.Title,
			CanSchedule = true, ReportTab = true, EditReport = true, ScheduleId = row.Id,
			Revision = row.Revision, Report = row.Input, NextReport = row.Next });
	}

	[HttpPost("share/{kind}/{id}/schedule")]
	[ValidateAntiForgeryToken]
	[RequestSizeLimit(65536)]
	public async Task<IActionResult> SaveReport(string kind, string id, [FromForm] long scheduleId,
		[FromForm] long revision, [FromForm] bool editReport, [FromForm] StatusReportInput report)
	{
		// The target is read again on save, so a schedule cannot be saved for a target the user
		// can no longer read.
		if (!await CanUseReports()) { return HttpForbiddenResult(); }
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		var target = StatusShareTargets.Read(project, user, kind, id);
		if (target == null) { return HttpForbiddenResult(); }
		var model = new StatusShareDialogModel { Kind = kind, TargetId = id, Title = target.Title,
			CanShare = !editReport, CanSchedule = true, ReportTab = true, EditReport = editReport,
			ScheduleId = scheduleId, Revision = revision, Report = report };
		if (!ModelState.IsValid)
		{
			// Replace the binder's messages with the localized field error.
			foreach (var entry in ModelState.Values.Where(entry => entry.Errors.Count > 0))
			{
				// Each field keeps its error entry, but with one localized text, so the form still
				// marks the same fields.
				entry.Errors.Clear();
				entry.Errors.Add(StatusReportUiText.Get("InvalidField"));
			}
			model.ReportError = StatusReportUiText.Get("Invalid");
			return RenderDialog(model);
		}
		try
		{
			var stored = Subscriptions.Save(project, user, kind, id, scheduleId, revision, report);
			// A full-page POST, and an edit opened from the list, redirect to the list with a notice.
			// Only the other dialog requests render the saved state inline.
			if (!IsDialogRequest || editReport) { return ReportResult("Saved"); }
			// Clearing ModelState makes the rendered form show the stored values rather than the
			// posted ones.
			ModelState.Clear();
			model.Report = stored.Input; model.ScheduleId = stored.Id; model.Revision = stored.Revision;
			model.NextReport = stored.Next; model.ReportSaved = true;
		}
		catch (UnauthorizedAccessException ex) { LogReportRejection(ex); return HttpForbiddenResult(); }
		catch (ProjectSchemaUpgradeRequiredException ex) { LogReportRejection(ex); model.ReportError = WorkflowText.AdminWeb_ProjectUpgradeRequired; }
		catch (StatusReportConfigurationException ex)
		{ LogReportRejection(ex); model.ReportError = StatusReportUiText.Get("MailConfiguration"); }
		catch (ArgumentException ex) { LogReportRejection(ex); model.ReportError = StatusReportUiText.Get("Invalid");
			// Only these parameter names get a field error, keyed as "Report." plus the name.
			// Recipients, Time and EndDate get specific texts; the rest, e.g. "Weekday", get
			// InvalidField. Any other name leaves only the general error.
			if (ex.ParamName is "Recipients" or "Time" or "EndDate" or "TimeZoneId" or "Attachment" or "EndMode" or "Weekday" or "Rhythm" or "MonthDay")
			{ ModelState.AddModelError("Report." + ex.ParamName, StatusReportUiText.Get(
				ex.ParamName == "Recipients" ? "RecipientsInvalid" :
				ex.ParamName == "Time" ? "TimeInvalid" : ex.ParamName == "EndDate" ? "EndDateInvalid" : "InvalidField")); }
		}
		catch (InvalidOperationException ex) { LogReportRejection(ex); model.ReportError = StatusReportUiText.Get("Stale"); }
		// Rejections that are not forbidden, and inline saves, both re-render the dialog with the
		// posted input.
		return RenderDialog(model);
	}

	/// <summary>
	/// Sending and stopping share ChangeReport and differ only in the send flag.
	/// </summary>
	[HttpPost("shared-links/schedules/{scheduleId:long}/send")]
	[ValidateAntiForgeryToken]
	public Task<IActionResult> SendReportNow(long scheduleId, [FromForm] long revision)
		=> ChangeReport(scheduleId, revision, true);

	[HttpPost("shared-links/schedules/{scheduleId:long}/stop")]
	[ValidateAntiForgeryToken]
	public Task<IActionResult> StopReport(long scheduleId, [FromForm] long revision)
		=> ChangeReport(scheduleId, revision, false);

	private async Task<IActionResult> ChangeReport(long scheduleId, long revision, bool send)
	{
		// A revision that fails to bind gives 400 before the report and actor checks.
		if (!ModelState.IsValid) { return BadRequest(); }
		if (!await CanUseReports()) { return HttpForbiddenResult(); }
		var (project, user, error) = Actor();
		if (error != null) { return error; }
		try
		{
			// SendNow counts as a change when it returns more than zero, Stop through its own
			// boolean. An unchanged schedule gets the "Stale" error notice.
			bool changed = send
				? Subscriptions.SendNow(project, user, scheduleId, revision) > 0
				: Subscriptions.Stop(project, user, scheduleId, revision);
			return changed ? ReportResult(send ? "Queued" : "Stopped") : ReportResult("Stale", true);
		}
		catch (UnauthorizedAccessException ex) { LogReportRejection(ex); return HttpForbiddenResult(); }
		catch (KeyNotFoundException ex) { LogReportRejection(ex); return NotFound(); }
		catch (InvalidOperationException ex) { LogReportRejection(ex); return ReportResult("Stale", true); }
	}

	/// <summary>
	/// Only the exception type name and stack trace are logged, not its message.
	/// </summary>
	private void LogReportRejection(Exception ex)
		=> HttpContext.RequestServices.GetRequiredService<ILogger<StatusShareController>>()
			.LogInformation("Status report action rejected ({ErrorType}). {Stack}", ex.GetType().Name, new StackTrace(ex));

	/// <summary>
	/// Dialog requests get the "_Dialog" partial; other requests get the full "Dialog" view with
	/// the same model.
	/// </summary>
	private IActionResult RenderDialog(StatusShareDialogModel model)
		=> IsDialogRequest ? PartialView("_Dialog", model) : View("Dialog", model);

	/// <summary>
	/// A request counts as a dialog request when the query has dialog=1 or it comes as an
	/// XMLHttpRequest.
	/// </summary>
	private bool IsDialogRequest => Request.Query["dialog"] == "1" ||
		Request.Headers["X-Requested-With"] == "XMLHttpRequest";

	private IActionResult ReportResult(string key, bool error = false)
	{
		// The localized text is stored under the notice or error key, which the Links page reads
		// after the redirect.
		TempData[error ? "StatusReportError" : "StatusReportNotice"] = StatusReportUiText.Get(key);
		return RedirectToAction(nameof(Links));
	}
}
