using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog
{
	/// <summary>
	/// The tool's capability ids, with its single capability id first when it has one.
	/// </summary>
	public static IReadOnlyList<string> GetCapabilityIds(McpToolDefinition tool)
	{
		ArgumentNullException.ThrowIfNull(tool);
		return string.IsNullOrWhiteSpace(tool.CapabilityId)
			? tool.CapabilityIds
			: [tool.CapabilityId, .. tool.CapabilityIds];
	}

	/// <summary>
	/// Administrator tools need the administrator context, project tools a project; a writing tool
	/// needs writes switched on and at least one of its capabilities granted to the key.
	/// </summary>
	public McpToolAccessDecision EvaluateAccess(McpToolDefinition tool, McpToolAccessProfile profile)
	{
		ArgumentNullException.ThrowIfNull(tool);
		ArgumentNullException.ThrowIfNull(profile);
		IReadOnlyList<string> capabilityIds = GetCapabilityIds(tool);
		if (tool.RequiresAdmin && !profile.IsAdmin)
			return McpToolAccessDecision.Blocked(McpToolAccessBlockReason.AdministratorContextRequired, capabilityIds);
		if (tool.RequiresProject && !profile.IsProject)
			return McpToolAccessDecision.Blocked(McpToolAccessBlockReason.ProjectContextRequired, capabilityIds);
		if (tool.RequiresWriteAccess)
		{
			if (!profile.AreProjectWritesEnabled)
				return McpToolAccessDecision.Blocked(McpToolAccessBlockReason.WritesDisabled, capabilityIds);
			if (!capabilityIds.Any(profile.CanWriteCapability))
				return McpToolAccessDecision.Blocked(McpToolAccessBlockReason.WriteCapabilityMissing, capabilityIds);
		}
		return McpToolAccessDecision.Available(capabilityIds);
	}

	public bool IsAvailable(McpToolDefinition tool, McpAccessContext context) =>
		EvaluateAccess(tool, McpToolAccessProfile.FromContext(context)).IsAvailable;

	/// <summary>
	/// A writing tool lists, for this caller, only the capabilities the key may write.
	/// </summary>
	private static McpToolDefinition ForContext(McpToolDefinition tool, McpAccessContext context)
	{
		if (!tool.RequiresWriteAccess || tool.CapabilityIds.Length == 0)
			return tool;
		return new McpToolDefinition
		{
			Name = tool.Name,
			Title = tool.Title,
			Description = tool.Description,
			Domain = tool.Domain,
			CapabilityIds = [.. tool.CapabilityIds.Where(context.CanWriteCapability)],
			ReadOnly = tool.ReadOnly,
			CapabilityId = tool.CapabilityId,
			RequiresProject = tool.RequiresProject,
			RequiresAdmin = tool.RequiresAdmin,
			RequiresWriteAccess = tool.RequiresWriteAccess,
			InputSchema = tool.InputSchema,
			Keywords = tool.Keywords,
			RelatedFunctions = tool.RelatedFunctions,
			AgentHelp = tool.AgentHelp
		};
	}
}
