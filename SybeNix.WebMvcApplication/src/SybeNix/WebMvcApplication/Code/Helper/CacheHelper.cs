using System;
using System.Web;
using System.Web.Caching;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMvcApplication.Code.AppHost;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    /// <summary>
    /// Cache implementieren
    /// </summary>
    public sealed class CacheHelper
    {
        /// <summary>
        /// determines if caching is active per web.config
        /// </summary>
        private readonly bool _enabled = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["webCache.IsActive"], true);

        /// <summary>
        /// determines the refresh interval in minutes per web.config
        /// </summary>
        private readonly string _cachingRefreshInterval = FlexibleConfigurationManager.AppSettings["webCache.IntervalMinutes"];

        /// <summary>
        /// Stores an item under the per-user key. A disabled cache stores nothing. Any existing
        /// entry is removed first because Cache.Add does not replace an existing key.
        /// </summary>
        private void saveToCache(string cacheKey, object savedItem)
        {
            //no caching if not active
            if (!_enabled)
            {
                return;
            }

            //if we have a cache entry already with this key, we need to remove it
            cacheKey = personalizeCacheKey(cacheKey);
            // The key is already personalized here, so the cache is checked with it directly.
            if (_cache[cacheKey] != null)
            {
                _cache.Remove(cacheKey);
            }

            // A missing or non-numeric interval setting falls back to
            // DefaultRefreshIntervalMinutes, e.g. "abc" gives 5 minutes.
            int refreshInterval;
            var parsed = int.TryParse(_cachingRefreshInterval, out refreshInterval);

            //add object to the cache
            _cache.Add(cacheKey, savedItem, null,
                       DateTime.Now.AddMinutes((parsed) ? refreshInterval : DefaultRefreshIntervalMinutes),
                       Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// This needs a live HttpContext; off a request thread HttpContext.Current is null and any
        /// access throws.
        /// </summary>
        private static Cache _cache
        {
            get
            {
                return HttpContext.Current.Cache; //needed for this concrete platform
            }
        }

        /// <summary>
        /// Appends the current user ID, or 0 when no project or user is loaded, so "Report_x" for
        /// user 7 becomes "Report_x_7".
        /// </summary>
        private static string personalizeCacheKey(string cacheKey)
        {
            var user = WebHost.Current?.CurrentProject?.Settings?.CurrentUser;
            return $"{cacheKey}_{user?.ID ?? 0}"; // Zusatzinformation um projekt-spezifisch zu sein
        }

        public void RemoveFromCache(string cacheKey)
        {
            //no caching if not active
            if (!_enabled)
            {
                return;
            }

            //personalize key
            cacheKey = personalizeCacheKey(cacheKey);
            // Only the first two underscore parts are used: "Report_x_7" gives prefix "Report" and
            // suffix "x". A key whose first part has no underscore and no user suffix matches as
            // prefix "Report" and suffix "7".
            string[] cachekeys = cacheKey.Split('_');

            //find cache entry and remove it if found
            System.Collections.IDictionaryEnumerator ide = _cache.GetEnumerator();

            // Removes matching entries during enumeration of the same cache.
            while (ide.MoveNext())
            {
                var sKey = ide.Key?.ToString();
                if (sKey != null && (sKey.StartsWith(cachekeys[0]) && sKey.EndsWith(cachekeys[1])))
                {
                    _cache.Remove(sKey);
                }
            }
        }

        private bool isInCache(string cacheKey)
        {
            cacheKey = personalizeCacheKey(cacheKey);
            return (_cache[cacheKey] != null);
        }

        /// <summary>
        /// The type is prefixed to the key, so "Report" plus "x" becomes "Report_x". The factory
        /// runs only when no entry is cached for the current user, and its result is then stored
        /// for the current user.
        /// </summary>
        public T GetFromCache<T>(string type, string cacheKey, Func<string, T> create) where T : class
        {
            cacheKey = type + "_" + cacheKey;
            //no caching if not active
            if (!_enabled)
            {
                return create(cacheKey);
            }

            //first nach Key in Cache suchen und bei Erfolg das Objekt zurückgeben
            LogCentral.Current.LogInfo("Get object from cache id=" + cacheKey);
            var cached = _cache[personalizeCacheKey(cacheKey)] as T;
            if (cached != null)
            {
                return cached;
            }
            T val = create(cacheKey);

            // A null result from create is returned without being cached.
            LogCentral.Current.LogInfo($"object not found in Cache - saving to cache: {val?.GetType()}");
            if (val != null)
            {
                saveToCache(cacheKey, val);
            }
            return val;
        }

        private const int DefaultRefreshIntervalMinutes = 5;
    }
}
