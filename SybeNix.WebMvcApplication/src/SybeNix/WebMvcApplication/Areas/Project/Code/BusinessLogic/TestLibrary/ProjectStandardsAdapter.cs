/*
 * Gives the web layer access to importing test-case standards from another project's library
 * baselines. OpenSource resolves a source project into a disposable handle and rejects it unless
 * reference baselines are enabled and the handle's user is active and belongs to that project.
 * Each source-bound method opens a handle, disposes it through `using`, and hands the source
 * project and user to ProjectStandardImportService or LibraryBaselineService. Lookup methods first
 * check the actor against the target project and validate the paging input. Preview and Apply
 * return a stored replay when one exists, before any source is opened.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    /// <summary>Web adapter for importing project standards from library baselines of source projects.</summary>
    public sealed class ProjectStandardsAdapter
    {
        private readonly TestLibraryProjectImportSourceResolver sourceResolver;
        /// <summary>
        /// Used only by Origin, to log when a previously imported source can no longer be opened.
        /// </summary>
        private readonly ILogger<ProjectStandardsAdapter> sourceResolverLogger;

        public ProjectStandardsAdapter(TestLibraryProjectImportSourceResolver resolver, ILogger<ProjectStandardsAdapter> logger = null)
        {
            sourceResolver = resolver;
            // A missing logger becomes a no-op logger, so logging calls never need a null check.
            sourceResolverLogger = logger ?? NullLogger<ProjectStandardsAdapter>.Instance;
        }

        /// <summary>
        /// Returns a handle the caller owns and must dispose. A null resolution throws
        /// "SourceInvalid", and a disabled or mismatched source throws "Forbidden".
        /// </summary>
        public TestLibraryProjectImportSourceHandle OpenSource(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId)
        {
            var handle = sourceResolver.ResolveControlled(target, actor, sourceId);
            if (handle == null) throw new ProjectStandardImportException("SourceInvalid");
            if (!handle.Project.Settings.ReferenceBaselinesEnabled
                || handle.User == null || handle.User.ID <= 0 || !handle.User.IsActive || handle.User.Project != handle.Project)
            {
                // The handle is disposed before throwing, so callers only own a handle when the
                // call succeeds.
                handle.Dispose();
                throw new ProjectStandardImportException("Forbidden");
            }
            return handle;
        }

        public ProjectStandardImportPreview Preview(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId, ProjectStandardImportRequest request)
        {
            // A repeated request returns its recorded preview without reopening the source or
            // rechecking its access.
            var replay = ProjectStandardImportService.GetReplay(target, actor, sourceId, request);
            if (replay != null) return replay.Preview;
            using var handle = OpenSource(target, actor, sourceId);
            return ProjectStandardImportService.Preview(handle.Project, handle.User, target, actor, request);
        }

        public ProjectStandardImportReceipt Apply(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project target,
            User actor,
            Guid sourceId,
            ProjectStandardImportRequest request,
            string fingerprint)
        {
            // A replayed request returns its earlier receipt, so repeating an apply does not run
            // the import again.
            var replay = ProjectStandardImportService.GetReplay(target, actor, sourceId, request);
            if (replay != null) return replay.Receipt;
            using var handle = OpenSource(target, actor, sourceId);
            // The fingerprint is passed through unchanged to the import service.
            return ProjectStandardImportService.Apply(handle.Project, handle.User, target, actor, request, fingerprint);
        }

        public StandardLookupPage Sources(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, string query = null, int skip = 0)
        {
            ValidateLookup(target, actor, query, skip);
            var page = sourceResolver.ListAccessible(target, actor, query, skip, true);
            // The source list comes straight from the resolver, and each entry keeps the
            // resolver's HasMore flag.
            return new StandardLookupPage(page.Projects.Select(item => new StandardLookupItem(item.ProjectId, item.Title)).ToArray(), page.HasMore);
        }

        public StandardLookupItem Source(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId)
        {
            using var handle = OpenSource(target, actor, sourceId);
            return new StandardLookupItem(handle.Project.UniqueIDAsString, handle.Project.Name ?? "");
        }

        public StandardLookupPage Baselines(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId, int skip = 0)
        {
            ValidateLookup(target, actor, null, skip);
            using var handle = OpenSource(target, actor, sourceId);
            // Baseline pages have a fixed size of 30, starting at `skip`.
            var page = LibraryBaselineService.List(handle.Project, handle.User, skip, 30);
            return new StandardLookupPage(page.Items.Select(item => new StandardLookupItem(
                item.ID.ToString("D", CultureInfo.InvariantCulture), item.Name)).ToArray(), page.HasMore);
        }

        public StandardLookupItem Baseline(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId, Guid baselineId)
        {
            using var handle = OpenSource(target, actor, sourceId);
            var snapshot = LibraryBaselineService.Get(handle.Project, handle.User, baselineId).Summary;
            return new StandardLookupItem(snapshot.ID.ToString("D", CultureInfo.InvariantCulture), snapshot.Name);
        }

        public StandardLookupPage Targets(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, string query = null, int skip = 0)
        {
            ValidateLookup(target, actor, query, skip);
            // Matching uses the current culture and ignores case. One extra item beyond the
            // 30-item page is fetched to detect whether more exist.
            var items = VisibleTargets(target, actor)
                .Where(item => string.IsNullOrEmpty(query) || item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase))
                .OrderBy(item => item.Title)
                .Skip(skip).Take(31).ToArray();
            // Example: 31 matches after `skip` give 30 items with HasMore true, and exactly 30
            // give HasMore false.
            return new StandardLookupPage(items.Take(30).ToArray(), items.Length > 30);
        }

        public StandardLookupItem Target(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, int targetId)
        {
            ValidateLookup(target, actor, null, 0);
            // Returns null when the unit is absent or not viewable. The ID is matched as an
            // invariant-culture string, and SingleOrDefault throws if two units share one.
            return VisibleTargets(target, actor).SingleOrDefault(item => item.Id == targetId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Runs lazily. A unit's display title falls back from FullVisualPath to Title to "".
        /// </summary>
        private static IEnumerable<StandardLookupItem> VisibleTargets(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            var access = new TestUnitTreeController(project, user);
            return project.TestUnitManager.GetAllTestUnits()
                .Where(unit => access.CanViewTestUnit(unit))
                .Select(unit => new StandardLookupItem(unit.ID.ToString(CultureInfo.InvariantCulture), unit.FullVisualPath ?? unit.Title ?? ""));
        }

        public StandardSourceItemPage SourceItems(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor,
            Guid sourceId, Guid baselineId, int skip = 0, int take = 30)
        {
            ValidateLookup(target, actor, null, skip);
            // Page size must be between 1 and 100.
            if (take is < 1 or > 100) throw new ProjectStandardImportException("Invalid");
            using var handle = OpenSource(target, actor, sourceId);
            var item = LibraryBaselineService.Get(handle.Project, handle.User, baselineId);
            // Only "TestCases" entries are listed. Sorting by OrderPosition and then ObjectID
            // keeps page boundaries stable between calls.
            var allItems = item.Items.Where(value => value.ObjectType == "TestCases")
                .OrderBy(value => value.OrderPosition).ThenBy(value => value.ObjectID).ToArray();
            // The total is the count of all test-case entries, not the length of this page.
            return new StandardSourceItemPage(allItems.Skip(skip).Take(take)
                .Select(value => new StandardSourceItem(value.ObjectID, value.Title)).ToArray(), allItems.Length);
        }

        public StandardSourceItem SourceItem(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId, Guid baselineId, int id)
        {
            ValidateLookup(target, actor, null, 0);
            using var handle = OpenSource(target, actor, sourceId);
            var item = LibraryBaselineService.Get(handle.Project, handle.User, baselineId).Items
                .SingleOrDefault(value => value.ObjectType == "TestCases" && value.ObjectID == id);
            // Returns null when the baseline has no test case with that ID.
            return item == null ? null : new StandardSourceItem(item.ObjectID, item.Title);
        }

        private static void ValidateLookup(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User actor, string query, int skip)
        {
            // The actor must belong to the target project, have a positive ID and be active.
            if (actor.Project != project || actor.ID <= 0 || !actor.IsActive) throw new ProjectStandardImportException("Forbidden");
            // A null query passes, because `query?.Length` is null and the comparison is then
            // false. Queries over 200 characters and negative skips are rejected.
            if (skip < 0 || query?.Length > 200) throw new ProjectStandardImportException("Invalid");
        }

        public ProjectStandardImportOrigin Origin(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, int testCaseId)
        {
            var lookup = ProjectStandardImportService.GetLocalOrigin(target, actor, testCaseId);
            // Without a recorded origin, the origin is built without any source project.
            if (!lookup.HasOrigin) return ProjectStandardImportService.GetOrigin(target, actor, testCaseId, null, null);
            try
            {
                using var handle = OpenSource(target, actor, lookup.SourceProjectId);
                return ProjectStandardImportService.GetOrigin(target, actor, testCaseId, handle.Project, handle.User);
            }
            catch (ProjectStandardImportException exception) when (exception.Code is "SourceInvalid" or "Forbidden")
            {
                sourceResolverLogger.LogWarning(exception, "Imported standard source is no longer available to the current actor.");
                return ProjectStandardImportService.GetOrigin(target, actor, testCaseId, null, null);
            }
        }

        public ProjectStandardImportComparison CompareUpdate(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId,
            Guid baselineId, int[] targetCaseIds)
        {
            // No ValidateLookup runs here. Access is checked only by OpenSource and the import
            // service.
            using var handle = OpenSource(target, actor, sourceId);
            return ProjectStandardImportService.CompareUpdate(handle.Project, handle.User, target, actor, baselineId, targetCaseIds);
        }

        public StandardSourceUnit SourceUnit(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor, Guid sourceId, Guid baselineId, int id)
        {
            ValidateLookup(target, actor, null, 0);
            if (id <= 0) throw new ProjectStandardImportException("Invalid");
            using var handle = OpenSource(target, actor, sourceId);
            // ToDictionary throws if two "TestSuits" entries share an ObjectID.
            var units = LibraryBaselineService.Get(handle.Project, handle.User, baselineId).Items
                .Where(item => item.ObjectType == "TestSuits").ToDictionary(item => item.ObjectID);
            // Returns null when the suite is absent. Otherwise the suite comes with its full
            // ancestor path.
            return units.TryGetValue(id, out var value) ? new StandardSourceUnit(value.ObjectID, value.Title, UnitPath(value, units)) : null;
        }

        public StandardSourceUnitPage SourceUnits(SybeNix.Runtime.Code.BusinessLogic.Projects.Project target, User actor,
            Guid sourceId, Guid baselineId, int skip = 0, int take = 30)
        {
            ValidateLookup(target, actor, null, skip);
            if (take is < 1 or > 100) throw new ProjectStandardImportException("Invalid");
            using var handle = OpenSource(target, actor, sourceId);
            var units = LibraryBaselineService.Get(handle.Project, handle.User, baselineId).Items
                .Where(item => item.ObjectType == "TestSuits").ToDictionary(item => item.ObjectID);
            var page = units.Values.OrderBy(item => item.OrderPosition).ThenBy(item => item.ObjectID)
                .Skip(skip).Take(take).Select(item => new StandardSourceUnit(item.ObjectID, item.Title, UnitPath(item, units))).ToArray();
            // The total counts all suites in the baseline, not just this page.
            return new StandardSourceUnitPage(page, units.Count);
        }

        /// <summary>
        /// Walks parent links upward while the parent is a "TestSuits" entry found in `units`, then
        /// reverses the collected titles. Example: Login (parent Auth), Auth (parent Root), Root
        /// (non-suite parent) gives "Root » Auth » Login".
        /// </summary>
        private static string UnitPath(LibraryBaselineItem item, IReadOnlyDictionary<int, LibraryBaselineItem> units)
        {
            var path = new List<string>();
            var seen = new HashSet<int>();
            while (true)
            {
                // Revisiting a suite means the parent links form a cycle, such as 5 → 6 → 5. The
                // walk then stops with "SourceInvalid" instead of looping forever.
                if (!seen.Add(item.ObjectID)) throw new ProjectStandardImportException("SourceInvalid");
                path.Add(item.Title);
                if (item.ParentType != "TestSuits" || !units.TryGetValue(item.ParentID, out var parent)) break;
                item = parent;
            }
            path.Reverse();
            return string.Join(" » ", path);
        }
    }
}
