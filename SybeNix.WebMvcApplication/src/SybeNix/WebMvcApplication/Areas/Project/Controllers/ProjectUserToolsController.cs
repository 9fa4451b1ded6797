/*
 * Serves the project page where the user tool command lines are edited. Index renders the view,
 * and Refresh returns the same model as JSON. Save turns the posted text into trimmed lines,
 * stores them in the project settings and returns a rebuilt model. Each action first resolves the
 * current project and then the caller as a user of that project. Viewing follows the
 * project-settings view rule, while saving also needs the edit-settings permission. The preview
 * list comes from Settings.UserTools: separator tools are dropped, and each one marks the next
 * real tool as starting a new group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Microsoft.AspNetCore.Hosting;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

[Authorize(Policy = "project")]
[Route("project/user-tools")]
[Area("Project")]
public sealed class ProjectUserToolsController : ProjectMvcBaseController {
	public ProjectUserToolsController(
		IHttpContextAccessor httpContextAccessor,
		IAppEnvironment environment,
		IAppSettings settings,
		IProjectAppRepositories repositories,
		IAuthorizationService authorizationService,
		ILogger<ProjectUserToolsController> logger,
		IToastNotification toastNotification,
		IViewRenderService viewRenderer,
		IWebHostEnvironment webHostEnvironment,
		IMemoryCaching memoryCaching,
		SybeNix.WebMvcApplication.Code.Http.AnonymousId.IAnonymousIdFeature anonymousIdFeature
	) : base(
		httpContextAccessor,
		environment,
		settings,
		repositories,
		authorizationService,
		logger,
		toastNotification,
		viewRenderer,
		webHostEnvironment,
		memoryCaching,
		anonymousIdFeature
	) {}

	[HttpGet("")]
	public IActionResult Index() => DoCallExceptionWrapped(() => {
		Project? currentProject = this.GetCurrentProject();
		if (currentProject is null) {
			return ProjectNotFound();
		}

		// The user is looked up in the project's own user manager, so a signed-in identity that is
		// not a member of this project ends here as UserNotFound.
		User? currentProjectUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
		if (currentProjectUser is null) {
			return UserNotFound();
		}

		if (!CanViewProjectUserTools(currentProjectUser)) {
			return HttpForbiddenResult();
		}

		return View("~/Areas/Project/Views/ProjectUserTools/Index.cshtml", CreateModel(currentProject, currentProjectUser));
	});

	[HttpPost("save")]
	[Produces("application/json")]
	public IActionResult Save([FromBody] ProjectUserToolsSaveRequest request) => DoCallExceptionWrapped(() => {
		Project? currentProject = this.GetCurrentProject();
		if (currentProject is null) {
			return ProjectNotFound();
		}

		User? currentProjectUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
		if (currentProjectUser is null) {
			return UserNotFound();
		}

		// Both the view and manage rules must pass. A JSON 403 is returned rather than
		// HttpForbiddenResult, so the calling script still receives IsSuccess and a message.
		if (!CanViewProjectUserTools(currentProjectUser) || !CanManageProjectUserTools(currentProject, currentProjectUser)) {
			return JsonForbidden();
		}

		// The null-body check comes after the permission checks, so an unauthorized caller gets
		// 403 even when no body was sent.
		if (request is null) {
			return JsonError(WebUiRes.UiTheWindowsUserToolsCouldNotBeSaved_Manual);
		}

		// The posted lines replace the stored list as a whole. The response model is built after
		// the assignment, so its text reflects the normalized lines rather than the raw request.
		currentProject.Settings.RawUserToolCommandLines = NormalizeLines(request.RawUserToolCommandLines);
		currentProject.Settings.Store();

		return Json(new {
			IsSuccess = true,
			Message = WebUiRes.UiWindowsUserToolsSaved_Manual,
			Model = CreateModel(currentProject, currentProjectUser)
		});
	});

	[HttpGet("refresh")]
	[Produces("application/json")]
	public IActionResult Refresh() => DoCallExceptionWrapped(() => {
		Project? currentProject = this.GetCurrentProject();
		if (currentProject is null) {
			return ProjectNotFound();
		}

		User? currentProjectUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
		if (currentProjectUser is null) {
			return UserNotFound();
		}

		if (!CanViewProjectUserTools(currentProjectUser)) {
			return JsonForbidden();
		}

		return Json(new {
			IsSuccess = true,
			Message = WebUiRes.UiWindowsUserToolsRefreshed_Manual,
			Model = CreateModel(currentProject, currentProjectUser)
		});
	});

	internal static bool CanViewProjectUserTools(User user) {
		return ProjectSettingsController.CanViewProjectSettings(user);
	}

	/// <summary>
	/// CreateModel also uses this to set CanManageProjectSettings, so the page shows the same edit
	/// permission that Save enforces.
	/// </summary>
	internal static bool CanManageProjectUserTools(Project project, User user) {
		ProjectUserActionsController users = new ProjectUserActionsController(project, user);
		return users.CanEditProjectSettings();
	}

	private static ProjectUserToolsIndexViewModel CreateModel(Project project, User user) {
		return new ProjectUserToolsIndexViewModel {
			CanManageProjectSettings = CanManageProjectUserTools(project, user),
			RawUserToolCommandLines = string.Join(Environment.NewLine, project.Settings.RawUserToolCommandLines),
			PreviewItems = CreatePreviewItems(project.Settings.UserTools)
		};
	}

	/// <summary>
	/// A separator only sets a flag for the next real tool. For example, [A, -, -, B, C] gives
	/// A(false), B(true), C(false): repeated separators collapse into one group break, and a
	/// trailing separator produces nothing.
	/// </summary>
	private static List<ProjectUserToolPreviewItemViewModel> CreatePreviewItems(UserTool[] tools) {
		List<ProjectUserToolPreviewItemViewModel> items = [];
		bool nextBeginsGroup = false;

		foreach (UserTool tool in tools) {
			if (IsSeparator(tool)) {
				nextBeginsGroup = true;
				continue;
			}

			items.Add(ToPreviewItem(tool, nextBeginsGroup));
			nextBeginsGroup = false;
		}

		return items;
	}

	private static ProjectUserToolPreviewItemViewModel ToPreviewItem(UserTool tool, bool beginsGroup) {
		return new ProjectUserToolPreviewItemViewModel {
			Title = tool.Title,
			CommandLine = tool.CommandLine,
			BeginsGroup = beginsGroup
		};
	}

	/// <summary>
	/// Null is treated as empty text and yields an empty array. For example, "a\r\n\r\n  b \rc"
	/// becomes "a\n\n  b \nc" and then ["a", "b", "c"]; blank lines are removed and every entry is
	/// trimmed.
	/// </summary>
	private static string[] NormalizeLines(string? rawText) {
		return (rawText ?? string.Empty)
			.Replace("\r\n", "\n", StringComparison.Ordinal)
			.Replace('\r', '\n')
			.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
			.Where(x => !string.IsNullOrWhiteSpace(x))
			.ToArray();
	}

	/// <summary>
	/// A separator has the title "-" and a command line that is null, empty or also "-". A tool
	/// titled "-" with a real command line stays a normal preview item.
	/// </summary>
	private static bool IsSeparator(UserTool tool) {
		return tool.Title == "-" && (string.IsNullOrEmpty(tool.CommandLine) || tool.CommandLine == "-");
	}

	private IActionResult JsonError(string message) {
		return Json(new { IsSuccess = false, Message = message });
	}

	private IActionResult JsonForbidden() {
		return StatusCode(403, new { IsSuccess = false, Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });
	}
}
