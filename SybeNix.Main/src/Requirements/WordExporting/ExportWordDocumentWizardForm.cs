/*
 * Runs a four-page wizard that exports a requirements document, or one chapter of it, to a file
 * path chosen by the user. The caller passes the document and/or chapter through Initialize. On
 * the destination page the user types or browses a path, and Next moves to the progress page and
 * hands a WordExportInformation snapshot to a BackgroundWorker, which runs the export controller
 * off the UI thread. The worker's completion either shows the error page, shows the success page,
 * or closes the form, optionally opening the new file or its folder first. UpdateUI and
 * CustomizeCommandButtons recompute the buttons for the selected page after every page change,
 * path edit and worker event. The two open options and the path are saved on close and restored on
 * load.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit.CustomLabelWithEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Print;
using SybeNix.Main.Requirements.WordExporting;
using SybeNix.Main.TestUnitsAndCases;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;

using Resources = SybeNix.Main.Properties.Resources;

namespace SybeNix.Main.Requirements.WordExporting
{
    /// <summary>
    /// Shown as a modal dialog. It ends with DialogResult OK after a successful export and Cancel
    /// when the user cancels or aborts the running export.
    /// </summary>
    public class ExportWordDocumentWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// A typed path is accepted with any of these extensions, matched case-insensitively at the
        /// end of the path.
        /// </summary>
        private static readonly string[] SupportedWordExportExtensions =
        {
            ".doc", ".docx", ".dot", ".dotx", ".docm", ".dotm",
            ".rtf", ".odt", ".html", ".htm", ".mht", ".txt", ".pdf"
        };

        /// <summary>
        /// While true, UpdateUI leaves every page's Allow flags alone. Load sets it to false before
        /// its own UpdateUI call.
        /// </summary>
        private bool _isDuringLoad;
        /// <summary>
        /// Holds the error from the most recent failed run. A later failure overwrites it, and a
        /// retry does not clear it.
        /// </summary>
        private Exception _exception;

        private ReqDocument _document;
        /// <summary>
        /// May remain null when only a document is passed to Initialize.
        /// </summary>
        private ReqChapter _chapter;

        /// <summary>
        /// Written on the worker thread in DoWork and read only in RunWorkerCompleted, which runs
        /// after DoWork has returned.
        /// </summary>
        private WordExportResult _exportResult;

        /// <summary>
        /// Created by InitializeWordTransferLayout on the destination page and holds its stacked
        /// rows.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel wordTransferTablePanel;

        #region constructor

        public ExportWordDocumentWizardForm()
        {
            // The layout step must follow InitializeComponent, because it rearranges controls that
            // the designer code creates.
            InitializeComponent();
            InitializeWordTransferLayout();

            if (!DesignModeHelper.IsDesignMode)
            {
                wizardControl.Text = string.Empty;
            }
        }

        #endregion constructor

        #region public methods

        /// <summary>
        /// At least one argument must be non-null. With no document, the chapter's document is
        /// used. This must run before the export starts, because buildInfos reads _document.ID.
        /// </summary>
        public void Initialize(ReqDocument document, ReqChapter chapter)
        {
            _document = document;
            _chapter = chapter;

            if (_document == null)
            {
                _document = _chapter.Document;
            }
        }

        #endregion public methods

        #region overrides

        /// <summary>
        /// Page events and worker completion can arrive after the form is gone, so UpdateUI is a
        /// no-op once it is disposed.
        /// </summary>
        public override void UpdateUI()
        {
            if (IsDisposed || Disposing || wizardControl == null || wizardControl.IsDisposed)
            {
                return;
            }

            // The base update runs even while loading. Only the page-specific flags below are
            // skipped.
            base.UpdateUI();

            // A null flag leaves that page's current Allow value untouched.
            if (!_isDuringLoad)
            {
                // Each page branch sets only the flags it cares about.
                bool? canGoNext = null;
                bool? canGoBack = null;
                bool? canCancel = null;

                // Next on this page starts the export, so this check is the only validation the
                // path gets before buildInfos.
                if (wizardControl.SelectedPage == destinationFileWizardPage)
                {
                    // Next needs a non-empty path whose folder exists and whose extension is
                    // supported. A bare name such as "spec.docx" has an empty directory part,
                    // which Directory.Exists rejects. "C:\Out\spec.DOCX" passes if C:\Out exists.
                    canGoNext = !string.IsNullOrEmpty(destinationFileTextEdit.Text) &&
                        Directory.Exists(Path.GetDirectoryName(destinationFileTextEdit.Text)) &&
                        FileExtensionIsCorrect();
                }
                else if (wizardControl.SelectedPage == progressWizardPage)
                {
                    // No navigation while the worker runs. Cancel stays available and is confirmed
                    // in CancelClick.
                    canGoNext = false;
                    canGoBack = false;
                }
                else if (wizardControl.SelectedPage == errorOccurredWizardPage)
                {
                    //nothing
                }
                else if (wizardControl.SelectedPage == successWizardPage)
                {
                    // Back is disabled here in addition to CustomizeCommandButtons hiding the Prev
                    // button.
                    canGoBack = false;
                }
                else
                {
                    // Every page needs a branch here and in CustomizeCommandButtons, or selecting
                    // it throws.
                    throw new Exception();
                }

                // Flags are written to the selected page only. Other pages keep whatever values
                // they had when they were last selected.
                if (canCancel != null)
                {
                    wizardControl.SelectedPage.AllowCancel = canCancel.Value;
                }

                if (canGoNext != null)
                {
                    wizardControl.SelectedPage.AllowNext = canGoNext.Value;
                }

                if (canGoBack != null)
                {
                    wizardControl.SelectedPage.AllowBack = canGoBack.Value;
                }
            }
        }

        /// <summary>
        /// Reads the text box directly. Whitespace-only text returns false. "C:\Out\spec.txt" is
        /// accepted, but "C:\Out\spec.docx.bak" is rejected because it ends in ".bak".
        /// </summary>
        private bool FileExtensionIsCorrect()
        {
            string filePath = destinationFileTextEdit.Text;

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            // EndsWith alone decides, so "C:\Out\SPEC.PDF" is accepted.
            return SupportedWordExportExtensions.Any(ext =>
                filePath.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Called by the wizard when it lays out its buttons. Each page branch returns early, so
        /// only one branch applies per call.
        /// </summary>
        private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
        {
            // Finish is hidden on every page. On the success page the form closes through the
            // Cancel button, relabelled Close.
            e.FinishButton.Visible = false;

            if (wizardControl.SelectedPage == destinationFileWizardPage)
            {
                WizardPageLayout.ShowDisabledBack(e);
                // Next starts the export immediately, so it is captioned Start.
                e.NextButton.Text = Resources.SR_Start;
                return;
            }

            if (wizardControl.SelectedPage == progressWizardPage)
            {
                e.FinishButton.Visible = false;
                e.NextButton.Visible = false;
                e.PrevButton.Visible = false;
                return;
            }

            if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
                // Back stays visible on the error page so that PrevClick can return the user to
                // the destination page for a retry.
                e.NextButton.Visible = false;
                return;
            }

            if (wizardControl.SelectedPage == successWizardPage)
            {
                // The Cancel button is reused as Close, and wizardControl_CancelClick handles it
                // as a successful end.
                e.CancelButton.Visible = true;
                e.CancelButton.Text = Resources.SR_Close;
                e.PrevButton.Visible = false;
                e.NextButton.Visible = false;
                return;
            }

            throw new Exception();
        }

        /// <summary>
        /// Runs from FormClosing after any running worker has been stopped. The keys must match
        /// those read in RestoreState.
        /// </summary>
        protected override void PersistState()
        {
            base.PersistState();

            PersistanceHelper.SaveValue("exportWordDocumentWizardForm.openFileAfterGeneratingCheckEdit.Checked",
                openFileAfterGeneratingCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportWordDocumentWizardForm.openFolderAfterGeneratingCheckEdit.Checked",
                openFolderAfterGeneratingCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportWordDocumentWizardForm.destinationFilePathTextEdit.Text", destinationFileTextEdit.Text.Trim());
        }

        /// <summary>
        /// Called through the WizardOriginalSize.Load callback during Load, after the lists and
        /// controls have been filled.
        /// </summary>
        protected override bool RestoreState()
        {
            bool isRestored = base.RestoreState();

            // Each value falls back to the control's current value when nothing is stored.
            openFileAfterGeneratingCheckEdit.Checked = (bool)ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue(
                "exportWordDocumentWizardForm.openFileAfterGeneratingCheckEdit.Checked", openFileAfterGeneratingCheckEdit.Checked));
            openFolderAfterGeneratingCheckEdit.Checked = (bool)ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue(
                "exportWordDocumentWizardForm.openFolderAfterGeneratingCheckEdit.Checked", openFolderAfterGeneratingCheckEdit.Checked));
            // Setting the text raises EditValueChanged, which reruns UpdateUI.
            destinationFileTextEdit.Text = (string)ConvertHelper.ToString(PersistanceHelper.RestoreValue(
                "exportWordDocumentWizardForm.destinationFilePathTextEdit.Text", destinationFileTextEdit.Text));

            return isRestored;
        }

        #endregion overrides

        #region events

        /// <summary>
        /// Order matters. The fill steps run first, then size and saved state are restored, and
        /// only then does UpdateUI run, so the Next state reflects the restored path.
        /// </summary>
        private void ExportWordDocumentWizardForm_Load(object sender, EventArgs e)
        {
            // Centers the form before any size is restored.
            CenterToParent();

            InitiallyFillLists();
            FillItemToControls();

            // Same default size as passed to TransferWizardLayout.Initialize.
            WizardOriginalSize.Load(this, typeof(ExportWordDocumentWizardForm), new Size(631, 493), () => RestoreState());
            _isDuringLoad = false;

            UpdateUI();
        }

        /// <summary>
        /// Any close that is not refused stops the worker synchronously before saving state. This
        /// also covers closes issued by the system or by the owner while the export is running.
        /// </summary>
        private void ExportWordDocumentWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Refuses a user close while exporting. The closes this form issues itself happen
            // after the worker has finished, so they pass through and persist state.
            if (e.CloseReason == CloseReason.UserClosing && progressBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            // Does nothing when the worker is idle, so this is safe to reach on every close path.
            checkStopBackgroundWorker();
            PersistState();
        }

        /// <summary>
        /// Runs once the new page is selected, so UpdateUI sets that page's flags.
        /// </summary>
        private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Runs before the switch, while the old page is still selected.
        /// </summary>
        private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            UpdateUI();
        }

        private void detailedErrorsButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // _exception is set before the error page is shown, and these menu items live only on
            // that page.
            String errorInformation = Logger.MakeTraceMessage(_exception);

            // The text form is disposed when the dialog returns.
            using var textBoxForm = new TextBoxForm();
            textBoxForm.Initialize(false, errorInformation, detailedErrorsButton.Caption);
            textBoxForm.ShowDialog(this);
        }

        private void underylingExceptionButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Shows the stored exception object in a modal inspector that is disposed afterwards.
            using var objectInspectorForm = new ObjectInspectorForm(null, _exception);
            objectInspectorForm.ShowDialog(this);
        }

        /// <summary>
        /// Setting the text raises EditValueChanged, so the Next state is recomputed.
        /// </summary>
        private void buttonDecorateSimpleAutomatically_Click(object sender, EventArgs e)
        {
            // Suggests a default file in the initial store folder. The user can still edit it.
            destinationFileTextEdit.Text = Path.Combine(PrintingHelper.InitialStoreFolderPath, Resources.RequirementsExportFileName);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // CheckFileExists is false so a new file name can be entered. The last folder is
            // remembered under the key below.
            using var dialog = new OpenFileDialog
            {
                InitialDirectory = (string)PersistanceHelper.RestoreValue(
                    "exportTestCasesWizardForm.destinationFilePathTextEdit.InitialDirectory",
                    PrintingHelper.InitialStoreFolderPath),
                Multiselect = false,
                CheckFileExists = false,
                CheckPathExists = true,
                Filter = $"{Resources.WordDocuments}|*.doc;*.docx"
            };

            // Only an OK result changes anything. The chosen folder is saved as the next starting
            // directory, and the file name replaces the path text.
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                PersistanceHelper.SaveValue("exportTestCasesWizardForm.destinationFilePathTextEdit.InitialDirectory",
                    Path.GetDirectoryName(dialog.FileName));
                destinationFileTextEdit.Text = dialog.FileName;
                UpdateUI();
            }
        }

        /// <summary>
        /// Runs on every edit, so each keystroke re-checks the folder on disk through
        /// Directory.Exists.
        /// </summary>
        private void destinationFileTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        #endregion events

        #region InitializeComponent

        private IContainer components;
        private MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
        private CompletionWizardPage successWizardPage;
        private MyLabelControl pleaseWaitFinishLabel;
        private PictureBox pictureBox2;
        private MyLabelControl labelSuccessCount;
        private WizardPage destinationFileWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDecorateSimpleAutomatically;
        private MyMemoEdit destinationFileTextEdit;
        private MyCheckEdit openFolderAfterGeneratingCheckEdit;
        private MyCheckEdit openFileAfterGeneratingCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonBrowse;
        private MyLabelControl labelControl6;
        private MyLabelControl labelControl1;
        private WizardPage progressWizardPage;
        private MarqueeProgressBarControl progressBarMarquee;
        private MyLabelControl statusLabel;
        private WizardPage errorOccurredWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
        private MyMemoEdit errorTextMemoEdit;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControl1;
        private BarDockControl barDockControl2;
        private BarDockControl barDockControl3;
        private BarDockControl barDockControl4;
        private PopupMenu optionsPopupMenu;
        private BarButtonItem detailedErrorsButton;
        private BarButtonItem underlyingExceptionButton;
        private BarManager barManager;
        private BackgroundWorker progressBackgroundWorker;
        private MyPanelControl myPanelControl1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container, which owns the popup menu and the bar manager
            // created with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportWordDocumentWizardForm));
            panelControl1 = new MyPanelControl();
            wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            successWizardPage = new CompletionWizardPage();
            pleaseWaitFinishLabel = new MyLabelControl();
            pictureBox2 = new PictureBox();
            labelSuccessCount = new MyLabelControl();
            destinationFileWizardPage = new WizardPage();
            buttonDecorateSimpleAutomatically = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            destinationFileTextEdit = new MyMemoEdit();
            openFolderAfterGeneratingCheckEdit = new MyCheckEdit();
            openFileAfterGeneratingCheckEdit = new MyCheckEdit();
            buttonBrowse = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            labelControl6 = new MyLabelControl();
            labelControl1 = new MyLabelControl();
            progressWizardPage = new WizardPage();
            progressBarMarquee = new MarqueeProgressBarControl();
            statusLabel = new MyLabelControl();
            errorOccurredWizardPage = new WizardPage();
            optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            optionsPopupMenu = new PopupMenu(components);
            detailedErrorsButton = new BarButtonItem();
            underlyingExceptionButton = new BarButtonItem();
            barManager = new BarManager(components);
            barDockControl1 = new BarDockControl();
            barDockControl2 = new BarDockControl();
            barDockControl3 = new BarDockControl();
            barDockControl4 = new BarDockControl();
            errorTextMemoEdit = new MyMemoEdit();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlTop = new BarDockControl();
            progressBackgroundWorker = new BackgroundWorker();
            myPanelControl1 = new MyPanelControl();
            ((ISupportInitialize)(panelControl1)).BeginInit();
            panelControl1.SuspendLayout();
            ((ISupportInitialize)(wizardControl)).BeginInit();
            wizardControl.SuspendLayout();
            successWizardPage.SuspendLayout();
            ((ISupportInitialize)(pictureBox2)).BeginInit();
            destinationFileWizardPage.SuspendLayout();
            ((ISupportInitialize)(destinationFileTextEdit.Properties)).BeginInit();
            ((ISupportInitialize)(openFolderAfterGeneratingCheckEdit.Properties)).BeginInit();
            ((ISupportInitialize)(openFileAfterGeneratingCheckEdit.Properties)).BeginInit();
            progressWizardPage.SuspendLayout();
            ((ISupportInitialize)(progressBarMarquee.Properties)).BeginInit();
            errorOccurredWizardPage.SuspendLayout();
            ((ISupportInitialize)(optionsPopupMenu)).BeginInit();
            ((ISupportInitialize)(barManager)).BeginInit();
            ((ISupportInitialize)(errorTextMemoEdit.Properties)).BeginInit();
            ((ISupportInitialize)(myPanelControl1)).BeginInit();
            myPanelControl1.SuspendLayout();
            SuspendLayout();
            // 
            // panelControl1
            // 
            panelControl1.Appearance.BackColor = (System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor"));
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(wizardControl);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // wizardControl
            // 
            wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            wizardControl.AllowTransitionAnimation = false;
            wizardControl.Controls.Add(successWizardPage);
            wizardControl.Controls.Add(destinationFileWizardPage);
            wizardControl.Controls.Add(progressWizardPage);
            wizardControl.Controls.Add(errorOccurredWizardPage);
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(new BaseWizardPage[] {
                destinationFileWizardPage,
                progressWizardPage,
                errorOccurredWizardPage,
                successWizardPage});
            wizardControl.WizardStyle = WizardStyle.WizardAero;
            wizardControl.SelectedPageChanged += wizardControl_SelectedPageChanged;
            wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
            wizardControl.CancelClick += wizardControl_CancelClick;
            wizardControl.NextClick += wizardControl_NextClick;
            wizardControl.PrevClick += wizardControl_PrevClick;
            wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
            // 
            // successWizardPage
            // 
            successWizardPage.Controls.Add(pleaseWaitFinishLabel);
            successWizardPage.Controls.Add(pictureBox2);
            successWizardPage.Controls.Add(labelSuccessCount);
            successWizardPage.Name = "successWizardPage";
            resources.ApplyResources(successWizardPage, "successWizardPage");
            // 
            // pleaseWaitFinishLabel
            // 
            resources.ApplyResources(pleaseWaitFinishLabel, "pleaseWaitFinishLabel");
            pleaseWaitFinishLabel.Appearance.Font = (System.Drawing.Font)(resources.GetObject("pleaseWaitFinishLabel.Appearance.Font"));
            pleaseWaitFinishLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            pleaseWaitFinishLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            pleaseWaitFinishLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            pleaseWaitFinishLabel.Name = "pleaseWaitFinishLabel";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(pictureBox2, "pictureBox2");
            pictureBox2.BackColor = System.Drawing.Color.Transparent;
            pictureBox2.Name = "pictureBox2";
            pictureBox2.TabStop = false;
            // 
            // labelSuccessCount
            // 
            resources.ApplyResources(labelSuccessCount, "labelSuccessCount");
            labelSuccessCount.Appearance.Font = (System.Drawing.Font)(resources.GetObject("labelSuccessCount.Appearance.Font"));
            labelSuccessCount.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelSuccessCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            labelSuccessCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelSuccessCount.Name = "labelSuccessCount";
            // 
            // destinationFileWizardPage
            // 
            destinationFileWizardPage.Controls.Add(buttonDecorateSimpleAutomatically);
            destinationFileWizardPage.Controls.Add(destinationFileTextEdit);
            destinationFileWizardPage.Controls.Add(openFolderAfterGeneratingCheckEdit);
            destinationFileWizardPage.Controls.Add(openFileAfterGeneratingCheckEdit);
            destinationFileWizardPage.Controls.Add(buttonBrowse);
            destinationFileWizardPage.Controls.Add(labelControl6);
            destinationFileWizardPage.Controls.Add(labelControl1);
            destinationFileWizardPage.Name = "destinationFileWizardPage";
            resources.ApplyResources(destinationFileWizardPage, "destinationFileWizardPage");
            // 
            // buttonDecorateSimpleAutomatically
            // 
            resources.ApplyResources(buttonDecorateSimpleAutomatically, "buttonDecorateSimpleAutomatically");
            buttonDecorateSimpleAutomatically.Appearance.Font = (System.Drawing.Font)(resources.GetObject("buttonDecorateSimpleAutomatically.Appearance.Font"));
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
            destinationFileTextEdit.Properties.Appearance.Font = (System.Drawing.Font)(resources.GetObject("destinationFileTextEdit.Properties.Appearance.Font"));
            destinationFileTextEdit.Properties.Appearance.Options.UseFont = true;
            destinationFileTextEdit.Properties.NullValuePrompt = resources.GetString("destinationFileTextEdit.Properties.NullValuePrompt");
            destinationFileTextEdit.UseOptimizedRendering = true;
            destinationFileTextEdit.EditValueChanged += destinationFileTextEdit_EditValueChanged;
            // 
            // openFolderAfterGeneratingCheckEdit
            // 
            resources.ApplyResources(openFolderAfterGeneratingCheckEdit, "openFolderAfterGeneratingCheckEdit");
            openFolderAfterGeneratingCheckEdit.Name = "openFolderAfterGeneratingCheckEdit";
            openFolderAfterGeneratingCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.Appearance.Font"));
            openFolderAfterGeneratingCheckEdit.Properties.Appearance.Options.UseFont = true;
            openFolderAfterGeneratingCheckEdit.Properties.AutoWidth = true;
            openFolderAfterGeneratingCheckEdit.Properties.Caption = resources.GetString("openFolderAfterGeneratingCheckEdit.Properties.Caption");
            // 
            // openFileAfterGeneratingCheckEdit
            // 
            resources.ApplyResources(openFileAfterGeneratingCheckEdit, "openFileAfterGeneratingCheckEdit");
            openFileAfterGeneratingCheckEdit.Name = "openFileAfterGeneratingCheckEdit";
            openFileAfterGeneratingCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.Appearance.Font"));
            openFileAfterGeneratingCheckEdit.Properties.Appearance.Options.UseFont = true;
            openFileAfterGeneratingCheckEdit.Properties.AutoWidth = true;
            openFileAfterGeneratingCheckEdit.Properties.Caption = resources.GetString("openFileAfterGeneratingCheckEdit.Properties.Caption");
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(buttonBrowse, "buttonBrowse");
            buttonBrowse.Appearance.Font = (System.Drawing.Font)(resources.GetObject("buttonBrowse.Appearance.Font"));
            buttonBrowse.Appearance.Options.UseFont = true;
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.WantDrawFocusRectangle = true;
            buttonBrowse.Click += buttonBrowse_Click;
            // 
            // labelControl6
            // 
            labelControl6.Appearance.Font = (System.Drawing.Font)(resources.GetObject("labelControl6.Appearance.Font"));
            labelControl6.Appearance.ForeColor = (System.Drawing.Color)(resources.GetObject("labelControl6.Appearance.ForeColor"));
            resources.ApplyResources(labelControl6, "labelControl6");
            labelControl6.Name = "labelControl6";
            // 
            // labelControl1
            // 
            labelControl1.Appearance.Font = (System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font"));
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            // 
            // progressWizardPage
            // 
            progressWizardPage.Controls.Add(progressBarMarquee);
            progressWizardPage.Controls.Add(statusLabel);
            progressWizardPage.Name = "progressWizardPage";
            resources.ApplyResources(progressWizardPage, "progressWizardPage");
            // 
            // progressBarMarquee
            // 
            resources.ApplyResources(progressBarMarquee, "progressBarMarquee");
            progressBarMarquee.Name = "progressBarMarquee";
            // 
            // statusLabel
            // 
            resources.ApplyResources(statusLabel, "statusLabel");
            statusLabel.Appearance.Font = (System.Drawing.Font)(resources.GetObject("statusLabel.Appearance.Font"));
            statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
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
            errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
            // 
            // optionsButton
            // 
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Appearance.Font = (System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font"));
            optionsButton.Appearance.Options.UseFont = true;
            optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
            optionsButton.DropDownControl = optionsPopupMenu;
            optionsButton.ImageOptions.Image = null;
            optionsButton.ImageLocation = ImageLocation.MiddleLeft;
            optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            optionsPopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(detailedErrorsButton),
                new LinkPersistInfo(underlyingExceptionButton)});
            optionsPopupMenu.Manager = barManager;
            optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
            detailedErrorsButton.Id = 5;
            detailedErrorsButton.Name = "detailedErrorsButton";
            detailedErrorsButton.ItemClick += detailedErrorsButton_ItemClick;
            // 
            // underlyingExceptionButton
            // 
            resources.ApplyResources(underlyingExceptionButton, "underlyingExceptionButton");
            underlyingExceptionButton.Id = 6;
            underlyingExceptionButton.Name = "underlyingExceptionButton";
            underlyingExceptionButton.ItemClick += underylingExceptionButton_ItemClick;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControl1);
            barManager.DockControls.Add(barDockControl2);
            barManager.DockControls.Add(barDockControl3);
            barManager.DockControls.Add(barDockControl4);
            barManager.Form = errorOccurredWizardPage;
            barManager.Items.AddRange(new BarItem[] {
            detailedErrorsButton,
            underlyingExceptionButton});
            barManager.MaxItemId = 7;
            // 
            // barDockControl1
            // 
            barDockControl1.CausesValidation = false;
            resources.ApplyResources(barDockControl1, "barDockControl1");
            // 
            // barDockControl2
            // 
            barDockControl2.CausesValidation = false;
            resources.ApplyResources(barDockControl2, "barDockControl2");
            // 
            // barDockControl3
            // 
            barDockControl3.CausesValidation = false;
            resources.ApplyResources(barDockControl3, "barDockControl3");
            // 
            // barDockControl4
            // 
            barDockControl4.CausesValidation = false;
            resources.ApplyResources(barDockControl4, "barDockControl4");
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
            errorTextMemoEdit.Name = "errorTextMemoEdit";
            errorTextMemoEdit.Properties.Appearance.Font = (System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font"));
            errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            errorTextMemoEdit.UseOptimizedRendering = true;
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            // 
            // progressBackgroundWorker
            // 
            progressBackgroundWorker.WorkerReportsProgress = true;
            progressBackgroundWorker.WorkerSupportsCancellation = true;
            progressBackgroundWorker.DoWork += progressBackgroundWorker_DoWork;
            progressBackgroundWorker.ProgressChanged += progressBackgroundWorker_ProgressChanged;
            progressBackgroundWorker.RunWorkerCompleted += progressBackgroundWorker_RunWorkerCompleted;
            // 
            // myPanelControl1
            // 
            myPanelControl1.Appearance.BackColor = (System.Drawing.Color)(resources.GetObject("myPanelControl1.Appearance.BackColor"));
            myPanelControl1.Appearance.Options.UseBackColor = true;
            myPanelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            myPanelControl1.Controls.Add(panelControl1);
            resources.ApplyResources(myPanelControl1, "myPanelControl1");
            myPanelControl1.Name = "myPanelControl1";
            // 
            // ExportWordDocumentWizardForm
            // 
            Appearance.Font = (System.Drawing.Font)(resources.GetObject("ExportWordDocumentWizardForm.Appearance.Font"));
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            Controls.Add(myPanelControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExportWordDocumentWizardForm";
            ShowInTaskbar = false;
            FormClosing += ExportWordDocumentWizardForm_FormClosing;
            Load += ExportWordDocumentWizardForm_Load;
            ((ISupportInitialize)(panelControl1)).EndInit();
            panelControl1.ResumeLayout(false);
            ((ISupportInitialize)(wizardControl)).EndInit();
            wizardControl.ResumeLayout(false);
            successWizardPage.ResumeLayout(false);
            successWizardPage.PerformLayout();
            ((ISupportInitialize)(pictureBox2)).EndInit();
            destinationFileWizardPage.ResumeLayout(false);
            destinationFileWizardPage.PerformLayout();
            ((ISupportInitialize)(destinationFileTextEdit.Properties)).EndInit();
            ((ISupportInitialize)(openFolderAfterGeneratingCheckEdit.Properties)).EndInit();
            ((ISupportInitialize)(openFileAfterGeneratingCheckEdit.Properties)).EndInit();
            progressWizardPage.ResumeLayout(false);
            ((ISupportInitialize)(progressBarMarquee.Properties)).EndInit();
            errorOccurredWizardPage.ResumeLayout(false);
            ((ISupportInitialize)(optionsPopupMenu)).EndInit();
            ((ISupportInitialize)(barManager)).EndInit();
            ((ISupportInitialize)(errorTextMemoEdit.Properties)).EndInit();
            ((ISupportInitialize)(myPanelControl1)).EndInit();
            myPanelControl1.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion InitializeComponent

        #region layout

        /// <summary>
        /// Rows are stacked in the order they are added.
        /// </summary>
        private void InitializeWordTransferLayout()
        {
            // The outer panel fills the form so that the wizard layout below can size against it.
            myPanelControl1.Dock = DockStyle.Fill;

            // The destination page's controls are re-parented into this table, one control per
            // row.
            wordTransferTablePanel = WizardPageLayout.CreateTable(destinationFileWizardPage, true);
            WizardPageLayout.AddRow(wordTransferTablePanel, labelControl1);
            WizardPageLayout.AddRow(wordTransferTablePanel, destinationFileTextEdit);

            // A nested one-row table that puts the hint label and the action buttons side by side.
            DevExpress.Utils.Layout.TablePanel browseRow = new DevExpress.Utils.Layout.TablePanel
            {
                Name = "wordExportDestinationHintRow",
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = Padding.Empty,
                UseSkinIndents = false
            };
            // The label column takes the remaining width, and the button column auto-sizes to the
            // buttons.
            browseRow.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            // A single auto-sized row, so the nested table is only as tall as its tallest cell.
            browseRow.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            browseRow.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));

            // Groups Browse and the default-path button into one flow panel, in that order.
            FlowLayoutPanel browseActionPanel = PresetLayout.Actions("wordExportDestinationActions",
                buttonBrowse,
                buttonDecorateSimpleAutomatically);
            // The label goes into column 0 and the action panel into column 1, both in row 0.
            WizardPageLayout.PlaceControl(browseRow, labelControl6, 0, 0);
            WizardPageLayout.PlaceControl(browseRow, browseActionPanel, 0, 1);
            WizardPageLayout.AlignActionsRight(browseActionPanel);
            // The bottom margin leaves a gap between the buttons and the open-after checkboxes
            // below.
            browseActionPanel.Margin = new Padding(0, 0, 0, 8);

            WizardPageLayout.AddRow(wordTransferTablePanel, browseRow);
            WizardPageLayout.AddRow(wordTransferTablePanel, openFileAfterGeneratingCheckEdit);
            WizardPageLayout.AddRow(wordTransferTablePanel, openFolderAfterGeneratingCheckEdit);

            // The progress, error and success pages get their layouts from the shared
            // transfer-wizard helper.
            TransferWizardLayout.Progress(progressWizardPage, progressBarMarquee, statusLabel);
            TransferWizardLayout.Error(errorOccurredWizardPage, errorTextMemoEdit, optionsButton);
            DevExpress.Utils.Layout.TablePanel successTablePanel = TransferWizardLayout.Success(
                successWizardPage,
                pictureBox2,
                labelSuccessCount);
            // Adds an extra row so that the please-wait label can sit below the success picture
            // and the count label.
            successTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            // Goes into the row added just above.
            WizardPageLayout.PlaceControl(successTablePanel, pleaseWaitFinishLabel, 1, 1);
            // Uses the same default size that Load passes to WizardOriginalSize.Load.
            TransferWizardLayout.Initialize(
                this,
                panelControl1,
                wizardControl,
                destinationFileTextEdit,
                typeof(ExportWordDocumentWizardForm),
                new Size(631, 493),
                28,
                1);
        }

        #endregion layout

        #region process

        /// <summary>
        /// Next is handled by hand. The progress page is selected before the worker starts, so
        /// UpdateUI already sees that page and blocks navigation.
        /// </summary>
        private void wizardControl_NextClick(object? sender, WizardCommandButtonClickEventArgs e)
        {
            // Only the destination page's Next is intercepted. Next is hidden on every other page.
            if (e.Page == destinationFileWizardPage)
            {
                // Handled stops the wizard's own page advance, so the page change and the export
                // start happen here in a fixed order.
                e.Handled = true;
                wizardControl.SelectedPage = progressWizardPage;
                process();
            }
        }

        /// <summary>
        /// Lets the user retry the Word export after an error instead of forcing a cancel.
        /// The wizard is moved back to the options page.
        /// </summary>
        private void wizardControl_PrevClick(object? sender, WizardCommandButtonClickEventArgs e)
        {
            // The progress page sits between the error and destination pages, so default Back
            // handling would land on it.
            if (e.Page == errorOccurredWizardPage)
            {
                // Selecting the page directly skips the progress page. UpdateUI then re-checks the
                // path that is still in the text box.
                wizardControl.SelectedPage = destinationFileWizardPage;
                e.Handled = true;
            }
        }

        private void process()
        {
            // Built here on the UI thread because it reads the text box. The worker receives only
            // this finished object.
            var infos = buildInfos();
            // RunWorkerAsync throws if the worker is busy. Next is reachable only from the
            // destination page, and the progress page hides all buttons.
            progressBackgroundWorker.RunWorkerAsync(infos);

            // Refreshes the progress page's flags now that the worker is busy.
            UpdateUI();
        }

        /// <summary>
        /// Requires _document to be set. ChapterID falls back to 0 when _chapter is null.
        /// </summary>
        private WordExportInformation buildInfos()
        {
            // ChapterID is 0 when no chapter was given. The path is trimmed, the same way
            // PersistState stores it.
            WordExportInformation result = new()
            {
                ChapterID = _chapter?.ID ?? 0,
                DocumentID = _document.ID,
                WordDocumentFilePath = destinationFileTextEdit.Text.Trim()
            };

            return result;
        }

        private void progressBackgroundWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            // e.Argument is the object that process passed to RunWorkerAsync.
            var infos = (WordExportInformation)e.Argument;

            // Runs on the worker thread and must not touch controls. An exception thrown here
            // arrives as e.Error in RunWorkerCompleted.
            _exportResult = ExportWordDocument(infos);
        }

        /// <summary>
        /// The controller gets the worker as a cancelable, which is how CancelAsync reaches the
        /// running export.
        /// </summary>
        protected virtual WordExportResult ExportWordDocument(WordExportInformation infos)
        {
            // A new controller is created for each export, using the current host and project. It
            // reports through, and is cancelled through, progressBackgroundWorker.
            var worker = new RequirementsWordExportController(MainHost.Current, MainHost.Current.CurrentProject, progressBackgroundWorker.ToCancelable());
            return worker.Export(infos);
        }

        /// <summary>
        /// Raised on the UI thread, because the worker was started from it, so updating the label
        /// here is allowed.
        /// </summary>
        private void progressBackgroundWorker_ProgressChanged(object? sender, ProgressChangedEventArgs e)
        {
            // A missing, non-string or empty status hides the label instead of showing a blank
            // line.
            if (e.UserState is not string message || string.IsNullOrEmpty(message))
            {
                statusLabel.Visible = false;
                statusLabel.Text = string.Empty;
                return;
            }

            statusLabel.Visible = true;
            statusLabel.Text = message;
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns or throws. By this point IsBusy is already
        /// false, which lets the Close calls below pass FormClosing.
        /// </summary>
        private void progressBackgroundWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork never sets e.Cancel, so a cancel seen by the export reaches this handler as
            // OperationCanceledException.
            if (e.Cancelled || e.Error is OperationCanceledException)
            {
                // Setting DialogResult on a modal form already ends it. Close makes that explicit,
                // and FormClosing then persists state.
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            if (e.Error != null)
            {
                // Kept for the two detail menu items on the error page.
                _exception = e.Error;

                // The summary message goes to the page. The full exception stays in _exception for
                // the detail menu.
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                wizardControl.SelectedPage = errorOccurredWizardPage;

                UpdateUI();
                return;
            }

            // Shown before the optional close, so the success page is briefly visible while the
            // file or folder opens.
            wizardControl.SelectedPage = successWizardPage;

            // When either open option is checked, the form closes with OK right away. Otherwise
            // the success page stays until the user presses Close.
            if (openFolderAfterGeneratingCheckEdit.Checked || openFileAfterGeneratingCheckEdit.Checked)
            {
                // Stays visible while the external programs start.
                pleaseWaitFinishLabel.Visible = true;
                // FileInfo caches its state from first access, so Refresh is needed before Exists
                // reflects the file just written.
                _exportResult.ExportedToFilePath.Refresh();

                if (openFileAfterGeneratingCheckEdit.Checked && _exportResult.ExportedToFilePath.Exists)
                {
                    var processStartInfo = new ProcessStartInfo
                    {
                        FileName = _exportResult.ExportedToFilePath.FullName,
                        UseShellExecute = true
                    };
                    // UseShellExecute opens the file with the program associated with its
                    // extension.
                    Process.Start(processStartInfo);
                }

                if (openFolderAfterGeneratingCheckEdit.Checked)
                {
                    // Directory can be null, for example when the path is a drive root. The
                    // pattern check skips both a null and a missing folder.
                    DirectoryInfo? directory = _exportResult.ExportedToFilePath.Directory;
                    if (directory is { Exists: true })
                    {
                        var processStartInfo = new ProcessStartInfo
                        {
                            FileName = _exportResult.ExportedToFilePath.Directory.FullName,
                            UseShellExecute = true
                        };
                        Process.Start(processStartInfo);
                    }
                }
                // The form closes as soon as the launches are requested, without waiting for the
                // launched programs.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // Without the open options there is nothing to wait for, so the please-wait label
                // is hidden.
                pleaseWaitFinishLabel.Visible = false;
            }

            // Recomputes the flags for whichever page is now selected. The disposed guard in
            // UpdateUI covers the paths that closed the form.
            UpdateUI();
        }

        /// <summary>
        /// On the progress page, answering No keeps the form open. Answering Yes blocks until the
        /// worker stops, and the completion handler then closes with Cancel.
        /// </summary>
        private void wizardControl_CancelClick(object? sender, CancelEventArgs e)
        {
            // Three cases: cancelling a running export, Close on the success page, and a plain
            // cancel on the destination or error page.
            if (wizardControl.SelectedPage == progressWizardPage)
            {
                if (MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.SR_ConfirmCancelCopying,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                }) == DialogResult.Yes)
                {
                    // Blocks until the worker stops. The completion handler, with its Cancel
                    // result and Close, can run while this waits.
                    checkStopBackgroundWorker();
                }
                else
                {
                    e.Cancel = true;
                    // None keeps the modal dialog open after the wizard's cancel request.
                    DialogResult = DialogResult.None;
                }
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // On the success page this button is captioned Close, so the result is OK, not
                // Cancel.
                e.Cancel = true;
                // e.Cancel stops the wizard's own cancel handling, so only this explicit OK result
                // applies.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // Reached from the destination and error pages, where no worker is running.
                DialogResult = DialogResult.Cancel;
                Close();
            }

            // Refreshes the flags for whichever page is selected after the choice.
            UpdateUI();
        }

        /// <summary>
        /// Stops the worker synchronously, polling every 200 ms. Cancellation is cooperative, so
        /// this waits as long as the export takes to notice the request.
        /// </summary>
        private void checkStopBackgroundWorker()
        {
            if (progressBackgroundWorker.IsBusy)
            {
                // CancelAsync only sets CancellationPending. The export has to check it through
                // the cancelable handed to the controller.
                progressBackgroundWorker.CancelAsync();

                // IsBusy only clears when the posted completion callback runs on this UI thread,
                // so messages must be pumped here or the loop never ends. The completion handler,
                // and its Close, may run inside this loop.
                while (progressBackgroundWorker.IsBusy)
                {
                    // The sleep keeps the loop from spinning. DoEvents lets the queued completion
                    // callback run.
                    System.Threading.Thread.Sleep(200);
                    Application.DoEvents();
                }
            }
        }

        #endregion process
    }
}
