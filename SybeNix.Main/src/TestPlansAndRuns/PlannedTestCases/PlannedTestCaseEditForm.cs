/*
 * Shows a modal dialog that edits a planned test case and the variant selected in it: the case
 * fields, its description, promoted attributes, the three variant texts, attachments, attributes,
 * bug tracker items and a property grid. The constructor builds the designer controls through
 * virtual factories, moves them into TablePanels inside a scrollable first tab, and wires the
 * events. Load then sizes and restores the window, runs InitiallyFillLists and FillItemToControls,
 * sets _plannedCaseReady and restores tab and splitter state before UpdateUI. Layout requests from
 * many events share three flags and fold into one posted MeasurePlannedCaseEditorLayout pass.
 * Edits flow back through FillControlsToItem on OK and before each new attachment, attribute or
 * bug tracker item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ExtendedControlsLibrary;
using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.BugTracker.BugTrackerItemEditing;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper;
using SybeNix.Main.TestUnitsAndCases.TestCases;
using SybeNix.Main.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Main.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.WebAccess;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases
{
	using Main = global::SybeNix.Main;

	public class PlannedTestCaseEditForm : SybeNix.Main.TestPlansAndRuns.PlannedTestCases.Base.BasePlannedTestCaseEditForm
	{
		/// <summary>
		/// Readonly, so the value is fixed once the constructor returns. It stays false in design
		/// mode and when IncludePlannedBugTrackerPage returns false.
		/// </summary>
		private readonly bool _hasBugTracker;
		/// <summary>
		/// Owns the barManager and, after the constructor, every tab page, so Dispose releases all
		/// of them through this one container.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
		private AttachmentsControl attachmentsControl;
		private AttributesControl attributesControl;
		private CombinedHtmlOrMarkdownEditorControl descriptionControl;
		private DevExpress.XtraEditors.PictureEdit variantsInfoPictureBox;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl plannedTestCaseEditTabControl;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage moreInformationTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attachmentsTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
		private ExtendedPropertyGridControl propertyGrid;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl tasksGroupBox;
		private System.Windows.Forms.SplitContainer rtcSplitContainer1;
		private CombinedHtmlOrMarkdownEditorControl prerequisitesDescriptionTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label4;
		private System.Windows.Forms.SplitContainer rtcSplitContainer2;
		private CombinedHtmlOrMarkdownEditorControl testStepsDescriptionTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label5;
		private CombinedHtmlOrMarkdownEditorControl expectedResultsDescriptionTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label6;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl promotedAttributesGroupBox;
		private LineUserControl lineUserControl2;
		private Attributes.PromotedAttributesControl promotedAttributesControl;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl testCaseGroupBox;
		private LineUserControl lineUserControl1;
		private HourMinuteDurationControl estimatedDurationControl;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit parentPathTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl estimatedDurationLabel;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
		private PlannedTestCaseVariantsSelectControl variantsSelectControl;
		private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage bugTrackerTabPage;
		private MultipleBugTrackerItemControl bugTrackerItemsControl;

		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
		private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
		private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl promotedVariantAttributesGroupBox;
		private LineUserControl lineUserControl3;
		private Attributes.PromotedAttributesControl promotedVariantAttributesControl;
		private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
		/// <summary>
		/// Outer table inside the scroll control, with rows for the case group, the promoted group
		/// and the tasks group. It is null until InitializePlannedCaseEditorLayout creates it, and
		/// layout requests are dropped while it is null.
		/// </summary>
		private DevExpress.Utils.Layout.TablePanel plannedCaseEditorTablePanel;
		/// <summary>
		/// Viewport of the first tab. Its client width drives label wrapping, and its client height
		/// is the lower bound for the outer table height.
		/// </summary>
		private DevExpress.XtraEditors.XtraScrollableControl _plannedCaseEditorScroll;
		/// <summary>
		/// Two relative columns of 30 and 70 with four autosized rows: parent path, title, duration
		/// and the separator line.
		/// </summary>
		private DevExpress.Utils.Layout.TablePanel _plannedCaseMetadataTable;
		/// <summary>
		/// Fills tasksGroupBox with rows for the variant selector, the promoted variant group and
		/// the outer split container, in that order.
		/// </summary>
		private DevExpress.Utils.Layout.TablePanel _plannedCaseTasksTable;
		/// <summary>
		/// Filled in call order by AddPlannedCaseTextTable, so index 0 is prerequisites, 1 is steps
		/// and 2 is expected results; the measurement reads text heights by that position.
		/// </summary>
		private readonly List<DevExpress.Utils.Layout.TablePanel> _plannedCaseTextTables = new List<DevExpress.Utils.Layout.TablePanel>();
		/// <summary>
		/// True from the moment a measurement is posted until it starts, so further requests in
		/// between are absorbed.
		/// </summary>
		private bool _plannedCaseLayoutQueued;
		/// <summary>
		/// True while MeasurePlannedCaseEditorLayout runs; requests raised by its own size changes
		/// are then ignored or only flagged.
		/// </summary>
		private bool _measuringCaseLayout;
		/// <summary>
		/// Set when a label width changes during a measurement, so exactly one more pass is queued
		/// once it ends.
		/// </summary>
		private bool _plannedCaseWidthChangedDuringMeasure;
		/// <summary>
		/// Footer link created by ReusableStepsWindowsUi.AddLink; UpdateReusableStepsUi returns
		/// early while it is null.
		/// </summary>
		private DevExpress.XtraEditors.HyperlinkLabelControl _reusableStepsWebLink;
		/// <summary>
		/// False until Load has done the first fill; PlannedCaseVariantChanged returns immediately
		/// while it is false.
		/// </summary>
		private bool _plannedCaseReady;
		/// <summary>
		/// The variant whose texts are currently in the editors. PlannedCaseVariantChanged falls
		/// back to it when loading a new selection fails.
		/// </summary>
		private PlannedTestCaseVariant _displayedPlannedVariant;

		/// <summary>
		/// Builds the controls, rearranges them into the table layout and wires the editing events;
		/// data is loaded later, in Load.
		/// </summary>
		public PlannedTestCaseEditForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (components == null)
			{
				components = new System.ComponentModel.Container();
			} // if

			// The pages are also owned by components, so Dispose releases them even after a page
			// has been removed from the tab control, as InitiallyFillLists does with
			// moreInformationTabPage.
			foreach (DevExpress.XtraTab.XtraTabPage page in plannedTestCaseEditTabControl.TabPages)
			{
				components.Add(page);
			} // foreach

			// Must follow InitializeComponent, because it moves the designer-created controls into
			// new parents and reads their settings.
			InitializePlannedCaseEditorLayout();
			// A font change alters the scaled minimum size, button padding and splitter widths, so
			// they are recomputed.
			FontChanged += (_, _) => UpdatePlannedCaseEditorMetrics();

			// Event wiring is skipped in the designer.
			if (!DesignModeHelper.IsDesignMode)
			{
				// Selection changes reload the variant texts, but only after Load has set
				// _plannedCaseReady.
				variantsSelectControl.SelectedIndexChanged += PlannedCaseVariantChanged;
				// Before an import the current edits are copied into the item and an empty case is
				// stored first.
				attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
				// A new attribute gets the same preparation as an import: copy edits, then store
				// an empty case.
				attributesControl.BeforeNew += attributesControl_BeforeNew;
								                // The bug tracker handlers are wired only when the
								                // page is included. _hasBugTracker then gates
								                // bugTrackerItemsControl.Initialize in
								                // FillItemToControls.
								                if (IncludePlannedBugTrackerPage())
                {
                    bugTrackerItemsControl.BeforeNew += bugTrackerItemsControl_BeforeNew;
					bugTrackerItemsControl.NeedUpdateItemCount += bugTrackerItemsControl_NeedUpdateItemCount;
					bugTrackerItemsControl.NeedUpdateItem += bugTrackerItemsControl_NeedUpdateItem;
					_hasBugTracker = true;
                }
			} // if
		} // PlannedTestCaseEditForm()

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
						// Disposing components also disposes the barManager created with it and
						// the tab pages the constructor added.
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
            //
            // components
            //
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestCaseEditForm));
            this.rtcSplitContainer1 = new System.Windows.Forms.SplitContainer();
            this.prerequisitesDescriptionTextBox = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)this.CreatePlannedTextEditor("prerequisitesDescriptionTextBox");
            this.label4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.rtcSplitContainer2 = new System.Windows.Forms.SplitContainer();
            this.testStepsDescriptionTextBox = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)this.CreatePlannedTextEditor("testStepsDescriptionTextBox");
            this.label5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.expectedResultsDescriptionTextBox = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)this.CreatePlannedTextEditor("expectedResultsDescriptionTextBox");
            this.label6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.variantsInfoPictureBox = new DevExpress.XtraEditors.PictureEdit();
            this.descriptionControl = (SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl)this.CreatePlannedTextEditor("descriptionControl");
            this.attachmentsControl = this.CreatePlannedAttachments();
            this.attributesControl = this.CreatePlannedAttributes();
            this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.plannedTestCaseEditTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.tasksGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.promotedVariantAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.lineUserControl3 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.promotedVariantAttributesControl = this.CreatePlannedPromotedAttributes(true);
            this.variantsSelectControl = this.CreatePlannedVariants();
            this.promotedAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.lineUserControl2 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.promotedAttributesControl = this.CreatePlannedPromotedAttributes(false);
            this.testCaseGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.estimatedDurationControl = new SybeNix.Main.TestUnitsAndCases.TestCases.HourMinuteDurationControl();
            this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.parentPathTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.estimatedDurationLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.moreInformationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.attachmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.bugTrackerTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.bugTrackerItemsControl = this.CreatePlannedBugTracker();
            this.attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.barManager = new DevExpress.XtraBars.BarManager(components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.rtcSplitContainer1)).BeginInit();
            this.rtcSplitContainer1.Panel1.SuspendLayout();
            this.rtcSplitContainer1.Panel2.SuspendLayout();
            this.rtcSplitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rtcSplitContainer2)).BeginInit();
            this.rtcSplitContainer2.Panel1.SuspendLayout();
            this.rtcSplitContainer2.Panel2.SuspendLayout();
            this.rtcSplitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.variantsInfoPictureBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.plannedTestCaseEditTabControl)).BeginInit();
            this.plannedTestCaseEditTabControl.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tasksGroupBox)).BeginInit();
            this.tasksGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.promotedVariantAttributesGroupBox)).BeginInit();
            this.promotedVariantAttributesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).BeginInit();
            this.promotedAttributesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.testCaseGroupBox)).BeginInit();
            this.testCaseGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parentPathTextBox.Properties)).BeginInit();
            this.moreInformationTabPage.SuspendLayout();
            this.attachmentsTabPage.SuspendLayout();
            this.bugTrackerTabPage.SuspendLayout();
            this.attributesTabPage.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtcSplitContainer1
            // 
            resources.ApplyResources(this.rtcSplitContainer1, "rtcSplitContainer1");
            this.rtcSplitContainer1.Name = "rtcSplitContainer1";
            // 
            // rtcSplitContainer1.Panel1
            // 
            resources.ApplyResources(this.rtcSplitContainer1.Panel1, "rtcSplitContainer1.Panel1");
            this.rtcSplitContainer1.Panel1.Controls.Add(this.prerequisitesDescriptionTextBox);
            this.rtcSplitContainer1.Panel1.Controls.Add(this.label4);
            // 
            // rtcSplitContainer1.Panel2
            // 
            resources.ApplyResources(this.rtcSplitContainer1.Panel2, "rtcSplitContainer1.Panel2");
            this.rtcSplitContainer1.Panel2.Controls.Add(this.rtcSplitContainer2);
            // 
            // prerequisitesDescriptionTextBox
            // 
            resources.ApplyResources(this.prerequisitesDescriptionTextBox, "prerequisitesDescriptionTextBox");
            this.prerequisitesDescriptionTextBox.BackColor = System.Drawing.SystemColors.ControlDark;
            this.prerequisitesDescriptionTextBox.Name = "prerequisitesDescriptionTextBox";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label4.Appearance.Font")));
            this.label4.Appearance.FontSizeDelta = ((int)(resources.GetObject("label4.Appearance.FontSizeDelta")));
            this.label4.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label4.Appearance.FontStyleDelta")));
            this.label4.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label4.Appearance.GradientMode")));
            this.label4.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label4.Appearance.Image")));
            this.label4.Appearance.Options.UseFont = true;
            this.label4.Name = "label4";
            // 
            // rtcSplitContainer2
            // 
            resources.ApplyResources(this.rtcSplitContainer2, "rtcSplitContainer2");
            this.rtcSplitContainer2.Name = "rtcSplitContainer2";
            // 
            // rtcSplitContainer2.Panel1
            // 
            resources.ApplyResources(this.rtcSplitContainer2.Panel1, "rtcSplitContainer2.Panel1");
            this.rtcSplitContainer2.Panel1.Controls.Add(this.testStepsDescriptionTextBox);
            this.rtcSplitContainer2.Panel1.Controls.Add(this.label5);
            // 
            // rtcSplitContainer2.Panel2
            // 
            resources.ApplyResources(this.rtcSplitContainer2.Panel2, "rtcSplitContainer2.Panel2");
            this.rtcSplitContainer2.Panel2.Controls.Add(this.expectedResultsDescriptionTextBox);
            this.rtcSplitContainer2.Panel2.Controls.Add(this.label6);
            // 
            // testStepsDescriptionTextBox
            // 
            resources.ApplyResources(this.testStepsDescriptionTextBox, "testStepsDescriptionTextBox");
            this.testStepsDescriptionTextBox.BackColor = System.Drawing.SystemColors.ControlDark;
            this.testStepsDescriptionTextBox.Name = "testStepsDescriptionTextBox";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label5.Appearance.Font")));
            this.label5.Appearance.FontSizeDelta = ((int)(resources.GetObject("label5.Appearance.FontSizeDelta")));
            this.label5.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label5.Appearance.FontStyleDelta")));
            this.label5.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label5.Appearance.GradientMode")));
            this.label5.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label5.Appearance.Image")));
            this.label5.Appearance.Options.UseFont = true;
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
            resources.ApplyResources(this.label6, "label6");
            this.label6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label6.Appearance.Font")));
            this.label6.Appearance.FontSizeDelta = ((int)(resources.GetObject("label6.Appearance.FontSizeDelta")));
            this.label6.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label6.Appearance.FontStyleDelta")));
            this.label6.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label6.Appearance.GradientMode")));
            this.label6.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label6.Appearance.Image")));
            this.label6.Appearance.Options.UseFont = true;
            this.label6.Name = "label6";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
            this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // variantsInfoPictureBox
            // 
            resources.ApplyResources(this.variantsInfoPictureBox, "variantsInfoPictureBox");
            ExtendedControlsLibrary.Skinning.SemanticIcons.ConfigureIndicator(this.variantsInfoPictureBox);
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.variantsInfoPictureBox, "information", 16);
            this.variantsInfoPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.variantsInfoPictureBox.Name = "variantsInfoPictureBox";
            this.variantsInfoPictureBox.TabStop = false;
            this.variantsInfoPictureBox.Click += new System.EventHandler(this.variantsInfoPictureBox_Click);
            // 
            // descriptionControl
            // 
            resources.ApplyResources(this.descriptionControl, "descriptionControl");
            this.descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
            this.descriptionControl.Name = "descriptionControl";
            // 
            // attachmentsControl
            // 
            resources.ApplyResources(this.attachmentsControl, "attachmentsControl");
            this.attachmentsControl.AllowEdit = false;
            this.attachmentsControl.AllowImport = true;
            this.attachmentsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsControl.Appearance.Font")));
            this.attachmentsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("attachmentsControl.Appearance.FontSizeDelta")));
            this.attachmentsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("attachmentsControl.Appearance.FontStyleDelta")));
            this.attachmentsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attachmentsControl.Appearance.GradientMode")));
            this.attachmentsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("attachmentsControl.Appearance.Image")));
            this.attachmentsControl.Appearance.Options.UseFont = true;
            this.attachmentsControl.Name = "attachmentsControl";
            // 
            // attributesControl
            // 
            resources.ApplyResources(this.attributesControl, "attributesControl");
            this.attributesControl.AllowEdit = true;
            this.attributesControl.AllowNew = true;
            this.attributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributesControl.Appearance.Font")));
            this.attributesControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("attributesControl.Appearance.FontSizeDelta")));
            this.attributesControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("attributesControl.Appearance.FontStyleDelta")));
            this.attributesControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attributesControl.Appearance.GradientMode")));
            this.attributesControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("attributesControl.Appearance.Image")));
            this.attributesControl.Appearance.Options.UseFont = true;
            this.attributesControl.Name = "attributesControl";
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font")));
            this.buttonEdit.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonEdit.Appearance.FontSizeDelta")));
            this.buttonEdit.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonEdit.Appearance.FontStyleDelta")));
            this.buttonEdit.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonEdit.Appearance.GradientMode")));
            this.buttonEdit.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Appearance.Image")));
            this.buttonEdit.Appearance.Options.UseFont = true;
            this.buttonEdit.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonEdit.ImageOptions.ImageIndex")));
            this.buttonEdit.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonEdit.ImageOptions.SvgImage")));
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.WantDrawFocusRectangle = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // plannedTestCaseEditTabControl
            // 
            resources.ApplyResources(this.plannedTestCaseEditTabControl, "plannedTestCaseEditTabControl");
            this.plannedTestCaseEditTabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("plannedTestCaseEditTabControl.AppearancePage.Header.Font")));
            this.plannedTestCaseEditTabControl.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("plannedTestCaseEditTabControl.AppearancePage.Header.FontSizeDelta")));
            this.plannedTestCaseEditTabControl.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("plannedTestCaseEditTabControl.AppearancePage.Header.FontStyleDelta")));
            this.plannedTestCaseEditTabControl.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("plannedTestCaseEditTabControl.AppearancePage.Header.GradientMode")));
            this.plannedTestCaseEditTabControl.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("plannedTestCaseEditTabControl.AppearancePage.Header.Image")));
            this.plannedTestCaseEditTabControl.AppearancePage.Header.Options.UseFont = true;
            this.plannedTestCaseEditTabControl.Name = "plannedTestCaseEditTabControl";
            this.plannedTestCaseEditTabControl.SelectedTabPage = this.xtraTabPage1;
            this.plannedTestCaseEditTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.moreInformationTabPage,
            this.attachmentsTabPage,
            this.bugTrackerTabPage,
            this.attributesTabPage,
            this.informationTabPage});
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
            this.xtraTabPage1.Controls.Add(this.tasksGroupBox);
            this.xtraTabPage1.Controls.Add(this.promotedAttributesGroupBox);
            this.xtraTabPage1.Controls.Add(this.testCaseGroupBox);
            this.xtraTabPage1.Name = "xtraTabPage1";
            // 
            // tasksGroupBox
            // 
            resources.ApplyResources(this.tasksGroupBox, "tasksGroupBox");
            this.tasksGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tasksGroupBox.Controls.Add(this.promotedVariantAttributesGroupBox);
            this.tasksGroupBox.Controls.Add(this.variantsSelectControl);
            this.tasksGroupBox.Controls.Add(this.rtcSplitContainer1);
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
            resources.ApplyResources(this.lineUserControl3, "lineUserControl3");
            this.lineUserControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl3.Appearance.Font")));
            this.lineUserControl3.Appearance.FontSizeDelta = ((int)(resources.GetObject("lineUserControl3.Appearance.FontSizeDelta")));
            this.lineUserControl3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("lineUserControl3.Appearance.FontStyleDelta")));
            this.lineUserControl3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("lineUserControl3.Appearance.GradientMode")));
            this.lineUserControl3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("lineUserControl3.Appearance.Image")));
            this.lineUserControl3.Appearance.Options.UseFont = true;
            this.lineUserControl3.Name = "lineUserControl3";
            this.lineUserControl3.TabStop = false;
            // 
            // promotedVariantAttributesControl
            // 
            resources.ApplyResources(this.promotedVariantAttributesControl, "promotedVariantAttributesControl");
            this.promotedVariantAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedVariantAttributesControl.Appearance.Font")));
            this.promotedVariantAttributesControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("promotedVariantAttributesControl.Appearance.FontSizeDelta")));
            this.promotedVariantAttributesControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("promotedVariantAttributesControl.Appearance.FontStyleDelta")));
            this.promotedVariantAttributesControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("promotedVariantAttributesControl.Appearance.GradientMode")));
            this.promotedVariantAttributesControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("promotedVariantAttributesControl.Appearance.Image")));
            this.promotedVariantAttributesControl.Appearance.Options.UseFont = true;
            this.promotedVariantAttributesControl.ItemToEdit = null;
            this.promotedVariantAttributesControl.Name = "promotedVariantAttributesControl";
            // 
            // variantsSelectControl
            // 
            resources.ApplyResources(this.variantsSelectControl, "variantsSelectControl");
            this.variantsSelectControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("variantsSelectControl.Appearance.Font")));
            this.variantsSelectControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("variantsSelectControl.Appearance.FontSizeDelta")));
            this.variantsSelectControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("variantsSelectControl.Appearance.FontStyleDelta")));
            this.variantsSelectControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("variantsSelectControl.Appearance.GradientMode")));
            this.variantsSelectControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("variantsSelectControl.Appearance.Image")));
            this.variantsSelectControl.Appearance.Options.UseFont = true;
            this.variantsSelectControl.Name = "variantsSelectControl";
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
            resources.ApplyResources(this.lineUserControl2, "lineUserControl2");
            this.lineUserControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl2.Appearance.Font")));
            this.lineUserControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("lineUserControl2.Appearance.FontSizeDelta")));
            this.lineUserControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("lineUserControl2.Appearance.FontStyleDelta")));
            this.lineUserControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("lineUserControl2.Appearance.GradientMode")));
            this.lineUserControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("lineUserControl2.Appearance.Image")));
            this.lineUserControl2.Appearance.Options.UseFont = true;
            this.lineUserControl2.Name = "lineUserControl2";
            this.lineUserControl2.TabStop = false;
            // 
            // promotedAttributesControl
            // 
            resources.ApplyResources(this.promotedAttributesControl, "promotedAttributesControl");
            this.promotedAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedAttributesControl.Appearance.Font")));
            this.promotedAttributesControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("promotedAttributesControl.Appearance.FontSizeDelta")));
            this.promotedAttributesControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("promotedAttributesControl.Appearance.FontStyleDelta")));
            this.promotedAttributesControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("promotedAttributesControl.Appearance.GradientMode")));
            this.promotedAttributesControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("promotedAttributesControl.Appearance.Image")));
            this.promotedAttributesControl.Appearance.Options.UseFont = true;
            this.promotedAttributesControl.ItemToEdit = null;
            this.promotedAttributesControl.Name = "promotedAttributesControl";
            // 
            // testCaseGroupBox
            // 
            resources.ApplyResources(this.testCaseGroupBox, "testCaseGroupBox");
            this.testCaseGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.testCaseGroupBox.Controls.Add(this.lineUserControl1);
            this.testCaseGroupBox.Controls.Add(this.estimatedDurationControl);
            this.testCaseGroupBox.Controls.Add(this.titleTextBox);
            this.testCaseGroupBox.Controls.Add(this.parentPathTextBox);
            this.testCaseGroupBox.Controls.Add(this.estimatedDurationLabel);
            this.testCaseGroupBox.Controls.Add(this.label2);
            this.testCaseGroupBox.Controls.Add(this.label1);
            this.testCaseGroupBox.Name = "testCaseGroupBox";
            // 
            // lineUserControl1
            // 
            resources.ApplyResources(this.lineUserControl1, "lineUserControl1");
            this.lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
            this.lineUserControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("lineUserControl1.Appearance.FontSizeDelta")));
            this.lineUserControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("lineUserControl1.Appearance.FontStyleDelta")));
            this.lineUserControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("lineUserControl1.Appearance.GradientMode")));
            this.lineUserControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("lineUserControl1.Appearance.Image")));
            this.lineUserControl1.Appearance.Options.UseFont = true;
            this.lineUserControl1.Name = "lineUserControl1";
            this.lineUserControl1.TabStop = false;
            // 
            // estimatedDurationControl
            // 
            resources.ApplyResources(this.estimatedDurationControl, "estimatedDurationControl");
            this.estimatedDurationControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("estimatedDurationControl.Appearance.Font")));
            this.estimatedDurationControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("estimatedDurationControl.Appearance.FontSizeDelta")));
            this.estimatedDurationControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("estimatedDurationControl.Appearance.FontStyleDelta")));
            this.estimatedDurationControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("estimatedDurationControl.Appearance.GradientMode")));
            this.estimatedDurationControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("estimatedDurationControl.Appearance.Image")));
            this.estimatedDurationControl.Appearance.Options.UseFont = true;
            this.estimatedDurationControl.Name = "estimatedDurationControl";
            this.estimatedDurationControl.ValueTimeSpan = System.TimeSpan.Parse("00:00:00");
            // 
            // titleTextBox
            // 
            resources.ApplyResources(this.titleTextBox, "titleTextBox");
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Properties.AccessibleDescription = resources.GetString("titleTextBox.Properties.AccessibleDescription");
            this.titleTextBox.Properties.AccessibleName = resources.GetString("titleTextBox.Properties.AccessibleName");
            this.titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
            this.titleTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("titleTextBox.Properties.Appearance.FontSizeDelta")));
            this.titleTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("titleTextBox.Properties.Appearance.FontStyleDelta")));
            this.titleTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("titleTextBox.Properties.Appearance.GradientMode")));
            this.titleTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("titleTextBox.Properties.Appearance.Image")));
            this.titleTextBox.Properties.Appearance.Options.UseFont = true;
            this.titleTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("titleTextBox.Properties.AutoHeight")));
            this.titleTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("titleTextBox.Properties.Mask.AutoComplete")));
            this.titleTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.BeepOnError")));
            this.titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
            this.titleTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.titleTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("titleTextBox.Properties.Mask.MaskType")));
            this.titleTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("titleTextBox.Properties.Mask.PlaceHolder")));
            this.titleTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.SaveLiteral")));
            this.titleTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.ShowPlaceHolders")));
            this.titleTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
            this.titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
            this.titleTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("titleTextBox.Properties.NullValuePromptShowForEmptyValue")));
            this.titleTextBox.Bold = false;
            // 
            // parentPathTextBox
            // 
            resources.ApplyResources(this.parentPathTextBox, "parentPathTextBox");
            this.parentPathTextBox.Name = "parentPathTextBox";
            this.parentPathTextBox.Properties.AccessibleDescription = resources.GetString("parentPathTextBox.Properties.AccessibleDescription");
            this.parentPathTextBox.Properties.AccessibleName = resources.GetString("parentPathTextBox.Properties.AccessibleName");
            this.parentPathTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("parentPathTextBox.Properties.Appearance.Font")));
            this.parentPathTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("parentPathTextBox.Properties.Appearance.FontSizeDelta")));
            this.parentPathTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("parentPathTextBox.Properties.Appearance.FontStyleDelta")));
            this.parentPathTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("parentPathTextBox.Properties.Appearance.GradientMode")));
            this.parentPathTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("parentPathTextBox.Properties.Appearance.Image")));
            this.parentPathTextBox.Properties.Appearance.Options.UseFont = true;
            this.parentPathTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("parentPathTextBox.Properties.AutoHeight")));
            this.parentPathTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("parentPathTextBox.Properties.Mask.AutoComplete")));
            this.parentPathTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("parentPathTextBox.Properties.Mask.BeepOnError")));
            this.parentPathTextBox.Properties.Mask.EditMask = resources.GetString("parentPathTextBox.Properties.Mask.EditMask");
            this.parentPathTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("parentPathTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.parentPathTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("parentPathTextBox.Properties.Mask.MaskType")));
            this.parentPathTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("parentPathTextBox.Properties.Mask.PlaceHolder")));
            this.parentPathTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("parentPathTextBox.Properties.Mask.SaveLiteral")));
            this.parentPathTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("parentPathTextBox.Properties.Mask.ShowPlaceHolders")));
            this.parentPathTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("parentPathTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
            this.parentPathTextBox.Properties.NullValuePrompt = resources.GetString("parentPathTextBox.Properties.NullValuePrompt");
            this.parentPathTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("parentPathTextBox.Properties.NullValuePromptShowForEmptyValue")));
            this.parentPathTextBox.Properties.ReadOnly = true;
            this.parentPathTextBox.Bold = false;
            this.parentPathTextBox.TabStop = false;
            // 
            // estimatedDurationLabel
            // 
            resources.ApplyResources(this.estimatedDurationLabel, "estimatedDurationLabel");
            this.estimatedDurationLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("estimatedDurationLabel.Appearance.Font")));
            this.estimatedDurationLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("estimatedDurationLabel.Appearance.FontSizeDelta")));
            this.estimatedDurationLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("estimatedDurationLabel.Appearance.FontStyleDelta")));
            this.estimatedDurationLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("estimatedDurationLabel.Appearance.GradientMode")));
            this.estimatedDurationLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("estimatedDurationLabel.Appearance.Image")));
            this.estimatedDurationLabel.Appearance.Options.UseFont = true;
            this.estimatedDurationLabel.Name = "estimatedDurationLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.FontSizeDelta = ((int)(resources.GetObject("label2.Appearance.FontSizeDelta")));
            this.label2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label2.Appearance.FontStyleDelta")));
            this.label2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label2.Appearance.GradientMode")));
            this.label2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label2.Appearance.Image")));
            this.label2.Appearance.Options.UseFont = true;
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            this.label1.Appearance.FontSizeDelta = ((int)(resources.GetObject("label1.Appearance.FontSizeDelta")));
            this.label1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label1.Appearance.FontStyleDelta")));
            this.label1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label1.Appearance.GradientMode")));
            this.label1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label1.Appearance.Image")));
            this.label1.Appearance.Options.UseFont = true;
            this.label1.Name = "label1";
            // 
            // moreInformationTabPage
            // 
            resources.ApplyResources(this.moreInformationTabPage, "moreInformationTabPage");
            this.moreInformationTabPage.Controls.Add(this.descriptionControl);
            this.moreInformationTabPage.Name = "moreInformationTabPage";
            // 
            // attachmentsTabPage
            // 
            resources.ApplyResources(this.attachmentsTabPage, "attachmentsTabPage");
            this.attachmentsTabPage.Controls.Add(this.attachmentsControl);
            this.attachmentsTabPage.Name = "attachmentsTabPage";
            // 
            // bugTrackerTabPage
            // 
            resources.ApplyResources(this.bugTrackerTabPage, "bugTrackerTabPage");
            this.bugTrackerTabPage.Controls.Add(this.bugTrackerItemsControl);
            this.bugTrackerTabPage.Name = "bugTrackerTabPage";
            // 
            // bugTrackerItemsControl
            // 
            resources.ApplyResources(this.bugTrackerItemsControl, "bugTrackerItemsControl");
            this.bugTrackerItemsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerItemsControl.Appearance.Font")));
            this.bugTrackerItemsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("bugTrackerItemsControl.Appearance.FontSizeDelta")));
            this.bugTrackerItemsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("bugTrackerItemsControl.Appearance.FontStyleDelta")));
            this.bugTrackerItemsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("bugTrackerItemsControl.Appearance.GradientMode")));
            this.bugTrackerItemsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("bugTrackerItemsControl.Appearance.Image")));
            this.bugTrackerItemsControl.Appearance.Options.UseFont = true;
            this.bugTrackerItemsControl.Name = "bugTrackerItemsControl";
            // 
            // attributesTabPage
            // 
            resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
            this.attributesTabPage.Controls.Add(this.attributesControl);
            this.attributesTabPage.Name = "attributesTabPage";
            // 
            // informationTabPage
            // 
            resources.ApplyResources(this.informationTabPage, "informationTabPage");
            this.informationTabPage.Controls.Add(this.propertyGrid);
            this.informationTabPage.Name = "informationTabPage";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.FontSizeDelta = ((int)(resources.GetObject("propertyGrid.Appearance.FontSizeDelta")));
            this.propertyGrid.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("propertyGrid.Appearance.FontStyleDelta")));
            this.propertyGrid.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("propertyGrid.Appearance.GradientMode")));
            this.propertyGrid.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("propertyGrid.Appearance.Image")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ShowCategories = true;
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
            // barDockControlTop
            // 
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.variantsInfoPictureBox);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Controls.Add(this.buttonEdit);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // PlannedTestCaseEditForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("PlannedTestCaseEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("PlannedTestCaseEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("PlannedTestCaseEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("PlannedTestCaseEditForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.plannedTestCaseEditTabControl);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MinimizeBox = false;
            this.Name = "PlannedTestCaseEditForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.plannedtestCaseEditForm_FormClosing);
            this.Load += new System.EventHandler(this.plannedtestCaseEditForm_Load);
            this.rtcSplitContainer1.Panel1.ResumeLayout(false);
            this.rtcSplitContainer1.Panel1.PerformLayout();
            this.rtcSplitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rtcSplitContainer1)).EndInit();
            this.rtcSplitContainer1.ResumeLayout(false);
            this.rtcSplitContainer2.Panel1.ResumeLayout(false);
            this.rtcSplitContainer2.Panel1.PerformLayout();
            this.rtcSplitContainer2.Panel2.ResumeLayout(false);
            this.rtcSplitContainer2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rtcSplitContainer2)).EndInit();
            this.rtcSplitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.variantsInfoPictureBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.plannedTestCaseEditTabControl)).EndInit();
            this.plannedTestCaseEditTabControl.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tasksGroupBox)).EndInit();
            this.tasksGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.promotedVariantAttributesGroupBox)).EndInit();
            this.promotedVariantAttributesGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).EndInit();
            this.promotedAttributesGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.testCaseGroupBox)).EndInit();
            this.testCaseGroupBox.ResumeLayout(false);
            this.testCaseGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parentPathTextBox.Properties)).EndInit();
            this.moreInformationTabPage.ResumeLayout(false);
            this.attachmentsTabPage.ResumeLayout(false);
            this.bugTrackerTabPage.ResumeLayout(false);
            this.attributesTabPage.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.formBottomPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        } // InitializeComponent()
		#endregion

		/// <summary>
		/// These factories are called from InitializeComponent inside the constructor. An override
		/// therefore runs before the derived class's constructor body and must not depend on fields
		/// set there.
		/// </summary>
		protected virtual Control CreatePlannedTextEditor(string name)
			=> new CombinedHtmlOrMarkdownEditorControl();

		/// <summary>
		/// Like the other factories, runs while InitializeComponent is still inside the
		/// constructor.
		/// </summary>
		protected virtual AttachmentsControl CreatePlannedAttachments()
			=> new AttachmentsControl();

		protected virtual AttributesControl CreatePlannedAttributes()
			=> new AttributesControl();

		/// <summary>
		/// Called twice: with true for the variant promoted editor and false for the case promoted
		/// editor; this default ignores the flag.
		/// </summary>
		protected virtual Attributes.PromotedAttributesControl CreatePlannedPromotedAttributes(bool variant)
			=> new Attributes.PromotedAttributesControl();

		protected virtual MultipleBugTrackerItemControl CreatePlannedBugTracker()
			=> new MultipleBugTrackerItemControl();

		protected virtual PlannedTestCaseVariantsSelectControl CreatePlannedVariants()
			=> new PlannedTestCaseVariantsSelectControl();

		/// <summary>
		/// Called on each Edit click; buttonEdit_Click disposes the form through its using block.
		/// </summary>
		protected virtual PlannedTestCaseResultItemEditForm CreatePlannedResultForm()
			=> new PlannedTestCaseResultItemEditForm();

		/// <summary>
		/// Called on each click of the info icon; variantsInfoPictureBox_Click disposes the form.
		/// </summary>
		protected virtual GenericPropertyInformationForm CreatePlannedInformationForm()
			=> new GenericPropertyInformationForm();

		/// <summary>
		/// Adjusts which tabs and controls exist for the current settings and selects the starting
		/// variant. Load calls it before FillItemToControls.
		/// </summary>
		protected override void InitiallyFillLists()
		{
			// The base lists are filled first, before any page is removed or control hidden here.
			base.InitiallyFillLists();

			// Settings are read once here; the measurement reads them again on every pass.
			var settings = ReadPlannedSettings();
			if (ReadSimplePlannedDialogs())
			{
				// With simple dialogs the more-information tab is dropped; the page stays owned by
				// components.
				plannedTestCaseEditTabControl.TabPages.Remove(moreInformationTabPage);
			} // if

			// With variants disabled the selector, the promoted variant group and the info icon
			// are all hidden.
			if (!ReadPlannedUseVariants())
			{
				variantsSelectControl.Visible = false;
				promotedVariantAttributesGroupBox.Visible = false;
				variantsInfoPictureBox.Visible = false;
			} // if

			// Duration is shown only when both UseTestingTimer and ShowTestCaseAdvancedFields are
			// on. The same rule hides metadata row 2 during measurement.
			estimatedDurationLabel.Visible = estimatedDurationControl.Visible = settings.UseTestingTimer;
			
			if (!settings.ShowTestCaseAdvancedFields)
			{
				estimatedDurationLabel.Visible = false;
				estimatedDurationControl.Visible = false;
			} // if

			// This runs before _plannedCaseReady is set, so a selection event raised here does not
			// fill the editors.
			variantsSelectControl.Initialize(PlannedTestCase, VariantToSelect);
			// The visibility changes above alter row heights, so a measurement is requested.
			QueuePlannedCaseEditorLayout();
		} // InitiallyFillLists()

		/// <summary>
		/// Moves the designer-created controls into TablePanels inside a scrollable control on the
		/// first tab. It hooks every change that can alter their heights to
		/// QueuePlannedCaseEditorLayout and builds the footer.
		/// </summary>
		private void InitializePlannedCaseEditorLayout()
		{
			// Paddings are cleared so that only the tables' own paddings and cell margins decide
			// the spacing.
			Padding = Padding.Empty;
			testCaseGroupBox.Padding = tasksGroupBox.Padding = variantsSelectControl.Padding = Padding.Empty;
			foreach (DevExpress.XtraTab.XtraTabPage page in plannedTestCaseEditTabControl.TabPages)
				page.Padding = Padding.Empty;
			// The tab control fills the form, and the footer docks below it.
			plannedTestCaseEditTabControl.Dock = DockStyle.Fill;
			plannedTestCaseEditTabControl.TabIndex = 0;
			// AutoScroll with AutoScrollMinSize set by the measurement lets a tall case scroll
			// vertically.
			_plannedCaseEditorScroll = new DevExpress.XtraEditors.XtraScrollableControl
			{
				Name = "plannedCaseEditorScroll",
				Dock = DockStyle.Fill,
				AutoScroll = true
			};
			xtraTabPage1.Controls.Add(_plannedCaseEditorScroll);
			// Docked at the top and not autosized, so its height comes only from the measurement;
			// the 16-pixel padding frames the first tab.
			plannedCaseEditorTablePanel = CreatePlannedCaseTable("plannedCaseEditorTablePanel", false, true, new Padding(16));
			_plannedCaseEditorScroll.Controls.Add(plannedCaseEditorTablePanel);
			// These row indices are fixed. MeasurePlannedCaseEditorLayout hides row 1 of this
			// table, row 2 of the metadata table and rows 0 and 1 of the tasks table by index, so
			// any reordering here must be mirrored there.
			AddPlannedCaseRow(plannedCaseEditorTablePanel, testCaseGroupBox, 0, false, new Padding(0, 0, 0, 12));
			AddPlannedCaseRow(plannedCaseEditorTablePanel, promotedAttributesGroupBox, 1, false, new Padding(0, 0, 0, 12));
			AddPlannedCaseRow(plannedCaseEditorTablePanel, tasksGroupBox, 2, true, Padding.Empty);

			_plannedCaseMetadataTable = CreatePlannedCaseTable("plannedCaseMetadataTable", true, true, Padding.Empty);
			// Removes the single 100 percent column made by CreatePlannedCaseTable before adding
			// the 30/70 pair.
			_plannedCaseMetadataTable.Columns.Clear();
			_plannedCaseMetadataTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 30));
			_plannedCaseMetadataTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 70));
			// The metadata table is autosized, so FitPlannedCasePanel keeps testCaseGroupBox
			// exactly as tall as it.
			FitPlannedCasePanel(testCaseGroupBox, _plannedCaseMetadataTable);
			(Control control, Control editor)[] metadataRows =
			[
				(label1, parentPathTextBox),
				(label2, titleTextBox),
				(estimatedDurationLabel, estimatedDurationControl)
			];
			// The row index equals the position in metadataRows, so the duration pair must stay at
			// index 2. The separator line follows in row 3 and spans both columns.
			for (int index = 0; index < metadataRows.Length; index++)
			{
				_plannedCaseMetadataTable.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
				DialogTableLayout.AddCell(_plannedCaseMetadataTable, metadataRows[index].control, index, 0, new Padding(0, 4, 12, 8));
				DialogTableLayout.AddCell(_plannedCaseMetadataTable, metadataRows[index].editor, index, 1, new Padding(0, 0, 2, 8));
			} // for
			// Fourth row for the separator; its index 3 is the next after the three metadata rows.
			_plannedCaseMetadataTable.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
			DialogTableLayout.AddCell(_plannedCaseMetadataTable, lineUserControl1, 3, 0, new Padding(0, 0, 2, 0));
			_plannedCaseMetadataTable.SetColumnSpan(lineUserControl1, 2);

			// Dock Fill plus AutoSize lets the duration editor take the cell width while reporting
			// its own height.
			estimatedDurationControl.Dock = DockStyle.Fill;
			estimatedDurationControl.AutoSize = true;
			// AutoHeight lets the two text editors size to their font, which the autosized rows
			// then follow.
			parentPathTextBox.Properties.AutoHeight = titleTextBox.Properties.AutoHeight = true;

			// The case promoted editor and its separator line get their own two-row table inside
			// promotedAttributesGroupBox.
			FitPlannedCasePromotedPanel(promotedAttributesGroupBox, promotedAttributesControl, lineUserControl2,
				"plannedCasePromotedTable");
			// Dock Fill, not autosized: the tasks table takes whatever height the stretched outer
			// row gives it.
			_plannedCaseTasksTable = CreatePlannedCaseTable("plannedCaseTasksTable", false, false, Padding.Empty);
			tasksGroupBox.Controls.Add(_plannedCaseTasksTable);
			AddPlannedCaseRow(_plannedCaseTasksTable, variantsSelectControl, 0, false, new Padding(0, 0, 0, 12));
			AddPlannedCaseRow(_plannedCaseTasksTable, promotedVariantAttributesGroupBox, 1, false, new Padding(0, 0, 0, 12));
			AddPlannedCaseRow(_plannedCaseTasksTable, rtcSplitContainer1, 2, true, Padding.Empty);
			// AutoSize lets the selector report its own height to its autosized row.
			variantsSelectControl.AutoSize = true;
			FitPlannedCasePromotedPanel(promotedVariantAttributesGroupBox, promotedVariantAttributesControl, lineUserControl3,
				"plannedCaseVariantPromotedTable");
			// Promoted attribute controls can gain child editors after this point. ControlAdded
			// hooks each new descendant and its label text so that the panel heights follow the
			// content.
			ObservePlannedCasePromotedContent(promotedAttributesControl);
			ObservePlannedCasePromotedContent(promotedVariantAttributesControl);
			// The inner split container fills the second panel of the outer one.
			rtcSplitContainer2.Dock = DockStyle.Fill;
			// Each text area becomes a label row over a stretched editor row inside its split
			// panel.
			AddPlannedCaseTextTable(rtcSplitContainer1.Panel1, label4, prerequisitesDescriptionTextBox, "plannedCasePrerequisitesTable");
			AddPlannedCaseTextTable(rtcSplitContainer2.Panel1, label5, testStepsDescriptionTextBox, "plannedCaseStepsTable");
			AddPlannedCaseTextTable(rtcSplitContainer2.Panel2, label6, expectedResultsDescriptionTextBox, "plannedCaseResultsTable");

			// The first tab gets its frame from the outer table padding, so only the other pages
			// get a 16-pixel padding.
			foreach (DevExpress.XtraTab.XtraTabPage page in plannedTestCaseEditTabControl.TabPages)
				if (page != xtraTabPage1)
					page.Padding = new Padding(16);
			// Clearing the designer size limits lets Dock Fill alone decide the size of these tab
			// contents.
			foreach (Control content in new Control[] { descriptionControl, attachmentsControl, bugTrackerItemsControl, attributesControl, propertyGrid })
			{
				content.Dock = DockStyle.Fill;
				content.MinimumSize = content.MaximumSize = Size.Empty;
			}
			// The footer is built before the metrics are applied below.
			InitializePlannedCaseEditorFooter();
			// Resizing the viewport changes wrapping and the minimum outer height.
			_plannedCaseEditorScroll.SizeChanged += (_, _) => QueuePlannedCaseEditorLayout();
			// Requests made before the handle existed were dropped, so one is queued as soon as it
			// exists.
			_plannedCaseEditorScroll.HandleCreated += (_, _) => QueuePlannedCaseEditorLayout();
			// A measurement skipped while the first tab was hidden is redone when it becomes
			// visible.
			xtraTabPage1.VisibleChanged += (_, _) => QueuePlannedCaseEditorLayout();
			// These four controls sit in autosized rows, so any change of their size or visibility
			// changes the content height.
			foreach (Control editor in new Control[] { testCaseGroupBox, promotedAttributesGroupBox, promotedVariantAttributesGroupBox, variantsSelectControl })
			{
				editor.SizeChanged += (_, _) => QueuePlannedCaseEditorLayout();
				editor.VisibleChanged += (_, _) => QueuePlannedCaseEditorLayout();
			} // foreach
			// The six labels above editors can wrap, so text, appearance and width changes all
			// trigger a new measurement.
			foreach (var label in new[] { label1, label2, estimatedDurationLabel, label4, label5, label6 })
			{
				label.TextChanged += (_, _) => QueuePlannedCaseEditorLayout();
				label.Appearance.Changed += (_, _) => QueuePlannedCaseEditorLayout();
				// measuredWidth is declared inside the loop, so each label's handler keeps its own
				// last width.
				int measuredWidth = label.Width;
				label.SizeChanged += (_, _) =>
				{
					// Only a change of width requeues the layout. The measurement sets MinimumSize
					// height on these labels, and reacting to that height change would loop.
					// During a measurement the change is only flagged, and the finally block in
					// QueuePlannedCaseEditorLayout replays it once.
					if (label.Width == measuredWidth) return;
					measuredWidth = label.Width;
					if (_measuringCaseLayout) _plannedCaseWidthChangedDuringMeasure = true;
					else QueuePlannedCaseEditorLayout();
				};
			} // foreach
			// Sizable, so the user can resize; the minimum size set in
			// UpdatePlannedCaseEditorMetrics bounds it.
			FormBorderStyle = FormBorderStyle.Sizable;
			// This runs after InitializePlannedCaseEditorFooter, so the DPI-scaled button sizes
			// replace the unscaled 75 x 28 set there.
			UpdatePlannedCaseEditorMetrics();
		} // InitializePlannedCaseEditorLayout()

		/// <summary>
		/// Creates a one-column table; top docks it at the top, otherwise it fills its parent, and
		/// autoSize lets it grow and shrink with content.
		/// </summary>
		private static DevExpress.Utils.Layout.TablePanel CreatePlannedCaseTable(string name, bool autoSize, bool top,
			Padding padding)
		{
			var table = new DevExpress.Utils.Layout.TablePanel
			{
				Name = name,
				Dock = top ? DockStyle.Top : DockStyle.Fill,
				AutoSize = autoSize,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Padding = padding,
				Margin = Padding.Empty
			};
			// This single relative column fills the whole width; callers may insert more columns.
			table.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
			// The table has no rows yet; callers add them with AddPlannedCaseRow or directly.
			return table;
		} // CreatePlannedCaseTable(...)

		/// <summary>
		/// Appends one row and places child in it. The row argument must equal the index of the row
		/// just added, so calls must go in order 0, 1, 2.
		/// </summary>
		private static void AddPlannedCaseRow(DevExpress.Utils.Layout.TablePanel table, Control child, int row,
			bool stretch, Padding margin)
		{
			// A stretch row takes the remaining height; the other rows take their content's
			// height.
			table.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(
				stretch ? DevExpress.Utils.Layout.TablePanelEntityStyle.Relative : DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize,
				100));
			DialogTableLayout.AddCell(table, child, row, 0, margin);
		} // AddPlannedCaseRow(...)

		/// <summary>
		/// Puts the table into the panel and ties the panel height to the table height.
		/// </summary>
		private static void FitPlannedCasePanel(Control panel, DevExpress.Utils.Layout.TablePanel table)
		{
			panel.Controls.Add(table);
			// The panel follows every later height change of its table. The first PerformLayout
			// gives it a correct starting height.
			table.SizeChanged += (_, _) => panel.Height = table.Height;
			// Without this first layout the table would still have its unmeasured height when
			// copied to the panel.
			table.PerformLayout();
			panel.Height = table.Height;
		} // FitPlannedCasePanel(...)

		/// <summary>
		/// Builds editor row 0 with an 8-pixel bottom margin and line row 1; the table is not
		/// autosized, so MeasurePlannedCasePromotedPanel sets its height.
		/// </summary>
		private static void FitPlannedCasePromotedPanel(Control panel, Control editor, Control line, string name)
		{
			var table = CreatePlannedCaseTable(name, false, true, Padding.Empty);
			AddPlannedCaseRow(table, editor, 0, false, new Padding(0, 0, 0, 8));
			AddPlannedCaseRow(table, line, 1, false, Padding.Empty);
			FitPlannedCasePanel(panel, table);
		} // FitPlannedCasePromotedPanel(...)

		/// <summary>
		/// Walks the control and all current descendants, and through ControlAdded every later one,
		/// so any new editor or label text in a promoted area requests a measurement.
		/// </summary>
		private void ObservePlannedCasePromotedContent(Control control)
		{
			control.ControlAdded += (_, e) =>
			{
				// The new child is observed recursively before the layout request, so its own
				// later children are also tracked.
				ObservePlannedCasePromotedContent(e.Control);
				QueuePlannedCaseEditorLayout();
			};
			// Only labels get text and appearance hooks, because their wrapped text decides the
			// height.
			if (control is DevExpress.XtraEditors.LabelControl label)
			{
				label.TextChanged += (_, _) => QueuePlannedCaseEditorLayout();
				label.Appearance.Changed += (_, _) => QueuePlannedCaseEditorLayout();
			} // if
			foreach (Control child in control.Controls)
				ObservePlannedCasePromotedContent(child);
		} // ObservePlannedCasePromotedContent(...)

		/// <summary>
		/// Builds a label row over a stretched editor row and registers the table for the
		/// measurement; calls must keep the order prerequisites, steps, results.
		/// </summary>
		private void AddPlannedCaseTextTable(Control panel, Control label, Control editor, string name)
		{
			var table = CreatePlannedCaseTable(name, false, false, Padding.Empty);
			AddPlannedCaseRow(table, label, 0, false, new Padding(0, 0, 0, 4));
			AddPlannedCaseRow(table, editor, 1, true, Padding.Empty);
			panel.Controls.Add(table);
			_plannedCaseTextTables.Add(table);
		} // AddPlannedCaseTextTable(...)

		/// <summary>
		/// Builds the footer: the info icon in an autosized left column and a wrapping button flow
		/// in the relative column, with a height measured after each layout.
		/// </summary>
		private void InitializePlannedCaseEditorFooter()
		{
			// Docked at the bottom and autosized, so the footer grows when the buttons wrap.
			formBottomPanel1.Dock = DockStyle.Bottom;
			formBottomPanel1.AutoSize = true;
			formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			formBottomPanel1.Padding = Padding.Empty;
			// The footer and its parts do not validate, so clicks there do not trigger validation
			// of the editor being left.
			formBottomPanel1.CausesValidation = false;
			formBottomPanel1.TabIndex = 1;
			// Autosized and docked at the top of the footer, with 16-pixel sides and 12-pixel top
			// and bottom.
			var footer = CreatePlannedCaseTable("plannedCaseFooterTable", true, true, new Padding(16, 12, 16, 12));
			footer.CausesValidation = false;
			// Column 0 autosizes to the info icon, and the actions take the relative column
			// created by CreatePlannedCaseTable.
			footer.Columns.Insert(0, new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
			// One autosized row holds both the icon and the actions.
			footer.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
			DialogTableLayout.AddCell(footer, variantsInfoPictureBox, 0, 0, new Padding(0, 0, 12, 8));
			variantsInfoPictureBox.Dock = DockStyle.None;
			variantsInfoPictureBox.Anchor = AnchorStyles.Left;
			// Applied again in UpdatePlannedCaseEditorMetrics on every font or DPI change.
			VariantInformationPicture.Configure(variantsInfoPictureBox);
			// Several button captions would otherwise make the table as wide as
			// their horizontal sum.  Keep the kind-specific actions together and
			// let them wrap inside the measured 100 percent action cell.
			var actions = new FlowLayoutPanel
			{
				Name = "plannedCaseEditorActions",
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				WrapContents = true,
				FlowDirection = FlowDirection.RightToLeft,
				CausesValidation = false,
				Padding = new Padding(0, 0, 0, 2)
			};
			// With RightToLeft flow the first button added sits rightmost. Cancel is on the right,
			// OK to its left and Edit to the left of OK. Narrow widths wrap them onto further
			// rows.
			foreach (var button in new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton[] { buttonCancel, buttonOK, buttonEdit })
			{
				actions.Controls.Add(button);
				button.Dock = DockStyle.None;
				button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				button.AutoSize = true;
				// These unscaled minimums are replaced by UpdatePlannedCaseEditorMetrics, which
				// runs after this method.
				button.MinimumSize = new Size(75, 28);
				button.Margin = new Padding(8, 0, 0, 8);
			} // foreach
			// Tab order starts at OK, then Cancel.
			buttonOK.TabIndex = 0;
			buttonCancel.TabIndex = 1;
			// Focus can move to Cancel without validating the editor it leaves, so an invalid
			// field cannot block closing.
			buttonCancel.CausesValidation = false;
			DialogTableLayout.AddCell(footer, actions, 0, 1, Padding.Empty);
			// The returned link is kept so UpdateReusableStepsUi can set its text and visibility;
			// clicking it calls OpenReusableStepsInWeb.
			_reusableStepsWebLink = ReusableStepsWindowsUi.AddLink(footer, 2, OpenReusableStepsInWeb);
			formBottomPanel1.Controls.Add(footer);
			// A wrap that appears only after ControlAdded changes ClientSize would
			// be clipped before the next resize.
			bool measurementQueued = false;
			void QueueFooterMeasurement()
			{
				// measurementQueued folds repeated Layout events into one posted measurement.
				// Without a handle nothing is posted, and HandleCreated queues it later.
				if (!actions.IsHandleCreated || actions.IsDisposed || measurementQueued) return;
				measurementQueued = true;
				// Posted rather than run inline, so the measurement sees the flow panel after its
				// current layout finished.
				actions.BeginInvoke(new Action(MeasureFooter));
			} // QueueFooterMeasurement()
			void MeasureFooter()
			{
				measurementQueued = false;
				// The posted call can run after the form has closed, so disposal is checked again.
				if (actions.IsDisposed || IsDisposed || Disposing) return;
				// The height is the lowest visible button edge plus its bottom margin plus the
				// panel padding. Example: two wrapped rows of 28-pixel buttons with 8-pixel bottom
				// margins end at 64, which gives 64 + 8 + 2 = 74. With no visible button the
				// height is 2.
				int height = actions.Controls.Cast<Control>().Where(control => control.Visible)
					.Select(control => control.Bottom + control.Margin.Bottom).DefaultIfEmpty(0).Max() + actions.Padding.Vertical;
				// Assigning MinimumSize raises Layout again, so setting it only on change keeps
				// this measurement from requeuing itself.
				if (actions.MinimumSize.Height != height) actions.MinimumSize = new Size(0, height);
				// After the flow height changes, the footer and then the editor viewport above it
				// are laid out again.
				formBottomPanel1.NormalizeFooterLayout();
				footer.PerformLayout();
				// A taller footer leaves less viewport for the editor, so the editor heights are
				// recomputed.
				QueuePlannedCaseEditorLayout();
			}
			// Every layout of the flow panel, including one caused by a wrap, schedules a
			// measurement.
			actions.Layout += (_, _) => QueueFooterMeasurement();
			actions.HandleCreated += (_, _) => QueueFooterMeasurement();
			// Gives the footer an initial layout before the form is shown.
			footer.PerformLayout();
			// These are reassigned after the buttons moved into the FlowLayoutPanel.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			// Applied after the footer exists, since it configures the form's tab frames as a
			// whole.
			DialogTableLayout.ConfigureDialogTabFrames(this);
		} // InitializePlannedCaseEditorFooter()

		/// <summary>
		/// Folds layout requests into one measurement posted to the UI thread; callers may call it
		/// from any size, text or visibility event.
		/// </summary>
		private void QueuePlannedCaseEditorLayout()
		{
			// BeginInvoke needs a window handle, so requests made before HandleCreated are dropped
			// and the HandleCreated handler queues again. A pending request or a running
			// measurement also absorbs further requests, which folds bursts of SizeChanged and
			// TextChanged into one pass.
			if (!IsHandleCreated || IsDisposed || Disposing || _plannedCaseLayoutQueued
				|| _measuringCaseLayout || plannedCaseEditorTablePanel == null)
				return;
			_plannedCaseLayoutQueued = true;
			// Posting lets the current layout or event finish before heights are read.
			BeginInvoke(new Action(() =>
			{
				_plannedCaseLayoutQueued = false;
				// The main page is not measured while hidden; its VisibleChanged handler queues
				// again when it is shown.
				if (IsDisposed || Disposing || !xtraTabPage1.Visible) return;
				// While set, size changes caused by the measurement itself are swallowed or only
				// flagged instead of queuing more passes.
				_measuringCaseLayout = true;
				try { MeasurePlannedCaseEditorLayout(); }
				finally
				{
					_measuringCaseLayout = false;
					// _measuringCaseLayout has been cleared at this point, so the replayed request
					// is not dropped by the guard.
					if (_plannedCaseWidthChangedDuringMeasure)
					{
						_plannedCaseWidthChangedDuringMeasure = false;
						QueuePlannedCaseEditorLayout();
					} // if
				} // try
			}));
		} // QueuePlannedCaseEditorLayout()

		private void MeasurePlannedCaseEditorLayout()
		{
			// Up to three passes are made. Hiding a row or resizing a promoted panel can change
			// the width of the scroll viewport, which rewraps labels and makes the heights from
			// the previous pass stale. The loop stops early once the widths are stable and both
			// promoted editors fit inside their panels.
			for (int pass = 0; pass < 3; pass++)
			{
				// Widths are captured to detect whether this pass changed them; unchanged widths
				// end the loop.
				int previousClientWidth = _plannedCaseEditorScroll.ClientSize.Width;
				int previousPromotedWidth = promotedAttributesGroupBox.Width;
				int previousVariantPromotedWidth = promotedVariantAttributesGroupBox.Width;
				// A first layout makes the widths current before the label and editor sizes are
				// queried.
				plannedCaseEditorTablePanel.PerformLayout();
				_plannedCaseTasksTable.PerformLayout();
				foreach (var table in _plannedCaseTextTables) table.PerformLayout();
				var settings = ReadPlannedSettings();
				// Duration row index 2 follows the order of metadataRows in
				// InitializePlannedCaseEditorLayout.
				_plannedCaseMetadataTable.Rows[2].Visible = settings.UseTestingTimer
					&& settings.ShowTestCaseAdvancedFields;
				// Math.Max(1, ...) keeps the size query off a zero width before the panel is laid
				// out. A preferred height of 0 means there is nothing to show, so the row is
				// hidden.
				plannedCaseEditorTablePanel.Rows[1].Visible = !promotedAttributesControl.WantHide
					&& promotedAttributesControl.GetPreferredSize(new Size(Math.Max(1,
						promotedAttributesGroupBox.Width), 0)).Height > 0;
				// Show the variant selector only when variants are enabled, and the
				// promoted variant section only when it also has something to edit.
				_plannedCaseTasksTable.Rows[0].Visible = ReadPlannedUseVariants();
				// ReadPlannedUseVariants reads the current settings on every pass, so a changed
				// setting takes effect on the next measurement.
				_plannedCaseTasksTable.Rows[1].Visible = ReadPlannedUseVariants()
					&& !promotedVariantAttributesControl.WantHide
					&& promotedVariantAttributesControl.GetPreferredSize(new Size(Math.Max(1,
						promotedVariantAttributesGroupBox.Width), 0)).Height > 0;
				// Layout again so hidden rows free their width and height before labels are
				// measured.
				plannedCaseEditorTablePanel.PerformLayout();
				_plannedCaseTasksTable.PerformLayout();
				// Each label gets a minimum height equal to its wrapped text height at its current
				// width.
				foreach (var label in new[] { label1, label2, estimatedDurationLabel, label4, label5, label6 })
				{
					// MinimumSize is cleared first because GetPreferredSize is bounded by it;
					// otherwise a label that got wider would keep the previous pass's height.
					label.MinimumSize = Size.Empty;
					label.MinimumSize = new Size(0, label.GetPreferredSize(new Size(Math.Max(1,
						label.Width), 0)).Height);
				}
				// Both promoted panels are sized from their editors at the current panel widths.
				MeasurePlannedCasePromotedPanel(promotedAttributesGroupBox, promotedAttributesControl, lineUserControl2);
				MeasurePlannedCasePromotedPanel(promotedVariantAttributesGroupBox, promotedVariantAttributesControl, lineUserControl3);
				_plannedCaseMetadataTable.PerformLayout();
				// The metadata table height decides the case group height; the duration row is
				// already shown or hidden above.
				testCaseGroupBox.Height = _plannedCaseMetadataTable.Height;
				// Each text table must hold exactly one LabelControl as a direct child, or
				// Single() throws. _plannedCaseTextTables keeps the order prerequisites, steps,
				// results from AddPlannedCaseTextTable, and textHeights[0..2] are read by that
				// position below. Each entry is the label's preferred height plus its margin plus
				// TextAreaMinimum, e.g. 15 + 4 + 62 = 81 pixels at 96 DPI.
				int[] textHeights = _plannedCaseTextTables.Select(table => table.Controls.Cast<Control>()
					.OfType<DevExpress.XtraEditors.LabelControl>().Single()).Select(label =>
						PlannedCasePreferredHeight(label) + label.Margin.Vertical + TextAreaMinimum()).ToArray();
				// The splitter is 6 logical pixels, matching the SplitterWidth set in
				// UpdatePlannedCaseEditorMetrics.
				int splitter = LogicalToDeviceUnits(6);
				// Example with 81 pixels per text area and a 6-pixel splitter: the inner part is
				// 81 + 81 + 6 = 168, and the total is 81 + 168 + 6 = 255.
				int splitDetailHeight = 0;
				if (!rtcSplitContainer1.Panel1Collapsed) splitDetailHeight += textHeights[0];
				if (!rtcSplitContainer1.Panel2Collapsed)
				{
					if (!rtcSplitContainer2.Panel1Collapsed) splitDetailHeight += textHeights[1];
					if (!rtcSplitContainer2.Panel2Collapsed) splitDetailHeight += textHeights[2];
					if (!rtcSplitContainer2.Panel1Collapsed && !rtcSplitContainer2.Panel2Collapsed)
						splitDetailHeight += splitter;
				} // if
				if (!rtcSplitContainer1.Panel1Collapsed && !rtcSplitContainer1.Panel2Collapsed)
					splitDetailHeight += splitter;
				// Hidden or collapsed parts add nothing. The splitter width counts only between
				// two open panels, as in the sums above.
				int tasksHeight = PlannedCaseVisibleHeight(variantsSelectControl)
					+ PlannedCaseVisibleHeight(promotedVariantAttributesGroupBox)
					+ (rtcSplitContainer1.Visible ? splitDetailHeight : 0);
				// The outer padding counts once; each visible group adds its height and margin.
				int caseContentHeight = plannedCaseEditorTablePanel.Padding.Vertical
					+ PlannedCaseVisibleHeight(testCaseGroupBox)
					+ PlannedCaseVisibleHeight(promotedAttributesGroupBox)
					+ tasksHeight;
				// The table is never shorter than the viewport, so the stretched tasks row fills
				// spare space. When the content is taller, AutoScrollMinSize makes the control
				// scroll. Example: a viewport of 400 and content of 520 give a height of 520 and a
				// scrollbar.
				plannedCaseEditorTablePanel.Height = Math.Max(_plannedCaseEditorScroll.ClientSize.Height,
					caseContentHeight);
				// Width 0 requests no horizontal scrolling; only the height can exceed the
				// viewport.
				_plannedCaseEditorScroll.AutoScrollMinSize = new Size(0, plannedCaseEditorTablePanel.Height);
				// The new height is laid out so the tasks table and split containers reach their
				// final size before the minimums are set.
				plannedCaseEditorTablePanel.PerformLayout();
				_plannedCaseTasksTable.PerformLayout();
				// This is the minimum for the outer container's second panel, which holds the
				// inner container: steps plus results, plus one splitter when both inner panels
				// are open.
				int inner = (rtcSplitContainer2.Panel1Collapsed ? 0 : textHeights[1])
					+ (rtcSplitContainer2.Panel2Collapsed ? 0 : textHeights[2])
					+ (!rtcSplitContainer2.Panel1Collapsed && !rtcSplitContainer2.Panel2Collapsed ? splitter : 0);
				// The outer container keeps prerequisites above, and the steps plus results block
				// below.
				SetPlannedCaseSplitterMinimum(rtcSplitContainer1, textHeights[0], inner);
				SetPlannedCaseSplitterMinimum(rtcSplitContainer2, textHeights[1], textHeights[2]);

				// The pass ends only when no width moved and both promoted editors fit inside
				// their panels.
				if (_plannedCaseEditorScroll.ClientSize.Width == previousClientWidth
					&& promotedAttributesGroupBox.Width == previousPromotedWidth
					&& promotedVariantAttributesGroupBox.Width == previousVariantPromotedWidth
					&& promotedAttributesControl.Height <= promotedAttributesGroupBox.Height
					&& promotedVariantAttributesControl.Height <= promotedVariantAttributesGroupBox.Height) break;
			} // for
		} // MeasurePlannedCaseEditorLayout()

		/// <summary>
		/// Sizes one promoted panel to its editor's preferred height at the panel width plus the
		/// separator line and margins.
		/// </summary>
		private static void MeasurePlannedCasePromotedPanel(Control panel, Control editor, Control line)
		{
			// FitPlannedCasePromotedPanel put exactly one TablePanel into each promoted panel, and
			// Single() depends on that.
			var table = panel.Controls.OfType<DevExpress.Utils.Layout.TablePanel>().Single();
			// A zero width before layout would distort the preferred-size query, so at least 1 is
			// used.
			int width = Math.Max(1, panel.ClientSize.Width);
			int editorHeight = editor.GetPreferredSize(new Size(width, 0)).Height;
			// Set only on change, since every assignment raises size events that queue layouts.
			if (editor.Height != editorHeight) editor.Height = editorHeight;
			// Example: an editor of 40, its row margin of 8, a line of 2 with no margin and no
			// table padding give 50.
			int panelHeight = editorHeight + editor.Margin.Vertical + line.Height + line.Margin.Vertical
				+ table.Padding.Vertical;
			// Table and panel are both set because the table is not autosized.
			table.Height = panelHeight;
			panel.Height = panelHeight;
			// Ordinary label settings such as wrapping can appear after measuring the
			// height.  Repair that without formatting twice on the normal path.
			table.PerformLayout();
			// If that layout moved any of the three heights, they are set back to the measured
			// values once.
			if (editor.Height != editorHeight || table.Height != panelHeight || panel.Height != panelHeight)
			{
				editor.Height = editorHeight;
				table.Height = panelHeight;
				panel.Height = panelHeight;
			} // if
		} // MeasurePlannedCasePromotedPanel(...)

		/// <summary>
		/// Resets the minimums, then, if both panels are open and fit, clamps the splitter into the
		/// allowed range and applies the minimums.
		/// </summary>
		private static void SetPlannedCaseSplitterMinimum(System.Windows.Forms.SplitContainer split,
			int first, int second)
		{
			// Ensure the guard itself cannot veto the geometry update.
			split.Panel1MinSize = split.Panel2MinSize = 0;
			// When the container is too short for both minimums, the minimums stay at zero and the
			// splitter is left where it is.
			if (split.Panel1Collapsed || split.Panel2Collapsed
				|| split.Height < first + second + split.SplitterWidth)
				return;
			// The height check above guarantees first <= Height - second - SplitterWidth, so
			// Math.Clamp gets a valid range and cannot throw. Example: Height 300, first 81,
			// second 168 and splitter 6 clamp the distance into 81..126.
			split.SplitterDistance = Math.Clamp(split.SplitterDistance, first, split.Height - second
				- split.SplitterWidth);
			// The distance is clamped first, so it already lies within both minimums when they are
			// set.
			split.Panel1MinSize = first;
			split.Panel2MinSize = second;
		} // SetPlannedCaseSplitterMinimum(...)

		/// <summary>
		/// At least 62 logical pixels, or three text lines plus 11 logical pixels. Example at 96
		/// DPI with a Font.Height of 15: 3 * 15 + 11 = 56, so 62 is used; a height of 20 gives 71.
		/// </summary>
		private int TextAreaMinimum()
			=> Math.Max(LogicalToDeviceUnits(62), 3 * Font.Height + LogicalToDeviceUnits(11));

		/// <summary>
		/// Height the control wants at its current width, with at least 1 pixel of width.
		/// </summary>
		private static int PlannedCasePreferredHeight(Control control)
			=> control.GetPreferredSize(new Size(Math.Max(1, control.Width), 0)).Height;

		/// <summary>
		/// Height plus vertical margin, or 0 when hidden. Example: height 40 with margin 0 top and
		/// 12 bottom gives 52.
		/// </summary>
		private static int PlannedCaseVisibleHeight(Control control)
			=> control.Visible ? control.Height + control.Margin.Vertical : 0;

		/// <summary>
		/// Applies DPI-scaled sizes: the form minimum from a 527 x 522 base, button minimums and
		/// padding, the splitter widths and the info icon.
		/// </summary>
		private void UpdatePlannedCaseEditorMetrics()
		{
			// This is recomputed on font and DPI changes so that the minimum size, the button
			// padding and the splitters follow the scale.
			MinimumSize = ResourceFormSize.Minimum(this, typeof(PlannedTestCaseEditForm), new Size(527, 522));
			foreach (var button in new System.Windows.Forms.Control[] { buttonOK, buttonCancel, buttonEdit })
			{
				button.MinimumSize = LogicalToDeviceUnits(new Size(75, 28));
				button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4),
					LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
			}
			// Both containers use 6 logical pixels, the same value the measurement adds per open
			// splitter.
			rtcSplitContainer2.SplitterWidth = rtcSplitContainer1.SplitterWidth = LogicalToDeviceUnits(6);
			VariantInformationPicture.Configure(variantsInfoPictureBox);
			// Scaled sizes change every height, so the layout is measured again.
			QueuePlannedCaseEditorLayout();
		} // UpdatePlannedCaseEditorMetrics()

		/// <summary>
		/// Base handling runs first so LogicalToDeviceUnits uses the new DPI.
		/// </summary>
		protected override void OnDpiChanged(DpiChangedEventArgs e)
		{
			base.OnDpiChanged(e);
			UpdatePlannedCaseEditorMetrics();
		} // OnDpiChanged(...)

		/// <summary>
		/// Design mode does nothing here; at run time the whole load sequence runs in this handler.
		/// </summary>
		private void plannedtestCaseEditForm_Load(object sender, System.EventArgs e)
		{
			if (!DesignModeHelper.IsDesignMode)
			{
				// The order matters. The default size and scaled metrics come first, then
				// RestoreState can apply saved geometry before centering. The splitter positions
				// are restored only after the content has been filled.
				ClientSize = ResourceFormSize.StartClient(this, typeof(PlannedTestCaseEditForm), new Size(584, 562));
				UpdatePlannedCaseEditorMetrics();
				this.RestoreState();
				CenterToParent();

				// Lists and visibility come before the field fill, because FillItemToControls
				// reads the selected variant set up here.
				InitiallyFillLists();
				FillItemToControls();
				// This is set only after the first fill. PlannedCaseVariantChanged ignores
				// selection events until then, and fillVariantToControls has already shown the
				// selected variant.
				_plannedCaseReady = true;

				// In a template context the result cannot be edited, so Edit is hidden.
				if (ReadPlannedTemplateContext())
				{
					this.buttonEdit.Visible = false;
				} // if

				// The splitters are restored after the fill, when the text areas have content and
				// minimum heights.
				plannedTestCaseEditTabControl.RestoreState();
				rtcSplitContainer1.RestoreState();
				rtcSplitContainer2.RestoreState();

				// Enables OK and Edit from the loaded data.
				UpdateUI();
			} // if
		} // plannedtestCaseEditForm_Load(...)

		/// <summary>
		/// Saves the same form, tab and splitter state that Load restores, whether the dialog
		/// closes by OK or Cancel.
		/// </summary>
		private void plannedtestCaseEditForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			this.SaveState();
			plannedTestCaseEditTabControl.SaveState();
			rtcSplitContainer1.SaveState();
			rtcSplitContainer2.SaveState();
		} // plannedtestCaseEditForm_FormClosing(...)


		#region Fill methods
		/// <summary>
		/// Copies the dialog fields back into PlannedTestCase and its selected variant: base
		/// fields, description and promoted values.
		/// </summary>
		protected override void FillControlsToItem()
		{
			// The base fields are copied before the promoted editors are validated.
			base.FillControlsToItem();

			// Both promoted editors are validated before anything in this method writes
			// DescriptionRaw or stores promoted values.
			promotedAttributesControl.ValidateControl();
			var settings = ReadPlannedSettings();

			// Variant promoted attributes take part only when variants are enabled; otherwise
			// FillPlannedVariant has cleared them.
			if (ReadPlannedUseVariants())
			{
				promotedVariantAttributesControl.ValidateControl();
			}
			// The description is written with the case's images folder, matching how
			// FillItemToControls loaded it.
			PlannedTestCase.DescriptionRaw = descriptionControl.GetRawText(ReadPlannedImagesPath(),
				ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);

			// Stores the case promoted values; buttonOK_Click catches a ValidationException from
			// this method and keeps the dialog open.
			promotedAttributesControl.Store();

			if (ReadPlannedUseVariants())
			{
				promotedVariantAttributesControl.Store();
			}
		} // FillControlsToItem()

		/// <summary>
		/// Loads PlannedTestCase into the controls, decides which pages remain and initializes the
		/// child controls with the case.
		/// </summary>
		protected override void FillItemToControls()
		{
			base.FillItemToControls();

			// Replaces the caption placeholder with the case title.
			Text = Text.Replace("{PlannedTestCaseTitle}", PlannedTestCase.Title);

			// With no PlannedTestCase the controls stay enabled.
			bool writable = true;
			if (PlannedTestCase != null)
			{
				writable = ControlsAreWritable(PlannedTestCase);
			} // if

			// One writable flag enables or disables all case and variant text fields together.
			parentPathTextBox.Enabled = titleTextBox.Enabled = estimatedDurationControl.Enabled
				= descriptionControl.Enabled
				= bugTrackerItemsControl.Enabled
				= prerequisitesDescriptionTextBox.Enabled
				= testStepsDescriptionTextBox.Enabled
				= expectedResultsDescriptionTextBox.Enabled
				= writable;
			promotedAttributesControl.IsReadOnly = promotedVariantAttributesControl.IsReadOnly = !writable;

			if (PlannedTestCase != null)
			{
				// The parent path is display only; its text box is read-only.
				parentPathTextBox.Text = ReadPlannedParentPath();
				titleTextBox.Text = PlannedTestCase.TestCaseTitle;
				estimatedDurationControl.ValueTimeSpan = PlannedTestCase.TestCaseEstimatedDuration;
				descriptionControl.SetRawText(PlannedTestCase.DescriptionRaw,
					ReadPlannedImagesPath(), ReadPlannedImagesUrl(), ImagesFolderPathPlaceHolderUsage.Use,
					OldImagesDeletion.CanDelete);
			} // if

			// May hide the attributes page.
			IncludePlannedAttributesPage();

			// When the page stays, the property grid is bound to the case.
			if (IncludePlannedInformationPage())
			{
				BindPlannedInformation();
			}
			else
			{
				// Without the information page, the variants info icon is hidden as well.
				variantsInfoPictureBox.Visible = false;
			}  // if

			// The selected variant's texts are loaded here, before _plannedCaseReady is set, and
			// without the rollback of PlannedCaseVariantChanged.
			fillVariantToControls();

			// Attachments and attributes are bound to the case, not to the variant.
			attachmentsControl.Initialize(PlannedTestCase);
			attributesControl.Initialize(PlannedTestCase,
				promotedAttributesControl,
				true);

			if (_hasBugTracker)
			{
				bugTrackerItemsControl.Initialize(PlannedTestCase);
			} // if

			// The case promoted editor is initialized last, after the attributes control has
			// received it.
			promotedAttributesControl.Initialize(promotedAttributesGroupBox, testCaseGroupBox, tasksGroupBox,
				true, PlannedTestCase, false, false, GetType().Name+" – Geplanter Testfall.");
		} // FillItemToControls()

      private void bugTrackerItemsControl_BeforeNew(object sender, EventArgs e)
      {
            // Pending edits go into PlannedTestCase, and StorePlannedCaseIfEmpty runs before the
            // bug tracker control creates its item.
            FillControlsToItem();
			StorePlannedCaseIfEmpty();
        } // bugTrackerItemsControl_BeforeNew(...)

		/// <summary>
		/// The tab caption shows the count through the resource format string.
		/// </summary>
		private void bugTrackerItemsControl_NeedUpdateItemCount(object sender, EventArgs e)
		{
			bugTrackerTabPage.Text = string.Format(Main.Properties.Resources.BugTrackerCount, bugTrackerItemsControl.BugTrackerItemCount);
		} // bugTrackerItemsControl_NeedUpdateItemCount(...)

		private void bugTrackerItemsControl_NeedUpdateItem(object sender, EventArgs e)
		{
			// Edits are only copied into the item here; nothing is stored.
			FillControlsToItem();
		} // bugTrackerItemsControl_NeedUpdateItem(...)

        private void attributesControl_BeforeNew(object sender, EventArgs e)
        {
			// This follows the same order as the bug tracker handler: edits are copied first, then
			// StorePlannedCaseIfEmpty runs before the new attribute.
			FillControlsToItem();
			StorePlannedCaseIfEmpty();
        } // attributesControl_BeforeNew(...)

		private void attachmentsControl_BeforeImport(object sender, EventArgs e)
		{
			// This follows the same order before an attachment import.
			FillControlsToItem();
			StorePlannedCaseIfEmpty();
		} // attachmentsControl_BeforeImport(...)
		#endregion

		#region Events
		/// <summary>
		/// Copies the edits into the item and closes; a validation error keeps the dialog open.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				FillControlsToItem();
				Close();
			} // try
			catch (SybeNix.Runtime.Code.Sys.ValidationException)
			{
				// buttonOK carries DialogResult.OK, which would close the dialog. Resetting it to
				// None keeps the dialog open after a validation error while the exception
				// propagates.
				DialogResult = System.Windows.Forms.DialogResult.None;
				throw;
			} // catch
		} // buttonOK_Click(...)

		/// <summary>
		/// Closes with the Cancel result from the button; nothing is copied into the item.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		} // buttonCancel_Click(...)

		/// <summary>
		/// Opens the result of the selected variant in its own dialog while holding a lock on it.
		/// </summary>
		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			var variant = variantsSelectControl.SelectedPlannedTestCaseVariant;
			// A null variant gives a null result; UpdateUI has then disabled Edit.
			var planned = ReadPlannedResult(variant);
			// The lock is held for as long as the result dialog is open. UpdateUI enables Edit
			// only when ReadPlannedResult returned an item.
			using (LockPlannedResult(planned))
			{
				using (var resultForm = CreatePlannedResultForm())
				{
					// The result is editable when there is no PlannedTestCase, or when the form is
					// editable and ControlsAreWritable allows it.
					resultForm.IsReadOnly = !(PlannedTestCase is null || (!IsReadOnly && ControlsAreWritable(PlannedTestCase)));
					resultForm.PlannedTestCaseResultItem = planned;

					// OK stores only an editable result, and any other dialog result reloads the
					// item to drop changes made in the dialog. OK on a read-only result does
					// neither.
					if (ShowPlannedResultForm(resultForm) == DialogResult.OK)
					{
						// Store(null) writes the result only when the dialog was editable.
						if (!resultForm.IsReadOnly)
							planned.Store(null);
					} // if
					else
					{
						// Drops any changes the result dialog made to the in-memory item.
						planned.Reload();
					} // else
				} // using
			} // using
		} // buttonEdit_Click(...)

		/// <summary>
		/// Shows property information for the selected variant, or for the case; the form is
		/// disposed after it closes.
		/// </summary>
		private void variantsInfoPictureBox_Click(object sender, System.EventArgs e)
		{
			using (var gpiForm = CreatePlannedInformationForm())
			{
				var planned = variantsSelectControl.SelectedPlannedTestCaseVariant;
				// With no selected variant, the information shown is that of the planned case.
				if (planned is null)
				{
					InitializePlannedInformationForm(gpiForm, PlannedTestCase);
				}
				else
				{
					InitializePlannedInformationForm(gpiForm, planned);
				}
				ShowPlannedInformationForm(gpiForm);
			} // using
		} // variantsInfoPictureBox_Click(...)

      #endregion

        /// <summary>
        /// Virtual so a subclass can supply the managed flags without the business object.
        /// </summary>
        protected virtual bool ReadPlannedManagedSteps(PlannedTestCaseVariant variant) => variant.HasManagedTestSteps;
        protected virtual bool ReadPlannedManagedExpectedResults(PlannedTestCaseVariant variant)
            => variant.HasManagedExpectedResults;

        /// <summary>
        /// Sets the read-only state of the steps and results editors and the link visibility for
        /// the given variant.
        /// </summary>
        private void UpdateReusableStepsUi(PlannedTestCaseVariant variant)
        {
            // A null variant counts as unmanaged, so both editors stay writable. A managed part is
            // made read-only.
            bool managedSteps = variant != null && ReadPlannedManagedSteps(variant);
            bool managedExpectedResults = variant != null && ReadPlannedManagedExpectedResults(variant);
            testStepsDescriptionTextBox.SetReadOnly(managedSteps);
            expectedResultsDescriptionTextBox.SetReadOnly(managedExpectedResults);

            if (_reusableStepsWebLink == null)
                return;

            // The text is set on each call.
            _reusableStepsWebLink.Text = ReusableStepsWindowsUi.Text("ReusableStepsSnapshot");
            // The link is shown only when the project enables web links and at least one part is
            // managed.
            _reusableStepsWebLink.Visible = PlannedTestCase.Project.Settings.ShowWindowsWebLinks
                && (managedSteps || managedExpectedResults);
        } // UpdateReusableStepsUi(...)

        /// <summary>
        /// Opens the web composition page for the selected variant through the web access
        /// controller.
        /// </summary>
        private void OpenReusableStepsInWeb()
        {
            var variant = variantsSelectControl.SelectedPlannedTestCaseVariant;
            // The link opens only for a selected variant with a positive ID while web links are
            // enabled. InvariantCulture keeps the digits in the query independent of the UI
            // culture.
            if (variant == null || variant.ID <= 0 || !PlannedTestCase.Project.Settings.ShowWindowsWebLinks)
                return;

            Main.WebAccess.WebAccessOpenFromWindowsUiController.CheckOpen(
                "project/reusable-test-steps/composition?plannedTestCaseVariantID="
                + variant.ID.ToString(System.Globalization.CultureInfo.InvariantCulture));
        } // OpenReusableStepsInWeb()

		/// <summary>
		/// Read from the current project on every call, so callers always see the live settings.
		/// </summary>
		protected virtual SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings ReadPlannedSettings()
			=> MainHost.Current.CurrentProject.Settings;
		protected virtual bool ReadPlannedUseVariants() => ReadPlannedSettings().UseTestVariants;
		/// <summary>
		/// Without a current user the simple dialogs are off.
		/// </summary>
		protected virtual bool ReadSimplePlannedDialogs()
			=> MainHost.Current.CurrentUser?.ProjectSettings.UseSimpleDialogsWhereApplicable ?? false;
		protected virtual bool ReadPlannedTemplateContext() => PlannedTestCase.IsTemplateContext;
		protected virtual bool IncludePlannedBugTrackerPage()
			=> ExtendedFormBase.CheckHideBugTrackerOnlyTabPage(bugTrackerTabPage);
		protected virtual void IncludePlannedAttributesPage()
			=> ExtendedFormBase.CheckHideAttributesTabPage(attributesTabPage);
		protected virtual bool IncludePlannedInformationPage()
			=> ExtendedFormBase.CheckHideInformationTabPage(informationTabPage);
		protected virtual void BindPlannedInformation()
			=> ExtendedFormBase.BindInformationsToPropertyGrid(PlannedTestCase, propertyGrid);
		protected virtual string ReadPlannedParentPath() => PlannedTestCase.PlannedTestUnit.VisualPath;
		/// <summary>
		/// A variant uses its own inline images folder; without one the case folder is used.
		/// </summary>
		protected virtual string ReadPlannedImagesPath(PlannedTestCaseVariant variant = null)
			=> variant is null ? PlannedTestCase.HtmlEditorInlineImagesFolderPath.FullName
				: variant.HtmlEditorInlineImagesFolderPath.FullName;
		/// <summary>
		/// Chooses the images URL the same way as the path: the variant's, or the case's when none
		/// is given.
		/// </summary>
		protected virtual string ReadPlannedImagesUrl(PlannedTestCaseVariant variant = null)
			=> variant is null ? MainHost.Current.DesktopResources.GetImagesUrl(PlannedTestCase)
				: MainHost.Current.DesktopResources.GetImagesUrl(variant);
		/// <summary>
		/// Called by the three BeforeNew or BeforeImport handlers after FillControlsToItem.
		/// </summary>
		protected virtual void StorePlannedCaseIfEmpty() => PlannedTestCase.StoreIfEmpty(null);
		/// <summary>
		/// Null for a null variant, which disables Edit.
		/// </summary>
		protected virtual PlannedTestCaseResultItem ReadPlannedResult(PlannedTestCaseVariant variant)
			=> variant?.ResultItem;
		/// <summary>
		/// The returned handle is disposed when buttonEdit_Click leaves its using block.
		/// </summary>
		protected virtual IDisposable LockPlannedResult(PlannedTestCaseResultItem result)
			=> MainHost.Current.CurrentProject.LockManager.Lock(result);
		protected virtual DialogResult ShowPlannedResultForm(PlannedTestCaseResultItemEditForm form) => form.ShowDialog(this);
		protected virtual void InitializePlannedInformationForm(GenericPropertyInformationForm form, Runtime.Code.BusinessLogic.Base.DBObjectBase item)
			=> form.Initialize(item);
		protected virtual DialogResult ShowPlannedInformationForm(GenericPropertyInformationForm form) => form.ShowDialog(this);

		#region BasePlannedTestCaseEditForm overrides
		/// <summary>
		/// Writable as decided by the base form. FillItemToControls enables the fields, and UpdateUI
		/// enables OK, only when this returns true.
		/// </summary>
		public override bool ControlsAreWritable(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase obj)
		{
			return base.ControlsAreWritable(obj);
		} // ControlsAreWritable(...)

        /// <summary>
        /// Extends the base state with OK, Edit and the editing rights of attachments, attributes
        /// and bug tracker items.
        /// </summary>
        public override void UpdateUI()
		{
            // The base state is applied first, and the assignments below override it.
            base.UpdateUI();

			// OK also needs a title that is not blank after trimming; "   " disables it. Import,
			// attribute and bug tracker editing follow the state of OK.
			buttonOK.Enabled = !IsReadOnly
				&& ControlsAreWritable(PlannedTestCase)
				&& (titleTextBox.Text.Trim().Length > 0);
			// Edit depends only on the selected variant having a result, not on write access; the
			// result dialog handles read-only.
			buttonEdit.Enabled = ReadPlannedResult(variantsSelectControl.SelectedPlannedTestCaseVariant) is not null;

			// Import and edit rights follow OK, so a read-only or untitled case cannot gain
			// attachments or bug tracker items.
			attachmentsControl.AllowImport = attachmentsControl.AllowEdit = bugTrackerItemsControl.AllowEdit = buttonOK.Enabled;
			attributesControl.AllowEdit = attributesControl.AllowNew = buttonOK.Enabled;
		} // UpdateUI()
		#endregion

		/// <summary>
		/// Loads the selected variant and records it as displayed; used for the first fill only.
		/// </summary>
		private void fillVariantToControls()
		{
			var plannedVariant = variantsSelectControl.SelectedPlannedTestCaseVariant;
			FillPlannedVariant(plannedVariant);
			_displayedPlannedVariant = plannedVariant;
		} // fillVariantToControls()

		/// <summary>
		/// Loads the newly selected variant, and on failure reloads the previously displayed one
		/// before rethrowing.
		/// </summary>
		private void PlannedCaseVariantChanged(object sender, EventArgs e)
		{
			// Selection changes are ignored until Load has done the first fill.
			if (!_plannedCaseReady) return;
			var target = variantsSelectControl.SelectedPlannedTestCaseVariant;
			var displayed = _displayedPlannedVariant;
			// This is captured before UpdateUI changes it, so the rollback can restore it.
			bool hadResult = buttonEdit.Enabled;
			try
			{
				// The new variant is loaded before UpdateUI so the Edit state matches its result.
				FillPlannedVariant(target);
				UpdateUI();
				// This is updated only after a successful fill, so the catch block restores the
				// variant that is really shown.
				_displayedPlannedVariant = target;
			} // try
			catch (Exception ex)
			{
				// A failed display switch must not leave the promoted and body
				// fields for two unrelated variants; restore the previous one.
				try
				{
					// Reloads the previous variant so the editors match one variant again.
					FillPlannedVariant(displayed);
					// Restores Edit to its state from before UpdateUI, which may already have run.
					buttonEdit.Enabled = hadResult;
				} // try
				catch (Exception restoreEx)
				{
					// When the restore also fails, both exceptions are raised together; otherwise
					// the original exception is rethrown.
					throw new AggregateException("Failed to restore the displayed planned variant after a loading error.",
						ex, restoreEx);
				} // catch
				throw;
			} // catch
		} // PlannedCaseVariantChanged(...)

		/// <summary>
		/// Loads the variant's promoted attributes and its three texts into the editors and updates
		/// the reusable steps controls.
		/// </summary>
		private void FillPlannedVariant(PlannedTestCaseVariant plannedVariant)
		{
			// With no variant the three texts are empty, and images resolve against the planned
			// case's folder and URL.
			var prerequisitesText = plannedVariant?.TestCasePrerequisitesDescriptionRaw ?? string.Empty;
			var testStepsText = plannedVariant?.TestCaseTestStepsDescriptionRaw ?? string.Empty;
			var expectedResultsText = plannedVariant?.TestCaseExpectedResultsDescriptionRaw ?? string.Empty;
			// Path and URL come from the variant when there is one, otherwise from the case.
			string imagesPath = ReadPlannedImagesPath(plannedVariant);
			string imagesUrl = ReadPlannedImagesUrl(plannedVariant);

			// The promoted variant editor is bound only when variants are enabled and a variant
			// exists.
			if (ReadPlannedUseVariants() && plannedVariant != null)
			{
				promotedVariantAttributesControl.Initialize(promotedVariantAttributesGroupBox, variantsSelectControl, rtcSplitContainer1,
					true, plannedVariant, false, false, GetType().Name+" – Geplante Testfall-Variante.");
			}
			else
			{
				// Measurement also hides this row when variants are off or the promoted editor has
				// nothing to show.
				promotedVariantAttributesControl.Clear();
				promotedVariantAttributesGroupBox.Visible = false;
			} // if

			// The text areas stay visible even without a variant, then showing empty texts.
			rtcSplitContainer1.Visible = true;

			// Prerequisites are always loaded with CanDelete.
			prerequisitesDescriptionTextBox.SetRawText(prerequisitesText,
				imagesPath, imagesUrl, ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);
			// Managed steps and managed results are loaded with OldImagesDeletion.None; all other
			// texts use CanDelete.
			testStepsDescriptionTextBox.SetRawText(testStepsText,
				imagesPath, imagesUrl, ImagesFolderPathPlaceHolderUsage.Use,
				plannedVariant is null || !ReadPlannedManagedSteps(plannedVariant) ? OldImagesDeletion.CanDelete : OldImagesDeletion.None);
			expectedResultsDescriptionTextBox.SetRawText(expectedResultsText,
				imagesPath, imagesUrl, ImagesFolderPathPlaceHolderUsage.Use,
				plannedVariant is null || !ReadPlannedManagedExpectedResults(plannedVariant) ? OldImagesDeletion.CanDelete : OldImagesDeletion.None);
			// Read-only states and the link follow the managed flags of this variant.
			UpdateReusableStepsUi(plannedVariant);

            // New texts change the label and editor heights, so the layout is measured again.
            QueuePlannedCaseEditorLayout();
		} // FillPlannedVariant(...)

	} // PlannedTestCaseEditForm
} // SybeNix.Main.TestPlansAndRuns.PlannedTestCases
