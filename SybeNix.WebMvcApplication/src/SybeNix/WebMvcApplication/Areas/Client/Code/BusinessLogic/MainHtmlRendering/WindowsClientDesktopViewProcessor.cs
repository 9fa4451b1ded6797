/*
 * Turns a desktop-view rendering request into a Windows-client sign-in URL whose returnUrl points
 * at the desktop view renderer. Open maps the template to a view id, checks the requested item
 * against that view's table and resolves the caller through ResolveIdentity. For review requests
 * it also loads the project object to check access and capture a revision fingerprint. It builds a
 * return query from project, user, item and culture, plus any revision, review and report values,
 * and wraps it in a login or win-login initiation path. Two small providers hand a resources
 * folder, a language code and selected DB objects to a rendering pass.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using RuntimeWebMain.BusinessLogic.Internationalization;
using RuntimeWebMain.Services;
using System.Globalization;
using System.IO;
using ZetaShortPaths;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using SybeNix.RuntimeClientServerShared.Helpers;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.DesktopViews;
using SybeNix.WebMvcApplication.Code.AI.Api;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Provider supplying the resources-folder path and
/// the UI language for a single server-side
/// rendering pass.
/// </summary>
internal sealed class MyRenderAdditionalInfoProvider : IRenderAdditionalInfoProvider
{
  /// <summary>
  /// Stores the folder and language code exactly as given, and the interface members return them
  /// unchanged.
  /// </summary>
  public MyRenderAdditionalInfoProvider(DirectoryInfo resourcesBaseFolder,
    string language2)
  {
    _resourcesBaseFolder = resourcesBaseFolder;
    _language2 = language2;
  }

  DirectoryInfo IRenderAdditionalInfoProvider.ResourcesFolderPath => _resourcesBaseFolder;

  string IRenderAdditionalInfoProvider.GetLanguageCode2() => _language2;

  private DirectoryInfo _resourcesBaseFolder;
  private string _language2;
}

/// <summary>
/// Provider supplying the user-selected DB objects for
/// a single server-side rendering pass.
/// </summary>
internal sealed class MyRenderScopeContextProvider : IRenderScopeContextProvider
{
  public MyRenderScopeContextProvider(DBObjectBase[] objs)
  {
    _objs = objs;
  }

  /// <summary>
  /// Each read wraps the stored array in a new collection.
  /// </summary>
  DBObjectBaseCollection IRenderScopeContextProvider.SelectedObjects =>
    new DBObjectBaseCollection(_objs);

  private DBObjectBase[] _objs;
}

/// <summary>Prepares sign-in URLs that open desktop views in the Windows client.</summary>
public sealed class WindowsClientDesktopViewProcessor(IMemoryCaching cache, IAppManager appManager = null)
{
  public MainHtmlRenderingResultModel Open(HttpContext context, MainHtmlRenderingInfoModel information)
  {
    // A project summary needs a report file and a template path equal to
    // project/main-summary.html, compared case-insensitively after backslashes become slashes.
    // Such requests skip the catalog lookup and use a fixed view id.
    bool projectSummary = information.ReportTemplateFileName != null
      && string.Equals(information.RelativeTemplateFilePath?.Replace('\\', '/'),
        "project/main-summary.html", StringComparison.OrdinalIgnoreCase);
    string viewId = projectSummary ? "Empty-main-summary"
      : DesktopViewCatalog.FromTemplate(information.RelativeTemplateFilePath);
    if (viewId == null) throw new ArgumentException(DesktopPreviewText.Get("InvalidRequest"));
    // Only the out value is used. An empty table means the view has no item; otherwise the first
    // item must have a positive ID and exactly that table name.
    _ = DesktopViewCatalog.TryGetTable(viewId, out string table);
    var requested = information.Items?.FirstOrDefault();
    if (table.Length > 0 && (requested == null || requested.ID <= 0 || requested.TableName != table))
    {
      throw new ArgumentException(DesktopPreviewText.Get("InvalidRequest"));
    }
    // ProjectUnique must parse as a GUID. The URL then carries it in "D" form, lowercase with
    // hyphens.
    if (!Guid.TryParse(information.ProjectUnique, out Guid projectGuid) || information.ProjectUserID <= 0)
    {
      throw new ArgumentException(DesktopPreviewText.Get("InvalidRequest"));
    }
    WinWebInitiateLogInInformation identity = ResolveIdentity(cache, appManager, information);
    string reviewFingerprint = null;
    // A review needs a resolved identity, an app manager and a table-bound view. The object must
    // be reviewable and viewable by the identity's user, and its fingerprint goes both into the
    // URL and into the result.
    if (information.ForReview)
    {
      if (identity == null || appManager is null || table.Length == 0)
        throw new UnauthorizedAccessException(DesktopPreviewText.Get("LoginRequired"));
      using FullLoadedProjectInfo data = FullProjectLoader.GetInfoByUnique(identity.ProjectUnique, appManager);
      Project project = data.Project;
      SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(identity.ProjectUserID);
      DBObjectBase dbObject = project.LoadDynamicDBObject(requested.ID, table, false);
      if (dbObject is not SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable reviewable
        || !DesktopViewAccess.CanView(project, user, viewId, dbObject))
        throw new UnauthorizedAccessException(DesktopPreviewText.Get("LoginRequired"));
      reviewFingerprint = SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewRevisionGuard.Fingerprint(reviewable);
    }
    // An unsupported language falls back to English, and the same value fills both culture and
    // ui-culture.
    string language = LanguageHelper.SupportedLanguageOrEnglish(information.Language2);
    string returnUrl = QueryHelpers.AddQueryString(context.Request.PathBase + "/desktop/views/render/" + viewId,
      new Dictionary<string, string>
      {
        ["project"] = projectGuid.ToString("D"), ["user"] = information.ProjectUserID.ToString(CultureInfo.InvariantCulture),
        ["id"] = (table.Length == 0 ? 0 : requested.ID).ToString(CultureInfo.InvariantCulture), ["culture"] = language,
        ["ui-culture"] = language
      });
    if (reviewFingerprint != null)
      returnUrl = QueryHelpers.AddQueryString(returnUrl, "revision", reviewFingerprint);
    if (information.ForReview) returnUrl = QueryHelpers.AddQueryString(returnUrl, "review", "true");
    if (information.ReportTemplateFileName != null)
    {
      string reportFile = information.ReportTemplateFileName;
      // The report name must be a bare file name, which GetFileName returns unchanged, of at most
      // 240 chars, starting "report-" and ending ".html". For example, report-sales.html passes,
      // while sub/report-a.html fails because GetFileName shortens it.
      if (reportFile.Length > 240 || reportFile != Path.GetFileName(reportFile)
        || !reportFile.StartsWith("report-", StringComparison.OrdinalIgnoreCase)
        || !reportFile.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
      {
        throw new ArgumentException(DesktopPreviewText.Get("InvalidRequest"));
      }
      returnUrl = QueryHelpers.AddQueryString(returnUrl, "reportFile", reportFile);
      if (projectSummary) returnUrl = QueryHelpers.AddQueryString(returnUrl, "projectReport", "true");
    }
    // Without an identity, the user takes the normal login path. Otherwise the result of
    // InitiateLogIn is appended to the win-login path.
    string initiation = identity == null ? WindowsClientWebSignIn.LoginPath(information)
      : "project/account/win-login/" + WinWebLogInHelper.InitiateLogIn(identity);
    // The whole returnUrl is encoded as one query parameter of the initiation path, which is then
    // joined onto the client base URL.
    string destination = ZspPathHelper.CombineVirtual(BaseWindowsClientServiceController.GetBaseUrl(context),
      QueryHelpers.AddQueryString(initiation, "returnUrl", returnUrl));
    return new MainHtmlRenderingResultModel { IsSuccess = true, SessionID = information.SessionID,
      ReviewRevisionFingerprint = reviewFingerprint, ViewUrl = destination };
  }

  internal static WinWebInitiateLogInInformation ResolveIdentity(IMemoryCaching cache, IAppManager manager,
    SybeNix.RuntimeClientServerShared.CommunicationModels.Base.ClientServerCommunicationToServerBaseModel information)
  {
    WinWebInitiateLogInInformation resolved = WindowsClientWebSignIn.ResolveIdentity(cache, information, manager);
    // A lookup that succeeds, or the lack of a manager, ends the search. Otherwise the only
    // fallback is the project's auto-login user.
    if (resolved != null || manager is null) return resolved;
    using FullLoadedProjectInfo data = FullProjectLoader.GetInfoByUnique(information.ProjectUnique, manager);
    Project project = data.Project;
    // While user management is enabled, there is no fallback identity.
    if (!project.Settings.IsUserManagementDisabled) return null;
    var user = project.UserManager.GetUserBySamName(project.Settings.AutoLoginUserName,
      Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Static);
    // The auto-login user must exist, be active, match the requested ProjectUserID and not be
    // offboarded. Any failure returns null.
    if (user == null || user.IsNull || !user.IsActive || user.ID != information.ProjectUserID
      || SybeNix.Runtime.Code.BusinessLogic.UserManagement.ProjectScimOffboarding.IsOffboarded(project, user.ID)) return null;
    // After binding this session to the project and user, the method repeats the first lookup and
    // returns its result as is.
    AiWindowsSessionBinding.Bind(cache, information.SessionID, project.UniqueID.ToString(), user.ID);
    return WindowsClientWebSignIn.ResolveIdentity(cache, information, manager);
  }
}
