using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;

namespace SybeNix.WebMvcApplication.Code.Http;

/// <summary>
/// Extension methods for per-user cache data.
/// </summary>
public static class CacheDataExtensions
{
    /// <summary>
    /// Gets cache data for the specified key.
    /// </summary>
    public static T? GetCacheData<T>(this Controller controller, string key)
    {
        return controller.HttpContext.GetCacheData<T>(key);
    }

    /// <summary>
    /// Gets cache data for the specified key from the HTTP context.
    /// </summary>
    public static T? GetCacheData<T>(this HttpContext httpContext, string key, bool remove = false)
    {
        var memoryCache = httpContext.RequestServices.GetService(typeof(IMemoryCache)) as IMemoryCache;
        var cache = memoryCache is null || httpContext.RequestServices.GetService(typeof(IAppSettings)) is not IAppSettings appSettings
            ? null
            : new CacheAccessor(memoryCache, appSettings);
        // Building the key may assign a new anonymous ID, so it runs even when no cache is
        // available.
        var obj = createCacheKey(httpContext, key);
        if (cache is null || !cache.TryGetValue(obj, out T? value))
        {
            return default;
        }

        if (remove)
        {
            cache.Remove(obj);
        }

        return value;
    }

    /// <summary>
    /// Sets cache data under the specified key.
    /// </summary>
    public static T? SetCacheData<T>(this Controller controller, string key, T? obj)
    {
        return controller.HttpContext.SetCacheData(key, obj);
    }

    /// <summary>
    /// Sets cache data under the specified key in the HTTP context.
    /// </summary>
    public static T? SetCacheData<T>(this HttpContext httpContext, string key, T? obj)
    {
        var memoryCache = httpContext.RequestServices.GetService(typeof(IMemoryCache)) as IMemoryCache;
        var cache = memoryCache is null || httpContext.RequestServices.GetService(typeof(IAppSettings)) is not IAppSettings appSettings
            ? null
            : new CacheAccessor(memoryCache, appSettings);
        return cache is null ? default : cache.Set(createCacheKey(httpContext, key), obj, null);
    }

    /// <summary>
    /// Removes cache data for the specified key.
    /// </summary>
    public static void RemoveCacheData(this Controller controller, string key)
    {
        controller.HttpContext.RemoveCacheData(key);
    }

    /// <summary>
    /// Removes cache data for the specified key from the HTTP context.
    /// </summary>
    public static void RemoveCacheData(this HttpContext httpContext, string key)
    {
        var memoryCache = httpContext.RequestServices.GetService(typeof(IMemoryCache)) as IMemoryCache;
        var cache = memoryCache is null || httpContext.RequestServices.GetService(typeof(IAppSettings)) is not IAppSettings appSettings
            ? null
            : new CacheAccessor(memoryCache, appSettings);
        cache?.Remove(createCacheKey(httpContext, key));
    }

    /// <summary>
    /// Sets a message of the given type.
    /// </summary>
    public static void SetMessage(this HttpContext httpContext, MessageType type, string message)
    {
        // The message type name is the key, so each type keeps one message per user and a new one
        // replaces the old.
        httpContext.SetCacheData($"{type}", message);
    }

    /// <summary>
    /// Creates a unique cache key for the given user or anonymous ID.
    /// </summary>
    private static string createCacheKey(HttpContext httpContext, string key)
    {
        if (httpContext.User.Identity?.IsAuthenticated == true)
        {
            return $"cache_data_user_{httpContext.User.Identity.Name}_{key}";
        }

        var f = httpContext.Features.Get<IAnonymousIdFeature>();
        // Without an anonymous ID the error is logged and a fresh GUID assigned; data stored under
        // it cannot be found by a later request that lacks the same ID.
        if (string.IsNullOrEmpty(f?.AnonymousId))
        {
            if (httpContext.RequestServices.GetService(typeof(ILoggerFactory)) is ILoggerFactory loggerFactory)
            {
                var logger = loggerFactory.CreateLogger(typeof(CacheDataExtensions));
                logger.LogError($"Anonymous-ID nicht vorhanden '{key}'.");
            }

            if (f is not null)
            {
                f.AnonymousId = Guid.NewGuid().ToString();
            }
        }

        // If the feature is absent the ID part is empty, so every such request shares
        // "cache_data__{key}".
        return $"cache_data_{f?.AnonymousId}_{key}";
    }

    private sealed class CacheAccessor
    {
        private readonly IMemoryCache _cache;
        private readonly int _expirationMinutes;

        public CacheAccessor(IMemoryCache cache, IAppSettings appSettings)
        {
            _cache = cache;
            _expirationMinutes = appSettings.Cache.ExpirationMinutes;
        }

        public bool TryGetValue<T>(string key, out T? value)
        {
            if (_cache != null)
            {
                return _cache.TryGetValue(key, out value);
            }

            value = default;
            return false;
        }

        public T Set<T>(string key, T value, MemoryCacheEntryOptions? options = null)
        {
            return _cache is null ? value : _cache.Set(key, value, options ?? new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(_expirationMinutes)));
        }

        public void Remove(string key)
        {
            _cache?.Remove(key);
        }
    }
}

/// <summary>
/// The kind of a message kept for the user; its name is the cache key.
/// </summary>
public enum MessageType { }
