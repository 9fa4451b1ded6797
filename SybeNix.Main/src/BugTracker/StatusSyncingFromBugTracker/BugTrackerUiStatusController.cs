/*
 * Syncs bug tracker statuses for the current project on a background worker with a cancelable
 * progress dialog, then shows the outcome. Both methods build the same worker parameters. The
 * worker creates a BugTrackerStatusController for the current project and passes it the host's bug
 * tracker module and a factory for the web service proxy. It also passes a wrapper that runs each
 * network action under ProxyProtect, a Cancelable tied to the worker's cancellation flag, and a
 * callback that forwards progress text. The worker writes the result and a cancelled flag into
 * captured locals, which each method reads right after the progress GUI's empty using block.
 */
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.Main.BugTracker.StatusSyncingFromBugTracker;

/// <summary>
/// Holds no state; each call keeps its result and cancel flag in its own locals, captured by the
/// worker lambda.
/// </summary>
public static class BugTrackerUIStatusController
{
    /// <summary>
    /// Refreshes statuses across the current project and shows BugTrackerSyncResultForm modally
    /// over window unless the run was cancelled. It returns nothing, so a caller cannot tell a
    /// cancelled run from a finished one.
    /// </summary>
    public static void RefreshAllStatusFromBugTracker(IWin32Window window)
    {
        // Assigned inside the worker lambda through the closure; it stays null if the controller
        // call throws before returning.
        BugTrackerRefreshAllResult? result = null;
        // Set only in the OperationCanceledException handler; it decides whether the result form
        // is shown.
        bool cancelled = false;

        using (
            var worker = new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
                                                             {
                                                                 Worker = (_, e) =>
                                                                          {
                                                                              // The sender is cast to the progress worker so the
                                                                              // callbacks can poll CancellationPending and push
                                                                              // progress text. Through the null-conditional
                                                                              // accesses below, a null sender means the run is
                                                                              // never seen as cancelled and progress text is
                                                                              // dropped.
                                                                              var bwrx =
                                                                                  (BackgroundWorkerLongProgress?)_;

                                                                              try
                                                                              {
                                                                                  // Arguments in order: module, proxy factory (read on
                                                                                  // each call, so the current WebServiceManager proxy
                                                                                  // is used), action wrapper, Cancelable, progress
                                                                                  // callback. The Cancelable returns UserAborts while
                                                                                  // CancellationPending is true and None otherwise.
                                                                                  // For example, after the user presses cancel the
                                                                                  // next check yields UserAborts, and the controller
                                                                                  // is expected to end with
                                                                                  // OperationCanceledException.
                                                                                  result =
                                                                                      new BugTrackerStatusController(MainHost
                                                                                         .Current.CurrentProject).RefreshAllStatusFromBugTracker(MainHost
                                                                                         .Current.BugTrackerModule,
                                                                                          () =>
                                                                                              WebServiceManager
                                                                                                 .Current.WebProxy,
                                                                                          a =>
                                                                                          {
                                                                                              // Each network step the controller hands over runs
                                                                                              // inside ProxyProtect, with the WinForms Control
                                                                                              // found from the window's handle as the owner
                                                                                              // argument. Control.FromHandle returns null when the
                                                                                              // handle does not belong to a WinForms control.
                                                                                              ProxyProtect
                                                                                                 .DoProxyProtect(
                                                                                                      null,
                                                                                                      Control
                                                                                                         .FromHandle(window.Handle),
                                                                                                      () =>
                                                                                                      {
                                                                                                          // a is the controller's own step; the extra lambda
                                                                                                          // only adapts it to DoProxyProtect's callback
                                                                                                          // parameter.
                                                                                                          a();
                                                                                                      });
                                                                                          },
                                                                                          new Cancelable(_ =>
                                                                                                             bwrx
                                                                                                                ?.CancellationPending ?? false
                                                                                                      ? CancelMode
                                                                                                         .UserAborts
                                                                                                      : CancelMode
                                                                                                         .None),
                                                                                          message => bwrx
                                                                                               ?.SetProgressText(message));
                                                                              }
                                                                              catch (OperationCanceledException)
                                                                              {
                                                                                  // The flag is recorded before rethrowing, so the
                                                                                  // code after the using block skips the result form
                                                                                  // even though result was never assigned.
                                                                                  cancelled = true;
                                                                                  // Rethrowing lets the exception still leave the
                                                                                  // worker delegate; only the flag carries the cancel
                                                                                  // to the code after the block.
                                                                                  throw;
                                                                              }
                                                                          },
                                                                 Text =
                                                                     Resources
                                                                        .SyncStatusFromBugTracker,
                                                                 CancellationMode =
                                                                     ProgressCancellationMode
                                                                        .Cancelable,
                                                                 OwnerForm = window
                                                             }))
        {
        }

