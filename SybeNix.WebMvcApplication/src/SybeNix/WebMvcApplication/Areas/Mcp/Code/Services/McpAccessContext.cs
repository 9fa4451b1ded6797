/*
 * Holds what an MCP caller may do: admin flags, a switch for project writes, and an optional
 * project access context. A write capability is allowed only when that switch is on and the
 * project context grants it. Disposing releases the project context.
 */
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed class McpAccessContext : IDisposable
{
	public bool IsAdmin { get; init; }
	public bool IsLegacyAdminKey { get; init; }
	public bool AreProjectWritesEnabled { get; init; }
	public McpProjectAccessContext? ProjectAccess { get; init; }
	public bool IsProject => ProjectAccess is not null;
	public bool CanUseWrites => AreProjectWritesEnabled && ProjectAccess?.AllowedWriteCapabilities.Count > 0;

	public bool CanWriteCapability(string capabilityId)
	{
		// Without a project context, or with the switch off, every write check returns false.
		if (!AreProjectWritesEnabled)
			return false;

		return ProjectAccess?.AllowsWriteCapability(capabilityId) ?? false;
	}

	public void Dispose()
	{
		ProjectAccess?.Dispose();
	}
}
