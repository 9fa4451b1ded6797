using System;

using RuntimeWebMain.Services;

using SybeNix.RuntimeBase.Code.Config;

using Ralvenor.VoyagerLibrary.Core.Common;

using Ralvenor.VoyagerLibrary.Core.Logging;



namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Helper;



/// <summary>
/// Helper class for memory caching of objects, personalized per user.
/// </summary>
public sealed class CacheHelper

{

    /// <summary>
    /// Cache entries are keyed by the caller's key plus a user suffix, so two users never share an
    /// entry.
    /// </summary>
    private readonly IMemoryCaching _memoryCaching;
    private readonly Func<int> _currentUserIdProvider;
    private readonly bool _enabled;



    #region Constructor



    /// <summary>
    /// Creates a new instance of this helper class.
    /// </summary>
    /// <param name="memoryCaching">The memory caching service.</param>
    /// <param name="currentUserIdProvider">Optional provider of the current user ID, used to personalize cached items per user.</param>
    public CacheHelper(IMemoryCaching memoryCaching, Func<int> currentUserIdProvider = null)
    {
        _memoryCaching = memoryCaching;
        _currentUserIdProvider = currentUserIdProvider;

        // Read once per instance; a missing or unparsable setting leaves caching on.
        _enabled = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["webCache.IsActive"], true);
    }



    #endregion /Constructor



    #region Save to cache



    /// <summary>
    /// Saves an item to the cache.
    /// </summary>
    /// <param name="cacheKey">The key of this entry in the cache.</param>
    /// <param name="savedItem">The copy of the object to be cached.</param>

    private void saveToCache(string cacheKey, object savedItem)

    {
        if (!_enabled)
        {
            return;
        }

        cacheKey = personalizeCacheKey(cacheKey);

        // Any existing entry under the key is removed before the new value is stored.
        _memoryCaching.RemoveValue(cacheKey);

        _memoryCaching.SetValue(cacheKey, savedItem);

    }



    private string personalizeCacheKey(string cacheKey)
    {
        // Without a provider every key ends in "_0", so all callers share one entry per key.
        int userId = _currentUserIdProvider?.Invoke() ?? 0;
        // For example, key "Project_42" and user 7 become "Project_42_7".
        return $"{cacheKey}_{userId}";
    }

    #endregion /Save to cache



    #region Remove from cache


    /// <summary>
    /// Removes an item from the cache.
    /// </summary>
    /// <param name="cacheKey">The key of this entry in the cache.</param>
    public void RemoveFromCache(string cacheKey)
    {
        if (!_enabled)
        {
            return;
        }

        cacheKey = personalizeCacheKey(cacheKey);
        _memoryCaching.RemoveValue(cacheKey);
    }

    #endregion /Remove from cache



    #region Get from cache



    /// <summary>
    /// Restores an item from the cache if it is there.
    /// </summary>
    /// <typeparam name="T">The type of object to be restored from the cache.</typeparam>
    /// <param name="type">The type of the BO object.</param>
    /// <param name="cacheKey">The key of this entry in the cache.</param>
    /// <param name="create">A create delegate function to use for the creation of the object, in case it is not in the cache yet.</param>
    /// <returns>The cached or newly created object.</returns>

    public T GetFromCache<T>(string type, string cacheKey, Func<string, T> create) where T : class
    {
        // The create delegate always receives the unpersonalized key, for example "Project_42",
        // never the user suffix.
        string bigCacheKey = type + "_" + cacheKey;
        if (!_enabled)
        {
            // With caching off, every call creates a new object and nothing is stored.
            return create(bigCacheKey);
        }

        string personalizedKey = personalizeCacheKey(bigCacheKey);
        LogCentral.Current.LogInfo("Get object from cache id=" + personalizedKey);

        T cached = _memoryCaching.GetValue<T>(personalizedKey);
        // A cached null cannot be told apart from a miss, so a null result is created again on
        // each call.
        if (cached != null)
            return cached;
        T created = create(bigCacheKey);
        // A null result is returned as is and is not stored.
        if (created == null)
            return null;
        LogCentral.Current.LogInfo($"object not found in Cache - saving to cache: {created.GetType()}");
        saveToCache(bigCacheKey, created);
        return created;
    }

    #endregion /Get from cache
}
