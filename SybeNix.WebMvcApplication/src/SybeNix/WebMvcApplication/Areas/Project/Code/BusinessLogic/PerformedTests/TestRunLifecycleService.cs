/*
 * Validates and carries out changes to a test run's lifecycle: editing its header fields, cloning,
 * finishing, reopening and moving it to the trash. Each change has two steps. A Prepare call
 * resolves the run through visibility and permission checks, trims and validates the request, and
 * attaches an impact summary. Execute then re-runs that preparation before taking the run's lock
 * and again inside it, so a run that was changed or denied in the meantime gives the fresh failure
 * code instead of being written. FindTargets and CreateContext fill pickers and forms using the
 * same permission rules, and the edited-header pair also compares an edit fingerprint against a
 * planning snapshot.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using PlannedTestUnit = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit;
using PlannedTestCase = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase;
using Runtime = SybeNix.Runtime;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    /// <summary>
    /// Holds no fields besides constants, so every call works only on the project, user and request
    /// passed to it.
    /// </summary>
    public sealed class TestRunLifecycleService
    {
        /// <summary>
        /// Title and environment limits apply after trimming; for example, a 501-character title
        /// gives TitleTooLong.
        /// </summary>
        public const int MaximumTitleLength = 500;
        public const int MaximumEnvironmentLength = 500;
        /// <summary>
        /// Also serves as the upper bound on how many targets FindTargets returns, besides capping
        /// the search text length.
        /// </summary>
        public const int MaximumQueryLength = 200;
        /// <summary>
        /// Lists runs the user may apply the given operation to. Each candidate goes through
        /// Resolve, so visibility and the per-operation permission both filter. A blank query
        /// matches every permitted run. Otherwise a run matches if its title or path contains the
        /// query, ignoring case, or if its ID equals the query exactly. Results are sorted by path,
        /// then ID. The count is clamped to 1..200, so the default 51 is used as given, 0 becomes 1
        /// and 1000 becomes 200.
        /// </summary>
        public IReadOnlyList<TestRunLifecycleTarget> FindTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecycleOperation operation, string query, int maximumCount = 51)
        {
            var normalizedQuery = NormalizeQuery(query);
            return project.TestRunManager.GetAllTestRunsDeepFlat()
                .Where(run => Resolve(project, user, run.ID, operation) != null)
                .Where(run => string.IsNullOrWhiteSpace(normalizedQuery) ||
                    run.TitleIntelligent.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase) ||
                    run.FullVisualPath.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase) ||
                    run.ID.ToString().Equals(normalizedQuery, StringComparison.Ordinal))
                .OrderBy(run => run.FullVisualPath, StringComparer.CurrentCultureIgnoreCase).ThenBy(run => run.ID)
                .Take(Math.Clamp(maximumCount, 1, MaximumQueryLength))
                .Select(run => new TestRunLifecycleTarget(run.ID, run.TitleIntelligent, run.FullVisualPath))
                .ToArray();
        }

        /// <summary>
        /// Builds the data for a run's lifecycle form, or returns null when the run is missing or
        /// not visible. The permission flags are computed for each operation. Finish is offered
        /// only when the result items are also filled, matching the Finish rule in Resolve. The
        /// default environment is chosen from the same list that is offered, so it is always one of
        /// the selectable names or null.
        /// </summary>
        public TestRunLifecycleContext CreateContext(Runtime.Code.BusinessLogic.Projects.Project project, User user, int testRunId)
        {
            var run = ResolveVisible(project, user, testRunId);
            if (run == null) return null;
            var controller = new TestRunUserActionsController(project, user);
            var environments = GetSelectableEnvironmentNames(run);
            return new TestRunLifecycleContext(
                run.ID,
                run.TitleIntelligent,
                run.FullVisualPath,
                run.TestPlan.TitleIntelligent,
                run.TestEnvironment?.Name ?? string.Empty,
                environments,
                run.State.DeclaredName(),
                NormalizeDate(run.DateStarted), NormalizeDate(run.DateFinished), run.ValidFrom, run.ValidTo,
                controller.CanEditTestRun(run), controller.CanCloneTestRun(run),
                controller.CanFinishTestRun(run) && run.AreAllPlannedTestCaseResultItemsFilledForClosing(),
                controller.CanReopenTestRun(run), controller.CanDeleteTestRun(run),
                SupportedCloneModes(project), DefaultCloneEnvironment(run, environments),
                project.Settings.GetNewTestRunDefaultName(run.TestPlan, user));
        }

        /// <summary>
        /// Returns the run only when it is visible and the operation-specific permission holds; any
        /// unknown operation value is denied. Finish additionally requires every planned test case
        /// result item to be filled.
        /// </summary>
        public TestRun Resolve(Runtime.Code.BusinessLogic.Projects.Project project, User user, int testRunId, TestRunLifecycleOperation operation)
        {
            var run = ResolveVisible(project, user, testRunId);
            if (run == null) return null;
            var controller = new TestRunUserActionsController(project, user);
            var granted = operation switch
            {
                TestRunLifecycleOperation.Update => controller.CanEditTestRun(run),
                TestRunLifecycleOperation.Clone => controller.CanCloneTestRun(run),
                TestRunLifecycleOperation.Finish => controller.CanFinishTestRun(run) &&
                    run.AreAllPlannedTestCaseResultItemsFilledForClosing(),
                TestRunLifecycleOperation.Reopen => controller.CanReopenTestRun(run),
                TestRunLifecycleOperation.Delete => controller.CanDeleteTestRun(run),
                _ => false
            };
            return granted ? run : null;
        }

        /// <summary>
        /// Rejects IDs of zero or below before any lookup. It also requires view access to the test
        /// plan root as well as to the run itself, and treats an empty database object the same as
        /// a missing one.
        /// </summary>
        private static TestRun ResolveVisible(Runtime.Code.BusinessLogic.Projects.Project project, User user, int testRunId)
        {
            if (testRunId <= 0 || !new RootNodeTreeController(project, user).CanViewTestPlanRoot()) return null;
            var run = project.TestRunManager.GetTestRunByID(testRunId);
            return DBObjectBase.IsNullOrEmpty(run) || !new TestRunTreeController(project, user).CanViewTestRun(run) ? null : run;
        }

        /// <summary>
        /// Trims the query and cuts it to 200 characters; a null query stays null, which
        /// FindTargets treats as a match for everything.
        /// </summary>
        private static string NormalizeQuery(string query)
        {
            var value = query?.Trim();
            return value?.Length > MaximumQueryLength ? value[..MaximumQueryLength] : value;
        }

        /// <summary>
        /// DateTime.MinValue is the stored marker for an unset date; StoreMetadata writes MinValue
        /// back when a request date is null.
        /// </summary>
        private static DateTime? NormalizeDate(DateTime value) => value == DateTime.MinValue ? null : value;

        /// <summary>
        /// Reads the run together with its planning edit snapshot and applies the same visibility
        /// and edit checks as Resolve for Update. Any failure returns a null snapshot, which
        /// ExecuteEditedHeader takes as "nothing to compare". On success, the request is validated
        /// through PrepareUpdateCore without resolving the run a second time.
        /// </summary>
        internal (TestRunLifecyclePreparation Preparation, PlanningEditSnapshot Snapshot) ReadEditedHeader(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunMetadataRequest request)
        {
            var (run, snapshot) = PlanningEditState.ReadRun(project, request.TestRunId);
            if (run == null || snapshot == null ||
                !new RootNodeTreeController(project, user).CanViewTestPlanRoot() ||
                !new TestRunTreeController(project, user).CanViewTestRun(run) ||
                !new TestRunUserActionsController(project, user).CanEditTestRun(run))
                return (Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.TargetNotFoundOrDenied), null);
            return (PrepareUpdateCore(project, run, request), snapshot);
        }

        /// <summary>
        /// Stores an edited header only if the caller's fingerprint still matches the current
        /// state. The fingerprint comes from the snapshot, or from previewFingerprint when one is
        /// given, compared ordinally. On a mismatch, conflict receives the current snapshot and the
        /// returned result carries the original preparation's code, so callers must check conflict
        /// as well as the code. The conflict check runs before the fresh validation code is
        /// checked, so a stale edit is reported even if the fresh request would also fail.
        /// </summary>
        internal TestRunLifecycleResult ExecuteEditedHeader(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecyclePreparation preparation, string expectedEditFingerprint, Action<TestRun> afterStore, out PlanningEditSnapshot conflict, Func<TestRun, PlanningEditSnapshot, string> previewFingerprint = null)
        {
            conflict = null;
            if (preparation.Code != TestRunLifecycleCode.Succeeded || preparation.TestRun == null) return Result(preparation);
            // The lock is held across the re-read, the comparison, the store and afterStore, so
            // nothing can change the run between the check and the write.
            using var heldLock = project.LockManager.LockForStatelessOperation(preparation.TestRun);
            // Re-reads the run under the lock because the preparation may have been made before
            // another writer changed the run.
            var (freshPreparation, snapshot) = ReadEditedHeader(project, user, preparation.MetadataRequest);
            if (snapshot == null || freshPreparation.TestRun == null) return Result(freshPreparation);
            var run = freshPreparation.TestRun;
            var stalePreview = previewFingerprint == null ? !snapshot.Matches(expectedEditFingerprint) : !string.Equals(previewFingerprint(run, snapshot), expectedEditFingerprint, StringComparison.Ordinal);
            if (stalePreview)
            {
                conflict = snapshot;
                return Result(preparation);
            }
            if (freshPreparation.Code != TestRunLifecycleCode.Succeeded) return Result(freshPreparation);
            StoreMetadata(run, freshPreparation.MetadataRequest);
            afterStore?.Invoke(run);
            return new TestRunLifecycleResult(TestRunLifecycleCode.Succeeded, preparation.Operation, run, freshPreparation.Impact);
        }

        public TestRunLifecycleResult Execute(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecyclePreparation preparation)
        {
            if (preparation.Code != TestRunLifecycleCode.Succeeded || preparation.TestRun == null) return Result(preparation);
            return preparation.Operation switch
            {
                TestRunLifecycleOperation.Update => ExecuteUpdate(project, user, preparation),
                TestRunLifecycleOperation.Clone => ExecuteClone(project, user, preparation),
                TestRunLifecycleOperation.Finish => ExecuteFinish(project, user, preparation),
                TestRunLifecycleOperation.Reopen => ExecuteReopen(project, user, preparation),
                TestRunLifecycleOperation.Delete => ExecuteDelete(project, user, preparation),
                _ => new TestRunLifecycleResult(TestRunLifecycleCode.LifecycleTransitionDenied, preparation.Operation, preparation.TestRun, preparation.Impact)
            };
        }

        /// <summary>
        /// Prepares once to fail fast without locking, then prepares again under the lock so the
        /// checks see the run as it is when written. Without the second pass, a permission or
        /// environment conflict arising in between would go unnoticed.
        /// </summary>
        private TestRunLifecycleResult ExecuteUpdate(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecyclePreparation preparation)
        {
            var request = preparation.MetadataRequest;
            var prepared = PrepareUpdate(project, user, request);
            if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
            var run = prepared.TestRun;
            using (project.LockManager.Lock(run))
            {
                prepared = PrepareUpdate(project, user, request);
                if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
                run = prepared.TestRun;
                // The state is captured before storing so that only a real transition into Done,
                // not a run that was already Done, publishes a completion.
                var oldState = run.State;
                StoreMetadata(run, prepared.MetadataRequest);

                // Keep the business completion notification in the same serialized transition as
                // its state change.
                if (oldState != TestRunState.Done && run.State == TestRunState.Done)
                    WebMvcApplication.Code.NotificationChannels.NotificationChannelPublisher.RunCompleted(run);
            }
            return new TestRunLifecycleResult(TestRunLifecycleCode.Succeeded, preparation.Operation, run, prepared.Impact);
        }

        /// <summary>
        /// Writes every header field and then persists. A state change into Done also stamps
        /// DateFinished with the current time, overriding the date from the request. When WebState
        /// is null, the state is left as it is.
        /// </summary>
        private static void StoreMetadata(TestRun run, TestRunMetadataRequest request)
        {
            run.Name = request.Title;
            run.CheckSetEnvironment(request.Environment);
            run.DateStarted = request.DateStarted ?? DateTime.MinValue;
            run.DateFinished = request.DateFinished ?? DateTime.MinValue;
            run.ValidFrom = request.ValidFrom;
            run.ValidTo = request.ValidTo;
            if (request.WebState is { } state)
            {
                var oldState = run.State;
                run.State = state;
                if (oldState != TestRunState.Done && run.State == TestRunState.Done)
                    run.DateFinished = DateTime.Now;
            }
            run.Store();
        }

        /// <summary>
        /// The clone is created inside the lock on the source run, after the source checks have
        /// been repeated there. The new run always starts as NotStarted with the validated title
        /// and environment, and the result carries the clone instead of the source.
        /// </summary>
        private TestRunLifecycleResult ExecuteClone(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecyclePreparation preparation)
        {
            var request = preparation.CloneRequest;
            var prepared = PrepareClone(project, user, request);
            if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
            using (project.LockManager.Lock(prepared.TestRun))
            {
                prepared = PrepareClone(project, user, request);
                if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
                var clone = TestRunCloneController.CloneTestRun(prepared.TestRun, request.CloneMode,
                    request.Title, request.Environment, TestRunState.NotStarted, user);
                return new TestRunLifecycleResult(TestRunLifecycleCode.Succeeded, preparation.Operation, clone, prepared.Impact);
            }
        }

        /// <summary>
        /// Finish sets Done, stamps DateFinished and publishes completion inside the lock. The
        /// returned impact was computed before the state change.
        /// </summary>
        private TestRunLifecycleResult ExecuteFinish(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecyclePreparation preparation)
        {
            var prepared = PrepareCommand(project, user, preparation.TestRun.ID, TestRunLifecycleOperation.Finish);
            if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
            using (project.LockManager.Lock(prepared.TestRun))
            {
                prepared = PrepareCommand(project, user, prepared.TestRun.ID, TestRunLifecycleOperation.Finish);
                if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
                prepared.TestRun.State = TestRunState.Done;
                prepared.TestRun.DateFinished = DateTime.Now;
                prepared.TestRun.Store();
                WebMvcApplication.Code.NotificationChannels.NotificationChannelPublisher.RunCompleted(prepared.TestRun);
            }
            return Result(prepared);
        }

        /// <summary>
        /// Reopen moves the run back to Started. DateFinished is left as it was.
        /// </summary>
        private TestRunLifecycleResult ExecuteReopen(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecyclePreparation preparation)
        {
            var prepared = PrepareCommand(project, user, preparation.TestRun.ID, TestRunLifecycleOperation.Reopen);
            if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
            using (project.LockManager.Lock(prepared.TestRun))
            {
                prepared = PrepareCommand(project, user, prepared.TestRun.ID, TestRunLifecycleOperation.Reopen);
                if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
                prepared.TestRun.State = TestRunState.Started;
                prepared.TestRun.Store();
            }
            return Result(prepared);
        }

        /// <summary>
        /// Deletion archives the run into the trash. The archive call receives a callback that
        /// re-checks delete permission by ID, so it can abort if permission is lost. A null trash
        /// entry is reported as TargetNotFoundOrDenied; on success, the trash entry ID is added to
        /// the result.
        /// </summary>
        private TestRunLifecycleResult ExecuteDelete(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunLifecyclePreparation preparation)
        {
            var prepared = PrepareCommand(project, user, preparation.TestRun.ID, TestRunLifecycleOperation.Delete);
            if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
            using (project.LockManager.Lock(prepared.TestRun))
            {
                prepared = PrepareCommand(project, user, prepared.TestRun.ID, TestRunLifecycleOperation.Delete);
                if (prepared.Code != TestRunLifecycleCode.Succeeded || prepared.TestRun == null) return Result(prepared);
                var id = prepared.TestRun.ID;
                var trashEntry = ProjectTrashSubtree.Archive(project, user, prepared.TestRun,
                    () => PrepareCommand(project, user, id, TestRunLifecycleOperation.Delete).Code == TestRunLifecycleCode.Succeeded);
                return trashEntry == null
                    ? Result(prepared with { Code = TestRunLifecycleCode.TargetNotFoundOrDenied })
                    : Result(prepared) with { TrashEntryId = trashEntry };
            }
        }

        /// <summary>
        /// Converts a preparation into a result with the same code, operation, run and impact. It
        /// has no trash entry ID.
        /// </summary>
        private static TestRunLifecycleResult Result(TestRunLifecyclePreparation preparation) =>
            new(preparation.Code, preparation.Operation, preparation.TestRun, preparation.Impact);

        /// <summary>
        /// Summarises what the operation touches. Total units, cases and variants are counted,
        /// along with variants that have a result item. For clones, it also counts the cases the
        /// mode keeps, their variants, and every unit on each kept case's parent chain. For
        /// example, a kept case under unit C, whose parent is B and whose grandparent is A, adds A,
        /// B and C; a second kept case under C adds nothing new because the IDs are collected in a
        /// set. Without a clone mode, the three clone counts are zero.
        /// </summary>
        private static TestRunLifecycleImpact CreateImpact(TestRun run, TestRunCloneMode? cloneMode)
        {
            var allUnits = run.GetAllPlannedTestUnitsDeepFlat().ToArray();
            var allCases = TestRunManager.GetAllPlannedTestCasesDeepFlat(run).ToArray();
            var allVariants = allCases.SelectMany(item => item.Variants).ToArray();
            var effectiveCases = cloneMode.HasValue
                ? allCases.Where(item => IsIncludedInClone(item, cloneMode.Value)).ToArray()
                : Array.Empty<PlannedTestCase>();
            var effectiveIds = effectiveCases.Select(item => item.ID).ToHashSet();
            var unitIds = new HashSet<int>();
            foreach (var testCase in effectiveCases)
            {
                for (var unit = testCase.PlannedTestUnit; !DBObjectBase.IsNullOrEmpty(unit); unit = unit.Parent)
                    unitIds.Add(unit.ID);
            }
            return new TestRunLifecycleImpact(allUnits.Length, allCases.Length, allVariants.Length,
                allVariants.Count(item => !DBObjectBase.IsNullOrEmpty(item.ResultItem)),
                unitIds.Count, effectiveCases.Length,
                allVariants.Count(item => effectiveIds.Contains(item.PlannedTestCase.ID)));
        }

        private static bool IsIncludedInClone(PlannedTestCase item, TestRunCloneMode cloneMode) =>
            TestRunCloneController.IncludesPlannedTestCase(item, cloneMode);

        /// <summary>
        /// Resolves the run for Update, reporting missing or forbidden runs as
        /// TargetNotFoundOrDenied, then validates the request against it.
        /// </summary>
        public TestRunLifecyclePreparation PrepareUpdate(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunMetadataRequest request)
        {
            var run = Resolve(project, user, request.TestRunId, TestRunLifecycleOperation.Update);
            if (run == null) return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.TargetNotFoundOrDenied);
            return PrepareUpdateCore(project, run, request);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: title, environment, date range,
        /// environment allowlist, then active-run conflict. The conflict check uses the requested
        /// state, or the run's current state when no state is requested, so switching a run to Done
        /// never conflicts. The date range is checked only when both bounds are set. The stored
        /// request carries the trimmed title and environment.
        /// </summary>
        private static TestRunLifecyclePreparation PrepareUpdateCore(Runtime.Code.BusinessLogic.Projects.Project project, TestRun run, TestRunMetadataRequest request)
        {
            var title = request.Title?.Trim() ?? string.Empty;
            if (title.Length == 0) return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.TitleRequired, run);
            if (title.Length > MaximumTitleLength) return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.TitleTooLong, run);
            var environment = request.Environment?.Trim() ?? string.Empty;
            if (environment.Length == 0) return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.EnvironmentRequired, run);
            if (environment.Length > MaximumEnvironmentLength) return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.EnvironmentTooLong, run);

            var state = request.WebState ?? run.State;
            if (request.ValidFrom != null && request.ValidTo != null && request.ValidTo < request.ValidFrom)
                return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.InvalidDateRange, run);
            if (!IsAllowedEnvironment(run, environment))
                return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.EnvironmentNotAllowed, run);
            if (CreatesActiveEnvironmentConflict(project, run, environment, state))
                return Failed(TestRunLifecycleOperation.Update, TestRunLifecycleCode.ActiveRunConflict, run);
            var normalized = request with { Title = title, Environment = environment };
            return new TestRunLifecyclePreparation(TestRunLifecycleCode.Succeeded, TestRunLifecycleOperation.Update,
                run, normalized, null, CreateImpact(run, null));
        }

        /// <summary>
        /// Validates a clone request in the same order as an update, with an additional check of
        /// the clone mode. The mode is compared by its name against the modes offered for the
        /// project, so the comments mode fails with CloneModeNotAllowed while the bug tracker
        /// import is off. The conflict check passes no current run and the NotStarted state,
        /// because the clone has no environment of its own yet and starts NotStarted.
        /// </summary>
        public TestRunLifecyclePreparation PrepareClone(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestRunCloneRequest request)
        {
            var source = Resolve(project, user, request.TestRunId, TestRunLifecycleOperation.Clone);
            if (source == null) return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.TargetNotFoundOrDenied);
            var title = request.Title?.Trim() ?? string.Empty;
            if (title.Length == 0) return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.TitleRequired, source);
            if (title.Length > MaximumTitleLength) return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.TitleTooLong, source);
            var environment = request.Environment?.Trim() ?? string.Empty;
            if (environment.Length == 0) return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.EnvironmentRequired, source);
            if (environment.Length > MaximumEnvironmentLength) return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.EnvironmentTooLong, source);
            if (!SupportedCloneModes(project).Any(mode => mode.Value == request.CloneMode.ToString()))
                return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.CloneModeNotAllowed, source);
            if (!IsAllowedEnvironment(source, environment))
                return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.EnvironmentNotAllowed, source);
            if (CreatesActiveEnvironmentConflict(project, null, source.TestPlan, environment, TestRunState.NotStarted))
                return Failed(TestRunLifecycleOperation.Clone, TestRunLifecycleCode.ActiveRunConflict, source);
            var normalized = request with { Title = title, Environment = environment };
            return new TestRunLifecyclePreparation(TestRunLifecycleCode.Succeeded, TestRunLifecycleOperation.Clone,
                source, null, normalized, CreateImpact(source, request.CloneMode));
        }

        /// <summary>
        /// Only Finish, Reopen and Delete are accepted here; other operations get
        /// LifecycleTransitionDenied before any lookup. A run the user cannot see is reported as
        /// TargetNotFoundOrDenied. A visible run without the operation permission is reported as a
        /// denied transition, and the failure result includes that run.
        /// </summary>
        public TestRunLifecyclePreparation PrepareCommand(Runtime.Code.BusinessLogic.Projects.Project project, User user, int testRunId, TestRunLifecycleOperation operation)
        {
            if (operation is not (TestRunLifecycleOperation.Finish or TestRunLifecycleOperation.Reopen or TestRunLifecycleOperation.Delete))
                return Failed(operation, TestRunLifecycleCode.LifecycleTransitionDenied);
            var visible = ResolveVisible(project, user, testRunId);
            if (visible == null) return Failed(operation, TestRunLifecycleCode.TargetNotFoundOrDenied);
            var run = Resolve(project, user, testRunId, operation);
            if (run != null) return new TestRunLifecyclePreparation(TestRunLifecycleCode.Succeeded, operation, run, null, null, CreateImpact(run, null));
            // A user who may finish the run learns that its results are still incomplete.
            if (operation == TestRunLifecycleOperation.Finish && new TestRunUserActionsController(project, user).CanFinishTestRun(visible) &&
                !visible.AreAllPlannedTestCaseResultItemsFilledForClosing())
                return Failed(operation, TestRunLifecycleCode.ResultsIncomplete, visible);
            return Failed(operation, TestRunLifecycleCode.LifecycleTransitionDenied, visible);
        }

        /// <summary>
        /// Impact is computed only when a run is known; failures before resolution carry no run and
        /// no impact.
        /// </summary>
        private static TestRunLifecyclePreparation Failed(TestRunLifecycleOperation operation, TestRunLifecycleCode code, TestRun run = null) =>
            new(code, operation, run, null, null, run == null ? null : CreateImpact(run, null));

        /// <summary>
        /// An empty allowlist places no restriction on the environment; otherwise the name must
        /// match an entry, ignoring case.
        /// </summary>
        private static bool IsAllowedEnvironment(TestRun run, string environment)
        {
            var names = GetAllowedEnvironmentNames(run);
            return names == null || names.Length == 0 ||
                names.Any(name => string.Equals(name, environment, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Uses the run's own plan when checking for a conflict with an existing run.
        /// </summary>
        private static bool CreatesActiveEnvironmentConflict(Runtime.Code.BusinessLogic.Projects.Project project, TestRun current, string environment, TestRunState state) =>
            CreatesActiveEnvironmentConflict(project, current, current.TestPlan, environment, state);

        /// <summary>
        /// Reports a conflict only when the project allows one active run per environment and the
        /// target state is not Done. The named environment must exist in the plan and differ from
        /// the current run's environment, and it must already have at least one active run. A run
        /// keeping its own environment never conflicts with itself, and an unknown environment name
        /// never conflicts.
        /// </summary>
        private static bool CreatesActiveEnvironmentConflict(Runtime.Code.BusinessLogic.Projects.Project project, TestRun current, Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan plan, string environment, TestRunState state)
        {
            if (!project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment || state == TestRunState.Done) return false;

            var target = project.TestEnvironmentManager.GetTestEnvironmentByName(plan, environment);
            if (DBObjectBase.IsNullOrEmpty(target)) return false;
            if (!DBObjectBase.IsNullOrEmpty(current?.TestEnvironment) && current.TestEnvironment.ID == target.ID) return false;
            return target.GetActiveTestRunCount() >= 1;
        }

        /// <summary>
        /// Cleans each plan allowlist entry, drops blank entries, trims the rest and removes
        /// duplicates regardless of case. The plan's order is kept; for example, "Linux", "linux"
        /// and " " reduce to "Linux".
        /// </summary>
        internal static string[] GetAllowedEnvironmentNames(TestRun run)
        {
            var names = run.TestPlan.AllowedEnvironmentNames ?? Array.Empty<string>();
            return names
                .Select(TestEnvironment.CleanupName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// A non-empty allowlist is returned in the plan's own order. The fallback list is sorted
        /// by the current culture and uses the same cleanup and duplicate removal as the allowlist.
        /// </summary>
        private static string[] GetSelectableEnvironmentNames(TestRun run)
        {
            var allowed = GetAllowedEnvironmentNames(run);
            if (allowed.Length > 0) return allowed;

            // Plans without an allowlist offer the predefined environments,
            // the plan's environments and the run's current environment.
            return run.Project.TestEnvironmentManager.GetAllPredefinedEnvironments().Select(item => item.Name)
                .Concat(run.TestPlan.TestEnvironments.Select(item => item.Name))
                .Append(run.TestEnvironment?.Name)
                .Select(TestEnvironment.CleanupName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// The partial-history mode and the history-on-test-steps mode are always offered. The
        /// returned items carry each mode's enum name, which PrepareClone compares against.
        /// </summary>
        private static IReadOnlyList<TestRunLifecycleCloneMode> SupportedCloneModes(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            var modes = new List<TestRunCloneMode>
            {
                TestRunCloneMode.CreateWithPartialHistory,
                TestRunCloneMode.CreateWithHistoryOnTestSteps
            };

            // The comments mode is offered only when the bug tracker imports test run comments.
            var bugTrackerModule = project.Context.Host.BugTrackerModule;
            if (bugTrackerModule is { IsEnabled: true, EnableImportTestRunCommentsFromBugTracker: true })
                modes.Add(TestRunCloneMode.CreateWithHistoryOnTestStepsAndComments);

            return modes.Select(value => new TestRunLifecycleCloneMode(value.ToString())).ToArray();
        }

        /// <summary>
        /// Picks the first allowlist entry that counts as a default name and is not blank after
        /// cleanup, and uses it if it is among the offered environments, ignoring case. Otherwise,
        /// exactly one offered environment becomes the default, and several or none give null, so
        /// the form starts without a preselection.
        /// </summary>
        private static string DefaultCloneEnvironment(TestRun run, IReadOnlyList<string> environments)
        {
            var current = run.TestPlan.AllowedEnvironmentNames?
                .Where(TestEnvironment.IsDefaultName)
                .Select(TestEnvironment.CleanupName)
                .FirstOrDefault(name => !string.IsNullOrWhiteSpace(name));
            return !string.IsNullOrWhiteSpace(current) && environments.Contains(current, StringComparer.OrdinalIgnoreCase)
                ? current.Trim()
                : environments.Count == 1 ? environments[0] : null;
        }
    }
}
