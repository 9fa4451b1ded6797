using System.Collections.Concurrent;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// Remembers, for the lifetime of the process, the folder of every project opened, by its unique ID.
    /// </summary>
    public sealed class EveryEveryOpenedProjectUniqueCache
    {
        private readonly ConcurrentDictionary<Guid, string> _folders = new();

        public static EveryEveryOpenedProjectUniqueCache Instance { get; } = new();

        public void Remember(Project project)
        {
            _folders[project.UniqueID] = project.BaseFolderPath?.FullName;
        }
    }
}
