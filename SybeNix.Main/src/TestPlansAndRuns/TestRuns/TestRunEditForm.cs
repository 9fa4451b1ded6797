/*
 * Edits one test run in a modal dialog. The constructor builds the designer controls and snapshots
 * the tab pages, then rebuilds the run tab as nested DevExpress TablePanels inside a scrolling
 * host. Load, or a later TestRun assignment, binds the run through InitiallyFillLists and
 * FillItemToControls. Save and the child-creation hooks copy the controls back through
 * FillControlsToItem inside a RunOperation scope. UpdateUI derives every enabled state from
 * _runReady, _runOperationInProgress and writability, and deferred measuring passes turn live
 * control sizes into the form's MinimumSize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using ExtendedControlsLibrary;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.AppHost;
using SybeNix.Main.Modules;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.WebAccess;

#nullable disable



namespace SybeNix.Main.TestPlansAndRuns.TestRuns
{
	/// <summary>
	/// Summary description for TestRunEditForm.
	/// </summary>
	public class TestRunEditForm : ExtendedFormBase
	{
		/// <summary>
		/// Backing store of TestRun; its setter rejects null, so once assigned this is never reset
		/// to null.
		/// </summary>
		private TestRun _testRun;
		/// <summary>
		/// Every designer tab page in designer order, captured once in the constructor;
		/// BindRunEditor restores this full set on each bind, and Dispose releases any page still
		/// outside the tab control.
		/// </summary>
		private global::DevExpress.XtraTab.XtraTabPage[] _runPages;
		/// <summary>
		/// True only after a bind finished without throwing; UpdateUI keeps every editor and Save
		/// disabled while it is false, and FillControlsToItem refuses to write.
		/// </summary>
		private bool _runReady;
		/// <summary>
		/// Set for the duration of BindRunEditor; UpdateUI returns early while it is set, and the
		/// TestRun setter throws.
		/// </summary>
		private bool _loadingRun;
		/// <summary>
		/// Set by BeginRunOperation and cleared by RunOperation.Dispose; while set, closing is
		/// cancelled, rebinding throws and UpdateUI disables OK, Cancel and the tab control.
		/// </summary>
		private bool _runOperationInProgress;
		/// <summary>
		/// Cached provider answer, refreshed on each bind and after each configuration attempt;
		/// UpdateUI combines it with writability to enable the configure button.
		/// </summary>
		private bool _runBugTrackerConfigurable;

		/// <summary>
		/// Scope object returned by BeginRunOperation; because callers wrap it in using, the flag
		/// is cleared and the enabled state is recomputed even when the guarded work throws, and
		/// UpdateUI is skipped once the form is disposed.
		/// </summary>
		private sealed class RunOperation : IDisposable
		{
			private TestRunEditForm _owner;
			public RunOperation(TestRunEditForm form) { _owner = form; }
			public void Dispose() { _owner._runOperationInProgress = false; if (!_owner.IsDisposed) _owner.UpdateUI(); }
		}

		/// <summary>
		/// Designer container; barManager is registered with it, so disposing it releases the bar
		/// manager.
		/// </summary>
		private IContainer components;

		#region IOC

		// START IOC
#pragma warning disable 1591

		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label6;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label5;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonConfigureBugTracker;
		private Attachments.AttachmentsControl attachmentsControl;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label7;
		private SybeNix.Main.Attributes.AttributesControl attributesControl;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage testRunTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage3;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
		private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit environmentComboBox;
		/// <summary>
		/// Populated with the TestRunState values in FillItemToControls before its selection is
		/// set.
		/// </summary>
		private EnumComboBox stateComboBox;
		private ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit dateFinishedDateTimePicker;
		private ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit dateStartedDateTimePicker;
		private ExtendedPropertyGridControl extendedPropertyGridControl1;
		/// <summary>
		/// Read-only in the designer; FillItemToControls fills both validity pickers, but
		/// FillControlsToItem never reads them back.
		/// </summary>
		private ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit validUntilDateEdit;
		private ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit validFromDateEdit;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl promotedAttributesGroupBox;
		private LineUserControl lineUserControl1;
		private PromotedAttributesControl promotedAttributesControl;
		/// <summary>
		/// Root table of the run tab: row 0 holds the fields, row 1 the promoted block, rows 2 and
		/// 3 the release review hint and button; MeasureRunEditorLayout and
		/// UpdateReleaseReviewVisibility address these rows by index.
		/// </summary>
		private global::DevExpress.Utils.Layout.TablePanel runEditorTablePanel;
		private global::DevExpress.XtraBars.BarManager barManager;
		private global::DevExpress.XtraBars.BarDockControl barDockControlTop;
		private global::DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private global::DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private global::DevExpress.XtraBars.BarDockControl barDockControlRight;
		private global::DevExpress.XtraBars.BarButtonItem buttonMenuImport;
		private global::DevExpress.XtraBars.BarButtonItem buttonMenuLink;
		private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl bugTrackerInfosLabel;
		/// <summary>
		/// Scrolling viewport around runEditorTablePanel; its AutoScrollMinSize is set from the
		/// root table's measured height.
		/// </summary>
		private global::DevExpress.XtraEditors.XtraScrollableControl _runScroll;
		private global::DevExpress.Utils.Layout.TablePanel _runFieldsTable;
		private global::DevExpress.Utils.Layout.TablePanel _runPromotedTable;
		/// <summary>
		/// Ensures at most one deferred layout pass is pending at a time.
		/// </summary>
		private bool _runLayoutQueued;
		/// <summary>
		/// True while MeasureRunEditorLayout runs, so size changes it causes itself do not queue
		/// yet another pass.
		/// </summary>
		private bool _measuringRunLayout;
		/// <summary>
		/// Both release review fields stay null until InitializeReleaseReviewEntry runs, which is
		/// why RunEditorButtons and UpdateReleaseReviewVisibility check for null.
		/// </summary>
		private global::DevExpress.XtraEditors.SimpleButton _releaseReviewWebButton;
		private global::DevExpress.XtraEditors.LabelControl _releaseReviewHint;
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestRunEditForm));
            this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.attachmentsControl = this.CreateRunAttachments();
            this.buttonConfigureBugTracker = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.attributesControl = this.CreateRunAttributes();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.testRunTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.promotedAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.promotedAttributesControl = this.CreateRunPromotedAttributes();
            this.validUntilDateEdit = new ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit();
            this.validFromDateEdit = new ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit();
            this.dateFinishedDateTimePicker = new ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit();
            this.dateStartedDateTimePicker = new ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit();
            this.stateComboBox = new SybeNix.Main.Helper.ExtendedControl.EnumComboBox();
            this.environmentComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.xtraTabPage3 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.bugTrackerInfosLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.extendedPropertyGridControl1 = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.barManager = new global::DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new global::DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new global::DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new global::DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new global::DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new global::DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new global::DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.testRunTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).BeginInit();
            this.promotedAttributesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validUntilDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validUntilDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validFromDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validFromDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateFinishedDateTimePicker.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateFinishedDateTimePicker.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStartedDateTimePicker.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStartedDateTimePicker.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.environmentComboBox.Properties)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            this.xtraTabPage3.SuspendLayout();
            this.attributesTabPage.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleTextBox
            // 
            resources.ApplyResources(this.titleTextBox, "titleTextBox");
            this.titleTextBox.Bold = false;
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
            this.titleTextBox.Properties.Appearance.Options.UseFont = true;
            this.titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
            this.titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
            this.titleTextBox.Properties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.titleTextBox.TextChanged += new System.EventHandler(this.titleTextBox_TextChanged);
            // 
            // label6
            // 
            this.label6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label6.Appearance.Font")));
            this.label6.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            this.label5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label5.Appearance.Font")));
            this.label5.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label1
            // 
            this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            this.label1.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label7
            // 
            this.label7.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label7.Appearance.Font")));
            this.label7.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label2
            // 
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // attachmentsControl
            // 
            this.attachmentsControl.AllowEdit = true;
            this.attachmentsControl.AllowImport = true;
            this.attachmentsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsControl.Appearance.Font")));
            this.attachmentsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.attachmentsControl, "attachmentsControl");
            this.attachmentsControl.Name = "attachmentsControl";
            // 
            // buttonConfigureBugTracker
            // 
            this.buttonConfigureBugTracker.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonConfigureBugTracker.Appearance.Font")));
            this.buttonConfigureBugTracker.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.buttonConfigureBugTracker, "buttonConfigureBugTracker");
            this.buttonConfigureBugTracker.Name = "buttonConfigureBugTracker";
            this.buttonConfigureBugTracker.WantDrawFocusRectangle = true;
            this.buttonConfigureBugTracker.Click += new System.EventHandler(this.buttonConfigureBugTracker_Click);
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
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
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
            // xtraTabControl1
            // 
            this.xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
            this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.testRunTabPage;
            this.xtraTabControl1.TabPages.AddRange(new global::DevExpress.XtraTab.XtraTabPage[] {
            this.testRunTabPage,
            this.xtraTabPage2,
            this.xtraTabPage3,
            this.attributesTabPage,
            this.informationTabPage});
            // 
            // testRunTabPage
            // 
            this.testRunTabPage.Controls.Add(this.promotedAttributesGroupBox);
            this.testRunTabPage.Controls.Add(this.validUntilDateEdit);
            this.testRunTabPage.Controls.Add(this.validFromDateEdit);
            this.testRunTabPage.Controls.Add(this.dateFinishedDateTimePicker);
            this.testRunTabPage.Controls.Add(this.dateStartedDateTimePicker);
            this.testRunTabPage.Controls.Add(this.stateComboBox);
            this.testRunTabPage.Controls.Add(this.environmentComboBox);
            this.testRunTabPage.Controls.Add(this.label2);
            this.testRunTabPage.Controls.Add(this.label7);
            this.testRunTabPage.Controls.Add(this.titleTextBox);
            this.testRunTabPage.Controls.Add(this.labelControl2);
            this.testRunTabPage.Controls.Add(this.label1);
            this.testRunTabPage.Controls.Add(this.labelControl1);
            this.testRunTabPage.Controls.Add(this.label6);
            this.testRunTabPage.Controls.Add(this.label5);
            this.testRunTabPage.Name = "testRunTabPage";
            resources.ApplyResources(this.testRunTabPage, "testRunTabPage");
            // 
            // promotedAttributesGroupBox
            // 
            resources.ApplyResources(this.promotedAttributesGroupBox, "promotedAttributesGroupBox");
            this.promotedAttributesGroupBox.BorderStyle = global::DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.promotedAttributesGroupBox.Controls.Add(this.lineUserControl1);
            this.promotedAttributesGroupBox.Controls.Add(this.promotedAttributesControl);
            this.promotedAttributesGroupBox.Name = "promotedAttributesGroupBox";
            // 
            // lineUserControl1
            // 
            this.lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
            this.lineUserControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.lineUserControl1, "lineUserControl1");
            this.lineUserControl1.Name = "lineUserControl1";
            this.lineUserControl1.TabStop = false;
            // 
            // promotedAttributesControl
            // 
            resources.ApplyResources(this.promotedAttributesControl, "promotedAttributesControl");
            this.promotedAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedAttributesControl.Appearance.Font")));
            this.promotedAttributesControl.Appearance.Options.UseFont = true;
            this.promotedAttributesControl.ItemToEdit = null;
            this.promotedAttributesControl.Name = "promotedAttributesControl";
            // 
            // validUntilDateEdit
            // 
            resources.ApplyResources(this.validUntilDateEdit, "validUntilDateEdit");
            this.validUntilDateEdit.Name = "validUntilDateEdit";
            this.validUntilDateEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("validUntilDateEdit.Properties.Appearance.Font")));
            this.validUntilDateEdit.Properties.Appearance.Options.UseFont = true;
            this.validUntilDateEdit.Properties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton(((global::DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("validUntilDateEdit.Properties.Buttons"))))});
            this.validUntilDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton()});
            this.validUntilDateEdit.Properties.CalendarTimeProperties.NullValuePrompt = resources.GetString("validUntilDateEdit.Properties.CalendarTimeProperties.NullValuePrompt");
            this.validUntilDateEdit.Properties.CalendarTimeProperties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.validUntilDateEdit.Properties.NullValuePrompt = resources.GetString("validUntilDateEdit.Properties.NullValuePrompt");
            this.validUntilDateEdit.Properties.ReadOnly = true;
            this.validUntilDateEdit.Properties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // validFromDateEdit
            // 
            resources.ApplyResources(this.validFromDateEdit, "validFromDateEdit");
            this.validFromDateEdit.Name = "validFromDateEdit";
            this.validFromDateEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("validFromDateEdit.Properties.Appearance.Font")));
            this.validFromDateEdit.Properties.Appearance.Options.UseFont = true;
            this.validFromDateEdit.Properties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton(((global::DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("validFromDateEdit.Properties.Buttons"))))});
            this.validFromDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton()});
            this.validFromDateEdit.Properties.CalendarTimeProperties.NullValuePrompt = resources.GetString("validFromDateEdit.Properties.CalendarTimeProperties.NullValuePrompt");
            this.validFromDateEdit.Properties.CalendarTimeProperties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.validFromDateEdit.Properties.NullValuePrompt = resources.GetString("validFromDateEdit.Properties.NullValuePrompt");
            this.validFromDateEdit.Properties.ReadOnly = true;
            this.validFromDateEdit.Properties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // dateFinishedDateTimePicker
            // 
            resources.ApplyResources(this.dateFinishedDateTimePicker, "dateFinishedDateTimePicker");
            this.dateFinishedDateTimePicker.Name = "dateFinishedDateTimePicker";
            this.dateFinishedDateTimePicker.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("dateFinishedDateTimePicker.Properties.Appearance.Font")));
            this.dateFinishedDateTimePicker.Properties.Appearance.Options.UseFont = true;
            this.dateFinishedDateTimePicker.Properties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton(((global::DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("dateFinishedDateTimePicker.Properties.Buttons"))))});
            this.dateFinishedDateTimePicker.Properties.CalendarTimeProperties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton()});
            this.dateFinishedDateTimePicker.Properties.CalendarTimeProperties.NullValuePrompt = resources.GetString("dateFinishedDateTimePicker.Properties.CalendarTimeProperties.NullValuePrompt");
            this.dateFinishedDateTimePicker.Properties.CalendarTimeProperties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.dateFinishedDateTimePicker.Properties.NullValuePrompt = resources.GetString("dateFinishedDateTimePicker.Properties.NullValuePrompt");
            this.dateFinishedDateTimePicker.Properties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // dateStartedDateTimePicker
            // 
            resources.ApplyResources(this.dateStartedDateTimePicker, "dateStartedDateTimePicker");
            this.dateStartedDateTimePicker.Name = "dateStartedDateTimePicker";
            this.dateStartedDateTimePicker.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("dateStartedDateTimePicker.Properties.Appearance.Font")));
            this.dateStartedDateTimePicker.Properties.Appearance.Options.UseFont = true;
            this.dateStartedDateTimePicker.Properties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton(((global::DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("dateStartedDateTimePicker.Properties.Buttons"))))});
            this.dateStartedDateTimePicker.Properties.CalendarTimeProperties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton()});
            this.dateStartedDateTimePicker.Properties.CalendarTimeProperties.NullValuePrompt = resources.GetString("dateStartedDateTimePicker.Properties.CalendarTimeProperties.NullValuePrompt");
            this.dateStartedDateTimePicker.Properties.CalendarTimeProperties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.dateStartedDateTimePicker.Properties.NullValuePrompt = resources.GetString("dateStartedDateTimePicker.Properties.NullValuePrompt");
            this.dateStartedDateTimePicker.Properties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // stateComboBox
            // 
            this.stateComboBox.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("stateComboBox.Appearance.Font")));
            this.stateComboBox.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.stateComboBox, "stateComboBox");
            this.stateComboBox.Name = "stateComboBox";
            this.stateComboBox.SelectedIndex = -1;
            // 
            // environmentComboBox
            // 
            resources.ApplyResources(this.environmentComboBox, "environmentComboBox");
            this.environmentComboBox.Name = "environmentComboBox";
            this.environmentComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("environmentComboBox.Properties.Appearance.Font")));
            this.environmentComboBox.Properties.Appearance.Options.UseFont = true;
            this.environmentComboBox.Properties.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[] {
            new global::DevExpress.XtraEditors.Controls.EditorButton(((global::DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("environmentComboBox.Properties.Buttons"))))});
            this.environmentComboBox.Properties.DropDownRows = 20;
            this.environmentComboBox.Properties.NullValuePrompt = resources.GetString("environmentComboBox.Properties.NullValuePrompt");
            this.environmentComboBox.Properties.ShowNullValuePrompt = global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | global::DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.environmentComboBox.Properties.TextEditStyle = global::DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            this.labelControl2.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.labelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.attachmentsControl);
            this.xtraTabPage2.Name = "xtraTabPage2";
            resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
            // 
            // xtraTabPage3
            // 
            this.xtraTabPage3.Controls.Add(this.bugTrackerInfosLabel);
            this.xtraTabPage3.Controls.Add(this.buttonConfigureBugTracker);
            this.xtraTabPage3.Name = "xtraTabPage3";
            resources.ApplyResources(this.xtraTabPage3, "xtraTabPage3");
            // 
            // bugTrackerInfosLabel
            // 
            resources.ApplyResources(this.bugTrackerInfosLabel, "bugTrackerInfosLabel");
            this.bugTrackerInfosLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerInfosLabel.Appearance.Font")));
            this.bugTrackerInfosLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.bugTrackerInfosLabel.Appearance.Options.UseFont = true;
            this.bugTrackerInfosLabel.Appearance.Options.UseForeColor = true;
            this.bugTrackerInfosLabel.Appearance.Options.UseTextOptions = true;
            this.bugTrackerInfosLabel.Appearance.TextOptions.VAlignment = global::DevExpress.Utils.VertAlignment.Top;
            this.bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.bugTrackerInfosLabel.Name = "bugTrackerInfosLabel";
            // 
            // attributesTabPage
            // 
            this.attributesTabPage.Controls.Add(this.attributesControl);
            this.attributesTabPage.Name = "attributesTabPage";
            resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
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
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new global::DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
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
            // formBottomPanel1
            // 
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // TestRunEditForm
            // 
            this.AcceptButton = this.buttonOK;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestRunEditForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TestRunEditForm_FormClosing);
            this.Load += new System.EventHandler(this.TestRunEditForm_Load);
            this.Shown += new System.EventHandler(this.TestRunEditForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.testRunTabPage.ResumeLayout(false);
            this.testRunTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).EndInit();
            this.promotedAttributesGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.validUntilDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validUntilDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validFromDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validFromDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateFinishedDateTimePicker.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateFinishedDateTimePicker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStartedDateTimePicker.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStartedDateTimePicker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.environmentComboBox.Properties)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            this.xtraTabPage3.ResumeLayout(false);
            this.attributesTabPage.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		#region Extension points

		/// <summary>Creates the visual attachment management control of this reusable run editor.</summary>
		protected virtual AttachmentsControl CreateRunAttachments() { return new AttachmentsControl(); }

		/// <summary>Creates the visual automatic-attribute control of this reusable run editor.</summary>
		protected virtual AttributesControl CreateRunAttributes() { return new AttributesControl(); }

		/// <summary>Creates the visual promoted-attribute control of this reusable run editor.</summary>
		protected virtual PromotedAttributesControl CreateRunPromotedAttributes() { return new PromotedAttributesControl(); }

		/// <summary>Converts the embedded vertical designer arrangement into a responsive panel hierarchy.</summary>
		private void InitializeRunEditorLayout()
		{
			// Clear the designer padding of the form and its pages.
			Padding = Padding.Empty;
			// The tab control fills whatever the footer added below by DialogTableLayout.AddFooter
			// leaves free.
			xtraTabControl1.Dock = DockStyle.Fill;
			xtraTabControl1.TabIndex = 0;
			foreach (XtraTabPage page in xtraTabControl1.TabPages) page.Padding = Padding.Empty;

			_runScroll = new DevExpress.XtraEditors.XtraScrollableControl { Name = "runEditorScroll", Dock = DockStyle.Fill, AutoScroll = true };
			testRunTabPage.Controls.Add(_runScroll);
			// Top-docked and auto-sized, so its Height follows its content and can serve as the
			// scroll range.
			runEditorTablePanel = CreateRunTable("runEditorTablePanel", true, true, new Padding(19, 19, 23, 16));
			_runScroll.Controls.Add(runEditorTablePanel);
			_runFieldsTable = CreateRunTable("runFieldsTable", true, true, Padding.Empty);
			// CreateRunTable always adds one relative column; it is replaced here by five.
			_runFieldsTable.Columns.Clear();
			// Two responsive pairs: title spans its pair; labels and date controls share theirs.
			_runFieldsTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
			// The three relative columns split the width left after the auto-size label columns as
			// 139:139:98; with 752 px left they get 278, 278 and 196 px.
			_runFieldsTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 139));
			_runFieldsTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
			_runFieldsTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 139));
			_runFieldsTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 98));
			// One auto-size row per field line, rows 0 through 4.
			for (var i = 0; i < 5; i++) _runFieldsTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));

			// Arguments are row, column, bottom margin, span and left padding; title and
			// environment start in column 1 and span columns 1 to 4, and the 18 px bottom gap
			// after the environment separates it from the state group.
			AddRunCell(label2, 0, 0, 6); AddRunCell(titleTextBox, 0, 1, 6, 4); AddRunCell(label7, 1, 0, 18); AddRunCell(environmentComboBox, 1, 1, 18, 4);
			// A left padding of 33 puts labelControl1 at Padding(33, 3, 6, 6), spacing the second
			// label pair away from the state editor.
			AddRunCell(label1, 2, 0, 6); AddRunCell(stateComboBox, 2, 1, 6); AddRunCell(labelControl1, 2, 2, 6, 1, 33); AddRunCell(validFromDateEdit, 2, 3, 6);
			AddRunCell(label5, 3, 0, 6); AddRunCell(dateStartedDateTimePicker, 3, 1, 6); AddRunCell(labelControl2, 3, 2, 6, 1, 33); AddRunCell(validUntilDateEdit, 3, 3, 6);
			// The last line fills only the first pair; columns 2 to 4 stay empty.
			AddRunCell(label6, 4, 0, 6); AddRunCell(dateFinishedDateTimePicker, 4, 1, 6);
			// The title grows with its content; the other editors keep their automatic height.
			titleTextBox.UseContentBasedHeight = true;
			foreach (var edit in new TextEdit[] { titleTextBox, environmentComboBox, dateStartedDateTimePicker, dateFinishedDateTimePicker, validFromDateEdit, validUntilDateEdit })
				edit.Properties.AutoHeight = true;
			// Widen the environment popup to fit its items.
			environmentComboBox.QueryPopUp += (_, _) => ComboBoxLayoutHelper.FitPopupWidthToItems(environmentComboBox);
			// Added first and second, so the fields become root row 0 and the promoted group row
			// 1.
			AddRunRow(runEditorTablePanel, _runFieldsTable, false, new Padding(0, 0, 0, 10));
			AddRunRow(runEditorTablePanel, promotedAttributesGroupBox, false, Padding.Empty);
			// Must follow the two rows above so the hint and its button land in root rows 2 and 3.
			InitializeReleaseReviewEntry();
			promotedAttributesGroupBox.Padding = Padding.Empty;
			_runPromotedTable = CreateRunTable("runPromotedTable", true, true, Padding.Empty);
			promotedAttributesGroupBox.Controls.Add(_runPromotedTable);
			AddRunRow(_runPromotedTable, lineUserControl1, false, new Padding(0, 0, 0, 8));
			AddRunRow(_runPromotedTable, promotedAttributesControl, false, Padding.Empty);
			// Neither auto-sized nor top-docked, so this table fills the bug tracker page; the
			// stretched label row takes the spare height and the button row keeps its own height.
			var bugTrackerTable = CreateRunTable("runBugTrackerTable", false, false, new Padding(16));
			xtraTabPage3.Controls.Add(bugTrackerTable);
			AddRunRow(bugTrackerTable, bugTrackerInfosLabel, true, new Padding(0, 0, 0, 12));
			AddRunRow(bugTrackerTable, buttonConfigureBugTracker, false, Padding.Empty);
			// Undocked and anchored, the button keeps its own width instead of spanning the row.
			buttonConfigureBugTracker.Dock = DockStyle.None; buttonConfigureBugTracker.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			foreach (var surface in new Control[] { attachmentsControl, attributesControl, extendedPropertyGridControl1 })
			{
				surface.Dock = DockStyle.Fill;
				// Drop the designer size limits of the hosted controls.
				surface.MinimumSize = surface.MaximumSize = Size.Empty;
			}

			// Places OK and Cancel in the footer panel below the tab control.
			DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel);
			// Runs after InitializeReleaseReviewEntry, so the release review button is included
			// here.
			foreach (var button in RunEditorButtons())
			{
				button.AutoSize = true;
				// Button text follows the effective Windows font; its designer height must not cap auto-size.
				button.SizeChanged += (_, _) => QueueRunEditorLayout();
			}
			// Recursively hooks the promoted block, state box and labels so content or text
			// changes trigger a new measuring pass.
			ObserveRunContent(promotedAttributesControl);
			ObserveRunContent(stateComboBox);
			foreach (var label in new[] { label2, label7, label1, label5, label6, labelControl1, labelControl2 })
				ObserveRunContent(label);
			// Viewport, tab switch and form resizes only re-measure; font, DPI and skin changes
			// first reapply metrics, which then queue a pass.
			_runScroll.SizeChanged += (_, _) => QueueRunEditorLayout();
			xtraTabControl1.SelectedPageChanged += (_, _) => QueueRunEditorLayout();
			SizeChanged += (_, _) => QueueRunEditorLayout();
			FontChanged += (_, _) => UpdateRunEditorMetrics();
			DpiChanged += (_, _) => UpdateRunEditorMetrics();
			LookAndFeel.StyleChanged += (_, _) => UpdateRunEditorMetrics();
			// Resizable, but MeasureRunEditorLayout keeps MinimumSize large enough for the
			// content.
			FormBorderStyle = FormBorderStyle.Sizable;
			// Fonts are applied now, but no pass is queued yet because the handle does not exist;
			// Load and Shown call this again.
			UpdateRunEditorMetrics();
		}

		/// <summary>Adds one title, control or datum to its responsive table.</summary>
		private void AddRunCell(Control control, int row, int column, int bottom, int span = 1, int left = 0)
		{
			// Labels get Padding(left, 3, 6, bottom); editors get only a bottom gap, plus 1 px on
			// the right when they span several columns.
			var label = control is LabelControl;
			DialogTableLayout.AddCell(_runFieldsTable, control, row, column,
				label ? new Padding(left, 3, 6, bottom) : new Padding(0, 0, span > 1 ? 1 : 0, bottom));
			// Title and environment span the remaining columns.
			if (span > 1) _runFieldsTable.SetColumnSpan(control, span);
			// Labels use the default auto-size mode and do not wrap.
			if (control is LabelControl runLabel)
			{
				runLabel.AutoSizeMode = LabelAutoSizeMode.Default;
				runLabel.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
			}
		}

		/// <summary>Creates one resolution-independent splitter table.</summary>
		private static TablePanel CreateRunTable(string name, bool auto, bool top, Padding padding)
		{
			// auto selects grow-and-shrink auto-sizing and top selects top docking instead of
			// fill; every table starts with a single relative column.
			var table = new TablePanel();
			table.Name = name; table.AutoSize = auto; table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			table.Dock = top ? DockStyle.Top : DockStyle.Fill; table.Padding = padding; table.Margin = Padding.Empty;
			table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
			return table;
		}

		/// <summary>Adds one row holding a single control; a stretched row takes the remaining height.</summary>
		private static void AddRunRow(TablePanel table, Control control, bool stretch, Padding margin)
		{
			// New rows are appended at index Rows.Count, so row numbers follow the order of the
			// calls; a stretched row is relative and takes the leftover height, while others size
			// to their control.
			var row = table.Rows.Count; table.Rows.Add(new TablePanelRow(stretch ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize, 100));
			DialogTableLayout.AddCell(table, control, row, 0, margin);
		}

		/// <summary>Lists the buttons whose size follows the current font.</summary>
		private SimpleButton[] RunEditorButtons()
		{
			// The release review button is listed only once it exists, so callers made earlier in
			// construction skip it.
			return _releaseReviewWebButton == null
				? new SimpleButton[] { buttonOK, buttonCancel, buttonConfigureBugTracker }
				: new SimpleButton[] { buttonOK, buttonCancel, buttonConfigureBugTracker, _releaseReviewWebButton };
		}

		/// <summary>Queues a layout pass whenever hosted content changes.</summary>
		private void ObserveRunContent(Control control)
		{
			// Subscriptions are added for the control itself, for each existing child below, and
			// for any child added later, so content created after binding is watched as well.
			control.ControlAdded += (_, args) => { ObserveRunContent(args.Control); QueueRunEditorLayout(); };
			control.ControlRemoved += (_, _) => QueueRunEditorLayout();
			control.SizeChanged += (_, _) => QueueRunEditorLayout();
			control.VisibleChanged += (_, _) => QueueRunEditorLayout();
			// Appearance changes of editors and label text changes can alter preferred heights, so
			// they also queue a pass.
			if (control is DevExpress.XtraEditors.BaseEdit edit) edit.Properties.Appearance.Changed += (_, _) => QueueRunEditorLayout();
			if (control is LabelControl label)
			{
				label.TextChanged += (_, _) => QueueRunEditorLayout();
				label.Appearance.Changed += (_, _) => QueueRunEditorLayout();
			}
			foreach (Control child in control.Controls) ObserveRunContent(child);
		}

		/// <summary>Applies the live font to labels, editors and buttons and sizes the buttons for the DPI.</summary>
		private void UpdateRunEditorMetrics()
		{
			// Returns until InitializeRunEditorLayout has built the root table.
			if (runEditorTablePanel == null) return;
			// Labels get the live form font and the dialog text color explicitly rather than
			// inheriting them.
			foreach (var label in new[] { label2, label7, label1, label5, label6, labelControl1, labelControl2, bugTrackerInfosLabel })
			{
				label.Font = Font;
				label.Appearance.Font = Font;
				label.Appearance.Options.UseFont = true;
				label.Appearance.ForeColor = ExtendedControlsLibrary.Skinning.GarravioSkinHelper.DialogTextColor;
				label.Appearance.Options.UseForeColor = true;
			}
			// The release review hint only takes the dialog text color, not the form font.
			if (_releaseReviewHint != null)
			{
				_releaseReviewHint.Appearance.ForeColor = ExtendedControlsLibrary.Skinning.GarravioSkinHelper.DialogTextColor;
				_releaseReviewHint.Appearance.Options.UseForeColor = true;
			}
			// Only editors inside the fields table are updated here; the promoted block and the
			// tab surfaces receive the font directly below.
			foreach (var edit in RunDescendants(_runFieldsTable).OfType<DevExpress.XtraEditors.BaseEdit>())
			{
				edit.Font = Font;
				edit.Properties.Appearance.Font = Font;
				edit.Properties.Appearance.Options.UseFont = true;
			}
			foreach (var surface in new Control[] { stateComboBox, promotedAttributesControl, attachmentsControl,
				attributesControl, extendedPropertyGridControl1, xtraTabControl1 })
				surface.Font = Font;
			xtraTabControl1.AppearancePage.Header.Font = Font;
			xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
			foreach (var button in RunEditorButtons())
			{
				button.Font = Font;
				button.Appearance.Font = Font;
				button.Appearance.Options.UseFont = true;
				// Logical 12/3 padding, for example 24/6 device pixels at 200 %.
				button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(3), LogicalToDeviceUnits(12), LogicalToDeviceUnits(3));
				button.MaximumSize = Size.Empty;
				// The minimum comes from the designer size stored in the resources for this
				// button, converted to device pixels.
				button.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(typeof(TestRunEditForm), button));
			}
			// The divider line is exactly one logical pixel high.
			lineUserControl1.MinimumSize = new Size(0, LogicalToDeviceUnits(1));
			// Equal minimum and maximum height, for example 2 device pixels at 200 %.
			lineUserControl1.MaximumSize = new Size(int.MaxValue, LogicalToDeviceUnits(1));
			// Changed fonts and paddings change preferred sizes, so a new measuring pass is
			// requested.
			QueueRunEditorLayout();
		}

		/// <summary>Queues one deferred measuring pass.</summary>
		private void QueueRunEditorLayout()
		{
			// Skips when a pass is already pending, when called from inside a pass, when no handle
			// exists for BeginInvoke, after disposal, or before the layout is built.
			if (_runLayoutQueued || _measuringRunLayout || !IsHandleCreated || IsDisposed || Disposing || runEditorTablePanel == null) return;
			_runLayoutQueued = true;
			// Deferred through the message queue, so a burst of resize and content events
			// collapses into one pass.
			BeginInvoke(new Action(() =>
			{
				// The pending flag is cleared before measuring so later changes can queue again,
				// while _measuringRunLayout blocks re-entry during the pass itself.
				_runLayoutQueued = false;
				// Hidden forms are not measured; Shown calls UpdateRunEditorMetrics again, which
				// queues a new pass.
				if (IsDisposed || Disposing || !Visible) return;
				_measuringRunLayout = true;
				try { MeasureRunEditorLayout(); }
				finally { _measuringRunLayout = false; }
			}));
		}

		/// <summary>Calculates the live preferred size of every visible hierarchy entity.</summary>
		private void MeasureRunEditorLayout()
		{
			// Pins the state box to its preferred height at its current width; Math.Max(1, ...)
			// avoids measuring against a zero width.
			stateComboBox.MinimumSize = new Size(0, stateComboBox.GetPreferredSize(new Size(Math.Max(1, stateComboBox.Width), 0)).Height);
			// All buttons share one height: the tallest preferred height, but at least 28 logical
			// pixels, so heights 30, 30 and 34 at 100 % give 34.
			var buttonHeight = Math.Max(LogicalToDeviceUnits(28), RunEditorButtons().Max(b => b.GetPreferredSize(Size.Empty).Height));
			foreach (var button in RunEditorButtons())
			{
				var deviceButtonSize = button.GetPreferredSize(Size.Empty);
				var textSize = TextRenderer.MeasureText(button.Text, button.Font, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
				var measuredHeight = buttonHeight;
				// Width is the larger of the preferred width and the single-line text width plus
				// padding; text 60 px wide with 24 px padding needs 84 px.
				button.MinimumSize = new Size(Math.Max(deviceButtonSize.Width, textSize.Width + button.Padding.Horizontal), measuredHeight);
				button.MaximumSize = new Size(int.MaxValue, measuredHeight);
			}
			formBottomPanel1.NormalizeFooterLayout();
			var footerHeight = formBottomPanel1.GetPreferredSize(Size.Empty).Height;
			// The footer must fit both buttons with their margins and the panel padding; for
			// example 84 + 6 + 90 + 6 + 20 gives 206.
			var footerWidth = buttonOK.MinimumSize.Width + buttonOK.Margin.Horizontal + buttonCancel.MinimumSize.Width + buttonCancel.Margin.Horizontal + formBottomPanel1.Padding.Horizontal;
			// Height of the tab headers and borders around the page area, at least 40 logical
			// pixels.
			var pageChrome = Math.Max(LogicalToDeviceUnits(40), xtraTabControl1.Height - xtraTabControl1.DisplayRectangle.Height);
			// The run tab is re-measured only while it is visible; otherwise the previous scroll
			// range and promoted-block visibility remain in place.
			if (testRunTabPage.Visible)
			{
				// The promoted block may have no items at all; hide it then instead of reserving dead space.
				_runFieldsTable.PerformLayout();
				// Asks the promoted control for its height at the group's current width; WantHide
				// or a zero height hides the row.
				var groupHeight = promotedAttributesControl.GetPreferredSize(new Size(Math.Max(1, promotedAttributesGroupBox.Width), 0)).Height;
				var hasPromotedContent = !promotedAttributesControl.WantHide && groupHeight > 0;
				runEditorTablePanel.Rows[1].Visible = hasPromotedContent;
				promotedAttributesGroupBox.Visible = hasPromotedContent;
				_runPromotedTable.PerformLayout();
				// The group box is sized to its inner table, which includes the divider line and
				// its 8 px margin.
				promotedAttributesGroupBox.Height = _runPromotedTable.Height;
				// Use the root's measured height as the scroll range.
				runEditorTablePanel.PerformLayout();
				// The root table's measured height becomes the scroll range, so the viewport
				// scrolls when the form is shorter than the fields.
				_runScroll.AutoScrollMinSize = new Size(0, runEditorTablePanel.Height);
			}
			// Vertical space outside the page content: the larger of tab chrome plus footer and
			// the actual difference between the form client area and the scroll viewport.
			var contentHeight = Math.Max(pageChrome + footerHeight, ClientSize.Height - _runScroll.ClientSize.Height);
			// With the web button shown, the width must fit it plus the root table's 19 + 23
			// logical padding and the horizontal space outside the viewport; when hidden it
			// contributes 0.
			var buttonRowWidth = _releaseReviewWebButton is { Visible: true } web
				? web.MinimumSize.Width + runEditorTablePanel.Padding.Horizontal + ClientSize.Width - _runScroll.ClientSize.Width
				: 0;
			// Client minimum: width at least 540 logical, height at least 340 logical or the
			// tallest page requirement, plus the non-page height; SizeFromClientSize then adds the
			// border and caption.
			var minimumSize = SizeFromClientSize(new Size(Math.Max(LogicalToDeviceUnits(540), Math.Max(footerWidth, buttonRowWidth)),
				Math.Max(LogicalToDeviceUnits(340), RequiredRunPageHeight()) + contentHeight));
			// Never exceed the working area of the current display.
			minimumSize.Height = Math.Min(minimumSize.Height, Screen.FromControl(this).WorkingArea.Height);
			// Only MinimumSize is set here; the current size changes only if it is below the new
			// minimum.
			MinimumSize = minimumSize;
		}

		/// <summary>Returns the root minimum needed to reveal every tab without hidden overlap.</summary>
		private int RequiredRunPageHeight()
		{
			// Starts from the root table height plus viewport padding, with 220 logical pixels as
			// the floor.
			var height = Math.Max(LogicalToDeviceUnits(220),
				runEditorTablePanel.Height + _runScroll.Padding.Vertical);
			// Include functional minima and the auto-sized tables hosted in each tab surface.
			foreach (var surface in new Control[] { attachmentsControl, attributesControl, extendedPropertyGridControl1 })
			{
				height = Math.Max(height, surface.MinimumSize.Height);
				// Top-docked auto-size tables inside each tab surface report their own preferred
				// height; this adds their margin and the padding of each ancestor up to the
				// surface, so 300 with an 8 + 8 padded parent requires 316.
				foreach (var table in RunDescendants(surface)
					.OfType<TablePanel>().Where(table => table.AutoSize && table.Dock == DockStyle.Top))
				{
					// Sum only its hosted ancestry up to the surface
					// (not the dialog-root chrome already in runEditorTablePanel.Height).
					var required = table.GetPreferredSize(Size.Empty).Height + table.Margin.Vertical;
					// Walks upward from the table and stops after adding the surface's own
					// padding; the surface is always on this path because the table was found
					// among its descendants.
					for (Control current = table.Parent; current != null; current = current.Parent)
					{
						required += current.Padding.Vertical;
						if (current == surface) break;
					}
					height = Math.Max(height, required);
				}
			}
			return height;
		}

		/// <summary>Visits a control and all descendants.</summary>
		private static IEnumerable<Control> RunDescendants(Control parent)
		{
			// Depth-first, parent before children, produced lazily as the caller enumerates.
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (var nested in RunDescendants(child)) yield return nested;
			}
		}

		/// <summary>Restores all tab pages and loads the run into the controls.</summary>
		private void BindRunEditor()
		{
			// Editing is disabled before the tabs and lists are refilled.
			_runReady = false;
			UpdateUI();
			// While loading, UpdateUI returns early, so events raised by half-filled controls do
			// not recompute enabled states.
			_loadingRun = true;
			try
			{
				// Restores every page from the snapshot, so a page taken out during an earlier
				// bind is back before the include checks run again.
				xtraTabControl1.TabPages.Clear();
				xtraTabControl1.TabPages.AddRange(_runPages);
				InitiallyFillLists();
				FillItemToControls();
				// Reached only if both fills succeed; otherwise _runReady stays false, the editor
				// stays disabled and the exception propagates after the finally block.
				_runReady = true;
			}
			finally
			{
				_loadingRun = false;
				// Runs after _loadingRun is cleared, so the final enabled state is applied even
				// when binding threw.
				UpdateUI();
			}
			// Newly bound content changes fonts and sizes, so metrics are reapplied and a layout
			// pass is queued.
			UpdateRunEditorMetrics();
		}

		/// <summary>
		/// Initials the given lists and fill them.
		/// </summary>
		protected override void InitiallyFillLists()
		{
			base.InitiallyFillLists();			

			// Environment names are read first but placed into the combo box only after the tab
			// pages are set up.
			var environments = ReadRunEnvironments().Cast<object>().ToArray();

			// Load bug tracker settings
			_runBugTrackerConfigurable = ReadRunBugTrackerConfigurable();
			bugTrackerInfosLabel.Text = ReadRunBugTrackerSummary();
			IncludeRunBugTrackerPage();
			IncludeRunAttributesPage();
			// The information grid is bound only when its page is kept.
			if (IncludeRunInformationPage()) BindRunInformation();
			// Cleared first so a rebind does not duplicate the items.
			environmentComboBox.Properties.Items.Clear();
			environmentComboBox.Properties.Items.AddRange(environments);
		}
		/// <summary>
		/// Fills this form (and all controls in it) with the content of the item.
		/// </summary>
		protected override void FillItemToControls()
		{
			base.FillItemToControls();

			var environmentName = ReadRunEnvironmentName();

			// The enum items must exist before SelectedValue is set.
			stateComboBox.Initialize(typeof(TestRunState));

			titleTextBox.Text = TestRun.Name;
			FillToDateTimePicker(dateStartedDateTimePicker, TestRun.DateStarted);
			FillToDateTimePicker(dateFinishedDateTimePicker, TestRun.DateFinished);
			// Boxed as Enum to match the value type stored by the enum combo.
			stateComboBox.SelectedValue = (Enum)TestRun.State;
			environmentComboBox.Text = environmentName;
			FillToDateTimePicker(validFromDateEdit, TestRun.ValidFrom);
			FillToDateTimePicker(validUntilDateEdit, TestRun.ValidTo);
			attachmentsControl.Initialize(TestRun);
			attributesControl.Initialize(TestRun, promotedAttributesControl, true);
			// Read-only runs keep the promoted values visible but not editable.
			promotedAttributesControl.IsReadOnly = !ReadRunWritable();
			// The key prefix comes from the runtime type name, for example "TestRunEditForm.", so
			// a derived form gets its own prefix.
			promotedAttributesControl.Initialize(promotedAttributesGroupBox, dateFinishedDateTimePicker, null, true,
				TestRun, false, false, GetType().Name + ".", null);
		}

		/// <summary>
		/// Fills the item with the content of all the controls in this form.
		/// </summary>
		protected override void FillControlsToItem()
		{
			// The base class copies its part first, before the checks below.
			base.FillControlsToItem();

			// Final boundary check before control state is copied into the run. A direct call
			// also bypasses the disabled Save button.
			if (!_runReady || !ReadRunWritable() || string.IsNullOrWhiteSpace(titleTextBox.Text))
				throw new InvalidOperationException("Cannot save an unavailable or read-only test run editor.");

			// Validation runs before any run property changes, so a failing validation leaves the
			// run unchanged by this method.
			promotedAttributesControl.ValidateControl();
			// The state before this save, used to detect a switch into Finished.
			var oldState = TestRun.State;
			// A null selection leaves the stored state unchanged below.
			var state = (TestRunState?)stateComboBox.SelectedValue;
			var startTime = FillFromDateTimePicker(dateStartedDateTimePicker);
			var finishedTime = FillFromDateTimePicker(dateFinishedDateTimePicker);
			// Only a transition stamps the finish time: Running to Finished replaces the picker
			// value with ReadRunFinishTime, while Finished to Finished keeps the picker value.
			var finishedOnClose = state != oldState && state == TestRunState.Finished;
			if (finishedOnClose) finishedTime = ReadRunFinishTime();

			// The environment is written before the other fields.
			WriteRunEnvironment(environmentComboBox.Text);
			TestRun.Name = titleTextBox.Text;
			TestRun.DateStarted = startTime;
			if (state != null) TestRun.State = (TestRunState)state;
			// Always written; an empty picker yields DateTime.MinValue.
			TestRun.DateFinished = finishedTime;

			// Shows the stamped time in the picker, which matters when the dialog stays open after
			// PrepareRunChild.
			if (finishedOnClose) FillToDateTimePicker(dateFinishedDateTimePicker, finishedTime);

			// Promoted attributes are stored last, after the run fields.
			promotedAttributesControl.Store();
		}

		#endregion
#pragma warning restore 1591

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Pages outside the tab control are not children of the form, so base disposal
				// would not reach them.
				DisposeDetachedRunPages();
			}
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>Disposes tab pages that are currently removed from the tab control.</summary>
		private void DisposeDetachedRunPages()
		{
			// Null if construction failed before the snapshot was taken.
			if (_runPages == null) return;
			foreach (var page in _runPages)
			{
				// A null Parent means the page is currently outside the tab control.
				if (page.Parent == null && !page.IsDisposed) page.Dispose();
			}
		}

		private void TestRunEditForm_Load(object sender, EventArgs e)
		{
			// Default client size of 605 x 479 logical pixels, which the restored persisted state
			// may then replace before centering.
			ClientSize = LogicalToDeviceUnits(new Size(605, 479));
			WinFormsPersistanceHelper.RestoreState(this);
			CenterToParent();
			// A run assigned before the form is shown is bound here.
			if (TestRun != null) BindRunEditor();
			UpdateRunEditorMetrics();
		}

		private void TestRunEditForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing during an operation is refused so the guarded work finishes against a live
			// form.
			if (_runOperationInProgress)
			{
				e.Cancel = true;
				return;
			}
			// Window state is persisted only when the close actually proceeds.
			WinFormsPersistanceHelper.SaveState(this);
		}

		private void TestRunEditForm_Shown(object sender, EventArgs e)
		{
			// Queued passes skip hidden forms, so metrics and layout are redone once the form is
			// visible.
			UpdateRunEditorMetrics();
			if (titleTextBox.CanFocus) titleTextBox.Focus();
		}

		/// <summary>
		/// Hooks editor createtion order so new attachments and attributes get associated to this test run.
		/// </summary>
		private void attachmentsControl_BeforeImport(object sender, EventArgs e)
		{
			// New attachments need a stored owner run, so the run is saved before the import
			// proceeds.
			PrepareRunChild();
		}

		private void attributesControl_BeforeNew(object sender, EventArgs e)
		{
			// Same preparation for a new attribute; an exception from PrepareRunChild propagates
			// into the attributes control.
			PrepareRunChild();
		}

		/// <summary>Persists edits before attaching a child, while blocking any closed editor.</summary>
		private void PrepareRunChild()
		{
			// Refreshes the enabled state first so the check below reflects the current title and
			// writability.
			UpdateUI();
			if (!buttonOK.Enabled)
				throw new InvalidOperationException("Cannot prepare a child of an unavailable or read-only test run.");
			// The operation scope disables the UI during the save and restores it afterwards, even
			// when saving throws.
			using (BeginRunOperation())
			{
				FillControlsToItem();
				// Stores the run only if it has not been stored yet, so the new child has a
				// persisted owner.
				StoreRunIfEmpty();
			}
		}

		/// <summary>
		/// Auswirkung: Closes the dialog and take over the content of the controls to the item on ok.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// buttonOK carries DialogResult.OK from the designer, so the handler sets DialogResult
			// itself to keep the dialog open when saving is not allowed.
			UpdateUI();
			// A disabled Save button is not itself the boundary; the handler may be called
			// directly, and closed editor state must remain immutable.
			if (!buttonOK.Enabled) { DialogResult = DialogResult.None; return; }
			using (BeginRunOperation())
			{
				try
				{
					FillControlsToItem();
					DialogResult = DialogResult.OK;
				}
				catch
				{
					// Keeps the dialog open on failure and rethrows so the error still surfaces.
					DialogResult = DialogResult.None;
					throw;
				}
			}
		}

		/// <summary>
		/// Open the bug tracker configuration dialog.
		/// </summary>
		private void buttonConfigureBugTracker_Click(object sender, EventArgs e)
		{
			UpdateUI();
			// Also refuses a direct call while configuration is unavailable.
			if (!buttonConfigureBugTracker.Enabled) return;
			using (BeginRunOperation())
			{
				// The configuration dialog may change the provider state, so the summary text is
				// read again afterwards.
				ConfigureRunBugTracker();
				bugTrackerInfosLabel.Text = ReadRunBugTrackerSummary();
				// The save may have been cancelled. Re-evaluate the real stored provider state
				// instead of enabling configuration unconditionally.
				_runBugTrackerConfigurable = ReadRunBugTrackerConfigurable();
			}
		}

		/// <summary>Starts one modal database/UI operation; always restores enabled state.</summary>
		private IDisposable BeginRunOperation()
		{
			// The flag is set and the UI disabled before the scope is returned; the caller must
			// dispose it, normally through using.
			_runOperationInProgress = true;
			UpdateUI();
			return new RunOperation(this);
		}

		/// <summary>
		/// Title text is checked whenever it is changed
		/// </summary>
		private void titleTextBox_TextChanged(object sender, EventArgs e)
		{
			// The title decides whether Save and child creation are enabled.
			UpdateUI();
		}

		/// <summary>
		/// Instantiate a TestRunEditForm.
		/// </summary>
		public TestRunEditForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Taken before any include check can remove a page, so the snapshot holds every
			// designer page.
			_runPages = xtraTabControl1.TabPages.Cast<DevExpress.XtraTab.XtraTabPage>().ToArray();
			InitializeRunEditorLayout();
			// The child-creation hooks are attached only at run time.
			if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
			{
				// Sub-function to react to a new attachment creation
				attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;

				// Sub-function to react to a new attribute creation
				attributesControl.BeforeNew += attributesControl_BeforeNew;
			}
            // No run is bound yet, so UpdateUI leaves OK and the editors disabled.
            UpdateUI();
		}
                
		/// <summary>The edited run; assigning it rebinds an already visible editor.</summary>
		public TestRun TestRun
		{
			get { return _testRun; }
			set
			{
				// Null is rejected up front, so TestRun is non-null after any successful
				// assignment.
				ArgumentNullException.ThrowIfNull(value);
				// Rebinding while loading or saving would swap the run under the active work, so
				// it throws.
				if (_loadingRun || _runOperationInProgress) throw new InvalidOperationException("Cannot rebind a test run editor during an active operation.");
				_testRun = value;
				_runReady = false;
				// Binds immediately only when the form is already showing; otherwise Load binds
				// it, and UpdateUI runs even if binding throws.
				try { if (IsHandleCreated && Visible) BindRunEditor(); }
				finally { UpdateUI(); }
			}
		}

		/// <summary>
		/// Shows the release review entry only when the run's project enables web links.
		/// </summary>
		private void UpdateReleaseReviewVisibility()
		{
			// Does nothing until InitializeReleaseReviewEntry has created both controls.
			if (_releaseReviewWebButton == null || _releaseReviewHint == null) return;
			// No run means hidden; otherwise the project's setting decides.
			var shouldShow = TestRun?.Project.Settings.ShowWindowsWebLinks ?? false;
			// Leaves the layout alone when the visibility is unchanged.
			if (_releaseReviewWebButton.Visible == shouldShow && _releaseReviewHint.Visible == shouldShow) return;
			_releaseReviewWebButton.Visible = _releaseReviewHint.Visible = shouldShow;
			// Root rows 2 and 3 are hidden together with their controls so they reserve no space.
			runEditorTablePanel.Rows[2].Visible = runEditorTablePanel.Rows[3].Visible = shouldShow;
			QueueRunEditorLayout();
		}

		/// <summary>Adds the hint and the button that open the release comparison of this run in the web UI.</summary>
		private void InitializeReleaseReviewEntry()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(TestRunEditForm));
			// Fill docking with vertical auto-size lets the hint wrap to the table width and grow
			// in height.
			var hint = new DevExpress.XtraEditors.LabelControl { Name = "releaseReviewHint", Dock = DockStyle.Fill, AutoSizeMode = LabelAutoSizeMode.Vertical,
				Text = resources.GetString("ReleaseReview.Hint") };
			var button = new DevExpress.XtraEditors.SimpleButton { Name = "openReleaseReview", AutoSize = true, Text = resources.GetString("ReleaseReview.Open"),
				Anchor = AnchorStyles.Top | AnchorStyles.Left };
			_releaseReviewWebButton = button; _releaseReviewHint = hint;
			// Opens the web release comparison only for runs with a positive ID, formatted with
			// the invariant culture.
			button.Click += (_, _) => { if (TestRun is { ID: > 0 } run) WebAccessOpenFromWindowsUiController.CheckOpen($"project/releases?tab=compare&TargetRunIds={run.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)}"); };
			// These become root rows 2 and 3 because the fields and the promoted block were added
			// first.
			AddRunRow(runEditorTablePanel, hint, false, new Padding(0, 12, 0, 6));
			AddRunRow(runEditorTablePanel, button, false, Padding.Empty);
		}

        /// <summary>
        /// Function for updating the UI that can be overridden in derived classes
        /// Only Cancel stays available while an operation runs or no run is loaded.
        /// </summary>
        public override void UpdateUI()
        {
            // The base update always runs; this class's part is skipped while the designer is
            // still building or a bind is in progress.
            base.UpdateUI();

	        if (buttonOK == null || _loadingRun) return;
	        // No bound run or a running operation disables everything below, including Save.
	        var hasRun = _runReady && !_runOperationInProgress;
	        UpdateReleaseReviewVisibility();
	        // A lifted comparison: a null run compares as false, so the button stays disabled.
	        if (_releaseReviewWebButton != null) _releaseReviewWebButton.Enabled = hasRun && TestRun?.ID > 0;
	        var writable = hasRun && ReadRunWritable();
	        // Save and child creation also require a non-blank title, matching the check in
	        // FillControlsToItem.
	        var hasTitle = writable && !string.IsNullOrWhiteSpace(titleTextBox.Text);
	        xtraTabControl1.Enabled = hasRun;
	        buttonOK.Enabled = hasTitle;
	        // Cancel is disabled only while an operation runs.
	        buttonCancel.Enabled = !_runOperationInProgress;
	        foreach (var control in new Control[] { titleTextBox, environmentComboBox, stateComboBox,
		        dateStartedDateTimePicker, dateFinishedDateTimePicker, promotedAttributesControl }) control.Enabled = writable;
	        // Adding or editing children saves the run first, so it is allowed only when saving
	        // is.
	        attachmentsControl.AllowImport = attachmentsControl.AllowEdit = hasTitle;
	        attributesControl.AllowNew = attributesControl.AllowEdit = hasTitle;
	        buttonConfigureBugTracker.Enabled = writable && _runBugTrackerConfigurable;
        }

		#region Instance loose coupling via polymorphisms

		protected virtual IEnumerable<string> ReadRunEnvironments()
		{
			// The names of the current project's predefined environments, read from the host
			// rather than from the run.
			return SybeNix.Main.AppHost.MainHost.Current.CurrentProject.TestEnvironmentManager.GetAllPredefinedEnvironments()
				.Select(environment => environment.Name);
		}

		protected virtual string ReadRunEnvironmentName()
		{
			return TestRun.TestEnvironment.Name;
		}

		protected virtual void WriteRunEnvironment(string name)
		{
			// Applies the selected environment name to the run.
			TestRun.CheckSetEnvironment(name);
		}

		/// <summary>
		/// Imported runs remain displayable but their child collections must stay immutable.
		/// </summary>
		protected virtual bool ReadRunWritable()
		{
			// Runs with an import source stay displayable but read-only.
			return TestRun.VendorImportSource == null && ControlsAreWritable(TestRun);
		}

		protected virtual bool ReadRunBugTrackerConfigurable()
		{
			var bugTracker = MainHost.Current.BugTrackerModule;
			// Enabled, present and configurable for this run are all required.
			return bugTracker != null && bugTracker.IsEnabled && ((BugTrackerModule)bugTracker).IsConfigurable(TestRun);
		}

		protected virtual string ReadRunBugTrackerSummary()
		{
			// With no module the cast yields null and the summary is an empty string.
			return ((BugTrackerModule)MainHost.Current.BugTrackerModule)?.GetTextualSummary(this, TestRun) ?? string.Empty;
		}

		protected virtual void IncludeRunBugTrackerPage()
		{
			CheckHideBugTrackerTabPage(xtraTabPage3);
		}

		protected virtual void IncludeRunAttributesPage()
		{
			CheckHideAttributesTabPage(attributesTabPage);
		}

		protected virtual bool IncludeRunInformationPage()
		{
			// The result decides whether BindRunInformation fills the grid.
			return CheckHideInformationTabPage(informationTabPage);
		}

		protected virtual void BindRunInformation()
		{
			BindInformationsToPropertyGrid(TestRun, extendedPropertyGridControl1);
		}

		/// <summary>
		/// Stores the run if it has not been stored yet.
		/// </summary>
		protected virtual void StoreRunIfEmpty()
		{
			// Called from PrepareRunChild after the controls have been copied into the run.
			TestRun.StoreIfEmpty();
		}

		protected virtual void ConfigureRunBugTracker()
		{
			((BugTrackerModule)MainHost.Current.BugTrackerModule).Configure(this, TestRun);
		}

		// An unset date (none, or DateTime.MinValue as a run stores it) shows as an empty picker, and reads back as MinValue.
		private static void FillToDateTimePicker(DateEdit picker, DateTime? value)
			=> picker.EditValue = value is { } date && date != DateTime.MinValue ? date : null;

		/// <summary>
		/// Any value other than a DateTime, including an empty picker, reads back as
		/// DateTime.MinValue, mirroring the write direction.
		/// </summary>
		private static DateTime FillFromDateTimePicker(DateEdit picker)
			=> picker.EditValue is DateTime date ? date : DateTime.MinValue;

		protected virtual DateTime ReadRunFinishTime()
		{
			// The stamp taken when a run switches into Finished, in local time.
			return DateTime.Now;
		}

		#endregion
	}
}
