using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.App
{
    /// <summary>
    /// Finds the project folder that a "garravio://" link (see UrlSchemeParserRaw) points into.
    /// </summary>
    public static class UrlSchemeParser
    {
        /// <summary>
        /// Null when the text is no element link or no known project has its unique ID.
        /// </summary>
        public static DirectoryInfo GetProjectFolderPath(RuntimeAppBaseHost host, string url)
        {
            var info = UrlSchemeParserRaw.Parse(url, null);
            var folder = info == null ? null : FindProjectByUnique(host, info.ProjectUnique);
            return folder == null ? null : new DirectoryInfo(folder);
        }

        /// <summary>
        /// The folder of the project whose unique ID, in full or short form, is the given one: the
        /// host's current project, else the projects in the host's projects folder, each read with
        /// a quick load. Null when none matches.
        /// </summary>
        public static string FindProjectByUnique(RuntimeAppBaseHost host, string projectUniqueID)
        {
            if (string.IsNullOrWhiteSpace(projectUniqueID))
            {
                return null;
            }

            var current = host.CurrentProject;
            if (current != null && current.IsLoaded && isProject(current, projectUniqueID))
            {
                return current.BaseFolderPath.FullName;
            }

            var projectsFolder = host.ProjectsFolder;
            if (projectsFolder == null || !projectsFolder.Exists)
            {
                return null;
            }

            foreach (var folder in projectsFolder.GetDirectories())
            {
                if (!new ProjectHelper().IsValidFolderPath(folder) ||
                    (current != null && current.IsLoaded && string.Equals(folder.FullName.TrimEnd('\\', '/'), current.BaseFolderPathFlat.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                var project = new Project(ProjectContext.Create(host));
                try
                {
                    project.Initialize();
                    project.Load(folder, ProjectLoadMode.Quick);
                    if (isProject(project, projectUniqueID))
                    {
                        return folder.FullName;
                    }
                }
                catch (Exception x)
                {
                    LogCentral.Current.Warn(x, $"Cannot read the project in '{folder.FullName}'.");
                }
                finally
                {
                    project.Close(null, false);
                }
            }

            return null;
        }

        private static bool isProject(Project project, string projectUniqueID) =>
            string.Equals(project.UniqueIDAsString, projectUniqueID.Trim(), StringComparison.OrdinalIgnoreCase) ||
            project.GetUniqueIDShort() == projectUniqueID.Trim();
    }
}