        // Reached after the progress GUI is disposed; a cancelled run shows nothing.
        if (!cancelled)
        {
            using (var abtsrf = new BugTrackerSyncResultForm())
            {
                // The null-forgiving operator asserts that the worker assigned result whenever no
                // cancel was recorded.
                abtsrf.Initialize(result!);
                abtsrf.ShowDialog(window);
            }
        }
    }

    /// <summary>
    /// Refreshes a single item's status with the same worker setup. It returns false when the user
    /// cancelled and true otherwise.
    /// </summary>
    public static bool RefreshStatusFromBugTracker(IWin32Window window,
                                                   IBugTrackerAware bugTrackerAware)
    {
        // Assigned by the worker lambda; it is read after the using block.
        BugTrackerRefreshOneResult? result = null;
        // Set only when OperationCanceledException passes through the worker.
        bool cancelled = false;

        using (
            var worker = new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
                                                             {
                                                                 Worker = (_, e) =>
                                                                          {
                                                                              var bwrx =
                                                                                  (BackgroundWorkerLongProgress?)_;

                                                                              try
                                                                              {
                                                                                  // Differs from the all-items call only by passing
                                                                                  // bugTrackerAware first and by returning a
                                                                                  // BugTrackerRefreshOneResult.
                                                                                  result =
                                                                                      new BugTrackerStatusController(MainHost
                                                                                         .Current.CurrentProject).RefreshStatusFromBugTracker(bugTrackerAware, MainHost
                                                                                         .Current.BugTrackerModule,
                                                                                          () =>
                                                                                              WebServiceManager
                                                                                                 .Current.WebProxy,
                                                                                          a =>
                                                                                          {
                                                                                              // Same proxy wrapping as the all-items method: each
                                                                                              // controller step runs under ProxyProtect with the
                                                                                              // window's Control as owner.
                                                                                              ProxyProtect
                                                                                                 .DoProxyProtect(
                                                                                                      null,
                                                                                                      Control
                                                                                                         .FromHandle(window.Handle),
                                                                                                      () =>
                                                                                                      {
                                                                                                          a();
                                                                                                      });
                                                                                          },
                                                                                          new Cancelable(_ =>
                                                                                                             bwrx
                                                                                                                ?.CancellationPending ?? false
                                                                                                      ? CancelMode
                                                                                                         .UserAborts
                                                                                                      : CancelMode
                                                                                                         .None),
                                                                                          message => bwrx
                                                                                               ?.SetProgressText(message));
                                                                              }
                                                                              catch (OperationCanceledException)
                                                                              {
                                                                                  // Recorded before rethrowing so the return value and
                                                                                  // the form check below both see the cancel.
                                                                                  cancelled = true;
                                                                                  throw;
                                                                              }
                                                                          },
                                                                 Text =
                                                                     Resources
                                                                        .SyncStatusFromBugTracker,
                                                                 CancellationMode =
                                                                     ProgressCancellationMode
                                                                        .Cancelable,
                                                                 OwnerForm = window
                                                             }))
        {
        }

        // A finished run shows the form only when errors were counted. For example, ErrorCount 0
        // shows nothing and ErrorCount 2 opens the form. A null result makes result?.ErrorCount
        // null, and a lifted comparison with null is false, so no form appears.
        if (!cancelled)
            if (result?.ErrorCount > 0)
            {
                using (var abtsrf = new BugTrackerSyncResultForm())
                {
                    // Flow analysis knows result is not null here because the lifted comparison
                    // above was true.
                    abtsrf.Initialize(result);
                    abtsrf.ShowDialog(window);
                }
            }

        // True covers runs that finished with errors as well as clean ones, so callers only learn
        // whether the user cancelled.
        return !cancelled;
    }
}
