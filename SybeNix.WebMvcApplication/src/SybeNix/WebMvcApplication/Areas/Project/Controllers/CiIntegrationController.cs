/*
 * Serves the project pages that bring CI build artifacts into a test run. The actions start or
 * refresh a CI operation, preview an artifact, adjust case mappings, commit, retry a preview, show
 * the result, or discard an artifact. Every action runs through Execute, which checks the model,
 * resolves the current project and an active user, and fills shared ViewData. Execute then renders
 * the Index view with a model that the action builds through Page. Service calls get an Identity
 * string built from the session. The preview token ties a preview to the later Mapping and Commit
 * posts.
 */
using System.Net.Http;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.CiIntegration;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.CiIntegration;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/ci")]
[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
public sealed class CiIntegrationController : ProjectMvcBaseController
{
	private ILogger<CiIntegrationController> Logger;
	private IWebHostEnvironment Environment;
	private CiIntegrationService Service;
	/// <summary>
	/// Created here rather than injected; Page uses it to read the import context of the run.
	/// </summary>
	private AutomationImportWebService Imports;
	private DemoAiBudgetOptions DemoOptions;

	public CiIntegrationController(ILogger<CiIntegrationController> logger, IWebHostEnvironment environment,
		CiIntegrationService service, DemoAiBudgetOptions demoOptions)
	{
		Logger = logger;
		Environment = environment;
		Service = service;
		Imports = new AutomationImportWebService();
		DemoOptions = demoOptions;
	}

	[HttpGet("")]
	public Task<IActionResult> Index(int testRunId, Guid? operationId = null)
	{
		return Execute((project, user) =>
		{
			// With a run id, the page is built for that run, and a given operationId loads that
			// operation's state into the model.
			if (testRunId > 0)
				return Task.FromResult(Page(project, user, testRunId,
					operationId.HasValue ? Service.ReadOperation(project, user, operationId.Value, Identity()) : null, null, null, false));

			// Demo mode blocks only this run-less landing page; the run-specific branch above
			// still renders.
			if (DemoOptions.Enabled)
				return Task.FromResult(new CiIntegrationViewModel { Error = AutomationImportLocalization.Get("DemoRestricted") });

			ViewData["RunOperationSelection"] = RunOperationSelection.Options(project, user, true);
			return Task.FromResult(new CiIntegrationViewModel());
		});
	}

	[HttpGet("tools/{platform}")]
	public IActionResult DownloadTool(string platform)
	{
		if (DemoOptions.Enabled || this.GetCurrentProject() == null)
			return NotFound();

		// Only "windows" and "linux" map to a folder and file name; any other value yields the
		// default tuple, whose null Item1 leads to the 404 below.
		var tool = platform switch
		{
			"windows" => ("win-x64", "garravio.exe"),
			"linux" => ("linux-x64", "garravio"),
			_ => default
		};
		if (tool.Item1 == null)
			return NotFound();

		var path = Path.Combine(Environment.ContentRootPath, "CiTools", tool.Item1, tool.Item2);
		// The final true enables range processing, so clients can resume a partial download.
		return System.IO.File.Exists(path)
			? PhysicalFile(path, "application/octet-stream", tool.Item2, true)
			: NotFound();
	}

	[HttpPost("start"), ValidateAntiForgeryToken]
	public Task<IActionResult> Start(int testRunId, Guid connectionId, Guid operationId, bool confirmed)
	{
		return Execute(async (project, user) =>
		{
			// An unchecked confirmation becomes a domain error that Execute shows on the page, not
			// a 400.
			if (!confirmed)
				throw new CiIntegrationException("ConfirmationRequired");
			// RequestAborted lets the service cancel its remote calls if the client disconnects.
			var operation = await Service.StartAsync(
				project, user, connectionId, testRunId, operationId,
				Identity(), HttpContext.RequestAborted);
			return Page(project, user, testRunId, operation);
		});
	}

	[HttpPost("refresh"), ValidateAntiForgeryToken]
	public Task<IActionResult> Refresh(Guid operationId)
	{
		return Execute(async (project, user) =>
		{
			var operation = await Service.RefreshAsync(project, user, operationId, Identity(), HttpContext.RequestAborted);
			// Only the operation id is posted, so the run id is taken from the refreshed
			// operation.
			return Page(project, user, operation.TestRunId, operation);
		});
	}

	[HttpPost("preview"), ValidateAntiForgeryToken]
	public Task<IActionResult> Preview(CiFetchRequest request)
	{
		return Execute(async (project, user) =>
		{
			// The first preview is requested with an empty mapping list.
			var preview = await Service.PreviewArtifactAsync(
				project, user, request.ConnectionId, request.TestRunId, request.BuildNumber,
				request.ImportId, [], Identity(), HttpContext.RequestAborted);
			return Page(project, user, request.TestRunId, preview: preview);
		});
	}

	[HttpPost("mapping"), ValidateAntiForgeryToken, RequestFormLimits(ValueCountLimit = 5000)]
	public Task<IActionResult> Mapping(AutomationImportMapRequest request)
	{
		return Execute((project, user) =>
		{
			// More than 1000 rows rejects the request. A row must set both PlannedVariantId and
			// ResultDefinitionId or neither, so a row with variant 5 and no result definition
			// rejects the whole request.
			if (request.Rows.Count > 1000 || request.Rows.Any(row =>
				    row.PlannedVariantId.HasValue != row.ResultDefinitionId.HasValue))
				throw new CiIntegrationException("InvalidMapping");
			// Rows with neither id are dropped, which leaves those external cases unmapped in the
			// repreview.
			var mappings = request.Rows.Where(row => row.PlannedVariantId.HasValue)
				.Select(row => new AutomationImportMapping(
					row.ExternalCaseId, row.PlannedVariantId!.Value, row.ResultDefinitionId!.Value))
				.ToArray();
			var preview = Service.Repreview(project, user, request.Token, mappings, Identity());
			return Task.FromResult(Page(project, user, preview.TestRunId, preview: preview, reviewed: true));
		});
	}

	[HttpPost("commit"), ValidateAntiForgeryToken]
	public async Task<IActionResult> Commit(string token)
	{
		var result = await Execute((project, user) =>
		{
			var outcome = Service.Commit(project, user, token, Identity());
			return Task.FromResult(Page(project, user, outcome.TestRunId, outcome: outcome));
		});
		// A successful commit leaves an Outcome in the view model, so the user is redirected to
		// Result by import id. Errors and forbidden or not-found results pass through unchanged.
		return result is ViewResult { Model: CiIntegrationViewModel { Import.Outcome: { } outcome } } ?
			RedirectToAction(nameof(Result), new { importId = outcome.ImportId }) : result;
	}

	[HttpPost("retry-preview"), ValidateAntiForgeryToken]
	public Task<IActionResult> RetryPreview(Guid importId)
	{
		return Execute(async (project, user) =>
		{
			var preview = await Service.RetryPreviewAsync(project, user, importId, Identity(), HttpContext.RequestAborted);
			return Page(project, user, preview.TestRunId, preview: preview, reviewed: true);
		});
	}

	[HttpGet("result/{importId:guid}")]
	public Task<IActionResult> Result(Guid importId)
	{
		return Execute((project, user) =>
		{
			var outcome = Service.ReadOutcome(project, user, importId, Identity());
			return Task.FromResult(Page(project, user, outcome.TestRunId, outcome: outcome));
		});
	}

	/// <summary>
	/// A GET on these POST-only routes, such as a reload after a post, gets an ArtifactNotFound
	/// error page.
	/// </summary>
	[HttpGet("mapping"), HttpGet("preview"), HttpGet("commit")]
	public Task<IActionResult> ExpiredPreview()
	{
		return Execute((_, _) => Task.FromResult(new CiIntegrationViewModel
		{ Error = CiIntegrationLocalization.Get("ArtifactNotFound") }));
	}

	[HttpPost("discard"), ValidateAntiForgeryToken]
	public Task<IActionResult> Discard(Guid importId, int testRunId)
	{
		return Execute((project, user) =>
		{
			Service.DiscardArtifact(project, user, importId, Identity());
			// The flag is stored in TempData so the page can show that the artifact was discarded.
			TempData["CiDiscarded"] = "1";
			return Task.FromResult(Page(project, user, testRunId));
		});
	}

	/// <summary>
	/// Each render lists the connections of the run again and reads the import context again, so
	/// the page reflects current state after every action.
	/// </summary>
	private CiIntegrationViewModel Page(
		Project project, User user, int runId,
		CiOperation operation = null,
		AutomationImportPreview preview = null,
		AutomationImportOutcome outcome = null,
		bool reviewed = false) =>
		new()
		{
			TestRunId = runId,
			Operation = operation,
			Connections = Service.ListConnections(project, user, runId),
			Import = new AutomationImportViewModel
			{
				Context = Imports.Read(project, user, runId),
				Preview = preview,
				Outcome = outcome,
				MappingReviewed = reviewed
			}
		};

	/// <summary>
	/// Returns "web:" followed by the session id. A missing session throws
	/// UnauthorizedAccessException, which Execute turns into a forbidden result.
	/// </summary>
	private string Identity()
	{
		var info = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext);
		return string.IsNullOrWhiteSpace(info?.SessionId) ?
			throw new UnauthorizedAccessException() : $"web:{info.SessionId}";
	}

	private async Task<IActionResult> Execute(Func<Project, User, Task<CiIntegrationViewModel>> action)
	{
		// Invalid bound input returns 400 before any project or user lookup.
		if (!ModelState.IsValid) return BadRequest(CiIntegrationLocalization.Get("InvalidInput"));
		var project = this.GetCurrentProject();
		if (project == null) return ProjectNotFound();
		var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
		if (user == null || !user.IsActive) return UserNotFound();
		ViewData["PerformedTestsTitle"] = PerformedTestsTreeViewModelHelper.GetAreaTitle(project);
		// The tool flags reflect which files exist on disk at request time; in demo mode they are
		// not set.
		if (!DemoOptions.Enabled)
		{
			ViewData["CiProjectUniqueId"] = project.UniqueID.ToString("D");
			var root = Path.Combine(Environment.ContentRootPath, "CiTools");
			ViewData["CiWindowsTool"] = System.IO.File.Exists(Path.Combine(root, "win-x64", "garravio.exe"));
			ViewData["CiLinuxTool"] = System.IO.File.Exists(Path.Combine(root, "linux-x64", "garravio"));
		}
		// Only the listed exception types become an error page; any other exception propagates. A
		// CiIntegrationException shows its localized code, for example "InvalidMapping", while the
		// other types show the generic "Rejected" text.
		try { return View("Index", await action(project, user)); }
		catch (UnauthorizedAccessException exception)
		{ Logger.LogWarning(exception, "CI access rejected."); return HttpForbiddenResult(); }
		catch (Exception exception) when (exception is CiIntegrationException or HttpRequestException or
			 JsonException or KeyNotFoundException or AiActionException or AutomationImportException)
		{ Logger.LogWarning(exception, "CI request rejected."); return View("Index", new CiIntegrationViewModel { Error = exception is CiIntegrationException domain ? CiIntegrationLocalization.Get(domain.Code) : CiIntegrationLocalization.Get("Rejected") }); }
	}
}
