/*
 * Serves a project's attachment settings as an HTML page (Index) and as two JSON endpoints,
 * Refresh and Save. Each action runs inside DoCallExceptionWrapped and resolves the current
 * project, then the current user through that project's user manager, then checks the caller's
 * role before reading or writing anything. Save also requires the edit right from
 * ProjectUserActionsController. It turns the free-text extension list into a lower-case array
 * without duplicates and stores the settings only after every field has been validated. Both JSON
 * responses carry a freshly built view model so the client can redraw from the stored state.
 */
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using NToastNotify;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;
using Microsoft.AspNetCore.Hosting;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	using ProjectExtensions = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions;

	/// <summary>
	/// Project-Attachment-Settings.
	/// </summary>
	[Authorize(Policy = "project")]
	[Route("project/attachment-settings")]
	[Area("Project")]
	public sealed class ProjectAttachmentSettingsController : ProjectMvcBaseController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectAttachmentSettingsController"/> class.
		/// </summary>
		public ProjectAttachmentSettingsController(
			IHttpContextAccessor httpContextAccessor,
			IAppEnvironment environment,
			IAppSettings settings,
			IProjectAppRepositories repositories,
			IAuthorizationService authorizationService,
			ILogger<ProjectAttachmentSettingsController> logger,
			IToastNotification toastNotification,
			IViewRenderService viewRenderer,
			IWebHostEnvironment webHostEnvironment,
			IMemoryCaching memoryCaching,
			IAnonymousIdFeature anonymousIdFeature
			)
			: base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
		{
		}

		#region Actions

		/// <summary>
		/// Attachment-Settings.
		/// </summary>
		[HttpGet("")]
		public IActionResult Index()
		{
			// The project is resolved before the user because the user lookup goes through
			// project.UserManager.
			return DoCallExceptionWrapped(() =>
			{
				var project = ProjectExtensions.GetCurrentProject(this);
				if (project == null)
				{
					return ProjectNotFound();
				}

				var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
				if (user == null)
				{
					return UserNotFound();
				}

				// Viewing needs only the Administrator or ProjectAdministrator role. The edit
				// right is not checked here; it travels to the view as CanManageProjectSettings.
				if (!CanViewProjectAttachmentSettings(user))
				{
					return HttpForbiddenResult();
				}

				return View("~/Areas/Project/Views/ProjectAttachmentSettings/Index.cshtml", CreateModel(project, user));
			});
		}

		/// <summary>
		/// Save attachment settings.
		/// </summary>
		[HttpPost("save")]
		[Produces("application/json")]
		public IActionResult Save([FromBody] ProjectAttachmentSettingsSaveRequest request)
		{
			return DoCallExceptionWrapped(() =>
			{
				var project = ProjectExtensions.GetCurrentProject(this);
				if (project == null)
				{
					return ProjectNotFound();
				}

				var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
				if (user == null)
				{
					return UserNotFound();
				}

				// Saving needs both the role check and the edit right. Failure gives a 403 with a
				// JSON body rather than a view.
				if (!CanViewProjectAttachmentSettings(user) || !CanManageProjectAttachmentSettings(project, user))
				{
					return JsonForbidden();
				}

				// A null request gets the generic "could not be saved" message as a normal JSON
				// error, not a 403.
				if (request == null)
				{
					return JsonError(WebUiRes.UiTheAttachmentSettingsCouldNotBeSaved_Manual);
				}

				// Only negative sizes are rejected; zero passes through unchanged.
				if (request.MaxAttachmentSizeMB < 0)
				{
					return JsonError(WebUiRes.UiTheAttachmentSizeLimitIsInvalid_Manual);
				}

				// One bad entry rejects the whole request, and the message shows the entry as
				// typed. For example, "pdf, a/b" fails with "a/b".
				if (!TryNormalizeAllowedAttachmentExtensions(request.AllowedAttachmentExtensionsText, out var allowedExtensions, out var invalidExtension))
				{
					return JsonError(string.Format(WebUiRes.UiTheAttachmentExtensionIsInvalid_Manual, invalidExtension));
				}

				// The settings are assigned only after all validation has passed, so a rejected
				// request leaves them unchanged. Store then persists them.
				project.Settings.ShellExecuteAllAttachments = request.ShellExecuteAllAttachments;
				project.Settings.AllowDescriptionInheritance = request.AllowDescriptionInheritance;
				project.Settings.AllowAttachmentInheritance = request.AllowAttachmentInheritance;
				project.Settings.MaxAttachmentSizeMB = request.MaxAttachmentSizeMB;
				project.Settings.AllowedAttachmentExtensions = allowedExtensions;
				project.Settings.AllowAttachmentLinking = request.AllowAttachmentLinking;
				project.Settings.Store();

				// The returned model is rebuilt after storing, so it shows the normalized
				// extension list rather than the submitted text.
				return Json(new
				{
					success = true,
					message = WebUiRes.UiAttachmentSettingsSaved_Manual,
					model = CreateModel(project, user)
				});
			});
		}

		/// <summary>
		/// Refresh attachment settings.
		/// </summary>
		[HttpGet("refresh")]
		[Produces("application/json")]
		public IActionResult Refresh()
		{
			return DoCallExceptionWrapped(() =>
			{
				var project = ProjectExtensions.GetCurrentProject(this);
				if (project == null)
				{
					return ProjectNotFound();
				}

				var user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
				if (user == null)
				{
					return UserNotFound();
				}

				if (!CanViewProjectAttachmentSettings(user))
				{
					return JsonForbidden();
				}

				return Json(new
				{
					success = true,
					message = WebUiRes.UiAttachmentSettingsRefreshed_Manual,
					model = CreateModel(project, user)
				});
			});
		}

		#endregion

		#region Functions

		/// <summary>
		/// Checks if the user can view the attachment settings.
		/// </summary>
		internal static bool CanViewProjectAttachmentSettings(User user)
		{
			// A null user is refused here, so callers can pass a lookup result straight in.
			if (user == null)
				return false;
			return user.HasRole(UserRole.Administrator, UserRole.ProjectAdministrator);
		}

		/// <summary>
		/// Checks if the user can manage the attachment settings.
		/// </summary>
		internal static bool CanManageProjectAttachmentSettings(Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			var actions = new ProjectUserActionsController(project, user);
			return actions.CanEditProjectSettings();
		}

		/// <summary>
		/// The extensions are joined with Environment.NewLine, which puts one per line.
		/// TryNormalizeAllowedAttachmentExtensions splits on CR and LF, so the text round-trips
		/// through Save.
		/// </summary>
		private static ProjectAttachmentSettingsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			return new ProjectAttachmentSettingsIndexViewModel
			{
				CanManageProjectSettings = CanManageProjectAttachmentSettings(project, user),
				ShellExecuteAllAttachments = project.Settings.ShellExecuteAllAttachments,
				AllowDescriptionInheritance = project.Settings.AllowDescriptionInheritance,
				AllowAttachmentInheritance = project.Settings.AllowAttachmentInheritance,
				MaxAttachmentSizeMB = project.Settings.MaxAttachmentSizeMB,
				AllowedAttachmentExtensionsText = string.Join(Environment.NewLine, project.Settings.AllowedAttachmentExtensions),
				AllowAttachmentLinking = project.Settings.AllowAttachmentLinking,
			};
		}

		/// <summary>
		/// Splits on comma, semicolon, CR, LF, tab and space and drops empty pieces, then
		/// normalizes and validates each piece. The first invalid piece ends the loop with an empty
		/// array. Duplicates are removed case-insensitively, keeping the first one's position. Null
		/// or blank text gives true and an empty array. Example: "*.PDF;pdf .txt" gives ["pdf",
		/// "txt"].
		/// </summary>
		private static bool TryNormalizeAllowedAttachmentExtensions(string text, out string[] allowedAttachmentExtensions, out string invalidExtension)
		{
			var result = new List<string>();
			var seen = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
			invalidExtension = string.Empty;

			foreach (var item in (text ?? string.Empty).Split(new[] { ',', ';', '\r', '\n', '\t', ' ' }, System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries))
			{
				var normalized = NormalizeAllowedAttachmentExtension(item);
				if (!IsValidAllowedAttachmentExtension(normalized))
				{
					invalidExtension = item;
					allowedAttachmentExtensions = System.Array.Empty<string>();
					return false;
				}

				if (seen.Add(normalized))
				{
					result.Add(normalized);
				}
			}

			allowedAttachmentExtensions = result.ToArray();
			return true;
		}

		private static string NormalizeAllowedAttachmentExtension(string value)
		{
			// Strips one "*." prefix, then any leading dots, then lower-cases invariantly.
			// Example: "..Png" becomes "png", and "*.TaR.GZ" becomes "tar.gz", which validation
			// then rejects for its inner dot.
			var normalized = value.Trim();

			if (normalized.StartsWith("*.", System.StringComparison.Ordinal))
			{
				normalized = normalized.Substring(2);
			}

			return normalized.TrimStart('.').Trim().ToLowerInvariant();
		}

		private static bool IsValidAllowedAttachmentExtension(string extension)
		{
			// The length must be 1 to 32. Each character must be a letter or digit
			// (char.IsLetterOrDigit, so not just ASCII), '+', '-' or '_'.
			if (extension.Length <= 0 || extension.Length > 32)
				return false;

			foreach (var character in extension)
			{
				if (!char.IsLetterOrDigit(character) && character != '+' && character != '-' && character != '_')
					return false;
			}

			return true;
		}

		/// <summary>
		/// The response is HTTP 200 with success=false. Callers tell it from success by the flag,
		/// not the status code.
		/// </summary>
		private IActionResult JsonError(string message)
		{
			return Json(new { success = false, message = message });
		}

		private IActionResult JsonForbidden()
		{
			return StatusCode(403, new { success = false, message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });
		}

		#endregion
	}
}
