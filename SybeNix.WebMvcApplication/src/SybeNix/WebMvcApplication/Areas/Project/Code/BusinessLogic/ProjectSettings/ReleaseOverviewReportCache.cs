/*
 * Keeps serialized release overview models in memory for 15 minutes under a new report id. A
 * report is returned only to the same project, user and identity that created it. Add serializes
 * the model and rejects JSON over 8 MiB. It keeps at most three reports per owner triple and
 * stores the bytes in a size-limited MemoryCache. A dictionary holds the same entries without
 * their JSON so they can be searched by owner and pruned. Both stores are only touched under one
 * lock.
 */
using System.Text.Json;
using Microsoft.Extensions.Caching.Memory;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public static class ReleaseOverviewReportCache {
	public const int MaximumReportBytes = 8 * 1024 * 1024;
		private static readonly object Gate = new();
		/// <summary>
		/// Each entry's size is its JSON byte count, so the 64 MiB limit fits eight reports of the
		/// maximum size.
		/// </summary>
		private static readonly MemoryCache Cache = new(new MemoryCacheOptions { SizeLimit = 64L * 1024 * 1024 });
		private static readonly Dictionary<Guid, Entry> Entries = new();
		public static ViewModels.ReleaseReview.ReleaseOverviewViewModel Add(Guid projectId,
			int userId, string identity, ViewModels.ReleaseReview.ReleaseOverviewViewModel model) {
			ArgumentException.ThrowIfNullOrWhiteSpace(identity);
			model.ReportId = Guid.NewGuid();
			// The caller's model is changed in place and the same instance is returned.
			model.ExpiresUtc = DateTime.UtcNow.AddMinutes(15);
			var json = JsonSerializer.SerializeToUtf8Bytes(model);
			if (json.Length > MaximumReportBytes)
				throw new ProjectReleaseComparisonException(nameof(ReleaseComparisonMessage.SnapshotTooLarge));
			lock (Gate) {
				Prune();
				var oldEntries = Entries.Where(item => item.Value.ProjectId == projectId &&
					item.Value.UserId == userId && item.Value.Identity == identity)
					.OrderBy(item => item.Value.ExpiresUtc).ToArray();
				// Entries are sorted oldest first, so with four existing entries the first two are
				// removed. Two remain, and the new one makes three.
				foreach (var item in oldEntries.Take(Math.Max(0, oldEntries.Length - 2)))
					Remove(item.Key);
				var entry = new Entry(projectId, userId, identity, json, model.ExpiresUtc);
				Cache.Set(model.ReportId, entry, new MemoryCacheEntryOptions {
					AbsoluteExpiration = model.ExpiresUtc, Size = json.Length
				});
				// MemoryCache may refuse an entry that would exceed the size limit, and that
				// refusal is reported as a too-large snapshot.
				if (!Cache.TryGetValue(model.ReportId, out _))
					throw new ProjectReleaseComparisonException(nameof(ReleaseComparisonMessage.SnapshotTooLarge));
				// The dictionary copy drops the JSON, so the bytes are held only once, in the
				// cache.
				Entries[model.ReportId] = entry with { Json = [] };
			}
			return model;
		}
		public static ViewModels.ReleaseReview.ReleaseOverviewViewModel Read(Guid projectId, int userId, string identity, Guid id) {
			lock (Gate) {
				Prune();
				// A missing, expired or foreign report all raise the same exception, so a caller
				// cannot tell the cases apart.
				if (!Cache.TryGetValue<Entry>(id, out var entry) || entry == null ||
					entry.ExpiresUtc <= DateTime.UtcNow || entry.ProjectId != projectId ||
					entry.UserId != userId || entry.Identity != identity)
					throw new UnauthorizedAccessException(nameof(ReleaseReplanMessage.ReleaseOverviewUnavailable));
				// Each read deserializes a new model, so callers never share one instance.
				return JsonSerializer.Deserialize<ViewModels.ReleaseReview.ReleaseOverviewViewModel>(entry.Json);
			}
		}
	private sealed record Entry(Guid ProjectId, int UserId, string Identity, byte[] Json, DateTime ExpiresUtc);
	/// <summary>
	/// Drops dictionary entries whose time has passed or that the cache has already evicted,
	/// keeping both stores in step.
	/// </summary>
	private static void Prune() {
		// ToArray copies the matches first, so the dictionary is not modified while it is being
		// enumerated.
		foreach (var item in Entries.Where(item => item.Value.ExpiresUtc <= DateTime.UtcNow ||
			!Cache.TryGetValue(item.Key, out _)).ToArray())
			Remove(item.Key);
	}
	private static void Remove(Guid id) {
		Entries.Remove(id);
		Cache.Remove(id);
	}
}
