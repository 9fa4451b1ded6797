using System;
using System.IO;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// Reads a project folder's identity (unique ID, connection string, image folder) by opening
    /// the project briefly on a host of its own.
    /// </summary>
    public static class ServerProjectHelper
    {
        public static bool IsValidFolderPath(string folderPath)
        {
            return !string.IsNullOrWhiteSpace(folderPath) && new ProjectHelper().IsValidFolderPath(folderPath);
        }

        public static ServerProjectInfo GetInfoByUnique(string projectUniqueId, IAppManager am, bool throwOnException)
        {
            return ServerProjectInfoCentral.GetProjectInfoByUniqueId(projectUniqueId, am, throwOnException);
        }

        public static ServerProjectInfo GetInfo(DirectoryInfo folder, IAppManager am, bool quick, bool throwOnException)
        {
            return GetInfo(folder?.FullName, am, quick, throwOnException);
        }

        /// <summary>
        /// With throwOnException off, a folder that is no project or cannot be opened yields null.
        /// </summary>
        public static ServerProjectInfo GetInfo(string folderPath, IAppManager am, bool quick, bool throwOnException)
        {
            try
            {
                folderPath = ClientServerPathMapping.TryMapPath(folderPath, am);
                if (!IsValidFolderPath(folderPath))
                    throw new DirectoryNotFoundException($"'{folderPath}' is no project folder.");

                var host = new FastWebApiHost(null);
                host.Initialize();
                var project = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(host) });
                host.SetCurrentProject(project);
                try
                {
                    project.Load(new DirectoryInfo(folderPath), quick ? ProjectLoadMode.Quick : ProjectLoadMode.Normal);
                    return new ServerProjectInfo
                    {
                        ProjectUniqueID = project.UniqueIDAsString,
                        BaseFolderPath = project.BaseFolderPath.FullName,
                        ConnectionString = project.ConnectionString?.ToString(),
                        HtmlInlineImagesBaseFolderPath = project.HtmlEditorInlineImagesBaseFolderPath.FullName
                    };
                }
                finally
                {
                    project.Close(null, false);
                }
            }
            catch (Exception exception) when (!throwOnException)
            {
                LogCentral.Current.Warn(exception, $"Cannot read the project in '{folderPath}'.");
                return null;
            }
        }

        /// <summary>
        /// Closes the pooled database connections, so that no project file stays open.
        /// </summary>
        public static void FullyCloseConnections()
        {
            VistaDB.Provider.VistaDBConnection.ClearAllPools();
            Microsoft.Data.SqlClient.SqlConnection.ClearAllPools();
        }

        /// <summary>
        /// The file name of a project's own database; a connection string naming it is a VistaDB one.
        /// </summary>
        public static string FixVistaDBFileName => Project.FixVistaDBFileName;
    }
}
