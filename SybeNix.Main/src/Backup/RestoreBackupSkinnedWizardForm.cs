/*
 * Runs a six-page restore wizard. When the form is first shown, a background worker scans the
 * archives folder for backup zips and lists them in a check-mark grid. The user picks one archive
 * and a destination folder name, then a second worker runs the restore, which ends on a success
 * page (with optional warnings) or on an error page. A set of shared flags
 * (_closeAfterRestoreWorkers, _ignorePendingArchiveList, _restoreWizardClosing,
 * _updatingArchiveGrid) coordinates both workers with Cancel, form closing and grid rebuilds.
 * Closing is deferred: a request stores the dialog result, and the form closes only once both
 * workers are idle. Handlers call PerformUpdateUI after each state change, and the DoUpdateUI
 * override recomputes the Next, Back and Cancel permissions for the current page.
 */
using DevExpress.Utils.Layout;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Skinning.CustomButton;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.Runtime.Code.BackupAndRestore.Restore;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.ThreadPooling;
using ZetaShortPaths;

namespace SybeNix.Main.Backup;

public partial class RestoreBackupSkinnedWizardForm : ExtendedFormBase
{
    /// <summary>
    /// Design-time client size, used as the baseline by LoadWithOriginalSize and DialogMinimum.Fit
    /// when the form is sized and scaled.
    /// </summary>
    private static readonly Size OriginalClient = new(652, 527);
    /// <summary>
    /// Carries the restore inputs into the worker. DoWork reads values captured on the UI thread
    /// instead of reading controls from the worker thread.
    /// </summary>
    private class RestoreWorkerInformation
    {
        public FileInfo ArchiveToRestore { get; set; }
        public string NewWebsiteName { get; set; }
    }
    /// <summary>
    /// Archives bound to the grid. A completed scan replaces the whole list, while manual picks are
    /// appended; entries whose full path matches case-insensitively are not added twice.
    /// </summary>
    private readonly List<BackupArchiveFileInfo> _backupArchiveFiles = [];
    /// <summary>
    /// Check-mark selection over the grid. The wizard only proceeds when exactly one row is
    /// checked, because GetSelectedRestoreArchive returns null for any other count.
    /// </summary>
    private readonly GridCheckMarksSelection _selection = new();
    /// <summary>
    /// True while fillFilesGrid rebinds the grid, so the selection and focus events it raises
    /// neither trigger UI updates nor check the focused row.
    /// </summary>
    private bool _updatingArchiveGrid;
    /// <summary>
    /// Set when the user picks an archive while a scan is still running. The scan's result is then
    /// discarded, so it cannot replace the list that already contains the manual pick.
    /// </summary>
    private bool _ignorePendingArchiveList;
    /// <summary>
    /// The check column is attached only once. Because this flag is still false on the first fill,
    /// only that fill auto-checks the first row.
    /// </summary>
    private bool _everAttachedChecks;
    /// <summary>
    /// Once the user edits the folder name, returning to the destination page no longer overwrites
    /// it with a suggested name.
    /// </summary>
    private bool _everChangedTextManually;
    /// <summary>
    /// Last failure shown on the error page. The detail and inspector menu items read it.
    /// </summary>
    private Exception _exception;
    /// <summary>
    /// Suppresses manual-edit tracking while code writes the folder name.
    /// </summary>
    private bool _ignoreTextChange;
    /// <summary>
    /// Records which operation failed, so Back on the error page either rescans or returns to the
    /// destination page.
    /// </summary>
    private bool _isListFillError;
    /// <summary>
    /// Pending-close marker. While it is set, controls are disabled and each worker completion
    /// finishes the close instead of advancing the wizard.
    /// </summary>
    private bool _closeAfterRestoreWorkers;
    /// <summary>
    /// Set once FormClosing lets the close go ahead. After that, new scans, UI updates and late
    /// scan results are ignored.
    /// </summary>
    private bool _restoreWizardClosing;
    /// <summary>
    /// Dialog result applied when the deferred close finally happens. Only OK keeps
    /// ProjectPathToLoad.
    /// </summary>
    private DialogResult _pendingRestoreCloseResult = DialogResult.Cancel;
    /// <summary>
    /// Created lazily and installed while a worker starts. BackgroundWorker captures the current
    /// context at RunWorkerAsync, so ProgressChanged and RunWorkerCompleted are raised on the UI
    /// thread.
    /// </summary>
    private SynchronizationContext _restoreUiContext;
    /// <summary>
    /// Non-empty warnings from the last successful restore. It is null before any restore and is
    /// reset when a new one starts.
    /// </summary>
    private System.Collections.Generic.List<string> _warnings;
    /// <summary>
    /// Rebinds the grid to a snapshot of _backupArchiveFiles and keeps check marks by full path.
    /// For example, if a.zip was checked and a rescan returns a.zip and b.zip, a.zip is checked
    /// again and b.zip stays unchecked. Only the very first fill checks a row automatically, and
    /// only when no check was carried over.
    /// </summary>
    private void fillFilesGrid()
    {
        // Captured before the selection is cleared. Paths are compared rather than objects because
        // a rescan creates new BackupArchiveFileInfo instances for the same files.
        HashSet<string> selectedPaths = _selection.GetSelectedRows().OfType<BackupArchiveFileInfo>().Select(item => item.File.FullName).ToHashSet(System.StringComparer.OrdinalIgnoreCase);
        // Read before _everAttachedChecks is set just below; otherwise the first fill would look
        // like a later one.
        bool selectFirst = !_everAttachedChecks;
        _updatingArchiveGrid = true;
        try
        {
            if (!_everAttachedChecks)
            {
                _selection.Attach(filesGridView);
                _selection.CheckMarkColumn.VisibleIndex = 0;
                _everAttachedChecks = true;
            }
            _selection.ClearSelection(filesGridView);
            // The grid receives an array, and SelectRestoreArchive and the custom sort cast
            // DataSource back to BackupArchiveFileInfo[], so it must stay an array.
            filesGridControl.DataSource = _backupArchiveFiles.ToArray();
            // Forces the rows to exist before the check marks are restored and before row 0 is
            // selected.
            filesGridControl.ForceInitialize();
            _selection.AddRange(filesGridView, _backupArchiveFiles.Where(item => selectedPaths.Contains(item.File.FullName)).Cast<object>().ToArray());
            // Row handle 0 is the first row as displayed. Under the designer's descending sort on
            // the modified column, that is the most recently changed archive.
            if (selectFirst && _selection.SelectedCount == 0 && filesGridView.DataRowCount > 0)
            {
                _selection.SelectRow(0, true, filesGridView);
            }
        }
        finally
        {
            // In finally, so a failing bind cannot leave selection events suppressed for good.
            _updatingArchiveGrid = false;
        }
        // A single UI refresh after the batch of selection changes.
        PerformUpdateUI();
    }
    /// <summary>
    /// Checks exactly the archive with the given path and clears every other check. The loop index
    /// is a data-source index, so it is converted to a row handle, because sorting changes the
    /// display order. If nothing matches, nothing is left checked.
    /// </summary>
    private void SelectRestoreArchive(string fullName)
    {
        BackupArchiveFileInfo[] archives = (BackupArchiveFileInfo[])filesGridView.DataSource;
        _selection.ClearSelection(filesGridView);
        for (int i = 0; i < archives.Length; i++)
        {
            if (string.Equals(archives[i].File.FullName, fullName, System.StringComparison.OrdinalIgnoreCase))
            {
                int rowHandle = filesGridView.GetRowHandle(i);
                _selection.SelectRow(rowHandle, true, _selection.View);
                return;
            }
        }
    }
    /// <summary>
    /// Returns the checked archive only when exactly one row is checked. Zero or several checks
    /// yield null, which keeps Next and the open link disabled.
    /// </summary>
    private FileInfo GetSelectedRestoreArchive()
    {
        if (_selection.SelectedCount != 1 || _selection.GetSelectedRow(0) is not BackupArchiveFileInfo item)
        {
            return null;
        }
        // Confirms the checked row is still in the current list, so a stale selection left over
        // from a replaced list yields null.
        return _backupArchiveFiles.Contains(item) ? item.File : null;
    }
    /// <summary>
    /// Starts a scan by clearing the error state and showing the loading page. It does nothing if a
    /// scan is already running or the form is closing.
    /// </summary>
    private void StartRestoreArchiveLoading()
    {
        if (fillFilesListBackgroundWorker.IsBusy || _restoreWizardClosing)
        {
            return;
        }
        // Reset so a retry started from the error page is not mistaken for a pending close.
        _closeAfterRestoreWorkers = false;
        _ignorePendingArchiveList = false;
        _exception = null;
        errorTextMemoEdit.Text = string.Empty;
        wizardControl.SelectedPage = listLoadingWizardPage;
        // Started through the UI context so the completion handler runs on the UI thread.
        StartRestoreWorkerOnUiThread(() => fillFilesListBackgroundWorker.RunWorkerAsync());
        PerformUpdateUI();
    }
    /// <summary>
    /// Runs on the worker thread. Cancellation is checked between files and once more at the end; a
    /// completed scan sets e.Result to an array, and a requested cancel sets e.Cancel instead.
    /// </summary>
    private void fillFilesListBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        try
        {
            System.Collections.Generic.List<BackupArchiveFileInfo> result = new();
            foreach (FileInfo file in EnumerateRestoreArchives(fillFilesListBackgroundWorker))
            {
                CancelHelper.CheckThrowCancel(fillFilesListBackgroundWorker);
                result.Add(new BackupArchiveFileInfo(new FileInfo(file.FullName)));
            }
            CancelHelper.CheckThrowCancel(fillFilesListBackgroundWorker);
            e.Result = result.ToArray();
        }
        catch (OperationCanceledException) when (fillFilesListBackgroundWorker.CancellationPending)
        {
            // The filter treats the exception as a cancel only when a cancel was actually
            // requested. Any other exception reaches RunWorkerCompleted as e.Error.
            e.Cancel = true;
        }
    }
    private void fillFilesListBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
    }
    /// <summary>
    /// Settles a scan in priority order. A discarded or late scan only logs its error. An error
    /// shows the error page. A pending close completes the close. Otherwise the list is replaced
    /// and the welcome page shown. A cancelled scan that was not discarded keeps the previous list.
    /// </summary>
    private void fillFilesListBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Covers a manual pick made during the scan: the list already holds the picked file, so
        // the stale result is dropped. The flag is reset for the next scan.
        if (_ignorePendingArchiveList || _restoreWizardClosing || IsDisposed)
        {
            _ignorePendingArchiveList = false;
            if (e.Error != null)
            {
                NotifyRestoreArchiveError(e.Error);
            }
            // If a close was requested meanwhile, this worker may be the last one running, so the
            // close is attempted here.
            FinishRestoreCancellationWhenIdle();
            return;
        }
        if (e.Error != null)
        {
            ShowRestoreOperationError(e.Error, true);
            return;
        }
        if (_closeAfterRestoreWorkers)
        {
            FinishRestoreCancellationWhenIdle();
            return;
        }
        // Reading e.Result after a cancelled run throws, so the list is only replaced on a
        // completed scan.
        if (!e.Cancelled)
        {
            _backupArchiveFiles.Clear();
            _backupArchiveFiles.AddRange((BackupArchiveFileInfo[])e.Result);
        }
        fillFilesGrid();
        wizardControl.SelectedPage = welcomeWizardPage;
        PerformUpdateUI();
    }
    /// <summary>
    /// Appends the file only if no entry has the same path, ignoring case. Picking C:\B\x.zip twice
    /// therefore leaves a single row.
    /// </summary>
    private void addFileToArchiveList(FileInfo file)
    {
        if (_backupArchiveFiles.All(item => !string.Equals(item.File.FullName, file.FullName, System.StringComparison.OrdinalIgnoreCase)))
        {
            _backupArchiveFiles.Add(new BackupArchiveFileInfo(file));
        }
    }
    /// <summary>
    /// Cancel never closes the wizard directly. e.Cancel and DialogResult.None stop the built-in
    /// close, and a deferred close is requested instead. While a restore or scan is running, the
    /// user must confirm first. On the success page the button acts as Close and returns OK, so
    /// ProjectPathToLoad is kept.
    /// </summary>
    private void wizardControl_CancelButtonClick(object sender, System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        DialogResult = DialogResult.None;
        if (wizardControl.SelectedPage == processingWizardPage ||
            (wizardControl.SelectedPage == listLoadingWizardPage && fillFilesListBackgroundWorker.IsBusy))
        {
            if (ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
            {
                Owner = this,
                Text = Resources.SR_ConfirmCancelCopying,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2,
            }) == DialogResult.Yes && _exception == null)
            {
                // The cancel is only requested after a Yes answer and while no failure is
                // recorded.
                RequestRestoreCancellation();
            }
        }
        else if (wizardControl.SelectedPage == successWizardPage)
        {
            // OK keeps the restored project path for the caller.
            RequestRestoreCancellation(DialogResult.OK);
        }
        else
        {
            RequestRestoreCancellation();
        }
        PerformUpdateUI();
    }
    /// <summary>
    /// Folder that receives restored projects. It is used both for the suggested name and for the
    /// destination check.
    /// </summary>
    protected virtual string GetRestoreProjectsFolderPath()
    {
        return ((IBackupEnvironment)MainHost.Current).FolderStorageManager.ProjectsFolder.FullName;
    }
    protected virtual string GetRestoreArchivesFolderPath()
    {
        return ((IBackupEnvironment)MainHost.Current).FolderStorageManager.BackupFolder.FullName;
    }
    /// <summary>
    /// Called on the worker thread. It searches all subfolders for files matching "Backup - *.zip"
    /// and returns them all at once, so cancellation is only checked once the enumeration has
    /// finished.
    /// </summary>
    protected virtual System.Collections.Generic.IEnumerable<FileInfo> EnumerateRestoreArchives(BackgroundWorker worker)
    {
        MainHost.Current.ApplyCulture();
        return new DirectoryInfo(GetRestoreArchivesFolderPath()).GetFiles("Backup - *.zip", SearchOption.AllDirectories);
    }
    /// <summary>
    /// Returns null if the dialog is dismissed. The dialog starts in the archives folder.
    /// </summary>
    protected virtual FileInfo ChooseRestoreArchive()
    {
        using OpenFileDialog dialog = new()
        {
            CheckFileExists = true,
            CheckPathExists = true,
            Filter = Properties.Resources.BackupFiles + "|*.zip",
            FilterIndex = 1,
            RestoreDirectory = true,
            InitialDirectory = GetRestoreArchivesFolderPath(),
        };
        return dialog.ShowDialog(this) == DialogResult.OK ? new FileInfo(dialog.FileName) : null;
    }
    /// <summary>
    /// Opens the archive with its associated shell handler.
    /// </summary>
    protected virtual void OpenRestoreArchive(FileInfo file)
    {
        MainHost.Current.ShellExecute(file.FullName);
    }
    /// <summary>
    /// Only used for errors from discarded scans. Those errors are logged rather than shown, since
    /// the user has already moved on.
    /// </summary>
    protected virtual void NotifyRestoreArchiveError(Exception exception)
    {
        LogCentral.Current.Error(new InvalidOperationException("Could not load backup archives after manual selection.", exception));
    }
    /// <summary>
    /// The layout is built after InitializeComponent because it moves the designer's controls into
    /// table panels.
    /// </summary>
    public RestoreBackupSkinnedWizardForm()
    {
        InitializeComponent();
        InitializeRestoreBackupLayout();
        if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            // Skipped in the designer.
            _selection.WantClearSelectionOnClick = true;
        }
    }
    /// <summary>
    /// Folder of the restored project. It is set only on success and cleared on error, on a new
    /// restore, and on a non-OK close.
    /// </summary>
    public ZspFileOrDirectoryInfo ProjectPathToLoad { get; private set; }
    /// <summary>
    /// Runs on the worker thread. It first makes a blocking backend call asking to fully close
    /// connections, then restores the archive under the new name, using the worker for both
    /// cancellation and progress. Exceptions surface as e.Error in the completion handler.
    /// </summary>
    protected virtual SybeNix.Runtime.Code.BackupAndRestore.Restore.RestoreBackupResult ExecuteBackupRestore(BackgroundWorker worker, FileInfo archive, string newProjectName)
    {
        ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>
        {
            CallKind = ServerBackendCallKind.CallDirectlyBlocking,
            MethodName = "GenericAction",
            InputModel = new GenericActionInfoModel
            {
                Action = "FullyCloseConnections"
            }
        });
        ProjectRestoreBackupController controller = new ProjectRestoreBackupController(
            MainHost.Current,
            MainHost.Current,
            CancelHelper.ToCancelable(worker));
        return controller.RestoreBackup(new RestoreBackupInformation
        {
            BackupZipFilePath = archive,
            NewWebName = newProjectName,
            Progress = CancelHelper.ToCancelable(worker),
        });
    }
    /// <summary>
    /// Shows a trace message of the stored exception in a text dialog titled with the menu caption.
    /// </summary>
    private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        string actTxt = Logger.MakeTraceMessage(_exception);
        using TextBoxForm form = new();
        form.Initialize(false, actTxt, detailedErrorsButton.Caption);
        form.ShowDialog(this);
    }
    /// <summary>
    /// Shows the stored exception in an object inspector.
    /// </summary>
    private void underylingExceptionButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        using ObjectInspectorForm form = new(null, _exception);
        form.ShowDialog(this);
    }
    /// <summary>
    /// Shared by the warning icon and the Warnings button. Warnings are joined with one blank line
    /// between them.
    /// </summary>
    private void pictureBox1_Click(object sender, System.EventArgs e)
    {
        string text = string.Join(System.Environment.NewLine + System.Environment.NewLine, _warnings);
        using TextBoxForm form = new();
        form.Initialize(false, text, Resources.Warnings);
        form.ShowDialog(this);
    }
    /// <summary>
    /// Shows the icon and the whole warnings row only when at least one warning exists. A null list
    /// counts as none, because null?.Count &gt; 0 is false.
    /// </summary>
    private void checkShowWarnings()
    {
        if (_warnings?.Count > 0)
        {
            warningsPictureBox.Visible = true;
            warningsPictureBox.BringToFront();
        }
        else
        {
            warningsPictureBox.Visible = false;
        }
        WizardPageLayout.SetAutoRowVisible(restoreWarningsTablePanel, _warnings?.Count > 0);
    }
    /// <summary>
    /// Replaces the designer's absolute positions with table layouts on every page. It also creates
    /// two controls the designer lacks: a loading-page button that shares CmdOpen's handler, so an
    /// archive can be picked without waiting for the scan, and a Warnings button beside the warning
    /// icon.
    /// </summary>
    private void InitializeRestoreBackupLayout()
    {
        panel1.Dock = wizardControl.Dock = DockStyle.Fill;
        foreach (BaseWizardPage page in wizardControl.Pages)
        {
            page.Padding = Padding.Empty;
        }

        // Loading page: marquee, message, then the open button.
        TablePanel restoreProgressTablePanel = WizardPageLayout.CreateTable(listLoadingWizardPage, true);
        WizardPageLayout.AddRow(restoreProgressTablePanel, marqueeProgressBarControl1, false);
        WizardPageLayout.AddRow(restoreProgressTablePanel, myLabelControl1, false);
        // Shares CmdOpen's caption so both buttons read the same.
        selectArchiveWhileLoadingButton = new MySimpleButton
        {
            Name = nameof(selectArchiveWhileLoadingButton),
            Text = CmdOpen.Text,
            AutoSize = true,
        };
        selectArchiveWhileLoadingButton.Click += CmdOpen_Click;
        WizardPageLayout.AddRow(restoreProgressTablePanel, selectArchiveWhileLoadingButton, false);
        WizardPageLayout.ConfigureButton(selectArchiveWhileLoadingButton);

        restoreBackupTablePanel = WizardPageLayout.CreateTable(welcomeWizardPage, false);
        WizardPageLayout.AddRow(restoreBackupTablePanel, filesGridControl, true);
        // Three columns: the open button, a relative spacer that takes the leftover width, and the
        // hyperlink pushed to the right.
        TablePanel restoreArchiveActionsTablePanel = new()
        {
            Name = nameof(restoreArchiveActionsTablePanel),
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
        };
        restoreArchiveActionsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        restoreArchiveActionsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        restoreArchiveActionsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        restoreArchiveActionsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        DialogTableLayout.AddCell(restoreArchiveActionsTablePanel, CmdOpen, 0, 0, new Padding(0, 0, 8, 0));
        DialogTableLayout.AddCell(restoreArchiveActionsTablePanel, openItemHyperLink, 0, 2, Padding.Empty);
        CmdOpen.AutoSize = true;
        WizardPageLayout.AddRow(restoreBackupTablePanel, restoreArchiveActionsTablePanel, false);
        // Rows grow in height and the name column uses a read-only wrapping memo editor, so long
        // archive names wrap instead of being cut off.
        filesGridView.OptionsView.RowAutoHeight = true;
        filesGridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
        filesGridView.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit memoColumnEdit = new()
        {
            WordWrap = true,
            ReadOnly = true,
        };
        filesGridControl.RepositoryItems.Add(memoColumnEdit);
        nameGridColumn.ColumnEdit = memoColumnEdit;
        TablePanel selectDestinationTablePanel = WizardPageLayout.CreateTable(selectDestinationWizardPage, true);
        WizardPageLayout.AddRow(selectDestinationTablePanel, labelControl8, false);
        WizardPageLayout.AddRow(selectDestinationTablePanel, NewFolderNameTextBox, false);
        TablePanel processingTablePanel = WizardPageLayout.CreateTable(processingWizardPage, true);
        WizardPageLayout.AddRow(processingTablePanel, progressBarMarquee, false);
        WizardPageLayout.AddRow(processingTablePanel, statusLabel, false);
        // The error memo fills the page above the options drop-down.
        TablePanel errorTablePanel = WizardPageLayout.CreateTable(errorOccurredWizardPage, false);
        WizardPageLayout.AddRow(errorTablePanel, errorTextMemoEdit, true);
        errorTextMemoEdit.Properties.ReadOnly = true;
        WizardPageLayout.AddRow(errorTablePanel, optionsButton, false);
        WizardPageLayout.ConfigureButton(optionsButton);
        optionsButton.ImageOptions.Image = null;
        optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
        TablePanel successTablePanel = WizardPageLayout.CreateTable(successWizardPage, true);
        WizardPageLayout.AddSuccessContent(successTablePanel, pictureBox2, labelSuccessCount);

        // Warnings row: icon, button, then a relative filler column.
        restoreWarningsTablePanel = new TablePanel
        {
            Name = nameof(restoreWarningsTablePanel),
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
        };
        restoreWarningsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        restoreWarningsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        restoreWarningsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        restoreWarningsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        DialogTableLayout.AddCell(restoreWarningsTablePanel, warningsPictureBox, 0, 0, new Padding(0, 0, 8, 0));
        warningsPictureBox.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
        warningsDetailsButton = new MySimpleButton
        {
            Name = nameof(warningsDetailsButton),
            Text = Resources.Warnings,
            AutoSize = true,
        };
        warningsDetailsButton.Click += pictureBox1_Click;
        DialogTableLayout.AddCell(restoreWarningsTablePanel, warningsDetailsButton, 0, 1, Padding.Empty);
        WizardPageLayout.AddRow(successTablePanel, restoreWarningsTablePanel, false);
        // Hides the warnings row at start, since _warnings is still null.
        checkShowWarnings();
        // Sizes depend on the text, so they are measured again whenever the captions change.
        CmdOpen.TextChanged += (_, _) => UpdateRestoreBackupMetrics();
        openItemHyperLink.TextChanged += (_, _) => UpdateRestoreBackupMetrics();
        UpdateRestoreBackupMetrics();
    }
    /// <summary>
    /// Recomputes sizes that depend on DPI. It runs at construction, on load, on DPI change and
    /// when captions change. Logical values are scaled; at 150% scaling, the 100-unit size column
    /// becomes 150 pixels. Each button row height is the larger of the minimum and the preferred
    /// height, and is capped so the row cannot stretch.
    /// </summary>
    private void UpdateRestoreBackupMetrics()
    {
        DialogMinimum.Fit(this, typeof(RestoreBackupSkinnedWizardForm), OriginalClient, 0, 0);
        sizeGridColumn.MinWidth = sizeGridColumn.Width = LogicalToDeviceUnits(100);
        modifiedAtGridColumn.MinWidth = modifiedAtGridColumn.Width = LogicalToDeviceUnits(150);
        CmdOpen.MinimumSize = LogicalToDeviceUnits(new Size(75, 28));
        int buttonHeight = Math.Max(CmdOpen.MinimumSize.Height, CmdOpen.GetPreferredSize(Size.Empty).Height);
        CmdOpen.MaximumSize = new Size(int.MaxValue, buttonHeight);
        CmdOpen.Height = buttonHeight;
        // The link's minimum width is its measured text plus 24 logical units. For example,
        // 80-pixel text at 100% gets a 104-pixel minimum.
        openItemHyperLink.MinimumSize = new Size(TextRenderer.MeasureText(openItemHyperLink.Text, openItemHyperLink.Font).Width + LogicalToDeviceUnits(24), buttonHeight);
        warningsPictureBox.MaximumSize = warningsPictureBox.MinimumSize = LogicalToDeviceUnits(new Size(24, 24));
        warningsDetailsButton.MinimumSize = LogicalToDeviceUnits(new Size(75, 28));
        int warningsRowHeight = Math.Max(warningsDetailsButton.MinimumSize.Height, warningsDetailsButton.GetPreferredSize(Size.Empty).Height);
        restoreWarningsTablePanel.MinimumSize = new Size(0, warningsRowHeight);
        restoreWarningsTablePanel.MaximumSize = new Size(int.MaxValue, warningsRowHeight);
        // Fixes the warnings row to the button's height.
        restoreWarningsTablePanel.Height = warningsRowHeight;
    }
    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        UpdateRestoreBackupMetrics();
    }
    /// <summary>
    /// Restores size and position and fills the controls, but does not start the scan; that waits
    /// for Shown so the loading page is visible first.
    /// </summary>
    private void RestoreBackupWizardForm_Load(object sender, System.EventArgs e)
    {
        if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            _selection.SelectionChanged += selection_SelectionChanged;
            DialogTableLayout.LoadWithOriginalSize(this, typeof(RestoreBackupSkinnedWizardForm), OriginalClient, () => { });
            CenterToParent();
            UpdateRestoreBackupMetrics();
            this.InitiallyFillLists();
            this.FillItemToControls();
            PerformUpdateUI();
        }
    }
    /// <summary>
    /// Refuses to close while either worker runs. For closes the user did not start, it also
    /// requests cancellation so the form closes itself once the workers finish; a user close is
    /// simply refused. When idle, it marks the form as closing so late events are ignored.
    /// </summary>
    private void RestoreBackupWizardForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
        if (restoreBackgroundWorker.IsBusy || fillFilesListBackgroundWorker.IsBusy)
        {
            e.Cancel = true;
            if (e.CloseReason != CloseReason.UserClosing)
            {
                RequestRestoreCancellation();
            }
        }
        else
        {
            _restoreWizardClosing = true;
        }
    }
    private void RestoreBackupWizardForm_Shown(object sender, System.EventArgs e)
    {
        // The scan starts once the form is visible, so the loading page is actually seen.
        StartRestoreArchiveLoading();
    }
    /// <summary>
    /// Installs a Windows Forms synchronization context just while start runs, then restores the
    /// previous context. The worker therefore raises its events on the UI thread even if no
    /// context, or a different one, was current.
    /// </summary>
    private void StartRestoreWorkerOnUiThread(System.Action start)
    {
        SynchronizationContext previousContext = SynchronizationContext.Current;
        _restoreUiContext ??= new WindowsFormsSynchronizationContext();
        try
        {
            SynchronizationContext.SetSynchronizationContext(_restoreUiContext);
            start();
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }
    /// <summary>
    /// Marks a pending close with the given result, asks every busy worker to cancel, and closes at
    /// once if both are already idle. Otherwise each completion handler retries the close.
    /// </summary>
    private void RequestRestoreCancellation(DialogResult result = DialogResult.Cancel)
    {
        _closeAfterRestoreWorkers = true;
        _pendingRestoreCloseResult = result;
        if (restoreBackgroundWorker.IsBusy)
        {
            restoreBackgroundWorker.CancelAsync();
        }
        if (fillFilesListBackgroundWorker.IsBusy)
        {
            fillFilesListBackgroundWorker.CancelAsync();
        }
        PerformUpdateUI();
        FinishRestoreCancellationWhenIdle();
    }
    /// <summary>
    /// Does nothing unless a close is pending and both workers are idle. Because every completion
    /// path calls it, whichever worker finishes last closes the form. Any result other than OK
    /// discards the restored path.
    /// </summary>
    private void FinishRestoreCancellationWhenIdle()
    {
        if (!_closeAfterRestoreWorkers || restoreBackgroundWorker.IsBusy || fillFilesListBackgroundWorker.IsBusy)
        {
            return;
        }
        if (_pendingRestoreCloseResult != DialogResult.OK)
        {
            ProjectPathToLoad = null;
        }
        DialogResult = _pendingRestoreCloseResult;
        Close();
    }
    /// <summary>
    /// Sets the wizard buttons for the current page. A pending close disables almost everything;
    /// the error page is the exception and always allows Back and Cancel.
    /// </summary>
    public override void DoUpdateUI(ExtendedControlsLibrary.General.UIUpdating.UpdateUIInformation information)
    {
        if (IsDisposed || Disposing || _restoreWizardClosing)
        {
            return;
        }
        if (!UuiController.ShouldProcess(information))
        {
            return;
        }
        base.DoUpdateUI(information);
        // Both open-archive buttons stay disabled while a close is pending.
        CmdOpen.Enabled = selectArchiveWhileLoadingButton.Enabled = !_closeAfterRestoreWorkers;
        bool? allowNext;
        bool? allowBack;
        bool? allowCancel;
        if (wizardControl.SelectedPage == listLoadingWizardPage)
        {
            allowBack = false;
            allowNext = false;
            allowCancel = !_closeAfterRestoreWorkers;
        }
        else if (wizardControl.SelectedPage == welcomeWizardPage)
        {
            FileInfo selectedArchive = GetSelectedRestoreArchive();
            // Refreshed so that an archive deleted since the scan disables Next.
            selectedArchive?.Refresh();
            allowNext = !_closeAfterRestoreWorkers && selectedArchive != null && selectedArchive.Exists;
            // The link is hidden while the grid is empty and enabled only for a single checked
            // archive that exists.
            openItemHyperLink.Visible = filesGridView.DataRowCount > 0;
            openItemHyperLink.Enabled = allowNext.Value;
            allowBack = false;
            allowCancel = !_closeAfterRestoreWorkers;
        }
        else if (wizardControl.SelectedPage == selectDestinationWizardPage)
        {
            // Next, relabelled Start, requires a valid destination as checked by
            // CanStartBackupRestore.
            allowNext = !_closeAfterRestoreWorkers && CanStartBackupRestore();
            allowCancel = !_closeAfterRestoreWorkers;
            allowBack = allowCancel;
        }
        else if (wizardControl.SelectedPage == processingWizardPage)
        {
            allowNext = false;
            allowBack = allowNext;
            allowCancel = !_closeAfterRestoreWorkers;
        }
        else if (wizardControl.SelectedPage == errorOccurredWizardPage)
        {
            // The error page always allows a retry through Back, or leaving through Cancel.
            allowNext = false;
            allowCancel = true;
            allowBack = allowCancel;
        }
        else if (wizardControl.SelectedPage == successWizardPage)
        {
            allowNext = false;
            allowBack = allowNext;
            allowCancel = !_closeAfterRestoreWorkers;
        }
        else
        {
            throw new Exception();
        }

        // The flags are nullable so a branch could leave a setting untouched, but every branch
        // currently sets all three.
        if (allowCancel.HasValue)
        {
            wizardControl.SelectedPage.AllowCancel = allowCancel.Value;
        }
        if (allowNext.HasValue)
        {
            wizardControl.SelectedPage.AllowNext = allowNext.Value;
        }
        if (allowBack.HasValue)
        {
            wizardControl.SelectedPage.AllowBack = allowBack.Value;
        }
    }
    /// <summary>
    /// Finish is never shown; the wizard is always left through Cancel, which reads Close on the
    /// success page. On the destination page, Next is renamed Start.
    /// </summary>
    private void wizardControl_CustomizeCommandButtons(object sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
    {
        e.FinishButton.Visible = false;
        if (wizardControl.SelectedPage == listLoadingWizardPage)
        {
            WizardPageLayout.ShowDisabledBack(e);
            e.NextButton.Visible = false;
        }
        else if (wizardControl.SelectedPage == welcomeWizardPage)
        {
            WizardPageLayout.ShowDisabledBack(e);
        }
        else if (wizardControl.SelectedPage == selectDestinationWizardPage)
        {
            e.CancelButton.Visible = true;
            e.NextButton.Text = Resources.SR_Start;
        }
        else if (wizardControl.SelectedPage == processingWizardPage)
        {
            e.CancelButton.Visible = true;
            WizardPageLayout.ShowDisabledBack(e);
            e.NextButton.Visible = false;
        }
        else if (wizardControl.SelectedPage == errorOccurredWizardPage)
        {
            e.NextButton.Visible = false;
        }
        else if (wizardControl.SelectedPage == successWizardPage)
        {
            e.CancelButton.Visible = true;
            e.CancelButton.Text = Resources.SR_Close;
            WizardPageLayout.ShowDisabledBack(e);
            e.NextButton.Visible = false;
        }
        else
        {
            throw new Exception();
        }
    }
    /// <summary>
    /// On the destination page, Next starts the restore. Handled stops the default page advance,
    /// because doRestore selects the processing page itself. Other pages advance normally.
    /// </summary>
    private void wizardControl_NextButtonClick(object sender, WizardCommandButtonClickEventArgs e)
    {
        if (wizardControl.SelectedPage == selectDestinationWizardPage)
        {
            doRestore();
            e.Handled = true;
        }
        PerformUpdateUI();
    }
    /// <summary>
    /// On the error page, Back goes to the retry target instead of the default previous page.
    /// </summary>
    private void wizardControl_PreviousButtonClick(object sender, WizardCommandButtonClickEventArgs e)
    {
        if (wizardControl.SelectedPage == errorOccurredWizardPage)
        {
            if (_isListFillError)
            {
                StartRestoreArchiveLoading();
            }
            else
            {
                wizardControl.SelectedPage = selectDestinationWizardPage;
            }
            e.Handled = true;
        }
        PerformUpdateUI();
    }
    /// <summary>
    /// On arriving from the welcome page, suggests a unique folder name based on the checked
    /// archive's name, unless the user has already typed one. Only the last path segment of the
    /// helper's result is used. The caret is placed at the end of the text.
    /// </summary>
    private void wizardControl_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
    {
        if (wizardControl.SelectedPage == selectDestinationWizardPage &&
            e.PrevPage == welcomeWizardPage &&
            !_everChangedTextManually &&
            _selection.SelectedCount > 0)
        {
            // Keeps the code-set text from counting as a manual edit.
            _ignoreTextChange = true;
            try
            {
                NewFolderNameTextBox.Text = ZspPathHelper.GetFileNameFromFilePath(SybeNix.Runtime.Code.Helper.SybeNixFileHelper.GetUniqueFolderNameInFolder(GetRestoreProjectsFolderPath(), ((BackupArchiveFileInfo)_selection.GetSelectedRow(0)).Name));
                NewFolderNameTextBox.Focus();
                NewFolderNameTextBox.SelectionStart = NewFolderNameTextBox.Text.Length;
                NewFolderNameTextBox.SelectionLength = 0;
            }
            finally
            {
                _ignoreTextChange = false;
            }
        }
        PerformUpdateUI();
    }
    private void wizardControl_SelectedPageChanging(object sender, DevExpress.XtraWizard.WizardPageChangingEventArgs e)
    {
    }
    /// <summary>
    /// Bound to TextChanged. Only edits not made by code mark the name as user-chosen.
    /// </summary>
    private void NewFolderNameTextBox_EditValueChanged(object sender, System.EventArgs e)
    {
        if (!_ignoreTextChange)
        {
            _everChangedTextManually = true;
            PerformUpdateUI();
        }
    }
    /// <summary>
    /// Selection changes raised during a grid rebuild are ignored; fillFilesGrid refreshes the UI
    /// itself afterwards.
    /// </summary>
    private void selection_SelectionChanged(object sender, System.EventArgs e)
    {
        if (!_updatingArchiveGrid)
        {
            PerformUpdateUI();
        }
    }
    /// <summary>
    /// Lets the user pick an archive manually from the welcome or loading page. If a scan is
    /// running, its result is marked to be discarded and it is cancelled. The file is then added,
    /// checked alone, and the welcome page is shown right away. The click is ignored while a close
    /// is pending.
    /// </summary>
    private void CmdOpen_Click(object sender, System.EventArgs e)
    {
        if (_closeAfterRestoreWorkers || _restoreWizardClosing)
        {
            return;
        }
        FileInfo file = ChooseRestoreArchive();
        if (file != null)
        {
            if (fillFilesListBackgroundWorker.IsBusy)
            {
                _ignorePendingArchiveList = true;
                fillFilesListBackgroundWorker.CancelAsync();
            }
            addFileToArchiveList(file);
            fillFilesGrid();
            SelectRestoreArchive(file.FullName);
            wizardControl.SelectedPage = welcomeWizardPage;
            PerformUpdateUI();
        }
    }
    /// <summary>
    /// Sorts the formatted size and date columns by the raw FileSize and FileChangeDate values
    /// instead of their display text. For sizes, 9 then sorts before 10, whereas a text comparison
    /// would put "10" first.
    /// </summary>
    private void filesGridView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
    {
        if (e.Column == sizeGridColumn)
        {
            // ListSourceRowIndex values index the bound array, not the display order.
            BackupArchiveFileInfo i1 = ((BackupArchiveFileInfo[])filesGridView.DataSource)[e.ListSourceRowIndex1];
            BackupArchiveFileInfo i2 = ((BackupArchiveFileInfo[])filesGridView.DataSource)[e.ListSourceRowIndex2];
            e.Handled = true;
            e.Result = System.Collections.Comparer.Default.Compare(i1.FileSize, i2.FileSize);
        }
        else if (e.Column == modifiedAtGridColumn)
        {
            BackupArchiveFileInfo i1 = ((BackupArchiveFileInfo[])filesGridView.DataSource)[e.ListSourceRowIndex1];
            BackupArchiveFileInfo i2 = ((BackupArchiveFileInfo[])filesGridView.DataSource)[e.ListSourceRowIndex2];
            e.Handled = true;
            e.Result = System.Collections.Comparer.Default.Compare(i1.FileChangeDate, i2.FileChangeDate);
        }
    }
    /// <summary>
    /// Handled stops the link's default action on its caption. The checked archive is opened only
    /// if it still exists.
    /// </summary>
    private void openItemHyperLink_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
    {
        e.Handled = true;
        FileInfo file = GetSelectedRestoreArchive();
        file?.Refresh();
        if (file != null && file.Exists)
        {
            OpenRestoreArchive(file);
        }
    }
    /// <summary>
    /// Moving focus to a data row also checks it. This is skipped during a rebuild so that
    /// restoring check marks is not overridden.
    /// </summary>
    private void filesGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
        if (!_updatingArchiveGrid && filesGridView.IsDataRow(e.FocusedRowHandle))
        {
            _selection.SelectRow(e.FocusedRowHandle, true, filesGridView);
        }
    }
    private void filesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
    }
    /// <summary>
    /// Starts the restore. It refuses while a close is pending, while a restore is running, or when
    /// the input is invalid. It then clears the previous outcome, captures the inputs on the UI
    /// thread and switches to the processing page.
    /// </summary>
    private void doRestore()
    {
        if (_closeAfterRestoreWorkers || restoreBackgroundWorker.IsBusy || !CanStartBackupRestore())
        {
            return;
        }
        _closeAfterRestoreWorkers = false;
        _exception = null;
        ProjectPathToLoad = null;
        _warnings = null;
        checkShowWarnings();
        errorTextMemoEdit.Text = statusLabel.Text = string.Empty;
        // The status row stays hidden until the first progress message arrives.
        WizardPageLayout.SetAutoRowVisible(statusLabel, false);
        RestoreWorkerInformation information = new()
        {
            NewWebsiteName = NewFolderNameTextBox.Text.Trim(),
            ArchiveToRestore = GetSelectedRestoreArchive(),
        };
        wizardControl.SelectedPage = processingWizardPage;
        StartRestoreWorkerOnUiThread(() => restoreBackgroundWorker.RunWorkerAsync(information));
        PerformUpdateUI();
    }
    /// <summary>
    /// Worker thread; the result is passed to RunWorkerCompleted through e.Result.
    /// </summary>
    private void restoreBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        RestoreWorkerInformation information = (RestoreWorkerInformation)e.Argument;
        e.Result = ExecuteBackupRestore(restoreBackgroundWorker, information.ArchiveToRestore, information.NewWebsiteName);
    }
    private void restoreBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // A string UserState becomes the status text. Any other value clears the text and hides
        // the row.
        statusLabel.Text = e.UserState as string ?? string.Empty;
        WizardPageLayout.SetAutoRowVisible(statusLabel, statusLabel.Text.Length > 0);
    }
    /// <summary>
    /// Classifies the outcome. Any error other than a cancellation shows the error page. A cancel
    /// flag, a cancellation exception or a pending close finishes the close with Cancel. Otherwise
    /// the run counts as a success.
    /// </summary>
    private void restoreBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null && !CancelHelper.IsOperationCanceledException(e.Error))
        {
            ShowRestoreOperationError(e.Error, false);
        }
        else if (e.Cancelled || CancelHelper.IsOperationCanceledException(e.Error) || _closeAfterRestoreWorkers)
        {
            RequestRestoreCancellation();
        }
        else
        {
            SybeNix.Runtime.Code.BackupAndRestore.Restore.RestoreBackupResult result = (SybeNix.Runtime.Code.BackupAndRestore.Restore.RestoreBackupResult)e.Result;
            ProjectPathToLoad = new ZspFileOrDirectoryInfo(new DirectoryInfo(result.DestinationFolderPath));
            // Drops null and empty warnings. The list stays null if the result has no warnings.
            _warnings = result.Warnings?.Where(warning => !string.IsNullOrEmpty(warning)).ToList();
            wizardControl.SelectedPage = successWizardPage;
            // Called after switching pages, so the warnings row is set on the page now showing.
            checkShowWarnings();
            PerformUpdateUI();
        }
    }
    /// <summary>
    /// Shows the error page for either operation. It clears the pending close so the page stays
    /// open, and archiveList decides where Back leads.
    /// </summary>
    private void ShowRestoreOperationError(Exception exception, bool archiveList)
    {
        _closeAfterRestoreWorkers = false;
        _exception = exception;
        _isListFillError = archiveList;
        ProjectPathToLoad = null;
        errorTextMemoEdit.Text = exception.GetMessageIntelligent();
        wizardControl.SelectedPage = errorOccurredWizardPage;
        PerformUpdateUI();
    }
    /// <summary>
    /// The destination is valid only if exactly one existing archive is checked, the name is not
    /// blank, and the cleaned name is neither empty, "." nor "..". The combined full path must also
    /// lie inside the projects folder, and nothing with that name may exist there. For example,
    /// with projects folder C:\P and name Shop, C:\P\Shop passes only if it is absent.
    /// </summary>
    private bool CanStartBackupRestore()
    {
        FileInfo file = GetSelectedRestoreArchive();
        file?.Refresh();
        if (file == null ||
            !file.Exists ||
            string.IsNullOrWhiteSpace(NewFolderNameTextBox.Text))
        {
            return false;
        }
        // The typed name is cleaned into a valid folder name by a helper before it is checked.
        string targetFolderName = SybeNix.Runtime.Code.Helper.SybeNixStringHelper.MakeValidFolderName(NewFolderNameTextBox.Text.Trim(), null);
        if (string.IsNullOrWhiteSpace(targetFolderName) || targetFolderName is "." or "..")
        {
            return false;
        }
        string projectsFolderFullName = System.IO.Path.GetFullPath(GetRestoreProjectsFolderPath());
        string destinationFullName = System.IO.Path.GetFullPath(System.IO.Path.Combine(projectsFolderFullName, targetFolderName));
        // The trailing separator is trimmed and then appended, so C:\P and C:\P\ behave the same,
        // and a sibling such as C:\P2\x does not count as inside C:\P.
        return destinationFullName.StartsWith(projectsFolderFullName.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, System.StringComparison.OrdinalIgnoreCase) &&
            !System.IO.Directory.Exists(destinationFullName) &&
            !System.IO.File.Exists(destinationFullName);
    }
}
