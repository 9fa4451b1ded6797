/*
 * Runs a bug tracker check for one item on a background worker behind a cancellable progress
 * window, then reports the outcome to the user. SyncCommentsFromBugTracker hands over to
 * ShowLastCommentSyncResultFromBugTracker when notes were imported. That method reloads the stored
 * last check result rather than using the in-memory one. The result form can then steer the main
 * tree to an object the user picked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns
{
    static class BugTrackerEditHelper
    {
        public static void SyncCommentsFromBugTracker(IWin32Window owner, DBObjectBase item)
        {
            // Both locals are captured by the worker delegate and read only after the progress
            // window has been disposed.
            BugTrackerModificationResult result = null;
            bool cancelled = false;
            BackgroundWorkerLongProgressGuiParameters workerPars = new BackgroundWorkerLongProgressGuiParameters();
            workerPars.Worker =
                delegate(object s1, DoWorkEventArgs a)
                {
                    try
                    {
                        // The proxy is supplied lazily, each bug tracker action runs inside
                        // ProxyProtect tied to the owner's control, and cancellation is polled
                        // from the worker's CancellationPending flag.
                        result =
                            new BugTrackerImportIntoPlannedTestCasesController(MainHost.Current.CurrentProject).
                                CheckForModifiedBugTrackerIssues(item, MainHost.Current.BugTrackerModule,
                                                                                                   ()=>WebServiceManager.Current.WebProxy,
                                                                                                   action =>ProxyProtect.DoProxyProtect(null, Control.FromHandle(owner.Handle), () => action.Invoke()),
                                                                                                   new AsynchronousCancelWrapper(()=>
                                                                                              ((BackgroundWorkerLongProgress)s1).CancellationPending));
                    }
                    catch (System.OperationCanceledException)
                    {
                        // The flag tells the code after the progress window to skip all reporting.
                        // The rethrow still lets the worker infrastructure see the cancellation.
                        cancelled = true;
                        throw;
                    }
                };
            workerPars.Text = Resources.SyncCommentsFromBugTrackerToTestRun;
            workerPars.CancellationMode = ProgressCancellationMode.Cancelable;
            workerPars.OwnerForm = owner;
            // The body is empty because constructing the GUI object is what runs the worker. The
            // code reads result immediately after disposal, so it depends on the constructor not
            // returning until the worker has finished.
            using (new BackgroundWorkerLongProgressGui(workerPars))
            {
            }
            if (!cancelled)
            {
                // With 3 imported notes this opens the last-result form. With 0 it shows the count
                // message instead.
                if (result.ImportedNoteCount > 0)
                {
                    ShowLastCommentSyncResultFromBugTracker(owner, item);
                }
                else
                {
                    // This branch is reached only when the count is not positive, so the message
                    // normally shows 0.
                    ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(
                        new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
                        {
                            Owner = owner,
                            Text = String.Format(Resources.MainForm_syncFromBugTracker_ItemClick__0__new_items_were_imported_from_the_bug_tracker_, result.ImportedNoteCount),
                            Caption = AppVersion.AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.OK,
                            Icon = MessageBoxIcon.Information
                        });
                }
            }
        }

        /// <summary>
        /// Can be called on its own or after a sync. It reads whatever check result the controller
        /// has stored for the item.
        /// </summary>
        public static void ShowLastCommentSyncResultFromBugTracker(IWin32Window owner, DBObjectBase item)
        {
            var bugTrackerController =
                new BugTrackerImportIntoPlannedTestCasesController(
                    MainHost.Current.CurrentProject);
            // Null means no check has been stored for this item, and the user is told so instead
            // of seeing the form.
            BugTrackerModificationResult lastCheckResult = bugTrackerController.GetLastCheckResult(item);
            if (lastCheckResult == null)
            {
                ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(
                    new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
                    {
                        Owner = owner,
                        Text = Resources.MainForm_openLastBugTrackerSyncResultButton_ItemClick_No_last_sync_result_is_present_,
                        Caption = AppVersion.AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Information
                    });
            }
            else
            {
                using (LastBugTrackerSyncResultForm lastSyncForm = new LastBugTrackerSyncResultForm())
                {
                    lastSyncForm.Initialize(lastCheckResult);
                    // Navigation happens only if the dialog was confirmed with OK and the form set
                    // a target object.
                    if (lastSyncForm.ShowDialog(owner) == DialogResult.OK &&
                        lastSyncForm.ObjectToGoTo != null)
                    {
                        MainHost.Current.MainForm.MainTree.TreeView.SelectOneObjectIntelligent(lastSyncForm.ObjectToGoTo, null);
                    }
                }
            }
        }
    }
}
