/*
 * Serves the project's predefined test environments as HTTP endpoints under project/environments:
 * a settings page, a grid feed, a single-item lookup, create or update, move, delete, the
 * project's environment policy flags, and a per-user editor height preference. Each action runs
 * inside DoCallExceptionWrapped and repeats the same gate: resolve the current project, then the
 * current user from that project, then the role-based view check. Every action that changes
 * environments or policy also requires the stronger settings-edit check. Changes go through two
 * static service instances, and their result codes become JSON errors through
 * ProjectEnvironmentFailure. Success and failure replies share a JSON shape with a success flag.
 */
using System.Net;

using Asp.Versioning;

using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Logging;

using NToastNotify;
using RuntimeWebMain.Services;

using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Predefined test environment management endpoints for Project Settings.
/// </summary>
[Authorize(Policy = "project")]
[Area("Project")]
[Route("project/environments")]
public sealed class ProjectEnvironmentsController : ProjectMvcBaseController
{
    /// <summary>
    /// Static, so one instance of each service is shared by every request to this controller. Both
    /// are created once and hold whatever state the service classes keep.
    /// </summary>
    private static readonly PredefinedTestEnvironmentService EnvironmentService = new();
    private static readonly TestEnvironmentPolicyService EnvironmentPolicyService = new();

    /// <summary>
    /// The null-conditional call makes a null user produce null, and the comparison with true turns
    /// that into false, so a missing user can never pass. Both roles are handed to HasRole in a
    /// single call.
    /// </summary>
    internal static bool CanViewProjectEnvironments(User? user) => user?.HasRole(UserRole.ProjectAdmin, UserRole.ProjectEditor) == true;
    /// <summary>
    /// Builds a throwaway ProjectUserActionsController for each check and takes its settings-edit
    /// answer. Callers resolve the user first, because this method expects a non-null user.
    /// </summary>
    internal static bool CanManageProjectEnvironments(Runtime.Code.BusinessLogic.Projects.Project project, User user) => new ProjectUserActionsController(project, user).CanEditProjectSettings();

    /// <inheritdoc />
    public ProjectEnvironmentsController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectEnvironmentsController> logger,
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

    /// <summary>
    /// Produces the failure shape that the page script receives. Json leaves the HTTP status at
    /// 200, so callers tell failure apart by success being false.
    /// </summary>
    private IActionResult JsonError(string message)
    {
        return Json(new { success = false, message });
    }

