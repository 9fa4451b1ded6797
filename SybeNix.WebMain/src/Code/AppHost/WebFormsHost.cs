using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.AppVersion;
using SybeNix.BuiltInReportsLibrary;
using SybeNix.PlugInConnector.Common;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMain.Code.Modules;

namespace SybeNix.WebMain.Code.AppHost
{
    /// <summary>
    /// The runtime host of one browser session: created when the session starts and kept in it, it holds
    /// the session's project and its bug tracker module. The settings files are shared by all sessions.
    /// </summary>
    public sealed class WebFormsHost : RuntimeAppBaseHost
    {
        private const string SessionKey = "SybeNix.WebMain.WebFormsHost";
        private static readonly object StorageLock = new object();
        private static IPersistentPairStorage _globalStorage;
        private static IPersistentPairStorage _userStorage;

        private readonly WebFormsHostOptions _options;
        private BugTrackerModule _bugTrackerModule;
        private Project _currentProject;
        private Project[] _allAvailableProjects;
        private BuiltInReportCentral _builtInReportCentral;

        private WebFormsHost()
            : base(null)
        {
            _options = new WebFormsHostOptions(this);
            _bugTrackerModule = new BugTrackerModule(null);
        }

        /// <summary>
        /// The host of the current request's session; null outside a session.
        /// </summary>
        public static WebFormsHost Current => HttpContext.Current?.Session?[SessionKey] as WebFormsHost;

        /// <summary>
        /// Creates the host of the current session.
        /// </summary>
        public static void Create()
        {
            var host = new WebFormsHost();
            HttpContext.Current.Session[SessionKey] = host;
            host.InitializeInstance();
        }

        /// <summary>
        /// Closes the current session's project and ends its host.
        /// </summary>
        public static void Shutdown()
        {
            var host = Current;
            if (host == null)
                return;

            host.CloseCurrentProject();
            host.ExitInstance();
            HttpContext.Current.Session.Remove(SessionKey);
        }

        protected override void InitializeInstance()
        {
            lock (StorageLock)
            {
                if (_globalStorage == null)
                {
                    _globalStorage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(MiscSettingsFolderPath.FullName, "settings.xml") };
                    _userStorage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(MiscSettingsFolderPath.FullName, "settings-webforms.xml") };
                    PersistanceHelper.Storage = _userStorage;
                }
            }

            base.InitializeInstance();
        }

        /// <summary>
        /// The projects below the folders of the "projectSearchFolderPaths" setting (';'-separated), else below
        /// the projects folder; searched once for the session. Each is read as the web server lists it, by a quick load:
        /// a project not yet upgraded is listed too, and the clean-up of a normal load (which needs the current schema) waits
        /// for the sign-in.
        /// </summary>
        public Project[] AllAvailableProjects
        {
            get
            {
                if (_allAvailableProjects == null)
                {
                    var projects = new List<Project>();
                    var searchFolderPaths = FlexibleConfigurationManager.AppSettings["projectSearchFolderPaths"];
                    var roots = string.IsNullOrWhiteSpace(searchFolderPaths)
                        ? new[] { ProjectsFolder.FullName }
                        : searchFolderPaths.Split(';').Select(path => LogCentral.ExpandFilePathMacros(path.Trim()));
                    foreach (var root in roots)
                        addProjects(new DirectoryInfo(root), projects);
                    _allAvailableProjects = projects.ToArray();
                }

                return _allAvailableProjects;
            }
        }

        private void addProjects(DirectoryInfo folder, ICollection<Project> projects)
        {
            if (!folder.Exists)
                return;

            if (new ProjectHelper().IsValidFolderPath(folder))
            {
                var project = new Project(ProjectContext.Create(this));
                project.CheckOpen.Add(projectCheckOpen);
                project.Load(folder, ProjectLoadMode.Quick);
                projects.Add(project);
            }

            foreach (var subFolder in folder.GetDirectories())
                addProjects(subFolder, projects);
        }

        private static void projectCheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

        /// <summary>
        /// Replaces the current project by a new one, not yet loaded, and binds the bug tracker module to it.
        /// </summary>
        public void RecreateProject()
        {
            CloseCurrentProject();
            _currentProject = new Project(ProjectContext.Create(this));
            _currentProject.CheckOpen.Add(projectCheckOpen);
            _bugTrackerModule = new BugTrackerModule(_currentProject);
        }

        public void CloseCurrentProject()
        {
            if (_currentProject == null)
                return;

            _currentProject.CheckOpen.Remove(projectCheckOpen);
            if (_currentProject.IsLoaded)
                _currentProject.Close(null, false);
            _currentProject = null;
            _bugTrackerModule = new BugTrackerModule(null);
        }

        public Version ApplicationBuildVersion => AppVersionInfo.Version;

        /// <summary>
        /// The last write time of the version assembly.
        /// </summary>
        public DateTime ApplicationBuildDate => string.IsNullOrEmpty(AppVersionInfo.Location) ? DateTime.Now : new FileInfo(AppVersionInfo.Location).LastWriteTime;

        /// <summary>
        /// The remote support page, from the "remoteSupportUrl" setting.
        /// </summary>
        public string GetRemoteSupportUrl() => FlexibleConfigurationManager.AppSettings["remoteSupportUrl"];

        public BuiltInReportCentral BuiltInReportCentral => _builtInReportCentral ??= new BuiltInReportCentral(this);

        public override bool WantParseCommandLine => false;

        public override LinkToDBObjectGenerator LinkToDBObjectGenerator => null;

        public override IPersistentPairStorage GlobalPersistentStorage => _globalStorage;

        public override IPersistentPairStorage UserPersistentStorage => _userStorage;

        public override BugTrackerModuleBase BugTrackerModule => _bugTrackerModule;

        public override Project CurrentProject => _currentProject;

        /// <summary>
        /// The user who signed in to the current project.
        /// </summary>
        public override User CurrentUser
            => _currentProject?.IsLoaded == true && !string.IsNullOrEmpty(_currentProject.Settings.CurrentUserSamName)
                ? _currentProject.UserManager.GetUserBySamName(_currentProject.Settings.CurrentUserSamName)
                : null;

        public override IPlugInHost PlugInHost { get; set; }

        public override RuntimeAppBaseHostOptions Options => _options;

        public override DataCacheManager CacheManager => _currentProject?.CacheManager;

        public override IntPtr MainFormHandle => IntPtr.Zero;

        public override IInlineImageUrlConverter InlineImageUrlConverter => null;
    }

    public sealed class WebFormsHostOptions : RuntimeAppBaseHostOptions
    {
        public WebFormsHostOptions(RuntimeAppBaseHost host)
            : base(host)
        {
        }
    }
}
