/*
 * Runs the main form's project lifecycle: opening a project from the select dialog, the "Standard"
 * folder, a given path, or at startup from the command line, the last folder or the first valid
 * folder, and closing it again. Every load goes through the private LoadProject, which first
 * closes any loaded project. The persisted "LastProjectFolderPath" value is shared by loading,
 * closing and startup. Handlers on the current project's CheckOpen, Loaded, Closing and Closed
 * events do the UI and server work, and they are reattached after each close because closeProject
 * recreates the project. OneIgnoreBackup is set by the upgrade path and is used up by the next
 * project_Loaded through handleNeedBackup.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Skinning.CustomSplitContainer;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.Main.App;
using SybeNix.Main.AppHost;
using SybeNix.Main.AppHost.Kestrel;
using SybeNix.Main.Backup;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Logging;
using SybeNix.Main.Main.LeftTree;
using SybeNix.Main.Main.Ribbons;
using SybeNix.Main.Main.RightArea.Main;
using SybeNix.Main.Main.Startup;
using SybeNix.Main.Project;
using SybeNix.Main.ServerBackend;
using SybeNix.Main.Tools;
using SybeNix.Main.Tools.Splash;
using SybeNix.Main.Updating;
using SybeNix.Main.Updating.Program;
using SybeNix.Main.UserManagement;
using SybeNix.Main.UriSchemeHandling;
using SybeNix.Main.WebAccess.BackendContracts;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Client;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Project;
using SybeNix.RuntimeFrontend.BackendCommunication;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Main.Licensing;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.App;
using SybeNix.DynamicScripting.Code.Core;
using VelbeLio;

namespace SybeNix.Main.Main
{
    public partial class MainForm : RibbonFormBase, IUICommandRoutingTarget
    {
        /// <summary>
        /// Asks the user to confirm only when the converter reports that the database needs an
        /// upgrade. On No it throws SilentException, so the caller's flow is aborted rather than
        /// continuing with an unconverted project. If no upgrade is needed, it does nothing.
        /// </summary>
        private void checkUpgradeAllProjects(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, bool force = false)
        {
            using (new WaitCursor(this))
            {
                using (ProjectUpgradeConverter c = new ProjectUpgradeConverter(project, MainHost.Current.BugTrackerModule, force))
                {
                    if (c.NeedUpgradeDatabase)
                    {
                        DialogResult dr = MyMessageBox.Show(new MyMessageBoxInformation()
                        {
                            Owner = this,
                            Text = SybeNix.Main.Properties.Resources.SR_MainForm_checkUpgradeAllProjects_DoYouWantToContinue,
                            Caption = project.ProjectName,
                            Buttons = MessageBoxButtons.YesNo,
                            Icon = MessageBoxIcon.Question,
                            DefaultButton = MessageBoxDefaultButton.Button2
                        }.SetButtonText(DialogResult.Yes, SybeNix.Main.Properties.Resources.SR_Convert).SetButtonText(DialogResult.No, SybeNix.Main.Properties.Resources.SR_Cancel));
                        // Any answer other than Yes, including closing the box, leads to the
                        // SilentException branch.
                        if (dr == DialogResult.Yes)
                        {
                            //show a wait dialog and run it clean
                            using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters()
                            {
                                Worker = (s, e) => c.UpgradeDatabaseAndMigratePasswords(),
                                Text = SybeNix.Main.Properties.Resources.SR_MainForm_CheckUpgradeAllProjects_UpgradingDatabaseThisMightTakeSeveralMinutes,
                                CancellationMode = ProgressCancellationMode.NotCancelable
                            })) { }
                            // Set before CompleteConfirmedProjectUpgrade so that the backup check
                            // that follows skips exactly one time; handleNeedBackup resets the
                            // flag afterwards.
                            OneIgnoreBackup = true;//oh by the way, none needed
                            CompleteConfirmedProjectUpgrade(project);
                        }
                        else throw new SilentException();
                    }
                }
            }
        }

        /// <summary>
        /// _closeRequestCount counts close attempts. From the second attempt on, the exit is marked
        /// as forced and the application is closed by force at the end, even if the user did not
        /// cancel waiting.
        /// </summary>
        private void mainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _closeRequestCount++;
            if (_closeRequestCount > 1)
            {
                MainHost.Current.ForcedApplicationExit = true;
            }
            // Notify server that this client is shutting down.
            ServerBackendCallerUiHelper.CallServerBackendService<ClientExitedInfoModel, ClientExitedResultModel>(
                new ServerBackendCallerUiJsonInformation<ClientExitedInfoModel, ClientExitedResultModel>
                {
                    CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
                    MethodName = "ClientExited",
                    InputModel = new ClientExitedInfoModel()
                });
            WMQuit = true;
            SplashScreenController.HideSplashScreen();
            FreewareExitForm.CheckShow();
            // Passes false for clearLastProjectFolderPath, so the last folder survives for the
            // next start, and true for canCancel. The result says whether the user cancelled
            // waiting for background work, and in that case the application is closed by force.
            bool cancelAll = closeProject(new AsynchronousCancelTimeOutWrapper(AsynchronousCancelTimeOutWrapper.Short), false, true, true);
            SaveState(mainFormSplitContainer);
            WinFormsPersistanceHelper.SaveState(this);
            PersistanceHelper.Storage.Flush();
            // The preview file name includes this window's handle, so each main form deletes only
            // its own temp file.
            MainHost.Current.DeleteTemplateTempFile($"preview-{Handle.ToInt64()}.html");
            if (cancelAll || _closeRequestCount > 1)
                MainHost.Current.CloseApplicationForced();
        }

        /// <summary>
        /// Used as a WelcomeForm callback. It returns true only when the "Standard" folder under
        /// the projects folder is a valid project and LoadProject was called. Otherwise it shows an
        /// error owned by the caller's window.
        /// </summary>
        private bool highLevelLoadStandardProject(IWin32Window owner)
        {
            DirectoryInfo standardPath = MainHost.Current.ProjectsFolder.CombineDirectory("Standard");
            if (new ProjectHelper().IsValidFolderPath(standardPath))
            {
                LoadProject(new ZspFileOrDirectoryInfo(standardPath));
                return true;
            }
            else
            {
                MyMessageBox.Show(new MyMessageBoxInformation()
                {
                    Owner = owner,
                    Caption = AppVersionInfo.AppName,
                    Text = SybeNix.Main.Properties.Resources.SR_StandardProjectNotFound,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Error
                });
                return false;
            }
        }

        /// <summary>
        /// The dialog starts at the last opened folder, or at the projects folder when nothing is
        /// stored. It returns false when the user does not press OK.
        /// </summary>
        private bool highLevelLoadProject(IWin32Window owner)
        {
            string tempPath = PersistanceHelper.RestoreValue("LastProjectFolderPath", MainHost.Current.ProjectsFolder.FullName) as string;
            SelectProjectHelper selectProjectHelper = new SelectProjectHelper((Form)owner, tempPath);
            if (selectProjectHelper.ShowDialog() == DialogResult.OK)
            {
                LoadProject(new ZspFileOrDirectoryInfo(selectProjectHelper.FolderPath));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips the backup check once when OneIgnoreBackup is set, for example right after a
        /// database upgrade. The flag is cleared in both cases, so only one load is affected.
        /// </summary>
        private void handleNeedBackup()
        {
            if (!OneIgnoreBackup)
            {
                HighLevelBackupController bc = new HighLevelBackupController(MainHost.Current, this);
                bc.CheckCreateBackup();
            }
            OneIgnoreBackup = false;
        }

        private void openProjectToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            highLevelLoadProject(this);
        }
        /// <summary>
        /// MakeLoadableFolderPath turns the file-or-folder input into the directory that is
        /// actually loaded. This overload always adds the project to the MRU list.
        /// </summary>
        public void LoadProject(ZspFileOrDirectoryInfo fileOrFolderPath, bool closeOpenForms = true)
        {
            //correct path
            var dir = ProjectHelper.MakeLoadableFolderPath(fileOrFolderPath);
            LoadProject(dir, true, closeOpenForms);
        }
        /// <summary>
        /// Delegates with closeOpenForms true, so every other window is closed before loading.
        /// </summary>
        public void LoadProject(ZspFileOrDirectoryInfo fileOrFolderPath)
        {
            LoadProject(fileOrFolderPath, true);
        }

        /// <summary>
        /// Closes a loaded project before loading the new one. On any exception the stored last
        /// folder is cleared, so the next start with OpenLastProject does not try a broken path
        /// again, and the exception is rethrown. The finally block refreshes command state and tree
        /// selection on success and on failure alike.
        /// </summary>
        private void LoadProject(DirectoryInfo path, bool addToMru, bool closeOpenForms = true)
        {
            using (new WaitCursor(this))
                try
                {
                    if (MainHost.Current.CurrentProject.IsLoaded)
                        CloseProjectIntelligent(new AsynchronousCancelTimeOutWrapper(AsynchronousCancelTimeOutWrapper.Normal), closeOpenForms);

                    // The configuration file name is adjusted before Load reads the folder.
                    new ProjectHelper().AdjustConfigurationFileName(path);
                    MainHost.Current.CurrentProject.Load(path);
                    ribbon.ApplicationDocumentCaption = path.Name;


                    // The navigation history belongs to the previous project, so it is cleared
                    // before the tree is refilled.
                    MainTree.TreeView.ClearNavigationList();
                    MainTree.InitiallyFillLists();
                    updateFilterLabel();

                    // Chooses one of four label states: logging and profiling, logging only,
                    // profiling only, or neither, which hides the label.
                    if (LogFileManager.IsLoggingActivated && LogFileManager.IsProfilingActivated)
                    {
                        warningStaticLabel.Caption = SybeNix.Main.Properties.Resources.LoggingAndProfilingActive;
                        warningStaticLabel.Visibility = BarItemVisibility.Always;
                    }
                    else if (LogFileManager.IsLoggingActivated)
                    {
                        warningStaticLabel.Caption = SybeNix.Main.Properties.Resources.LoggingActive;
                        warningStaticLabel.Visibility = BarItemVisibility.Always;
                    }
                    else if (LogFileManager.IsProfilingActivated)
                    {
                        warningStaticLabel.Caption = SybeNix.Main.Properties.Resources.ProfilingActive;
                        warningStaticLabel.Visibility = BarItemVisibility.Always;
                    }
                    else
                    {
                        warningStaticLabel.Caption = string.Empty;
                        warningStaticLabel.Visibility = BarItemVisibility.Never;
                    }

                    // Only reached after a successful Load, so only loadable folders are
                    // remembered.
                    PersistanceHelper.SaveValue("LastProjectFolderPath", path.FullName);
                    if (addToMru)
                        _mruMenu.AddFile(new ZspFileOrDirectoryInfo(path.FullName, ZspFileOrDirectoryInfo.PreferedType.Directory));

                    UpdateReviewButton();
                }
                catch (Exception)
                {
                    PersistanceHelper.SaveValue("LastProjectFolderPath", null);
                    throw;
                }
                finally
                {
                    UICommandRoutingEngine.Current.NotifyStateDirty();
                    MainTree.NotifySelectionChanged();
                }
        }

        /// <summary>
        /// From another thread the call is sent to the UI thread. The re-entry there omits
        /// blockUntilCloseExecuted, which matters only off the UI thread. On the UI thread the
        /// close uses the defaults: last folder cleared, not cancellable.
        /// </summary>
        public void CloseProjectIntelligent(IAsynchronousCancel cancel, bool closeOpenForms = true, bool blockUntilCloseExecuted = true)
        {
            // From another thread the close runs on the UI thread; the caller waits for it only
            // when blockUntilCloseExecuted is set.
            if (InvokeRequired)
            {
                Action close = () => CloseProjectIntelligent(cancel, closeOpenForms);
                if (blockUntilCloseExecuted) Invoke(close); else BeginInvoke(close);
                return;
            }
            closeProject(cancel, closeOpenForms);
            // Pumps pending messages so that closed forms and cleared controls are processed
            // before the caller continues, for example before LoadProject loads the next project.
            Application.DoEvents();
        }

        public void CloseProjectIntelligent()
        {
            CloseProjectIntelligent(new AsynchronousCancelTimeOutWrapper(AsynchronousCancelTimeOutWrapper.Normal));
        }

        /// <summary>
        /// Closes the current project.
        /// </summary>
        private void closeProject(IAsynchronousCancel cancel, bool closeOpenForms = true)
        {
            // The convenience form: it clears the stored last folder and offers no cancel button.
            closeProject(cancel, true, false, closeOpenForms);
        }

        /// <summary>
        /// Returns true when the user cancelled waiting for the project to close. The UI teardown
        /// after the wait runs in every case, and IsClosingProject is true while this method runs.
        /// </summary>
        private bool closeProject(IAsynchronousCancel cancel, bool clearLastProjectFolderPath, bool canCancel, bool closeOpenForms = true)
        {
            IsClosingProject = true;
            //close all open windows
            if (closeOpenForms)
            {
                // ToArray takes a snapshot first, because closing a form removes it from
                // Application.OpenForms, and changing a collection while enumerating it throws.
                foreach (Form frm in Application.OpenForms.Cast<Form>().ToArray().Where(frm => frm != this))
                {
                    frm.Close();
                }
            }
            if (clearLastProjectFolderPath)
                PersistanceHelper.SaveValue("LastProjectFolderPath", null);
            if (MainHost.Current.CurrentProject.IsLoaded)
                removeTreeFilter(false, false);

            // A progress window appears only when more than 20 work items are queued and a project
            // is loaded. For example, with 21 items the close runs in the worker behind the
            // dialog, while with 20 it runs directly on this thread.
            var count = ThreadPoolManager.Instance.QueuedWorkItemSize;
            var cancelled = new SyncBoolean(false);
            if ((count > 20) && (MainHost.Current.CurrentProject.IsLoaded))
            {
                // only show when something to wait for
                ManualResetEvent finished = new ManualResetEvent(false);

                BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters()
                {
                    Worker =
                        delegate
                        {
                            // The Close result is stored as the cancelled flag, and finished is
                            // signalled when the worker ends. The cancel handler returns that same
                            // event.
                            bool b = cancel != null ? MainHost.Current.CurrentProject.Close(cancel, true) : false;
                            cancelled.SetValue(b);
                            finished.Set();
                        },
                    CancelButtonClicked = delegate
                    {
                        // The cancel button marks the wait as cancelled and forwards cancellation
                        // to the supplied IAsynchronousCancel.
                        cancelled.SetValue(true);
                        cancel.Cancel();
                        return finished;
                    },
                    Text = SybeNix.Main.Properties.Resources.SR_MainForm_closeProject_PleaseWaitWhileClosingProject
                };
                // Only callers passing canCancel true, such as form closing, get a cancel button.
                parameters.CancellationMode = canCancel ? ProgressCancellationMode.Cancelable : ProgressCancellationMode.NotCancelable;
                parameters.OwnerForm = this;

                using (new BackgroundWorkerLongProgressGui(parameters))
                {
                }
            }
            else if (MainHost.Current.CurrentProject.IsLoaded)
            {
                // In the direct path Close's result is ignored, so cancelled stays false.
                MainHost.Current.CurrentProject.Close(cancel, true);
            }
            if (cancelled.GetValue())
                LogCentral.Current.LogInfo("User has canceled waiting for project to be closed.");
            // This teardown runs whether or not the close finished or was cancelled.
            MainTree.Clear();
            clearFilterDropDownMenu();
            clearRightArea();
            ribbon.ApplicationDocumentCaption = string.Empty;

            UICommandRoutingEngine.Current.NotifyStateDirty();
            UpdateUI();
            // connectProjectEvents then attaches the handlers to whatever CurrentProject is after
            // RecreateProject. Because it removes them first, no handler is ever added twice.
            MainHost.Current.RecreateProject();
            GCHelper.FullCollect(true);
            connectProjectEvents();
            IsClosingProject = false;
            return cancelled.GetValue();
        }

        public bool IsClosingProject { get; private set; }

        private void clearRightArea()
        {
            mainAreaControl.Clear();
        }

        /// <summary>
        /// Startup order: the thread pool, IPC and a start notice to the server come first. Then
        /// project events are connected, a project is loaded if possible, background housekeeping
        /// is queued, and finally the update, trial and license checks run.
        /// </summary>
        private void mainForm_Shown(object sender, EventArgs e)
        {
            ThreadPoolManager.Instance.Start();
            MainHost.Current.StartIpcCommunicationController();
            KestrelProcessController.CheckKillPreviousInstancesAsync();
            new FirstStartPerformer().Perform(MainHost.Current, false);
            // Notify server that this client has started.
            ServerBackendCallerUiHelper.CallServerBackendService<ClientStartedInfoModel, ClientStartedResultModel>(
                new ServerBackendCallerUiJsonInformation<ClientStartedInfoModel, ClientStartedResultModel>
                {
                    CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
                    MethodName = "ClientStarted",
                    InputModel = new ClientStartedInfoModel(),
                    OnSuccess = (obj) =>
                    {
                        // Apply server-provided settings to the existing app settings.
                        if (obj.AdditionalConfigurationSettings != null
                            && obj.AdditionalConfigurationSettings.Any())
                        {
                            // Settings from the server are reloaded only when it sent at least
                            // one.
                            FlexibleConfigurationManager.AppSettings.Reload(() => obj.AdditionalConfigurationSettings);
                        }
                    }
                });
            // Connected before any load, so that project_Loaded runs for a project opened at
            // startup.
            connectProjectEvents();
            // projectLoaded covers only the command-line path, while loaded also covers the
            // fallbacks below. This lets the statistics form and the startup dialogs react to each
            // case separately.
            bool projectLoaded = checkAndLoad(new SybeNixCommandLineInfo(MainHost.Current).IntelligentGetProjectPath(MainHost.Current));
            bool loaded = projectLoaded;
            var startup = MainHost.Current.Options.StartupBehaviour;
            // With OpenLastProject the stored folder is tried first. If that fails and
            // hasEverLoadedAProject is false, the first valid folder in the projects folder is
            // loaded.
            if (!projectLoaded && startup == StartupBehaviour.OpenLastProject)
            {
                string path = PersistanceHelper.RestoreValue("LastProjectFolderPath") as string;
                if (new ProjectHelper().IsValidFolderPath(path))
                {
                    LoadProject(new ZspFileOrDirectoryInfo(path));
                    loaded = true;
                }
                else if (!hasEverLoadedAProject)
                {
                    // GetDirectories does not guarantee any order, so "first valid" is whatever
                    // the file system returns first.
                    foreach (DirectoryInfo projectPath in MainHost.Current.ProjectsFolder.GetDirectories())
                    {
                        if (new ProjectHelper().IsValidFolderPath(projectPath))
                        {
                            LoadProject(new ZspFileOrDirectoryInfo(projectPath.FullName));
                            hasEverLoadedAProject = true;
                            loaded = true;
                            break;
                        }
                    }
                }
            }
            if (!loaded)
                MainTree.Clear();

            // The plug-in manager starts at normal priority. The two cleanups are queued at low
            // priority, after the startup load.
            ThreadPoolManager.Instance.QueueWorkItem("Initializing plug-in manager.", delegate { MainHost.Current.PlugInManager.Initialize(); });
            ThreadPoolManager.Instance.QueueWorkItem("Cleaning up temporary template files.", delegate { MainHost.Current.CleanupOldTemplateTempFiles(); }, ThreadQueueWorkItemPriority.Low);
            ThreadPoolManager.Instance.QueueWorkItem("Cleaning up temporary assemblies.", delegate { BaseInterpreter.CleanupPreviousTemporaryAssemblies(); }, ThreadQueueWorkItemPriority.Low);
            SplashScreenController.HideSplashScreen();
            UpdateUI();
            if (!projectLoaded)
                LiveStatisticsForm.CheckRestoreShowForm();

            // Runs only when nothing was loaded. StartupCenter shows the welcome form and
            // ShowOpenDialog shows the folder dialog. Any other setting, including an
            // OpenLastProject that found nothing, leaves the window empty.
            if (!projectLoaded && !loaded)
            {
                switch (startup)
                {
                    case StartupBehaviour.StartupCenter:
                        MainTree.Clear();
                        doShowStartupCenter();
                        break;
                    case StartupBehaviour.ShowOpenDialog:
                        MainTree.Clear();
                        highLevelLoadProject(this);
                        break;
                }
            }
            ProgramUpdateChecker.Current.CheckPerformAsyncUpdateCheck();
            UpdateReviewButton();
            // The IPC message handler is attached only after the startup load and dialogs have
            // finished.
            MainHost.Current.IpcCommunicationController.MessageReceived += (_, args) => IpcMessageHelper.CheckHandleMessage(MainHost.Current, args.ReceivedValues, args.SendValues);
            TrialManager.CheckShowTrialForm(this);
            LicensingManager.Current.CheckSendLicenseKeyToServer(); // check whether to send code to server
        }

        /// <summary>
        /// Removing before adding keeps each handler attached at most once to the current project.
        /// </summary>
        private void connectProjectEvents()
        {
            removeProjectEvents();

            MainHost.Current.CurrentProject.CheckOpen.Add(currentProject_CheckOpen);
            MainHost.Current.CurrentProject.Loaded.Add(project_Loaded);
            MainHost.Current.CurrentProject.Closed.Add(project_Closed);
            MainHost.Current.CurrentProject.Closing.Add(project_Closing);
        }

        private void removeProjectEvents()
        {
            MainHost.Current.CurrentProject.CheckOpen.Remove(currentProject_CheckOpen);
            MainHost.Current.CurrentProject.Loaded.Remove(project_Loaded);
            MainHost.Current.CurrentProject.Closed.Remove(project_Closed);
            MainHost.Current.CurrentProject.Closing.Remove(project_Closing);
        }

        /// <summary>
        /// The welcome form receives the open, create and standard-project actions as callbacks and
        /// is shown modally.
        /// </summary>
        private void doShowStartupCenter()
        {
            using (WelcomeForm wizardForm = new WelcomeForm())
            {
                wizardForm.Initialize(highLevelLoadProject, highLevelCreateProject, highLevelLoadStandardProject);
                wizardForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// This can be raised off the UI thread, for example when Close runs in the progress
        /// worker. The UI part therefore runs through a blocking invoke, and the tree's page
        /// selection is stored before the tree is cleared. The server and IPC notices follow.
        /// </summary>
        private void project_Closing(object sender, EventArgs e)
        {
            this.InvokeBlockingOnUiThread(() =>
            {
                mainAreaControl.IsProjectLoaded = false;
                mainTreeControl.TreeView.StoreCurrentPageSelection();
                mainTreeControl.Clear();
            });
            ServerBackendCallerUiHelper.CallServerBackendService<ProjectClosedInfoModel, ProjectClosedResultModel>(
                new ServerBackendCallerUiJsonInformation<ProjectClosedInfoModel, ProjectClosedResultModel>
                {
                    CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
                    MethodName = "ProjectClosed",
                    InputModel = new ProjectClosedInfoModel()
                });
            MainHost.Current.IpcCommunicationController.NotifyProjectUnloaded();
        }

        /// <summary>
        /// Stops the keep-alive timer and resets the user label and the user tools menu on the UI
        /// thread.
        /// </summary>
        private void project_Closed(object sender, EventArgs e)
        {
            this.InvokeBlockingOnUiThread(() =>
            {
                keepAliveTimer.Stop();
                loggedInUserToolStripStatusLabel.Caption = string.Empty;
                loggedInUserToolStripStatusLabel.SetVisible(false);
                initializeUserToolsMenu(true);
            });
        }

        /// <summary>
        /// Turns background cancellation back on for the new project and shows the user label only
        /// when user management is enabled. It starts lock keep-alive, runs one tick at once so the
        /// first keep-alive does not wait a whole interval, and handles any postponed update
        /// result. It then runs the backup check and reports the load to the server.
        /// </summary>
        private void project_Loaded(object sender, EventArgs e)
        {
            ThreadPoolManager.Instance.WantCancelAllForShutDown = false;
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = MainHost.Current.CurrentProject;
            loggedInUserToolStripStatusLabel.Caption = MainHost.Current.CurrentUser?.NameIntelli;
            loggedInUserToolStripStatusLabel.SetVisible(!project.Settings.IsUserManagementDisabled);
            initializeUserToolsMenu(true);

            project.LockManager.IsKeepAliveActive = true;
            // The TimeSpan is converted to whole milliseconds, so an interval of 30 seconds
            // becomes 30000.
            keepAliveTimer.Interval = (int)project.LockManager.KeepAliveInterval.TotalMilliseconds;
            keepAliveTimer.Start();

            mainAreaControl.IsProjectLoaded = true;

            keepAliveTimer_Tick(null, null);
            handleUpdateAvailable(_postPonedUpdateAvailableResult, _postponedForceDialog ?? false);

            MainHost.Current.IpcCommunicationController.NotifyProjectLoaded(project);

            handleNeedBackup();

            // Fire-and-forget: client stays responsive while server responds.
            ServerBackendCallerUiHelper.CallServerBackendService<ProjectLoadedInfoModel, ProjectLoadedResultModel>(
                new ServerBackendCallerUiJsonInformation<ProjectLoadedInfoModel, ProjectLoadedResultModel>
                {
                    HintProject = project,
                    CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
                    MethodName = "ProjectLoaded",
                    InputModel = new ProjectLoadedInfoModel(),
                    PostInfo = new PostJsonInformation<ProjectLoadedResultModel>
                    {
                        HandleUnsuccessfulResult = arg =>
                        {
                            // An expired license is shown to the user without blocking, and no
                            // exception is thrown. Every other unsuccessful result throws.
                            if (arg.LicenseExpired)
                            {
                                this.InvokeNonBlockingOnUiThread(() =>
                                {
                                    LicensingUiManager.NotifyAboutExpiredLicense(this, arg.LicenseExpirationDate);
                                });
                                return new UnsuccessfulResultContinue { ThrowException = false };
                            }
                            return new UnsuccessfulResultContinue { ThrowException = true };
                        }
                    },
                    OnSuccess = (obj) =>
                    {
                        // When the server asks for it, caches including users are cleared before
                        // the users are sent back. The success and error paths both send the user
                        // notice.
                        if (obj.MustReloadUsers)
                        {
                            project.ClearAllCaches(true);
                        }
                        new UserBackendCommunicationController().NotifyUsers(project, false, ServerBackendCallKind.FireAndForgetInThreadPool);
                    },
                    OnError = (Exception ex) =>
                    {
                        new UserBackendCommunicationController().NotifyUsers(project, false, ServerBackendCallKind.FireAndForgetInThreadPool);
                        // Even after notifying users, the error is passed on as a throw.
                        return ErrorHandlingResult.Throw;
                    }
                });
        }




    }
}
