/*
 * Serves the project review settings page and two JSON endpoints, one to save the settings and one
 * to reload them. Every action first resolves the current project and user, then checks access.
 * All three responses carry the view model built by CreateModel, so the page and the JSON replies
 * have the same shape. Save checks the whole request before it changes any setting, then writes
 * every field to project.Settings.ReviewSettings and calls Store once. The default review group is
 * stored as text of the form "Name (ID=n)" and is parsed back to a numeric id for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/review-settings")]
[ExperimentalWebArea("reviews")]
public sealed class ProjectReviewSettingsController : ProjectMvcBaseController
{
    public ProjectReviewSettingsController(IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectReviewSettingsController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification,
            viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }

    /// <summary>
    /// Renders the settings page when the user passes the role check alone; the model reports
    /// CanManageProjectSettings separately, so a user who can view but not edit still gets the
    /// page.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index()
    {
        return DoCallExceptionWrapped(() =>
        {
            Project? project = GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            // The page action answers a failed check with HttpForbiddenResult, while the JSON
            // actions below use JsonForbidden so the client always receives a Success/Message
            // body.
            if (!CanViewProjectReviewSettings(user))
                return HttpForbiddenResult();

            return View("~/Areas/Project/Views/ProjectReviewSettings/Index.cshtml", CreateModel(project, user));
        });
    }

    /// <summary>
    /// On success the reply carries a model rebuilt from the stored settings, so the client sees
    /// the values as saved, for example a negative minimum already raised to 0.
    /// </summary>
    [HttpPost("save")]
    [Produces("application/json")]
    public IActionResult Save([FromBody] ProjectReviewSettingsSaveRequest? request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Project? project = GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            // Saving needs both the role check and the project-level edit permission; a project
            // manager without CanEditProjectSettings can view but gets 403 here.
            if (!CanViewProjectReviewSettings(user) || !CanManageProjectReviewSettings(project, user))
                return JsonForbidden();

            // The null-body check comes after the permission checks, so a caller without rights
            // gets 403 whatever body is sent.
            if (request == null)
                return JsonError(WebUiRes.UiTheReviewSettingsCouldNotBeSaved_40119F46);

            // Ids of 0 or below mean no default group and skip the lookup; a positive id must
            // match an existing group, or the save is rejected.
            UserGroup? selectedUserGroup = request.DefaultReviewUserGroupId > 0
                ? project.UserManager.GetUserGroupByID(request.DefaultReviewUserGroupId)
                : null;
            if (request.DefaultReviewUserGroupId > 0 && selectedUserGroup == null)
                return JsonError(WebUiRes.UiTheSelectedReviewGroupWasNotFound_19F31924);

            // Email texts are checked before any setting is assigned, so one bad entry rejects the
            // whole save and leaves the stored settings as they were.
            if (!TryNormalizeReviewEmailTexts(request.EmailTexts, out ReviewTriggerEMailInfo[] reviewEmailTexts,
                    out string? reviewEmailError))
                return JsonError(reviewEmailError ?? WebUiRes.UiTheReviewSettingsCouldNotBeSaved_40119F46);

            project.Settings.ReviewSettings.EnableReview = request.EnableReview;
            // A group id of 0 stores an empty string, which GetDefaultReviewUserGroupId later
            // reads back as 0.
            project.Settings.ReviewSettings.DefaultReviewUserGroup = selectedUserGroup == null
                ? string.Empty
                : FormatUserGroupValue(selectedUserGroup);
            // Negative minimums are clamped, for example -5 becomes 0.
            project.Settings.ReviewSettings.ReviewCommentMinCharacters = Math.Max(0, request.ReviewCommentMinCharacters);
            project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems = request.AllowUsageOfUnreviewedItems;
            // The list is replaced as a whole, so entries left out of the request are removed.
            project.Settings.ReviewSettings.TriggerEMailInfos = reviewEmailTexts;
            project.Settings.Store();

            return Json(new
            {
                Success = true,
                Message = WebUiRes.UiReviewSettingsSaved_6DAFC4EE,
                Model = CreateModel(project, user)
            });
        });
    }

    /// <summary>
    /// Returns the stored settings without changing anything; like Index, it needs only the role
    /// check.
    /// </summary>
    [HttpGet("refresh")]
    [Produces("application/json")]
    public IActionResult Refresh()
    {
        return DoCallExceptionWrapped(() =>
        {
            Project? project = GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            User? user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            if (!CanViewProjectReviewSettings(user))
                return JsonForbidden();

            return Json(new
            {
                Success = true,
                Message = WebUiRes.UiReviewSettingsRefreshed_Manual,
                Model = CreateModel(project, user)
            });
        });
    }

    internal static bool CanViewProjectReviewSettings(User? user)
    {
        // A null user is never allowed; otherwise the result comes from HasRole with the
        // administrator and project manager roles.
        return user != null && user.HasRole(UserRole.AdministratorRole, UserRole.ProjectManagerRole);
    }

    internal static bool CanManageProjectReviewSettings(Project project, User user)
    {
        // Builds a new ProjectUserActionsController on each call and takes its
        // CanEditProjectSettings answer.
        return new ProjectUserActionsController(project, user).CanEditProjectSettings();
    }

    private static ProjectReviewSettingsIndexViewModel CreateModel(Project project, User user)
    {
        // Always reads the current stored settings, so Save's reply reflects what Store just
        // persisted.
        return new ProjectReviewSettingsIndexViewModel
        {
            CanManageProjectSettings = CanManageProjectReviewSettings(project, user),
            EnableReview = project.Settings.ReviewSettings.EnableReview,
            DefaultReviewUserGroupId = GetDefaultReviewUserGroupId(project),
            ReviewCommentMinCharacters = project.Settings.ReviewSettings.ReviewCommentMinCharacters,
            AllowUsageOfUnreviewedItems = project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems,
            UserGroupOptions = CreateUserGroupOptions(project),
            ReviewStateOptions = CreateReviewStateOptions(),
            EmailTexts = CreateReviewEmailTexts(project.Settings.ReviewSettings.TriggerEMailInfos)
        };
    }

    private static List<ProjectReviewUserGroupOptionViewModel> CreateUserGroupOptions(Project project)
    {
        // The first option uses id 0, which matches the "no group" value that Save accepts and
        // that GetDefaultReviewUserGroupId returns.
        List<ProjectReviewUserGroupOptionViewModel> options =
        [
            new ProjectReviewUserGroupOptionViewModel
            {
                Id = 0,
                Text = WebUiRes.UiNoDefaultReviewGroup_3AC40D68
            }
        ];

        // Only active groups are listed. They are sorted by name with a case-insensitive,
        // current-culture comparison, and groups with equal names are then sorted by ID.
        options.AddRange(project.UserManager.GetAllUserGroups()
            .Where(group => group.IsActive)
            .OrderBy(group => group.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(group => group.ID)
            .Select(group => new ProjectReviewUserGroupOptionViewModel
            {
                Id = group.ID,
                Text = group.Name ?? string.Empty
            }));
        return options;
    }

    private static List<ProjectReviewStateOptionViewModel> CreateReviewStateOptions()
    {
        // Distinct drops repeated values that GetValues returns when several enum names share one
        // number. Id holds the declared name, which the client sends back as FromState/ToState for
        // TryParseReviewState.
        return Enum.GetValues<ReviewItemState>().Distinct()
            .Select(state => new ProjectReviewStateOptionViewModel
            {
                Id = state.DeclaredName(),
                Text = StringHelper.GetEnumDescription(state, true)
            })
            .ToList();
    }

    private static List<ProjectReviewEmailTextViewModel> CreateReviewEmailTexts(
        IEnumerable<ReviewTriggerEMailInfo> emailTexts)
    {
        // Ids are 1-based positions in the stored list and are not stored themselves, so the third
        // entry gets Id 3.
        return emailTexts.Select((emailText, index) => new ProjectReviewEmailTextViewModel
            {
                Id = index + 1,
                FromState = emailText.FromState.DeclaredName(),
                FromStateText = StringHelper.GetEnumDescription(emailText.FromState, true),
                ToState = emailText.ToState.DeclaredName(),
                ToStateText = StringHelper.GetEnumDescription(emailText.ToState, true),
                Subject = emailText.Subject ?? string.Empty,
                Content = emailText.Content ?? string.Empty
            })
            .ToList();
    }

    /// <summary>
    /// Stops at the first invalid entry and returns an empty array with an error message. A null
    /// list succeeds with an empty array, so saving it clears all email texts.
    /// </summary>
    private static bool TryNormalizeReviewEmailTexts(
        IEnumerable<ProjectReviewEmailTextSaveRequest>? requests,
        out ReviewTriggerEMailInfo[] emailTexts,
        out string? error)
    {
        List<ReviewTriggerEMailInfo> result = [];
        error = null;
        foreach (ProjectReviewEmailTextSaveRequest request in requests ?? Array.Empty<ProjectReviewEmailTextSaveRequest>())
        {
            if (!TryParseReviewState(request.FromState, out ReviewItemState fromState) ||
                !TryParseReviewState(request.ToState, out ReviewItemState toState))
            {
                emailTexts = Array.Empty<ReviewTriggerEMailInfo>();
                error = WebUiRes.UiTheReviewEmailTextStateIsInvalid_Manual;
                return false;
            }

            // Subject and content are trimmed first, so a value of only spaces, such as "   ",
            // becomes "" and counts as missing.
            string subject = (request.Subject ?? string.Empty).Trim();
            if (subject.Length == 0)
            {
                emailTexts = Array.Empty<ReviewTriggerEMailInfo>();
                error = WebUiRes.UiTheReviewEmailTextSubjectIsRequired_Manual;
                return false;
            }

            string content = (request.Content ?? string.Empty).Trim();
            if (content.Length == 0)
            {
                emailTexts = Array.Empty<ReviewTriggerEMailInfo>();
                error = WebUiRes.UiTheReviewEmailTextContentIsRequired_Manual;
                return false;
            }

            result.Add(new ReviewTriggerEMailInfo
            {
                FromState = fromState,
                ToState = toState,
                Subject = subject,
                Content = content
            });
        }

        // Entries keep the order they had in the request.
        emailTexts = result.ToArray();
        return true;
    }

    private static bool TryParseReviewState(string? value, out ReviewItemState state)
    {
        // With ignoreCase, TryParse accepts any casing of a name and also numeric strings such as
        // "7". IsDefined then rejects numbers that match no declared value, and a null value fails
        // the parse.
        return Enum.TryParse(value, true, out state) && Enum.IsDefined(state);
    }

    /// <summary>
    /// Reads the id from the stored "Name (ID=n)" text. It finds the first "ID=" in any casing and
    /// takes the digits that follow: "Reviewers (ID=12)" gives 12. No marker, no digits, or too
    /// many digits for an int all give 0.
    /// </summary>
    private static int GetDefaultReviewUserGroupId(Project project)
    {
        string configuredValue = project.Settings.ReviewSettings.DefaultReviewUserGroup;
        if (string.IsNullOrWhiteSpace(configuredValue))
            return 0;

        int marker = configuredValue.IndexOf("ID=", StringComparison.OrdinalIgnoreCase);
        if (marker < 0)
            return 0;
        int valueStart = marker + 3;
        int valueEnd = valueStart;
        // char.IsDigit also accepts non-ASCII digits; the invariant int.TryParse fails on them, so
        // such a value yields 0.
        while (valueEnd < configuredValue.Length && char.IsDigit(configuredValue[valueEnd]))
            valueEnd++;

        return int.TryParse(configuredValue[valueStart..valueEnd], NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)
            ? id
            : 0;
    }

    private static string FormatUserGroupValue(UserGroup group)
    {
        // This is the exact format GetDefaultReviewUserGroupId parses. The invariant culture keeps
        // the id in plain digits so it reads back the same way.
        return $"{group.Name} (ID={group.ID.ToString(CultureInfo.InvariantCulture)})";
    }

    private IActionResult JsonError(string message)
    {
        // Validation failures come back with HTTP 200 and Success = false, so the client must
        // check Success rather than the status code.
        return Json(new
        {
            Success = false,
            Message = message
        });
    }

    private IActionResult JsonForbidden()
    {
        // Uses 403 with the same Success/Message shape as JsonError, so one client handler can
        // read both.
        return StatusCode(StatusCodes.Status403Forbidden, new
        {
            Success = false,
            Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
        });
    }
}
