/*
 * Decides, for each tool in the catalog, whether the chosen API key could use it in the current
 * global or project context, and returns the chosen key, a catalog-mode flag and the report. Build
 * picks either catalog mode or a key, then sends every tool, sorted, through Evaluate. Evaluate
 * runs a fixed chain of early checks on the context and key. If none of them blocks the tool, it
 * builds an access profile and lets the catalog make the final decision. Blocked results,
 * including those from the catalog, carry a reason mapped into the explorer's own reason enum.
 */
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

/// <summary>
/// Builds the authorization-aware Capability Explorer report using the same access decision used by tools.
/// </summary>
public sealed class McpCapabilityExplorerService(McpToolCatalog catalog)
{
    public const string CatalogSelection = "catalog";

    public (McpApiKeyPublicInfo? SelectedKey, bool IsCatalog, McpCapabilityExplorerReport Report) Build(
        McpCapabilityExplorerContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        // The match ignores case, so "Catalog" also selects catalog mode. The key then stays null
        // and every item comes back as Catalog with NoKeySelected.
        var catalogSelected = string.Equals(context.SelectedKeyId, CatalogSelection, StringComparison.OrdinalIgnoreCase);
        // SelectKey falls back to another key when the id does not match, so an unknown or null id
        // still evaluates a key if any exists.
        var selectedKey = catalogSelected ? null : SelectKey(context.Keys, context.SelectedKeyId);
        // Items are sorted by domain and then by name, both ignoring case, so the report order
        // does not depend on the catalog's own order.
        var items = catalog.GetTools(null)
            .OrderBy(static tool => tool.Domain, StringComparer.OrdinalIgnoreCase)
            .ThenBy(static tool => tool.Name, StringComparer.OrdinalIgnoreCase)
            .Select(tool => Evaluate(tool, context, selectedKey))
            .ToArray();

        // IsCatalog is also true when no key could be chosen, for example with an empty key list,
        // because every item is then evaluated as Catalog.
        return (selectedKey, catalogSelected || selectedKey is null, new McpCapabilityExplorerReport { Items = items });
    }

    private McpCapabilityExplorerItem Evaluate(
        McpToolDefinition tool,
        McpCapabilityExplorerContext context,
        McpApiKeyPublicInfo? key)
    {
        // The checks run in order and the first one that fails decides the reason. For example,
        // with MCP disabled globally and an inactive key, the item reports GlobalMcpDisabled.
        if (key is null)
        {
            return Item(tool, McpCapabilityAvailabilityState.Catalog, McpCapabilityAvailabilityReason.NoKeySelected);
        }

        if (!context.GlobalMcpEnabled)
        {
            return Blocked(tool, McpCapabilityAvailabilityReason.GlobalMcpDisabled);
        }

        if (!key.IsActive)
        {
            return Blocked(tool, McpCapabilityAvailabilityReason.KeyInactive);
        }

        if (context.IsProject && !context.ProjectMcpEnabled)
        {
            return Blocked(tool, McpCapabilityAvailabilityReason.ProjectMcpDisabled);
        }

        // Only a non-project context reaches this check. A project-bound tool is stopped here when
        // the key lacks project access, before the catalog is consulted.
        if (!context.IsProject && tool.RequiresProject && !key.AllowProjectAccess)
        {
            return Blocked(tool, McpCapabilityAvailabilityReason.GlobalKeyProjectAccessDisabled);
        }

        // A non-project context is treated as administrator. Writes need the global switch, and in
        // a project context also the project switch. For example, with global writes on and
        // project writes off inside a project, AllowWrites is false.
        var profile = new McpToolAccessProfile(
            IsAdministrator: !context.IsProject,
            AllowProjectAccess: context.IsProject || (tool.RequiresProject && key.AllowProjectAccess),
            AllowWrites: context.GlobalWritesEnabled && (!context.IsProject || context.ProjectWritesEnabled),
            AllowedWriteCapabilities: key.AllowedWriteCapabilities.ToHashSet(StringComparer.OrdinalIgnoreCase))
        {
            ProjectAccess = context.ProjectAccess
        };

        var decision = catalog.EvaluateAccess(tool, profile);
        if (!decision.IsAvailable)
        {
            return new McpCapabilityExplorerItem
            {
                Tool = tool,
                State = McpCapabilityAvailabilityState.Blocked,
                Reason = Map(decision.BlockReason),
                RequiredCapabilityIds = decision.RequiredCapabilityIds
            };
        }

        // A project-bound tool in a non-project context can only get here when the key allows
        // project access. It is shown as ProjectScopeRequired rather than Available.
        return new McpCapabilityExplorerItem
        {
            Tool = tool,
            State = !context.IsProject && tool.RequiresProject
                ? McpCapabilityAvailabilityState.ProjectScopeRequired
                : McpCapabilityAvailabilityState.Available,
            Reason = !context.IsProject && tool.RequiresProject
                ? McpCapabilityAvailabilityReason.ProjectContextRequired
                : McpCapabilityAvailabilityReason.None,
            RequiredCapabilityIds = decision.RequiredCapabilityIds
        };
    }

    /// <summary>
    /// Tries an exact id match ignoring case, then the first active key, then the first key at all.
    /// It returns null only for an empty list.
    /// </summary>
    private static McpApiKeyPublicInfo? SelectKey(
        IReadOnlyList<McpApiKeyPublicInfo> keys,
        string? selectedKeyId)
        => keys.FirstOrDefault(key => key.Id.Equals(selectedKeyId, StringComparison.OrdinalIgnoreCase)) ??
           keys.FirstOrDefault(static key => key.IsActive) ??
           keys.FirstOrDefault();

    /// <summary>
    /// Any block reason not listed here maps to None.
    /// </summary>
    private static McpCapabilityAvailabilityReason Map(McpToolAccessBlockReason reason) => reason switch
    {
        McpToolAccessBlockReason.ProjectContextRequired => McpCapabilityAvailabilityReason.ProjectContextRequired,
        McpToolAccessBlockReason.AdministratorContextRequired => McpCapabilityAvailabilityReason.AdministratorContextRequired,
        McpToolAccessBlockReason.WritesDisabled => McpCapabilityAvailabilityReason.WritesDisabled,
        McpToolAccessBlockReason.WriteCapabilityMissing => McpCapabilityAvailabilityReason.WriteCapabilityMissing,
        McpToolAccessBlockReason.PersonalProjectKeyRequired => McpCapabilityAvailabilityReason.PersonalProjectKeyRequired,
        McpToolAccessBlockReason.ProjectPermissionRequired => McpCapabilityAvailabilityReason.ProjectPermissionRequired,
        McpToolAccessBlockReason.ProjectFeatureDisabled => McpCapabilityAvailabilityReason.ProjectFeatureDisabled,
        _ => McpCapabilityAvailabilityReason.None
    };

    private static McpCapabilityExplorerItem Blocked(
        McpToolDefinition tool,
        McpCapabilityAvailabilityReason reason)
        => Item(tool, McpCapabilityAvailabilityState.Blocked, reason);

    /// <summary>
    /// Capability ids that differ only in case are merged, so "X" and "x" yield one entry.
    /// </summary>
    private static McpCapabilityExplorerItem Item(
        McpToolDefinition tool,
        McpCapabilityAvailabilityState state,
        McpCapabilityAvailabilityReason reason)
        => new()
        {
            Tool = tool,
            State = state,
            Reason = reason,
            RequiredCapabilityIds = McpToolCatalog.GetCapabilityIds(tool).Distinct(StringComparer.OrdinalIgnoreCase).ToArray()
        };
}
