/*
 * Finds failed or prerequisite-blocked test results whose linked bug tracker tickets have reached
 * a resolved state, so they can be offered for retesting. ReadLinked queries the latest result of
 * each variant together with its ticket links. It then filters by result-status selection and
 * failure or blocked state, and drops a result when a later execution in the same plan and
 * environment already covers it. ReadForPageAsync first refreshes stored ticket states live from
 * the tracker under a two-second deadline and process-wide concurrency limits, writes changed
 * states back, and then re-reads the list. The reference-ticket helpers format the links of the
 * earlier result that a retest variant originated from.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Scheduling;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public static class RetestReadinessService
    {
        /// <summary>
        /// Upper bound on live tracker reads per page load; pairs beyond it wait for later loads,
        /// and their presence alone makes the page report as stale.
        /// </summary>
        private const int MaximumLiveStatusLookups = 8;

        /// <summary>
        /// Used as a set of project IDs with a live lookup in flight, so at most one lookup per
        /// project runs at a time across all requests; the byte value is unused.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, byte> LiveProjects = new();
        /// <summary>
        /// Caps concurrent live lookups across all projects at four; it is only taken with Wait(0),
        /// so no caller ever blocks on it.
        /// </summary>
        private static readonly SemaphoreSlim LiveTrackers = new(4);

        /// <summary>
        /// Returns only items with at least one resolved ticket; personalOnly defaults to true,
        /// limiting rows to results the user tested or links the user created.
        /// </summary>
        public static IReadOnlyList<RetestReadyItem> Read(Project project, User user,
            int? planId = null, int? runId = null, bool personalOnly = true)
            => ReadLinked(project, user, planId, runId, personalOnly, true);

        /// <summary>
        /// With resolvedOnly false, every failed or blocked item with any linked ticket is
        /// returned; ReadForPageAsync uses that to choose which ticket states to refresh.
        /// </summary>
        private static IReadOnlyList<RetestReadyItem> ReadLinked(Project project, User user,
            int? planId, int? runId, bool personalOnly, bool resolvedOnly)
        {
            // Every failed check yields an empty list rather than an error: the user must be
            // active, have a positive ID, belong to this project and be allowed to view the test
            // plan root.
            if (user == null || !user.IsActive || user.ID <= 0 || user.Project?.UniqueID != project.UniqueID
                || !new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                return Array.Empty<RetestReadyItem>();

            // Re-reads the user from the project's user manager, so a deactivated account, or a
            // different account now holding the same ID, sees nothing; later steps use this fresh
            // instance.
            var current = project.UserManager.GetUserByID(user.ID);
            if (current == null || !current.IsActive || current.UniqueID != user.UniqueID)
                return Array.Empty<RetestReadyItem>();
            user = current;

            BugTrackerModule module = DefectLinkService.CreateModule(project, user);
            // Without an enabled tracker module whose provider is a ProjectPropertyGridProvider
            // there is no tracker type for IsResolved, so nothing is returned.
            if (!module.IsEnabled || module.GetPropertyGridProvider(project)
                    is not ProjectPropertyGridProvider provider)
                return Array.Empty<RetestReadyItem>();
            string[] states = project.Settings.TrackerResolvedStatuses;
            IAdoNetQuerier query = project.DataQuerier;
            // A personal view filters on the SAM name, so a blank name returns early instead of
            // querying.
            if (personalOnly && string.IsNullOrWhiteSpace(user.SamName)) return Array.Empty<RetestReadyItem>();
            var parameters = query.CreateParameterCollection();
            if (personalOnly) parameters.Add(query.CreateParameter("@Tester", user.SamName));
            string filter = personalOnly
                ? "AND (r.[TestingUserSamName]=@Tester OR b.[UserSamNameCreated]=@Tester)" : "";
            string scope = "";
            // Comparisons on a null int? are false, so a null or non-positive plan or run ID adds
            // no scope condition.
            if (planId > 0) { parameters.Add(query.CreateParameter("@Plan", planId.Value)); scope += " AND c.[TestPlanID]=@Plan"; }
            if (runId > 0) { parameters.Add(query.CreateParameter("@Run", runId.Value)); scope += " AND c.[TestRunID]=@Run"; }
            // Result-status configuration applies through ResultStatusTreeMatcher after the load below.
            DataTable table = query.ExecuteTable($@"SELECT r.[ID] AS [ResultID], r.[RunnableTestCaseVariantID], b.[ID] AS [LinkID],
       b.[IssueID], b.[AlternativeIssueID], b.[State]
FROM [BugTrackerItems] b
INNER JOIN [RunnableTestCaseResultItems] r ON b.[ObjectID]=r.[ID]
INNER JOIN [RunnableTestCases] c ON r.[RunnableTestCaseID]=c.[ID]
WHERE b.[ObjectType]='RunnableTestCaseResultItems' AND c.[TestRunID]>0 {filter} {scope}
  AND NOT EXISTS (SELECT h.[ID] FROM [RunnableTestCaseResultItems] h
      WHERE h.[RunnableTestCaseVariantID]=r.[RunnableTestCaseVariantID] AND h.[ID]>r.[ID])
ORDER BY r.[ID] DESC, b.[ID]", parameters);
            // The same matcher instance is passed to HasLaterExecution, so later executions are
            // judged by the same status selection as the ready results.
            var selection = new ResultStatusTreeMatcher(project, user, new ResultStatusFilter());
            // Caches per plan whether TestRunCreationService resolves it, so each plan is checked
            // once per call however many results it holds.
            var plans = new Dictionary<int, bool>();
            var rows = new List<RetestReadyItem>();
            // One group per result with all its links; because rows come ordered by result ID
            // descending, GroupBy keeps that order and items come out newest result first.
            foreach (var group in table.Rows.Cast<DataRow>().GroupBy(row => DBHelper.ReadFieldInteger(row["ResultID"])))
            {
                // Within a result, rows are ordered by link ID, so when two links show the same ID
                // ignoring case, DistinctBy keeps the lower link ID.
                var tickets = group.Select(row =>
                {
                    var i = DBHelper.ReadFieldInteger(row["IssueID"]);
                    // A non-blank AlternativeIssueID is shown as is; otherwise the numeric IssueID
                    // is formatted invariantly, e.g. IssueID 1234 with a blank alternative shows
                    // "1234".
                    var display = Convert.ToString(row["AlternativeIssueID"]);
                    // Convert.ToString on a DBNull state gives an empty string, which matches the
                    // COALESCE(...,'') guard in StoreRefreshedState.
                    return new RetestReadyTicket(DBHelper.ReadFieldInteger(row["LinkID"]),
                        string.IsNullOrWhiteSpace(display) ? i.ToString(CultureInfo.InvariantCulture) : display,
                        Convert.ToString(row["State"]) ?? "");
                }).Where(ticket => !resolvedOnly || IsResolved(states, provider.BugtrackerType, ticket.State))
                    .DistinctBy(ticket => ticket.DisplayId, StringComparer.OrdinalIgnoreCase)
                    .ToArray();
                // A result with no qualifying tickets, for example none resolved when resolvedOnly
                // is true, yields no item.
                if (tickets.Length == 0) continue;
                int variantId = DBHelper.ReadFieldInteger(group.First()["RunnableTestCaseVariantID"]);
                var variant = project.TestRunManager.GetPlannedTestCaseVariantByID(variantId);
                var plannedCase = variant?.PlannedTestCase;
                var run = plannedCase?.TestRun;
                // Variants that cannot be loaded, or whose planned case has no run, are skipped.
                if (run == null) continue;
                var result = variant.ResultItem;
                // Skips when the variant's current result item is not the one the query found as
                // latest, or when the variant falls outside the status selection.
                if (result == null || result.ID != group.Key || !selection.Matches(variant)) continue;
                var testResult = result.TestResult;
                // Failures qualify, and so does any other result whose prerequisites still
                // evaluate as blocked; a passed result with unblocked prerequisites is skipped.
                if ((testResult == null || testResult.Mode != TestResultMode.Failure)
                    && !TestPrerequisiteEvaluator.Evaluate(variant).IsBlocked) continue;
                // A later success, partial success or failure from another variant of the same
                // origin makes this item moot, so it is dropped.
                if (HasLaterExecution(variant, result, selection)) continue;
                if (!plans.TryGetValue(plannedCase.TestPlanID, out bool canCreate))
                    plans[plannedCase.TestPlanID] = canCreate =
                        new TestRunCreationService().ResolvePlan(project, user, plannedCase.TestPlanID) != null;
                // The title falls back from the variant's title to the planned case's title, then
                // to an empty string.
                rows.Add(new RetestReadyItem(plannedCase.TestPlanID, run.ID, run.TitleIntelligent,
                    plannedCase.ID, variant.ID, result.ID, variant.TitleIntelligent ?? plannedCase.TitleIntelligent ?? string.Empty,
                    canCreate, tickets));
            }
            return rows;
        }

        /// <summary>
        /// True when another variant from the same origin template has a later qualifying result in
        /// this plan and test environment that the matcher accepts.
        /// </summary>
        private static bool HasLaterExecution(PlannedTestCaseVariant variant, PlannedTestCaseResultItem original,
            ResultStatusTreeMatcher matcher)
        {
            int origin = variant.OriginTemplateVariantID;
            var test = variant.PlannedTestCase;
            var run = test.TestRun;
            // Variants without a recorded origin fall back to a single legacy snapshot of the
            // same test case variant in this plan.
            int legacyOrigin = ResolveLegacyOrigin(variant);
            // ResolveLegacyOrigin runs even when an origin is recorded, because @AllowLegacy
            // compares the two: origin-less rows are searched only when the origin in use equals
            // the legacy template.
            if (origin <= 0) origin = legacyOrigin;
            // With no origin at all there is nothing to compare against.
            if (origin <= 0) return false;
            // The query takes other variants' results in this plan and environment with a success,
            // partial or failure mode, excludes those whose prerequisite evidence is 'copied' or
            // 'restored', and admits origin-less rows only when their run holds a single variant
            // of this test case variant.
            var query = variant.Project.DataQuerier;
            // The cut-off is the finish time, else the start time, else the creation time. Later
            // rows are compared by their start time, with ties broken by a result ID above the
            // original's.
            var after = original.DateFinished > DateTime.MinValue ? original.DateFinished
                : original.DateStarted > DateTime.MinValue ? original.DateStarted : original.DateCreated;
            // Deliberately not scoped by the page filter. A failed result can supersede the ready one.
            DataTable table = query.ExecuteTable(@"SELECT DISTINCT r.[RunnableTestCaseVariantID] FROM [RunnableTestCaseResultItems] r
INNER JOIN [RunnableTestCaseVariants] v ON v.[ID]=r.[RunnableTestCaseVariantID]
LEFT JOIN [RetestVariantOrigins] o ON o.[RunnableTestCaseVariantID]=v.[ID]
INNER JOIN [RunnableTestCases] c ON c.[ID]=r.[RunnableTestCaseID]
INNER JOIN [TestRuns] t ON t.[ID]=c.[TestRunID]
INNER JOIN [TestResults] d ON d.[ID]=r.[TestResultID]
WHERE t.[TestPlanID]=@Plan AND t.[TestEnvironmentID]=@Environment
    AND r.[RunnableTestCaseVariantID]<>@Source AND d.[Mode] IN (@Success,@Partial,@Failure)
    AND (r.[DateStarted]>@SourceDate OR (r.[DateStarted]=@SourceDate AND r.[ID]>@Result))
    AND (r.[PrerequisiteEvidence] IS NULL OR CAST(r.[PrerequisiteEvidence] AS NVARCHAR(16)) NOT IN ('copied','restored'))
    AND (o.[OriginID]=@Origin OR
        (@AllowLegacy=1 AND o.[OriginID] IS NULL AND c.[TestCaseID]=@Case
         AND v.[TestCaseVariantID]=@Variant AND NOT EXISTS (
             SELECT other.[ID] FROM [RunnableTestCaseVariants] other
             INNER JOIN [RunnableTestCases] owner ON owner.[ID]=other.[RunnableTestCaseID]
             WHERE owner.[TestRunID]=t.[ID] AND owner.[TestCaseID]=@Case
                 AND other.[TestCaseVariantID]=@Variant AND other.[ID]<>v.[ID]
         )))",
                query.CreateParameterCollection(query.CreateParameter("@Origin", origin),
                    query.CreateParameter("@Plan", test.TestPlanID), query.CreateParameter("@AllowLegacy", legacyOrigin == origin ? 1 : 0),
                    query.CreateParameter("@Case", test.TestCaseID), query.CreateParameter("@Variant", variant.TestCaseVariantID),
                    query.CreateParameter("@Environment", run.TestEnvironmentID), query.CreateParameter("@Source", variant.ID),
                    query.CreateParameter("@Success", (int)TestResultMode.Success), query.CreateParameter("@Partial", (int)TestResultMode.PartialSuccess),
                    query.CreateParameter("@Failure", (int)TestResultMode.Failure), query.CreateParameter("@SourceDate", after),
                    query.CreateParameter("@Result", original.ID)));
            // A candidate counts only if its variant still loads and passes the same status
            // matcher.
            return table.Rows.Cast<DataRow>().Any(row =>
            {
                var later = variant.Project.TestRunManager.GetPlannedTestCaseVariantByID(DBHelper.ReadFieldInteger(row["RunnableTestCaseVariantID"]));
                return later != null && matcher.Matches(later);
            });
        }

        /// <summary>
        /// Returns the ID of the one template variant this variant may have been copied from, or 0
        /// when that cannot be told unambiguously.
        /// </summary>
        private static int ResolveLegacyOrigin(PlannedTestCaseVariant variant)
        {
            var test = variant.PlannedTestCase;
            // Without a test case and a test case variant there is nothing to match.
            if (test.TestCaseID <= 0 || variant.TestCaseVariantID <= 0) return 0;
            var query = variant.Project.DataQuerier;
            // Candidates are the template rows (run null or 0) and this run's own rows for the
            // same test case variant, grouped by TestRunID as read by ReadFieldInteger.
            var candidates = query.ExecuteTable(@"SELECT c.[TestRunID], v.[ID] FROM [RunnableTestCaseVariants] v
INNER JOIN [RunnableTestCases] c ON c.[ID]=v.[RunnableTestCaseID]
WHERE c.[TestPlanID]=@Plan AND c.[TestCaseID]=@Case AND v.[TestCaseVariantID]=@Variant
    AND (c.[TestRunID] IS NULL OR c.[TestRunID] IN (0,@SourceRun))", query.CreateParameterCollection(
                query.CreateParameter("@Plan", test.TestPlanID), query.CreateParameter("@Case", test.TestCaseID),
                query.CreateParameter("@Variant", variant.TestCaseVariantID), query.CreateParameter("@SourceRun", test.TestRunID)))
                .Rows.Cast<DataRow>().ToLookup(row => DBHelper.ReadFieldInteger(row["TestRunID"]),
                    row => DBHelper.ReadFieldInteger(row["ID"]));
            // Needs exactly one entry under key 0 and only this variant in the source run; e.g.
            // template 41 with run 7 holding only variant 90 gives 41, while a second copy in run
            // 7 or two templates gives 0.
            return candidates[0].Count() == 1 && candidates[test.TestRunID].SequenceEqual([variant.ID])
                ? candidates[0].Single() : 0;
        }

        internal static bool IsResolved(IReadOnlyList<string> configured, BugTrackerApi.Common.BugTrackerType provider, string value)
        {
            // States are trimmed first, so " Closed " can match; null or blank states are never
            // resolved.
            string trimmed = value?.Trim();
            if (string.IsNullOrEmpty(trimmed)) return false;
            // A non-empty configured list replaces the tracker defaults entirely; matching is
            // case-insensitive either way.
            if (configured.Count > 0)
                return configured.Contains(trimmed, StringComparer.OrdinalIgnoreCase);
            // Tracker types not listed have no defaults, so without configured statuses no state
            // counts as resolved for them.
            string[] defaults = provider switch
            {
                BugTrackerApi.Common.BugTrackerType.AzureDevOps => ["Done", "Resolved", "Closed"],
                BugTrackerApi.Common.BugTrackerType.Jiff => ["closed"],
                BugTrackerApi.Common.BugTrackerType.Linear => ["Closed", "Resolved"],
                BugTrackerApi.Common.BugTrackerType.GitHub => ["resolved", "closed"],
                BugTrackerApi.Common.BugTrackerType.TestCollab => ["Closed", "Resolved", "Done"],
                _ => Array.Empty<string>()
            };
            // e.g. GitHub with nothing configured: "Resolved" gives true and "open" gives false.
            return defaults.Contains(trimmed, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the formatted ticket links of the reference result an origin-tracked retest
        /// variant points to; any missing or mismatched step gives an empty array.
        /// </summary>
        internal static RetestReferenceTicket[] ReadReferenceTickets(Project project, User user,
            PlannedTestCaseVariant variant)
        {
            // The reference must lie in the same plan but a different run and pass the status
            // matcher, so a result from the retest's own run is never used.
            if (variant.OriginTemplateVariantID <= 0 || variant.PlannedTestCase?.TestRun is not { } run
                || RetestAnalysisService.ReadReferenceResultID(run, variant.OriginTemplateVariantID)
                    is not { } referenceResultId
                || project.TestRunManager.GetPlannedTestCaseResultItemByID(referenceResultId)
                    is not { } reference
                || reference.PlannedTestCaseVariant is not { } referenceVariant
                || referenceVariant.PlannedTestCase is not { } referenceCase
                || referenceCase.TestPlanID != run.TestPlanID
                || referenceCase.TestRunID == run.ID
                || !new ResultStatusTreeMatcher(project, user, new ResultStatusFilter()).Matches(referenceVariant))
                return [];
            var links = new BugTrackerItemManager(project).GetBugTrackerItemsForObject(reference);
            return FormatReferenceTickets(project, user, links);
        }

        internal static RetestReferenceTicket[] FormatReferenceTickets(Project project, User user,
            IEnumerable<SybeNix.Runtime.Code.BusinessLogic.BugTracker.BugTrackerItem> links)
        {
            // Links without a display ID are dropped and duplicates are collapsed
            // case-insensitively, with the first one kept. The URL is kept only if it is absolute
            // http or https with no user info; otherwise the ticket keeps its ID with a null URL.
            return links
                .Select(ticket => ViewModelHelpers.BugTracker.BugTrackerItemViewModelHelper.ToViewModel(ticket, project, user))
                .Where(ticket => !string.IsNullOrWhiteSpace(ticket.IssueDisplayId))
                .DistinctBy(ticket => ticket.IssueDisplayId, StringComparer.OrdinalIgnoreCase)
                .Select(ticket =>
                    new RetestReferenceTicket(ticket.IssueDisplayId,
                        Uri.TryCreate(ticket.BugTicketUrl, UriKind.Absolute, out var url)
                        && string.IsNullOrEmpty(url.UserInfo) && (url.Scheme == Uri.UriSchemeHttps || url.Scheme == Uri.UriSchemeHttp)
                            ? url.AbsoluteUri : null))
                .ToArray();
        }

        internal static async Task<RetestReadinessPage> ReadForPageAsync(HttpContext context,
            Project project, User user, int? planId = null, int? runId = null, bool personalOnly = true)
        {
            // Stays false when no refresh is attempted, so demo pages and pages whose project has
            // an enabled sync job report as fresh.
            bool stale = false;

            var provider = context.RequestServices;
            var logger = provider.GetRequiredService<ILoggerFactory>().CreateLogger("RetestReadinessService");
            // Shared demo visitors get an empty page, and the demo never refreshes tracker states.
            bool demo = provider.GetService<DemoAiBudgetOptions>()?.Enabled == true;
            bool shared = demo && await PublicDemoAccessMiddleware.IsSharedVisitorAsync(context);
            // Shared demo visitors get an empty, non-stale page without any read.
            if (shared) return new RetestReadinessPage([], false);

            // An enabled scheduled bug-tracker synchronisation for this project owns its tracker calls.
            bool suppressedByScheduler = false;
            // Demo mode skips the refresh but still reads the stored states below.
            if (!demo) {
                // The catch filter lets exceptions through when the request itself is aborted, so
                // only other failures are turned into a stale flag.
                try {
                    // A missing job store gives null, so "== true" is false and the refresh is not
                    // suppressed.
                    suppressedByScheduler = provider.GetService<ScheduledJobStore>()?.List()
                            .Any(job => job.Enabled && job.Kind == "bugtracker-sync"
                                && Guid.TryParse(job.ProjectUniqueId, out var id)
                                && id == project.UniqueID) == true;
                    // Unresolved links are included (resolvedOnly false), since a ticket stored as
                    // open may have been resolved in the tracker since.
                    var linked = suppressedByScheduler ? [] : ReadLinked(project, user, planId, runId, personalOnly, false);
                    // Stale only when there were candidates and the refresh did not finish them
                    // all.
                    stale = linked.Count > 0 && !await RefreshAsync(project, user, linked,
                        provider.GetService<IMemoryCache>(), logger, context.RequestAborted);
                } catch (Exception error) when (!context.RequestAborted.IsCancellationRequested) {
                    // Stay on the stored states and flag the page as stale.
                    logger.LogWarning(error, "On-demand retest status refresh failed for project {ProjectId}.",
                        project.UniqueID);
                    stale = true;
                }
            }

            // Re-read so states refreshed by this request take effect.
            return new RetestReadinessPage(Read(project, user, planId, runId, personalOnly), stale);
        }

        /// <summary>
        /// Returns true only when there were at most eight pairs and each returned a status without
        /// error; a deadline, a busy project or no free tracker slot returns false at once.
        /// </summary>
        private static async Task<bool> RefreshAsync(Project project, User user,
            IReadOnlyList<RetestReadyItem> linked, IMemoryCache cache, ILogger logger,
            CancellationToken cancellation)
        {
            // A two-second budget that also ends when the request is aborted.
            using var deadline = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
            deadline.CancelAfter(TimeSpan.FromSeconds(2));
            var projectId = project.UniqueID;
            // Least recently refreshed tickets go first; the rest wait for a later page load.
            var pending = linked.SelectMany(item => item.TicketLinks, (item, ticket) => (item, ticket))
                .OrderBy(row => cache?.Get<DateTimeOffset>(RefreshKey(projectId, row.ticket.LinkId)))
                .ToArray();
            // Cache.Get returns default for a missing key, so tickets that were never refreshed
            // sort first; with no cache every key is null and the original order is kept. More
            // than eight pairs makes the result incomplete from the start.
            bool complete = pending.Length <= MaximumLiveStatusLookups;
            foreach (var (item, ticket) in pending.Take(MaximumLiveStatusLookups))
            {
                // TryAdd fails while another request, or a detached worker from an earlier
                // timeout, holds this project; the method gives up rather than wait.
                if (deadline.IsCancellationRequested || !LiveProjects.TryAdd(project.UniqueID, 0)) return false;
                // Wait(0) never blocks; on failure the project marker just taken is removed again.
                if (!LiveTrackers.Wait(0)) { LiveProjects.TryRemove(project.UniqueID, out _); return false; }
                // Records who must release both slots: this iteration's finally until the lookup
                // is handed to the worker, and the worker afterwards.
                var releaseOnRequest = true;
                try
                {
                    var reference = project.TestRunManager.GetPlannedTestCaseResultItemByID(item.ResultId);
                    var lookup = reference == null ? null : DefectWorkflowService.CreateReadinessStatusLookup(project, user, reference, ticket.DisplayId);
                    // A missing result item or an unavailable lookup leaves the ticket
                    // unrefreshed; finally still releases both slots.
                    if (lookup == null) { complete = false; continue; }
                    // The timestamp is set before the read, so tickets that fail or time out also
                    // move to the back of the order for ten minutes.
                    cache?.Set(RefreshKey(projectId, ticket.LinkId), DateTimeOffset.UtcNow, TimeSpan.FromMinutes(10));
                    // The blocking lookup runs detached; its worker releases the slots when it finishes.
                    var read = Task.Run(() =>
                    {
                        try { return lookup(); }
                        catch (Exception error) { logger.LogWarning(error, "Could not read tracker status for link {LinkId}.", ticket.LinkId); return null; }
                        finally { LiveProjects.TryRemove(projectId, out _); LiveTrackers.Release(); }
                    });
                    // Cleared right after Task.Run so each slot is released exactly once, by the
                    // worker.
                    releaseOnRequest = false;
                    // On timeout the worker keeps running and holds this project's marker until it
                    // ends, so loads for this project return stale in the meantime.
                    var status = await read.WaitAsync(deadline.Token);
                    if (status == null) { complete = false; continue; }
                    // Ordinal comparison, so a change only in letter case is still written.
                    if (!string.Equals(status, ticket.State, StringComparison.Ordinal))
                        StoreRefreshedState(project, ticket, status);
                }
                catch (OperationCanceledException) when (deadline.IsCancellationRequested)
                {
                    // Request cancellation propagates to the caller; a deadline-only timeout just
                    // reports an incomplete refresh.
                    cancellation.ThrowIfCancellationRequested();
                    return false;
                }
                catch (Exception error) { logger.LogWarning(error, "Could not refresh tracker status for link {LinkId}.", ticket.LinkId); complete = false; }
                finally
                {
                    // Releases here only when the work never reached the worker, e.g. when loading
                    // the result item throws.
                    if (releaseOnRequest) { LiveProjects.TryRemove(project.UniqueID, out _); LiveTrackers.Release(); }
                }
            }
            return complete;
        }

        /// <summary>
        /// The key combines a fixed prefix, the project and the link ID, so link IDs from different
        /// projects never share an entry.
        /// </summary>
        private static (string, Guid, int) RefreshKey(Guid projectId, int linkId) => ("retest-status-refresh", projectId, linkId);

        /// <summary>
        /// An optimistic write: it updates only while the stored state (null read as empty) still
        /// equals the state read earlier, so a concurrent change makes it touch zero rows.
        /// </summary>
        private static void StoreRefreshedState(Project project, RetestReadyTicket ticket, string status)
        {
            var query = project.DataQuerier;
            query.ExecuteNonQuery("UPDATE [BugTrackerItems] SET [State]=@NewState\r\nWHERE [ID]=@Link AND COALESCE([State],'')=@OldState",
                query.CreateParameterCollection(query.CreateParameter("@NewState", status), query.CreateParameter("@Link", ticket.LinkId),
                    query.CreateParameter("@OldState", ticket.State)),
                // Invalidates cached bug tracker items.
                informationWithAffectedCacheHandles: new DataCacheInformation("BugTrackerItems"));
        }
    }
}
