/*
 * Caches query result tables by their SQL text in a pluggable backend store, alongside a plain
 * keyed object map, and tracks hit, miss, add and remove counts. Initialize picks the store from
 * the configuration. GetDataTable and SetDataTable then read and write it under _thisLock, and
 * SetDataTable trims the store once it grows past the configured maximum. A timer started by
 * StartScavenge runs doScavenge, which removes expired entries and then calls registered
 * listeners. Invalidation methods return a result holding a snapshot of the listeners, which the
 * caller uses to notify them outside the lock. Disposing stops the scavenger and drops storage,
 * listeners and configuration.
 */
using System.Configuration;
using Ralvenor.VoyagerLibrary.Core.Common;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching.BackendStorage;

namespace Ralvenor.VoyagerLibrary.Core.Data.Caching;

/// <summary>
/// Caches query result tables keyed by the SQL text; counters and the notification list
/// are guarded by _thisLock.
/// </summary>
public class DataCacheManager : IDisposable
{
    private readonly Lock _thisLock = new();
    /// <summary>
    /// Reads the same appSettings key as DataCacheManagerConfiguration.IsEnabled, so both flags
    /// start from one setting but can later be changed separately.
    /// </summary>
    private bool _isActive = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["ralvenor:dataCache.IsEnabled"], true);
    private int _addCount;
    private Timer? _backgroundScavengerTimer;
    private DataCacheManagerConfiguration? _configuration;
    private int _hitCount;
    /// <summary>
    /// These flags are longs set through Interlocked (1 means set, 0 means clear), so the timer
    /// thread and StopScavenge can read and write them without the lock.
    /// </summary>
    private long _isScavengeRunning;
    private long _wantStopScavenge;
    private DateTime _lastScavengeRunTime = DateTime.MinValue;
    private int _missCount;
    /// <summary>
    /// Volatile because RegisterNotification and UnregisterNotification test it for null before
    /// taking the lock.
    /// </summary>
    private volatile List<IDataCacheManagerNotification>? _notifications;
    private int _removeCount;
    private int _scavengeRunCount;
    private DataCacheBackendStorageBase? _storage;

    public bool IsActive
    {
        get => _isActive;
        // Enabling sets the flag before StartScavenge, and disabling calls StopScavenge before
        // clearing it, because both methods act only while _isActive is true.
        set
        {
            if (_isActive == value)
            {
                return;
            }

            if (value)
            {
                _isActive = value;
                StartScavenge();
            }
            else
            {
                StopScavenge();
                _isActive = value;
            }
        }
    }

    public DataCacheManagerStatusInformation StatusInformation
    {
        get
        {
            // The counters are read under the lock so the snapshot stays consistent with
            // concurrent hits, misses and adds.
            using (var scope = _thisLock.EnterScope())
            {
                return new DataCacheManagerStatusInformation(_hitCount, _missCount,
                    _storage?.TotalItemsInCacheCount ?? 0, _addCount,
                    _removeCount, _scavengeRunCount, _lastScavengeRunTime);
            }
        }
    }

    /// <summary>
    /// Zero until Initialize supplies a configuration. It is used for the default store's expiry
    /// check and as the memory-cache sliding expiration.
    /// </summary>
    public int ObjectInCacheMaxLiveTimeSeconds => _configuration?.ObjectInCacheMaxLiveTimeSeconds ?? 0;

    public bool IsScavengeRunning
    {
        get => Interlocked.Read(in _isScavengeRunning) == 1;
        private set => Interlocked.Exchange(ref _isScavengeRunning, value ? 1 : 0);
    }

    public bool wantStopScavenge
    {
        get => Interlocked.Read(in _wantStopScavenge) == 1;
        private set => Interlocked.Exchange(ref _wantStopScavenge, value ? 1 : 0);
    }

    public bool IsDisposed { get; private set; }

    public void Dispose()
    {
        doDispose();
        GC.SuppressFinalize(this);
    }

    public void Initialize(DataCacheManagerConfiguration configuration)
    {
        // Only chooses and builds the store and does not start scavenging, so StartScavenge (or
        // switching IsActive on) must follow. A second call replaces the store with a new, empty
        // one.
        checkThrowIsDisposed();
        _configuration = configuration;
        _storage = (configuration.UseDotNetMemoryCackeBackend)
            ? new DotNetMemoryCacheBackendStorage { Owner = this }
            : new DefaultDataCacheBackendStorage { Owner = this };
    }

    /// <summary>
    /// Exceptions are caught and traced because an exception escaping a finalizer ends the process.
    /// </summary>
    ~DataCacheManager()
    {
        try
        {
            doDispose();
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.TraceWarning($"Error while finalizing DataCacheManager: {ex}");
        }
    }

    /// <summary>
    /// Drops every keyed object and every table entry. Listeners are snapshotted only when the
    /// store reported entries, so clearing an empty cache gives a result that notifies no one. The
    /// result carries null names, meaning everything. The caller calls the listeners through
    /// CheckCallNotifications after the lock is released.
    /// </summary>
    public DataCacheManagerInvalidateResult InvalidateData()
    {
        checkThrowIsDisposed();
        IDataCacheManagerNotification[]? notificationsToCheck;
        using (var scope = _thisLock.EnterScope())
        {
            _objects.Clear();
            // The count is taken before Clear so it can be added to _removeCount.
            var removedItems = _storage?.TotalItemsInCacheCount ?? 0;
            if (removedItems > 0)
            {
                _storage?.Clear();
                _removeCount += removedItems;
                notificationsToCheck = ((_notifications != null) && (_notifications.Count > 0))
                    ? _notifications.ToArray()
                    : null;
            }
            else
            {
                notificationsToCheck = null;
            }
        }

        return new DataCacheManagerInvalidateResult(notificationsToCheck, null);
    }

    public DataCacheManagerInvalidateResult InvalidateData(IList<string> relatedObjectNames)
    {
        checkThrowIsDisposed();
        // Null or empty names remove nothing and give a result with no listeners. Otherwise the
        // listeners are snapshotted even if nothing was removed; the memory-cache store always
        // reports zero because its monitors do the eviction.
        if (relatedObjectNames != null && (relatedObjectNames.Count > 0))
        {
            IDataCacheManagerNotification[]? notificationsToCheck;
            using (var scope = _thisLock.EnterScope())
            {
                if (_storage != null)
                {
                    _removeCount += _storage.InvalidateData(relatedObjectNames);
                }

                notificationsToCheck = ((_notifications != null) && (_notifications.Count > 0))
                    ? _notifications.ToArray()
                    : null;
            }

            return new DataCacheManagerInvalidateResult(notificationsToCheck, relatedObjectNames);
        }


        return new DataCacheManagerInvalidateResult(null, relatedObjectNames);
    }

    /// <summary>
    /// Does nothing unless configured, active, enabled and scavenging allowed; calling it twice
    /// replaces the timer, disposing the earlier one.
    /// </summary>
    public void StartScavenge()
    {
        if (_configuration != null && _isActive && _configuration.IsEnabled && _configuration.AllowBackgroundScavenging)
        {
            checkThrowIsDisposed();
            if ((_storage != null) && _storage.SupportsCleanupOldEntries && _configuration.AllowBackgroundScavenging)
            {
                // Resetting the flag keeps one left over from an earlier stop from making every
                // tick return at once. The interval is in seconds and becomes milliseconds for
                // both the first due time and the period, so 60 s becomes 60000 ms.
                wantStopScavenge = false;
                _backgroundScavengerTimer?.Dispose();
                _backgroundScavengerTimer = new Timer(doScavenge,
                    null,
                    _configuration.BackgroundScavengerIntervalSeconds * 1000,
                    _configuration.BackgroundScavengerIntervalSeconds * 1000);
            }
        }
    }

    public void StopScavenge()
    {
        // Sets the stop flag, which doScavenge and the store's cleanup poll, then waits up to 10
        // seconds in 100 ms steps for a running pass to finish before disposing the timer. A pass
        // still running after the wait is not interrupted. The flag is cleared at the end.
        if (_isActive && _configuration is { IsEnabled: true, AllowBackgroundScavenging: true })
        {
            checkThrowIsDisposed();
            wantStopScavenge = true;
            var maxWaitForScavengerFinish = TimeSpan.FromSeconds(10);
            var scavengerFinishWaitingUntil = DateTime.Now.Add(maxWaitForScavengerFinish);
            while (IsScavengeRunning && DateTime.Now <= scavengerFinishWaitingUntil)
            {
                Thread.Sleep(100);
            }

            using (var scope = _thisLock.EnterScope())
            {
                if (_backgroundScavengerTimer != null)
                {
                    var timerTemp = _backgroundScavengerTimer;
                    _backgroundScavengerTimer = null;
                    timerTemp?.Dispose();
                }
            }

            wantStopScavenge = false;
        }
    }

    /// <summary>
    ///     Registers a <see cref="IDataCacheManagerNotification" /> that should be listen up for events from DataCacheManager
    /// </summary>
    /// <param name="notification"></param>
    public void RegisterNotification(IDataCacheManagerNotification notification)
    {
        checkThrowIsDisposed();
        // The list is created lazily. CompareExchange under the lock keeps two first callers from
        // each installing a list. Registering the same listener twice leaves one entry.
        if (_notifications == null)
        {
            using (var scope = _thisLock.EnterScope())
            {
                Interlocked.CompareExchange(ref _notifications, [], null);
            }
        }

        using (var scope = _thisLock.EnterScope())
        {
            if (!_notifications.Contains(notification))
            {
                _notifications.Add(notification);
            }
        }
    }

    private void checkThrowIsDisposed()
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException("DataCacheManager");
        }
    }

    public void UnregisterNotification(IDataCacheManagerNotification notification)
    {
        // Has no disposal check and does nothing when no listener was ever registered.
        if (_notifications != null)
        {
            using (var scope = _thisLock.EnterScope())
            {
                _notifications.Remove(notification);
            }
        }
    }

    private void doDispose()
    {
        // StopScavenge runs before IsDisposed is set, because it throws ObjectDisposedException
        // afterwards and acts only while _isActive is still true. Later calls from Dispose or the
        // finalizer do nothing.
        if (!IsDisposed)
        {
            StopScavenge();
            IsDisposed = true;
            _isActive = false;
            _backgroundScavengerTimer?.Dispose();
            _backgroundScavengerTimer = null;
            _storage = null;
            _notifications = null;
            _configuration = null;
        }
    }

    /// <summary>
    /// Objects kept under a key of the caller's (such as a tracker's capabilities), whether or not the table cache is
    /// configured; <see cref="InvalidateData()"/> drops them too.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, object?> _objects = new();

    /// <summary>The object kept under the key, or <paramref name="defaultValue"/>.</summary>
    public object? GetData(string key, object? defaultValue) =>
        _isActive && _objects.TryGetValue(key, out var value) ? value : defaultValue;

    /// <summary>
    /// Stores or replaces the value only while active. While inactive, writes are dropped and
    /// GetData returns the default even for stored keys.
    /// </summary>
    public void SetData(string key, object? data)
    {
        if (_isActive) _objects[key] = data;
    }

    internal bool GetDataTable<T>(out T? result, string sql) where T : DataTable
    {
        // Returns an uncounted miss when the manager is unconfigured, inactive or disabled, or the
        // SQL is empty. The disposal check comes afterwards, so a disposed manager, whose
        // configuration was cleared, also just misses.
        if (_configuration == null || !_isActive || !_configuration.IsEnabled || string.IsNullOrEmpty(sql))
        {
            result = null;
            return false;
        }

        checkThrowIsDisposed();
        // The scope is entered and released explicitly, which is equivalent to a using block.
        var thisLockScope = _thisLock.EnterScope();
        try
        {
            var key = sql;
            if ((_storage != null) && _storage.GetDataTable(key, out var dataTableHolder))
            {
                // The stored item is cast to T. An entry stored with null data still counts as a
                // hit and returns true with a null result.
                var holder = (T?)dataTableHolder?.Item;
                // With CopyReturnedDataTables set, callers get a copy, so changing it leaves the
                // cached table intact. Otherwise they share the cached instance.
                if (_configuration.CopyReturnedDataTables)
                {
                    result = (T?)((DataTable?)holder)?.Copy();
                }
                else
                {
                    result = holder;
                }

                _hitCount++;
                return true;
            }

            result = null;
            _missCount++;
            return false;
        }
        finally
        {
            thisLockScope.Dispose();
        }
    }

    internal void SetDataTable(string sql, object? data, IList<string>? relatedObjectNames)
    {
        if (_isActive && _configuration is { IsEnabled: true } && !string.IsNullOrEmpty(sql))
        {
            checkThrowIsDisposed();
            using (var scope = _thisLock.EnterScope())
            {
                // The key is the SQL text exactly as given, so two texts that differ only in
                // whitespace or case are separate entries.
                var key = sql;
                var dataItemHolder = new DataItemHolder<object?>(data, relatedObjectNames);
                _storage?.SetDataTable(key, dataItemHolder);
                // The trim target is the maximum minus the remove count. With 1000 and 100 the
                // target is 900, so a store of 1001 entries loses 101. The result goes negative
                // only when ObjectsToRemoveWhenScavening is negative: -10 gives a target of 1010,
                // 1001 - 1010 = -9, and the whole cache is invalidated instead.
                if (_storage?.TotalItemsInCacheCount > _configuration.MaximumObjectsInCacheBeforeScavening)
                {
                    var addedCount =
                        _configuration.MaximumObjectsInCacheBeforeScavening -
                        _configuration.ObjectsToRemoveWhenScavening;
                    var isToRemoveCount = _storage?.TotalItemsInCacheCount - addedCount;
                    if (isToRemoveCount < 0)
                    {
                        InvalidateData();
                    }
                    else
                    {
                        _storage?.RemoveOldestNItems(isToRemoveCount ?? 0);
                    }
                }

                // Counts each write that reaches this point, whether or not it added a new key.
                _addCount++;
            }
        }
    }

    /// <summary>
    /// Runs inside doScavenge's lock. It passes the stop flag as the cancel callback so
    /// StopScavenge can cut a long pass short.
    /// </summary>
    private void cleanupOldEntries()
    {
        checkThrowIsDisposed();
        if ((_storage != null) && (_configuration != null) && _storage.SupportsCleanupOldEntries &&
            (_storage.TotalItemsInCacheCount > 0) && _configuration.AllowBackgroundScavenging)
        {
            var removedCount = _storage.CleanupOldEntries(() => wantStopScavenge);
            _removeCount += removedCount;
        }
    }

    /// <summary>
    /// This is the timer callback. It skips the tick if a pass is still running or a stop is
    /// pending. Expired entries are removed under the lock, and listeners are called after the lock
    /// is released, with the stop flag checked before each one. The finally resets
    /// IsScavengeRunning, which ends StopScavenge's wait.
    /// </summary>
    private void doScavenge(object? state)
    {
        checkThrowIsDisposed();
        if (IsScavengeRunning)
        {
            return;
        }

        if (wantStopScavenge)
        {
            return;
        }

        IsScavengeRunning = true;
        try
        {
            IDataCacheManagerNotification[]? notificationsToCheck;
            using (var scope = _thisLock.EnterScope())
            {
                _scavengeRunCount++;
                cleanupOldEntries();
                if (wantStopScavenge)
                {
                    return;
                }

                // Not reached when a stop arrives during cleanup, so the last-run time then stays
                // unchanged.
                _lastScavengeRunTime = DateTime.Now;
                notificationsToCheck = ((_notifications != null) && (_notifications.Count > 0))
                    ? _notifications.ToArray()
                    : null;
            }

            if (notificationsToCheck != null)
            {
                if (wantStopScavenge)
                {
                    return;
                }

                foreach (var notification in notificationsToCheck)
                {
                    if (wantStopScavenge)
                    {
                        return;
                    }

                    notification.OnScavenged(this, EventArgs.Empty);
                }
            }
        }
        finally
        {
            IsScavengeRunning = false;
        }
    }

    public bool CheckWantCache()
    {
        checkThrowIsDisposed();
        return _configuration != null && _isActive && _configuration.IsEnabled;
    }

    /// <summary>
    /// Null information means no caching. Default and UseCache both allow caching, BypassCache does
    /// not, and any other value throws.
    /// </summary>
    public bool CheckWantCache(DataCacheInformation dataCacheInformation)
    {
        checkThrowIsDisposed();

        if (_configuration is not { IsEnabled: true } || !_isActive)
        {
            return false;
        }

        if (dataCacheInformation == null)
        {
            return false;
        }

        return dataCacheInformation.Usage switch
        {
            DataCacheUsage.Default => true,
            DataCacheUsage.BypassCache => false,
            DataCacheUsage.UseCache => true,
            _ => throw new ArgumentOutOfRangeException(nameof(dataCacheInformation))
        };
    }
}
