using System.IO;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.Tests.Net48.WebForms;

/// <summary>
/// A browser session of the WebForms site, as Global.asax starts one: a request with its session, whose host the
/// session start created; and a project made from the blank stationary project (copied, given its own ID,
/// upgraded), which the site's settings name for the sign-in.
/// </summary>
sealed class WebFormsSession : IDisposable
{
    public readonly DirectoryInfo Root = new(Path.Combine(Path.GetTempPath(), "webforms-" + Guid.NewGuid().ToString("N")));

    /// <summary>
    /// Outside a web server, System.Web would read the settings as a web application's, which there is none of:
    /// the process keeps its own configuration (the test's settings).
    /// </summary>
    static WebFormsSession()
    {
        // The site's own folder is the web application, as under xsp4.
        var domain = AppDomain.CurrentDomain;
        domain.SetData(".appDomain", "*");
        domain.SetData(".appPath", Path.Combine(repositoryFolder(), "SybeNix.WebMain", "src") + Path.DirectorySeparatorChar);
        domain.SetData(".appVPath", "/");
        domain.SetData(".appId", "sybenix-webmain");
        domain.SetData(".hostingVirtualPath", "/");
        domain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
        var configSystem = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var processConfiguration = configSystem?.GetValue(null);
        RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
        configSystem?.SetValue(null, processConfiguration);
    }

    public WebFormsSession()
    {
        FlexibleConfigurationManager.AppSettings.All["alternativePackagingFolderPath"] = Path.Combine(repositoryFolder(), "SybeNix.Runtime", "Packaging");
        Request("/login");
        WebFormsHost.Create();
        ProjectFolder = new DirectoryInfo(Path.Combine(Root.FullName, "Project"));
        SybeNixFileHelper.CopyFolderTree(WebFormsHost.Current.StationaryNewBlankFolder.FullName, ProjectFolder.FullName);
        ProjectFolder.Refresh();
        new ProjectHelper().AdjustConfigurationFileName(ProjectFolder);
        var created = new Project(ProjectContext.Create(WebFormsHost.Current));
        created.Load(ProjectFolder, ProjectLoadMode.Quick);
        created.ResetUniqueID();
        created.Store(null);
        created.Settings.Store();
        using (var converter = new ProjectUpgradeConverter(created, WebFormsHost.Current.BugTrackerModule, false))
            converter.UpgradeDatabase();
        created.Close(null, false);
        FlexibleConfigurationManager.AppSettings.All["autoLogInProjectFolderPath"] = ProjectFolder.FullName;
    }

    public DirectoryInfo ProjectFolder { get; }

    private IHttpSessionState _session;

    /// <summary>
    /// Makes a request of the same session the current one.
    /// </summary>
    public void Request(string path, string query = "")
    {
        var context = new HttpContext(new HttpRequest(string.Empty, "http://127.0.0.1" + path, query), new HttpResponse(new StringWriter()));
        _session ??= new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
            20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        SessionStateUtility.AddHttpSessionStateToContext(context, _session);
        HttpContext.Current = context;
    }

    /// <summary>
    /// Signs the session's host in to the project as the user, as the sign-in page does on success.
    /// </summary>
    public Project SignIn(string userName)
    {
        WebFormsHost.Current.RecreateProject();
        WebFormsHost.Current.CurrentProject.Load(ProjectFolder);
        WebFormsHost.Current.CurrentProject.Settings.CurrentUserSamName = userName;
        return WebFormsHost.Current.CurrentProject;
    }

    public void Dispose()
    {
        WebFormsHost.Shutdown();
        HttpContext.Current = null;
        FlexibleConfigurationManager.AppSettings.All.Remove("autoLogInProjectFolderPath");
        try
        {
            Root.Delete(true);
        }
        catch (IOException)
        {
        }
    }

    private static string repositoryFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../.."));
}
