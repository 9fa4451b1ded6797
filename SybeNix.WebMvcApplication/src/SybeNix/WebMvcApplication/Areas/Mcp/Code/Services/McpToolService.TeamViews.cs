/*
 * Implements the team query view tools: listing views, a management view of one view with its
 * candidate owners, running a view's stored plan, and applying confirmed changes. The tool name
 * picks the branch. Any name other than the list and run tools falls through to the change path.
 * Every branch builds its JSON through TeamQueryViewResponse, which uses
 * TeamQueryViewRevisionResponse for each revision. TeamQueryViewException codes are turned into
 * MCP invalid-params errors or AI action errors at the end of the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TeamViews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Code.Api;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    private JObject TeamQueryViewCall(McpAccessContext context, JObject arguments, string toolName)
    {
        // Access is resolved through PersonalWriteActor for every tool here, including the list
        // and run branches, which do not write.
        McpProjectAccessContext access =
            PersonalWriteActor(context);
        var project = access.Project;
        var user = access.User;
        // The list branch never uses this. The run and change paths use it for RequestServices and
        // the abort token.
        var http = _httpAccessor.HttpContext!;
        try
        {
            if (toolName == "garravio_team_query_views_list")
            {
                // With "manageId", the list tool returns one view instead of all of them. The view
                // comes with its plan and history (canManage and details are both passed as true),
                // plus the id and name of each owner that TeamQueryViewService.Owners returns.
                if (arguments["manageId"] != null)
                {
                    Guid manageId = ReadTeamQueryViewId(arguments, "manageId");
                    var manageView = ProjectTeamQueryViewStore.Find(project, user, manageId) ??
                                     throw new TeamQueryViewException("NotFound");
                    IReadOnlyList<TeamQueryViewOwner> owners = TeamQueryViewService.Owners(project, user, manageView);
                    return new JObject
                    {
                        ["view"] = TeamQueryViewResponse(manageView, true, true),
                        ["owners"] = new JArray(owners.Select(owner => new JObject
                        {
                            ["id"] = owner.Id,
                            ["name"] = owner.Name
                        }))
                    };
                }

                // Without "manageId", every listed view is returned in summary form. canManage is
                // computed per view, and no plan or history is included.
                return new JObject
                {
                    ["views"] = new JArray(ProjectTeamQueryViewStore.List(project, user).Select(view =>
                        TeamQueryViewResponse(view, ProjectTeamQueryViewStore.CanManage(project, user, view))))
                };
            }

            // The id is read before the run check, so the run tool and all change operations
            // reject a missing or malformed "id" the same way.
            var id = ReadTeamQueryViewId(arguments, "id");
            var parser = http.RequestServices.GetRequiredService<ProjectKnowledgePlanJsonParser>();
            if (toolName == "garravio_team_query_view_run")
            {
                var view = ProjectTeamQueryViewStore.Find(project, user, id) ??
                           throw new TeamQueryViewException("NotFound");
                // The request's abort token is passed along with the execution service taken from
                // the request scope.
                ProjectKnowledgeResult result = TeamQueryViewService.Run(project, user, view, parser,
                    http.RequestServices.GetRequiredService<ProjectKnowledgeExecutionService>(), http.RequestAborted);
                return new JObject
                {
                    ["view"] = TeamQueryViewResponse(view, ProjectTeamQueryViewStore.CanManage(project, user, view),
                        true),
                    ["result"] = JObject.FromObject(result)
                };
            }

            // Value<bool> on an absent key yields false, so a missing flag fails the same way as
            // an explicit false.
            if (!arguments.Value<bool>("confirmed"))
                throw new McpInvalidParamsException("Explicit confirmation is required.");
            // A missing "expectedRevision" becomes 0. "ownerId" is optional but must be a valid
            // UUID when present. "restoreRevision" stays null when absent.
            var change = new TeamQueryViewChange(
                arguments.Value<string>("operation")!,
                id,
                arguments.Value<long>("expectedRevision"),
                arguments.Value<string>("name"),
                null,
                arguments["ownerId"] == null ? null : ReadTeamQueryViewId(arguments, "ownerId"),
                arguments.Value<long?>("restoreRevision"));
            // "plan" is passed only when it is a JSON object. Any other token type, or absence,
            // becomes null.
            var changed = TeamQueryViewService.Change(project, user, change, arguments["plan"] as JObject, parser);
            return TeamQueryViewResponse(changed, ProjectTeamQueryViewStore.CanManage(project, user, changed), true);
        }
        catch (TeamQueryViewException exception) when (exception.Code == "Invalid")
        {
            // This filtered catch must stay ahead of the general one below, or "Invalid" would be
            // reported as a conflict.
            throw new McpInvalidParamsException("The team query view definition or change is invalid.", exception);
        }
        catch (TeamQueryViewException exception)
        {
            // "NotFound" becomes ProjectScopeMismatch. Every other code becomes
            // ConflictingInstruction.
            throw new AiActionException(exception.Code == "NotFound"
                ? AiActionErrorCode.ProjectScopeMismatch
                : AiActionErrorCode.ConflictingInstruction, exception);
        }
    }

    private static Guid ReadTeamQueryViewId(JObject arguments, string property)
    {
        // Only the hyphenated "D" form parses. For example, "3f2504e0-4f89-11d3-9a0c-0305e82c3301"
        // passes, but the same value without hyphens or in braces is rejected. A missing property
        // gives a null string, which also fails.
        if (!Guid.TryParseExact(arguments.Value<string>(property), "D", out Guid id) || id == Guid.Empty)
            throw new McpInvalidParamsException("A non-empty UUID is required.");
        return id;
    }

    private static JObject TeamQueryViewResponse(TeamQueryView view, bool canManage, bool details = false)
    {
        // The current revision is always included, whatever the caller may do with the view.
        var result = new JObject
        {
            ["id"] = view.Id,
            ["current"] = TeamQueryViewRevisionResponse(view.Current),
            ["canManage"] = canManage
        };
        // Details add the plan of the current revision. History is filled only for managers;
        // others get an empty array, so the response shape stays the same.
        if (details)
        {
            result["plan"] = TeamQueryViewService.Plan(view.Current);
            result["history"] = canManage
                ? new JArray(view.History.Select(TeamQueryViewRevisionResponse))
                : new JArray();
        }

        return result;
    }

    /// <summary>
    /// Maps one revision to a flat object. It is used both for the current revision and for each
    /// history entry.
    /// </summary>
    private static JObject TeamQueryViewRevisionResponse(TeamQueryViewRevision revision) => new()
    {
        ["revision"] = revision.Revision,
        ["name"] = revision.Name,
        ["ownerId"] = revision.OwnerId,
        ["ownerName"] = revision.OwnerName,
        ["actorId"] = revision.ActorId,
        ["actorName"] = revision.ActorName,
        ["changedUtc"] = revision.ChangedUtc,
        ["operation"] = revision.Operation,
        ["restoredFrom"] = revision.RestoredFrom
    };
}
