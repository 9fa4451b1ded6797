/*
 * Wraps a cached item with its related object names and the local time it was created.
 */
namespace Ralvenor.VoyagerLibrary.Core.Data.Caching;

public class DataItemHolder<T>
{
    private readonly DateTime _dateCreated;

    public DataItemHolder(T item, IList<string>? relatedObjectNames)
    {
        _dateCreated = DateTime.Now;
        Item = item;
        RelatedObjectNames = relatedObjectNames;
    }

    public T Item { get; }

    public IList<string>? RelatedObjectNames { get; }

    public static bool HasMatch(IList<string>? a, IList<string>? b)
    {
        // False if either list is null or empty. Otherwise true when any name in a also appears in
        // b, so [Orders] against [Customers, Orders] matches.
        if (! ((null != a) && (a.Count > 0)) ||
            ! ((null != b) && (b.Count > 0)))
        {
            return false;
        }

        return a.Any(b.Contains);
    }

    public bool HasRelatedObjectNamesMatch(IList<string> relatedObjectNames)
    {
        return HasMatch(relatedObjectNames, RelatedObjectNames);
    }

    internal bool CheckIfRemove(DataCacheManager dataCacheManager)
    {
        // Expired once creation time plus the owner's live time has passed, for example 30 s after
        // creation. A live time of 0 expires it almost at once.
        return _dateCreated.AddSeconds(dataCacheManager.ObjectInCacheMaxLiveTimeSeconds) < DateTime.Now;
    }
}
