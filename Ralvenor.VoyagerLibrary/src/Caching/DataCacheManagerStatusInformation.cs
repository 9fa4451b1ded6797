/*
 * An immutable snapshot of DataCacheManager's counters, taken under its lock. ItemsInCacheCount is
 * zero when no store exists, and LastScavengeRunTime stays DateTime.MinValue until a scavenge pass
 * finishes cleanup without a stop request.
 */
namespace Ralvenor.VoyagerLibrary.Core.Data.Caching;

public class DataCacheManagerStatusInformation(
    int hitCount,
    int missCount,
    int itemsInCacheCount,
    int addCount,
    int removeCount,
    int scavengeRunCount,
    DateTime lastScavengeRunTime)
{
    public int HitCount { get; private set; } = hitCount;
    public int MissCount { get; private set; } = missCount;
    public int ItemsInCacheCount { get; private set; } = itemsInCacheCount;
    public int AddCount { get; private set; } = addCount;
    public int RemoveCount { get; private set; } = removeCount;
    public int ScavengeRunCount { get; private set; } = scavengeRunCount;
    public DateTime LastScavengeRunTime { get; private set; } = lastScavengeRunTime;
}
