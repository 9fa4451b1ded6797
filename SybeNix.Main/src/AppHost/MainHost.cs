using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.AppVersion;
using SybeNix.BuiltInReportsLibrary;
using SybeNix.Main.AppHost.Kestrel;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Modules;
using SybeNix.Main.ServerBackend;
using SybeNix.Main.UriSchemeHandling;
using SybeNix.Main.WebAccess;
using SybeNix.PlugInConnector.Common;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using SybeNix.RuntimeFrontend.Environment;
using SybeNix.RuntimeFrontend.Helper;

namespace SybeNix.Main.AppHost;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The desktop client's host: one per process, made by <see cref="Program"/>. It holds the current
/// project (one object for the whole run, loaded and closed by the main form), the signed-in user,
/// the bug-tracker module, the settings storages, the IPC server for link openers and the backend's
/// keep-alive.
/// </summary>
public sealed partial class MainHost : RuntimeAppBaseHost, IPlugInHost, IFrontendEnvironment, IApplicationServerInformationProvider,
    ITestRunCompletionNotification
{
    private readonly MainHostOptions _options;
    private readonly string[] _commandLine;
    private IPersistentPairStorage _globalPersistentStorage;
    private IPersistentPairStorage _userPersistentStorage;
    private Project _currentProject;
    private User _currentUser;
    private BugTrackerModule _bugTrackerModule;
    private BuiltInReportCentral _builtInReportCentral;
    private BuiltInExcelReportsLibrary.BuiltInExcelReportCentral _builtInExcelReportCentral;
    private DataCacheManager _memCacheManager;
    private KestrelProcessController _localIisServiceController;

    public MainHost(string[] commandLine)
        : base(null)
    {
        _commandLine = commandLine ?? Array.Empty<string>();
        Current = this;
        CurrentInstance = this;
        PlugInHost = this;
        _options = new MainHostOptions(this);
    }

    public static MainHost Current { get; private set; }

    /// <summary>True while a designer hosts the forms (no host runs then).</summary>
    public static bool IsDesignMode => ExtendedControlsLibrary.DesignModeHelper.IsDesignMode;

    /// <summary>Whether this is the maker's own installation (a marker file beside the program).</summary>
    public static bool IsManufacturerInstallation =>
        File.Exists(Path.Combine(Path.GetDirectoryName(EntryAssemblyLocation) ?? ".", "manufacturer.txt"));

    /// <summary>The command line the program was started with.</summary>
    public string[] CommandLine => _commandLine;

    public bool IsRestarting { get; private set; }

    public Version ApplicationBuildVersion => AppVersionInfo.Version;

    public DateTime ApplicationBuildDate =>
        string.IsNullOrEmpty(AppVersionInfo.Location) ? DateTime.Now : new FileInfo(AppVersionInfo.Location).LastWriteTime;

    public string UsedUILanguage => UsedUILanguage2;

    public MruController MruController { get; private set; }

    public DesktopResourceClient DesktopResources { get; } = new();

    public ServerBackendKeepAliveManager ServerBackendKeepAliveManager { get; } = new();

    public IpcCommunicationController IpcCommunicationController { get; private set; }

    /// <summary>Whether the global settings file existed when the host started (it does not on a first start).</summary>
    public bool GlobalSettingsFilePathExistsOnStartup { get; private set; }

    /// <summary>The web server on this machine: the backend when no server URL is set.</summary>
    public KestrelProcessController LocalIisServiceController => _localIisServiceController ??= new KestrelProcessController();

    #region IApplicationServerInformationProvider
    string IApplicationServerInformationProvider.Url => IntelligentServerBackendManager.IntelliServerUrl;
    IWebProxy IApplicationServerInformationProvider.Proxy => WebServiceManager.Current.WebProxy;
    #endregion

    public DataCacheManager MemCacheManager => _memCacheManager ??= new DataCacheManager();

    public BuiltInReportCentral BuiltInReportCentral => _builtInReportCentral ??= new BuiltInReportCentral(this);

    public BuiltInExcelReportsLibrary.BuiltInExcelReportCentral BuiltInExcelReportCentral =>
        _builtInExcelReportCentral ??= new BuiltInExcelReportsLibrary.BuiltInExcelReportCentral(this);

    #region RuntimeAppBaseHost
    public override bool WantParseCommandLine => true;
    public override LinkToDBObjectGenerator LinkToDBObjectGenerator => SybeNix.Runtime.Code.BusinessLogic.Linking.LinkingHelper.GetGarravioLinkToElement;
    public override IPersistentPairStorage GlobalPersistentStorage => _globalPersistentStorage;
    public override IPersistentPairStorage UserPersistentStorage => _userPersistentStorage;
    public override BugTrackerModuleBase BugTrackerModule => _bugTrackerModule;
    public override Project CurrentProject => _currentProject;
    public override User CurrentUser => _currentUser;
    public override IPlugInHost PlugInHost { get; set; }
    public override RuntimeAppBaseHostOptions Options => _options;
    public override DataCacheManager CacheManager => _currentProject?.CacheManager;
    public override IInlineImageUrlConverter InlineImageUrlConverter => DesktopResources;
    public override IntPtr MainFormHandle
    {
        get
        {
            var handle = IntPtr.Zero;
            getMainFormHandle(ref handle);
            return handle;
        }
    }
    partial void getMainFormHandle(ref IntPtr handle);
    #endregion

    /// <summary>Sets the signed-in user (null: signed out).</summary>
    public User SetCurrentUser(User user) => _currentUser = user;

    /// <summary>Makes a new, unloaded project object with the desktop's context.</summary>
    public Project ManufactureNewProject() => new(ProjectContext.Create(this));

    /// <summary>Replaces the current project object by a new, unloaded one (after a close).</summary>
    public void RecreateProject()
    {
        ClearProject();
        _currentProject = ManufactureNewProject();
        _bugTrackerModule = new BugTrackerModule(_currentProject, () => CurrentUser);
    }

    /// <summary>
    /// Forgets the signed-in user; the project object stays, with the main form's handlers, to be loaded again (a new
    /// project is opened through it).
    /// </summary>
    public void ClearProject()
    {
        _currentUser = null;
        _bugTrackerModule = new BugTrackerModule(_currentProject, () => CurrentUser);
    }

    /// <summary>Opens a file, folder or URL with the program the system gives it.</summary>
    public void ShellExecute(string fileOrUrl)
    {
        if (string.IsNullOrEmpty(fileOrUrl)) return;
        LogCentral.Current.Info($"Shell-executing '{fileOrUrl}'.");
        Process.Start(new ProcessStartInfo(fileOrUrl) { UseShellExecute = true });
    }

    /// <summary>
    /// Opens the maker's page for an online command (help, shop, introductions) in the browser; returns at once.
    /// </summary>
    public void ExecuteOnlineCommand(string command) => ShellExecute(GetOnlineCommandUrl(command));

    /// <summary>The backend's dispatch address with the command, this program's version and its languages.</summary>
    public string GetOnlineCommandUrl(string command)
    {
        var values = new Dictionary<string, string>
        {
            { "Cmd", command.Trim() },
            { "VersionNo", ApplicationBuildVersion.ToString() },
            { "VersionDate", ApplicationBuildDate.ToString("O", CultureInfo.InvariantCulture) },
            { "CurrentCulture", CultureInfo.CurrentCulture.Name },
            { "CurrentUICulture", CultureInfo.CurrentUICulture.Name },
        };
        return BackendDispatchUrlHelper.DispatchUrl + "?" +
               string.Join("&", values.Select(v => v.Key + "=" + HttpUtility.UrlEncode(v.Value)));
    }

    /// <summary>Remembers a finished run for the backend, then hands on what is pending.</summary>
    void ITestRunCompletionNotification.NotifyRunCompleted(TestRun run)
    {
        getRunCompletionOutbox(run.Project).Remember(run.ID, DateTime.UtcNow.Ticks);
        CheckRunCompletions(run.Project);
    }

    /// <summary>
    /// Hands the project's run completions that the backend did not get yet on to it; what fails stays for the next
    /// keep-alive.
    /// </summary>
    public void CheckRunCompletions(Project project)
    {
        var outbox = getRunCompletionOutbox(project);
        if (!outbox.HasPending) return;
        outbox.Deliver((runId, finishedTicks) =>
        {
            try
            {
                return ServerBackendCallerUiHelper.CallServerBackendService(
                    new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>
                    {
                        CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                        MethodName = "GenericAction",
                        InputModel = new GenericActionInfoModel
                        {
                            Action = PredefinedGenericActions.DeliverPendingRunCompletion,
                            Values = new Dictionary<string, string>
                            {
                                { "RunID", runId.ToString(CultureInfo.InvariantCulture) },
                                { "FinishedTicks", finishedTicks.ToString(CultureInfo.InvariantCulture) },
                            }
                        }
                    })?.IsSuccess == true;
            }
            catch (Exception x)
            {
                LogCentral.Current.Warn(x, $"Run completion of run {runId} not delivered.");
                return false;
            }
        }, DateTime.UtcNow);
    }

    private WindowsRunCompletionOutbox getRunCompletionOutbox(Project project) =>
        new(Path.Combine(MiscSettingsFolderPath.FullName, "RunCompletions"), WebServiceManager.Current.ServerUrl ?? string.Empty,
            project.UniqueID, CurrentUser?.ID ?? 0);

    /// <summary>Starts the IPC server through which link openers reach this instance.</summary>
    public void StartIpcCommunicationController() => IpcCommunicationController ??= new IpcCommunicationController();

    /// <summary>Logs an exception and shows it to the user in the error window, on the UI thread.</summary>
    public void NotifyAboutException(Exception error)
    {
        LogCentral.Current.Error("Exception occurred.", error);
        if (IsExiting) return;
        var owner = GetIntelligentActiveForm();
        void show()
        {
            using var form = new Helper.ErrorForm(error);
            form.ShowDialog(owner);
        }
        if (owner is { InvokeRequired: true }) owner.Invoke((Action)show);
        else show();
    }

    #region IFrontendEnvironment
    /// <summary>
    /// A setting from, in this order: the command line (<c>key=value</c>), the program's appSettings,
    /// the user's stored settings.
    /// </summary>
    public string GetValue(string key)
    {
        var fromCommandLine = new SybeNixCommandLineInfo(this).NameValuePairs.FirstOrDefault(v => v.Key.EqualsNoCase(key)).Value;
        if (!string.IsNullOrEmpty(fromCommandLine)) return fromCommandLine;
        var fromAppSettings = FlexibleConfigurationManager.AppSettings[key];
        if (!string.IsNullOrEmpty(fromAppSettings)) return fromAppSettings;
        return PersistanceHelper.RestoreValue(key)?.ToString() ?? string.Empty;
    }

    public void SetValue(string key, string value)
    {
        PersistanceHelper.SaveValue(key, value);
        PersistanceHelper.Storage.Flush();
    }
    #endregion

    #region IPlugInHost
    public void Log(string text) => LogCentral.Current.LogInfo(text);
    public void LogError(string text) => LogCentral.Current.LogError(text);
    public void LogWarning(string text) => LogCentral.Current.LogWarn(text);
    public void CheckAsynchronousStopProcessing() { }
    public event EventHandler<EventArgs> StateChanged;
    public void RegisterStateChangedEventHandler(EventHandler<EventArgs> handler) => StateChanged += handler;
    public void UnregisterStateChangedEventHandler(EventHandler<EventArgs> handler) => StateChanged -= handler;
    public object GetObjectByType(string typeName) => GetObjectByType(Type.GetType(typeName, true, true));
    public object GetObjectByType(Type type) =>
        type == GetType() ? this : type == typeof(Project) ? CurrentProject : throw new ArgumentException($"Unknown type '{type}'.", nameof(type));
    public object GetObjectByName(string name) => name?.ToLowerInvariant() switch
    {
        "host" => this,
        "project" => CurrentProject,
        _ => throw new ArgumentException($"Unknown name '{name}'.", nameof(name)),
    };
    #endregion

    protected override void OnStateChanged(HostStateChangedEventArgs args)
    {
        base.OnStateChanged(args);
        StateChanged?.Invoke(this, args);
    }

    /// <summary>Writes the log where the logging configuration of the options' logging switch says, when it is on.</summary>
    protected override void InitializeLogging() => Logging.LogFileManager.Configure();

    /// <summary>Sets up the settings storages, logging and language, then the first project object.</summary>
    public new void InitializeInstance()
    {
        var settingsFolder = MiscSettingsFolderPath.FullName;
        Directory.CreateDirectory(settingsFolder);
        GlobalSettingsFilePathExistsOnStartup = File.Exists(Path.Combine(settingsFolder, "settings.xml"));
        _globalPersistentStorage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(settingsFolder, "settings.xml") };
        _userPersistentStorage = new PersistentXmlFilePairStorage
        {
            FilePath = Path.Combine(settingsFolder, $"settings-{Environment.UserName.ToLowerInvariant()}@{Environment.UserDomainName.ToLowerInvariant()}.xml")
        };
        PersistanceHelper.Storage = _userPersistentStorage;
        MruController = new MruController(_userPersistentStorage, "MruProjects");
        base.InitializeInstance();
        RecreateProject();
    }

    /// <summary>Saves the settings and stops the IPC server and the local web server.</summary>
    public new void ExitInstance()
    {
        IsExiting = true;
        (IpcCommunicationController as IDisposable)?.Dispose();
        _localIisServiceController?.Stop();
        base.ExitInstance();
    }
}

public sealed class MainHostOptions : RuntimeAppBaseHostOptions
{
    public MainHostOptions(RuntimeAppBaseHost host)
        : base(host)
    {
    }
}
