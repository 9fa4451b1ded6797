/*
 * Defines the contract for a table-cache store used by DataCacheManager: get and set of
 * DataItemHolder entries by key, removal by related object name, full clearing, optional age-based
 * cleanup and trimming by count. Owner links back to the manager.
 */
namespace Ralvenor.VoyagerLibrary.Core.Data.Caching.BackendStorage;

public abstract class DataCacheBackendStorageBase
{
    public abstract int TotalItemsInCacheCount { get; }
    public abstract bool SupportsCleanupOldEntries { get; }
    public DataCacheManager? Owner { get; set; }
    public abstract int InvalidateData(IList<string> relatedObjectNames);
    public abstract void Clear();
    public abstract bool GetDataTable(string key, out DataItemHolder<object>? result);

    public abstract void SetDataTable(string key,
        DataItemHolder<object>? dataItemHolder);

    public abstract int CleanupOldEntries(Func<bool>? wantCancel);
    public abstract void RemoveOldestNItems(int toRemoveCount);
}
