/*
 * Implements MCP tool handlers for library retests, the user's personal work summary, notification
 * channels and notifications, object-permission lookups and the performed-tests planning tree.
 * Each handler resolves the project and user from an access context, checks the JSON arguments
 * strictly, hands the work to project business-logic services and returns the result as a JObject.
 * Scoped services come from the current HttpContext, so the instance handlers need an active HTTP
 * request. Several domain exceptions are turned into AiActionException codes, so callers see a
 * small set of error kinds rather than internal failures.
 */
using System.Linq;
using System.Security.Claims;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;
using SybeNix.WebMvcApplication.Areas.Project.Code.Navigation;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Localization;
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class McpToolService
{
    /// <summary>
    /// Runs the retest flavour of library maintenance in three steps: "options" lists choices,
    /// "preview" stages a request in the memory cache, and "create" executes it against the cache.
    /// The caller must be able to act as a personal writer on the project.
    /// </summary>
    private JObject LibraryRetest(McpAccessContext context, JObject args)
    {
        var access = PersonalWriteActor(context);
        var operation = args.Value<string>("operation");
        var request = args.ToObject<LibraryMaintenanceActionRequest>()
            ?? throw new AiActionException();
        // The action is overwritten after deserialization, so an "action" value in the arguments
        // can never pick another maintenance action through this tool.
        request = request with { Action = "retest" };
        // Rejects the call unless the operation is one of the three known ones and every finding
        // is non-null and names at least one positive id. A finding with CaseId 0, PlannedCaseId 0
        // and ResultId 5 passes; one with all three at 0 fails. A supplied requestId may not be
        // the empty Guid, and "create" needs both a requestId and a non-blank fingerprint.
        if (operation is not ("options" or "preview" or "create")
            || request.Findings is null
            || request.Findings.Any(finding => finding is null
                || (finding.CaseId <= 0 && finding.PlannedCaseId <= 0 && finding.ResultId <= 0))
            || (args.ContainsKey("requestId") && request.RequestId == Guid.Empty)
            || (operation == "create"
                && (request.RequestId == Guid.Empty
                    || string.IsNullOrWhiteSpace(request.Fingerprint))))
        {
            throw new AiActionException();
        }
        var services = _httpContextAccessor.HttpContext!.RequestServices;
        try
        {
            var cache = services.GetRequiredService<IMemoryCache>();
            // Only "options" works without the cache. The default arm can only be reached by
            // "create", because the check above has already rejected any other value.
            object result = operation switch
            {
                "options" =>
                    LibraryMaintenanceActions.Options(access.Project, access.User, request),
                "preview" =>
                    LibraryMaintenanceActions.Preview(cache, access.Project, access.User, request),
                _ => LibraryMaintenanceActions.Execute(cache, access.Project,
                    access.User, request),
            };
            return JObject.FromObject(result);
        }
        catch (LibraryMaintenanceException exception)
        {
            services.GetRequiredService<ILogger<McpToolService>>().LogWarning(
                exception, "Library retest rejected: {Code}", exception.Code);
            // Maps maintenance failure codes onto tool errors: "forbidden" becomes Forbidden,
            // "conflict" and "expired" become Conflict, and any other code becomes InvalidInput.
            // The original code is logged first because it is lost in this mapping.
            throw new AiActionException(exception.Code switch
            {
                "forbidden" => AiActionErrorCode.Forbidden,
                "conflict" or "expired" =>
                    AiActionErrorCode.Conflict,
                _ => AiActionErrorCode.InvalidInput,
            });
        }
        catch (UnauthorizedAccessException exception)
        {
            // The log message treats this exception as permissions changing between preview and
            // execution, and the caller receives a plain Forbidden.
            services.GetRequiredService<ILogger<McpToolService>>().LogWarning(
                exception, "Library retest authorization changed during creation.");
            throw new AiActionException(AiActionErrorCode.Forbidden);
        }
    }

    /// <summary>
    /// Builds the personal work summary. It first works out which review areas the user may see,
    /// then passes those flags to the work service, always with notifications included.
    /// </summary>
    private JObject ReadMyWork(McpProjectAccessContext access)
    {
        var settings = _httpContextAccessor.HttpContext!.RequestServices.GetRequiredService<IAppSettings>();
        // Root-level visibility of the test-unit and requirement trees feeds the area decision, so
        // a user who cannot open a tree does not get its review items.
        var rootPermissions = new RootNodeTreeController(access.Project, access.User);
        var allowed = MyWorkReviewAreas.For(
            access.Project.Settings,
            settings,
            ProjectWebExperienceProfileSettings.IsFocusedFor(access.Project, access.User),
            rootPermissions.CanViewTestUnitRoot(),
            rootPermissions.CanViewReqRoot());
        return JObject.FromObject(MyWorkService.Read(
            access.Project,
            access.User,
            includeNotifications: true,
            reviews: allowed.Reviews,
            testLibrary: allowed.TestLibrary,
            requirements: allowed.Requirements));
    }

    /// <summary>
    /// Lists the project's notification channels, but only for users the channel controller allows
    /// to manage them. Everyone else gets Forbidden before the store is touched.
    /// </summary>
    private JObject ReadNotificationChannels(McpAccessContext context)
    {
        var access = PersonalWriteActor(context);
        if (!ProjectNotificationChannelsController.CanManageChannels(access.Project, access.User))
            throw new AiActionException(AiActionErrorCode.Forbidden);
        var store = _httpContextAccessor.HttpContext!.RequestServices.GetRequiredService<NotificationChannelStore>();
        return JObject.FromObject(new
        {
            channels = store.List(access.Project.UniqueID),
        });
    }

    /// <summary>
    /// Serves both reading and marking notifications. When mark is true it changes read state and
    /// returns a receipt; when false it returns a page of notifications.
    /// </summary>
    private JObject Notifications(McpAccessContext context, JObject arguments, bool mark)
    {
        var access = PersonalWriteActor(context);
        try
        {
            if (mark)
            {
                var id = arguments.Value<int?>("notificationId");
                // The check below accepts just two shapes: a notificationId with no "all" key, or
                // no notificationId with "all" set to true. For example, {notificationId: 7, all:
                // false} is rejected because "all" is present, and {} is rejected because "all" is
                // not true.
                var all = arguments.Value<bool?>("all");
                // Confirmation is necessary but not sufficient: every mutation
                // still selects exactly one concrete notification or the
                // intentionally global all-mark request.
                if (arguments.Value<bool?>("confirmed") != true || (id.HasValue ? all.HasValue : all != true))
                    throw new AiActionException(AiActionErrorCode.InvalidInput);
                // A false result from marking a single notification is reported as Forbidden, so
                // the caller cannot tell a missing notification from one it may not touch.
                if (id.HasValue && !ProjectNotificationService.MarkRead(
                    access.Project, access.User, id.Value))
                {
                    throw new AiActionException(AiActionErrorCode.Forbidden);
                }
                // MarkedCount stays null for a single-notification mark and holds the count
                // returned by the service for a mark-all.
                return JObject.FromObject(new NotificationReadReceipt(
                    Changed: true, MarkedCount: id.HasValue ? null
                        : ProjectNotificationService.MarkAllRead(access.Project, access.User)));
            }
            // A missing "kind" means no kind filter. A given value must match a NotificationKind
            // member name, and Enum.Parse matches case-sensitively here.
            var kindText = arguments.Value<string>("kind");
            var kind = kindText is null
                ? (NotificationKind?)null
                : Enum.Parse<NotificationKind>(kindText);
            // When the arguments omit them, beforeId is passed as 0 and limit as 30.
            return JObject.FromObject(ProjectNotificationService.Read(
                access.Project,
                access.User,
                kind: kind,
                beforeId: arguments.Value<int?>("beforeId") ?? 0,
                limit: arguments.Value<int?>("limit") ?? 30));
        }
        catch (ProjectSchemaUpgradeRequiredException exception)
        {
            // A project whose schema still needs upgrading is reported as ProjectNotReady with the
            // localized upgrade message, and the original exception is kept as the inner cause.
            throw new AiActionException(
                AiActionErrorCode.ProjectNotReady,
                WorkflowText.AdminWeb_ProjectUpgradeRequired,
                exception);
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.Forbidden, exception);
        }
    }

    /// <summary>
    /// Returns permission context for one exact object when itemId is given, and otherwise falls
    /// back to searching for candidate targets. Agent guidance is attached to both paths.
    /// </summary>
    private JObject CreateObjectPermissionActionContext(
        Project project,
        User user,
        JObject arguments,
        string capabilityId)
    {
        var itemIdToken = arguments["itemId"];
        // A supplied itemId must be a JSON integer from 1 to int.MaxValue. The string "5", the
        // number 0 and 3000000000 are all rejected, so the int conversion below cannot overflow.
        if (itemIdToken is not null && (
            itemIdToken.Type != JTokenType.Integer ||
            itemIdToken.Value<long>() is <= 0 or > int.MaxValue))
        {
            throw new AiActionException();
        }

        // After the check above, itemId can only be 0 when the key was absent, which sends the
        // call down the target-search path.
        var itemId = itemIdToken?.Value<int>() ?? 0;
        if (itemId <= 0)
            return CreateObjectPermissionTargets(project, user, arguments, capabilityId);
        // itemKind must be a JSON string naming one of the service's supported kinds. A missing or
        // unknown kind is InvalidInput, not NotFound.
        if (arguments["itemKind"]?.Type != JTokenType.String)
            throw new AiActionException();
        var itemKind = arguments["itemKind"]!.Value<string>();
        if (!ProjectObjectPermissionService.SupportedKinds.Contains(itemKind ?? string.Empty))
            throw new AiActionException();
        // A null context is reported as NotFound. This covers every case in which the permission
        // helper yields no context for the object.
        var context = McpObjectPermissions.CreateContext(project, user, itemKind, itemId);
        if (context is null)
            throw new AiActionException(AiActionErrorCode.NotFound);
        return WithAgentHelp(
            JObject.FromObject(context),
            ObjectPermissionAgentHelp(capabilityId));
    }

    /// <summary>
    /// Searches for permission targets by an optional free-text query. It is only reached without
    /// an itemId, so an itemKind sent alone is treated as malformed input.
    /// </summary>
    private JObject CreateObjectPermissionTargets(
        Project project,
        User user,
        JObject arguments,
        string capabilityId)
    {
        if (arguments["itemKind"] is not null)
            throw new AiActionException();
        string query = arguments["query"]?.Value<string>();
        // Queries longer than 200 characters are rejected before any search runs. A null query is
        // passed through unchanged.
        if (query is not null && query.Length > 200)
            throw new AiActionException();
        var targets = McpObjectPermissions.FindTargets(project, user, query);
        // At most 50 items are returned. hasMore is true only if the search gave back more than
        // 50: with 51 targets, hasMore is true and 50 items are sent.
        return WithAgentHelp(new JObject
        {
            ["entityKind"] = "project-object-permission-target",
            ["canCreateAtRoot"] = false,
            ["hasMore"] = targets.Count > 50,
            ["items"] = JArray.FromObject(targets.Take(50)),
        }, ObjectPermissionAgentHelp(capabilityId));
    }

    /// <summary>
    /// Recognises exactly the create, update and delete object-permission capability ids.
    /// </summary>
    private static bool IsObjectPermissionCapability(string capabilityId) =>
        capabilityId is "project.object-permission.create"
            or "project.object-permission.update"
            or "project.object-permission.delete";

    /// <summary>
    /// The create capability gets advice on choosing a group and flags. Any other capability id
    /// gets the update/delete advice, which limits the agent to permissionIds returned for the
    /// target.
    /// </summary>
    private static McpAgentHelp ObjectPermissionAgentHelp(string capabilityId) => new()
    {
        Description = "Permission-checked metadata for direct and inherited permissions on one exact project object. Group members and project-wide permission inventories are never returned.",
        RecommendedNextSteps = capabilityId == "project.object-permission.create"
            ? ["Select an available group and prepare explicit read, fullAccess, and entail booleans for the exact itemKind and itemId."]
            : ["Select only a permissionId returned for this target; inherited permissions may be updated as a direct override but cannot be deleted."],
        RelatedFunctions = ["garravio_project_action_prepare", "garravio_project_action_commit"],
        BestPractices = ["Never invent object, group, or permission IDs; re-read context after any stale-preview response."],
    };

    /// <summary>
    /// Builds the performed-tests planning tree for the current project user, filtered by result
    /// definitions and an optional saved tree filter. The response echoes the filter that was
    /// actually applied.
    /// </summary>
    private static JObject ReadPlanningTree(McpAccessContext context, JObject arguments)
    {
        var actor = context.ProjectAccess;
        var project = actor.Project;
        var user = actor.User;
        // The user must be active, able to see the test-plan root and allowed to use tree filters.
        // Otherwise the method throws UnauthorizedAccessException rather than an
        // AiActionException.
        if (!user.IsActive ||
            !new RootNodeTreeController(project, user).CanViewTestPlanRoot() ||
            !PerformedTestsTreeViewModelHelper.CanUseTreeFilters(project, user))
        {
            throw new UnauthorizedAccessException();
        }

        var definitions = project.TestResultManager.GetAllTestResults();
        // Every requested result-definition id must exist in the project. With definitions {1, 2},
        // the request [2, 5] fails because of 5, while an empty or missing list passes and filters
        // on no definitions.
        var definitionIds = arguments["resultDefinitionIds"]?.Values<int>().ToArray() ?? [];
        if (definitionIds.Except(definitions.Select(result => result.ID)).Any())
            throw new McpInvalidParamsException("Unknown result definition.");

        var resultFilter = new ResultStatusFilter
        {
            ResultDefinitionIds = definitionIds,
            IncludeNoResult = arguments["includeNoResult"]?.Value<bool>() ?? false,
        };
        // A missing or empty filter id, or one equal to the no-filter object id in any letter
        // case, selects the no-filter. Any other id must resolve to a known filter, or the request
        // fails.
        var filterId = arguments["treeFilterObjectId"]?.Value<string>();
        var treeFilter = string.IsNullOrEmpty(filterId)
            || string.Equals(filterId, project.FilterManager.NoFilter.ObjectID,
                StringComparison.OrdinalIgnoreCase)
            ? project.FilterManager.NoFilter
            : project.FilterManager.GetFilterByObjectID(filterId);
        if (treeFilter is null)
            throw new McpInvalidParamsException("Unknown test-run filter.");

        var helper = new PerformedTestsTreeViewModelHelper(
            project,
            user,
            false,
            resultFilter,
            treeFilter);
        // Nullable ids are written as explicit JSON nulls, and present values are widened to long
        // for JValue. The echoed treeFilterObjectId is the resolved filter's own ObjectID, not the
        // raw argument text.
        return new JObject
        {
            ["resultDefinitions"] = new JArray(definitions.Select(result => new JObject
            {
                ["id"] = result.ID,
                ["title"] = result.TitleIntelligent,
                ["mode"] = (int)result.Mode,
            })),
            ["treeFilters"] = new JArray(helper.CreateTreeFilterItems().Select(item => new JObject
            {
                ["objectId"] = item.ObjectId,
                ["title"] = item.Text,
            })),
            ["filter"] = new JObject
            {
                ["resultDefinitionIds"] = new JArray(resultFilter.ResultDefinitionIds),
                ["includeNoResult"] = resultFilter.IncludeNoResult,
                ["treeFilterObjectId"] = treeFilter.ObjectID,
            },
            ["items"] = new JArray(helper.CreateTreeItems().Select(item => new JObject
            {
                ["id"] = item.Id,
                ["parentId"] = item.ParentId == null ? JValue.CreateNull() : new JValue(item.ParentId),
                ["kind"] = item.ItemKind,
                ["itemId"] = item.ItemId,
                ["title"] = item.Title,
                ["testRunId"] = item.TestRunId is { } run ? new JValue((long)run) : JValue.CreateNull(),
                ["plannedTestCaseId"] = item.PlannedTestCaseId is { } plannedCase
                    ? new JValue((long)plannedCase) : JValue.CreateNull(),
                ["plannedTestCaseVariantId"] = item.PlannedTestCaseVariantId is { } variant
                    ? new JValue((long)variant) : JValue.CreateNull(),
            })),
        };
    }
}
