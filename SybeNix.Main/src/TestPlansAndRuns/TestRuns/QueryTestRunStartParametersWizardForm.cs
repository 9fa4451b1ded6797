/*
 * Runs a wizard that collects settings for a new, still empty test run: its name, environment,
 * test cases and, when needed, variant values. It then creates the run on a BackgroundWorker. The
 * TestRun setter or the Load handler validates the run and its plan, then calls InitiallyFillLists
 * and FillItemToControls to shape the page sequence and fill the controls, and UpdateUI enables
 * each page's Next button. Next on the last input page calls doExport, which writes the controls
 * back to the run and starts the worker. Cancelling, failing or closing after an attempt began all
 * go through _creationAttemptStarted, so a partly created run is deleted by a cleanup-only worker
 * pass before the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraWizard;

using SybeNix.Main.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns
{
    public class QueryTestRunStartParametersWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// Last failure from creation or cleanup, kept so the detailed-errors button can show its
        /// full trace.
        /// </summary>
        private Exception _exception = null;

        /// <summary>
        /// True from the moment doExport starts an attempt until the worker succeeds or cleanup
        /// deletes the run. While true, the run may exist in storage, so cancelling or closing must
        /// clean it up first.
        /// </summary>
        private bool _creationAttemptStarted = false;
        /// <summary>
        /// Set once the user asks to stop or cleanup begins; it blocks a second request, freezes
        /// the progress label and disables the Cancel button.
        /// </summary>
        private bool _cancellationRequested = false;
        /// <summary>
        /// Guards ensureEnvironmentComboBoxFilled so the list is built once per bound run; the
        /// TestRun setter resets it so a new plan's environments are loaded.
        /// </summary>
        private bool _envFilled = false;
        /// <summary>
        /// Whether the variant selection page is part of the sequence; decided in
        /// InitiallyFillLists and always false for a retest.
        /// </summary>
        private bool _showVariants = false;
        /// <summary>
        /// While true, UpdateUI returns at once, so half-filled controls are not validated during
        /// rebinding or loading.
        /// </summary>
        private bool _bindingStartWizard = false;
        /// <summary>
        /// Stays false between InitiallyFillLists and the end of FillItemToControls, keeping every
        /// input page's Next disabled until the controls hold real data.
        /// </summary>
        private bool _startWizardReady = false;
        /// <summary>
        /// Coalesces environment-list height requests so at most one BeginInvoke callback is
        /// pending.
        /// </summary>
        private bool _environmentHeightQueued;
        /// <summary>
        /// Coalesces minimum-size requests so at most one BeginInvoke callback is pending.
        /// </summary>
        private bool _startMinimumQueued;

        /// <summary>
        /// The run being created; a retest replaces it with the run returned by RetestCreation.
        /// </summary>
        private TestRun _testRun;
        /// <summary>
        /// Plan resolved from the bound run, used for lists, defaults and the variant decision.
        /// </summary>
        private TestPlan _startPlan;

        /// <summary>
        /// Fills the plan title and proposed run name, then marks the wizard ready so UpdateUI may
        /// enable Next.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            testPlanTextBox.Text = ReadStartWizardPlanTitle();
            titleTextBox.Text = ReadStartWizardDefaultName();
            _startWizardReady = true;
        }

        /// <summary>
        /// Writes the trimmed title and environment into the run; doExport calls this on the UI
        /// thread before the worker starts.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();
            TestRun.Name = titleTextBox.Text.Trim();
            WriteStartWizardEnvironment(environmentComboBox.Text.Trim());
        }

        /// <summary>
        /// Runs on the worker thread using only the snapshot in e.Argument. Cancellation is polled
        /// between steps; a pending cancel throws OperationCanceledException, which deletes any
        /// stored run and reports the pass as cancelled. Other exceptions reach RunWorkerCompleted
        /// as e.Error and leave _creationAttemptStarted set, so a later close still cleans up.
        /// </summary>
        private void progressBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var data = (WorkerInformation)e.Argument;
            void CheckCancellation()
            {
                if (progressBackgroundWorker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }
            }

            // Cleanup-only pass started by StartStartWizardCleanup: delete the run, then report
            // cancelled so the completion handler closes the form.
            if (data.CleanupOnly)
            {
                CleanupStartWizardAttempt();
                e.Cancel = true;
                return;
            }

            try
            {
                CheckCancellation();
                // Retest path: the callback produces the run and the clear/store/fill steps are
                // skipped; a cancel noticed after it returns deletes the returned run.
                if (RetestCreation != null)
                {
                    _testRun = RetestCreation(_testRun);
                    CheckCancellation();
                    return;
                }

                // Clear, store, then fill from the plan template. Storing before filling gives the
                // run an identity, which is why a cancel after this point has something to delete.
                ClearStartWizardRun();
                CheckCancellation();
                StoreStartWizardRun();
                CheckCancellation();
                FillStartWizardTemplate(data.Items, data.VariantValues);
                CheckCancellation();
            }
            catch (OperationCanceledException)
            {
                CleanupStartWizardAttempt();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Snapshot of the UI selections taken on the UI thread, so the worker never reads
        /// controls. Items is null for a retest and VariantValues is null when the variant page is
        /// hidden.
        /// </summary>
        private class WorkerInformation
        {
            public bool CleanupOnly { get; set; }
            public PlannedTestCaseVariantValueCollectionCollection VariantValues { get; set; }
            public ITree<PlannedTestUnitOrCaseOrVariantHolder> Items { get; set; }
        }

        /// <summary>
        /// Starts a creation attempt, ignoring repeat clicks while the worker is busy.
        /// _creationAttemptStarted is set before the worker runs, so any cancel or close after this
        /// point deletes what the worker stored. If writing the controls to the run throws, the
        /// error page is shown and no worker starts.
        /// </summary>
        private void doExport()
        {
            if (progressBackgroundWorker.IsBusy)
            {
                return;
            }

            try
            {
                var workerInformation = new WorkerInformation()
                {
                    Items = RetestCreation != null ? null : selectTestCasesControl.SelectedItems,
                    VariantValues = _showVariants ? variantSequenceControl.SelectedVariantValues : null
                };

                FillControlsToItem();
                _exception = null;
                _cancellationRequested = false;
                SetStartWizardProgressResource("progressLabel.Text");
                _creationAttemptStarted = true;
                wizardControl.SelectedPage = progressWizardPage;

                progressBackgroundWorker.RunWorkerAsync(workerInformation);

                UpdateUI();
            }
            catch (Exception ex)
            {
                ShowStartWizardCreationError(ex);
            }
        }

        /// <summary>
        /// Decides the outcome on the UI thread. An error goes to the error page. A cancelled pass
        /// that still has an attempt open starts cleanup; one already cleaned up closes with
        /// Cancel. Success clears the attempt flag first, so FormClosing does not start cleanup,
        /// then notifies the caller and closes with OK.
        /// </summary>
        private void progressBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ShowStartWizardCreationError(e.Error);
            }
            else if (e.Cancelled || _cancellationRequested)
            {
                if (_creationAttemptStarted)
                {
                    StartStartWizardCleanup();
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
            else
            {
                _creationAttemptStarted = false;
                AfterSuccessfulCreationAction?.Invoke(null);
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Shows the cancellation text on the progress page and runs a second worker pass that only
        /// deletes the run; its completion then closes the form with Cancel, or shows the error
        /// page if deletion fails.
        /// </summary>
        private void StartStartWizardCleanup()
        {
            _cancellationRequested = true;
            ShowStartWizardCancellation();
            wizardControl.SelectedPage = progressWizardPage;
            progressBackgroundWorker.RunWorkerAsync(new WorkerInformation { CleanupOnly = true });
            UpdateUI();
        }

        /// <summary>
        /// Called on the worker thread; it deletes only while an attempt is open and then clears
        /// the flag, so completion sees the cleaned state.
        /// </summary>
        private void CleanupStartWizardAttempt()
        {
            if (!_creationAttemptStarted)
            {
                return;
            }

            DeleteStartWizardRun();
            _creationAttemptStarted = false;
        }

        /// <summary>
        /// Logs the failure, keeps it for the details button and shows its message on the error
        /// page. Clearing _cancellationRequested allows a later cancel or retry from that page.
        /// </summary>
        private void ShowStartWizardCreationError(Exception error)
        {
            LogCentral.Current.Warn(error, "Test run creation or cleanup failed.");
            _exception = error;
            _cancellationRequested = false;
            errorTextMemoEdit.Text = error.GetMessageIntelligent();
            wizardControl.SelectedPage = errorOccurredWizardPage;
            UpdateUI();
        }

        /// <summary>
        /// Ignored when cancellation is already pending or nothing is running. With confirm, the
        /// user must answer Yes first; the worker then stops at its next check and the cleanup
        /// happens inside DoWork.
        /// </summary>
        private void RequestStartWizardCancellation(bool confirm)
        {
            if (_cancellationRequested || !progressBackgroundWorker.IsBusy)
            {
                return;
            }

            if (confirm && !ConfirmStartWizardCancellation())
            {
                return;
            }

            _cancellationRequested = true;
            progressBackgroundWorker.CancelAsync();
            ShowStartWizardCancellation();
            UpdateUI();
        }

        private void ShowStartWizardCancellation()
        {
            SetStartWizardProgressResource("CancellationPendingText");
        }

        /// <summary>
        /// Loads the text from this form's resources by key. An empty or missing entry hides the
        /// label's row instead of leaving a blank gap.
        /// </summary>
        private void SetStartWizardProgressResource(string key)
        {
            progressLabel.Text = new System.ComponentModel.ComponentResourceManager(typeof(QueryTestRunStartParametersWizardForm)).GetString(key);
            WizardPageLayout.SetAutoRowVisible(progressLabel, !string.IsNullOrEmpty(progressLabel.Text));
        }

        /// <summary>
        /// Once cancellation is requested, progress messages are dropped so the cancellation text
        /// stays visible.
        /// </summary>
        private void progressBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_cancellationRequested)
            {
                return;
            }

            progressLabel.Text = e.UserState as string ?? string.Empty;
            WizardPageLayout.SetAutoRowVisible(progressLabel, !string.IsNullOrEmpty(progressLabel.Text));
        }

        /// <summary>
        /// The default form builds its own selection controls.
        /// </summary>
        public QueryTestRunStartParametersWizardForm()
            : this(new PlannedTestUnitSelectControl(), new PlannedTestCaseVariantsSequenceControl())
        {
        }

        /// <summary>
        /// The selection controls are assigned before InitializeComponent, which only creates them
        /// when they are null, so the instances passed in are the ones placed on the pages. Adding
        /// the worker to components disposes it with the form.
        /// </summary>
        protected QueryTestRunStartParametersWizardForm(PlannedTestUnitSelectControl cases, PlannedTestCaseVariantsSequenceControl variants)
        {
            selectTestCasesControl = cases;
            variantSequenceControl = variants;
            InitializeComponent();
            components.Add(progressBackgroundWorker);
            InitializeStartWizardLayout();

            selectTestCasesControl.DisplayPlannedTestCaseVariants = false;
            selectTestCasesControl.MustHaveParentTestSuitForTestCase = true;
        }

        /// <summary>
        /// Binding a run validates it before changing anything. The run must be empty and must
        /// resolve to a plan, and no attempt may be pending; otherwise InvalidOperationException is
        /// thrown and the old binding stays. When the handle already exists, the lists and controls
        /// are refilled at once; otherwise the Load handler does it.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TestRun TestRun
        {
            get => _testRun;
            set
            {
                if (progressBackgroundWorker.IsBusy || _creationAttemptStarted)
                {
                    throw new InvalidOperationException("Cannot rebind a creation wizard with an unfinished attempt.");
                }

                if (!value.IsEmpty)
                {
                    throw new InvalidOperationException(Properties.Resources.TestRunNotEmpty);
                }

                TestPlan startPlan = ReadStartWizardPlan(value);
                if (DBObjectBase.IsNullOrEmpty(startPlan))
                {
                    throw new InvalidOperationException(Properties.Resources.TestPlanNotFound);
                }

                _bindingStartWizard = true;
                try
                {
                    _testRun = value;
                    _startPlan = startPlan;
                    _startWizardReady = false;
                    _envFilled = false;
                    environmentComboBox.Enabled = true;
                    selectTestCasesControl.TestPlan = _startPlan;
                    variantSequenceControl.TestPlan = _startPlan;
                    // With _bindingStartWizard set, the refill below cannot run UpdateUI midway;
                    // the finally block runs UpdateUI once at the end.
                    if (IsHandleCreated)
                    {
                        InitiallyFillLists();
                        FillItemToControls();
                        if (_showVariants)
                        {
                            variantSequenceControl.InitiallyFillLists();
                        }
                    }
                }
                finally
                {
                    _bindingStartWizard = false;
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// True unless the user ticked the option to only create the run.
        /// </summary>
        public bool WantStartTestRun => !onlyCreateTestRunCheckEdit.Checked;

        /// <summary>
        /// Preselects a named environment and locks the list so the user cannot change it. Names
        /// match without regard to case. If no entry matches, only a warning is logged and the list
        /// stays disabled with its current selection.
        /// </summary>
        public TestEnvironment TestEnvironment { set
            {
                ensureEnvironmentComboBoxFilled();
                environmentComboBox.Enabled = false;
                foreach (string item in environmentComboBox.Items)
                {
                    if (string.Compare(value.Name, item, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        environmentComboBox.SelectedItem = item;
                        return;
                    }
                }
                LogCentral.Current.Warn("Test environment to set '{0}' not found in UI combo box.", value);
       } }

        /// <summary>
        /// Invoked with null after a successful creation, just before the form closes with OK.
        /// </summary>
        public Action<object> AfterSuccessfulCreationAction { get; set; }

        /// <summary>
        /// Enables navigation per page. The details page needs a non-empty trimmed title and a
        /// selected environment. The case and variant pages need at least one checked entry.
        /// Progress and error pages never allow Next, and the success page never allows Back. It
        /// then queues a minimum-size pass for the new page.
        /// </summary>
        public override void UpdateUI()
        {
            if (_bindingStartWizard || IsDisposed || (wizardControl?.SelectedPage) == null)
            {
                return;
            }

            base.UpdateUI();
            BaseWizardPage page = wizardControl.SelectedPage;
            if (page == testRunDetailsWizardPage)
            {
                page.AllowNext = _startWizardReady && _envFilled &&
                                 titleTextBox.Text.Trim().Length > 0 &&
                                 environmentComboBox.SelectedIndex >= 0;
            }
            else if (page == selectTestCasesWizardPage)
            {
                page.AllowNext = _startWizardReady && selectTestCasesControl.CheckTestCasesCount > 0;
            }
            else if (page == selectVariantsWizardPage)
            {
                page.AllowNext = _startWizardReady && variantSequenceControl.CheckCount > 0;
            }
            else if (page == successWizardPage)
            {
                page.AllowBack = false;
            }
            else if (page == progressWizardPage || page == errorOccurredWizardPage)
            {
                page.AllowNext = false;
            }

            QueueStartWizardMinimum();
        }

        /// <summary>
        /// Disposes the components container, which includes the worker added in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and applies resource-driven properties and event wiring; the two
        /// selection controls are created here only when the constructor did not supply them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryTestRunStartParametersWizardForm));
            this.wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            this.testRunDetailsWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.onlyCreateTestRunCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            this.errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.environmentComboBox = new ExtendedControlsLibrary.Skinning.CustomListBox.MyListBoxControl();
            this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.testPlanTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.environmentLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.selectTestCasesWizardPage = new DevExpress.XtraWizard.WizardPage();
            if (this.selectTestCasesControl == null)
            {
                this.selectTestCasesControl = new SybeNix.Main.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnitSelectControl();
            }
            this.selectVariantsWizardPage = new DevExpress.XtraWizard.WizardPage();
            if (this.variantSequenceControl == null)
            {
                this.variantSequenceControl = new SybeNix.Main.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariantsSequenceControl();
            }
            this.progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.progressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.progressLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.testRunDetailsWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.onlyCreateTestRunCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.environmentComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testPlanTextBox.Properties)).BeginInit();
            this.selectTestCasesWizardPage.SuspendLayout();
            this.selectVariantsWizardPage.SuspendLayout();
            this.progressWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).BeginInit();
            this.successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            this.wizardControl.AllowTransitionAnimation = false;
            this.wizardControl.Controls.Add(this.testRunDetailsWizardPage);
            this.wizardControl.Controls.Add(this.selectTestCasesWizardPage);
            this.wizardControl.Controls.Add(this.selectVariantsWizardPage);
            this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
            this.wizardControl.Controls.Add(this.progressWizardPage);
            this.wizardControl.Controls.Add(this.successWizardPage);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.testRunDetailsWizardPage,
            this.selectTestCasesWizardPage,
            this.selectVariantsWizardPage,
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
            // testRunDetailsWizardPage
            // 
            resources.ApplyResources(this.testRunDetailsWizardPage, "testRunDetailsWizardPage");
            this.testRunDetailsWizardPage.Controls.Add(this.onlyCreateTestRunCheckEdit);
            this.testRunDetailsWizardPage.Controls.Add(this.environmentComboBox);
            this.testRunDetailsWizardPage.Controls.Add(this.titleTextBox);
            this.testRunDetailsWizardPage.Controls.Add(this.testPlanTextBox);
            this.testRunDetailsWizardPage.Controls.Add(this.environmentLabel);
            this.testRunDetailsWizardPage.Controls.Add(this.labelControl2);
            this.testRunDetailsWizardPage.Controls.Add(this.labelControl1);
            this.testRunDetailsWizardPage.Name = "testRunDetailsWizardPage";
            // 
            // onlyCreateTestRunCheckEdit
            // 
            resources.ApplyResources(this.onlyCreateTestRunCheckEdit, "onlyCreateTestRunCheckEdit");
            this.onlyCreateTestRunCheckEdit.MenuManager = this.barManager;
            this.onlyCreateTestRunCheckEdit.Name = "onlyCreateTestRunCheckEdit";
            this.onlyCreateTestRunCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("onlyCreateTestRunCheckEdit.Properties.Appearance.Font")));
            this.onlyCreateTestRunCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.onlyCreateTestRunCheckEdit.Properties.AutoWidth = true;
            this.onlyCreateTestRunCheckEdit.Properties.Caption = resources.GetString("onlyCreateTestRunCheckEdit.Properties.Caption");
            this.onlyCreateTestRunCheckEdit.Properties.DisplayValueChecked = resources.GetString("onlyCreateTestRunCheckEdit.Properties.DisplayValueChecked");
            this.onlyCreateTestRunCheckEdit.Properties.DisplayValueGrayed = resources.GetString("onlyCreateTestRunCheckEdit.Properties.DisplayValueGrayed");
            this.onlyCreateTestRunCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("onlyCreateTestRunCheckEdit.Properties.DisplayValueUnchecked");
            this.onlyCreateTestRunCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("onlyCreateTestRunCheckEdit.Properties.GlyphVerticalAlignment")));
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this.errorOccurredWizardPage;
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
            // errorOccurredWizardPage
            // 
            resources.ApplyResources(this.errorOccurredWizardPage, "errorOccurredWizardPage");
            this.errorOccurredWizardPage.AllowNext = false;
            this.errorOccurredWizardPage.Controls.Add(this.optionsButton);
            this.errorOccurredWizardPage.Controls.Add(this.errorTextMemoEdit);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlLeft);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlRight);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlBottom);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlTop);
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
            // errorTextMemoEdit
            // 
            resources.ApplyResources(this.errorTextMemoEdit, "errorTextMemoEdit");
            this.errorTextMemoEdit.Name = "errorTextMemoEdit";
            this.errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
            this.errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            this.errorTextMemoEdit.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            // 
            // environmentComboBox
            // 
            resources.ApplyResources(this.environmentComboBox, "environmentComboBox");
            this.environmentComboBox.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("environmentComboBox.Appearance.Font")));
            this.environmentComboBox.Appearance.Options.UseFont = true;
            this.environmentComboBox.Name = "environmentComboBox";
            this.environmentComboBox.SelectedIndexChanged += new System.EventHandler(this.environmentComboBox_SelectedIndexChanged);
            // 
            // titleTextBox
            // 
            resources.ApplyResources(this.titleTextBox, "titleTextBox");
            this.titleTextBox.Bold = false;
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
            this.titleTextBox.Properties.Appearance.Options.UseFont = true;
            this.titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
            this.titleTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.titleTextBox.EditValueChanged += new System.EventHandler(this.titleTextBox_EditValueChanged);
            // 
            // testPlanTextBox
            // 
            resources.ApplyResources(this.testPlanTextBox, "testPlanTextBox");
            this.testPlanTextBox.Bold = false;
            this.testPlanTextBox.Name = "testPlanTextBox";
            this.testPlanTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testPlanTextBox.Properties.Appearance.Font")));
            this.testPlanTextBox.Properties.Appearance.Options.UseFont = true;
            this.testPlanTextBox.Properties.NullValuePrompt = resources.GetString("testPlanTextBox.Properties.NullValuePrompt");
            this.testPlanTextBox.Properties.ReadOnly = true;
            this.testPlanTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            // 
            // environmentLabel
            // 
            resources.ApplyResources(this.environmentLabel, "environmentLabel");
            this.environmentLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("environmentLabel.Appearance.Font")));
            this.environmentLabel.Appearance.Options.UseFont = true;
            this.environmentLabel.Name = "environmentLabel";
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Name = "labelControl2";
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Name = "labelControl1";
            // 
            // selectTestCasesWizardPage
            // 
            resources.ApplyResources(this.selectTestCasesWizardPage, "selectTestCasesWizardPage");
            this.selectTestCasesWizardPage.Controls.Add(this.selectTestCasesControl);
            this.selectTestCasesWizardPage.Name = "selectTestCasesWizardPage";
            // 
            // selectTestCasesControl
            // 
            resources.ApplyResources(this.selectTestCasesControl, "selectTestCasesControl");
            this.selectTestCasesControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.selectTestCasesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("selectTestCasesControl.Appearance.Font")));
            this.selectTestCasesControl.Appearance.Options.UseBackColor = true;
            this.selectTestCasesControl.Appearance.Options.UseFont = true;
            this.selectTestCasesControl.Name = "selectTestCasesControl";
            this.selectTestCasesControl.CheckChanged += new System.EventHandler(this.selectTestCasesControl_CheckChanged);
            // 
            // selectVariantsWizardPage
            // 
            resources.ApplyResources(this.selectVariantsWizardPage, "selectVariantsWizardPage");
            this.selectVariantsWizardPage.Controls.Add(this.variantSequenceControl);
            this.selectVariantsWizardPage.Name = "selectVariantsWizardPage";
            // 
            // variantSequenceControl
            // 
            resources.ApplyResources(this.variantSequenceControl, "variantSequenceControl");
            this.variantSequenceControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.variantSequenceControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("variantSequenceControl.Appearance.Font")));
            this.variantSequenceControl.Appearance.Options.UseBackColor = true;
            this.variantSequenceControl.Appearance.Options.UseFont = true;
            this.variantSequenceControl.Name = "variantSequenceControl";
            this.variantSequenceControl.CheckChanged += new System.EventHandler(this.variantSequenceControl_CheckChanged);
            // 
            // progressWizardPage
            // 
            resources.ApplyResources(this.progressWizardPage, "progressWizardPage");
            this.progressWizardPage.AllowBack = false;
            this.progressWizardPage.AllowNext = false;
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
            // successWizardPage
            // 
            resources.ApplyResources(this.successWizardPage, "successWizardPage");
            this.successWizardPage.AllowBack = false;
            this.successWizardPage.AllowCancel = false;
            this.successWizardPage.AllowNext = false;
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
            this.labelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelControl6.Name = "labelControl6";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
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
            // QueryTestRunStartParametersWizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryTestRunStartParametersWizardForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.queryTestRunStartParametersWizardForm_FormClosing);
            this.Load += new System.EventHandler(this.queryTestRunStartParametersWizardForm_Load);
            this.Shown += new System.EventHandler(this.queryTestRunStartParametersWizardForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.testRunDetailsWizardPage.ResumeLayout(false);
            this.testRunDetailsWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.onlyCreateTestRunCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.errorOccurredWizardPage.ResumeLayout(false);
            this.errorOccurredWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.environmentComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testPlanTextBox.Properties)).EndInit();
            this.selectTestCasesWizardPage.ResumeLayout(false);
            this.selectVariantsWizardPage.ResumeLayout(false);
            this.progressWizardPage.ResumeLayout(false);
            this.progressWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).EndInit();
            this.successWizardPage.ResumeLayout(false);
            this.successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Owns non-control components such as the bar manager, popup menu and worker, and is
        /// disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
        private WelcomeWizardPage testRunDetailsWizardPage;
        private WizardPage selectTestCasesWizardPage;
        private CompletionWizardPage successWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit testPlanTextBox;
        private ExtendedControlsLibrary.Skinning.CustomListBox.MyListBoxControl environmentComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl environmentLabel;
        private WizardPage selectVariantsWizardPage;
        private PlannedTestUnitSelectControl selectTestCasesControl;
        private PlannedTestCaseVariantsSequenceControl variantSequenceControl;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
        private PopupMenu optionsPopupMenu;
        private BarButtonItem detailedErrorsButton;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
        private System.ComponentModel.BackgroundWorker progressBackgroundWorker;
        private WizardPage errorOccurredWizardPage;
        private WizardPage progressWizardPage;
        /// <summary>
        /// Table for the details page, created at runtime in InitializeStartWizardLayout. Row 2
        /// holds the environment label and list.
        /// </summary>
        private TablePanel startWizardDetailsTablePanel;
        private MarqueeProgressBarControl progressBarControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl progressLabel;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit onlyCreateTestRunCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl6;
        private PictureBox pictureBox1;
        /// <summary>
        /// Prepares the page sequence for the bound run and returns to the details page. A retest
        /// drops the case page and never shows variants. Otherwise, the variant page is inserted
        /// after the case page only when the plan requires it. For example, a retest leaves
        /// details, progress, error and success. A plan with variants keeps all six pages.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            _startWizardReady = false;
            base.InitiallyFillLists();
            // Restores the saved state of the only-create option, keeping its current value as the
            // default when nothing was saved.
            onlyCreateTestRunCheckEdit.Checked = PersistanceHelper.RestoreValue(nameof(onlyCreateTestRunCheckEdit) + "." + nameof(onlyCreateTestRunCheckEdit.Checked), onlyCreateTestRunCheckEdit.Checked).ToBoolean();

            if (!TestRun.IsEmpty) throw new Exception(Properties.Resources.TestRunNotEmpty);

            if (DBObjectBase.IsNullOrEmpty(_startPlan)) throw new Exception(Properties.Resources.TestPlanNotFound);

            ensureEnvironmentComboBoxFilled();

            _showVariants = RetestCreation != null ? false : ReadStartWizardShowVariants();

            if (RetestCreation != null) wizardControl.Pages.Remove(selectTestCasesWizardPage);
            if (_showVariants && !wizardControl.Pages.Contains(selectVariantsWizardPage))
            {
                int selectTestCasesPageIndex = wizardControl.Pages.IndexOf(selectTestCasesWizardPage);
                wizardControl.Pages.Insert(selectTestCasesPageIndex + 1, selectVariantsWizardPage);
            }
            else if (!_showVariants)
            {
                wizardControl.Pages.Remove(selectVariantsWizardPage);
            }

            // The environment row is shown unless the user setting hides a single choice and there
            // is exactly one. With the setting on, one environment hides the row, while zero or
            // two or more keep it visible so the user can see the problem or choose.
            bool showEnvironment = !ReadStartWizardHideSingleEnvironment() || environmentComboBox.Items.Count != 1;
            foreach (int controlIndex in new[] { 2 })
            {
                environmentLabel.Visible = environmentComboBox.Visible = showEnvironment;
                // Hiding collapses row 2 to absolute height 0; showing restores a relative share
                // of 1 like the other rows.
                startWizardDetailsTablePanel.Rows[controlIndex].Style = showEnvironment
                    ? TablePanelEntityStyle.Relative
                    : TablePanelEntityStyle.Absolute;
                startWizardDetailsTablePanel.Rows[controlIndex].Height = showEnvironment ? 1 : 0;
            }

            wizardControl.SelectedPage = testRunDetailsWizardPage;
            UpdateStartWizardMetrics();
        }

        /// <summary>
        /// Builds the environment list once per bound run. Names are passed through CleanupName,
        /// blanks dropped, duplicates removed without regard to case, and the rest sorted by
        /// current culture. A single entry is selected automatically. Otherwise the default-named
        /// entry is selected, or none (index -1), which keeps Next disabled until the user picks
        /// one.
        /// </summary>
        private void ensureEnvironmentComboBoxFilled()
        {
            if (_envFilled)
            {
                return;
            }

            string[] names = (ReadStartWizardEnvironments() ?? Array.Empty<string>()).ToArray();
            string defaultName = TestEnvironment.CleanupName(names.FirstOrDefault(TestEnvironment.IsDefaultName));
            string[] environmentNames = names
                .Select(TestEnvironment.CleanupName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.CurrentCulture)
                .ToArray();

            environmentComboBox.BeginUpdate();
            try
            {
                environmentComboBox.Items.Clear();
                environmentComboBox.Items.AddRange(environmentNames);
                environmentComboBox.SelectedIndex = environmentNames.Length == 1
                    ? 0
                    : Array.FindIndex(environmentNames, name => string.Equals(name, defaultName, StringComparison.OrdinalIgnoreCase));
                if (environmentNames.Length == 0)
                {
                    environmentComboBox.Text = string.Empty;
                }
                _envFilled = true;
            }
            finally
            {
                environmentComboBox.EndUpdate();
            }
        }

        /// <summary>
        /// Next on the last input page starts creation instead of moving on. That page is details
        /// for a retest, variants when shown, or cases otherwise. UpdateUI runs first so AllowNext
        /// reflects the current input before it is checked. Since &amp;&amp; binds tighter than ||,
        /// the condition reads as three separate cases.
        /// </summary>
        private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            if (RetestCreation != null && e.Page == testRunDetailsWizardPage ||
                e.Page == selectVariantsWizardPage ||
                e.Page == selectTestCasesWizardPage && !_showVariants)
            {
                e.Handled = true;
                UpdateUI();
                if (e.Page.AllowNext)
                {
                    doExport();
                }
            }

            UpdateUI();
        }

        /// <summary>
        /// Back from the error page returns to the page where creation was started, so the user can
        /// change the input and press Start again.
        /// </summary>
        private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            if (e.Page == errorOccurredWizardPage)
            {
                wizardControl.SelectedPage = RetestCreation == null ? (_showVariants ? selectVariantsWizardPage : selectTestCasesWizardPage) : testRunDetailsWizardPage;
                e.Handled = true;
            }

            UpdateUI();
        }

        /// <summary>
        /// The wizard's own cancel handling is suppressed. While the worker runs, the user is asked
        /// to confirm and the dialog stays open. Otherwise the form closes, with OK if the success
        /// page is showing and Cancel if not.
        /// </summary>
        private void wizardControl_CancelClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            if (progressBackgroundWorker.IsBusy)
            {
                DialogResult = DialogResult.None;
                RequestStartWizardCancellation(true);
            }
            else
            {
                DialogResult = wizardControl.SelectedPage == successWizardPage ? DialogResult.OK : DialogResult.Cancel;
                Close();
            }
            UpdateUI();
        }

        private void wizardControl_FinishClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shows the full trace of the last stored failure in a modal text window.
        /// </summary>
        private void detailedErrorsButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            string details = Logger.MakeTraceMessage(_exception);

            using (TextBoxForm textBoxForm = new TextBoxForm())
            {
                textBoxForm.Initialize(false, details, detailedErrorsButton.Caption);
                textBoxForm.ShowDialog(this);
            }
        }

        private void environmentComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void titleTextBox_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void variantSequenceControl_CheckChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void selectTestCasesControl_CheckChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Finish is always hidden. Next is renamed Start on the page where creation is started.
        /// The progress page shows only Cancel, disabled after cancellation was requested. The
        /// success page shows only Cancel, relabelled Close.
        /// </summary>
        private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
        {
            e.FinishButton.Visible = false;

            if ((RetestCreation != null && wizardControl.SelectedPage == testRunDetailsWizardPage) ||
                wizardControl.SelectedPage == selectVariantsWizardPage ||
                (wizardControl.SelectedPage == selectTestCasesWizardPage && !_showVariants))
            {
                e.NextButton.Text = Properties.Resources.SR_Start;
            }
            else if (wizardControl.SelectedPage == progressWizardPage)
            {
                e.NextButton.Visible = e.PrevButton.Visible = false;
                e.CancelButton.Button.Enabled = !_cancellationRequested;
            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
                e.NextButton.Visible = false;
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                e.CancelButton.Visible = true;
                e.CancelButton.Text = Properties.Resources.SR_Close;
                e.PrevButton.Visible = e.NextButton.Visible = false;
            }
        }

        /// <summary>
        /// When set, the wizard skips case and variant selection, and the worker calls this with
        /// the bound run and replaces it with the result.
        /// </summary>
        public Func<TestRun, TestRun> RetestCreation { get; set; }

        /// <summary>
        /// When not null, the environment list is limited to this single name.
        /// </summary>
        public string FixedEnvironmentName { get; set; }

        /// <summary>
        /// The protected virtual methods from here on hold the business-layer reads, writes and
        /// prompts, so a derived form can override them.
        /// </summary>
        protected virtual TestPlan ReadStartWizardPlan(TestRun run) => run.TestPlan;

        /// <summary>
        /// Either the plan's allowed environments or just the fixed name; a null result is treated
        /// as an empty list by the caller.
        /// </summary>
        protected virtual IEnumerable<string> ReadStartWizardEnvironments()
        {
            return FixedEnvironmentName == null
                ? _startPlan.AllowedEnvironmentNames
                : new[] { FixedEnvironmentName };
        }

        protected virtual bool ReadStartWizardShowVariants()
        {
            return new TestRunController(MainHost.Current.CurrentProject).MustShowVariantsSelectionForCreatingNewTestRun(_startPlan);
        }

        protected virtual bool ReadStartWizardHideSingleEnvironment()
        {
            return MainHost.Current.CurrentUser.ProjectSettings.TreeHideEnvironmentIfOnlyOne;
        }

        protected virtual string ReadStartWizardPlanTitle() => _startPlan.TitleIntelligent;

        protected virtual string ReadStartWizardDefaultName()
        {
            return MainHost.Current.CurrentProject.Settings.GetNewTestRunDefaultName(_startPlan, MainHost.Current.CurrentUser);
        }

        /// <summary>
        /// Writes the chosen environment to the bound run.
        /// </summary>
        protected virtual void WriteStartWizardEnvironment(string name) => TestRun.CheckSetEnvironment(name);

        protected virtual void ClearStartWizardRun() => _testRun.Clear();

        protected virtual void StoreStartWizardRun() => _testRun.Store();

        /// <summary>
        /// Deletes only a non-empty run, so a cancel before anything was stored deletes nothing.
        /// </summary>
        protected virtual void DeleteStartWizardRun()
        {
            if (!_testRun.IsEmpty)
            {
                _testRun.Delete();
            }
        }

        protected virtual void FillStartWizardTemplate(
            ITree<PlannedTestUnitOrCaseOrVariantHolder> items,
            PlannedTestCaseVariantValueCollectionCollection variants)
        {
            TestRunController.FillTestRunFromTemplate(_testRun, items, variants, MainHost.Current.CurrentUser);
        }

        /// <summary>
        /// Asks a Yes/No question with No as the default button; only Yes lets cancellation go
        /// ahead.
        /// </summary>
        protected virtual bool ConfirmStartWizardCancellation()
        {
            return ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(
                new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation()
                {
                    Owner = this,
                    Text = Properties.Resources.SR_ConfirmCancelCopying,
                    Caption = AppVersion.AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                }) == DialogResult.Yes;
        }

        /// <summary>
        /// Builds the page layouts in code. The details page gets a 74-unit label column and four
        /// rows: plan, title, environment and the only-create option. The selection, progress,
        /// error and success pages each get a single table. Layout and size events on the selection
        /// controls and the wizard queue a minimum-size pass, and environment list resizes queue a
        /// height pass.
        /// </summary>
        private void InitializeStartWizardLayout()
        {
            panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
            foreach (BaseWizardPage page in wizardControl.Pages)
            {
                page.Padding = Padding.Empty;
            }

            startWizardDetailsTablePanel = WizardPageLayout.CreateTable(testRunDetailsWizardPage, growsWithForm: true);
            TablePanel table = startWizardDetailsTablePanel;
            table.Padding = new Padding(5, 12, 5, 12);
            table.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.Absolute, 74));
            for (int index = 0; index < 4; index++)
            {
                table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1));
            }
            DialogTableLayout.AddCell(table, labelControl1, 0, 0, new Padding(0, 3, 6, 6));
            DialogTableLayout.AddCell(table, testPlanTextBox, 0, 1, new Padding(0, 0, 1, 6));
            DialogTableLayout.AddCell(table, labelControl2, 1, 0, new Padding(0, 3, 6, 6));
            DialogTableLayout.AddCell(table, titleTextBox, 1, 1, new Padding(0, 0, 1, 6));
            DialogTableLayout.AddCell(table, environmentLabel, 2, 0, new Padding(0, 3, 6, 6));
            DialogTableLayout.AddCell(table, environmentComboBox, 2, 1, new Padding(0, 0, 1, 16));
            DialogTableLayout.AddCell(table, onlyCreateTestRunCheckEdit, 3, 1, new Padding(0, 0, 0, 0));
            DialogTableLayout.BindLabelColumn(table, new[] { labelControl1, labelControl2, environmentLabel }, 68, 0.4);
            onlyCreateTestRunCheckEdit.Properties.AutoWidth = false;
            testPlanTextBox.Properties.ReadOnly = true;
            testPlanTextBox.TabStop = false;
            testPlanTextBox.UseContentBasedHeight = titleTextBox.UseContentBasedHeight = true;
            environmentComboBox.HorizontalScrollbar = false;
            environmentComboBox.ItemAutoHeight = true;
            environmentComboBox.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            environmentComboBox.Appearance.Options.UseTextOptions = true;
            environmentComboBox.SizeChanged += (_, _) => QueueStartWizardEnvironmentHeight();

            foreach ((WizardPage page, Control control) in new (WizardPage Page, Control Control)[]
            {
                (selectTestCasesWizardPage, selectTestCasesControl),
                (selectVariantsWizardPage, variantSequenceControl)
            })
            {
                TablePanel pageTable = WizardPageLayout.CreateTable(page, growsWithForm: false);
                pageTable.Padding = Padding.Empty;
                WizardPageLayout.AddRow(pageTable, control, growsWithForm: true);
                control.Margin = Padding.Empty;
            }

            TablePanel progressTable = WizardPageLayout.CreateTable(progressWizardPage, growsWithForm: true);
            WizardPageLayout.AddRow(progressTable, progressBarControl, false);
            WizardPageLayout.AddRow(progressTable, progressLabel, false);

            TablePanel errorTable = WizardPageLayout.CreateTable(errorOccurredWizardPage, growsWithForm: false);
            WizardPageLayout.AddRow(errorTable, errorTextMemoEdit, growsWithForm: true);
            errorTextMemoEdit.Properties.ReadOnly = true;
            WizardPageLayout.AddRow(errorTable, optionsButton, false);
            WizardPageLayout.ConfigureButton(optionsButton);
            optionsButton.ImageOptions.Image = null;
            optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;

            TablePanel successTable = WizardPageLayout.CreateTable(successWizardPage, growsWithForm: true);
            successTable.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.Relative, 1));
            successTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1));
            WizardPageLayout.PlaceControl(successTable, pictureBox1, 0, 0);
            WizardPageLayout.ConfigurePicture(pictureBox1);
            WizardPageLayout.PlaceControl(successTable, labelControl6, 0, 1);

            selectTestCasesControl.Layout += (_, _) => QueueStartWizardMinimum();
            variantSequenceControl.Layout += (_, _) => QueueStartWizardMinimum();
            wizardControl.SizeChanged += (_, _) => QueueStartWizardMinimum();
            UpdateStartWizardMetrics();
        }
        /// <summary>
        /// Pushes the form font down to every descendant, including editor and label appearances,
        /// so every control matches the form after font or DPI changes. It then rescales the list
        /// item height, progress bar and button padding. It returns early until the details table
        /// exists, so earlier font changes do nothing. For example, a font 17 pixels high at 100
        /// percent scale gives list items 25 pixels high.
        /// </summary>
        private void UpdateStartWizardMetrics()
        {
            if (startWizardDetailsTablePanel == null)
            {
                return;
            }

            void Apply(Control parent)
            {
                foreach (Control child in parent.Controls)
                {
                    child.Font = Font;
                    if (child is DevExpress.XtraEditors.BaseEdit editor)
                    {
                        editor.Properties.Appearance.Font = Font;
                        editor.Properties.Appearance.Options.UseFont = true;
                    }
                    if (child is DevExpress.XtraEditors.LabelControl label)
                    {
                        label.Appearance.Font = Font;
                        label.Appearance.Options.UseFont = true;
                    }
                    Apply(child);
                }
            }

            Apply(panelControl1);
            environmentComboBox.ItemHeight = Font.Height + LogicalToDeviceUnits(8);
            QueueStartWizardEnvironmentHeight();
            progressBarControl.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(24), Font.Height));
            optionsButton.Padding = new Padding(
                LogicalToDeviceUnits(12),
                LogicalToDeviceUnits(4),
                LogicalToDeviceUnits(12),
                LogicalToDeviceUnits(4));
            QueueStartWizardMinimum();
        }

        /// <summary>
        /// Keeps a restored size. Otherwise it sets the resource client size, falling back to 579
        /// by 424 logical units scaled for DPI, and centres the form on its parent. MinimumSize is
        /// cleared first so the new size is not clamped.
        /// </summary>
        private void ApplyStartWizardInitialSize(bool savedSize)
        {
            if (savedSize)
            {
                return;
            }

            MinimumSize = Size.Empty;
            ClientSize = LogicalToDeviceUnits(DialogTableLayout.ResourceClientSize(
                typeof(QueryTestRunStartParametersWizardForm),
                new Size(579, 424)));
            QueueStartWizardMinimum();
            CenterToParent();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateStartWizardMetrics();
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateStartWizardMetrics();
        }

        /// <summary>
        /// Deferred with BeginInvoke so it runs after the current layout. The list gets a fixed
        /// height: the larger of the tallest wrapped item and 2 to 5 item rows, plus 30 logical
        /// units. For example, three entries with 25-pixel items and 17-pixel text give max(17, 75)
        /// + 30 = 105 pixels. Min and max are set to the same height, and width 0 leaves the width
        /// free. SizeChanged raised inside the callback is ignored because the flag is still set.
        /// </summary>
        private void QueueStartWizardEnvironmentHeight()
        {
            if (_environmentHeightQueued || !IsHandleCreated || IsDisposed)
            {
                return;
            }

            _environmentHeightQueued = true;
            BeginInvoke(() =>
            {
                try
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    int textWidth = Math.Max(
                        LogicalToDeviceUnits(100),
                        environmentComboBox.ClientSize.Width - LogicalToDeviceUnits(32));
                    int textHeight = Math.Max(
                        environmentComboBox.Items.Cast<string>()
                            .Select(name => TextRenderer.MeasureText(
                                name,
                                Font,
                                new Size(textWidth, int.MaxValue),
                                TextFormatFlags.Left | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix).Height)
                            .DefaultIfEmpty(Font.Height)
                            .Max(),
                        Math.Clamp(environmentComboBox.Items.Count, 2, 5) * environmentComboBox.ItemHeight)
                        + LogicalToDeviceUnits(30);
                    Size size = new Size(0, textHeight);
                    if (environmentComboBox.MinimumSize != size)
                    {
                        environmentComboBox.MinimumSize = size;
                    }
                    if (environmentComboBox.MaximumSize != size)
                    {
                        environmentComboBox.MaximumSize = size;
                    }
                }
                finally
                {
                    _environmentHeightQueued = false;
                }
            });
        }

        /// <summary>
        /// Deferred and skipped until the form is visible. The minimum window size is the larger of
        /// two values. One is the default client size plus the window border. The other is the
        /// current page's needed content size plus everything around that page. Selection pages use
        /// their control's MinimumSize, and other pages use 400 by 220 logical units. For example,
        /// a window 600 wide with a 540-wide page and 500-wide content needs at least 560 for
        /// content.
        /// </summary>
        private void QueueStartWizardMinimum()
        {
            if (_startMinimumQueued || !IsHandleCreated || IsDisposed)
            {
                return;
            }

            _startMinimumQueued = true;
            BeginInvoke(() =>
            {
                try
                {
                    if (IsDisposed || !Visible || wizardControl.SelectedPage == null)
                    {
                        return;
                    }

                    BaseWizardPage page = wizardControl.SelectedPage;
                    Size content = page == selectTestCasesWizardPage ? selectTestCasesControl.MinimumSize
                        : page == selectVariantsWizardPage ? variantSequenceControl.MinimumSize
                        : LogicalToDeviceUnits(new Size(400, 220));
                    Size fullChrome = LogicalToDeviceUnits(DialogTableLayout.ResourceClientSize(
                        typeof(QueryTestRunStartParametersWizardForm),
                        new Size(579, 424)));
                    Size windowChrome = new Size(
                        fullChrome.Width + Width - ClientSize.Width,
                        fullChrome.Height + Height - ClientSize.Height);
                    MinimumSize = new Size(
                        Math.Max(windowChrome.Width, content.Width + Width - page.ClientSize.Width),
                        Math.Max(windowChrome.Height, content.Height + Height - page.ClientSize.Height));
                }
                finally
                {
                    _startMinimumQueued = false;
                }
            });
        }

        /// <summary>
        /// Clears MinimumSize so a smaller saved size can be restored, and treats any change to
        /// ClientSize as a saved size. The binding flag keeps UpdateUI quiet while the lists fill.
        /// An empty-run or missing-plan check in InitiallyFillLists throws out of Load.
        /// </summary>
        private void queryTestRunStartParametersWizardForm_Load(object sender, EventArgs e)
        {
            MinimumSize = Size.Empty;
            Size previousClientSize = ClientSize;
            RestoreStartWizardState();
            bool hasSavedSize = ClientSize != previousClientSize;
            CenterToParent();
            _bindingStartWizard = true;
            try
            {
                InitiallyFillLists();
                FillItemToControls();
            }
            finally
            {
                _bindingStartWizard = false;
            }
            ApplyStartWizardInitialSize(hasSavedSize);
            UpdateUI();
        }

        /// <summary>
        /// A running worker blocks closing and requests cancellation, asking for confirmation only
        /// when the user closed the window. An attempt left open after an error blocks closing
        /// until cleanup finishes, and its completion closes the form again. Only a clean close
        /// saves the only-create option and the window state.
        /// </summary>
        private void queryTestRunStartParametersWizardForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (progressBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                RequestStartWizardCancellation(e.CloseReason == CloseReason.UserClosing);
                return;
            }

            if (_creationAttemptStarted)
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                StartStartWizardCleanup();
                return;
            }

            PersistanceHelper.SaveValue(
                nameof(onlyCreateTestRunCheckEdit) + "." + nameof(onlyCreateTestRunCheckEdit.Checked),
                onlyCreateTestRunCheckEdit.Checked);
            PersistStartWizardState();
        }

        /// <summary>
        /// The minimum-size pass is queued again here because the pass does nothing until the form
        /// is visible.
        /// </summary>
        private void queryTestRunStartParametersWizardForm_Shown(object sender, EventArgs e)
        {
            titleTextBox.Focus();
            QueueStartWizardMinimum();
        }

        protected virtual void RestoreStartWizardState()
        {
            RestoreState();
        }

        protected virtual void PersistStartWizardState()
        {
            PersistState();
        }
    }
}
