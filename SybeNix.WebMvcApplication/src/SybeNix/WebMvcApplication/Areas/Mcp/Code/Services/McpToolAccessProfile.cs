/*
 * Holds a caller's MCP tool permissions, built from an access context, and answers whether writes
 * are allowed overall or for one capability id. Both answers need project writes to be enabled.
 */
using SybeNix.WebMvcApplication.Areas.Mcp.Code;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed record McpToolAccessProfile(
    bool IsAdmin,
    bool IsProject,
    bool AreProjectWritesEnabled,
    IReadOnlySet<string> AllowedWriteCapabilities
)
{
    public McpProjectAccessContext? ProjectAccess { get; init; }

    /// <summary>
    /// A profile by its callers' names: an administrator's (global) profile, whether it may reach project tools, and
    /// whether it may write.
    /// </summary>
    public McpToolAccessProfile(bool IsAdministrator, bool AllowProjectAccess, bool AllowWrites, HashSet<string> AllowedWriteCapabilities)
        : this(IsAdministrator, AllowProjectAccess, AllowWrites, (IReadOnlySet<string>)AllowedWriteCapabilities)
    {
    }

    public static McpToolAccessProfile FromContext(McpAccessContext context)
    {
        ArgumentNullException.ThrowIfNull(context);
        // Without project access, the write set is a new empty case-insensitive set, so
        // CanUseWrites is false.
        return new McpToolAccessProfile(
            context.IsAdmin,
            context.IsProject,
            context.AreProjectWritesEnabled,
            context.ProjectAccess?.AllowedWriteCapabilities ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase))
        {
            ProjectAccess = context.ProjectAccess,
        };
    }

    /// <summary>
    /// For example, writes enabled with an empty capability set gives false, so the switch alone is
    /// not enough.
    /// </summary>
    public bool CanUseWrites => AreProjectWritesEnabled && AllowedWriteCapabilities.Count > 0;

    public bool CanWriteCapability(string capabilityId) =>
        AreProjectWritesEnabled && AllowedWriteCapabilities.Contains(capabilityId);
}
