/*
 * Wraps FolderStorageImplementation so that each folder is worked out once. A property reads its
 * field and, on a miss, asks the implementation and stores the result until FlushCache clears it.
 * Resource folders are cached per language in a ConcurrentDictionary keyed by the host's
 * UsedUILanguage2. The implementation resolves its own dependencies directly rather than through
 * these caches, so a first read can recompute shared folders such as
 * CurrentUserStorageBaseFolderPath. Cached values do not follow later config, command-line or disk
 * changes until FlushCache runs; FillCache reads every property to fill all fields at once.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

using Ralvenor.VoyagerLibrary.Core.Logging;

using SybeNix.AppVersion;
using SybeNix.Runtime.Code.AppHost;


namespace SybeNix.Runtime.Code.FolderStorages
{
    public class FolderStorageManager
    {
        /// <summary>
        /// Created in the constructor with this manager as owner; it reaches the host only through
        /// Owner.Host.
        /// </summary>
        private readonly FolderStorageImplementation _impl;

        // Cache fields ----------------------------
        private DirectoryInfo _cacheForApplicationPlugInsFolder;
        private DirectoryInfo _cacheForApplicationsFolder;
        private DirectoryInfo _cacheForCurrentUserStorageBaseFolderPath;
        private DirectoryInfo _cacheForMiscSettingsFolderPath;
        private DirectoryInfo _cacheForPackagingFolder;
        private DirectoryInfo _cacheForBackupFolder;
        private DirectoryInfo _cacheForProjectsFolder;
        private DirectoryInfo _cacheForResourcesBaseFolder;
        private DirectoryInfo _cacheForRootInstallationFolder;
        private DirectoryInfo _cacheForStationaryFirstStartFolder;
        private DirectoryInfo _cacheForStationaryFolder;
        private DirectoryInfo _cacheForStationaryNewBlankFolder;
        private DirectoryInfo _cacheForStationaryNewFolder;
        private DirectoryInfo _cacheForLocalTemporaryResourcesFolder;

        private DirectoryInfo _cacheForDownloadedDynamicCodeBaseFolderPath;
        private DirectoryInfo _cacheForLogFilesFolder;
        private DirectoryInfo _cacheForChromiumCacheFolder;
        // per-language folder cache
        private readonly ConcurrentDictionary<string, DirectoryInfo> _resourceFolders = new ConcurrentDictionary<string, DirectoryInfo>();
        // -----------------------------------------

        public FolderStorageManager(RuntimeAppBaseHost host)
        {
            this.Host = host;
            // Host is set before the implementation is built; the implementation only stores the
            // owner in its constructor, so the assignment order is not needed for construction.
            _impl = new FolderStorageImplementation(host, this);
        }

        /// <summary>
        /// Every cached property follows this pattern: a null field means not yet resolved. A null
        /// result would not be stored and would be asked for again on the next read.
        /// </summary>
        public DirectoryInfo LogFilesFolder =>
            _cacheForLogFilesFolder ?? (_cacheForLogFilesFolder = _impl.LogFilesFolder);

        public RuntimeAppBaseHost Host { get; }

        public DirectoryInfo DownloadedDynamicCodeBaseFolderPath =>
            _cacheForDownloadedDynamicCodeBaseFolderPath ?? (_cacheForDownloadedDynamicCodeBaseFolderPath = _impl.DownloadedDynamicCodeBaseFolderPath);

        public DirectoryInfo CurrentUserStorageBaseFolderPath =>
            _cacheForCurrentUserStorageBaseFolderPath ?? (_cacheForCurrentUserStorageBaseFolderPath = _impl.CurrentUserStorageBaseFolderPath);

        public DirectoryInfo ProjectsFolder =>
            _cacheForProjectsFolder ?? (_cacheForProjectsFolder = _impl.ProjectsFolder);

        public DirectoryInfo RootInstallationFolder =>
            _cacheForRootInstallationFolder ?? (_cacheForRootInstallationFolder = _impl.RootInstallationFolder);

        public DirectoryInfo StationaryFolder =>
            _cacheForStationaryFolder ?? (_cacheForStationaryFolder = _impl.StationaryFolder);

        public DirectoryInfo ApplicationPlugInsFolder =>
            _cacheForApplicationPlugInsFolder ?? (_cacheForApplicationPlugInsFolder = _impl.ApplicationPlugInsFolder);

        public DirectoryInfo ChromiumCacheFolder =>
            _cacheForChromiumCacheFolder ?? (_cacheForChromiumCacheFolder = _impl.ChromiumCacheFolder);

        public DirectoryInfo ApplicationsFolder =>
            _cacheForApplicationsFolder ?? (_cacheForApplicationsFolder = _impl.ApplicationsFolder);

        /// <summary>
        /// Keyed by the current language, so switching UsedUILanguage2 resolves a new entry without
        /// a flush, and older entries stay until FlushCache. Under concurrent first reads, GetOrAdd
        /// may run the factory more than once.
        /// </summary>
        public DirectoryInfo ResourcesFolder =>
            _resourceFolders.GetOrAdd(Host.UsedUILanguage2, _impl.GetResourcesFolder);

        public DirectoryInfo ResourcesBaseFolder =>
            _cacheForResourcesBaseFolder ?? (_cacheForResourcesBaseFolder = _impl.ResourcesBaseFolder);

        public DirectoryInfo MiscSettingsFolderPath =>
            _cacheForMiscSettingsFolderPath ?? (_cacheForMiscSettingsFolderPath = _impl.MiscSettingsFolderPath);

        public DirectoryInfo PackagingFolder => _cacheForPackagingFolder ?? (_cacheForPackagingFolder = _impl.PackagingFolder);

        public DirectoryInfo BackupFolder => _cacheForBackupFolder ?? (_cacheForBackupFolder = _impl.BackupFolder);

        public DirectoryInfo StationaryNewFolder => _cacheForStationaryNewFolder ?? (_cacheForStationaryNewFolder = _impl.StationaryNewFolder);

        public DirectoryInfo StationaryNewBlankFolder => _cacheForStationaryNewBlankFolder ?? (_cacheForStationaryNewBlankFolder = _impl.StationaryNewBlankFolder);

        /// <summary>
        /// Not cached; each read goes to the host flag.
        /// </summary>
        public bool PerformFirstStartOperations => _impl.PerformFirstStartOperations;

        public DirectoryInfo StationaryFirstStartFolder => _cacheForStationaryFirstStartFolder ?? (_cacheForStationaryFirstStartFolder = _impl.StationaryFirstStartFolder);

        public DirectoryInfo LocalTemporaryResourcesFolder => _cacheForLocalTemporaryResourcesFolder ?? (_cacheForLocalTemporaryResourcesFolder = _impl.LocalTemporaryResourcesFolder);

        /// <summary>
        /// Clears every cached field and the per-language dictionary, so the next read of each
        /// property resolves again against current settings and disk.
        /// </summary>
        public void FlushCache()
        {
            _cacheForProjectsFolder = null;
            _cacheForRootInstallationFolder = null;
            _cacheForStationaryFolder = null;
            _cacheForApplicationPlugInsFolder = null;
            _cacheForApplicationsFolder = null;
            _resourceFolders.Clear();
            _cacheForResourcesBaseFolder = null;
            _cacheForMiscSettingsFolderPath = null;
            _cacheForPackagingFolder = null;
            _cacheForBackupFolder = null;
            _cacheForStationaryNewFolder = null;
            _cacheForStationaryNewBlankFolder = null;
            _cacheForStationaryFirstStartFolder = null;
            _cacheForLocalTemporaryResourcesFolder = null;
            _cacheForDownloadedDynamicCodeBaseFolderPath = null;
            _cacheForCurrentUserStorageBaseFolderPath = null;
            _cacheForLogFilesFolder = null;
            _cacheForChromiumCacheFolder = null;
        }

        public void FillCache()
        {
            // Reading each property fills its cache and runs any folder checks or creation its
            // resolver performs.
            var list = new List<DirectoryInfo>
            {
                ProjectsFolder,
                RootInstallationFolder,
                StationaryFolder,
                ApplicationPlugInsFolder,
                ApplicationsFolder,
                ResourcesBaseFolder,
                ResourcesFolder,
                MiscSettingsFolderPath,
                PackagingFolder,
                BackupFolder,
                StationaryNewFolder,
                StationaryNewBlankFolder,
                StationaryFirstStartFolder,
                LocalTemporaryResourcesFolder,
                CurrentUserStorageBaseFolderPath,
                LogFilesFolder,
                DownloadedDynamicCodeBaseFolderPath,
                ChromiumCacheFolder,
            };
            // Logs only the outcome of a count check; the list is then discarded, and the values
            // live on in the cache fields.
            LogCentral.Current.Info((list.Count > 0).ToString());
        }
    }
}
