/*
 * Keeps data-cache holders in HttpContext.Items, so entries live only for the current request and
 * are never shared between requests. Keys are the prefix plus MakeLong of the item key and
 * transaction hash, built the same way in GetDataTable and SetDataTable. Clear, InvalidateData and
 * the count scan the whole dictionary and skip keys that are not strings or lack the prefix. The
 * removal methods collect matching keys first and remove them after the scan.
 */
namespace SybeNix.WebMain.Code.Data
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Web;
    using Zeta.EnterpriseLibrary.Data.Caching;
    using Zeta.EnterpriseLibrary.Data.Caching.BackendStorage;

    public class WebRequestCacheBackendStorage : DataCacheBackendStorageBase
    {
        private const string Prefix = "c41454_";

        private static System.Collections.IDictionary webCache
        {
            get { return HttpContext.Current.Items; }
        }

        public override void Clear()
        {
            List<string> toRemove = new List<string>();
            System.Collections.IDictionaryEnumerator myEnum = webCache.GetEnumerator();
            while (myEnum.MoveNext())
            {
                // Items can hold keys of any type, so non-string keys are skipped rather than
                // cast.
                string key = myEnum.Key as string;
                if (key != null)
                {
                    if (key.StartsWith(Prefix))
                        toRemove.Add(key);
                }
            }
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
                key = myEnum.Key as string;
                if (key != null)
                {
                    if (key.StartsWith(Prefix))
                    {
                        // Prefixed entries are assumed to be DataItemHolder<object>; anything else
                        // makes this cast throw.
                        v = (DataItemHolder<object>) myEnum.Value;
                        if (v.TransactionHash == transactionHash)
                            if (v.HasRelatedObjectNamesMatch(relatedObjectNames))
                                toRemove.Add(key);
                    }
                }
            }

            int cnt = 0;
            // Removal waits until the scan is done because changing Items while its enumerator is
            // in use makes MoveNext throw.
            foreach (string o in toRemove)
            {
                webCache.Remove(o);
                cnt++;
            }

            // The result is the number of matching keys found; for example, three holders for the
            // transaction whose names match give 3.
            return cnt;
        }

        public override bool GetDataTable(int transactionHash, int key, out DataItemHolder<object> result)
        {
            string ikey = Prefix + MakeLong(key, transactionHash);
            result = webCache[ikey] as DataItemHolder<object>;
            return (result != null);
        }

        public override void SetDataTable(int transactionHash, int key, DataItemHolder<object> dataItemHolder)
        {
            string ikey = Prefix + MakeLong(key, transactionHash);
            webCache[ikey] = dataItemHolder;
        }

        /// <summary>
        /// No cleanup is offered here, since the entries go away on their own when the request
        /// ends.
        /// </summary>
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
                    string key = myEnum.Key as string;
                    if (key != null)
                    {
                        if (key.StartsWith(Prefix))
                            cnt++;
                    }
                }
                return cnt;
            }
        }
    }
}
