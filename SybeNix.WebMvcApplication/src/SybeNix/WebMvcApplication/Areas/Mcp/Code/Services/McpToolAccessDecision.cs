/*
 * Records whether an MCP tool may be used, with factories for allowed and blocked outcomes.
 */
using SybeNix.WebMvcApplication.Areas.Mcp.Code;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed record McpToolAccessDecision(
    bool IsAvailable,
    McpToolAccessBlockReason BlockReason,
    IReadOnlyList<string> RequiredCapabilityIds
)
{
    public static McpToolAccessDecision Available(IReadOnlyList<string> capabilityIds) =>
        new(true, McpToolAccessBlockReason.None, capabilityIds);

    /// <summary>
    /// Null ids become an empty array, so a blocked decision never carries a null list.
    /// </summary>
    public static McpToolAccessDecision Blocked(McpToolAccessBlockReason reason, IReadOnlyList<string>? capabilityIds = null) =>
        new(false, reason, capabilityIds ?? Array.Empty<string>());
}
