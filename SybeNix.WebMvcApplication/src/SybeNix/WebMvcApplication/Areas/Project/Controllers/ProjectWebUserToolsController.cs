/*
 * Serves a project page for viewing and editing the web user tool list, stored as raw command
 * lines that are either a URL, text and a URL joined by ":=", or a dash separator. Index renders
 * the Razor view, Refresh returns the same view model as JSON, and Save normalizes and validates
 * posted text before writing it to project settings and persisting it. Each action runs inside
 * DoCallExceptionWrapped and checks in order: current project, then current user, then permission.
 * Viewing follows the project settings view rule, while saving also needs the right to edit
 * project settings.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
  [Authorize(Policy = "project")]
  [Route("project/web-user-tools")]
  [Area("Project")]
  public sealed class ProjectWebUserToolsController : ProjectMvcBaseController
  {
    public ProjectWebUserToolsController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings,
        IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<ProjectWebUserToolsController> logger,
        IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature) : base(httpContextAccessor, environment, settings, repositories,
            authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }

    /// <summary>
    /// Page endpoint, so a permission failure returns the HTTP forbidden page result rather than
    /// the JSON body used by the other two actions.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index()
    {
      return DoCallExceptionWrapped(() =>
      {
        Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectWebUserTools(user))
        {
          return HttpForbiddenResult();
        }

        return View("~/Areas/Project/Views/ProjectWebUserTools/Index.cshtml", CreateModel(project, user));
      });
    }

    /// <summary>
    /// Expects a JSON body, so the raw tool text arrives as one string, not as a form post.
    /// </summary>
    [HttpPost("save")]
    [Produces("application/json")]
    public IActionResult Save([FromBody] ProjectWebUserToolsSaveRequest request)
    {
      return DoCallExceptionWrapped(() =>
      {
        Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        // Both checks are needed: a user who may view but not edit settings gets a 403 here.
        if (!CanViewProjectWebUserTools(user) || !CanManageProjectWebUserTools(project, user))
        {
          return JsonForbidden();
        }

        // A missing or unreadable body binds to null and is reported as a save failure rather than
        // being treated as an empty list.
        if (request == null)
        {
          return JsonError(WebUiRes.UiTheWebUserToolsCouldNotBeSaved_Manual);
        }

        string[] lines = NormalizeLines(request.RawWebUserToolCommandLines);
        string validationMessage = ValidateLines(lines);
        if (!string.IsNullOrEmpty(validationMessage))
        {
          return JsonError(validationMessage);
        }

        // Stores the normalized lines, not the posted text, so blank lines and surrounding
        // whitespace never reach settings.
        project.Settings.RawWebUserToolCommandLines = lines;
        project.Settings.Store();

        // The response carries a freshly built model so the client can redraw the editor and
        // preview from the stored settings without reloading.
        return Json(new
        {
          success = true,
          message = WebUiRes.UiWebUserToolsSaved_Manual,
          model = CreateModel(project, user)
        });
      });
    }

    /// <summary>
    /// Read-only, so only view permission is checked; the model's CanManageProjectSettings flag
    /// tells the client whether editing is allowed.
    /// </summary>
    [HttpGet("refresh")]
    [Produces("application/json")]
    public IActionResult Refresh()
    {
      return DoCallExceptionWrapped(() =>
      {
        Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        if (!CanViewProjectWebUserTools(user))
        {
          return JsonForbidden();
        }

        return Json(new
        {
          success = true,
          message = WebUiRes.UiWebUserToolsRefreshed_Manual,
          model = CreateModel(project, user)
        });
      });
    }

    internal static bool CanViewProjectWebUserTools(User user)
    {
      return ProjectSettingsController.CanViewProjectSettings(user);
    }

    internal static bool CanManageProjectWebUserTools(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
      // Builds a new permission helper on each call, so Save evaluates the edit rule twice: once
      // in its guard and once in CreateModel.
      ProjectUserActionsController userActions = new ProjectUserActionsController(project, user);
      return userActions.CanEditProjectSettings();
    }

    private static ProjectWebUserToolsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
      return new ProjectWebUserToolsIndexViewModel()
      {
        CanManageProjectSettings = CanManageProjectWebUserTools(project, user),
        RawWebUserToolCommandLines = string.Join(System.Environment.NewLine, project.Settings.RawWebUserToolCommandLines),
        PreviewItems = project.Settings.WebUserTools.Select(ToPreviewItem).ToList()
      };
    }

    private static ProjectWebUserToolPreviewItemViewModel ToPreviewItem(Runtime.Code.BusinessLogic.Projects.Settings.WebUserTool tool)
    {
      return new ProjectWebUserToolPreviewItemViewModel()
      {
        Title = tool.Title,
        Url = tool.Url,
        IsSeparator = IsSeparator(tool.Title)
      };
    }

    private static string[] NormalizeLines(string rawText)
    {
      return (rawText ?? string.Empty)
        .Replace("\r\n", "\n")
        .Replace('\r', '\n')
        .Split('\n', System.StringSplitOptions.TrimEntries | System.StringSplitOptions.RemoveEmptyEntries)
        .Where(x => !string.IsNullOrWhiteSpace(x))
        .ToArray();
    }

    private static string ValidateLines(System.Collections.Generic.IReadOnlyList<string> lines)
    {
      for (int i = 0; i < lines.Count; i++)
      {
        string line = lines[i];
        if (IsSeparator(line))
        {
          continue;
        }

        string url = ExtractUrl(line);
        if (string.IsNullOrWhiteSpace(url) || !System.Uri.TryCreate(url, System.UriKind.Absolute, out System.Uri uri) ||
            (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps))
        {
          return string.Format(WebUiRes.UiWebUserToolUrlInvalid_Manual, i + 1);
        }
      }

      return string.Empty;
    }

    private static string ExtractUrl(string line)
    {
      string[] parts = SplitToolLine(line);
      return parts.Length > 1 ? parts[1].Trim() : line.Trim();
    }

    private static string[] SplitToolLine(string line)
    {
      return line.Split(new[] { ":=" }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    private static bool IsSeparator(string value)
    {
      string trimmed = value.Trim();
      // Accepts a hyphen, en dash or em dash alone after trimming, so "  -  " counts as a
      // separator but "--" does not.
      return trimmed == "-" || trimmed == "–" || trimmed == "—";
    }

    /// <summary>
    /// Sent with status 200; callers must read the success flag, not the HTTP status, to detect
    /// validation errors.
    /// </summary>
    private IActionResult JsonError(string message)
    {
      return Json(new
      {
        success = false,
        message
      });
    }

    private IActionResult JsonForbidden()
    {
      // Uses the same success and message shape as JsonError, but with status 403, so clients can
      // handle both alike.
      return StatusCode(StatusCodes.Status403Forbidden, new
      {
        success = false,
        message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
      });
    }
  }
}
