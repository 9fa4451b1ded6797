/*
 * Copies a test container or test plan under a destination container chosen in a wizard, running
 * the copy on a BackgroundWorker. A caller assigns ElementToCopy, which binds the source and fills
 * the name page and the destination tree. The user then goes through the name, destination and
 * options pages. Start on the options page snapshots every choice into a WorkerInformation and
 * hands it to the worker, whose completion handler either shows the error page, deletes a leftover
 * copy, or closes the dialog with OK. A small set of flags (_copyReady, _copyBinding,
 * _copyRunning, _copyCleanupPending, _copyAccepted) is shared by UpdateUI, the button handlers and
 * FormClosing, and decides what is enabled and whether the form may close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.TestPlansAndRuns.TestPlans
{
	/// <summary>
	/// Every call into the app host, message boxes, dialogs and the data layer goes through a
	/// protected virtual method, so a derived class can replace each of them without touching the
	/// wizard flow.
	/// </summary>
	public class CopyNewTestContainerOrTestPlanWizardForm : ExtendedFormBase
	{
		/// <summary>
		/// Immutable input for one worker run. With CleanupOnly set, the run only deletes the copy
		/// left over from an earlier run and ignores every other field.
		/// </summary>
		protected sealed class WorkerInformation
		{
			/// <summary>
			/// Left null in a CleanupOnly run; DoWork does not read it then.
			/// </summary>
			public DBObjectBase ElementToCopy { get; init; }
			/// <summary>
			/// The destination node checked in the tree when Start was pressed; on success it is
			/// copied to _completedParent for ParentItem.
			/// </summary>
			public DBObjectBase NewParent { get; init; }
			public bool CopyPermissions { get; init; }
			public bool CopyTemplatePlannedTestUnitsAndTestCases { get; init; }
			public bool RefreshTestCasesFromLibrary { get; init; }
			public bool CopyTestRuns { get; init; }
			public string NewElementName { get; init; }
			/// <summary>
			/// Derived in doExport from the four radio options.
			/// </summary>
			public TestRunCloneMode CloneMode { get; init; }
			/// <summary>
			/// Read on the UI thread through ReadCopyUser while the snapshot is built.
			/// </summary>
			public User User { get; init; }
			public bool CleanupOnly { get; init; }
		}


		/// <summary>
		/// Assigned only by BindCopySource, after every read that can throw has succeeded.
		/// </summary>
		DBObjectBase _elementToCopy = null;

		/// <summary>
		/// Written on the worker thread by DoWork. Non-null after a failed or cancelled run means a
		/// copy exists that still has to be deleted.
		/// </summary>
		DBObjectBase _copiedItem;
		/// <summary>
		/// Set only when a copy is accepted; ParentItem returns it from then on.
		/// </summary>
		DBObjectBase _completedParent;
		/// <summary>
		/// The last worker error, used by the error page and its menu buttons.
		/// </summary>
		Exception _exception;
		/// <summary>
		/// The designer text of the name page, which holds a "{0}" placeholder for the source type.
		/// </summary>
		string _copyPageTitleTemplate;
		/// <summary>
		/// True once a source has been bound successfully; the wizard pages stay disabled without
		/// it.
		/// </summary>
		bool _copyReady;
		/// <summary>
		/// True while BindCopySource or the snapshot in doExport is reading controls.
		/// </summary>
		bool _copyBinding;
		/// <summary>
		/// True from RunCopyWorker until RunWorkerCompleted, for both copy and cleanup runs.
		/// </summary>
		bool _copyRunning;
		/// <summary>
		/// Set once the user confirms cancelling; reset by BindCopySource and doExport.
		/// </summary>
		bool _copyCancellationRequested;
		/// <summary>
		/// True while a leftover copy still needs deleting; it blocks Start, closing and rebinding.
		/// </summary>
		bool _copyCleanupPending;
		/// <summary>
		/// Once true, the dialog is treated as finished with OK and cannot be rebound.
		/// </summary>
		bool _copyAccepted;
		bool _updatingCopyUi;
		/// <summary>
		/// Cached result of IsCopyFeedbackAvailable, refreshed by each UpdateUI that runs while
		/// ready.
		/// </summary>
		bool _copyFeedbackAvailable;
		/// <summary>
		/// The snapshot of the latest Start, kept so completion can read the destination that copy
		/// used.
		/// </summary>
		WorkerInformation _copyAttempt;
		System.ComponentModel.IContainer components;
		/// <summary>
		/// Created in InitializeCopyLayout rather than by the designer code.
		/// </summary>
		TablePanel copyOptionsTablePanel;
		System.ComponentModel.BackgroundWorker progressBackgroundWorker;
		BarManager barManager;
		BarDockControl barDockControlTop;
		BarDockControl barDockControlBottom;
		BarDockControl barDockControlLeft;
		BarDockControl barDockControlRight;
		BarButtonItem detailedErrorsButton;
		BarButtonItem underylingExceptionButton;
		PopupMenu optionsPopupMenu;
		NoHeaderWizardControl wizardControl;
		WizardPage destinationWizardPage;
		CompletionWizardPage successWizardPage;
		TestContainerSelectControl testContainerSelectControl;
		WizardPage progressWizardPage;
		MarqueeProgressBarControl progressBarControl;
		MyLabelControl progressLabel;
		WizardPage optionsWizardPage;
		MyCheckEdit copyPlannedTestUnitsAndCasesCheckBox;
		MyCheckEdit copyPermissionsCheckBox;
		WizardPage errorOccurredWizardPage;
		MyDropDownButton optionsButton;
		MyMemoEdit errorTextMemoEdit;
		MyLabelControl labelControl6;
		WizardPage destinationNameWizardPage;
		MyTextEdit newElementNameTextBox;
		MyCheckEdit copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit;
		MyCheckEdit copyOnlyFailedTestCasesCheckEdit;
		MyCheckEdit copyAllTestCasesCheckEdit;
		MyPanelControl panelControl1;
		PictureBox pictureBox1;
		MyCheckEdit copyNoTestCasesCheckEdit;
		MyCheckEdit refreshTestCasesFromLibraryCheckEdit;
		MyCheckEdit copyTestRunsCheckEdit;
		/// <summary>
		/// False until InitializeCopyLayout ends, so font and DPI events raised during
		/// InitializeComponent do nothing in UpdateCopyMetrics or QueueCopyMinimum.
		/// </summary>
		bool _copyLayoutReady;
		/// <summary>
		/// True while one deferred fit is waiting in the message queue.
		/// </summary>
		bool _copyMinimumQueued;
		#region Copy Methods
		/// <summary>
		/// Resets the wizard for a new source: it validates the type, reads the title and type
		/// text, points the tree at the source, clears every result of earlier attempts and returns
		/// to the name page. A source that is neither TestContainer nor TestPlan throws
		/// ArgumentException before any flag changes.
		/// </summary>
		private void BindCopySource(DBObjectBase source)
		{
			// Rebinding is ignored while a copy or cleanup is in flight and after a copy was
			// accepted, so the accepted result cannot be replaced.
			if (_copyRunning || _copyBinding || _copyCleanupPending || _copyAccepted || IsDisposed)
				return;

			if (!(source is TestContainer) && !(source is TestPlan))
				throw new ArgumentException(Properties.Resources.NeitherContainerNorPlan, nameof(source));

			_copyBinding = true;
			_copyReady = false;
			UpdateUI();
			try
			{
				string copyTitle = string.Format(Properties.Resources.CopyNewTestContainerOrTestPlanWizardForm_FillItemToControls__0___Copy_, ReadCopySourceTitle(source));
				// The template is captured once in the constructor, so binding again replaces
				// "{0}" in the designer text and not in a title already filled in.
				string copyPageTitle = _copyPageTitleTemplate.Replace("{0}", ReadCopySourceType(source));
				// Everything that can throw is read before any field changes, so a failure leaves
				// the previous source bound and _copyReady stays false.
				bool copyFeedbackAvailable = IsCopyFeedbackAvailable();
				// The designer sets this false; here the project root is shown so it can be chosen
				// as a destination.
				testContainerSelectControl.ShowProjectRootNode = true;
				// For a test plan source the first argument is null. The tree offers containers
				// and projects, hides plans and allows one checked node, which UpdateUI and
				// doExport require.
				testContainerSelectControl.Initialize(source as TestContainer, TestContainerTypes.TestContainer | TestContainerTypes.TestProject, TestContainerSelectControl.TestPlanHandling.HideTestPlans, TestContainerSelectControl.SelectionHandling.SingleSelect);
				_elementToCopy = source;
				_copyFeedbackAvailable = copyFeedbackAvailable;
				newElementNameTextBox.Text = copyTitle;
				destinationNameWizardPage.Text = copyPageTitle;
				_exception = null;
				_copiedItem = null;
				_completedParent = null;
				errorTextMemoEdit.Text = string.Empty;
				_copyCancellationRequested = false;
				// Clears any earlier result; on a shown modal form a value other than None would
				// close it.
				DialogResult = DialogResult.None;
				wizardControl.SelectedPage = destinationNameWizardPage;
				// Set only after every step above has succeeded; the finally block clears
				// _copyBinding either way.
				_copyReady = true;
			}
			finally
			{
				_copyBinding = false;
				UpdateUI();
			}
		}
		/// <summary>
		/// Load only refreshes the button states; OnLoad also refreshes them after restoring the
		/// size.
		/// </summary>
		private void archiveTestContainerOrTestPlanWizardForm_Load(object sender, System.EventArgs e)
		{
			UpdateUI();
		}
		/// <summary>
		/// base.OnLoad raises the Load event first. The saved size is restored before
		/// CenterToParent, so the centering uses the restored size.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The saved size is restored, with a default of 579 by 424.
			WizardOriginalSize.Load(this, typeof(CopyNewTestContainerOrTestPlanWizardForm), new Size(579, 424), RestoreState);
			this.CenterToParent();
			UpdateCopyMetrics();
			UpdateUI();
		}

		private void archiveTestContainerOrTestPlanWizardForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Setting DialogResult to None keeps a modal dialog open. Closing is refused until the
			// worker and any cleanup have finished.
			if (_copyBinding || _copyRunning || progressBackgroundWorker.IsBusy || _copyCleanupPending)
			{
				e.Cancel = true;
				DialogResult = DialogResult.None;
				return;
			}
			// Reached only when closing is allowed, so the state is saved once, on the real close.
			PersistState();
		}
		/// <summary>
		/// The page title template must be read right after InitializeComponent, before any binding
		/// writes the page text. InitializeCopyLayout needs the designer controls to exist already.
		/// </summary>
		public CopyNewTestContainerOrTestPlanWizardForm()
		{
			this.InitializeComponent();
			_copyPageTitleTemplate = destinationNameWizardPage.Text;
			InitializeCopyLayout();
			UpdateUI();
		}
		public DBObjectBase ParentItem
		{
			// After success this returns the destination the copy used, not the current tree
			// selection.
			get { return _copyAccepted ? _completedParent : testContainerSelectControl.SelectedItem; }
		}
		/// <summary>
		/// The setter starts the binding; the private getter is read by doExport for the snapshot.
		/// </summary>
		public DBObjectBase ElementToCopy
		{
			set { BindCopySource(value); }
			private get { return _elementToCopy; }
		}
		/// <summary>
		/// Works out every enable and visibility flag from the state fields. For example, with
		/// _copyReady true and every other flag false, ready is true and the pages can be used;
		/// during a copy, ready is false and all inputs and Back and Next buttons are disabled.
		/// </summary>
		public override void UpdateUI()
		{
			if (IsDisposed || Disposing || wizardControl == null || _updatingCopyUi)
				return;
			// Re-entry guard. Setting Checked below raises CheckedChanged, which calls UpdateUI
			// again.
			_updatingCopyUi = true;
			try
			{
				base.UpdateUI();
				bool ready = _copyReady && !_copyBinding && !_copyRunning && !_copyCleanupPending;
				// Cancel on the progress page is turned off once cancelling or a cleanup has
				// begun.
				progressWizardPage.AllowCancel = !_copyCancellationRequested && !_copyCleanupPending;
				// Read while ready so the feedback option follows the current bug tracker module
				// settings and not only the value from binding.
				if (ready)
					_copyFeedbackAvailable = IsCopyFeedbackAvailable();
				testContainerSelectControl.Enabled = newElementNameTextBox.Enabled = ready;
				foreach (var option in new[] { copyPermissionsCheckBox, copyPlannedTestUnitsAndCasesCheckBox, refreshTestCasesFromLibraryCheckEdit, copyTestRunsCheckEdit })
					option.Enabled = ready;
				// The four clone mode radios only apply to copied test runs, so they are enabled
				// only while that box is checked.
				foreach (var option in new[] { copyNoTestCasesCheckEdit, copyAllTestCasesCheckEdit, copyOnlyFailedTestCasesCheckEdit, copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit })
					option.Enabled = ready && copyTestRunsCheckEdit.Checked;
				WizardPageLayout.SetAutoRowVisible(copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit, _copyFeedbackAvailable);
				// When the feedback option is hidden while selected, the choice moves to "all" so
				// that CloneMode never maps to a hidden option.
				if (!_copyFeedbackAvailable && copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Checked)
					copyAllTestCasesCheckEdit.Checked = true;
				// A name of only spaces trims to length 0 and blocks Next.
				destinationNameWizardPage.AllowNext = ready && newElementNameTextBox.Text.Trim().Length > 0;
				destinationWizardPage.AllowBack = ready;
				// Exactly one checked node is required; zero or two keep Next disabled.
				destinationWizardPage.AllowNext = ready && testContainerSelectControl.CheckCount == 1;
				optionsWizardPage.AllowBack = ready;
				// All earlier pages are checked again, because the user may have gone back and
				// changed the name or the destination.
				optionsWizardPage.AllowNext = ready && destinationNameWizardPage.AllowNext && destinationWizardPage.AllowNext;
				// The progress and success pages are never left with Back or Next; the code
				// selects pages directly.
				progressWizardPage.AllowNext = progressWizardPage.AllowBack = false;
				successWizardPage.AllowNext = successWizardPage.AllowBack = false;
				// Back on the error page leads either to the options page or to a cleanup retry,
				// so it stays allowed while cleanup is pending.
				errorOccurredWizardPage.AllowBack = !_copyRunning && !_copyBinding;
				errorOccurredWizardPage.AllowNext = false;
				// The error details button is offered only when there is an error and no worker is
				// running.
				optionsButton.Enabled = _exception != null && !_copyRunning;
			}
			finally
			{
				_updatingCopyUi = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer setup. Page order in Pages is name, destination, options, progress, error,
		/// success, which sets where the default Next and Back go. The four radios share
		/// RadioGroupIndex 1, so they are exclusive. CreateCopySelector is called here, inside this
		/// class's constructor, so an override runs before a derived class's constructor body.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyNewTestContainerOrTestPlanWizardForm));
			this.progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.barManager = new BarManager(this.components);
			this.barDockControlTop = new BarDockControl();
			this.barDockControlBottom = new BarDockControl();
			this.barDockControlLeft = new BarDockControl();
			this.barDockControlRight = new BarDockControl();
			this.detailedErrorsButton = new BarButtonItem();
			this.underylingExceptionButton = new BarButtonItem();
			this.optionsPopupMenu = new PopupMenu(this.components);
			this.wizardControl = new NoHeaderWizardControl();
			this.destinationWizardPage = new WizardPage();
			this.testContainerSelectControl = this.CreateCopySelector();
			this.successWizardPage = new CompletionWizardPage();
			this.pictureBox1 = new PictureBox();
			this.labelControl6 = new MyLabelControl();
			this.progressWizardPage = new WizardPage();
			this.progressBarControl = new MarqueeProgressBarControl();
			this.progressLabel = new MyLabelControl();
			this.optionsWizardPage = new WizardPage();
			this.copyNoTestCasesCheckEdit = new MyCheckEdit();
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit = new MyCheckEdit();
			this.copyOnlyFailedTestCasesCheckEdit = new MyCheckEdit();
			this.copyAllTestCasesCheckEdit = new MyCheckEdit();
			this.refreshTestCasesFromLibraryCheckEdit = new MyCheckEdit();
			this.copyTestRunsCheckEdit = new MyCheckEdit();
			this.copyPlannedTestUnitsAndCasesCheckBox = new MyCheckEdit();
			this.copyPermissionsCheckBox = new MyCheckEdit();
			this.errorOccurredWizardPage = new WizardPage();
			this.optionsButton = new MyDropDownButton();
			this.errorTextMemoEdit = new MyMemoEdit();
			this.destinationNameWizardPage = new WizardPage();
			this.newElementNameTextBox = new MyTextEdit();
			this.panelControl1 = new MyPanelControl();
			((ISupportInitialize)(this.barManager)).BeginInit();
			((ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
			((ISupportInitialize)(this.wizardControl)).BeginInit();
			this.wizardControl.SuspendLayout();
			this.destinationWizardPage.SuspendLayout();
			this.successWizardPage.SuspendLayout();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.progressWizardPage.SuspendLayout();
			((ISupportInitialize)(this.progressBarControl.Properties)).BeginInit();
			this.optionsWizardPage.SuspendLayout();
			((ISupportInitialize)(this.copyNoTestCasesCheckEdit.Properties)).BeginInit();
			((ISupportInitialize)(this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties)).BeginInit();
			((ISupportInitialize)(this.copyOnlyFailedTestCasesCheckEdit.Properties)).BeginInit();
			((ISupportInitialize)(this.copyAllTestCasesCheckEdit.Properties)).BeginInit();
			((ISupportInitialize)(this.refreshTestCasesFromLibraryCheckEdit.Properties)).BeginInit();
			((ISupportInitialize)(this.copyTestRunsCheckEdit.Properties)).BeginInit();
			((ISupportInitialize)(this.copyPlannedTestUnitsAndCasesCheckBox.Properties)).BeginInit();
			((ISupportInitialize)(this.copyPermissionsCheckBox.Properties)).BeginInit();
			this.errorOccurredWizardPage.SuspendLayout();
			((ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
			this.destinationNameWizardPage.SuspendLayout();
			((ISupportInitialize)(this.newElementNameTextBox.Properties)).BeginInit();
			((ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// progressBackgroundWorker
			// 
			this.progressBackgroundWorker.WorkerReportsProgress = true;
			this.progressBackgroundWorker.WorkerSupportsCancellation = true;
			this.progressBackgroundWorker.DoWork += new DoWorkEventHandler(this.progressBackgroundWorker_DoWork);
			this.progressBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.progressBackgroundWorker_ProgressChanged);
			this.progressBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.progressBackgroundWorker_RunWorkerCompleted);
			// 
			// barManager
			// 
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new BarItem[] {
			this.detailedErrorsButton,
			this.underylingExceptionButton});
			this.barManager.MaxItemId = 5;
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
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
			// detailedErrorsButton
			// 
			resources.ApplyResources(this.detailedErrorsButton, "detailedErrorsButton");
			this.detailedErrorsButton.Id = 0;
			this.detailedErrorsButton.Name = "detailedErrorsButton";
			this.detailedErrorsButton.ItemClick += new ItemClickEventHandler(this.detailedErrorsButton_ItemClick);
			// 
			// underylingExceptionButton
			// 
			resources.ApplyResources(this.underylingExceptionButton, "underylingExceptionButton");
			this.underylingExceptionButton.ImageOptions.Image = null;
			this.underylingExceptionButton.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("debug", false);
			this.underylingExceptionButton.ImageOptions.SvgImageSize = new Size(16, 16);
			this.underylingExceptionButton.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.None;
			this.underylingExceptionButton.Id = 1;
			this.underylingExceptionButton.ImageIndex = 0;
			this.underylingExceptionButton.Name = "underylingExceptionButton";
			this.underylingExceptionButton.ItemClick += new ItemClickEventHandler(this.underylingExceptionButton_ItemClick);
			// 
			// optionsPopupMenu
			// 
			this.optionsPopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
			new LinkPersistInfo(this.detailedErrorsButton)});
			this.optionsPopupMenu.Manager = this.barManager;
			this.optionsPopupMenu.Name = "optionsPopupMenu";
			// 
			// wizardControl
			// 
			this.wizardControl.AllowAutoScaling = DefaultBoolean.False;
			this.wizardControl.AllowTransitionAnimation = false;
			this.wizardControl.Controls.Add(this.destinationWizardPage);
			this.wizardControl.Controls.Add(this.successWizardPage);
			this.wizardControl.Controls.Add(this.progressWizardPage);
			this.wizardControl.Controls.Add(this.optionsWizardPage);
			this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
			this.wizardControl.Controls.Add(this.destinationNameWizardPage);
			resources.ApplyResources(this.wizardControl, "wizardControl");
			this.wizardControl.Name = "wizardControl";
			this.wizardControl.Pages.AddRange(new BaseWizardPage[] {
			this.destinationNameWizardPage,
			this.destinationWizardPage,
			this.optionsWizardPage,
			this.progressWizardPage,
			this.errorOccurredWizardPage,
			this.successWizardPage});
			this.wizardControl.WizardStyle = WizardStyle.WizardAero;
			this.wizardControl.SelectedPageChanged += new WizardPageChangedEventHandler(this.wizardControl_SelectedPageChanged);
			this.wizardControl.CancelClick += new CancelEventHandler(this.wizardControl_CancelClick);
			this.wizardControl.FinishClick += new CancelEventHandler(this.wizardControl_FinishClick);
			this.wizardControl.NextClick += new WizardCommandButtonClickEventHandler(this.wizardControl_NextClick);
			this.wizardControl.PrevClick += new WizardCommandButtonClickEventHandler(this.wizardControl_PrevClick);
			this.wizardControl.CustomizeCommandButtons += new WizardCustomizeCommandButtonsEventHandler(this.wizardControl_CustomizeCommandButtons);
			// 
			// destinationWizardPage
			// 
			this.destinationWizardPage.Controls.Add(this.testContainerSelectControl);
			this.destinationWizardPage.Name = "destinationWizardPage";
			resources.ApplyResources(this.destinationWizardPage, "destinationWizardPage");
			// 
			// testContainerSelectControl
			// 
			resources.ApplyResources(this.testContainerSelectControl, "testContainerSelectControl");
			this.testContainerSelectControl.Appearance.BackColor = ((Color)(resources.GetObject("testContainerSelectControl.Appearance.BackColor")));
			this.testContainerSelectControl.Appearance.Font = ((Font)(resources.GetObject("testContainerSelectControl.Appearance.Font")));
			this.testContainerSelectControl.Appearance.Options.UseBackColor = true;
			this.testContainerSelectControl.Appearance.Options.UseFont = true;
			this.testContainerSelectControl.Name = "testContainerSelectControl";
			this.testContainerSelectControl.ShowProjectRootNode = false;
			this.testContainerSelectControl.CheckChanged += new EventHandler(this.testContainerSelectControl1_CheckChanged);
			// 
			// successWizardPage
			// 
			this.successWizardPage.Controls.Add(this.pictureBox1);
			this.successWizardPage.Controls.Add(this.labelControl6);
			this.successWizardPage.Name = "successWizardPage";
			resources.ApplyResources(this.successWizardPage, "successWizardPage");
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BackColor = Color.Transparent;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// labelControl6
			// 
			resources.ApplyResources(this.labelControl6, "labelControl6");
			this.labelControl6.Appearance.Font = ((Font)(resources.GetObject("labelControl6.Appearance.Font")));
			this.labelControl6.Appearance.Options.UseFont = true;
			this.labelControl6.Appearance.Options.UseTextOptions = true;
			this.labelControl6.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			this.labelControl6.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
			this.labelControl6.Name = "labelControl6";
			// 
			// progressWizardPage
			// 
			this.progressWizardPage.Controls.Add(this.progressBarControl);
			this.progressWizardPage.Controls.Add(this.progressLabel);
			this.progressWizardPage.Name = "progressWizardPage";
			resources.ApplyResources(this.progressWizardPage, "progressWizardPage");
			// 
			// progressBarControl
			// 
			resources.ApplyResources(this.progressBarControl, "progressBarControl");
			this.progressBarControl.Name = "progressBarControl";
			// 
			// progressLabel
			// 
			this.progressLabel.Appearance.Font = ((Font)(resources.GetObject("progressLabel.Appearance.Font")));
			this.progressLabel.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.progressLabel, "progressLabel");
			this.progressLabel.Name = "progressLabel";
			// 
			// optionsWizardPage
			// 
			this.optionsWizardPage.Controls.Add(this.copyNoTestCasesCheckEdit);
			this.optionsWizardPage.Controls.Add(this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit);
			this.optionsWizardPage.Controls.Add(this.copyOnlyFailedTestCasesCheckEdit);
			this.optionsWizardPage.Controls.Add(this.copyAllTestCasesCheckEdit);
			this.optionsWizardPage.Controls.Add(this.refreshTestCasesFromLibraryCheckEdit);
			this.optionsWizardPage.Controls.Add(this.copyTestRunsCheckEdit);
			this.optionsWizardPage.Controls.Add(this.copyPlannedTestUnitsAndCasesCheckBox);
			this.optionsWizardPage.Controls.Add(this.copyPermissionsCheckBox);
			this.optionsWizardPage.Name = "optionsWizardPage";
			resources.ApplyResources(this.optionsWizardPage, "optionsWizardPage");
			// 
			// copyNoTestCasesCheckEdit
			// 
			resources.ApplyResources(this.copyNoTestCasesCheckEdit, "copyNoTestCasesCheckEdit");
			this.copyNoTestCasesCheckEdit.Name = "copyNoTestCasesCheckEdit";
			this.copyNoTestCasesCheckEdit.Properties.Appearance.Font = ((Font)(resources.GetObject("copyNoTestCasesCheckEdit.Properties.Appearance.Font")));
			this.copyNoTestCasesCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.copyNoTestCasesCheckEdit.Properties.AutoWidth = true;
			this.copyNoTestCasesCheckEdit.Properties.Caption = resources.GetString("copyNoTestCasesCheckEdit.Properties.Caption");
			this.copyNoTestCasesCheckEdit.Properties.CheckStyle = CheckStyles.Radio;
			this.copyNoTestCasesCheckEdit.Properties.RadioGroupIndex = 1;
			this.copyNoTestCasesCheckEdit.TabStop = false;
			// 
			// copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit
			// 
			resources.ApplyResources(this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit, "copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit");
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Name = "copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit";
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Font = ((Font)(resources.GetObject("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Font")));
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.AutoWidth = true;
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Caption = resources.GetString("copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.Caption");
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.CheckStyle = CheckStyles.Radio;
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties.RadioGroupIndex = 1;
			this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.TabStop = false;
			// 
			// copyOnlyFailedTestCasesCheckEdit
			// 
			resources.ApplyResources(this.copyOnlyFailedTestCasesCheckEdit, "copyOnlyFailedTestCasesCheckEdit");
			this.copyOnlyFailedTestCasesCheckEdit.Name = "copyOnlyFailedTestCasesCheckEdit";
			this.copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Font = ((Font)(resources.GetObject("copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Font")));
			this.copyOnlyFailedTestCasesCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.copyOnlyFailedTestCasesCheckEdit.Properties.AutoWidth = true;
			this.copyOnlyFailedTestCasesCheckEdit.Properties.Caption = resources.GetString("copyOnlyFailedTestCasesCheckEdit.Properties.Caption");
			this.copyOnlyFailedTestCasesCheckEdit.Properties.CheckStyle = CheckStyles.Radio;
			this.copyOnlyFailedTestCasesCheckEdit.Properties.RadioGroupIndex = 1;
			this.copyOnlyFailedTestCasesCheckEdit.TabStop = false;
			// 
			// copyAllTestCasesCheckEdit
			// 
			resources.ApplyResources(this.copyAllTestCasesCheckEdit, "copyAllTestCasesCheckEdit");
			this.copyAllTestCasesCheckEdit.Name = "copyAllTestCasesCheckEdit";
			this.copyAllTestCasesCheckEdit.Properties.Appearance.Font = ((Font)(resources.GetObject("copyAllTestCasesCheckEdit.Properties.Appearance.Font")));
			this.copyAllTestCasesCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.copyAllTestCasesCheckEdit.Properties.AutoWidth = true;
			this.copyAllTestCasesCheckEdit.Properties.Caption = resources.GetString("copyAllTestCasesCheckEdit.Properties.Caption");
			this.copyAllTestCasesCheckEdit.Properties.CheckStyle = CheckStyles.Radio;
			this.copyAllTestCasesCheckEdit.Properties.RadioGroupIndex = 1;
			// 
			// refreshTestCasesFromLibraryCheckEdit
			// 
			resources.ApplyResources(this.refreshTestCasesFromLibraryCheckEdit, "refreshTestCasesFromLibraryCheckEdit");
			this.refreshTestCasesFromLibraryCheckEdit.Name = "refreshTestCasesFromLibraryCheckEdit";
			this.refreshTestCasesFromLibraryCheckEdit.Properties.Appearance.Font = ((Font)(resources.GetObject("refreshTestCasesFromLibraryCheckEdit.Properties.Appearance.Font")));
			this.refreshTestCasesFromLibraryCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.refreshTestCasesFromLibraryCheckEdit.Properties.AutoWidth = true;
			this.refreshTestCasesFromLibraryCheckEdit.Properties.Caption = resources.GetString("refreshTestCasesFromLibraryCheckEdit.Properties.Caption");
			this.refreshTestCasesFromLibraryCheckEdit.CheckedChanged += new EventHandler(this.copyPlannedTestUnitsAndCasesCheckBox_CheckedChanged);
			// 
			// copyTestRunsCheckEdit
			// 
			resources.ApplyResources(this.copyTestRunsCheckEdit, "copyTestRunsCheckEdit");
			this.copyTestRunsCheckEdit.Name = "copyTestRunsCheckEdit";
			this.copyTestRunsCheckEdit.Properties.Appearance.Font = ((Font)(resources.GetObject("copyTestRunsCheckEdit.Properties.Appearance.Font")));
			this.copyTestRunsCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.copyTestRunsCheckEdit.Properties.AutoWidth = true;
			this.copyTestRunsCheckEdit.Properties.Caption = resources.GetString("copyTestRunsCheckEdit.Properties.Caption");
			this.copyTestRunsCheckEdit.CheckedChanged += new EventHandler(this.copyPlannedTestUnitsAndCasesCheckBox_CheckedChanged);
			// 
			// copyPlannedTestUnitsAndCasesCheckBox
			// 
			resources.ApplyResources(this.copyPlannedTestUnitsAndCasesCheckBox, "copyPlannedTestUnitsAndCasesCheckBox");
			this.copyPlannedTestUnitsAndCasesCheckBox.Name = "copyPlannedTestUnitsAndCasesCheckBox";
			this.copyPlannedTestUnitsAndCasesCheckBox.Properties.Appearance.Font = ((Font)(resources.GetObject("copyPlannedTestUnitsAndCasesCheckBox.Properties.Appearance.Font")));
			this.copyPlannedTestUnitsAndCasesCheckBox.Properties.Appearance.Options.UseFont = true;
			this.copyPlannedTestUnitsAndCasesCheckBox.Properties.AutoWidth = true;
			this.copyPlannedTestUnitsAndCasesCheckBox.Properties.Caption = resources.GetString("copyPlannedTestUnitsAndCasesCheckBox.Properties.Caption");
			this.copyPlannedTestUnitsAndCasesCheckBox.CheckedChanged += new EventHandler(this.copyPlannedTestUnitsAndCasesCheckBox_CheckedChanged);
			// 
			// copyPermissionsCheckBox
			// 
			resources.ApplyResources(this.copyPermissionsCheckBox, "copyPermissionsCheckBox");
			this.copyPermissionsCheckBox.MenuManager = this.barManager;
			this.copyPermissionsCheckBox.Name = "copyPermissionsCheckBox";
			this.copyPermissionsCheckBox.Properties.Appearance.Font = ((Font)(resources.GetObject("copyPermissionsCheckBox.Properties.Appearance.Font")));
			this.copyPermissionsCheckBox.Properties.Appearance.Options.UseFont = true;
			this.copyPermissionsCheckBox.Properties.AutoWidth = true;
			this.copyPermissionsCheckBox.Properties.Caption = resources.GetString("copyPermissionsCheckBox.Properties.Caption");
			// 
			// errorOccurredWizardPage
			// 
			this.errorOccurredWizardPage.Controls.Add(this.optionsButton);
			this.errorOccurredWizardPage.Controls.Add(this.errorTextMemoEdit);
			this.errorOccurredWizardPage.Name = "errorOccurredWizardPage";
			resources.ApplyResources(this.errorOccurredWizardPage, "errorOccurredWizardPage");
			// 
			// optionsButton
			// 
			resources.ApplyResources(this.optionsButton, "optionsButton");
			this.optionsButton.Appearance.Font = ((Font)(resources.GetObject("optionsButton.Appearance.Font")));
			this.optionsButton.Appearance.Options.UseFont = true;
			this.optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
			this.optionsButton.DropDownControl = this.optionsPopupMenu;
			this.optionsButton.ImageOptions.Image = null;
			this.optionsButton.ImageLocation = ImageLocation.MiddleRight;
			this.optionsButton.Name = "optionsButton";
			// 
			// errorTextMemoEdit
			// 
			resources.ApplyResources(this.errorTextMemoEdit, "errorTextMemoEdit");
			this.errorTextMemoEdit.Name = "errorTextMemoEdit";
			this.errorTextMemoEdit.Properties.Appearance.Font = ((Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
			this.errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
			this.errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
			// 
			// destinationNameWizardPage
			// 
			this.destinationNameWizardPage.Controls.Add(this.newElementNameTextBox);
			this.destinationNameWizardPage.Name = "destinationNameWizardPage";
			resources.ApplyResources(this.destinationNameWizardPage, "destinationNameWizardPage");
			// 
			// newElementNameTextBox
			// 
			resources.ApplyResources(this.newElementNameTextBox, "newElementNameTextBox");
			this.newElementNameTextBox.Bold = false;
			this.newElementNameTextBox.Name = "newElementNameTextBox";
			this.newElementNameTextBox.Properties.Appearance.Font = ((Font)(resources.GetObject("newElementNameTextBox.Properties.Appearance.Font")));
			this.newElementNameTextBox.Properties.Appearance.Options.UseFont = true;
			this.newElementNameTextBox.Properties.NullValuePrompt = resources.GetString("newElementNameTextBox.Properties.NullValuePrompt");
			this.newElementNameTextBox.EditValueChanged += new EventHandler(this.newElementNameTextBox_EditValueChanged);
			// 
			// panelControl1
			// 
			this.panelControl1.Appearance.BackColor = ((Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
			this.panelControl1.Appearance.Options.UseBackColor = true;
			this.panelControl1.BorderStyle = BorderStyles.NoBorder;
			this.panelControl1.Controls.Add(this.wizardControl);
			resources.ApplyResources(this.panelControl1, "panelControl1");
			this.panelControl1.Name = "panelControl1";
			// 
			// CopyNewTestContainerOrTestPlanWizardForm
			// 
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panelControl1);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CopyNewTestContainerOrTestPlanWizardForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new FormClosingEventHandler(this.archiveTestContainerOrTestPlanWizardForm_FormClosing);
			this.Load += new EventHandler(this.archiveTestContainerOrTestPlanWizardForm_Load);
			((ISupportInitialize)(this.barManager)).EndInit();
			((ISupportInitialize)(this.optionsPopupMenu)).EndInit();
			((ISupportInitialize)(this.wizardControl)).EndInit();
			this.wizardControl.ResumeLayout(false);
			this.destinationWizardPage.ResumeLayout(false);
			this.successWizardPage.ResumeLayout(false);
			this.successWizardPage.PerformLayout();
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			this.progressWizardPage.ResumeLayout(false);
			this.progressWizardPage.PerformLayout();
			((ISupportInitialize)(this.progressBarControl.Properties)).EndInit();
			this.optionsWizardPage.ResumeLayout(false);
			this.optionsWizardPage.PerformLayout();
			((ISupportInitialize)(this.copyNoTestCasesCheckEdit.Properties)).EndInit();
			((ISupportInitialize)(this.copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Properties)).EndInit();
			((ISupportInitialize)(this.copyOnlyFailedTestCasesCheckEdit.Properties)).EndInit();
			((ISupportInitialize)(this.copyAllTestCasesCheckEdit.Properties)).EndInit();
			((ISupportInitialize)(this.refreshTestCasesFromLibraryCheckEdit.Properties)).EndInit();
			((ISupportInitialize)(this.copyTestRunsCheckEdit.Properties)).EndInit();
			((ISupportInitialize)(this.copyPlannedTestUnitsAndCasesCheckBox.Properties)).EndInit();
			((ISupportInitialize)(this.copyPermissionsCheckBox.Properties)).EndInit();
			this.errorOccurredWizardPage.ResumeLayout(false);
			((ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
			this.destinationNameWizardPage.ResumeLayout(false);
			((ISupportInitialize)(this.newElementNameTextBox.Properties)).EndInit();
			((ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Moves the designer controls into table panels built by WizardPageLayout, one row per
		/// control. The option rows follow the array order, so the radios sit below the test runs
		/// checkbox. _copyLayoutReady is set last, then the fonts and sizes are applied once.
		/// </summary>
		void InitializeCopyLayout()
		{
			panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
			// Padding is removed from each page, and the table panels added below handle spacing.
			foreach (BaseWizardPage page in wizardControl.Pages)
				page.Padding = Padding.Empty;

			WizardPageLayout.AddRow(WizardPageLayout.CreateTable(destinationNameWizardPage), newElementNameTextBox);
			newElementNameTextBox.UseContentBasedHeight = true;
			copyOptionsTablePanel = WizardPageLayout.CreateTable(optionsWizardPage);
			foreach (var option in new[] { copyPermissionsCheckBox, copyPlannedTestUnitsAndCasesCheckBox, refreshTestCasesFromLibraryCheckEdit, copyTestRunsCheckEdit, copyNoTestCasesCheckEdit, copyAllTestCasesCheckEdit, copyOnlyFailedTestCasesCheckEdit, copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit })
			{
				WizardPageLayout.AddRow(copyOptionsTablePanel, option);
				// Makes the radios reachable by keyboard; the designer sets TabStop false on three
				// of them.
				option.TabStop = true;
				// Radio options are indented 24 pixels as sub-options of the test run checkbox.
				if (option.Properties.CheckStyle == CheckStyles.Radio)
					option.Margin = new Padding(24, 0, 8, 8);
			}
			TablePanel destinationTable = WizardPageLayout.CreateTable(destinationWizardPage, false);
			WizardPageLayout.AddRow(destinationTable, testContainerSelectControl, true);
			testContainerSelectControl.Margin = Padding.Empty;
			TablePanel progressTable = WizardPageLayout.CreateTable(progressWizardPage);
			WizardPageLayout.AddRow(progressTable, progressBarControl);
			WizardPageLayout.AddRow(progressTable, progressLabel);
			TablePanel errorTable = WizardPageLayout.CreateTable(errorOccurredWizardPage, false);
			WizardPageLayout.AddRow(errorTable, errorTextMemoEdit, true);
			// The error text is for reading only.
			errorTextMemoEdit.Properties.ReadOnly = true;
			WizardPageLayout.AddRow(errorTable, optionsButton);
			WizardPageLayout.ConfigureButton(optionsButton);
			optionsButton.ImageOptions.Image = null;
			optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
			TablePanel successTable = WizardPageLayout.CreateTable(successWizardPage);
			// The added auto-size column and row give the picture and the label their own cells.
			successTable.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
			successTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
			WizardPageLayout.PlaceControl(successTable, pictureBox1, 0, 0);
			WizardPageLayout.ConfigurePicture(pictureBox1);
			WizardPageLayout.PlaceControl(successTable, labelControl6, 0, 1);
			// Resizes and page switches can change the minimum size needed, so each of them queues
			// a fit.
			wizardControl.SizeChanged += (_, _) => QueueCopyMinimum();
			wizardControl.SelectedPageChanged += (_, _) => QueueCopyMinimum();
			_copyLayoutReady = true;
			UpdateCopyMetrics();
		}
		/// <summary>
		/// Pushes the form Font onto every control under panelControl1, including editor, label,
		/// tree row and tree editor appearances, then sets DPI-scaled sizes. At 150% scaling,
		/// LogicalToDeviceUnits(24) is 36, so the progress bar is at least 36 pixels high or
		/// Font.Height if that is larger, and the button padding becomes 18 by 6.
		/// </summary>
		void UpdateCopyMetrics()
		{
			void Apply(Control parent)
			{
				foreach (Control child in parent.Controls)
				{
					child.Font = Font;
					if (child is BaseEdit edit)
					{
						edit.Properties.Appearance.Font = Font;
						edit.Properties.Appearance.Options.UseFont = true;
					}
					if (child is LabelControl label)
					{
						label.Appearance.Font = Font;
						label.Appearance.Options.UseFont = true;
					}
					if (child is TreeList tree)
					{
						tree.Appearance.Row.Font = Font;
						tree.Appearance.Row.Options.UseFont = true;
						foreach (RepositoryItem item in tree.RepositoryItems)
						{
							item.Appearance.Font = Font;
							item.Appearance.Options.UseFont = true;
						}
					}
					// Recurses into every child, so nested pages and panels get the font too.
					Apply(child);
				}
			}
			if (!_copyLayoutReady || IsDisposed)
				return;
			Apply(panelControl1);
			// The progress bar is at least 24 logical pixels high, or one text line high if the
			// font is taller.
			progressBarControl.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(24), Font.Height));
			optionsButton.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
			QueueCopyMinimum();
		}
		void QueueCopyMinimum()
		{
			// BeginInvoke needs a window handle. The flag merges the many size and page events
			// into one deferred fit.
			if (_copyMinimumQueued || !_copyLayoutReady || !IsHandleCreated || IsDisposed)
				return;
			_copyMinimumQueued = true;
			// The fit runs later on the UI thread, after the current event handler returns.
			BeginInvoke(new Action(() =>
			{
				try
				{
					// A fit is skipped while the form is hidden; the next size or page event
					// queues another one.
					if (!IsDisposed && Visible && wizardControl.SelectedPage != null)
						DialogMinimum.Fit(this, typeof(CopyNewTestContainerOrTestPlanWizardForm), new Size(579, 424), 0, 0);
				}
				finally
				{
					// Reset in finally so a throwing Fit does not block later fits.
					_copyMinimumQueued = false;
				}
			}));
		}
		/// <summary>
		/// A font change must reapply the font to every child and recompute the scaled sizes.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			UpdateCopyMetrics();
		}
		/// <summary>
		/// A DPI change alters LogicalToDeviceUnits, so the sizes are recomputed.
		/// </summary>
		protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
		{
			base.OnDpiChanged(e);
			UpdateCopyMetrics();
		}
		/// <summary>
		/// Checking a tree node changes whether Next is allowed on the destination page.
		/// </summary>
		private void testContainerSelectControl1_CheckChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}
		#endregion

		/// <summary>
		/// Each name edit re-evaluates Next on the name page.
		/// </summary>
		private void newElementNameTextBox_EditValueChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Shared by three checkboxes; toggling test runs enables or disables the radios.
		/// </summary>
		private void copyPlannedTestUnitsAndCasesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Each page change refreshes the buttons for the new page.
		/// </summary>
		private void wizardControl_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Next is swallowed while not ready or busy. On other pages e.Handled stays false and the
		/// wizard moves to the next page in Pages order.
		/// </summary>
		private void wizardControl_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
		{
			if (!_copyReady || _copyBinding || _copyRunning || _copyCleanupPending)
				e.Handled = true;
			else if (e.Page == optionsWizardPage)
			{
				e.Handled = true;
				// Start runs the copy instead of moving on. The progress, error and success pages
				// are then selected directly.
				doExport();
			}
			UpdateUI();
		}

		/// <summary>
		/// Back is blocked only during binding or a run; it is still allowed while cleanup is
		/// pending, so a retry can start.
		/// </summary>
		private void wizardControl_PrevClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
		{
			if (_copyBinding || _copyRunning)
				e.Handled = true;
			else if (e.Page == errorOccurredWizardPage)
			{
				// From the error page, Back returns to the options page rather than to the
				// progress page, or it retries a pending cleanup.
				e.Handled = true;
				if (_copyCleanupPending)
					StartCopyCleanup();
				else
					wizardControl.SelectedPage = optionsWizardPage;
			}
			UpdateUI();
		}

		private void wizardControl_CancelClick(object sender, CancelEventArgs e)
		{
			// Closing is always handled here, so the wizard never closes on its own during
			// binding, copying or cleanup.
			e.Cancel = true;
			if (_copyBinding)
			{
				DialogResult = DialogResult.None;
			}
			else if (_copyRunning)
			{
				DialogResult = DialogResult.None;
				// Asks only once; after a confirmed request or during a cleanup, Cancel does
				// nothing.
				if (!_copyCancellationRequested && !_copyCleanupPending && ConfirmCopyCancellation())
				{
					// The confirmation box is modal and pumps messages, so the worker may have
					// finished meanwhile; the state is checked again before cancelling.
					if (!_copyRunning || IsDisposed)
						return;
					_copyCancellationRequested = true;
					progressBackgroundWorker.CancelAsync();
					// The label shows the pending text, and ProgressChanged drops later reports so
					// it stays.
					SetCopyProgressResource("CancellationPendingText");
					UpdateUI();
				}
			}
			else if (_copyCleanupPending)
			{
				// Cancel on the error page with a leftover copy starts another cleanup run instead
				// of closing.
				StartCopyCleanup();
			}
			else
			{
				// After a successful copy, Close still reports OK.
				DialogResult = _copyAccepted ? DialogResult.OK : DialogResult.Cancel;
				Close();
			}
		}

		/// <summary>
		/// Finish is hidden in CustomizeCommandButtons; this closes only after an accepted copy
		/// with no worker or binding active.
		/// </summary>
		private void wizardControl_FinishClick(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			if (!_copyAccepted || _copyRunning || _copyBinding || _copyCleanupPending)
				return;
			DialogResult = DialogResult.OK;
			Close();
		}


		private void detailedErrorsButton_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (_exception != null && !_copyRunning)
				ShowCopyDetails(_exception, detailedErrorsButton.Caption);
		}

		private void underylingExceptionButton_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (_exception != null && !_copyRunning)
				InspectCopyError(_exception);
		}

		/// <summary>
		/// Runs for each page shown and sets the button labels and visibility that UpdateUI does
		/// not control.
		/// </summary>
		private void wizardControl_CustomizeCommandButtons(object sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
		{
			e.FinishButton.Visible = false;
			// Cancel stays disabled during binding and after one cancellation or cleanup has been
			// requested, so a second confirmation cannot appear.
			e.CancelButton.Button.Enabled = !_copyBinding && (!_copyRunning || (!_copyCancellationRequested && !_copyCleanupPending));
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
				if (_copyCleanupPending)
					e.PrevButton.Text = new System.ComponentModel.ComponentResourceManager(typeof(CopyNewTestContainerOrTestPlanWizardForm)).GetString("CleanupRetryText");
			}
			else if (e.Page == successWizardPage)
			{
				// Cancel is relabelled Close, and CancelClick reports OK when the copy was
				// accepted.
				e.CancelButton.Visible = true;
				e.CancelButton.Text = Properties.Resources.SR_Close;
				e.NextButton.Visible = e.PrevButton.Visible = false;
			}
		}

		protected virtual User ReadCopyUser()
		{
			return AppHost.MainHost.Current.CurrentUser;
		}

		protected virtual TestContainerSelectControl CreateCopySelector()
		{
			return new TestContainerSelectControl();
		}

		protected virtual string ReadCopySourceTitle(DBObjectBase item)
		{
			// Throws InvalidCastException for an item that does not implement ITitle.
			return ((ITitle)item).TitleIntelligent;
		}

		protected virtual string ReadCopySourceType(DBObjectBase item)
		{
			return item.UserReadableObjectType;
		}

		/// <summary>
		/// Feedback-based copying is offered only when the module is enabled and importing test run
		/// comments is switched on.
		/// </summary>
		protected virtual bool IsCopyFeedbackAvailable()
		{
			BugTrackerModuleBase bugTrackerModule = AppHost.MainHost.Current.BugTrackerModule;
			return bugTrackerModule.IsEnabled && bugTrackerModule.EnableImportTestRunCommentsFromBugTracker;
		}

		protected virtual bool ConfirmCopyCancellation()
		{
			// The default button is No, so pressing Enter keeps the copy running.
			MyMessageBoxInformation mbi = new MyMessageBoxInformation()
			{
				Owner = this,
				Text = Properties.Resources.SR_ConfirmCancelCopying,
				Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
				Buttons = MessageBoxButtons.YesNo,
				Icon = MessageBoxIcon.Question,
				DefaultButton = MessageBoxDefaultButton.Button2,
			};

			return MyMessageBox.Show(mbi) == DialogResult.Yes;
		}

		/// <summary>
		/// Called on the worker thread from CleanupReturnedCopy.
		/// </summary>
		protected virtual void DeleteCopiedElement(DBObjectBase item)
		{
			item.Delete();
		}

		protected virtual void ShowCopyDetails(Exception error, string caption)
		{
			// The trace text is shown in a modal text form, disposed when it closes.
			string tmp = Ralvenor.VoyagerLibrary.Core.Logging.Logger.MakeTraceMessage(error);
			using var tbf = new TextBoxForm();
			tbf.Initialize(false, tmp, caption);
			tbf.ShowDialog(this);
		}

		protected virtual void InspectCopyError(Exception error)
		{
			using var oif = new ObjectInspectorForm(Properties.Resources.SR_ErrorForm_inspectTheUnderlyingExceptionToolStripMenuItemClick_ExceptionDetails, error);
			oif.ShowDialog(this);
		}

		/// <summary>
		/// Runs on the worker thread. Both branches pass the same choices and KeepModifiedDates
		/// true. AsynchronousCancel polls bw.CancellationPending, so CancelAsync reaches the clone
		/// controller while it works.
		/// </summary>
		protected virtual DBObjectBase CopyElement(WorkerInformation ei, System.ComponentModel.BackgroundWorker bw)
		{
			// The source is always a TestContainer or a TestPlan, because BindCopySource rejects
			// anything else. The cast below relies on that.
			if (ei.ElementToCopy is TestContainer testContainer)
			{
				return TestContainerCloneController.CopyNew(testContainer.Project, testContainer, ei.NewParent as TestContainer, new TestContainerCopyOptions
				{
					CopyPermissions = ei.CopyPermissions,
					CopyPlannedTestUnitsAndTestCases = ei.CopyTemplatePlannedTestUnitsAndTestCases,
					NewElementName = ei.NewElementName,
					CloneMode = ei.CloneMode,
					KeepModifiedDates = true,
					RefreshTestCasesFromLibrary = ei.RefreshTestCasesFromLibrary,
					CopyTestRuns = ei.CopyTestRuns,
					AsynchronousCancel = new AsynchronousCancelWrapper(() => bw.CancellationPending)
				}, ei.User);
			}
			// The project is taken from the source element itself.
			return TestPlanCloneController.CopyNew(ei.ElementToCopy.Project, (TestPlan)ei.ElementToCopy, ei.NewParent as TestContainer, new TestPlanCopyOptions
			{
				CopyPermissions = ei.CopyPermissions,
				CopyTemplatePlannedTestUnitsAndTestCases = ei.CopyTemplatePlannedTestUnitsAndTestCases,
				NewElementName = ei.NewElementName,
				CloneMode = ei.CloneMode,
				KeepModifiedDates = true,
				RefreshTestCasesFromLibrary = ei.RefreshTestCasesFromLibrary,
				CopyTestRuns = ei.CopyTestRuns,
				AsynchronousCancel = new AsynchronousCancelWrapper(() => bw.CancellationPending)
			}, ei.User);
		}

		/// <summary>
		/// Runs on a thread-pool thread. An exception thrown here arrives in RunWorkerCompleted as
		/// e.Error.
		/// </summary>
		private void progressBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var bw = (System.ComponentModel.BackgroundWorker)sender;
			var ei = (WorkerInformation)e.Argument;
			if (ei.CleanupOnly)
			{
				CleanupReturnedCopy();
				// Completion takes the cancelled branch, and with _copiedItem now null the dialog
				// closes with Cancel.
				e.Cancel = true;
				return;
			}
			// A cancel before the copy begins leaves nothing to delete.
			if (bw.CancellationPending)
			{
				e.Cancel = true;
				return;
			}

			// Assigned on the worker thread so that RunWorkerCompleted and a later cleanup can
			// still find a copy that was created but not accepted.
			_copiedItem = CopyElement(ei, bw);
			// A cancel that arrives after CopyNew has returned still discards the finished copy.
			if (bw.CancellationPending)
			{
				CleanupReturnedCopy();
				e.Cancel = true;
				return;
			}
			e.Result = _copiedItem;
		}

		/// <summary>
		/// Called only from DoWork, so the delete runs on the worker thread.
		/// </summary>
		void CleanupReturnedCopy()
		{
			if (_copiedItem == null)
				return;
			// _copiedItem is cleared only after the delete returns. If the delete throws, it stays
			// set, the pending flag is set on completion, and the error page offers the cleanup retry.
			DeleteCopiedElement(_copiedItem);
			_copiedItem = null;
		}

		/// <summary>
		/// Runs on the UI thread, so it may change the label directly.
		/// </summary>
		private void progressBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Updates are dropped once cancellation or cleanup has begun, so a late report cannot
			// overwrite the pending message.
			if (IsDisposed || Disposing || _copyCancellationRequested || _copyCleanupPending)
				return;
			// A null or non-string state clears the label and hides its row.
			progressLabel.Text = e.UserState as string ?? string.Empty;
			WizardPageLayout.SetAutoRowVisible(progressLabel, !string.IsNullOrEmpty(progressLabel.Text));
		}

		/// <summary>
		/// Sorts the outcome into error, cancellation or success. For example, when the delete in a
		/// cleanup run throws, e.Error is set and _copiedItem is still non-null, so
		/// _copyCleanupPending becomes true and the error page offers a retry.
		/// </summary>
		private void progressBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Cleared before the disposal check so the form never stays marked as running.
			_copyRunning = false;
			// Recomputed on every completion; a successful cleanup clears _copiedItem, so it ends
			// false.
			_copyCleanupPending = e.Error != null && _copiedItem != null;
			if (IsDisposed || Disposing)
				return;
			// Failures are handled before cancellation, so an exception thrown during cleanup
			// leads to the error page instead of closing the dialog.
			if (e.Error != null && !(e.Error is OperationCanceledException))
			{
				_exception = e.Error;
				errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
				wizardControl.SelectedPage = errorOccurredWizardPage;
				UpdateUI();
				return;
			}
			// A requested cancellation also counts when the worker ended without seeing the flag,
			// so a result that arrives late is never accepted.
			if (e.Cancelled || e.Error is OperationCanceledException || _copyCancellationRequested)
			{
				// A copy can still exist when cancel was requested but the worker finished without
				// seeing the flag; a cleanup run deletes it. Without a copy the dialog closes with
				// Cancel.
				if (_copiedItem != null)
					StartCopyCleanup();
				else
				{
					DialogResult = DialogResult.Cancel;
					Close();
				}
				return;
			}
			// Taken from the snapshot, not from the tree, because the selection may have been
			// changed on the pages since the copy started.
			_completedParent = _copyAttempt.NewParent;
			// Marks the dialog finished, which blocks rebinding and makes Cancel report OK.
			_copyAccepted = true;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Validates, takes the snapshot, clears the results of earlier attempts and starts the
		/// worker.
		/// </summary>
		private void doExport()
		{
			// Repeats the page checks, because Start can be reached on a path that skipped
			// UpdateUI. The destination must be a container or a test plan root.
			if (!_copyReady || _copyBinding || _copyRunning || _copyCleanupPending || progressBackgroundWorker.IsBusy || newElementNameTextBox.Text.Trim().Length == 0 || testContainerSelectControl.CheckCount != 1 || (testContainerSelectControl.SelectedItem is not TestContainer && testContainerSelectControl.SelectedItem is not TestPlanRoot))
				return;
			UpdateUI();
			// The options are read under the binding flag so the controls are disabled while the
			// snapshot is taken; the finally block clears it even if ReadCopyUser throws.
			_copyBinding = true;
			UpdateUI();
			WorkerInformation attempt;
			// CloneMode follows the order all, failed, none, feedback. When no radio is checked,
			// the chain falls through to CopyAllTestCases.
			try
			{
				// The worker runs off the UI thread and must not touch controls, so every choice
				// is copied into this immutable snapshot first.
				attempt = new WorkerInformation
				{
					ElementToCopy = ElementToCopy,
					NewParent = testContainerSelectControl.SelectedItem,
					CopyPermissions = copyPermissionsCheckBox.Checked,
					CopyTemplatePlannedTestUnitsAndTestCases = copyPlannedTestUnitsAndCasesCheckBox.Checked,
					NewElementName = newElementNameTextBox.Text.Trim(),
					RefreshTestCasesFromLibrary = refreshTestCasesFromLibraryCheckEdit.Checked,
					CopyTestRuns = copyTestRunsCheckEdit.Checked,
					User = ReadCopyUser(),
					CloneMode = copyAllTestCasesCheckEdit.Checked ? TestRunCloneMode.CopyAllTestCases : (copyOnlyFailedTestCasesCheckEdit.Checked ? TestRunCloneMode.CopyOnlyFailedTestCases : (copyNoTestCasesCheckEdit.Checked ? TestRunCloneMode.DoNotCopy : (copyOnlyTestCasesWithBugTrackerFeedbackCheckEdit.Checked ? TestRunCloneMode.CopyOnlyTestCasesWithBugTrackerFeedback : TestRunCloneMode.CopyAllTestCases)))
				};
			}
			finally
			{
				_copyBinding = false;
				UpdateUI();
			}
			// Stored only after the snapshot succeeded, so completion reads the destination of
			// this run.
			_copyAttempt = attempt;
			// Results of earlier attempts are cleared so completion judges only this run.
			_copiedItem = null;
			_exception = null;
			_copyCancellationRequested = false;
			errorTextMemoEdit.Text = progressLabel.Text = string.Empty;
			WizardPageLayout.SetAutoRowVisible(progressLabel, false);
			RunCopyWorker(attempt);
		}

		/// <summary>
		/// Called from CancelClick, PrevClick on the error page and RunWorkerCompleted after a
		/// cancel.
		/// </summary>
		private void StartCopyCleanup()
		{
			// Runs only when the worker is idle and a leftover copy exists.
			if (_copyRunning || progressBackgroundWorker.IsBusy || _copiedItem == null)
				return;
			// Set before the run starts, so Cancel is disabled and progress reports are dropped
			// from then on.
			_copyCleanupPending = true;
			SetCopyProgressResource("CleanupPendingText");
			RunCopyWorker(new WorkerInformation { CleanupOnly = true });
		}

		/// <summary>
		/// Shared by copy and cleanup runs: marks the run, shows the progress page and starts the
		/// worker with the snapshot.
		/// </summary>
		private void RunCopyWorker(WorkerInformation information)
		{
			_copyRunning = true;
			// Keeps the modal dialog open while the worker runs.
			DialogResult = DialogResult.None;
			// The progress page is selected before the worker starts.
			wizardControl.SelectedPage = progressWizardPage;
			UpdateUI();
			try
			{
				// RunWorkerAsync throws if the worker is still busy. The catch restores the page
				// the user came from and then rethrows.
				progressBackgroundWorker.RunWorkerAsync(information);
			}
			catch
			{
				_copyRunning = false;
				wizardControl.SelectedPage = information.CleanupOnly ? errorOccurredWizardPage : optionsWizardPage;
				UpdateUI();
				throw;
			}
		}

		/// <summary>
		/// Reads the text for key from this form's resources and shows the label row.
		/// </summary>
		private void SetCopyProgressResource(string key)
		{
			progressLabel.Text = new System.ComponentModel.ComponentResourceManager(typeof(CopyNewTestContainerOrTestPlanWizardForm)).GetString(key);
			WizardPageLayout.SetAutoRowVisible(progressLabel, true);
		}
	}
}
