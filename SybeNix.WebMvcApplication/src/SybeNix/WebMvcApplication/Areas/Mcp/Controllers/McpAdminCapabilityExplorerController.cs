/*
 * Renders an admin-only page that reports MCP capabilities for the stored MCP API keys. The single
 * GET action lists the keys, builds a capability context from the global MCP and write switches
 * held by the two settings services, and passes it to the explorer service. The selected key,
 * catalog flag and report returned by the explorer, plus navigation URLs, are copied into a view
 * model for a fixed Razor view.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Controllers;

[Authorize(Policy = "admin")]
[Area("Admin")]
[Route("admin/mcp/capabilities")]
public sealed class McpAdminCapabilityExplorerController : Controller
{
    private readonly McpCapabilityExplorerService _Explorer;
    private readonly McpAdminApiKeyStore _KeyStore;
    private readonly McpFeatureSettingsService _FeatureSettings;
    private readonly AiProjectActionFeatureSettingsService _ActionFeatureSettings;

    public McpAdminCapabilityExplorerController(
        McpCapabilityExplorerService explorer,
        McpAdminApiKeyStore keyStore,
        McpFeatureSettingsService featureSettings,
        AiProjectActionFeatureSettingsService actionFeatureSettings)
    {
        _Explorer = explorer;
        _KeyStore = keyStore;
        _FeatureSettings = featureSettings;
        _ActionFeatureSettings = actionFeatureSettings;
    }

    [HttpGet("")]
    public IActionResult Index([FromQuery] string? keyId = null)
    {
        var keys = _KeyStore.List();
        // Project-level switches are fixed to true here and in the model below, so only the global
        // settings and the chosen key vary; keyId comes straight from the query string and may be
        // null, leaving the choice of key to Build.
        var context = new McpCapabilityExplorerContext(
            false,
            _FeatureSettings.IsGlobalEnabled(),
            true,
            _ActionFeatureSettings.IsGlobalEnabled(),
            true,
            keys,
            keyId,
            null);
        var selected = _Explorer.Build(context);
        var model = new Code.Models.McpCapabilityExplorerViewModel
        {
            PageTitle = McpCapabilityExplorerLocalization.Title,
            BackUrl = Url.Action("Index", "Admin", new { area = "Admin" }) ?? "/admin",
            KeyManagementUrl = Url.Action(nameof(McpAdminApiKeysController.Manage), nameof(McpAdminApiKeysController).Replace("Controller", string.Empty), new { area = "Admin" }) ?? "/admin/mcp/api-keys/manage",
            GlobalMcpEnabled = context.GlobalMcpEnabled,
            ProjectMcpEnabled = true,
            GlobalWritesEnabled = context.GlobalWritesEnabled,
            ProjectWritesEnabled = true,
            Keys = keys,
            SelectedKey = selected.SelectedKey,
            CatalogOnly = selected.IsCatalog,
            Report = selected.Report
        };
        // The view is named by full path because this controller is in the Admin area, while the
        // view lives under Areas/Mcp, outside the folder that area-based lookup would search.
        return View("~/Areas/Mcp/Views/CapabilityExplorer/Index.cshtml", model);
    }
}
