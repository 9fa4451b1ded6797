using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// A project opened on a host of its own; disposing closes the project. Both are null when
    /// the project was not found or is to be ignored.
    /// </summary>
    public sealed class FullLoadedProjectInfo(FastWebApiHost host, Project project, bool isIgnored = false) : IDisposable
    {
        public FastWebApiHost Host { get; } = host;

        public Project Project { get; private set; } = project;

        public bool IsIgnored { get; } = isIgnored;

        /// <summary>
        /// Makes the user the current one of the project's host; false without a host.
        /// </summary>
        public bool TrySetCurrentUser(User user)
        {
            if (Host == null)
                return false;
            Host.SetCurrentUser(user);
            return true;
        }

        public void Dispose()
        {
            Project?.Close(null, false);
            Project = null;
        }
    }
}
