/*
 * Carries a snapshot of listeners and the invalidated object names out of DataCacheManager's lock,
 * so CheckCallNotifications can call each listener afterwards with one shared event-args object.
 * Null names mean the whole cache was cleared. With no listeners, nothing is called and nothing is
 * traced.
 */
namespace Ralvenor.VoyagerLibrary.Core.Data.Caching;
using System.Diagnostics;

public sealed class DataCacheManagerInvalidateResult
{
    private readonly IDataCacheManagerNotification[]? _notifications;
    private readonly IList<string>? _relatedObjectNames;

    internal DataCacheManagerInvalidateResult(IDataCacheManagerNotification[]? notifications,
        IList<string>? relatedObjectNames)
    {
        _notifications = notifications;
        _relatedObjectNames = relatedObjectNames;
    }

    public static DataCacheManagerInvalidateResult Empty => new(null, null);

    public void CheckCallNotifications()
    {
        if ((_notifications == null) || (_notifications.Length <= 0))
        {
            return;
        }

        var args = new InvalidatedDataEventArgs(_relatedObjectNames);
        foreach (var notification in _notifications)
        {
            notification.OnInvalidatedData(this, args);
        }

        Trace.WriteLine(string.Format("[SqlCache] Finished notifying of invalidating data with transaction hash '{0}'.", GetHashCode()));
    }
}
