/*
 * Serves JSON endpoints for viewing and changing shared team query views, and builds the target
 * lists and editing contexts the AI chat uses for project user-group and user-account actions.
 * Both query-view endpoints turn away shared demo visitors with 403 first. They then run inside
 * WithQueryViewUser to get the project and user, and wrap their work in TeamQueryViewResponse so
 * domain rejections become localized status replies. The user and group helpers gate on the
 * matching service's CanManage and return 404 when it fails, then cap target lists at 50 with a
 * truncated flag. The remaining helpers refresh stored chat turns and add capability cards only
 * where the catalog allows them.
 */
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TeamViews;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    /// <summary>
    /// Held in static fields, so each service is created once for the type and shared by every
    /// request and controller instance.
    /// </summary>
    private static readonly TestLibraryCreateService TestLibraryCreateService = new();
    private static readonly TestLibraryBasicsService TestLibraryBasicsService = new();
    private static readonly TestLibraryStructureService TestLibraryStructureService = new();
    private static readonly TestLibraryVariantService TestLibraryVariantService = new();
    private static readonly TestLibraryAttributeService TestLibraryAttributeService = new();
    private static readonly TestLibraryRequirementLinkService TestLibraryRequirementLinkService = new();
    private static readonly TestCaseDependencyService TestCaseDependencyService = new();
    private static readonly TestLibraryAttachmentService TestLibraryAttachmentService = new();
    private static readonly PlannedTestContentStructureService PlannedContentActionService = new();
    private static readonly PlannedTestVariantContentService PlannedVariantContentActionService = new();
    private static readonly ProjectPresentationSettingsService ProjectPresentationSettings = new(false);
    private static readonly RequirementStructureService RequirementActionService = new();
    private static readonly RequirementAttachmentService RequirementAttachmentActionService = new();
    private static readonly PredefinedTestEnvironmentService PredefinedEnvironmentActionService = new();
    private static readonly TestEnvironmentService PlanEnvironmentActionService = new();
    private static readonly TestEnvironmentPolicyService EnvironmentPolicyActionService = new();
    private static readonly AllowedTestEnvironmentSettingsService AllowedEnvironmentActionService = new();
    private static readonly TestPlanningStructureService TestPlanningActionService = new();
    private static readonly ProjectChangeIntelligenceEditorService ChangeIntelligenceActionEditor = new(null);
    private static readonly Guid FeedbackChatMarker = Guid.Parse("00000000-0000-0000-0000-000000000011");
    private static readonly Guid FeedbackTurnMarker = Guid.Parse("00000000-0000-0000-0000-000000000012");
    private static readonly Guid FeedbackAuditMarker = Guid.Parse("00000000-0000-0000-0000-000000000013");
    private static readonly ProjectObjectPermissionService ObjectPermissionActionService = new();
    private static readonly ProjectReleaseContextEditorService ReleaseContextActionEditor = new(null);
    private static readonly ProjectUserGroupService UserGroupActionService = new();
    private static readonly ProjectUserAccountService UserActionService = new();

    /// <summary>
    /// The guid route constraint means a non-guid id never reaches this action, so the routing
    /// layer answers instead.
    /// </summary>
    [HttpGet("/project/query-views/team/{id:guid}/manage")]
    public async Task<IActionResult> ManageTeamQueryView(Guid id)
    {
        // This check runs before any project or store access, so a shared demo visitor learns
        // nothing about the view and always gets 403.
        if (await SybeNix.WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware
                .IsSharedVisitorAsync(HttpContext))
        {
            return StatusCode(403);
        }

        return WithQueryViewUser((project, user) =>
        {
            return TeamQueryViewResponse(() =>
            {
                // Find is scoped to both the project and the user, so it returns null for a view
                // that exists but is not visible to this user.
                TeamQueryView? view = ProjectTeamQueryViewStore.Find(project, user, id);

                // A missing view and a view the user cannot manage both give 404, so the caller
                // cannot tell whether a view they cannot manage exists.
                if (view == null ||
                    !ProjectTeamQueryViewStore.CanManage(project, user, view))
                {
                    return NotFound();
                }

                // canManage is passed as true because the check above already passed. Revisions
                // join History with Current, and DistinctBy keeps the first occurrence of each
                // number. Because Current is appended last, a history entry with the same revision
                // wins. For example, history 1, 2, 3 plus current 3 yields 3 (from history), 2, 1
                // after the descending sort.
                return Json(new
                {
                    view = TeamQueryViewSummary(view, true),

                    revisions = view.History
                        .Append(view.Current)
                        .DistinctBy(item => item.Revision)
                        .OrderByDescending(item => item.Revision)
                        .Select(TeamQueryViewRevisionSummary)
                        .ToArray(),

                    owners = TeamQueryViewService.Owners(project, user, view)
                });
            });
        });
    }

    /// <summary>
    /// The antiforgery token is required and the JSON body is limited to 64 KiB. The plan parser
    /// comes from dependency injection and is handed to the service untouched.
    /// </summary>
    [HttpPost("/project/query-views/team/change")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(64 * 1024)]
    public async Task<IActionResult> ChangeTeamQueryView(
        [FromBody] TeamQueryViewWebRequest request,
        [FromServices] ProjectKnowledgePlanJsonParser parser)
    {
        if (await SybeNix.WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware
                .IsSharedVisitorAsync(HttpContext))
        {
            return StatusCode(403);
        }

        // The null-conditional on request also covers an empty or unparseable body. Any of these
        // failures returns the invalid-view response before the project or store is touched.
        if (!ModelState.IsValid ||
            request?.Operation == null ||
            request.Id == Guid.Empty)
        {
            return InvalidQueryView();
        }

        return WithQueryViewUser((project, user) =>
        {
            return TeamQueryViewResponse(() =>
            {
                // Only identity, revision, name, owner and restore fields go into the change
                // record. The plan text travels separately to Change together with the parser.
                TeamQueryViewChange change = new(
                    request.Operation,
                    request.Id,
                    request.ExpectedRevision,
                    request.Name,
                    null,
                    request.OwnerId,
                    request.RestoreRevision);

                // Rejections such as a stale ExpectedRevision or an unavailable owner come back as
                // TeamQueryViewException and are turned into status codes by
                // TeamQueryViewResponse.
                TeamQueryView view = TeamQueryViewService.Change(
                    project,
                    user,
                    change,
                    request.Plan,
                    parser);

                // Manage rights are checked again against the returned view rather than assumed,
                // so the reply reflects the view's state after the change, for example after an
                // owner change.
                return Json(new
                {
                    view = TeamQueryViewSummary(
                        view,
                        ProjectTeamQueryViewStore.CanManage(
                            project,
                            user,
                            view))
                });
            });
        });
    }

    /// <summary>
    /// Only TeamQueryViewException is caught here. Any other exception from the action propagates
    /// unchanged.
    /// </summary>
    private IActionResult TeamQueryViewResponse(
        Func<IActionResult> action)
    {
        try
        {
            return action();
        }
        catch (TeamQueryViewException exception)
        {
            // The rejection is logged at information level with the exception attached. The
            // mapping below sends Conflict, Limit, OwnerUnavailable and StoredInvalid to 409 and
            // NotFound to 404. Any unrecognised code falls back to 400 with the TeamInvalid
            // message. StoredInvalid shares the TeamUnavailable message with NotFound but keeps a
            // 409 status.
            _logger.LogInformation(
                exception,
                "A team query view request was rejected.");

            (int Status, string Resource) response = exception.Code switch
            {
                "Conflict" => (
                    StatusCodes.Status409Conflict,
                    "TeamConflict"),

                "Limit" => (
                    StatusCodes.Status409Conflict,
                    "TeamLimit"),

                "NotFound" => (
                    StatusCodes.Status404NotFound,
                    "TeamUnavailable"),

                "OwnerUnavailable" => (
                    StatusCodes.Status409Conflict,
                    "TeamOwnerUnavailable"),

                "StoredInvalid" => (
                    StatusCodes.Status409Conflict,
                    "TeamUnavailable"),

                _ => (
                    StatusCodes.Status400BadRequest,
                    "TeamInvalid")
            };

            // The body carries only the localized message for the chosen resource key. The
            // exception text itself is never sent to the client.
            return StatusCode(
                response.Status,
                new
                {
                    message = QueryViewsLocalization.Get(
                        response.Resource)
                });
        }
    }

    /// <summary>
    /// Name, revision and owner are read from the current revision, so the summary always shows the
    /// latest state, never a historical one.
    /// </summary>
    private static object TeamQueryViewSummary(
        TeamQueryView view,
        bool canManage)
    {
        return new
        {
            id = view.Id,
            name = view.Current.Name,
            revision = view.Current.Revision,
            ownerName = view.Current.OwnerName,
            canManage
        };
    }

    /// <summary>
    /// Projects one revision into the row shape the client lists, including who made the change,
    /// when, with which operation and, for restores, the source revision.
    /// </summary>
    private static object TeamQueryViewRevisionSummary(
        TeamQueryViewRevision item)
    {
        return new
        {
            revision = item.Revision,
            name = item.Name,
            ownerName = item.OwnerName,
            actorName = item.ActorName,
            changedUtc = item.ChangedUtc,
            operation = item.Operation,
            restoredFrom = item.RestoredFrom
        };
    }

    /// <summary>
    /// Lists groups the chat may act on for the given capability. Users without group-management
    /// rights get 404 rather than an empty list.
    /// </summary>
    private IActionResult ProjectUserGroupActionTargets(
        Project project,
        User user,
        string capabilityId,
        string query)
    {
        if (!UserGroupActionService.CanManage(project, user))
        {
            return NotFound();
        }

        // For creation no existing group is targeted, so the list is empty and createsGroup tells
        // the client to offer a new group instead.
        bool creatingGroup = capabilityId == "project.user-group.create";
        // For deletion only groups with a MemberCount of zero are offered. Every other capability
        // keeps every match the service found for the query.
        ProjectUserGroupTarget[] targets = creatingGroup
            ? Array.Empty<ProjectUserGroupTarget>()
            : UserGroupActionService.FindTargets(
                project,
                user,
                query).Where(item =>
                    capabilityId != "project.user-group.delete" ||
                    item.MemberCount == 0).ToArray();

        // truncated is measured on the full filtered list before Take(50). For example, 73 matches
        // return 50 targets with truncated true, while exactly 50 return all 50 with truncated
        // false.
        return Ok(new
        {
            createsGroup = creatingGroup,
            truncated = targets.Length > 50,
            targets = targets.Take(50).Select(item => new
            {
                id = item.Id,
                title = item.Name,
                path = ProjectAiChatLocalization.ProjectUserGroupTargetPath(
                    item.Name,
                    item.Category,
                    item.RoleCaption,
                    item.MemberCount),
                kind = "project-user-group"
            })
        });
    }

    /// <summary>
    /// Builds the editing context for one group: its fields, the role options, current members and
    /// assignable users.
    /// </summary>
    private IActionResult ProjectUserGroupActionContext(
        Project project,
        User user,
        string capabilityId,
        int groupId)
    {
        if (!UserGroupActionService.CanManage(project, user))
        {
            return NotFound();
        }

        bool creatingGroup =
            capabilityId == "project.user-group.create";

        // Creation skips the lookup entirely, so groupId is ignored and the group fields below
        // fall back to blank defaults.
        ProjectUserGroupContext? context = creatingGroup
            ? null
            : UserGroupActionService.CreateContext(
                project,
                user,
                groupId);

        // For any capability other than creation, a group the service cannot resolve for this user
        // ends the request with 404.
        if (!creatingGroup && context == null)
        {
            return NotFound();
        }

        // When creating, group is null, so the reply carries id 0, empty name and category, the
        // User role and an active flag of true.
        ProjectUserGroupTarget? group = context?.Group;

        return Ok(new
        {
            kind = "project-user-group",

            group = new
            {
                id = group?.Id ?? 0,
                name = group?.Name ?? string.Empty,
                category = group?.Category ?? string.Empty,
                role = group?.Role ?? UserRole.User.ToString(),
                isActive = group?.IsActive ?? true
            },

            roles = ProjectUserViewModelHelper
                .CreateUserRoleOptions()
                .Select(role => new
                {
                    value = role.Value ?? string.Empty,
                    text = role.Text ?? string.Empty
                }),

            members = context?.Members
                ?? Array.Empty<ProjectUserGroupMember>(),

            candidates = context?.AssignableUsers
                ?? Array.Empty<ProjectUserGroupMember>()
        });
    }

    /// <summary>
    /// Lists user accounts the chat may act on. Its shape mirrors the group targets, with
    /// createsUser in place of createsGroup and the same 50-item cap.
    /// </summary>
    private IActionResult ProjectUserActionTargets(
        Project project,
        User user,
        string capabilityId,
        string query)
    {
        if (!UserActionService.CanManage(project, user))
        {
            return NotFound();
        }

        bool createsUser = capabilityId == "project.user.create";

        // For deletion the current user's own account is filtered out, so a user can never pick
        // themselves as a delete target.
        ProjectUserAccountTarget[] targets = createsUser
            ? Array.Empty<ProjectUserAccountTarget>()
            : UserActionService.FindTargets(
                project,
                user,
                query).Where(item =>
                    capabilityId != "project.user.delete" ||
                    !item.IsCurrentUser).ToArray();

        return Ok(new
        {
            createsUser,
            truncated = targets.Length > 50,
            targets = targets.Take(50).Select(item => new
            {
                id = item.Id,
                title = ProjectUserTitle(item),
                path = ProjectAiChatLocalization.ProjectUserTargetPath(
                    ProjectUserTitle(item),
                    item.SamName,
                    item.Category,
                    item.IsActive),
                kind = "project-user"
            })
        });
    }

    /// <summary>
    /// Builds the editing context for one account. Users without account-management rights get 404.
    /// </summary>
    private IActionResult ProjectUserActionContext(
        Project project,
        User user,
        string capabilityId,
        int userId)
    {
        if (!UserActionService.CanManage(project, user))
        {
            return NotFound();
        }

        bool createsUser = capabilityId == "project.user.create";

        // Creation skips the lookup, so userId is ignored and the blank defaults below are used.
        ProjectUserAccountContext? context = createsUser
            ? null
            : UserActionService.CreateContext(
                project,
                user,
                userId);

        if (!createsUser && context == null)
        {
            return NotFound();
        }

        // When creating, target is null, so the reply has id 0, empty strings, no groups, and both
        // isActive and implicit Windows login false. These defaults differ from the group context,
        // which defaults to active.
        ProjectUserAccountTarget? target = context?.User;

        return Ok(new
        {
            kind = "project-user",

            user = new
            {
                id = target?.Id ?? 0,
                samName = target?.SamName ?? string.Empty,
                name = target?.Name ?? string.Empty,
                email = target?.Email ?? string.Empty,
                category = target?.Category ?? string.Empty,
                isActive = target?.IsActive ?? false,

                allowImplicitWindowsUserLogin =
                    target?.AllowImplicitWindowsUserLogin ?? false,

                groupCount = target?.GroupCount ?? 0
            }
        });
    }

    /// <summary>
    /// Falls back to SamName when Name is null, empty or only whitespace. For example, a blank Name
    /// with SamName "jdoe" gives the title "jdoe".
    /// </summary>
    private static string ProjectUserTitle(
        ProjectUserAccountTarget user)
    {
        return string.IsNullOrWhiteSpace(user.Name)
            ? user.SamName
            : user.Name;
    }

    /// <summary>
    /// Returns a modified copy through with-expressions rather than changing the stored turn.
    /// Suggested actions are relocalized, and a legacy answer passport is created from the evidence
    /// only when the turn has none.
    /// </summary>
    private ProjectAiChatTurn Relocalize(
        ProjectAiChatTurn turn) => turn with
        {
            Evidence = turn.Evidence with
            {
                SuggestedActions = _suggestedActionResolver.Relocalize(
                    turn.Evidence.SuggestedActions),

                AnswerPassport = turn.Evidence.AnswerPassport
                    ?? _answerPassportBuilder.CreateLegacy(
                        turn.Evidence)
            }
        };

    /// <summary>
    /// Adds a card only for a capability the catalog knows and allows on the project description
    /// surface.
    /// </summary>
    private static void AddCapability(
        string id,
        string icon,
        string title,
        string description,
        string kind,
        string label,
        string value,
        ICollection<ProjectAiCapabilityCardViewModel> cards)
    {
        AiCapabilityDefinition? capability =
            AiCapabilityCatalog.Get(id);

        // The != true comparison treats an unknown id, where capability is null, the same as an
        // unavailable one, so both are skipped silently without an error.
        if (capability?.IsAvailableOn(
                AiCapabilitySurface.ProjectDescription) != true)
        {
            return;
        }

        cards.Add(new ProjectAiCapabilityCardViewModel(
            id,
            icon,
            title,
            description,
            kind,
            label,
            value));
    }

    private sealed partial record ActionTarget(
        int Id,
        string Title,
        string Path,
        string Kind,
        IReadOnlyList<string>? AllowedDirections = null);
}
