// Stand-in for SmartThreadPool (Amib.Threading): the pool, its work item groups and results over .NET threads,
// written from the callers in this repository.
using Amib.Threading.Internal;

namespace Amib.Threading;

public delegate object WorkItemCallback(object state);

public delegate void PostExecuteWorkItemCallback(IWorkItemResult workItemResult);

public enum WorkItemPriority
{
    Lowest,
    BelowNormal,
    Normal,
    AboveNormal,
    Highest
}

public enum CallToPostExecute
{
    /// <summary>
    /// The post-execute callback runs also for a work item that was canceled before it started.
    /// </summary>
    Always
}

public interface IWaitableResult;

public interface IWorkItemResult : IWaitableResult
{
    bool IsCompleted { get; }

    bool IsCanceled { get; }

    object Result { get; }

    object Exception { get; }

    object State { get; }
}

public interface IWorkItemsGroup
{
    /// <summary>
    /// The post-execute callback runs when the work item has run, not when it was canceled before.
    /// </summary>
    IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, WorkItemPriority workItemPriority);

    IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, CallToPostExecute callToPostExecute, WorkItemPriority workItemPriority);

    /// <summary>
    /// Drops the queued work items and marks the running ones as canceled; running work is not
    /// aborted, it sees the mark through its work item.
    /// </summary>
    void Cancel();
}

public sealed class STPStartInfo;

public sealed class WIGStartInfo;

/// <summary>
/// Wraps an exception that a work item threw.
/// </summary>
public sealed class WorkItemResultException : Exception;

public sealed class SmartThreadPool
{
    [ThreadStatic] private static ThreadEntry _currentThreadEntry;

    private readonly List<WorkItemsGroup> _groups = [];
    private readonly object _idleLock = new();
    private int _pendingWorkItems;

    public SmartThreadPool(STPStartInfo stpStartInfo)
    {
    }

    // Read by reflection to find the work item the current thread runs.
    private static ThreadEntry CurrentThreadEntry => _currentThreadEntry;

    /// <summary>
    /// The pool is not started suspended, so queued work runs from construction on.
    /// </summary>
    public void Start()
    {
    }

    /// <summary>
    /// A group runs at most <paramref name="concurrency"/> of its work items at a time, the highest
    /// priority first and in queue order within one priority.
    /// </summary>
    public IWorkItemsGroup CreateWorkItemsGroup(int concurrency, WIGStartInfo wigStartInfo)
    {
        var group = new WorkItemsGroup(this, Math.Max(1, concurrency));
        lock (_groups) _groups.Add(group);
        return group;
    }

    public void WaitForIdle() => WaitForIdle(Timeout.Infinite);

    /// <summary>
    /// Waits until no work item is queued or running; false when the time ran out first.
    /// </summary>
    public bool WaitForIdle(int millisecondsTimeout)
    {
        var deadline = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
        lock (_idleLock)
        {
            while (_pendingWorkItems > 0)
            {
                if (millisecondsTimeout == Timeout.Infinite)
                    Monitor.Wait(_idleLock);
                else
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_idleLock, left)) return _pendingWorkItems == 0;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Cancels all groups and returns without waiting for running work items.
    /// </summary>
    public void Shutdown() => Shutdown(TimeSpan.Zero);

    /// <summary>
    /// Cancels all groups and gives running work items up to <paramref name="timeout"/> to finish.
    /// </summary>
    public void Shutdown(TimeSpan timeout)
    {
        WorkItemsGroup[] groups;
        lock (_groups) groups = _groups.ToArray();
        foreach (var group in groups) group.Cancel();
        WaitForIdle((int)Math.Max(0, timeout.TotalMilliseconds));
    }

    /// <summary>
    /// Waits until one of the work items is done and returns its index.
    /// </summary>
    public static int WaitAny(IWaitableResult[] waitableResults) =>
        WaitHandle.WaitAny(waitableResults.Select(r => (WaitHandle)((WorkItem)r).Done).ToArray());

    internal void OnQueued()
    {
        lock (_idleLock) _pendingWorkItems++;
    }

    internal void OnDone()
    {
        lock (_idleLock)
        {
            _pendingWorkItems--;
            Monitor.PulseAll(_idleLock);
        }
    }

    internal static void Run(WorkItem workItem)
    {
        _currentThreadEntry = new ThreadEntry(workItem);
        try
        {
            workItem.Execute();
        }
        finally
        {
            _currentThreadEntry = null;
        }
    }

    private sealed class ThreadEntry(WorkItem currentWorkItem)
    {
        public WorkItem CurrentWorkItem { get; } = currentWorkItem;
    }
}

internal sealed class WorkItemsGroup(SmartThreadPool pool, int concurrency) : IWorkItemsGroup
{
    private readonly List<WorkItem> _queued = [];
    private readonly List<WorkItem> _running = [];
    private int _workers;

    public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, WorkItemPriority workItemPriority) =>
        queue(new WorkItem(callback, state, postExecuteWorkItemCallback, false, workItemPriority));

    public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, CallToPostExecute callToPostExecute, WorkItemPriority workItemPriority) =>
        queue(new WorkItem(callback, state, postExecuteWorkItemCallback, callToPostExecute == CallToPostExecute.Always, workItemPriority));

    public void Cancel()
    {
        WorkItem[] dropped;
        lock (_queued)
        {
            dropped = _queued.ToArray();
            _queued.Clear();
            foreach (var workItem in _running) workItem.MarkCanceled();
        }
        foreach (var workItem in dropped)
        {
            workItem.CancelQueued();
            pool.OnDone();
        }
    }

    private WorkItem queue(WorkItem workItem)
    {
        pool.OnQueued();
        lock (_queued)
        {
            _queued.Add(workItem);
            if (_workers < concurrency)
            {
                _workers++;
                new Thread(work) { IsBackground = true, Name = "SmartThreadPool worker" }.Start();
            }
        }
        return workItem;
    }

    // One worker thread: runs queued work items until the queue is empty.
    private void work()
    {
        while (true)
        {
            WorkItem next;
            lock (_queued)
            {
                if (_queued.Count == 0)
                {
                    _workers--;
                    return;
                }
                next = _queued.First(w => w.Priority == _queued.Max(q => q.Priority));
                _queued.Remove(next);
                _running.Add(next);
            }
            SmartThreadPool.Run(next);
            lock (_queued) _running.Remove(next);
            pool.OnDone();
        }
    }
}
