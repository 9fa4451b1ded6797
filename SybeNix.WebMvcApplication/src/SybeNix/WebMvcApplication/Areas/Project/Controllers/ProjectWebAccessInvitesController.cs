/*
 * Serves a project page where a permitted user picks test containers and test plans and sends
 * invitation e-mails that grant web access to them. Index checks project, user and permission,
 * then renders a view model with the SMTP and base URL status, the default subject and body, and a
 * flat list of access items built depth-first from the project's tree. Send repeats the same three
 * checks, then validates the JSON body in a fixed order and returns the first failure as a JSON
 * result. Only after every check passes does it build the sending information and call
 * UserController. The static normalizers are shared by both paths, and the internal ones can also
 * be called from elsewhere in the assembly.
 */
using System.Globalization;
using BugTrackerApi;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Route("project/web-access-invites")]
[Authorize(Policy = "project")]
public sealed class ProjectWebAccessInvitesController :
    ProjectMvcBaseController
{
    #region Constants

    /// <summary>
    /// These values fill ItemType and also prefix each item key, so container 12 gets the key
    /// "container:12".
    /// </summary>
    private const string ContainerItemType = "container";
    private const string TestPlanItemType = "plan";

    #endregion

    #region Private Methods

    /// <summary>
    /// Containers are listed only when the project enables them, and root test plans always follow
    /// after all containers. Sorting by OrderPosition and then ID keeps the order stable when
    /// positions tie.
    /// </summary>
    private static List<ProjectWebAccessInviteAccessItemViewModel> CreateAccessItems(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
    {
        var result = new List<ProjectWebAccessInviteAccessItemViewModel>();
        if (project.Settings.TestContainersEnabled)
        {
            foreach (var testContainer in project.TestContainerManager.GetRootTestContainers()
                .OrderBy(x => x.OrderPosition)
                .ThenBy(x => x.ID))
            {
                // Level 0 and an empty parent key mark a root item.
                AddTestContainer(result, testContainer, 0, string.Empty);
            }
        }

        foreach (var testPlan in project.TestPlanManager.GetAllRootTestPlans()
            .OrderBy(x => x.OrderPosition)
            .ThenBy(x => x.ID))
        {
            AddTestPlan(result, testPlan, 0, string.Empty);
        }

        return result;
    }

    /// <summary>
    /// Walks the tree in pre-order, adding each container before its descendants so a parent always
    /// precedes its children in the flat list. Each step down raises the level by one.
    /// </summary>
    private static void AddTestContainer(
        ICollection<ProjectWebAccessInviteAccessItemViewModel> result,
        TestContainer container,
        int level,
        string parentKey)
    {
        var key = CreateAccessItemKey(ContainerItemType, container.ID);
        // HasChildren counts both child containers and child plans. Archive takes precedence over
        // package for the badge and icon, so an archived package shows as an archive.
        result.Add(new()
        {
            Key = key,
            ParentKey = parentKey,
            ItemType = ContainerItemType,
            Id = container.ID,
            Level = level,
            HasChildren = container.ChildTestContainers.Count > 0 ||
                          container.ChildTestPlans.Count > 0,
            Title = container.TitleIntelligent ?? string.Empty,
            BadgeText = container.IsArchive
                ? WebUiRes.UiArchive_3D46DFDC
                : container.IsPackage ? WebUiRes.UiPackage_Manual : string.Empty,
            IconCssClass = container.IsArchive
                ? "bi-archive"
                : container.IsPackage ? "bi-box-seam" : "bi-folder2"
        });

        // Child containers are emitted before child plans, each with this container's key as
        // ParentKey. For example, root container 5 with child plan 9 yields "container:5" at level
        // 0, then "plan:9" at level 1 with parent "container:5".
        foreach (var childTestContainer in container.ChildTestContainers
            .OrderBy(x => x.OrderPosition)
            .ThenBy(x => x.ID))
        {
            AddTestContainer(result, childTestContainer, level + 1, key);
        }

        foreach (var testPlan in container.ChildTestPlans
            .OrderBy(x => x.OrderPosition)
            .ThenBy(x => x.ID))
        {
            AddTestPlan(result, testPlan, level + 1, key);
        }
    }

    /// <summary>
    /// Test plans are leaves here, so HasChildren is left at its default.
    /// </summary>
    private static void AddTestPlan(
        ICollection<ProjectWebAccessInviteAccessItemViewModel> result,
        TestPlan testPlan,
        int level,
        string parentKey)
    {
        result.Add(new()
        {
            Key = CreateAccessItemKey(TestPlanItemType, testPlan.ID),
            ParentKey = parentKey,
            ItemType = TestPlanItemType,
            Id = testPlan.ID,
            Level = level,
            Title = testPlan.TitleIntelligent ?? string.Empty,
            BadgeText = WebUiRes.UiTestPlan_2AC5E22B,
            IconCssClass = "bi-clipboard-check"
        });
    }

    /// <summary>
    /// Combining type and ID keeps a container and a plan with the same numeric ID distinct, for
    /// example "container:7" versus "plan:7".
    /// </summary>
    private static string CreateAccessItemKey(string itemType, int id)
    {
        return $"{itemType}:{id}";
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Both actions use this check, so the page and the send endpoint enforce the same permission.
    /// </summary>
    internal static bool CanInviteWebAccessUsers(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user)
    {
        return new ProjectUserActionsController(project, user).CanInviteWebAccessUsers();
    }

    public ProjectWebAccessInvitesController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectWebAccessInvitesController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature) : base(httpContextAccessor, environment, settings,
        repositories, authorizationService, logger, toastNotification, viewRenderer,
        webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }

    #endregion

    #region Action Methods

    [HttpGet]
    [Route("")]
    public IActionResult Index()
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            // The user is looked up within the current project, so a user missing from this
            // project gets UserNotFound before any permission check.
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            // The page answers a denied user with a forbidden result, while Send answers with a
            // JSON 403 body.
            if (!CanInviteWebAccessUsers(project, user))
            {
                return HttpForbiddenResult();
            }

            return View("~/Areas/Project/Views/ProjectWebAccessInvites/Index.cshtml",
                CreateModel(project));
        });
    }

    /// <summary>
    /// The draft storage key is unique per project, so saved drafts of different projects don't
    /// mix. Including a password is offered only when the project does not use password verifiers.
    /// The raw base URL is passed even when invalid, and the separate flag tells the view whether
    /// it is usable.
    /// </summary>
    private static ProjectWebAccessInvitesIndexViewModel CreateModel(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
    {
        var hasSmtpClientConfiguration = project.Settings.IsSmtpClientConfigured;
        return new()
        {
            ProjectDraftStorageKey = "sybenix:web-access-invites:" +
                                     project.UniqueIDAsString,
            IsSmtpClientConfigured = hasSmtpClientConfiguration,
            CanIncludePassword = !project.UsesPasswordVerifiers,
            IsWebAccessBaseUrlConfigured =
                IsConfiguredWebAccessBaseUrl(project.Settings.WebAccessBaseUrl),
            WebAccessBaseUrl = project.Settings.WebAccessBaseUrl ?? string.Empty,
            MessageSubject = WebUiRes.UiDefaultWebAccessInvitationSubject_Manual,
            MessageBody = WebUiRes.UiDefaultWebAccessInvitationBody_Manual,
            AccessItems = CreateAccessItems(project)
        };
    }

    /// <summary>
    /// This builds a JSON result with a false flag and the message; no error status code is set
    /// here.
    /// </summary>
    private IActionResult JsonError(string message)
    {
        return Json(new ResultDTO<bool, string>(false, message));
    }

    /// <summary>
    /// This uses the same result shape as JsonError but with status 403.
    /// </summary>
    private IActionResult JsonForbidden()
    {
        return StatusCode(StatusCodes.Status403Forbidden,
            new ResultDTO<bool, string>(false,
                WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C));
    }

    [HttpPost("send")]
    [Produces("application/json")]
    public IActionResult Send([FromBody] ProjectWebAccessInviteSendRequest request)
    {
        return DoCallExceptionWrapped(() =>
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

            // Permission is checked before the body, so an unauthorized caller gets 403 whatever
            // it sends.
            if (!CanInviteWebAccessUsers(project, user))
            {
                return JsonForbidden();
            }

            if (request == null)
            {
                return JsonError(WebUiRes.UiTheInvitationCouldNotBeSent_Manual);
            }

            // Configuration checks run before any input validation, so a misconfigured project
            // reports that first.
            if (!project.Settings.IsSmtpClientConfigured)
            {
                return JsonError(WebUiRes
                    .UiSmtpServerAndSenderAddressAreNotFullyConfigured_Manual);
            }

            if (!IsConfiguredWebAccessBaseUrl(project.Settings.WebAccessBaseUrl))
            {
                return JsonError(WebUiRes.UiWebAccessBaseUrlIsNotConfigured_Manual);
            }

            // Emptiness is tested after normalization, so input made only of separators or
            // whitespace counts as no recipients.
            var receiverEMailAddresses =
                NormalizeReceiverEMailAddresses(request.ReceiverEMailAddresses);
            if (receiverEMailAddresses.Length == 0)
            {
                return JsonError(WebUiRes
                    .UiEnterAtLeastOneRecipientAddress_Manual);
            }

            // Only the first invalid address is reported, even when several are invalid.
            var invalidEMailAddress =
                receiverEMailAddresses.FirstOrDefault(address =>
                    !StringHelper.IsValidEMailAddress(address));
            if (!String.IsNullOrEmpty(invalidEMailAddress))
            {
                return JsonError(String.Format(CultureInfo.CurrentCulture,
                    WebUiRes.UiTheEMailAddress0IsInvalid_Manual,
                    invalidEMailAddress));
            }

            // Subject and body are trimmed, so whitespace-only text is rejected and the trimmed
            // text is what gets sent.
            var messageSubject = NormalizeText(request.MessageSubject);
            if (messageSubject.Length <= 0)
            {
                return JsonError(WebUiRes.UiTheSubjectIsRequired_Manual);
            }

            var messageBody = NormalizeText(request.MessageBody);
            if (messageBody.Length <= 0)
            {
                return JsonError(WebUiRes.UiTheContentIsRequired_Manual);
            }

            // Zero and negative IDs are dropped and duplicates removed before the "at least one
            // selection" check.
            var accessToTestContainerIDs = NormalizeIds(request.TestContainerIds);
            var accessToTestPlanIDs = NormalizeIds(request.TestPlanIds);
            if (accessToTestContainerIDs.Length == 0 && accessToTestPlanIDs.Length == 0)
            {
                return JsonError(WebUiRes
                    .UiSelectAtLeastOneTestContainerOrTestPlan_Manual);
            }

            // The existence checks run on the already-normalized IDs.
            if (!AllTestContainersExist(project, accessToTestContainerIDs))
            {
                return JsonError(WebUiRes
                    .UiAtLeastOneSelectedTestContainerWasNotFound_Manual);
            }

            if (!AllTestPlansExist(project, accessToTestPlanIDs))
            {
                return JsonError(WebUiRes
                    .UiAtLeastOneSelectedTestPlanWasNotFound_Manual);
            }

            // Any exception from sending is logged as a warning and returned to the client with
            // its message in the localized format.
            try
            {
                var sendingInformation = new InvitationEMailSendingInformation
                {
                    ReceiverEMailAddresses = receiverEMailAddresses,
                    MessageSubject = messageSubject,
                    MessageBody = messageBody,
                    AccessToTestContainerIDs = accessToTestContainerIDs,
                    AccessToTestPlanIDs = accessToTestPlanIDs
                };
                new UserController(project).SendInvitationEMailMessages(sendingInformation);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, ex.Message);
                return JsonError(String.Format(CultureInfo.CurrentCulture,
                    WebUiRes.UiInvitationsCouldNotBeSentFormat_Manual,
                    ex.Message));
            }

            // The payload carries the recipient count, and the singular message is chosen only for
            // exactly one recipient.
            return Json(new ResultDTO<bool, string, int>(true,
                receiverEMailAddresses.Length == 1
                    ? WebUiRes.UiTheInvitationWasSent_Manual
                    : WebUiRes.UiTheInvitationsWereSent_Manual,
                receiverEMailAddresses.Length));
        });
    }

    internal static bool IsConfiguredWebAccessBaseUrl(string value)
    {
        var normalizedValue = NormalizeText(value);
        return normalizedValue.Length > 0 &&
               Uri.TryCreate(normalizedValue, UriKind.Absolute, out var uri) &&
               (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    internal static string[] NormalizeReceiverEMailAddresses(string value)
    {
        return (value ?? string.Empty)
            .Split([',', ';', '\r', '\n', '\t'],
                StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(address => address.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// An empty list counts as valid, so a request may select only plans. Otherwise every requested
    /// ID must appear among the containers returned for those IDs.
    /// </summary>
    private static bool AllTestContainersExist(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        int[] ids)
    {
        if (ids.Length == 0)
        {
            return true;
        }

        var existingIds =
            project.TestContainerManager.GetTestContainersByIDs(ids)
                .Select(container => container.ID).ToHashSet();
        return ids.All(existingIds.Contains);
    }

    /// <summary>
    /// This follows the same rule as the container check: an empty list passes, and otherwise every
    /// ID must come back from the plan lookup.
    /// </summary>
    private static bool AllTestPlansExist(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        int[] ids)
    {
        if (ids.Length == 0)
        {
            return true;
        }

        var existingIds = project.TestPlanManager.GetTestPlansByIDs(ids)
            .Select(testPlan => testPlan.ID).ToHashSet();
        return ids.All(existingIds.Contains);
    }

    /// <summary>
    /// For example, [3, 0, 3, -1, 5] gives [3, 5], and null gives an empty array.
    /// </summary>
    private static int[] NormalizeIds(IEnumerable<int> ids)
    {
        return (ids ?? Array.Empty<int>()).Where(id => id > 0).Distinct().ToArray();
    }

    /// <summary>
    /// Null becomes an empty string, so callers can test Length without a null check.
    /// </summary>
    private static string NormalizeText(string value)
    {
        return (value ?? string.Empty).Trim();
    }

    #endregion
}
