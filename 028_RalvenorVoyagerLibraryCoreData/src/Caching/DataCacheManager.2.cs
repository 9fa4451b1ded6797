using System;
using System.Runtime.Caching;
using System.Collections.Concurrent;

namespace Ralvenor.VoyagerLibrary.Core.Data.Caching
{
    /// <summary>
    /// A callback interface for two notifications, data invalidation and scavenging.
    /// </summary>
    public interface IDataCacheManagerNotification
    {
        void OnInvalidatedData(Object sender, InvalidatedDataEventArgs args);
        void OnScavenged(Object sender, EventArgs args);
    }

    /// <summary>
    /// Default is a separate value from both explicit choices, so code can tell "no preference"
    /// apart from "use" or "bypass".
    /// </summary>
    public enum DataCacheUsage
    {
        Default,
        BypassCache,
        UseCache,
        // The applications' other names for the three choices; where a name speaks of fresh or
        // changed data, it bypasses the cache.
        DefaultCacheUsage = Default,
        AutomaticFromCommandText = Default,
        Both = Default,
        ByKey = Default,
        Affect = Default,
        DoesNotAffect = Default,
        ResultSetUsing = Default,
        ResultAndAffectAffectedRelations = Default,
        NoAbsolute = Default,
        Use = UseCache,
        UseCachedData = UseCache,
        UseReadOnlyCache = UseCache,
        CacheOnThisClient = UseCache,
        ConsultAndFeedCache = UseCache,
        DataCacheFirst = UseCache,
        Read = UseCache,
        ReadAndWrite = UseCache,
        Retrieve = UseCache,
        Static = UseCache,
        Bypass = BypassCache,
        DoNotUse = BypassCache,
        DoNotUseCache = BypassCache,
        Ignore = BypassCache,
        IgnoreData = BypassCache,
        None = BypassCache,
        No = BypassCache,
        Nothing = BypassCache,
        OutOfScope = BypassCache,
        AlwaysUpToDate = BypassCache,
        UseAndRefresh = BypassCache,
        UseAndInvalidate = BypassCache,
        UseAndUpdateCache = BypassCache,
        ConsultAndInvalidateCache = BypassCache,
        WriteCacheOnly = BypassCache,
        Update = BypassCache,
        ReturnDataSetAfterUpdate = BypassCache,
        ReturnDataSetBeforeUpdate = BypassCache
    }
}
