/*
 * Serves the project description settings page plus JSON endpoints that save the description,
 * render a preview, reload the model and store a per-user editor height. Each action resolves the
 * current project, then the user within it, and then checks the view right. Only Save also demands
 * the project-settings edit right. Saved text passes through an image-URL-to-placeholder mapping
 * before it is stored, and CreateModel reads it back with ImageExpandMode.ExpandPlaceHolder. The
 * JSON responses use the property names success, message, model, html and height, which differ
 * from the IsSuccess/Message shape of the database strings controller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Dedicated settings page for the project description with HTML/Markdown editing, live preview and
    /// persisted editor height.
    /// </summary>
    [Authorize(Policy = "project")]
    [Route("project/description")]
    [Area("Project")]
    public sealed class ProjectDescriptionController : ProjectMvcBaseController
    {
        public ProjectDescriptionController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectDescriptionController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Renders the HTML page. The model already carries the stored editor height and the
        /// current edit right.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectDescription(user))
                {
                    return HttpForbiddenResult();
                }

                return View("~/Areas/Project/Views/ProjectDescription/Index.cshtml", CreateModel(project, user));
            });
        }

        /// <summary>
        /// Replaces the whole description with the submitted raw text. A request whose
        /// DescriptionRaw is null stores an empty description.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectDescriptionSaveRequest? request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // A user failing the view check gets the HTML forbidden result, while a viewer
                // lacking the edit right gets the 403 JSON body below.
                if (!CanViewProjectDescription(user))
                {
                    return HttpForbiddenResult();
                }

                if (!CanManageProjectDescription(project, user))
                {
                    return JsonForbidden();
                }

                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheProjectDescriptionCouldNotBeSaved_Manual);
                }

                // Image URLs in the submitted text are mapped to placeholders before assignment,
                // so the stored form differs from what the editor sent, and Store then writes the
                // settings.
                project.Settings.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(project, request.DescriptionRaw ?? string.Empty);
                project.Settings.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiProjectDescriptionSaved_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// Only the view right is needed because nothing is stored. The text is rendered from the
        /// request, but the Markdown-or-HTML choice comes from the project's saved editor mode.
        /// </summary>
        [HttpPost("preview")]
        [Produces("application/json")]
        public IActionResult Preview([FromBody] ProjectDescriptionPreviewRequest? request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectDescription(user))
                {
                    return HttpForbiddenResult();
                }

                // A null request passes null through, and RenderDescriptionPreview decides what
                // that becomes.
                string previewHtml = RenderDescriptionPreview(project, request?.DescriptionRaw);

                return Json(new
                {
                    success = true,
                    html = previewHtml
                });
            });
        }

        /// <summary>
        /// Reloads the same model Index renders, so the client can discard unsaved edits.
        /// </summary>
        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectDescription(user))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiProjectDescriptionRefreshed_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// Stores the editor height per user and per editor key under the "projectDescription"
        /// group. It needs only the view right, matching the existing comment below.
        /// </summary>
        [HttpPost("editor-height")]
        [Produces("application/json")]
        public IActionResult SaveEditorHeight([FromBody] ProjectSettingsEditorHeightSaveRequest? request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // The editor is readable for all users with settings access, so the editor height
                // persists per user accordingly.
                if (!CanViewProjectDescription(user))
                {
                    return HttpForbiddenResult();
                }

                // Both a missing body and a key that TryNormalizeEditorKey rejects end in the same
                // JSON error, and no height is saved in either case.
                if (request == null || !ProjectSettingsEditorHeightPreferences.TryNormalizeEditorKey(request.EditorKey, out string editorKey))
                {
                    return JsonError(WebUiRes.UiTheEditorHeightCouldNotBeSaved_74F2C077);
                }

                // The response returns the height SaveHeight reports rather than request.Height.
                // CreateModel loads the "description" key, so only a request key that normalizes
                // to "description" changes the height shown on the next page load.
                int savedHeight = ProjectSettingsEditorHeightPreferences.SaveHeight(project, user, "projectDescription", editorKey, request.Height);

                return Json(new
                {
                    success = true,
                    height = savedHeight
                });
            });
        }

        /// <summary>
        /// Delegates to the general project-settings view rule, so access to this page follows that
        /// rule.
        /// </summary>
        internal static bool CanViewProjectDescription(User? user)
        {
            return ProjectSettingsController.CanViewProjectSettings(user);
        }

        /// <summary>
        /// Uses the same edit check as the database strings page, via
        /// ProjectUserActionsController.CanEditProjectSettings.
        /// </summary>
        internal static bool CanManageProjectDescription(Runtime.Code.BusinessLogic.Projects.Project project, User? user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// DescriptionRaw feeds the editor and DescriptionHtml feeds the display. Both are read
        /// with placeholders expanded, and each falls back to an empty string when the settings
        /// return null.
        /// </summary>
        private static ProjectDescriptionIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User? user)
        {
            return new ProjectDescriptionIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectDescription(project, user),
                DescriptionRaw = project.Settings.GetDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.ExpandPlaceHolder) ?? string.Empty,
                DescriptionHtml = project.Settings.GetDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.ExpandPlaceHolder) ?? string.Empty,
                PlainTextDescription = project.Settings.PlainTextDescription ?? string.Empty,
                IsMarkdown = project.Settings.TextEditorMode == Runtime.Code.BusinessLogic.Projects.Settings.TextEditorMode.Markdown,
                TextEditorModeName = Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.GetEnumDescription(project.Settings.TextEditorMode, true),
                DescriptionEditorHeight = ProjectSettingsEditorHeightPreferences.LoadHeight(project, user, "projectDescription", "description")
            };
        }

        /// <summary>
        /// In Markdown mode the text is converted to HTML. In any other mode the raw text is
        /// returned unchanged as the preview HTML, and null becomes an empty string.
        /// </summary>
        private static string RenderDescriptionPreview(Runtime.Code.BusinessLogic.Projects.Project project, string? descriptionRaw)
        {
            if (project.Settings.TextEditorMode == Runtime.Code.BusinessLogic.Projects.Settings.TextEditorMode.Markdown)
            {
                return Runtime.Code.Helper.MarkdownToHtmlConverter.Convert(descriptionRaw);
            }

            return descriptionRaw ?? string.Empty;
        }

        /// <summary>
        /// Uses the lower-case success/message shape that the other responses of this controller
        /// share.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new { success = false, message });
        }

        /// <summary>
        /// Sends HTTP status 403 together with a JSON body in the same success/message shape.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(403, new { success = false, message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });
        }
    }
}
