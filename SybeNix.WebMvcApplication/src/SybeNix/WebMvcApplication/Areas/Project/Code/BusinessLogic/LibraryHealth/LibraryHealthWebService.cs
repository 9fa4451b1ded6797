/*
 * Builds a library health report for one project and user by gathering the test cases the user may
 * view, their visible usages in plans and runs, and their structure, then passing all of it to
 * LibraryHealthAnalyzer. Capture first reloads the user with permission caches cleared, then
 * checks read access. It then selects cases for a single case, a unit subtree or the whole
 * library, and keeps the 2000 with the lowest IDs. Next it loads up to 20000 viewable planned
 * usages for those cases and reduces each case to a LibraryHealthCase. Each limit reads one item
 * past its maximum, so truncation can be reported as an incomplete flag rather than hidden.
 */
using RuntimeWebMain.QualityReports;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth
{
    public sealed class LibraryHealthWebService
    {
        private const int MaximumVariants = 200;
        private const int MaximumQuickRows = 1000;
        private const int MaximumCases = 2000;
        private const int MaximumUsages = 20000;
        public static bool CanRead(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            // A user who fails the reload is refused even when user management is disabled,
            // because the null check runs before CanReadCore.
            User currentUser = RefreshUser(project, user);
            return currentUser != null && CanReadCore(project, currentUser);
        }
        private static bool CanReadCore(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return project.Settings.IsUserManagementDisabled || new RootNodeTreeController(project, user).CanViewTestUnitRoot();
        }
        private static User RefreshUser(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            // Rejects unsaved users and users from another project before any cache is cleared.
            if (user.ID <= 0 || user.Project?.UniqueID != project.UniqueID)
            {
                return null;
            }

            // Drops cached user, membership, group and permission data so the reload and later
            // permission checks use current values.
            project.DataQuerier.CacheManager.InvalidateData(new List<string>
            {
                "Users",
                "UserMemberships",
                "UserGroups",
                "ObjectPermissions"
            });
            ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
            User currentUser = project.UserManager.GetUserByID(user.ID);
            // Returns null for deleted or inactive users, and for a different user who now has the
            // same ID.
            return currentUser is { IsActive: true } && currentUser.UniqueID == user.UniqueID ? currentUser : null;
        }
        public LibraryHealthReport Capture(Runtime.Code.BusinessLogic.Projects.Project project, User user, LibraryHealthQuery query)
        {
            // Validates the query before the null checks, so a bad query fails first even when
            // project or user is null.
            LibraryHealthAnalyzer.Validate(query);
            ArgumentNullException.ThrowIfNull(project);
            ArgumentNullException.ThrowIfNull(user);
            user = RefreshUser(project, user) ?? throw new UnauthorizedAccessException();
            if (!CanReadCore(project, user))
            {
                throw new UnauthorizedAccessException();
            }

            TestUnitTreeController unitAccess = new TestUnitTreeController(project, user);
            TestCaseTreeController caseAccess = new TestCaseTreeController(project, user);
            Func<TestCase, bool> canViewCase = caseAccess.CaptureVisibilityCheck();
            int projectedCaseCandidates = 0;
            // The priority is the negated ID, so the queue's minimum is the highest ID. Once the
            // queue is full, EnqueueDequeue adds the case and removes that highest one, possibly
            // the new case itself. With 2000 cases held and a new ID 2500 above all of them, 2500
            // leaves at once, so only the lowest 2000 IDs remain.
            PriorityQueue<TestCase, int> projectedCases = new PriorityQueue<TestCase, int>();
            foreach (TestCase @case in SelectCases(project, query, unitAccess, canViewCase))
            {
                // Counts every visible candidate, including those dropped by the cap.
                projectedCaseCandidates++;
                if (projectedCases.Count == MaximumCases)
                {
                    projectedCases.EnqueueDequeue(@case, -@case.ID);
                }
                else
                {
                    projectedCases.Enqueue(@case, -@case.ID);
                }
            }

            // UnorderedItems gives no order; only the set of kept cases matters here.
            TestCase[] items = projectedCases.UnorderedItems
                .Select(entry => entry.Element)
                .ToArray();
            HashSet<int> ids = items.Select(c => c.ID).ToHashSet();
            TestPlanTreeController planAccess = new TestPlanTreeController(project, user);
            TestRunTreeController runAccess = new TestRunTreeController(project, user);
            PlannedTestCaseTreeController plannedAccess = new PlannedTestCaseTreeController(project, user);
            // Keeps a usage only when its plan and the planned case are viewable, and, if it is
            // assigned to a run (TestRunID not 0), the run is viewable too. Ordering by ID before
            // Take makes the capped set repeatable.
            PlannedTestCase[] usageCandidates = project.TestRunManager.GetAllPlannedTestCasesDeepFlat()
                .Where(p => ids.Contains(p.TestCaseID)
                    && p.TestPlan is not null && planAccess.CanViewTestPlan(p.TestPlan)
                    && plannedAccess.CanViewPlannedTestCase(p)
                    && (p.TestRunID == 0 || p.TestRun is not null && runAccess.CanViewTestRun(p.TestRun)))
                .OrderBy(p => p.ID).Take(MaximumUsages + 1).ToArray();
            bool usageComplete = usageCandidates.Length <= MaximumUsages;
            // A lookup returns an empty sequence for a case with no usages, so grouped[c.ID] needs
            // no check.
            var grouped = usageCandidates.Take(MaximumUsages).ToLookup(p => p.TestCaseID);
            DateTime scanFinished = DateTime.UtcNow;
            return LibraryHealthAnalyzer.Analyze(items.Select(c => ProjectCase(c, grouped[c.ID].ToArray())), query, scanFinished, true, usageComplete, projectedCaseCandidates);
        }
        private static IEnumerable<TestCase> SelectCases(Runtime.Code.BusinessLogic.Projects.Project project,
            LibraryHealthQuery query, TestUnitTreeController unitAccess, Func<TestCase, bool> canViewCase)
        {
            // A case ID wins over a unit ID when both are set. Both explicit targets throw when
            // missing or not viewable, instead of returning nothing.
            if (query.CaseId is { } caseId)
            {
                TestCase @case = project.TestCaseManager.GetTestCaseByID(caseId);
                if (@case is null || !canViewCase(@case) || !VisibleParents(@case.TestUnit, unitAccess))
                {
                    throw new UnauthorizedAccessException();
                }

                return [@case];
            }

            if (query.UnitId is { } unitId)
            {
                Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit = project.TestUnitManager.GetTestUnitByID(unitId);
                if (unit is null || !VisibleParents(unit, unitAccess))
                {
                    throw new UnauthorizedAccessException();
                }

                // Enumerate is lazy, so its permission checks run while Capture walks the result.
                return Enumerate(unit, unitAccess, canViewCase);
            }

            return project.TestUnitManager.GetRootTestUnits().OrderBy(u => u.ID)
                .SelectMany(u => Enumerate(u, unitAccess, canViewCase));
        }
        /// <summary>
        /// Depth-first walk: a unit's own cases come before its child units, each ordered by ID. A
        /// unit that cannot be viewed hides its whole subtree, even if some of its cases are
        /// viewable.
        /// </summary>
        private static IEnumerable<TestCase> Enumerate(Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit, TestUnitTreeController unitAccess, Func<TestCase, bool> canViewCase)
        {
            if (!unitAccess.CanViewTestUnit(unit))
            {
                yield break;
            }

            foreach (TestCase testCase in unit.ChildTestCases.OrderBy(c => c.ID))
            {
                if (canViewCase(testCase))
                {
                    yield return testCase;
                }
            }

            foreach (Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit child in unit.ChildTestUnits.OrderBy(u => u.ID))
            {
                foreach (TestCase testCase in Enumerate(child, unitAccess, canViewCase))
                {
                    yield return testCase;
                }
            }
        }
        /// <summary>
        /// The unit and every ancestor up to the root must be viewable. Reaching an ID twice means
        /// the parent chain loops, which is treated as not visible.
        /// </summary>
        private static bool VisibleParents(Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit, TestUnitTreeController access)
        {
            HashSet<int> visited = new HashSet<int>();
            while (unit is not null)
            {
                if (!visited.Add(unit.ID) || !access.CanViewTestUnit(unit))
                {
                    return false;
                }

                unit = unit.Parent;
            }

            return true;
        }
        private static LibraryHealthCase ProjectCase(TestCase item, PlannedTestCase[] usages)
        {
            // Reading one variant past the limit shows whether the list was truncated without
            // loading it all.
            TestCaseVariant[] countedVariants = item.Variants.OrderBy(v => v.ID)
                .Take(MaximumVariants + 1).ToArray();
            // Collects the modification times of the case, its variants, quick rows and cells; the
            // latest valid one becomes lastChanged.
            List<DateTime> timestamps = [item.DateModified];
            bool structureComplete = countedVariants.Length <= MaximumVariants;
            List<LibraryHealthVariant> variants = [];
            foreach (TestCaseVariant variant in countedVariants.Take(MaximumVariants))
            {
                timestamps.Add(variant.DateModified);
                bool quickCellContent = false;
                if (item.IsQuick)
                {
                    // Quick rows are capped per variant, and any variant over the cap clears
                    // structureComplete for the whole case.
                    TestCaseQuickRow[] countedRows = variant.QuickRows.OrderBy(r => r.ID).Take(MaximumQuickRows + 1).ToArray();
                    structureComplete &= countedRows.Length <= MaximumQuickRows;
                    foreach (var row in countedRows.Take(MaximumQuickRows))
                    {
                        timestamps.Add(row.DateModified);
                        foreach (var cell in row.Cells)
                        {
                            timestamps.Add(cell.DateModified);
                            // One cell with non-empty HTML anywhere in the variant's rows is
                            // enough to mark it as having quick content.
                            quickCellContent |= !SybeNixHtmlHelper.IsHtmlEmpty(cell.Value);
                        }
                    }
                }

                variants.Add(new LibraryHealthVariant(!variant.IsEffectiveTestStepsDescriptionEmpty,
                    !variant.IsEffectiveExpectedResultsDescriptionEmpty, quickCellContent));
            }

            // Only usages assigned to a run count toward results; empty or missing result items
            // are skipped.
            PlannedTestCaseResultItem[] usageResults = usages.Where(u => u.TestRunID > 0).SelectMany(u => u.Variants)
                .Select(v => v.ResultItem).Where(r => r is not null && !r.IsEmptyResult).ToArray();
            HashSet<int> visibleIds = usages.Where(u => u.TestRunID > 0).Select(u => u.ID).ToHashSet();
            // Quick cases also supply results from their own UsageResultItems, limited to the
            // visible run-assigned usages found above. Where both sources hold the same item,
            // DistinctBy keeps it once.
            var quickResults = item.IsQuick
                ? item.UsageResultItems.Where(r => visibleIds.Contains(r.PlannedTestCaseID) && !r.IsEmptyResult).ToArray()
                : Array.Empty<PlannedTestCaseResultItem>();
            var envelopes = usageResults.Concat(quickResults).DistinctBy(r => r.ID).ToArray();
            // Uses the finish time, or the start time if none is set; Max over nullable values
            // gives null when no result has a valid date.
            DateTime? latestResult = envelopes.Select(r => ValidDate(r.DateFinished) ?? ValidDate(r.DateStarted)).Where(d => d is not null).Max();
            DateTime? lastChanged = timestamps.Where(d => ValidDate(d) is not null).Select(d => (DateTime?)d).Max();
            // The usage count includes planned cases not yet in a run, while hasResults only
            // reflects run-assigned ones.
            return new LibraryHealthCase(item.ID, item.TestUnitID, item.Title ?? "", item.IsQuick, lastChanged,
                usages.Length, envelopes.Length != 0, latestResult, Array.AsReadOnly(variants.ToArray()), structureComplete);
        }
        /// <summary>
        /// DateTime.MinValue and DateTime.MaxValue are treated as unset, so they never win a Max.
        /// </summary>
        private static DateTime? ValidDate(DateTime value) => value == DateTime.MinValue || value == DateTime.MaxValue ? null : value;
    }
}
