using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.Caching
{
    /// <summary>
    /// The caches of one project (settings, permissions …), so they can be cleared together.
    /// </summary>
    public class ApplicationCacheManager
    {
        private readonly List<IActivatableCache> _caches = new List<IActivatableCache>();

        public ApplicationCacheManager(Project project)
        {
        }

        public void RegisterCache(IActivatableCache cache)
        {
            lock (_caches)
            {
                if (cache != null && !_caches.Contains(cache)) _caches.Add(cache);
            }
        }

        public void UnregisterCache(IActivatableCache cache)
        {
            lock (_caches) _caches.Remove(cache);
        }

        public void ClearAll()
        {
            IActivatableCache[] caches;
            lock (_caches) caches = _caches.ToArray();
            foreach (var cache in caches) cache.ClearCache();
        }
    }
}
