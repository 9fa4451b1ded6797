/*
 * Edits one test case and its currently selected variant in a tabbed dialog, and lays the dialog
 * out in DevExpress table panels that are re-measured after size, text or DPI changes. Load
 * restores the window and splitter state, configures tabs from the project settings, copies the
 * case into the editors and collapses unused text boxes. The OK button and child-control events
 * call FillControlsToItem, which writes the editors back and stores the case and its queued
 * variants inside one version-change scope. Protected virtual Create, Read and Store hooks wrap
 * each control factory and data access so that a derived form can replace them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraTab;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;

using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.BugTracker.BugTrackerItemEditing;
using SybeNix.Main.ExternalTools;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Project;
using SybeNix.Main.Reviews;
using SybeNix.Main.Tools;
using SybeNix.Main.TestUnitsAndCases.TestCaseVariants;
using SybeNix.Main.TestUnitsAndCases.TestCases.Base;
using SybeNix.Main.AppHost;
using SybeNix.Main.WebAccess;
using SybeNix.Main;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.Main.TestUnitsAndCases.TestCases
	{
	/// <summary>
	/// Dialog for one test case; every control factory and most data access goes through a
	/// protected virtual hook declared further down in the class.
	/// </summary>
	public class TestCaseEditForm : BaseTestCaseEditForm
		{
		/// <summary>
		/// Caption captured in InitiallyFillLists while it still contains the "{TestCaseTitle}"
		/// placeholder, so updateTitle can substitute the current title again on every change.
		/// </summary>
		string _initialTitle;
		/// <summary>
		/// Result of BeforeCaseStore, taken at the end of FillItemToControls and handed to
		/// AfterCaseStore after each store.
		/// </summary>
		ReviewBeforeStoreResult _beforeStoreResult;
		/// <summary>
		/// Set only in the constructor, when the bug tracker page is kept; FillItemToControls
		/// initializes the bug tracker control only then.
		/// </summary>
		readonly bool _hasBugTracker;
		/// <summary>
		/// The three fallback flags are passed by ref to GetTextIntelligent in
		/// fillVariantToControls; they then choose the image deletion mode when the variant text is
		/// shown again or read back.
		/// </summary>
		bool _didUseFallbackOnGetPrerequisites;
		bool _didUseFallbackOnGetExpectedResults;
		bool _didUseFallbackOnGetTestSteps;

		/// <summary>
		/// Writes all editors into TestCase and the selected variant and stores them inside one
		/// version-change scope. Runs from the OK button, before the variant selection changes, and
		/// whenever a child control needs a stored case. Promoted attributes are validated before
		/// any value is written, the variant text is read before StoreCase, and the queued variants
		/// are stored only after the case.
		/// </summary>
		protected override void FillControlsToItem() {
			base.FillControlsToItem();
			// Null for quick cases. The using declaration disposes the scope when the method ends,
			// even when a store throws, while Complete below is reached only when every step
			// succeeded.
			using var versionChange = BeginCaseVersionChange();

			promotedAttributesControl.ValidateControl();
			ProjectSettings s = ReadCaseProjectSettings();
			if (ReadUseCaseVariants()) promotedVariantAttributesControl.ValidateControl();

			TestCase.Title = titleTextBox.Text;
			TestCase.DescriptionRaw = descriptionControl.GetRawText(ReadCaseImagesPath(), ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CannotDelete);
			TestCase.EstimatedDuration = estimatedDurationControl.ValueTimeSpan;
			StoreCaseTags(tagsTextEdit.Text.Trim());

			// Copies the three variant texts into the selected variant and queues it in
			// _variantsToStore; it is stored below, after the case itself.
			fillControlsToVariant();
			if (s.ReviewSettings.EnableReview) StoreCaseReview();
			StoreCase();

			// Each queued variant is pointed at the just-stored case before it is stored; the
			// HashSet keeps a variant edited several times through selection changes to a single
			// entry.
			foreach (TestCaseVariant variant in _variantsToStore) {
				variant.TestCase = TestCase;
				StoreCaseVariant(variant);
			}
			// Emptied so that the next call, for example from another child-control event, does
			// not store the same variants again.
			_variantsToStore.Clear();

			promotedAttributesControl.Store();
			if (ReadUseCaseVariants())
				promotedVariantAttributesControl.Store();

			variantsSelectControl.FillControlsToItem();
			// Same condition under which InitiallyFillLists initializes the external tool control,
			// so a control that was never initialized is never stored.
			if (s.EnableExternalToolCallingDuringTestRuns && !TestCase.IsQuick)
				externalToolEditControl.Store();
			AfterCaseStore(_beforeStoreResult);
			versionChange?.Complete();
			// Keeps the previous revision when there is no scope or no new revision; the next
			// BeginCaseVersionChange uses this ID as its base.
			_caseRevisionID = versionChange?.Revision?.ID ?? _caseRevisionID;
		}

		/// <summary>
		/// Copies the case into the editors. The primary variant must exist before the variant
		/// texts are shown, and the revision baseline is read before any immediate mutation can
		/// open a version-change scope.
		/// </summary>
		protected override void FillItemToControls() {
			base.FillItemToControls();
			// Does nothing for an unsaved case or when a primary variant already exists;
			// InitiallyFillLists has normally created it already.
			ensurePrimaryVariant();
			ReadCaseRevision();
			// These four controls store some changes immediately; each such change is recorded
			// through PerformCaseImmediateMutation.
			attachmentsControl.MutationHandler = PerformCaseImmediateMutation;
			attributesControl.MutationHandler = PerformCaseImmediateMutation;
			variantsSelectControl.MutationHandler = PerformCaseImmediateMutation;
			testCaseDependencySelectControlNew.MutationHandler = PerformCaseImmediateMutation;
			// All of these editors share one writability flag; UpdateUI later narrows buttonOK
			// further by requiring a non-blank title.
			testSuitTextBox.Enabled = titleTextBox.Enabled = descriptionControl.Enabled = prerequisitesDescriptionTextBox.Enabled = expectedResultsDescriptionTextBox.Enabled = testStepsDescriptionTextBox.Enabled = estimatedDurationControl.Enabled = attachmentsControl.Enabled = bugTrackerItemsControl.Enabled = attributesControl.Enabled = buttonOK.Enabled = tagsTextEdit.Enabled = ControlsAreWritable(TestCase);
			testSuitTextBox.Text = ReadCaseParentPath();
			titleTextBox.Text = TestCase.Title;
			// The case description is always written with CannotDelete, both here and when read
			// back in FillControlsToItem.
			descriptionControl.SetRawText(TestCase.DescriptionRaw, ReadCaseImagesPath(), ReadCaseImagesUrl(), ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CannotDelete);
			estimatedDurationControl.ValueTimeSpan = TestCase.EstimatedDuration;
			fillVariantToControls();
			tagsTextEdit.Text = ReadCaseTags();

			attachmentsControl.Initialize(TestCase);
			attributesControl.Initialize(TestCase, promotedAttributesControl, true);
			if (_hasBugTracker)
				bugTrackerItemsControl.Initialize(TestCase);

			promotedAttributesControl.Initialize(promotedAttributesGroupBox, testCaseGroupBox, tasksGroupBox, true, TestCase, false, false, GetType().Name + " – Testfall.");
			ReadCaseProjectSettings();
			// The variant attribute control is bound to the variant selected now;
			// fillVariantToControls rebinds it when the selection changes.
			if (ReadUseCaseVariants()) {
				promotedVariantAttributesControl.Initialize(promotedVariantAttributesGroupBox, variantsSelectControl, testCaseEditSplitContainer1, true, variantsSelectControl.SelectedTestCaseVariant, false, false, GetType().Name + " – Testfall-Variante.");
			}

			// Taken after all controls are filled, so the snapshot reflects the loaded state of
			// the case.
			_beforeStoreResult = BeforeCaseStore();

			// Quick cases never show the external tool page; InitiallyFillLists and
			// FillControlsToItem skip that control for them as well.
			if (TestCase.IsQuick) {
				testCaseEditTabControl.TabPages.Remove(externalToolTabPage);
				}
			}
		
		/// <summary>
		/// Unlike the other need-store handlers, this one acts only while the case has not been
		/// stored yet; it flushes the editors and then stores the empty case.
		/// </summary>
		void ExternalToolEditControl_NeedStoreTestCase(object sender, EventArgs e) {
			if (TestCase.IsEmpty) {
				FillControlsToItem();
				StoreCaseIfEmpty();
				}
			}
		
		/// <summary>
		/// Flushes the editors into the case and calls StoreCaseIfEmpty before the bug tracker
		/// control creates a new item, so the item has a stored case to refer to.
		/// </summary>
		private void bugTrackerItemsControl_BeforeNew(object sender, EventArgs e) {
			FillControlsToItem();
			StoreCaseIfEmpty();
			}

		/// <summary>
		/// Rebuilds the tab caption from a resource format string with the current item count as
		/// its only argument.
		/// </summary>
		private void bugTrackerItemsControl_NeedUpdateItemCount(object sender, EventArgs e) {
			bugTrackerTabPage.Text = string.Format(Properties.Resources.BugTrackerCount, bugTrackerItemsControl.BugTrackerItemCount);
			}
		
		/// <summary>
		/// FillControlsToItem stores the case as well, so no separate StoreCaseIfEmpty call is made
		/// here.
		/// </summary>
		private void bugTrackerItemsControl_NeedUpdateItem(object sender, EventArgs e) {
			FillControlsToItem();
			}
		
		/// <summary>
		/// Returns false to the base form; the attributes keep this override out of the designer
		/// and the editor's member lists.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected override bool WantSetGlobalIcon => false;

		/// <summary>
		/// The variant control raises this before it works with the case, so the editors are
		/// flushed and an unsaved case is stored first.
		/// </summary>
		private void variantsSelectControl_NeedStoreTestCase(object sender, EventArgs e) {
			FillControlsToItem();
			StoreCaseIfEmpty();
			}

		/// <summary>
		/// An import into an unsaved case first writes the editors and stores the case.
		/// </summary>
		private void attachmentsControl_BeforeImport(object sender, EventArgs e) {
			FillControlsToItem();
			StoreCaseIfEmpty();
			}
		
		/// <summary>
		/// Creating an attribute first writes the editors and stores an unsaved case, as for the
		/// other child controls.
		/// </summary>
		private void attributesControl_BeforeNew(object sender, EventArgs e) {
			FillControlsToItem();
			StoreCaseIfEmpty();
			}
		
		/// <summary>
		/// Variants whose text fillControlsToVariant has written but that are not stored yet;
		/// FillControlsToItem stores and then clears them.
		/// </summary>
		readonly HashSet<TestCaseVariant> _variantsToStore = new HashSet<TestCaseVariant>();
		/// <summary>
		/// The prerequisites, steps and results tables in the order AddCaseTextTable adds them;
		/// MeasureCaseEditorLayout relies on that order through indexes 0, 1 and 2.
		/// </summary>
		readonly List<TablePanel> _caseTextTables = new();
		/// <summary>
		/// Captures the logical metrics of the tables named with a "case" prefix once, and
		/// UpdateCaseEditorMetrics applies them again after DPI changes.
		/// </summary>
		readonly LogicalMetrics _caseMetrics = new();

		/// <summary>
		/// Wires child-control events and removes tabs that the project settings disable. Event
		/// wiring is skipped in design mode, where no project settings are available to read.
		/// </summary>
		protected internal TestCaseEditForm() {
			InitializeComponent();
			// The tab pages join components so that Dispose also disposes pages that are removed
			// from the tab control below and no longer belong to its control tree.
			foreach (XtraTabPage page in testCaseEditTabControl.TabPages)
				components.Add(page);
			if (!DesignModeHelper.IsDesignMode) {
				attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
				attributesControl.BeforeNew += attributesControl_BeforeNew;
				variantsSelectControl.NeedStoreTestCase += variantsSelectControl_NeedStoreTestCase;
				// Each of the three step text editors gets the test case text-module category.
				InitializeCaseTextEditor(prerequisitesDescriptionTextBox);
				InitializeCaseTextEditor(expectedResultsDescriptionTextBox);
				InitializeCaseTextEditor(testStepsDescriptionTextBox);

				// The review tab is removed here and again in InitiallyFillLists; both checks read
				// the same setting.
				var s = ReadCaseProjectSettings();
				// remove Review tabpage if Review disabled
				if (!s.ReviewSettings.EnableReview) {
					testCaseEditTabControl.TabPages.Remove(reviewTabPage);
				}
				// The bug tracker handlers are wired only when the page is kept, and
				// _hasBugTracker records that for FillItemToControls.
				if (IncludeCaseBugTrackerPage()) {
					bugTrackerItemsControl.BeforeNew += bugTrackerItemsControl_BeforeNew;
					bugTrackerItemsControl.NeedUpdateItemCount += bugTrackerItemsControl_NeedUpdateItemCount;
					bugTrackerItemsControl.NeedUpdateItem += bugTrackerItemsControl_NeedUpdateItem;
					_hasBugTracker = true;
				}

				// The external tool need-store event is wired only when the page stays visible.
				if (!s.EnableExternalToolCallingDuringTestRuns) {
					testCaseEditTabControl.TabPages.Remove(externalToolTabPage);
				} else {
					externalToolEditControl.NeedStoreTestCase += ExternalToolEditControl_NeedStoreTestCase;
				}

				if (!s.EnableTestCaseDependencies)
					testCaseEditTabControl.TabPages.Remove(dependencyTabPage);
				}
			}
		
		/// <summary>
		/// components holds the bar manager, the web actions popup menu and every tab page,
		/// including removed ones.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary>
		/// Container disposed with the form; the popup menu created in InitializeCaseWebActions is
		/// added to it too.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Stays null until InitializeCaseEditorLayout runs; QueueCaseEditorLayout tests it so that
		/// events raised while the controls are built are ignored.
		/// </summary>
		private DevExpress.Utils.Layout.TablePanel caseEditorTablePanel;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl testCaseGroupBox;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit testSuitTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl titleLabel;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
		private SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl prerequisitesDescriptionTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label4;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label6;
		private SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl expectedResultsDescriptionTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label5;
		private SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl testStepsDescriptionTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl estimatedDurationLabel;
		private SybeNix.Main.Attributes.AttributesControl attributesControl;
		private SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl descriptionControl;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl tasksGroupBox;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl promotedAttributesGroupBox;
		private SybeNix.Main.Attributes.PromotedAttributesControl promotedAttributesControl;
		private SybeNix.Main.TestUnitsAndCases.TestCaseVariants.TestCaseVariantsSelectControl variantsSelectControl;
		private DevExpress.XtraEditors.PictureEdit variantsInfoPictureBox;
		private HourMinuteDurationControl estimatedDurationControl;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl testCaseEditTabControl;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage testCaseTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage moreSettingsTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attachmentsTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage dependencyTabPage;
		private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl extendedPropertyGridControl1;
		private SybeNix.Main.Helper.ExtendedControl.LineUserControl lineUserControl1;
		private SybeNix.Main.Helper.ExtendedControl.LineUserControl lineUserControl2;
		private System.Windows.Forms.SplitContainer testCaseEditSplitContainer1;
		private System.Windows.Forms.SplitContainer testCaseEditSplitContainer2;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit tagsTextEdit;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage reviewTabPage;
		private SybeNix.Main.Reviews.ItemReviewControl testCaseReviewControl;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage bugTrackerTabPage;
		private SybeNix.Main.BugTracker.BugTrackerItemEditing.MultipleBugTrackerItemControl bugTrackerItemsControl;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
		private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage externalToolTabPage;
		private SybeNix.Main.ExternalTools.ExternalToolEditControl externalToolEditControl;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl promotedVariantAttributesGroupBox;
		private SybeNix.Main.Helper.ExtendedControl.LineUserControl lineUserControl3;
		private SybeNix.Main.Attributes.PromotedAttributesControl promotedVariantAttributesControl;
		private TestCaseDependencySelectControlNew testCaseDependencySelectControlNew;
		private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
		private SybeNix.Main.Attachments.AttachmentsControl attachmentsControl;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		/// <summary>
		/// Scrollable host for the test case tab, created in InitializeCaseEditorLayout rather than
		/// by the designer code.
		/// </summary>
		private DevExpress.XtraEditors.XtraScrollableControl _caseEditorScroll;

		/// <summary>
		/// Builds the controls designer-style, but every custom editor comes from a virtual factory
		/// method. Because this runs from the constructor, an override executes before the
		/// constructor body of a derived form. The last call replaces the designer layout with
		/// table panels.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestCaseEditForm));
			this.testCaseEditSplitContainer1 = new System.Windows.Forms.SplitContainer();
			this.prerequisitesDescriptionTextBox = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)CreateCaseTextEditor("prerequisitesDescriptionTextBox");
			this.label4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.testCaseEditSplitContainer2 = new System.Windows.Forms.SplitContainer();
			this.testStepsDescriptionTextBox = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)CreateCaseTextEditor("testStepsDescriptionTextBox");
			this.label5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.expectedResultsDescriptionTextBox = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)CreateCaseTextEditor("expectedResultsDescriptionTextBox");
			this.label6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.testCaseGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
			this.lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
			this.estimatedDurationControl = new HourMinuteDurationControl();
			this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
			this.testSuitTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
			this.estimatedDurationLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.titleLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.promotedAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
			this.lineUserControl2 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
			this.promotedAttributesControl = CreateCasePromotedAttributes();
			this.tasksGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
			this.promotedVariantAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
			this.lineUserControl3 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
			this.promotedVariantAttributesControl = CreateCasePromotedVariantAttributes();
			this.variantsSelectControl = CreateCaseVariants();
			this.descriptionControl = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)CreateCaseTextEditor("descriptionControl");
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
			this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.attributesControl = CreateCaseAttributes();
			this.variantsInfoPictureBox = new DevExpress.XtraEditors.PictureEdit();
			this.testCaseEditTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
			this.testCaseTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.moreSettingsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.tagsTextEdit = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
			this.attachmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.bugTrackerTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.bugTrackerItemsControl = CreateCaseBugTrackerItems();
			this.attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.externalToolTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.externalToolEditControl = CreateCaseExternalTool();
			this.reviewTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.testCaseReviewControl = CreateCaseReview();
			this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.extendedPropertyGridControl1 = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
			this.dependencyTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
			this.testCaseDependencySelectControlNew = CreateCaseDependencies();
			this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
			this.attachmentsControl = CreateCaseAttachments();
			((System.ComponentModel.ISupportInitialize)(this.testCaseEditSplitContainer1)).BeginInit();
			this.testCaseEditSplitContainer1.Panel1.SuspendLayout();
			this.testCaseEditSplitContainer1.Panel2.SuspendLayout();
			this.testCaseEditSplitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.testCaseEditSplitContainer2)).BeginInit();
			this.testCaseEditSplitContainer2.Panel1.SuspendLayout();
			this.testCaseEditSplitContainer2.Panel2.SuspendLayout();
			this.testCaseEditSplitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.testCaseGroupBox)).BeginInit();
			this.testCaseGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.testSuitTextBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).BeginInit();
			this.promotedAttributesGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tasksGroupBox)).BeginInit();
			this.tasksGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.promotedVariantAttributesGroupBox)).BeginInit();
			this.promotedVariantAttributesGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.variantsInfoPictureBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.testCaseEditTabControl)).BeginInit();
			this.testCaseEditTabControl.SuspendLayout();
			this.testCaseTabPage.SuspendLayout();
			this.moreSettingsTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tagsTextEdit.Properties)).BeginInit();
			this.attachmentsTabPage.SuspendLayout();
			this.bugTrackerTabPage.SuspendLayout();
			this.attributesTabPage.SuspendLayout();
			this.externalToolTabPage.SuspendLayout();
			this.reviewTabPage.SuspendLayout();
			this.informationTabPage.SuspendLayout();
			this.dependencyTabPage.SuspendLayout();
			this.formBottomPanel1.SuspendLayout();
			this.attachmentsControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// testCaseEditSplitContainer1
			// 
			resources.ApplyResources(this.testCaseEditSplitContainer1, "testCaseEditSplitContainer1");
			this.testCaseEditSplitContainer1.Name = "testCaseEditSplitContainer1";
			// 
			// testCaseEditSplitContainer1.Panel1
			// 
			this.testCaseEditSplitContainer1.Panel1.Controls.Add(this.prerequisitesDescriptionTextBox);
			this.testCaseEditSplitContainer1.Panel1.Controls.Add(this.label4);
			// 
			// testCaseEditSplitContainer1.Panel2
			// 
			this.testCaseEditSplitContainer1.Panel2.Controls.Add(this.testCaseEditSplitContainer2);
			// 
			// prerequisitesDescriptionTextBox
			// 
			resources.ApplyResources(this.prerequisitesDescriptionTextBox, "prerequisitesDescriptionTextBox");
			this.prerequisitesDescriptionTextBox.BackColor = System.Drawing.SystemColors.ControlDark;
			this.prerequisitesDescriptionTextBox.Name = "prerequisitesDescriptionTextBox";
			// 
			// label4
			// 
			this.label4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label4.Appearance.Font")));
			this.label4.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// testCaseEditSplitContainer2
			// 
			resources.ApplyResources(this.testCaseEditSplitContainer2, "testCaseEditSplitContainer2");
			this.testCaseEditSplitContainer2.Name = "testCaseEditSplitContainer2";
			// 
			// testCaseEditSplitContainer2.Panel1
			// 
			this.testCaseEditSplitContainer2.Panel1.Controls.Add(this.testStepsDescriptionTextBox);
			this.testCaseEditSplitContainer2.Panel1.Controls.Add(this.label5);
			// 
			// testCaseEditSplitContainer2.Panel2
			// 
			this.testCaseEditSplitContainer2.Panel2.Controls.Add(this.expectedResultsDescriptionTextBox);
			this.testCaseEditSplitContainer2.Panel2.Controls.Add(this.label6);
			// 
			// testStepsDescriptionTextBox
			// 
			resources.ApplyResources(this.testStepsDescriptionTextBox, "testStepsDescriptionTextBox");
			this.testStepsDescriptionTextBox.BackColor = System.Drawing.SystemColors.ControlDark;
			this.testStepsDescriptionTextBox.Name = "testStepsDescriptionTextBox";
			// 
			// label5
			// 
			this.label5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label5.Appearance.Font")));
			this.label5.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// expectedResultsDescriptionTextBox
			// 
			resources.ApplyResources(this.expectedResultsDescriptionTextBox, "expectedResultsDescriptionTextBox");
			this.expectedResultsDescriptionTextBox.BackColor = System.Drawing.SystemColors.ControlDark;
			this.expectedResultsDescriptionTextBox.Name = "expectedResultsDescriptionTextBox";
			// 
			// label6
			// 
			this.label6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label6.Appearance.Font")));
			this.label6.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// testCaseGroupBox
			// 
			resources.ApplyResources(this.testCaseGroupBox, "testCaseGroupBox");
			this.testCaseGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.testCaseGroupBox.Controls.Add(this.lineUserControl1);
			this.testCaseGroupBox.Controls.Add(this.estimatedDurationControl);
			this.testCaseGroupBox.Controls.Add(this.titleTextBox);
			this.testCaseGroupBox.Controls.Add(this.testSuitTextBox);
			this.testCaseGroupBox.Controls.Add(this.estimatedDurationLabel);
			this.testCaseGroupBox.Controls.Add(this.titleLabel);
			this.testCaseGroupBox.Controls.Add(this.label1);
			this.testCaseGroupBox.Name = "testCaseGroupBox";
			// 
			// lineUserControl1
			// 
			this.lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
			this.lineUserControl1.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.lineUserControl1, "lineUserControl1");
			this.lineUserControl1.Name = "lineUserControl1";
			this.lineUserControl1.TabStop = false;
			// 
			// estimatedDurationControl
			// 
			this.estimatedDurationControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("estimatedDurationControl.Appearance.Font")));
			this.estimatedDurationControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.estimatedDurationControl, "estimatedDurationControl");
			this.estimatedDurationControl.Name = "estimatedDurationControl";
			this.estimatedDurationControl.ValueTimeSpan = System.TimeSpan.Parse("00:00:00");
			// 
			// titleTextBox
			// 
			resources.ApplyResources(this.titleTextBox, "titleTextBox");
			this.titleTextBox.Bold = false;
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
			this.titleTextBox.Properties.Appearance.Options.UseFont = true;
			this.titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
			this.titleTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.IgnoreMaskBlank")));
			this.titleTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.SaveLiteral")));
			this.titleTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.ShowPlaceHolders")));
			this.titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
			this.titleTextBox.TextChanged += new System.EventHandler(this.titleTextBox_TextChanged);
			// 
			// testSuitTextBox
			// 
			resources.ApplyResources(this.testSuitTextBox, "testSuitTextBox");
			this.testSuitTextBox.Bold = false;
			this.testSuitTextBox.Name = "testSuitTextBox";
			this.testSuitTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testSuitTextBox.Properties.Appearance.Font")));
			this.testSuitTextBox.Properties.Appearance.Options.UseFont = true;
			this.testSuitTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("testSuitTextBox.Properties.AutoHeight")));
			this.testSuitTextBox.Properties.Mask.EditMask = resources.GetString("testSuitTextBox.Properties.Mask.EditMask");
			this.testSuitTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("testSuitTextBox.Properties.Mask.IgnoreMaskBlank")));
			this.testSuitTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("testSuitTextBox.Properties.Mask.SaveLiteral")));
			this.testSuitTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("testSuitTextBox.Properties.Mask.ShowPlaceHolders")));
			this.testSuitTextBox.Properties.NullValuePrompt = resources.GetString("testSuitTextBox.Properties.NullValuePrompt");
			this.testSuitTextBox.Properties.ReadOnly = true;
			this.testSuitTextBox.TabStop = false;
			// 
			// estimatedDurationLabel
			// 
			this.estimatedDurationLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("estimatedDurationLabel.Appearance.Font")));
			this.estimatedDurationLabel.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.estimatedDurationLabel, "estimatedDurationLabel");
			this.estimatedDurationLabel.Name = "estimatedDurationLabel";
			// 
			// titleLabel
			// 
			this.titleLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleLabel.Appearance.Font")));
			this.titleLabel.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.titleLabel, "titleLabel");
			this.titleLabel.Name = "titleLabel";
			// 
			// label1
			// 
			this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
			this.label1.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
			this.buttonCancel.Appearance.Options.UseFont = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.WantDrawFocusRectangle = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
			this.buttonOK.Appearance.Options.UseFont = true;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.WantDrawFocusRectangle = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// promotedAttributesGroupBox
			// 
			resources.ApplyResources(this.promotedAttributesGroupBox, "promotedAttributesGroupBox");
			this.promotedAttributesGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.promotedAttributesGroupBox.Controls.Add(this.lineUserControl2);
			this.promotedAttributesGroupBox.Controls.Add(this.promotedAttributesControl);
			this.promotedAttributesGroupBox.Name = "promotedAttributesGroupBox";
			// 
			// lineUserControl2
			// 
			this.lineUserControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl2.Appearance.Font")));
			this.lineUserControl2.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.lineUserControl2, "lineUserControl2");
			this.lineUserControl2.Name = "lineUserControl2";
			this.lineUserControl2.TabStop = false;
			// 
			// promotedAttributesControl
			// 
			resources.ApplyResources(this.promotedAttributesControl, "promotedAttributesControl");
			this.promotedAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedAttributesControl.Appearance.Font")));
			this.promotedAttributesControl.Appearance.Options.UseFont = true;
			this.promotedAttributesControl.ItemToEdit = null;
			this.promotedAttributesControl.Name = "promotedAttributesControl";
			// 
			// tasksGroupBox
			// 
			resources.ApplyResources(this.tasksGroupBox, "tasksGroupBox");
			this.tasksGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.tasksGroupBox.Controls.Add(this.promotedVariantAttributesGroupBox);
			this.tasksGroupBox.Controls.Add(this.testCaseEditSplitContainer1);
			this.tasksGroupBox.Controls.Add(this.variantsSelectControl);
			this.tasksGroupBox.Name = "tasksGroupBox";
			// 
			// promotedVariantAttributesGroupBox
			// 
			resources.ApplyResources(this.promotedVariantAttributesGroupBox, "promotedVariantAttributesGroupBox");
			this.promotedVariantAttributesGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.promotedVariantAttributesGroupBox.Controls.Add(this.lineUserControl3);
			this.promotedVariantAttributesGroupBox.Controls.Add(this.promotedVariantAttributesControl);
			this.promotedVariantAttributesGroupBox.Name = "promotedVariantAttributesGroupBox";
			// 
			// lineUserControl3
			// 
			this.lineUserControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl3.Appearance.Font")));
			this.lineUserControl3.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.lineUserControl3, "lineUserControl3");
			this.lineUserControl3.Name = "lineUserControl3";
			this.lineUserControl3.TabStop = false;
			// 
			// promotedVariantAttributesControl
			// 
			resources.ApplyResources(this.promotedVariantAttributesControl, "promotedVariantAttributesControl");
			this.promotedVariantAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedVariantAttributesControl.Appearance.Font")));
			this.promotedVariantAttributesControl.Appearance.Options.UseFont = true;
			this.promotedVariantAttributesControl.ItemToEdit = null;
			this.promotedVariantAttributesControl.Name = "promotedVariantAttributesControl";
			// 
			// variantsSelectControl
			// 
			this.variantsSelectControl.AllowEdit = false;
			this.variantsSelectControl.AllowPreset = false;
			resources.ApplyResources(this.variantsSelectControl, "variantsSelectControl");
			this.variantsSelectControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("variantsSelectControl.Appearance.Font")));
			this.variantsSelectControl.Appearance.Options.UseFont = true;
			this.variantsSelectControl.Name = "variantsSelectControl";
			this.variantsSelectControl.SelectedIndexChanging += new System.EventHandler(this.variantsSelectControl_SelectedIndexChanging);
			this.variantsSelectControl.SelectedIndexChanged += new System.EventHandler(this.variantsSelectControl_SelectedIndexChanged);
			// 
			// descriptionControl
			// 
			this.descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this.descriptionControl, "descriptionControl");
			this.descriptionControl.Name = "descriptionControl";
			// 
			// barManager
			// 
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
			this.barManager.MaxItemId = 2;
			// 
			// buttonMenuImport
			// 
			resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
			this.buttonMenuImport.Id = 0;
			this.buttonMenuImport.Name = "buttonMenuImport";
			// 
			// buttonMenuLink
			// 
			resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
			this.buttonMenuLink.Id = 1;
			this.buttonMenuLink.Name = "buttonMenuLink";
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
			this.barDockControlTop.Manager = this.barManager;
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
			this.barDockControlBottom.Manager = this.barManager;
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
			this.barDockControlLeft.Manager = this.barManager;
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
			this.barDockControlRight.Manager = this.barManager;
			// 
			// attributesControl
			// 
			this.attributesControl.AllowEdit = true;
			this.attributesControl.AllowNew = true;
			this.attributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributesControl.Appearance.Font")));
			this.attributesControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.attributesControl, "attributesControl");
			this.attributesControl.Name = "attributesControl";
			// 
			// variantsInfoPictureBox
			// 
			resources.ApplyResources(this.variantsInfoPictureBox, "variantsInfoPictureBox");
			ExtendedControlsLibrary.Skinning.SemanticIcons.ConfigureIndicator(this.variantsInfoPictureBox);
			ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.variantsInfoPictureBox, "information", 16);
			this.variantsInfoPictureBox.BackColor = System.Drawing.Color.Transparent;
			this.variantsInfoPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
			this.variantsInfoPictureBox.Name = "variantsInfoPictureBox";
			this.variantsInfoPictureBox.TabStop = false;
			this.variantsInfoPictureBox.Click += new System.EventHandler(this.variantsInfoPictureBox_Click);
			// 
			// testCaseEditTabControl
			// 
			this.testCaseEditTabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("testCaseEditTabControl.AppearancePage.Header.Font")));
			this.testCaseEditTabControl.AppearancePage.Header.Options.UseFont = true;
			resources.ApplyResources(this.testCaseEditTabControl, "testCaseEditTabControl");
			this.testCaseEditTabControl.Name = "testCaseEditTabControl";
			this.testCaseEditTabControl.SelectedTabPage = this.testCaseTabPage;
			this.testCaseEditTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.testCaseTabPage,
            this.moreSettingsTabPage,
            this.attachmentsTabPage,
            this.bugTrackerTabPage,
            this.attributesTabPage,
            this.externalToolTabPage,
            this.reviewTabPage,
            this.informationTabPage,
            this.dependencyTabPage});
			// 
			// testCaseTabPage
			// 
			this.testCaseTabPage.Controls.Add(this.tasksGroupBox);
			this.testCaseTabPage.Controls.Add(this.promotedAttributesGroupBox);
			this.testCaseTabPage.Controls.Add(this.testCaseGroupBox);
			this.testCaseTabPage.Name = "testCaseTabPage";
			resources.ApplyResources(this.testCaseTabPage, "testCaseTabPage");
			// 
			// moreSettingsTabPage
			// 
			this.moreSettingsTabPage.Controls.Add(this.descriptionControl);
			this.moreSettingsTabPage.Controls.Add(this.labelControl1);
			this.moreSettingsTabPage.Controls.Add(this.tagsTextEdit);
			this.moreSettingsTabPage.Name = "moreSettingsTabPage";
			resources.ApplyResources(this.moreSettingsTabPage, "moreSettingsTabPage");
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
			this.labelControl1.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.labelControl1, "labelControl1");
			this.labelControl1.Name = "labelControl1";
			// 
			// tagsTextEdit
			// 
			this.tagsTextEdit.Bold = false;
			resources.ApplyResources(this.tagsTextEdit, "tagsTextEdit");
			this.tagsTextEdit.Name = "tagsTextEdit";
			this.tagsTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("tagsTextEdit.Properties.Appearance.Font")));
			this.tagsTextEdit.Properties.Appearance.Options.UseFont = true;
			this.tagsTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("tagsTextEdit.Properties.AutoHeight")));
			this.tagsTextEdit.Properties.Mask.EditMask = resources.GetString("tagsTextEdit.Properties.Mask.EditMask");
			this.tagsTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("tagsTextEdit.Properties.Mask.IgnoreMaskBlank")));
			this.tagsTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("tagsTextEdit.Properties.Mask.SaveLiteral")));
			this.tagsTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("tagsTextEdit.Properties.Mask.ShowPlaceHolders")));
			this.tagsTextEdit.Properties.NullValuePrompt = resources.GetString("tagsTextEdit.Properties.NullValuePrompt");
			this.tagsTextEdit.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
			// 
			// attachmentsTabPage
			// 
			this.attachmentsTabPage.Controls.Add(this.attachmentsControl);
			this.attachmentsTabPage.Name = "attachmentsTabPage";
			resources.ApplyResources(this.attachmentsTabPage, "attachmentsTabPage");
			// 
			// bugTrackerTabPage
			// 
			this.bugTrackerTabPage.Controls.Add(this.bugTrackerItemsControl);
			this.bugTrackerTabPage.Name = "bugTrackerTabPage";
			resources.ApplyResources(this.bugTrackerTabPage, "bugTrackerTabPage");
			// 
			// bugTrackerItemsControl
			// 
			this.bugTrackerItemsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerItemsControl.Appearance.Font")));
			this.bugTrackerItemsControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.bugTrackerItemsControl, "bugTrackerItemsControl");
			this.bugTrackerItemsControl.Name = "bugTrackerItemsControl";
			// 
			// attributesTabPage
			// 
			this.attributesTabPage.Controls.Add(this.attributesControl);
			this.attributesTabPage.Name = "attributesTabPage";
			resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
			// 
			// externalToolTabPage
			// 
			this.externalToolTabPage.Controls.Add(this.externalToolEditControl);
			this.externalToolTabPage.Name = "externalToolTabPage";
			resources.ApplyResources(this.externalToolTabPage, "externalToolTabPage");
			// 
			// externalToolEditControl
			// 
			this.externalToolEditControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("externalToolEditControl.Appearance.Font")));
			this.externalToolEditControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.externalToolEditControl, "externalToolEditControl");
			this.externalToolEditControl.Name = "externalToolEditControl";
			// 
			// reviewTabPage
			// 
			this.reviewTabPage.Controls.Add(this.testCaseReviewControl);
			this.reviewTabPage.Name = "reviewTabPage";
			resources.ApplyResources(this.reviewTabPage, "reviewTabPage");
			// 
			// testCaseReviewControl
			// 
			this.testCaseReviewControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseReviewControl.Appearance.Font")));
			this.testCaseReviewControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.testCaseReviewControl, "testCaseReviewControl");
			this.testCaseReviewControl.Name = "testCaseReviewControl";
			// 
			// informationTabPage
			// 
			this.informationTabPage.Controls.Add(this.extendedPropertyGridControl1);
			this.informationTabPage.Name = "informationTabPage";
			resources.ApplyResources(this.informationTabPage, "informationTabPage");
			// 
			// extendedPropertyGridControl1
			// 
			this.extendedPropertyGridControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("extendedPropertyGridControl1.Appearance.Font")));
			this.extendedPropertyGridControl1.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.extendedPropertyGridControl1, "extendedPropertyGridControl1");
			this.extendedPropertyGridControl1.Name = "extendedPropertyGridControl1";
			this.extendedPropertyGridControl1.ShowCategories = true;
			// 
			// dependencyTabPage
			// 
			this.dependencyTabPage.Controls.Add(this.testCaseDependencySelectControlNew);
			this.dependencyTabPage.Name = "dependencyTabPage";
			resources.ApplyResources(this.dependencyTabPage, "dependencyTabPage");
			// 
			// testCaseDependencySelectControlNew
			// 
			this.testCaseDependencySelectControlNew.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseDependencySelectControlNew.Appearance.Font")));
			this.testCaseDependencySelectControlNew.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.testCaseDependencySelectControlNew, "testCaseDependencySelectControlNew");
			this.testCaseDependencySelectControlNew.Name = "testCaseDependencySelectControlNew";
			this.testCaseDependencySelectControlNew.SelectedItem = null;
			// 
			// formBottomPanel1
			// 
			this.formBottomPanel1.Controls.Add(this.buttonCancel);
			this.formBottomPanel1.Controls.Add(this.buttonOK);
			this.formBottomPanel1.Controls.Add(this.variantsInfoPictureBox);
			resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
			this.formBottomPanel1.Name = "formBottomPanel1";
			// 
			// attachmentsControl
			// 
			this.attachmentsControl.AllowEdit = true;
			this.attachmentsControl.AllowImport = true;
			this.attachmentsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsControl.Appearance.Font")));
			this.attachmentsControl.Appearance.Options.UseFont = true;
			this.attachmentsControl.Controls.Add(this.barDockControlLeft);
			this.attachmentsControl.Controls.Add(this.barDockControlRight);
			this.attachmentsControl.Controls.Add(this.barDockControlBottom);
			this.attachmentsControl.Controls.Add(this.barDockControlTop);
			resources.ApplyResources(this.attachmentsControl, "attachmentsControl");
			this.attachmentsControl.Name = "attachmentsControl";
			// 
			// TestCaseEditForm
			// 
			this.AcceptButton = this.buttonOK;
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.testCaseEditTabControl);
			this.Controls.Add(this.formBottomPanel1);
			this.MinimizeBox = false;
			this.Name = "TestCaseEditForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.testCaseEditForm_FormClosing);
			this.Load += new System.EventHandler(this.testCaseEditForm_Load);
			this.Shown += new System.EventHandler(this.testCaseEditForm_Shown);
			this.testCaseEditSplitContainer1.Panel1.ResumeLayout(false);
			this.testCaseEditSplitContainer1.Panel1.PerformLayout();
			this.testCaseEditSplitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.testCaseEditSplitContainer1)).EndInit();
			this.testCaseEditSplitContainer1.ResumeLayout(false);
			this.testCaseEditSplitContainer2.Panel1.ResumeLayout(false);
			this.testCaseEditSplitContainer2.Panel1.PerformLayout();
			this.testCaseEditSplitContainer2.Panel2.ResumeLayout(false);
			this.testCaseEditSplitContainer2.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.testCaseEditSplitContainer2)).EndInit();
			this.testCaseEditSplitContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.testCaseGroupBox)).EndInit();
			this.testCaseGroupBox.ResumeLayout(false);
			this.testCaseGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.testSuitTextBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).EndInit();
			this.promotedAttributesGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tasksGroupBox)).EndInit();
			this.tasksGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.promotedVariantAttributesGroupBox)).EndInit();
			this.promotedVariantAttributesGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.variantsInfoPictureBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.testCaseEditTabControl)).EndInit();
			this.testCaseEditTabControl.ResumeLayout(false);
			this.testCaseTabPage.ResumeLayout(false);
			this.moreSettingsTabPage.ResumeLayout(false);
			this.moreSettingsTabPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tagsTextEdit.Properties)).EndInit();
			this.attachmentsTabPage.ResumeLayout(false);
			this.bugTrackerTabPage.ResumeLayout(false);
			this.attributesTabPage.ResumeLayout(false);
			this.externalToolTabPage.ResumeLayout(false);
			this.reviewTabPage.ResumeLayout(false);
			this.informationTabPage.ResumeLayout(false);
			this.dependencyTabPage.ResumeLayout(false);
			this.formBottomPanel1.ResumeLayout(false);
			this.formBottomPanel1.PerformLayout();
			this.attachmentsControl.ResumeLayout(false);
			this.attachmentsControl.PerformLayout();
			this.ResumeLayout(false);
			InitializeCaseEditorLayout();

		}

		#endregion

		/// <summary>
		/// These factories are called from InitializeComponent inside the base constructor, so
		/// overrides must not rely on state set in a derived constructor body.
		/// </summary>
		protected virtual AttachmentsControl CreateCaseAttachments() => new AttachmentsControl();
		protected virtual AttributesControl CreateCaseAttributes() => new AttributesControl();
		protected virtual PromotedAttributesControl CreateCasePromotedAttributes() => new PromotedAttributesControl();
		protected virtual PromotedAttributesControl CreateCasePromotedVariantAttributes() => new PromotedAttributesControl();
		protected virtual TestCaseVariants.TestCaseVariantsSelectControl CreateCaseVariants() => new TestCaseVariants.TestCaseVariantsSelectControl();
		protected virtual MultipleBugTrackerItemControl CreateCaseBugTrackerItems() => new MultipleBugTrackerItemControl();
		protected virtual ExternalToolEditControl CreateCaseExternalTool() => new ExternalToolEditControl();
		protected virtual ItemReviewControl CreateCaseReview() => new ItemReviewControl();
		protected virtual TestCaseDependencySelectControlNew CreateCaseDependencies() => new TestCaseDependencySelectControlNew();
		/// <summary>
		/// InitializeComponent casts the result to CombinedHtmlOrMarkdownEditorControl, so an
		/// override must return that type or a subclass, or the cast throws.
		/// </summary>
		protected virtual Control CreateCaseTextEditor(string name) => new CombinedHtmlOrMarkdownEditorControl();

		/// <summary>
		/// Called from Load before FillItemToControls. It sets up tabs, visibility and the list
		/// controls that the later filling step relies on.
		/// </summary>
		protected override void InitiallyFillLists() {
			base.InitiallyFillLists();
			ensurePrimaryVariant();
			// Must run before the first updateTitle call, which replaces the placeholder in this
			// saved text.
			_initialTitle = Text;
			var projectSettings = ReadCaseProjectSettings();
			// Removing the tab only hides the description and tag editors; FillControlsToItem
			// still reads them.
			if (ReadUseSimpleCaseDialogs()) testCaseEditTabControl.TabPages.Remove(moreSettingsTabPage);
			// hide variants if disabled in settings
			variantsSelectControl.Visible = ReadUseCaseVariants();
			promotedVariantAttributesGroupBox.Visible = ReadUseCaseVariants();
			variantsInfoPictureBox.Visible = ReadUseCaseVariants();
			// The duration row needs both the testing timer and the advanced fields;
			// MeasureCaseEditorLayout applies the same rule to the table row.
			estimatedDurationLabel.Visible = estimatedDurationControl.Visible = projectSettings.UseTestingTimer && projectSettings.ShowTestCaseAdvancedFields;
			// Returns at once if the window handle does not exist yet; the HandleCreated handler
			// queues the layout pass later.
			QueueCaseEditorLayout();
			IncludeCaseAttributesPage();
			if (projectSettings.ReviewSettings.EnableReview) {
				InitializeCaseReview();
			} else {
				testCaseEditTabControl.TabPages.Remove(reviewTabPage);
			}
			// When the information page is hidden, the variant information icon in the footer is
			// hidden as well.
			if (IncludeCaseInformationPage()) BindCaseInformation();
			else variantsInfoPictureBox.Visible = false;
			if (projectSettings.EnableExternalToolCallingDuringTestRuns && !TestCase.IsQuick) {
				externalToolEditControl.InitializeForTestCase(TestCase);
				}
			// Selects VariantToSelect; the SelectedIndexChanged handler then shows that variant's
			// texts.
			variantsSelectControl.Initialize(TestCase, VariantToSelect);
			testCaseDependencySelectControlNew.Initialize(TestCase);
			}

		/// <summary>
		/// Creates and stores a primary variant for a stored case that has none. Unsaved cases are
		/// skipped, so the variant is created only once the case exists in storage.
		/// </summary>
		void ensurePrimaryVariant() {
			var testCase = TestCase;
			if (testCase.IsEmpty)
				return;
			if (ReadCasePrimaryVariant() is not null)
				return;
			var primaryVariant = CreateCasePrimaryVariant();
			primaryVariant.IsPrimary = true;
			primaryVariant.TestCase = testCase;
			StoreCaseVariant(primaryVariant);
			}

		/// <summary>
		/// Rebuilds the designer layout as nested table panels. The test case tab becomes a scroll
		/// control holding caseEditorTablePanel, whose rows 0, 1 and 2 are the metadata group, the
		/// promoted attributes and the stretching tasks group. MeasureCaseEditorLayout addresses
		/// these rows, and those of the metadata and tasks tables, by index.
		/// </summary>
		private void InitializeCaseEditorLayout()
			{
			Padding = Padding.Empty;
			foreach (DevExpress.XtraTab.XtraTabPage page in testCaseEditTabControl.TabPages)
				page.Padding = Padding.Empty;
			testCaseEditTabControl.Dock = DockStyle.Fill;
			testCaseEditTabControl.TabIndex = 0;

			_caseEditorScroll = new DevExpress.XtraEditors.XtraScrollableControl {
				Name = "caseEditorScroll",
				Dock = DockStyle.Fill,
				AutoScroll = true,
				};
			testCaseTabPage.Controls.Add(_caseEditorScroll);

			// Padding 19, 19, 19, 16 is in logical units; _caseMetrics captures it below for
			// rescaling.
			caseEditorTablePanel = CreateCaseTable("caseEditorTablePanel", false, true, new Padding(19, 19, 19, 16));
			_caseEditorScroll.Controls.Add(caseEditorTablePanel);
			AddCaseRow(caseEditorTablePanel, testCaseGroupBox, 0, false, new Padding(0, 0, 0, 12));
			AddCaseRow(caseEditorTablePanel, promotedAttributesGroupBox, 1, false, new Padding(0, 0, 0, 12));
			AddCaseRow(caseEditorTablePanel, tasksGroupBox, 2, true, Padding.Empty);

			// Column 0 sizes to the labels and column 1 takes the remaining width for the editors.
			_caseMetadataTable = CreateCaseTable("caseMetadataTable", true, true, Padding.Empty);
			_caseMetadataTable.Columns.Clear();
			_caseMetadataTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1.0F));
			_caseMetadataTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100.0F));
			FitCasePanel(testCaseGroupBox, _caseMetadataTable);
			// Adds rows 0 to 2 in this order; row 2, the estimated duration, is hidden and shown
			// by MeasureCaseEditorLayout.
			foreach ((Control label, Control editor) in new[] {
				(label1 as Control, testSuitTextBox as Control),
				(titleLabel, titleTextBox),
				(estimatedDurationLabel, estimatedDurationControl),
				})
				{
				_caseMetadataTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1.0F));
				DialogTableLayout.AddCell(_caseMetadataTable, label, _caseMetadataTable.Rows.Count - 1, 0, new Padding(0, 0, 6, 8));
				DialogTableLayout.AddCell(_caseMetadataTable, editor, _caseMetadataTable.Rows.Count - 1, 1, new Padding(0, 0, 2, 8));
				}
			// Row 3 carries the separator line across both columns.
			_caseMetadataTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1.0F));
			DialogTableLayout.AddCell(_caseMetadataTable, lineUserControl1, _caseMetadataTable.Rows.Count - 1, 0, new Padding(0, 4, 2, 0));
			_caseMetadataTable.SetColumnSpan(lineUserControl1, 2);
			estimatedDurationControl.Dock = DockStyle.Fill;
			estimatedDurationControl.AutoSize = true;
			testSuitTextBox.Properties.AutoHeight = tagsTextEdit.Properties.AutoHeight = true;

			// Promoted attributes
			FitCasePromotedPanel(promotedAttributesGroupBox, promotedAttributesControl, lineUserControl2, "casePromotedTable");

			// Variants
			_caseTasksTable = CreateCaseTable("caseTasksTable", false, false, Padding.Empty);
			// Tasks table rows: 0 variant selector, 1 variant promoted attributes, 2 the
			// stretching split container with the three text editors.
			tasksGroupBox.Controls.Add(_caseTasksTable);
			AddCaseRow(_caseTasksTable, variantsSelectControl, 0, false, new Padding(0, 0, 0, 12));
			AddCaseRow(_caseTasksTable, promotedVariantAttributesGroupBox, 1, false, new Padding(0, 0, 0, 12));
			AddCaseRow(_caseTasksTable, testCaseEditSplitContainer1, 2, true, Padding.Empty);
			variantsSelectControl.AutoSize = true;
			FitCasePromotedPanel(promotedVariantAttributesGroupBox, promotedVariantAttributesControl, lineUserControl3, "caseVariantPromotedTable");
			ObserveCasePromotedContent(promotedAttributesControl);
			ObserveCasePromotedContent(promotedVariantAttributesControl);
			testCaseEditSplitContainer2.Dock = DockStyle.Fill;
			AddCaseTextTable(testCaseEditSplitContainer1.Panel1, label4, prerequisitesDescriptionTextBox, "casePrerequisitesTable");
			AddCaseTextTable(testCaseEditSplitContainer2.Panel1, label5, testStepsDescriptionTextBox, "caseStepsTable");
			AddCaseTextTable(testCaseEditSplitContainer2.Panel2, label6, expectedResultsDescriptionTextBox, "caseResultsTable");

			var descriptionPanel = CreateCaseTable("caseDescriptionTable", false, false, new Padding(16));
			moreSettingsTabPage.Controls.Add(descriptionPanel);
			AddCaseRow(descriptionPanel, descriptionControl, 0, true, Padding.Empty);
			AddCaseRow(descriptionPanel, labelControl1, 1, false, Padding.Empty);
			AddCaseRow(descriptionPanel, tagsTextEdit, 2, false, Padding.Empty);
			// The content of the remaining tabs fills its page; clearing the minimum and maximum
			// sizes keeps the designer sizes from limiting it.
			foreach (Control child in new Control[] { attachmentsControl, bugTrackerItemsControl, attributesControl, externalToolEditControl, testCaseReviewControl, extendedPropertyGridControl1, testCaseDependencySelectControlNew }) {
				child.Dock = DockStyle.Fill;
				child.MinimumSize = child.MaximumSize = Size.Empty;
				}

			InitializeCaseEditorFooter();

			// All of these events only queue a pass; QueueCaseEditorLayout merges them into one
			// deferred measurement.
			_caseEditorScroll.SizeChanged += (_, _) => QueueCaseEditorLayout();
			_caseEditorScroll.HandleCreated += (_, _) => QueueCaseEditorLayout();
			testCaseTabPage.VisibleChanged += (_, _) => QueueCaseEditorLayout();
			foreach (Control control in new Control[] { testCaseGroupBox, promotedAttributesGroupBox, promotedVariantAttributesGroupBox, variantsSelectControl }) {
				control.SizeChanged += (_, _) => QueueCaseEditorLayout();
				control.VisibleChanged += (_, _) => QueueCaseEditorLayout();
				}
			foreach (var label in new[] { label1, titleLabel, estimatedDurationLabel, label4, label5, label6, labelControl1 }) {
				label.TextChanged += (_, _) => QueueCaseEditorLayout();
				label.Appearance.Changed += (_, _) => QueueCaseEditorLayout();
				}
			FormBorderStyle = FormBorderStyle.Sizable;
			// Captured after every case table exists, since the filter picks tables by their name
			// prefix.
			_caseMetrics.Capture(this, table => table.Name.StartsWith("case", StringComparison.Ordinal));
			UpdateCaseEditorMetrics();
			}

		/// <summary>
		/// Makes a table with one relative column that fills the width. top docks it to the top
		/// edge, otherwise it fills its parent; autoSize lets it grow and shrink with its content.
		/// </summary>
		static TablePanel CreateCaseTable(string name, bool autoSize, bool top, Padding padding)
			{
			TablePanel panel = new() {
				Name = name,
				UseSkinIndents = false,
				Dock = top ? DockStyle.Top : DockStyle.Fill,
				AutoSize = autoSize,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Padding = padding,
				Margin = Padding.Empty,
				};
			panel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100.0F));
			return panel;
			}

		/// <summary>
		/// Appends a row and places child in it. Callers pass row equal to the index of the new
		/// row, starting at 0 on an empty table. A stretching row gets relative weight 100, any
		/// other row sizes to its content.
		/// </summary>
		static void AddCaseRow(TablePanel table, Control child, int row, bool stretch, Padding margin)
			{
			table.Rows.Add(new TablePanelRow(stretch ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize, stretch ? 100 : 1));
			DialogTableLayout.AddCell(table, child, row, 0, margin);
			}

		/// <summary>
		/// Puts the table into the panel and makes the panel follow the table height.
		/// </summary>
		static void FitCasePanel(Control panel, TablePanel table)
			{
			panel.Controls.Add(table);
			// The parent's height is not otherwise notified about this dependent layout change.
			table.SizeChanged += (_, _) => panel.Height = table.Height;
			// Sets the first height immediately instead of waiting for a later SizeChanged.
			table.PerformLayout();
			panel.Height = table.Height;
			}

		/// <summary>
		/// Builds a two-row table, the editor above its separator line, and fits the panel to it.
		/// </summary>
		static void FitCasePromotedPanel(Control panel, Control editor, Control line, string name)
			{
			var table = CreateCaseTable(name, false, true, Padding.Empty);
			AddCaseRow(table, editor, 0, false, new Padding(0, 0, 0, 8));
			AddCaseRow(table, line, 1, false, Padding.Empty);
			FitCasePanel(panel, table);
			}

		/// <summary>
		/// Walks the control tree recursively and hooks ControlAdded, so child controls added
		/// later, such as promoted attribute editors created at runtime, also queue a layout pass
		/// when their label text or appearance changes.
		/// </summary>
		void ObserveCasePromotedContent(Control control)
			{
			control.ControlAdded += (_, e) => {
				ObserveCasePromotedContent(e.Control);
				QueueCaseEditorLayout();
				};
			if (control is LabelControl label) {
				label.TextChanged += (_, _) => QueueCaseEditorLayout();
				label.Appearance.Changed += (_, _) => QueueCaseEditorLayout();
				}
			foreach (Control child in control.Controls)
				ObserveCasePromotedContent(child);
			}

		/// <summary>
		/// Builds a label-above-editor table with the editor stretching, and records it in
		/// _caseTextTables for height measurement.
		/// </summary>
		void AddCaseTextTable(Control panel, Control label, Control editor, string name)
			{
			var table = CreateCaseTable(name, false, false, Padding.Empty);
			AddCaseRow(table, label, 0, false, new Padding(0, 0, 0, 4));
			AddCaseRow(table, editor, 1, true, Padding.Empty);
			panel.Controls.Add(table);
			_caseTextTables.Add(table);
			}

		/// <summary>
		/// Returns while the footer table is not built yet. LogicalToDeviceUnits scales by DPI, so
		/// the padding of 12 becomes 18 pixels at 144 DPI.
		/// </summary>
		void ApplyCaseFooterMetrics()
			{
			if (_caseFooterActions is null)
				return;
			formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));
			buttonOK.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
			buttonCancel.Margin = new Padding(LogicalToDeviceUnits(6), 0, 0, 0);
			variantsInfoPictureBox.Margin = new Padding(0, LogicalToDeviceUnits(6), LogicalToDeviceUnits(12), 0);
			// Re-runs the button size measurements bound in InitializeCaseEditorFooter before the
			// minimum width is recalculated from them.
			_remeasureCaseFooter?.Invoke();
			UpdateCaseFooterMinimumWidth();
			}

		/// <summary>
		/// Raises the form's minimum width so the visible footer controls always fit. Example:
		/// buttons 88 wide with a left margin of 6 count 94 each, a 120-wide web button 120 and a
		/// 16-wide icon with margin 12 counts 28, giving 336; adding 24 of panel padding and a
		/// frame of 16 gives 376, so a measured minimum width of 527 still wins.
		/// </summary>
		void UpdateCaseFooterMinimumWidth()
			{
			if (_caseFooterActions is null || !IsHandleCreated)
				return;
			var measuredMinimum = ResourceFormSize.Minimum(this, typeof(TestCaseEditForm), new Size(527, 522));
			var actionWidth = _caseFooterActions.Controls.Cast<Control>().Where(control => control.Visible).Sum(control => control.Width + control.Margin.Horizontal);
			// Width minus ClientSize.Width is the window frame, which the minimum size includes
			// but the client area does not.
			var minimumWidth = actionWidth + formBottomPanel1.Padding.Horizontal + Width - ClientSize.Width;
			var targetMinimum = new Size(Math.Max(measuredMinimum.Width, minimumWidth), measuredMinimum.Height);
			// Assigned only on change, because this runs on every layout of the footer table.
			if (MinimumSize != targetMinimum)
				MinimumSize = targetMinimum;
			}

		/// <summary>
		/// Builds the footer as a one-row table: column 0 the variant icon, column 1 the web
		/// actions button, column 2 a relative spacer that pushes OK and Cancel in columns 3 and 4
		/// to the right edge.
		/// </summary>
		private void InitializeCaseEditorFooter()
			{
			formBottomPanel1.Dock = DockStyle.Bottom;
			formBottomPanel1.AutoSize = true;
			formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			formBottomPanel1.CausesValidation = false;
			formBottomPanel1.TabIndex = 1;

			var actions = new TablePanel { Name = "caseEditorActions", Dock = DockStyle.Top, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, UseSkinIndents = false, CausesValidation = false, Margin = Padding.Empty, Padding = Padding.Empty, BackColor = Color.Transparent };
			actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1.0F));
			actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1.0F));
			actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100.0F));
			actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1.0F));
			actions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1.0F));
			actions.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1.0F));
			_caseFooterActions = actions;
			DialogTableLayout.AddCell(actions, variantsInfoPictureBox, 0, 0, Padding.Empty);
			variantsInfoPictureBox.Dock = DockStyle.None;
			variantsInfoPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			VariantInformationPicture.Configure(variantsInfoPictureBox);
			DialogTableLayout.AddCell(actions, buttonOK, 0, 3, Padding.Empty);
			DialogTableLayout.AddCell(actions, buttonCancel, 0, 4, Padding.Empty);
			InitializeCaseWebActions(actions);
			formBottomPanel1.Controls.Add(actions);
			foreach (var button in new[] { buttonOK, buttonCancel }) {
				Control control = button;
				control.Dock = DockStyle.Top;
				control.AutoSize = true;
				}
			// The measure callbacks are kept in _remeasureCaseFooter so ApplyCaseFooterMetrics can
			// repeat them after a DPI change.
			var measureActions = ResourceButtonSizes.Bind(typeof(TestCaseEditForm), new DevExpress.XtraEditors.SimpleButton[] { buttonOK, buttonCancel }, true, true);
			var measureWeb = ResourceButtonSizes.Bind(typeof(TestCaseEditForm), new DevExpress.XtraEditors.SimpleButton[] { _caseWebActionsButton }, false, false);
			_remeasureCaseFooter = () => {
				measureActions();
				measureWeb();
				};
			buttonOK.TabIndex = 1;
			buttonCancel.TabIndex = 2;
			// Focus moving to Cancel does not trigger validation, so the dialog can be cancelled
			// while an editor holds an invalid value.
			buttonCancel.CausesValidation = false;
			// Column 0 sizes to the icon, so its visibility changes the footer layout.
			variantsInfoPictureBox.VisibleChanged += (_, _) => actions.PerformLayout();
			// The content width is only known after the table has measured all rows and columns.
			actions.Layout += (_, _) => UpdateCaseFooterMinimumWidth();
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ApplyCaseFooterMetrics();
			DialogTableLayout.ConfigureDialogTabFrames(this);
			}

		/// <summary>
		/// Posts at most one measurement pass to the message queue. Requests are dropped while one
		/// is already pending, while a pass is running (its own size changes would re-trigger it),
		/// before the handle exists and before the layout is built. A pass is also skipped while
		/// the test case tab is hidden; its VisibleChanged handler queues a new one.
		/// </summary>
		void QueueCaseEditorLayout()
			{
			if (!IsHandleCreated || IsDisposed || Disposing || _caseLayoutQueued || _measuringCaseLayout || caseEditorTablePanel is null)
				return;
			_caseLayoutQueued = true;
			BeginInvoke(new Action(() => {
				_caseLayoutQueued = false;
				if (IsDisposed || Disposing || !testCaseTabPage.Visible)
					return;
				_measuringCaseLayout = true;
				try {
					MeasureCaseEditorLayout();
					}
				finally {
					_measuringCaseLayout = false;
					}
				}));
			}

		/// <summary>
		/// Sets row visibility, gives the metadata labels, promoted attributes and variant selector
		/// one shared label width, fixes the panel heights, computes the content height for
		/// scrolling and finally the splitter minimums.
		/// </summary>
		void MeasureCaseEditorLayout()
			{
			var settings = ReadCaseProjectSettings();
			_caseMetadataTable.Rows[2].Visible = settings.UseTestingTimer && settings.ShowTestCaseAdvancedFields;
			var promotedRow = caseEditorTablePanel.Rows[1];
			// The promoted row is shown only when the control does not ask to be hidden and has a
			// positive preferred height at the current width; Math.Max(1, ...) avoids asking with
			// width 0.
			promotedRow.Visible = !promotedAttributesControl.WantHide && promotedAttributesControl.GetPreferredSize(new Size(Math.Max(1, promotedAttributesGroupBox.Width), 0)).Height > 0;
			_caseTasksTable.Rows[0].Visible = ReadUseCaseVariants();
			var promotedVariantRow = _caseTasksTable.Rows[1];
			promotedVariantRow.Visible = ReadUseCaseVariants() && !promotedVariantAttributesControl.WantHide && promotedVariantAttributesControl.GetPreferredSize(new Size(Math.Max(1, promotedVariantAttributesGroupBox.Width), 0)).Height > 0;

			var metadataLabels = new[] { label1, titleLabel, estimatedDurationLabel };
			// The duration label counts toward the width only while its row is visible.
			var labelWidth = (
				from MyLabelControl label in metadataLabels
				where label != estimatedDurationLabel || _caseMetadataTable.Rows[2].Visible
				select EditorLabelAlignment.Measure(label)).Max();
			int VisibleHeight(Control panel) => panel.Visible ? panel.Height + panel.Margin.Vertical : 0;
			if (caseEditorTablePanel.Rows[1].Visible)
				labelWidth = Math.Max(labelWidth, promotedAttributesControl.PreferredLabelWidth);
			if (ReadUseCaseVariants())
				labelWidth = Math.Max(labelWidth, variantsSelectControl.PreferredLabelWidth);
			if (_caseTasksTable.Rows[1].Visible)
				labelWidth = Math.Max(labelWidth, promotedVariantAttributesControl.PreferredLabelWidth);
			// Caps the width at two fifths of the metadata table, at least 1: a 500-wide table
			// caps at 200, so a measured 230 becomes 200.
			labelWidth = Math.Min(labelWidth, Math.Max(1, _caseMetadataTable.ClientSize.Width * 2 / 5));
			foreach (var label in metadataLabels)
				EditorLabelAlignment.Fit(label, labelWidth);
			promotedAttributesControl.SharedLabelWidth = labelWidth;
			promotedVariantAttributesControl.SharedLabelWidth = labelWidth;
			variantsSelectControl.SharedLabelWidth = labelWidth;
			foreach (var label in new[] { label4, label5, label6, labelControl1 })
				EditorLabelAlignment.FitHeight(label);

			foreach (var line in new Control[] { lineUserControl1, lineUserControl2, lineUserControl3 }) {
				// The separator lines are fixed at 6 logical units, which is 9 pixels at 144 DPI.
				line.MaximumSize = line.MinimumSize = new Size(0, LogicalToDeviceUnits(6));
				}
			MeasureCasePromotedPanel(promotedAttributesGroupBox, promotedAttributesControl, lineUserControl2);
			MeasureCasePromotedPanel(promotedVariantAttributesGroupBox, promotedVariantAttributesControl, lineUserControl3);
			_caseMetadataTable.PerformLayout();
			testCaseGroupBox.Height = _caseMetadataTable.Height;

			// Minimum height per text area: label height plus label margin plus 64 logical units,
			// for example 20 + 4 + 64 = 88 at 96 DPI. Single requires each text table to hold
			// exactly one LabelControl.
			var textHeights = _caseTextTables.Select(table => table.Controls.Cast<Control>().OfType<DevExpress.XtraEditors.LabelControl>().Single()).Select(label => MeasurePreferredHeight(label) + label.Margin.Vertical + LogicalToDeviceUnits(CaseTextMinimumHeight)).ToArray();
			var splitterWidth = LogicalToDeviceUnits(6);
			// Adds the minimums of the non-collapsed areas plus one splitter for each container
			// with both panels open; three open areas of 88 and two 6-pixel splitters give 276.
			int textHeight = 0;
			if (!testCaseEditSplitContainer1.Panel1Collapsed)
				textHeight += textHeights[0];
			if (!testCaseEditSplitContainer1.Panel2Collapsed) {
				if (!testCaseEditSplitContainer2.Panel1Collapsed)
					textHeight += textHeights[1];
				if (!testCaseEditSplitContainer2.Panel2Collapsed)
					textHeight += textHeights[2];
				if (!testCaseEditSplitContainer2.Panel1Collapsed && !testCaseEditSplitContainer2.Panel2Collapsed)
					textHeight += splitterWidth;
				}
			if (!testCaseEditSplitContainer1.Panel1Collapsed && !testCaseEditSplitContainer1.Panel2Collapsed)
				textHeight += splitterWidth;
			var variantsHeight = _caseTasksTable.Rows[0].Visible ? variantsSelectControl.GetPreferredSize(new Size(Math.Max(1, variantsSelectControl.Width), 0)).Height + variantsSelectControl.Margin.Vertical : 0;
			int tasksHeight = variantsHeight + (_caseTasksTable.Rows[1].Visible ? promotedVariantAttributesGroupBox.Height + promotedVariantAttributesGroupBox.Margin.Vertical : 0) + (testCaseEditSplitContainer1.Visible ? textHeight : 0);
			// Total height: table padding, the visible metadata group, the promoted row when
			// visible, and the tasks content.
			var contentHeight = caseEditorTablePanel.Padding.Vertical + VisibleHeight(testCaseGroupBox) + (caseEditorTablePanel.Rows[1].Visible ? promotedAttributesGroupBox.Height + promotedAttributesGroupBox.Margin.Vertical : 0) + tasksHeight;
			// At least the scroll client height so the stretching row fills the view; when the
			// content is taller, AutoScrollMinSize makes the area scroll.
			caseEditorTablePanel.Height = Math.Max(_caseEditorScroll.ClientSize.Height, contentHeight);
			_caseEditorScroll.AutoScrollMinSize = new Size(0, caseEditorTablePanel.Height);
			caseEditorTablePanel.PerformLayout();
			_caseTasksTable.PerformLayout();
			// A divider only constrains two visible siblings and remains draggable beyond its own preferred height.
			var lowerMinimum = (testCaseEditSplitContainer2.Panel1Collapsed ? 0 : textHeights[1]) + (testCaseEditSplitContainer2.Panel2Collapsed ? 0 : textHeights[2]) + (!testCaseEditSplitContainer2.Panel1Collapsed && !testCaseEditSplitContainer2.Panel2Collapsed ? splitterWidth : 0);
			SetCaseSplitterMinimum(testCaseEditSplitContainer1, textHeights[0], lowerMinimum);
			SetCaseSplitterMinimum(testCaseEditSplitContainer2, textHeights[1], textHeights[2]);
			}

		/// <summary>
		/// Sizes the promoted panel to the editor's preferred height at the panel width plus the
		/// separator line and margins; Single matches the one table that FitCasePromotedPanel adds.
		/// </summary>
		private static void MeasureCasePromotedPanel(Control panel, Control editor, Control line) {
			var table = panel.Controls.OfType<TablePanel>().Single();
			table.Height = editor.GetPreferredSize(new Size(Math.Max(1, panel.ClientSize.Width), 0)).Height + editor.Margin.Vertical + line.Height + line.Margin.Vertical + table.Padding.Vertical;
			panel.Height = table.Height;
			table.PerformLayout();
			}

		static void SetCaseSplitterMinimum(SplitContainer split, int first, int second) {
			// Query the live control, because an earlier split may shrink this control before this method is called.
			split.Panel1MinSize = split.Panel2MinSize = 0;
			// With a collapsed panel or too little height the minimums stay 0; this guard also
			// keeps the Clamp range below non-empty, since Clamp throws when its minimum exceeds
			// its maximum.
			if (split.Panel1Collapsed || split.Panel2Collapsed || split.Height < first + second + split.SplitterWidth)
				return;
			// Example: height 300, minimums 88 and 88, splitter 6 give a range of 88 to 206, so a
			// distance of 250 becomes 206.
			split.SplitterDistance = Math.Clamp(split.SplitterDistance, first, split.Height - second - split.SplitterWidth);
			split.Panel1MinSize = first;
			split.Panel2MinSize = second;
			}

		/// <summary>
		/// Re-applies every DPI-dependent size: minimum form size, paddings, captured table
		/// metrics, footer metrics and splitter widths; it then queues a new layout pass.
		/// </summary>
		private void UpdateCaseEditorMetrics()
			{
			MinimumSize = ResourceFormSize.Minimum(this, typeof(TestCaseEditForm), new Size(527, 522));
			Padding = new Padding(0, LogicalToDeviceUnits(9), 0, 0);
			_caseMetrics.Apply(this);
			labelControl1.Padding = new Padding(0, LogicalToDeviceUnits(9), 0, LogicalToDeviceUnits(1));
			foreach (var page in new[] { attachmentsTabPage, bugTrackerTabPage, attributesTabPage, externalToolTabPage, informationTabPage, dependencyTabPage })
				page.Padding = new Padding(LogicalToDeviceUnits(16));
			ApplyCaseFooterMetrics();
			testCaseEditSplitContainer1.SplitterWidth = testCaseEditSplitContainer2.SplitterWidth = LogicalToDeviceUnits(6);
			VariantInformationPicture.Configure(variantsInfoPictureBox);
			QueueCaseEditorLayout();
			}

		/// <summary>
		/// With a handle the update is posted, so it runs after the current DPI change has been
		/// handled; without one it runs at once.
		/// </summary>
		protected override void OnDpiChanged(DpiChangedEventArgs e) {
			base.OnDpiChanged(e);
			if (IsHandleCreated)
				BeginInvoke(new Action(UpdateCaseEditorMetrics));
			else
				UpdateCaseEditorMetrics();
			}

		/// <summary>
		/// The order matters: size and splitter state are restored before the content is filled,
		/// InitiallyFillLists saves the caption before FillItemToControls sets the title, and the
		/// explicit title call updates caption and buttons even when setting the title text raised
		/// no TextChanged, such as for an empty new case.
		/// </summary>
		void testCaseEditForm_Load(object sender, EventArgs e) {
			if (!DesignModeHelper.IsDesignMode) {
				ResourceFormSize.ApplyStartAndMinimum(this, typeof(TestCaseEditForm),
					new Size(584, 562), new Size(527, 522), () => WinFormsPersistanceHelper.RestoreState(this));
				UpdateCaseEditorMetrics();
				CenterToParent();
				WinFormsPersistanceHelper.RestoreState(testCaseEditSplitContainer1);
				WinFormsPersistanceHelper.RestoreState(testCaseEditSplitContainer2);

				InitiallyFillLists();
				FillItemToControls();
				showHideSplitterPanels();
				titleTextBox_TextChanged(null, null);
				UpdateUI();
				}
			}

		/// <summary>
		/// Saves the window and splitter state that Load restores.
		/// </summary>
		private void testCaseEditForm_FormClosing(object sender, FormClosingEventArgs e) {
			WinFormsPersistanceHelper.SaveState(this);
			WinFormsPersistanceHelper.SaveState(testCaseEditSplitContainer1);
			WinFormsPersistanceHelper.SaveState(testCaseEditSplitContainer2);
			}

		/// <summary>
		/// If storing throws, DialogResult is reset to None so the OK button's own DialogResult
		/// does not close the dialog, and the exception is rethrown.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e) {
			try {
				FillControlsToItem();
				Close();
				}
			catch (Exception) {
				DialogResult = DialogResult.None;
				throw;
				}
			}

		private void buttonCancel_Click(object sender, EventArgs e) {
			Close();
			}

		private void testCaseEditForm_Shown(object sender, EventArgs e) {
			// The input boxes take their heights once the window has its final size.
			adjustInputBoxesHeight();
			}

		protected virtual bool ReadCaseManagedSteps(TestCaseVariant variant) => variant.HasManagedTestSteps;

		protected virtual bool ReadCaseManagedExpectedResults(TestCaseVariant variant) => variant.HasManagedExpectedResults;

		/// <summary>
		/// Managed steps or expected results are shown read-only; fillControlsToVariant then skips
		/// writing them back.
		/// </summary>
		void UpdateReusableStepsUi(TestCaseVariant variant)
			{
			var hasSteps = ReadCaseManagedSteps(variant);
			var hasResults = ReadCaseManagedExpectedResults(variant);
			testStepsDescriptionTextBox.SetReadOnly(hasSteps);
			expectedResultsDescriptionTextBox.SetReadOnly(hasResults);
			UpdateCaseWebActions();
			}

		/// <summary>
		/// Needs a stored variant. A writable case is validated and saved first, and opening stops
		/// if validation fails. The variant ID is formatted with the invariant culture, and the
		/// dialog closes with OK because the edits are already stored.
		/// </summary>
		void OpenReusableStepsInWeb()
			{
			var variant = variantsSelectControl.SelectedTestCaseVariant;
			if (!CanOpenCaseWebActions || variant is null || variant.ID <= 0)
				return;
			if (ControlsAreWritable(TestCase)) {
				if (!ValidateChildren())
					return;
				FillControlsToItem();
				}
			WebAccessOpenFromWindowsUiController.CheckOpen($"project/reusable-test-steps/composition?testCaseVariantID={variant.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
			DialogResult = DialogResult.OK;
			Close();
			}

		protected virtual void InitializeCaseTextEditor(IHtmlOrMarkdownEditor editor) => editor.Initialize(TextModuleCategory.TestCase);

		protected virtual bool ReadUseCaseVariants() => ReadCaseProjectSettings().UseTestVariants;

		/// <summary>
		/// Current project's settings; ReadCaseOwnerSettings below reads the settings of the
		/// project that owns the case, which showHideSplitterPanels uses.
		/// </summary>
		protected virtual ProjectSettings ReadCaseProjectSettings() => MainHost.Current.CurrentProject.Settings;

		protected virtual ProjectSettings ReadCaseOwnerSettings() => TestCase.Project.Settings;

		/// <summary>
		/// False when there is no current user.
		/// </summary>
		protected virtual bool ReadUseSimpleCaseDialogs() => MainHost.Current.CurrentUser?.ProjectSettings.UseSimpleDialogsWhereApplicable ?? false;

		protected virtual bool IncludeCaseBugTrackerPage() => ExtendedFormBase.CheckHideBugTrackerOnlyTabPage(bugTrackerTabPage);

		protected virtual void IncludeCaseAttributesPage() => ExtendedFormBase.CheckHideAttributesTabPage(attributesTabPage);

		protected virtual bool IncludeCaseInformationPage() => ExtendedFormBase.CheckHideInformationTabPage(informationTabPage);

		protected virtual void BindCaseInformation() => ExtendedFormBase.BindInformationsToPropertyGrid(TestCase, extendedPropertyGridControl1);

		protected virtual void StoreCaseIfEmpty() => TestCase.StoreIfEmpty();

		protected virtual void StoreCase() => TestCase.Store();

		protected virtual void StoreCaseVariant(TestCaseVariant variant) => variant.Store();

		protected virtual TestCaseVariant ReadCasePrimaryVariant() => TestCase.PrimaryVariant;

		protected virtual TestCaseVariant CreateCasePrimaryVariant() => MainHost.Current.CurrentProject.TestCaseManager.CreateNewTestCaseVariant();

		protected virtual void StoreCaseTags(string text) => TagHelper.SetTags(text, TestCase);

		protected virtual string ReadCaseTags() => TestCase.Tags.GetUserReadable();

		protected virtual string ReadCaseParentPath() => TestCase.TestUnit.VisualPath;

		protected virtual ReviewBeforeStoreResult BeforeCaseStore() => ReviewStoreHelper.HandleBeforeStore(TestCase);

		protected virtual void AfterCaseStore(ReviewBeforeStoreResult before) => ReviewStoreHelper.HandleAfterStore(TestCase, before);

		protected virtual void InitializeCaseReview() => testCaseReviewControl.Initialize(TestCase);

		protected virtual void StoreCaseReview() => testCaseReviewControl.Store();

		/// <summary>
		/// With a variant the variant's inline images folder is used, otherwise the case's.
		/// </summary>
		protected virtual string ReadCaseImagesPath(TestCaseVariant variant = null) => variant is not null
			? variant.HtmlEditorInlineImagesFolderPath.FullName : TestCase.HtmlEditorInlineImagesFolderPath.FullName;

		protected virtual string ReadCaseImagesUrl(TestCaseVariant variant = null) => variant is not null
			? MainHost.Current.DesktopResources.GetImagesUrl(variant) : MainHost.Current.DesktopResources.GetImagesUrl(TestCase);

		/// <summary>
		/// A read-only form disables every editor whatever the base writability rule allows.
		/// </summary>
		public override bool ControlsAreWritable(DBObjectBase obj) => !IsReadOnly && base.ControlsAreWritable(obj);

		/// <summary>
		/// Returns early when no case is set yet. buttonOK needs a writable case and a non-blank
		/// title, and the attachments, bug tracker, review, attribute and variant editing follow
		/// buttonOK, so a blank title disables them as well.
		/// </summary>
		public override void UpdateUI()
			{
			base.UpdateUI();
			if (TestCase is null)
				return;
			var writable = ControlsAreWritable(TestCase);
			testCaseDependencySelectControlNew.Enabled = writable;
			externalToolEditControl.Enabled = writable;
			promotedAttributesControl.IsReadOnly = promotedVariantAttributesControl.IsReadOnly = !writable;
			buttonOK.Enabled = ControlsAreWritable(TestCase) && titleTextBox.Text.Trim().Length > 0;
			attachmentsControl.AllowImport = attachmentsControl.AllowEdit = bugTrackerItemsControl.AllowEdit = buttonOK.Enabled;
			testCaseReviewControl.AllowEdit = buttonOK.Enabled;
			attributesControl.AllowNew = attributesControl.AllowEdit = buttonOK.Enabled;
			variantsSelectControl.AllowEdit = variantsSelectControl.AllowPreset = buttonOK.Enabled;
			}

		private void titleTextBox_TextChanged(object sender, EventArgs e) {
			updateTitle();
			UpdateUI();
			}

		/// <summary>
		/// Example: caption "Test case: {TestCaseTitle}", ID 42 and title "Login" become "Test
		/// case: 42 – Login" when IDs are shown; a caption without the placeholder stays unchanged.
		/// </summary>
		private void updateTitle() {
			string customTitle = titleTextBox.Text.Trim();
			if (!TestCase.IsEmpty && ReadCaseProjectSettings().ShowTestCaseIDs)
				customTitle = $"{TestCase.ID} – {customTitle}";
			Text = _initialTitle.Replace("{TestCaseTitle}", customTitle);
			}

		/// <summary>
		/// The selected variant is still the old one here, so its edits are written and stored
		/// before the switch.
		/// </summary>
		private void variantsSelectControl_SelectedIndexChanging(object sender, EventArgs e) {
			FillControlsToItem();
			}

		private void variantsSelectControl_SelectedIndexChanged(object sender, EventArgs e) {
			fillVariantToControls();
			}
		
		/// <summary>
		/// Shows the selected variant's texts. A variant counts as primary by its flag or by
		/// matching the primary's ID; without a primary the comparison is with 0, so an unstored
		/// variant with ID 0 counts as primary. Non-primary variants may fall back to the primary's
		/// text through GetTextIntelligent.
		/// </summary>
		void fillVariantToControls() {
			TestCaseVariant variant = variantsSelectControl.SelectedTestCaseVariant;
			if (variant is null)
				return;

			TestCaseVariant primaryVariant = variantsSelectControl.PrimaryTestCaseVariant;
			var s = ReadCaseProjectSettings();
			if (ReadUseCaseVariants()) {
				promotedVariantAttributesControl.ItemToEdit = variant;
				promotedVariantAttributesControl.Fill();
				}

			bool isPrimary = variant.IsPrimary
				|| variant.ID == (primaryVariant is null ? 0 : primaryVariant.ID);
			// CannotDelete is passed only when a non-primary variant showed its prerequisites
			// through the fallback.
			prerequisitesDescriptionTextBox.SetRawText(TestCaseVariantController.GetTextIntelligent(variant.PrerequisitesDescriptionRaw, primaryVariant?.PrerequisitesDescriptionRaw, !isPrimary, ref _didUseFallbackOnGetPrerequisites), ReadCaseImagesPath(variant), ReadCaseImagesUrl(variant), ImagesFolderPathPlaceHolderUsage.Use, _didUseFallbackOnGetPrerequisites && !isPrimary ? OldImagesDeletion.CannotDelete : OldImagesDeletion.CanDelete);
			var hasSteps = ReadCaseManagedSteps(variant);
			var hasResults = ReadCaseManagedExpectedResults(variant);
			// The flags start as the managed state; for a managed text the Effective text is shown
			// and GetTextIntelligent is not called, so the flag keeps that value.
			_didUseFallbackOnGetExpectedResults = hasResults;
			_didUseFallbackOnGetTestSteps = hasSteps;
			expectedResultsDescriptionTextBox.SetRawText(hasResults ? variant.EffectiveExpectedResultsDescriptionRaw
				: TestCaseVariantController.GetTextIntelligent(variant.ExpectedResultsDescriptionRaw, primaryVariant?.ExpectedResultsDescriptionRaw, !isPrimary, ref _didUseFallbackOnGetExpectedResults),
				ReadCaseImagesPath(variant), ReadCaseImagesUrl(variant), ImagesFolderPathPlaceHolderUsage.Use, !hasResults && (isPrimary || !_didUseFallbackOnGetExpectedResults) ? OldImagesDeletion.CanDelete : OldImagesDeletion.CanDelete);
			testStepsDescriptionTextBox.SetRawText(hasSteps ? variant.EffectiveTestStepsDescriptionRaw
				: TestCaseVariantController.GetTextIntelligent(variant.TestStepsDescriptionRaw, primaryVariant?.TestStepsDescriptionRaw, !isPrimary, ref _didUseFallbackOnGetTestSteps),
				ReadCaseImagesPath(variant), ReadCaseImagesUrl(variant), ImagesFolderPathPlaceHolderUsage.Use, !hasSteps && (isPrimary || !_didUseFallbackOnGetTestSteps) ? OldImagesDeletion.CanDelete : OldImagesDeletion.CanDelete);
			UpdateReusableStepsUi(variant);
			}

		/// <summary>
		/// Reads the editors back into the selected variant. Non-primary variants pass the
		/// primary's text to SetTextIntelligent, the primary passes null, and managed steps or
		/// results are not overwritten. The variant is then queued for FillControlsToItem to store.
		/// </summary>
		void fillControlsToVariant() {
			TestCaseVariant variant = variantsSelectControl.SelectedTestCaseVariant;
			if (variant is null)
				return;

			TestCaseVariant primaryVariant = variantsSelectControl.PrimaryTestCaseVariant;
			var s = ReadCaseProjectSettings();
			if (ReadUseCaseVariants()) {
				promotedVariantAttributesControl.Store();
				}

			bool isPrimary = variant.IsPrimary
				|| variant.ID == (primaryVariant is null ? 0 : primaryVariant.ID);
			variant.PrerequisitesDescriptionRaw = TestCaseVariantController.SetTextIntelligent(
				prerequisitesDescriptionTextBox.GetRawText(ReadCaseImagesPath(variant), ImagesFolderPathPlaceHolderUsage.Use, _didUseFallbackOnGetPrerequisites ? OldImagesDeletion.CanDelete : OldImagesDeletion.CanDelete),
				isPrimary ? null : primaryVariant?.PrerequisitesDescriptionRaw);
			if (!ReadCaseManagedExpectedResults(variant))
				variant.ExpectedResultsDescriptionRaw = TestCaseVariantController.SetTextIntelligent(
					expectedResultsDescriptionTextBox.GetRawText(ReadCaseImagesPath(variant), ImagesFolderPathPlaceHolderUsage.Use, _didUseFallbackOnGetExpectedResults ? OldImagesDeletion.CanDelete : OldImagesDeletion.CanDelete),
					isPrimary ? null : primaryVariant?.ExpectedResultsDescriptionRaw);
			if (!ReadCaseManagedSteps(variant))
				variant.TestStepsDescriptionRaw = TestCaseVariantController.SetTextIntelligent(
					testStepsDescriptionTextBox.GetRawText(ReadCaseImagesPath(variant), ImagesFolderPathPlaceHolderUsage.Use, _didUseFallbackOnGetTestSteps ? OldImagesDeletion.CanDelete : OldImagesDeletion.CanDelete),
					isPrimary ? null : primaryVariant?.TestStepsDescriptionRaw);
			_variantsToStore.Add(variant);
			}

		private void variantsInfoPictureBox_Click(object sender, EventArgs e) {
			using GenericPropertyInformationForm form = new GenericPropertyInformationForm();
			// Shows the selected variant, or the case itself when no variant is selected.
			form.Initialize((IPropertyGridInformationProvider)variantsSelectControl.SelectedTestCaseVariant ?? TestCase);
			form.ShowDialog(this);
			}

		/// <summary>
		/// Quick and unsaved cases get no baseline; a null baseline leaves the revision ID empty.
		/// </summary>
		protected virtual void ReadCaseRevision() {
			if (TestCase.IsQuick || TestCase.ID <= 0) return;
			var user = MainHost.Current.CurrentUser;
			_caseRevisionID = TestCaseVersionService.EnsureBaseline(TestCase, user)?.ID ?? "";
			UpdateCaseWebActions();
			}

		/// <summary>
		/// Quick cases get no scope, which is why every caller uses null-conditional calls. The
		/// change is based on the last known revision ID.
		/// </summary>
		protected virtual TestCaseVersionChangeScope BeginCaseVersionChange() => TestCase.IsQuick ? null
			: TestCaseVersionService.BeginChange(TestCase, MainHost.Current.CurrentUser, _caseRevisionID);

		/// <summary>
		/// The attachments, attributes, variants and dependencies controls store some changes at once, without
		/// the OK button. Routing those changes through here gives each its own version-change
		/// scope, with the same revision bookkeeping as FillControlsToItem.
		/// </summary>
		void PerformCaseImmediateMutation(Action action) {
			// Same scope, completion and revision bookkeeping as FillControlsToItem, but around a
			// single child-control change.
			using var scope = BeginCaseVersionChange();
			action();
			scope?.Complete();
			_caseRevisionID = scope?.Revision?.ID ?? _caseRevisionID;
			}

		/// <summary>
		/// Like OpenReusableStepsInWeb: saves a writable case after validation, opens the case's
		/// version list and closes with OK.
		/// </summary>
		void OpenCaseHistoryInWeb() {
			if (!CanOpenCaseWebActions) return;
			if (ControlsAreWritable(TestCase)) {
				if (!ValidateChildren()) return;
				FillControlsToItem();
				}
			WebAccessOpenFromWindowsUiController.CheckOpen("project/test-case-versions?testCaseID=" + TestCase.ID);
			DialogResult = DialogResult.OK;
			Close();
			}

		private void adjustInputBoxesHeight() => QueueCaseEditorLayout();

		/// <summary>
		/// A SplitContainer never keeps both panels collapsed, so all four flags are cleared first.
		/// Example with only steps shown: the outer upper panel collapses, the outer lower panel
		/// stays, and the inner lower panel collapses because results are off. With no box shown
		/// the container is hidden.
		/// </summary>
		private void showHideSplitterPanels() {
			var ps = ReadCaseOwnerSettings();
			bool showPre = ps.ShowTestCasePrerequisitesInputBox;
			bool showSteps = ps.ShowTestCaseStepsInputBox;
			bool showExpRes = ps.ShowTestCaseExpectedResultsInputBox;
			testCaseEditSplitContainer1.SuspendLayout();
			testCaseEditSplitContainer2.SuspendLayout();
			try {
				testCaseEditSplitContainer1.Panel1Collapsed = false;
				testCaseEditSplitContainer1.Panel2Collapsed = false;
				testCaseEditSplitContainer2.Panel1Collapsed = false;
				testCaseEditSplitContainer2.Panel2Collapsed = false;
				testCaseEditSplitContainer1.Visible = showPre | showSteps | showExpRes;
				testCaseEditSplitContainer1.Panel1Collapsed = !showPre;
				testCaseEditSplitContainer1.Panel2Collapsed = showPre && !showSteps && !showExpRes;
				testCaseEditSplitContainer2.Panel1Collapsed = !showSteps;
				testCaseEditSplitContainer2.Panel2Collapsed = showSteps && !showExpRes;
				}
			finally {
				testCaseEditSplitContainer2.ResumeLayout(true);
				testCaseEditSplitContainer1.ResumeLayout(true);
				}
			QueueCaseEditorLayout();
			}

		/// <summary>
		/// Web actions need a stored, non-quick case whose project enables web links.
		/// </summary>
		bool CanOpenCaseWebActions => !TestCase.IsQuick && TestCase.ID > 0
			&& TestCase.Project.Settings.ShowWindowsWebLinks;

		/// <summary>
		/// The popup belongs to components and is disposed with the form. Its BeforePopup refreshes
		/// the items and cancels while the button is hidden. The button starts hidden until
		/// UpdateCaseWebActions shows it.
		/// </summary>
		void InitializeCaseWebActions(TablePanel actions) {
			var popup = new PopupMenu(components) { Manager = barManager };
			_caseHistoryWebItem = new DevExpress.XtraBars.BarButtonItem(barManager,
				Properties.Resources.ResourceManager.GetString("TestCaseVersionHistoryWeb", Properties.Resources.Culture));
			_caseHistoryWebItem.ItemClick += (_, _) => OpenCaseHistoryInWeb();
			_reusableStepsWebItem = new DevExpress.XtraBars.BarButtonItem(barManager, "");
			_reusableStepsWebItem.ItemClick += (_, _) => OpenReusableStepsInWeb();
			popup.ItemLinks.Add(_caseHistoryWebItem);
			popup.ItemLinks.Add(_reusableStepsWebItem);
			popup.BeforePopup += (_, e) => {
				UpdateCaseWebActions();
				e.Cancel = !_caseWebActionsButton.Visible;
				};
			_caseWebActionsButton = new MyDropDownButton {
				Name = "caseWebActionsButton",
				Text = CaseWebActionTexts.GetString("OpenInWeb"),
				AccessibleName = CaseWebActionTexts.GetString("OpenInWeb"),
				ActAsDropDown = true,
				DropDownControl = popup,
				MenuManager = barManager,
				Dock = DockStyle.Top,
				TabIndex = 0,
				TabStop = true,
				CausesValidation = false,
				Visible = false,
				};
			DialogTableLayout.AddCell(actions, _caseWebActionsButton, 0, 1, Padding.Empty);
			}

		/// <summary>
		/// Returns before the footer exists. The steps item says save-and-open or open depending on
		/// writability, and it is shown only for a stored selected variant.
		/// </summary>
		void UpdateCaseWebActions() {
			if (_caseWebActionsButton is null)
				return;
			_caseWebActionsButton.Visible = CanOpenCaseWebActions;
			_reusableStepsWebItem.Caption = ReusableStepsWindowsUi.Text(ControlsAreWritable(TestCase) ? "ReusableStepsSaveAndOpen" : "ReusableStepsOpen");
			_reusableStepsWebItem.Visibility = CanOpenCaseWebActions && variantsSelectControl.SelectedTestCaseVariant is { ID: > 0 }
				? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
			}

		/// <summary>
		/// Preferred height at the control's current width, with at least 1 as the width limit.
		/// </summary>
		internal static int MeasurePreferredHeight(Control control) =>
			control.GetPreferredSize(new Size(Math.Max(1, control.Width), 0)).Height;

		MyDropDownButton _caseWebActionsButton;
		DevExpress.XtraBars.BarButtonItem _caseHistoryWebItem;
		DevExpress.XtraBars.BarButtonItem _reusableStepsWebItem;
		/// <summary>
		/// Null until InitializeCaseEditorLayout and InitializeCaseEditorFooter create them;
		/// _caseFooterActions being null makes the footer metric methods return early.
		/// </summary>
		TablePanel _caseMetadataTable, _caseTasksTable, _caseFooterActions;
		Action _remeasureCaseFooter;
		/// <summary>
		/// Logical units added to each text label's height for the minimum height of its editor
		/// area.
		/// </summary>
		const int CaseTextMinimumHeight = 64;
		/// <summary>
		/// _caseLayoutQueued marks a posted but unfinished pass; _measuringCaseLayout is set while
		/// a pass runs.
		/// </summary>
		bool _caseLayoutQueued, _measuringCaseLayout;
		/// <summary>
		/// Base revision for the next version-change scope; empty when no baseline exists.
		/// </summary>
		string _caseRevisionID;
		/// <summary>
		/// Texts for the web actions button, read from a separate resource set in this assembly.
		/// </summary>
		static readonly System.Resources.ResourceManager CaseWebActionTexts = new("SybeNix.Main.TestUnitsAndCases.TestCases.TestCaseWebActionsResources",
			typeof(TestCaseEditForm).Assembly);
		}
	}