    /// <summary>
    /// Renders the environment management page.
    /// </summary>
    /// <param name="environmentId">Optional focused predefined environment ID.</param>
    /// <returns>Environment management page result.</returns>
    [HttpGet("")]
    public IActionResult Index([FromQuery] int? environmentId = null)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            // Sorts by OrderPosition and breaks ties by ID so that equal positions still give a
            // fixed order. LoadEnvironments uses the same ordering, so this name list and the grid
            // agree.
            List<ProjectEnvironmentNameViewModel> environments = [.. project.TestEnvironmentManager.GetAllPredefinedEnvironments().OrderBy(env => env.OrderPosition).ThenBy(env => env.ID).Select(e => new ProjectEnvironmentNameViewModel
            {
                Id = e.ID,
                Name = e.Name
            })];
            // FocusedEnvironmentId is kept only when it matches a listed environment. For example,
            // environmentId 7 with no environment 7 gives null, and a missing query value also
            // gives null, because comparing an int with a null int? is false. The description
            // editor height is read under the same "projectEnvironments" area key that
            // SaveEditorHeight writes.
            return View("~/Areas/Project/Views/ProjectEnvironments/Index.cshtml", new ProjectEnvironmentsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectEnvironments(project, currentUser),
                AllowOnlyOneActiveTestRunPerTestEnvironment = project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment,
                AllowDisablingTestEnvironments = project.Settings.AllowDisablingTestEnvironments,
                FocusedEnvironmentId = environments.Any(item => item.Id == environmentId) ? environmentId : null,
                ExistingEnvironments = environments,
                DescriptionEditorHeight = ProjectSettingsEditorHeightPreferences.LoadHeight(
                    project,
                    currentUser,
                    "projectEnvironments",
                    "description")
            });
        });
    }

    /// <summary>
    /// Loads predefined test environments for the DevExtreme data grid.
    /// </summary>
    /// <param name="loadOption">DevExtreme data source load options.</param>
    /// <returns>Predefined test environments and total count.</returns>
    [HttpGet("load")]
    [HttpPost("load")]
    [Produces("application/json")]
    public IActionResult LoadEnvironments(DataSourceLoadOptions loadOption)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            // The list is materialized so that its Count is known when the position flags are
            // computed on the next line.
            List<PredefinedTestEnvironment> allEnvironments = [.. project.TestEnvironmentManager.GetAllPredefinedEnvironments().OrderBy(env => env.OrderPosition).ThenBy(env => env.ID)];
            // The second argument is true for every item except the first, and the third for every
            // item except the last. With three environments the flags are (false, true), (true,
            // true) and (true, false).
            List<ProjectEnvironmentInListViewModel> environments = [.. allEnvironments.Select((e, index) => e.ToInListViewModel(currentUser, index > 0, index < allEnvironments.Count - 1))];

            // DataSourceLoader applies the grid's own paging, sorting and filtering to this
            // in-memory list, so the full set is built on every request.
            return Json(DataSourceLoader.Load(environments, loadOption));
        });
    }

    /// <summary>
    /// One predefined test environment as the list shows it, for the page's form; an unknown ID gives the empty form.
    /// </summary>
    /// <param name="id">Predefined environment ID.</param>
    /// <returns>The environment's name and description.</returns>
    [HttpGet("detail")]
    [Produces("application/json")]
    public IActionResult GetDetail([FromQuery] int id)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            // Looks the ID up by a linear scan of all predefined environments.
            PredefinedTestEnvironment? item = project.TestEnvironmentManager.GetAllPredefinedEnvironments().FirstOrDefault(environment => environment.ID == id);
            // An unknown ID still answers success true, with a default view model, so the page
            // gets an empty form instead of an error.
            return Json(new { success = true, item = item?.ToInListViewModel(currentUser) ?? new ProjectEnvironmentInListViewModel() });
        });
    }

    /// <summary>
    /// Creates or updates a predefined test environment.
    /// </summary>
    /// <param name="request">Environment save request.</param>
    /// <returns>Save result.</returns>
    [HttpPost("save")]
    [Produces("application/json")]
    public IActionResult SaveEnvironment([FromBody] ProjectEnvironmentSaveRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            // Reading the list is not enough to save. The user must also pass the settings-edit
            // check.
            if (!CanManageProjectEnvironments(project, currentUser))
                return HttpForbiddenResult();

            // The lookup happens only for a positive ID. A null request makes the comparison
            // false, so existing stays null.
            PredefinedTestEnvironment? existing = request?.Id > 0 ? project.TestEnvironmentManager.GetAllPredefinedEnvironments().FirstOrDefault(item => item.ID == request.Id) : null;
            // Update is chosen whenever the ID is positive, even if no environment matched, and in
            // that case it receives a null item and its result code decides. Only an ID of zero or
            // less, or a null request, leads to Create. The description is HTML-decoded first, for
            // example "&amp;lt;b&amp;gt;" becomes "<b>". The final Update flag is true only when
            // DescriptionHtml was sent at all.
            PredefinedTestEnvironmentResult result = existing != null || (request?.Id ?? 0) > 0
                ? EnvironmentService.Update(project, currentUser, existing, request?.Name, request?.DescriptionHtml == null ? null : WebUtility.HtmlDecode(request.DescriptionHtml), request?.DescriptionHtml != null)
                : EnvironmentService.Create(project, currentUser, request?.Name, request?.DescriptionHtml == null ? null : WebUtility.HtmlDecode(request.DescriptionHtml));

            // An Ok code with a null Item also counts as failure. Ok has no arm in
            // ProjectEnvironmentFailure, so that case reports the not-found message.
            if (result.Code != PredefinedTestEnvironmentCode.Ok || result.Item == null)
                return ProjectEnvironmentFailure(result.Code);

            // Both position flags are false here, because this reply does not know the item's
            // neighbours in the ordered list.
            return Json(new
            {
                success = true,
                item = result.Item.ToInListViewModel(currentUser, false, false)
            });
        });
    }

    /// <summary>
    /// Moves a predefined test environment visually and persists predictable order positions.
    /// </summary>
    /// <param name="request">Environment move request.</param>
    /// <returns>Move result.</returns>
    [HttpPost("move")]
    [Produces("application/json")]
    public IActionResult MoveEnvironment([FromBody] ProjectEnvironmentMoveRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            if (!CanManageProjectEnvironments(project, currentUser))
                return HttpForbiddenResult();

            // A null body, or an ID that the helper does not accept as persisted, is rejected
            // before any lookup.
            if (request == null || !ProjectEnvironmentBasicsHelper.IsPersistedEnvironmentId(request.Id))
                return JsonError(WebUiRes.UiTheEnvironmentWasNotFound_D2EB4593);

            // The item may be null when no environment has that ID. Reorder receives it as is, and
            // the code it returns decides the reply.
            PredefinedTestEnvironment? item = project.TestEnvironmentManager.GetAllPredefinedEnvironments().FirstOrDefault(environment => environment.ID == request.Id);
            PredefinedTestEnvironmentResult result = EnvironmentService.Reorder(project, currentUser, item, GetProjectEnvironmentMoveDirection(request));
            if (result.Code != PredefinedTestEnvironmentCode.Ok)
                return ProjectEnvironmentFailure(result.Code);

            return Json(new
            {
                success = true
            });
        });
    }

    /// <summary>
    /// A non-blank Direction string wins, and it is passed on without trimming or case changes.
    /// Only a blank or missing one falls back to the MoveUp flag. For example, Direction " " with
    /// MoveUp true gives "up". Unrecognised text is left to Reorder, whose InvalidDirection code
    /// maps to the "cannot be moved further" message.
    /// </summary>
    private static string GetProjectEnvironmentMoveDirection(ProjectEnvironmentMoveRequest request)
    {
        if (!string.IsNullOrWhiteSpace(request.Direction))
            return request.Direction;

        return request.MoveUp ? "up" : "down";
    }

    /// <summary>
    /// Deletes a predefined test environment.
    /// </summary>
    /// <param name="request">Environment delete request.</param>
    /// <returns>Delete result.</returns>
    [HttpPost("delete")]
    [Produces("application/json")]
    public IActionResult DeleteEnvironment([FromBody] ProjectEnvironmentDeleteRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            if (!CanManageProjectEnvironments(project, currentUser))
                return HttpForbiddenResult();

            // The ID check here is a plain comparison with zero, while MoveEnvironment goes
            // through the persisted-ID helper.
            if (request == null || request.Id <= 0)
                return JsonError(WebUiRes.UiTheEnvironmentWasNotFound_D2EB4593);

            PredefinedTestEnvironment? item = project.TestEnvironmentManager.GetAllPredefinedEnvironments().FirstOrDefault(e => e.ID == request.Id);
            // A null item from the lookup goes straight to Delete, and its result code produces
            // the not-found reply.
            PredefinedTestEnvironmentResult result = EnvironmentService.Delete(project, currentUser, item);
            if (result.Code != PredefinedTestEnvironmentCode.Ok)
                return ProjectEnvironmentFailure(result.Code);

            return Json(new
            {
                success = true
            });
        });
    }

    /// <summary>
    /// Turns a service code into a reply. Denied becomes a real forbidden result rather than JSON.
    /// Every code without its own arm, Ok included, falls to the not-found message. The two length
    /// messages come from ProjectAiChatLocalization, the others from WebUiRes.
    /// </summary>
    private IActionResult ProjectEnvironmentFailure(PredefinedTestEnvironmentCode code)
    {
        return code switch
        {
            PredefinedTestEnvironmentCode.NameRequired => JsonError(WebUiRes.UiTheEnvironmentNameIsRequired_532D484A),
            PredefinedTestEnvironmentCode.DuplicateName => JsonError(WebUiRes.UiAnEnvironmentWithThisNameAlreadyExists_E2F0244E),
            PredefinedTestEnvironmentCode.InvalidDirection => JsonError(WebUiRes.UiTheEnvironmentCannotBeMovedAnyFurther_A59F3F5E),
            PredefinedTestEnvironmentCode.NameTooLong => JsonError(ProjectAiChatLocalization.EnvironmentNameTooLong),
            PredefinedTestEnvironmentCode.DescriptionTooLong => JsonError(ProjectAiChatLocalization.EnvironmentDescriptionTooLong),
            PredefinedTestEnvironmentCode.Denied => HttpForbiddenResult(),
            _ => JsonError(WebUiRes.UiTheEnvironmentWasNotFound_D2EB4593)
        };
    }

    /// <summary>
    /// Updates the project-level test environment policy settings.
    /// </summary>
    /// <param name="request">Settings update request.</param>
    /// <returns>Update result.</returns>
    [HttpPost("settings")]
    [Produces("application/json")]
    public IActionResult UpdateSettings([FromBody] ProjectEnvironmentSettingsUpdateRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            if (!CanManageProjectEnvironments(project, currentUser))
                return HttpForbiddenResult();

            // A missing body gets the generic error title, because there are no flags to apply.
            if (request == null)
                return JsonError(WebResources.ErrorTitle);

            TestEnvironmentPolicyResult result = EnvironmentPolicyService.Update(
                project,
                currentUser,
                request.AllowOnlyOneActiveTestRunPerTestEnvironment,
                request.AllowDisablingTestEnvironments);
            // Only Denied changes the reply. Any other policy code is reported as success true.
            if (result.Code == TestEnvironmentPolicyCode.Denied)
                return HttpForbiddenResult();

            return Json(new
            {
                success = true
            });
        });
    }

    /// <summary>
    /// Saves one predefined environment editor height preference.
    /// </summary>
    /// <param name="request">Editor height request.</param>
    /// <returns>Saved normalized height snapshot.</returns>
    [HttpPost("editor-height")]
    [Produces("application/json")]
    public IActionResult SaveEditorHeight([FromBody] ProjectSettingsEditorHeightSaveRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
                return UserNotFound();

            // Only the view check applies here, so users who cannot manage environments can still
            // store this per-user preference.
            if (!CanViewProjectEnvironments(currentUser))
                return HttpForbiddenResult();

            // The editor key must normalize. The normalized form, not the raw request value, is
            // used for storing and is echoed back.
            if (request == null || !ProjectSettingsEditorHeightPreferences.TryNormalizeEditorKey(request.EditorKey, out string normalizedEditorKey))
                return JsonError(WebUiRes.UiTheEditorHeightCouldNotBeSaved_74F2C077);

            // SaveHeight returns the height it stored. The reply sends that value rather than
            // request.Height, so the client can adopt whatever value was actually kept.
            int savedHeight = ProjectSettingsEditorHeightPreferences.SaveHeight(
                project,
                currentUser,
                "projectEnvironments",
                normalizedEditorKey,
                request.Height);

            return Json(new
            {
                success = true,
                editorKey = normalizedEditorKey,
                height = savedHeight
            });
        });
    }
}
