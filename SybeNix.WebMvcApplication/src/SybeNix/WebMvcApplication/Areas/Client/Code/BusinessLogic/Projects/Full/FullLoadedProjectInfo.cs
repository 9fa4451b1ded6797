using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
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

        /// <summary>
        /// The work the project queued on the runtime's thread pool (its after-commit checks, such as a review's mails)
        /// runs before the project closes, as closing the primary project waits for it.
        /// </summary>
        public void Dispose()
        {
            if (Project != null && !ThreadPoolManager.Instance.IsIdle)
                ThreadPoolManager.Instance.WaitForFinished(null);
            Project?.Close(null, false);
            Project = null;
        }
    }
}
