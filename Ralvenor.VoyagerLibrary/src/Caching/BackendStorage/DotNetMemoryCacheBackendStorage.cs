/*
 * Stores cache entries in the process-wide MemoryCache.Default and prefixes each key with a
 * per-instance GUID so instances do not collide. Each entry gets a sliding expiration from the
 * owner's live time and a change monitor that holds its related object names. InvalidateData
 * raises the private Signaled event, and each monitor whose names overlap the signaled ones
 * reports a change, which makes MemoryCache evict that entry. Expiry and eviction are left to
 * MemoryCache, so the age-cleanup and trimming methods do nothing.
 */
using System.Runtime.Caching;

namespace Ralvenor.VoyagerLibrary.Core.Data.Caching.BackendStorage;

public sealed class DotNetMemoryCacheBackendStorage : DataCacheBackendStorageBase
{
    private readonly MemoryCache _cache = MemoryCache.Default;
    private readonly string _keyPrefix = $"ZVL-{Guid.NewGuid():N}-";

    /// <summary>
    /// GetCount counts every entry in MemoryCache.Default, including entries outside this
    /// instance's prefix.
    /// </summary>
    public override int TotalItemsInCacheCount => (int)_cache.GetCount();
    public override bool SupportsCleanupOldEntries => true;

    public override int InvalidateData(IList<string> relatedObjectNames)
    {
        Signaled?.Invoke(null, new SignaledChangeEventArgs(relatedObjectNames));
        // Returns 0 because the monitors evict the matching entries and nothing is counted here.
        return 0;
    }

    private event EventHandler<SignaledChangeEventArgs>? Signaled;

    public override void Clear()
    {
        // Removes only keys under this instance's prefix and leaves other users of the default
        // cache untouched.
        var keysToRemove = _cache.Where(kvp => kvp.Key.StartsWith(_keyPrefix))
            .Select(kvp => kvp.Key)
            .ToList();

        foreach (var key in keysToRemove)
        {
            _cache.Remove(key);
        }
    }

    public override bool GetDataTable(string key, out DataItemHolder<object?>? result)
    {
        var actualKey = $"{_keyPrefix}{key}";
        result = _cache.Get(actualKey) as DataItemHolder<object?>;
        return result != null;
    }

    public override void SetDataTable(string key,
        DataItemHolder<object?>? dataItemHolder)
    {
        // Nothing is stored while Owner is null. MemoryCache.Add does not replace an existing key,
        // so a second write under the same key keeps the first entry until it expires or is
        // evicted.
        if (Owner != null)
        {
            var policy = new CacheItemPolicy
            {
                SlidingExpiration = TimeSpan.FromSeconds(Owner.ObjectInCacheMaxLiveTimeSeconds)
            };

            var monitor = new MyCacheMonitor(dataItemHolder?.RelatedObjectNames, this);
            policy.ChangeMonitors.Add(monitor);

            var actualKey = $"{_keyPrefix}{key}";
            _cache.Add(actualKey, dataItemHolder, policy);
        }
    }

    public override int CleanupOldEntries(Func<bool>? wantCancel)
    {
        return 0;
    }

    public override void RemoveOldestNItems(int toRemoveCount)
    {
    }

    /// <summary>
    /// Subscribes to the owner's Signaled event when created and unsubscribes when MemoryCache
    /// disposes it. Calling OnChanged tells MemoryCache to drop the guarded entry. ChangeMonitor
    /// requires InitializationComplete at the end of the constructor.
    /// </summary>
    private sealed class MyCacheMonitor : ChangeMonitor
    {
        private readonly DotNetMemoryCacheBackendStorage _owner;
        private IList<string>? _relatedObjectNames;

        public MyCacheMonitor(IList<string>? relatedObjectNames, DotNetMemoryCacheBackendStorage owner)
        {
            _relatedObjectNames = relatedObjectNames;
            _owner = owner;
            owner.Signaled += Invalidate;
            InitializationComplete();
        }

        public override string UniqueId { get; } = Guid.NewGuid().ToString("N");

        private bool HasMatch(IList<string>? relatedObjectNames)
        {
            return DataItemHolder<object>.HasMatch(_relatedObjectNames, relatedObjectNames);
        }

        protected override void Dispose(bool disposing)
        {
            _owner.Signaled -= Invalidate;
            _relatedObjectNames = null;
        }

        private void Invalidate(object? sender, SignaledChangeEventArgs e)
        {
            // HasMatch is false when either list is null or empty, so an entry stored without
            // related names is never evicted through a signal.
            if (HasMatch(e.RelatedObjectNames))
            {
                OnChanged(new object());
            }
        }
    }

    private class SignaledChangeEventArgs : EventArgs
    {
        public SignaledChangeEventArgs(IList<string>? relatedObjectNames)
        {
            RelatedObjectNames = relatedObjectNames;
        }

        public IList<string>? RelatedObjectNames { get; }
    }
}
