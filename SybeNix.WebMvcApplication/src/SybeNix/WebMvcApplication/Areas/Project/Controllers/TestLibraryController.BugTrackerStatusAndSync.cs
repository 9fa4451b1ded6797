/*
 * Exposes bug tracker endpoints for the test library: one refreshes stored issue status for the
 * visible test cases under a unit, and three synchronize test cases from their persisted bug
 * tracker links at root, unit or single-case scope. Every endpoint resolves the project and user
 * first, then checks visibility, bug tracker enablement and configuration, and update permission
 * before doing any work, answering failures with JSON errors or forbidden results. Visible cases
 * are gathered by a lazy recursive enumerator shared by the refresh and the sync paths. Sync work
 * flows from SynchronizeBugTrackerTestCases through SynchronizeBugTrackerTestCase to
 * SynchronizeBugTrackerTarget, which share a per-issue result list and an attachment counter
 * passed by ref, and the owning units of synchronized cases are recalculated once at the end.
 */
#nullable disable
using BugTrackerApi.Common.Objects;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        /// <summary>
        /// Loads all bug tracker issues for visible user test cases and stores their status through the one-case refresh service.
        /// </summary>
        /// <param name="testUnitId">The test unit whose visible tree scope should be refreshed.</param>
        /// <returns>A JSON result with refresh counters and soft item errors.</returns>
        [HttpPost("unit/{testUnitId:int}/bugtracker/status/refresh")]
        [Produces("application/json")]
        public IActionResult RefreshUnitBugTrackerStatus([FromRoute] int testUnitId) => DoCallExceptionWrapped(() =>
        {
            // Project and user are resolved before anything else, so a missing project or user
            // gets its dedicated not-found result ahead of any unit lookup or bug tracker check.
            Project proj = this.GetCurrentProject();
            if (proj == null)
            {
                return this.ProjectNotFound();
            }

            User u = proj.UserManager.GetUserByID(this.GetCurrentUserId());
            if (u == null)
            {
                return this.UserNotFound();
            }

            // An unknown unit is answered with a plain JSON error here, while bug tracker problems
            // further down use the status response factory's error payload.
            TestUnit targetUnit = proj.TestUnitManager.GetTestUnitByID(testUnitId);
            if (targetUnit == null)
            {
                return this.JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);
            }

            // Visibility is checked before the module state, so a hidden unit yields forbidden
            // whatever the bug tracker configuration is.
            TestUnitTreeController unitTreeController = new(proj, u);
            if (!unitTreeController.CanViewTestUnit(targetUnit))
            {
                return this.JsonForbidden();
            }

            // A null or disabled module is reported as an error payload rather than as forbidden,
            // so the client can show the message.
            BugTrackerModuleBase bugTrackerModule = proj.Context.Host.BugTrackerModule;
            if (bugTrackerModule == null || !bugTrackerModule.IsEnabled)
            {
                return Json(BugTrackerStatusSyncResponseFactory.CreateError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
            }

            // This is the project-wide usability check; a second per-case check inside the loop
            // can still skip individual cases.
            if (!this.IsBugTrackerUsable(proj, bugTrackerModule))
            {
                return Json(BugTrackerStatusSyncResponseFactory.CreateError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, proj.ProvidingContextInfo)));
            }

            // Update permission is checked last, after the module is known to be enabled and
            // usable.
            TestUnitUserActionsController testUnitActionsController = new(proj, u);
            if (!testUnitActionsController.CanUpdateTestCasesFromBugTracker(targetUnit))
            {
                return this.JsonForbidden();
            }

            TestCaseTreeController testCaseTreeController = new(proj, u);
            // When the module supplies no proxy-protect wrapper, the fallback simply runs the
            // action, so the status controller can call the wrapper unconditionally.
            Action<Action> doBugTrackerProxyProtect = bugTrackerModule.DoProxyProtect ?? (action => action());
            BugTrackerStatusController statusController = new(proj);
            // The Errors list is created up front so the response carries a list even when no item
            // reports an error.
            BugTrackerRefreshAllResult result = new()
            {
                Errors = new List<BugTrackerOneSyncError>()
            };
            // The enumeration is lazy, so the visibility checks for each unit and case run as the
            // loop advances.
            foreach (TestCase testCase in EnumerateVisibleTestCases(targetUnit, unitTreeController, testCaseTreeController))
            {
                // Cases for which the bug tracker is not usable are skipped silently: they add
                // nothing to the counters and no error entry.
                if (!this.IsBugTrackerUsable(proj, bugTrackerModule, testCase))
                {
                    continue;
                }

                // The cancel callback answers CancelMode.Default for every query and the progress
                // callback discards its argument.
                BugTrackerRefreshOneResult oneResult = statusController.RefreshStatusFromBugTracker(
                    testCase,
                    bugTrackerModule,
                    bugTrackerModule.Proxy,
                    doBugTrackerProxyProtect,
                    new Cancelable(_ => CancelMode.Default),
                    _ => { });
                // Each per-case result is folded into the running totals right away, so soft
                // errors from every case end up in one list.
                AppendBugTrackerStatusResult(result, oneResult);
            }

            // Counters and errors are formatted with the current UI culture.
            return Json(BugTrackerStatusSyncResponseFactory.CreateSuccess(result, CultureInfo.CurrentUICulture));
        });

        /// <summary>
        /// Enumerates visible test cases below one unit including nested visible units.
        /// </summary>
        /// <param name="unit">The root unit whose visible descendants should be traversed.</param>
        /// <param name="unitTreeController">The unit visibility controller.</param>
        /// <param name="caseTreeController">The test case visibility controller.</param>
        /// <returns>The visible test cases below the unit.</returns>
        private static IEnumerable<TestCase> EnumerateVisibleTestCases(
            TestUnit unit,
            TestUnitTreeController unitTreeController,
            TestCaseTreeController caseTreeController)
        {
            // Child units are sorted by their default comparison and walked depth-first before the
            // unit's own cases, and a hidden child unit prunes its whole subtree. Example: unit A
            // with child unit B holding case b1, and A's own case a1, yields b1 then a1. The root
            // unit passed in is not checked here, so callers verify its visibility themselves.
            foreach (TestUnit childUnit in unit.ChildTestUnits.OrderBy(x => x))
            {
                if (!unitTreeController.CanViewTestUnit(childUnit))
                {
                    continue;
                }

                // Recursion is one nested iterator per tree level, so results stream out without
                // building an intermediate list.
                foreach (TestCase testCase in EnumerateVisibleTestCases(childUnit, unitTreeController, caseTreeController))
                {
                    yield return testCase;
                }
            }

            // A unit's own cases come after all of its nested units' cases, and each is filtered
            // by the case visibility controller.
            foreach (TestCase testCase in unit.ChildTestCases.OrderBy(x => x))
            {
                if (caseTreeController.CanViewTestCase(testCase))
                {
                    yield return testCase;
                }
            }
        }

        /// <summary>
        /// Adds one item result to the aggregate bulk refresh result.
        /// </summary>
        /// <param name="aggregate">The aggregate result.</param>
        /// <param name="item">The item result.</param>
        private static void AppendBugTrackerStatusResult(BugTrackerRefreshOneResult aggregate, BugTrackerRefreshOneResult item)
        {
            // The four counters are summed field by field. Example: an aggregate at Count 3 and
            // ChangedCount 1, plus an item at Count 2 and ChangedCount 2, gives Count 5 and
            // ChangedCount 3.
            aggregate.Count += item.Count;
            aggregate.ChangedCount += item.ChangedCount;
            aggregate.UnchangedCount += item.UnchangedCount;
            aggregate.ErrorCount += item.ErrorCount;
            // Null or empty item error lists leave the aggregate untouched; otherwise the
            // aggregate list is created if needed and the item errors are appended in arrival
            // order.
            if (item.Errors != null && item.Errors.Count > 0)
            {
                aggregate.Errors ??= new List<BugTrackerOneSyncError>();
                aggregate.Errors.AddRange(item.Errors);
            }
        }

        /// <summary>
        /// Synchronizes all visible test cases that contain bug tracker links.
        /// </summary>
        /// <returns>A JSON result with counters and per-issue details.</returns>
        [HttpPost("bugtracker/test-cases/sync")]
        [Produces("application/json")]
        public IActionResult SyncAllBugTrackerTestCases() => DoCallExceptionWrapped(() =>
        {
            Project proj = this.GetCurrentProject();
            if (proj == null)
            {
                return this.ProjectNotFound();
            }

            User u = proj.UserManager.GetUserByID(this.GetCurrentUserId());
            if (u == null)
            {
                return this.UserNotFound();
            }

            // The shared precondition helper returns an already JSON-wrapped error, so it can be
            // returned as is; the lambda builds the sync-specific error view model.
            IActionResult earlyError = TryGetBugTrackerTestCaseSyncContext(
                proj,
                message => CreateBugTrackerSyncError(message),
                out ProjectPropertyGridProvider provider);
            if (earlyError != null)
            {
                return earlyError;
            }

            // At this scope permission is checked once against the root, not per unit.
            TestUnitRootUserActionsController rootActionsController = new(proj, u);
            if (!rootActionsController.CanUpdateTestCasesFromBugTracker())
            {
                return this.JsonForbidden();
            }

            TestUnitTreeController unitTreeController = new(proj, u);
            TestCaseTreeController caseTreeController = new(proj, u);
            // Root units are filtered by visibility and then flattened through the recursive
            // enumerator; nothing is enumerated until SynchronizeBugTrackerTestCases iterates the
            // sequence.
            IEnumerable<TestCase> testCases = proj.TestUnitManager.GetRootTestUnits()
                .Cast<TestUnit>()
                .Where(unitTreeController.CanViewTestUnit)
                .SelectMany(unit => EnumerateVisibleTestCases(unit, unitTreeController, caseTreeController));

            return Json(SynchronizeBugTrackerTestCases(proj, u, provider, testCases));
        });

        /// <summary>
        /// Synchronizes visible test cases inside a selected unit and its visible descendants that contain bug tracker links.
        /// </summary>
        /// <param name="testUnitId">The selected test unit identifier.</param>
        /// <returns>A JSON result with counters and per-issue details.</returns>
        [HttpPost("unit/{testUnitId:int}/bugtracker/test-cases/sync")]
        [Produces("application/json")]
        public IActionResult SyncUnitBugTrackerTestCases([FromRoute] int testUnitId) => DoCallExceptionWrapped(() =>
        {
            Project proj = this.GetCurrentProject();
            if (proj == null)
            {
                return this.ProjectNotFound();
            }

            User u = proj.UserManager.GetUserByID(this.GetCurrentUserId());
            if (u == null)
            {
                return this.UserNotFound();
            }

            // Unlike the refresh endpoint, a missing unit here is reported as a sync response view
            // model with IsSuccess false, matching the other sync errors.
            TestUnit unit = proj.TestUnitManager.GetTestUnitByID(testUnitId);
            if (unit == null)
            {
                return Json(CreateBugTrackerSyncError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE));
            }

            TestUnitTreeController unitTreeController = new(proj, u);
            // Visibility is checked before the bug tracker preconditions and before the permission
            // check, so a hidden unit is forbidden regardless of configuration.
            if (!unitTreeController.CanViewTestUnit(unit))
            {
                return this.JsonForbidden();
            }

            IActionResult earlyError = TryGetBugTrackerTestCaseSyncContext(
                proj,
                message => CreateBugTrackerSyncError(message),
                out ProjectPropertyGridProvider provider);
            if (earlyError != null)
            {
                return earlyError;
            }

            // The permission check is scoped to the selected unit rather than to the root.
            TestUnitUserActionsController unitActionsController = new(proj, u);
            if (!unitActionsController.CanUpdateTestCasesFromBugTracker(unit))
            {
                return this.JsonForbidden();
            }

            TestCaseTreeController caseTreeController = new(proj, u);
            // The same lazy enumerator as in the refresh endpoint, starting at the selected unit,
            // so nested visible units are included.
            IEnumerable<TestCase> testCases = EnumerateVisibleTestCases(unit, unitTreeController, caseTreeController);

            return Json(SynchronizeBugTrackerTestCases(proj, u, provider, testCases));
        });

        /// <summary>
        /// Synchronizes one visible test case when it contains a bug tracker link.
        /// </summary>
        /// <param name="testCaseId">The selected test case identifier.</param>
        /// <returns>A JSON result with counters and per-issue details.</returns>
        [HttpPost("case/{testCaseId:int}/bugtracker/test-cases/sync")]
        [Produces("application/json")]
        public IActionResult SyncCaseBugTrackerTestCase([FromRoute] int testCaseId) => DoCallExceptionWrapped(() =>
        {
            Project proj = this.GetCurrentProject();
            if (proj == null)
            {
                return this.ProjectNotFound();
            }

            User u = proj.UserManager.GetUserByID(this.GetCurrentUserId());
            if (u == null)
            {
                return this.UserNotFound();
            }

            // A missing test case is reported as a failed sync response, in the same shape as the
            // unit-scope not-found case.
            TestCase testCase = proj.TestCaseManager.GetTestCaseByID(testCaseId);
            if (testCase == null)
            {
                return Json(CreateBugTrackerSyncError(WebUiRes.UiTheTestCaseWasNotFound_003D5394));
            }

            TestCaseTreeController caseTreeController = new(proj, u);
            if (!caseTreeController.CanViewTestCase(testCase))
            {
                return this.JsonForbidden();
            }

            IActionResult earlyError = TryGetBugTrackerTestCaseSyncContext(
                proj,
                message => CreateBugTrackerSyncError(message),
                out ProjectPropertyGridProvider provider);
            if (earlyError != null)
            {
                return earlyError;
            }

            // Permission is checked against the single test case after the bug tracker
            // preconditions pass.
            TestCaseUserActionsController testCaseActionsController = new(proj, u);
            if (!testCaseActionsController.CanUpdateTestCasesFromBugTracker(testCase))
            {
                return this.JsonForbidden();
            }

            // The case is wrapped in a one-element array so the shared multi-case loop and its
            // unit recalculation handle it.
            return Json(SynchronizeBugTrackerTestCases(proj, u, provider, new[] { testCase }));
        });

        /// <summary>
        /// Validates common preconditions for bug tracker test case synchronization.
        /// </summary>
        /// <param name="project">The current project.</param>
        /// <param name="createError">Creates the scope-specific error response.</param>
        /// <param name="provider">Receives the loaded bug tracker settings provider.</param>
        /// <returns>An error result when the request must be rejected, otherwise null.</returns>
        private IActionResult TryGetBugTrackerTestCaseSyncContext(
            Project project,
            Func<string, object> createError,
            out ProjectPropertyGridProvider provider)
        {
            // The out parameter is set to null first so it is definitely assigned on every early
            // error return.
            provider = null;
            BugTrackerModuleBase bugTrackerModule = project.Context.Host.BugTrackerModule;
            // On top of the enabled check used by the status refresh, sync also requires test case
            // import from the bug tracker to be switched on.
            if (bugTrackerModule == null || !bugTrackerModule.IsEnabled || !bugTrackerModule.EnableTestCaseImportFromBugTracker)
            {
                return Json(createError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
            }

            // The provider is loaded before the usability checks; a null provider, an unusable
            // provider or a failing project check all produce the same "not fully configured"
            // message naming the project's providing context.
            ProjectPropertyGridProvider loadedProvider = CreateBugTrackerProjectProvider(project, bugTrackerModule);
            if (loadedProvider == null || !loadedProvider.IsUsable || !this.IsBugTrackerUsable(project, bugTrackerModule))
            {
                return Json(createError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
            }

            // The provider is handed out only after all checks pass, and the null return tells the
            // caller to continue.
            provider = loadedProvider;
            return null;
        }

        /// <summary>
        /// Creates a failed bug tracker synchronization response.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <returns>The failed response view model.</returns>
        private static TestLibraryBugTrackerSyncResponseViewModel CreateBugTrackerSyncError(string message)
        {
            // Only the failure flag and the message are set; the counters and the issue list keep
            // their defaults.
            return new TestLibraryBugTrackerSyncResponseViewModel
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// Synchronizes the supplied test cases by their persisted bug tracker links.
        /// </summary>
        /// <param name="project">The current project.</param>
        /// <param name="user">The current user.</param>
        /// <param name="provider">The bug tracker settings provider.</param>
        /// <param name="testCases">The test cases to synchronize.</param>
        /// <returns>An object serialized to the client.</returns>
        private static TestLibraryBugTrackerSyncResponseViewModel SynchronizeBugTrackerTestCases(
            Project project,
            User user,
            ProjectPropertyGridProvider provider,
            IEnumerable<TestCase> testCases)
        {
            int synchronizedTestCaseCount = 0;
            int importedAttachmentCount = 0;
            List<TestLibraryBugTrackerImportIssueResultViewModel> issueResults = new();
            // Keyed by unit ID so each owning unit is recalculated once, however many of its cases
            // were synchronized.
            Dictionary<int, TestUnit> affectedTestUnits = new();
            HashSet<int> synchronizedIds = new();

            foreach (TestCase testCase in testCases)
            {
                // HashSet.Add returns false for an ID already seen, so a case reached twice in the
                // input sequence is processed only once.
                if (!synchronizedIds.Add(testCase.ID))
                {
                    continue;
                }

                // A failure anywhere in one case becomes a failed entry labelled with the case
                // title, and the loop goes on with the next case.
                try
                {
                    // A false return means no target of the case was synchronized; any issue-level
                    // failure has already been recorded by the callee, so nothing is added here.
                    if (!SynchronizeBugTrackerTestCase(project, user, provider, testCase, issueResults, ref importedAttachmentCount))
                    {
                        continue;
                    }

                    synchronizedTestCaseCount++;
                    // Only cases with a non-empty owning unit are recorded for recalculation.
                    if (!DBObjectBase.IsNullOrEmpty(testCase.TestUnit))
                    {
                        affectedTestUnits.TryAdd(testCase.TestUnit.ID, testCase.TestUnit);
                    }
                }
                catch (Exception ex)
                {
                    issueResults.Add(new TestLibraryBugTrackerImportIssueResultViewModel
                    {
                        Key = testCase.Title,
                        Summary = testCase.Title,
                        IsSuccess = false,
                        Message = ex.Message
                    });
                }
            }

            // Recalculation runs once, after every case has been processed.
            RecalculateSynchronizedTestUnits(project, affectedTestUnits.Values);
            // This counts every failed entry, both the issue-level ones from the target sync and
            // the case-level ones from the catch above.
            int failedIssueCount = issueResults.Count(x => !x.IsSuccess);
            // The response fails only when there are failures and nothing was synchronized.
            // Example: 2 failures with 1 synchronized case gives success; 2 failures with 0
            // synchronized gives failure; 0 and 0 gives success with the nothing-to-synchronize
            // message.
            return new TestLibraryBugTrackerSyncResponseViewModel
            {
                IsSuccess = failedIssueCount <= 0 || synchronizedTestCaseCount > 0,
                Message = synchronizedTestCaseCount > 0
                    ? string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTheSelectedTestCasesWereSynchronized_2E30FA82, synchronizedTestCaseCount)
                    : WebUiRes.UiNoTestCasesToSynchronize_D68E9194,
                SynchronizedTestCaseCount = synchronizedTestCaseCount,
                ImportedAttachmentCount = importedAttachmentCount,
                FailedIssueCount = failedIssueCount,
                IssueResults = issueResults
            };
        }

        /// <summary>
        /// Synchronizes one test case and its child quick rows.
        /// </summary>
        /// <param name="project">The current project.</param>
        /// <param name="user">The current user.</param>
        /// <param name="provider">The bug tracker settings provider.</param>
        /// <param name="testCase">The owning test case.</param>
        /// <param name="issueResults">The shared item results.</param>
        /// <param name="importedAttachmentCount">The shared imported attachment counter.</param>
        /// <returns>True when at least one issue was synchronized; otherwise false.</returns>
        private static bool SynchronizeBugTrackerTestCase(
            Project project,
            User user,
            ProjectPropertyGridProvider provider,
            TestCase testCase,
            List<TestLibraryBugTrackerImportIssueResultViewModel> issueResults,
            ref int importedAttachmentCount)
        {
            // The case itself is tried first, then each quick row across all of its variants.
            bool synchronizedTestCase = SynchronizeBugTrackerTarget(project, user, provider, testCase, testCase, issueResults, ref importedAttachmentCount);
            foreach (TestCaseQuickRow quickRow in testCase.Variants.SelectMany(variant => variant.QuickRows))
            {
                // The non-short-circuit |= attempts every quick row even after an earlier success.
                // Example: the case has no link and one of two quick rows syncs, so the result is
                // true.
                synchronizedTestCase |= SynchronizeBugTrackerTarget(project, user, provider, testCase, quickRow, issueResults, ref importedAttachmentCount);
            }

            return synchronizedTestCase;
        }

        /// <summary>
        /// Synchronizes one target when it contains bug tracker sync information.
        /// </summary>
        /// <param name="project">The current project.</param>
        /// <param name="user">The current user.</param>
        /// <param name="provider">The bug tracker settings provider.</param>
        /// <param name="testCase">The owning test case.</param>
        /// <param name="target">The target object.</param>
        /// <param name="issueResults">The shared item results.</param>
        /// <param name="importedAttachmentCount">The shared imported attachment counter.</param>
        /// <returns>True when the target was synchronized; otherwise false.</returns>
        private static bool SynchronizeBugTrackerTarget(
            Project project,
            User user,
            ProjectPropertyGridProvider provider,
            TestCase testCase,
            IAttributeAware target,
            List<TestLibraryBugTrackerImportIssueResultViewModel> issueResults,
            ref int importedAttachmentCount)
        {
            // A target without readable sync information returns false without adding any result
            // entry, so unlinked cases produce no noise.
            if (!TryReadBugTrackerImportSyncInformation(project, target, out BugTrackerImportSyncInformation syncInformation))
            {
                return false;
            }

            // The issue key is preferred; a blank or whitespace key falls back to the issue ID,
            // which then labels the failure entries.
            string issueKeyOrId = string.IsNullOrWhiteSpace(syncInformation.Key) ? syncInformation.IssueId : syncInformation.Key;
            try
            {
                // A null issue is recorded as a failed entry with the no-entries-found message.
                DorbevanIssue issue = LoadBugTrackerSyncSourceIssue(provider, syncInformation);
                if (issue == null)
                {
                    issueResults.Add(new TestLibraryBugTrackerImportIssueResultViewModel
                    {
                        Key = issueKeyOrId,
                        Summary = issueKeyOrId,
                        IsSuccess = false,
                        Message = WebUiRes.UiBugTrackerNoEntriesFound_Manual
                    });
                    return false;
                }

                TestLibraryBugTrackerImportIssueViewModel viewModel = CreateBugTrackerImportIssueViewModel(issue);
                // Only the test case target contributes imported attachments to the shared
                // counter; quick rows are updated without counting attachments.
                if (target is TestCase)
                {
                    importedAttachmentCount += ApplyBugTrackerSyncToTestCase(project, user, testCase, viewModel, issue, syncInformation);
                }
                else if (target is TestCaseQuickRow quickRow)
                {
                    ApplyBugTrackerSyncToQuickRow(project, testCase, quickRow, viewModel, issue, syncInformation);
                }

                // Success entries are built from the issue view model with an empty message.
                issueResults.Add(CreateBugTrackerImportIssueResult(viewModel, true, string.Empty));
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions raised while loading or applying the issue are recorded under the
                // issue label and return false, so the caller's catch only sees failures from
                // outside this try block.
                issueResults.Add(new TestLibraryBugTrackerImportIssueResultViewModel
                {
                    Key = issueKeyOrId,
                    Summary = issueKeyOrId,
                    IsSuccess = false,
                    Message = ex.Message
                });
                return false;
            }
        }
    }
}
