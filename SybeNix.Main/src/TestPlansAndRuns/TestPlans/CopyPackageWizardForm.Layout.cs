/*
 * Lays out the wizard pages at runtime, keeps fonts and editor sizes matched to the form font and
 * DPI, and routes the wizard's navigation buttons through the form's shared state flags.
 * InitializePackageLayout builds the page tables once. After that, UpdatePackageMetrics reapplies
 * fonts and widths and calls QueuePackageMinimum, which posts one deferred recalculation of the
 * form's minimum size. The Next, Back, Cancel and Finish handlers read _packageReady,
 * _packageBinding, _packageRunning and _packageCancellationRequested to hold the wizard in place
 * while a copy is being prepared or is running. Next on the options page starts the copy through
 * doExport instead of moving to the next page. Every input change calls UpdateUI so page
 * navigation is recomputed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDateEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.TestPlansAndRuns.TestPlans;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
partial class CopyPackageWizardForm
{
    /// <summary>
    /// _elementToCopy is set by Initialize. _completedParent is set only when a copy succeeds, so
    /// ParentItem can return the parent used by the accepted attempt rather than the live
    /// selection.
    /// </summary>
    private TestContainer _elementToCopy, _completedParent;
    /// <summary>
    /// Error from the last background copy. The error page's options button and the details menu
    /// item act only while this is non-null.
    /// </summary>
    private Exception _exception;
    /// <summary>
    /// _packageReady means Initialize has finished. _packageBinding means Initialize or doExport is
    /// gathering state. _packageRunning means the worker is active. _packageAccepted means a copy
    /// succeeded. _updatingPackageUi stops UpdateUI from re-entering itself. _didExpandRootNode
    /// limits the root expansion to once per Initialize.
    /// </summary>
    private bool
        _packageReady,
        _packageBinding,
        _packageRunning,
        _packageCancellationRequested,
        _packageAccepted,
        _updatingPackageUi,
        _didExpandRootNode;
    /// <summary>
    /// Inputs of the attempt handed to the worker. RunWorkerCompleted reads its NewParent when the
    /// copy succeeds.
    /// </summary>
    private WorkerInformation _packageAttempt;

    /// <summary>
    /// Init-only bundle filled on the UI thread in doExport, so the copy running on the worker
    /// thread takes all its inputs from this object.
    /// </summary>
    protected sealed class WorkerInformation
    {
        public TestContainer ElementToCopy { get; init; }
        public TestContainer NewParent { get; init; }
        public bool CopyOnlyFailedTestCases { get; init; }
        /// <summary>
        /// Each date is null when its check box is unchecked, as set in doExport.
        /// </summary>
        public DateTime? StartDate { get; init; }
        public DateTime? EndDate { get; init; }
        public string NewElementName { get; init; }
        public Project SourceProject { get; init; }
        public Project DestinationProject { get; init; }
        public User User { get; init; }
    }

    /// <summary>
    /// _packageLayoutReady keeps metric and minimum-size updates from running before the tables
    /// exist. _packageMinimumQueued allows only one pending minimum-size calculation at a time.
    /// _packageChrome caches the non-table height measured on the options page.
    /// </summary>
    private bool _packageLayoutReady, _packageMinimumQueued;
    private int _packageChrome;

    /// <summary>
    /// Called from the constructor after InitializeComponent. It replaces the designer positions
    /// with WizardPageLayout tables. The options table gets an absolute first column for the check
    /// boxes and a relative second column for the date editors.
    /// </summary>
    private void InitializePackageLayout()
    {
        // Fill docking makes the wizard follow the form's size, which the SizeChanged handler
        // below depends on.
        panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
        foreach (BaseWizardPage page in wizardControl.Pages)
            page.Padding = Padding.Empty;
        var welcomeTable = WizardPageLayout.CreateTable(welcomeWizardPage, true);
        WizardPageLayout.AddRow(welcomeTable, labelControl3, false);
        WizardPageLayout.AddRow(welcomeTable, elementToArchiveNameTextBox, false);
        elementToArchiveNameTextBox.UseContentBasedHeight = true;
        elementToArchiveNameTextBox.Properties.ReadOnly = true;
        // The read-only name box gets the normal window background instead of the read-only
        // appearance.
        elementToArchiveNameTextBox.Properties.AppearanceReadOnly.BackColor = SystemColors.Window;
        elementToArchiveNameTextBox.Properties.AppearanceReadOnly.Options.UseBackColor = true;
        var destinationNameTable = WizardPageLayout.CreateTable(destinationNameWizardPage, true);
        WizardPageLayout.AddRow(destinationNameTable, labelControl7, false);
        WizardPageLayout.AddRow(destinationNameTable, newElementNameTextBox, false);
        newElementNameTextBox.UseContentBasedHeight = true;
        packageOptionsTablePanel = WizardPageLayout.CreateTable(optionsWizardPage, true);
        packageOptionsTablePanel.Columns[0].Style = TablePanelEntityStyle.Absolute;
        packageOptionsTablePanel.Columns[0].Width = LogicalToDeviceUnits(55);
        packageOptionsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        WizardPageLayout.AddRow(packageOptionsTablePanel, copyOnlyFailedTestCasesCheckBox, false);
        packageOptionsTablePanel.SetColumnSpan(copyOnlyFailedTestCasesCheckBox, 2);
        // Each check box and date editor pair gets its own auto-size row, with the check box in
        // column 0 and the editor in column 1.
        foreach (var (check, date) in new (ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit, ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit)[] { (startDateCheckBox, startDateEdit), (endDateCheckBox, endDateEdit) })
        {
            // The row count read before the add is the index of the new row.
            var row = packageOptionsTablePanel.Rows.Count;
            packageOptionsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            WizardPageLayout.PlaceControl(packageOptionsTablePanel, check, row, 0);
            WizardPageLayout.PlaceControl(packageOptionsTablePanel, date, row, 1);
            date.Properties.AutoHeight = true;
            // The editor is undocked and anchored top-left so the explicit width set in
            // UpdatePackageMetrics holds instead of stretching to the column.
            date.Dock = DockStyle.None;
            date.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // Editor sizes are re-measured after a per-control DPI change.
            date.DpiChangedAfterParent += (_, _) => UpdatePackageMetrics();
        }
        WizardPageLayout.AddRow(WizardPageLayout.CreateTable(destinationWizardPage, false), testContainerSelectControl, true);
        testContainerSelectControl.Margin = Padding.Empty;
        var progressTable = WizardPageLayout.CreateTable(progressWizardPage, true);
        WizardPageLayout.AddRow(progressTable, progressBarControl, false);
        WizardPageLayout.AddRow(progressTable, progressLabel, false);
        var errorTable = WizardPageLayout.CreateTable(errorOccurredWizardPage, false);
        WizardPageLayout.AddRow(errorTable, errorTextMemoEdit, true);
        errorTextMemoEdit.Properties.ReadOnly = true;
        WizardPageLayout.AddRow(errorTable, optionsButton, false);
        WizardPageLayout.ConfigureButton(optionsButton);
        optionsButton.ImageOptions.Image = null;
        optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
        var successTable = WizardPageLayout.CreateTable(successWizardPage, true);
        // On the success page, an auto-size column is inserted at 0 so the picture and the label
        // sit side by side in row 0.
        successTable.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        successTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        WizardPageLayout.PlaceControl(successTable, pictureBox1, 0, 0);
        WizardPageLayout.ConfigurePicture(pictureBox1);
        WizardPageLayout.PlaceControl(successTable, labelControl6, 0, 1);
        // Resizing recomputes column widths and the minimum size. A page change requeues the
        // minimum because PackageContentNeed only measures the chrome while the options page is
        // selected.
        wizardControl.SizeChanged += (_, _) => { UpdatePackageMetrics(); QueuePackageMinimum(); };
        wizardControl.SelectedPageChanged += (_, _) => QueuePackageMinimum();
        // Must be set before the first UpdatePackageMetrics, or that call returns early.
        _packageLayoutReady = true;
        UpdatePackageMetrics();
    }

    /// <summary>
    /// Recursively pushes the form font into every control under panelControl1, including
    /// DevExpress appearance fonts, tree rows and repository items. It then sizes the date editors,
    /// the option column, the progress bar and the button padding, and queues a minimum-size
    /// update.
    /// </summary>
    private void UpdatePackageMetrics()
    {
        void Apply(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                control.Font = Font;
                if (control is BaseEdit edit)
                {
                    edit.Properties.Appearance.Font = Font;
                    edit.Properties.Appearance.Options.UseFont = true;
                }
                if (control is LabelControl label)
                {
                    label.Appearance.Font = Font;
                    label.Appearance.Options.UseFont = true;
                }
                if (control is TreeList tree)
                {
                    tree.Appearance.Row.Font = Font;
                    tree.Appearance.Row.Options.UseFont = true;
                    foreach (RepositoryItem item in tree.RepositoryItems)
                    {
                        item.Appearance.Font = Font;
                        item.Appearance.Options.UseFont = true;
                    }
                }
                // Recursion reaches the controls nested inside pages and tables.
                Apply(control);
            }
        }
        if (!_packageLayoutReady || IsDisposed)
            return;
        Apply(panelControl1);
        foreach (var date in new[] { startDateEdit, endDateEdit })
        {
            // Width is the larger of 110 logical units and a fixed sample date text plus 46 units.
            // For example, at 96 DPI a 60 px text gives max(110, 106) = 110, and an 80 px text
            // gives 126.
            var textWidth = TextRenderer.MeasureText("00.00.0000", Font, Size.Empty, TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width;
            var width = Math.Max(LogicalToDeviceUnits(110), textWidth + LogicalToDeviceUnits(46));
            date.Width = width;
            // The maximum width stops the table from widening the editor.
            date.MaximumSize = new Size(width, 0);
            // Minimum height is the larger of 28 units and font height + 10, so a 13 px font gives
            // 28 and a 22 px font gives 32.
            date.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(28), Font.Height + LogicalToDeviceUnits(10)));
            // Any gap between the minimum height and the preferred height is added to the bottom
            // margin on top of 8 units, so row spacing holds when the editor draws shorter.
            var bottomSpacing = Math.Max(0, date.MinimumSize.Height - date.GetPreferredSize(Size.Empty).Height);
            date.Margin = new Padding(0, 0, 8, LogicalToDeviceUnits(8) + bottomSpacing);
        }
        // The widest check box caption plus 30 logical units for the check glyph.
        var captionWidth = new[] { startDateCheckBox, endDateCheckBox }
            .Max(check => TextRenderer.MeasureText(check.Text, Font, Size.Empty, TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width) + LogicalToDeviceUnits(30);
        UpdateOptionColumns(captionWidth);
        progressBarControl.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(24), Font.Height));
        optionsButton.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
        QueuePackageMinimum();
    }

    /// <summary>
    /// Clamps column 0 between 55 units and limit = max(80 units, 45% of the page width). For a 500
    /// px page at 96 DPI the limit is 225, so a 140 px caption stays 140, a 300 px caption becomes
    /// 225, and a 40 px caption becomes 55.
    /// </summary>
    private void UpdateOptionColumns(int captionWidth)
    {
        var limit = Math.Max(LogicalToDeviceUnits(80), (int)(optionsWizardPage.ClientSize.Width * 0.45));
        packageOptionsTablePanel.Columns[0].Width = Math.Max(LogicalToDeviceUnits(55), Math.Min(captionWidth, limit));
    }

    /// <summary>
    /// BeginInvoke defers the work until the current layout pass is done. It needs a window handle,
    /// which is why the method returns when none exists. The flag merges bursts of requests into
    /// one.
    /// </summary>
    private void QueuePackageMinimum()
    {
        if (_packageMinimumQueued || !_packageLayoutReady || !IsHandleCreated || IsDisposed)
            return;
        _packageMinimumQueued = true;
        BeginInvoke(() =>
        {
            try
            {
                // Checked again because the form may have closed or hidden before the posted call
                // ran.
                if (IsDisposed || !Visible || wizardControl.SelectedPage is null)
                    return;
                var resourceClient = PackageResourceClient;
                var contentClient = PackageContentNeed();
                // Width comes from the resource size. Height is the larger of the resource height
                // and the content need. SizeFromClientSize then adds the border and title bar.
                var client = new Size(resourceClient.Width, Math.Max(resourceClient.Height, contentClient.Height));
                var minimum = SizeFromClientSize(client);
                // Assigned only on change, to avoid an extra layout pass.
                if (MinimumSize != minimum)
                    MinimumSize = minimum;
            }
            finally
            {
                // Cleared in finally so an early return or an exception does not block later
                // requests.
                _packageMinimumQueued = false;
            }
        });
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        UpdatePackageMetrics();
    }

    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        UpdatePackageMetrics();
    }

    /// <summary>
    /// Client size computed by DialogTableLayout.ResourceClientDevice from this form type and
    /// 579×424. OnLoad passes the same size to WizardOriginalSize.Load.
    /// </summary>
    internal Size PackageResourceClient => DialogTableLayout.ResourceClientDevice(this, typeof(CopyPackageWizardForm), new Size(579, 424));

    /// <summary>
    /// Returns only a height, with width 0. That height is the larger of the options table height
    /// and ten font heights, plus the chrome. For example, font 13, a 120 px table and 170 px
    /// chrome give max(120, 130) + 170 = 300.
    /// </summary>
    internal Size PackageContentNeed()
    {
        var scroll = optionsWizardPage.Controls
            .Find(optionsWizardPage.Name + "Scroll", false).FirstOrDefault();
        // Chrome is measured as client height minus the height of the options page's scroll
        // control. This happens only while that page is selected and the control is visible with a
        // positive height.
        if (scroll is not null && wizardControl.SelectedPage == optionsWizardPage && scroll.Visible && scroll.Height > 0)
            _packageChrome = Math.Max(0, ClientSize.Height - scroll.Height);
        // Once measured, the cached chrome is reused on every later call. Until then the fallback
        // is 170 units plus any font height above 17 units.
        var chrome = _packageChrome > 0 ? _packageChrome : LogicalToDeviceUnits(170) + Math.Max(0, Font.Height - LogicalToDeviceUnits(17));
        var table = packageOptionsTablePanel.Height + packageOptionsTablePanel.Padding.Vertical;
        var editor = Font.Height * 10;
        return new Size(0, Math.Max(table, editor) + chrome);
    }

    /// <summary>
    /// Each input change re-evaluates which pages allow navigation.
    /// </summary>
    private void newElementNameTextBox_EditValueChanged(object sender, EventArgs e) => UpdateUI();
    private void copyOnlyFailedTestCasesCheckBox_CheckedChanged(object sender, EventArgs e) => UpdateUI();
    private void startDateCheckBox_CheckedChanged(object sender, EventArgs e) => UpdateUI();
    private void endDateCheckBox_CheckedChanged(object sender, EventArgs e) => UpdateUI();
    private void startDateEdit_EditValueChanged(object sender, EventArgs e) => UpdateUI();
    private void endDateEdit_EditValueChanged(object sender, EventArgs e) => UpdateUI();
    private void testContainerSelectControl_CheckChanged(object sender, EventArgs e) => UpdateUI();

    private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
    {
        UpdateUI();
        // The destination tree's root is expanded the first time its page appears after
        // Initialize, but only once the form is ready and not binding.
        if (e.Page == destinationWizardPage && !_didExpandRootNode && _packageReady && !_packageBinding)
        {
            testContainerSelectControl.ExpandRootNode();
            _didExpandRootNode = true;
        }
    }

    /// <summary>
    /// Next is swallowed while not ready, binding or running. On the options page, where the button
    /// reads Start, doExport runs instead and selects the progress page itself.
    /// </summary>
    private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
    {
        if (!_packageReady || _packageBinding || _packageRunning)
        {
            e.Handled = true;
        }
        else if (e.Page == optionsWizardPage)
        {
            e.Handled = true;
            doExport();
        }

        UpdateUI();
    }

    /// <summary>
    /// Back is blocked while busy. From the error page it jumps straight to the options page,
    /// skipping the progress page that comes before it in the page order.
    /// </summary>
    private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
    {
        if (_packageBinding || _packageRunning)
        {
            e.Handled = true;
        }
        else if (e.Page == errorOccurredWizardPage)
        {
            e.Handled = true;
            wizardControl.SelectedPage = optionsWizardPage;
        }

        UpdateUI();
    }

    /// <summary>
    /// e.Cancel is always set, so the wizard never closes itself. While binding, nothing happens.
    /// While running, the user confirms once and then worker cancellation is requested. Otherwise
    /// the form closes with OK if a copy was accepted, else Cancel.
    /// </summary>
    private void wizardControl_CancelClick(object sender, CancelEventArgs e)
    {
        e.Cancel = true;
        if (_packageBinding)
        {
            DialogResult = DialogResult.None;
        }
        else if (_packageRunning)
        {
            DialogResult = DialogResult.None;
            if (_packageCancellationRequested || !ConfirmPackageCancellation())
                return;
            // Re-checked because the worker may have finished while the confirmation box was open.
            if (!_packageRunning || IsDisposed)
                return;
            _packageCancellationRequested = true;
            progressBackgroundWorker.CancelAsync();
            // The pending text is read from this form's resources under the key
            // CancellationPendingText.
            progressLabel.Text = new ComponentResourceManager(typeof(CopyPackageWizardForm)).GetString("CancellationPendingText");
            WizardPageLayout.SetAutoRowVisible(progressLabel, true);
            UpdateUI();
        }
        else
        {
            DialogResult = _packageAccepted ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }
    }

    /// <summary>
    /// The Finish button is hidden in CustomizeCommandButtons. Even so, this handler closes with OK
    /// only after an accepted copy and only when idle.
    /// </summary>
    private void wizardControl_FinishClick(object sender, CancelEventArgs e)
    {
        e.Cancel = true;
        if (!_packageAccepted || _packageRunning || _packageBinding)
            return;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // Shows the logger trace of the stored error, using the menu item's caption as the window
        // caption.
        if (_exception != null && !_packageRunning)
            ShowPackageDetails(_exception, detailedErrorsButton.Caption);
    }

    private void underylingExceptionButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        if (_exception != null && !_packageRunning)
            InspectPackageError(_exception);
    }

    private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
    {
        e.FinishButton.Visible = false;
        // Cancel is disabled while binding, and also during a run once cancellation has been
        // requested, so only one cancellation can be made.
        e.CancelButton.Button.Enabled = !_packageBinding && (!_packageRunning || !_packageCancellationRequested);
        if (e.Page == optionsWizardPage)
        {
            e.NextButton.Text = Properties.Resources.SR_Start;
            return;
        }

        if (e.Page == progressWizardPage)
        {
            e.NextButton.Visible = e.PrevButton.Visible = false;
            return;
        }

        if (e.Page == errorOccurredWizardPage)
        {
            e.NextButton.Visible = false;
            return;
        }

        // On the success page, Cancel becomes the only button and is relabelled Close.
        if (e.Page == successWizardPage)
        {
            e.CancelButton.Visible = true;
            e.CancelButton.Text = Properties.Resources.SR_Close;
            e.NextButton.Visible = e.PrevButton.Visible = false;
        }
    }
}
