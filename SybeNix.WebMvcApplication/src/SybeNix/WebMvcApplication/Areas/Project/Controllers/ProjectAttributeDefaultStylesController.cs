/*
 * Serves a project's attribute default styles: Index renders the page, and Save applies a JSON
 * request. Viewing follows the general project-settings view right. Save checks two rights
 * separately: CanEditProjectSettings gates the attributes and tabs switches, and
 * CanEditAttributeStyles gates the mapping from each AttributeStyleFor element to a style. Only
 * the parts the user may change are applied, followed by one Store call. TryCreateSettings
 * rebuilds that mapping for every enum value and resolves style IDs against the project's
 * attribute manager. The view model lists the elements sorted by display name together with the
 * style choices, where ID 0 means no style.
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
	/// Project-Attribute-Default-Styles.
	/// </summary>
	[Authorize(Policy = "project")]
	[Route("project/attribute-default-styles")]
	[Area("Project")]
	public sealed class ProjectAttributeDefaultStylesController : ProjectMvcBaseController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectAttributeDefaultStylesController"/> class.
		/// </summary>
		public ProjectAttributeDefaultStylesController(
			IHttpContextAccessor httpContextAccessor,
			IAppEnvironment environment,
			IAppSettings settings,
			IProjectAppRepositories repositories,
			IAuthorizationService authorizationService,
			ILogger<ProjectAttributeDefaultStylesController> logger,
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
		/// Dynamic-Attribute-Settings.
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

				// A refusal here is a bare 403 with no body, unlike Save's JSON 403.
				if (!CanViewProjectAttributeDefaultStyles(project, user))
				{
					return StatusCode(StatusCodes.Status403Forbidden);
				}

				return View("~/Areas/Project/Views/ProjectAttributeDefaultStyles/Index.cshtml", CreateModel(project, user));
			});
		}

		/// <summary>
		/// Save Project-Dynamic-Attribute-Settings.
		/// </summary>
		[HttpPost("save")]
		[Produces("application/json")]
		public IActionResult Save([FromBody] ProjectAttributeDefaultStylesSaveRequest request)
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

				// The view right is checked before the request is examined, so a caller without it
				// gets a 403 even when the body is null.
				if (!CanViewProjectAttributeDefaultStyles(project, user))
				{
					return JsonForbidden();
				}

				if (request == null)
				{
					return JsonError(WebUiRes.UiTheDynamicAttributeSettingsCouldNotBeSaved_Manual);
				}

				var canManageAttributeSettings = CanManageProjectAttributeSettings(project, user);
				var canManageAttributeDefaultStyles = CanManageProjectAttributeDefaultStyles(project, user);
				// A user with neither right gets a 403. With only one right, only that part is
				// applied and the other part of the request is ignored without an error.
				if (!canManageAttributeSettings && !canManageAttributeDefaultStyles)
				{
					return JsonForbidden();
				}

				if (canManageAttributeSettings)
				{
					project.Settings.SettingsAttributeStyles.AttributesEnabled = request.AttributesEnabled;
					// Tabs can be on only when attributes are on. For example,
					// AttributesEnabled=false with AttributeTabsEnabled=true stores false for
					// both.
					project.Settings.SettingsAttributeStyles.AttributeTabsEnabled = request.AttributesEnabled && request.AttributeTabsEnabled;
				}

				if (canManageAttributeDefaultStyles)
				{
					// On a validation error this returns before Store is called.
					if (!TryCreateSettings(project, request.Items, out var settingsItems, out var errorMessage))
					{
						return JsonError(errorMessage);
					}

					// Replaces the whole list; elements left out of the request are reset to no
					// style.
					project.Settings.SettingsAttributeStyles.All = settingsItems;
				}

				project.Settings.Store();

				return Json(new
				{
					success = true,
					message = WebUiRes.UiDynamicAttributeSettingsSaved_Manual,
					model = CreateModel(project, user)
				});
			});
		}

		#endregion

		#region Functions

		/// <summary>
		/// Checks if the user can view the dynamic attribute settings in the project settings.
		/// </summary>
		internal static bool CanViewProjectAttributeDefaultStyles(Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			// Ignores the project and applies the same view rule as ProjectSettingsController.
			return ProjectSettingsController.CanViewProjectSettings(user);
		}

		/// <summary>
		/// Checks if the user can manage the dynamic attribute settings.
		/// </summary>
		internal static bool CanManageProjectAttributeSettings(Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			var actions = new ProjectUserActionsController(project, user);
			return actions.CanEditProjectSettings();
		}

		/// <summary>
		/// Checks if the user can manage the attribute default styles.
		/// </summary>
		internal static bool CanManageProjectAttributeDefaultStyles(Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			var actions = new ProjectUserActionsController(project, user);
			return actions.CanEditAttributeStyles();
		}

		private static ProjectAttributeDefaultStylesIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			// StyleFor is sent as the enum name so Save can parse it back. A missing StyleValue
			// becomes StyleId 0, which matches the "no style" option.
			return new ProjectAttributeDefaultStylesIndexViewModel
			{
				CanManageAttributeSettings = CanManageProjectAttributeSettings(project, user),
				CanManageAttributeDefaultStyles = CanManageProjectAttributeDefaultStyles(project, user),

				AttributesEnabled = project.Settings.SettingsAttributeStyles.AttributesEnabled,
				AttributeTabsEnabled = project.Settings.SettingsAttributeStyles.AttributeTabsEnabled,

				Items = project.Settings.SettingsAttributeStyles.All
					.OrderBy(x => x.StyleFor.GetEnumDescription(true), System.StringComparer.CurrentCultureIgnoreCase)
					.Select(x => new ProjectAttributeDefaultStyleInListViewModel
					{
						// Values
						StyleFor = x.StyleFor.ToString(),
						ElementDisplayName = x.StyleFor.GetEnumDescription(true),
						StyleId = x.StyleValue?.ID ?? 0,
					}).ToList(),

				StyleOptions = CreateStyleOptions(project),
			};
		}

		private static List<ProjectAttributeDefaultStyleOptionViewModel> CreateStyleOptions(Runtime.Code.BusinessLogic.Projects.Project project)
		{
			var options = new List<ProjectAttributeDefaultStyleOptionViewModel>
			{
				new ProjectAttributeDefaultStyleOptionViewModel
				{
					// ID 0 is the "no style" entry; TryCreateSettings maps 0 to a null StyleValue.
					Id = 0,
					Text = WebUiRes.UiNoAttributeStyle_Manual,
				},
			};

			// A style with a null name is shown with empty text.
			options.AddRange(project.AttributeManager.GetAllAttributeStyles().Select(style => new ProjectAttributeDefaultStyleOptionViewModel
			{
				Id = style.ID,
				Text = style.Name ?? string.Empty,
			}));

			return options;
		}

		/// <summary>
		/// Runs in two passes. The first maps each request item by its parsed StyleFor; the parse
		/// is case-sensitive and a later duplicate overwrites an earlier one. The second emits one
		/// entry for each defined AttributeStyleFor value and resolves its style ID. Any bad
		/// element name or style ID fails the whole call and leaves an empty array.
		/// </summary>
		private static bool TryCreateSettings(Runtime.Code.BusinessLogic.Projects.Project project, IEnumerable<ProjectAttributeDefaultStyleSaveItem> requestItems, out ProjectSettingsAttributeStyle[] settingsItems, out string errorMessage)
		{
			settingsItems = System.Array.Empty<ProjectSettingsAttributeStyle>();
			errorMessage = string.Empty;

			var allAttributeStyleFor = System.Enum.GetValues<AttributeStyleFor>().ToHashSet();
			var itemByStyleFor = new Dictionary<AttributeStyleFor, ProjectAttributeDefaultStyleSaveItem>();

			foreach (var requestItem in requestItems ?? System.Array.Empty<ProjectAttributeDefaultStyleSaveItem>())
			{
				// Enum.TryParse also accepts numeric strings such as "999", which parse to
				// undefined values. The Contains check rejects them.
				if (!System.Enum.TryParse(requestItem.StyleFor, false, out AttributeStyleFor styleFor)
					|| !allAttributeStyleFor.Contains(styleFor))
				{
					errorMessage = WebUiRes.UiTheAttributeDefaultStyleElementIsInvalid_Manual;
					return false;
				}

				itemByStyleFor[styleFor] = requestItem;
			}

			var projectAttributeStylesById = project.AttributeManager.GetAllAttributeStyles().ToDictionary(x => x.ID);
			var result = new List<ProjectSettingsAttributeStyle>();

			foreach (var styleFor in allAttributeStyleFor)
			{
				// Elements missing from the request get ID 0. Example: a request with one item,
				// StyleId 5, gives that element style 5 (if it exists) and every other element a
				// null style.
				var styleId = itemByStyleFor.TryGetValue(styleFor, out var requestItem) ? requestItem.StyleId : 0;
				if (styleId < 0)
				{
					errorMessage = WebUiRes.UiTheAttributeDefaultStyleWasNotFound_Manual;
					return false;
				}

				AttributeStyle styleValue = null;
				// A positive ID must belong to one of this project's attribute styles. Otherwise
				// the whole save is refused.
				if (styleId > 0 && !projectAttributeStylesById.TryGetValue(styleId, out styleValue))
				{
					errorMessage = WebUiRes.UiTheAttributeDefaultStyleWasNotFound_Manual;
					return false;
				}

				result.Add(new ProjectSettingsAttributeStyle
				{
					StyleFor = styleFor,
					StyleValue = styleValue,
				});
			}

			settingsItems = result.ToArray();
			return true;
		}

		private IActionResult JsonError(string message)
		{
			return Json(new { success = false, message = message });
		}

		/// <summary>
		/// Same JSON shape as JsonError, but with status 403.
		/// </summary>
		private IActionResult JsonForbidden()
		{
			return StatusCode(StatusCodes.Status403Forbidden, new { success = false, message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });
		}

		#endregion
	}
}
