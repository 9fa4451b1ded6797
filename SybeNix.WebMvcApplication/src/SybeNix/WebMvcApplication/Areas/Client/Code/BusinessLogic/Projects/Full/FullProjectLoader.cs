/*
 * Loads a complete Project from its folder together with the FastWebApiHost it runs on, and
 * returns both in a disposable FullLoadedProjectInfo. Lookup by unique ID resolves a folder path
 * and then goes through the folder-path route. That route maps the path, validates it, checks the
 * ignore marker, and only then builds the host and project. GetInfoOfProjectParameters controls
 * throwing, ignore checks and scheduled-maintenance mode. In every "not found" case where throwing
 * is off, an info with null host and project is returned.
 */
using System.IO;
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public static class FullProjectLoader
    {
        /// <summary>
        /// Scheduled maintenance can only be set here, because the property is internal and
        /// init-only.
        /// </summary>
        public static FullLoadedProjectInfo GetForScheduledMaintenance(string projectUniqueId, IAppManager manager)
        {
            return GetInfoByUnique(
                projectUniqueId,
                manager,
                new GetInfoOfProjectParameters() { ScheduledMaintenance = true });
        }

        public static FullLoadedProjectInfo GetInfoByUnique(string projectUniqueID, IAppManager am, GetInfoOfProjectParameters parameters = null)
        {
            if (parameters == null)
                parameters = new GetInfoOfProjectParameters();

            var info = ServerProjectInfoCentral.GetProjectInfoByUniqueId(projectUniqueID, am, parameters.ThrowOnException);
            // When ThrowOnException is true and info is null, the call below receives a null
            // folder path.
            if(info == null && !parameters.ThrowOnException) return new FullLoadedProjectInfo(null, null);
            return GetInfoByFolderPath(info?.BaseFolderPath, am, parameters);
        }

        public static FullLoadedProjectInfo GetInfoByFolderPath(string folderPath, IAppManager am, GetInfoOfProjectParameters parameters = null)
        {
            if (parameters == null)
                parameters = new GetInfoOfProjectParameters();
            
            // The client's path is translated to the server's view before any check.
            folderPath = ClientServerPathMapping.TryMapPath(folderPath, am);
            
            // An invalid path only short-circuits when throwing is off. With the default settings,
            // loading is still attempted.
            if (!ServerProjectHelper.IsValidFolderPath(folderPath) && !parameters.ThrowOnException)
            {
                return new FullLoadedProjectInfo(null, null);
            }

            if (parameters.CheckForIgnore)
            {
                DirectoryInfo di = new DirectoryInfo(folderPath ?? string.Empty);
                // The third argument marks the result as ignored rather than missing.
                if (di.Name.WantIgnoreProject())
                    return new FullLoadedProjectInfo(null, null, true);
            }

            // Maintenance runs get no HTTP context.
            var webContext = parameters.ScheduledMaintenance == false ? am.HttpContextAccessor : null;
            return GetFullLoadedProjectInfo(folderPath, webContext, parameters.ScheduledMaintenance);
        }
        
        /// <summary>
        /// This overload always uses the normal, non-maintenance ProjectContext.
        /// </summary>
        public static FullLoadedProjectInfo GetFullLoadedProjectInfo(ServerProjectInfo info, IHttpContextAccessor webContext)
        {
            return GetFullLoadedProjectInfo(info?.BaseFolderPath, webContext);
        }

        /// <summary>
        /// The host is initialized and given the project as current before Load, because the
        /// context and bug-tracker module are built from it. The current user is reset to null
        /// after loading.
        /// </summary>
        private static FullLoadedProjectInfo GetFullLoadedProjectInfo(string folderPath, IHttpContextAccessor webContext, bool scheduledMaintenance = false)
        {
            var host = new FastWebApiHost(webContext);
            Project project = null;
            try
            {
                host.Initialize();

                var context = scheduledMaintenance ? ProjectContext.CreateForScheduledMaintenance(host) : ProjectContext.Create(host);
                project = new Project(new ProjectCreationInformation() { Context = context });

                host.BugTrackerModule.Project = project;
                host.SetCurrentProject(project);

                project.Load(new DirectoryInfo(folderPath ?? string.Empty), ProjectLoadMode.All);

                host.SetCurrentUser(null);
            }
            catch
            {
                // Wrapping the partly built host and project reuses FullLoadedProjectInfo's
                // disposal before the exception propagates.
                new FullLoadedProjectInfo(host, project).Dispose();
                throw;
            }

            return new FullLoadedProjectInfo(host, project);
        }
    }

    public sealed class GetInfoOfProjectParameters
    {
        /// <summary>
        /// Defaults to true, so callers that pass no parameters get exceptions instead of empty
        /// results.
        /// </summary>
        public bool ThrowOnException { get; set; } = true;

        public bool CheckForIgnore { get; set; }

        internal bool ScheduledMaintenance { get; init; }
    }
}
