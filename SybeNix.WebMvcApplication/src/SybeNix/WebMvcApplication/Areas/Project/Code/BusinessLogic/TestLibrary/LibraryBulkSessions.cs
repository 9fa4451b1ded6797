/*
 * Keeps bulk jobs and per-session undo histories in an in-memory cache, keyed by project id, user
 * id and session. Start reuses an already cached job when a request repeats its RequestId.
 * Otherwise it builds a new job through LibraryBulkService and stores it for fourteen days with
 * sliding expiration.
 */
using Microsoft.Extensions.Caching.Memory;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal static class LibraryBulkSessions
{
	private static readonly object Gate = new();

	internal static LibraryBulkJob Find(
		IMemoryCache cache,
		Project project,
		User user,
		string session,
		Guid id)
		=> cache.Get<LibraryBulkJob>((
			"bulk-job",
			project.UniqueIDAsString,
			user.ID,
			session,
			id))!;

	internal static LibraryBulkJob Start(
		IMemoryCache cache,
		Project project,
		User user,
		string session,
		LibraryBulkRequest request)
	{
		if (request is null || string.IsNullOrWhiteSpace(request.Fingerprint))
			throw new LibraryBulkException("invalid");
		LibraryBulkUndoHistory history;
		// GetOrCreate is not atomic, so this lock makes concurrent starts in the same session
		// share one history instance.
		lock (Gate)
			history = cache.GetOrCreate((
				"bulk-undo-history",
				project.UniqueIDAsString,
				user.ID,
				session), entry =>
			{
				entry.SlidingExpiration = TimeSpan.FromDays(14);
				return new LibraryBulkUndoHistory();
			})!;
		// The lock on the history serializes starts per session, so the duplicate check and the
		// cache insert cannot interleave.
		lock (history)
		{
			if (request.RequestId != Guid.Empty &&
				Find(cache, project, user, session, request.RequestId) is { } existing)
			{
				// A repeated RequestId returns the cached job only if that job matches this
				// request; otherwise the start fails with "conflict".
				if (!existing.Matches(request))
					throw new LibraryBulkException("conflict");
				return existing;
			}

			var job = LibraryBulkService.Start(project, user, request, history);
			cache.Set(("bulk-job", project.UniqueIDAsString, user.ID, session, job.Id), job,
				new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromDays(14)));
			return job;
		}
	}
}
