/*
 * Serves as the host for the web application, one per AppDomain. Create stores a new instance as
 * the current one, sets up XML settings storage for global and per-user data, and starts
 * background threads; Shutdown later exits that instance. Projects are found lazily by walking the
 * configured search folders. A separate current project, created on demand, backs the bug tracker
 * module, URL placeholder expansion and the name- and type-based object lookups. Online command
 * URLs are built from a fixed dispatch address plus expanded parameters, and inline image paths
 * become session-backed attachment URLs.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using VistaDB;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.DataTypesExtensions;
using Ralvenor.VoyagerLibrary.Common.ExceptionHandling;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common.Settings.Persistence;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Json;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using ZetaLongPaths;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.DataProviders;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.Modules;
using SybeNix.WebMvcApplication.ViewModels.Helper;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.WebMvcApplication.Code.AppHost
{
    /// <summary>
    /// Application wide host instance.
    /// </summary>
    public class WebHost : RuntimeAppBaseHost, IInlineImageUrlConverter
    {
        /// <summary>
        /// Built in the constructor around this host and returned unchanged by Options.
        /// </summary>
        private readonly WebHostOptions _options;
        /// <summary>
        /// Cache for AllAvailableProjects; null means the folder search has not run yet, while an
        /// empty array means it ran and found nothing.
        /// </summary>
        private Project[] _allAvailableProjects;
        private DateTime? _applicationBuildDate;
        private Version _applicationBuildVersion;
        /// <summary>
        /// Starts with a null project in InitializeInstance and is rebuilt around each new project
        /// by createProject.
        /// </summary>
        [NonSerialized]
        private BugTrackerModule _bugTrackerModule;
        /// <summary>
        /// Null until RecreateProject runs, and null again after CloseCurrentProject.
        /// </summary>
        private Project _currentProject;
        private IPersistentPairStorage _globalPersistentStorage;
        private IPersistentPairStorage _userPersistentStorage;
        private CacheHelper _cacheHelper;

        private static void ensureLibraries()
        {
            // Using typeof(VistaDBType) makes the runtime load the VistaDB assembly here, when
            // Create runs.
            LogCentral.Current.Info("Reference: '{0}'.", typeof(VistaDBType));
        }

        /// <summary>
        /// All available projects - looked for in a search folder structure
        /// </summary>
        public Project[] AllAvailableProjects
        {
            get
            {
                // The search runs on first access only, and later changes to the setting or the
                // folders are not picked up.
                if (_allAvailableProjects == null)
                {
                    List<Project> projects = new List<Project>();
                    string projectSearchFolderPaths = FlexibleConfigurationManager.AppSettings["projectSearchFolderPaths"];
                    if (!String.IsNullOrEmpty(projectSearchFolderPaths))
                    {
                        // The setting is a semicolon-separated list, so "C:\a; D:\b" gives two
                        // roots, each trimmed and macro-expanded before the recursive search.
                        string[] projectSearchFolderPathParts = projectSearchFolderPaths.Split(';');
                        foreach (string projectSearchFolderPath in projectSearchFolderPathParts)
                        {
                            string path = LogCentral.ExpandFilePathMacros(projectSearchFolderPath.Trim());
                            doCheckAddProject(new ZlpDirectoryInfo(path), projects);
                        }
                    }
                    // An absent or empty setting still stores an empty array, so the search is not
                    // repeated.
                    _allAvailableProjects = projects.ToArray();
                }
                return _allAvailableProjects;
            }
        }

        /// <summary>
        /// Global xml setting file path existed on startup.
        /// </summary>
        public bool GlobalSettingsFilePathExistsOnStartup { get; private set; }

        /// <summary>
        /// Singleton per AppDomain -instance for the local application or the web application.
        /// </summary>
        public new static WebHost Current
        {
            // Yields null when no instance has been created or the current instance is not a
            // WebHost.
            get { return CurrentInstance as WebHost; }
        }

        /// <summary>
        /// Getter for the cache.
        /// </summary>
        public CacheHelper Cache
        {
            // Creates one CacheHelper on first access and reuses it afterwards.
            get { return _cacheHelper ?? (_cacheHelper = new CacheHelper()); }
        }

        /// <summary>
        /// For the web application, we do not parse the command line.
        /// </summary>
        public override bool WantParseCommandLine
        {
            get { return false; }
        }

        /// <summary>
        /// Global persistent storage - e.g. to save and load data.
        /// </summary>
        public override IPersistentPairStorage GlobalPersistentStorage
        {
            // Null until InitializeInstance has run.
            get { return _globalPersistentStorage; }
        }

        /// <summary>
        /// User persistent storage.
        /// </summary>
        public override IPersistentPairStorage UserPersistentStorage
        {
            get { return _userPersistentStorage; }
        }

        private static string dispatchUrl { get { return "https://www.product-site.example/modules/4.0/Backend/Dispatch.aspx"; } }

        /// <summary>
        /// The version of the application build.
        /// </summary>
        public Version ApplicationBuildVersion
        {
            get
            {
                if (_applicationBuildVersion == null)
                {
                    // If AppVersionInfo.Version is null, the lookup is repeated on the next
                    // access.
                    _applicationBuildVersion = AppVersionInfo.Version;
                }
                return _applicationBuildVersion;
            }
        }

        /// <summary>
        /// The date of the application build, taken from the last write time of the version assembly.
        /// </summary>
        public DateTime ApplicationBuildDate
        {
            get
            {
                if (!_applicationBuildDate.HasValue)
                {
                    // Without an assembly location, the time of the first access is cached and
                    // reported as the build date.
                    if (String.IsNullOrEmpty(AppVersionInfo.Location))
                    {
                        _applicationBuildDate = DateTime.Now;
                    }
                    else
                    {
                        FileInfo fileInfo = new FileInfo(AppVersionInfo.Location);
                        // LastWriteTime is in local time.
                        _applicationBuildDate = fileInfo.LastWriteTime;
                    }
                }
                return _applicationBuildDate.Value;
            }
        }

        #region Constructor ==> Singleton

        /// <summary>
        /// C'tor.
        /// </summary>
        public WebHost()
        {
            _options = new WebHostOptions(this);
        }

        public static void Create()
        {
            // CurrentInstance is assigned before initialization so that Current already resolves
            // to this host while InitializeInstance runs; any earlier instance is replaced without
            // ExitInstance.
            CurrentInstance = new WebHost();
            Current.InitializeInstance();
            ensureLibraries();
        }

        public static void Shutdown()
        {
            var instance = Current;
            // Calling Shutdown before Create does nothing, and CurrentInstance is not cleared
            // here.
            if (instance != null)
            {
                instance.ExitInstance();
            }
        }

        #endregion

        #region Project handling

        private static bool isAllowedProjectFolderPath(ZlpDirectoryInfo folderPath)
        {
            // Reads the "forbiddenProjectNames" setting, a semicolon-separated list of folder
            // names that are skipped together with their whole subtree.
            string projectSearchFolderPaths = FlexibleConfigurationManager.AppSettings["forbiddenProjectNames"];
            if (String.IsNullOrEmpty(projectSearchFolderPaths))
            {
                return true;
            }

            string[] forbiddenProjectNames = projectSearchFolderPaths.Split(';');
            // Names are compared without trimming and ignoring case, so with "bin;obj" the folder
            // "Bin" is excluded. The check covers subfolders only, never the configured root
            // folders themselves.
            bool notContains = forbiddenProjectNames.All(forbiddenName=>String.Compare(forbiddenName, folderPath.Name, StringComparison.OrdinalIgnoreCase) != 0);
            return notContains;
        }

        private void doCheckAddProject(ZlpDirectoryInfo folderPath, ICollection<Project> projects)
        {
            // A missing folder is skipped silently.
            if (folderPath.Exists)
            {
                // Add project
                var projectHelper = new ProjectHelper();
                if (projectHelper.IsValidFolderPath(folderPath))
                {
                    // Each found project gets a CheckOpen handler that always succeeds, and only
                    // then is it loaded from the folder.
                    var project = new Project(ProjectContext.Create(this));
                    project.CheckOpen.Add(projectCheckOpen);
                    project.Load(folderPath);
                    projects.Add(project);
                }

                // Look in sub folders
                ZlpDirectoryInfo[] subDirectories = folderPath.GetDirectories();
                // The recursion continues even below a valid project folder, so nested projects
                // are found as well.
                foreach (var subDirectory in subDirectories)
                {
                    if (!isAllowedProjectFolderPath(subDirectory))
                    {
                        continue;
                    }
                    doCheckAddProject(subDirectory, projects);
                }
            }
        }

        private static void projectCheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

        #endregion

        public void CloseCurrentProject()
        {
            if (_currentProject != null)
            {
                // Only the handler is detached; the bug tracker module keeps its project until
                // createProject replaces it.
                _currentProject.CheckOpen.Remove(currentProjectCheckOpen);

                _currentProject = null;
            }
        }

        public void RecreateProject()
        {
            createProject();
        }

        private void createProject()
        {
            // Close current project
            CloseCurrentProject();

            // The new project is not loaded from any folder, unlike the ones found by
            // doCheckAddProject.
            _currentProject = new Project(ProjectContext.Create(this));
            _currentProject.CheckOpen.Add(currentProjectCheckOpen);

            _bugTrackerModule = new BugTrackerModule(_currentProject);
        }

        protected override void InitializeInstance()
        {
            _bugTrackerModule = new BugTrackerModule(null);

            // Global savings
            FileInfo fileInfo = new FileInfo(ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, "settings.xml"));
            // Existence is recorded before the storage object is created, so the flag reflects the
            // state at startup.
            GlobalSettingsFilePathExistsOnStartup = fileInfo.Exists;
            _globalPersistentStorage = new PersistentXmlFilePairStorage { FilePath = fileInfo.FullName };

            // User prefs
            _userPersistentStorage = new PersistentXmlFilePairStorage { FilePath = new FileInfo(ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, String.Format("settings-{0}@{1}.xml", Environment.UserName.ToLowerInvariant(), Environment.UserDomainName.ToLowerInvariant()))).FullName };
            // Both storages and this helper are set before base.InitializeInstance runs, so they
            // are already assigned during it.
            PersistanceHelper.Storage = UserPersistentStorage;

            // Background threads start only after the base initialization has finished.
            base.InitializeInstance();

            // Startup background threads
            ThreadPoolManager.Start();
        }

        private static void currentProjectCheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

        public override void NotifyAboutException(Exception x)
        {
        }

        /// <summary>
        /// Gets the fully expanded URL to open the remote support subscription page.
        /// </summary>
        /// <returns>The fully expanded URL to open the remote support subscription page.</returns>
        public string GetRemoteSupportUrl()
        {
            // Builds the URL through GetOnlineCommandUrl with the command "CmdRemoteSupport".
            string getRemoteSupportUrl = GetOnlineCommandUrl("CmdRemoteSupport");
            return getRemoteSupportUrl;
        }

        /// <summary>
        /// Gets the fully expanded online command URL.
        /// </summary>
        /// <param name="command">The online command to use.</param>
        /// <returns>The fully expanded online command URL.</returns>
        public string GetOnlineCommandUrl(string command)
        {
            // Compute URL
            string onlineCommandUrl = String.Format("{0}?Cmd={1}&{{DefaultAppParams}}", dispatchUrl, command.Trim());

            // Expand {DefaultAppParams}
            onlineCommandUrl = ExpandCommonUrlParameters(onlineCommandUrl);

            // Expand project paths, e.g. {Project.SettingsFolderUri}
            if (CurrentProject != null)
            {
                // With no current project, project placeholders such as
                // {Project.SettingsFolderUri} stay in the URL unexpanded.
                onlineCommandUrl = CurrentProject.CompletePaths(onlineCommandUrl);
            }

            // Done.
            return onlineCommandUrl;
        }

        /// <summary>
        /// Expands the common URL parameter pseudo like {DefaultAppParams}.
        /// </summary>
        /// <param name="url">URL with pseudo URL-parameters.</param>
        /// <returns>Url with expanded common URL parameter pseudo.</returns>
        public string ExpandCommonUrlParameters(string url)
        {
            // Null or empty input is returned as it came.
            if (!String.IsNullOrEmpty(url))
            {
                // With the parameter set built by CommonUrlParameters, the placeholder is replaced
                // by an empty string, so "?Cmd=Foo&{DefaultAppParams}" ends as "?Cmd=Foo&".
                return url.Replace("{DefaultAppParams}", CommonUrlParameters);
            }
            return url;
        }

        #region Web Server Controller Logging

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
        #endregion

        #region IResourceTextHost members

        public object GetObjectByType(string typeName)
        {
            // Type.GetType(typeName, throwOnError, ignoreCase)
            return GetObjectByType(Type.GetType(typeName, true, true));
        }

        public object GetObjectByType(Type type)
        {
            // Only an exact runtime type match returns the host, and requesting Project may return
            // null when no project is open.
            if (type == GetType())
            {
                return this;
            }
            // else
            if (type == typeof(Project))
            {
                return CurrentProject;
            }
            // else
            throw new Exception(String.Format("Unknown type for GetObjectByType(): '{0}'.", type));
        }

        public object GetObjectByName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            // else
            switch (name.ToLowerInvariant())
            {
                case "host":
                    return this;

                case "project":
                    return CurrentProject;

                case "mainform":
                    return null;

                // "webserviceproxy" is listed but falls through to the default and throws like any
                // unknown name.
                case "webserviceproxy":
                default: throw new Exception(String.Format("Unknown name for GetObjectByName(): '{0}'.", name));
            }
        }

        #endregion

        public override object ExecuteMethod(string methodName, params object[] arguments)
        {
            // The method name is compared case-sensitively; a missing first argument throws, and a
            // non-string first argument becomes a null template.
            if (methodName == "ExpandCommonBugTrackerPlaceHolders")
            {
                string template = arguments[0] as string;
                // Expansion uses CurrentProject, which may be null.
                string result = new ProjectController(CurrentProject).ExpandCommonBugTrackerPlaceHolders(template);
                return result;
            }
            // else
            throw new ArgumentException(String.Format("Invalid method '{0}' to call.", methodName), "methodName");
        }

        #region IInlineImageUrlConverter Members

        public override IInlineImageUrlConverter InlineImageUrlConverter
        {
            get { return this; }
        }

        string IInlineImageUrlConverter.MapPath(string folderPath)
        {
            // The folder path is kept in the inline image session, and only the returned id goes
            // into the URL.
            string id = InlineImageSessionHelper.PutToInlineImageSession(folderPath);
            // The tilde is resolved to the application root, which gives a URL to
            // "/Attachment/GetInlineImage" with the id as its "id" parameter.
            string ret = new QueryString(PageBase.ReplaceTildeComplete("~/Attachment/GetInlineImage"), false).SetParameter("id", id).AllUrl;
            return ret;
        }

        #endregion

        public override BugTrackerModuleBase BugTrackerModule
        {
            get { return _bugTrackerModule; }
        }

        /// <summary>
        /// The common URL parameters.
        /// </summary>
        public string CommonUrlParameters
        {
            get
            {
                // Every entry would become key=URL-encoded value, joined by "&"; as the dictionary
                // is filled here, it stays empty and the result is always String.Empty.
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                // Concat complete parameterUrl string
                string ret = String.Empty;
                foreach (string key in parameters.Keys)
                {
                    if (!String.IsNullOrEmpty(ret))
                    {
                        ret += "&";
                    }
                    string value = ConvertHelper.ToString(parameters[key]);
                    ret += String.Format("{0}={1}", key, PathHelper.UrlEncode(value));
                }
                return ret;
            }
        }

        public override Project CurrentProject
        {
            get { return _currentProject; }
        }

        public override RuntimeAppBaseHostOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// DataCacheManager object Property.
        /// </summary>
        public override DataCacheManager CacheManager
        {
            // This host exposes no data cache manager and returns null.
            get { return null; }
        }

        public override IntPtr MainFormHandle
        {
            // There is no main window, so a zero handle is returned.
            get { return IntPtr.Zero; }
        }
    }
}
