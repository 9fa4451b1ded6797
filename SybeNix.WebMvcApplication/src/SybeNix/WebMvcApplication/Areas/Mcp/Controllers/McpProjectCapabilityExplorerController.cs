/*
 * Renders the MCP capability explorer for the current project. The page lists the user's API keys
 * and, through the explorer service, builds a report for an optional key chosen by the keyId query
 * value. The resolved project context is passed into the explorer context and is disposed when the
 * action ends. The feature switches are read once and reused, so the report and the page show the
 * same values.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Controllers;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/mcp/capabilities")]
public sealed class McpProjectCapabilityExplorerController : Controller
{
	private readonly McpCapabilityExplorerService _explorer;
	private readonly McpProjectResolver _projectResolver;
	private readonly McpProjectApiKeyStore _keyStore;
	private readonly McpFeatureSettingsService _featureSettings;
	private readonly AiProjectActionFeatureSettingsService _actionFeatureSettings;

	public McpProjectCapabilityExplorerController(
		McpCapabilityExplorerService explorer,
		McpProjectResolver projectResolver,
		McpProjectApiKeyStore keyStore,
		McpFeatureSettingsService featureSettings,
		AiProjectActionFeatureSettingsService actionFeatureSettings)
	{
		_explorer = explorer;
		_projectResolver = projectResolver;
		_keyStore = keyStore;
		_featureSettings = featureSettings;
		_actionFeatureSettings = actionFeatureSettings;
	}

	[HttpGet("")]
	public IActionResult Index([FromQuery] string? keyId = null)
	{
		using McpProjectAccessContext? context = _projectResolver.ResolveCurrentProject(HttpContext);

		// Unlike the key controller, this returns the JSON 400 inline rather than through a shared
		// helper.
		if (context is null)
			return BadRequest(new { success = false, reason = WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F });

		// The key list is fetched once and used for both the explorer input and the page's key
		// list.
		IReadOnlyList<McpApiKeyPublicInfo> keys = _keyStore.List(context.User);
		// The keyId may be null or match no listed key; the explorer service decides the selected
		// key and the catalog-only flag from it.
		McpCapabilityExplorerContext explorerContext = new(
			true,
			_featureSettings.IsGlobalEnabled(),
			_featureSettings.IsProjectEnabled(context.Project),
			_actionFeatureSettings.IsGlobalEnabled(),
			_actionFeatureSettings.IsProjectEnabled(context.Project),
			keys,
			keyId,
			context);
		(McpApiKeyPublicInfo? selectedKey, bool catalogOnly, McpCapabilityExplorerReport report) = _explorer.Build(explorerContext);
		// The flags are copied from the explorer context rather than read again from the settings
		// services.
		McpCapabilityExplorerViewModel viewModel = new()
		{
			PageTitle = McpCapabilityExplorerLocalization.Title,
			BackUrl = Url.Action("Index", "Home", new { area = "Project" }) ?? "/project",
			KeyManagementUrl = Url.Action(nameof(McpProjectApiKeysController.Manage), "McpProjectApiKeys", new { area = "Project" }) ?? "/project/mcp/api-keys/manage",
			ProjectName = context.Project.TitleIntelligent,
			IsProject = true,
			GlobalMcpEnabled = explorerContext.GlobalMcpEnabled,
			ProjectMcpEnabled = explorerContext.ProjectMcpEnabled,
			GlobalWritesEnabled = explorerContext.GlobalWritesEnabled,
			ProjectWritesEnabled = explorerContext.ProjectWritesEnabled,
			Keys = keys,
			SelectedKey = selectedKey,
			CatalogOnly = catalogOnly,
			Report = report
		};

		// The explicit path points into the Mcp area's view folder, while the controller is tagged
		// with the Project area.
		return View("~/Areas/Mcp/Views/CapabilityExplorer/Index.cshtml", viewModel);
	}
}
