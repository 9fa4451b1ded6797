/*
 * Serves the MCP tools that search, describe and dispatch to AI capabilities for the caller's
 * access context, plus a reader for change-impact data. GetVisibleCapabilityDefinitions narrows
 * the shared capability catalog by project scope, project feature settings, administrator rights
 * and write grants. The results are joined to the tools the tool catalog exposes for the same
 * context, matched through each tool's capability ids. Search ranks these pairs, get returns one
 * capability with its entry points, and catalog call picks a single entry point and forwards
 * nested arguments through Call. The three capability tools wrap their responses with the same
 * discovery help, while ChangeImpactRead maps change-impact failures to AI action error codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// Defaults are includePlanned false and limit 10, and Take yields nothing for a limit of zero
    /// or below. Only definitions scoring above zero are kept, highest first, with ties broken by
    /// ordinal id; two matches scoring 5 with ids "b" and "a" come out as "a", then "b".
    /// </summary>
    private JObject CapabilitySearch(McpAccessContext context, JObject arguments)
    {
        var query = McpToolCatalog.NormalizeSearchText(arguments["query"]?.Value<string>());
        var includePlanned = arguments["includePlanned"]?.Value<bool?>() ?? false;
        var limit = arguments["limit"]?.Value<int?>() ?? 10;
        // The context's tools are read once here and reused for every definition instead of being
        // fetched again per capability.
        var visibleTools = _toolCatalog.GetTools(context).ToArray();
        var matches = GetVisibleCapabilityDefinitions(context, includePlanned)
            .Select(definition => new
            {
                Definition = definition,
                Tools = CapabilityTools(visibleTools, definition.Id)
            })
            .Select(item => new
            {
                item.Definition,
                item.Tools,
                Score = McpCapabilitySearchIndex.Score(item.Definition, item.Tools, query)
            })
            .Where(item => item.Score > 0)
            .OrderByDescending(item => item.Score)
            .ThenBy(item => item.Definition.Id, StringComparer.Ordinal)
            .Take(limit)
            .ToArray();

        // The echoed query is the raw argument, not the normalized text used for scoring.
        var result = new JObject
        {
            ["query"] = arguments["query"]?.Value<string>(),
            ["matches"] = new JArray(matches.Select(item => ToCapabilitySummary(item.Definition, item.Tools.Select(tool => tool.Name).ToArray())))
        };
        return WithAgentHelp(
            result,
            CapabilityDiscoveryHelp("Call garravio_capability_get for the best matching capability."));
    }

    private JObject CapabilityGet(McpAccessContext context, JObject arguments)
    {
        var capabilityId = arguments["capabilityId"]?.Value<string>();
        var includePlanned = arguments["includePlanned"]?.Value<bool?>() ?? false;
        // The id is matched case-insensitively among visible definitions only, so an absent id, a
        // hidden capability or a planned one without includePlanned all give the same
        // invalid-params error.
        var definition = GetVisibleCapabilityDefinitions(context, includePlanned)
            .FirstOrDefault(item => item.Id.Equals(capabilityId, StringComparison.OrdinalIgnoreCase))
            ?? throw new McpInvalidParamsException("Capability is unknown or unavailable in the current scope.");

        // A visible capability may still have no tools; it is returned anyway, with help text
        // saying it cannot be called here.
        var tools = CapabilityTools(context, definition.Id);
        var result = ToCapabilitySummary(definition, tools.Select(tool => tool.Name).ToArray());
        result["entryPoints"] = new JArray(tools.Select(tool => tool.ToCatalogItem()));
        result["currentScope"] = CurrentScope(context);
        result["contractVersion"] = 1;
        return WithAgentHelp(
            result,
            CapabilityDiscoveryHelp(tools.Length == 0
                ? "This capability is not callable through MCP in the current scope."
                : "Call one returned entry point directly or through garravio_catalog_call."));
    }

    private JObject CatalogCall(McpAccessContext context, JObject arguments)
    {
        var capabilityId = arguments["capabilityId"]?.Value<string>();
        var requestedToolName = arguments["toolName"]?.Value<string>();
        // garravio_catalog_call is excluded from the candidates so a capability that lists it cannot
        // make the dispatcher delegate to itself.
        var tools = CapabilityTools(context, capabilityId)
            .Where(tool => !tool.Name.Equals("garravio_catalog_call", StringComparison.OrdinalIgnoreCase))
            .ToArray();
        // A blank toolName is ignored rather than treated as a filter, so it only helps when the
        // capability has one entry point.
        if (!string.IsNullOrWhiteSpace(requestedToolName))
            tools = tools.Where(tool => tool.Name.Equals(requestedToolName, StringComparison.OrdinalIgnoreCase)).ToArray();
        // Zero candidates covers a blank or unknown capability id, a toolName not belonging to it,
        // and a capability whose only entry point is this dispatcher.
        if (tools.Length == 0)
            throw new McpInvalidParamsException("Capability entry point is unknown or unavailable in the current scope.");
        if (tools.Length > 1)
            throw new McpInvalidParamsException("toolName is required because this capability has multiple entry points.");

        var tool = tools[0];
        // A missing or non-object arguments value becomes an empty object before delegation.
        var nestedArguments = arguments["arguments"] as JObject ?? new JObject();
        var result = Call(context, tool.Name, nestedArguments);
        return WithAgentHelp(
            new JObject
            {
                ["capabilityId"] = capabilityId,
                ["delegatedTool"] = tool.Name,
                ["result"] = result
            },
            CapabilityDiscoveryHelp("Continue with the native tool's returned agentHelp."));
    }

    /// <summary>
    /// With includePlanned the whole catalog is used instead of only what is available on the MCP
    /// surface. Project feature settings are checked only when the context carries a project.
    /// Write-mode capabilities need a per-capability write grant.
    /// </summary>
    private static AiCapabilityDefinition[] GetVisibleCapabilityDefinitions(McpAccessContext context, bool includePlanned) =>
        (includePlanned
            ? AiCapabilityCatalog.GetAll()
            : AiCapabilityCatalog.GetAvailable(AiCapabilitySurface.Mcp))
        .Where(definition => !definition.RequiresProject || context.IsProject)
        .Where(definition =>
            context.ProjectAccess?.Project is not { } project
            || ProjectFeatureAttribute.AllowsCapability(project.Settings, definition.Id))
        .Where(definition => !definition.RequiresAdministrator || context.IsAdmin)
        .Where(definition => definition.AccessMode != AiCapabilityAccessMode.Write || context.CanWriteCapability(definition.Id))
        .ToArray();

    /// <summary>
    /// A blank id returns an empty array without touching the tool catalog.
    /// </summary>
    private McpToolDefinition[] CapabilityTools(McpAccessContext context, string? capabilityId) =>
        string.IsNullOrWhiteSpace(capabilityId)
            ? []
            : CapabilityTools(_toolCatalog.GetTools(context), capabilityId);

    /// <summary>
    /// Matching is case-insensitive, so a tool tagged "Foo" is found for capability id "foo".
    /// </summary>
    private static McpToolDefinition[] CapabilityTools(IReadOnlyList<McpToolDefinition> tools, string capabilityId) =>
        tools
            .Where(tool => GetToolCapabilityIds(tool).Contains(capabilityId, StringComparer.OrdinalIgnoreCase))
            .ToArray();

    private string[] CapabilityToolNames(McpAccessContext context, string capabilityId) =>
        CapabilityTools(context, capabilityId)
            .Select(tool => tool.Name)
            .ToArray();

    /// <summary>
    /// Only a context that is both admin and project reports "admin+project". Any other non-project
    /// context reports "admin" whatever its IsAdmin value, and the rest report "project".
    /// </summary>
    private static string CurrentScope(McpAccessContext context) =>
        context is { IsAdmin: true, IsProject: true }
            ? "admin+project"
            : !context.IsProject ? "admin" : "project";

    private static McpAgentHelp CapabilityDiscoveryHelp(string nextStep) =>
        new()
        {
            Description = "Permission-filtered capability discovery over the shared AI contract.",
            RecommendedNextSteps = [nextStep],
            RelatedFunctions =
            [
                "garravio_capabilities_list",
                "garravio_capability_search",
                "garravio_capability_get",
                "garravio_catalog_call"
            ],
            BestPractices =
            [
                "Use only returned entry points; schemas and write grants are scoped to the current key."
            ]
        };

    private JObject ChangeImpactRead(McpAccessContext context, JObject arguments, bool analyze)
    {
        var projectAccess = context.ProjectAccess;
        // Without an HTTP context the read runs with CancellationToken.None and is not cancelled
        // by client disconnects.
        var requestAborted = _httpContextAccessor?.HttpContext?.RequestAborted ?? CancellationToken.None;
        try
        {
            var sourceType = arguments.Value<string>("sourceType");
            // Whether a baselineId key is present, even with an invalid value, is passed to the
            // feature check. That check runs before any parsing, so disabled features fail as
            // Forbidden ahead of validation.
            if (!ProjectFeatureAttribute.AllowsChangeImpact(
                projectAccess.Project.Settings,
                sourceType,
                arguments["baselineId"] is not null))
            {
                throw new AiActionException(AiActionErrorCode.Forbidden);
            }

            var query = arguments.Value<string>("query");
            var skip = arguments.Value<int?>("skip") ?? 0;
            // Paging defaults to skip 0 and take 50 for both the options listing and the analysis.
            var take = arguments.Value<int?>("take") ?? 50;
            // With analyze false, only source options are listed, and sourceId, baselineId and
            // context are ignored.
            if (!analyze)
            {
                return JObject.FromObject(SybeNix.Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactService.GetSourceOptions(
                    projectAccess.Project, projectAccess.User,
                    new SybeNix.Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactSourceOptionsRequest(sourceType, query, skip, take),
                    requestAborted));
            }

            Guid? baselineId = null;
            if (arguments["baselineId"] is not null)
            {
                // The baseline must use the hyphenated "D" format and must not be the all-zero
                // GUID; both failures surface as Validation.
                if (!Guid.TryParseExact(arguments.Value<string>("baselineId"), "D", out var parsedBaselineId)
                    || parsedBaselineId == Guid.Empty)
                {
                    throw new AiActionException(AiActionErrorCode.Validation);
                }

                baselineId = parsedBaselineId;
            }

            return JObject.FromObject(SybeNix.Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactService.Analyze(
                projectAccess.Project, projectAccess.User,
                new SybeNix.Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactRequest(
                    sourceType,
                    arguments.Value<string>("sourceId"),
                    baselineId,
                    query,
                    arguments.Value<string>("context"),
                    skip,
                    take),
                requestAborted));
        }
        catch (SybeNix.Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactException ex)
        {
            // Only "Forbidden" and "NotFound" keep their meaning; every other change-impact code
            // becomes Validation, and the original exception is kept as the inner exception.
            throw new AiActionException(
                ex.Code switch
                {
                    "Forbidden" => AiActionErrorCode.Forbidden,
                    "NotFound" => AiActionErrorCode.NotFound,
                    _ => AiActionErrorCode.Validation
                },
                ex);
        }
    }
}
