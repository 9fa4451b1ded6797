/*
 * Builds an OpenAPI 3.1 description of the HTTP operation API from a list of tool definitions, and
 * a per-tool contract object. Create starts with four fixed endpoints, then adds one POST path per
 * tool, whose body schema comes from InputSchema and whose responses come from Responses. Every
 * operation gets the project header from ProjectHeader, required only where the tool demands a
 * project. Nothing here keeps state between calls; each call builds fresh JSON objects.
 */
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

namespace SybeNix.WebMvcApplication.Code.Api;

public static class OperationsOpenApi
{
    public static JObject Create(IReadOnlyList<McpToolDefinition> tools)
    {
        var paths = new JObject
        {
            ["/api/v1/operations"] = new JObject { ["get"] = Read("listOperations") },
            ["/api/v1/openapi.json"] = new JObject { ["get"] = Read("getOpenApi") },
            ["/api/v1/operations/{operationId}"] = new JObject
            {
                ["get"] = Read("describeOperation", new JObject
                {
                    ["name"] = "operationId", ["in"] = "path", ["required"] = true,
                    ["schema"] = new JObject { ["type"] = "string" }
                })
            },
            ["/api/v1/resources/read"] = new JObject { ["post"] = new JObject
            {
                ["operationId"] = "readResource",
                ["description"] = "Read an actor-bound export resource. Some export tickets are single-use.",
                ["parameters"] = new JArray(ProjectHeader(false)),
                ["requestBody"] = Body(new JObject { ["type"] = "object", ["additionalProperties"] = false,
                    ["required"] = new JArray("uri"), ["properties"] = new JObject { ["uri"] = new JObject { ["type"] = "string" } } }),
                ["responses"] = Responses()
            }}
        };
        // Each tool gets its own path keyed by its name, so a later tool with the same name
        // replaces the earlier entry.
        foreach (var tool in tools)
        {
            var input = InputSchema(tool);
            // The 200 schema comes from OperationsOutputSchema.For; Responses falls back to a
            // plain object schema when that is null.
            var responses = Responses(OperationsOutputSchema.For(tool.Name));
            if (tool.Domain == "project.vendor-migration")
            {
                // The 409 entry is cloned before editing so that changing the description and
                // headers for the new 503 entry leaves the 409 entry as it was.
                var busy = (JObject)responses["409"].DeepClone();
                busy["description"] = "Database busy. Retry the same operation after the indicated delay.";
                busy["headers"] = new JObject { ["Retry-After"] = new JObject { ["schema"] = new JObject { ["type"] = "integer" } } };
                responses["503"] = busy;
            }
            paths["/api/v1/operations/" + tool.Name] = new JObject
            {
                ["post"] = new JObject
                {
                    ["operationId"] = tool.Name,
                    ["summary"] = tool.Title,
                    ["description"] = tool.Description,
                    ["tags"] = new JArray(tool.Domain),
                    ["x-garravio-read-only"] = tool.ReadOnly,
                    ["x-garravio-requires-write-access"] = tool.RequiresWriteAccess,
                    ["x-garravio-capability-ids"] = new JArray(McpToolCatalog.GetCapabilityIds(tool).Distinct(StringComparer.OrdinalIgnoreCase)),
                    ["parameters"] = new JArray(ProjectHeader(tool.RequiresProject)),
                    ["requestBody"] = Body(input),
                    ["responses"] = responses
                }
            };
        }
        return new JObject
        {
            ["openapi"] = "3.1.0",
            ["info"] = new JObject { ["title"] = "SybeNix Management operation API", ["version"] = "1.0.0",
                ["description"] = "Authenticated HTTP/JSON operations sharing MCP contracts, permissions and feature gates. This document is filtered to the calling key and project. Results are operation-specific JSON objects; Library health, result stability, release comparisons, snapshots and project attachments include typed output schemas; other outputs retain extensible JSON contracts. No JSON-RPC envelope is required." },
            ["servers"] = new JArray(new JObject { ["url"] = "/" }),
            ["security"] = new JArray(new JObject { ["bearerAuth"] = new JArray() }),
            ["components"] = new JObject { ["securitySchemes"] = new JObject { ["bearerAuth"] = new JObject { ["type"] = "http", ["scheme"] = "bearer" } } },
            ["paths"] = paths
        };
    }

