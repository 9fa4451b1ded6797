/*
 * Keeps one in-memory queue of work items per InMemoryQueueType for a project. Each
 * InMemoryQueueItem carries either a DBObjectBase, with an optional tag or purpose string, or an
 * arbitrary model with a purpose. The manager creates each queue on first request and passes
 * enqueue, dequeue, peek and clear calls to it under one lock. One enqueue path can make a worker
 * wait until the GUI queue has drained.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing;

[DebuggerDisplay("Item = {Item}, what = {What}, tag = {Tag}")]
public class InMemoryQueueItem
{
    public InMemoryQueueItem()
    {
    }
    public InMemoryQueueItem(DBObjectBase item)
    {
        Item = item;
    }
    public InMemoryQueueItem(DBObjectBase item, object? tag)
    {
        Item = item;
        Tag = tag;
    }
    public InMemoryQueueItem(object model, string purpose)
    {
        Model = model;
        What = purpose;
    }
    public InMemoryQueueItem(DBObjectBase item, string what)
    {
        Item = item;
        What = what;
    }

    public string? What { get; }
    public object? Tag { get; set; }
    public object? Model { get; }

    [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
    public DBObjectBase? Item { get; }
}

public class InMemoryQueueManager(Project project) : DBObjectsManagerBase(project)
{
    /// <summary>
    /// GetQueue fills this lazily and no entry is ever removed, so Clear empties queues but keeps
    /// them.
    /// </summary>
    private readonly Dictionary<InMemoryQueueType, InMemorySpecificQueue> _queues = [];
    private readonly Lock _thisLock = new();

    public int QueueCount
    {
        get
        {
            using (_thisLock.EnterScope())
                return _queues.Count;
        }
    }

    /// <summary>
    /// Any call naming a new type, including Peek, Dequeue or Clear, adds an empty queue and so
    /// raises QueueCount.
    /// </summary>
    public InMemorySpecificQueue GetQueue(InMemoryQueueType inMemoryQueueType)
    {
        using (_thisLock.EnterScope())
            return _queues.ContainsKey(inMemoryQueueType)
                ? _queues[inMemoryQueueType]
                : _queues[inMemoryQueueType] = new InMemorySpecificQueue();
    }

    public void Clear(InMemoryQueueType inMemoryQueueType)
    {
        // GetQueue takes the same lock again on this thread, which System.Threading.Lock allows.
        using (_thisLock.EnterScope())
            GetQueue(inMemoryQueueType)
                .Clear();
    }

    public void Clear()
    {
        using (_thisLock.EnterScope())
            foreach (var queue in _queues.Values)
                queue.Clear();
    }

    public bool Enqueue(InMemoryQueueType inMemoryQueueType, InMemoryQueueItem item) =>
        Enqueue(inMemoryQueueType, item, allowDuplicates: false);

    /// <summary>
    /// A call with three positional arguments binds here, not to the waiting overload, because C#
    /// prefers the candidate that needs no default values.
    /// </summary>
    public bool Enqueue(InMemoryQueueType inMemoryQueueType, InMemoryQueueItem item, bool allowDuplicates)
    {
        using (_thisLock.EnterScope())
            return GetQueue(inMemoryQueueType)
                .Enqueue(item, allowDuplicates);
    }

    /// <summary>
    /// With <paramref name="waitingForGuiStillReactsBeforeEnqueing"/> a worker first waits while the GUI has not yet taken
    /// up what it was given (more than <see cref="GuiBacklogLimit"/> items waiting), so that the GUI keeps reacting.
    /// </summary>
    public bool Enqueue(InMemoryQueueType type, InMemoryQueueItem item, bool waitingForGuiStillReactsBeforeEnqueing, bool allowDuplicates = false)
    {
        // This polls every 20 ms with no timeout: with 51 items queued it keeps sleeping, and at
        // 50 it goes on. The count check and the enqueue take the lock separately.
        if (waitingForGuiStillReactsBeforeEnqueing)
            while (GetQueue(type).Count > GuiBacklogLimit)
                Thread.Sleep(20);
        return Enqueue(type, item, allowDuplicates);
    }

    public const int GuiBacklogLimit = 50;

    public InMemoryQueueItem Dequeue(InMemoryQueueType inMemoryQueueType)
    {
        using (_thisLock.EnterScope())
            return GetQueue(inMemoryQueueType)
                .Dequeue();
    }

    public InMemoryQueueItem Peek(InMemoryQueueType inMemoryQueueType)
    {
        using (_thisLock.EnterScope())
            return GetQueue(inMemoryQueueType)
                .Peek();
    }
}
