/*
 * Holds the main window's menu, ribbon, drag-and-drop and timer handlers. Most command buttons
 * only name an AppCommandTypes value and let UICommandRoutingEngine.Current carry it out, while
 * handlers that open a dialog on shared project data hold a LockManager lock on the edited object
 * while it is open. After closing such a dialog they refresh the window through UpdateUI and
 * NotifyStateDirty. A dropped path is checked in DragEnter, then loaded through checkAndLoad in
 * DragDrop. Update notices are parked in the postponed fields until a project is loaded, and
 * handleUpdateAvailable then stores the result that the update button passes on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;

using ExtendedControlsLibrary.Specialized.MessageBox;

using Ralvenor.VoyagerLibrary.Core.Logging;


using ZetaShortPaths;

using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Attributes;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.EMail;
using SybeNix.Main.ExternalTools;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.LogIn;
using SybeNix.Main.Licensing;
using SybeNix.Main.Main.RightArea.Main;
using SybeNix.Main.Project;
using SybeNix.Main.Project.Settings;
using SybeNix.Main.Search.ForAll;
using SybeNix.Main.Search.ForTestCases;
using SybeNix.Main.TestUnitsAndCases.QuickStyles;
using SybeNix.Main.TestUnitsAndCases.TestVariants;
using SybeNix.Main.UserManagement;
using SybeNix.Main.WebAccess;
using SybeNix.Main.WebAccess.BackendContracts;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Main.Updating.Program;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main {
    /// <summary>
    ///    Summary description for MainForm.
    /// </summary>
    public partial class MainForm : RibbonFormBase, IUICommandRoutingTarget {
        /// <summary>
        /// Runs the ProjectHelper path check, writes a German info log line in either branch, and
        /// calls LoadProject only when the check passes. It returns true exactly when loading was
        /// started; the drop handler below ignores the result.
        /// </summary>
        private bool checkAndLoad(ZetaShortPaths.ZspFileOrDirectoryInfo fileOrFolderPath) {
            if (new ProjectHelper().IsValidFileOrFolderPath(fileOrFolderPath)) {
                Logger _logger = LogCentral.Current;
                _logger.Info("[" + "checkAndLoad" + "]" + " " + "Pfad '" + fileOrFolderPath + "' IST ein gültiger Projektpfad. Lade jetzt.");
                LoadProject(fileOrFolderPath);
                return true;
            } else {
                Logger _logger = LogCentral.Current;
                _logger.Info("[" + "checkAndLoad" + "]" + " " + "Pfad '" + fileOrFolderPath + "' ist KEIN gültiger Projektpfad. Lade nicht.");
                return false;
            }
        }

        /// <summary>
        /// Passes the tree's selection change straight to mainAreaControl so the right-hand area
        /// follows whatever the tree now shows.
        /// </summary>
        public void NotifyTreeSelectionChanged(TreeItemHolderBase tih, TreeSelectionType type) {
            mainAreaControl.NotifyTreeSelectionChanged(tih, type);
        }

        /// <summary>
        /// When user management is off, the user must first confirm turning it on, with Cancel as
        /// the default button. OK clears the flag and stores the settings before the dialog opens.
        /// Cancel leaves the handler without opening anything.
        /// </summary>
        private void userManagementToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            var project = MainHost.Current.CurrentProject;
            if (project.Settings.IsUserManagementDisabled) {
                var info = new MyMessageBoxInformation();
                info.Owner = this;
                info.Text = Properties.Resources.AskActivateUserManagement;
                info.Caption = AppVersionInfo.AppName;
                info.Buttons = MessageBoxButtons.OKCancel;
                info.DefaultButton = MessageBoxDefaultButton.Button2;
                info.Icon = MessageBoxIcon.Question;
                info.SetButtonText(DialogResult.OK, Properties.Resources.ActivateUserManagement);
                DialogResult result = MyMessageBox.Show(info); ;
                if (result == DialogResult.OK) {
                    project.Settings.IsUserManagementDisabled = false;
                    project.Settings.Store();
                } else {
                    return;
                }
            }

            if (project.Settings.IsUserManagementDisabled == true) {
                return;
            }

            // The lock on UserManager lasts for the dialog and the refresh steps inside it, and is
            // released when the using block is left.
            using (project.LockManager.Lock(project.UserManager)) {
                using (UserManagementForm umf = new UserManagementForm()) {
                    umf.ShowDialog(this);
                    // The application caches are cleared before UpdateUI, so the refreshed UI does
                    // not read values cached before the dialog ran.
                    project.ApplicationCacheManager.ClearAll();
                    UpdateUI();
                    UICommandRoutingEngine.Current.NotifyStateDirty();
                }
            }
        }

        private void closeCurrentProjectToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            // The user is logged off before the project is closed, and the close uses the Normal
            // timeout wrapper.
            ProjectLogInUiController.DoLogOff();
            closeProject(new AsynchronousCancelTimeOutWrapper(AsynchronousCancelTimeOutWrapper.Normal), true);
        }

        private void projectSettingsToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            // The lock is taken on the whole project, not on a single manager. After the dialog,
            // the user tools menu is rebuilt before UpdateUI so the menu reflects the stored
            // settings.
            using (MainHost.Current.CurrentProject.LockManager.Lock(MainHost.Current.CurrentProject)) {
                using (GlobalProjectSettingsForm psf = new GlobalProjectSettingsForm()) {
                    psf.ShowDialog(this);
                    initializeUserToolsMenu(true);
                    UpdateUI();
                }
            }
        }

        private void optionsToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            // Unlike the project-level dialogs, this one takes no LockManager lock; it only
            // refreshes the UI after closing.
            using (OptionsForm of = new OptionsForm()) {
                of.ShowDialog(this);
                UpdateUI();
            }
        }

        private void createNewProjectToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            highLevelCreateProject(this);
        }

        /// <summary>
        /// Returns true only when the creation dialog closed with OK. The menu handler above
        /// discards this value.
        /// </summary>
        private static bool highLevelCreateProject(IWin32Window owner) {
            using (CreateNewProjectForm np = new CreateNewProjectForm()) {
                return np.ShowDialog(owner) == DialogResult.OK;
            }
        }

        private void backToolStripButton_Click(object sender, ItemClickEventArgs e) {
            // Back and forward move through the tree view's own navigation history, not through
            // the ribbon.
            MainTree.TreeView.NavigateBackward();
        }

        private void forwardToolStripButton_Click(object sender, ItemClickEventArgs e) {
            MainTree.TreeView.NavigateForward();
        }

        private void onlineManualToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            MainHost.Current.ShowPdfManual();
        }

        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            // The tree is refreshed first, then the review display is refreshed through the
            // routing engine.
            MainTree.RefreshAll();
            UpdateReviewButton();
        }

        private void editToolStripMenuItem1_Click(object sender, ItemClickEventArgs e) {
            // Like the Cut, Copy, Paste, Delete and test-run handlers below, this only names a
            // command with IterateKind.Tree; which target executes it is up to
            // UICommandRoutingEngine.
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.Properties, IterateKind.Tree);
        }

        private void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.Cut, IterateKind.Tree);
        }

        private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.Copy, IterateKind.Tree);
        }

        private void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.Paste, IterateKind.Tree);
        }

        private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.Delete, IterateKind.Tree);
        }

        private void startTestToolStripButton_Click(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.StartTestRun, IterateKind.Tree);
        }

        /// <summary>
        /// Only the first dropped path is used. The path is validated again inside checkAndLoad
        /// rather than relying on the check already made in DragEnter.
        /// </summary>
        private void mainForm_DragDrop(object sender, DragEventArgs e) {
            // Hier wollen wir LoadProject() machen!
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                // FileDrop data is a string array; a null or empty array is skipped so files[0] is
                // never read out of range.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0) {
                    // nur den ersten File Drop behandeln, wir sind kein File Explorer
                    string dropFilePath = files[0];
                    checkAndLoad(new ZspFileOrDirectoryInfo(dropFilePath));
                }
            }
        }

        /// <summary>
        /// Shows the Link effect only when the first dropped path passes the project check. Any
        /// other case falls through to None, and in WinForms a None effect means DragDrop is not
        /// raised for this drag.
        /// </summary>
        private void mainForm_DragEnter(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0) {
                    // nur den ersten File Drop behandeln, wir sind kein File Explorer
                    string dropFilePath = files[0];
                    // This passes the raw string, while checkAndLoad passes a
                    // ZspFileOrDirectoryInfo to the same helper method name.
                    if (new ProjectHelper().IsValidFileOrFolderPath(dropFilePath)) {
                        e.Effect = DragDropEffects.Link;
                        return;
                    }
                }
            }

            // Reached for non-file data, an empty file list, or an invalid first path.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Sends lock keep-alives only while a project exists and is loaded, so the timer may tick
        /// safely before any project is opened or after one is closed.
        /// </summary>
        private void keepAliveTimer_Tick(object sender, EventArgs e) {
            var project = MainHost.Current.CurrentProject; ;

            if (project != null && project.IsLoaded) {
                MainHost.Current.CurrentProject.LockManager.ProcessKeepAlive();
            }
        }

        private void loggedInUserToolStripStatusLabel_Click(object sender, ItemClickEventArgs e) {
            // Clicking the user label acts like the User Management menu item, but only while that
            // item is enabled, so the item's enabled state also gates this entry point.
            if (userManagementToolStripMenuItem.Enabled) {
                userManagementToolStripMenuItem.PerformClick();
            }
        }

        private void continueTestToolStripButton_Click(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.ContinueTestRun, IterateKind.Tree);
        }

        private void showStartupCenterToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {

            doShowStartupCenter();
        }

        private void showCachingStatisticsToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            LiveStatisticsForm.ShowTheForm();
        }

        private void licensingToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            showLicenseDialog();
        }

        private void showLicenseDialog() {
            // Only an OK result marks the routing state dirty; cancelling the license dialog
            // leaves command states as they were.
            using (LicenseForm f = new LicenseForm())
                if (f.ShowDialog(this) == DialogResult.OK)
                    UICommandRoutingEngine.Current.NotifyStateDirty();
        }

        private void attributeStylesToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            // Same pattern as the test variant and quick style handlers: lock the manager being
            // edited, show the dialog, then call UpdateUI and NotifyStateDirty before the lock is
            // released.
            using (MainHost.Current.CurrentProject.LockManager.Lock(MainHost.Current.CurrentProject.AttributeManager)) {
                using (AttributeStylesForm asf = new AttributeStylesForm()) {
                    asf.ShowDialog(this);
                    UpdateUI();
                    UICommandRoutingEngine.Current.NotifyStateDirty();
                }
            }
        }

        private void testvariantsToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            using (MainHost.Current.CurrentProject.LockManager.Lock(MainHost.Current.CurrentProject.TestVariantManager)) {
                using (TestVariantsForm tvf = new TestVariantsForm()) {
                    tvf.ShowDialog(this);
                    UpdateUI();
                    UICommandRoutingEngine.Current.NotifyStateDirty();
                }
            }
        }

        private void findToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            using (SearchForAllForm searchForAllForm = new SearchForAllForm()) {
                // The search starts from the first selected tree object, for example the first of
                // three selected items, or null when nothing is selected. An object that is not an
                // IHierarchy is also passed as null.
                DBObjectBaseCollection dbObjs = MainTree.TreeView.CurrentSelectedObjects;
                DBObjectBase dbObj = dbObjs.Count <= 0 ? null : dbObjs[0];
                searchForAllForm.Initialize(dbObj as IHierarchy);
                if (searchForAllForm.ShowDialog(this) == DialogResult.OK) {
                    if (searchForAllForm.ObjectToGoTo != null) {
                        // If the found object cannot be selected in the tree, its parent is tried
                        // next. A successful parent selection ends silently; otherwise a warning
                        // is shown.
                        var coll = MainTree.TreeView.SelectOneObjectIntelligent(searchForAllForm.ObjectToGoTo);
                        if (coll == null || coll.Count <= 0) {
                            var h = searchForAllForm.ObjectToGoTo as IHierarchy;
                            if (h != null) {
                                {
                                    var h2 = h.ParentHierarchyItem;
                                    if (h2 != null) {
                                        coll = MainTree.TreeView.SelectOneObjectIntelligent(h2 as DBObjectBase);
                                        if (coll != null && coll.Count > 0) {
                                            return;
                                        }
                                    }
                                }
                            }
                            // With no current user the flag is false. When the flag is false, the
                            // message text used is the hidden-elements variant instead of the
                            // plain not-locatable one.
                            bool showTestRunChildren = MainHost.Current.CurrentUser?.ProjectSettings.PropertyGridProvider.TreeShowTestRunChildren ?? false;
                            MyMessageBox.Show(new MyMessageBoxInformation() {
                                Owner = this,
                                Text = showTestRunChildren ? Properties.Resources.TreeElementNotLocateable : Properties.Resources.TreeElementNotLocateableHidden,
                                Caption = AppVersionInfo.AppName,
                                Buttons = MessageBoxButtons.OK,
                                Icon = MessageBoxIcon.Warning
                            });
                        }
                    }
                }
            }
        }

        private void myPersonalProjectSettingsToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            // The form is filled from the current user. Only OK triggers the refresh-all item,
            // which redraws the tree and review display.
            using (UserProjectSettingsForm upsf = new UserProjectSettingsForm()) {
                upsf.Fill(MainHost.Current.CurrentUser);
                if (upsf.ShowDialog(this) == DialogResult.OK) {
                    refreshAllToolStripMenuItem.PerformClick();
                }
            }
        }

        private void remoteSupportToolStripMenuItem_Click(object sender, ItemClickEventArgs e) {
            // Sends the online command by its string name through MainHost.
            MainHost.Current.ExecuteOnlineCommand("CmdRemoteSupport");
        }

        private void ribbon_ApplicationButtonDoubleClick(object sender, EventArgs e) {
            // Double-clicking the ribbon's application button closes the main form.
            Close();
        }

        private void inviteWebAccessUsersButton_ItemClick(object sender, ItemClickEventArgs e) {
            // The wizard opens only after the e-mail configuration check passes for this window.
            if (EMailConfigurationController.CheckCanUseEMail(this)) {
                using (GenerateWebAccessNotificationWizardForm f = new GenerateWebAccessNotificationWizardForm()) {
                    f.ShowDialog(this);
                }
            }
        }

        private void buttonStartReportDesigner_ItemClick(object sender, ItemClickEventArgs e) {
            // The designer executable is looked up next to the entry assembly. The null-forgiving
            // operator assumes that directory name is not null.
            var exe = ZspPathHelper.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)!, "sybenix-reportdesigner.exe");
            if (File.Exists(exe)) {
                ShellExecuteInformation info = new ShellExecuteInformation {
                    FileName = exe
                };

                if (MainHost.Current.CurrentProject.IsLoaded) {
                    // The project folder is wrapped in quotes, so a path such as C:\Projects\My
                    // Tests becomes the single argument p="C:\Projects\My Tests". With no loaded
                    // project, the designer starts without arguments.
                    info.Arguments = "p=\"" + MainHost.Current.CurrentProject.BaseFolderPathFlat + "\"";
                }

                info.Execute();
            } else {
                // Shown when the executable file is missing, in place of starting anything.
                MyMessageBoxInformation info = new MyMessageBoxInformation();
                info.Owner = this;
                info.Text = Properties.Resources.MainForm_buttonStartReportDesigner_ItemClick_Cannot_start_the_Report_Designer_because_the_application_was_not_found_;
                info.Caption = AppVersion.AppVersionInfo.AppName;
                info.Buttons = MessageBoxButtons.OK;
                info.Icon = MessageBoxIcon.Error;
                MyMessageBox.Show(info);
            }
        }

        private void SendEMailButton_ItemClick(object sender, ItemClickEventArgs e) {
            EMailSendingHighLevelController.SendEMail(this);
        }

        /// <summary>
        /// Re-evaluated each time the drop-down fetches its items. The clear button is shown only
        /// when Control or Shift alone is held and the MRU list has entries. Holding both keys
        /// makes ModifierKeys equal to Control|Shift, which matches neither comparison, so the
        /// button stays hidden.
        /// </summary>
        private void openProjectsDropDownItem_GetItemData(object sender, EventArgs e) {
            bool visible;
            if ((Control.ModifierKeys == Keys.Control || Control.ModifierKeys == Keys.Shift)
                && MainHost.Current.MruController.GetCount() > 0
            ) {
                visible = true;
            } else {
                visible = false;
            }

            buttonClearMruList.SetVisible(visible);
        }

        private void buttonClearMruList_ItemClick(object sender, ItemClickEventArgs e) {
            _mruMenu.Clear();
        }

        private void buttonQuickStyles_ItemClick(object sender, ItemClickEventArgs e) {
            // Locks the quick style manager for the dialog's lifetime, then calls UpdateUI and
            // NotifyStateDirty before the lock is released.
            using (MainHost.Current.CurrentProject.LockManager.Lock(MainHost.Current.CurrentProject.QuickManager)) {
                using (QuickStylesForm asf = new QuickStylesForm()) {
                    asf.ShowDialog(this);
                    UpdateUI();
                    UICommandRoutingEngine.Current.NotifyStateDirty();
                }
            }
        }

        /// <summary>
        /// With a loaded project the result is handled at once. Otherwise the result and the force
        /// flag are kept in the postponed fields, which handleUpdateAvailable clears when it runs.
        /// </summary>
        internal void NotifyUpdateAvailable(UpdatePresentCheckResult result, bool forceDialog) {
            var project = MainHost.Current.CurrentProject;
            if (project != null && project.IsLoaded) {
                handleUpdateAvailable(result, forceDialog);
            } else {
                _postPonedUpdateAvailableResult = result;
                _postponedForceDialog = forceDialog;
            }
        }

        private void handleUpdateAvailable(UpdatePresentCheckResult result, bool forceDialog) {
            // Clearing the postponed fields first keeps a parked result from being handled a
            // second time.
            _postPonedUpdateAvailableResult = null;
            _postponedForceDialog = null;

            if (result == null) {
                updateAvailablePageGroup.Visible = false;
            } else {
                var project = MainHost.Current.CurrentProject;

                if (project != null && project.IsLoaded) {
                    // The update group is shown if the dialog is forced, if user management is
                    // off, or if the current user has the ProjectMaster role. For example, with
                    // user management on, no forcing and an ordinary user, the group is hidden and
                    // _updateResult keeps its earlier value.
                    if (forceDialog || project.Settings.IsUserManagementDisabled || (MainHost.Current.CurrentUser != null
                        && UserManager.UserHasRole(MainHost.Current.CurrentUser, UserRole.ProjectMaster)
                    )) {
                        updateAvailablePageGroup.Visible = true;

                        _updateResult = result;
                    } else {
                        updateAvailablePageGroup.Visible = false;
                    }

                    if (forceDialog)
                    {
                        // A forced notice opens the update dialog by calling the button handler
                        // directly. Null sender and arguments are acceptable because that handler
                        // reads neither.
                        buttonUpdateAvailable_ItemClick(null, null);
                    }
                } else {
                    updateAvailablePageGroup.Visible = false;
                }
            }
        }

        private void buttonUpdateAvailable_ItemClick(object sender, ItemClickEventArgs e) {
            // Uses the result stored by handleUpdateAvailable, not a new check.
            ProgramUpdateChecker.Current.HandleUpdatePresentManualClick(_updateResult, false);
        }

        private void buttonCreateBackup_ItemClick(object sender, ItemClickEventArgs e) {
            // The backup and update-check buttons, like the edit commands, are routed with
            // IterateKind.Tree.
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.CreateBackup, IterateKind.Tree);
        }

        private void buttonRestoreBackup_ItemClick(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.RestoreBackup, IterateKind.Tree);
        }

        private void configureBackupToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.ConfigureBackup, IterateKind.Tree);
        }

        private void buttonCheckForUpdates_ItemClick(object sender, ItemClickEventArgs e) {
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.CheckUpdates, IterateKind.Tree);
        }

        private void UpdateReviewButton() {
            // The review display refresh is routed with IterateKind.Linear, unlike the tree-scoped
            // commands in this class.
            UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.RefreshReviewDisplay, IterateKind.Linear);
        }

        private void cannedExternalToolsButton_ItemClick(object sender, ItemClickEventArgs e) {
            // The whole project is locked while the external tools dialog is open. No UI refresh
            // follows it.
            using (MainHost.Current.CurrentProject.LockManager.Lock(MainHost.Current.CurrentProject)) {
                using (CannedExternalToolsForm f = new CannedExternalToolsForm()) {
                    f.ShowDialog(this);
                }
            }
        }

        private void buttonFindTestCases_ItemClick(object sender, ItemClickEventArgs e) {
            // Same go-to logic as the general search above, with the parent fallback and the
            // warning, but the form starts without a selected tree object.
            using (SearchForTestCasesForm searchForTestCasesForm = new SearchForTestCasesForm()) {
                searchForTestCasesForm.Initialize();
                if (searchForTestCasesForm.ShowDialog(this) == DialogResult.OK) {
                    if (searchForTestCasesForm.ObjectToGoTo != null) {
                        var coll = MainTree.TreeView.SelectOneObjectIntelligent(searchForTestCasesForm.ObjectToGoTo);
                        if (coll == null || coll.Count <= 0) {
                            var h = searchForTestCasesForm.ObjectToGoTo as IHierarchy;
                            if (h != null) {
                                {
                                    var h2 = h.ParentHierarchyItem;
                                    if (h2 != null) {
                                        coll = MainTree.TreeView.SelectOneObjectIntelligent(h2 as DBObjectBase);
                                        if (coll != null && coll.Count > 0) {
                                            return;
                                        }
                                    }
                                }
                            }
                            bool showTestRunChildren = MainHost.Current.CurrentUser?.ProjectSettings.PropertyGridProvider.TreeShowTestRunChildren ?? false;
                            MyMessageBox.Show(new MyMessageBoxInformation() {
                                Owner = this,
                                Text = showTestRunChildren ? Properties.Resources.TreeElementNotLocateable : Properties.Resources.TreeElementNotLocateableHidden,
                                Caption = AppVersionInfo.AppName,
                                Buttons = MessageBoxButtons.OK,
                                Icon = MessageBoxIcon.Warning
                            });
                        }
                    }
                }
            }
        }

        private void buttonOpenProjectInWeb_ItemClick(object sender, ItemClickEventArgs e) {
            // Opening the project in the web is left entirely to the web access controller.
            WebAccessOpenFromWindowsUiController.CheckOpen();
        }

        protected override void Dispose(bool disposing) {
            // components is disposed only on the disposing path.
            if (disposing && components != null) {
                components.Dispose();
            }
            // Application.Idle is static: the handler attached on load goes with the form.
            Application.Idle -= this.application_Idle;
            // base.Dispose runs last, after the Idle handler has been removed. Removing a handler
            // that was never attached has no effect, so this is harmless if load did not run.
            base.Dispose(disposing);
        }
    }
}