    public static JObject Contract(McpToolDefinition tool)
    {
        // The catalog item is deep-cloned so the two keys added below land on a copy, not on the
        // object ToCatalogItem returned.
        var item = (JObject)tool.ToCatalogItem().DeepClone();
        item["inputSchema"] = InputSchema(tool);
        item["outputSchema"] = OperationsOutputSchema.For(tool.Name);
        return item;
    }

    private static JObject InputSchema(McpToolDefinition tool)
    {
        // Project selection is a header. Never advertise a second, conflicting
        // identity source in the body contract.
        var schema = (JObject)tool.InputSchema.DeepClone();
        // Each of the four project keys is removed from both properties and required; a schema
        // without a properties object is skipped by the null-conditional call.
        foreach (var key in new[] { "projectUniqueId", "projectPath", "projectFolderPath", "projectFilePath" })
        {
            (schema["properties"] as JObject)?.Remove(key);
            if (schema["required"] is JArray required)
                foreach (var item in required.Where(t => t.Value<string>() == key).ToArray()) item.Remove();
        }
        // For the prepare tool with the matrix-apply capability, an if/then rule narrows the
        // arguments schema only when capabilityId equals that constant. The assignment replaces
        // any allOf already present in the cloned schema.
        if (tool.Name == "garravio_project_action_prepare" && tool.CapabilityIds.Contains("project.test-data-matrix.apply"))
        {
            schema["allOf"] = new JArray(new JObject
            {
                ["if"] = new JObject { ["properties"] = new JObject { ["capabilityId"] = new JObject { ["const"] = "project.test-data-matrix.apply" } }, ["required"] = new JArray("capabilityId") },
                ["then"] = new JObject { ["properties"] = new JObject { ["arguments"] = TestDataMatrixApiContract.ApplyArguments() } }
            });
        }
        return schema;
    }

    /// <summary>
    /// With no extra parameter, only the optional project header is listed; describeOperation
    /// passes its path parameter, giving two entries.
    /// </summary>
    private static JObject Read(string id, JObject parameter = null!) => new JObject
    {
        ["operationId"] = id,
        ["parameters"] = parameter is null ? new JArray(ProjectHeader(false)) : new JArray(ProjectHeader(false), parameter),
        ["responses"] = Responses()
    };
    /// <summary>
    /// The required flag is false for the fixed endpoints and follows tool.RequiresProject for tool
    /// operations.
    /// </summary>
    private static JObject ProjectHeader(bool required) => new JObject
    {
        ["name"] = "X-GARRAVIO-Project-UniqueId", ["in"] = "header", ["required"] = required,
        ["description"] = "Project identity. Required for project API keys; determines project-scoped authorization.",
        ["schema"] = new JObject { ["type"] = "string" }
    };
    /// <summary>
    /// Wraps a schema as a mandatory application/json request body.
    /// </summary>
    private static JObject Body(JObject schema) => new JObject
    {
        ["required"] = true,
        ["content"] = new JObject { ["application/json"] = new JObject { ["schema"] = schema } }
    };
    /// <summary>
    /// Builds a fresh response map on each call, so callers may edit the result without affecting
    /// other operations.
    /// </summary>
    private static JObject Responses(JObject output = null!)
    {
        var r = new JObject { ["200"] = new JObject
        { ["description"] = "Operation result", ["content"] = new JObject { ["application/json"] = new JObject
        { ["schema"] = output ?? new JObject { ["type"] = "object" } } } } };
        // Each of the eight error codes gets its own new problem+json object with type, status,
        // code and traceId fields, so the map holds nine entries before any 503 is added.
        foreach (var code in new[] { "400", "401", "403", "404", "409", "413", "415", "500" })
            r[code] = new JObject { ["description"] = "Request rejected; inspect code and traceId. Do not blindly retry writes.",
                ["content"] = new JObject { ["application/problem+json"] = new JObject { ["schema"] = new JObject
                {
                    ["type"] = "object",
                    ["properties"] = new JObject
                    {
                        ["type"] = new JObject { ["type"] = "string" },
                        ["status"] = new JObject { ["type"] = "integer" },
                        ["code"] = new JObject { ["type"] = "string" },
                        ["traceId"] = new JObject { ["type"] = "string" }
                    }
                } } } };
        return r;
    }
}
