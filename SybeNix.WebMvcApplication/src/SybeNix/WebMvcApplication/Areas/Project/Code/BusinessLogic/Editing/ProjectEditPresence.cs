using Microsoft.Extensions.Caching.Memory;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Editing;

// Who currently has an object open for editing - in-memory, per process, expiring
// after a short lifetime, so a tab that quits without saying goodbye stops being reported
// instead of sitting "open" until restart. A too-short lifetime only means
// the opener needs to touch again.
internal static class ProjectEditPresence
{
    /// <summary>
    /// Ninety seconds both drops idle entries inside Touch and sets the cache entry's expiry, so an
    /// opener must touch again within that window to stay listed.
    /// </summary>
    private static readonly TimeSpan Lifetime = TimeSpan.FromSeconds(90);
    private static readonly Lock Gate = new();

    internal sealed record Editor(int UserId, DateTimeOffset Since, DateTimeOffset LastSeen);

    // Read-modify-write the whole per-object dictionary under one lock, and
    // re-set it each time so the cache entry's lifetime follows the most recent activity
    internal static Editor[] Touch(IMemoryCache cache, Guid projectId, Guid objectId, string kind,
        int objectNumber, int userId, Guid editorId, bool active, DateTimeOffset now)
    {
        // The key includes the type, so it cannot collide with other cache users holding the same
        // ids, kind and number.
        object key = (typeof(ProjectEditPresence), projectId, objectId, kind, objectNumber);
        lock (Gate)
        {
            var entries = cache.Get<Dictionary<(int UserId, Guid EditorId), Editor>>(key) ?? new();
            // Stale entries are pruned on every touch, because the cache entry itself lives on
            // while anyone else keeps touching.
            foreach (var entry in entries.Where(entry => entry.Value.LastSeen <= now - Lifetime).ToArray())
                entries.Remove(entry.Key);

            var identity = (userId, editorId);
            if (active)
            {
                // A repeat touch keeps the first Since and only moves LastSeen forward.
                var since = entries.TryGetValue(identity, out var existing) ? existing.Since : now;
                entries[identity] = new Editor(userId, since, now);
            }
            else
                entries.Remove(identity);

            if (entries.Count == 0)
                cache.Remove(key);
            else
                cache.Set(key, entries, Lifetime);

            // The caller is left out, and a user with several editors is reported once, by their
            // earliest Since.
            return entries.Where(entry => entry.Key != identity).Select(entry => entry.Value)
                .OrderBy(entry => entry.Since).DistinctBy(entry => entry.UserId).ToArray();
        }
    }
}
