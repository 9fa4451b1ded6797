/*
 * Serves a project-area page where the current project's per-element GUI role settings are shown,
 * changed, reset to defaults or downloaded as JSON. Every action takes the same path: resolve the
 * current project, then find the signed-in user in that project's user manager, then check
 * permissions, and only then touch project.Settings.GuiSettings. Save merges the posted items over
 * the current settings and the defaults through TryCreateGuiSettings, assigns the result and calls
 * Store. Reset assigns the defaults instead. Both return a model rebuilt by CreateModel, so the
 * page can refresh itself from the JSON response. Reading needs CanViewProjectGuiSettings, and
 * changing also needs CanManageProjectGuiSettings.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Controller for the project GUI settings page of the project area.
    /// </summary>
    [Area("Project")]
    [Route("project/gui-settings")]
    [Authorize(Policy = "project")]
    public sealed class ProjectGuiSettingsController
        : ProjectMvcBaseController
    {
        /// <summary>
        /// Each exported key is this prefix, a dot and the element's enum name, so an element named
        /// Foo is exported as "projectGuiSettingItem.Foo".
        /// </summary>
        private const string ExportPrefix = "projectGuiSettingItem";

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectGuiSettingsController"/> class.
        /// </summary>
        public ProjectGuiSettingsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            SybeNix.WebMvcApplication.Areas.Project.Code.Services.IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectGuiSettingsController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(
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
                anonymousIdFeature)
        {
        }

        #endregion

        #region Actions

        /// <summary>
        /// Displays the GUI settings page.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                // The project is checked first because the user lookup below goes through
                // project.UserManager.
                if (project is null)
                {
                    return this.ProjectNotFound();
                }

                // The user is looked up in this project's own user manager, so a signed-in user
                // that the manager does not return gets UserNotFound rather than a permission
                // error.
                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user is null)
                {
                    return this.UserNotFound();
                }

                // Viewing needs only the view check; whether the page may edit is passed
                // separately in the model's CanManageProjectSettings flag.
                if (!CanViewProjectGuiSettings(user))
                {
                    return this.HttpForbiddenResult();
                }

                return View(
                    "~/Areas/Project/Views/ProjectGuiSettings/Index.cshtml",
                    CreateModel(project, user));
            });
        }

        /// <summary>
        /// Saves GUI settings.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save(
            [FromBody] ProjectGuiSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                if (project is null)
                {
                    return this.ProjectNotFound();
                }

                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user is null)
                {
                    return this.UserNotFound();
                }

                // Both checks must pass, so a user who may view the settings but not edit the
                // project settings still gets the JSON 403 response.
                if (!CanViewProjectGuiSettings(user) || !CanManageProjectGuiSettings(project, user))
                {
                    return JsonForbidden();
                }

                // The null body is checked after the permission checks, so a caller without rights
                // gets 403 whatever it posted.
                if (request is null)
                {
                    return JsonError(WebUiRes.UiTheGuiSettingsCouldNotBeSaved_Manual);
                }

                // The current settings are passed in, so elements missing from the request keep
                // their stored role instead of falling back to the default.
                if (!TryCreateGuiSettings(
                    project.Settings.GuiSettings,
                    request.Items,
                    out SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem[] guiSettings,
                    out string errorMessage))
                {
                    // On a failed parse nothing has been assigned yet, so the stored settings stay
                    // unchanged.
                    return JsonError(errorMessage);
                }

                // The whole array is replaced, and Store comes after the assignment so the merged
                // array is the one that gets stored.
                project.Settings.GuiSettings = guiSettings;
                project.Settings.Store();

                // The refreshed model goes back with the message, so the client can redraw the
                // list, including the IsDefault flags, from the saved state.
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiGuiSettingsSaved_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// Resets the GUI settings to their defaults.
        /// </summary>
        [HttpPost("reset")]
        [Produces("application/json")]
        public IActionResult Reset()
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                if (project is null)
                {
                    return this.ProjectNotFound();
                }

                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user is null)
                {
                    return this.UserNotFound();
                }

                if (!CanViewProjectGuiSettings(user) || !CanManageProjectGuiSettings(project, user))
                {
                    return JsonForbidden();
                }

                // ToArray builds a new array from the defaults, so GuiSettings is assigned that
                // array and not the DefaultSettings sequence itself.
                project.Settings.GuiSettings = SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.GuiSettingsHelper.DefaultSettings.ToArray();
                project.Settings.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiGuiSettingsReset_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// Exports GUI settings as a JSON file.
        /// </summary>
        [HttpGet("export")]
        public IActionResult Export()
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                if (project is null)
                {
                    return this.ProjectNotFound();
                }

                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user is null)
                {
                    return this.UserNotFound();
                }

                // Export needs only view rights, the same as Index; no manage check is made.
                if (!CanViewProjectGuiSettings(user))
                {
                    return this.HttpForbiddenResult();
                }

                // Items are sorted by enum name, as TryCreateGuiSettings sorts them. The Comment
                // field is "All" for GuiUserRole.All and "None" for any other role value.
                var exportedSettings = new
                {
                    Settings =
                        project.Settings.GuiSettings
                            .OrderBy(x => x.Element.ToString())
                            .Select(x => new
                            {
                                Key = $"{ExportPrefix}.{x.Element}",
                                Value = x.Role.DeclaredName(),
                                Comment = x.Role == Runtime.Code.BusinessLogic.Projects.Settings.Gui.GuiUserRole.All ? "All" : "None"
                            })
                            .ToList()
                };

                // Indented output gives one key, value and comment per line in the downloaded
                // file.
                string json = JsonSerializer.Serialize(
                    exportedSettings,
                    new JsonSerializerOptions
                    {
                        WriteIndented = true
                    });

                // Encoding.UTF8.GetBytes writes no byte-order mark, so the file starts directly
                // with the JSON.
                byte[] jsonBytes = Encoding.UTF8.GetBytes(json);

                // The fixed file name makes the browser download the JSON as
                // project-gui-settings.json.
                return File(jsonBytes, "application/json", "project-gui-settings.json");
            });
        }

        #endregion

        #region Methods

        internal static bool CanViewProjectGuiSettings(User user)
        {
            // A null user gets no rights here rather than an exception.
            if (user is null)
            {
                return false;
            }

            // Both the ProjectManager and the Administrator role are passed to HasRole; the user's
            // UserRole alone decides, not any project-specific right.
            return user.HasRole(
                UserRole.ProjectManager,
                UserRole.Administrator);
        }

        internal static bool CanManageProjectGuiSettings(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            User user)
        {
            // A new ProjectUserActionsController is built on each call, so during Save the check
            // runs once in the permission test and again inside CreateModel.
            ProjectUserActionsController actionsController =
                new ProjectUserActionsController(
                    project,
                    user);

            return actionsController.CanEditProjectSettings();
        }

        private static ProjectGuiSettingsIndexViewModel CreateModel(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            User user)
        {
            // ToDictionary throws if DefaultSettings holds the same element twice.
            Dictionary<GuiElement, GuiUserRole> defaults =
                Runtime.Code.BusinessLogic.Projects.Settings.Gui.GuiSettingsHelper.DefaultSettings
                    .ToDictionary(x => x.Element, x => x.Role);

            // The list is sorted by display description, while export and saving sort by enum
            // name, so the page order can differ from the file order.
            List<ProjectGuiSettingInListViewModel> guiSettings =
                project.Settings.GuiSettings
                    .OrderBy(x => x.Element.GetEnumDescription(true))
                    .Select(x =>
                    {
                        // An element with no default entry is treated as having GuiUserRole.None
                        // as its default. A stored None then shows IsDefault true, and any other
                        // role shows false.
                        GuiUserRole defaultRole =
                            defaults.TryGetValue(
                                x.Element,
                                out GuiUserRole defaultSettingRole)
                            ? defaultSettingRole
                            : Runtime.Code.BusinessLogic.Projects.Settings.Gui.GuiUserRole.None;

                        return new ProjectGuiSettingInListViewModel
                        {
                            Element = x.Element.ToString(),
                            ElementDisplayName = x.Element.GetEnumDescription(true),
                            Role = x.Role.DeclaredName(),
                            RoleDisplayName = x.Role.GetEnumDescription(true),
                            DefaultRole = defaultRole.DeclaredName(),
                            DefaultRoleDisplayName = defaultRole.GetEnumDescription(true),
                            IsDefault = x.Role == defaultRole
                        };
                    })
                    .ToList();

            // Enum.GetValues returns every declared name, so two names with the same underlying
            // value would appear twice; Distinct collapses them to one option.
            List<ProjectGuiSettingRoleOptionViewModel> roleOptions =
                Enum.GetValues<Runtime.Code.BusinessLogic.Projects.Settings.Gui.GuiUserRole>().Distinct()
                    .Select(x => new ProjectGuiSettingRoleOptionViewModel
                    {
                        Value = x.DeclaredName(),
                        Text = x.GetEnumDescription(true)
                    })
                    .ToList();

            // CanManageProjectSettings lets the view decide whether to offer editing; Save and
            // Reset check this permission again themselves.
            return new ProjectGuiSettingsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectGuiSettings(project, user),
                Items = guiSettings,
                RoleOptions = roleOptions
            };
        }

        private static bool TryCreateGuiSettings(
            IEnumerable<SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem> currentSettings,
            IEnumerable<ProjectGuiSettingSaveItem> requestItems,
            out SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem[] guiSettings,
            out string errorMessage)
        {
            errorMessage = string.Empty;

            // Current settings are placed before the defaults, and GroupBy keeps the source order
            // inside each group. First() therefore takes the stored role when one exists and the
            // default role otherwise. The result has one new item per element found in either
            // source. For example, if X is stored as All with default None and Y exists only as a
            // default, the result holds X=All and Y's default role.
            Dictionary<GuiElement, SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem> settingsByElement =
                currentSettings
                    .Concat(SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.GuiSettingsHelper.DefaultSettings)
                    .GroupBy(x => x.Element)
                    .ToDictionary(
                        x => x.Key,
                        x => new SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem
                        {
                            Element = x.Key,
                            Role = x.First().Role
                        });

            // A null item list is treated as empty, so the merged current and default settings are
            // returned unchanged.
            foreach (ProjectGuiSettingSaveItem requestItem in requestItems ?? Array.Empty<ProjectGuiSettingSaveItem>())
            {
                // Parsing ignores case. Enum.TryParse also accepts numeric strings, including
                // numbers that match no declared member.
                if (!Enum.TryParse(
                    requestItem.Element,
                    true,
                    out GuiElement guiElement))
                {
                    // One bad item rejects the whole request. Earlier items only changed the local
                    // dictionary, so nothing partial is returned.
                    guiSettings = Array.Empty<SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem>();
                    errorMessage = WebUiRes.UiTheGuiSettingElementIsInvalid_Manual;
                    return false;
                }

                if (!Enum.TryParse(
                    requestItem.Role,
                    true,
                    out GuiUserRole guiRole))
                {
                    guiSettings = Array.Empty<SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem>();
                    errorMessage = WebUiRes.UiTheGuiSettingRoleIsInvalid_Manual;
                    return false;
                }

                // The indexer overwrites, so if an element is posted twice the later item wins. An
                // element not yet in the dictionary is added.
                settingsByElement[guiElement] =
                    new Runtime.Code.BusinessLogic.Projects.Settings.Gui.ProjectGuiSettingItem
                    {
                        Element = guiElement,
                        Role = guiRole
                    };
            }

            // Sorting by enum name gives the stored array a fixed order whatever the order of the
            // request items.
            guiSettings = settingsByElement.Values.OrderBy(x => x.Element.ToString()).ToArray();

            return true;
        }

        /// <summary>
        /// This is sent with HTTP 200 and success=false, so clients must read the success flag and
        /// not only the status code.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                success = false,
                message
            });
        }

        /// <summary>
        /// This response carries the status code 403 and the same success/message shape, so clients
        /// can show the message the same way as for JsonError.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(
                StatusCodes.Status403Forbidden,
                new
                {
                    success = false,
                    message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
                });
        }

        #endregion
    }
}
