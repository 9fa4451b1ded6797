/*
 * Runs a five-page wizard dialog that creates test cases under one test unit from the requirement
 * chapters the user checks in a tree. The caller sets the destination with Initialize, Load
 * restores the keep-tree-structure option and fills the controls, and Next on the options page
 * moves to the processing page, where coreProcess gathers the chapters and the option into one
 * information object and starts a BackgroundWorker. DoWork passes that object to the overridable
 * CreateRequirementCases, and RunWorkerCompleted then shows the error page or the success page, or
 * closes the form on cancel. UpdateUI sets Back and Next for the selected page and
 * wizardControl_CustomizeCommandButtons sets button visibility and captions; both throw for a page
 * they do not know.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.Helper;
using SybeNix.Main.Properties;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Main.Helper.Base;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.ThreadPooling;
using TestCaseReturnCode = SybeNix.Main.Requirements.TestCaseCreation.StartAtTestUnit.TestCasesAtTestUnitFromRequirementsCreatorResult;
using TestCasesCreatorInformation = SybeNix.Main.Requirements.TestCaseCreation.StartAtTestUnit.TestCasesAtTestUnitFromRequirementsCreatorInformation;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

#endregion Using Directives

namespace SybeNix.Main.Requirements.TestCaseCreation.StartAtTestUnit
{
	/// <summary>
	/// Derived classes can replace the creation step by overriding CreateRequirementCases, while
	/// page flow, cancellation and result display stay in this class.
	/// </summary>
	public class CreateTestCasesAtTestUnitFromRequirementsWizardForm : ExtendedFormBase
	{
		#region Constructors

		public CreateTestCasesAtTestUnitFromRequirementsWizardForm()
		{
			InitializeComponent();
			// Runs after InitializeComponent so its layout replaces the designer's.
			InitializeRequirementCreationLayout();

			if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
			{
				// Registered only outside design mode; this list and the tree's SelectionChanged
				// event both lead to the same recount of checked items.
				requirementChapterSelectControl.NeedUpdateUI.Add(testSuitSelectControl_NeedUpdateUI);

				// The hint is shown only when review is enabled and unreviewed items are not
				// allowed.
				bool showReviewHint = MainHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview && !MainHost.Current.CurrentProject.Settings.ReviewSettings.AllowUsageOfUnreviewedItems;
				reviewItemsOnlyLabel.Visible = showReviewHint;
			}
		}

		#endregion Constructors

		#region Properties

		public TestCase FirstTestCase
		{
			// Valid only after a run that completed without error. Before that _result is null.
			get
			{
				return _result.FirstTestCase;
			}
		}

		#endregion Properties

		#region Methods: public

		public void Initialize(TestUnit parenTestUnit)
		{
			// Must be called before the run starts. This unit becomes the destination of the
			// created test cases.
			_parenTestUnit = parenTestUnit;
		}

		#endregion Methods: public

		#region Methods: private

		private void testSuitSelectControl_NeedUpdateUI(object sender, EventArgs e)
		{
			// Next on the first page is allowed only while at least one item is checked.
			_selectedItemsCount = requirementChapterSelectControl.CheckCount;
			UpdateUI();
		}

		/// <summary>
		/// Called after page changes, tree selection changes, cancel clicks and worker completion;
		/// it decides only whether Back and Next are enabled, while visibility and captions come
		/// from wizardControl_CustomizeCommandButtons.
		/// </summary>
		public override void UpdateUI()
		{
			// Can be reached from worker completion and control events after the form has closed
			// or is closing.
			if (IsDisposed || Disposing || wizardControl == null || wizardControl.IsDisposed)
				return;
			base.UpdateUI();

			// Null means the page's current setting is left unchanged.
			bool? allowedAllowBack = null;
			bool? allowedAllowNext = null;
			if (wizardControl.SelectedPage == sourceSelectWizardPage)
			{
				// With no chapter checked, _selectedItemsCount is 0 and Next stays disabled;
				// checking one item makes it 1 and enables Next.
				allowedAllowNext = _selectedItemsCount > 0;
				allowedAllowBack = false;
			}
			else if (wizardControl.SelectedPage == optionsWizardPage)
			{
				allowedAllowNext = true;
				allowedAllowBack = true;
			}
			else if (wizardControl.SelectedPage == processingWizardPage)
			{
				allowedAllowNext = false;
				allowedAllowBack = false;
			}
			else if (wizardControl.SelectedPage == errorOccurredWizardPage)
			{
				// Zurück ist erlaubt, um zum Options-Dialog zurückzukehren.
				// AllowNext wird gesperrt - es gibt nichts, wohin nach Fehler gehen sollte.
				allowedAllowNext = false;
			}
			else if (wizardControl.SelectedPage == successWizardPage)
			{
				// Next is left as it is here because the success page hides that button in
				// wizardControl_CustomizeCommandButtons.
				allowedAllowBack = false;
			}
			else
			{
				// Every page of the wizard must be handled above.
				throw new Exception();
			}

			// Only values set above are written, so a page keeps its earlier setting for any flag
			// left null.
			if (allowedAllowNext.HasValue)
				wizardControl.SelectedPage.AllowNext = allowedAllowNext.Value;
			if (allowedAllowBack.HasValue)
				wizardControl.SelectedPage.AllowBack = allowedAllowBack.Value;
		}

		/// <summary>
		/// Raised by the wizard when it lays out its buttons for the selected page; it controls
		/// what is shown and how it is labelled, not whether it is enabled.
		/// </summary>
		private void wizardControl_CustomizeCommandButtons(object sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
		{
			// The Finish button is never used. The success page closes through the Cancel button,
			// relabelled Close.
			e.FinishButton.Visible = false;
			if (wizardControl.SelectedPage == sourceSelectWizardPage)
			{
				sourceSelectWizardPage.AllowBack = false;
				WizardPageLayout.ShowDisabledBack(e);
			}
			else if (wizardControl.SelectedPage == optionsWizardPage)
			{
				// Options page - ready to start
				e.PrevButton.Visible = true;
				// On this page Next starts the run, which wizardControl_NextClick handles.
				e.NextButton.Text = Resources.SR_Start;
			}
			else if (wizardControl.SelectedPage == processingWizardPage)
			{
				// Only Cancel remains, leading to the confirm-and-stop path in
				// wizardControl_CancelButtonClick.
				e.CancelButton.Visible = true;
				e.PrevButton.Visible = false;
				e.NextButton.Visible = false;
			}
			else if (wizardControl.SelectedPage == errorOccurredWizardPage)
			{
				// Error page - can go back to options or close
			}
			else if (wizardControl.SelectedPage == successWizardPage)
			{
				e.CancelButton.Visible = true;
				e.CancelButton.Text = Resources.SR_Close;
				e.FinishButton.Visible = false;
				e.PrevButton.Visible = false;
				e.NextButton.Visible = false;
			}
			else
			{
				throw new Exception();
			}
		}

		/// <summary>
		/// Runs once when the form loads; UpdateUI comes last so the button state reflects the
		/// restored option and filled controls.
		/// </summary>
		private void CreateTestCasesFromRequirementsWizardForm_Load(object sender, EventArgs e)
		{
			if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
			{
				CenterToParent();
				// The current checkbox state serves as the default when no value was stored or it
				// cannot be converted.
				keepTreeStructureCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("keepTreeStructureCheckEdit.Checked", keepTreeStructureCheckEdit.Checked), keepTreeStructureCheckEdit.Checked);
				InitiallyFillLists();
				FillItemToControls();
				UpdateUI();
			}
		}

		private void CreateTestCasesFromRequirementsWizardForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// While the worker runs, closing by the user is refused. The setting below is saved
			// only when the form really closes.
			if (e.CloseReason == CloseReason.UserClosing && creationBackgroundWorker.IsBusy)
			{
				e.Cancel = true;
				return;
			}

			// Saved under the same key that Load restores, so the checkbox value carries over to
			// the next time the wizard opens.
			PersistanceHelper.SaveValue("keepTreeStructureCheckEdit.Checked", keepTreeStructureCheckEdit.Checked);
		}

		private void wizardControl_CancelButtonClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (wizardControl.SelectedPage == processingWizardPage)
			{
				MyMessageBoxInformation info = new MyMessageBoxInformation
				{
					Owner = this,
					Text = Resources.SR_ConfirmCancelCopying,
					Caption = AppVersionInfo.AppName,
					Buttons = System.Windows.Forms.MessageBoxButtons.YesNo,
					Icon = System.Windows.Forms.MessageBoxIcon.Question,
					DefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button2,
				};
				if (MyMessageBox.Show(info) != DialogResult.Yes)
				{
					// Both are needed to keep the dialog open: e.Cancel stops the wizard's own
					// cancel, and None clears any DialogResult that would close the form.
					e.Cancel = true;
					DialogResult = DialogResult.None;
				}
				else
				{
					// The user confirmed, so this waits for the worker to stop. RunWorkerCompleted
					// then closes the form with Cancel.
					checkStopBackgroundWorker();
				}
			}
			else if (wizardControl.SelectedPage == successWizardPage)
			{
				// The wizard's cancel handling is suppressed so the form closes with OK rather
				// than Cancel. Callers can then read FirstTestCase.
				e.Cancel = true;
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				// On the first, options and error pages nothing is running, so the form closes
				// with Cancel at once.
				DialogResult = DialogResult.Cancel;
				Close();
			}

			// Reached after every branch, including after Close; the guard at the top of UpdateUI
			// covers a form that is already disposed.
			UpdateUI();
		}

		private void wizardControl_PrevClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
		{
			// In page order, Back from the error page would land on the processing page, so it is
			// redirected to the options page.
			if (e.Page == errorOccurredWizardPage)
			{
				// With e.Handled set, the wizard does not apply its own back step after this page
				// change.
				wizardControl.SelectedPage = optionsWizardPage;
				e.Handled = true;
			}
		}

		private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Shows the exception stored by RunWorkerCompleted; the button sits in the drop-down
			// of optionsButton on the error page, which is shown only after _exception has been
			// set.
			string message = Logger.MakeTraceMessage(_exception);
			using (var textBoxForm = new TextBoxForm())
			{
				textBoxForm.Initialize(false, message, detailedErrorsButton.Caption);
				textBoxForm.ShowDialog(this);
			}
		}

		/// <summary>
		/// Does the same recount as testSuitSelectControl_NeedUpdateUI, but is hooked to the tree's
		/// SelectionChanged event in InitializeComponent.
		/// </summary>
		private void testUnitSelectControl_SelectionChanged(object sender, EventArgs e)
		{
			_selectedItemsCount = requirementChapterSelectControl.CheckCount;
			UpdateUI();
		}

		#endregion Methods: private

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateTestCasesAtTestUnitFromRequirementsWizardForm));
			panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
			wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
			sourceSelectWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
			reviewItemsOnlyLabel = new MyLabelControl();
			requirementChapterSelectControl = new RequirementChapterSelectTreeControl();
			successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
			pictureBox2 = new System.Windows.Forms.PictureBox();
			labelSuccessCount = new MyLabelControl();
			processingWizardPage = new DevExpress.XtraWizard.WizardPage();
			progressBarMarquee = new DevExpress.XtraEditors.MarqueeProgressBarControl();
			statusLabel = new MyLabelControl();
			errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
			optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
			errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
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
			optionsWizardPage = new DevExpress.XtraWizard.WizardPage();
			keepTreeStructureCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
			optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
			detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
			barManager = new DevExpress.XtraBars.BarManager(components);
			barDockControl5 = new DevExpress.XtraBars.BarDockControl();
			barDockControl6 = new DevExpress.XtraBars.BarDockControl();
			barDockControl7 = new DevExpress.XtraBars.BarDockControl();
			barDockControl8 = new DevExpress.XtraBars.BarDockControl();
			underylingExceptionButton = new DevExpress.XtraBars.BarButtonItem();
			creationBackgroundWorker = new System.ComponentModel.BackgroundWorker();

			((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
			panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)wizardControl).BeginInit();
			wizardControl.SuspendLayout();
			sourceSelectWizardPage.SuspendLayout();
			successWizardPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
			processingWizardPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)progressBarMarquee.Properties).BeginInit();
			errorOccurredWizardPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).BeginInit();
			optionsWizardPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)keepTreeStructureCheckEdit.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)optionsPopupMenu).BeginInit();
			((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
			SuspendLayout();

			// panelControl1
			panelControl1.Appearance.BackColor = Color.Transparent;
			panelControl1.Appearance.Options.UseBackColor = true;
			panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			panelControl1.Controls.Add(wizardControl);
			resources.ApplyResources(panelControl1, "panelControl1");
			panelControl1.Name = "panelControl1";
			// wizardControl
			wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
			wizardControl.AllowTransitionAnimation = false;
			wizardControl.Controls.Add(sourceSelectWizardPage);
			wizardControl.Controls.Add(successWizardPage);
			wizardControl.Controls.Add(processingWizardPage);
			wizardControl.Controls.Add(errorOccurredWizardPage);
			wizardControl.Controls.Add(optionsWizardPage);
			resources.ApplyResources(wizardControl, "wizardControl");
			wizardControl.Name = "wizardControl";
			wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] { sourceSelectWizardPage, optionsWizardPage, processingWizardPage, errorOccurredWizardPage, successWizardPage });
			wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
			wizardControl.SelectedPageChanged += wizardControl_SelectedPageChanged;
			wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
			wizardControl.CancelClick += wizardControl_CancelButtonClick;
			wizardControl.NextClick += wizardControl_NextClick;
			wizardControl.PrevClick += wizardControl_PrevClick;
			wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
			// sourceSelectWizardPage
			sourceSelectWizardPage.Controls.Add(reviewItemsOnlyLabel);
			sourceSelectWizardPage.Controls.Add(requirementChapterSelectControl);
			sourceSelectWizardPage.Name = "sourceSelectWizardPage";
			resources.ApplyResources(sourceSelectWizardPage, "sourceSelectWizardPage");
			// reviewItemsOnlyLabel
			resources.ApplyResources(reviewItemsOnlyLabel, "reviewItemsOnlyLabel");
			reviewItemsOnlyLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("reviewItemsOnlyLabel.Appearance.Font")));
			reviewItemsOnlyLabel.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
			reviewItemsOnlyLabel.Appearance.Options.UseFont = true;
			reviewItemsOnlyLabel.Appearance.Options.UseForeColor = true;
			reviewItemsOnlyLabel.Name = "reviewItemsOnlyLabel";
			// requirementChapterSelectControl
			resources.ApplyResources(requirementChapterSelectControl, "requirementChapterSelectControl");
			requirementChapterSelectControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("requirementChapterSelectControl.Appearance.Font")));
			requirementChapterSelectControl.Appearance.Options.UseFont = true;
			requirementChapterSelectControl.AutoInitialize = true;
			requirementChapterSelectControl.Name = "requirementChapterSelectControl";
			requirementChapterSelectControl.SelectionChanged += testUnitSelectControl_SelectionChanged;
			// successWizardPage
			successWizardPage.Controls.Add(pictureBox2);
			successWizardPage.Controls.Add(labelSuccessCount);
			successWizardPage.Name = "successWizardPage";
			resources.ApplyResources(successWizardPage, "successWizardPage");
			// pictureBox2
			resources.ApplyResources(pictureBox2, "pictureBox2");
			pictureBox2.BackColor = Color.Transparent;
			pictureBox2.Name = "pictureBox2";
			pictureBox2.TabStop = false;
			// labelSuccessCount
			resources.ApplyResources(labelSuccessCount, "labelSuccessCount");
			labelSuccessCount.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelSuccessCount.Appearance.Font")));
			labelSuccessCount.Appearance.Options.UseFont = true;
			labelSuccessCount.Appearance.Options.UseTextOptions = true;
			labelSuccessCount.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			labelSuccessCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			labelSuccessCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			labelSuccessCount.Name = "labelSuccessCount";
			// processingWizardPage
			processingWizardPage.Controls.Add(progressBarMarquee);
			processingWizardPage.Controls.Add(statusLabel);
			processingWizardPage.Name = "processingWizardPage";
			resources.ApplyResources(processingWizardPage, "processingWizardPage");
			// progressBarMarquee
			resources.ApplyResources(progressBarMarquee, "progressBarMarquee");
			progressBarMarquee.Name = "progressBarMarquee";
			// statusLabel
			resources.ApplyResources(statusLabel, "statusLabel");
			statusLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("statusLabel.Appearance.Font")));
			statusLabel.Appearance.Options.UseFont = true;
			statusLabel.Appearance.Options.UseTextOptions = true;
			statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			statusLabel.Name = "statusLabel";
			// errorOccurredWizardPage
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
			// optionsButton
			resources.ApplyResources(optionsButton, "optionsButton");
			optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
			optionsButton.Appearance.Options.UseFont = true;
			optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
			optionsButton.DropDownControl = optionsPopupMenu;
			optionsButton.ImageOptions.Image = null;
			optionsButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			optionsButton.Name = "optionsButton";
			// errorTextMemoEdit
			resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
			errorTextMemoEdit.Name = "errorTextMemoEdit";
			errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
			errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
			errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
			// barDockControlLeft
			barDockControlLeft.CausesValidation = false;
			resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
			barDockControlLeft.Manager = null;
			// barDockControlRight
			barDockControlRight.CausesValidation = false;
			resources.ApplyResources(barDockControlRight, "barDockControlRight");
			barDockControlRight.Manager = null;
			// barDockControlBottom
			barDockControlBottom.CausesValidation = false;
			resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
			barDockControlBottom.Manager = null;
			// barDockControlTop
			barDockControlTop.CausesValidation = false;
			resources.ApplyResources(barDockControlTop, "barDockControlTop");
			barDockControlTop.Manager = null;
			// barDockControl3
			barDockControl3.CausesValidation = false;
			resources.ApplyResources(barDockControl3, "barDockControl3");
			barDockControl3.Manager = null;
			// barDockControl4
			barDockControl4.CausesValidation = false;
			resources.ApplyResources(barDockControl4, "barDockControl4");
			barDockControl4.Manager = null;
			// barDockControl2
			barDockControl2.CausesValidation = false;
			resources.ApplyResources(barDockControl2, "barDockControl2");
			barDockControl2.Manager = null;
			// barDockControl1
			barDockControl1.CausesValidation = false;
			resources.ApplyResources(barDockControl1, "barDockControl1");
			barDockControl1.Manager = null;
			// barDockControl9
			barDockControl9.CausesValidation = false;
			resources.ApplyResources(barDockControl9, "barDockControl9");
			barDockControl9.Manager = null;
			// barDockControl10
			barDockControl10.CausesValidation = false;
			resources.ApplyResources(barDockControl10, "barDockControl10");
			barDockControl10.Manager = null;
			// barDockControl11
			barDockControl11.CausesValidation = false;
			resources.ApplyResources(barDockControl11, "barDockControl11");
			barDockControl11.Manager = null;
			// barDockControl12
			barDockControl12.CausesValidation = false;
			resources.ApplyResources(barDockControl12, "barDockControl12");
			barDockControl12.Manager = null;
			// optionsWizardPage
			optionsWizardPage.Controls.Add(keepTreeStructureCheckEdit);
			optionsWizardPage.Name = "optionsWizardPage";
			resources.ApplyResources(optionsWizardPage, "optionsWizardPage");
			// keepTreeStructureCheckEdit
			resources.ApplyResources(keepTreeStructureCheckEdit, "keepTreeStructureCheckEdit");
			keepTreeStructureCheckEdit.Name = "keepTreeStructureCheckEdit";
			keepTreeStructureCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.Font")));
			keepTreeStructureCheckEdit.Properties.Appearance.Options.UseFont = true;
			keepTreeStructureCheckEdit.Properties.AutoWidth = true;
			keepTreeStructureCheckEdit.Properties.Caption = resources.GetString("keepTreeStructureCheckEdit.Properties.Caption");
			// optionsPopupMenu
			optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(detailedErrorsButton) });
			optionsPopupMenu.Manager = barManager;
			optionsPopupMenu.Name = "optionsPopupMenu";
			// detailedErrorsButton
			resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
			detailedErrorsButton.Id = 0;
			detailedErrorsButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex")));
			detailedErrorsButton.Name = "detailedErrorsButton";
			detailedErrorsButton.ItemClick += detailedErrorsButton_ItemClick;
			// barManager
			barManager.DockControls.Add(barDockControl5);
			barManager.DockControls.Add(barDockControl6);
			barManager.DockControls.Add(barDockControl7);
			barManager.DockControls.Add(barDockControl8);
			barManager.Form = this;
			barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { detailedErrorsButton, underylingExceptionButton });
			barManager.MaxItemId = 5;
			// barDockControl5
			barDockControl5.CausesValidation = false;
			resources.ApplyResources(barDockControl5, "barDockControl5");
			barDockControl5.Manager = barManager;
			// barDockControl6
			barDockControl6.CausesValidation = false;
			resources.ApplyResources(barDockControl6, "barDockControl6");
			barDockControl6.Manager = barManager;
			// barDockControl7
			barDockControl7.CausesValidation = false;
			resources.ApplyResources(barDockControl7, "barDockControl7");
			barDockControl7.Manager = barManager;
			// barDockControl8
			barDockControl8.CausesValidation = false;
			resources.ApplyResources(barDockControl8, "barDockControl8");
			barDockControl8.Manager = barManager;
			// underylingExceptionButton
			resources.ApplyResources(underylingExceptionButton, "underylingExceptionButton");
			underylingExceptionButton.Id = 1;
			underylingExceptionButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("underylingExceptionButton.ImageOptions.ImageIndex")));
			underylingExceptionButton.Name = "underylingExceptionButton";
			// creationBackgroundWorker
			creationBackgroundWorker.WorkerReportsProgress = true;
			creationBackgroundWorker.WorkerSupportsCancellation = true;
			creationBackgroundWorker.DoWork += importBackgroundWorker_DoWork;
			creationBackgroundWorker.ProgressChanged += importBackgroundWorker_ProgressChanged;
			creationBackgroundWorker.RunWorkerCompleted += importBackgroundWorker_RunWorkerCompleted;
			// CreateTestCasesAtTestUnitFromRequirementsWizardForm
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new SizeF(7.0f, 15.0f);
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
			Name = "CreateTestCasesAtTestUnitFromRequirementsWizardForm";
			ShowInTaskbar = false;
			FormClosing += CreateTestCasesFromRequirementsWizardForm_FormClosing;
			Load += CreateTestCasesFromRequirementsWizardForm_Load;
			((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
			panelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)wizardControl).EndInit();
			wizardControl.ResumeLayout(false);
			sourceSelectWizardPage.ResumeLayout(false);
			sourceSelectWizardPage.PerformLayout();
			successWizardPage.ResumeLayout(false);
			successWizardPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
			processingWizardPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)progressBarMarquee.Properties).EndInit();
			errorOccurredWizardPage.ResumeLayout(false);
			errorOccurredWizardPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).EndInit();
			optionsWizardPage.ResumeLayout(false);
			optionsWizardPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)keepTreeStructureCheckEdit.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)optionsPopupMenu).EndInit();
			((System.ComponentModel.ISupportInitialize)barManager).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Passes the page controls, this form's type and a size of 629 by 482 to
		/// RequirementCreationWizardLayout.Configure.
		/// </summary>
		private void InitializeRequirementCreationLayout()
		{
			RequirementCreationWizardLayout.Configure(
				this,
				panelControl1,
				wizardControl,
				sourceSelectWizardPage,
				requirementChapterSelectControl,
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
				reviewItemsOnlyLabel,
				typeof(CreateTestCasesAtTestUnitFromRequirementsWizardForm),
				new Size(629, 482)
				);
		}

		/// <summary>
		/// Called only from the Cancel handler after the user confirmed; if the worker has already
		/// finished it returns at once.
		/// </summary>
		private void checkStopBackgroundWorker()
		{
			if (creationBackgroundWorker.IsBusy)
			{
				creationBackgroundWorker.CancelAsync();
				// DoEvents is needed because IsBusy only turns false once the completion is
				// handled on the UI thread. A plain sleep loop would block that thread and never
				// end. Pumping messages here lets RunWorkerCompleted run, and it may close the
				// form, inside this loop.
				while (creationBackgroundWorker.IsBusy)
				{
					System.Threading.Thread.Sleep(200);
					System.Windows.Forms.Application.DoEvents();
				}
			}
		}

		#endregion Windows Form Designer generated code

		/// <summary>
		/// Setting e.Handled stops the wizard's own advance, so the page switch and the start of
		/// the run happen here; Next on other pages advances normally.
		/// </summary>
		private void wizardControl_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
		{
			if (e.Page == optionsWizardPage)
			{
				// Options page - start creating the test cases
				e.Handled = true;
				// The page is switched before the run starts, so SelectedPageChanged already
				// disables Back and Next before the worker begins.
				wizardControl.SelectedPage = processingWizardPage;
				coreProcess();
			}
		}

		/// <summary>
		/// Example: with three checked nodes of which one has no ReqChapter, ReqChapters holds two
		/// entries and Destination is the unit passed to Initialize.
		/// </summary>
		private void coreProcess()
		{
			// Everything is read from controls here, on the UI thread, before the worker starts.
			// Tree nodes without a requirement chapter are left out.
			TestCasesCreatorInformation information = new TestCasesCreatorInformation()
			{
				ReqChapters = requirementChapterSelectControl.SelectedItems.All.Nodes
					.Where(item => item.Data.ReqChapter != null)
					.Select(item => item.Data.ReqChapter)
					.ToArray(),
				Destination = _parenTestUnit,
				KeepTreeStructure = keepTreeStructureCheckEdit.Checked,
			};
			UpdateUI();
			// This throws if the worker is still busy. The processing page disables Next and Back
			// so a second start cannot happen.
			creationBackgroundWorker.RunWorkerAsync(information);
			UpdateUI();
		}

		private void wizardControl_SelectedPageChanging(object sender, DevExpress.XtraWizard.WizardPageChangingEventArgs e)
		{
		}


		private void wizardControl_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
		{
			// Every page switch, whether by the user or by code in NextClick, PrevClick or
			// RunWorkerCompleted, recomputes Back and Next here.
			UpdateUI();
		}

		private void importBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Runs on the worker thread, so only the argument built in coreProcess is used here
			// and no control is touched. _result is read on the UI thread only after completion.
			var information = (TestCasesCreatorInformation)e.Argument;
			_result = CreateRequirementCases(information);
		}

		private void importBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Runs on the UI thread for each progress report; an empty or non-string UserState
			// hides the status label instead of showing a blank line.
			string text = e.UserState as string;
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

		private void importBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// A cancel can arrive either as the Cancelled flag or as an OperationCanceledException
			// thrown by the controller. Both close the form with Cancel.
			if (e.Cancelled || e.Error is OperationCanceledException)
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
			else if (e.Error != null)
			{
				// The exception is kept for the detailed errors button. _result is not updated
				// when DoWork throws.
				_exception = e.Error;
				errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
				wizardControl.SelectedPage = errorOccurredWizardPage;
				UpdateUI();
			}
			else
			{
				// Example: with SuccessCount 8 and FailedCount 2, the title becomes Finished, the
				// warning picture is set and both counts are formatted into the label.
				if (_result.FailedCount > 0)
				{
					successWizardPage.Text = Resources.Finished;
					WizardPageLayout.SetWarningPicture(pictureBox2);
					labelSuccessCount.Text = string.Format(Resources.TestCasesSkipped, _result.SuccessCount, _result.FailedCount);
				}
				else
				{
					// This resets the picture in case an earlier pass set the warning image.
					WizardPageLayout.RestorePicture(pictureBox2);
				}
				// The page switch raises SelectedPageChanged, which calls UpdateUI too; the
				// explicit call below repeats it.
				wizardControl.SelectedPage = successWizardPage;
				UpdateUI();
			}
		}

		/// <summary>
		/// Called on the worker thread, so overrides must not access controls. The controller
		/// observes CancelAsync through the wrapped worker.
		/// </summary>
		protected virtual TestCaseReturnCode CreateRequirementCases(TestCasesCreatorInformation information)
		{
			// A new controller is built on each call from the current project, so no controller
			// state is kept between runs.
			var controller = new TestCasesAtTestUnitFromRequirementsCreatorController(MainHost.Current.CurrentProject, creationBackgroundWorker.ToCancelable());
			return controller.Create(information);
		}

		/// <summary>
		/// Set by Initialize and copied into the information object by coreProcess; the worker
		/// reads the destination only from that object.
		/// </summary>
		private TestUnit _parenTestUnit;
		/// <summary>
		/// Number of checked tree items, refreshed by the two tree event handlers and read only by
		/// UpdateUI to enable Next on the first page.
		/// </summary>
		private int _selectedItemsCount;
		/// <summary>
		/// Last worker error, read by detailedErrorsButton_ItemClick; a later failed run replaces
		/// it.
		/// </summary>
		private System.Exception _exception;
		/// <summary>
		/// Written on the worker thread in DoWork and read on the UI thread in RunWorkerCompleted
		/// and FirstTestCase.
		/// </summary>
		private TestCaseReturnCode _result;
		private System.ComponentModel.IContainer components;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
		private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
		private DevExpress.XtraWizard.WelcomeWizardPage sourceSelectWizardPage;
		private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
		private System.Windows.Forms.PictureBox pictureBox2;
		private MyLabelControl labelSuccessCount;
		private DevExpress.XtraWizard.WizardPage processingWizardPage;
		private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarMarquee;
		private MyLabelControl statusLabel;
		private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage;
		private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
		private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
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
		private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
		private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControl5;
		private DevExpress.XtraBars.BarDockControl barDockControl6;
		private DevExpress.XtraBars.BarDockControl barDockControl7;
		private DevExpress.XtraBars.BarDockControl barDockControl8;
		private DevExpress.XtraBars.BarButtonItem underylingExceptionButton;
		/// <summary>
		/// Reports progress and supports cancellation; its DoWork, ProgressChanged and
		/// RunWorkerCompleted events are wired in InitializeComponent.
		/// </summary>
		private System.ComponentModel.BackgroundWorker creationBackgroundWorker;
		private RequirementChapterSelectTreeControl requirementChapterSelectControl;
		private MyLabelControl reviewItemsOnlyLabel;
		private DevExpress.XtraWizard.WizardPage optionsWizardPage;
		private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit keepTreeStructureCheckEdit;
	}
}
