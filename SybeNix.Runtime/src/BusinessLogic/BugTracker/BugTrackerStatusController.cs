using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker;

/// <summary>
/// Provides a controller class for updating issue statuses obtained from the bug tracker.
/// </summary>
public class BugTrackerStatusController
{
    private Project _project;

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="project">The project (underlying all bug tracker artifacts we shall update bug tracker statuses for).</param>
    public BugTrackerStatusController(Project project)
    {
        this._project = project;
    }

    /// <summary>
    /// Refreshed all status information obtained from the bug tracker system for this project, test plans and test runs.
    /// </summary>
    /// <param name="bugTrackerModule">The actual bug tracker module.</param>
    /// <param name="proxy">The account of the web proxy to use.</param>
    /// <param name="doProxyProtect">Action to invoke with any action which needs bug tracker access (can be null).</param>
    /// <param name="cancelable">Callback interface for supporting cancellation.</param>
    /// <param name="progressNotifyAction">Progress callback to use.</param>
    public BugTrackerRefreshAllResult RefreshAllStatusFromBugTracker(BugTrackerModuleBase bugTrackerModule,
        Func<System.Net.IWebProxy> proxy, Action<Action> doProxyProtect, Cancelable cancelable, Action<string> progressNotifyAction)
    {
        // Counters start at zero and Errors is never null here, unlike a single-item result, so
        // callers can read it without a null check.
        BugTrackerRefreshAllResult batchResult = new BugTrackerRefreshAllResult();
        batchResult.Errors = new List<BugTrackerOneSyncError>();

        // A disabled or missing module (hosts without one) yields an empty result with all counts
        // zero, not an error.
        if (bugTrackerModule?.IsEnabled == true)
        {
            // Every callback returns CancelMode.None, so the whole iteration stops only through
            // the cancelable, not through a callback's return value.
            BugTrackerAwareHelper.IterateAllBugTrackerAwares(_project, cancelable, (bugTrackerAware, c) =>
            {
                // Skip artifacts from a vendor import.
                TestPlansAndRuns.PlannedTestCases.PlannedTestCase testCase = bugTrackerAware as TestPlansAndRuns.PlannedTestCases.PlannedTestCase;
                // Both the planned test case and its result items are checked, since either kind
                // can belong to a vendor-imported test run; such items are left out of every
                // counter.
                if (testCase?.TestRun?.VendorImportSource != null)
                {
                    // do not merge or refresh status for artifacts coming from a vendor import
                    return Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.None;
                }

                TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem testCaseResultItem = bugTrackerAware as TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem;
                if (testCaseResultItem?.PlannedTestCase?.TestRun?.VendorImportSource != null)
                {
                    // do not merge or refresh status for artifacts coming from a vendor import
                    return Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.None;
                }

                // A failing issue lookup does not abort the batch: it is counted and collected
                // inside the per-item refresh, and only cancellation propagates.
                BugTrackerRefreshOneResult result = this.RefreshStatusFromBugTracker(bugTrackerAware, bugTrackerModule, proxy, doProxyProtect, c, progressNotifyAction);

                // update changed/unchanged counters
                batchResult.Count += result.Count;
                batchResult.UnchangedCount += result.UnchangedCount;
                batchResult.ChangedCount += result.ChangedCount;
                batchResult.ErrorCount += result.ErrorCount;
                // A single-item result creates its Errors list only on the first error, so it may
                // be null.
                if (result.Errors != null)
                {
                    batchResult.Errors.AddRange(result.Errors);
                }

                return Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.None;
            });
        }

        return batchResult;
    }

    /// <summary>
    /// Refreshes the issue state of every bug tracker item linked to one artifact. Count always
    /// equals Unchanged + Changed + Error, e.g. 5 items with 3 unchanged, 1 changed and 1 failing
    /// give Count 5.
    /// </summary>
    public BugTrackerRefreshOneResult
        RefreshStatusFromBugTracker(IBugTrackerAware bugTrackerAware, BugTrackerModuleBase bugTrackerModule,
            Func<System.Net.IWebProxy> proxy, Action<Action> doProxyProtect,
            Cancelable cancelable, Action<string> progressNotifyAction)
    {
        BugTrackerItemCollection tcbti = new BugTrackerItemManager(this._project).GetBugTrackerItemsForObject(bugTrackerAware);
        BugTrackerRefreshOneResult result = new BugTrackerRefreshOneResult();

        // With no linked items, the bug tracker API instance is never created, so artifacts
        // without issues cost no connection.
        if (tcbti.Count == 0)
        {
            return result;
        }

        BugTrackerApi.Common.BugTrackerApi bti;
        Settings.PropertyGridProvider.BugTrackerPropertyGridProviderBase bugTrackerBase;
        Dictionary<string, string> dict;
        // One API instance is resolved per artifact and shared by all of that artifact's items.
        BugTrackerModuleBase.GetBugTrackerApiInstance(bugTrackerModule, bugTrackerAware, null, proxy, doProxyProtect, out bti, out bugTrackerBase, out dict);

        foreach (BugTrackerItem tcbt in tcbti)
        {
            // Cancellation is checked before each item and is thrown past the catch below only
            // because it happens outside the try.
            cancelable.CheckThrowCancel();
            progressNotifyAction?.Invoke(string.Format(Resources.ProcessingTypeElement, tcbt.UserReadableObjectType, tcbt.Title));

            try
            {
                var ii = bti.GetIssue(new BugTrackerApi.Common.Params.IssueInformation()
                {
                    AdvancedSettings = bugTrackerBase.LookupBugTrackerAdvancedSettings(),
                    IssueID = tcbt.AlternativeIssueIDIntelligent,
                    ProjectID = bugTrackerBase.LookupBugTrackerProjectID().ToString(System.Globalization.CultureInfo.InvariantCulture),
                    IncludeAttachments = false,
                });
                string oldtcbtStatus = tcbt.State;
                // The new state is written to the in-memory item before the comparison; Store
                // persists it only when it differs, so unchanged items cause no write.
                tcbt.State = ii.Issue.State;
                if (oldtcbtStatus == tcbt.State)
                {
                    ++result.UnchangedCount;
                }
                else
                {
                    // store status information update!
                    tcbt.Store();
                    ++result.ChangedCount;
                }
            }
            catch (Exception xx)
            {
                // Any exception, including one from Store, turns only this item into an error and
                // the loop continues with the next item.
                LogCentral.Current.Warn(xx, $"Ignoring error during processing of {tcbt.UserReadableObjectType} item '{tcbt.Title}' (ID {tcbt.ID}, issue ID {tcbt.IssueID}.");
                ++result.ErrorCount;
                result.Errors ??= new List<BugTrackerOneSyncError>();
                result.Errors.Add(new BugTrackerOneSyncError { ErrorSummary = xx.GetMessageIntelligent(),
                    ElementInfo = string.Format(Resources.OneBugTrackerItemSyncError, tcbt.UserReadableObjectType, tcbt.Title, tcbt.ID, tcbt.IssueID), });
            }

            // Count: anyway increase all artifacts
            ++result.Count;
        }

        return result;
    }
}
