using VistaDB.Provider;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using RuntimeProjectHelper = SybeNix.Runtime.Code.BusinessLogic.Projects.ProjectHelper;

namespace SybeNix.ReportDesigner.Code
{
    /// <summary>
    /// The project a report designer is started for ("p=&lt;project file or folder&gt;"): whether a path
    /// is one, and the connection string of its database.
    /// </summary>
    internal static class ProjectHelper
    {
        public static bool IsValidFileOrFolderPath(string path)
        {
            return new RuntimeProjectHelper().IsValidFileOrFolderPath(path);
        }

        /// <summary>
        /// The project's own database, the VistaDB file in the project folder; null for a path that is
        /// no project.
        /// </summary>
        public static string GetConnectionString(ZspFileOrDirectoryInfo projectFileOrFolderPath)
        {
            var folderPath = RuntimeProjectHelper.MakeLoadableFolderPath(projectFileOrFolderPath);
            if (folderPath == null)
            {
                return null;
            }
            return new VistaDBConnectionStringBuilder { DataSource = folderPath.CombineFile(Project.FixVistaDBFileName).FullName }.ConnectionString;
        }
    }
}
