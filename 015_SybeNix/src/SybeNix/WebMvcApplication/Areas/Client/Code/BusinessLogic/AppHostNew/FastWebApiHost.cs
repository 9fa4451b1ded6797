using System;
using System.IO;
using Microsoft.AspNetCore.Http;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.PlugInConnector.Common;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// A light runtime host made for one request or job: it carries one project and one user,
    /// shares the settings storages of the process and hands links to inline images out signed. Backups and copies of the
    /// project go to its folder storage's backup and projects folders.
    /// </summary>
    public sealed class FastWebApiHost : RuntimeAppBaseHost, IBackupEnvironment
    {
        private static readonly object StorageLock = new();
        private static IPersistentPairStorage _globalStorage;
        private static IPersistentPairStorage _userStorage;

        private readonly FastWebApiHostOptions _options;
        private readonly BugTrackerModule _bugTrackerModule;
        private readonly FastWebApiHostInlineImageUrlConverter _inlineImageUrlConverter;
        private Project _currentProject;
        private User _currentUser;

        public FastWebApiHost(IHttpContextAccessor webContext)
            : base(webContext)
        {
            _options = new FastWebApiHostOptions(this);
            _bugTrackerModule = new BugTrackerModule(null, () => _currentUser);
            _inlineImageUrlConverter = new FastWebApiHostInlineImageUrlConverter(this);
        }

        /// <summary>
        /// The settings files are opened once per process; every host after the first reuses them.
        /// </summary>
        public void Initialize()
        {
            lock (StorageLock)
            {
                if (_globalStorage == null)
                {
                    _globalStorage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(MiscSettingsFolderPath.FullName, "settings.xml") };
                    _userStorage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(MiscSettingsFolderPath.FullName, "settings-web.xml") };
                    PersistanceHelper.Storage = _userStorage;
                }
            }
            InitializeInstance();
        }

        public void SetCurrentProject(Project project)
        {
            _currentProject = project;
            _bugTrackerModule.Project = project;
        }

        public void SetCurrentUser(User user) => _currentUser = user;

        public override bool WantParseCommandLine => false;

        public override LinkToDBObjectGenerator LinkToDBObjectGenerator => null;

        public override IPersistentPairStorage GlobalPersistentStorage => _globalStorage;

        public override IPersistentPairStorage UserPersistentStorage => _userStorage;

        public override BugTrackerModuleBase BugTrackerModule => _bugTrackerModule;

        public override Project CurrentProject => _currentProject;

        public override User CurrentUser => _currentUser;

        public override IPlugInHost PlugInHost { get; set; }

        public override RuntimeAppBaseHostOptions Options => _options;

        public override DataCacheManager CacheManager => _currentProject?.CacheManager;

        public override IntPtr MainFormHandle => IntPtr.Zero;

        public override IInlineImageUrlConverter InlineImageUrlConverter => _inlineImageUrlConverter;

        public bool ReloadWebProjectOnFolderPathChange { get; set; }
    }

    public sealed class FastWebApiHostOptions(RuntimeAppBaseHost host) : RuntimeAppBaseHostOptions(host);
}
