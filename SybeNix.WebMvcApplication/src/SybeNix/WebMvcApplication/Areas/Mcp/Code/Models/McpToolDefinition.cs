/*
 * Describes one MCP tool, covering its name, texts, domain, capability ids, access requirements,
 * input schema and agent guidance. It renders two JSON shapes: a compact protocol entry for
 * listing tools to a client, and a fuller catalog entry holding every descriptive field. Both
 * methods build a new JObject on each call from the current property values.
 */
using System;
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Models {
    public sealed class McpToolDefinition {
        public string Name { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string Domain { get; set; } = string.Empty;

        public string[] CapabilityIds { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Read-only by default, so a new definition reports readOnlyHint true until ReadOnly is
        /// set to false.
        /// </summary>
        public bool ReadOnly { get; set; } = true;

        public string CapabilityId { get; set; }

        public bool RequiresProject { get; set; }

        public bool RequiresAdmin { get; set; }

        public bool RequiresWriteAccess { get; set; }

        public JObject InputSchema { get; set; } = new JObject();

        public string[] Keywords { get; set; } = Array.Empty<string>();

        public string[] RelatedFunctions { get; set; } = Array.Empty<string>();

        public McpAgentHelp AgentHelp { get; set; } = new McpAgentHelp();

        /// <summary>
        /// Only name, title, description, inputSchema and a readOnlyHint annotation go out; domain,
        /// capability and requirement flags stay out of this shape.
        /// </summary>
        public JObject ToProtocolTool() {
            return new JObject {
                ["name"] = Name,
                ["title"] = Title,
                ["description"] = Description,
                ["inputSchema"] = InputSchema,
                ["annotations"] = new JObject {
                    ["readOnlyHint"] = ReadOnly,
                },
            };
        }

        /// <summary>
        /// String arrays are wrapped in JArray, and AgentHelp is serialized through
        /// JObject.FromObject, so its property names follow that serializer's default naming.
        /// </summary>
        public JObject ToCatalogItem() {
            return new JObject {
                ["name"] = Name,
                ["title"] = Title,
                ["description"] = Description,
                ["domain"] = Domain,
                ["capabilityId"] = CapabilityId,
                ["capabilityIds"] = new JArray(CapabilityIds),
                ["requiresProject"] = RequiresProject,
                ["requiresAdmin"] = RequiresAdmin,
                ["requiresWriteAccess"] = RequiresWriteAccess,
                ["readOnly"] = ReadOnly,
                ["inputSchema"] = InputSchema,
                ["keywords"] = new JArray(Keywords),
                ["relatedFunctions"] = new JArray(RelatedFunctions),
                ["agentHelp"] = JObject.FromObject(AgentHelp),
            };
        }
    }
}
