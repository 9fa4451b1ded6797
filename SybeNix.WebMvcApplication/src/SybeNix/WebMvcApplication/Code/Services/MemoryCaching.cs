/*
 * Wraps IMemoryCache behind IMemoryCaching and treats null, empty or whitespace keys as absent:
 * reads return default, and writes and removals do nothing.
 */
using Microsoft.Extensions.Caching.Memory;
using RuntimeWebMain.Services;
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.Services;

public sealed class MemoryCaching : IMemoryCaching
{

    private IMemoryCache cache;
    private readonly IHttpContextAccessor _contextAccessor;
    public MemoryCaching(IMemoryCache cache, IHttpContextAccessor contextAccessor)
    {
        this.cache = cache;
        _contextAccessor = contextAccessor;
    }
    
    public T? GetValue<T>(string key) 
    {
        if (string.IsNullOrWhiteSpace(key))
            return default;

        // A missing key and an entry stored as a different type both yield default, because
        // TryGetValue<T> fails when the cached object is not a T.
        if (!cache.TryGetValue<T>(key, out var value))
            return default;

        return value;
    }

    public void SetValue<T>(string key, T value)
    {
        if (string.IsNullOrWhiteSpace(key))
            return;

        // No expiry options are set, so an entry stays until it is removed or evicted by the
        // cache.
        cache.Set(key, value);
    }

    public void RemoveValue(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            return;

        cache.Remove(key);
    }
}
