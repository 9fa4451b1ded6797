/*
 * Produces an AI test selection for one test plan over MCP. The Execution access check runs first;
 * the materializer is then taken from the request scope and called with the plan id, optional
 * context GUIDs, requirement, budget and selected planned case ids. Only the selection's Result is
 * returned, and a missing result counts as unavailable. SelectionGuid enforces the optional GUID
 * format.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.TestSelection;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    private JObject TestSelectionRead(McpAccessContext context, JObject arguments)
    {
        McpProjectAccessContext access = context.ProjectAccess;
        var http = _httpAccessor.HttpContext ?? throw new InvalidOperationException(
            "Test selection requires a request service scope.");
        // The access decision is awaited synchronously with the request's abort token, and a
        // denial stops the call before anything is materialized.
        var decision = _access.EvaluateAsync(access.Project, access.User, AiAccessAction.Execution, true,
            http.RequestAborted).GetAwaiter().GetResult();
        if (!decision.IsAllowed) throw new AiActionException(AiActionErrorCode.CapabilityForbidden);
        try
        {
            var materializer = http.RequestServices.GetRequiredService<ProjectAiTestSelectionMaterializer>();
            // Budget defaults to 20. "requirementId" and "selectedPlannedCaseIds" stay null when
            // absent.
            ProjectAiTestSelectionContext result = materializer.CreateForPlanId(access.Project, access.User,
                arguments.Value<int>("testPlanId"),
                SelectionGuid(arguments, "releaseContextId"),
                SelectionGuid(arguments, "changeManifestId"),
                arguments.Value<int?>("requirementId"), arguments.Value<int?>("budget") ?? 20,
                http.RequestAborted, arguments["selectedPlannedCaseIds"]?.ToObject<int[]>());
            return JObject.FromObject(result.Result ??
                                      throw new AiActionException(AiActionErrorCode.CapabilityUnavailable));
        }
        catch (RuntimeWebMain.AI.TestSelection.ProjectAiTestSelectionException exception)
        {
            // Only "Forbidden" keeps its meaning; every other selection failure becomes
            // CapabilityUnavailable.
            throw new AiActionException(exception.Code == "Forbidden"
                ? AiActionErrorCode.CapabilityForbidden : AiActionErrorCode.CapabilityUnavailable, exception);
        }
    }

    private static Guid? SelectionGuid(JObject arguments, string property)
    {
        // Only an absent key yields null. An explicit JSON null is still a token, fails the parse
        // below, and throws.
        if (arguments[property] == null) return null;
        if (!Guid.TryParseExact(arguments.Value<string>(property), "D", out Guid value) || value == Guid.Empty)
            throw new AiActionException(AiActionErrorCode.CapabilityUnavailable);
        return value;
    }
}
