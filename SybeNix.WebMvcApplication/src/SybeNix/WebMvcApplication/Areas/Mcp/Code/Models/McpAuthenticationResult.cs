
/*
 * Availability states and reasons for MCP capabilities. Besides the tool-access reasons, the
 * reason enum covers key selection, inactive keys, the global and project MCP switches and a
 * required target project.
 */
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

public enum McpCapabilityAvailabilityState
{
	Catalog,
	Available,
	Conditional,
	Blocked,
	ProjectScopeRequired
}

public enum McpCapabilityAvailabilityReason
{
	None,
	NoKeySelected,
	GlobalMcpDisabled,
	ProjectMcpDisabled,
	KeyInactive,
	GlobalKeyProjectAccessDisabled,
	TargetProjectRequired,
	ProjectContextRequired,
	AdministratorContextRequired,
	WritesDisabled,
	WriteCapabilityMissing,
	PersonalProjectKeyRequired,
	ProjectPermissionRequired,
	ProjectFeatureDisabled
}
