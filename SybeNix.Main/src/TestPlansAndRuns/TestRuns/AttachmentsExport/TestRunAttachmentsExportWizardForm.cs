/*
 * Runs a wizard dialog that exports one test run's attachments into a folder the user picks, then
 * opens that folder in the shell. The export itself runs on a BackgroundWorker. The start page
 * collects the folder and the child-folder option, and Next calls process(), which copies those
 * inputs into an ExportAttempt and shows the progress page. The worker's completion handler then
 * closes on cancellation, shows the error page, or opens the result through
 * TryOpenCompletedAttachmentExport. The flags _exportBinding, _exportRunning and _openingFolder
 * mark busy phases; every handler, the TestRun setter and FormClosing refuse to act while any of
 * them is set, and UpdateUI derives all control and page enablement from them. Layout code puts
 * the pages into table rows and rescales fonts, padding and minimum sizes whenever the font or DPI
 * changes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using SybeNix.Main.Helper;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Resources = SybeNix.Main.Properties.Resources;
using SybeNix.Main.Helper.Layout;
using SybeNix.AppVersion;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns.AttachmentsExport
{
    /// <summary>
    /// The folder chooser, the export call, the shell open, the details dialog and the cancel
    /// confirmation are protected virtual hooks, so a subclass can replace each outside dependency.
    /// The export cannot start until TestRun has been assigned.
    /// </summary>
    public class TestRunAttachmentsExportWizardForm : Helper.Base.ExtendedFormBase
    {
        /// <summary>
        /// Re-entrancy guard for FitActionRow: moving the button panel between cells resizes the
        /// row, which raises SizeChanged and would call FitActionRow again.
        /// </summary>
        bool _fittingActionRow;
        TestRun _testRun;
        Exception _exception;
        /// <summary>
        /// _exportBinding is set while the form loads and while the folder browser is open, and
        /// _exportRunning while the worker is active. _exportCancellationRequested is set once the
        /// user confirms a cancel, _exportCompleted once the worker returns a folder, and
        /// _openingFolder while the shell open call runs. _updatingExportUi stops UpdateUI from
        /// re-entering itself.
        /// </summary>
        bool _exportBinding, _exportRunning, _exportCancellationRequested, _exportCompleted, _openingFolder, _updatingExportUi;
        /// <summary>
        /// Folder path returned by the export. It is used to open the result and to build the
        /// message shown when opening fails.
        /// </summary>
        string _completedFolder;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
        private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
        private System.ComponentModel.BackgroundWorker progressBackgroundWorker;
        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
        private DevExpress.XtraWizard.WelcomeWizardPage startWizardPage;
        private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private DevExpress.XtraWizard.WizardPage progressWizardPage;
        private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl progressLabel;
        private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl6;
        private System.Windows.Forms.PictureBox pictureBox1;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDecorateSimpleAutomatically;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit destinationFileTextEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit createChildFoldersCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonBrowse;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private DevExpress.Utils.Layout.TablePanel attachmentExportTablePanel;

        /// <summary>
        /// Puts the Browse and default-folder buttons beside the hint label when they fit, and
        /// below it otherwise. It re-checks on every event that can change the width available or
        /// the width needed.
        /// </summary>
        void HookAttachmentExportActionRow(DevExpress.Utils.Layout.TablePanel row, FlowLayoutPanel actions)
        {
            row.SizeChanged += (_, _) => FitActionRow();
            FontChanged += (_, _) => FitActionRow();
            DpiChangedAfterParent += (_, _) => FitActionRow();
            buttonBrowse.TextChanged += (_, _) => FitActionRow();
            buttonDecorateSimpleAutomatically.TextChanged += (_, _) => FitActionRow();
            Shown += (_, _) => FitActionRow();

            void FitActionRow()
            {
                // Skips when already fitting, when disposed, or before the row has a width (for
                // example, before layout has run).
                if (_fittingActionRow || IsDisposed || row.Width <= 0)
                    return;
                _fittingActionRow = true;
                try
                {
                    // Clears the previous cap so the preferred size is measured with both buttons
                    // on one line.
                    actions.MaximumSize = Size.Empty;
                    // 140 logical pixels, scaled by LogicalToDeviceUnits, are kept for the hint
                    // label. Example: buttons 214 wide plus a margin of 6 plus 140 gives 360,
                    // which fits a 400-pixel row but not a 340-pixel one.
                    bool fits = actions.GetPreferredSize(Size.Empty).Width + actions.Margin.Horizontal
                        + LogicalToDeviceUnits(140) <= row.ClientSize.Width;
                    // The tuple is (row, column, column span): (0, 1, 1) puts the buttons next to
                    // the label, and (1, 0, 2) drops them to the second row across both columns.
                    var target = fits ? (0, 1, 1) : (1, 0, 2);
                    // Cells and spans are written only when they differ, so an unchanged layout
                    // raises no further resize events.
                    if (row.GetRow(actions) != target.Item1 || row.GetColumn(actions) != target.Item2) row.SetCell(actions, target.Item1, target.Item2);
                    if (row.GetColumnSpan(actions) != target.Item3) row.SetColumnSpan(actions, target.Item3);
                    // When the buttons are wrapped, the panel's width is capped to the row so the
                    // FlowLayoutPanel breaks its buttons onto new lines. A width of 0 in
                    // MaximumSize means no limit, hence the minimum of 1.
                    if (!fits) actions.MaximumSize = new Size(Math.Max(1, row.ClientSize.Width), 0);
                }
                finally { _fittingActionRow = false; }
            }
        }
        /// <summary>
        /// Sizes the destination memo to the wrapped path text, from about two lines up to four
        /// lines.
        /// </summary>
        void FitDestinationHeight()
        {
            if (IsDisposed || destinationFileTextEdit == null)
                return;
            int line = Font.Height;
            // The minimum is the larger of 40 logical pixels and two lines plus 6. Example: a font
            // height of 15 at 96 DPI gives max(40, 36) = 40.
            int minimum = Math.Max(LogicalToDeviceUnits(40), line * 2 + LogicalToDeviceUnits(6));
            int target = minimum;
            // Measures against the client width minus 14 logical pixels. A zero or negative
            // result, or empty text, keeps the minimum height.
            int width = destinationFileTextEdit.ClientSize.Width - LogicalToDeviceUnits(14);
            if (width > 0 && !string.IsNullOrEmpty(destinationFileTextEdit.Text))
            {
                int textHeight = TextRenderer.MeasureText(destinationFileTextEdit.Text, Font, new Size(width, 0), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Height;
                // Clamps the text height plus 8 between the minimum and four lines plus 8.
                // Example: with a font height of 15, three wrapped lines (45) give 53, and any
                // longer path is capped at 68.
                target = Math.Min(Math.Max(minimum, textHeight + LogicalToDeviceUnits(8)), line * 4 + LogicalToDeviceUnits(8));
            }
            // The minimum size and the height are assigned only on change. Each assignment can
            // raise SizeChanged, which calls this method again.
            if (destinationFileTextEdit.MinimumSize.Height != target)
                destinationFileTextEdit.MinimumSize = new Size(0, target);
            if (destinationFileTextEdit.Height != target)
                destinationFileTextEdit.Height = target;
        }
        /// <summary>
        /// Last export folder, stored under a fixed key. On first use it falls back to the user's
        /// Documents folder; "as string" yields null if the stored value is not a string.
        /// </summary>
        string InitialFolderPath
        {
            get { return PersistanceHelper.RestoreValue("LastAttachmentExportFolderPath", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) as string; }
            set { PersistanceHelper.SaveValue("LastAttachmentExportFolderPath", value); }
        }

        /// <summary>
        /// Re-evaluates AllowNext, which depends on the typed path existing on disk.
        /// </summary>
        void destinationFileTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Wired to createChildFoldersCheckEdit.CheckedChanged in InitializeComponent.
        /// </summary>
        void openFileAfterGeneratingCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Restores the stored last folder. This is ignored while the form is busy or after an
        /// export has completed, when the inputs are locked.
        /// </summary>
        void buttonDecorateSimpleAutomatically_Click(object sender, EventArgs e)
        {
            if (_exportBinding || _exportRunning || _openingFolder || _exportCompleted) return;
            destinationFileTextEdit.Text = InitialFolderPath;
            UpdateUI();
        }

        void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (_exportBinding || _exportRunning || _openingFolder || _exportCompleted) return;
            // While the modal folder dialog is open, _exportBinding makes FormClosing, the TestRun
            // setter and the wizard buttons refuse to act. The finally block clears the flag even
            // when the dialog is cancelled.
            _exportBinding = true;
            UpdateUI();
            try
            {
                var selected = ChooseAttachmentExportFolder(InitialFolderPath);
                if (selected == null)
                    return;
                // Only a confirmed selection is stored; cancelling leaves both the stored folder
                // and the text unchanged.
                InitialFolderPath = selected;
                destinationFileTextEdit.Text = selected;
            }
            finally
            {
                _exportBinding = false;
                UpdateUI();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // In design mode nothing is loaded and the folder is not filled in.
            if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
                return;
            // Filling the controls raises EditValueChanged and UpdateUI. With _exportBinding set,
            // those calls keep the inputs disabled until the finally block runs UpdateUI in the
            // idle state.
            _exportBinding = true;
            try
            {
                InitiallyFillLists();
                FillItemToControls();
                // Passes the default size 560×438 and RestoreState as the restore callback, then
                // centres the form and rescales the controls for the resulting font.
                WizardOriginalSize.Load(this, typeof(TestRunAttachmentsExportWizardForm), new Size(560, 438), () => RestoreState());
                CenterToParent();
                UpdateAttachmentExportMetrics();
            }
            finally
            {
                _exportBinding = false;
                UpdateUI();
            }
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            destinationFileTextEdit.Text = InitialFolderPath;
        }

        /// <summary>
        /// Closing is refused during any busy phase. After a successful export the form reports OK
        /// even when closed from the title bar; the checkbox state is stored in every case.
        /// </summary>
        private void TestRunAttachmentsExportWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_exportBinding || _exportRunning || _openingFolder)
            {
                e.Cancel = true;
                return;
            }
            if (_exportCompleted)
                DialogResult = DialogResult.OK;
            PersistState();
        }

        protected override void PersistState()
        {
            base.PersistState();
            PersistanceHelper.SaveValue("testRunAttachmentsExportWizardForm.createChildFoldersCheckEdit.Checked",
                createChildFoldersCheckEdit.Checked);
        }

        protected override bool RestoreState()
        {
            var result = base.RestoreState();
            // The current Checked value is the default when nothing has been stored yet;
            // ConvertHelper.ToBoolean converts the stored object.
            createChildFoldersCheckEdit.Checked = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("testRunAttachmentsExportWizardForm.createChildFoldersCheckEdit.Checked",
                createChildFoldersCheckEdit.Checked));
            return result;
        }
        public TestRunAttachmentsExportWizardForm()
        {
            // This call is required by the designer.
            InitializeComponent();
            // Must follow InitializeComponent, because it moves the controls that method creates
            // into table layouts.
            InitializeAttachmentExportLayout();
            UpdateUI();
        }


        /// <summary>
        /// Hidden from the designer and property grid; the getter is private, so callers can only
        /// assign a run.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
        public TestRun TestRun
        {
            private get { return _testRun; }
            set
            {
                // Rebinding is refused mid-operation so a running or just-finished export is not
                // reset underneath its own handlers.
                if (_exportBinding || _exportRunning || _openingFolder) throw new InvalidOperationException("Cannot rebind attachment export while selecting a folder, exporting or opening the result.");
                _testRun = value;
                // Assigning a run, including the same one again, clears any earlier result or
                // error and returns to the start page, so the form can be reused.
                ResetAttachmentExportOutcome();
                wizardControl.SelectedPage = startWizardPage;
                UpdateUI();
            }
        }

        public override void UpdateUI()
        {
            // Returns when the form is disposed or disposing, before the designer has created the
            // wizard, or when UpdateUI is already running on this call path.
            if (IsDisposed || Disposing || wizardControl == null || _updatingExportUi) return;
            _updatingExportUi = true;
            try
            {
            base.UpdateUI();
            bool idle = !_exportBinding && !_exportRunning && !_openingFolder;
            // True only when the form is idle and no export has completed, so the inputs stay
            // locked once a result exists.
            bool afterAttempt = idle && !_exportCompleted;
            destinationFileTextEdit.Enabled = createChildFoldersCheckEdit.Enabled = buttonBrowse.Enabled = buttonDecorateSimpleAutomatically.Enabled = afterAttempt;
            // Next requires a bound run and an existing directory after trimming; empty text fails
            // Directory.Exists.
            startWizardPage.AllowNext = afterAttempt && TestRun != null && Directory.Exists(destinationFileTextEdit.Text.Trim());
            progressWizardPage.AllowBack = progressWizardPage.AllowNext = false;
            // Cancel becomes unavailable once cancellation has been requested, so a second request
            // cannot be made.
            progressWizardPage.AllowCancel = !_exportCancellationRequested;
            errorOccurredWizardPage.AllowNext = false;
            // Back on the error page is the way back to the start page, or the retry for opening
            // the folder after a completed export. It is therefore allowed only when idle.
            errorOccurredWizardPage.AllowBack = idle;
            successWizardPage.AllowBack = successWizardPage.AllowNext = false;
            // The details drop-down is useful only when an exception has been recorded.
            optionsButton.Enabled = idle && _exception != null;
            }
            finally
            {
                _updatingExportUi = false;
            }
        }

        /// <summary>
        /// Clears only the result of the last attempt; the busy flags and the inputs are left as
        /// they are.
        /// </summary>
        void ResetAttachmentExportOutcome()
        {
            _exception = null;
            _completedFolder = null;
            _exportCompleted = _exportCancellationRequested = false;
            errorTextMemoEdit.Text = string.Empty;
            DialogResult = DialogResult.None;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestRunAttachmentsExportWizardForm));
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
            progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            startWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            buttonDecorateSimpleAutomatically = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            destinationFileTextEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            createChildFoldersCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            buttonBrowse = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            progressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            progressLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)wizardControl).BeginInit();
            wizardControl.SuspendLayout();
            startWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)destinationFileTextEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)createChildFoldersCheckEdit.Properties).BeginInit();
            errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).BeginInit();
            progressWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)progressBarControl.Properties).BeginInit();
            successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            SuspendLayout();
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { detailedErrorsButton });
            barManager.MaxItemId = 5;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Manager = barManager;
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
            detailedErrorsButton.Id = 0;
            detailedErrorsButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex")));
            detailedErrorsButton.Name = "detailedErrorsButton";
            detailedErrorsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(detailedErrorsButton_ItemClick);
            // 
            // optionsPopupMenu
            // 
            optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(detailedErrorsButton) });
            optionsPopupMenu.Manager = barManager;
            optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // progressBackgroundWorker
            // 
            progressBackgroundWorker.WorkerReportsProgress = true;
            progressBackgroundWorker.WorkerSupportsCancellation = true;
            progressBackgroundWorker.DoWork += progressBackgroundWorker_DoWork;
            progressBackgroundWorker.ProgressChanged += progressBackgroundWorker_ProgressChanged;
            progressBackgroundWorker.RunWorkerCompleted += progressBackgroundWorker_RunWorkerCompleted;
            // 
            // wizardControl
            // 
            wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            wizardControl.AllowTransitionAnimation = false;
            wizardControl.Controls.Add(startWizardPage);
            wizardControl.Controls.Add(errorOccurredWizardPage);
            wizardControl.Controls.Add(progressWizardPage);
            wizardControl.Controls.Add(successWizardPage);
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] { startWizardPage, progressWizardPage, errorOccurredWizardPage, successWizardPage });
            wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            wizardControl.SelectedPageChanged += wizardControl_SelectedPageChanged;
            wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
            wizardControl.CancelClick += wizardControl_CancelClick;
            wizardControl.NextClick += wizardControl_NextClick;
            wizardControl.PrevClick += wizardControl_PrevClick;
            wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
            // 
            // startWizardPage
            // 
            startWizardPage.Controls.Add(buttonDecorateSimpleAutomatically);
            startWizardPage.Controls.Add(destinationFileTextEdit);
            startWizardPage.Controls.Add(createChildFoldersCheckEdit);
            startWizardPage.Controls.Add(buttonBrowse);
            startWizardPage.Controls.Add(myLabelControl1);
            startWizardPage.Controls.Add(labelControl1);
            startWizardPage.Name = "startWizardPage";
            resources.ApplyResources(startWizardPage, "startWizardPage");
            // 
            // buttonDecorateSimpleAutomatically
            // 
            resources.ApplyResources(buttonDecorateSimpleAutomatically, "buttonDecorateSimpleAutomatically");
            buttonDecorateSimpleAutomatically.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDecorateSimpleAutomatically.Appearance.Font")));
            buttonDecorateSimpleAutomatically.Appearance.Options.UseFont = true;
            buttonDecorateSimpleAutomatically.Name = "buttonDecorateSimpleAutomatically";
            buttonDecorateSimpleAutomatically.WantDrawFocusRectangle = true;
            buttonDecorateSimpleAutomatically.Click += buttonDecorateSimpleAutomatically_Click;
            // 
            // destinationFileTextEdit
            // 
            resources.ApplyResources(destinationFileTextEdit, "destinationFileTextEdit");
            destinationFileTextEdit.Name = "destinationFileTextEdit";
            destinationFileTextEdit.Properties.AcceptsReturn = false;
            destinationFileTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("destinationFileTextEdit.Properties.Appearance.Font")));
            destinationFileTextEdit.Properties.Appearance.Options.UseFont = true;
            destinationFileTextEdit.Properties.NullValuePrompt = resources.GetString("destinationFileTextEdit.Properties.NullValuePrompt");
            destinationFileTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.Focused;
            destinationFileTextEdit.EditValueChanged += destinationFileTextEdit_EditValueChanged;
            // 
            // createChildFoldersCheckEdit
            // 
            resources.ApplyResources(createChildFoldersCheckEdit, "createChildFoldersCheckEdit");
            createChildFoldersCheckEdit.Name = "createChildFoldersCheckEdit";
            createChildFoldersCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("createChildFoldersCheckEdit.Properties.Appearance.Font")));
            createChildFoldersCheckEdit.Properties.Appearance.Options.UseFont = true;
            createChildFoldersCheckEdit.Properties.AutoWidth = true;
            createChildFoldersCheckEdit.Properties.Caption = resources.GetString("createChildFoldersCheckEdit.Properties.Caption");
            createChildFoldersCheckEdit.CheckedChanged += openFileAfterGeneratingCheckEdit_CheckedChanged;
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(buttonBrowse, "buttonBrowse");
            buttonBrowse.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonBrowse.Appearance.Font")));
            buttonBrowse.Appearance.Options.UseFont = true;
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.WantDrawFocusRectangle = true;
            buttonBrowse.Click += buttonBrowse_Click;
            // 
            // myLabelControl1
            // 
            myLabelControl1.Appearance.Font = (System.Drawing.Font)resources.GetObject("myLabelControl1.Appearance.Font");
            myLabelControl1.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
            myLabelControl1.Appearance.Options.UseFont = true;
            myLabelControl1.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(myLabelControl1, "myLabelControl1");
            myLabelControl1.Name = "myLabelControl1";
            // 
            // labelControl1
            // 
            labelControl1.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl1.Appearance.Font");
            labelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            // 
            // errorOccurredWizardPage
            // 
            errorOccurredWizardPage.AllowNext = false;
            errorOccurredWizardPage.Controls.Add(optionsButton);
            errorOccurredWizardPage.Controls.Add(errorTextMemoEdit);
            errorOccurredWizardPage.Controls.Add(barDockControl1);
            errorOccurredWizardPage.Controls.Add(barDockControl2);
            errorOccurredWizardPage.Controls.Add(barDockControl3);
            errorOccurredWizardPage.Controls.Add(barDockControl4);
            errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
            // 
            // optionsButton
            // 
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
            optionsButton.Appearance.Options.UseFont = true;
            optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            optionsButton.DropDownControl = optionsPopupMenu;
            optionsButton.ImageOptions.Image = null;
            optionsButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopRight;
            optionsButton.Name = "optionsButton";
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
            errorTextMemoEdit.Name = "errorTextMemoEdit";
            errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
            errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            errorTextMemoEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.Focused;
            // 
            // barDockControl1
            // 
            barDockControl1.CausesValidation = false;
            resources.ApplyResources(barDockControl1, "barDockControl1");
            barDockControl1.Manager = barManager;
            // 
            // barDockControl2
            // 
            barDockControl2.CausesValidation = false;
            resources.ApplyResources(barDockControl2, "barDockControl2");
            barDockControl2.Manager = barManager;
            // 
            // barDockControl3
            // 
            barDockControl3.CausesValidation = false;
            resources.ApplyResources(barDockControl3, "barDockControl3");
            barDockControl3.Manager = barManager;
            // 
            // barDockControl4
            // 
            barDockControl4.CausesValidation = false;
            resources.ApplyResources(barDockControl4, "barDockControl4");
            barDockControl4.Manager = barManager;
            // 
            // progressWizardPage
            // 
            progressWizardPage.AllowBack = false;
            progressWizardPage.AllowNext = false;
            progressWizardPage.Controls.Add(progressBarControl);
            progressWizardPage.Controls.Add(progressLabel);
            progressWizardPage.Name = "progressWizardPage";
            resources.ApplyResources(progressWizardPage, "progressWizardPage");
            // 
            // progressBarControl
            // 
            resources.ApplyResources(progressBarControl, "progressBarControl");
            progressBarControl.Name = "progressBarControl";
            // 
            // progressLabel
            // 
            progressLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("progressLabel.Appearance.Font");
            progressLabel.Appearance.Options.UseFont = true;
            resources.ApplyResources(progressLabel, "progressLabel");
            progressLabel.Name = "progressLabel";
            // 
            // successWizardPage
            // 
            successWizardPage.AllowBack = false;
            successWizardPage.AllowCancel = false;
            successWizardPage.AllowNext = false;
            successWizardPage.Controls.Add(labelControl6);
            successWizardPage.Controls.Add(pictureBox1);
            successWizardPage.Name = "successWizardPage";
            resources.ApplyResources(successWizardPage, "successWizardPage");
            // 
            // labelControl6
            // 
            resources.ApplyResources(labelControl6, "labelControl6");
            labelControl6.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl6.Appearance.Font");
            labelControl6.Appearance.Options.UseFont = true;
            labelControl6.Appearance.Options.UseTextOptions = true;
            labelControl6.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelControl6.Name = "labelControl6";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.BackColor = Color.Transparent;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // panelControl1
            // 
            panelControl1.Appearance.BackColor = Color.Transparent;
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(wizardControl);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // TestRunAttachmentsExportWizardForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TestRunAttachmentsExportWizardForm";
            ShowInTaskbar = false;
            FormClosing += TestRunAttachmentsExportWizardForm_FormClosing;
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).EndInit();
            ((System.ComponentModel.ISupportInitialize)wizardControl).EndInit();
            wizardControl.ResumeLayout(false);
            startWizardPage.ResumeLayout(false);
            startWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)destinationFileTextEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)createChildFoldersCheckEdit.Properties).EndInit();
            errorOccurredWizardPage.ResumeLayout(false);
            errorOccurredWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).EndInit();
            progressWizardPage.ResumeLayout(false);
            progressWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)progressBarControl.Properties).EndInit();
            successWizardPage.ResumeLayout(false);
            successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Rebuilds the wizard pages as table rows through the WizardPageLayout helpers, replacing
        /// the designer's fixed positions.
        /// </summary>
        private void InitializeAttachmentExportLayout()
        {
            panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
            foreach (DevExpress.XtraWizard.BaseWizardPage page in wizardControl.Pages) page.Padding = Padding.Empty;

            attachmentExportTablePanel = WizardPageLayout.CreateTable(startWizardPage, true);
            WizardPageLayout.AddRow(attachmentExportTablePanel, labelControl1, false);
            WizardPageLayout.AddRow(attachmentExportTablePanel, destinationFileTextEdit, false);
            destinationFileTextEdit.Properties.WordWrap = true;
            // Holds both folder buttons. AutoSize with wrapping lets FitActionRow shrink the panel
            // to a multi-line width.
            var actions = new FlowLayoutPanel { Name = "attachmentExportFolderActions", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = true, FlowDirection = FlowDirection.LeftToRight, Padding = Padding.Empty };
            foreach (var button in new[] { buttonBrowse, buttonDecorateSimpleAutomatically })
            {
                // Each button's TabIndex is the panel's child count before it is added: Browse
                // gets 0 and the default-folder button gets 1.
                WizardPageLayout.ConfigureButton(button); button.Dock = DockStyle.None; button.Anchor = AnchorStyles.Top | AnchorStyles.Left; button.Margin = new Padding(0, 0, 8, 4); button.TabIndex = actions.Controls.Count; actions.Controls.Add(button);
            }
            // Two columns: a fixed 100 for the hint label and a relative one for the buttons. The
            // second row exists so the buttons can drop below the label.
            var folderRow = new DevExpress.Utils.Layout.TablePanel { Name = "attachmentExportHintRow", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = Padding.Empty };
            folderRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 100));
            folderRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 1));
            folderRow.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1));
            folderRow.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1));
            WizardPageLayout.PlaceControl(folderRow, myLabelControl1, 0, 0);
            myLabelControl1.Anchor = AnchorStyles.Left;
            WizardPageLayout.PlaceControl(folderRow, actions, 0, 1);
            WizardPageLayout.AddRow(attachmentExportTablePanel, folderRow, false);
            WizardPageLayout.AlignActionsRight(actions);
            HookAttachmentExportActionRow(folderRow, actions);
            // Recomputes the memo height whenever the path or the memo's width changes.
            destinationFileTextEdit.TextChanged += (_, _) => FitDestinationHeight();
            destinationFileTextEdit.SizeChanged += (_, _) => FitDestinationHeight();
            WizardPageLayout.AddRow(attachmentExportTablePanel, createChildFoldersCheckEdit, false);

            var progressTable = WizardPageLayout.CreateTable(progressWizardPage, true);
            WizardPageLayout.AddRow(progressTable, progressBarControl, false);
            WizardPageLayout.AddRow(progressTable, progressLabel, false);
            var errorTable = WizardPageLayout.CreateTable(errorOccurredWizardPage, false);
            WizardPageLayout.AddRow(errorTable, errorTextMemoEdit, true);
            errorTextMemoEdit.Properties.ReadOnly = true;
            WizardPageLayout.AddRow(errorTable, optionsButton, false);
            WizardPageLayout.ConfigureButton(optionsButton);
            optionsButton.ImageOptions.Image = null;
            optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            var successTable = WizardPageLayout.CreateTable(successWizardPage, true);
            successTable.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.Relative, 1));
            successTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1));
            WizardPageLayout.PlaceControl(successTable, pictureBox1, 0, 0);
            WizardPageLayout.ConfigurePicture(pictureBox1);
            WizardPageLayout.PlaceControl(successTable, labelControl6, 0, 1);
            // The form's minimum size is recomputed when the wizard resizes or the page changes.
            wizardControl.SizeChanged += (_, _) => QueueAttachmentExportMinimum();
            wizardControl.SelectedPageChanged += (_, _) => QueueAttachmentExportMinimum();
            // Set only here, so metric and minimum-size updates triggered earlier, for example by
            // font changes during InitializeComponent, do nothing until the tables exist.
            _exportLayoutReady = true;
            UpdateAttachmentExportMetrics();
        }

        /// <summary>
        /// Pushes the form font down to every control under the panel. It sets the control Font and
        /// also the DevExpress appearance font with UseFont, since those editors and labels draw
        /// with the appearance font.
        /// </summary>
        void UpdateAttachmentExportMetrics()
        {
            void Apply(Control parent)
            {
                foreach (Control child in parent.Controls)
                {
                    child.Font = Font;
                    if (child is DevExpress.XtraEditors.BaseEdit edit) { edit.Properties.Appearance.Font = Font; edit.Properties.Appearance.Options.UseFont = true; }
                    if (child is DevExpress.XtraEditors.LabelControl text) { text.Appearance.Font = Font; text.Appearance.Options.UseFont = true; }
                    Apply(child);
                }
            }
            if (!_exportLayoutReady || IsDisposed) return;
            Apply(panelControl1);
            FitDestinationHeight();
            // The progress bar is at least 24 logical pixels or one line of text tall, whichever
            // is larger.
            progressBarControl.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(24), Font.Height));
            // Padding of 12 by 4 logical pixels, scaled to the current DPI, for all three buttons.
            foreach (var button in new DevExpress.XtraEditors.SimpleButton[] { buttonBrowse, buttonDecorateSimpleAutomatically, optionsButton }) button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
            QueueAttachmentExportMinimum();
        }

        /// <summary>
        /// _exportMinimumQueued folds repeated requests into one posted callback until that
        /// callback runs.
        /// </summary>
        bool _exportLayoutReady, _exportMinimumQueued;
        void QueueAttachmentExportMinimum()
        {
            // BeginInvoke needs a window handle, so calls before the handle exists are dropped.
            if (_exportMinimumQueued || !_exportLayoutReady || !IsHandleCreated || IsDisposed) return;
            _exportMinimumQueued = true;
            // Posted to the message queue so it runs after the current layout pass has finished.
            BeginInvoke(new Action(() =>
            {
                try
                {
                    if (IsDisposed || !Visible || wizardControl.SelectedPage == null) return;
                    var client = DialogTableLayout.ResourceClientDevice(this, typeof(TestRunAttachmentsExportWizardForm), new Size(560, 438));
                    // The minimum client size takes its width from the resource client size and
                    // its height from the larger of the resource height and ten lines plus 170
                    // logical pixels. Example: font height 15 at 96 DPI gives 320.
                    // SizeFromClientSize then adds the frame and caption.
                    var minimum = SizeFromClientSize(new Size(client.Width, Math.Max(client.Height, Font.Height * 10 + LogicalToDeviceUnits(170))));
                    if (MinimumSize != minimum) MinimumSize = minimum;
                }
                finally { _exportMinimumQueued = false; }
            }));
        }
        /// <summary>
        /// Font and DPI changes re-run the metrics, which also re-queues the minimum size.
        /// </summary>
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); UpdateAttachmentExportMetrics(); }
        protected override void OnDpiChanged(DpiChangedEventArgs e) { base.OnDpiChanged(e); UpdateAttachmentExportMetrics(); }

        private void wizardControl_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
        {
            UpdateUI();
        }

        private void wizardControl_SelectedPageChanging(object sender, DevExpress.XtraWizard.WizardPageChangingEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Handled stops the wizard's own page navigation; only the start page's Next starts an
        /// export.
        /// </summary>
        private void wizardControl_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            e.Handled = true;
            if (e.Page == startWizardPage) process();
        }

        private void wizardControl_PrevClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            e.Handled = true;
            // Back acts only on the error page and only when idle. After a completed export it
            // retries opening the folder; otherwise it returns to the start page so the inputs can
            // be changed.
            if (_exportRunning || _exportBinding || _openingFolder || e.Page != errorOccurredWizardPage) return;
            if (_exportCompleted)
                TryOpenCompletedAttachmentExport();
            else
            {
                wizardControl.SelectedPage = startWizardPage;
                UpdateUI();
            }
        }

        private void wizardControl_CancelClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The wizard's own cancel is always suppressed, and this handler decides what happens.
            e.Cancel = true;
            if (_exportBinding || _openingFolder) { DialogResult = DialogResult.None; return; }
            if (_exportRunning)
            {
                DialogResult = DialogResult.None;
                // Asks for confirmation only once per export.
                if (_exportCancellationRequested || !ConfirmAttachmentExportCancellation()) return;
                // Checked again because the worker can finish while the confirmation box is open,
                // and RunWorkerCompleted runs on the UI thread.
                if (!_exportRunning || IsDisposed) return;
                _exportCancellationRequested = true;
                progressBackgroundWorker.CancelAsync();
                // The pending-cancellation text replaces the progress text; ProgressChanged stops
                // overwriting it once _exportCancellationRequested is set.
                progressLabel.Text = new System.ComponentModel.ComponentResourceManager(typeof(TestRunAttachmentsExportWizardForm)).GetString("CancellationPendingText");
                WizardPageLayout.SetAutoRowVisible(progressLabel, true);
                UpdateUI();
            }
            else
            {
                // When idle, Cancel closes the form, reporting OK if an export completed.
                DialogResult = _exportCompleted ? DialogResult.OK : DialogResult.Cancel;
                Close();
            }
        }

        private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Shows the full trace of the stored exception, and only when no export or folder
            // opening is running.
            if (_exception != null && !_exportRunning && !_openingFolder) ShowAttachmentExportDetails(_exception, detailedErrorsButton.Caption);
        }

        private void wizardControl_CustomizeCommandButtons(object sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
        {
            e.FinishButton.Visible = false;
            // Finish is never shown. Cancel is disabled while the folder dialog or the shell open
            // runs, and after a cancel request while exporting.
            e.CancelButton.Button.Enabled = !_exportBinding && !_openingFolder && (!_exportRunning || !_exportCancellationRequested);
            if (e.Page == startWizardPage)
            {
                startWizardPage.AllowBack = false;
                WizardPageLayout.ShowDisabledBack(e);
                e.NextButton.Text = Resources.SR_Start;
            }
            else if (e.Page == progressWizardPage)
            {
                e.NextButton.Visible = e.PrevButton.Visible = false;
            }
            else if (e.Page == errorOccurredWizardPage)
            {
                e.NextButton.Visible = false;
                if (_exportCompleted)
                {
                    // After a completed export, an error can only come from opening the folder, so
                    // Back becomes a retry and Cancel becomes Close.
                    e.PrevButton.Text = new System.ComponentModel.ComponentResourceManager(typeof(TestRunAttachmentsExportWizardForm)).GetString("RetryOpenFolderText");
                    e.CancelButton.Text = Resources.SR_Close;
                }
            }
            else if (e.Page == successWizardPage)
            {
                e.CancelButton.Visible = true;
                e.CancelButton.Text = Resources.SR_Close;
                e.NextButton.Visible = e.PrevButton.Visible = false;
            }
        }

        protected virtual string ChooseAttachmentExportFolder(string initial)
        {
            using var dialog = new FolderBrowserDialog { SelectedPath = initial };
            // Returns null when the dialog is not confirmed.
            return dialog.ShowDialog(this) == DialogResult.OK ? dialog.SelectedPath : null;
        }

        /// <summary>
        /// Called from DoWork on the worker thread, so it must not touch controls. It returns the
        /// full folder path reported by the controller's export state.
        /// </summary>
        protected virtual string ExecuteAttachmentExport(TestRun run, string folder, bool childFolders, Cancelable cancel)
        {
            var controller = new TestRunAttachmentsExportController();
            var state = controller.Export(cancel, new ExportInfos { TestRun = run, BaseFolderPath = folder, CreateChildFoldersForTestUnits = childFolders });
            return state.FullFolderPath;
        }

        protected virtual void OpenAttachmentExportFolder(string folder) => Process.Start(new ProcessStartInfo { FileName = folder, UseShellExecute = true });
        protected virtual void ShowAttachmentExportDetails(Exception error, string caption)
        {
            using var dialog = new TextBoxForm(); dialog.Initialize(false, Logger.MakeTraceMessage(error), caption); dialog.ShowDialog(this);
        }
        /// <summary>
        /// Asks yes/no with No as the default; only Yes confirms the cancel.
        /// </summary>
        protected virtual bool ConfirmAttachmentExportCancellation() => ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation { Owner = this, Text = Resources.SR_ConfirmCancelCopying, Caption = AppVersionInfo.AppName, Buttons = MessageBoxButtons.YesNo, Icon = MessageBoxIcon.Question, DefaultButton = MessageBoxDefaultButton.Button2 }) == DialogResult.Yes;

        /// <summary>
        /// Copy of the inputs taken on the UI thread, so the worker never reads controls.
        /// </summary>
        sealed record ExportAttempt(TestRun Run, string Folder, bool ChildFolders);

        void process()
        {
            // Refreshes AllowNext first, so a folder deleted since the last update or an unbound
            // run stops the start.
            UpdateUI();
            if (!startWizardPage.AllowNext || progressBackgroundWorker.IsBusy) return;
            var request = new ExportAttempt(TestRun, destinationFileTextEdit.Text.Trim(), createChildFoldersCheckEdit.Checked);
            // Runs after the request is captured; it clears only outcome state, not the inputs.
            ResetAttachmentExportOutcome();
            progressLabel.Text = new System.ComponentModel.ComponentResourceManager(typeof(TestRunAttachmentsExportWizardForm)).GetString("progressLabel.Text");
            WizardPageLayout.SetAutoRowVisible(progressLabel, true);
            _exportRunning = true;
            wizardControl.SelectedPage = progressWizardPage;
            UpdateUI();
            // If the worker cannot start, the running state and the page are rolled back and the
            // exception is rethrown.
            try { progressBackgroundWorker.RunWorkerAsync(request); }
            catch { _exportRunning = false; wizardControl.SelectedPage = startWizardPage; UpdateUI(); throw; }
        }

        private void progressBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var worker = (System.ComponentModel.BackgroundWorker)sender;
            // A cancel requested before the work began is reported as Cancelled without exporting.
            if (worker.CancellationPending) { e.Cancel = true; return; }
            var job = (ExportAttempt)e.Argument;
            e.Result = ExecuteAttachmentExport(job.Run, job.Folder, job.ChildFolders, CancelHelper.ToCancelable(worker));
        }

        private void progressBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Only string progress states are shown. After a cancel request they are ignored so
            // the pending text stays visible, and an empty message hides the label row.
            if (IsDisposed || !_exportRunning || _exportCancellationRequested || e.UserState is not string message)
                return;
            progressLabel.Text = message;
            WizardPageLayout.SetAutoRowVisible(progressLabel, message.Length > 0);
        }

        private void progressBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cleared before anything else: FormClosing and TryOpenCompletedAttachmentExport both
            // refuse to act while _exportRunning is set.
            _exportRunning = false;
            if (IsDisposed) return;
            // Cancellation arrives either as the worker's Cancelled flag or as an
            // OperationCanceledException thrown by the export; both close the form with Cancel.
            if (e.Cancelled || e.Error is OperationCanceledException)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.Error != null)
                ShowAttachmentExportError(e.Error);
            else
            {
                _completedFolder = (string)e.Result;
                _exportCompleted = true;
                TryOpenCompletedAttachmentExport();
            }
        }

        void ShowAttachmentExportError(Exception error)
        {
            _exception = error;
            // After a completed export the message names the folder that could not be opened;
            // otherwise it is the export error itself.
            errorTextMemoEdit.Text = _exportCompleted
                ? string.Format(new System.ComponentModel.ComponentResourceManager(typeof(TestRunAttachmentsExportWizardForm)).GetString("OpenFolderFailedText"), _completedFolder, error.GetMessageIntelligent())
                : error.GetMessageIntelligent();
            wizardControl.SelectedPage = errorOccurredWizardPage;
            UpdateUI();
        }

        void TryOpenCompletedAttachmentExport()
        {
            // Only a completed export with no busy phase can open the folder.
            if (!_exportCompleted || _openingFolder || _exportRunning || _exportBinding) return;
            _openingFolder = true;
            // The success page is shown before the shell call, and _openingFolder blocks closing
            // while that call runs.
            wizardControl.SelectedPage = successWizardPage;
            UpdateUI();
            // On failure the error page offers a retry, and return skips the OK close. The finally
            // block still clears _openingFolder and updates the UI, which enables Back on the
            // error page.
            try { OpenAttachmentExportFolder(_completedFolder); }
            catch (Exception ex) { LogCentral.Current.LogError("Opening the completed test-run attachment export folder failed.", ex); ShowAttachmentExportError(ex); return; }
            finally { _openingFolder = false; UpdateUI(); }
            DialogResult = DialogResult.OK; Close();
        }

        #endregion
    }
}
