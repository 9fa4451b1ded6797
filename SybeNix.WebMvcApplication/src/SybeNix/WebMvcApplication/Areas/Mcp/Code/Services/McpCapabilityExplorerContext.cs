/*
 * Carries what the capability explorer needs: whether it shows a project, which MCP and write
 * switches are on, the keys, and the selected key.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed record McpCapabilityExplorerContext(
    bool IsProject,
    bool GlobalMcpEnabled,
    bool ProjectMcpEnabled,
    bool GlobalWritesEnabled,
    bool ProjectWritesEnabled,
    IReadOnlyList<McpApiKeyPublicInfo> Keys,
    string? SelectedKeyId,
    McpProjectAccessContext? ProjectAccess = null);
