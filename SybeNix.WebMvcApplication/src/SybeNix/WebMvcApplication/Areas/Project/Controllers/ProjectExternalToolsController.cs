/*
 * Serves the project's external-program template pages. It provides an HTML index view, a JSON
 * list for a DevExtreme grid, a project-wide switch for external tool calling during test runs,
 * and saving and deleting of canned external tool calls. Every action resolves the current
 * project, then the current user from that project's user manager, and returns a not-found result
 * if either is missing before it checks permissions. Opening the page needs either the
 * TechnologyLead role or the canned-tool edit right, while the switch needs only the role and save
 * and delete need only the edit right. Each action builds its own ExternalToolCallManager over the
 * project and runs inside DoCallExceptionWrapped.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.ExternalTools;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Route("project/external-tools")]
[Authorize(Policy = "project")]
public sealed class ProjectExternalToolsController(
	IHttpContextAccessor httpContextAccessor,
	IAppEnvironment environment,
	IAppSettings settings,
	IProjectAppRepositories repositories,
	IAuthorizationService authorizationService,
	ILogger<ProjectExternalToolsController> logger,
	IToastNotification toastNotification,
	IViewRenderService viewRenderer,
	IWebHostEnvironment webHostEnvironment,
	IMemoryCaching memoryCaching,
	IAnonymousIdFeature anonymousIdFeature
)
	: ProjectMvcBaseController(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
{
	/// <summary>
	/// Command name passed to CreateOnlineCommandUrl to build the coding guidelines link on the
	/// index view.
	/// </summary>
	internal const string ExternalToolCodingGuidelinesCommand = "ExternalToolCodingGuidelines";

	/// <summary>
	/// Viewing uses the same check as opening the settings. Save and delete call it before the
	/// stricter manage check, so a TechnologyLead without the edit right passes this check and is
	/// then refused by CanManageProjectExternalTools.
	/// </summary>
	internal static bool CanViewProjectExternalTools(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
	{
		return CanOpenProjectExternalToolsSettings(project, user);
	}

	internal static bool CanManageProjectExternalTools(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
	{
		return new ProjectUserActionsController(project, user).CanEditCannedExternalTools();
	}

	internal static bool CanOpenProjectExternalToolsSettings(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
	{
		// Either right is enough to open the page. A TechnologyLead without the edit right can
		// only use the switch, and an editor without the role can manage templates but not change
		// the switch.
		return CanChangeProjectExternalToolSettings(user) || CanManageProjectExternalTools(project, user);
	}

	private static bool CanChangeProjectExternalToolSettings(User user)
	{
		return user.HasRole(UserRole.TechnologyLead);
	}

	/// <summary>
	/// The usage count enumerates every call that uses the template, so loading the list does one
	/// such enumeration per template. A null name or startup code is sent to the client as an empty
	/// string.
	/// </summary>
	private static ProjectExternalToolInListViewModel ToViewModel(ExternalToolCallManager manager, CannedExternalToolCall tool)
	{
		int usageCount = manager.GetAllExternalToolCalls(tool).Count();

		return new ProjectExternalToolInListViewModel
		{
			Id = tool.ID,
			Name = tool.Name ?? string.Empty,
			StartupCode = tool.StartupCode ?? string.Empty,
			ScriptIsCancellable = tool.ScriptIsCancellable,
			KillExternalProgramOnCancel = tool.KillExternalProgramOnCancel,
			UsageCount = usageCount
		};
	}

	/// <summary>
	/// Returns HTTP 200 with success=false so the client shows the message. Permission failures use
	/// JsonForbidden and status 403 instead.
	/// </summary>
	private IActionResult JsonError(string message)
	{
		return Json(new { success = false, message });
	}

	private IActionResult JsonForbidden()
	{
		return StatusCode(StatusCodes.Status403Forbidden, new { success = false, message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });
	}

	/// <summary>
	/// A null becomes empty, so a missing request body and a blank name both end in the
	/// name-required error.
	/// </summary>
	private static string NormalizeName(string? name)
	{
		return (name ?? string.Empty).Trim();
	}

	private static void ApplyExternalToolValues(CannedExternalToolCall tool, string name, string startupCode, bool scriptIsCancellable, bool killExternalProgramOnCancel)
	{
		tool.Name = name;
		tool.StartupCode = startupCode;
		tool.ScriptIsCancellable = scriptIsCancellable;
		// Kill-on-cancel is kept only for cancellable scripts; for example (false, true) stores
		// false.
		tool.KillExternalProgramOnCancel = scriptIsCancellable && killExternalProgramOnCancel;
	}

	internal static string CreateOnlineCommandUrl(string command)
	{
		return OnlineCommandUrlHelper.CreateOnlineCommandUrl(command);
	}

	[HttpGet("")]
	public IActionResult Index()
	{
		return DoCallExceptionWrapped<IActionResult>(() =>
		{
			var project = this.GetCurrentProject();
			if (project == null)
			{
				return ProjectNotFound();
			}

			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

			if (user == null)
			{
				return UserNotFound();
			}

			if (!CanOpenProjectExternalToolsSettings(project, user))
			{
				// The page request gets a bare 403 without the JSON body that the other endpoints
				// send.
				return StatusCode(StatusCodes.Status403Forbidden);
			}

			var manager = new ExternalToolCallManager(project);

			return View("~/Areas/Project/Views/ProjectExternalTools/Index.cshtml", new ProjectExternalToolsIndexViewModel
			{
				CanManageProjectSettings = CanManageProjectExternalTools(project, user),
				CanChangeExternalToolSettings = CanChangeProjectExternalToolSettings(user),
				IsExternalToolCallingEnabled = project.Settings.EnableExternalToolCallingDuringTestRuns,
				ExternalToolCodingGuidelinesUrl = CreateOnlineCommandUrl(ExternalToolCodingGuidelinesCommand),
				ExistingExternalTools = manager.GetAllCannedExternalToolCalls()
					.Select(tool => new ProjectExternalToolNameViewModel
					{
						Id = tool.ID,
						Name = tool.Name
					})
					.ToList()
			});
		});
	}

	[HttpGet("load")]
	[HttpPost("load")]
	[Produces("application/json")]
	public IActionResult LoadExternalTools(DataSourceLoadOptions loadOption)
	{
		return DoCallExceptionWrapped<IActionResult>(() =>
		{
			var project = this.GetCurrentProject();
			if (project == null)
			{
				return ProjectNotFound();
			}

			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

			if (user == null)
			{
				return UserNotFound();
			}

			if (!CanOpenProjectExternalToolsSettings(project, user))
			{
				return JsonForbidden();
			}

			var manager = new ExternalToolCallManager(project);
			// Sorting by name and then ID gives templates with equal names a stable order before
			// DataSourceLoader applies the grid's own paging, sorting and filtering from
			// loadOption.
			var tools = manager.GetAllCannedExternalToolCalls()
				.OrderBy(x => x.Name)
				.ThenBy(x => x.ID)
				.Select(x => ToViewModel(manager, x))
				.ToList();

			return Json(DataSourceLoader.Load(tools, loadOption));
		});
	}

	[HttpPost("settings")]
	[Produces("application/json")]
	public IActionResult UpdateSettings([FromBody] ProjectExternalToolSettingsUpdateRequest request)
	{
		return DoCallExceptionWrapped<IActionResult>(() =>
		{
			var project = this.GetCurrentProject();
			if (project == null)
			{
				return ProjectNotFound();
			}

			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

			if (user == null)
			{
				return UserNotFound();
			}

			// Only the TechnologyLead role may change the switch; a template editor without it
			// gets 403.
			if (!CanChangeProjectExternalToolSettings(user))
			{
				return JsonForbidden();
			}

			// The null body is checked after the permission check, so a caller without the role
			// gets 403 whatever the body holds.
			if (request == null)
			{
				return JsonError(WebUiRes.UiTheExternalProgramSettingsCouldNotBeSaved_Manual);
			}

			project.Settings.EnableExternalToolCallingDuringTestRuns = request.EnableExternalToolCallingDuringTestRuns;
			// The response reports the value read back from the settings after Store, together
			// with the caller's manage right.
			project.Settings.Store();

			return Json(new
			{
				success = true,
				isExternalToolCallingEnabled = project.Settings.EnableExternalToolCallingDuringTestRuns,
				canManageProjectSettings = CanManageProjectExternalTools(project, user),
				message = WebUiRes.UiExternalProgramSettingsUpdated_Manual
			});
		});
	}

	[HttpPost("save")]
	[Produces("application/json")]
	public IActionResult SaveExternalTool([FromBody] ProjectExternalToolSaveRequest request)
	{
		return DoCallExceptionWrapped<IActionResult>(() =>
		{
			var project = this.GetCurrentProject();
			if (project == null)
			{
				return ProjectNotFound();
			}

			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

			if (user == null)
			{
				return UserNotFound();
			}

			if (!CanViewProjectExternalTools(project, user))
			{
				return JsonForbidden();
			}

			if (!CanManageProjectExternalTools(project, user))
			{
				return JsonForbidden();
			}

			// The request may be null; each null-conditional read then falls back to empty, which
			// gives the name-required error first.
			var name = NormalizeName(request?.Name);
			if (string.IsNullOrWhiteSpace(name))
			{
				return JsonError(WebUiRes.UiTheNameIsRequired_727D7228);
			}

			var startupCode = (request?.StartupCode ?? string.Empty).Trim();
			if (string.IsNullOrWhiteSpace(startupCode))
			{
				return JsonError(WebUiRes.UiTheStartupCodeIsRequired_Manual);
			}

			// Parse sorts the startup code into three cases: Invalid is rejected, Parsed marks a
			// local bridge tool, and any other status is kept as an ordinary script.
			var parseResult = LocalBridgeExternalToolConfiguration.Parse(startupCode);
			if (parseResult.Status == LocalBridgeExternalToolParseStatus.Invalid)
			{
				return JsonError(WebUiRes.UiLocalBridgeExternalToolConfigurationInvalid_Manual);
			}

			// Local bridge tools are always stored with both cancel flags false, whatever the
			// request asks for.
			var isLocalBridgeTool = parseResult.Status == LocalBridgeExternalToolParseStatus.Parsed;

			var manager = new ExternalToolCallManager(project);
			var allTools = manager.GetAllCannedExternalToolCalls().ToList();

			// The duplicate check trims names, ignores case and skips the template being edited. A
			// new template has Id 0, so it is compared with every existing template; for example,
			// saving "Build " as new fails when "build" already exists.
			if (allTools.Any(x => x.ID != (request?.Id ?? 0) && string.Equals((x.Name ?? string.Empty).Trim(), name, StringComparison.OrdinalIgnoreCase)))
			{
				return JsonError(WebUiRes.UiAnExternalProgramTemplateWithThisNameAlready_98C41B74);
			}

			// An Id above zero means editing an existing template; zero or a negative value means
			// creating one.
			var tool = request != null && request.Id > 0
				? manager.GetCannedExternalToolCall(request.Id)
				: null;

			// An Id that is given but not found is an error; the code does not fall back to
			// creating a new template.
			if (request != null && request.Id > 0 && tool == null)
			{
				return JsonError(WebUiRes.UiTheExternalProgramTemplateWasNotFound_AD6A1612);
			}

			// The new values are applied to a clone first and then copied back to the target with
			// AttributeMaterialization.All, so the target gets all of them in one CopyFrom before
			// Store persists it.
			var targetTool = tool ?? manager.CreateNewCannedExternalToolCall();
			var targetToolClone = (CannedExternalToolCall)targetTool.Clone();
			// Both flags are already gated by the local bridge check here, and
			// ApplyExternalToolValues gates kill-on-cancel on cancellability once more.
			ApplyExternalToolValues(targetToolClone, name, startupCode, !isLocalBridgeTool && (request?.ScriptIsCancellable ?? false), !isLocalBridgeTool && (request?.ScriptIsCancellable ?? false) && (request?.KillExternalProgramOnCancel ?? false));
			targetTool.CopyFrom(targetToolClone, SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeMaterialization.All);
			targetTool.Store();

			// Returns the stored row with a fresh usage count so the grid can update that row in
			// place.
			return Json(new
			{
				success = true,
				item = ToViewModel(manager, targetTool)
			});
		});
	}

	[HttpPost("delete")]
	[Produces("application/json")]
	public IActionResult DeleteExternalTool([FromBody] ProjectExternalToolIdRequest request)
	{
		return DoCallExceptionWrapped<IActionResult>(() =>
		{
			var project = this.GetCurrentProject();
			if (project == null)
			{
				return ProjectNotFound();
			}

			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

			if (user == null)
			{
				return UserNotFound();
			}

			if (!CanViewProjectExternalTools(project, user))
			{
				return JsonForbidden();
			}

			if (!CanManageProjectExternalTools(project, user))
			{
				return JsonForbidden();
			}

			// A single Id, an Ids array, or both are accepted, with non-positive values dropped
			// and duplicates removed; for example, Id=5 with Ids=[5,0,7] gives [5,7].
			var ids = new List<int>();

			if (request != null && request.Id > 0)
			{
				ids.Add(request.Id);
			}

			ids.AddRange((request?.Ids ?? Array.Empty<int>()).Where(id => id > 0));

			ids = ids.Distinct().ToList();

			// An empty or all-non-positive request is reported as template not found.
			if (ids.Count <= 0)
			{
				return JsonError(WebUiRes.UiTheExternalProgramTemplateWasNotFound_AD6A1612);
			}

			var manager = new ExternalToolCallManager(project);
			var tools = ids.Select(manager.GetCannedExternalToolCall).ToList();

			// If any ID is missing or any template is still in use, the request is rejected before
			// anything is deleted.
			if (tools.Any(tool => tool == null))
			{
				return JsonError(WebUiRes.UiTheExternalProgramTemplateWasNotFound_AD6A1612);
			}

			// A template counts as in use while any external tool call still refers to it.
			if (tools.Any(tool => manager.GetAllExternalToolCalls(tool).Any()))
			{
				return JsonError(WebUiRes.UiThisTemplateIsStillUsedByTestCases_60EF9637);
			}

			// Each template is deleted only after all the checks above have passed for every
			// requested ID.
			foreach (var tool in tools)
			{
				tool.Delete();
			}

			return Json(new { success = true });
		});
	}
}
