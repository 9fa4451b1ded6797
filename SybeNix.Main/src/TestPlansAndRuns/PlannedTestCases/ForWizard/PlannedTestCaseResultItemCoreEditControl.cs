/*
 * Edits one planned test case result inside a test-run wizard. It covers the result choice, a
 * running duration timer, HTML or Markdown remarks, promoted attributes, an optional single
 * bug-tracker item and an external tool launcher. NotifyCreated must come before the other Notify
 * calls, because it stores the owner they all read. NotifyFillControlsToItem and NotifyStore write
 * values back to the item. The external tool button runs either a legacy script or a configured
 * Local Bridge process on a background worker, writes the outcome to the result item and reloads
 * the controls. The layout is rebuilt in code as a scrollable one-column table, and its row
 * heights are remeasured in a posted, coalesced pass whenever sizes, DPI, fonts or content change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeClientServerShared.ExternalTools;
using SybeNix.LocalBridge.Execution;
using SybeNix.LocalBridge.Policy;
using SybeNix.LocalBridge.Protocol;
using SybeNix.Main.AppHost;
using SybeNix.Main.Attributes;
using SybeNix.Main.BugTracker.BugTrackerItemEditing;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.ExternalTools;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main;
using SybeNix.Main.Properties;
using SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using System.Text.Json;
using System.Globalization;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// This is the full editor variant: IsQuick returns false. The protected virtual Create*,
    /// Read*, Has* and Can* members are the points where a subclass can swap child controls or data
    /// sources.
    /// </summary>
    public class PlannedTestCaseResultItemCoreEditControl : ExtendedUserControlBase, IPlannedTestCaseResultItemEditControl
    {
        /// <summary>
        /// Owning editor, set only in NotifyCreated. Nearly every method dereferences it without a
        /// check; MeasureResultCoreLayout is the exception and tests it for null.
        /// </summary>
        PlannedTestCaseResultItemEditControl _owner;
        /// <summary>
        /// Form name plus a dot, put in front of the timer preference key. It stays null when the
        /// control has no form at NotifyCreated time, and then the concatenated key has no form
        /// part.
        /// </summary>
        string _storagePrefix;
        /// <summary>
        /// Fill-docked scroller that hosts resultEditorTablePanel. Its client size drives the
        /// table's width and height, and a change to it triggers a relayout.
        /// </summary>
        XtraScrollableControl _resultEditorScroll;
        /// <summary>
        /// The header table holds the result label and combo plus the duration group. The duration
        /// table nests the time picker and the start/stop button. The description table stacks
        /// label3 over the editor. The actions table holds the two external tool buttons.
        /// </summary>
        TablePanel _resultHeaderTable, _resultDurationTable, _resultDescriptionTable, _resultActionsTable;
        /// <summary>
        /// True while the duration group sits on row 0 beside the combo. ArrangeResultHeader moves
        /// cells only when the mode it computes differs from this value.
        /// </summary>
        bool _resultHeaderSideBySide;
        /// <summary>
        /// Combo width computed in ArrangeResultHeader, at least 80 logical units.
        /// MeasureResultCoreLayout reuses it as the combo's minimum width in side-by-side mode.
        /// </summary>
        int _resultComboWidth;
        /// <summary>
        /// Label column width shared by the header label and the promoted attributes.
        /// MeasureResultCoreLayout computes it before ArrangeResultHeader reads it.
        /// </summary>
        int _resultSharedLabelWidth;
        /// <summary>
        /// The queued flag merges many layout requests into one posted pass. The measuring flag
        /// blocks requests raised by the size changes that the pass itself causes.
        /// </summary>
        bool _resultLayoutQueued, _measuringResultLayout;
        /// <summary>
        /// Last computed minimum content height. The next measurement starts the table at least
        /// this tall, so it does not collapse before its rows are remeasured.
        /// </summary>
        int _resultMinimumContentHeight;

        /// <summary>
        /// Writes the control values back into the result item. Both attribute controls are
        /// validated before anything is stored. The description is converted to raw text relative
        /// to the item's inline images folder, and old images may be deleted. The timer is stopped
        /// so the displayed duration keeps matching the value just written.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyFillControlsToItem()
        {
            OtherPromotedAttributesControl?.ValidateControl();
            promotedAttributesControl.ValidateControl();
            _owner.PlannedTestCaseResultItem.TestResult = testResultComboBox.Value;
            _owner.PlannedTestCaseResultItem.Duration = durationControl.ValueTimeSpan;

            _owner.PlannedTestCaseResultItem.DescriptionRaw = descriptionControl.GetRawText(
                ReadCoreResultImagesPath(), ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);

            OtherPromotedAttributesControl?.Store();
            promotedAttributesControl.Store();

            timer.Stop();
        }

        /// <summary>
        /// Builds the child controls through the virtual factories.
        /// </summary>
        public PlannedTestCaseResultItemCoreEditControl()
        {
            // InitializeComponent calls the virtual Create* factories. A subclass override
            // therefore runs before that subclass's constructor body and cannot rely on fields
            // that body sets.
            InitializeComponent();

            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                // Outside design mode, each of these children gets its own name as its Tag, and
                // Text takes the control's Name.
                descriptionControl.Tag = descriptionControl.Name;
                mainBodyPanel.Tag = mainBodyPanel.Name;
                bugTrackerPanel.Tag = bugTrackerPanel.Name;

                Text = Name;
            }
        }

        Control IPlannedTestCaseResultItemEditControl.Self { get { return this; } }
        /// <summary>
        /// Marks this as the full editor rather than the quick variant.
        /// </summary>
        bool IPlannedTestCaseResultItemEditControl.IsQuick { get { return false; } }

        /// <summary>
        /// First call from the owner. It stores the owner and sets up the description editor. It
        /// hides the timer label, picker and button when the project setting turns the testing
        /// timer off. It also derives the storage prefix from the hosting form's name.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyCreated(PlannedTestCaseResultItemEditControl owner)
        {
            _owner = owner;

            InitializeCoreResultDescription(descriptionControl);

            // testdurationstuff
            if (!ReadCoreResultSettings().UseTestingTimer)
            {
                durationLabel.Visible = false;
                durationControl.Visible = false;
                buttonStartStop.Visible = false;
            }

            Form form = FindForm();
            if (form != null)
            {
                _storagePrefix = form.Name + @".";
            }

            // Layout is only queued here. QueueResultCoreLayout does nothing until the handle
            // exists, and the HandleCreated hook queues it again at that point.
            QueueResultCoreLayout();
        }

        /// <summary>
        /// Runs the result-changed handler once with null arguments, so the bug-tracker part sees
        /// the loaded result, then clears the flag that handler raises.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyCoreLoad()
        {
            _owner.ShowPreview = true;
            testResultComboBox_SelectedIndexChanged(null, null);
            TestResultChanged = false; // needs to be here, because testResultComboBox_SelectedIndexChanged sets this to true

            // start/stop-Button
            timer.Enabled = !_owner.IsReadOnly && ReadCoreResultSettings().UseTestingTimer
                && ConvertHelper.ToBoolean(Ralvenor.VoyagerLibrary.Core.Tools.Storage.PersistanceHelper.RestoreValue(_storagePrefix + "rtchef.tr", true));
            // Image 0 is the list's "start" image and image 1 its "stop" image, so a running timer
            // shows stop. The restored preference defaults to true. With no saved value, an
            // editable item and the timer setting on, the timer therefore starts running on load.
            buttonStartStop.ImageIndex = timer.Enabled == false ? 0 : 1;
        }

        /// <summary>
        /// Set true on every run of the result combo handler and reset by NotifyCoreLoad and
        /// NotifyFillItemToControls. It ends up true only after a selection change that follows the
        /// load.
        /// </summary>
        public bool TestResultChanged { get; private set; }

        /// <summary>
        /// Stops the timer so no tick fires against a control that is being removed.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyBeforeRemove()
        {
            timer.Stop();
        }

        /// <summary>
        /// Enables or disables every input according to the owner's read-only state. The timer line
        /// can only stop the timer, never start it, so leaving read-only mode does not resume
        /// timing; the user has to press start again.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyReadOnlyChanged()
        {
            PlannedTestCaseResultItemEditControl.SetResultAttributesReadOnly(OtherPromotedAttributesControl, _owner.IsReadOnly);
            PlannedTestCaseResultItemEditControl.SetResultAttributesReadOnly(promotedAttributesControl, _owner.IsReadOnly);

            descriptionControl.Enabled = !_owner.IsReadOnly;
            buttonExternalTool.Enabled = !_owner.IsReadOnly;
            buttonEditExternalCode.Enabled = !_owner.IsReadOnly;
            testResultComboBox.Enabled = !_owner.IsReadOnly;
            durationControl.Enabled = !_owner.IsReadOnly;
            buttonStartStop.Enabled = !_owner.IsReadOnly;
            bugTrackerPanel.Enabled = !_owner.IsReadOnly;
            timer.Enabled = timer.Enabled && !_owner.IsReadOnly;
        }

        /// <summary>
        /// Stops timing and clears the inline promoted attributes. The optional second attributes
        /// control and the other fields keep their values.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyClear()
        {
            timer.Stop();
            promotedAttributesControl.Clear();
        }


        /// <summary>
        /// True when the combo holds a real result. IsCoreResultSelected rejects null and the
        /// project's empty and null placeholder results.
        /// </summary>
        bool IPlannedTestCaseResultItemEditControl.HasTestResultSelected
        {
            get
            {
                TestResult test_result = testResultComboBox.Value;
                return IsCoreResultSelected(test_result);
            }
        }

        /// <summary>
        /// Optional second attributes control, assigned from outside. Every use goes through a
        /// null-conditional call, so leaving it unset simply skips it.
        /// </summary>
        public PromotedAttributesControl OtherPromotedAttributesControl { private get; set; }


        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private PromotedAttributesControl promotedAttributesControl;
        private MyPanelControl mainBodyPanel;
        private MyLabelControl label3;
        private CombinedHtmlOrMarkdownEditorControl descriptionControl;
        /// <summary>
        /// Outer one-column table, created in InitializeResultCoreLayout rather than by the
        /// designer. Rows 0 to 4 hold, in order, the header, promoted attributes, description body,
        /// external tool panel and bug tracker.
        /// </summary>
        private TableLayoutPanel resultEditorTablePanel;
        private MySimpleButton buttonStartStop;
        private System.Windows.Forms.ImageList startStopImageList;
        private MyLabelControl durationLabel;
        private FendaNex.TimeSpanPicker durationControl;
        private TestResultControl testResultComboBox;
        private MyLabelControl label2;
        private MyPanelControl bugTrackerPanel;
        private SingleBugTrackerItemControl bugTrackerPlannedTestCaseResultItemControl;
        /// <summary>
        /// While running it ticks every 1000 ms, and each tick adds that interval to the duration
        /// picker.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private MySimpleButton buttonExternalTool;
        private MySimpleButton buttonEditExternalCode;
        private MyPanelControl headPanel;
        private MyPanelControl externalProgPanel;
        /// <summary>
        /// Designer separator panels; InitializeResultCoreLayout hides all four.
        /// </summary>
        private MyPanelControl separator3Panel;
        private MyPanelControl separator4Panel;
        private MyPanelControl separator2Panel;
        private MyPanelControl separator1Panel;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container owns the image list and the timer, so disposing it releases both.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestCaseResultItemCoreEditControl));
            promotedAttributesControl = CreateCoreResultAttributes();
            mainBodyPanel = new MyPanelControl();
            descriptionControl = (CombinedHtmlOrMarkdownEditorControl)CreateCoreResultDescription();
            label3 = new MyLabelControl();
            buttonEditExternalCode = new MySimpleButton();
            buttonExternalTool = new MySimpleButton();
            buttonStartStop = new MySimpleButton();
            startStopImageList = new System.Windows.Forms.ImageList(components);
            durationLabel = new MyLabelControl();
            durationControl = new FendaNex.TimeSpanPicker();
            testResultComboBox = CreateCoreResultSelector();
            label2 = new MyLabelControl();
            bugTrackerPanel = new MyPanelControl();
            bugTrackerPlannedTestCaseResultItemControl = CreateCoreResultBugTracker();
            timer = new System.Windows.Forms.Timer(this.components);
            headPanel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            externalProgPanel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            separator3Panel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            separator4Panel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            separator2Panel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            separator1Panel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)(mainBodyPanel)).BeginInit();
            mainBodyPanel.SuspendLayout();
            testResultComboBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(bugTrackerPanel)).BeginInit();
            bugTrackerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headPanel)).BeginInit();
            this.headPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.externalProgPanel)).BeginInit();
            this.externalProgPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.separator3Panel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator4Panel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator2Panel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator1Panel)).BeginInit();
            SuspendLayout();
            // 
            // promotedAttributesControl
            // 
            promotedAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedAttributesControl.Appearance.Font")));
            promotedAttributesControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(promotedAttributesControl, "promotedAttributesControl");
            promotedAttributesControl.ItemToEdit = null;
            promotedAttributesControl.Name = "promotedAttributesControl";
            // 
            // mainBodyPanel
            // 
            mainBodyPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            mainBodyPanel.Controls.Add(descriptionControl);
            mainBodyPanel.Controls.Add(label3);
            resources.ApplyResources(mainBodyPanel, "mainBodyPanel");
            mainBodyPanel.Name = "mainBodyPanel";
            // 
            // descriptionControl
            // 
            descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(descriptionControl, "descriptionControl");
            descriptionControl.Name = "descriptionControl";
            // 
            // label3
            // 
            label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            label3.Appearance.Options.UseFont = true;
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // buttonEditExternalCode
            // 
            buttonEditExternalCode.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEditExternalCode.Appearance.Font")));
            buttonEditExternalCode.Appearance.Options.UseFont = true;
            buttonEditExternalCode.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            resources.ApplyResources(buttonEditExternalCode, "buttonEditExternalCode");
            buttonEditExternalCode.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.RightCenter;
            buttonEditExternalCode.ImageToTextIndent = 6;
            buttonEditExternalCode.ImageOptions.Image = null;
            buttonEditExternalCode.ImageOptions.SvgImage = ModernActionIcons.Vector("edit");
            buttonEditExternalCode.ImageOptions.SvgImageSize = new Size(16, 16);
            buttonEditExternalCode.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.None;
            buttonEditExternalCode.Name = "buttonEditExternalCode";
            buttonEditExternalCode.WantDrawFocusRectangle = true;
            buttonEditExternalCode.Click += new System.EventHandler(buttonEditExternalCode_Click);
            // 
            // buttonExternalTool
            // 
            buttonExternalTool.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonExternalTool.Appearance.Font")));
            buttonExternalTool.Appearance.Options.UseFont = true;
            resources.ApplyResources(buttonExternalTool, "buttonExternalTool");
            buttonExternalTool.Name = "buttonExternalTool";
            buttonExternalTool.WantDrawFocusRectangle = true;
            buttonExternalTool.Click += new System.EventHandler(buttonExternalTool_Click);
            // 
            // buttonStartStop
            // 
            buttonStartStop.AllowFocus = false;
            resources.ApplyResources(buttonStartStop, "buttonStartStop");
            buttonStartStop.Appearance.BackColor = System.Drawing.Color.Transparent;
            buttonStartStop.Appearance.BackColor2 = ((System.Drawing.Color)(resources.GetObject("buttonStartStop.Appearance.BackColor2")));
            buttonStartStop.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonStartStop.Appearance.Font")));
            buttonStartStop.Appearance.Options.UseBackColor = true;
            buttonStartStop.Appearance.Options.UseFont = true;
            buttonStartStop.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            buttonStartStop.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonStartStop.ImageOptions.ImageIndex")));
            buttonStartStop.ImageOptions.ImageList = startStopImageList;
            buttonStartStop.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            buttonStartStop.Name = "buttonStartStop";
            buttonStartStop.WantDrawFocusRectangle = true;
            buttonStartStop.Click += new System.EventHandler(buttonStartStop_Click);
            // 
            // startStopImageList
            // 
            startStopImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            startStopImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("startStopImageList.ImageStream")));
            startStopImageList.TransparentColor = System.Drawing.Color.Transparent;
            startStopImageList.Images.SetKeyName(0, "start");
            startStopImageList.Images.SetKeyName(1, "stop");
            // 
            // durationLabel
            // 
            resources.ApplyResources(durationLabel, "durationLabel");
            durationLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("durationLabel.Appearance.Font")));
            durationLabel.Appearance.Options.UseFont = true;
            durationLabel.Name = "durationLabel";
            // 
            // durationControl
            // 
            resources.ApplyResources(durationControl, "durationControl");
            durationControl.BackColor = System.Drawing.Color.White;
            durationControl.Name = "durationControl";
            durationControl.ShowDays = false;
            durationControl.ShowSeconds = true;
            durationControl.ShowToolTip = true;
            durationControl.Tag = "";
            durationControl.ValueString = "00.00:00:00";
            durationControl.ValueTimeSpan = System.TimeSpan.Parse("00:00:00");
            // 
            // testResultComboBox
            // 
            resources.ApplyResources(testResultComboBox, "testResultComboBox");
            testResultComboBox.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testResultComboBox.Appearance.Font")));
            testResultComboBox.Appearance.Options.UseFont = true;
            testResultComboBox.Name = "testResultComboBox";
            testResultComboBox.SelectedIndexChanged += new System.EventHandler(testResultComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            label2.Appearance.Options.UseFont = true;
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // bugTrackerPanel
            // 
            bugTrackerPanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            bugTrackerPanel.Appearance.Options.UseBackColor = true;
            bugTrackerPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            bugTrackerPanel.Controls.Add(bugTrackerPlannedTestCaseResultItemControl);
            resources.ApplyResources(bugTrackerPanel, "bugTrackerPanel");
            bugTrackerPanel.Name = "bugTrackerPanel";
            // 
            // bugTrackerPlannedTestCaseResultItemControl
            // 
            bugTrackerPlannedTestCaseResultItemControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerPlannedTestCaseResultItemControl.Appearance.Font")));
            bugTrackerPlannedTestCaseResultItemControl.Appearance.Options.UseFont = true;
            bugTrackerPlannedTestCaseResultItemControl.BugTrackerItem = null;
            bugTrackerPlannedTestCaseResultItemControl.ButtonRefreshVisible = false;
            bugTrackerPlannedTestCaseResultItemControl.ButtonSearchVisible = false;
            resources.ApplyResources(bugTrackerPlannedTestCaseResultItemControl, "bugTrackerPlannedTestCaseResultItemControl");
            bugTrackerPlannedTestCaseResultItemControl.Name = "bugTrackerPlannedTestCaseResultItemControl";
            // 
            // timer
            // 
            timer.Interval = 1000;
            timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // headPanel
            // 
            this.headPanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.headPanel.Appearance.Options.UseBackColor = true;
            this.headPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.headPanel.Controls.Add(this.testResultComboBox);
            this.headPanel.Controls.Add(this.label2);
            this.headPanel.Controls.Add(this.buttonStartStop);
            this.headPanel.Controls.Add(this.durationControl);
            this.headPanel.Controls.Add(this.durationLabel);
            resources.ApplyResources(this.headPanel, "headPanel");
            this.headPanel.Name = "headPanel";
            // 
            // externalProgPanel
            // 
            this.externalProgPanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.externalProgPanel.Appearance.Options.UseBackColor = true;
            this.externalProgPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.externalProgPanel.Controls.Add(this.buttonEditExternalCode);
            this.externalProgPanel.Controls.Add(this.buttonExternalTool);
            resources.ApplyResources(this.externalProgPanel, "externalProgPanel");
            this.externalProgPanel.Name = "externalProgPanel";
            // 
            // separator3Panel
            // 
            this.separator3Panel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.separator3Panel.Appearance.Options.UseBackColor = true;
            this.separator3Panel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.separator3Panel, "separator3Panel");
            this.separator3Panel.Name = "separator3Panel";
            // 
            // separator4Panel
            // 
            this.separator4Panel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.separator4Panel.Appearance.Options.UseBackColor = true;
            this.separator4Panel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.separator4Panel, "separator4Panel");
            this.separator4Panel.Name = "separator4Panel";
            // 
            // separator2Panel
            // 
            this.separator2Panel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.separator2Panel.Appearance.Options.UseBackColor = true;
            this.separator2Panel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.separator2Panel, "separator2Panel");
            this.separator2Panel.Name = "separator2Panel";
            // 
            // separator1Panel
            // 
            this.separator1Panel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.separator1Panel.Appearance.Options.UseBackColor = true;
            this.separator1Panel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.separator1Panel, "separator1Panel");
            this.separator1Panel.Name = "separator1Panel";
            // 
            // PlannedTestCaseResultItemCoreEditControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("PlannedTestCaseResultItemCoreEditControl.Appearance.Font")));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(mainBodyPanel);
            this.Controls.Add(this.separator2Panel);
            this.Controls.Add(this.separator3Panel);
            this.Controls.Add(promotedAttributesControl);
            this.Controls.Add(this.separator1Panel);
            this.Controls.Add(this.headPanel);
            this.Controls.Add(this.externalProgPanel);
            this.Controls.Add(this.separator4Panel);
            this.Controls.Add(bugTrackerPanel);
            this.Name = "PlannedTestCaseResultItemCoreEditControl";
            resources.ApplyResources(this, "$this");
            this.InitializeResultCoreLayout();
            ((System.ComponentModel.ISupportInitialize)(mainBodyPanel)).EndInit();
            mainBodyPanel.ResumeLayout(false);
            mainBodyPanel.PerformLayout();
            testResultComboBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(bugTrackerPanel)).EndInit();
            bugTrackerPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.headPanel)).EndInit();
            this.headPanel.ResumeLayout(false);
            this.headPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.externalProgPanel)).EndInit();
            this.externalProgPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.separator3Panel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator4Panel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator2Panel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separator1Panel)).EndInit();
            ResumeLayout(false);

        }

        /// <summary>
        /// Formats the completion manifest's remarks as an HTML paragraph heading that names the
        /// action, followed by a preformatted block. It returns an empty string when there is no
        /// manifest or its remarks are empty. Both the action id and the remarks are HTML-encoded,
        /// so remarks "a&lt;b" appear as "a&amp;lt;b" inside the pre element and are shown as text,
        /// not parsed as markup.
        /// </summary>
        static string CreateConfiguredLocalBridgeCompletionManifestRemarks(
            string actionId,
            ConfiguredProcessCompletionResult? manifest)
        {
            if (string.IsNullOrEmpty(manifest?.Remarks)) return string.Empty;

            StringBuilder builder = new StringBuilder();
            builder.Append(@"<p><strong>Local Bridge completion (")
                .Append(WebUtility.HtmlEncode(actionId))
                .Append(@")</strong></p><pre>")
                .Append(WebUtility.HtmlEncode(manifest.Remarks))
                .Append(@"</pre>");
            return builder.ToString();
        }

        /// <summary>
        /// Adds the manifest's attributes and linked files to the result item; a null manifest adds
        /// nothing. Each manifest attribute creates and stores a new attribute on the item, with no
        /// check against existing names. Each linked file is imported with the import flag true
        /// (artifacts pass false), then renamed to the manifest's file name and stored.
        /// </summary>
        void ApplyConfiguredLocalBridgeCompletionManifestDetails(ConfiguredProcessCompletionResult? manifest)
        {
            if (manifest == null) return;

            PlannedTestCaseResultItem result = _owner.PlannedTestCaseResultItem;
            Project project = result.Project;

            foreach (ConfiguredProcessCompletionAttribute completionAttribute in manifest.Attributes)
            {
                Attribute attribute = project.AttributeManager.CreateNewAttribute();
                attribute.Parent = result;
                attribute.Name = completionAttribute.Name;
                attribute.Value = completionAttribute.Value;
                attribute.Store();
            }

            foreach (ConfiguredProcessCompletionLinkedAttachment linkedAttachment in manifest.LinkedAttachments)
            {
                Attachment attachment = project.AttachmentManager.ImportFile(
                    new System.IO.FileInfo(linkedAttachment.FilePath),
                    true,
                    result,
                    MainHost.Current.CurrentUser);
                attachment.UserReadableName = linkedAttachment.FileName;
                attachment.Store();
            }
        }

        /// <summary>
        /// Opens the external tool editor for the test case modally; the UI is refreshed only when
        /// the dialog closes with OK.
        /// </summary>
        void buttonEditExternalCode_Click(object? sender, System.EventArgs e)
        {
            TestCase testCase = _owner.PlannedTestCaseResultItem.PlannedTestCase.TestCase;
            using (ExternalToolEditForm externalToolEditForm = new ExternalToolEditForm())
            {
                externalToolEditForm.Initialize(testCase);
                if (externalToolEditForm.ShowDialog(this) == DialogResult.OK)
                    UpdateUI();
            }
        }

        /// <summary>
        /// Runs the test case's external tool. The startup code is parsed once on the UI thread.
        /// Whether a configured action can be cancelled is decided before the worker starts,
        /// because the progress parameters need the cancellation mode when they are built.
        /// </summary>
        void buttonExternalTool_Click(object? sender, System.EventArgs e)
        {
            Project project = _owner.PlannedTestCaseResultItem.Project;
            TestCase testCase = _owner.PlannedTestCaseResultItem.PlannedTestCase.TestCase;
            ExternalToolCall externalTool = new ExternalToolCallManager(project).GetExternalToolCallByTestCase(testCase);
            LocalBridgeExternalToolParseResult localBridgeParse =
                LocalBridgeExternalToolConfiguration.Parse(externalTool.StartupCode);
            // A configured process can be cancelled only if the tool is cancellable, kills the
            // program on cancel, and the runner reports support for the action. The control values
            // are flushed to the item next, which also stops the timer, so the script or process
            // reads what the user has entered.
            bool canCancelConfiguredAction = CanCancelConfiguredLocalBridgeAction(externalTool, localBridgeParse);

            // Store control changes to item
            ((IPlannedTestCaseResultItemEditControl)this).NotifyFillControlsToItem();

            //// Show waiting dialog
            BackgroundWorkerLongProgressGuiParameters backgroundWorkerLongProgressGuiParameters = new BackgroundWorkerLongProgressGuiParameters
            {
                Worker = delegate (object? sender1, DoWorkEventArgs? _)
                {
                    // The worker delegate receives the progress worker as its sender, and both run
                    // paths use it to watch for cancellation.
                    BackgroundWorkerLongProgress backgroundWorker = (BackgroundWorkerLongProgress)sender1;

                    // An invalid configuration fails inside the worker, after the progress display
                    // has been set up, not before.
                    if (localBridgeParse.Status == LocalBridgeExternalToolParseStatus.Invalid)
                        throw new System.InvalidOperationException("The Local Bridge external tool configuration is invalid.");

                    // A configured process returns early; any other parse status runs the startup
                    // code as a legacy script.
                    if (localBridgeParse.Status == LocalBridgeExternalToolParseStatus.ConfiguredProcess)
                    {
                        RunConfiguredLocalBridgeAction(
                            localBridgeParse.Configuration,
                            backgroundWorker,
                            canCancelConfiguredAction);
                        return;
                    }
                    RunLegacyExternalToolScript(externalTool, backgroundWorker);
                },
                Text = Resources.CallingExternalProgram,
                CancellationMode = localBridgeParse.Status == LocalBridgeExternalToolParseStatus.Legacy
                    ? (externalTool.ScriptIsCancellable
                        ? ProgressCancellationMode.ExternalActionAware
                        : ProgressCancellationMode.NotAllowed)
                    : (canCancelConfiguredAction
                        ? ProgressCancellationMode.ExternalActionAware
                        : ProgressCancellationMode.NotAllowed)
            };
            // The empty using block creates the progress display from these parameters and
            // disposes it once its constructor returns. The reload below runs only after that
            // point and pulls whatever the run stored on the item back into the controls.
            using (BackgroundWorkerLongProgressGui backgroundWorkerLongProgressGui =
                new BackgroundWorkerLongProgressGui(backgroundWorkerLongProgressGuiParameters))
            { }
        
            // Reload
            ((IPlannedTestCaseResultItemEditControl)this).NotifyFillItemToControls();
        }

        /// <summary>
        /// Runs the startup code as a script, with a context describing the host, project, user,
        /// test run, planned test case, variant and result item. The execution environment receives
        /// the tool's kill-on-cancel setting, a cancelable wrapper around the worker, this control
        /// and the result item.
        /// </summary>
        void RunLegacyExternalToolScript(ExternalToolCall externalTool, BackgroundWorkerLongProgress backgroundWorker)
        {
            PlannedTestCaseResultItem result = _owner.PlannedTestCaseResultItem;
            PlannedTestCaseVariant variant = result.PlannedTestCaseVariant;
            PlannedTestCase plannedTestCase = variant.PlannedTestCase;
            ExternalToolCallScriptExecutorInformation information = new ExternalToolCallScriptExecutorInformation
            {
                CurrentHost = MainHost.Current,
                CurrentProject = result.Project,
                CurrentUser = MainHost.Current.CurrentUser,
                CurrentPlannedTestCaseVariant = variant,
                CurrentPlannedTestCase = plannedTestCase,
                CurrentTestRun = plannedTestCase.TestRun,
                CurrentPlannedTestCaseResultItem = result
            };
            ExternalToolCallScriptExecutor scriptExecutor =
                new ExternalToolCallScriptExecutor(
                    new DefaultExternalToolCallScriptExecutionEnvironment(
                        externalTool.KillExternalProgramOnCancel,
                        CancelHelper.ToCancelable(backgroundWorker),
                        this,
                        result));
            scriptExecutor.RunScript(externalTool.StartupCode, information);
        }

        /// <summary>
        /// Returns true only when all of these hold: the parse found a configured process, the tool
        /// is cancellable, it kills the program on cancel, and the runner reports cancellation
        /// support for the action id. Policy and configured-process exceptions mean no cancellation
        /// rather than an error; any other exception propagates.
        /// </summary>
        static bool CanCancelConfiguredLocalBridgeAction(
            ExternalToolCall externalTool,
            LocalBridgeExternalToolParseResult localBridgeParse)
        {
            if (localBridgeParse.Status != LocalBridgeExternalToolParseStatus.ConfiguredProcess ||
                !externalTool.ScriptIsCancellable ||
                !externalTool.KillExternalProgramOnCancel)
                return false;

            try
            {
                BridgePolicyProvider policyProvider = new BridgePolicyProvider();
                ConfiguredProcessRunner runner = new ConfiguredProcessRunner(policyProvider);
                return runner.SupportsCancellation(localBridgeParse.Configuration.ActionId);
            }
            catch (Exception ex) when (ex is BridgePolicyException || ex is ConfiguredProcessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a request for the configured action, runs it through the policy-backed runner and
        /// applies the outcome to the result item.
        /// </summary>
        void RunConfiguredLocalBridgeAction(
            LocalBridgeExternalToolConfiguration configuration,
            BackgroundWorkerLongProgress backgroundWorker,
            bool canCancel)
        {
            PlannedTestCaseResultItem result = _owner.PlannedTestCaseResultItem;
            PlannedTestCaseVariant variant = result.PlannedTestCaseVariant;
            PlannedTestCase plannedTestCase = variant.PlannedTestCase;
            TestRun testRun = plannedTestCase.TestRun;
            TestCase testCase = plannedTestCase.TestCase;
            Project project = result.Project;
            User user = MainHost.Current.CurrentUser;

            // CollectArtifacts is true when artifacts are imported and null otherwise, never
            // false. Values carry the project, run, case, variant, result and user identity under
            // keys matched without regard to case. Numeric IDs are formatted with the invariant
            // culture so the text does not depend on the user's locale, and null names become
            // empty strings.
            ConfiguredProcessRequest request = new ConfiguredProcessRequest
            {
                ActionId = configuration.ActionId,
                CollectArtifacts = configuration.Completion.ImportArtifacts
                    ? true
                    : (bool?)null,
                CollectCompletionManifest = configuration.Completion.ImportCompletionManifest,
                Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    ["projectUniqueId"] = project.UniqueIDAsString,
                    ["projectName"] = project.Name ?? string.Empty,
                    ["testRunId"] = testRun.ID.ToString(CultureInfo.InvariantCulture),
                    ["testRunName"] = testRun.Name ?? string.Empty,
                    ["testCaseId"] = testCase.ID.ToString(CultureInfo.InvariantCulture),
                    ["testCaseName"] = testCase.Title ?? string.Empty,
                    ["plannedTestCaseVariantId"] = variant.ID.ToString(CultureInfo.InvariantCulture),
                    ["resultItemId"] = result.ID.ToString(CultureInfo.InvariantCulture),
                    ["userId"] = user.ID.ToString(CultureInfo.InvariantCulture),
                    ["userName"] = user.NameIntelli ?? string.Empty
                }
            };
            // The request is passed to the runner as a JSON element serialized with the
            // NativeMessageJson options.
            JsonElement body = JsonSerializer.SerializeToElement(request, NativeMessageJson.Options);

            BridgePolicyProvider policyProvider = new BridgePolicyProvider();
            ConfiguredProcessRunner runner = new ConfiguredProcessRunner(policyProvider);
            // The cancel callback polls the worker's CancellationPending only when cancellation is
            // allowed; otherwise null is passed.
            ConfiguredProcessRunResult processResult = runner.Run(
                body,
                canCancel ? (() => backgroundWorker.CancellationPending) : null);
            // A cancelled run throws before anything is applied, so it writes no result, remarks,
            // attributes or attachments.
            if (processResult.Canceled) throw new System.OperationCanceledException();

            ApplyConfiguredLocalBridgeResult(configuration, processResult);
        }

        /// <summary>
        /// Maps the process outcome onto the result item. The result name is the manifest's Result
        /// when that is not blank; otherwise it is SuccessResult or FailureResult, chosen by
        /// WasSuccessful. For example, a failed run without a manifest result uses FailureResult.
        /// The name is matched case-insensitively against each project result's Name or ShortName,
        /// and the first match wins.
        /// </summary>
        void ApplyConfiguredLocalBridgeResult(
            LocalBridgeExternalToolConfiguration configuration,
            ConfiguredProcessRunResult processResult)
        {
            PlannedTestCaseResultItem result = _owner.PlannedTestCaseResultItem;
            LocalBridgeExternalToolCompletion completion = configuration.Completion;
            ConfiguredProcessCompletionResult? manifest = processResult.LocalCompletionManifest;
            string? resultName = !string.IsNullOrWhiteSpace(manifest?.Result)
                ? manifest!.Result
                : processResult.WasSuccessful
                    ? completion.SuccessResult
                    : completion.FailureResult;
            TestResult? testResult = string.IsNullOrWhiteSpace(resultName)
                ? null
                : result.Project.TestResultManager.GetAllTestResults().FirstOrDefault(
                    x => string.Equals(x.Name, resultName, StringComparison.OrdinalIgnoreCase) ||
                         string.Equals(x.ShortName, resultName, StringComparison.OrdinalIgnoreCase));
            // A name that is set but unknown throws before any artifact is imported or anything on
            // the item changes. A blank name leaves the item's result untouched.
            if (!string.IsNullOrWhiteSpace(resultName) && testResult == null)
                throw new System.InvalidOperationException(
                    "The configured test result '" + resultName + "' does not exist in this project.");

            // Artifacts are attached before the result and remarks are stored, so if importing
            // throws, the item's result and description stay unchanged.
            ImportConfiguredLocalBridgeArtifacts(configuration, processResult);

            bool changed = false;
            if (testResult != null)
            {
                result.TestResultID = testResult.ID;
                changed = true;
            }

            // Output and error remarks come first, then the manifest remarks. The combined HTML is
            // appended to the existing description, which counts as empty when null.
            string remarks = CreateConfiguredLocalBridgeRemarks(configuration.ActionId, completion, processResult);
            remarks += CreateConfiguredLocalBridgeCompletionManifestRemarks(
                configuration.ActionId,
                manifest);
            if (!string.IsNullOrEmpty(remarks))
            {
                result.DescriptionRaw = (result.DescriptionRaw ?? string.Empty) + remarks;
                changed = true;
            }

            // The item is stored once, and only if its result or description changed.
            if (changed) result.Store();

            // When the setting names an attribute, the exit code becomes a new attribute with that
            // trimmed name; exit code 3, for example, is stored as "3".
            if (!string.IsNullOrWhiteSpace(completion.ExitCodeAttribute))
            {
                Attribute attribute = result.Project.AttributeManager.CreateNewAttribute();
                attribute.Parent = result;
                attribute.Name = completion.ExitCodeAttribute!.Trim();
                attribute.Value = processResult.ExitCode.ToString(CultureInfo.InvariantCulture);
                attribute.Store();
            }

            ApplyConfiguredLocalBridgeCompletionManifestDetails(manifest);
        }

        /// <summary>
        /// Attaches each local artifact of the run to the result item. It returns early when
        /// neither artifact import nor manifest import is enabled, or when the run produced no
        /// artifacts. All artifact paths go to the attachment limit controller together before the
        /// first import. Each artifact is then imported with the import flag false, named by its
        /// file name and stored.
        /// </summary>
        void ImportConfiguredLocalBridgeArtifacts(
            LocalBridgeExternalToolConfiguration configuration,
            ConfiguredProcessRunResult processResult)
        {
            if ((!configuration.Completion.ImportArtifacts &&
                 !configuration.Completion.ImportCompletionManifest) ||
                processResult.LocalArtifacts.Count == 0)
                return;

            PlannedTestCaseResultItem result = _owner.PlannedTestCaseResultItem;
            Project project = result.Project;
            string[] artifactPaths = processResult.LocalArtifacts
                .Select(artifact => artifact.FullPath)
                .ToArray();
            new AttachmentLimitController(project).CheckAllowed(artifactPaths);

            foreach (ConfiguredProcessArtifactResult artifact in processResult.LocalArtifacts)
            {
                Attachment attachment = project.AttachmentManager.ImportFile(
                    new System.IO.FileInfo(artifact.FullPath),
                    false,
                    result,
                    MainHost.Current.CurrentUser);
                attachment.UserReadableName = artifact.FileName;
                attachment.Store();
            }
        }

        /// <summary>
        /// Builds the output remark and then the error remark, each only when it is enabled and
        /// non-empty; returns an empty string when neither applies.
        /// </summary>
        static string CreateConfiguredLocalBridgeRemarks(
            string actionId,
            LocalBridgeExternalToolCompletion completion,
            ConfiguredProcessRunResult result)
        {
            StringBuilder builder = new StringBuilder();
            AppendConfiguredLocalBridgeRemark(
                builder,
                actionId,
                "output",
                completion.AppendOutputToRemarks,
                result.Output);
            AppendConfiguredLocalBridgeRemark(
                builder,
                actionId,
                "error",
                completion.AppendErrorToRemarks,
                result.Error);
            return builder.ToString();
        }

        /// <summary>
        /// Appends one remark block: a heading with the stream label and the encoded action id,
        /// then the encoded text in a pre element. A disabled or empty stream appends nothing.
        /// </summary>
        static void AppendConfiguredLocalBridgeRemark(
            StringBuilder builder,
            string actionId,
            string stream,
            bool enabled,
            string? value)
        {
            if (!enabled || string.IsNullOrEmpty(value)) return;

            builder.Append(@"<p><strong>Local Bridge ").Append(stream).Append(@" (")
                .Append(WebUtility.HtmlEncode(actionId)).Append(@")</strong></p><pre>")
                .Append(WebUtility.HtmlEncode(value)).Append(@"</pre>");
        }

        /// <summary>
        /// These factories are called from InitializeComponent during construction, and a subclass
        /// may return a derived control. The description factory's result is cast to
        /// CombinedHtmlOrMarkdownEditorControl, so an override must return that type or a subclass
        /// of it.
        /// </summary>
        protected virtual PromotedAttributesControl CreateCoreResultAttributes() => new PromotedAttributesControl();

        protected virtual Control CreateCoreResultDescription() => new CombinedHtmlOrMarkdownEditorControl();

        protected virtual TestResultControl CreateCoreResultSelector() => new TestResultControl();

        protected virtual SingleBugTrackerItemControl CreateCoreResultBugTracker() => new SingleBugTrackerItemControl();

        /// <summary>
        /// Sets up the list-bound parts once the owner is known. Both attribute controls are
        /// initialized for the result item, with the inline one tied to separator2Panel. The single
        /// bug-tracker item control is shown only when the module is enabled and multiple bugs per
        /// test case are not allowed. The external tool panel appears only when a tool is
        /// configured, and its edit button only for admins or higher roles.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyInitiallyFillLists()
        {
            OtherPromotedAttributesControl?.Initialize(null, null, null, true, _owner.PlannedTestCaseResultItem, false, true, GetType().Name + @" – Auf extra Tab 2.");
            promotedAttributesControl.Initialize(null, null, null, false, _owner.PlannedTestCaseResultItem, false, false, GetType().Name + @" – Inline auf Tab 1.",
                separator2Panel);

            bool SHOW_BUG_TRACKER = ReadCoreResultBugTrackerEnabled() && !ReadCoreResultMultipleBugs();

            bugTrackerPanel.Visible = SHOW_BUG_TRACKER;
            if (SHOW_BUG_TRACKER)
                bugTrackerPlannedTestCaseResultItemControl.Initialize(_owner.PlannedTestCaseResultItem);

            // External-Tool-Button
            if (HasCoreResultExternalTool())
            {
                separator3Panel.Visible = false;
                externalProgPanel.Visible = true;
                buttonExternalTool.Visible = true;
                buttonEditExternalCode.Visible = CanEditCoreResultExternalTool();
            }
            else
            {
                separator3Panel.Visible = false;
                externalProgPanel.Visible = false;
                buttonExternalTool.Visible = false;
                buttonEditExternalCode.Visible = false;
            }
            // The visibility changes above alter which rows get measured, so a new layout pass is
            // queued.
            QueueResultCoreLayout();
        }

        /// <summary>
        /// Replaces the designer's placement with a scrollable table. Each designer panel already
        /// on this control is moved when AddResultRow adds it to the table's Controls, which
        /// changes its parent. The row order must stay header, promoted attributes, description
        /// body, external tool panel, bug tracker, because SetResultOptionalRow addresses rows 0,
        /// 1, 3 and 4 by index.
        /// </summary>
        void InitializeResultCoreLayout()
        {
            Padding = Padding.Empty;
            _resultEditorScroll = new XtraScrollableControl
            {
                Name = @"resultEditorScroll",
                Dock = DockStyle.Fill,
                AutoScroll = true
            };
            Controls.Add(_resultEditorScroll);
            _resultEditorScroll.BringToFront();

            resultEditorTablePanel = new TableLayoutPanel
            {
                Name = @"resultEditorTablePanel",
                ColumnCount = 1,
                RowCount = 0,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            resultEditorTablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Not docked, because MeasureResultCoreLayout sets the table's size itself with a
            // minimum width and height, which lets the scroller scroll when the content is larger
            // than its client area.
            resultEditorTablePanel.Dock = DockStyle.None;
            // Keep the header breaks visibly distinct: title <-> promoted attributes and
            // promoted attributes <-> categories. Category-to-category spacing is 12px.
            resultEditorTablePanel.Padding = new Padding(16);
            _resultEditorScroll.Controls.Add(resultEditorTablePanel);
            new HostedContentPadding(this, resultEditorTablePanel, 16);

            // Every outer row gets a 12-unit bottom gap except the last, and only the description
            // body row stretches.
            AddResultRow(resultEditorTablePanel, headPanel, false, 12);
            AddResultRow(resultEditorTablePanel, promotedAttributesControl, false, 12);
            AddResultRow(resultEditorTablePanel, mainBodyPanel, true, 12);
            // Keep controls the user cannot affect away from the primary result/remarks entry.
            AddResultRow(resultEditorTablePanel, externalProgPanel, false, 12);
            AddResultRow(resultEditorTablePanel, bugTrackerPanel, false, 0);

            // CreateResultTable adds a single relative column. It is cleared so the header has
            // exactly the four columns below: label, combo, timer label and duration group.
            _resultHeaderTable = CreateResultTable("resultHeaderTable", true);
            _resultHeaderTable.Columns.Clear();
            // A fixed label makes the label-over-control shift grow the whole result column
            // instead of allowing the combo to drift into the duration group.
            _resultHeaderTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _resultHeaderTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            // The timer label belongs to one contiguous duration group; do not let it be used
            // as filler between the result cluster and the timer cluster.
            _resultHeaderTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _resultHeaderTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _resultHeaderTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            _resultHeaderTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            // Cells are placed by row, then column. The result label and combo go on row 0, and
            // the timer label and duration group on row 1, which is the stacked arrangement
            // ArrangeResultHeader starts from.
            DialogTableLayout.AddCell(_resultHeaderTable, label2, 0, 0, new Padding(0, 4, 12, 8));
            DialogTableLayout.AddCell(_resultHeaderTable, testResultComboBox, 0, 1, new Padding(0, 0, 2, 8));
            DialogTableLayout.AddCell(_resultHeaderTable, durationLabel, 1, 0, new Padding(0, 4, 12, 0));
            // The duration table keeps its relative column 0 for the time picker and adds an
            // auto-size column 1 for the start/stop button.
            _resultDurationTable = CreateResultTable("resultDurationTable", true);
            _resultDurationTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _resultDurationTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            DialogTableLayout.AddCell(_resultDurationTable, durationControl, 0, 0, new Padding(0, 0, 8, 0));
            DialogTableLayout.AddCell(_resultDurationTable, buttonStartStop, 0, 1, Padding.Empty);
            DialogTableLayout.AddCell(_resultHeaderTable, _resultDurationTable, 1, 1, new Padding(0, 0, 2, 0));
            // Starts in stacked mode, matching the cell placement above.
            _resultHeaderSideBySide = false;
            durationControl.AutoSize = true;
            // From here on the header panel's height follows the header table's height.
            FitResultPanel(headPanel, _resultHeaderTable);

            // Fill-docked rather than auto-sized, so the description editor in its stretching row
            // takes all of mainBodyPanel's height below label3.
            _resultDescriptionTable = CreateResultTable("resultDescriptionTable", false);
            AddResultRow(_resultDescriptionTable, label3, false, 4);
            AddResultRow(_resultDescriptionTable, descriptionControl, true, 0);
            mainBodyPanel.Controls.Add(_resultDescriptionTable);

            // Auto-sized table with the run button in column 0 and the edit button in the
            // auto-size column 1; externalProgPanel's height tracks it.
            _resultActionsTable = CreateResultTable("resultActionsTable", true);
            _resultActionsTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _resultActionsTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            DialogTableLayout.AddCell(_resultActionsTable, buttonExternalTool, 0, 0, new Padding(0, 0, 8, 0));
            DialogTableLayout.AddCell(_resultActionsTable, buttonEditExternalCode, 0, 1, Padding.Empty);
            FitResultPanel(externalProgPanel, _resultActionsTable);

            bugTrackerPlannedTestCaseResultItemControl.Dock = DockStyle.Top;
            bugTrackerPlannedTestCaseResultItemControl.AutoSize = true;
            bugTrackerPlannedTestCaseResultItemControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            bugTrackerPanel.Padding = Padding.Empty;
            // This embedded editor has no application anchor; measuring its parent would include
            // the section space it is meant to grow into and retain an empty-list minimum height.
            bugTrackerPlannedTestCaseResultItemControl.UseParentContentPadding();
            // All four designer separators are hidden; spacing comes from the bottom margins the
            // row helpers set.
            foreach (MyPanelControl panel in new[] { separator1Panel, separator2Panel, separator3Panel, separator4Panel })
                panel.Visible = false;
            // CausesValidation false lets the start/stop button take focus without validating the
            // control being left.
            buttonStartStop.AllowFocus = true;
            buttonStartStop.CausesValidation = false;
            buttonStartStop.TabStop = true;

            foreach (MySimpleButton button in new[] { buttonStartStop, buttonExternalTool, buttonEditExternalCode })
                button.AutoSize = true;

            // A change to the scroller's client area, handle creation, visibility, or the size of
            // the combo, attributes or bug tracker queues a relayout; QueueResultCoreLayout merges
            // them into one pass.
            _resultEditorScroll.ClientSizeChanged += (_, _) => QueueResultCoreLayout();
            HandleCreated += (_, _) => QueueResultCoreLayout();
            VisibleChanged += (_, _) => QueueResultCoreLayout();
            // Hooks the attributes control's whole child tree, because its contents are added
            // after initialization.
            ObserveResultCoreContent(promotedAttributesControl);
            foreach (Control control in new Control[] { testResultComboBox, promotedAttributesControl,
                bugTrackerPlannedTestCaseResultItemControl })
            {
                control.SizeChanged += (_, _) => QueueResultCoreLayout();
            }

            // Applies DPI-scaled button sizes and queues the first layout pass.
            UpdateResultCoreMetrics();
        }

        /// <summary>
        /// Creates a borderless, unpadded TablePanel with one relative column. Auto-sized tables
        /// dock to the top and grow or shrink with their content; the others fill their parent.
        /// </summary>
        static TablePanel CreateResultTable(string name, bool autoSize)
        {
            TablePanel table = new TablePanel
            {
                Name = name,
                UseSkinIndents = false,
                Dock = autoSize ? DockStyle.Top : DockStyle.Fill,
                AutoSize = autoSize,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            return table;
        }

        /// <summary>
        /// Appends a row to the standard table. The new row index is the old RowCount, so the fifth
        /// call writes row 4. A stretching row takes 100 percent; the others size to content. The
        /// control fills its cell with only a bottom gap, and its minimum and maximum sizes are
        /// cleared so designer limits do not conflict with the row size.
        /// </summary>
        static void AddResultRow(TableLayoutPanel table, Control control, bool stretch, int bottom)
        {
            int row = table.RowCount;
            table.RowCount++;
            table.RowStyles.Add(new RowStyle(stretch ? SizeType.Percent : SizeType.AutoSize, stretch ? 100 : 0));
            table.Controls.Add(control, 0, row);
            control.Dock = DockStyle.Fill;
            control.Margin = new Padding(0, 0, 0, bottom);
            control.MinimumSize = control.MaximumSize = Size.Empty;
        }

        /// <summary>
        /// TablePanel overload: appends a relative or auto-size row and places the control in
        /// column 0 with the given bottom padding.
        /// </summary>
        static void AddResultRow(TablePanel table, Control control, bool stretch, int bottom)
        {
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(stretch ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize, 100));
            DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, 0, 0, bottom));
        }

        /// <summary>
        /// Puts the table inside the panel and keeps the panel's height equal to the table's
        /// height, both now and after every later size change of the table.
        /// </summary>
        static void FitResultPanel(Control panel, Control table)
        {
            panel.Padding = Padding.Empty;
            panel.Controls.Add(table);
            table.SizeChanged += (_, _) => panel.Height = table.Height;
            table.PerformLayout();
            panel.Height = table.Height;
        }

        /// <summary>
        /// Recursively hooks a control and all its descendants. A child added later is hooked the
        /// same way and queues a layout. Labels also queue one when their text or appearance
        /// changes, since either can change their measured size.
        /// </summary>
        void ObserveResultCoreContent(Control control)
        {
            // Third-party editors populate after initialization; resynchronize only when the UI element shape changes.
            control.ControlAdded += (_, e) =>
            {
                ObserveResultCoreContent(e.Control);
                QueueResultCoreLayout();
            };
            if (control is LabelControl label)
            {
                label.TextChanged += (_, _) => QueueResultCoreLayout();
                label.Appearance.Changed += (_, _) => QueueResultCoreLayout();
            }
            foreach (Control child in control.Controls)
                ObserveResultCoreContent(child);
        }

        /// <summary>
        /// Shows or collapses header row 1, the stacked timer row. Collapsing switches the row to
        /// an absolute height of 0 instead of relying on Visible alone. The bottom margin of the
        /// label and combo is 8 logical units only while the row is shown. The combo's right margin
        /// is 16 units side by side and 2 units stacked.
        /// </summary>
        void SetResultHeaderTimerRow(bool visible)
        {
            TablePanelRow row = _resultHeaderTable.Rows[1];
            row.Visible = visible;
            row.Style = visible ? TablePanelEntityStyle.AutoSize : TablePanelEntityStyle.Absolute;
            row.Height = visible ? 1 : 0;
            int timerRowGap = visible ? LogicalToDeviceUnits(8) : 0;
            label2.Margin = new Padding(0, 0, LogicalToDeviceUnits(6), timerRowGap);
            testResultComboBox.Margin = new Padding(0, 0, LogicalToDeviceUnits(_resultHeaderSideBySide ? 16 : 2), timerRowGap);
        }

        /// <summary>
        /// Chooses between a one-line and a two-line header. One line needs the timer visible and a
        /// content width at least equal to the sum of: shared label, combo, timer label, duration
        /// picker (at least 66), start/stop button (at least 24) and 38 units of gaps. At 96 DPI,
        /// widths 100, 120, 60, 70 and 24 give 412. A 440-pixel scroller minus 32 pixels of table
        /// padding leaves 408, so the header stacks.
        /// </summary>
        void ArrangeResultHeader(bool timerVisible)
        {
            int Width(Control control) => control.GetPreferredSize(Size.Empty).Width;
            int timerLabelWidth = EditorLabelAlignment.Measure(durationLabel);
            // The combo is never narrower than 80 logical units, even when its widest selection is
            // shorter.
            _resultComboWidth = Math.Max(LogicalToDeviceUnits(80), testResultComboBox.RequiredSelectionWidth());
            // Two shared label places plus the largest combo and timer controls; the editor deliberately does not
            // compensate with an oversized gap when a localized result value is longer.
            int minimumSingleLineWidth = _resultSharedLabelWidth + _resultComboWidth + timerLabelWidth
                + Math.Max(Width(durationControl), LogicalToDeviceUnits(66)) + Math.Max(Width(buttonStartStop), LogicalToDeviceUnits(24))
                + LogicalToDeviceUnits(38);
            int contentWidth = _resultEditorScroll.ClientSize.Width - resultEditorTablePanel.Padding.Horizontal;
            bool singleLine = timerVisible && contentWidth >= minimumSingleLineWidth;
            EditorLabelAlignment.Fit(label2, _resultSharedLabelWidth);
            // On one line the timer label keeps its own width; stacked, it takes the shared label
            // width so it lines up with the result label above it.
            EditorLabelAlignment.Fit(durationLabel, singleLine ? timerLabelWidth : _resultSharedLabelWidth);
            durationLabel.Margin = new Padding(0, 0, LogicalToDeviceUnits(6), 0);
            _resultDurationTable.Margin = new Padding(0, 0, LogicalToDeviceUnits(2), 0);
            testResultComboBox.MinimumSize = new Size(singleLine ? _resultComboWidth : 0, testResultComboBox.MinimumSize.Height);
            // Columns 2 and 3 hold the timer label and the duration group only in one-line mode;
            // stacked, they collapse to zero width.
            foreach (int index in new[] { 2, 3 })
            {
                TablePanelColumn column = _resultHeaderTable.Columns[index];
                column.Style = singleLine ? TablePanelEntityStyle.AutoSize : TablePanelEntityStyle.Absolute;
                column.Width = singleLine ? 1 : 0;
            }
            // Cells move only when the mode changes, inside a suspended layout that is resumed
            // even if a move throws. When stacked, the combo and the duration group span columns 1
            // to 3.
            if (singleLine != _resultHeaderSideBySide || _resultHeaderTable.Rows.Count < 2)
            {
                _resultHeaderSideBySide = singleLine;
                _resultHeaderTable.SuspendLayout();
                try
                {
                    if (singleLine)
                    {
                        _resultHeaderTable.SetCell(durationLabel, 0, 2);
                        _resultHeaderTable.SetCell(_resultDurationTable, 0, 3);
                        _resultHeaderTable.SetColumnSpan(testResultComboBox, 1);
                        _resultHeaderTable.SetColumnSpan(_resultDurationTable, 1);
                    }
                    else
                    {
                        _resultHeaderTable.SetCell(durationLabel, 1, 0);
                        _resultHeaderTable.SetCell(_resultDurationTable, 1, 1);
                        _resultHeaderTable.SetColumnSpan(testResultComboBox, 3);
                        _resultHeaderTable.SetColumnSpan(_resultDurationTable, 3);
                    }
                }
                finally { _resultHeaderTable.ResumeLayout(true); }
            }
            // The stacked timer row is shown only when the timer is used and the header is not on
            // one line. With the timer off, the timer label and duration group are hidden
            // altogether.
            SetResultHeaderTimerRow(timerVisible && !singleLine);
            durationLabel.Visible = _resultDurationTable.Visible = timerVisible;
        }

        /// <summary>
        /// Posts at most one layout pass at a time. It does nothing before the handle exists, after
        /// disposal, while a pass is queued or running, or before the outer table is built. The
        /// posted pass clears the queued flag first, skips work when the control is hidden or
        /// disposed, and measures with the measuring flag set, so size events it causes do not
        /// queue further passes.
        /// </summary>
        void QueueResultCoreLayout()
        {
            if (!IsHandleCreated || IsDisposed || Disposing || _resultLayoutQueued || _measuringResultLayout || resultEditorTablePanel == null) return;
            _resultLayoutQueued = true;
            BeginInvoke(new Action(() =>
            {
                _resultLayoutQueued = false;
                if (IsDisposed || Disposing || !Visible) return;
                Size size = _resultEditorScroll.ClientSize;
                _measuringResultLayout = true;
                try { MeasureResultCoreLayout(); }
                finally { _measuringResultLayout = false; }
                // Applying final panel heights may change the scroll width/height; one bounded follow-up reaches a fixed point.
                if (size != _resultEditorScroll.ClientSize) QueueResultCoreLayout();
            }));
        }

        /// <summary>
        /// Measures every section and sets explicit heights. The outer table is first sized to the
        /// scroller's client area, at least 400 logical units wide and at least the last minimum
        /// content height tall, so the sections lay out at the width they will actually have.
        /// </summary>
        void MeasureResultCoreLayout()
        {
            // Preferred height of a control at its current width (at least 1 pixel), so wrapping
            // content is measured at that width.
            int Preferred(Control control) => control.GetPreferredSize(new Size(Math.Max(1, control.Width), 0)).Height;
            resultEditorTablePanel.Size = new Size(Math.Max(_resultEditorScroll.ClientSize.Width, LogicalToDeviceUnits(400)),
                Math.Max(_resultEditorScroll.ClientSize.Height, _resultMinimumContentHeight));
            resultEditorTablePanel.PerformLayout();
            _resultHeaderTable.PerformLayout();
            _resultDescriptionTable.PerformLayout();

            // The shared label width starts from the result label's width.
            _resultSharedLabelWidth = EditorLabelAlignment.Measure(label2);
            // A hidden promoted-attribute control has no meaningful preferred label width.
            if (!promotedAttributesControl.WantHide)
                _resultSharedLabelWidth = Math.Max(_resultSharedLabelWidth, promotedAttributesControl.PreferredLabelWidth);
            // Caps the shared width at two fifths of the header table's client width using integer
            // division; for example, 500 * 2 / 5 = 200. The cap itself never drops below 1 pixel.
            _resultSharedLabelWidth = Math.Min(_resultSharedLabelWidth, Math.Max(1, _resultHeaderTable.ClientSize.Width * 2 / 5));
            // The attributes control gets the same width, so its labels line up with the result
            // label.
            promotedAttributesControl.SharedLabelWidth = _resultSharedLabelWidth;
            // The header is arranged only after the shared width exists. Before NotifyCreated the
            // owner is null, and the timer group is treated as hidden.
            ArrangeResultHeader(_owner != null && ReadCoreResultSettings().UseTestingTimer);
            EditorLabelAlignment.FitHeight(label3);
            label3.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(2));
            // Side by side, the combo keeps the width ArrangeResultHeader computed; its minimum
            // height follows its preferred height.
            testResultComboBox.MinimumSize = new Size(_resultHeaderSideBySide ? _resultComboWidth : 0, Preferred(testResultComboBox));
            _resultHeaderTable.PerformLayout();
            _resultActionsTable.PerformLayout();

            // Heights are read after the nested tables have been laid out, so they reflect the
            // arrangement just chosen.
            int headerHeight = _resultHeaderTable.Height;
            int promotedAttributesHeight = Preferred(promotedAttributesControl);
            int actionsHeight = _resultActionsTable.Height;
            int bugTrackerHeight = Preferred(bugTrackerPlannedTestCaseResultItemControl);

            resultEditorTablePanel.SuspendLayout();
            try
            {
                headPanel.Height = headerHeight;
                promotedAttributesControl.Height = promotedAttributesHeight;
                externalProgPanel.Height = actionsHeight;
                bugTrackerPanel.Height = bugTrackerHeight;
                // Rows 0, 1, 3 and 4 follow the row order set in InitializeResultCoreLayout; row
                // 2, the description body, is never hidden. The attributes row is shown only when
                // the control does not want to be hidden and has a nonzero preferred height.
                SetResultOptionalRow(0, headPanel, true, 12);
                SetResultOptionalRow(1, promotedAttributesControl, !promotedAttributesControl.WantHide && promotedAttributesHeight > 0, 12);
                SetResultOptionalRow(3, externalProgPanel, externalProgPanel.Visible, 12);
                SetResultOptionalRow(4, bugTrackerPanel, bugTrackerPanel.Visible, 0);
                // The minimum height adds up the table padding, label3 with its margins, 180
                // logical units reserved for the editor and the body margins. Each visible
                // section's height and margins are added next. That loop reads Visible after
                // SetResultOptionalRow has set it, so only the sections just shown are counted.
                int minimumHeight = resultEditorTablePanel.Padding.Vertical +
                    Preferred(label3) + label3.Margin.Vertical + LogicalToDeviceUnits(180) + mainBodyPanel.Margin.Vertical;
                foreach ((Control control, int height) in new (Control, int)[] {
                    (headPanel, headerHeight),
                    (promotedAttributesControl, promotedAttributesHeight),
                    (externalProgPanel, actionsHeight),
                    (bugTrackerPanel, bugTrackerHeight) })
                {
                    if (control.Visible) minimumHeight += height + control.Margin.Vertical;
                }
                _resultMinimumContentHeight = minimumHeight;
                // The table fills the scroller when there is room and otherwise keeps the minimum
                // height. AutoScrollMinSize makes the scroller offer scroll bars once the table is
                // larger than its client area.
                resultEditorTablePanel.Height = Math.Max(_resultEditorScroll.ClientSize.Height, minimumHeight);
                _resultEditorScroll.AutoScrollMinSize = resultEditorTablePanel.Size;
            }
            finally { resultEditorTablePanel.ResumeLayout(true); }
        }

        /// <summary>
        /// A visible row sizes to its content; a hidden row becomes an absolute zero-height row and
        /// also drops its bottom gap, so no blank space remains.
        /// </summary>
        void SetResultOptionalRow(int index, Control control, bool visible, int bottomGap)
        {
            RowStyle row = resultEditorTablePanel.RowStyles[index];
            row.SizeType = visible ? SizeType.AutoSize : SizeType.Absolute;
            row.Height = 0;
            control.Visible = visible;
            control.Margin = new Padding(0, 0, 0, visible ? LogicalToDeviceUnits(bottomGap) : 0);
        }


        /// <summary>
        /// Sets DPI-scaled button sizes: a minimum of 75 by 28 logical units for the run button and
        /// 32 by 28 for the others, with 12 units of horizontal and 4 of vertical padding. At 192
        /// DPI, 75 by 28 becomes 150 by 56. It returns early while the outer table does not exist
        /// yet, so a DPI or font change before the layout is built changes nothing.
        /// </summary>
        void UpdateResultCoreMetrics()
        {
            if (resultEditorTablePanel == null) return;
            foreach (MySimpleButton button in new[] { buttonStartStop, buttonExternalTool, buttonEditExternalCode })
            {
                button.MinimumSize = LogicalToDeviceUnits(new Size(button == buttonExternalTool ? 75 : 32, 28));
                button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
            }
            QueueResultCoreLayout();
        }

        /// <summary>
        /// After a DPI change, the button metrics are rescaled and the layout is remeasured.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            UpdateResultCoreMetrics();
        }

        /// <summary>
        /// A font change alters the measured text, so the metrics and layout are refreshed the same
        /// way.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateResultCoreMetrics();
        }

        /// <summary>
        /// Loads the item into the controls: the result, the duration, the description with its
        /// inline images folder path and URL, and the single bug-tracker item when that control is
        /// in use.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyFillItemToControls()
        {
            testResultComboBox.Value = ReadCoreResultValue();

            durationControl.ValueTimeSpan = _owner.PlannedTestCaseResultItem.Duration;

            descriptionControl.SetRawText(_owner.PlannedTestCaseResultItem.DescriptionRaw, ReadCoreResultImagesPath(),
                ReadCoreResultImagesUrl(),
                ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);

            if (ReadCoreResultBugTrackerEnabled() && !ReadCoreResultMultipleBugs())
                bugTrackerPlannedTestCaseResultItemControl.NotifyLoaded(_owner.PlannedTestCaseResultItem);

            TestResultChanged = false; // if testResultComboBox_SelectedIndexChanged is called by another except the initial call, we have to raise TestResultChanged! (else ignore it!)
        }

        /// <summary>
        /// Only the single bug-tracker item control is stored here; the other values are written by
        /// NotifyFillControlsToItem.
        /// </summary>
        void IPlannedTestCaseResultItemEditControl.NotifyStore()
        {
            if (ReadCoreResultBugTrackerEnabled() && !ReadCoreResultMultipleBugs())
                bugTrackerPlannedTestCaseResultItemControl.NotifyStored(_owner.PlannedTestCaseResultItem);
        }


        /// <summary>
        /// Overridable hook that sets up the description editor with the result-description text
        /// modules.
        /// </summary>
        protected virtual void InitializeCoreResultDescription(IHtmlOrMarkdownEditor editor)
        {
            editor.Initialize(SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.TextModuleCategory.ResultDescriptions);
        }

        /// <summary>
        /// Overridable data hooks. The defaults read the current project and host, except the
        /// result value and image hooks, which read the owner's result item.
        /// </summary>
        protected virtual ProjectSettings ReadCoreResultSettings() => MainHost.Current.CurrentProject.Settings;

        protected virtual bool ReadCoreResultBugTrackerEnabled() => MainHost.Current.BugTrackerModule.IsEnabled;

        protected virtual bool ReadCoreResultMultipleBugs() => MainHost.Current.BugTrackerModule.AllowMultipleBugsPerTestCase;

        protected virtual TestResult? ReadCoreResultValue() => _owner.PlannedTestCaseResultItem.TestResult;

        /// <summary>
        /// Null, the project's empty result and its null result all count as no selection.
        /// </summary>
        protected virtual bool IsCoreResultSelected(TestResult? result) =>
            result != null && result != TestResult.GetEmpty(MainHost.Current.CurrentProject) && result != TestResult.GetNull(MainHost.Current.CurrentProject);

        protected virtual string ReadCoreResultImagesPath() =>
            _owner.PlannedTestCaseResultItem.HtmlEditorInlineImagesFolderPath.FullName;

        protected virtual string ReadCoreResultImagesUrl() =>
            MainHost.Current.DesktopResources.GetImagesUrl(_owner.PlannedTestCaseResultItem);

        /// <summary>
        /// Only users with the admin role or a higher one may edit the external tool code.
        /// </summary>
        protected virtual bool CanEditCoreResultExternalTool()
        {
            return SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserExtensions.HasRoleOrGreater(MainHost.Current.CurrentUser, SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.Admin);
        }

        /// <summary>
        /// A tool exists only when external tool calls during test runs are enabled and the test
        /// case has a tool call with non-blank startup code. A missing tool call yields null, which
        /// counts as blank.
        /// </summary>
        protected virtual bool HasCoreResultExternalTool()
        {
            Project project = _owner.PlannedTestCaseResultItem.Project;
            return project.Settings.EnableExternalToolCallingDuringTestRuns
                   && (!string.IsNullOrWhiteSpace(new ExternalToolCallManager(project)
                                                      .GetExternalToolCallByTestCase(_owner.PlannedTestCaseResultItem.PlannedTestCase.TestCase)
                                                      ?.StartupCode));
        }

        /// <summary>
        /// The image index is flipped before the timer is toggled: a stopped timer gets image 1,
        /// the stop image, because it is about to run. The new state is saved under the same key
        /// NotifyCoreLoad restores.
        /// </summary>
        void buttonStartStop_Click(object? sender, System.EventArgs e)
        {
            buttonStartStop.ImageIndex = timer.Enabled == false ? 1 : 0;

            //start or stop timer
            timer.Enabled = !timer.Enabled;

            // save preference
            Ralvenor.VoyagerLibrary.Core.Tools.Storage.PersistanceHelper.SaveValue(_storagePrefix + "rtchef.tr", timer.Enabled);
        }

        /// <summary>
        /// Each tick adds the timer interval to the picked duration; with Interval 1000, 00:01:59
        /// becomes 00:02:00. Only the picker changes here; the item receives the value in
        /// NotifyFillControlsToItem.
        /// </summary>
        void timer_Tick(object? sender, System.EventArgs e)
        {
            //add 1sec to timer
            durationControl.ValueTimeSpan = durationControl.ValueTimeSpan.Add(System.TimeSpan.FromMilliseconds(timer.Interval));
        }
        #endregion

        /// <summary>
        /// Passes the new result to the bug-tracker part when the module is enabled and the bug
        /// tracker panel has a child. With multiple bugs allowed, the owner's list control is told;
        /// otherwise the single item control is. The changed flag is raised on every call,
        /// including the null-argument call from NotifyCoreLoad.
        /// </summary>
        void testResultComboBox_SelectedIndexChanged(object? sender, System.EventArgs e)
        {
            // Only Call it if we have an bugTrackerControl
            if (ReadCoreResultBugTrackerEnabled() && bugTrackerPanel.Controls.Count > 0)
            {
                if (ReadCoreResultMultipleBugs())
                    _owner.BugTrackerItemsControl.NotifyTestResultChanged(testResultComboBox.Value);
                else
                    bugTrackerPlannedTestCaseResultItemControl.NotifyTestResultChanged(testResultComboBox.Value);
            }

            TestResultChanged = true;
        }
    }
}
