// Stand-in for SmartThreadPool (Amib.Threading): one queued work item and its result, written from the callers in this repository.
using System.Diagnostics;

namespace Amib.Threading.Internal;

public sealed class WorkItem : IWorkItemResult
{
    private readonly WorkItemCallback _callback;
    private readonly PostExecuteWorkItemCallback _postExecute;
    private readonly bool _postExecuteAlways;
    private volatile bool _isCanceled;
    private volatile bool _isCompleted;

    internal WorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecute, bool postExecuteAlways, WorkItemPriority priority)
    {
        _callback = callback;
        State = state;
        _postExecute = postExecute;
        _postExecuteAlways = postExecuteAlways;
        Priority = priority;
    }

    internal WorkItemPriority Priority { get; }

    internal ManualResetEvent Done { get; } = new(false);

    /// <summary>
    /// True once the work item is canceled, also while it still runs.
    /// </summary>
    public bool IsCanceled => _isCanceled;

    public bool IsCompleted => _isCompleted;

    public object Result { get; private set; }

    public object Exception { get; private set; }

    public object State { get; }

    internal void MarkCanceled() => _isCanceled = true;

    internal void Execute()
    {
        try
        {
            Result = _callback(State);
        }
        catch (Exception x)
        {
            Exception = x;
        }
        _isCompleted = true;
        finish(true);
    }

    internal void CancelQueued()
    {
        _isCanceled = true;
        finish(_postExecuteAlways);
    }

    private void finish(bool callPostExecute)
    {
        if (callPostExecute && _postExecute != null && (_postExecuteAlways || !_isCanceled))
        {
            try
            {
                _postExecute(this);
            }
            catch (Exception x)
            {
                Trace.TraceError($"Post-execute callback of a work item failed: {x}");
            }
        }
        Done.Set();
    }
}
