using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Code.AppHost;

namespace SybeNix.WebMvcApplication.Code.Base
{
    /// <summary> Holder for quick loaded project, its host and its persistence. Dispose to disconnect from database. </summary>
    public sealed class QuickLoadedProjectHolder : IDisposable
    {
        /// <summary> Host instance. </summary>
        public WebHost Host { get; }
        /// <summary> Project instance. </summary>
        public Project Project { get; }

        /// <summary> C'tor. Pass in referenced instances to be disposed during Dispose() method. </summary>
        /// <param name="host"> Host instance. </param>
        /// <param name="project"> Project instance. </param>
        public QuickLoadedProjectHolder(WebHost host, Project project)
        {
            // The holder takes ownership of the project; Dispose closes it.
            Host = host;
            Project = project;
        }
        #region IDisposable Members

        /// <summary> Close project. </summary>
        public void Dispose()
        {
            // Only the project is closed; the host is not disposed here.
            Project?.Close(null, false);
        }
        #endregion
    }
}
