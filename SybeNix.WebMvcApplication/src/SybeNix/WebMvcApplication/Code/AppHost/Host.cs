/*
 * Acts as the web application's host, a single current instance set up by Create and torn down by
 * Shutdown. Initialization builds a bug tracker module, global and per-user XML settings storage
 * in the misc settings folder, then runs the base initialization and starts the thread pool.
 * Projects are found lazily by walking configured search folders recursively and skipping
 * forbidden folder names. One current project can be created or closed, and re-creating it also
 * rebuilds the bug tracker module around it. Online command URLs combine a dispatch address,
 * common parameters and the current project's path completion, and inline image paths become
 * session-backed attachment URLs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VistaDB;
using RalvenorLongPaths;
using SybeNix.AppVersion;
using SybeNix.PlugInConnector.Common;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.Modules;
using SybeNix.WebMvcApplication.ViewModels.Helper;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;

namespace SybeNix.WebMvcApplication.Code.AppHost
{
    /// <summary>
    /// The host is also its own inline image URL converter, which InlineImageUrlConverter returns.
    /// </summary>
    public class Host : Runtime.Code.AppHost.Host, IInlineImageUrlConverter
    {
        readonly HostOptions _options;
        Project[] _allAvailableProjects;
        DateTime? _applicationBuildDate;
        Version _applicationBuildVersion;
        /// <summary>
        /// Excluded from serialization by the runtime; InitializeInstance sets it with no project,
        /// and createProject replaces it.
        /// </summary>
        [NonSerialized] BugTrackerModule _bugTrackerModule;
        /// <summary>
        /// Null until createProject runs; CloseCurrentProject sets it back to null.
        /// </summary>
        Project _currentProject;
        IPersistentPairStorage _globalPersistentStorage;
        IPersistentPairStorage _userPersistentStorage;
        CacheHelper _cacheHelper;

        public Host()
        {
            // The options keep a reference to this host, and since they are made here, Options is
            // never null after construction.
            _options = new HostOptions(this);
        }

        static void ensureLibraries()
        {
            // VistaDB: do nothing, but reference one class here 
            //          so that the runtime loads the VistaDB dll.
            LogCentral.Current.Info("Reference: '{0}'.", typeof (VistaDBType));
        }

        /// <summary>
        /// when adding new project paths here, also restart web server -> or reset in Visual Studio on web server
        /// </summary>
        public Project[] AllAvailableProjects
        {
            get
            {
                // The search runs once per host instance and its result is cached; a missing or
                // empty setting caches an empty array.
                if (_allAvailableProjects == null)
                {
                    var projects = new List<Project>();

                    var projectSearchFolderPathsString = FlexibleConfigurationManager.AppSettings["projectSearchFolderPaths"];
                    if (!string.IsNullOrEmpty(projectSearchFolderPathsString))
                    {
                        // A value such as "a;b" gives two root folders, each with its file path
                        // macros expanded before the recursive walk.
                        var projectSearchFolderPaths = projectSearchFolderPathsString.Split(new[] {';'});
                        foreach (var projectSearchFolderPath in projectSearchFolderPaths)
                        {
                            var projectsRootFolder = LogCentral.ExpandFilePathMacros(projectSearchFolderPath);
                            // A root that does not exist adds nothing, because doCheckAddProject
                            // checks Exists first.
                            doCheckAddProject(new ZlpDirectoryInfo(projectsRootFolder), projects);
                        }
                    }

                    _allAvailableProjects = projects.ToArray();
                }

                return _allAvailableProjects;
            }
        }

        /// <summary>
        /// Gibt an, ob bei Start der Anwendung bereits die Datei
        /// mit den globalen Einstellungen vorhanden war oder nicht.
        /// Diese Datei wird ggf. im Laufe des Programms erzeugt.
        /// </summary>
        public bool GlobalSettingsFilePathExistsOnStartup { get; private set; }

        public override bool IsLoggingActivated => throw new NotImplementedException();

        /// <summary>
        /// Gibt die aktuelle Instanz (Host) des Programms zurück.
        /// </summary>
        /// <value>Aktuelle Instanz</value>
        public new static Host Current => CurrentInstance as Host;

        /// <summary>
        /// Der vom Host zentral bereitgestellte Cache.
        /// </summary>
        public CacheHelper Cache => _cacheHelper ?? (_cacheHelper = new CacheHelper());

        /// <summary>
        /// Both stay null until InitializeInstance assigns them.
        /// </summary>
        public override IPersistentPairStorage GlobalPersistentStorage => _globalPersistentStorage;
        public override IPersistentPairStorage UserPersistentStorage => _userPersistentStorage;

        static string dispatchUrl => "https://www.dispatch-host.example/modules/1.0/Backend/Dispatch.aspx";

        public Version ApplicationBuildVersion
        {
            get
            {
                if (_applicationBuildVersion == null)
                {
                    _applicationBuildVersion = AppVersionInfo.Version;
                }

                return _applicationBuildVersion;
            }
        }

        public DateTime ApplicationBuildDate
        {
            get
            {
                // With no location, the time of the first read is used; otherwise it is that
                // file's last write time. Either way the value stays fixed after the first call.
                if (!_applicationBuildDate.HasValue)
                {
                    if (string.IsNullOrEmpty(AppVersionInfo.Location))
                    {
                        _applicationBuildDate = DateTime.Now;
                    }
                    else
                    {
                        var fileInfo = new FileInfo(AppVersionInfo.Location);
                        _applicationBuildDate = fileInfo.LastWriteTime;
                    }
                }

                return _applicationBuildDate.Value;
            }
        }

        /// <summary>
        /// Null until InitializeInstance creates the module.
        /// </summary>
        public override BugTrackerModuleBase BugTrackerModule => _bugTrackerModule;

        public string CommonUrlParameters
        {
            get
            {
                var parms = new Dictionary<string, object>();

                var result = string.Empty;
                foreach (var key in parms.Keys)
                {
                    // The separator goes only before the second and later pairs, so two keys give
                    // "a=1&b=2", with each value URL-encoded.
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += "&";
                    }
                    result += key + "=" + PathHelper.UrlEncode(ConvertHelper.ToString(parms[key]));
                }
                return result;
            }
        }

        public override Project CurrentProject => _currentProject;

        public override IPlugInHost PlugInHost
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override Runtime.Code.AppHost.HostOptions Options => _options;

        public override DataCacheManager CacheManager => null;

        public override IntPtr MainFormHandle => IntPtr.Zero;

        /// <summary>
        /// CurrentInstance has to be set before InitializeInstance is called, because Current reads
        /// it and would otherwise be null.
        /// </summary>
        public static void Create()
        {
            CurrentInstance = new Host();
            Current.InitializeInstance();

            ensureLibraries();
        }

        /// <summary>
        /// Does nothing when no host was ever created.
        /// </summary>
        public static void Shutdown()
        {
            var host = Current;
            host?.ExitInstance();
        }

        /// <summary>
        /// Only the folder's own name is compared, ignoring case, so a setting of "Backup;Temp"
        /// rejects a subfolder named "temp". A missing setting allows every folder.
        /// </summary>
        static bool isAllowedProjectFolderPath(ZlpDirectoryInfo folderPath)
        {
            var forbiddenProjectNamesString = FlexibleConfigurationManager.AppSettings["forbiddenProjectNames"];
            if (string.IsNullOrEmpty(forbiddenProjectNamesString)) return true;
            var forbiddenProjectNames = forbiddenProjectNamesString.Split(new[] { ';' });
            return forbiddenProjectNames.All(forbiddenName => string.Compare(forbiddenName, folderPath.Name, StringComparison.OrdinalIgnoreCase) != 0);
        }

        /// <summary>
        /// Depth-first search in which a folder is added before its subfolders. Subfolders of a
        /// valid project are still searched, so nested projects are found. The forbidden-name
        /// filter applies only to subfolders, not to the folder passed in.
        /// </summary>
        static void doCheckAddProject(ZlpDirectoryInfo folderPath, ICollection<Project> projects)
        {
            if (folderPath.Exists)
            {
                var projectHelper = new ProjectHelper();
                if (projectHelper.IsValidFolderPath(folderPath))
                {
                    var project = new Project();
                    // The handler is attached before Load, so a CheckOpen raised while loading
                    // already has a handler to answer it.
                    project.CheckOpen += projectCheckOpen;
                    project.Load(folderPath);
                    projects.Add(project);
                }

                foreach (var subdirectory in folderPath.GetDirectories())
                {
                    if (!isAllowedProjectFolderPath(subdirectory)) continue;
                    doCheckAddProject(subdirectory, projects);
                }
            }
        }

        static void projectCheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

        /// <summary>
        /// Only detaches the handler and drops the host's reference. The bug tracker module keeps
        /// its project until createProject replaces it.
        /// </summary>
        public void CloseCurrentProject()
        {
            if (_currentProject != null)
            {
                _currentProject.CheckOpen -= currentProjectCheckOpen;
                _currentProject = null;
            }
        }

        public void RecreateProject()
        {
            createProject();
        }

        /// <summary>
        /// Closing first detaches the old project's handler. The new project is not loaded here,
        /// and the bug tracker module is rebuilt around it.
        /// </summary>
        void createProject()
        {
            CloseCurrentProject();

            _currentProject = new Project();
            _currentProject.CheckOpen += currentProjectCheckOpen;

            _bugTrackerModule = new BugTrackerModule(_currentProject);
        }

        protected override void InitializeInstance()
        {
            // No project exists yet, so the module starts without one.
            _bugTrackerModule = new BugTrackerModule(null);

            var fileInfo = new FileInfo(ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, "settings.xml"));
            // This is checked before any storage exists, so the flag reflects the state at
            // startup.
            GlobalSettingsFilePathExistsOnStartup = fileInfo.Exists;

            _globalPersistentStorage = new PersistentXmlFilePairStorage();
            ((PersistentXmlFilePairStorage) GlobalPersistentStorage).FilePath = fileInfo.FullName;

            _userPersistentStorage = new PersistentXmlFilePairStorage();
            ((PersistentXmlFilePairStorage) UserPersistentStorage).FilePath =
                new FileInfo(ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName,
                    $"settings-{Environment.UserName.ToLowerInvariant()}@{Environment.UserDomainName.ToLowerInvariant()}.xml")).FullName;

            // persistance settings implementierung
            PersistanceHelper.Storage = UserPersistentStorage;

            base.InitializeInstance();

            ThreadPoolManager.Start();
        }

        static void currentProjectCheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

        public override void NotifyAboutException(Exception x)
        {
        }

        public override Process ShellExecute(string url)
        {
            throw new NotImplementedException();
        }

        public string GetRemoteSupportUrl()
        {
            return GetOnlineCommandUrl("CmdRemoteSupport");
        }

        /// <summary>
        /// The doubled braces leave a literal {DefaultAppParams} placeholder, which
        /// ExpandCommonUrlParameters replaces. The command is trimmed, so a null command throws.
        /// Path completion is applied only while a project is current.
        /// </summary>
        public string GetOnlineCommandUrl(string command)
        {
            var url = $"{dispatchUrl}?Cmd={command.Trim()}&{{DefaultAppParams}}";
            url = ExpandCommonUrlParameters(url);
            if (CurrentProject != null) url = CurrentProject.CompletePaths(url);
            return url;
        }

        public string ExpandCommonUrlParameters(string url)
        {
            // Null or empty input comes back unchanged; otherwise every occurrence of the
            // placeholder is replaced.
            return !string.IsNullOrEmpty(url) ? url.Replace("{DefaultAppParams}", CommonUrlParameters) : url;
        }

        public void Log(string text)
        {
            LogCentral.Current.LogInfo(text);
        }

        public void LogWarning(string text)
        {
            LogCentral.Current.LogWarn(text);
        }

        public void LogError(string text)
        {
            LogCentral.Current.LogError(text);
        }

        public void CheckAsyncStopProcessing()
        {
        }

        /// <summary>
        /// The lookup throws on an unknown name and ignores case.
        /// </summary>
        public object GetObjectByType(string typeName)
        {
            return GetObjectByType(Type.GetType(typeName, true, true));
        }

        /// <summary>
        /// Matches only this instance's exact runtime type or Project, and the Project case can
        /// return null when no project is current.
        /// </summary>
        public object GetObjectByType(Type type)
        {
            if (type == GetType()) return this;
            if (type == typeof (Project)) return CurrentProject;
            throw new Exception($"Unknown type for GetObjectByType(): '{type}'.");
        }

        public object GetObjectByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Names are matched without regard to case. "mainform" always yields null, and
            // "webserviceproxy" throws like any unknown name.
            switch (name.ToLowerInvariant())
            {
                case "host":
                    return this;
                case "project":
                    return CurrentProject;
                case "mainform":
                    return null;
                case "webserviceproxy":
                default:
                    throw new Exception($"Unknown name for GetObjectByName(): '{name}'.");
            }
        }

        public override object ExecuteMethod(string methodName, params object[] arguments)
        {
            // Only this exact, case-sensitive name is handled. An empty argument array throws, and
            // a non-string first argument is passed on as null.
            if (methodName == "ExpandCommonBugTrackerPlaceHolders")
                return new ProjectController(CurrentProject).ExpandCommonBugTrackerPlaceHolders(arguments[0] as string);
            throw new ArgumentException($"Invalid method '{methodName}' to call.", nameof(methodName));
        }

        public override IInlineImageUrlConverter InlineImageUrlConverter => this;

        string IInlineImageUrlConverter.MapPath(string folderPath)
        {
            // The folder path goes into the session and only its id appears in the URL, which is
            // the tilde-resolved Attachment/GetInlineImage address with an id query parameter.
            var id = InlineImageSessionHelper.PutToInlineImageSession(folderPath);
            var imageUrl = new QueryString(PageBase.ReplaceTildeComplete("~/Attachment/GetInlineImage"))
                                .SetParameter("id", id)
                                .AllUrl;
            return imageUrl;
        }
    }
}
