using System;
using System.Web.Http;
using ZetaLongPaths;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Code.AppHost;

namespace SybeNix.WebMvcApplication.Code.Base
{
    /// <summary> Superclass for GARRAVIO Web API controllers. </summary>
    public abstract class GarravioWebApiControllerBase : ApiController
    {
        #region Quick loading helpers

        /// <summary> Quick load a project from the database, without any GUI interaction, user handling or dynamic settings loading. </summary>
        /// <param name="projectUniqueID"> Project to load. </param>
        /// <returns> Project persistence provider object. Needs to be disposed after finished working. </returns>
        protected QuickLoadedProjectHolder QuickLoadProject(string projectUniqueID)
        {
            WebHost host = new WebHost();
            // A null folder means no project has this unique ID, so the load is stopped.
            string testLibraryFolder = UrlSchemeParser.FindProjectByUnique(host, projectUniqueID);
            if (testLibraryFolder == null)
                throw new Exception(string.Format(Resources.AccountRes.ProjectWithUniqueIDNotFound, projectUniqueID));

            Project project = new Project(ProjectContext.Create(host));
            project.Initialize();
            // The open check always reports success, so loading does not wait on any interactive
            // confirmation.
            project.CheckOpen.Add((sender, args) => { args.Success = true; });
            try
            {
                project.Load(new ZlpDirectoryInfo(testLibraryFolder));
            }
            catch
            {
                new QuickLoadedProjectHolder(host, project).Dispose();
                throw;
            }
            // The caller must dispose the returned holder to close the project.
            return new QuickLoadedProjectHolder(host, project);
        }
        #endregion
    }
}
