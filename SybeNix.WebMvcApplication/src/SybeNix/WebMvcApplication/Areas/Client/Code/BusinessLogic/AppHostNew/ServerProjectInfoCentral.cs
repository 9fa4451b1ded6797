using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using RuntimeWebMain.Services;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew
{
    /// <summary>
    /// The projects this server knows, keyed by their unique ID: those found below the configured
    /// search folders ("projectSearchFolderPaths") and those added by the administration.
    /// </summary>
    public static class ServerProjectInfoCentral
    {
        private static readonly ConcurrentDictionary<string, ServerProjectInfo> Projects = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The ';'-separated setting, each entry trimmed and macro-expanded.
        /// </summary>
        public static string[] ProjectSearchFolderPaths =>
            (FlexibleConfigurationManager.AppSettings["projectSearchFolderPaths"] ?? string.Empty)
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(LogCentral.ExpandFilePathMacros)
                .ToArray();

        public static ServerProjectInfo[] GetRegisteredProjects() => Projects.Values.ToArray();

        /// <summary>
        /// Searches the search folders and registers every project found there.
        /// </summary>
        public static ServerProjectInfo[] GetAllAvailableProjects(IAppManager am)
        {
            var found = new List<ServerProjectInfo>();
            foreach (string folderPath in ProjectSearchFolderPaths)
                addProjectsBelow(new DirectoryInfo(folderPath), am, found);
            return found.ToArray();
        }

        /// <summary>
        /// An ID not registered yet triggers one search of the search folders. With
        /// ensureProjectDirectoryStateIsCheckedForConsistency, an entry whose folder is no longer a
        /// project is dropped. The info holds no translated texts, so loadTranslation changes nothing.
        /// </summary>
        public static ServerProjectInfo GetProjectInfoByUniqueId(string projectUniqueId, IAppManager am, bool ensureProjectDirectoryStateIsCheckedForConsistency = false, bool loadTranslation = false)
        {
            if (string.IsNullOrWhiteSpace(projectUniqueId))
                return null;
            projectUniqueId = projectUniqueId.Trim();
            if (!Projects.TryGetValue(projectUniqueId, out ServerProjectInfo info))
            {
                GetAllAvailableProjects(am);
                Projects.TryGetValue(projectUniqueId, out info);
            }
            if (info != null && ensureProjectDirectoryStateIsCheckedForConsistency && !ServerProjectHelper.IsValidFolderPath(info.BaseFolderPath))
            {
                Projects.TryRemove(projectUniqueId, out _);
                return null;
            }
            return info;
        }

        /// <summary>
        /// Reads the project in the folder and registers it, and reports it in the admin's list of opened
        /// projects; throws if the folder holds no project.
        /// </summary>
        public static void AddProject(string folderPath, IAppManager am)
        {
            ServerProjectInfo info = ServerProjectHelper.GetInfo(folderPath, am, true, true);
            if (register(info))
                AdminDatabaseLoadedProjectsManager.Report(info.ProjectUniqueID);
        }

        /// <summary>
        /// Reads a registered project again, e.g. after its database moved; a null path does nothing.
        /// </summary>
        public static void RefreshProject(string folderPath, IAppManager am)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return;
            string fullPath = Path.GetFullPath(folderPath);
            foreach (var entry in Projects.Where(entry => string.Equals(Path.GetFullPath(entry.Value.BaseFolderPath), fullPath, StringComparison.OrdinalIgnoreCase)).ToArray())
                Projects.TryRemove(entry.Key, out _);
            register(ServerProjectHelper.GetInfo(fullPath, am, true, false));
        }

        /// <summary>
        /// False for a folder whose name the setting "forbiddenProjectNames" lists.
        /// </summary>
        public static bool IsAllowedProjectFolderPath(DirectoryInfo folder) => folder != null && !folder.Name.WantIgnoreProject();

        /// <summary>
        /// The staging folders of a project creation (".garravio-create-…") are never projects.
        /// </summary>
        public static bool IsExcludedFromProjectDiscovery(DirectoryInfo folder) =>
            folder != null && folder.Name.StartsWith(".garravio-create-", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// True if the folder name is one of the ';'-separated "forbiddenProjectNames" (ignoring case).
        /// </summary>
        public static bool WantIgnoreProject(this string folderName)
        {
            string forbidden = FlexibleConfigurationManager.AppSettings["forbiddenProjectNames"];
            return !string.IsNullOrEmpty(forbidden) && !string.IsNullOrEmpty(folderName)
                && forbidden.Split(';', StringSplitOptions.TrimEntries).Contains(folderName, StringComparer.OrdinalIgnoreCase);
        }

        private static void addProjectsBelow(DirectoryInfo folder, IAppManager am, List<ServerProjectInfo> found)
        {
            if (!folder.Exists || !IsAllowedProjectFolderPath(folder) || IsExcludedFromProjectDiscovery(folder))
                return;
            if (ServerProjectHelper.IsValidFolderPath(folder.FullName))
            {
                ServerProjectInfo info = ServerProjectHelper.GetInfo(folder.FullName, am, true, false);
                if (register(info))
                    found.Add(info);
            }
            foreach (DirectoryInfo child in folder.GetDirectories())
                addProjectsBelow(child, am, found);
        }

        private static bool register(ServerProjectInfo info)
        {
            if (string.IsNullOrWhiteSpace(info?.ProjectUniqueID))
                return false;
            Projects[info.ProjectUniqueID] = info;
            return true;
        }
    }
}
