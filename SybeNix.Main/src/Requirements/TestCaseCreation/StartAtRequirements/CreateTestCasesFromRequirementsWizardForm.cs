/*
 * Runs a modal wizard that creates test cases from a requirement chapter and document into one or
 * more chosen test units. The user checks destinations in a tree, sets the keep-tree-structure
 * option and presses Start. That builds one creator information per destination and hands the list
 * to a BackgroundWorker, which calls CreateRequirementCases for each entry and collects the
 * results in _result. RunWorkerCompleted then closes the form on cancel, shows the error page on
 * an exception, or shows a created/skipped summary on the success page. UpdateUI and
 * wizardControl_CustomizeCommandButtons both switch on the selected page to set the buttons, and
 * each throws on a page it does not list. Initialize has to be called before Start, because its
 * chapter and document are copied into every creator information.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Requirements.TestCaseCreation.StartAtRequirements
{
    /// <summary>
    /// Closing through the success page's Close button yields DialogResult.OK, and FirstTestCase
    /// can then be read by the caller.
    /// </summary>
    public class CreateTestCasesFromRequirementsWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// Holds one creator result per destination, in destination order. It is cleared at each
        /// start, so a retry after the error page does not add to the counts of an earlier run.
        /// </summary>
        readonly List<TestCaseFromRequirementsCreatorResult> _result = new List<TestCaseFromRequirementsCreatorResult>();
        /// <summary>
        /// This and _document stay null until Initialize is called and are passed unchanged to
        /// every destination's creator information.
        /// </summary>
        ReqChapter _chapter;
        ReqDocument _document;

        /// <summary>
        /// Mirrors testUnitSelectControl.CheckCount and is refreshed by both selection handlers.
        /// UpdateUI reads it to decide whether Next is allowed on the destination page.
        /// </summary>
        int _selectedItemsCount;
        /// <summary>
        /// Set only when the worker ends with a non-cancel exception, and read by the
        /// detailed-errors menu item on the error page.
        /// </summary>
        private Exception _exception;

        /// <summary>
        /// Gives null when there are no results or when the first result carries no test case, so
        /// callers must check for null.
        /// </summary>
        public TestCase FirstTestCase => _result.FirstOrDefault()?.FirstTestCase;


        public CreateTestCasesFromRequirementsWizardForm()
        {
            InitializeComponent();
            // This runs after InitializeComponent because it configures controls that only exist
            // from then on.
            InitializeRequirementCreationLayout();

            // Subscribing is skipped in the designer, where the selection control is not live.
            if (!DesignModeHelper.IsDesignMode)
            {
                // The tree raises this list of handlers as well as SelectionChanged, and both
                // paths refresh the checked count.
                testUnitSelectControl.NeedUpdateUI.Add(
                    testSuitSelectControl_NeedUpdateUI);
            }
        }

        /// <summary>
        /// Only stores the references; nothing is read from them until processing starts.
        /// </summary>
        public void Initialize(ReqChapter chapter, ReqDocument document)
        {
            _chapter = chapter;
            _document = document;
        }

        private void testSuitSelectControl_NeedUpdateUI(object sender, EventArgs e)
        {
            // The count is taken before UpdateUI so that the Next state reflects the new
            // selection.
            _selectedItemsCount = testUnitSelectControl.CheckCount;
            UpdateUI();
        }

        public override void UpdateUI()
        {
            // The guard is needed because cancelling on the processing page pumps the completion
            // handler, which can close the form before the final UpdateUI call in the cancel
            // handler runs.
            if (IsDisposed
                || Disposing
                || wizardControl == null
                || wizardControl.IsDisposed)
            {
                return;
            }

            // The base update runs first; the page-specific button rules below are applied after
            // it.
            base.UpdateUI();

            // A null flag leaves that button's current state unchanged, so the error page keeps
            // whatever Back was set to before.
            bool? enable = null;
            bool? enableBack = null;
            if (wizardControl.SelectedPage == destinationSelectWizardPage)
            {
                // Next is enabled only when at least one destination is checked.
                enable =
                    _selectedItemsCount > 0;
                // The destination page is the first page, so there is nothing to go back to.
                enableBack = false;
            }
            else if (wizardControl.SelectedPage == optionsWizardPage)
            {
                enable = true;
                // Back returns to the destination page so the user can change the selection.
                enableBack = true;
            }
            else if (wizardControl.SelectedPage == processingWizardPage)
            {
                // Both stay off while the worker runs; the wizard's Cancel button is the only way
                // out.
                enable = false;
                enableBack = false;

            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
                // Nothing follows an error; Next would reach the success page.
                enable = false;
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // Next is left unchanged here; the success page hides it in
                // wizardControl_CustomizeCommandButtons anyway.
                enableBack = false;
            }
            else
            {
                // Every page must be listed here and in wizardControl_CustomizeCommandButtons.
                // Otherwise a page change throws.
                throw new Exception();
            }
            // Only a decided value is written, so a null flag never overwrites the page's existing
            // setting.
            if (enable != null)
            {
                wizardControl.SelectedPage.AllowNext = enable.Value;
            }
            if (enableBack != null)
            {
                wizardControl.SelectedPage.AllowBack = enableBack.Value;
            }
        }

        
        /// <summary>
        /// Runs whenever the wizard lays out its buttons and decides visibility and captions per
        /// page, while UpdateUI decides whether they are enabled.
        /// </summary>
        private void wizardControl_CustomizeCommandButtons(
            object sender, CustomizeCommandButtonsEventArgs e)
        {
            // The wizard never shows Finish; the success page closes through the Cancel button
            // instead.
            e.FinishButton.Visible = false;
            if (wizardControl.SelectedPage == destinationSelectWizardPage)
            {
                destinationSelectWizardPage.AllowBack = false;
                // Back is both forbidden and drawn disabled, matching the state that UpdateUI sets
                // for this page.
                WizardPageLayout.ShowDisabledBack(e);
            }
            else if (wizardControl.SelectedPage == optionsWizardPage)
            {
                e.PrevButton.Visible = true;
                // Next is relabelled because wizardControl_NextClick starts processing from this
                // page instead of simply advancing.
                e.NextButton.Text = Resources.SR_Start;
            }
            else if (wizardControl.SelectedPage == processingWizardPage)
            {
                // Only Cancel stays, and wizardControl_CancelButtonClick asks for confirmation
                // before stopping the worker.
                e.CancelButton.Visible = true;
                e.PrevButton.Visible = false;
                e.NextButton.Visible = false;

            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            { }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // Cancel is reused as the Close button; wizardControl_CancelButtonClick turns it
                // into an OK close.
                e.CancelButton.Visible = true;
                e.CancelButton.Text = Resources.SR_Close;
                e.FinishButton.Visible = false;
                e.PrevButton.Visible = false;
                e.NextButton.Visible = false;
            }
            else
            {
                // Reached only for a page that is not listed above.
                throw new Exception();
            }
        }

        /// <summary>
        /// Everything here is skipped in the designer, where there is no parent to centre on and no
        /// stored option to restore.
        /// </summary>
        private void CreateTestCasesFromRequirementsWizardForm_Load(
            object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                CenterToParent();

                // The option is restored under the key "keepTreeStructureCheckEdit.Checked". The
                // designer value serves as the fallback when nothing is stored or the value does
                // not convert.
                keepTreeStructureCheckEdit.Checked =
                    PersistanceHelper.RestoreValue(
                        nameof(keepTreeStructureCheckEdit) + "." +
                        nameof(keepTreeStructureCheckEdit.Checked),
                        keepTreeStructureCheckEdit.Checked).ToBoolean(
                        keepTreeStructureCheckEdit.Checked);

                // The lists are filled and pushed to the controls before UpdateUI, so the button
                // states match the loaded content.
                InitiallyFillLists();
                FillItemToControls();
                UpdateUI();
            }
        }

        /// <summary>
        /// Saves the keep-tree-structure option on every close except a refused one.
        /// </summary>
        private void CreateTestCasesFromRequirementsWizardForm_FormClosing(
            object sender, FormClosingEventArgs e)
        {
            // While the worker runs, a user close is refused. In that case the option is not saved
            // either, because of the early return.
            if (e.CloseReason == CloseReason.UserClosing &&
                creationBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            // Uses the same key as the restore in the Load handler, so the next opening starts
            // with this choice.
            PersistanceHelper.SaveValue(
                nameof(keepTreeStructureCheckEdit) + "." +
                nameof(keepTreeStructureCheckEdit.Checked),
                keepTreeStructureCheckEdit.Checked);
        }

        /// <summary>
        /// Chooses how to close based on the page: confirm and stop the worker on the processing
        /// page, report OK on the success page, and report Cancel everywhere else.
        /// </summary>
        private void wizardControl_CancelButtonClick(object sender, CancelEventArgs e)
        {
            if (wizardControl.SelectedPage == processingWizardPage)
            {
                if (MyMessageBox.Show(
                        new MyMessageBoxInformation
                        {
                            Owner = this,
                            Text = Resources.SR_ConfirmCancelCopying,
                            Caption = AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.YesNo,
                            Icon = MessageBoxIcon.Question,
                            DefaultButton = MessageBoxDefaultButton.Button2
                        }) != DialogResult.Yes)
                {
                    // Declining the prompt keeps the wizard on the processing page and keeps the
                    // dialog open.
                    e.Cancel = true;
                    // Resetting the result keeps a modal dialog from closing after the refused
                    // cancel.
                    DialogResult = DialogResult.None;
                }
                else
                {
                    // This blocks until the worker has finished, so IsBusy is false before the
                    // dialog closes.
                    checkStopBackgroundWorker();
                }
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // On the success page the Cancel button is labelled Close. Suppressing the
                // wizard's cancel and setting OK makes closing from there report success.
                e.Cancel = true;
                DialogResult = DialogResult.OK;
                // Close goes through the closing handler, which saves the option because the
                // worker is no longer busy.
                Close();
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                // This covers the destination, options and error pages, where nothing is running.
                Close();
            }
            // The guard in UpdateUI matters here, because the form may already be closed or
            // disposed at this point.
            UpdateUI();
        }

        /// <summary>
        /// Only the error page changes how Back works; on the other pages the wizard handles Back
        /// itself.
        /// </summary>
        private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            if (e.Page == errorOccurredWizardPage)
            {
                // Back from the error page skips the processing page, which precedes it in page
                // order, so the user can start again from the options.
                wizardControl.SelectedPage = optionsWizardPage;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only the options page is intercepted; on the other pages Next advances as usual.
        /// </summary>
        private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            if (e.Page == optionsWizardPage)
            {
                e.Handled = true;
                // The page is switched before the worker starts so the processing page is showing.
                // Handled stops the wizard's own page advance.
                wizardControl.SelectedPage = processingWizardPage;
                // Runs synchronously up to RunWorkerAsync, so the click returns while the worker
                // is still running.
                coreProcess();
            }
        }

        /// <summary>
        /// Collects the destinations on the UI thread and starts the worker, so DoWork reads them
        /// only from its argument and not from the tree control.
        /// </summary>
        private void coreProcess()
        {
            List<TestCaseFromRequirementsCreatorInformation> creatorInformations =
                new List<TestCaseFromRequirementsCreatorInformation>();

            // Only direct children that carry a test unit become destinations. If none qualify,
            // the worker runs with an empty list and the zero-count warning summary appears.
            foreach (var node in testUnitSelectControl.SelectedItems.DirectChildren.Nodes)
            {
                if (node.Data.TestUnit != null)
                {
                    // The checkbox value is captured at this moment, so later toggles do not
                    // affect a run that has already started.
                    creatorInformations.Add(new TestCaseFromRequirementsCreatorInformation
                    {
                        Destination = node.Data.TestUnit,
                        ReqDocument = _document,
                        ReqChapter = _chapter,
                        KeepTreeStructure =
                            keepTreeStructureCheckEdit.Checked
                    });
                }
            }

            UpdateUI();
            // This runs before RunWorkerAsync, so no worker thread is writing to the list while it
            // is cleared.
            _result.Clear();
            // BackgroundWorker throws if it is already busy. Next is disabled on the processing
            // page, so a second start cannot come from that page.
            creationBackgroundWorker.RunWorkerAsync(creatorInformations);

            // Called again once the worker has been started.
            UpdateUI();
        }

        private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
        }

        /// <summary>
        /// Every page change, including the programmatic ones in the worker handlers, refreshes the
        /// button states.
        /// </summary>
        private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Runs on the worker thread and processes destinations in list order. An exception from
        /// one destination stops the loop, so later destinations are not processed and the
        /// exception reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private void importBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The cast matches the list type that coreProcess passes to RunWorkerAsync.
            var infos = (List<TestCaseFromRequirementsCreatorInformation>)e.Argument;
            foreach (var info in infos)
            {
                // _result is filled on the worker thread and read on the UI thread only after
                // completion. FirstTestCase is meaningful only from then on.
                _result.Add(CreateRequirementCases(info));
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the UI thread, so the label can be changed directly.
        /// </summary>
        private void importBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A user state that is not a string becomes null and hides the label, like an empty
            // status.
            string state = e.UserState as string;
            // A null or empty status hides the label rather than showing a blank line.
            if (string.IsNullOrEmpty(state))
            {
                statusLabel.Visible = false;
                statusLabel.Text = string.Empty;
            }
            else
            {
                statusLabel.Visible = true;
                statusLabel.Text = state;
            }
        }

        private void importBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancel that surfaces as an OperationCanceledException from the controller counts
            // as a user cancel, not as an error.
            if (e.Cancelled || e.Error is OperationCanceledException)
            {
                // A closing user is no longer refused here, because the worker has already
                // finished by the time this handler runs.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.Error != null)
            {
                // The exception is kept for the detailed-errors menu, which formats its full
                // trace.
                _exception = e.Error;
                // The memo shows only the message text; the full trace stays behind the
                // detailed-errors menu.
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                wizardControl.SelectedPage = errorOccurredWizardPage;
                UpdateUI();
            }
            else
            {
                // Both totals start at zero and are summed only in the warning branch below.
                int successCount = 0;
                int failedCount = 0;

                // The warning summary shows when anything was skipped or nothing was created. That
                // includes an empty _result, because All is true on an empty list. For example,
                // results of (2 created, 1 skipped) and (1 created, 0 skipped) give 3 created and
                // 1 skipped. Singular texts are used only when a count is exactly 1.
                if (_result.Any(r => r.FailedCount > 0) || _result.All(r => r.SuccessCount == 0))
                {
                    // Sums the counts across all destinations.
                    foreach (var result in _result)
                    {
                        successCount += result.SuccessCount;
                        failedCount += result.FailedCount;
                    }

                    // The page title is changed only in the warning branch.
                    successWizardPage.Text = Resources.Finished;
                    WizardPageLayout.SetWarningPicture(pictureBox2);
                    // The first format argument is the created count and the second is the skipped
                    // count. With 1 created and 3 skipped, this picks TestCaseCreated and
                    // TestCasesSkipped.
                    labelSuccessCount.Text =
                        string.Format(
                            (successCount == 1 ? Resources.TestCaseCreated : Resources.TestCasesCreated) + ", " +
                            (failedCount == 1 ? Resources.TestCaseSkipped : Resources.TestCasesSkipped),
                            successCount,
                            failedCount);
                }
                else
                {
                    // On full success the label keeps the text it got from the designer resources.
                    WizardPageLayout.RestorePicture(pictureBox2);
                }

                // The page change triggers wizardControl_SelectedPageChanged, and the explicit
                // UpdateUI below repeats the refresh.
                wizardControl.SelectedPage = successWizardPage;
                UpdateUI();
            }
        }

        /// <summary>
        /// Reads _exception, which is set only on the error path, and this item sits in the error
        /// page's options menu.
        /// </summary>
        private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string text = Logger.MakeTraceMessage(_exception);

            using (TextBoxForm form
                = new TextBoxForm())
            {
                form.Initialize(false, text, detailedErrorsButton.Caption);
                // Shown modally over the wizard; the using block disposes the text form after it
                // closes.
                form.ShowDialog(this);
            }
        }

        private void testUnitSelectControl_SelectionChanged(object sender, EventArgs e)
        {
            // Same refresh as testSuitSelectControl_NeedUpdateUI, for the tree's SelectionChanged
            // event.
            _selectedItemsCount = testUnitSelectControl.CheckCount;
            UpdateUI();
        }

        /// <summary>
        /// Releases the designer container, which owns the popup menu and the bar manager created
        /// with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
        private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;

        private DevExpress.XtraBars.BarManager barManager;

        private DevExpress.XtraBars.BarDockControl barDockControl5;
        private DevExpress.XtraBars.BarDockControl barDockControl6;
        private DevExpress.XtraBars.BarDockControl barDockControl7;
        private DevExpress.XtraBars.BarDockControl barDockControl8;
        private DevExpress.XtraBars.BarButtonItem underylingExceptionButton;

        /// <summary>
        /// Set up in InitializeComponent to report progress and support cancellation, with its
        /// three handlers attached there.
        /// </summary>
        private System.ComponentModel.BackgroundWorker creationBackgroundWorker;

        private MyPanelControl panelControl1;
        /// <summary>
        /// Pages are added in the order destination, options, processing, error, success, which is
        /// the order that Next and Back follow when they are not handled.
        /// </summary>
        private NoHeaderWizardControl wizardControl;
        private WelcomeWizardPage destinationSelectWizardPage;
        private CompletionWizardPage successWizardPage;
        private PictureBox pictureBox2;
        private MyLabelControl labelSuccessCount;
        private WizardPage processingWizardPage;
        private MarqueeProgressBarControl progressBarMarquee;
        private MyLabelControl statusLabel;
        private WizardPage errorOccurredWizardPage;
        private MyDropDownButton optionsButton;
        private MyMemoEdit errorTextMemoEdit;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl9;
        private DevExpress.XtraBars.BarDockControl barDockControl10;
        private DevExpress.XtraBars.BarDockControl barDockControl11;
        private DevExpress.XtraBars.BarDockControl barDockControl12;
        /// <summary>
        /// Set to single selection and to hide test cases and variants, so only test units can be
        /// checked.
        /// </summary>
        private TestUnitSelectTreeControl testUnitSelectControl;
        private WizardPage optionsWizardPage;
        private MyCheckEdit keepTreeStructureCheckEdit;

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                    typeof(CreateTestCasesFromRequirementsWizardForm));
            wizardControl = new NoHeaderWizardControl();
            destinationSelectWizardPage = new WelcomeWizardPage();
            testUnitSelectControl = new TestUnitSelectTreeControl();
            successWizardPage = new CompletionWizardPage();
            pictureBox2 = new PictureBox();
            labelSuccessCount = new MyLabelControl();
            processingWizardPage = new WizardPage();
            progressBarMarquee = new MarqueeProgressBarControl();
            statusLabel = new MyLabelControl();
            errorOccurredWizardPage = new WizardPage();
            optionsButton = new MyDropDownButton();
            optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            barManager = new DevExpress.XtraBars.BarManager(this.components);
            barDockControl5 = new DevExpress.XtraBars.BarDockControl();
            barDockControl6 = new DevExpress.XtraBars.BarDockControl();
            barDockControl7 = new DevExpress.XtraBars.BarDockControl();
            barDockControl8 = new DevExpress.XtraBars.BarDockControl();
            underylingExceptionButton = new DevExpress.XtraBars.BarButtonItem();
            errorTextMemoEdit = new MyMemoEdit();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            barDockControl9 = new DevExpress.XtraBars.BarDockControl();
            barDockControl10 = new DevExpress.XtraBars.BarDockControl();
            barDockControl11 = new DevExpress.XtraBars.BarDockControl();
            barDockControl12 = new DevExpress.XtraBars.BarDockControl();
            creationBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            panelControl1 = new MyPanelControl();
            optionsWizardPage = new WizardPage();
            keepTreeStructureCheckEdit = new MyCheckEdit();
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu)
                .BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager)
                .BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1)
                .BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)wizardControl)
                .BeginInit();
            wizardControl.SuspendLayout();
            destinationSelectWizardPage.SuspendLayout();
            successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox2)
                .BeginInit();
            processingWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)progressBarMarquee.Properties)
                .BeginInit();
            errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties)
                .BeginInit();
            optionsWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)keepTreeStructureCheckEdit.Properties)
                .BeginInit();
            SuspendLayout();
            // 
            // optionsPopupMenu
            // 
            optionsPopupMenu.LinksPersistInfo.AddRange(
                new DevExpress.XtraBars.LinkPersistInfo[]
                {
                    new DevExpress.XtraBars.LinkPersistInfo(
                        detailedErrorsButton)
                });
            optionsPopupMenu.Manager = barManager;
            optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
            detailedErrorsButton.Id = 0;
            detailedErrorsButton.ImageOptions.ImageIndex =
                (System.Int32)resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex");
            detailedErrorsButton.Name = "detailedErrorsButton";
            detailedErrorsButton.ItemClick += detailedErrorsButton_ItemClick;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControl5);
            barManager.DockControls.Add(barDockControl6);
            barManager.DockControls.Add(barDockControl7);
            barManager.DockControls.Add(barDockControl8);
            barManager.Form = this;
            barManager.Items.AddRange(
                new DevExpress.XtraBars.BarItem[]
                {
                    detailedErrorsButton,
                    underylingExceptionButton
                });
            barManager.MaxItemId = 5;
            // 
            // barDockControl5
            // 
            barDockControl5.CausesValidation = false;
            resources.ApplyResources(barDockControl5, "barDockControl5");
            barDockControl5.Manager = barManager;
            // 
            // barDockControl6
            // 
            barDockControl6.CausesValidation = false;
            resources.ApplyResources(barDockControl6, "barDockControl6");
            barDockControl6.Manager = barManager;
            // 
            // barDockControl7
            // 
            barDockControl7.CausesValidation = false;
            resources.ApplyResources(barDockControl7, "barDockControl7");
            barDockControl7.Manager = barManager;
            // 
            // barDockControl8
            // 
            barDockControl8.CausesValidation = false;
            resources.ApplyResources(barDockControl8, "barDockControl8");
            barDockControl8.Manager = barManager;
            // 
            // underylingExceptionButton
            // 
            resources.ApplyResources(underylingExceptionButton, "underylingExceptionButton");
            underylingExceptionButton.Id = 1;
            underylingExceptionButton.ImageOptions.ImageIndex =
                (System.Int32)resources.GetObject("underylingExceptionButton.ImageOptions.ImageIndex");
            underylingExceptionButton.Name = "underylingExceptionButton";
            // 
            // creationBackgroundWorker
            // 
            creationBackgroundWorker.WorkerReportsProgress = true;
            creationBackgroundWorker.WorkerSupportsCancellation = true;
            creationBackgroundWorker.DoWork += importBackgroundWorker_DoWork;
            creationBackgroundWorker.ProgressChanged +=
                importBackgroundWorker_ProgressChanged;
            creationBackgroundWorker.RunWorkerCompleted +=
                importBackgroundWorker_RunWorkerCompleted;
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
            // wizardControl
            // 
            wizardControl.AllowAutoScaling = DefaultBoolean.False;
            wizardControl.AllowTransitionAnimation = false;
            wizardControl.Controls.Add(destinationSelectWizardPage);
            wizardControl.Controls.Add(successWizardPage);
            wizardControl.Controls.Add(processingWizardPage);
            wizardControl.Controls.Add(errorOccurredWizardPage);
            wizardControl.Controls.Add(optionsWizardPage);
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(
                new BaseWizardPage[]
                {
                    this.destinationSelectWizardPage,
                    this.optionsWizardPage,
                    this.processingWizardPage,
                    this.errorOccurredWizardPage,
                    this.successWizardPage
                });
            wizardControl.WizardStyle = WizardStyle.WizardAero;
            wizardControl.SelectedPageChanged +=
                wizardControl_SelectedPageChanged;
            wizardControl.SelectedPageChanging +=
                wizardControl_SelectedPageChanging;
            wizardControl.CancelClick += wizardControl_CancelButtonClick;
            wizardControl.NextClick += wizardControl_NextClick;
            wizardControl.PrevClick += wizardControl_PrevClick;
            wizardControl.CustomizeCommandButtons +=
                wizardControl_CustomizeCommandButtons;
            // 
            // destinationSelectWizardPage
            // 
            destinationSelectWizardPage.Controls.Add(testUnitSelectControl);
            destinationSelectWizardPage.Name = "destinationSelectWizardPage";
            resources.ApplyResources(
                destinationSelectWizardPage,
                "destinationSelectWizardPage");
            // 
            // testUnitSelectControl
            // 
            resources.ApplyResources(testUnitSelectControl, "testUnitSelectControl");
            testUnitSelectControl.Appearance.Font =
                (System.Drawing.Font)resources.GetObject("testUnitSelectControl.Appearance.Font");
            testUnitSelectControl.Appearance.Options.UseFont = true;
            testUnitSelectControl.AutoInitialize = true;
            testUnitSelectControl.CheckDependenciesTestCaseId = 0;
            testUnitSelectControl.DisplayTestCases = false;
            testUnitSelectControl.DisplayTestCaseVariants = false;
            testUnitSelectControl.Name = "testUnitSelectControl";
            testUnitSelectControl.SingleSelect = true;
            testUnitSelectControl.SelectionChanged +=
                testUnitSelectControl_SelectionChanged;
            // 
            // successWizardPage
            // 
            successWizardPage.Controls.Add(pictureBox2);
            successWizardPage.Controls.Add(labelSuccessCount);
            successWizardPage.Name = "successWizardPage";
            resources.ApplyResources(successWizardPage, "successWizardPage");
            // 
            // pictureBox2
            // 
            resources.ApplyResources(pictureBox2, "pictureBox2");
            pictureBox2.BackColor = Color.Transparent;
            pictureBox2.Name = "pictureBox2";
            pictureBox2.TabStop = false;
            // 
            // labelSuccessCount
            // 
            resources.ApplyResources(labelSuccessCount, "labelSuccessCount");
            labelSuccessCount.Appearance.Font =
                (System.Drawing.Font)resources.GetObject("labelSuccessCount.Appearance.Font");
            labelSuccessCount.Appearance.Options.UseFont = true;
            labelSuccessCount.Appearance.Options.UseTextOptions = true;
            labelSuccessCount.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            labelSuccessCount.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            labelSuccessCount.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            labelSuccessCount.Name = "labelSuccessCount";
            // 
            // processingWizardPage
            // 
            processingWizardPage.Controls.Add(progressBarMarquee);
            processingWizardPage.Controls.Add(statusLabel);
            processingWizardPage.Name = "processingWizardPage";
            resources.ApplyResources(processingWizardPage, "processingWizardPage");
            // 
            // progressBarMarquee
            // 
            resources.ApplyResources(progressBarMarquee, "progressBarMarquee");
            progressBarMarquee.Name = "progressBarMarquee";
            // 
            // statusLabel
            // 
            resources.ApplyResources(statusLabel, "statusLabel");
            statusLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("statusLabel.Appearance.Font");
            statusLabel.Appearance.Options.UseFont = true;
            statusLabel.Appearance.Options.UseTextOptions = true;
            statusLabel.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            statusLabel.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            statusLabel.Name = "statusLabel";
            // 
            // errorOccurredWizardPage
            // 
            errorOccurredWizardPage.Controls.Add(optionsButton);
            errorOccurredWizardPage.Controls.Add(errorTextMemoEdit);
            errorOccurredWizardPage.Controls.Add(barDockControlLeft);
            errorOccurredWizardPage.Controls.Add(barDockControlRight);
            errorOccurredWizardPage.Controls.Add(barDockControlBottom);
            errorOccurredWizardPage.Controls.Add(barDockControlTop);
            errorOccurredWizardPage.Controls.Add(barDockControl3);
            errorOccurredWizardPage.Controls.Add(barDockControl4);
            errorOccurredWizardPage.Controls.Add(barDockControl2);
            errorOccurredWizardPage.Controls.Add(barDockControl1);
            errorOccurredWizardPage.Controls.Add(barDockControl9);
            errorOccurredWizardPage.Controls.Add(barDockControl10);
            errorOccurredWizardPage.Controls.Add(barDockControl11);
            errorOccurredWizardPage.Controls.Add(barDockControl12);
            errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
            // 
            // optionsButton
            // 
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Appearance.Font =
                (System.Drawing.Font)resources.GetObject("optionsButton.Appearance.Font");
            optionsButton.Appearance.Options.UseFont = true;
            optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
            optionsButton.DropDownControl = optionsPopupMenu;
            optionsButton.ImageOptions.Image = null;
            optionsButton.ImageOptions.Location = ImageLocation.MiddleRight;
            optionsButton.Name = "optionsButton";
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
            errorTextMemoEdit.Name = "errorTextMemoEdit";
            errorTextMemoEdit.Properties.Appearance.Font =
                (System.Drawing.Font)resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font");
            errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            errorTextMemoEdit.Properties.NullValuePrompt =
                resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Manager = null;
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Manager = null;
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Manager = null;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Manager = null;
            // 
            // barDockControl3
            // 
            barDockControl3.CausesValidation = false;
            resources.ApplyResources(barDockControl3, "barDockControl3");
            barDockControl3.Manager = null;
            // 
            // barDockControl4
            // 
            barDockControl4.CausesValidation = false;
            resources.ApplyResources(barDockControl4, "barDockControl4");
            barDockControl4.Manager = null;
            // 
            // barDockControl2
            // 
            barDockControl2.CausesValidation = false;
            resources.ApplyResources(barDockControl2, "barDockControl2");
            barDockControl2.Manager = null;
            // 
            // barDockControl1
            // 
            barDockControl1.CausesValidation = false;
            resources.ApplyResources(barDockControl1, "barDockControl1");
            barDockControl1.Manager = null;
            // 
            // barDockControl9
            // 
            barDockControl9.CausesValidation = false;
            resources.ApplyResources(barDockControl9, "barDockControl9");
            barDockControl9.Manager = null;
            // 
            // barDockControl10
            // 
            barDockControl10.CausesValidation = false;
            resources.ApplyResources(barDockControl10, "barDockControl10");
            barDockControl10.Manager = null;
            // 
            // barDockControl11
            // 
            barDockControl11.CausesValidation = false;
            resources.ApplyResources(barDockControl11, "barDockControl11");
            barDockControl11.Manager = null;
            // 
            // barDockControl12
            // 
            barDockControl12.CausesValidation = false;
            resources.ApplyResources(barDockControl12, "barDockControl12");
            barDockControl12.Manager = null;
            // 
            // optionsWizardPage
            // 
            optionsWizardPage.Controls.Add(keepTreeStructureCheckEdit);
            optionsWizardPage.Name = "optionsWizardPage";
            resources.ApplyResources(optionsWizardPage, "optionsWizardPage");
            // 
            // keepTreeStructureCheckEdit
            // 
            resources.ApplyResources(keepTreeStructureCheckEdit, "keepTreeStructureCheckEdit");
            keepTreeStructureCheckEdit.Name = "keepTreeStructureCheckEdit";
            keepTreeStructureCheckEdit.Properties.Appearance.Font =
                (System.Drawing.Font)resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.Font");
            keepTreeStructureCheckEdit.Properties.Appearance.Options.UseFont = true;
            keepTreeStructureCheckEdit.Properties.AutoWidth = true;
            keepTreeStructureCheckEdit.Properties.Caption = resources.GetString("keepTreeStructureCheckEdit.Properties.Caption");
            // 
            // CreateTestCasesFromRequirementsWizardForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl1);
            Controls.Add(barDockControl7);
            Controls.Add(barDockControl8);
            Controls.Add(barDockControl6);
            Controls.Add(barDockControl5);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CreateTestCasesFromRequirementsWizardForm";
            ShowInTaskbar = false;
            FormClosing += CreateTestCasesFromRequirementsWizardForm_FormClosing;
            Load += CreateTestCasesFromRequirementsWizardForm_Load;
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu)
                .EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager)
                .EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1)
                .EndInit();
            panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)wizardControl)
                .EndInit();
            wizardControl.ResumeLayout(false);
            destinationSelectWizardPage.ResumeLayout(false);
            successWizardPage.ResumeLayout(false);
            successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox2)
                .EndInit();
            processingWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)progressBarMarquee.Properties)
                .EndInit();
            errorOccurredWizardPage.ResumeLayout(false);
            errorOccurredWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties)
                .EndInit();
            optionsWizardPage.ResumeLayout(false);
            optionsWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)keepTreeStructureCheckEdit.Properties)
                .EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Passes all the wizard controls to a shared layout helper together with a fixed 567 by
        /// 461 form size, and runs from the constructor right after InitializeComponent.
        /// </summary>
        private void InitializeRequirementCreationLayout()
        {
            RequirementCreationWizardLayout.Configure(
                this,
                panelControl1,
                wizardControl,
                destinationSelectWizardPage,
                testUnitSelectControl,
                optionsWizardPage,
                keepTreeStructureCheckEdit,
                processingWizardPage,
                progressBarMarquee,
                statusLabel,
                errorOccurredWizardPage,
                errorTextMemoEdit,
                optionsButton,
                successWizardPage,
                pictureBox2,
                labelSuccessCount,
                null,
                typeof(CreateTestCasesFromRequirementsWizardForm),
                new Size(567, 461));
        }

        /// <summary>
        /// Requests cancellation and then blocks the UI thread until the worker reports it is no
        /// longer busy.
        /// </summary>
        private void checkStopBackgroundWorker()
        {
            // Does nothing if the worker has already finished.
            if (creationBackgroundWorker.IsBusy)
            {
                // Cancellation is cooperative: the worker only stops once the controller sees the
                // request through the cancelable wrapper passed in CreateRequirementCases.
                creationBackgroundWorker.CancelAsync();
                // BackgroundWorker clears IsBusy only after RunWorkerCompleted has run, so this
                // loop also waits for the completion handler.
                while (creationBackgroundWorker.IsBusy)
                {
                    // Sleeping and calling Application.DoEvents lets the UI thread run the
                    // worker's queued completion. BackgroundWorker raises RunWorkerCompleted on
                    // this thread, so a plain wait on IsBusy here would never end.
                    Thread.Sleep(200);
                    // DoEvents processes other UI messages too, so more clicks may be handled
                    // while this loop waits.
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// This runs on the worker thread. The worker is handed over as a cancelable so that
        /// CancelAsync reaches the controller.
        /// </summary>
        protected virtual TestCaseFromRequirementsCreatorResult CreateRequirementCases(TestCaseFromRequirementsCreatorInformation information)
        {
            // A new controller is created for each destination, using the host's current project
            // at that moment.
            TestCaseFromRequirementsCreatorController controller =
                new TestCaseFromRequirementsCreatorController(
                    MainHost.Current.CurrentProject,
                    creationBackgroundWorker.ToCancelable());
            // Returns the controller's result unchanged; DoWork adds it to _result.
            return controller.Create(information);
        }
    }
}
