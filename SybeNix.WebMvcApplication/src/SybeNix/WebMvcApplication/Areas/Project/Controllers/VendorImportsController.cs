/*
 * Runs a staged import of test cases from vendor export files into a project's test units. There
 * are two paths. Preview and PreviewGherkin read a package and build a preview that Commit applies
 * in the same request. Upload, Source and Mapping form a wizard: the raw files are kept in the
 * Uploads cache, re-read for each mapped preview, and committed as a background job. Previews and
 * uploads sit in two process-wide size-limited caches keyed by 64-character hex tokens and tied to
 * project, user and session. A per-upload lock and current-preview token let only the newest
 * wizard preview be committed. Mapping profiles persist in a per-project JSON file, and receipts
 * are rendered as xlsx workbooks.
 */
using System.Security.Cryptography;
using System.Text;
using DevExpress.Spreadsheet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.VendorImports;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Services.VendorImports;
using SybeNix.WebMvcApplication.Localization;
using VendorImportJobView = SybeNix.WebMvcApplication.Areas.Project.ViewModels.VendorImports.VendorImportJobView;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

/// <summary>
/// Every action requires the "project" authorization policy, and responses are marked no-store with
/// no cache location.
/// </summary>
[Authorize(Policy = "project"), Area("Project"), Route("project/vendor-imports"), ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class VendorImportsController : ProjectMvcBaseController
{
	/// <summary>
	/// Maps preview tokens to BoundPreview entries for all requests in the process. Because
	/// SizeLimit is set, every Set must pass a Size, and BuildPreview supplies an estimate in
	/// bytes. Entries expire 45 minutes after they are stored.
	/// </summary>
	private static readonly MemoryCache Previews = new(new MemoryCacheOptions { SizeLimit = 128L * 1024 * 1024 });
	/// <summary>
	/// Serializes profile file writes inside this process. The ".lock" file opened in
	/// TrySaveProfile guards the same file across processes.
	/// </summary>
	private static readonly object ProfilesSync = new();
	/// <summary>
	/// Fifteen minutes. It sets the Uploads expiry and each BoundPreview.ExpiresUtc. A preview can
	/// stay cached after this window, and Commit then reports Expired unless a receipt already
	/// exists.
	/// </summary>
	private static readonly TimeSpan DraftLifetime = TimeSpan.FromMinutes(15);
	/// <summary>
	/// Holds the raw bytes of wizard uploads keyed by upload token. Each entry's Size is the total
	/// byte count of its files plus 1024.
	/// </summary>
	private static readonly MemoryCache Uploads = new(new MemoryCacheOptions { SizeLimit = 128L * 1024 * 1024 });
	private readonly DemoAiBudgetOptions _demo;
	private readonly ILogger<VendorImportsController> _logger;
	private const string ViewPath = "~/Areas/Project/Views/VendorImports/Index.cshtml";
	/// <summary>
	/// Applies to the attachments' declared length and to the byte count copied in ReadFile. The
	/// workbook and results files have the smaller declared-length limit below.
	/// </summary>
	private const int MaxFileBytes = 20 * 1024 * 1024;
	private const int MaxWorkbookBytes = 10 * 1024 * 1024;
	private const int MaxProfileNameLength = 100;
	private const int MaxProfiles = 100;

	/// <summary>
	/// Resolved from the request's services on each access rather than taken from the constructor.
	/// </summary>
	private VendorImportJobStore Jobs => HttpContext.RequestServices.GetRequiredService<VendorImportJobStore>();

	/// <summary>
	/// A preview that passed CanApply, bound to the project, user and session that built it.
	/// FindOwnedPreview compares all three before returning it. OperationId is passed to Apply and
	/// is also used as the background job id.
	/// </summary>
	private sealed record BoundPreview(string ProjectId, int UserId, string SessionId, int TargetUnitId,
		VendorMigrationPackage Package, VendorMigrationPreview Preview, Guid OperationId)
	{
		private readonly object _sync = new();
		/// <summary>
		/// When the preview came from a wizard upload, this returns the upload's shared lock.
		/// Commit on this preview and Source or Mapping on the same upload then run one at a time.
		/// Direct previews lock only themselves.
		/// </summary>
		public object Sync => UploadState?.Sync ?? _sync;
		public UploadPreviewState UploadState { get; init; }
		public string UploadToken { get; init; }
		public string[] Columns { get; init; }
		public string Provider { get; init; } = "";
		public string SourceKey { get; init; } = "";
		public IReadOnlyDictionary<string, string> Mapping { get; init; }
		/// <summary>
		/// Fixed when the record is constructed, which is DraftLifetime after BuildPreview creates
		/// it.
		/// </summary>
		public DateTime ExpiresUtc { get; } = DateTime.UtcNow.Add(DraftLifetime);
		/// <summary>
		/// Set by a successful synchronous Apply and read by DownloadReceipt under Sync. While it
		/// is non-null, Commit skips the mapping and expiry checks.
		/// </summary>
		public VendorMigrationReceipt Receipt { get; set; }
	}

	/// <summary>
	/// Files staged by the wizard's Upload step, plus an optional results file. Each instance
	/// creates its own UploadPreviewState, so every preview built from one upload shares a single
	/// lock and a single current token.
	/// </summary>
	private sealed record BoundUpload(string ProjectId, int UserId, string SessionId, int TargetUnitId,
		string FileName, byte[] Workbook, byte[] Attachments, BoundResults Results)
	{
		private readonly UploadPreviewState _state = new();
		public UploadPreviewState State => _state;
	}

	/// <summary>
	/// The results file name and bytes, the chosen test environment, and whether execution history
	/// is also imported.
	/// </summary>
	private sealed record BoundResults(string FileName, byte[] Content, int EnvironmentId, bool ImportHistory);

	/// <summary>
	/// CurrentPreviewToken holds the token of the newest preview built from this upload. Source and
	/// Mapping clear it and BuildPreview sets it, which lets Commit reject a preview token issued
	/// before a later wizard step.
	/// </summary>
	private sealed class UploadPreviewState
	{
		public object Sync { get; } = new();
		public string CurrentPreviewToken { get; set; }
	}

	/// <summary>
	/// Builds the confirm input from the bound package and preview and queues it under
	/// bound.OperationId. Committing the same preview again therefore submits the same job id.
	/// TotalBatches comes from the input's batch count, and the browser is redirected to the job
	/// page.
	/// </summary>
	private IActionResult QueueBackground(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, BoundPreview bound)
	{
		VendorImportJobInput input = VendorImportJobInput.Confirm(bound.Package, bound.Preview);
		Jobs.Queue(new VendorImportJob
		{
			Id = bound.OperationId.ToString("D"),
			ProjectId = project.UniqueIDAsString,
			UserId = user.ID,
			UserUniqueId = user.UniqueID.ToString("D"),
			TargetUnitId = bound.TargetUnitId,
			Label = bound.SourceKey,
			TotalBatches = input.Batches.Length
		}, input);
		return RedirectToAction(nameof(BackgroundJob), new { id = bound.OperationId });
	}

	[HttpGet("jobs/{id:guid}")]
	public Task<IActionResult> BackgroundJob(Guid id) => WithJob(id, job =>
		View("~/Areas/Project/Views/VendorImports/Job.cshtml", ToJobView(job)));

	/// <summary>
	/// Polling endpoint for the job page. Completed is the job's NextBatch and Total its
	/// TotalBatches, so with NextBatch 3 and TotalBatches 10 the progress text is formatted from 3
	/// and 10. The error is a localization key translated here.
	/// </summary>
	[HttpGet("jobs/{id:guid}/status")]
	public Task<IActionResult> BackgroundStatus(Guid id) => WithJob(id, job =>
	{
		VendorImportJobView view = ToJobView(job);
		return Json(new
		{
			view.Completed,
			view.Total,
			view.State,
			StateLabel = VendorImportLocalization.Get("Job" + view.State),
			Progress = string.Format(VendorImportLocalization.Get("JobProgress"), view.Completed, view.Total),
			Error = view.Error is null ? null : VendorImportLocalization.Get(view.Error),
			ViewUrl = view.ImportedResultRunId is not int run ? null : Url.Action("Details", "TestRun", new { area = "Project", id = run })
		});
	});

	/// <summary>
	/// Cancel and Resume both pass through WithJob, so only the job's owner acting within that
	/// project can change it. Both then return to the job page.
	/// </summary>
	[HttpPost("jobs/{id:guid}/cancel"), ValidateAntiForgeryToken]
	public Task<IActionResult> CancelBackground(Guid id) => WithJob(id, job =>
	{
		Jobs.Cancel(job);
		return RedirectToAction(nameof(BackgroundJob), new { id });
	});

	[HttpPost("jobs/{id:guid}/resume"), ValidateAntiForgeryToken]
	public Task<IActionResult> ResumeBackground(Guid id) => WithJob(id, job =>
	{
		Jobs.Resume(job);
		return RedirectToAction(nameof(BackgroundJob), new { id });
	});

	[HttpPost("jobs/{id:guid}/receipt"), ValidateAntiForgeryToken]
	public Task<IActionResult> DownloadBackgroundReceipt(Guid id) => WithJob(id, job =>
	{
		// Reads the receipt kept by the job store; a job that has no receipt yet answers 404.
		VendorMigrationReceipt receipt = VendorImportJobReceipt.Read(Jobs, job);
		if (receipt is null) return NotFound();
		return File(CreateReceiptWorkbook(receipt),
			"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			$"import-{id:N}.xlsx");
	});

	/// <summary>
	/// Shared gate for the job endpoints. Demo mode and shared visitors get 403 before the project
	/// is resolved. GetOwned scopes the lookup by project, user id and user unique id. A job the
	/// user may no longer import into answers 404, the same as a missing job. Exceptions from the
	/// action are handled by Execute.
	/// </summary>
	private async Task<IActionResult> WithJob(Guid id, Func<VendorImportJob, IActionResult> action)
	{
		if (_demo.Enabled || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
			return HttpForbiddenResult();
		return Execute((project, user) =>
		{
			VendorImportJob job = Jobs.GetOwned(id.ToString("D"), project.UniqueIDAsString, user.ID, user.UniqueID.ToString("D"));
			return job is null || !VendorMigrationService.CanImport(project, user, job.TargetUnitId)
				? NotFound()
				: action(job);
		});
	}

	/// <summary>
	/// Converts job.Id back to a Guid. Jobs queued by QueueBackground carry ids formatted with "D",
	/// which parse here. Completed is taken from NextBatch.
	/// </summary>
	private static VendorImportJobView ToJobView(VendorImportJob job) => new(
		Guid.Parse(job.Id),
		job.TargetUnitId,
		job.Label,
		job.NextBatch,
		job.TotalBatches,
		job.State,
		job.Error,
		job.ImportedResultRunId);

	public VendorImportsController(Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor,
		RuntimeWebMain.Services.IAppEnvironment environment, RuntimeWebMain.Services.IAppSettings settings,
		SybeNix.WebMvcApplication.Areas.Project.Code.Services.IProjectAppRepositories repositories,
		Microsoft.AspNetCore.Authorization.IAuthorizationService authorizationService, ILogger<VendorImportsController> logger,
		NToastNotify.IToastNotification toastNotification, SybeNix.WebMvcApplication.Code.Http.IViewRenderService viewRenderer,
		Microsoft.AspNetCore.Hosting.IWebHostEnvironment webHostEnvironment, RuntimeWebMain.Services.IMemoryCaching memoryCaching,
		SybeNix.WebMvcApplication.Code.Http.AnonymousId.IAnonymousIdFeature anonymousIdFeature, DemoAiBudgetOptions demo)
		: base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification,
			viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
	{
		_demo = demo;
		_logger = logger;
	}

	/// <summary>
	/// targetUnitId preselects a destination unit; the default of 0 selects none.
	/// </summary>
	[HttpGet("")]
	public IActionResult Index(int targetUnitId = 0) => Execute((project, user) =>
		Page(project, user, new VendorImportViewModel { TargetUnitId = targetUnitId }));

	/// <summary>
	/// Direct xlsx path. The request and multipart caps sit above the sum of the 10 MiB workbook
	/// and 20 MiB attachment limits.
	/// </summary>
	[HttpPost("preview"), ValidateAntiForgeryToken,
	 RequestSizeLimit(43_000_000),
	 RequestFormLimits(MultipartBodyLengthLimit = 43_000_000)]
	public async Task<IActionResult> Preview(VendorImportUpload request)
	{
		VendorImportViewModel model = new() { TargetUnitId = request.TargetUnitId, SourceKey = request.SourceKey };
		Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
		if (project is null) return ProjectNotFound();
		Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
		if (user is null || user.IsActive is false) return UserNotFound();
		// This demo and visitor check runs after the project and user lookups, so those failures
		// are reported first.
		if (_demo.Enabled || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
			return HttpForbiddenResult();
		if (!VendorMigrationService.CanImport(project, user, request.TargetUnitId)) return HttpForbiddenResult();
		// The workbook must be non-empty, at most MaxWorkbookBytes and named .xlsx. Attachments
		// are optional but, when non-empty, must be at most MaxFileBytes and named .zip. These
		// checks use the declared form lengths.
		if (!ModelState.IsValid || request.Workbook is not { Length: > 0 and <= MaxWorkbookBytes } ||
			!Path.GetExtension(request.Workbook.FileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase) ||
			request.Attachments is { Length: > MaxFileBytes } ||
			request.Attachments is { Length: > 0 } zip &&
			!Path.GetExtension(zip.FileName).Equals(".zip", StringComparison.OrdinalIgnoreCase))
		{
			model.Error = VendorImportLocalization.Get("InvalidUpload");
			return Page(project, user, model);
		}
		try
		{
			byte[] workbook = await ReadFile(request.Workbook);
			byte[] attachments = request.Attachments is { Length: > 0 } ? await ReadFile(request.Attachments) : null;
			model.Package = VendorMigrationPackageReader.Read(workbook, request.SourceKey, attachments);
			// BuildPreview issues a commit token only when the preview can be applied. Otherwise
			// the page shows diagnostics without a commit option.
			BuildPreview(project, user, model);
			return Page(project, user, model);
		}
		catch (Exception exception) when (exception is not OperationCanceledException)
		{
			_logger.LogWarning(exception, "Vendor import preview rejected.");
			model.Error = VendorImportLocalization.Error(exception);
			return Page(project, user, model);
		}
	}

	[HttpPost("commit"), ValidateAntiForgeryToken]
	// Commit the remembered preview.
	public async Task<IActionResult> Commit(string token, Dictionary<string, string> mapping,
		List<VendorImportFieldAssignment> fieldAssignments)
	{
		// Shared visitors are refused here, before project resolution. The demo check runs later,
		// inside the lock.
		if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
			return HttpForbiddenResult();
		return Execute((project, user) =>
		{
		BoundPreview bound = FindOwnedPreview(token, project, user);
		if (bound is null)
			return Page(project, user, new VendorImportViewModel { Error = VendorImportLocalization.Get("Expired") });
		VendorImportViewModel model = new()
		{
			TargetUnitId = bound.TargetUnitId,
			SourceKey = bound.SourceKey,
			Provider = bound.Provider,
			Package = bound.Package,
			Preview = bound.Preview,
			Token = token,
			Mapping = bound.Mapping ?? new Dictionary<string, string>(),
			FieldOptions = bound.Preview.FieldOptions
		};
		// The checks and the apply all run under bound.Sync. Two concurrent commits of one preview
		// therefore run in turn, and for wizard previews they also wait for any Source or Mapping
		// step on the same upload.
		lock (bound.Sync)
		{
			if (_demo.Enabled || !VendorMigrationService.CanImport(project, user, bound.TargetUnitId))
				return HttpForbiddenResult();
			// Applies to wizard previews only. The posted token must still be the upload's current
			// preview, and the posted mapping and field assignments must equal those the preview
			// was built from. For example, after Mapping issues T2, committing T1 fails because
			// CurrentPreviewToken is T2. Invalid posted assignments throw in ReadFieldAssignments,
			// and Execute turns that into an error page.
			if (bound.Receipt is null && bound.UploadState is not null)
			{
				if (bound.UploadState.CurrentPreviewToken != token ||
					!SameMapping(bound.Mapping, mapping) || !SameFieldAssignments(bound.Package.FieldDecisions, fieldAssignments))
				{
					return Page(project, user, new VendorImportViewModel
					{
						TargetUnitId = bound.TargetUnitId,
						Error = VendorImportLocalization.Get("MappingChanged")
					});
				}
			}
			// Expiry is checked only before a receipt exists.
			if (bound.Receipt is null && bound.ExpiresUtc < DateTime.UtcNow)
			{
				model.Error = VendorImportLocalization.Get("Expired");
			}
			else
			{
				try
				{
					// Wizard previews are queued as a background job and redirect to its page.
					// Direct previews are applied here, bound to the request's abort token.
					if (bound.UploadState is not null)
						return QueueBackground(project, user, bound);
					bound.Receipt = VendorMigrationService.Apply(project, user, bound.Package, bound.TargetUnitId,
						bound.Preview.Fingerprint, bound.OperationId, HttpContext.RequestAborted);
					model.Receipt = bound.Receipt;
				}
				catch (Exception exception) when (exception is not OperationCanceledException)
				{
					_logger.LogWarning(exception, "Vendor import apply rejected.");
					model.Error = VendorImportLocalization.Error(exception);
					// A busy database is reported as 503 with a two-second Retry-After. The model
					// keeps the token so the page can post the commit again. RestoreRetryWizard
					// also restores the upload fields when that upload is still cached.
					if (exception is VendorMigrationException { Code: "DatabaseBusy" })
					{
						model.CanRetry = true;
						RestoreRetryWizard(model, bound);
						Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
						Response.Headers.RetryAfter = "2";
					}
				}
			}
		}
		return Page(project, user, model);
		});
	}

	/// <summary>
	/// Returns null for an invalid model state, a token that is not 64 characters (NewToken's
	/// length), a cache miss, or a project, user or session mismatch. SessionId throws when there
	/// is no session, and Execute maps that to 403.
	/// </summary>
	private BoundPreview FindOwnedPreview(string token, Runtime.Code.BusinessLogic.Projects.Project project,
		Runtime.Code.BusinessLogic.UserManagement.User user) =>
		ModelState.IsValid && token is { Length: 64 } && Previews.TryGetValue(token, out BoundPreview bound) && bound is not null &&
		bound.ProjectId == project.UniqueIDAsString && bound.UserId == user.ID && bound.SessionId == SessionId()
			? bound : null;

	/// <summary>
	/// Buffers the whole file in memory and honours request abort. The size check uses the copied
	/// length rather than the declared length.
	/// </summary>
	private async Task<byte[]> ReadFile(IFormFile file)
	{
		using MemoryStream stream = new();
		await file.CopyToAsync(stream, HttpContext.RequestAborted);
		if (stream.Length > MaxFileBytes) throw new VendorMigrationPackageException("PackageTooLarge");
		return stream.ToArray();
	}

	/// <summary>
	/// The project sign-in session id. A missing or blank id throws UnauthorizedAccessException,
	/// which Execute and its callers turn into 403.
	/// </summary>
	private string SessionId() =>
		Code.Authorization.ProjectSignInHelper.GetProjectAndUserInfo(HttpContext)?.SessionId is { } sessionId && !string.IsNullOrWhiteSpace(sessionId)
			? sessionId
			: throw new UnauthorizedAccessException();

	/// <summary>
	/// In demo mode the view gets only the DemoRestricted error, with no targets. Otherwise targets
	/// are all units the user can import into, sorted by path, ignoring case, in the current
	/// culture.
	/// </summary>
	private IActionResult Page(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, VendorImportViewModel model)
	{
		if (_demo.Enabled)
		{
			model.Error = VendorImportLocalization.Get("DemoRestricted");
			return View(ViewPath, model);
		}
		model.Targets = project.TestUnitManager.GetAllTestUnits()
			.Where(unit => VendorMigrationService.CanImport(project, user, unit.ID))
			.Select(unit => new VendorImportTarget(unit.ID, unit.FullVisualPath))
			.OrderBy(unit => unit.Title, StringComparer.CurrentCultureIgnoreCase).ToArray();
		// Only the start page, with neither an upload nor a preview, lists result destinations and
		// recent jobs. Jobs whose target the user can no longer import into are hidden.
		if (model.UploadToken is null && model.Preview is null)
		{
			model.ResultDestinations = GetResultDestinations(project, user);
			HashSet<int> targets = model.Targets.Select(target => target.Id).ToHashSet();
			model.RecentJobs = Jobs.ListOwned(project.UniqueIDAsString, user.ID, user.UniqueID.ToString("D"))
				.Where(job => targets.Contains(job.TargetUnitId))
				.Select(ToJobView)
				.ToArray();
		}
		return View(ViewPath, model);
	}

	/// <summary>
	/// Resolves the current project and an active user, then runs the action.
	/// UnauthorizedAccessException becomes 403. Other errors, except cancellation, render the start
	/// page with a fresh model, so wizard fields are not carried over.
	/// </summary>
	private IActionResult Execute(Func<Runtime.Code.BusinessLogic.Projects.Project, Runtime.Code.BusinessLogic.UserManagement.User, IActionResult> action)
	{
		Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
		if (project is null) return ProjectNotFound();
		Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
		if (user is null || user.IsActive is false) return UserNotFound();
		try { return action(project, user); }
		catch (UnauthorizedAccessException exception)
		{
			_logger.LogWarning(exception, "Vendor import access rejected.");
			return HttpForbiddenResult();
		}
		catch (Exception exception) when (exception is not OperationCanceledException)
		{
			_logger.LogWarning(exception, "Vendor import request rejected.");
			return Page(project, user, new VendorImportViewModel { Error = VendorImportLocalization.Error(exception) });
		}
	}

	/// <summary>
	/// Turns posted custom-field rows into decisions keyed by source field, ignoring case. More
	/// than 250 rows throws. Rows with an empty destination are skipped. "create" keeps the posted
	/// field type. Otherwise the destination must be plain digits above zero, since
	/// NumberStyles.None rejects signs and spaces, so "7" maps to field 7 while " 7", "-7" and "0"
	/// throw. Blank source fields and duplicates throw, so "A" and "a" in one post are rejected.
	/// </summary>
	private static Dictionary<string, VendorMigrationFieldDecision> ReadFieldAssignments(
		IReadOnlyList<VendorImportFieldAssignment> assignments)
	{
		if (assignments is not null && assignments.Count > 250)
			throw new VendorMigrationPackageException("CustomFieldLimitExceeded");
		Dictionary<string, VendorMigrationFieldDecision> result = new(StringComparer.OrdinalIgnoreCase);
		foreach (VendorImportFieldAssignment assignment in assignments ?? [])
		{
			if (string.IsNullOrEmpty(assignment.Destination)) continue;
			VendorMigrationFieldDecision choice = assignment.Destination == "create"
				? new VendorMigrationFieldDecision("create", null, null, assignment.FieldType)
				: int.TryParse(assignment.Destination, System.Globalization.NumberStyles.None,
					System.Globalization.CultureInfo.InvariantCulture, out int mapped) && mapped > 0
					? new VendorMigrationFieldDecision("map", mapped, null, null)
					: throw new VendorMigrationPackageException("InvalidFieldDecision");
			if (string.IsNullOrWhiteSpace(assignment.SourceField) || !result.TryAdd(assignment.SourceField, choice))
				throw new VendorMigrationPackageException("InvalidFieldDecision");
		}
		return result;
	}

	/// <summary>
	/// Equal when the counts match and every posted decision equals, by ==, the expected decision
	/// for that source field. A null expected set counts as zero, and the count test stops before
	/// expected is dereferenced.
	/// </summary>
	private static bool SameFieldAssignments(IReadOnlyDictionary<string, VendorMigrationFieldDecision> expected,
		IReadOnlyList<VendorImportFieldAssignment> assignments)
	{
		var current = ReadFieldAssignments(assignments);
		return current.Count == (expected?.Count ?? 0) && current.All(item =>
			expected.TryGetValue(item.Key, out var choice) && choice == item.Value);
	}

	/// <summary>
	/// Gherkin path. The request cap is a little above the 1 MiB limit for an uploaded feature
	/// file.
	/// </summary>
	[HttpPost("gherkin/preview"), ValidateAntiForgeryToken,
	 RequestSizeLimit(1_200_000),
	 RequestFormLimits(MultipartBodyLengthLimit = 1_200_000)]
	public async Task<IActionResult> PreviewGherkin(VendorGherkinUpload request)
	{
		Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
		if (project is null) return ProjectNotFound();
		Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
		if (user is null || user.IsActive is false) return UserNotFound();
		if (_demo.Enabled || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
			return HttpForbiddenResult();
		VendorImportViewModel model = new()
		{
			TargetUnitId = request.TargetUnitId,
			SourceKey = request.SourceKey ?? "",
			GitCommit = request.GitCommit ?? "",
			Provider = "gherkin"
		};
		string repositoryPath = request.RepositoryPath?.Trim();
		bool external = !string.IsNullOrEmpty(repositoryPath);
		// With a repository path, the feature is read from the configured repository and no file
		// may be uploaded. Without one, a feature file of 1 byte to 1 MiB is required. Both cases
		// need a source key, a commit and a positive target id.
		if (!ModelState.IsValid || (external ? request.Feature is not null :
			request.Feature is not { Length: > 0 and <= 1024 * 1024 }) ||
			string.IsNullOrWhiteSpace(model.SourceKey) ||
			string.IsNullOrWhiteSpace(model.GitCommit) || request.TargetUnitId <= 0)
		{
			model.Error = VendorImportLocalization.Get("GherkinUploadRequired");
			return Page(project, user, model);
		}
		if (!VendorMigrationService.CanImport(project, user, request.TargetUnitId))
			return HttpForbiddenResult();
		try
		{
			// Backslashes are turned into slashes before GetFileName, so a client path such as
			// "C:\x\login.feature" reduces to "login.feature" on any OS.
			model.Package = external
				? await ConfiguredGherkinRepository.ReadPackageAsync(HttpContext.RequestServices.GetRequiredService<Microsoft.Extensions.Configuration.IConfiguration>(),
					project.UniqueID, model.SourceKey, model.GitCommit, repositoryPath, HttpContext.RequestAborted)
				: VendorMigrationPackageReader.ReadGherkin(await ReadFile(request.Feature), Path.GetFileName(request.Feature.FileName.Replace('\\', '/')), model.SourceKey, model.GitCommit);
			BuildPreview(project, user, model);
		}
		catch (VendorMigrationPackageException exception)
		{
			_logger.LogInformation("Gherkin source rejected with {Code}.", exception.Code);
			model.Error = VendorImportLocalization.Get(exception.Code == "PackageTooLarge" ? "GherkinUploadRequired" : exception.Code);
		}
		catch (Exception exception) when (exception is not OperationCanceledException)
		{
			_logger.LogWarning(exception, "Gherkin import preview rejected.");
			model.Error = VendorImportLocalization.Error(exception);
		}
		return Page(project, user, model);
	}

	/// <summary>
	/// One profile file per project, stored under its local resources folder in "Web".
	/// </summary>
	private static string ProfilePath(Runtime.Code.BusinessLogic.Projects.Project project) =>
		Path.Combine(project.LocalResourcesFolderPath.FullName, "Web", "VendorImportProfiles.json");

	private static VendorImportProfile[] ReadProfiles(Runtime.Code.BusinessLogic.Projects.Project project, string provider) =>
		ReadAllProfiles(project).Where(item => item.Provider == provider).OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();

	/// <summary>
	/// A missing file or a JSON null gives an empty list. Read and Delete sharing let other readers
	/// open the file, and let it be replaced, while this handle is open.
	/// </summary>
	private static List<VendorImportProfile> ReadAllProfiles(Runtime.Code.BusinessLogic.Projects.Project project)
	{
		string path = ProfilePath(project);
		if (System.IO.File.Exists(path) is false)
			return [];
		using FileStream stream = new(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
		return System.Text.Json.JsonSerializer.Deserialize<List<VendorImportProfile>>(stream) ?? [];
	}

	/// <summary>
	/// Only the right-hand name is trimmed; stored names are saved already trimmed.
	/// </summary>
	private static bool ProfileNamesEqual(string left, string right) =>
		string.Equals(left, right?.Trim(), StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Saves or overwrites the mapping profile named in the model for the current provider. The
	/// mapping must use only current column names, compared ordinally, and every required field
	/// must be mapped. A profile with the same provider and name, compared ignoring case, is
	/// removed before the count check. Replacing one at 100 profiles therefore succeeds, while a
	/// new 101st is refused.
	/// </summary>
	private static bool TrySaveProfile(Runtime.Code.BusinessLogic.Projects.Project project, VendorImportViewModel model)
	{
		string name = model.ProfileName.Trim();
		if (string.IsNullOrWhiteSpace(name) || name.Length > MaxProfileNameLength)
		{
			model.Error = string.Format(VendorImportLocalization.Get("ProfileNameLimit"), MaxProfileNameLength);
			return false;
		}
		if (model.Mapping.Any(item =>
			(!string.IsNullOrEmpty(item.Value) && !model.Columns.Contains(item.Value, StringComparer.Ordinal))
			|| (VendorImportWizard.IsRequired(item.Key) && string.IsNullOrEmpty(item.Value))))
		{
			model.Error = VendorImportLocalization.Get("ProfileMappingRequired");
			return false;
		}
		lock (ProfilesSync)
		{
			string path = ProfilePath(project);
			// The exclusive ".lock" file makes another process fail with an IO error while this
			// one writes. InspectAndPreview's catch shows that failure as a page error.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using FileStream _ = new(path + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			List<VendorImportProfile> profiles = ReadAllProfiles(project)
				.Where(item => item.Provider != model.Provider || !ProfileNamesEqual(item.Name, name)).ToList();
			if (profiles.Count >= MaxProfiles)
			{
				model.Error = string.Format(VendorImportLocalization.Get("ProfileCountLimit"), MaxProfiles);
				return false;
			}
			profiles.Add(new VendorImportProfile(model.Provider, name, new Dictionary<string, string>(model.Mapping), model.Package?.FieldDecisions));
			// The JSON goes to a unique temporary file that is then moved over the real path, so
			// readers see either the old list or the new one. The finally block removes the
			// temporary file if the move did not happen.
			string temporary = $"{path}.{Guid.NewGuid():N}.tmp";
			try
			{
				System.IO.File.WriteAllText(temporary, System.Text.Json.JsonSerializer.Serialize(profiles));
				System.IO.File.Move(temporary, path, overwrite: true);
			}
			finally { if (System.IO.File.Exists(temporary)) System.IO.File.Delete(temporary); }
			model.Profiles = profiles.Where(item => item.Provider == model.Provider).OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
		}
		model.ProfileName = name;
		model.Notice = VendorImportLocalization.Get("ProfileSaved");
		return true;
	}

	/// <summary>
	/// Serves only receipts from synchronous commits kept on the cached preview; background
	/// receipts come from DownloadBackgroundReceipt. The receipt is read under the preview's lock.
	/// </summary>
	[HttpPost("receipt"), ValidateAntiForgeryToken]
	public async Task<IActionResult> DownloadReceipt(string token)
	{
		if (_demo.Enabled || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
			return HttpForbiddenResult();
		return Execute((project, user) =>
		{
		BoundPreview bound = FindOwnedPreview(token, project, user);
		if (bound is null) return NotFound();
		if (!VendorMigrationService.CanImport(project, user, bound.TargetUnitId)) return HttpForbiddenResult();
		VendorMigrationReceipt receipt;
		lock (bound.Sync) receipt = bound.Receipt;
		return receipt is null ? NotFound() : File(CreateReceiptWorkbook(receipt),
			"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			$"import-{receipt.OperationId:N}.xlsx");
		});
	}

	internal static string Localize(string key) => VendorImportLocalization.Get(key);

	// Helper used by receipt download.
	internal static byte[] CreateReceiptWorkbook(VendorMigrationReceipt receipt)
	{
		using Workbook workbook = new();
		// Builds an xlsx in memory. The cases sheet and the diagnostics sheet are always written,
		// with a null diagnostics list giving only headers. Field, run, history and Gherkin sheets
		// are added only when the receipt holds that data.
		Worksheet cases = workbook.Worksheets[0];
		cases.Name = Localize("ReceiptCases");
		// A case without a created test case id leaves that cell empty. Each blocker is localized,
		// and the blockers are joined with newlines into one cell.
		WriteSheet(cases, [Localize("ExternalId"), Localize("Name"), Localize("Status"), Localize("ReceiptTargetId"), Localize("Diagnostics")],
			receipt.Items.Select(item => new CellValue[]
			{
				item.ExternalId, item.Name, Localize(item.Status),
				item.TestCaseId is { } id ? id : CellValue.Empty,
				string.Join("\n", item.Blockers.Select(Localize))
			}));
		WriteSheet(workbook.Worksheets.Add(Localize("Diagnostics")),
			[Localize("Status"), Localize("Diagnostics"), Localize("ReceiptSource"), Localize("Row"), Localize("ReceiptDetail")],
			(receipt.Diagnostics ?? []).Select(item => new CellValue[]
			{
				Localize(VendorImportLocalization.DiagnosticStatus(item)), Localize(item.Code), item.Sheet,
				item.Row > 0 ? item.Row : CellValue.Empty, item.Detail
			}));
		if (receipt.Fields.Length > 0)
			WriteSheet(workbook.Worksheets.Add(Localize("FieldReceipt")),
				[Localize("CustomFieldSource"), Localize("CustomFieldTarget"), Localize("Status"), Localize("FieldImported"), Localize("FieldOmitted")],
				receipt.Fields.Select(field => new CellValue[] { field.SourceField, field.TargetField ?? "", Localize(field.Status), field.Imported, field.Omitted }));
		// Historical runs take precedence; a single result run sheet is written only when there
		// are none.
		if (receipt.ImportedHistoricalRuns is { Length: > 0 })
			WriteSheet(workbook.Worksheets.Add(Localize("HistoricalRuns")),
				[Localize("ReceiptExecutionKey"), Localize("ReceiptRunId")],
				receipt.ImportedHistoricalRuns.Select(run => new CellValue[] { run.ExecutionKey, run.TestRunId }));
		else if (receipt.ImportedResultRunId is int run)
			WriteSheet(workbook.Worksheets.Add(Localize("ReceiptResultRun")), [Localize("ReceiptRunId")], [[ run ]]);
		// Execution times are written in UTC using the invariant round-trip "O" format. The
		// disposition is localized through an "ExecutionDisposition_" key.
		if (receipt.ExecutionHistory is { Length: > 0 })
			WriteSheet(workbook.Worksheets.Add(Localize("ReceiptExecutionHistory")),
				[Localize("Row"), Localize("ReceiptExecutionKey"), Localize("ExternalId"), Localize("ReceiptSourceStatus"), Localize("ReceiptExecutedUtc"), Localize("ReceiptDisposition")],
				receipt.ExecutionHistory.Select(row => new CellValue[] { row.Row, row.ExecutionKey ?? "", row.CaseExternalId ?? "", row.SourceStatus ?? "",
					row.ExecutedUtc?.UtcDateTime.ToString("O", System.Globalization.CultureInfo.InvariantCulture) ?? "",
					Localize("ExecutionDisposition_" + row.Disposition) }));
		if (receipt.Gherkin is { } gherkin)
			WriteSheet(workbook.Worksheets.Add(Localize("GherkinReceipt")), [Localize("GherkinFile"), Localize("GherkinCommit"), Localize("GherkinOrigin")],
				[[ gherkin.FileName, gherkin.Commit, VendorImportLocalization.GherkinProvenance(gherkin) ]]);
		using MemoryStream output = new();
		workbook.SaveDocument(output, DocumentFormat.Xlsx);
		return output.ToArray();
	}

	/// <summary>
	/// Headers go in row 0, in bold, and each header column is set to 32 characters wide. Data
	/// starts at row 1, so three rows fill rows 1 to 3. A row with more values than headers is
	/// still written, but its extra columns keep the default width.
	/// </summary>
	private static void WriteSheet(Worksheet sheet, string[] headers, IEnumerable<CellValue[]> rows)
	{
		for (int column = 0; column < headers.Length; column++)
		{
			sheet.Cells[0, column].Value = headers[column];
			sheet.Columns[column].WidthInCharacters = 32;
		}
		sheet.Rows[0].Font.Bold = true;
		int row = 1;
		foreach (CellValue[] values in rows)
		{
			for (int column = 0; column < values.Length; column++)
				sheet.Cells[row, column].Value = values[column];
			row++;
		}
	}

	/// <summary>
	/// Wizard first step. The request cap is above the workbook, attachment and results limits
	/// added together.
	/// </summary>
	[HttpPost("upload"), ValidateAntiForgeryToken,
	 RequestSizeLimit(54_000_000),
	 RequestFormLimits(MultipartBodyLengthLimit = 54_000_000)]
	// Upload staged for mapping preview.
	public async Task<IActionResult> Upload(VendorImportUpload request)
	{
		Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
		if (project is null) return ProjectNotFound();
		Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
		if (user is null || user.IsActive is false) return UserNotFound();
		if (_demo.Enabled || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
			return HttpForbiddenResult();
		if (!VendorMigrationService.CanImport(project, user, request.TargetUnitId)) return HttpForbiddenResult();
		VendorImportViewModel model = new()
		{
			TargetUnitId = request.TargetUnitId,
			Provider = "",
			ResultEnvironmentId = request.ResultEnvironmentId,
			ImportHistory = request.ImportHistory
		};
		// The workbook may be .xlsx, .csv, .xml, .xls or .zip, checked ignoring case, and at most
		// MaxWorkbookBytes. Attachments follow the same rules as in Preview.
		if (ModelState.IsValid is false || request.Workbook is not { Length: > 0 and <= MaxWorkbookBytes } ||
			Path.GetExtension(request.Workbook.FileName).ToLowerInvariant() is not ".xlsx" and not ".csv" and not ".xml" and not ".xls" and not ".zip" ||
			request.Attachments is { Length: > MaxFileBytes } ||
			request.Attachments is { Length: > 0 } zip && Path.GetExtension(zip.FileName).Equals(".zip", StringComparison.OrdinalIgnoreCase) is false)
		{
			model.Error = VendorImportLocalization.Get("InvalidWizardUpload");
			return Page(project, user, model);
		}
		try
		{
			BoundResults results = null;
			// Supplying any one of a results file, an environment or the history flag makes all of
			// them required. That means a results file of 1 byte to 10 MiB ending in .csv, .xlsx
			// or .json, and a positive environment id.
			if (request.Results is not null || request.ResultEnvironmentId is not null || request.ImportHistory)
			{
				if (request.Results is not { Length: > 0 and <= MaxWorkbookBytes } ||
					Path.GetExtension(request.Results.FileName).ToLowerInvariant() is not ".csv" and not ".xlsx" and not ".json" ||
					request.ResultEnvironmentId is not > 0)
				{
					model.Error = VendorImportLocalization.Get("InvalidResultUpload");
					return Page(project, user, model);
				}
				int resultEnvironmentId = request.ResultEnvironmentId.Value;
				// The environment must be one where the user may start a test run; any other id
				// answers 403.
				if (!GetResultDestinations(project, user).Any(item => item.EnvironmentId == resultEnvironmentId)) return HttpForbiddenResult();
				string resultName = Path.GetFileName(request.Results.FileName.Replace('\\', '/'));
				byte[] result = await ReadFile(request.Results);
				results = new BoundResults(resultName, result, resultEnvironmentId, request.ImportHistory);
			}
			byte[] workbook = await ReadFile(request.Workbook);
			byte[] attachments = request.Attachments is { Length: > 0 } ? await ReadFile(request.Attachments) : null;
			model.FileName = Path.GetFileName(request.Workbook.FileName.Replace('\\', '/'));
			// XML files are probed for their provider; other files use tabular detection. An
			// undetected provider stays empty for the user to choose in the Source step.
			model.Provider = Path.GetExtension(model.FileName).Equals(".xml", StringComparison.OrdinalIgnoreCase)
				? VendorMigrationPackageReader.DetectXmlProvider(workbook) ?? ""
				: VendorMigrationPackageReader.DetectTabularProviderForBackgroundImport(workbook, model.FileName) ?? "";
			model.UploadToken = NewToken();
			// The upload is bound to the creating project, user and session. Its cache Size is the
			// sum of its file bytes plus 1024, so a 2,000,000-byte workbook alone costs 2,001,024.
			BoundUpload bound = new(project.UniqueIDAsString, user.ID, SessionId(), request.TargetUnitId, model.FileName, workbook, attachments, results);
			Uploads.Set(model.UploadToken, bound, new MemoryCacheEntryOptions
			{
				AbsoluteExpirationRelativeToNow = DraftLifetime,
				Size = workbook.Length + (attachments?.Length ?? 0) + (results?.Content.Length ?? 0) + 1024
			});
		}
		catch (Exception exception) when (exception is not OperationCanceledException)
		{
			_logger.LogWarning(exception, "Vendor import upload rejected.");
			model.Error = VendorImportLocalization.Error(exception);
			// Clearing the token makes the page show the upload form again instead of the source
			// step.
			model.UploadToken = null;
		}
		return Page(project, user, model);
	}

	[HttpPost("source"), ValidateAntiForgeryToken]
	// Choose a source.
	public Task<IActionResult> Source(VendorImportSourceRequest request, bool chooseAgain = false) => UseUpload(request,
		(project, user, upload, model) =>
		{
			// Clearing the token makes any earlier preview of this upload uncommittable. With
			// chooseAgain, the page returns to source selection without inspecting the file.
			upload.State.CurrentPreviewToken = null;
			if (!chooseAgain) InspectAndPreview(project, user, upload, model);
		});

	[HttpPost("mapping"), ValidateAntiForgeryToken]
	// Map uploaded fields.
	public Task<IActionResult> Mapping(VendorImportMappingRequest request, string intent) => UseUpload(request,
		(project, user, upload, model) =>
		{
			// Invalidates earlier previews as in Source. It keeps the posted profile name so the
			// save intent can use it.
			upload.State.CurrentPreviewToken = null;
			model.ProfileName = request.ProfileName ?? "";
			InspectAndPreview(project, user, upload, model, request, intent);
		});

	/// <summary>
	/// Gate for the wizard steps. The upload token must be 64 characters, still cached and owned by
	/// this project, user and session, or the Expired page is shown. Provider and source key come
	/// from the request, lowercased and trimmed. The step runs under the upload's lock, and the
	/// page is rendered after the lock is released.
	/// </summary>
	private async Task<IActionResult> UseUpload(VendorImportSourceRequest request, Action<Runtime.Code.BusinessLogic.Projects.Project, Runtime.Code.BusinessLogic.UserManagement.User, BoundUpload, VendorImportViewModel> action)
	{
		if (_demo.Enabled || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
			return HttpForbiddenResult();
		return Execute((project, user) =>
		{
		if (ModelState.IsValid is false || request.UploadToken is not { Length: 64 } || Uploads.TryGetValue(request.UploadToken, out BoundUpload upload) is false || upload is null || upload.ProjectId != project.UniqueIDAsString || upload.UserId != user.ID || upload.SessionId != SessionId())
			return Page(project, user, new VendorImportViewModel { Error = VendorImportLocalization.Get("Expired") });
		if (VendorMigrationService.CanImport(project, user, upload.TargetUnitId) is false) return HttpForbiddenResult();
		VendorImportViewModel model = new() { UploadToken = request.UploadToken, TargetUnitId = upload.TargetUnitId, FileName = upload.FileName, Provider = request.Provider?.ToLowerInvariant() ?? "", SourceKey = request.SourceKey?.Trim() ?? "" };
		lock (upload.State.Sync) action(project, user, upload, model);
		return Page(project, user, model);
		});
	}

	/// <summary>
	/// The provider must be a known wizard provider and the source key 1 to 200 characters. On the
	/// first visit the detected mapping is used. Later visits use the posted mapping, with null
	/// values turned into "".
	/// </summary>
	private void InspectAndPreview(Runtime.Code.BusinessLogic.Projects.Project project,
		Runtime.Code.BusinessLogic.UserManagement.User user, BoundUpload upload,
		VendorImportViewModel model, VendorImportMappingRequest request = null, string intent = null)
	{
		if (VendorImportWizard.Providers.Contains(model.Provider) is false ||
			model.SourceKey.Length is < 1 or > 200)
		{
			model.Error = VendorImportLocalization.Get("InvalidWizardSource");
			return;
		}
		try
		{
			var fields = VendorMigrationPackageReader.InspectForBackgroundImport(upload.Workbook, upload.FileName, model.Provider);
			model.Columns = fields.Columns;
			model.Profiles = ReadProfiles(project, model.Provider);
			Dictionary<string, string> current = request is null ? fields.Mapping : request.Mapping.ToDictionary(item => item.Key, item => item.Value ?? "", StringComparer.Ordinal);
			Dictionary<string, VendorMigrationFieldDecision> choices = ReadFieldAssignments(request?.FieldAssignments);
			// Loading a profile matches its saved column names to the current columns ignoring
			// case and keeps the file's own spelling, so a saved "SUMMARY" becomes "Summary".
			// Unmatched columns become "". The profile's field decisions replace the posted ones.
			if (intent == "load")
			{
				VendorImportProfile profile = model.Profiles.FirstOrDefault(item => ProfileNamesEqual(item.Name, request?.SelectedProfile));
				if (profile is null) model.Error = VendorImportLocalization.Get("ChooseProfile");
				else
				{
					current = profile.Mapping.ToDictionary(item => item.Key, item =>
						fields.Columns.FirstOrDefault(column => column.Equals(item.Value, StringComparison.OrdinalIgnoreCase)) ?? "", StringComparer.Ordinal);
					choices = profile.FieldDecisions is null ? new(StringComparer.OrdinalIgnoreCase) : new(profile.FieldDecisions, StringComparer.OrdinalIgnoreCase);
					model.Notice = VendorImportLocalization.Get("ProfileLoaded");
				}
			}
			// Only the wizard's known fields are kept. Posted keys outside them are dropped, and
			// missing fields map to "".
			model.Mapping = VendorImportWizard.Fields.ToDictionary(field => field, field => current.GetValueOrDefault(field) ?? "", StringComparer.Ordinal);
			model.Package = VendorMigrationPackageReader.ReadMappedForBackgroundImport(upload.Workbook, upload.FileName, model.Provider,
				model.SourceKey, model.Mapping, upload.Attachments);
			if (upload.Results is { } results)
			{
				// An unknown environment, or one without a plan, throws. The catch below reports
				// it as a page error rather than a 403.
				Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.TestEnvironment environment = project.TestEnvironmentManager.GetTestEnvironmentByID(results.EnvironmentId);
				Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan plan = environment?.TestPlan
					?? throw new UnauthorizedAccessException();
				string source = VendorImportLocalization.Get("Provider_" + model.Provider);
				model.Package = VendorMigrationPackageReader.WithLatestResults(model.Package,
					results.Content, results.FileName, plan.ID, environment.ID, source,
					string.Format(VendorImportLocalization.Get("ImportedRunTitle"), source), provider: model.Provider,
					importHistory: results.ImportHistory);
				model.ResultDestination = plan.Title + " · " + environment.Name;
			}
			// Only decisions for custom fields listed on the model are kept. The package's own
			// decisions are replaced only when at least one remains.
			var accepted = model.CustomFields.Where(choices.ContainsKey).ToDictionary(source => source, source => choices[source], StringComparer.OrdinalIgnoreCase);
			if (accepted.Count > 0) model.Package = model.Package with { FieldDecisions = accepted };
			BuildPreview(project, user, model, upload);
			// The profile is saved only when the preview has no blocking field-decision
			// diagnostic. A null preview also allows the save, because the comparison is with
			// true.
			if (intent == "save" && model.Preview?.Diagnostics.Any(diagnostic => diagnostic.BlocksImport &&
				diagnostic.Code is "InvalidFieldDecision" or "InvalidFieldValue" or "CustomFieldLimitExceeded") != true)
				TrySaveProfile(project, model);
		}
		catch (Exception exception) when (exception is not OperationCanceledException)
		{
			_logger.LogWarning(exception, "Vendor import mapping preview rejected.");
			model.Error = VendorImportLocalization.Error(exception);
		}
	}

	/// <summary>
	/// Direct previews and wizard previews use different preview calls. A preview that cannot be
	/// applied gets no token and is not cached. Otherwise a BoundPreview is cached under a fresh
	/// token with a new OperationId. The mapping is stored only for wizard previews, the only case
	/// where Commit compares it.
	/// </summary>
	private void BuildPreview(Runtime.Code.BusinessLogic.Projects.Project project,
		Runtime.Code.BusinessLogic.UserManagement.User user, VendorImportViewModel model,
		BoundUpload upload = null)
	{
		VendorMigrationPackage package = model.Package;
		model.Preview = upload is null
			? VendorMigrationService.Preview(project, user, package, model.TargetUnitId)
			: VendorMigrationService.PreviewForBackgroundImport(project, user, package, model.TargetUnitId);
		model.FieldOptions = model.Preview.FieldOptions;
		if (!model.Preview.CanApply) return;
		BoundPreview bound = new(project.UniqueIDAsString, user.ID, SessionId(), model.TargetUnitId, package, model.Preview, Guid.NewGuid())
		{
			UploadState = upload?.State,
			UploadToken = model.UploadToken,
			Columns = model.Columns,
			Provider = model.Provider,
			SourceKey = model.SourceKey,
			Mapping = upload is null ? null : model.Mapping
		};
		model.Token = NewToken();
		// Estimates the cached size in bytes. Attachment bytes are counted as is, and strings at
		// two bytes per character. Fixed overheads are added: 2048 per case, 256 per relationship
		// or diagnostic, 32 per column and 128 per result. For example, one case with 100
		// characters of text and a 1000-byte attachment counts 1000 + 200 + 2048 = 3248.
		long size = package.Cases.Sum(item => item.Attachments.Sum(file => (long)file.Content.Length) + 2L * (item.ExternalId.Length + item.Name.Length + item.FolderPath.Length + item.Description.Length + item.Prerequisites.Length + item.Steps.Length + item.ExpectedResult.Length + item.Attributes.Sum(attribute => attribute.Key.Length + attribute.Value.Length)) + 2048)
			+ package.Relationships.Sum(item => 2L * (item.FromExternalId.Length + item.ToExternalId.Length + item.Type.Length) + 256)
			+ model.Preview.Diagnostics.Sum(item => 2L * (item.Code.Length + item.Sheet.Length + item.Detail.Length) + 256)
			+ (model.Columns?.Sum(column => 2L * column.Length + 32L) ?? 0)
			+ (package.ResultImport?.Results.Sum(result => 2L * result.ExternalId.Length + 128) ?? 0)
			+ (package.ResultImport?.HistoricalRuns?.Sum(run => 2L * run.ExecutionKey.Length + run.Results.Sum(result => 2L * result.ExternalId.Length + 128)) ?? 0);
		// The 45-minute cache life outlasts the 15-minute commit window. A receipt therefore stays
		// downloadable longer, and a late commit finds the entry and reports Expired. Math.Max
		// keeps the Size positive.
		Previews.Set(model.Token, bound, new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(45), Size = Math.Max(1L, size) });
		if (upload is not null) upload.State.CurrentPreviewToken = model.Token;
	}

	/// <summary>
	/// Does nothing unless the preview came from an upload that is still cached. Otherwise it puts
	/// the upload token, file name and preview columns back on the model.
	/// </summary>
	private static void RestoreRetryWizard(VendorImportViewModel model, BoundPreview bound)
	{
		if (bound.UploadToken is null || Uploads.TryGetValue(bound.UploadToken, out BoundUpload upload) is false || upload is null)
			return;
		model.UploadToken = bound.UploadToken;
		model.FileName = upload.FileName;
		model.Columns = bound.Columns;
	}

	/// <summary>
	/// Lists one destination per environment of each test plan visible to the user on which they
	/// may start a new run. The list is sorted by plan title, then environment name, ignoring case.
	/// </summary>
	private static VendorImportResultDestination[] GetResultDestinations(Runtime.Code.BusinessLogic.Projects.Project project,
		Runtime.Code.BusinessLogic.UserManagement.User user)
	{
		TestPlanUserActionsController actions = new(project, user);
		return new TestPlanController(project).GetAllTestPlansForUser(user)
			.Where(actions.CanStartNewTestRunOnTestPlan)
			.SelectMany(plan => plan.TestEnvironments.Select(environment => new VendorImportResultDestination(
				environment.ID, plan.Title, environment.Name)))
			.OrderBy(item => item.Plan, StringComparer.CurrentCultureIgnoreCase)
			.ThenBy(item => item.Environment, StringComparer.CurrentCultureIgnoreCase).ToArray();
	}

	/// <summary>
	/// Hex-encodes 32 bytes from the cryptographic random generator, giving the 64 characters the
	/// token checks expect.
	/// </summary>
	private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

	/// <summary>
	/// Equal only when the counts match and every expected field has an ordinally equal posted
	/// value, with a null posted value read as "". So an expected "Summary" against a posted null
	/// does not match.
	/// </summary>
	private static bool SameMapping(IReadOnlyDictionary<string, string> expected, Dictionary<string, string> current) =>
		current is not null && current.Count == expected.Count &&
		expected.All(pair => current.TryGetValue(pair.Key, out var value) && string.Equals(pair.Value, value ?? "", StringComparison.Ordinal));
}
