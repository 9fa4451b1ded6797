using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using Ralvenor.VoyagerLibrary.Core.Logging;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Client;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Dashboard;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Ping;
using SybeNix.RuntimeClientServerShared.CommunicationModels.TestRunTestResultAttachmentsExport;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Project;
using SybeNix.RuntimeClientServerShared.Helpers;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Client.Code;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AdminDashboard;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.General;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainDashboardCalculation;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainTreeStateCalculation;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Client.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using ZetaShortPaths;

namespace SybeNix.WebMvcApplication.Areas.Client.Controllers;

/// <summary>
/// The calls of the Windows client (SybeNix.RuntimeFrontend's backend caller, JSON or BSON): each checks the service
/// API key the client sends and hands on to its processor. A failure is answered as an
/// unsuccessful result with its message, which the client shows.
/// </summary>
public partial class WindowsClientServiceController
{
    public WindowsClientServiceController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings,
        IClientAppRepositories repositories, IAuthorizationService authorizationService, ILogger<WindowsClientServiceController> logger,
        IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer,
            webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }

    [HttpPost]
    public PingResultModel Ping(PingInfoModel information) =>
        call(information, () => new PingResultModel { IsSuccess = true, SessionID = information.SessionID });

    [HttpPost]
    public ClientStartedResultModel ClientStarted(ClientStartedInfoModel information) =>
        call(information, () => new WindowsClientLifecycleProcessor().ClientStarted(information));

    [HttpPost]
    public ClientExitedResultModel ClientExited(ClientExitedInfoModel information) =>
        call(information, () => new WindowsClientLifecycleProcessor().ClientExited(information));

    [HttpPost]
    public ProjectLoadedResultModel ProjectLoaded(ProjectLoadedInfoModel information) =>
        call(information, () => new WindowsClientLicensingProcessor(AdminDatabaseStorageHelper.GetConnection).ProjectLoaded(information.SessionID));

    /// <summary>The desktop client reports its project's users (after opening it, or after a change to them).</summary>
    [HttpPost]
    public SybeNix.RuntimeClientServerShared.CommunicationModels.Users.UserListResultModel UserList(SybeNix.RuntimeClientServerShared.CommunicationModels.Users.UserListInfoModel information) =>
        call(information, () => new WindowsClientLicensingProcessor(AdminDatabaseStorageHelper.GetConnection).UserList(information.SessionID));

    [HttpPost]
    public ProjectClosedResultModel ProjectClosed(ProjectClosedInfoModel information) =>
        call(information, () => new ProjectClosedResultModel { IsSuccess = true, SessionID = information.SessionID });

    [HttpPost]
    public UserLogInResultModel LogIn(UserLogInInfoModel information) =>
        call(information, () => logInProcessor.LogIn(information));

    [HttpPost]
    public UserLogOffResultModel LogOff(UserLogOffInfoModel information) =>
        call(information, () => logInProcessor.LogOff(information));

    [HttpPost]
    public UserLogInAutoCheckResultModel CheckAutoLogIn(UserLogInAutoCheckInfoModel information) =>
        call(information, () => logInProcessor.CheckAutoLogIn(information));

    [HttpPost]
    public UserLogInGetHistoryResultModel GetHistory(UserLogInGetHistoryInfoModel information) =>
        call(information, () => logInProcessor.GetHistory(information));

    [HttpPost]
    public UserLogInSetHistoryResultModel SetHistory(UserLogInSetHistoryInfoModel information) =>
        call(information, () => logInProcessor.SetHistory(information));

    [HttpPost]
    public MainTreeStateCalculationResultModel CalculateMainTreeState(MainTreeStateCalculationInfoModel information) =>
        call(information, () => new WindowsClientMainTreeStateCalculationProcessor(Am).CalculateMainTreeState(information));

    [HttpPost]
    public MainDashboardCalculationResultModel CalculateMainDashboard(MainDashboardCalculationInfoModel information) =>
        call(information, () => new WindowsClientMainDashboardCalculationProcessor(Am).CalculateMainDashboard(information));

    [HttpPost]
    public PrepareShowServerAdminDashboardResultModel PrepareShowAdminServerDashboard(PrepareShowServerAdminDashboardInfoModel information) =>
        call(information, () => new WindowsClientDashboardProcessor(Am.MemoryCaching, Am).PrepareShowAdminServerDashboard(HttpContext, information));

    [HttpPost]
    public PrepareShowServerAdminDashboardResultModel PrepareShowAdminSystemHealth(PrepareShowServerAdminDashboardInfoModel information) =>
        call(information, () => new WindowsClientDashboardProcessor(Am.MemoryCaching, Am).PrepareShowAdminSystemHealth(HttpContext, information));

    [HttpPost]
    public MainHtmlRenderingResultModel RenderMainHtml(MainHtmlRenderingInfoModel information) =>
        call(information, () => new WindowsClientHtmlRenderingProcessor(Am).RenderMainHtml(information));

    [HttpPost]
    public MainHtmlRenderingResultModel OpenDesktopView(MainHtmlRenderingInfoModel information) =>
        call(information, () => new WindowsClientDesktopViewProcessor(Am.MemoryCaching, Am).Open(HttpContext, information));

    /// <summary>
    /// Keeps the HTML and images of a desktop preview (or the report images of the signed-in
    /// user's selection) for the session; the answer is the base URL they are served under.
    /// </summary>
    [HttpPost]
    public DesktopResourceUploadResultModel UploadDesktopResources(DesktopResourceUploadModel information) =>
        call(information, () =>
        {
            DesktopReportImageManifest reportImages = null;
            if (information.ReportImageRoot != null)
            {
                WinWebInitiateLogInInformation identity = WindowsClientDesktopViewProcessor.ResolveIdentity(Am.MemoryCaching, Am, information)
                    ?? throw new UnauthorizedAccessException(DesktopPreviewText.Get("LoginRequired"));
                using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(identity.ProjectUnique, Am);
                reportImages = DesktopReportImageManifest.Create(loaded.Project, loaded.Project.UserManager.GetUserByID(identity.ProjectUserID), information);
            }
            string token = DesktopResourceStore.Shared.Put(information, reportImages);
            return new DesktopResourceUploadResultModel
            {
                IsSuccess = true,
                SessionID = information.SessionID,
                BaseUrl = ZspPathHelper.CombineVirtual(BaseWindowsClientServiceController.GetBaseUrl(HttpContext), "desktop/resources", token) + "/"
            };
        });

    /// <summary>
    /// The licence key and trial date of this server's clients, closing the pooled project
    /// database connections before a client copies or backs up a project, the one-time link that
    /// signs the client's user in to its project in the browser and goes on to the client's page,
    /// the user of a link that the browser handed to the client, and a run the client finished handed on to the project's notification channels.
    /// </summary>
    [HttpPost]
    public GenericActionResultModel GenericAction(GenericActionInfoModel information) =>
        call(information, () =>
        {
            var result = new GenericActionResultModel { IsSuccess = true, SessionID = information.SessionID };
            switch (information.Action)
            {
                case PredefinedGenericActions.ReadLicenseKey:
                    result.Values = WindowsClientLicensingProcessor.ReadLicenseKey();
                    break;
                case PredefinedGenericActions.StoreLicenseKey:
                    WindowsClientLicensingProcessor.StoreLicenseKey(information.Values?["LicenseKey"]);
                    break;
                case PredefinedGenericActions.FullyCloseConnections:
                    ServerProjectHelper.FullyCloseConnections();
                    break;
                case PredefinedGenericActions.GenerateWebOpenToken:
                {
                    // The page is a path under this server (e.g. "project/trash"); without one the sign-in goes on to the project's start page.
                    WinWebInitiateLogInInformation identity = WindowsClientDesktopViewProcessor.ResolveIdentity(Am.MemoryCaching, Am, information);
                    string initiation = identity == null ? WindowsClientWebSignIn.LoginPath(information)
                        : "project/account/win-login/" + WinWebLogInHelper.InitiateLogIn(identity);
                    if (information.Values?.TryGetValue("ReturnUrl", out string returnUrl) == true)
                        initiation = Microsoft.AspNetCore.WebUtilities.QueryHelpers.AddQueryString(initiation, "returnUrl", Request.PathBase + "/" + returnUrl);
                    result.Values = new Dictionary<string, string>
                    {
                        ["Url"] = ZspPathHelper.CombineVirtual(BaseWindowsClientServiceController.GetBaseUrl(HttpContext), initiation)
                    };
                    break;
                }
                case PredefinedGenericActions.LookupWindowsOpenToken:
                {
                    // The one-time token of a link that the project menu's "Windows client" handed to this client: its user, in the
                    // client's project.
                    WinWebInitiateLogInInformation identity = WinWebLogInHelper.CompleteLogIn(information.Values?.TryGetValue("Token", out string token) == true ? token : null);
                    if (identity == null || !string.IsNullOrEmpty(information.ProjectUnique) &&
                        !string.Equals(identity.ProjectUnique, information.ProjectUnique, StringComparison.OrdinalIgnoreCase))
                        throw new UnauthorizedAccessException(Localization.GlobalRes.InvalidOrMissingToken);
                    result.Values = new Dictionary<string, string> { ["UserID"] = identity.ProjectUserID.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                    break;
                }
                case PredefinedGenericActions.DeliverPendingRunCompletion:
                {
                    // The store keys a run's completion on its finish time, so a repeated delivery reaches no channel twice.
                    using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(information.ProjectUnique, Am);
                    var run = loaded.Project.TestRunManager.GetTestRunByID(int.Parse(information.Values["RunID"], System.Globalization.CultureInfo.InvariantCulture));
                    result.IsSuccess = SybeNix.WebMvcApplication.Code.NotificationChannels.NotificationChannelPublisher.RunCompleted(run, HttpContext);
                    break;
                }
                default:
                    throw new NotSupportedException($"Unknown action '{information.Action}'.");
            }
            return result;
        });

    /// <summary>
    /// A file the desktop client imports as a new attachment of an item of its project (the item by its ID and table
    /// name): its content stored in the project's attachments, or, linked dynamically, the file's path; by its user.
    /// </summary>
    [HttpPost]
    public SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments.UploadFullAttachmentResultModel UploadFullAttachment(
        SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments.UploadFullAttachmentInfoModel information) =>
        call(information, () =>
        {
            using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(information.ProjectUnique, Am);
            var project = loaded.Project;
            var owner = (SybeNix.Runtime.Code.BusinessLogic.Attachments.IAttachmentAware)project.LoadDynamicDBObject(information.OwnerID, information.OwnerType, true);
            var user = project.UserManager.GetUserByID(information.ProjectUserID);
            var attachment = information.LinkDynamically
                ? project.AttachmentManager.ImportFile(new FileInfo(information.DynamicallyLinkedFilePath!), true, owner, user)
                : project.AttachmentManager.ImportFile(information.Content, information.FileName, owner, user);
            return new SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments.UploadFullAttachmentResultModel { IsSuccess = true, SessionID = information.SessionID, ID = attachment.ID };
        });

    /// <summary>
    /// The file of an attachment, by project and attachment unique ID; the API key comes as the
    /// "api-key" header.
    /// </summary>
    [HttpGet("/Client/DownloadAttachment")]
    public IActionResult DownloadAttachment([FromQuery] string pu, [FromQuery] string au)
    {
        try
        {
            checkApiKey(Request.Headers["api-key"]);
            using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(pu, Am);
            var attachment = loaded.Project.AttachmentManager.GetAttachmentByUniqueID(Guid.Parse(au));
            if (attachment == null || attachment.IsEmpty || attachment.FilePath?.Exists != true)
                return NotFound();
            return PhysicalFile(attachment.FilePath.FullName, MimeMapping.MimeUtility.GetMimeMapping(attachment.FileName), attachment.FileName);
        }
        catch (Exception x)
        {
            LogCentral.Current.Error(x, "Error during Web API call.");
            return NotFound(x.Message);
        }
    }

    /// <summary>
    /// The result attachments of a test run as the client's export lays them out (root folder, a folder per test unit
    /// chain where asked); the client then downloads each file.
    /// </summary>
    [HttpPost]
    public TestRunTestResultAttachmentsExportResultModel ExportTestRunTestResultAttachments(TestRunTestResultAttachmentsExportInfoModel information) =>
        call(information, () =>
        {
            using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(information.ProjectUnique, Am);
            var testRun = loaded.Project.TestRunManager.GetTestRunByID(information.TestRunID);
            return new TestRunTestResultAttachmentsExportResultModel
            {
                IsSuccess = true,
                SessionID = information.SessionID,
                RootFolderName = TestRunAttachmentExportHelper.GetRootFolderName(testRun),
                Attachments = TestRunAttachmentExportHelper.CollectResultAttachments(testRun, information.CreateChildFoldersForTestUnits)
                    .Select(item => new TestRunTestResultAttachmentsExportOneAttachmentResultModel
                    {
                        AttachmentUniqueID = item.Attachment.UniqueID,
                        RelativeFolderName = item.RelativeFolderName,
                        FileName = item.FileName
                    }).ToArray()
            };
        });

    private WindowsClientLogInProcessor logInProcessor => new(Am, Am.MemoryCaching);

    private U call<T, U>(T information, Func<U> process)
        where T : ClientServerCommunicationToServerBaseModel
        where U : ClientServerCommunicationFromServerBaseModel, new()
    {
        try
        {
            checkApiKey(information.ApiKey);
        }
        catch (Exception x)
        {
            // A wrong key is refused with its message alone, as the other calls refuse it.
            return new U { IsSuccess = false, SessionID = information?.SessionID, ErrorMessage = x.Message };
        }
        try
        {
            return process();
        }
        catch (Exception x)
        {
            LogCentral.Current.Error(x, "Error during Web API call.");
            return new U { IsSuccess = false, SessionID = information?.SessionID, ErrorMessage = x.Message, StackTrace = x.StackTrace };
        }
    }
}
