/*
 * Declares the callbacks for cache invalidation and scavenging, and DataCacheUsage, in which None
 * is an alias equal to BypassCache.
 */
using System;
using System.Runtime.Caching;
using System.Collections.Concurrent;

namespace Ralvenor.VoyagerLibrary.Core.Data.Caching
{
    public interface IDataCacheManagerNotification
    {
        void OnInvalidatedData(Object sender, InvalidatedDataEventArgs args);
        void OnScavenged(Object sender, EventArgs args);
    }

    public enum DataCacheUsage
    {
        Default,
        BypassCache,
        UseCache,
        None = BypassCache
    }
}
