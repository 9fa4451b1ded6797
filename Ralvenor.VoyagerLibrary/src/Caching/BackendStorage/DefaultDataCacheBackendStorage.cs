/*
 * Keeps cache entries in a thread-safe dictionary keyed by SQL text. Lookups and writes go
 * straight to the dictionary. InvalidateData removes entries whose related object names include
 * any given name, CleanupOldEntries removes entries older than the owner's live time, and
 * RemoveOldestNItems trims a given number of keys. Each removal first collects keys and then
 * removes them one at a time, so an entry that disappears in between makes TryRemove return false
 * instead of failing.
 */
using System.Collections.Concurrent;

namespace Ralvenor.VoyagerLibrary.Core.Data.Caching.BackendStorage;

public class DefaultDataCacheBackendStorage : DataCacheBackendStorageBase
{
    /// <summary>
    /// Keys are SQL texts; a later insert with the same key overwrites.
    /// </summary>
    private readonly ConcurrentDictionary<string, DataItemHolder<object?>> _dataTableCache = new();

    public override int TotalItemsInCacheCount => _dataTableCache.Count;

    public override bool SupportsCleanupOldEntries => true;

    public override void Clear()
    {
        _dataTableCache.Clear();
    }

    /// <summary>
    /// Scans the whole dictionary once per name. A key that matches several names is listed more
    /// than once, but only its first TryRemove succeeds, so the returned count counts each removed
    /// entry once. Null names remove nothing.
    /// </summary>
    public override int InvalidateData(IList<string> relatedObjectNames)
    {
        var toRemove = 0;
        var toRemoveKeys = new List<string>();
        if (relatedObjectNames != null)
        {
            foreach (var relatedObjectName in relatedObjectNames)
            {
                foreach (var pair in _dataTableCache)
                {
                    var key = pair.Key;
                    var dataItemHolder = pair.Value;
                    if ((dataItemHolder.RelatedObjectNames != null) &&
                        dataItemHolder.RelatedObjectNames.Contains(relatedObjectName))
                    {
                        toRemoveKeys.Add(key);
                        toRemove++;
                    }
                }
            }
        }

        var removedCount = 0;
        if (toRemove > 0)
        {
            foreach (var key in toRemoveKeys)
            {
                if (_dataTableCache.TryRemove(key, out _))
                {
                    removedCount++;
                }
                else
                {
                }
            }
        }

        return removedCount;
    }

    public override bool GetDataTable(string key, out DataItemHolder<object?>? result)
    {
        if (_dataTableCache.TryGetValue(key, out var HolderValue))
        {
            result = HolderValue;
            return true;
        }

        result = null;
        return false;
    }

    public override void SetDataTable(string key,
        DataItemHolder<object?>? dataItemHolder)
    {
        _dataTableCache[key] = dataItemHolder;
    }

    /// <summary>
    /// Without an Owner no entry qualifies and nothing is removed. All expired keys are collected
    /// first. Cancellation is checked once before removing anything and then only at every 100th
    /// key, so a cancel request made mid-loop takes effect at the 100th, 200th and so on.
    /// </summary>
    public override int CleanupOldEntries(Func<bool>? wantCancel)
    {
        var keysToRemove = _dataTableCache
            .Select(pair => new
            {
                key = pair.Key, info = pair.Value
            }).Where(t => Owner != null && t.info.CheckIfRemove(Owner))
            .Select(t => t.key)
            .ToList();

        if ((wantCancel != null) && wantCancel.Invoke())
        {
            return 0;
        }

        var removedCount = 0;
        var loopCounter = 0;
        foreach (var key in keysToRemove)
        {
            loopCounter++;
            if ((loopCounter % 100 == 0) && (wantCancel != null) && wantCancel.Invoke())
            {
                break;
            }

            if (_dataTableCache.TryRemove(key, out _))
            {
                removedCount++;
            }
            else
            {
            }
        }

        return removedCount;
    }

    public override void RemoveOldestNItems(int toRemoveCount)
    {
        // Takes the first toRemoveCount keys in the dictionary's enumeration order. A count larger
        // than the store removes every entry, and zero or a negative count removes none.
        var keysToRemove = _dataTableCache.Keys
            .Take(toRemoveCount)
            .ToList();

        foreach (var key in keysToRemove)
        {
            _dataTableCache.TryRemove(key, out _);
        }
    }
}
