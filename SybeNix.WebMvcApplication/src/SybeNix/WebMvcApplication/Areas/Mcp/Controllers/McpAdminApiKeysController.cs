/*
 * Serves the admin page and JSON endpoints for global MCP API keys, all behind the "admin" policy.
 * Manage builds a view model holding the other actions' URLs and the current global MCP and AI
 * action flags. Create, List, Revoke and Delete go through the shared McpAdminApiKeyStore, while
 * UpdateSettings writes the two global flags held by the feature settings services. Every
 * state-changing action requires an antiforgery token. Create returns the new secret along with a
 * TOML client configuration that points at this host's /mcp endpoint.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Controllers;

/// <summary>
/// Administrative API for managing global MCP API keys.
/// </summary>
[Authorize(Policy = "admin")]
[ApiController]
[AreaAttribute("Admin")]
[Route("admin/mcp/api-keys")]
public sealed class McpAdminApiKeysController : Controller
{
    private readonly McpAdminApiKeyStore keyStore;
    private readonly McpFeatureSettingsService featureSettings;
    private readonly AiProjectActionFeatureSettingsService actionFeatureSettings;
    private readonly ILogger<McpAdminApiKeysController> logger;

    public McpAdminApiKeysController(
        McpAdminApiKeyStore keyStore,
        McpFeatureSettingsService featureSettings,
        AiProjectActionFeatureSettingsService actionFeatureSettings,
        ILogger<McpAdminApiKeysController> logger)
    {
        this.keyStore = keyStore;
        this.featureSettings = featureSettings;
        this.actionFeatureSettings = actionFeatureSettings;
        this.logger = logger;
    }

    [HttpGet("manage")]
    public IActionResult Manage()
    {
        // Each Url.Action result falls back to a fixed path when routing yields null. The revoke
        // and delete templates carry the literal __keyId__ in place of a real id, so one string
        // serves every key.
        McpApiKeysManagementViewModel model = new()
        {
            PageTitle = AiActionSettingsLocalization.McpApiKeysTitle,
            IntroText = AiActionSettingsLocalization.AdminMcpIntro,
            ListUrl = Url.Action(nameof(List), "McpAdminApiKeys", new { area = "Admin" })
                      ?? "/admin/mcp/api-keys",
            CreateUrl = Url.Action(nameof(Create), "McpAdminApiKeys", new { area = "Admin" })
                        ?? "/admin/mcp/api-keys",
            SettingsUpdateUrl = Url.Action(nameof(UpdateSettings), "McpAdminApiKeys", new { area = "Admin" })
                                ?? "/admin/mcp/api-keys/settings",
            RevokeUrlTemplate = Url.Action(nameof(Revoke), "McpAdminApiKeys", new { area = "Admin", keyId = "__keyId__" })
                                ?? "/admin/mcp/api-keys/__keyId__/revoke",
            DeleteUrlTemplate = Url.Action(nameof(Delete), "McpAdminApiKeys", new { area = "Admin", keyId = "__keyId__" })
                                ?? "/admin/mcp/api-keys/__keyId__",
            BackUrl = Url.Action("Index", "Admin", new { area = "Admin" }) ?? "/admin",
            BackText = WebResources.ButtonBack,
            CapabilityExplorerUrl = Url.Action("Index", "McpAdminCapabilityExplorer", new { area = "Admin" })
                                    ?? "/admin/mcp/capabilities",
            ProjectApiKeysOverviewUrl = Url.Action("ProjectMcpApiKeys", "Admin", new { area = "Admin" })
                                        ?? "/admin/mcp/project-api-keys",
            AiActionSettingsUrl = (Url.Action("Ai", "Admin", new { area = "Admin" }) ?? "/admin/ai") + "#ai-actions",
            ServerName = "sybenix_management_admin",
            McpUrl = CreateMcpUrl(),
            GlobalMcpEnabled = featureSettings.IsGlobalEnabled(),
            GlobalAiActionsEnabled = actionFeatureSettings.IsGlobalEnabled()
        };

        return View("~/Areas/Admin/Views/McpApiKeys/Manage.cshtml", model);
    }

    [HttpPost("settings")]
    [ValidateAntiForgeryToken]
    public IActionResult UpdateSettings([FromForm] McpFeatureSettingsUpdateRequest request)
    {
        // A missing flag leaves that setting as it is, so a form can change one toggle without
        // touching the other. WritesEnabled drives the AI action setting, not the MCP one.
        if (request.IsEnabled.HasValue)
            featureSettings.SetGlobalEnabled(request.IsEnabled.Value);

        if (request.WritesEnabled.HasValue)
            actionFeatureSettings.SetGlobalEnabled(request.WritesEnabled.Value);

        // TempData keeps the notice across the redirect. LocalRedirect only accepts local URLs and
        // throws for any other.
        TempData["AdminSavedNotice"] = AdminRes.SuccessfullyStored;
        return LocalRedirect(AdminPageNavigation.Origin(Request));
    }

    [HttpGet("")]
    public IActionResult List()
    {
        return Ok(new { success = true, data = keyStore.List() });
    }

    [HttpPost("")]
    [ValidateAntiForgeryToken]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public IActionResult Create([FromBody] McpApiKeyCreateRequest request)
    {
        // A body that fails model binding or arrives null is rejected before the store is touched.
        if (!ModelState.IsValid || request == null)
            return BadRequest();

        // When NormalizeUtc gives a value, it must lie strictly after the current UTC time, so an
        // expiry equal to now is rejected. A null result does not match the pattern and skips this
        // check.
        if (McpApiKeySecretHelper.NormalizeUtc(request.ExpiresAtUtc) is { } normalizedExpiry && normalizedExpiry <= DateTime.UtcNow)
            return BadRequest(new { error = WebUiRes.UiMcpFutureExpiry_Manual });

        McpCreatedApiKey created;
        try
        {
            created = keyStore.Create(
                request.Label,
                request.ExpiresAtUtc,
                request.AllowProjectAccess,
                request.AllowedWriteCapabilities);
        }
        catch (McpApiKeyLimitException exception)
        {
            // Hitting the active key limit is treated as an expected outcome. It is logged at
            // information level and answered with 409 Conflict rather than an error.
            logger.LogInformation(exception, "Active MCP API key limit reached.");
            return Conflict(new { error = WebUiRes.UiMcpGlobalKeyLimit_Manual });
        }

        // This response carries the plain secret, and the no-store cache attribute above keeps it
        // out of caches. The configuration uses the same server name and MCP URL that Manage
        // shows.
        return Ok(new
        {
            success = true,
            data = created.Info,
            secret = created.Secret,
            configuration = McpClientConfigurationBuilder.CreateToml(
                "sybenix_management_admin",
                CreateMcpUrl(),
                created.Secret,
                null),
            message = WebUiRes.UiMcpApiKeyCreatedCopyTheSecretNow_CB6FAFE5
        });
    }

    [HttpPost("{keyId}/revoke")]
    [ValidateAntiForgeryToken]
    public IActionResult Revoke(string keyId)
    {
        // A false result from the store becomes a 404 with the not-found message, and true becomes
        // a bare success.
        return !keyStore.Revoke(keyId)
            ? NotFound(new { success = false, error = WebUiRes.UiMcpApiKeyNotFound_29907208 })
            : Ok(new { success = true });
    }

    [HttpDelete("{keyId}")]
    [ValidateAntiForgeryToken]
    public IActionResult Delete(string keyId)
    {
        // Delete reports results the same way as Revoke, giving 404 when the store returns false.
        return !keyStore.Delete(keyId)
            ? NotFound(new { success = false, error = WebUiRes.UiMcpApiKeyNotFound_29907208 })
            : Ok(new { success = true });
    }

    private string CreateMcpUrl()
    {
        return $"{Request.Scheme}://{Request.Host}{Request.PathBase}/mcp";
    }
}
