/*
 * Serves the project-area page and JSON endpoints for managing MCP API keys and the project's MCP
 * and AI-action switches. Each action first resolves the current project from the request and
 * disposes that context when the action returns. If the project cannot be resolved, the action
 * returns a 400 with a localized reason. Keys are listed, created, revoked and deleted through the
 * key store for the resolved user. Creating a key also returns a client configuration that points
 * at this server's MCP endpoint.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Controllers;

[ApiController]
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/mcp/api-keys")]
public sealed class McpProjectApiKeysController : Controller
{
	/// <summary>
	/// Server name used both on the management page and in the generated client configuration, so
	/// the two stay consistent.
	/// </summary>
	private const string ProjectServerName = "sybenix_management_project";

	private readonly McpProjectResolver _projectResolver;
	private readonly McpProjectApiKeyStore _keyStore;
	private readonly McpFeatureSettingsService _featureSettings;
	private readonly AiProjectActionFeatureSettingsService _actionFeatureSettings;
	private readonly ILogger<McpProjectApiKeysController> _logger;

	public McpProjectApiKeysController(
		McpProjectResolver projectResolver,
		McpProjectApiKeyStore keyStore,
		McpFeatureSettingsService featureSettings,
		AiProjectActionFeatureSettingsService actionFeatureSettings,
		ILogger<McpProjectApiKeysController> logger)
	{
		_projectResolver = projectResolver;
		_keyStore = keyStore;
		_featureSettings = featureSettings;
		_actionFeatureSettings = actionFeatureSettings;
		_logger = logger;
	}

	[HttpGet("manage")]
	public IActionResult Manage()
	{
		using McpProjectAccessContext? context = _projectResolver.ResolveCurrentProject(HttpContext);

		if (context is null)
			return ProjectAccessNotFound();

		// Each Url.Action result falls back to a hard-coded path when route generation returns
		// null. The revoke and delete templates carry the literal __keyId__ so client code can
		// substitute a real key id.
		McpApiKeysManagementViewModel viewModel = new()
		{
			PageTitle = AiActionSettingsLocalization.ProjectSettingsTitle,
			IntroText = AiActionSettingsLocalization.ProjectMcpIntro,
			ListUrl = Url.Action(nameof(List), "McpProjectApiKeys", new { area = "Project" }) ?? "/project/mcp/api-keys",
			CreateUrl = Url.Action(nameof(Create), "McpProjectApiKeys", new { area = "Project" }) ?? "/project/mcp/api-keys",
			SettingsUpdateUrl = Url.Action(nameof(UpdateSettings), "McpProjectApiKeys", new { area = "Project" }) ?? "/project/mcp/api-keys/settings",
			RevokeUrlTemplate = Url.Action(nameof(Revoke), "McpProjectApiKeys", new { area = "Project", keyId = "__keyId__" })
				?? "/project/mcp/api-keys/__keyId__/revoke",
			DeleteUrlTemplate = Url.Action(nameof(Delete), "McpProjectApiKeys", new { area = "Project", keyId = "__keyId__" })
				?? "/project/mcp/api-keys/__keyId__",
			BackUrl = Url.Action("Index", "Home", new { area = "Project" }) ?? "/",
			BackText = WebResources.ButtonBack,
			CapabilityExplorerUrl = Url.Action(nameof(McpProjectCapabilityExplorerController.Index), "McpProjectCapabilityExplorer", new { area = "Project" })
				?? "/project/mcp/capabilities",
			ServerName = ProjectServerName,
			McpUrl = CreateMcpUrl(),
			ProjectUniqueId = context.Project.UniqueIDAsString,
			ProjectName = context.Project.TitleIntelligent,
			IsProject = true,
			GlobalMcpEnabled = _featureSettings.IsGlobalEnabled(),
			ProjectMcpEnabled = _featureSettings.IsProjectEnabled(context.Project),
			GlobalAiActionsEnabled = _actionFeatureSettings.IsGlobalEnabled(),
			ProjectAiActionsEnabled = _actionFeatureSettings.IsProjectEnabled(context.Project),
			CanEditMcpEnabled = context.User.HasRole(Runtime.Code.BusinessLogic.UserManagement.UserRole.Admin, Runtime.Code.BusinessLogic.UserManagement.UserRole.ProjectAdministrator)
		};

		return View("~/Areas/Project/Views/McpApiKeys/Manage.cshtml", viewModel);
	}

	[HttpPost("settings")]
	[ValidateAntiForgeryToken]
	public IActionResult UpdateSettings([FromForm] McpFeatureSettingsUpdateRequest request)
	{
		using McpProjectAccessContext? context = _projectResolver.ResolveCurrentProject(HttpContext);

		if (context is null)
			return ProjectAccessNotFound();

		// Only Admin or ProjectAdministrator may change the switches; other resolved users get a
		// 403 rather than the 400 for an unresolved project.
		if (!context.User.HasRole(Runtime.Code.BusinessLogic.UserManagement.UserRole.Admin, Runtime.Code.BusinessLogic.UserManagement.UserRole.ProjectAdministrator))
			return StatusCode(StatusCodes.Status403Forbidden);

		// A null field leaves that setting unchanged, so a form can flip one switch without
		// touching the other. WritesEnabled goes to the AI-action settings, not the MCP settings.
		if (request.IsEnabled.HasValue)
			_featureSettings.SetProjectEnabled(context.Project, request.IsEnabled.Value);

		if (request.WritesEnabled.HasValue)
			_actionFeatureSettings.SetProjectEnabled(context.Project, request.WritesEnabled.Value);

		return RedirectToAction(nameof(Manage));
	}

	[HttpGet("")]
	public IActionResult List()
	{
		using McpProjectAccessContext? context = _projectResolver.ResolveCurrentProject(HttpContext);

		if (context is null)
			return ProjectAccessNotFound();

		// The store is queried inside the anonymous object, so the list is produced before the
		// using scope disposes the context.
		return Ok(new
		{
			success = true,
			data = _keyStore.List(context.User)
		});
	}

	/// <summary>
	/// NoStore keeps this response, which carries the plain secret, out of browser and proxy
	/// caches.
	/// </summary>
	[HttpPost("")]
	[ValidateAntiForgeryToken]
	[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
	public IActionResult Create([FromBody] McpApiKeyCreateRequest request)
	{
		using McpProjectAccessContext? context = _projectResolver.ResolveCurrentProject(HttpContext);

		if (context is null)
			return ProjectAccessNotFound();

		if (!ModelState.IsValid || request is null)
			return BadRequest();

		// A null expiry means no expiry and skips this check. Otherwise the normalized UTC value
		// must lie strictly in the future, so an expiry equal to the current instant is rejected.
		if (McpApiKeySecretHelper.NormalizeUtc(request.ExpiresAtUtc) is { } expiresAt && expiresAt <= DateTime.UtcNow)
			return BadRequest(new { reason = WebUiRes.UiMcpFutureExpiry_Manual });

		McpCreatedApiKey created;

		// The store signals the active-key cap by throwing; that case becomes a 409 Conflict and
		// is logged at information level, not as an error.
		try
		{
			created = _keyStore.Create(
				context.User,
				request.Label,
				request.ExpiresAtUtc,
				request.AllowedWriteCapabilities);
		}
		catch (McpApiKeyLimitException ex)
		{
			_logger.LogInformation(ex, "Active MCP API key limit reached.");
			return Conflict(new { reason = WebUiRes.UiAUserCanHaveAtMost20Active_F6177EFB });
		}

		// The secret appears both on its own and inside the TOML built from the same server name
		// and MCP URL as the page, along with the project's unique id.
		return Ok(new
		{
			success = true,
			key = created.Info,
			secret = created.Secret,
			clientConfiguration = McpClientConfigurationBuilder.CreateToml(
				ProjectServerName,
				CreateMcpUrl(),
				created.Secret,
				context.Project.UniqueIDAsString),
			notice = WebUiRes.UiMcpApiKeyCreatedCopyTheSecretNow_CB6FAFE5
		});
	}

	[HttpPost("{keyId}/revoke")]
	[ValidateAntiForgeryToken]
	public IActionResult Revoke(string keyId)
	{
		using McpProjectAccessContext? context = _projectResolver.ResolveCurrentProject(HttpContext);

		if (context is null)
			return ProjectAccessNotFound();

		// A false result from the store covers any key the store does not remove for this user,
		// and yields a 404.
		return _keyStore.Revoke(context.User, keyId)
			? Ok(new { success = true })
			: NotFound(new { success = false, reason = WebUiRes.UiMcpApiKeyNotFound_29907208 });
	}

	[HttpDelete("{keyId}")]
	[ValidateAntiForgeryToken]
	public IActionResult Delete(string keyId)
	{
		using McpProjectAccessContext? context = _projectResolver.ResolveCurrentProject(HttpContext);

		if (context is null)
			return ProjectAccessNotFound();

		return _keyStore.Delete(context.User, keyId)
			? Ok(new { success = true })
			: NotFound(new { success = false, reason = WebUiRes.UiMcpApiKeyNotFound_29907208 });
	}

	/// <summary>
	/// Shared 400 response for every action when the request's project cannot be resolved.
	/// </summary>
	private IActionResult ProjectAccessNotFound()
	{
		return BadRequest(new { success = false, reason = WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F });
	}

	private string CreateMcpUrl()
	{
		// Builds the endpoint from the incoming request's scheme, host and path base, so the URL
		// follows the address the user reached. With an empty path base it is just /mcp on that
		// host.
		return $"{Request.Scheme}://{Request.Host}{Request.PathBase}/mcp";
	}
}
