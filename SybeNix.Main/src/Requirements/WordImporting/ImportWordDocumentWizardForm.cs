/*
 * Runs a wizard that imports chapters of a Word document into the requirements tree. The user
 * picks a file and options, then a background worker optionally prepares the document and parses
 * its headline structure. The user then checks chapters in a tree and sets name prefix, suffix and
 * review state, and a second background worker performs the import. NextClick, PrevClick and
 * CancelClick drive page moves, while UpdateUI and CustomizeCommandButtons set each page's button
 * state and look. The workers get snapshots of UI values and leave results in fields that the
 * completed handlers read on the UI thread, and options are restored on Load and saved on
 * FormClosing under matching keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.StructureParsing;
using SybeNix.Main.Print;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Requirements.WordImporting
{
	/// <summary>
	/// Callers pass the import targets through Initialize. If it is never called, every target ID
	/// sent to the import is 0, the existing-chapter options stay visible, and
	/// getExistingChapterHandling returns Ignore because no document is set.
	/// </summary>
	public class ImportWordDocumentWizardForm : ExtendedFormBase
	{
		#region Fields

		/// <summary>
		/// The page that Back on the error page returns to. The reading worker sets it to the
		/// source page, and the import worker sets it to null.
		/// </summary>
		private BaseWizardPage _backWizardPageAfterError;
		/// <summary>
		/// The last failure from either worker. Both items of the error page's options menu read
		/// it.
		/// </summary>
		private Exception _exception;
        /// <summary>
        /// Written on the import worker thread. It is read only in the import completed handler,
        /// for the error count, replaced count and in-use flag.
        /// </summary>
        private WordImportResult _importResult;

		/// <summary>
		/// Import targets from Initialize. Their IDs, or 0 when null, go into the import request.
		/// </summary>
		private ReqFolder _parentFolder;
		private ReqDocument _parentDocument;
		
		/// <summary>
		/// The parse result from the reading worker. Its ItemsTree fills the chapter tree only
		/// after a successful read.
		/// </summary>
		private WordStructureParserResult _structureItems;
		
		/// <summary>
		/// The import request exactly as handed to the worker. The completed handler reads its
		/// ExistingChapterHandling.
		/// </summary>
		private WordImportInformation _importInfos;
		/// <summary>
		/// Captured in coreProcessImport. The overwrite summary on the success page is built only
		/// when this is true.
		/// </summary>
		private bool _allowExistingChapterHandling;
        /// <summary>
        /// Starts true, so the first Next on the source page always runs the reading worker.
        /// </summary>
        private bool _mustRefillChapterTree = true;
        
		/// <summary>
		/// Written on the reading worker thread only when the prepare option is checked.
		/// </summary>
		private WordDocumentPreparationResult _preparationResult;

		/// <summary>
		/// Optional chapter target. Its ID, or 0 when null, becomes ReqChapterID.
		/// </summary>
		private ReqChapter _parentChapter;
		#endregion

		public ImportWordDocumentWizardForm()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because it moves the controls created there into
			// new table and flow panels.
			InitializeWordTransferLayout();

			if (!DesignModeHelper.IsDesignMode)
			{
				// Filling the combo box from the enum needs runtime types, so it is skipped in the
				// designer.
				reviewStateComboBox.Initialize(typeof (ReviewItemState), null);
			}
		}

		/// <summary>
		/// A snapshot of the UI values passed to the reading worker, so the worker never touches
		/// controls.
		/// </summary>
		private class StructInfo
		{
			public bool Prepare { get; set; }
			public string WordDocumentFilePath { get; set; }
		}

		/// <summary>
		/// pictureEdit4 is not hidden here, because it is the help icon of the prepare option, not
		/// of the existing-chapter group.
		/// </summary>
		public void Initialize(ReqFolder parentFolder, ReqDocument parentDocument, ReqChapter parentChapter)
		{
			_parentFolder = parentFolder;
			_parentDocument = parentDocument;
            _parentChapter = parentChapter;

			// Existing-chapter options only make sense when the target document already has
			// chapters.
			if (_parentDocument == null || _parentDocument.Chapters.Count <= 0)
			{
				overwriteExistingItemsRadioButton.Visible = false;
				skipExistingChaptersRadioButton.Visible = false;
				ignoreExistingChaptersRadioButton.Visible = false;
				pictureEdit1.Visible = false;
      pictureEdit2.Visible = false;
      pictureEdit3.Visible = false;
			}
		}

		/// <summary>
		/// Recomputes Next, Back and Cancel for the selected page and writes only the flags a
		/// branch set. A flag left null keeps that page's current setting.
		/// </summary>
		public override void UpdateUI()
		{
			// UpdateUI is also reached from handlers that run while the form is closing, for
			// example after Close in a completed handler.
			if (IsDisposed || Disposing || wizardControl == null || wizardControl.IsDisposed)
				return;

			base.UpdateUI();

			// Null means the page's current setting stays as it is.
			bool? allowNext = null;
			bool? allowBack = null;
			bool? allowCancel = null;
			if (wizardControl.SelectedPage == sourceSelectWizardPage)
			{
				// Next is allowed only for a non-empty path to an existing file.
				allowNext = !string.IsNullOrEmpty(sourceFilePathTextBox.Text) && File.Exists(sourceFilePathTextBox.Text);
			}
			else if (wizardControl.SelectedPage == fillStructureWizardPage)
			{
				// While the reading worker runs, only Cancel is allowed. The processing page below
				// follows the same rule.
				allowNext = false;
				allowBack = false;
				allowCancel = true;
			}
			else if (wizardControl.SelectedPage == chapterSelectionWizardPage)
			{
				// CheckCount of the chapter tree. With no chapter checked there is nothing to
				// import, so Next stays disabled.
				allowNext = wordStructureTree.CheckCount > 0;
			}
			else if (wizardControl.SelectedPage == destinationWizardPage)
			{
				// This is the only place the combo's Enabled is changed. coreProcessImport reads
				// that Enabled to decide whether a review state is sent.
				reviewStateComboBox.Enabled = changeReviewStateCheckBox.Checked;
				// Next is blocked while a review state is requested but none is chosen. A restored
				// SelectedIndex can be -1.
				allowNext = !(reviewStateComboBox.Enabled && reviewStateComboBox.SelectedIndex < 0);
			}
			else if (wizardControl.SelectedPage == processingWizardPage)
			{
				allowNext = false;
				allowBack = false;
				allowCancel = true;
			}
			else if (wizardControl.SelectedPage == errorOccurredWizardPage)
			{
				// Only Back leads away from the error page, and PrevClick chooses where it goes.
				allowNext = false;
			}
			else if (wizardControl.SelectedPage == successWizardPage)
			{
				// Back is blocked after a finished import. The relabelled Cancel is the only way
				// out.
				allowBack = false;
			}
			else
			{
				// Every wizard page needs its own branch here and in CustomizeCommandButtons. A
				// page without a branch throws.
				throw new Exception();
			}

			if (allowCancel.HasValue)
				wizardControl.SelectedPage.AllowCancel = allowCancel.Value;

			if (allowNext.HasValue)
				wizardControl.SelectedPage.AllowNext = allowNext.Value;

			if (allowBack.HasValue)
				wizardControl.SelectedPage.AllowBack = allowBack.Value;
		}

		/// <summary>
		/// Sets which buttons show and their captions on each page, next to UpdateUI, which sets
		/// whether they are enabled. Both must name the same pages.
		/// </summary>
		private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
		{
			// Finish is never used. The success page relabels Cancel as Close instead.
			e.FinishButton.Visible = false;

			if (wizardControl.SelectedPage == sourceSelectWizardPage)
			{
				WizardPageLayout.ShowDisabledBack(e);
			}
			else if (wizardControl.SelectedPage == fillStructureWizardPage)
			{
				e.CancelButton.Visible = true;
				e.PrevButton.Visible = false;
				e.NextButton.Visible = false;
			}
			else if (wizardControl.SelectedPage == chapterSelectionWizardPage)
			{
			}
			else if (wizardControl.SelectedPage == destinationWizardPage)
			{
				// Next on this page starts the import in NextClick, so it is captioned Start.
				e.NextButton.Text = Resources.SR_Start;
			}
			else if (wizardControl.SelectedPage == processingWizardPage)
			{
				e.CancelButton.Visible = true;
				e.PrevButton.Visible = false;
				e.NextButton.Visible = false;
			}
			else if (wizardControl.SelectedPage == errorOccurredWizardPage)
			{
				e.NextButton.Visible = false;
			}
			else if (wizardControl.SelectedPage == successWizardPage)
			{
				// Cancel becomes Close here, and CancelClick closes the form with OK on this page.
				e.CancelButton.Visible = true;
				e.CancelButton.Text = Resources.SR_Close;
				e.PrevButton.Visible = false;
				e.NextButton.Visible = false;
			}
			else
			{
				throw new Exception();
			}
		}
		
		private void sourceFilePathTextBox_EditValueChanged(object sender, EventArgs e)
		{
			// A new source path invalidates the structure read earlier. Restoring the persisted
			// path also comes through here.
			_mustRefillChapterTree = true;

			UpdateUI();
		}

		/// <summary>
		/// Builds a trace message from the stored exception and shows it in a text dialog titled
		/// with this menu item's caption.
		/// </summary>
		private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// The error shown is always the last one stored by either worker.
			var assemblyMessage = Logger.MakeTraceMessage(_exception);

			using (var form = new TextBoxForm())
			{
				form.Initialize(false, assemblyMessage, detailedErrorsButton.Caption);
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// Opens an object inspector on the stored exception as a modal dialog.
		/// </summary>
		private void underylingExceptionButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			using (var form = new ObjectInspectorForm(null, _exception))
			{
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// Only the error and chapter selection pages redirect Back. Other pages keep the wizard's
		/// own Back.
		/// </summary>
		private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
		{
			if (e.Page == errorOccurredWizardPage)
			{
				// The page to return to is recorded by whichever step failed. It is null after an
				// import failure, which falls back to the destination page.
				wizardControl.SelectedPage = _backWizardPageAfterError ?? destinationWizardPage;
				e.Handled = true;
			}
			else if (e.Page == chapterSelectionWizardPage)
			{
				// Back from chapter selection jumps over the reading page. That page has no Back
				// or Next buttons and would start nothing.
				wizardControl.SelectedPage = sourceSelectWizardPage;
				e.Handled = true;
			}
		}
		
		/// <summary>
		/// The prefix and suffix affect no Next rule but still refresh the buttons.
		/// </summary>
		private void testCasesNamePrefixTextBox_EditValueChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void testCasesNameSuffixTextBox_EditValueChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void wordStructureTree_SelectionChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void changeReviewStateCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// UpdateUI runs both before and after a page change, so button state follows the page that
		/// becomes current.
		/// </summary>
		private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
		{
			UpdateUI();
		}

		private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
		{
			UpdateUI();
		}

		private void reviewStateComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private NoHeaderWizardControl wizardControl;
		private WelcomeWizardPage sourceSelectWizardPage;
		private MySimpleButton buttonBrowseForFile;
		private MyMemoEdit sourceFilePathTextBox;
		private MyLabelControl labelControl14;
		private CompletionWizardPage successWizardPage;
		private System.Windows.Forms.PictureBox pictureBox2;
		private MyLabelControl labelSuccessCount;
		private WizardPage processingWizardPage;
		private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarMarquee;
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
		private WizardPage destinationWizardPage;
		private MyTextEdit testCasesNameSuffixTextBox;
		private MyTextEdit testCasesNamePrefixTextBox;
		private MyLabelControl labelControl9;
		private MyLabelControl labelControl8;
		private WizardPage chapterSelectionWizardPage;
		private DevExpress.XtraBars.BarDockControl barDockControl5;
		private DevExpress.XtraBars.BarDockControl barDockControl6;
		private DevExpress.XtraBars.BarDockControl barDockControl7;
		private DevExpress.XtraBars.BarDockControl barDockControl8;
		private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
		private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
		private DevExpress.XtraBars.BarButtonItem underylingExceptionButton;
		private DevExpress.XtraBars.BarManager barManager;
		/// <summary>
		/// Started by coreProcessImport and stopped by checkStopProcessingBackgroundWorker. It
		/// reports progress and supports cancellation.
		/// </summary>
		private BackgroundWorker importBackgroundWorker;

		private WordStructureTreeControl wordStructureTree;
		private WizardPage fillStructureWizardPage;
		private DevExpress.XtraEditors.MarqueeProgressBarControl readingStructureProgressBar;
		private MyLabelControl readingStructureProgressLabel;
    /// <summary>
    /// Started by coreProcessParseStructure and stopped by checkStopStructureBackgroundWorker.
    /// </summary>
    private BackgroundWorker readingStructureBackgroundWorker;
    private MyPanelControl panelControl1;
    /// <summary>
    /// These three check edits share radio group 1 in InitializeComponent, so checking one unchecks
    /// the others.
    /// </summary>
    private MyCheckEdit ignoreExistingChaptersRadioButton;
    private MyCheckEdit skipExistingChaptersRadioButton;
    private MyCheckEdit overwriteExistingItemsRadioButton;
    private DevExpress.XtraEditors.PictureEdit pictureEdit1;
    private DevExpress.XtraEditors.PictureEdit pictureEdit3;
    private DevExpress.XtraEditors.PictureEdit pictureEdit2;
    private DevExpress.XtraEditors.PictureEdit pictureEdit4;
    private MyCheckEdit prepareDocumentCheckBox;
    /// <summary>
    /// Filled from ReviewItemState in the constructor at runtime only.
    /// </summary>
    private EnumComboBox reviewStateComboBox;
    private MyCheckEdit changeReviewStateCheckBox;
    private DevExpress.Utils.Layout.TablePanel wordTransferTablePanel;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportWordDocumentWizardForm));
            this.wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            this.sourceSelectWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.prepareDocumentCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.ignoreExistingChaptersRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.skipExistingChaptersRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.overwriteExistingItemsRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.pictureEdit4 = new DevExpress.XtraEditors.PictureEdit();
            this.pictureEdit3 = new DevExpress.XtraEditors.PictureEdit();
            this.pictureEdit2 = new DevExpress.XtraEditors.PictureEdit();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.buttonBrowseForFile = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.sourceFilePathTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.labelControl14 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.labelSuccessCount = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.processingWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.progressBarMarquee = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.statusLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            this.underylingExceptionButton = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControl5 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl6 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl7 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl8 = new DevExpress.XtraBars.BarDockControl();
            this.errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.destinationWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.changeReviewStateCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.reviewStateComboBox = new SybeNix.Main.Helper.ExtendedControl.EnumComboBox();
            this.testCasesNameSuffixTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.testCasesNamePrefixTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.labelControl9 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl8 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.chapterSelectionWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.wordStructureTree = new SybeNix.Main.Requirements.WordImporting.WordStructureTreeControl();
            this.fillStructureWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.readingStructureProgressBar = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.readingStructureProgressLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.importBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.readingStructureBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.sourceSelectWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.prepareDocumentCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ignoreExistingChaptersRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skipExistingChaptersRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.overwriteExistingItemsRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit4.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceFilePathTextBox.Properties)).BeginInit();
            this.successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.processingWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).BeginInit();
            this.errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
            this.destinationWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.changeReviewStateCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNameSuffixTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNamePrefixTextBox.Properties)).BeginInit();
            this.chapterSelectionWizardPage.SuspendLayout();
            this.fillStructureWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.readingStructureProgressBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            this.wizardControl.AllowTransitionAnimation = false;
            this.wizardControl.Controls.Add(this.sourceSelectWizardPage);
            this.wizardControl.Controls.Add(this.successWizardPage);
            this.wizardControl.Controls.Add(this.processingWizardPage);
            this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
            this.wizardControl.Controls.Add(this.destinationWizardPage);
            this.wizardControl.Controls.Add(this.chapterSelectionWizardPage);
            this.wizardControl.Controls.Add(this.fillStructureWizardPage);
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.sourceSelectWizardPage,
            this.fillStructureWizardPage,
            this.chapterSelectionWizardPage,
            this.destinationWizardPage,
            this.processingWizardPage,
            this.errorOccurredWizardPage,
            this.successWizardPage});
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_CancelClick);
            this.wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_NextClick);
            this.wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_PrevClick);
            this.wizardControl.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(this.wizardControl_CustomizeCommandButtons);
            this.wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl_SelectedPageChanged);
            this.wizardControl.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(this.wizardControl_SelectedPageChanging);
            // 
            // sourceSelectWizardPage
            // 
            this.sourceSelectWizardPage.Controls.Add(this.prepareDocumentCheckBox);
            this.sourceSelectWizardPage.Controls.Add(this.ignoreExistingChaptersRadioButton);
            this.sourceSelectWizardPage.Controls.Add(this.skipExistingChaptersRadioButton);
            this.sourceSelectWizardPage.Controls.Add(this.overwriteExistingItemsRadioButton);
            this.sourceSelectWizardPage.Controls.Add(this.pictureEdit4);
            this.sourceSelectWizardPage.Controls.Add(this.pictureEdit3);
            this.sourceSelectWizardPage.Controls.Add(this.pictureEdit2);
            this.sourceSelectWizardPage.Controls.Add(this.pictureEdit1);
            this.sourceSelectWizardPage.Controls.Add(this.buttonBrowseForFile);
            this.sourceSelectWizardPage.Controls.Add(this.sourceFilePathTextBox);
            this.sourceSelectWizardPage.Controls.Add(this.labelControl14);
            this.sourceSelectWizardPage.Name = "sourceSelectWizardPage";
            resources.ApplyResources(this.sourceSelectWizardPage, "sourceSelectWizardPage");
            // 
            // prepareDocumentCheckBox
            // 
            resources.ApplyResources(this.prepareDocumentCheckBox, "prepareDocumentCheckBox");
            this.prepareDocumentCheckBox.Name = "prepareDocumentCheckBox";
            this.prepareDocumentCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("prepareDocumentCheckBox.Properties.Appearance.Font")));
            this.prepareDocumentCheckBox.Properties.Appearance.Options.UseFont = true;
            this.prepareDocumentCheckBox.Properties.AutoHeight = ((bool)(resources.GetObject("prepareDocumentCheckBox.Properties.AutoHeight")));
            this.prepareDocumentCheckBox.Properties.AutoWidth = true;
            this.prepareDocumentCheckBox.Properties.Caption = resources.GetString("prepareDocumentCheckBox.Properties.Caption");
            this.prepareDocumentCheckBox.CheckedChanged += new System.EventHandler(this.prepareDocumentCheckBox_CheckedChanged);
            // 
            // ignoreExistingChaptersRadioButton
            // 
            resources.ApplyResources(this.ignoreExistingChaptersRadioButton, "ignoreExistingChaptersRadioButton");
            this.ignoreExistingChaptersRadioButton.Name = "ignoreExistingChaptersRadioButton";
            this.ignoreExistingChaptersRadioButton.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ignoreExistingChaptersRadioButton.Properties.Appearance.Font")));
            this.ignoreExistingChaptersRadioButton.Properties.Appearance.Options.UseFont = true;
            this.ignoreExistingChaptersRadioButton.Properties.AutoHeight = ((bool)(resources.GetObject("ignoreExistingChaptersRadioButton.Properties.AutoHeight")));
            this.ignoreExistingChaptersRadioButton.Properties.AutoWidth = true;
            this.ignoreExistingChaptersRadioButton.Properties.Caption = resources.GetString("ignoreExistingChaptersRadioButton.Properties.Caption");
            this.ignoreExistingChaptersRadioButton.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.ignoreExistingChaptersRadioButton.Properties.RadioGroupIndex = 1;
            this.ignoreExistingChaptersRadioButton.TabStop = false;
            // 
            // skipExistingChaptersRadioButton
            // 
            resources.ApplyResources(this.skipExistingChaptersRadioButton, "skipExistingChaptersRadioButton");
            this.skipExistingChaptersRadioButton.Name = "skipExistingChaptersRadioButton";
            this.skipExistingChaptersRadioButton.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("skipExistingChaptersRadioButton.Properties.Appearance.Font")));
            this.skipExistingChaptersRadioButton.Properties.Appearance.Options.UseFont = true;
            this.skipExistingChaptersRadioButton.Properties.AutoHeight = ((bool)(resources.GetObject("skipExistingChaptersRadioButton.Properties.AutoHeight")));
            this.skipExistingChaptersRadioButton.Properties.AutoWidth = true;
            this.skipExistingChaptersRadioButton.Properties.Caption = resources.GetString("skipExistingChaptersRadioButton.Properties.Caption");
            this.skipExistingChaptersRadioButton.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.skipExistingChaptersRadioButton.Properties.RadioGroupIndex = 1;
            this.skipExistingChaptersRadioButton.TabStop = false;
            // 
            // overwriteExistingItemsRadioButton
            // 
            resources.ApplyResources(this.overwriteExistingItemsRadioButton, "overwriteExistingItemsRadioButton");
            this.overwriteExistingItemsRadioButton.Name = "overwriteExistingItemsRadioButton";
            this.overwriteExistingItemsRadioButton.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("overwriteExistingItemsRadioButton.Properties.Appearance.Font")));
            this.overwriteExistingItemsRadioButton.Properties.Appearance.Options.UseFont = true;
            this.overwriteExistingItemsRadioButton.Properties.AutoHeight = ((bool)(resources.GetObject("overwriteExistingItemsRadioButton.Properties.AutoHeight")));
            this.overwriteExistingItemsRadioButton.Properties.AutoWidth = true;
            this.overwriteExistingItemsRadioButton.Properties.Caption = resources.GetString("overwriteExistingItemsRadioButton.Properties.Caption");
            this.overwriteExistingItemsRadioButton.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.overwriteExistingItemsRadioButton.Properties.RadioGroupIndex = 1;
            // 
            // pictureEdit4
            // 
            this.pictureEdit4.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(this.pictureEdit4, "pictureEdit4");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.pictureEdit4, "information", 16);
            this.pictureEdit4.Name = "pictureEdit4";
            this.pictureEdit4.Properties.AllowFocused = false;
            this.pictureEdit4.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEdit4.Properties.Appearance.BackColor")));
            this.pictureEdit4.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit4.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit3
            // 
            this.pictureEdit3.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(this.pictureEdit3, "pictureEdit3");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.pictureEdit3, "information", 16);
            this.pictureEdit3.Name = "pictureEdit3";
            this.pictureEdit3.Properties.AllowFocused = false;
            this.pictureEdit3.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEdit3.Properties.Appearance.BackColor")));
            this.pictureEdit3.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit3.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit2
            // 
            this.pictureEdit2.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(this.pictureEdit2, "pictureEdit2");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.pictureEdit2, "information", 16);
            this.pictureEdit2.Name = "pictureEdit2";
            this.pictureEdit2.Properties.AllowFocused = false;
            this.pictureEdit2.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEdit2.Properties.Appearance.BackColor")));
            this.pictureEdit2.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(this.pictureEdit1, "pictureEdit1");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.pictureEdit1, "information", 16);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.AllowFocused = false;
            this.pictureEdit1.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEdit1.Properties.Appearance.BackColor")));
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // buttonBrowseForFile
            // 
            resources.ApplyResources(this.buttonBrowseForFile, "buttonBrowseForFile");
            this.buttonBrowseForFile.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonBrowseForFile.Appearance.Font")));
            this.buttonBrowseForFile.Appearance.Options.UseFont = true;
            this.buttonBrowseForFile.Name = "buttonBrowseForFile";
            this.buttonBrowseForFile.WantDrawFocusRectangle = true;
            this.buttonBrowseForFile.Click += new System.EventHandler(this.buttonBrowseForFile_Click);
            // 
            // sourceFilePathTextBox
            // 
            resources.ApplyResources(this.sourceFilePathTextBox, "sourceFilePathTextBox");
            this.sourceFilePathTextBox.Name = "sourceFilePathTextBox";
            this.sourceFilePathTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.Font")));
            this.sourceFilePathTextBox.Properties.Appearance.Options.UseFont = true;
            this.sourceFilePathTextBox.Properties.NullValuePrompt = resources.GetString("sourceFilePathTextBox.Properties.NullValuePrompt");
            this.sourceFilePathTextBox.Properties.ReadOnly = true;
            this.sourceFilePathTextBox.EditValueChanged += new System.EventHandler(this.sourceFilePathTextBox_EditValueChanged);
            // 
            // labelControl14
            // 
            resources.ApplyResources(this.labelControl14, "labelControl14");
            this.labelControl14.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl14.Appearance.Font")));
            this.labelControl14.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControl14.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelControl14.Name = "labelControl14";
            // 
            // successWizardPage
            // 
            this.successWizardPage.Controls.Add(this.pictureBox2);
            this.successWizardPage.Controls.Add(this.labelSuccessCount);
            this.successWizardPage.Name = "successWizardPage";
            resources.ApplyResources(this.successWizardPage, "successWizardPage");
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // labelSuccessCount
            // 
            resources.ApplyResources(this.labelSuccessCount, "labelSuccessCount");
            this.labelSuccessCount.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelSuccessCount.Appearance.Font")));
            this.labelSuccessCount.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelSuccessCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelSuccessCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelSuccessCount.Name = "labelSuccessCount";
            // 
            // processingWizardPage
            // 
            this.processingWizardPage.Controls.Add(this.progressBarMarquee);
            this.processingWizardPage.Controls.Add(this.statusLabel);
            this.processingWizardPage.Name = "processingWizardPage";
            resources.ApplyResources(this.processingWizardPage, "processingWizardPage");
            // 
            // progressBarMarquee
            // 
            resources.ApplyResources(this.progressBarMarquee, "progressBarMarquee");
            this.progressBarMarquee.Name = "progressBarMarquee";
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("statusLabel.Appearance.Font")));
            this.statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.statusLabel.Name = "statusLabel";
            // 
            // errorOccurredWizardPage
            // 
            this.errorOccurredWizardPage.Controls.Add(this.optionsButton);
            this.errorOccurredWizardPage.Controls.Add(this.errorTextMemoEdit);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlLeft);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlRight);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlBottom);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlTop);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl3);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl4);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl2);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl1);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl7);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl8);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl6);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControl5);
            this.errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            resources.ApplyResources(this.errorOccurredWizardPage, "errorOccurredWizardPage");
            // 
            // optionsButton
            // 
            resources.ApplyResources(this.optionsButton, "optionsButton");
            this.optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
            this.optionsButton.Appearance.Options.UseFont = true;
            this.optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            this.optionsButton.DropDownControl = this.optionsPopupMenu;
            this.optionsButton.ImageOptions.Image = null;
            this.optionsButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            this.optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            this.optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.detailedErrorsButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.underylingExceptionButton)});
            this.optionsPopupMenu.Manager = this.barManager;
            this.optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(this.detailedErrorsButton, "detailedErrorsButton");
            this.detailedErrorsButton.Id = 0;
            this.detailedErrorsButton.ImageIndex = 1;
            this.detailedErrorsButton.Name = "detailedErrorsButton";
            this.detailedErrorsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.detailedErrorsButton_ItemClick);
            // 
            // underylingExceptionButton
            // 
            resources.ApplyResources(this.underylingExceptionButton, "underylingExceptionButton");
            this.underylingExceptionButton.Id = 1;
            this.underylingExceptionButton.ImageIndex = 0;
            this.underylingExceptionButton.Name = "underylingExceptionButton";
            this.underylingExceptionButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.underylingExceptionButton_ItemClick);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControl5);
            this.barManager.DockControls.Add(this.barDockControl6);
            this.barManager.DockControls.Add(this.barDockControl7);
            this.barManager.DockControls.Add(this.barDockControl8);
            this.barManager.Form = this.errorOccurredWizardPage;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.detailedErrorsButton,
            this.underylingExceptionButton});
            this.barManager.MaxItemId = 5;
            // 
            // barDockControl5
            // 
            this.barDockControl5.CausesValidation = false;
            resources.ApplyResources(this.barDockControl5, "barDockControl5");
            // 
            // barDockControl6
            // 
            this.barDockControl6.CausesValidation = false;
            resources.ApplyResources(this.barDockControl6, "barDockControl6");
            // 
            // barDockControl7
            // 
            this.barDockControl7.CausesValidation = false;
            resources.ApplyResources(this.barDockControl7, "barDockControl7");
            // 
            // barDockControl8
            // 
            this.barDockControl8.CausesValidation = false;
            resources.ApplyResources(this.barDockControl8, "barDockControl8");
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(this.errorTextMemoEdit, "errorTextMemoEdit");
            this.errorTextMemoEdit.Name = "errorTextMemoEdit";
            this.errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
            this.errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            resources.ApplyResources(this.barDockControl3, "barDockControl3");
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            resources.ApplyResources(this.barDockControl4, "barDockControl4");
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            resources.ApplyResources(this.barDockControl2, "barDockControl2");
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            resources.ApplyResources(this.barDockControl1, "barDockControl1");
            // 
            // destinationWizardPage
            // 
            this.destinationWizardPage.Controls.Add(this.changeReviewStateCheckBox);
            this.destinationWizardPage.Controls.Add(this.reviewStateComboBox);
            this.destinationWizardPage.Controls.Add(this.testCasesNameSuffixTextBox);
            this.destinationWizardPage.Controls.Add(this.testCasesNamePrefixTextBox);
            this.destinationWizardPage.Controls.Add(this.labelControl9);
            this.destinationWizardPage.Controls.Add(this.labelControl8);
            this.destinationWizardPage.Name = "destinationWizardPage";
            resources.ApplyResources(this.destinationWizardPage, "destinationWizardPage");
            // 
            // changeReviewStateCheckBox
            // 
            resources.ApplyResources(this.changeReviewStateCheckBox, "changeReviewStateCheckBox");
            this.changeReviewStateCheckBox.Name = "changeReviewStateCheckBox";
            this.changeReviewStateCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("changeReviewStateCheckBox.Properties.Appearance.Font")));
            this.changeReviewStateCheckBox.Properties.Appearance.Options.UseFont = true;
            this.changeReviewStateCheckBox.Properties.AutoWidth = true;
            this.changeReviewStateCheckBox.Properties.Caption = resources.GetString("changeReviewStateCheckBox.Properties.Caption");
            this.changeReviewStateCheckBox.CheckedChanged += new System.EventHandler(this.changeReviewStateCheckBox_CheckedChanged);
            // 
            // reviewStateComboBox
            // 
            this.reviewStateComboBox.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("reviewStateComboBox.Appearance.Font")));
            this.reviewStateComboBox.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.reviewStateComboBox, "reviewStateComboBox");
            this.reviewStateComboBox.Name = "reviewStateComboBox";
            this.reviewStateComboBox.SelectedIndex = -1;
            this.reviewStateComboBox.SelectedIndexChanged += new System.EventHandler(this.reviewStateComboBox_SelectedIndexChanged);
            // 
            // testCasesNameSuffixTextBox
            // 
            this.testCasesNameSuffixTextBox.Bold = false;
            resources.ApplyResources(this.testCasesNameSuffixTextBox, "testCasesNameSuffixTextBox");
            this.testCasesNameSuffixTextBox.Name = "testCasesNameSuffixTextBox";
            this.testCasesNameSuffixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.Font")));
            this.testCasesNameSuffixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testCasesNameSuffixTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.AutoHeight")));
            this.testCasesNameSuffixTextBox.Properties.Mask.EditMask = resources.GetString("testCasesNameSuffixTextBox.Properties.Mask.EditMask");
            this.testCasesNameSuffixTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.testCasesNameSuffixTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.SaveLiteral")));
            this.testCasesNameSuffixTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.ShowPlaceHolders")));
            this.testCasesNameSuffixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNameSuffixTextBox.Properties.NullValuePrompt");
            this.testCasesNameSuffixTextBox.EditValueChanged += new System.EventHandler(this.testCasesNameSuffixTextBox_EditValueChanged);
            // 
            // testCasesNamePrefixTextBox
            // 
            this.testCasesNamePrefixTextBox.Bold = false;
            resources.ApplyResources(this.testCasesNamePrefixTextBox, "testCasesNamePrefixTextBox");
            this.testCasesNamePrefixTextBox.Name = "testCasesNamePrefixTextBox";
            this.testCasesNamePrefixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.Font")));
            this.testCasesNamePrefixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testCasesNamePrefixTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.AutoHeight")));
            this.testCasesNamePrefixTextBox.Properties.Mask.EditMask = resources.GetString("testCasesNamePrefixTextBox.Properties.Mask.EditMask");
            this.testCasesNamePrefixTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.testCasesNamePrefixTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.SaveLiteral")));
            this.testCasesNamePrefixTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.ShowPlaceHolders")));
            this.testCasesNamePrefixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNamePrefixTextBox.Properties.NullValuePrompt");
            this.testCasesNamePrefixTextBox.EditValueChanged += new System.EventHandler(this.testCasesNamePrefixTextBox_EditValueChanged);
            // 
            // labelControl9
            // 
            this.labelControl9.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl9.Appearance.Font")));
            resources.ApplyResources(this.labelControl9, "labelControl9");
            this.labelControl9.Name = "labelControl9";
            // 
            // labelControl8
            // 
            this.labelControl8.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl8.Appearance.Font")));
            resources.ApplyResources(this.labelControl8, "labelControl8");
            this.labelControl8.Name = "labelControl8";
            // 
            // chapterSelectionWizardPage
            // 
            this.chapterSelectionWizardPage.Controls.Add(this.wordStructureTree);
            this.chapterSelectionWizardPage.Name = "chapterSelectionWizardPage";
            resources.ApplyResources(this.chapterSelectionWizardPage, "chapterSelectionWizardPage");
            // 
            // wordStructureTree
            // 
            this.wordStructureTree.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("wordStructureTree.Appearance.Font")));
            this.wordStructureTree.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.wordStructureTree, "wordStructureTree");
            this.wordStructureTree.Name = "wordStructureTree";
            this.wordStructureTree.SelectionChanged += new System.EventHandler(this.wordStructureTree_SelectionChanged);
            // 
            // fillStructureWizardPage
            // 
            this.fillStructureWizardPage.Controls.Add(this.readingStructureProgressBar);
            this.fillStructureWizardPage.Controls.Add(this.readingStructureProgressLabel);
            this.fillStructureWizardPage.Name = "fillStructureWizardPage";
            resources.ApplyResources(this.fillStructureWizardPage, "fillStructureWizardPage");
            // 
            // readingStructureProgressBar
            // 
            resources.ApplyResources(this.readingStructureProgressBar, "readingStructureProgressBar");
            this.readingStructureProgressBar.Name = "readingStructureProgressBar";
            // 
            // readingStructureProgressLabel
            // 
            resources.ApplyResources(this.readingStructureProgressLabel, "readingStructureProgressLabel");
            this.readingStructureProgressLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("readingStructureProgressLabel.Appearance.Font")));
            this.readingStructureProgressLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.readingStructureProgressLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.readingStructureProgressLabel.Name = "readingStructureProgressLabel";
            // 
            // importBackgroundWorker
            // 
            this.importBackgroundWorker.WorkerReportsProgress = true;
            this.importBackgroundWorker.WorkerSupportsCancellation = true;
            this.importBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.importBackgroundWorker_DoWork);
            this.importBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.importBackgroundWorker_ProgressChanged);
            this.importBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.importBackgroundWorker_RunWorkerCompleted);
            // 
            // readingStructureBackgroundWorker
            // 
            this.readingStructureBackgroundWorker.WorkerReportsProgress = true;
            this.readingStructureBackgroundWorker.WorkerSupportsCancellation = true;
            this.readingStructureBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.readingStructureBackgroundWorker_DoWork);
            this.readingStructureBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.readingStructureBackgroundWorker_ProgressChanged);
            this.readingStructureBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.readingStructureBackgroundWorker_RunWorkerCompleted);
            // 
            // panelControl1
            // 
            this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.wizardControl);
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Name = "panelControl1";
            // 
            // ImportWordDocumentWizardForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportWordDocumentWizardForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportWordDocumentWizardForm_FormClosing);
            this.Load += new System.EventHandler(this.ImportWordDocumentWizardForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.sourceSelectWizardPage.ResumeLayout(false);
            this.sourceSelectWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.prepareDocumentCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ignoreExistingChaptersRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skipExistingChaptersRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.overwriteExistingItemsRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit4.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceFilePathTextBox.Properties)).EndInit();
            this.successWizardPage.ResumeLayout(false);
            this.successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.processingWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).EndInit();
            this.errorOccurredWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
            this.destinationWizardPage.ResumeLayout(false);
            this.destinationWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.changeReviewStateCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNameSuffixTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNamePrefixTextBox.Properties)).EndInit();
            this.chapterSelectionWizardPage.ResumeLayout(false);
            this.fillStructureWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.readingStructureProgressBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region 2-Column Table Layout for Word

		/// <summary>
		/// Replaces the designer positions with table and flow layouts on each page. It then passes
		/// the form, panel and wizard to TransferWizardLayout.Initialize with the base size
		/// 549×454, the same size Load passes to WizardOriginalSize.
		/// </summary>
		private void InitializeWordTransferLayout()
		{
			wordTransferTablePanel = WizardPageLayout.CreateTable(sourceSelectWizardPage);

			// Source File Path (label + file input with buttons)
			WizardPageLayout.AddRow (wordTransferTablePanel, labelControl14);
			WizardPageLayout.AddRow (wordTransferTablePanel, sourceFilePathTextBox);

			// The row below the path has two columns: the prepare option on the left and the
			// browse button on the right.
			var actionRow = new TablePanel
			                {
				                Name = "wordImportPrepareRow",
				                AutoSize = true,
				                Dock = DockStyle.Top,
				                Padding = Padding.Empty
			                };
			actionRow.UseSkinIndents = false;
			// A fixed 100-unit first column holds the prepare option. The buttons take the rest.
			actionRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 100));
			// The relative column of weight 1 takes whatever width the fixed first column leaves.
			actionRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 1));
			actionRow.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1));

			// Prepare document option
			AddSourceOption(actionRow, prepareDocumentCheckBox, pictureEdit4, 0);

			var actionButtons = PresetLayout.Actions(
				"wordImportSourceActions",
				buttonBrowseForFile
			);
			WizardPageLayout.PlaceControl (actionRow, actionButtons, 0, 1);
			WizardPageLayout.AlignActionsRight (actionButtons);
			// The bottom margin of 8 spaces the button row from the option list added below it.
			actionButtons.Margin = new Padding(0, 0, 0, 8);
			WizardPageLayout.AddRow(wordTransferTablePanel, actionRow);

			// Handling of existing chapters
			var sourceOptions = new FlowLayoutPanel
			                    {
				                    Name = "wordImportSourceOptions",
				                    AutoSize = true,
				                    AutoSizeMode = AutoSizeMode.GrowAndShrink,
				                    WrapContents = true,
				                    FlowDirection = FlowDirection.LeftToRight,
				                    Padding = Padding.Empty
			                    };

			// The order of these pairs is the on-screen order of the options.
			foreach (var (option, picture) in new (MyCheckEdit option, PictureEdit picture)[]
			         {
				         (overwriteExistingItemsRadioButton, pictureEdit1),
				         (skipExistingChaptersRadioButton, pictureEdit2),
				         (ignoreExistingChaptersRadioButton, pictureEdit3)
			         })
			{
				// Each option is followed by its help icon in the same flow panel.
				sourceOptions.Controls.Add(option);
				sourceOptions.Controls.Add(picture);
				// Here the option and icon carry the bottom margin of 8 themselves.
				// AddSourceOption passes 0 because its host panel carries that margin.
				StyleSourceOption(option, picture, 8);
				// A break after each picture puts each option on a line of its own.
				sourceOptions.SetFlowBreak(picture, true);
			}
			WizardPageLayout.AddRow(wordTransferTablePanel, sourceOptions);

			// The destination page rows are added in on-screen order, with the review-state check
			// box above its combo box.
			var destinationTable = WizardPageLayout.CreateTable(destinationWizardPage);
			WizardPageLayout.AddRow (destinationTable, labelControl8);
			WizardPageLayout.AddRow (destinationTable, testCasesNamePrefixTextBox);
			WizardPageLayout.AddRow (destinationTable, labelControl9);
			WizardPageLayout.AddRow (destinationTable, testCasesNameSuffixTextBox);
			testCasesNamePrefixTextBox.UseContentBasedHeight = true;
			testCasesNameSuffixTextBox.UseContentBasedHeight = true;
			testCasesNamePrefixTextBox.Properties.AutoHeight = true;
			testCasesNameSuffixTextBox.Properties.AutoHeight = true;
			WizardPageLayout.AddRow(destinationTable, changeReviewStateCheckBox);
			WizardPageLayout.AddRow(destinationTable, reviewStateComboBox);

			var structureHost = WizardPageLayout.CreateTable(chapterSelectionWizardPage, false);
			WizardPageLayout.AddRow(structureHost, wordStructureTree, true);
			TransferWizardLayout.Progress (
				fillStructureWizardPage, readingStructureProgressBar, readingStructureProgressLabel);
			TransferWizardLayout.Progress (
				processingWizardPage, progressBarMarquee, statusLabel);
			TransferWizardLayout.Error (
				errorOccurredWizardPage, errorTextMemoEdit, optionsButton);
			TransferWizardLayout.Success (
				successWizardPage, pictureBox2, labelSuccessCount);
			TransferWizardLayout.Initialize (
				this, panelControl1, wizardControl, sourceFilePathTextBox, typeof (ImportWordDocumentWizardForm),
				new Size(549, 454), 40, 2
			);
		}

		/// <summary>
		/// Puts a check edit and its help icon side by side in a non-wrapping flow panel, placed in
		/// the given row and column 0 of the table.
		/// </summary>
		private static void AddSourceOption(
			TablePanel table, MyCheckEdit option,
			PictureEdit picture, int row)
		{
            var optionHost = new FlowLayoutPanel
                              {
					                 Name = option.Name + "Line",
					                 AutoSize = true,
					                 AutoSizeMode = AutoSizeMode.GrowAndShrink,
					                 WrapContents = false,
					                 FlowDirection = FlowDirection.LeftToRight,
					                 Margin = new Padding(0, 0, 8, 8),
					                 Padding = Padding.Empty
				                 };
            // Docking left keeps the host at its own auto-sized width inside the cell instead of
            // stretching across the column.
            WizardPageLayout.PlaceControl(table, optionHost, row, 0);
            optionHost.Dock = DockStyle.Left;
            optionHost.Controls.Add(option);
            optionHost.Controls.Add(picture);
            StyleSourceOption(option, picture, 0);
		}

		/// <summary>
		/// Makes an option and its icon size themselves instead of filling a parent, so they can
		/// sit in flow panels next to each other.
		/// </summary>
		private static void StyleSourceOption(
			MyCheckEdit option, PictureEdit picture,
			int bottomMargin)
		{
			option.Dock = DockStyle.None;
			option.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			// The right margin of 4 keeps the help icon close beside the option's text.
			option.Margin = new Padding(0, 0, 4, bottomMargin);
			// Clearing the size limits lets AutoWidth and AutoHeight size the option to its text.
			option.MinimumSize = option.MaximumSize = Size.Empty;
			option.AutoSizeInLayoutControl = true;
			option.Properties.AutoWidth = true;
			option.Properties.AutoHeight = true;
			// Long captions wrap instead of widening the option.
			option.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			picture.Dock = DockStyle.None;
			picture.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			picture.Margin = new Padding(0, 0, 0, bottomMargin);
			// The size is given in logical units and scaled to the device. At 150% scaling, 20×20
			// becomes 30×30. Size, MinimumSize and MaximumSize are pinned so the layout cannot
			// stretch the icon.
			picture.Size = picture.MinimumSize = picture.MaximumSize =
				picture.LogicalToDeviceUnits(new Size(20, 20));
			// Zoom scales the icon image to fit the pinned square without distortion.
			picture.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
		}
		#endregion

		/// <summary>
		/// Restores last session's values under the same keys that FormClosing saves. Load calls it
		/// after the window state is restored and before FillItemToControls.
		/// </summary>
		protected override void InitiallyFillLists ()
		{
			base.InitiallyFillLists ();
			sourceFilePathTextBox.Text = ConvertHelper.ToString (PersistanceHelper.RestoreValue ("ImportWordDocumentWizardForm.sourceFilePathTextBox.Text", sourceFilePathTextBox.Text));

			// The options are restored in this order. If more than one stored value is true, the
			// last one checked wins because of the shared radio group.
			overwriteExistingItemsRadioButton.Checked = ConvertHelper.ToBoolean (PersistanceHelper.RestoreValue ("ImportWordDocumentWizardForm.overwriteExistingItemsRadioButton.Checked", overwriteExistingItemsRadioButton.Checked));

			skipExistingChaptersRadioButton.Checked = ConvertHelper.ToBoolean (PersistanceHelper.RestoreValue ("ImportWordDocumentWizardForm.skipExistingChaptersRadioButton.Checked", skipExistingChaptersRadioButton.Checked));

			ignoreExistingChaptersRadioButton.Checked = ConvertHelper.ToBoolean (PersistanceHelper.RestoreValue ("ImportWordDocumentWizardForm.ignoreExistingChaptersRadioButton.Checked", ignoreExistingChaptersRadioButton.Checked));

			// One of the three existing-chapter options must always be checked; Ignore is the web client's default too.
			if (!overwriteExistingItemsRadioButton.Checked && !skipExistingChaptersRadioButton.Checked && !ignoreExistingChaptersRadioButton.Checked)
				ignoreExistingChaptersRadioButton.Checked = true;

			// Restored before the combo's index, so UpdateUI sees both when it sets the combo's
			// Enabled.
			changeReviewStateCheckBox.Checked = ConvertHelper.ToBoolean (PersistanceHelper.RestoreValue ("ImportWordDocumentWizardForm.changeReviewStateCheckBox.Checked", changeReviewStateCheckBox.Checked));

			// A persisted SelectedIndex of -1 leaves no review state chosen. UpdateUI then blocks
			// Next while the state is enabled.
			reviewStateComboBox.SelectedIndex = ConvertHelper.ToInt32 (PersistanceHelper.RestoreValue ("ImportWordDocumentWizardForm.reviewStateComboBox.SelectedIndex", reviewStateComboBox.SelectedIndex));
		}

		/// <summary>
		/// Order matters: window size and state first, then saved option values, then
		/// FillItemToControls, and finally UpdateUI so the source page's Next matches the restored
		/// path.
		/// </summary>
		private void ImportWordDocumentWizardForm_Load(object sender, EventArgs e)
		{
			if (!DesignModeHelper.IsDesignMode)
			{
				// The saved window state is restored inside the size callback, using the same base
				// size passed to the layout initialisation.
				WizardOriginalSize.Load (this, typeof (ImportWordDocumentWizardForm), new Size(549, 454), () =>
					                                                                          {
						                                                                          WinFormsPersistanceHelper.RestoreState(this);
					                                                                          });

				CenterToParent();
				InitiallyFillLists();

				FillItemToControls();

				UpdateUI();
			}
		}
		private void ImportWordDocumentWizardForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing by the user is refused while either worker runs. The Cancel button on those
			// pages asks for confirmation instead.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				if (readingStructureBackgroundWorker.IsBusy)
				{
					e.Cancel = true;
					return;
				}
				if (importBackgroundWorker.IsBusy)
				{
					e.Cancel = true;
					return;
				}
			}
			
			// The workers are stopped before the state is saved. This also covers close reasons
			// other than the user closing the form.
			checkStopStructureBackgroundWorker();
			checkStopProcessingBackgroundWorker();

			// The window state and option values are saved after both workers have stopped.
			WinFormsPersistanceHelper.SaveState(this);

			// Saved under the same keys InitiallyFillLists reads.
			PersistanceHelper.SaveValue ("ImportWordDocumentWizardForm.sourceFilePathTextBox.Text", sourceFilePathTextBox.Text);

			PersistanceHelper.SaveValue("ImportWordDocumentWizardForm.overwriteExistingItemsRadioButton.Checked", overwriteExistingItemsRadioButton.Checked);

			PersistanceHelper.SaveValue("ImportWordDocumentWizardForm.skipExistingChaptersRadioButton.Checked", skipExistingChaptersRadioButton.Checked);

			PersistanceHelper.SaveValue("ImportWordDocumentWizardForm.ignoreExistingChaptersRadioButton.Checked", ignoreExistingChaptersRadioButton.Checked);

			PersistanceHelper.SaveValue("ImportWordDocumentWizardForm.changeReviewStateCheckBox.Checked", changeReviewStateCheckBox.Checked);

			PersistanceHelper.SaveValue("ImportWordDocumentWizardForm.reviewStateComboBox.SelectedIndex", reviewStateComboBox.SelectedIndex);

			storeChapterTreeState();
		}
		private void storeChapterTreeState()
		{
		}
		/// <summary>
		/// Opens a picker for Word files. It starts in the folder of the current path when that
		/// folder exists, otherwise in the stored folder when that exists.
		/// </summary>
		private void buttonBrowseForFile_Click(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog
			                          {
				                          AddExtension = true,
				                          DereferenceLinks = true,
				                          ValidateNames = true,
				                          Filter =
					                          Resources.SR_ImportTestCasesFromExcelWizardForm_buttonBrowseForFileClick_DocumentsWord +
					                          "|*.doc;*.docx",
				                          FilterIndex = 0
			                          })
			{
				// The stored folder is used only if it still exists on disk.
				var storeFolderPath = PrintingHelper.InitialStoreFolderPath;
				if (!string.IsNullOrEmpty(storeFolderPath) && Directory.Exists(storeFolderPath))
				{
					dialog.InitialDirectory = storeFolderPath;
				}

				// The folder of the current file takes precedence over the stored folder.
				if (!string.IsNullOrEmpty(sourceFilePathTextBox.Text) &&
					Directory.Exists(Path.GetDirectoryName(sourceFilePathTextBox.Text)))
				{
					dialog.InitialDirectory = Path.GetDirectoryName(sourceFilePathTextBox.Text);
				}

				// Preselects the current file only when it still exists.
				if (!string.IsNullOrEmpty(sourceFilePathTextBox.Text) &&
					File.Exists(sourceFilePathTextBox.Text))
				{
					dialog.FileName = sourceFilePathTextBox.Text;
				}

				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					sourceFilePathTextBox.Text = dialog.FileName;
                    _mustRefillChapterTree = true;
					// The folder is stored only after a confirmed choice. Cancelling the picker
					// changes nothing.
					PrintingHelper.InitialStoreFolderPath = Path.GetDirectoryName(dialog.FileName);
                    _mustRefillChapterTree = true;

					UpdateUI();
				}
			}
		}

		/// <summary>
		/// Builds the import request from the controls on the UI thread, then starts the import
		/// worker. Path, prefix and suffix are trimmed: a prefix of " Spec " is sent as "Spec".
		/// </summary>
		private void coreProcessImport()
		{
			// This is captured when the import starts because the success summary later depends on
			// it. It uses the same test as Initialize and getExistingChapterHandling.
			_allowExistingChapterHandling = _parentDocument != null && _parentDocument.Chapters != null && _parentDocument.Chapters.Count > 0;
			// InitialReviewState is null when the combo box is disabled. UpdateUI keeps the
			// combo's Enabled in step with the change-review-state check box.
			var infos = new WordImportInformation
				            {
					            ReqFolderID = _parentFolder?.ID ?? 0,
					            ReqChapterID = _parentChapter?.ID ?? 0,
					            ReqDocumentID = _parentDocument?.ID ?? 0,
					            WordDocumentFilePath = sourceFilePathTextBox.Text.Trim(),
					            ChapterNamePrefix = testCasesNamePrefixTextBox.Text.Trim(),
					            ChapterNameSuffix = testCasesNameSuffixTextBox.Text.Trim(),
					            ExistingChapterHandling = getExistingChapterHandling(),
					            InitialReviewState = !reviewStateComboBox.Enabled
						                                 ? (ReviewItemState?) null
						                                 : (ReviewItemState?) reviewStateComboBox.SelectedValue
				            };

			// Only the checked chapters are imported, identified by their Unique values.
			infos.ChapterHeadlineUniquesToImport.AddRange(
				wordStructureTree.CheckedItems.Select(i => i.Unique));
			// The processing page hides Next and Back, so the import is started once per visit to
			// the destination page.
			importBackgroundWorker.RunWorkerAsync(infos);
		}

		/// <summary>
		/// Maps the checked option to the enum, testing Overwrite, then Skip, then Ignore.
		/// </summary>
		private ExistingChapterHandling getExistingChapterHandling()
		{
			// Without existing chapters the three options are hidden in Initialize, so their
			// checked state is ignored here.
			if (_parentDocument == null || _parentDocument.Chapters.Count <= 0)
			{
				return ExistingChapterHandling.Ignore;
			}

			if (overwriteExistingItemsRadioButton.Checked)
				return ExistingChapterHandling.Overwrite;
			if (skipExistingChaptersRadioButton.Checked)
				return ExistingChapterHandling.Skip;
			if (ignoreExistingChaptersRadioButton.Checked)
				return ExistingChapterHandling.Ignore;
			
			// Not reached: InitiallyFillLists checks one of the three options when the restored
			// persisted values check none.
			throw new Exception();
		}

		/// <summary>
		/// Cancel depends on the page. On the two working pages it asks before stopping the worker,
		/// on the success page it closes with OK, and elsewhere it closes with Cancel.
		/// </summary>
		private void wizardControl_CancelClick(object sender, CancelEventArgs e)
		{
			if (wizardControl.SelectedPage == processingWizardPage)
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
					// The wait in this call runs the worker's completed handler, which closes the
					// dialog with Cancel when the work ends cancelled.
					checkStopProcessingBackgroundWorker();
				}
				else
				{
					// When the confirmation is declined, work goes on and the form stays open. The
					// DialogResult is reset because setting it would close a modal form.
					e.Cancel = true;
					DialogResult = DialogResult.None;
				}
			}
			else if (wizardControl.SelectedPage == fillStructureWizardPage)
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
					// Same as for the import: the reading worker's completed handler runs during
					// the wait and decides how the dialog ends.
					checkStopStructureBackgroundWorker();
				}
				else
				{
					e.Cancel = true;
					DialogResult = DialogResult.None;
				}
			}
			else if (wizardControl.SelectedPage == successWizardPage)
			{
				// The wizard's own cancel is suppressed and the form closes with OK, because the
				// import has succeeded.
				e.Cancel = true;
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				// No worker runs on the remaining pages, so the dialog closes at once.
				DialogResult = DialogResult.Cancel;
				Close();
			}

			// The form may already be closing here. UpdateUI guards against disposal.
			UpdateUI();
		}
		/// <summary>
		/// Returns at once when the import worker is idle. Otherwise it requests cancellation and
		/// waits in 200 ms steps until the worker is no longer busy.
		/// </summary>
		private void checkStopProcessingBackgroundWorker()
		{
			if (importBackgroundWorker.IsBusy)
			{
				importBackgroundWorker.CancelAsync();

				// Application.DoEvents is required, not just the sleep. BackgroundWorker clears
				// IsBusy and raises RunWorkerCompleted through the UI thread's message queue, so
				// without pumping messages this loop would never end. RunWorkerCompleted therefore
				// runs inside this loop, before this method returns.
				while (importBackgroundWorker.IsBusy)
				{
					Thread.Sleep(200);
					Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// Only the source and destination pages steer Next themselves. Other pages follow the
		/// wizard's page order; for example, chapter selection goes on to the destination page.
		/// </summary>
		private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
		{
			if (e.Page == sourceSelectWizardPage)
			{
                // The chapter tree is rebuilt only when something that affects parsing has changed
                // since the last read. That means the source path, the prepare option, or a failed
                // parse. Going back and pressing Next again without changes reuses the tree and
                // keeps the user's chapter choices.
                if (_mustRefillChapterTree)
                {
                    // The flag is cleared before parsing starts. A failed parse sets it again in
                    // the completed handler.
                    _mustRefillChapterTree = false;

					// The reading page's title reflects whether the document is prepared first.
					fillStructureWizardPage.Text = prepareDocumentCheckBox.Checked ? Resources.PrepareAndReadStructure : Resources.ReadStructure;

					// Handled suppresses the wizard's own Next navigation, because the page is
					// chosen here.
					e.Handled = true;
                    wizardControl.SelectedPage = fillStructureWizardPage;
                    coreProcessParseStructure();
                    return;
                }

                e.Handled = true;
                // The tree is current, so the reading page is skipped.
                wizardControl.SelectedPage = chapterSelectionWizardPage;
                return;
            }

			// The processing page is shown before the worker starts, so its Cancel is available as
			// soon as the import runs.
			if (e.Page == destinationWizardPage)
			{
                e.Handled = true;
				wizardControl.SelectedPage = processingWizardPage;
				coreProcessImport();
			}
		}
		/// <summary>
		/// The StructInfo snapshot carries the prepare option and the trimmed path into the worker,
		/// which must not read controls.
		/// </summary>
		private void coreProcessParseStructure()
		{
			readingStructureBackgroundWorker.RunWorkerAsync(new StructInfo
				                                                {
					                                                Prepare = prepareDocumentCheckBox.Checked,
                                                                    WordDocumentFilePath = sourceFilePathTextBox.Text.Trim()
				                                                });
		}
		/// <summary>
		/// Returns at once when the reading worker is idle. Otherwise it cancels and waits in 200
		/// ms steps.
		/// </summary>
		private void checkStopStructureBackgroundWorker()
		{
			if (readingStructureBackgroundWorker.IsBusy)
			{
				readingStructureBackgroundWorker.CancelAsync();

				// Same wait as for the import worker. Pumping messages lets the completion reach
				// the UI thread, and the completed handler runs before this method returns.
				while (readingStructureBackgroundWorker.IsBusy)
				{
					Thread.Sleep(200);
					Application.DoEvents();
				}
			}
		}
		/// <summary>
		/// This runs on a worker thread. It reads only the StructInfo snapshot and writes fields
		/// that the UI thread reads after completion.
		/// </summary>
		private void readingStructureBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			var infos = (StructInfo)e.Argument;

			// Preparation must finish before parsing. Both steps use the same file path.
			if (infos.Prepare)
			{
				// The preparation controller and the parser both get this worker through
				// ToCancelable, the same call the import uses for its worker.
				var preparationController = new WordDocumentPreparationController (MainHost.Current.CurrentProject, readingStructureBackgroundWorker.ToCancelable ());
				_preparationResult = preparationController.Prepare(new WordDocumentPreparationInformation
				                                                     {
					                                                     WordDocumentFilePath = infos.WordDocumentFilePath
				                                                     });
			}
			// Runs whether or not preparation ran, on the same file path.
			_structureItems = WordStructureParser.Parse (readingStructureBackgroundWorker.ToCancelable (), infos.WordDocumentFilePath);
		}

        private void readingStructureBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // An empty or non-string UserState hides the label instead of showing an empty line.
            var text = e.UserState as string;
            if (string.IsNullOrEmpty(text))
            {
                readingStructureProgressLabel.Visible = false;
                readingStructureProgressLabel.Text = string.Empty;
            }
            else
            {
                readingStructureProgressLabel.Visible = true;
                readingStructureProgressLabel.Text = text;
            }
        }

		private void readingStructureBackgroundWorker_RunWorkerCompleted(object sender,
			RunWorkerCompletedEventArgs e)
		{
			// An OperationCanceledException from the work is treated like a normal cancel. Either
			// one closes the whole dialog instead of showing the error page.
			if (e.Cancelled || e.Error is OperationCanceledException)
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
			else if (e.Error != null)
			{
                // A failed read leaves no usable tree, so the next Next on the source page must
                // parse again.
                _mustRefillChapterTree = true;
				_exception = e.Error;
				errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
				// Back on the error page then returns to the source page, where another file or
				// option can be chosen.
				_backWizardPageAfterError = sourceSelectWizardPage;
				wizardControl.SelectedPage = errorOccurredWizardPage;
				UpdateUI();
			}
			else
			{
				// The page is switched before the tree is filled. Every item is expanded and
				// selected by default.
				wizardControl.SelectedPage = chapterSelectionWizardPage;
				UpdateUI();
                // Runs only after a fresh, successful parse. A skipped read leaves the tree and
                // its check marks untouched.
                fillChapterTree();
			}
		}

        /// <summary>
        /// Needs _structureItems to be set. Only the successful branch of the reading completed
        /// handler calls it.
        /// </summary>
        private void fillChapterTree()
        {
            wordStructureTree.Fill(_structureItems.ItemsTree);
            wordStructureTree.ExpandAll();
            wordStructureTree.SelectAll();
        }

        private void prepareDocumentCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Preparing or not changes what the parser reads, so the tree must be read again.
            _mustRefillChapterTree = true;
        }
		#region Import Word Chapters

		/// <summary>
		/// The infos are kept so the completed handler can tell which existing-chapter handling was
		/// requested.
		/// </summary>
		private void importBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// _importInfos is written on the worker thread and read only in the completed handler,
			// after the worker has ended.
			var infos = (WordImportInformation)e.Argument;
			_importInfos = infos;
            _importResult = ImportWordDocument(infos);
		}
		
		/// <summary>
		/// This runs on the import worker thread and can be overridden. The controller reports
		/// through the worker's cancelable wrapper.
		/// </summary>
		protected virtual WordImportResult ImportWordDocument(WordImportInformation infos)
		{
            // The cast picks the constructor overload for a null callback.
            var controller = new RequirementsWordImportController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser, importBackgroundWorker.ToCancelable(), (Action<DBObjectBase>) null);
			// The result returns to DoWork, which stores it in _importResult for the completed
			// handler.
			return controller.Import(infos);
		}

		/// <summary>
		/// Same rule as for reading progress: an empty or non-string UserState hides the status
		/// label.
		/// </summary>
		private void importBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			var text = e.UserState as string;
			if (string.IsNullOrEmpty(text))
			{
				statusLabel.Visible = false;
				statusLabel.Text = string.Empty;
			}
			else
			{
				statusLabel.Visible = true;
				statusLabel.Text = text;
			}
		}

        /// <summary>
        /// Same three outcomes as after reading, except that an import error sets the Back target
        /// to null, so Back from the error page returns to the destination page.
        /// </summary>
        private void importBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error is OperationCanceledException)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.Error != null)
            {
                _exception = e.Error;
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                _backWizardPageAfterError = null;
                wizardControl.SelectedPage = errorOccurredWizardPage;
                UpdateUI();
            }
            else
            {
                // A non-zero error count replaces the summary text and shows the warning picture.
                if (_importResult.ImportErrorCount > 0)
                {
                    // Only this branch changes the success page's title. Without errors, the
                    // designer text and title stay.
                    labelSuccessCount.Text = Resources.SomeChaptersWereNotImported;
                    WizardPageLayout.SetWarningPicture(pictureBox2);
                    successWizardPage.Text = Resources.Finished;
                }
                else
                {
                    // The picture is reset because a repeated import after the error page could
                    // otherwise keep an earlier warning picture.
                    WizardPageLayout.RestorePicture(pictureBox2);
                }
                
                // The overwrite summary is added only if the document had chapters when the import
                // started and Overwrite was chosen.
                if(_allowExistingChapterHandling && _importInfos.ExistingChapterHandling == ExistingChapterHandling.Overwrite)
                {
                    // The existing text is normalised to end in exactly ". ". For example, "Done"
                    // and "Done. " both become "Done. ".
                    labelSuccessCount.Text = labelSuccessCount.Text.TrimEnd('.' , ' ') + ". ";
                    // Zero, one and many replaced chapters use separate texts. The in-use hint is
                    // added only when some chapter was actually replaced.
                    if (_importResult.ReplacedCount <= 0)
                    {
                        labelSuccessCount.Text += Resources.NoChaptersOverwritten;
                    }
                    else if (_importResult.ReplacedCount == 1)
                    {
                        labelSuccessCount.Text += Resources.OneChapterOverwritten;
                        if (_importResult.AreReplacedChaptersInUse)
                        {
                            labelSuccessCount.Text += " " + Resources.ManuallyUpdateRefTestCase;
                        }
					}
                    else
                    {
                        // For 3 replaced chapters, the count 3 fills the placeholder of
                        // MultipleChaptersOverwritten.
                        labelSuccessCount.Text += string.Format(Resources.MultipleChaptersOverwritten, _importResult.ReplacedCount);
                        if (_importResult.AreReplacedChaptersInUse)
                        {
                            labelSuccessCount.Text += " " +Resources.ManuallyUpdateRefTestCases;
                        }

                    }
                }

                // The page switches only after the summary text is final, so the success page
                // opens with the full text.
                wizardControl.SelectedPage = successWizardPage;
                UpdateUI();
            }
		}
		#endregion
	}
}
