// Stand-in for Zeta.EnterpriseLibrary.Data.Caching, written from the callers in this repository.
using Zeta.EnterpriseLibrary.Data.Caching;

namespace Zeta.EnterpriseLibrary.Data.Caching
{
    /// <summary>
    /// A cached item, with the transaction it was read in and the names of the tables it was read
    /// from; a write to one of these tables makes the item invalid.
    /// </summary>
    public sealed class DataItemHolder<T>(T item, int transactionHash, IList<string> relatedObjectNames)
    {
        public T Item { get; } = item;

        public int TransactionHash { get; } = transactionHash;

        /// <summary>
        /// True when one of the given names is one of the item's table names (ignoring case), or
        /// when either list is empty, since then the item may depend on anything.
        /// </summary>
        public bool HasRelatedObjectNamesMatch(IList<string> objectNames) =>
            relatedObjectNames == null || relatedObjectNames.Count == 0 || objectNames == null || objectNames.Count == 0 ||
            objectNames.Any(name => relatedObjectNames.Contains(name, StringComparer.OrdinalIgnoreCase));
    }
}

namespace Zeta.EnterpriseLibrary.Data.Caching.BackendStorage
{
    /// <summary>
    /// Where a data cache keeps its items.
    /// </summary>
    public abstract class DataCacheBackendStorageBase
    {
        public abstract void Clear();

        /// <summary>
        /// Removes the items of the transaction that depend on one of the names; returns how many.
        /// </summary>
        public abstract int InvalidateData(int transactionHash, IList<string> relatedObjectNames);

        public abstract bool GetDataTable(int transactionHash, int key, out DataItemHolder<object> result);

        public abstract void SetDataTable(int transactionHash, int key, DataItemHolder<object> dataItemHolder);

        public abstract bool SupportsCleanupOldEntries { get; }

        public abstract int CleanupOldEntries();

        public abstract int TotalItemsInCacheCount { get; }

        /// <summary>
        /// One key for a cache key within a transaction.
        /// </summary>
        protected static long MakeLong(int key, int transactionHash) => ((long)transactionHash << 32) | (uint)key;
    }
}
