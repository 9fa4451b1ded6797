/*
 * Stores data-cache holders in the ASP.NET application cache, which every request of the
 * application shares. Each key starts with a fixed prefix so these entries can be told apart from
 * other cache entries. GetDataTable and SetDataTable build the same key from the prefix and
 * MakeLong of the item key and transaction hash. Clear, InvalidateData and the count walk the
 * whole cache and touch only prefixed keys.
 */
namespace SybeNix.WebMain.Code.Data
{
    using System.Collections.Generic;
    using System.Web;
    using Zeta.EnterpriseLibrary.Data.Caching;
    using Zeta.EnterpriseLibrary.Data.Caching.BackendStorage;

    public class WebDataCacheBackendStorage : DataCacheBackendStorageBase
    {
        private const string Prefix = "c43728_";

        /// <summary>
        /// This is read on every access, so each member needs a current HTTP request; with none,
        /// HttpContext.Current is null and the access throws.
        /// </summary>
        private static System.Web.Caching.Cache webCache
        {
            get { return HttpContext.Current.Cache; }
        }

        public override void Clear()
        {
            List<string> toRemove = new List<string>();
            System.Collections.IDictionaryEnumerator myEnum = webCache.GetEnumerator();
            while (myEnum.MoveNext())
            {
                string key = (string) myEnum.Key;
                if (key.StartsWith(Prefix))
                    toRemove.Add(key);
            }
            // Keys are removed only after the walk ends, so the cache is not changed while it is
            // being enumerated.
            foreach (string o in toRemove)
                webCache.Remove(o);
        }

        public override int InvalidateData(int transactionHash, IList<string> relatedObjectNames)
        {
            List<string> toRemove = new List<string>();
            System.Collections.IDictionaryEnumerator myEnum = webCache.GetEnumerator();
            string key;
            DataItemHolder<object> v;
            while (myEnum.MoveNext())
            {
                key = (string) myEnum.Key;
                if (key.StartsWith(Prefix))
                {
                    // Every prefixed entry is expected to be a DataItemHolder<object>; any other
                    // value makes this cast throw.
                    v = (DataItemHolder<object>) myEnum.Value;
                    // An entry is removed only when its transaction hash equals the given one and
                    // its related names also match the given list.
                    if (v.TransactionHash == transactionHash)
                        if (v.HasRelatedObjectNamesMatch(relatedObjectNames))
                            toRemove.Add(key);
                }
            }

            int cnt = 0;
            foreach (string o in toRemove)
            {
                webCache.Remove(o);
                cnt++;
            }

            return cnt;
        }

        public override bool GetDataTable(int transactionHash, int key, out DataItemHolder<object> result)
        {
            // This uses the same key form as SetDataTable; a missing entry, or one of another
            // type, gives null and returns false.
            string ikey = Prefix + MakeLong(key, transactionHash);
            result = webCache[ikey] as DataItemHolder<object>;
            return (result != null);
        }

        public override void SetDataTable(int transactionHash, int key, DataItemHolder<object> dataItemHolder)
        {
            string ikey = Prefix + MakeLong(key, transactionHash);
            webCache[ikey] = dataItemHolder;
        }

        public override bool SupportsCleanupOldEntries
        {
            get { return false; }
        }

        public override int CleanupOldEntries()
        {
            return 0;
        }

        public override int TotalItemsInCacheCount
        {
            get
            {
                int cnt = 0;
                System.Collections.IDictionaryEnumerator myEnum = webCache.GetEnumerator();
                while (myEnum.MoveNext())
                {
                    string key = (string) myEnum.Key;
                    if (key.StartsWith(Prefix))
                        cnt++;
                }
                return cnt;
            }
        }
    }
}
