/*
 * Runs a modal wizard in which the user checks planned test cases of a test plan, picks a
 * synchronization kind and starts a TestCaseSynchronizer on a BackgroundWorker. CheckShow loads
 * the candidate cases behind a cancellable progress window, Initialize binds a copy of them to the
 * grid, and OnLoad attaches the check-mark selection and fills the kind combo. A set of flags
 * (ready, binding, running, cancellation requested, accepted) is shared by every handler:
 * DoUpdateUI turns them into enabled controls and page navigation, and the close, cancel and
 * rebind paths check them. doSynchronize captures the inputs on the UI thread as a
 * WorkerInformation, DoWork runs the synchronization, and RunWorkerCompleted closes the dialog,
 * shows the error page or shows the skipped-cases notice. The layout code gives each page a table
 * and keeps the form's minimum size in step with font, DPI, page and size changes, queuing at most
 * one recalculation at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.General.UIUpdating;
using SybeNix.AppVersion;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.ThreadPooling;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace SybeNix.Main.TestPlansAndRuns.TestPlans
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// DialogResult becomes OK only after a run that ended without an error. The error and success
    /// pages are never reached through Next; RunWorkerCompleted selects them in code.
    /// </summary>
    public class SynchronizeTestCasesWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// The combo displays the enum description through ToString.
        /// </summary>
        private sealed class ComboWrapper
        {
            public ComboWrapper(TestCaseSynchronizeKind kind) => Kind = kind;
            public TestCaseSynchronizeKind Kind { get; }
            public override string ToString() => StringHelper.GetEnumDescription(Kind, true);
        }

        /// <summary>
        /// Inputs for one run, captured on the UI thread and handed to the worker as its argument.
        /// </summary>
        protected sealed record WorkerInformation(
            TestPlan Plan,
            Project? Project,
            PlannedTestCaseCollection PlannedTestCases,
            TestCaseSynchronizeKind Kind);

        #region Fields

        /// <summary>
        /// Set only by Initialize. Start needs the ready flag, which only Initialize sets, so
        /// doSynchronize never sees the null placeholder.
        /// </summary>
        private TestPlan _testPlan = null!;
        /// <summary>
        /// Holds the error of the last failed run. It enables the options drop-down and the details
        /// item, and it is cleared by Initialize and at the start of each run.
        /// </summary>
        private Exception? _exception;
        /// <summary>
        /// Created in the constructor outside design mode and attached to the grid view in OnLoad;
        /// before that, its View is null.
        /// </summary>
        private readonly GridCheckMarksSelection _selection = null!;
        /// <summary>
        /// Ready means Initialize succeeded; binding covers Initialize and the input capture in
        /// doSynchronize; running lasts from doSynchronize until RunWorkerCompleted; cancellation
        /// requested is set once per run; accepted marks a run that finished without error; the
        /// last flag is the reentrancy guard of DoUpdateUI.
        /// </summary>
        private bool _syncReady, _syncBinding, _syncRunning, _syncCancellationRequested, _syncAccepted, _updatingSyncUi;
        /// <summary>
        /// The layout flag blocks metric updates until InitializeSynchronizationLayout has built
        /// the tables. The queued flag marks a posted minimum-size pass that has not run yet.
        /// </summary>
        private bool _syncLayoutReady, _syncMinimumQueued;
        /// <summary>
        /// The chrome value caches the client height not taken by the grid, and 0 means not yet
        /// measured. The skipped count is written on the worker thread and read only after
        /// completion.
        /// </summary>
        private int _syncChrome, _skippedFrozenRunCases;
        /// <summary>
        /// Table of the test-case page, holding the grid row and the row with the selection
        /// buttons.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel syncSelectionTablePanel = null!;

        private System.ComponentModel.IContainer? components;
        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl = null!;
        private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage = null!;
        private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage = null!;
        private DevExpress.XtraWizard.CompletionWizardPage successWizardPage = null!;
        private DevExpress.XtraWizard.WizardPage progressWizardPage = null!;
        private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarControl = null!;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl progressLabel = null!;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton = null!;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit = null!;
        private DevExpress.XtraBars.PopupMenu optionsPopupMenu = null!;
        private DevExpress.XtraBars.BarButtonItem detailedErrorsButton = null!;
        private DevExpress.XtraBars.BarManager barManager = null!;
        private DevExpress.XtraBars.BarDockControl barDockControlTop = null!;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom = null!;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft = null!;
        private DevExpress.XtraBars.BarDockControl barDockControlRight = null!;
        /// <summary>
        /// Created with progress reporting and cancellation enabled. Its DoWork, ProgressChanged
        /// and RunWorkerCompleted handlers carry each run.
        /// </summary>
        private System.ComponentModel.BackgroundWorker progressBackgroundWorker = null!;
        private DevExpress.XtraWizard.WizardPage testCasesWizardPage = null!;
        private DevExpress.XtraWizard.WizardPage optionsWizardPage = null!;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1 = null!;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl6 = null!;
        private System.Windows.Forms.PictureBox pictureBox1 = null!;
        private SybeNix.Main.Helper.ExtendedControl.InformationLightUserControl informationLightUserControl1 = null!;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl3 = null!;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl testCasesGridControl = null!;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView testCasesGridView = null!;
        private DevExpress.XtraGrid.Columns.GridColumn testCaseGridColumn = null!;
        private DevExpress.XtraGrid.Columns.GridColumn pathGridColumn = null!;
        private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileExists = null!;
        private DevExpress.XtraGrid.Columns.GridColumn nonVisibleSizeNumeric = null!;
        private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileChangeDate = null!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectNone = null!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectAll = null!;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit syncKindComboBoxEdit = null!;

        #endregion

        #region Constructors

        /// <summary>
        /// Binds a snapshot of the cases and the plan, clears the results of any earlier run and
        /// returns to the welcome page. It may be called again after loading, but both arguments
        /// must be non-null. PerformUpdateUI runs on entry and in the finally, so the controls are
        /// disabled while binding and afterwards show the outcome, including a failed bind.
        /// </summary>
        public void Initialize(TestPlan testPlan, PlannedTestCaseCollection ds)
        {
            // Rebinding is refused while data is being read or a run is active, because the grid
            // and selection are replaced below.
            if (_syncRunning || _syncBinding) throw new InvalidOperationException("Cannot rebind a synchronization wizard during loading or synchronization.");
            ArgumentNullException.ThrowIfNull(testPlan); ArgumentNullException.ThrowIfNull(ds);
            // The finally below clears the binding flag even when a later step throws, so a failed
            // bind never blocks closing.
            _syncBinding = true; _syncReady = false; PerformUpdateUI();
            try
            {
                // ToArray takes a snapshot, so later additions or removals in the caller's
                // collection do not reach the grid; the items themselves are shared with the
                // caller.
                PlannedTestCaseCollection source = new(ds.ToArray());
                // This check runs before the grid is touched, so a bad list leaves the old data
                // source in place. Because the ready flag was already cleared, the wizard stays
                // non-editable until a later successful call.
                if (source.Any(item => item is null)) throw new ArgumentException("Synchronization selection contains a null test case.", nameof(ds));
                // The selection gets its view only in OnLoad, so before loading there is nothing
                // to clear.
                if (_selection.View != null) _selection.ClearSelection(testCasesGridView);
                // The old check marks are cleared first, so no selection refers to rows of the
                // previous list once the new source is set.
                testCasesGridControl.DataSource = source;
                // Resets the outcome of an earlier run: the stored error, the accepted result and
                // the cancellation request.
                _testPlan = testPlan; _exception = null; _syncAccepted = _syncCancellationRequested = false;
                // The progress label's row stays hidden until a run reports text or a cancellation
                // is requested.
                errorTextMemoEdit.Text = progressLabel.Text = string.Empty; WizardPageLayout.SetAutoRowVisible(progressLabel, false);
                // The ready flag is set last, so it becomes true only when every earlier step
                // succeeded.
                wizardControl.SelectedPage = welcomeWizardPage; DialogResult = DialogResult.None; _syncReady = true;
            }
            finally { _syncBinding = false; PerformUpdateUI(); }
        }

        /// <summary>
        /// Lists one wrapper per distinct kind. Distinct drops enum members that share a numeric
        /// value, so such aliases appear once. OnLoad calls this, and a later refill keeps the
        /// chosen kind.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            // Captures the current kind before the items are replaced; it is null when nothing is
            // selected or the selected item is not a wrapper.
            TestCaseSynchronizeKind? selectedKind = (syncKindComboBoxEdit.SelectedItem as ComboWrapper)?.Kind;
            syncKindComboBoxEdit.Properties.Items.Clear();
            // For example, if the second distinct kind was selected before, IndexOf in the same
            // distinct array returns 1 and the second new item is selected again.
            foreach (TestCaseSynchronizeKind kind in Enum.GetValues<TestCaseSynchronizeKind>().Distinct()) syncKindComboBoxEdit.Properties.Items.Add(new ComboWrapper(kind));
            // Keeps the previous choice across a refill, otherwise the first kind. Items are added
            // in enum order, so the enum index equals the item index.
            syncKindComboBoxEdit.SelectedIndex = selectedKind is null ? 0 : Array.IndexOf(Enum.GetValues<TestCaseSynchronizeKind>().Distinct().ToArray(), selectedKind.Value);
        }

        /// <summary>
        /// Wiring that needs the runtime form happens here rather than in the constructor: the
        /// selection is attached to the grid view and its check column is moved to the front, then
        /// the lists and controls are filled, the saved size is restored and the form is centred.
        /// In design mode none of this runs, matching the null selection.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignModeHelper.IsDesignMode) return;
            // The selection handler only refreshes UI state, so Select all, Select none and Next
            // follow each check-mark change.
            _selection.SelectionChanged += selection_SelectionChanged; _selection.View = testCasesGridView; _selection.CheckMarkColumn.VisibleIndex = 0;
            InitiallyFillLists();
            FillItemToControls();
            WizardOriginalSize.Load(this, typeof(SynchronizeTestCasesWizardForm), new Size(548, 424), RestoreState);
            // The metrics update runs after the size is restored; with the handle created by now,
            // its minimum-size pass can be posted, which the constructor's call may not do.
            CenterToParent(); UpdateSynchronizationMetrics(); PerformUpdateUI();
        }

        /// <summary>
        /// Every close path arrives here, including the Close calls in the wizard handlers and the
        /// window's own close button, so all of them are blocked during loading or a run.
        /// </summary>
        private void SynchronizeTestCasesWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while data is read or a run is active. State is persisted only
            // when a close goes ahead.
            if (_syncRunning || _syncBinding) { e.Cancel = true; return; }
            PersistState();
        }

        /// <summary>
        /// Builds the controls, creates the selection outside design mode and builds the page
        /// tables.
        /// </summary>
        public SynchronizeTestCasesWizardForm()
        {
            InitializeComponent();
            // In design mode the selection stays null; DoUpdateUI and the metrics code check for
            // this.
            if (!DesignModeHelper.IsDesignMode) _selection = new GridCheckMarksSelection { WantClearSelectionOnClick = true };
            InitializeSynchronizationLayout();
            // Changing the kind re-evaluates Start, which needs a wrapper to be selected.
            syncKindComboBoxEdit.SelectedIndexChanged += (_, _) => PerformUpdateUI();
            PerformUpdateUI();
        }
        #endregion

        #region Override of base class

        public override void DoUpdateUI(UpdateUIInformation information)
        {
            // Returns early while the form is disposed, while the design-mode selection object is
            // missing, or during a nested call. Setting wizard flags can lead back into this
            // method, and the nested call is dropped.
            if (IsDisposed || Disposing || wizardControl == null || _selection == null || _updatingSyncUi) return;
            _updatingSyncUi = true;
            try
            {
                base.DoUpdateUI(information);
                // This one value gates every input control and the Back and Next buttons of the
                // first three pages.
                bool editable = _syncReady && !_syncBinding && !_syncRunning;
                testCasesGridControl.Enabled = syncKindComboBoxEdit.Enabled = editable;
                // For example, with 5 rows of which all 5 are checked, Select all is off; with
                // none checked, Select none and the test-case page's Next are both off.
                buttonSelectAll.Enabled = editable && _selection.SelectedCount < testCasesGridView.DataRowCount;
                buttonSelectNone.Enabled = editable && _selection.SelectedCount > 0;
                welcomeWizardPage.AllowNext = editable;
                testCasesWizardPage.AllowBack = editable; testCasesWizardPage.AllowNext = editable && _selection.SelectedCount > 0;
                // Depends on the test-case page result, so an empty selection also disables Start.
                optionsWizardPage.AllowBack = editable; optionsWizardPage.AllowNext = testCasesWizardPage.AllowNext && syncKindComboBoxEdit.SelectedItem is ComboWrapper;
                // The progress page never offers Back or Next; Cancel stays until a cancellation
                // has been requested.
                progressWizardPage.AllowBack = progressWizardPage.AllowNext = false; progressWizardPage.AllowCancel = !_syncCancellationRequested;
                // Back on the error page is allowed once nothing is running; PrevClick then jumps
                // to the options page.
                errorOccurredWizardPage.AllowBack = !_syncRunning && !_syncBinding; errorOccurredWizardPage.AllowNext = false;
                successWizardPage.AllowBack = successWizardPage.AllowNext = false;
                // The drop-down with the details item works only while an error is stored and no
                // run is active.
                optionsButton.Enabled = _exception != null && !_syncRunning;
            }
            finally { _updatingSyncUi = false; }
        }
        /// <summary>
        /// The component container holds the popup menu and the bar manager, which were created
        /// with it, so both are disposed here.
        /// </summary>
        protected override void Dispose(bool disposing) { if (disposing && components != null) components.Dispose(); base.Dispose(disposing); }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the pages and controls, applies the localized resources and wires the wizard,
        /// grid, button, menu, worker and FormClosing handlers. The order given to Pages is the
        /// order Next and Back walk: welcome, test cases, options, progress, error, success.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SynchronizeTestCasesWizardForm));
            this.wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            this.welcomeWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.informationLightUserControl1 = new SybeNix.Main.Helper.ExtendedControl.InformationLightUserControl();
            this.errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.progressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.progressLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.testCasesWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.buttonSelectNone = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonSelectAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.testCasesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.testCasesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.testCaseGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.pathGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.nonVisibleFileExists = new DevExpress.XtraGrid.Columns.GridColumn();
            this.nonVisibleSizeNumeric = new DevExpress.XtraGrid.Columns.GridColumn();
            this.nonVisibleFileChangeDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.optionsWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.syncKindComboBoxEdit = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.welcomeWizardPage.SuspendLayout();
            this.errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
            this.successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.progressWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).BeginInit();
            this.testCasesWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridView)).BeginInit();
            this.optionsWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.syncKindComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            this.wizardControl.AllowTransitionAnimation = false;
            this.wizardControl.Controls.Add(this.welcomeWizardPage);
            this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
            this.wizardControl.Controls.Add(this.successWizardPage);
            this.wizardControl.Controls.Add(this.progressWizardPage);
            this.wizardControl.Controls.Add(this.testCasesWizardPage);
            this.wizardControl.Controls.Add(this.optionsWizardPage);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.welcomeWizardPage,
            this.testCasesWizardPage,
            this.optionsWizardPage,
            this.progressWizardPage,
            this.errorOccurredWizardPage,
            this.successWizardPage});
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl_SelectedPageChanged);
            this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_CancelClick);
            this.wizardControl.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_FinishClick);
            this.wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_NextClick);
            this.wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_PrevClick);
            this.wizardControl.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(this.wizardControl_CustomizeCommandButtons);
            // 
            // welcomeWizardPage
            // 
            resources.ApplyResources(this.welcomeWizardPage, "welcomeWizardPage");
            this.welcomeWizardPage.Controls.Add(this.labelControl3);
            this.welcomeWizardPage.Controls.Add(this.informationLightUserControl1);
            this.welcomeWizardPage.Name = "welcomeWizardPage";
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Appearance.Options.UseTextOptions = true;
            this.labelControl3.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControl3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl3.Name = "labelControl3";
            // 
            // informationLightUserControl1
            // 
            resources.ApplyResources(this.informationLightUserControl1, "informationLightUserControl1");
            this.informationLightUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("informationLightUserControl1.Appearance.Font")));
            this.informationLightUserControl1.Appearance.Options.UseFont = true;
            this.informationLightUserControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.informationLightUserControl1.Name = "informationLightUserControl1";
            // 
            // errorOccurredWizardPage
            // 
            resources.ApplyResources(this.errorOccurredWizardPage, "errorOccurredWizardPage");
            this.errorOccurredWizardPage.Controls.Add(this.optionsButton);
            this.errorOccurredWizardPage.Controls.Add(this.errorTextMemoEdit);
            this.errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            // 
            // optionsButton
            // 
            resources.ApplyResources(this.optionsButton, "optionsButton");
            this.optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
            this.optionsButton.Appearance.Options.UseFont = true;
            this.optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            this.optionsButton.DropDownControl = this.optionsPopupMenu;
            this.optionsButton.ImageOptions.Image = null;
            this.optionsButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopRight;
            this.optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            this.optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.detailedErrorsButton)});
            this.optionsPopupMenu.Manager = this.barManager;
            this.optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(this.detailedErrorsButton, "detailedErrorsButton");
            this.detailedErrorsButton.Id = 0;
            this.detailedErrorsButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex")));
            this.detailedErrorsButton.ImageOptions.LargeImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.LargeImageIndex")));
            this.detailedErrorsButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("detailedErrorsButton.ImageOptions.SvgImage")));
            this.detailedErrorsButton.Name = "detailedErrorsButton";
            this.detailedErrorsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.detailedErrorsButton_ItemClick);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.detailedErrorsButton});
            this.barManager.MaxItemId = 5;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(this.errorTextMemoEdit, "errorTextMemoEdit");
            this.errorTextMemoEdit.Name = "errorTextMemoEdit";
            this.errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
            this.errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            this.errorTextMemoEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // successWizardPage
            // 
            resources.ApplyResources(this.successWizardPage, "successWizardPage");
            this.successWizardPage.Controls.Add(this.labelControl6);
            this.successWizardPage.Controls.Add(this.pictureBox1);
            this.successWizardPage.Name = "successWizardPage";
            // 
            // labelControl6
            // 
            resources.ApplyResources(this.labelControl6, "labelControl6");
            this.labelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl6.Appearance.Font")));
            this.labelControl6.Appearance.Options.UseFont = true;
            this.labelControl6.Appearance.Options.UseTextOptions = true;
            this.labelControl6.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl6.Name = "labelControl6";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // progressWizardPage
            // 
            resources.ApplyResources(this.progressWizardPage, "progressWizardPage");
            this.progressWizardPage.Controls.Add(this.progressBarControl);
            this.progressWizardPage.Controls.Add(this.progressLabel);
            this.progressWizardPage.Name = "progressWizardPage";
            // 
            // progressBarControl
            // 
            resources.ApplyResources(this.progressBarControl, "progressBarControl");
            this.progressBarControl.Name = "progressBarControl";
            this.progressBarControl.Properties.AutoHeight = ((bool)(resources.GetObject("progressBarControl.Properties.AutoHeight")));
            // 
            // progressLabel
            // 
            resources.ApplyResources(this.progressLabel, "progressLabel");
            this.progressLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("progressLabel.Appearance.Font")));
            this.progressLabel.Appearance.Options.UseFont = true;
            this.progressLabel.Name = "progressLabel";
            // 
            // testCasesWizardPage
            // 
            resources.ApplyResources(this.testCasesWizardPage, "testCasesWizardPage");
            this.testCasesWizardPage.Controls.Add(this.buttonSelectNone);
            this.testCasesWizardPage.Controls.Add(this.buttonSelectAll);
            this.testCasesWizardPage.Controls.Add(this.testCasesGridControl);
            this.testCasesWizardPage.Name = "testCasesWizardPage";
            // 
            // buttonSelectNone
            // 
            resources.ApplyResources(this.buttonSelectNone, "buttonSelectNone");
            this.buttonSelectNone.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectNone.Appearance.Font")));
            this.buttonSelectNone.Appearance.Options.UseFont = true;
            this.buttonSelectNone.Name = "buttonSelectNone";
            this.buttonSelectNone.WantDrawFocusRectangle = true;
            this.buttonSelectNone.Click += new System.EventHandler(this.buttonSelectNone_Click);
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectAll.Appearance.Font")));
            this.buttonSelectAll.Appearance.Options.UseFont = true;
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.WantDrawFocusRectangle = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // testCasesGridControl
            // 
            resources.ApplyResources(this.testCasesGridControl, "testCasesGridControl");
            // 
            // testCasesGridControl.EmbeddedNavigator
            // 
            this.testCasesGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("testCasesGridControl.EmbeddedNavigator.AccessibleDescription");
            this.testCasesGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("testCasesGridControl.EmbeddedNavigator.AccessibleName");
            this.testCasesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.testCasesGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.Anchor")));
            this.testCasesGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.BackgroundImage")));
            this.testCasesGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            this.testCasesGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.ImeMode")));
            this.testCasesGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.MaximumSize")));
            this.testCasesGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.TextLocation")));
            this.testCasesGridControl.EmbeddedNavigator.ToolTip = resources.GetString("testCasesGridControl.EmbeddedNavigator.ToolTip");
            this.testCasesGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("testCasesGridControl.EmbeddedNavigator.ToolTipIconType")));
            this.testCasesGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("testCasesGridControl.EmbeddedNavigator.ToolTipTitle");
            this.testCasesGridControl.MainView = this.testCasesGridView;
            this.testCasesGridControl.Name = "testCasesGridControl";
            this.testCasesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.testCasesGridView});
            // 
            // testCasesGridView
            // 
            resources.ApplyResources(this.testCasesGridView, "testCasesGridView");
            this.testCasesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.testCaseGridColumn,
            this.pathGridColumn,
            this.nonVisibleFileExists,
            this.nonVisibleSizeNumeric,
            this.nonVisibleFileChangeDate});
            this.testCasesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.testCasesGridView.GridControl = this.testCasesGridControl;
            this.testCasesGridView.Name = "testCasesGridView";
            this.testCasesGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.testCasesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.testCasesGridView.OptionsBehavior.Editable = false;
            this.testCasesGridView.OptionsCustomization.AllowFilter = false;
            this.testCasesGridView.OptionsCustomization.AllowGroup = false;
            this.testCasesGridView.OptionsDetail.EnableMasterViewMode = false;
            this.testCasesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.testCasesGridView.OptionsSelection.MultiSelect = true;
            this.testCasesGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;
            this.testCasesGridView.OptionsView.ShowGroupPanel = false;
            this.testCasesGridView.OptionsView.ShowIndicator = false;
            this.testCasesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.testCasesGridView_FocusedRowChanged);
            // 
            // testCaseGridColumn
            // 
            resources.ApplyResources(this.testCaseGridColumn, "testCaseGridColumn");
            this.testCaseGridColumn.FieldName = "TitleIntelligent";
            this.testCaseGridColumn.Name = "testCaseGridColumn";
            // 
            // pathGridColumn
            // 
            resources.ApplyResources(this.pathGridColumn, "pathGridColumn");
            this.pathGridColumn.FieldName = "PlannedTestUnitNumberedFullVisualPath";
            this.pathGridColumn.Name = "pathGridColumn";
            // 
            // nonVisibleFileExists
            // 
            resources.ApplyResources(this.nonVisibleFileExists, "nonVisibleFileExists");
            this.nonVisibleFileExists.FieldName = "FileExists";
            this.nonVisibleFileExists.Name = "nonVisibleFileExists";
            // 
            // nonVisibleSizeNumeric
            // 
            resources.ApplyResources(this.nonVisibleSizeNumeric, "nonVisibleSizeNumeric");
            this.nonVisibleSizeNumeric.FieldName = "FileSize";
            this.nonVisibleSizeNumeric.Name = "nonVisibleSizeNumeric";
            // 
            // nonVisibleFileChangeDate
            // 
            resources.ApplyResources(this.nonVisibleFileChangeDate, "nonVisibleFileChangeDate");
            this.nonVisibleFileChangeDate.FieldName = "FileChangeDate";
            this.nonVisibleFileChangeDate.Name = "nonVisibleFileChangeDate";
            // 
            // optionsWizardPage
            // 
            resources.ApplyResources(this.optionsWizardPage, "optionsWizardPage");
            this.optionsWizardPage.Controls.Add(this.syncKindComboBoxEdit);
            this.optionsWizardPage.Name = "optionsWizardPage";
            // 
            // syncKindComboBoxEdit
            // 
            resources.ApplyResources(this.syncKindComboBoxEdit, "syncKindComboBoxEdit");
            this.syncKindComboBoxEdit.Name = "syncKindComboBoxEdit";
            this.syncKindComboBoxEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("syncKindComboBoxEdit.Properties.Appearance.Font")));
            this.syncKindComboBoxEdit.Properties.Appearance.Options.UseFont = true;
            this.syncKindComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("syncKindComboBoxEdit.Properties.Buttons"))))});
            this.syncKindComboBoxEdit.Properties.NullValuePrompt = resources.GetString("syncKindComboBoxEdit.Properties.NullValuePrompt");
            this.syncKindComboBoxEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.syncKindComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // progressBackgroundWorker
            // 
            this.progressBackgroundWorker.WorkerReportsProgress = true;
            this.progressBackgroundWorker.WorkerSupportsCancellation = true;
            this.progressBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.progressBackgroundWorker_DoWork);
            this.progressBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.progressBackgroundWorker_ProgressChanged);
            this.progressBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.progressBackgroundWorker_RunWorkerCompleted);
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.wizardControl);
            this.panelControl1.Name = "panelControl1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SynchronizeTestCasesWizardForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SynchronizeTestCasesWizardForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.welcomeWizardPage.ResumeLayout(false);
            this.errorOccurredWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
            this.successWizardPage.ResumeLayout(false);
            this.successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.progressWizardPage.ResumeLayout(false);
            this.progressWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).EndInit();
            this.testCasesWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridView)).EndInit();
            this.optionsWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.syncKindComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Loads the plan's synchronizable planned test cases on a worker behind a progress window
        /// that can be cancelled and is shown only when the load passes the default delay. It then
        /// shows the wizard modally, or an information box when there are no cases. The dialog
        /// result is not used.
        /// </summary>
        public static void CheckShow(TestPlan plan, IWin32Window owner)
        {
            PlannedTestCaseCollection? ds = null;
            BackgroundWorkerLongProgressGuiParameters parameters = new()
            {
                ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                Worker = (s, _) =>
                {
                    // The cast expects the progress window to pass its BackgroundWorker as sender.
                    // Cancellation arrives as OperationCanceledException and is turned into a null
                    // result.
                    try { ds = plan.GetTemplateAllSynchronizablePlannedTestCasesDeepFlat(CancelHelper.ToCancelable((BackgroundWorker)s!)); }
                    catch (OperationCanceledException) { ds = null; }
                },
                CancellationMode = ProgressCancellationMode.Cancelable
            };
            // Nothing runs inside the block; ds is read right after it.
            using (new BackgroundWorkerLongProgressGui(parameters))
            {
            }
            // A null result means the load was cancelled, which ends the method silently. An empty
            // result shows a message instead of the wizard.
            if (ds == null) return;
            if (ds.Count <= 0)
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = owner,
                    Text = Resources.NoTestCasesToSync,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                    DefaultButton = MessageBoxDefaultButton.Button1
                });
            else
                using (SynchronizeTestCasesWizardForm owningForm = new())
                {
                    // Initialize runs before ShowDialog, so the grid is filled and the wizard is
                    // ready when OnLoad attaches the selection; the using disposes the form once
                    // the dialog returns.
                    owningForm.Initialize(plan, ds);
                    owningForm.ShowDialog(owner);
                }
        }

        /// <summary>
        /// Gives each page a table layout, puts the selection buttons into a flow panel under the
        /// grid, makes the two text columns wrap, and hooks the size and page events that requeue
        /// the minimum-size pass. It runs from the constructor, before any handle-dependent work.
        /// </summary>
        private void InitializeSynchronizationLayout()
        {
            panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
            foreach (DevExpress.XtraWizard.BaseWizardPage page in wizardControl.Pages) page.Padding = Padding.Empty;
            DevExpress.Utils.Layout.TablePanel welcomeTable = WizardPageLayout.CreateTable(welcomeWizardPage, true);
            WizardPageLayout.AddRow(welcomeTable, labelControl3, false);
            WizardPageLayout.AddRow(welcomeTable, informationLightUserControl1, false);
            syncSelectionTablePanel = WizardPageLayout.CreateTable(testCasesWizardPage, false);
            WizardPageLayout.AddRow(syncSelectionTablePanel, testCasesGridControl, true);
            // The flow panel sizes itself to its buttons and wraps them onto a second line when
            // the page is too narrow for both.
            FlowLayoutPanel actions = new() { Name = "syncSelectionActions", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = true, FlowDirection = FlowDirection.LeftToRight, Padding = Padding.Empty };
            foreach (MySimpleButton button in new[] { buttonSelectAll, buttonSelectNone })
            {
                SybeNix.Main.Helper.Layout.DialogTableLayout.ConfigureSelectionAction(button);
                // Docking is reset after ConfigureSelectionAction so the buttons flow left to
                // right, with an 8 pixel gap on the right and 4 below each.
                button.Dock = DockStyle.None; button.Anchor = AnchorStyles.Left | AnchorStyles.Top; button.Margin = new Padding(0, 0, 8, 4);
                actions.Controls.Add(button);
            }
            WizardPageLayout.AddRow(syncSelectionTablePanel, actions, false);
            // Row and header heights follow the wrapped text, and Tab leaves the grid instead of
            // stepping through its cells.
            testCasesGridView.OptionsView.RowAutoHeight = true; testCasesGridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True; testCasesGridView.OptionsNavigation.UseTabKey = false;
            testCasesGridView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            // One shared read-only memo item renders both visible text columns with word wrap.
            DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit wrappedText = new() { Name = "syncWrappedText", ReadOnly = true, WordWrap = true };
            testCasesGridControl.RepositoryItems.Add(wrappedText);
            (testCaseGridColumn.ColumnEdit, pathGridColumn.ColumnEdit) = (wrappedText, wrappedText);
            DevExpress.Utils.Layout.TablePanel syncKindTable = WizardPageLayout.CreateTable(optionsWizardPage, true);
            WizardPageLayout.AddRow(syncKindTable, syncKindComboBoxEdit, false);
            // Each time the popup opens, its width is fitted to the items, so long kind
            // descriptions show in full.
            syncKindComboBoxEdit.Properties.AutoHeight = true; syncKindComboBoxEdit.QueryPopUp += (_, _) => ComboBoxLayoutHelper.FitPopupWidthToItems(syncKindComboBoxEdit);
            DevExpress.Utils.Layout.TablePanel progressTable = WizardPageLayout.CreateTable(progressWizardPage, true);
            WizardPageLayout.AddRow(progressTable, progressBarControl, false);
            WizardPageLayout.AddRow(progressTable, progressLabel, false);
            DevExpress.Utils.Layout.TablePanel errorTable = WizardPageLayout.CreateTable(errorOccurredWizardPage, false);
            WizardPageLayout.AddRow(errorTable, errorTextMemoEdit, true); errorTextMemoEdit.Properties.ReadOnly = true;
            WizardPageLayout.AddRow(errorTable, optionsButton, false); WizardPageLayout.ConfigureButton(optionsButton); optionsButton.ImageOptions.Image = null; optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
            DevExpress.Utils.Layout.TablePanel successTable = WizardPageLayout.CreateTable(successWizardPage, true);
            // The success table gets an extra absolute column and row of size 1 before the picture
            // and the label are placed in cells (0,0) and (0,1).
            successTable.Columns.Insert(0, new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1));
            successTable.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1));
            WizardPageLayout.PlaceControl(successTable, pictureBox1, 0, 0); WizardPageLayout.ConfigurePicture(pictureBox1); WizardPageLayout.PlaceControl(successTable, labelControl6, 0, 1);
            // Resizing the wizard or switching pages requeues the minimum-size pass; repeated
            // events still produce a single pass.
            wizardControl.SizeChanged += (_, _) => QueueSynchronizationMinimum();
            wizardControl.SelectedPageChanged += (_, _) => QueueSynchronizationMinimum();
            // Must be set before the metrics call, which returns early until the layout exists.
            // Font or DPI changes raised earlier are therefore ignored.
            _syncLayoutReady = true; UpdateSynchronizationMetrics();
        }

        /// <summary>
        /// Applies the form font to every child control and to the grid appearances, rescales the
        /// column minimums and the check column to the current DPI, then queues a minimum-size
        /// pass. Called from the layout setup, OnLoad, OnFontChanged and OnDpiChanged.
        /// </summary>
        private void UpdateSynchronizationMetrics()
        {
            if (!_syncLayoutReady || IsDisposed) return;
            SetControlFonts(panelControl1);
            foreach (DevExpress.Utils.AppearanceObject appearance in new[] { testCasesGridView.Appearance.Row, testCasesGridView.Appearance.HeaderPanel })
            {
                appearance.Font = Font; appearance.Options.UseFont = true;
            }
            foreach (DevExpress.XtraEditors.Repository.RepositoryItem item in testCasesGridControl.RepositoryItems)
            {
                item.Appearance.Font = Font; item.Appearance.Options.UseFont = true;
            }
            // These are 210 and 195 pixels at 96 DPI and 420 and 390 at 200% scaling.
            testCaseGridColumn.MinWidth = LogicalToDeviceUnits(210); pathGridColumn.MinWidth = LogicalToDeviceUnits(195);
            DevExpress.XtraGrid.Columns.GridColumn? check = _selection?.CheckMarkColumn;
            // The old limits are zeroed first so the new width is not clamped by them. For
            // example, max(28, 15 + 8) = 28 at 96 DPI, or 56 at 200% scaling.
            if (check != null) { int width = Math.Max(LogicalToDeviceUnits(28), Font.Height + LogicalToDeviceUnits(8)); check.MinWidth = 0; check.MaxWidth = 0; check.MinWidth = check.MaxWidth = check.Width = width; }
            syncKindComboBoxEdit.Properties.AppearanceDropDown.Font = Font; syncKindComboBoxEdit.Properties.AppearanceDropDown.Options.UseFont = true;
            // Makes the grid recalculate after the font and width changes, so the row heights
            // measured next use them.
            testCasesGridView.LayoutChanged();
            // For example, at 200% scaling with a 30 pixel font, max(48, 30) gives a minimum
            // height of 48.
            progressBarControl.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(24), Font.Height));
            optionsButton.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
            QueueSynchronizationMinimum();
        }

        /// <summary>
        /// Posts one deferred minimum-size pass to the UI thread. Many triggers in a row share that
        /// pass, because later calls return while it is still pending.
        /// </summary>
        private void QueueSynchronizationMinimum()
        {
            // Any number of size, page or font changes collapse into one posted recalculation.
            // BeginInvoke needs a window handle, so nothing is queued before the handle exists.
            if (_syncMinimumQueued || !_syncLayoutReady || !IsHandleCreated || IsDisposed) return;
            _syncMinimumQueued = true;
            // The lambda runs later on the UI thread. Its finally clears the queued flag even on
            // an early return, so the next change can queue again.
            BeginInvoke(() =>
            {
                try
                {
                    // Skips the pass while the form is hidden or no page is selected, because the
                    // measurements would be meaningless.
                    if (IsDisposed || !Visible || wizardControl.SelectedPage == null) return;
                    // For example, a resource size of 548 by 424 and a content need of 525 by 500
                    // give a client size of 548 by 500.
                    Size resource = SynchronizationResourceClient, content = SynchronizationContentNeed();
                    // Each dimension takes the larger of the resource-defined client size and the
                    // content need.
                    Size client = new(Math.Max(resource.Width, content.Width), Math.Max(resource.Height, content.Height));
                    // SizeFromClientSize adds the borders and the caption, so MinimumSize is
                    // compared as a window size.
                    Size target = SizeFromClientSize(client);
                    // Assigning the minimum can resize the form, which raises SizeChanged and
                    // queues another pass. Skipping an unchanged value is what ends that cycle.
                    if (MinimumSize != target) MinimumSize = target;
                }
                finally { _syncMinimumQueued = false; }
            });
        }

        /// <summary>
        /// Walks all descendants depth first. Editors and labels also get their appearance font
        /// with UseFont set, besides the plain Control.Font.
        /// </summary>
        private void SetControlFonts(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                child.Font = Font;
                if (child is DevExpress.XtraEditors.BaseEdit edit) { edit.Properties.Appearance.Font = Font; edit.Properties.Appearance.Options.UseFont = true; }
                if (child is DevExpress.XtraEditors.LabelControl label) { label.Appearance.Font = Font; label.Appearance.Options.UseFont = true; }
                SetControlFonts(child);
            }
        }
        /// <summary>
        /// Before the layout exists, these calls return at once from UpdateSynchronizationMetrics.
        /// </summary>
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); UpdateSynchronizationMetrics(); }
        protected override void OnDpiChanged(DpiChangedEventArgs e) { base.OnDpiChanged(e); UpdateSynchronizationMetrics(); }

        /// <summary>
        /// Passes the same 548 by 424 size as the WizardOriginalSize.Load call in OnLoad.
        /// </summary>
        internal Size SynchronizationResourceClient => SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceClientDevice(this, typeof(SynchronizeTestCasesWizardForm), new Size(548, 424));
        /// <summary>
        /// Returns the client size the content needs: the width fits the check column and both text
        /// columns at their minimums, and the height fits the grid header, the tallest row and one
        /// more text line, plus the space around the grid.
        /// </summary>
        internal Size SynchronizationContentNeed()
        {
            // Both values are 0 when the view info is not a grid view info, and the height is then
            // only the line plus the chrome.
            int row = TallestGridRow(out int header);
            // The chrome, meaning client height minus grid height, can only be measured while the
            // grid page is shown. It is remembered for the other pages.
            if (wizardControl.SelectedPage == testCasesWizardPage && testCasesGridControl.Visible && testCasesGridControl.Height > 0) _syncChrome = Math.Max(0, ClientSize.Height - testCasesGridControl.Height);
            // Fallback before any measurement: 223 logical units plus any font height above 17.
            // For example, a 20 px font at 96 DPI gives 223 + 3 = 226.
            int chrome = _syncChrome > 0 ? _syncChrome : LogicalToDeviceUnits(223) + Math.Max(0, Font.Height - LogicalToDeviceUnits(17)), lines = Font.Height;
            // Width is the check column plus both column minimums plus 92. At 96 DPI with a 15 px
            // font that is 28 + 210 + 195 + 92 = 525. Height is header + tallest row + one text
            // line + chrome.
            return new(Math.Max(LogicalToDeviceUnits(28), Font.Height + LogicalToDeviceUnits(8)) + testCaseGridColumn.MinWidth + pathGridColumn.MinWidth + LogicalToDeviceUnits(92), header + row + lines + chrome);
        }

        /// <summary>
        /// Measures every row with a graphics object of the grid, because wrapped text makes row
        /// heights differ. The loop covers all rows, so each minimum pass costs time in proportion
        /// to the row count.
        /// </summary>
        private int TallestGridRow(out int header)
        {
            header = 0;
            if (testCasesGridView.GetViewInfo() is not DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo view) return 0;
            header = view.ColumnRowHeight;
            int value = 0;
            using (Graphics graphics = testCasesGridControl.CreateGraphics())
                for (int index = 0; index < testCasesGridView.RowCount; index++)
                {
                    // RowCount counts the visible rows and GetVisibleRowHandle maps each visible
                    // index to a row handle; group rows have negative handles.
                    int handle = testCasesGridView.GetVisibleRowHandle(index);
                    // Negative handles are skipped. The result is never below the view's minimum
                    // row height, and it is 0 with a zero header when the view info is not a grid
                    // view info.
                    if (handle >= 0) value = Math.Max(value, view.CalcRowHeight(graphics, handle, index, 0));
                }
            return Math.Max(value, view.MinRowHeight);
        }

        #region Wizard event handlers

        /// <summary>
        /// Next is blocked unless the wizard is ready and idle. On the options page Next is the
        /// Start button: the wizard's own page change is suppressed and doSynchronize moves to the
        /// progress page itself.
        /// </summary>
        private void wizardControl_NextClick(object? sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            if (!_syncReady || _syncBinding || _syncRunning) e.Handled = true;
            else if (e.Page == optionsWizardPage) { e.Handled = true; doSynchronize(); }
            PerformUpdateUI();
        }
        /// <summary>
        /// Back from the error page skips the progress page and lands on the options page, from
        /// which the user can change the kind or go back further to the selection.
        /// </summary>
        private void wizardControl_PrevClick(object? sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            if (_syncBinding || _syncRunning) e.Handled = true;
            else if (e.Page == errorOccurredWizardPage) { e.Handled = true; wizardControl.SelectedPage = optionsWizardPage; }
            PerformUpdateUI();
        }
        /// <summary>
        /// The wizard is never allowed to close itself; closing goes only through Close below.
        /// While a run is active, Cancel only asks the worker to stop, and the form closes once
        /// RunWorkerCompleted reports the cancellation.
        /// </summary>
        private void wizardControl_CancelClick(object? sender, CancelEventArgs e)
        {
            e.Cancel = true;
            // While inputs are being captured, Cancel does nothing.
            if (_syncBinding) { DialogResult = DialogResult.None; return; }
            if (_syncRunning)
            {
                DialogResult = DialogResult.None;
                // A second Cancel after a request, or a No answer, leaves the run going.
                if (_syncCancellationRequested || !ConfirmSynchronizationCancellation()) return;
                // The confirmation box is modal, so the worker may have completed while it was
                // open; this re-check keeps a finished run from being flagged as cancelled.
                if (!_syncRunning || IsDisposed) return;
                _syncCancellationRequested = true;
                progressBackgroundWorker.CancelAsync();
                // The pending-cancellation text comes from the form's own resources by key, and
                // its row is made visible.
                progressLabel.Text = new System.ComponentModel.ComponentResourceManager(typeof(SynchronizeTestCasesWizardForm)).GetString("CancellationPendingText")!;
                WizardPageLayout.SetAutoRowVisible(progressLabel, true);
                PerformUpdateUI();
                return;
            }
            // Close on the success page arrives here, so a run that completed still returns OK.
            DialogResult = _syncAccepted ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// Close paths set DialogResult before calling Close, so the OK here reaches the caller of
        /// ShowDialog.
        /// </summary>
        private void wizardControl_FinishClick(object? sender, CancelEventArgs e)
        {
            e.Cancel = true;
            // Finish is accepted only after a completed run, and never during loading or running.
            if (!_syncAccepted || _syncRunning || _syncBinding) return;
            DialogResult = DialogResult.OK; Close();
        }
        /// <summary>
        /// The full trace of the stored error is shown in a separate window; the menu belongs to
        /// the error page.
        /// </summary>
        private void detailedErrorsButton_ItemClick(object? sender, ItemClickEventArgs e)
        { if (_exception != null && !_syncRunning) ShowSynchronizationDetails(_exception, detailedErrorsButton.Caption); }
        /// <summary>
        /// These handlers only refresh UI state.
        /// </summary>
        private void selection_SelectionChanged(object? sender, EventArgs e) => PerformUpdateUI();
        private void testCasesGridView_FocusedRowChanged(object? sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) => PerformUpdateUI();
        private void wizardControl_SelectedPageChanged(object? sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e) => PerformUpdateUI();
        /// <summary>
        /// Ignored unless the wizard is ready and idle; the UI is refreshed either way.
        /// </summary>
        private void buttonSelectAll_Click(object? sender, EventArgs e) { if (_syncReady && !_syncRunning && !_syncBinding) _selection.SelectAll(testCasesGridView); PerformUpdateUI(); }
        private void buttonSelectNone_Click(object? sender, EventArgs e) { if (_syncReady && !_syncRunning && !_syncBinding) _selection.ClearSelection(testCasesGridView); PerformUpdateUI(); }

        /// <summary>
        /// Sets the command buttons for each page: Finish is always hidden, Next on the options
        /// page reads Start, the progress page shows only Cancel, the error page hides Next, and
        /// the success page shows a Close button that raises CancelClick.
        /// </summary>
        private void wizardControl_CustomizeCommandButtons(object? sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
        {
            // Cancel stays available during a run until a cancellation has been requested, so the
            // request is made at most once.
            e.FinishButton.Visible = false; e.CancelButton.Button.Enabled = !_syncBinding && (!_syncRunning || !_syncCancellationRequested);
            if (e.Page == welcomeWizardPage) WizardPageLayout.ShowDisabledBack(e);
            else if (e.Page == optionsWizardPage) e.NextButton.Text = Resources.SR_Start;
            else if (e.Page == progressWizardPage) e.NextButton.Visible = e.PrevButton.Visible = false;
            else if (e.Page == errorOccurredWizardPage) e.NextButton.Visible = false;
            else if (e.Page == successWizardPage) { e.CancelButton.Visible = true; e.CancelButton.Text = Resources.SR_Close; e.NextButton.Visible = e.PrevButton.Visible = false; }
        }
        #endregion

        /// <summary>
        /// Asks yes or no with No as the default; only Yes confirms. A derived form can override it
        /// to answer without a message box.
        /// </summary>
        protected virtual bool ConfirmSynchronizationCancellation()
        {
            return MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = Resources.SR_ConfirmCancelCopying,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }) == DialogResult.Yes;
        }

        /// <summary>
        /// Builds a trace message of the exception with Logger and shows it in a modal text window
        /// owned by this form, which is disposed when it closes.
        /// </summary>
        protected virtual void ShowSynchronizationDetails(Exception error, string caption)
        {
            string message = Logger.MakeTraceMessage(error);
            using (TextBoxForm detailedErrorsWindow = new())
            {
                detailedErrorsWindow.Initialize(false, message, caption);
                detailedErrorsWindow.ShowDialog(this);
            }
        }

        /// <summary>
        /// Called on the UI thread in doSynchronize; the project it returns may be null and is
        /// handed to the worker unchanged.
        /// </summary>
        protected virtual Project? ReadSynchronizationProject(TestPlan plan) => plan.Project;

        /// <summary>
        /// Runs on the worker thread with inputs captured earlier, so it must not touch controls.
        /// An exception thrown here reaches RunWorkerCompleted as e.Error.
        /// </summary>
        protected virtual void ExecuteSynchronization(WorkerInformation info, IAsynchronousCancel cancel)
        {
            TestCaseSynchronizer synchronizer = new(info.Project);
            synchronizer.Synchronize(info.Plan, info.PlannedTestCases, info.Kind, cancel);
            // Runs on the worker thread. The count is read in RunWorkerCompleted only after this
            // returns.
            _skippedFrozenRunCases = synchronizer.SkippedFrozenRunCount;
        }

        /// <summary>
        /// Starts a run from the options page. It checks that Start is allowed and the worker is
        /// idle, captures the inputs under the binding flag, clears the previous results, switches
        /// to the progress page, and then starts the worker with the captured inputs.
        /// </summary>
        private void doSynchronize()
        {
            PerformUpdateUI();
            // Refreshes the flags first so the Start check reflects the current selection and
            // kind.
            if (!optionsWizardPage.AllowNext || progressBackgroundWorker.IsBusy) return;
            _syncBinding = true; PerformUpdateUI();
            WorkerInformation info;
            try 
            {
                FillControlsToItem();
                // All inputs are read here on the UI thread, because DoWork runs on a pool thread
                // and must not touch controls. Cast throws if a selected row is not a
                // PlannedTestCase, and then the run never starts.
                info = new WorkerInformation(_testPlan, ReadSynchronizationProject(_testPlan), new(_selection.GetSelectedRows().Cast<PlannedTestCase>().ToArray()), ((ComboWrapper)syncKindComboBoxEdit.SelectedItem!).Kind);
            }
            finally { _syncBinding = false; PerformUpdateUI(); }
            // Results of a previous run are reset before the new run starts.
            _skippedFrozenRunCases = 0;
            _exception = null;
            errorTextMemoEdit.Text = progressLabel.Text = string.Empty;
            WizardPageLayout.SetAutoRowVisible(progressLabel, false);
            // From here until RunWorkerCompleted, closing, rebinding and editing are refused.
            _syncRunning = true; _syncAccepted = _syncCancellationRequested = false;
            // With DialogResult reset, only Cancel or RunWorkerCompleted decide the result of this
            // run.
            DialogResult = DialogResult.None; wizardControl.SelectedPage = progressWizardPage; PerformUpdateUI();
            // If the worker cannot start, for example because BackgroundWorker throws when it is
            // already busy, the running flag and the page are rolled back before the exception is
            // rethrown.
            try { progressBackgroundWorker.RunWorkerAsync(info); }
            catch { _syncRunning = false; wizardControl.SelectedPage = optionsWizardPage; PerformUpdateUI(); throw; }
        }

        #region Worker

        /// <summary>
        /// Runs on a pool thread and touches no controls. The cancel wrapper lets the synchronizer
        /// poll CancellationPending.
        /// </summary>
        private void progressBackgroundWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender!;
            // Covers a cancellation requested before the worker started. Later requests reach the
            // synchronizer through the polled pending flag.
            if (worker.CancellationPending) { e.Cancel = true; return; }
            // Nothing is stored in e.Result; completion reads the skipped count from the field.
            ExecuteSynchronization((WorkerInformation)e.Argument!, new AsynchronousCancelWrapper(() => worker.CancellationPending));
        }

        /// <summary>
        /// Runs on the UI thread. The user state is the text to show, and a null or non-string
        /// state clears the label and hides its row.
        /// </summary>
        private void progressBackgroundWorker_ProgressChanged(object? sender, ProgressChangedEventArgs e)
        {
            // Once cancellation is requested, later progress text is ignored so the
            // pending-cancellation text stays visible.
            if (IsDisposed || !_syncRunning || _syncCancellationRequested) return;
            progressLabel.Text = e.UserState as string ?? string.Empty;
            WizardPageLayout.SetAutoRowVisible(progressLabel, progressLabel.Text.Length > 0);
        }

        /// <summary>
        /// Runs on the UI thread and routes the outcome: a cancellation closes with Cancel, an
        /// error shows the error page, and success either shows the skipped-cases notice or closes
        /// with OK.
        /// </summary>
        private void progressBackgroundWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared before the IsDisposed check so the running flag can never stay set, since it
            // blocks closing, rebinding and every edit.
            _syncRunning = false;
            if (IsDisposed) return;
            // A stop shows up either as Cancelled, when the pending flag is seen before any work
            // starts, or as an OperationCanceledException from the synchronizer. Both close the
            // dialog with Cancel and show no error page.
            if (e.Cancelled || e.Error is OperationCanceledException) { DialogResult = DialogResult.Cancel; Close(); return; }
            if (e.Error != null)
            {
                // Stored so the details item can show the full trace later and so the options
                // drop-down is enabled.
                _exception = e.Error;
                // Only the short message is shown here; the full trace is available from the
                // details menu item.
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                wizardControl.SelectedPage = errorOccurredWizardPage;
                PerformUpdateUI();
                return;
            }
            // Set before both success paths, so the Close button on the success page still yields
            // OK.
            _syncAccepted = true;
            // The success page is shown only when frozen-run cases were skipped, to display that
            // notice. A clean run closes the dialog at once with OK.
            if (_skippedFrozenRunCases > 0)
            {
                // The notice text for the count comes from TestCaseSynchronizer, and this label is
                // reused for each run.
                labelControl6.Text = TestCaseSynchronizer.FrozenRunSkipMessage(_skippedFrozenRunCases);
                wizardControl.SelectedPage = successWizardPage;
                PerformUpdateUI();
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion
    }
}
