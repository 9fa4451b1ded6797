/*
 * Finds existing test cases whose titles resemble given titles, lists similar pairs page by page,
 * and compares or dismisses one pair. Every entry point resolves the caller again as an active
 * user and filters cases by view permission. Candidates and scores come from a per-project
 * SimilarTestCaseIndex, which GetIndex caches and rebuilds when the project's title snapshot
 * changes. Pairs are ordered with the lower case ID on the left, and dismissals are stored by the
 * UniqueIDs of both cases.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// Result for one distinct query title, holding at most MaximumMatches visible matches in rank
    /// order.
    /// </summary>
    public sealed record SimilarTestCaseResult(string Title, IReadOnlyList<SimilarTestCaseMatch> Matches);

    public static class SimilarTestCasesService
    {
        /// <summary>
        /// Matches per query in Find, which is also the number of ranked candidates loaded per
        /// batch.
        /// </summary>
        private const int MaximumMatches = 5;
        private const int PairsPerPage = 25;
        private const int AnchorsPerPage = 40;
        /// <summary>
        /// Lowest index score at which two cases count as a pair in FindPairs, Compare and
        /// EditablePair.
        /// </summary>
        private const double MinimumPairScore = 0.6;
        /// <summary>
        /// Each index is stored with Size 1, so the cache holds at most 32 project indexes at once.
        /// </summary>
        private static readonly MemoryCache Indexes = new(new MemoryCacheOptions { SizeLimit = 32 });
        /// <summary>
        /// Null arrays, empty arrays and arrays of more than 200 titles fail; each title needs 3 to
        /// 250 characters and at least one non-whitespace character.
        /// </summary>
        public static bool ValidTitles(string[] titles)
            => titles is { Length: >= 1 and <= 200 }
                && titles.All(title => title is not null
                    && title.Length is >= 3 and <= 250
                    && !string.IsNullOrWhiteSpace(title));

        public static IReadOnlyList<SimilarTestCaseResult> Find(Project project, User user, string[] titles, CancellationToken cancellationToken = default)
        {
            if (!ValidTitles(titles)) throw new ArgumentException("Invalid number or length of titles.", nameof(titles));
            // A user with no Project fails the UniqueID comparison, so the call throws.
            if (user.ID <= 0 || user.Project?.UniqueID != project.UniqueID) throw new UnauthorizedAccessException();
            cancellationToken.ThrowIfCancellationRequested();
            // Permission data is dropped from the caches so the view checks below read current
            // memberships and permissions.
            project.DataQuerier.CacheManager.InvalidateData(["Users", "UserMemberships", "UserGroups", "ObjectPermissions"]);
            project.ObjectPermissionManager.ClearCache();
            // Resolve the client-controlled account fresh.
            var principal = project.UserManager.GetUserByID(user.ID);
            if (principal is not { IsActive: true } || principal.UniqueID != user.UniqueID)
                throw new UnauthorizedAccessException();

            var index = GetIndex(project, cancellationToken);
            var cases = new TestCaseTreeController(project, principal);
            var units = new TestUnitTreeController(project, principal);
            // Case ID to accepted match, where null means already loaded and rejected; shared by
            // all queries so each case is loaded and checked once per call.
            var checkedMatches = new Dictionary<int, SimilarTestCaseMatch>();
            var unitTitles = new Dictionary<int, string>();
            var results = new List<SimilarTestCaseResult>();
            // Ordinal distinct drops exact duplicate titles only, so titles differing in case each
            // get a result.
            foreach (var query in titles.Distinct(StringComparer.Ordinal))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var matches = new List<SimilarTestCaseMatch>();
                // Candidates arrive ranked and are loaded five at a time; e.g. if two of the first
                // five are hidden, three are kept and a second batch fills the last two slots.
                foreach (var batch in index.Rank(query, cancellationToken).Chunk(MaximumMatches))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // IDs are recorded as null before loading, so IDs that GetTestCasesByIDs does
                    // not return stay rejected.
                    var ids = batch.Select(candidate => candidate.Case).Where(id => !checkedMatches.ContainsKey(id)).ToArray();
                    foreach (var id in ids)
                        checkedMatches.Add(id, null);
                    foreach (var item in project.TestCaseManager.GetTestCasesByIDs(ids).Cast<TestCase>())
                    {
                        if (!cases.CanViewTestCase(item)) continue;
                        if (!unitTitles.TryGetValue(item.TestUnitID, out var unit))
                        {
                            var unitObject = item.TestUnit;
                            // A missing or hidden unit leaves an empty unit title; the result is
                            // cached per TestUnitID.
                            unit = unitObject is not null && units.CanViewTestUnit(unitObject) ? unitObject.TitleIntelligent ?? string.Empty : string.Empty;
                            unitTitles.Add(item.TestUnitID, unit);
                        }
                        checkedMatches[item.ID] = new SimilarTestCaseMatch(item.ID, item.Title ?? string.Empty, unit);
                    }
                    foreach (var candidate in batch)
                    {
                        // The indexer cannot miss: every ID in the batch was recorded just now or
                        // by an earlier batch or query.
                        if (checkedMatches[candidate.Case] is { } accepted)
                            matches.Add(accepted with { High = candidate.Score >= 0.8 });
                        if (matches.Count == MaximumMatches) break;
                    }
                    if (matches.Count == MaximumMatches) break;
                }
                results.Add(new(query, matches));
            }
            return results;
        }

        /// <summary>
        /// Reloads the title snapshot on each call and rebuilds the index when no cached one
        /// matches it, so results follow renamed, added or removed cases.
        /// </summary>
        private static SimilarTestCaseIndex GetIndex(Project project, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var titles = project.TestCaseManager.LoadTitleSnapshot();
            cancellationToken.ThrowIfCancellationRequested();
            // The key pairs the project's UniqueID with its flattened base folder path, so
            // projects with the same ID in different folders get separate indexes.
            var key = (project.UniqueID, project.BaseFolderPathFlat);
            if (!Indexes.TryGetValue(key, out SimilarTestCaseIndex index) || index is null || !index.HasSameTitles(titles))
            {
                index = new(titles, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                // A sliding expiration of five minutes evicts indexes that no call has read in
                // that time.
                Indexes.Set(key, index, new MemoryCacheEntryOptions { Size = 1, SlidingExpiration = TimeSpan.FromMinutes(5) });
            }
            return index;
        }

        /// <summary>
        /// Pages through pairs with the cursor (anchor, candidate): left IDs start at anchor, and
        /// on the anchor itself only right IDs above candidate count; e.g. (10, 15) resumes left
        /// case 10 with right cases from 16.
        /// </summary>
        internal static SimilarTestCasePage FindPairs(Project project, User user, int anchor, int candidate,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var visible = new VisibleCases(project, user);
            var index = GetIndex(project, cancellationToken);
            var dismissals = new DuplicateTestCaseDismissalStore(project).Read();
            var pairs = new List<SimilarTestCasePair>();
            // One anchor beyond the page is fetched only to learn where the next page starts.
            var anchors = index.CaseIds.Where(id => id >= anchor).Order().Take(AnchorsPerPage + 1).ToArray();
            foreach (var leftId in anchors.Take(AnchorsPerPage))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var left = visible.Find(leftId);
                if (left == null) continue;
                // Requiring the right ID to exceed the left ID lists each pair once, with the
                // lower ID on the left.
                foreach (var scored in index.Rank(leftId, cancellationToken).Where(match => match.Score >= MinimumPairScore &&
                    match.Case > leftId && (leftId != anchor || match.Case > candidate)).OrderBy(match => match.Case))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var right = visible.Find(scored.Case);
                    // Pairs whose UniqueIDs cannot be dismissed are never filtered by the
                    // dismissal store.
                    if (right == null || CanDismissIdentity(left, right) &&
                        dismissals.Contains(DuplicateTestCaseDismissalStore.CanonicalPair(left.UniqueID, right.UniqueID))) continue;
                    // A page returns early only when a 26th pair is found, with the cursor at the
                    // last kept pair so the next call resumes just after it.
                    if (pairs.Count == PairsPerPage)
                    {
                        var previous = pairs[^1];
                        return new(pairs, previous.Left.Id, previous.Right.Id);
                    }
                    pairs.Add(new(ToMatch(left), ToMatch(right), scored.Score >= 0.80));
                }
            }
            // When the anchors run out with fewer than 26 pairs, the next page starts at the 41st
            // anchor, or there is none.
            return new(pairs, anchors.Length > AnchorsPerPage ? anchors[^1] : null, null);
        }

        internal static SimilarTestCaseDetail[] Compare(Project project, User user, int leftId, int rightId)
        {
            // IDs must be positive and ordered left lower than right, as FindPairs reports them.
            if (leftId <= 0 || rightId <= leftId) return null;
            var visible = new VisibleCases(project, user);
            var left = visible.Find(leftId);
            var right = visible.Find(rightId);
            if (left == null || right == null) return null;
            // Reject a stale browser identifier that no longer belongs to this caller's current candidates.
            if (!GetIndex(project).Rank(leftId).Any(match => match.Case == rightId && match.Score >= MinimumPairScore)) return null;
            return new[] { ToDetail(left), ToDetail(right) };
        }

        /// <summary>
        /// True only when both cases are visible, updatable by the user and still an indexed pair.
        /// </summary>
        internal static bool CanEditPair(Project project, User user, int leftId, int rightId) =>
            EditablePair(project, user, leftId, rightId) != null;

        internal static bool Dismiss(Project project, User user, int leftId, int rightId)
        {
            var cases = EditablePair(project, user, leftId, rightId);
            // Pairs with a missing or shared UniqueID are refused, as the store keys dismissals by
            // both UniqueIDs.
            if (cases == null || !CanDismissIdentity(cases.Value.Item1, cases.Value.Item2)) return false;
            new DuplicateTestCaseDismissalStore(project).Dismiss(cases.Value.Item1.UniqueID, cases.Value.Item2.UniqueID);
            return true;
        }

        private static (TestCase, TestCase)? EditablePair(Project project, User user, int leftId, int rightId)
        {
            if (leftId <= 0 || rightId <= leftId) return null;
            var visible = new VisibleCases(project, user);
            var left = visible.Find(leftId);
            var right = visible.Find(rightId);
            var basics = new TestLibraryBasicsService();
            if (left == null || right == null || !basics.CanUpdate(project, user, left) ||
                !basics.CanUpdate(project, user, right) ||
                !GetIndex(project).Rank(leftId).Any(match => match.Case == rightId && match.Score >= MinimumPairScore)) return null;
            return (left, right);
        }

        /// <summary>
        /// Neither UniqueID may be Guid.Empty, and the two must differ.
        /// </summary>
        private static bool CanDismissIdentity(TestCase left, TestCase right) =>
            left.UniqueID != Guid.Empty && right.UniqueID != Guid.Empty && left.UniqueID != right.UniqueID;

        private static SimilarTestCaseDetail ToDetail(TestCase item)
        {
            // Without a primary variant, the steps and expected results become empty strings.
            var variant = item.PrimaryVariant;
            return new(ToMatch(item), PlainText(item.DescriptionRaw),
                PlainText(variant?.GetEffectiveTestStepsDescription()), PlainText(variant?.GetEffectiveExpectedResultsDescription()),
                item.IsQuick, item.UniqueID, item.DateModified);
        }

        /// <summary>
        /// Null or empty HTML gives an empty string without calling the converter.
        /// </summary>
        private static string PlainText(string html) =>
            string.IsNullOrEmpty(html) ? string.Empty : SybeNixHtmlHelper.ConvertHtmlToPlainText(html).Trim();

        private static SimilarTestCaseMatch ToMatch(TestCase item) =>
            new(item.ID, item.Title ?? string.Empty, item.TestUnit?.TitleIntelligent ?? string.Empty);

        /// <summary>
        /// Per-call view filter that memoizes each looked-up case, including rejected ones stored
        /// as null.
        /// </summary>
        private sealed class VisibleCases
        {
            private readonly Project project;
            private readonly TestCaseTreeController cases;
            private readonly TestUnitTreeController units;
            private readonly Dictionary<int, TestCase> resolved = [];

            internal VisibleCases(Project project, User user)
            {
                // Reading requires library health read access and an active account whose UniqueID
                // still matches the caller's.
                if (!LibraryHealthWebService.CanRead(project, user)) throw new UnauthorizedAccessException();
                var principal = project.UserManager.GetUserByID(user.ID) is { IsActive: true } found && found.UniqueID == user.UniqueID
                    ? found : throw new UnauthorizedAccessException();
                this.project = project;
                cases = new(project, principal);
                units = new(project, principal);
            }

            internal TestCase Find(int id)
            {
                if (resolved.TryGetValue(id, out var match)) return match;
                match = project.TestCaseManager.GetTestCaseByID(id) as TestCase;
                // A case is rejected if missing, not viewable, without a unit, in an archived
                // unit, or in a unit the user cannot view.
                if (!(match != null && cases.CanViewTestCase(match) && match.TestUnit is { } unit &&
                    !LibraryDuplicateMergeService.IsArchived(unit) && units.CanViewTestUnit(unit)))
                    match = null;
                resolved.Add(id, match);
                return match;
            }
        }
    }

    /// <summary>
    /// One listed pair, where High marks an index score of at least 0.80.
    /// </summary>
    internal sealed record SimilarTestCasePair(SimilarTestCaseMatch Left, SimilarTestCaseMatch Right, bool High);
}
