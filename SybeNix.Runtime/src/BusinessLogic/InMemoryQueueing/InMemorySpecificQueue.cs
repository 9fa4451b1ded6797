namespace SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing;

/// <summary>
/// The first-in first-out line of one queue kind. An item counts as a duplicate when an item with the
/// same object, kind of work and tag is already waiting. The manager holds the lock.
/// </summary>
public class InMemorySpecificQueue
{
    private readonly LinkedList<InMemoryQueueItem> _items = new();

    public void Clear() => _items.Clear();

    public int Count => _items.Count;

    public bool Enqueue(InMemoryQueueItem item, bool allowDuplicates)
    {
        if (!allowDuplicates && _items.Any(i => ReferenceEquals(i.Item, item.Item) && Equals(i.Model, item.Model) && i.What == item.What && Equals(i.Tag, item.Tag)))
            return false;
        _items.AddLast(item);
        return true;
    }

    /// <summary>
    /// Null when the line is empty.
    /// </summary>
    public InMemoryQueueItem Dequeue()
    {
        var first = _items.First;
        if (first == null)
            return null;
        _items.RemoveFirst();
        return first.Value;
    }

    public InMemoryQueueItem Peek() => _items.First?.Value;
}
