using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using QuickUploader.WebApiAccessor.Models;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.Logging;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

public sealed partial class AdminController
{
    /// <summary>
    /// Serialises project creations across requests.
    /// </summary>
    private static readonly SemaphoreSlim ProjectCreationGate = new(1, 1);

    /// <summary>
    /// The progress of the confirmed project upgrades, shared by all requests.
    /// </summary>
    private static readonly ProjectUpgradeProgress UpgradeProgress = new();

    /// <summary>
    /// The files of the server's log folders: the web log ("garravio-web.log") and its archives,
    /// and the runtime's own log files.
    /// </summary>
    private static readonly string[] ServerLogFilePatterns = ["*.log", "*.txt"];

    /// <summary>
    /// The logger under the name the AI actions use.
    /// </summary>
    private ILogger<AdminController> abus => log;

    public AdminController(
        AdminAppManager manager,
        IToastNotification toastNotification,
        IWebHostEnvironment webHostEnvironment,
        ILogger<AdminController> logger,
        ProjectAiChatMemorySettingsService projectAiChatMemorySettingsService,
        McpFeatureSettingsService mcpFeatureSettings,
        System.Net.Http.IHttpClientFactory httpClientFactory,
        WebLoggingConfigurationManager webLoggingConfigurationManager,
        AiAdminService aiAdminService,
        AiConfigurationHealthService aiConfigurationHealthService,
        AiKnowledgeGuidelineAdminService aiKnowledgeGuidelineAdminService,
        ProjectGlossaryAdminService projectGlossaryAdminService)
        : base(manager, toastNotification, webHostEnvironment)
    {
        log = logger;
        webHost = webHostEnvironment;
        this.projectAiChatMemorySettingsService = projectAiChatMemorySettingsService;
        _mcpFeatureSettings = mcpFeatureSettings;
        _httpClientFactory = httpClientFactory;
        _webLoggingConfigurationManager = webLoggingConfigurationManager;
        _aiAdminService = aiAdminService;
        _aiConfigurationHealthService = aiConfigurationHealthService;
        _aiKnowledgeGuidelineAdminService = aiKnowledgeGuidelineAdminService;
        _projectGlossaryAdminService = projectGlossaryAdminService;
    }

    /// <summary>
    /// The admin home: the entry page sends signed-in administrators here.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index() => View("~/Areas/Admin/Views/Home/Index.cshtml");

    /// <summary>
    /// Where and how a new project is made: its folder, "vistadb" or SQL Server, and the SQL
    /// connection parts (empty for VistaDB).
    /// </summary>
    private sealed record CreationTarget(
        DirectoryInfo Folder,
        string Kind,
        string Server,
        string Database,
        bool UseIntegratedSecurity,
        string SqlUserName,
        bool CreateDatabaseIfMissing);

    private sealed record DeleteLogFilesResult(int DeletedCount, int FailedCount);

    /// <summary>
    /// Hands the upload client's messages to the central log.
    /// </summary>
    private sealed class ServerLogFilesUploadLoggingSink : ISimpleLoggingSink
    {
        public void LogInfo(string message) => LogCentral.Current.Info("{0}", message);
        public void LogWarn(string message) => LogCentral.Current.Warn("{0}", message);
        public void LogError(string message) => LogCentral.Current.Error("{0}", message);
    }
}
