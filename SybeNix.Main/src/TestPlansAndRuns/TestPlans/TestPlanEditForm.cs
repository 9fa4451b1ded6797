/*
 * Edits one test plan in a dialog. The TestPlan setter or the Load handler binds the plan through
 * BindPlanEditor, which restores all tab pages, removes those that do not apply, and fills the
 * controls from the plan. OK copies the controls back into the plan through FillControlsToItem.
 * Three shared flags drive UpdateUI, which derives every enabled state from them: _planReady after
 * a successful bind, _loadingPlan during a bind, and _planOperationInProgress while a button
 * action runs inside a BeginPlanOperation using block. The constructor rebuilds the layout into
 * nested table panels. Size, font, DPI and content events then queue one posted measurement, which
 * sets minimum sizes and the height of the first tab's scrolling area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTab;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomGroupBox;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomRadioGroup;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using ExtendedControlsLibrary.Specialized;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Modules;
using SybeNix.Main.Permissions;
using SybeNix.Main.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Overrides FillControlsToItem, FillItemToControls, InitiallyFillLists and UpdateUI from
    /// ExtendedFormBase, and each override calls the base member before doing its own work; Dispose
    /// calls the base last.
    /// </summary>
    public class TestPlanEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Backing field of TestPlan. It is null until the setter first runs, and because the
        /// setter rejects null it never returns to null afterwards.
        /// </summary>
        private TestPlan _testPlan;
        /// <summary>
        /// Holds the designer's pages in designer order. DisposeDetachedPlanPages disposes any of
        /// them that are outside the tab control when the form is disposed.
        /// </summary>
        private XtraTabPage[] _planPages;
        /// <summary>
        /// True only after BindPlanEditor has finished InitiallyFillLists and FillItemToControls
        /// without throwing; the setter and the start of each bind clear it.
        /// </summary>
        private bool _planReady;
        /// <summary>
        /// Set only inside BindPlanEditor's try block. While it is set, UpdateUI returns early and
        /// the TestPlan setter throws.
        /// </summary>
        private bool _loadingPlan;
        /// <summary>
        /// Set by BeginPlanOperation and cleared by PlanOperation.Dispose. While it is set,
        /// rebinding throws, closing is cancelled and Cancel is disabled.
        /// </summary>
        private bool _planOperationInProgress;
        /// <summary>
        /// Cached result of ReadPlanBugTrackerConfigurable, refreshed on each bind and after
        /// configuring, so UpdateUI does not query the module on every refresh.
        /// </summary>
        private bool _planBugTrackerConfigurable;
        private IContainer components;
        private MySimpleButton buttonCancel;
        private MySimpleButton buttonOK;
        private CombinedHtmlOrMarkdownEditorControl descriptionControl;
        private MyTextEdit titleTextBox;
        private MyLabelControl label3;
        private MyLabelControl label2;
        private MySimpleButton buttonConfigureBugTracker;
        private ObjectPermissionsControl permissionsEditControl;
        private AttachmentsControl attachmentsControl;
        private AttributesControl attributesControl;
        private MyXtraTabControl xtraTabControl1;
        private MyXtraTabPage xtraTabPage1;
        private MyXtraTabPage xtraTabPage2;
        private MyXtraTabPage permissionsTabPage;
        private MyXtraTabPage xtraTabPage4;
        private MyXtraTabPage xtraTabPage5;
        private MyXtraTabPage xtraTabPage6;
        private MyXtraTabPage attributesTabPage;
        private MyXtraTabPage informationTabPage;
        private ExtendedPropertyGridControl propertyGrid;
        private MyPanelControl promotedAttributesGroupBox;
        private LineUserControl lineUserControl1;
        private LineUserControl lineUserControl2;
        private PromotedAttributesControl promotedAttributesControl;
        private MyPanelControl panelControl1;
        private AllowedTestEnvironmentsUserControl allowedTestEnvironmentsUserControl;
        private MySimpleButton buttonRecalcValues;
        private MySimpleButton buttonSyncTestCases;
        private MyPanelControl attributeStylesPanel;
        private MyLabelControl myLabelControl1;
        private AttributeStyleSelectControl attributeStyleTestRunResultItemsControl;
        private TablePanel planEditorTablePanel;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        private FormBottomPanel formBottomPanel1;
        private MyLabelControl bugTrackerInfosLabel;
        /// <summary>
        /// Scroll host inside the first tab. Its client height is the lower bound for
        /// planEditorTablePanel's height in MeasurePlanEditorLayout.
        /// </summary>
        private XtraScrollableControl _planScroll;
        /// <summary>
        /// These nested tables are created in InitializePlanEditorLayout rather than by the
        /// designer, and MeasurePlanEditorLayout lays them out and sets some of their heights
        /// explicitly.
        /// </summary>
        private TablePanel _planTitleTable;
        private TablePanel _planPromotedTable;
        private TablePanel _planDescriptionTable;
        private TablePanel _planOptionsTable;
        private TablePanel _planStyleTable;
        /// <summary>
        /// True from the moment a measurement is posted until it starts running, so events in
        /// between do not post a second one.
        /// </summary>
        private bool _planLayoutQueued;
        /// <summary>
        /// True while MeasurePlanEditorLayout runs, so the size events it causes itself do not
        /// queue another pass.
        /// </summary>
        private bool _measuringPlanLayout;

        /// <summary>
        /// The three pre-add handlers share one body, so attachments, attributes and permissions
        /// all pass the same gate and the same store-before-add step.
        /// </summary>
        private void permissionsEditControl_BeforeAdd(object? sender, EventArgs e)
        {
            PreparePlanChild();
        }

        private void attributesControl_BeforeNew(object? sender, EventArgs e)
        {
            PreparePlanChild();
        }

        private void attachmentsControl_BeforeImport(object? sender, EventArgs e)
        {
            PreparePlanChild();
        }

        /// <summary>
        /// Runs before a child control adds a permission, attribute or attachment, so a new plan is
        /// stored first and the child gets a real parent instead of an unstored one. Throws when OK
        /// is disabled, which cancels the child action for an unready, read-only or untitled plan.
        /// </summary>
        private void PreparePlanChild()
        {
            // UpdateUI is called first so the OK button's enabled state reflects the current
            // title, rights and readiness before it is used as the gate.
            UpdateUI();
            // Example: a ready, writable plan with a blank title leaves OK disabled, so importing
            // an attachment throws here before anything is filled or stored.
            if (!buttonOK.Enabled)
                throw new InvalidOperationException("Cannot prepare a child of an unavailable or read-only test plan.");
            // The using block keeps the tab control, OK and Cancel disabled while the plan is
            // filled and stored, and unlocks them even when either step throws.
            using (BeginPlanOperation())
            {
                FillControlsToItem();
                // Must follow FillControlsToItem so the stored plan carries the title and
                // description the user has typed so far.
                StorePlanIfEmpty();
            }
        }

        /// <summary>
        /// OK closes the dialog through its DialogResult; setting None keeps the dialog open when
        /// the plan cannot be saved or filling the item fails.
        /// </summary>
        private void buttonOK_Click(object? sender, EventArgs e)
        {
            // Recomputes OK's state from the current title, rights and readiness, so the check
            // below uses fresh values rather than those of the last refresh.
            UpdateUI();
            if (!buttonOK.Enabled)
            {
                DialogResult = DialogResult.None;
                return;
            }
            using (BeginPlanOperation())
            {
                try
                {
                    FillControlsToItem();
                }
                catch
                {
                    // The exception is rethrown after the result is reset, so the caller still
                    // sees the original failure while the dialog stays open.
                    DialogResult = DialogResult.None;
                    throw;
                }
            }
        }

        private void buttonConfigureBugTracker_Click(object? sender, EventArgs e)
        {
            // Same gate as the other action buttons: refresh the enabled states, then return
            // silently if this button turns out to be disabled.
            UpdateUI();
            if (!buttonConfigureBugTracker.Enabled)
                return;
            using (BeginPlanOperation())
            {
                ConfigurePlanBugTracker();
                // Summary and configurability are re-read after configuring because the change can
                // alter both the label text and whether the button stays enabled.
                bugTrackerInfosLabel.Text = ReadPlanBugTrackerSummary();
                _planBugTrackerConfigurable = ReadPlanBugTrackerConfigurable();
            }
        }

        private void buttonSyncTestCases_Click(object? sender, EventArgs e)
        {
            UpdateUI();
            if (!buttonSyncTestCases.Enabled)
                return;
            using (BeginPlanOperation())
            {
                // Runs inside the operation, so while synchronization is open the dialog cannot be
                // closed, rebound or confirmed.
                SynchronizePlanCases(TestPlan);
            }
        }

        private void buttonRecalcValues_Click(object? sender, EventArgs e)
        {
            UpdateUI();
            if (!buttonRecalcValues.Enabled)
                return;
            using (BeginPlanOperation())
            {
                // The plan is captured in a local so the background worker uses this instance even
                // if the form later changes state.
                var testPlan = TestPlan;
                // The worker casts its sender to BackgroundWorkerLongProgress and passes it to
                // RecalculatePlanValues. Cancelable lets the progress GUI offer a way to stop the
                // run.
                var guiParams = new BackgroundWorkerLongProgressGuiParameters
                {
                    Worker = (workerSender, _) => RecalculatePlanValues(testPlan, (BackgroundWorkerLongProgress)workerSender),
                    CancellationMode = ProgressCancellationMode.Cancelable
                };
                // The progress GUI runs the worker while it exists; the empty using body means
                // disposal is what waits for and ends the recalculation.
                using (new BackgroundWorkerLongProgressGui(guiParams))
                {
                }
            }
        }

        /// <summary>
        /// Sets the busy flag before UpdateUI so the tab control, OK and Cancel are disabled for
        /// the whole action; the returned object must be disposed to unlock them again.
        /// </summary>
        private IDisposable BeginPlanOperation()
        {
            _planOperationInProgress = true;
            UpdateUI();
            // The guard keeps a reference to this form so its Dispose can clear the busy flag and
            // refresh the UI.
            return new PlanOperation(this);
        }

        /// <summary>
        /// Throws instead of silently skipping when the editor is not ready, the plan is read-only
        /// or the title is blank, so callers never store a partial plan.
        /// </summary>
        protected override void FillControlsToItem()
        {
            // The base fill runs before the guard below. When the plan is then refused, the base
            // work has already happened, but no field of the plan has changed.
            base.FillControlsToItem();
            if (!_planReady || !ReadPlanWritable() || string.IsNullOrWhiteSpace(titleTextBox.Text))
                throw new InvalidOperationException("Cannot save an unavailable or read-only test plan editor.");
            // Promoted attributes are validated before any field of the plan is assigned, so a
            // validation failure leaves the plan untouched.
            promotedAttributesControl.ValidateControl();
            // Reads with the same placeholder and deletion options that FillItemToControls uses
            // for SetRawText, so the description is written and read back with one path mode.
            var rawDescription = descriptionControl.GetRawText(ReadPlanImagesPath(),
                ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);
            TestPlan.Name = titleTextBox.Text;
            TestPlan.DescriptionRaw = rawDescription;
            // Environments, promoted attributes and the child style are written in this order
            // after Name and DescriptionRaw. If one of these steps throws, the name and
            // description are already assigned.
            allowedTestEnvironmentsUserControl.FillControlsToItem();
            promotedAttributesControl.Store();
            WritePlanChildAttributeStyle(attributeStyleTestRunResultItemsControl.SelectedStyle);
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            // Enables editing only for writable plans; UpdateUI later applies the same rule
            // together with readiness and busy state.
            titleTextBox.Enabled = descriptionControl.Enabled = ReadPlanWritable();
            // Setting Text raises TextChanged, which calls UpdateUI. During BindPlanEditor,
            // UpdateUI returns at once because _loadingPlan is set.
            titleTextBox.Text = TestPlan.Name;
            descriptionControl.SetRawText(TestPlan.DescriptionRaw, ReadPlanImagesPath(), ReadPlanImagesUrl(),
                ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);
            attachmentsControl.Initialize(TestPlan);
            attributesControl.Initialize(TestPlan, promotedAttributesControl, true);
            allowedTestEnvironmentsUserControl.Initialize(TestPlan);
            promotedAttributesControl.IsReadOnly = !ReadPlanWritable();
            // GetType().Name uses the runtime type, so a derived form passes its own type name
            // plus a dot as the prefix.
            promotedAttributesControl.Initialize(promotedAttributesGroupBox, titleTextBox, panelControl1, true,
                                                 TestPlan, false, false, GetType().Name + ".", null);
            // The selector starts from the plan's current child style read through the overridable
            // member; FillControlsToItem writes its selection back through
            // WritePlanChildAttributeStyle.
            attributeStyleTestRunResultItemsControl.Initialize(TestPlan, ReadPlanChildAttributeStyle(), true);
        }

        public TestPlanEditForm()
        {
            InitializeComponent();
            // Keeps every designer tab page, because InitiallyFillLists removes some pages per
            // plan and BindPlanEditor re-adds them all from this array before each bind.
            _planPages = xtraTabControl1.TabPages.Cast<XtraTabPage>().ToArray();

            // Built right after InitializeComponent, when every designer control exists and before
            // any handler attached below can fire.
            InitializePlanEditorLayout();

            // In design mode the handlers are not attached, so the designer never triggers plan
            // storage.
            if (!DesignModeHelper.IsDesignMode)
            {
                //beforeadd and new events of these controls have to be reassigned because there wouldn't be a testplan
                //object assigned and new, unstored "blanko" ones would be added to the database
                attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
                attributesControl.BeforeNew += attributesControl_BeforeNew;
                permissionsEditControl.BeforeAdd += permissionsEditControl_BeforeAdd;
            }

            // No plan is bound yet, so _planReady is false and this leaves the tab control, OK and
            // every child action disabled, with Cancel still enabled.
            UpdateUI();
        }

        /// <summary>
        /// Rebinding is refused while loading or during an operation, because either would
        /// otherwise run against a plan swapped underneath it. Binding happens here only when the
        /// form is already visible; otherwise the Load handler binds.
        /// </summary>
        public TestPlan TestPlan
        {
            // The getter is private, so outside code can assign a plan but cannot read it back
            // from the form.
            private get => _testPlan;
            set
            {
                ArgumentNullException.ThrowIfNull(value);
                if (_loadingPlan || _planOperationInProgress)
                    throw new InvalidOperationException(
                        "Cannot rebind a test plan editor during an active operation.");
                // The field is replaced before binding, so BindPlanEditor and every Read member
                // work on the new plan.
                _testPlan = value;
                // Marked not ready until BindPlanEditor finishes; if binding throws, the finally
                // block still refreshes the UI so the editor stays disabled.
                _planReady = false;
                try
                {
                    // Example: setting TestPlan before ShowDialog only stores it, and Load binds
                    // it later; setting it on a dialog that is already showing rebinds at once.
                    if (IsHandleCreated && Visible)
                        BindPlanEditor();
                }
                finally
                {
                    UpdateUI();
                }
            }
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
            // UpdateUI can run from the base constructor before the designer has created the
            // buttons, and is skipped during loading so half-filled controls are not toggled.
            if (buttonOK == null || _loadingPlan)
                return;
            // Each state builds on the previous one: usable needs a bound, idle plan, writable
            // also needs write rights, titled also needs a non-blank title. Child add and edit
            // actions need titled because they first store the plan through PreparePlanChild.
            bool usable = _planReady && !_planOperationInProgress;
            // The && chain short-circuits, so ReadPlanWritable and TestPlan.IsEmpty are reached
            // only for a bound, idle plan; this keeps the constructor's call from reading a null
            // plan.
            bool writable = usable && ReadPlanWritable();
            bool titled = writable && !string.IsNullOrWhiteSpace(titleTextBox.Text);
            // Disabling the tab control blocks every page at once during binding and during
            // operations.
            xtraTabControl1.Enabled = usable;
            buttonOK.Enabled = titled;
            // Cancel depends only on the busy flag, so an unready or read-only plan can still be
            // dismissed.
            buttonCancel.Enabled = !_planOperationInProgress;
            titleTextBox.Enabled = descriptionControl.Enabled = writable;
            promotedAttributesControl.Enabled = writable;
            allowedTestEnvironmentsUserControl.Enabled =
                attributeStyleTestRunResultItemsControl.Enabled = writable;
            attachmentsControl.AllowImport = attachmentsControl.AllowEdit = titled;
            attributesControl.AllowNew = attributesControl.AllowEdit = titled;
            permissionsEditControl.AllowNew = permissionsEditControl.AllowEdit = titled;
            // Example: a writable plan whose bug tracker module is missing, disabled or refuses
            // the plan keeps the configure button off.
            buttonConfigureBugTracker.Enabled = writable && _planBugTrackerConfigurable;
            // Sync and recalculation need a stored plan, so they stay disabled while the plan is
            // still empty.
            buttonSyncTestCases.Enabled = buttonRecalcValues.Enabled = writable && !TestPlan.IsEmpty;
        }

        /// <summary>
        /// Each edit of the title re-evaluates OK and the child add and edit actions, which need a
        /// non-blank title.
        /// </summary>
        private void titleTextBox_TextChanged(object? sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Pages removed from the tab control are no longer owned by the form's control tree and
        /// would not be disposed with it, so they are disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal; the finalizer path does not touch managed controls.
            if (disposing)
                DisposeDetachedPlanPages();
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestPlanEditForm));
            this.descriptionControl = (CombinedHtmlOrMarkdownEditorControl)CreatePlanDescription();
            this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.attachmentsControl = CreatePlanAttachments();
            this.permissionsEditControl = CreatePlanPermissions();
            this.buttonConfigureBugTracker = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.attributesControl = CreatePlanAttributes();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.promotedAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.lineUserControl2 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.promotedAttributesControl = CreatePlanPromotedAttributes();
            this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.permissionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.xtraTabPage4 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.bugTrackerInfosLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.xtraTabPage5 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.attributeStylesPanel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.attributeStyleTestRunResultItemsControl = CreatePlanAttributeStyle();
            this.buttonRecalcValues = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonSyncTestCases = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.xtraTabPage6 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.allowedTestEnvironmentsUserControl = CreatePlanEnvironments();
            this.attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).BeginInit();
            this.promotedAttributesGroupBox.SuspendLayout();
            this.xtraTabPage2.SuspendLayout();
            this.permissionsTabPage.SuspendLayout();
            this.xtraTabPage4.SuspendLayout();
            this.xtraTabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.attributeStylesPanel)).BeginInit();
            this.attributeStylesPanel.SuspendLayout();
            this.xtraTabPage6.SuspendLayout();
            this.attributesTabPage.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // descriptionControl
            // 
            this.descriptionControl.BackColor = SystemColors.ControlDark;
            resources.ApplyResources(this.descriptionControl, "descriptionControl");
            this.descriptionControl.Name = "descriptionControl";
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
            this.titleTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)(DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused));
            this.titleTextBox.TextChanged += new System.EventHandler(this.titleTextBox_TextChanged);
            // 
            // label3
            // 
            this.label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            this.label3.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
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
            // attachmentsControl
            // 
            this.attachmentsControl.AllowEdit = false;
            this.attachmentsControl.AllowImport = true;
            this.attachmentsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsControl.Appearance.Font")));
            this.attachmentsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.attachmentsControl, "attachmentsControl");
            this.attachmentsControl.Name = "attachmentsControl";
            // 
            // permissionsEditControl
            // 
            this.permissionsEditControl.AllowEdit = false;
            this.permissionsEditControl.AllowNew = false;
            this.permissionsEditControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("permissionsEditControl.Appearance.Font")));
            this.permissionsEditControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.permissionsEditControl, "permissionsEditControl");
            this.permissionsEditControl.Name = "permissionsEditControl";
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
            // xtraTabControl1
            // 
            this.xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
            this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2,
            this.permissionsTabPage,
            this.xtraTabPage4,
            this.xtraTabPage5,
            this.xtraTabPage6,
            this.attributesTabPage,
            this.informationTabPage});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.panelControl1);
            this.xtraTabPage1.Controls.Add(this.promotedAttributesGroupBox);
            this.xtraTabPage1.Controls.Add(this.titleTextBox);
            this.xtraTabPage1.Controls.Add(this.label2);
            this.xtraTabPage1.Name = "xtraTabPage1";
            resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.descriptionControl);
            this.panelControl1.Controls.Add(this.label3);
            this.panelControl1.Name = "panelControl1";
            // 
            // promotedAttributesGroupBox
            // 
            resources.ApplyResources(this.promotedAttributesGroupBox, "promotedAttributesGroupBox");
            this.promotedAttributesGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.promotedAttributesGroupBox.Controls.Add(this.lineUserControl1);
            this.promotedAttributesGroupBox.Controls.Add(this.lineUserControl2);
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
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.attachmentsControl);
            this.xtraTabPage2.Name = "xtraTabPage2";
            resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
            // 
            // permissionsTabPage
            // 
            this.permissionsTabPage.Controls.Add(this.permissionsEditControl);
            this.permissionsTabPage.Name = "permissionsTabPage";
            resources.ApplyResources(this.permissionsTabPage, "permissionsTabPage");
            // 
            // xtraTabPage4
            // 
            this.xtraTabPage4.Controls.Add(this.bugTrackerInfosLabel);
            this.xtraTabPage4.Controls.Add(this.buttonConfigureBugTracker);
            this.xtraTabPage4.Name = "xtraTabPage4";
            resources.ApplyResources(this.xtraTabPage4, "xtraTabPage4");
            // 
            // bugTrackerInfosLabel
            // 
            resources.ApplyResources(this.bugTrackerInfosLabel, "bugTrackerInfosLabel");
            this.bugTrackerInfosLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerInfosLabel.Appearance.Font")));
            this.bugTrackerInfosLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.bugTrackerInfosLabel.Appearance.Options.UseFont = true;
            this.bugTrackerInfosLabel.Appearance.Options.UseForeColor = true;
            this.bugTrackerInfosLabel.Appearance.Options.UseTextOptions = true;
            this.bugTrackerInfosLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.bugTrackerInfosLabel.Name = "bugTrackerInfosLabel";
            // 
            // xtraTabPage5
            // 
            this.xtraTabPage5.Controls.Add(this.attributeStylesPanel);
            this.xtraTabPage5.Controls.Add(this.buttonRecalcValues);
            this.xtraTabPage5.Controls.Add(this.buttonSyncTestCases);
            this.xtraTabPage5.Name = "xtraTabPage5";
            resources.ApplyResources(this.xtraTabPage5, "xtraTabPage5");
            // 
            // attributeStylesPanel
            // 
            resources.ApplyResources(this.attributeStylesPanel, "attributeStylesPanel");
            this.attributeStylesPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.attributeStylesPanel.Controls.Add(this.myLabelControl1);
            this.attributeStylesPanel.Controls.Add(this.attributeStyleTestRunResultItemsControl);
            this.attributeStylesPanel.Name = "attributeStylesPanel";
            // 
            // myLabelControl1
            // 
            this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            this.myLabelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
            this.myLabelControl1.Name = "myLabelControl1";
            // 
            // attributeStyleTestRunResultItemsControl
            // 
            resources.ApplyResources(this.attributeStyleTestRunResultItemsControl, "attributeStyleTestRunResultItemsControl");
            this.attributeStyleTestRunResultItemsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributeStyleTestRunResultItemsControl.Appearance.Font")));
            this.attributeStyleTestRunResultItemsControl.Appearance.Options.UseFont = true;
            this.attributeStyleTestRunResultItemsControl.Name = "attributeStyleTestRunResultItemsControl";
            // 
            // buttonRecalcValues
            // 
            this.buttonRecalcValues.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonRecalcValues.Appearance.Font")));
            this.buttonRecalcValues.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.buttonRecalcValues, "buttonRecalcValues");
            this.buttonRecalcValues.Name = "buttonRecalcValues";
            this.buttonRecalcValues.WantDrawFocusRectangle = true;
            this.buttonRecalcValues.Click += new System.EventHandler(this.buttonRecalcValues_Click);
            // 
            // buttonSyncTestCases
            // 
            this.buttonSyncTestCases.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSyncTestCases.Appearance.Font")));
            this.buttonSyncTestCases.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.buttonSyncTestCases, "buttonSyncTestCases");
            this.buttonSyncTestCases.Name = "buttonSyncTestCases";
            this.buttonSyncTestCases.WantDrawFocusRectangle = true;
            this.buttonSyncTestCases.Click += new System.EventHandler(this.buttonSyncTestCases_Click);
            // 
            // xtraTabPage6
            // 
            this.xtraTabPage6.Controls.Add(this.allowedTestEnvironmentsUserControl);
            this.xtraTabPage6.Name = "xtraTabPage6";
            resources.ApplyResources(this.xtraTabPage6, "xtraTabPage6");
            // 
            // allowedTestEnvironmentsUserControl
            // 
            this.allowedTestEnvironmentsUserControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.allowedTestEnvironmentsUserControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("allowedTestEnvironmentsUserControl.Appearance.Font")));
            this.allowedTestEnvironmentsUserControl.Appearance.Options.UseBackColor = true;
            this.allowedTestEnvironmentsUserControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.allowedTestEnvironmentsUserControl, "allowedTestEnvironmentsUserControl");
            this.allowedTestEnvironmentsUserControl.Name = "allowedTestEnvironmentsUserControl";
            // 
            // attributesTabPage
            // 
            this.attributesTabPage.Controls.Add(this.attributesControl);
            this.attributesTabPage.Name = "attributesTabPage";
            resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
            // 
            // informationTabPage
            // 
            this.informationTabPage.Controls.Add(this.propertyGrid);
            this.informationTabPage.Name = "informationTabPage";
            resources.ApplyResources(this.informationTabPage, "informationTabPage");
            // 
            // propertyGrid
            // 
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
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
            // TestPlanEditForm
            // 
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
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
            this.Name = "TestPlanEditForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.testPlanEditForm_FormClosing);
            this.Load += new System.EventHandler(this.testPlanEditForm_Load);
            this.Shown += new System.EventHandler(this.testPlanEditForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).EndInit();
            this.promotedAttributesGroupBox.ResumeLayout(false);
            this.xtraTabPage2.ResumeLayout(false);
            this.permissionsTabPage.ResumeLayout(false);
            this.xtraTabPage4.ResumeLayout(false);
            this.xtraTabPage5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.attributeStylesPanel)).EndInit();
            this.attributeStylesPanel.ResumeLayout(false);
            this.attributeStylesPanel.PerformLayout();
            this.xtraTabPage6.ResumeLayout(false);
            this.attributesTabPage.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Virtual factories and the Read and Write members below let a derived form replace the
        /// child controls and host lookups, for example in tests.
        /// </summary>
        protected virtual Control CreatePlanDescription() => new CombinedHtmlOrMarkdownEditorControl();
        /// <summary>
        /// These factories are called from InitializeComponent during construction, before a
        /// derived class's own constructor body has run, so an override must not rely on fields of
        /// the derived class.
        /// </summary>
        protected virtual AttachmentsControl CreatePlanAttachments() => new AttachmentsControl();
        protected virtual ObjectPermissionsControl CreatePlanPermissions() => new ObjectPermissionsControl();
        protected virtual AttributesControl CreatePlanAttributes() => new AttributesControl();
        protected virtual PromotedAttributesControl CreatePlanPromotedAttributes() => new PromotedAttributesControl();
        protected virtual AttributeStyleSelectControl CreatePlanAttributeStyle() => new AttributeStyleSelectControl();
        protected virtual AllowedTestEnvironmentsUserControl CreatePlanEnvironments() =>
            new AllowedTestEnvironmentsUserControl();

        /// <summary>
        /// Replaces the designer's fixed positions with table layouts sized from the current font
        /// and DPI; the first tab scrolls once its content is taller than the page.
        /// </summary>
        private void InitializePlanEditorLayout()
        {
            // Form and page padding are cleared so the tables' own padding is the only spacing
            // around the content.
            Padding = Padding.Empty;
            xtraTabControl1.Dock = DockStyle.Fill;
            xtraTabControl1.TabIndex = 0;
            foreach (XtraTabPage page in xtraTabControl1.TabPages)
                page.Padding = Padding.Empty;

            // AutoScroll is on, but the scroll range comes from the AutoScrollMinSize that
            // MeasurePlanEditorLayout sets from the computed table height.
            _planScroll = new XtraScrollableControl
            {
                Name = "planEditorScroll",
                Dock = DockStyle.Fill,
                AutoScroll = true
            };
            xtraTabPage1.Controls.Add(_planScroll);
            // The outer table docks to the top of the scroll host without auto-sizing, because
            // MeasurePlanEditorLayout sets its height itself.
            planEditorTablePanel = CreatePlanTable("planEditorTablePanel", false, true,
                new Padding(19, 19, 23, 16));
            _planScroll.Controls.Add(planEditorTablePanel);

            // The title table replaces its default single column with two: the first sizes to the
            // label, and the second gives the box the remaining width.
            _planTitleTable = CreatePlanTable("planTitleTable", true, true, Padding.Empty);
            _planTitleTable.Columns.Clear();
            _planTitleTable.Columns.Add(
                new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
            _planTitleTable.Columns.Add(
                new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            _planTitleTable.Rows.Add(
                new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
            // AddCell takes the row and then the column, so the label sits at row 0, column 0 and
            // the box at row 0, column 1.
            DialogTableLayout.AddCell(_planTitleTable, label2, 0, 0,
                new Padding(0, 3, 6, 0));
            DialogTableLayout.AddCell(_planTitleTable, titleTextBox, 0, 1, Padding.Empty);
            // The label stays on one line at its natural width, so the auto-size column never
            // wraps it.
            label2.AutoSizeMode = LabelAutoSizeMode.Default;
            label2.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            // The box takes its height from its content, so the auto-size row follows the font.
            titleTextBox.Properties.AutoHeight = true;
            titleTextBox.UseContentBasedHeight = true;
            // Title and promoted attributes take only their natural height, while the description
            // row stretches to fill the rest.
            AddPlanRow(planEditorTablePanel, _planTitleTable, false,
                new Padding(0, 0, 0, 12));
            AddPlanRow(planEditorTablePanel, promotedAttributesGroupBox, false,
                new Padding(0, 0, 0, 12));
            AddPlanRow(planEditorTablePanel, panelControl1, true, Padding.Empty);

            // The promoted block stacks a separator line, the attributes and a second separator
            // line from top to bottom.
            _planPromotedTable = CreatePlanTable("planPromotedTable", false, true,
                Padding.Empty);
            promotedAttributesGroupBox.Controls.Add(_planPromotedTable);
            AddPlanRow(_planPromotedTable, lineUserControl1, false,
                new Padding(0, 0, 0, 8));
            AddPlanRow(_planPromotedTable, promotedAttributesControl, false,
                new Padding(0, 0, 0, 8));
            AddPlanRow(_planPromotedTable, lineUserControl2, false, Padding.Empty);

            // The description table fills panelControl1. The label row keeps its natural height
            // and the editor row stretches beneath it.
            _planDescriptionTable = CreatePlanTable("planDescriptionTable", false, false,
                Padding.Empty);
            panelControl1.Controls.Add(_planDescriptionTable);
            AddPlanRow(_planDescriptionTable, label3, false, new Padding(0, 0, 0, 4));
            AddPlanRow(_planDescriptionTable, descriptionControl, true, Padding.Empty);

            // On the bug tracker page the summary label stretches. The configure button sits below
            // it at its own size, anchored top-left instead of docked.
            var bugTrackerTable = CreatePlanTable("planBugTrackerTable", false, false,
                new Padding(16));
            xtraTabPage4.Controls.Add(bugTrackerTable);
            AddPlanRow(bugTrackerTable, bugTrackerInfosLabel, true,
                new Padding(0, 0, 0, 12));
            AddPlanRow(bugTrackerTable, buttonConfigureBugTracker, false, Padding.Empty);
            buttonConfigureBugTracker.Dock = DockStyle.None;
            buttonConfigureBugTracker.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            // The options table auto-sizes at the top of its page, and the page scrolls when the
            // buttons and style panel are taller than the page.
            _planOptionsTable = CreatePlanTable("planOptionsTable", true, true,
                new Padding(16));
            xtraTabPage5.AutoScroll = true;
            xtraTabPage5.Controls.Add(_planOptionsTable);
            AddPlanRow(_planOptionsTable, buttonSyncTestCases, false,
                new Padding(0, 0, 0, 12));
            AddPlanRow(_planOptionsTable, buttonRecalcValues, false,
                new Padding(0, 0, 0, 16));
            AddPlanRow(_planOptionsTable, attributeStylesPanel, false, Padding.Empty);
            // The buttons are cast to Control so the plain WinForms Dock and Anchor members are
            // set.
            foreach (MySimpleButton button in new[] { buttonSyncTestCases, buttonRecalcValues })
            {
                Control control = button;
                control.Dock = DockStyle.None;
                control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            }

            // The style table auto-sizes; MeasurePlanEditorLayout copies its height onto
            // attributeStylesPanel.
            _planStyleTable = CreatePlanTable("planStyleTable", true, true, Padding.Empty);
            attributeStylesPanel.Controls.Add(_planStyleTable);
            AddPlanRow(_planStyleTable, myLabelControl1, false, new Padding(0, 0, 0, 4));
            AddPlanRow(_planStyleTable, attributeStyleTestRunResultItemsControl, false,
                Padding.Empty);

            // Each of these controls fills a whole tab page directly, without a table.
            foreach (Control control in new Control[]
                     {
                         attachmentsControl, permissionsEditControl, attributesControl,
                         allowedTestEnvironmentsUserControl, propertyGrid
                     })
            {
                control.Dock = DockStyle.Fill;
                // Clearing the size limits lets these page controls fill their tab at any dialog
                // size.
                control.MinimumSize = control.MaximumSize = Size.Empty;
            }

            DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel,
                false, null);
            // Covers OK, Cancel and the three action buttons from PlanEditorButtons.
            foreach (SimpleButton button in PlanEditorButtons())
            {
                Control buttonControl = button;
                buttonControl.AutoSize = true;
                // Auto-sized buttons change width with font or text, so each change queues a new
                // measurement of the minimum form size.
                buttonControl.SizeChanged += (_, _) => QueuePlanEditorLayout();
            }

            // The host panels have no padding, so their inner tables reach the panel edges, which
            // the measured heights assume.
            foreach (Control panel in new Control[]
                     {
                         panelControl1, promotedAttributesGroupBox, attributeStylesPanel
                     })
                panel.Padding = Padding.Empty;

            // Promoted attributes can change their child controls at run time, so the whole
            // subtree is watched and not only its outer size.
            ObservePlanContent(promotedAttributesControl);
            _planScroll.SizeChanged += (_, _) => QueuePlanEditorLayout();
            xtraTabControl1.SelectedPageChanged += (_, _) => QueuePlanEditorLayout();
            SizeChanged += (_, _) => QueuePlanEditorLayout();
            // Font and DPI changes first reapply fonts and button sizes; UpdatePlanEditorMetrics
            // then queues the layout itself.
            FontChanged += (_, _) => UpdatePlanEditorMetrics();
            DpiChanged += (_, _) => UpdatePlanEditorMetrics();
            // A sizable border lets the user resize the dialog, while the measured MinimumSize
            // keeps the content from being cut off.
            FormBorderStyle = FormBorderStyle.Sizable;
            // planEditorTablePanel was assigned above, so this call runs fully; its final
            // QueuePlanEditorLayout returns at once because no handle exists yet.
            UpdatePlanEditorMetrics();
        }

        /// <summary>
        /// Builds a single relative-column table; autoSize and top choose between a table that
        /// sizes to its content at the top and one that fills its parent.
        /// </summary>
        private static TablePanel CreatePlanTable(string name, bool autoSize, bool top,
            Padding padding)
        {
            var table = new TablePanel();
            table.Name = name;
            // Example: CreatePlanTable(name, true, true, …) gives a top-docked table that grows
            // and shrinks with its content; (false, false) gives a table that fills its parent.
            table.AutoSize = autoSize;
            table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.Dock = top ? DockStyle.Top : DockStyle.Fill;
            table.Padding = padding;
            table.Margin = Padding.Empty;
            // Every table starts with one relative column at 100 percent; the title table clears
            // it and adds two columns instead.
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            return table;
        }

        /// <summary>
        /// Appends a row in column 0; a stretching row takes the remaining height, otherwise the
        /// row sizes to the control.
        /// </summary>
        private static void AddPlanRow(TablePanel table, Control control, bool stretch,
            Padding margin)
        {
            // The new row index is the row count before the add, so rows appear in call order. For
            // the description table, label3 gets row 0 with AutoSize and descriptionControl gets
            // row 1 with Relative.
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(
                stretch ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize,
                100F));
            DialogTableLayout.AddCell(table, control, row, 0, margin);
        }

        /// <summary>
        /// Builds a new array on each call; every loop that uses it treats all five buttons alike.
        /// </summary>
        private SimpleButton[] PlanEditorButtons() => new SimpleButton[]
            { buttonOK, buttonCancel, buttonConfigureBugTracker, buttonSyncTestCases, buttonRecalcValues };

        /// <summary>
        /// Hooks the control and every descendant, including ones added later, so any change in
        /// promoted-attribute content triggers a layout pass.
        /// </summary>
        private void ObservePlanContent(Control control)
        {
            // ControlAdded carries the added control in args.Control. It is hooked recursively
            // before the layout pass is queued.
            control.ControlAdded += (_, args) =>
            {
                ObservePlanContent(args.Control!);
                QueuePlanEditorLayout();
            };
            // Removal only queues a pass; the handlers on the removed control stay attached to it.
            control.ControlRemoved += (_, _) => QueuePlanEditorLayout();
            control.SizeChanged += (_, _) => QueuePlanEditorLayout();
            control.VisibleChanged += (_, _) => QueuePlanEditorLayout();
            // Labels are also watched for text and appearance changes, since both can change their
            // measured height.
            if (control is LabelControl label)
            {
                label.TextChanged += (_, _) => QueuePlanEditorLayout();
                label.Appearance.Changed += (_, _) => QueuePlanEditorLayout();
            }
            // Nothing records which controls are already hooked, so a second call on the same
            // control adds a second set of handlers.
            foreach (Control child in control.Controls)
                ObservePlanContent(child);
        }

        /// <summary>
        /// Applies the form font to every label, editor and button so text measurements match after
        /// a font or DPI change; returns early when called before the layout tables exist.
        /// </summary>
        private void UpdatePlanEditorMetrics()
        {
            if (planEditorTablePanel == null)
                return;
            // Both the control font and its appearance font are set, with UseFont on so the
            // appearance value is the one drawn.
            foreach (var label in new[] { label2, label3, myLabelControl1, bugTrackerInfosLabel })
            {
                label.Font = Font;
                label.Appearance.Font = Font;
                label.Appearance.Options.UseFont = true;
            }
            titleTextBox.Font = Font;
            titleTextBox.Properties.Appearance.Font = Font;
            titleTextBox.Properties.Appearance.Options.UseFont = true;
            foreach (Control control in new Control[]
                     {
                         descriptionControl, promotedAttributesControl, attachmentsControl,
                         attributesControl, permissionsEditControl, allowedTestEnvironmentsUserControl,
                         attributeStyleTestRunResultItemsControl, propertyGrid, xtraTabControl1
                     })
                control.Font = Font;
            xtraTabControl1.AppearancePage.Header.Font = Font;
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            foreach (SimpleButton button in PlanEditorButtons())
            {
                button.Font = Font;
                button.Appearance.Font = Font;
                button.Appearance.Options.UseFont = true;
                // Padding is converted from logical units, so at 150 percent scaling 12 and 3
                // become 18 and 4 or 5 device pixels.
                button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(3),
                    LogicalToDeviceUnits(12), LogicalToDeviceUnits(3));
                // The maximum is cleared here; MeasurePlanEditorLayout later sets a new maximum
                // from the measured height.
                button.MaximumSize = Size.Empty;
                // The starting minimum is the size that DialogTableLayout reads for this button
                // from this form's resources, scaled to device units. MeasurePlanEditorLayout
                // later replaces it with measured values.
                button.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(
                    typeof(TestPlanEditForm), button));
            }
            foreach (var line in new[] { lineUserControl1, lineUserControl2 })
            {
                Control control = line;
                control.MinimumSize = new Size(0, LogicalToDeviceUnits(1));
                // The separator lines are held to exactly one logical pixel high while free to
                // stretch in width.
                control.MaximumSize = new Size(int.MaxValue, LogicalToDeviceUnits(1));
            }
            // Does nothing while no handle exists, as during construction; Load and Shown call
            // this method again once a handle exists.
            QueuePlanEditorLayout();
        }

        /// <summary>
        /// Coalesces bursts of size and content events into a single posted measurement. Measuring
        /// itself resizes controls, so events raised during it are ignored to avoid endless
        /// re-queuing.
        /// </summary>
        private void QueuePlanEditorLayout()
        {
            if (_planLayoutQueued || _measuringPlanLayout || !IsHandleCreated || IsDisposed ||
                Disposing || planEditorTablePanel == null)
                return;
            _planLayoutQueued = true;
            // BeginInvoke posts to the form's message queue, so the measurement runs after the
            // current event and after any messages already queued.
            BeginInvoke(new Action(() =>
            {
                // The queued flag is cleared before measuring, so events after the measurement
                // ends can post a new pass, while events during it are dropped by
                // _measuringPlanLayout.
                _planLayoutQueued = false;
                // The form may close or hide between posting and running, so the state is checked
                // again before measuring.
                if (IsDisposed || Disposing || !Visible)
                    return;
                _measuringPlanLayout = true;
                try
                {
                    MeasurePlanEditorLayout();
                }
                finally
                {
                    _measuringPlanLayout = false;
                }
            }));
        }

        /// <summary>
        /// Computes button minimum sizes and the form's minimum size, then fixes the heights of the
        /// first tab's rows so the page scrolls instead of squeezing the description.
        /// </summary>
        private void MeasurePlanEditorLayout()
        {
            foreach (SimpleButton button in PlanEditorButtons())
            {
                // The preferred size comes from the button itself. The text is measured separately
                // as a single line without padding, and the button's own padding is added to it.
                Size preferred = button.GetPreferredSize(Size.Empty);
                Size text = TextRenderer.MeasureText(button.Text, button.Font, Size.Empty,
                    TextFormatFlags.NoPadding | TextFormatFlags.SingleLine);
                // Buttons are at least 28 logical pixels high, for example 42 device pixels at 150
                // percent scaling.
                int height = Math.Max(preferred.Height, LogicalToDeviceUnits(28));
                // Example: a preferred width of 80, a text width of 70 and a padding of 12 on each
                // side give max(80, 70 + 24) = 94.
                button.MinimumSize = new Size(Math.Max(preferred.Width,
                        text.Width + button.Padding.Horizontal), height);
                // The maximum height equals the minimum height, so each button has one fixed
                // height while its width can still grow.
                button.MaximumSize = new Size(int.MaxValue, height);
            }
            // The footer is normalized before its preferred height is read, so that height
            // reflects the current button sizes.
            formBottomPanel1.NormalizeFooterLayout();
            int footerHeight = formBottomPanel1.GetPreferredSize(Size.Empty).Height;
            // The width needed for OK and Cancel side by side, including their margins and the
            // footer's horizontal padding.
            int okCancelWidth = buttonOK.MinimumSize.Width + buttonOK.Margin.Horizontal +
                                buttonCancel.MinimumSize.Width + buttonCancel.Margin.Horizontal +
                                formBottomPanel1.Padding.Horizontal;
            // The widest of the five buttons must fit on the options page together with the table
            // padding and the page padding.
            int minimumContentWidth = PlanEditorButtons().Max(button => button.MinimumSize.Width) +
                                      _planOptionsTable.Padding.Horizontal +
                                      xtraTabPage5.Padding.Horizontal;
            int planPageHeight = RequiredPlanPageHeight();
            // Example at 100 percent scaling: a 300-pixel tab control with a 268-pixel display
            // area gives 32, which is raised to 40.
            int tabHeaderHeight = Math.Max(LogicalToDeviceUnits(40),
                xtraTabControl1.Height - xtraTabControl1.DisplayRectangle.Height);
            // The minimum client size is the largest of 540 logical pixels, the OK and Cancel
            // width, and the widest button with the options table padding; its height is the
            // larger of 340 logical pixels and the tallest page plus tab headers, plus the footer.
            MinimumSize = SizeFromClientSize(new Size(
                Math.Max(LogicalToDeviceUnits(540),
                    Math.Max(okCancelWidth, minimumContentWidth)),
                Math.Max(LogicalToDeviceUnits(340), planPageHeight + tabHeaderHeight) +
                footerHeight));

            // The style table is laid out first so its height is current when it is copied to the
            // panel; the options table is laid out afterwards using the new panel height.
            _planStyleTable.PerformLayout();
            attributeStylesPanel.Height = _planStyleTable.Height;
            _planOptionsTable.PerformLayout();

            // Rows of the first tab are measured only while it is visible, since hidden controls
            // report unusable sizes.
            if (!xtraTabPage1.Visible)
                return;
            // The preferred height is requested at the group box width, with a floor of 1 so that
            // a box not yet sized still gives a positive width.
            int promotedHeight = promotedAttributesControl.GetPreferredSize(
                new Size(Math.Max(1, promotedAttributesGroupBox.Width), 0)).Height;
            // The promoted attributes row is hidden when the control asks to hide or has no
            // content, and then adds nothing to the needed height.
            planEditorTablePanel.Rows[1].Visible = !promotedAttributesControl.WantHide && promotedHeight > 0;
            // Example: a preferred height of 60, margins of 8 and 8, and two 1-pixel lines give 60
            // + 8 + 1 + 8 + 1 = 78.
            _planPromotedTable.Height = promotedHeight + promotedAttributesControl.Margin.Vertical +
                                        lineUserControl1.Height + lineUserControl1.Margin.Vertical +
                                        lineUserControl2.Height;
            promotedAttributesGroupBox.Height = _planPromotedTable.Height;
            // The title table is laid out so that its auto-sized height is current for the sum
            // below.
            _planTitleTable.PerformLayout();
            // The description needs its label height plus at least 220 logical pixels of editor.
            int descriptionHeight = label3.GetPreferredSize(
                new Size(Math.Max(1, label3.Width), 0)).Height + label3.Margin.Vertical +
                LogicalToDeviceUnits(220);
            // Example: padding 19 + 16 = 35, a title of 30 with a margin of 12, and a description
            // of 20 + 4 + 220 give 321; a visible promoted block of 78 with a margin of 12 brings
            // it to 411.
            int actionlessHeight = planEditorTablePanel.Padding.Vertical + _planTitleTable.Height +
                                   _planTitleTable.Margin.Vertical + descriptionHeight;
            if (planEditorTablePanel.Rows[1].Visible)
                actionlessHeight += promotedAttributesGroupBox.Height + promotedAttributesGroupBox.Margin.Vertical;
            // The table is at least as tall as the scroll viewport, and taller when content needs
            // it, in which case the scroll range grows to match.
            planEditorTablePanel.Height = Math.Max(_planScroll.ClientSize.Height, actionlessHeight);
            // A width of 0 leaves horizontal scrolling off, and the height makes the vertical
            // scroll bar appear once the table is taller than the viewport.
            _planScroll.AutoScrollMinSize = new Size(0, planEditorTablePanel.Height);
            // The three tables are laid out after the heights change, so their rows move to the
            // new sizes.
            planEditorTablePanel.PerformLayout();
            _planPromotedTable.PerformLayout();
            _planDescriptionTable.PerformLayout();
        }

        /// <summary>
        /// The tallest requirement among the grid pages: at least 220 logical pixels, each
        /// control's minimum height, and the preferred height of any top-docked auto-size table
        /// inside it plus the padding of its ancestors up to that page control.
        /// </summary>
        private int RequiredPlanPageHeight()
        {
            int required = LogicalToDeviceUnits(220);
            foreach (Control control in new Control[]
                     {
                         attachmentsControl, permissionsEditControl, attributesControl,
                         allowedTestEnvironmentsUserControl, propertyGrid
                     })
            {
                required = Math.Max(required, control.MinimumSize.Height);
                // Only auto-size tables docked to the top are counted, because they keep their
                // content height instead of filling the page.
                foreach (TablePanel table in PlanDescendants(control).OfType<TablePanel>()
                             .Where(table => table.AutoSize && table.Dock == DockStyle.Top))
                {
                    int height = table.GetPreferredSize(Size.Empty).Height + table.Margin.Vertical;
                    // Walks from the table's parent up to and including the page control, adding
                    // each padding. Example: a table of 200 inside a panel padded 8 top and
                    // bottom, inside the control padded 4 and 4, needs 200 + 16 + 8 = 224.
                    for (Control? parent = table.Parent; parent != null; parent = parent.Parent)
                    {
                        height += parent.Padding.Vertical;
                        // Every table comes from PlanDescendants(control), so the walk always
                        // meets control and stops there.
                        if (parent == control)
                            break;
                    }
                    required = Math.Max(required, height);
                }
            }
            return required;
        }

        /// <summary>
        /// Depth-first and lazy: each child is yielded before its own descendants.
        /// </summary>
        private static IEnumerable<Control> PlanDescendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control descendant in PlanDescendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Readiness is cleared and the UI disabled before loading; the loading flag keeps UpdateUI
        /// from toggling controls while they are refilled. _planReady becomes true only after every
        /// fill step succeeds.
        /// </summary>
        private void BindPlanEditor()
        {
            _planReady = false;
            UpdateUI();
            _loadingPlan = true;
            try
            {
                // All pages are restored first, because InitiallyFillLists removes pages that do
                // not apply to this plan.
                xtraTabControl1.TabPages.Clear();
                xtraTabControl1.TabPages.AddRange(_planPages);
                InitiallyFillLists();
                // Runs after InitiallyFillLists, so lists and page choices exist before values are
                // put into the controls.
                FillItemToControls();
                // If any step above throws, _planReady stays false. The finally block then clears
                // the loading flag and refreshes the editor as disabled while the exception
                // propagates.
                _planReady = true;
            }
            finally
            {
                _loadingPlan = false;
                UpdateUI();
            }
            // Reached only when binding succeeded, so the newly filled controls get the form font
            // and a layout pass.
            UpdatePlanEditorMetrics();
        }

        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            // Bug tracker state is read again on every bind, so rebinding to another plan
            // refreshes both the label and the button.
            _planBugTrackerConfigurable = ReadPlanBugTrackerConfigurable();
            bugTrackerInfosLabel.Text = ReadPlanBugTrackerSummary();
            var settings = ReadPlanSettings();
            // Pages are removed from the freshly restored list; the next bind adds them back from
            // _planPages before deciding again.
            if (!settings.AllowDisablingTestEnvironments)
                xtraTabControl1.TabPages.Remove(xtraTabPage6);
            if (!ReadPlanCanEditPermissions())
                xtraTabControl1.TabPages.Remove(permissionsTabPage);

            // Permissions are initialized only when the page is kept both by the host check and by
            // the user's rights.
            if (IncludePlanPermissionsPage() && xtraTabControl1.TabPages.Contains(permissionsTabPage))
                permissionsEditControl.Initialize(TestPlan);
            IncludePlanBugTrackerPage();
            IncludePlanAttributesPage();
            if (IncludePlanInformationPage())
                BindPlanInformation();
            // When attribute styles are off in the project settings, the style panel is hidden
            // rather than removed from the options table.
            attributeStylesPanel.Visible = settings.SettingsAttributeStyles.AttributesEnabled;
        }

        private void testPlanEditForm_Load(object? sender, EventArgs e)
        {
            // Sets a DPI-scaled default size before restoring the saved window state, so a saved
            // size replaces the default.
            ClientSize = LogicalToDeviceUnits(new Size(688, 479));
            // Restoring may replace the default size and position with saved values.
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);
            // Centering runs after the restore, so the dialog is centered on its parent at the
            // restored size.
            CenterToParent();

            // TestPlan is null when no plan was set before showing; then nothing is bound and the
            // editor stays disabled.
            if (TestPlan != null)
                BindPlanEditor();
            // After a bind, BindPlanEditor has already run the metrics; this call also covers the
            // unbound case.
            UpdatePlanEditorMetrics();
        }

        private void testPlanEditForm_FormClosing(object? sender, FormClosingEventArgs e)
        {
            // Closing is refused while a plan operation runs, so the form is not disposed under
            // work that still uses it.
            if (_planOperationInProgress)
            {
                e.Cancel = true;
                return;
            }
            // Window state is saved only when closing goes ahead.
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
        }

        private void testPlanEditForm_Shown(object? sender, EventArgs e)
        {
            UpdatePlanEditorMetrics();
            // The title can take focus only when it is enabled and visible, so an unbound or
            // read-only plan leaves focus where it is.
            if (titleTextBox.CanFocus) titleTextBox.Focus();
        }

        private void DisposeDetachedPlanPages()
        {
            // Returns early when disposal runs before the constructor has stored the page array.
            if (_planPages == null)
                return;
            foreach (XtraTabPage page in _planPages)
            {
                // A page without a parent was removed by InitiallyFillLists; pages still in the
                // tab control are disposed along with it.
                if (page.Parent == null && !page.IsDisposed)
                    page.Dispose();
            }
        }
        
        protected virtual ProjectSettings ReadPlanSettings() => MainHost.Current.CurrentProject.Settings;
        /// <summary>
        /// Writability comes from the base class's ControlsAreWritable for the current plan.
        /// </summary>
        protected virtual bool ReadPlanWritable() => ControlsAreWritable(TestPlan);

        /// <summary>
        /// A new controller is built on each call from the current project and user.
        /// </summary>
        protected virtual bool ReadPlanCanEditPermissions() =>
            new PermissionUserActionsController(MainHost.Current.CurrentProject,
                MainHost.Current.CurrentUser).CanEditPermissions(TestPlan);

        /// <summary>
        /// The bug tracker counts as configurable only when a module exists and is enabled and it
        /// accepts this plan.
        /// </summary>
        protected virtual bool ReadPlanBugTrackerConfigurable()
        {
            BugTrackerModuleBase? module = MainHost.Current.BugTrackerModule;
            // For a null module, module?.IsEnabled == true is false, so the cast and
            // IsConfigurable are reached only for an existing, enabled module.
            return module?.IsEnabled == true && ((BugTrackerModule)module).IsConfigurable(TestPlan);
        }

        /// <summary>
        /// Returns null when there is no module, and the label then receives null as its text.
        /// </summary>
        protected virtual string? ReadPlanBugTrackerSummary() =>
            ((BugTrackerModule?)MainHost.Current.BugTrackerModule)?.GetTextualSummary(this, TestPlan);

        protected virtual bool IncludePlanPermissionsPage() => CheckHidePermissionsTabPage(permissionsTabPage);
        protected virtual void IncludePlanBugTrackerPage() => CheckHideBugTrackerTabPage(xtraTabPage4);
        protected virtual void IncludePlanAttributesPage() => CheckHideAttributesTabPage(attributesTabPage);
        protected virtual bool IncludePlanInformationPage() => CheckHideInformationTabPage(informationTabPage);
        protected virtual void BindPlanInformation() => BindInformationsToPropertyGrid(TestPlan, propertyGrid);
        /// <summary>
        /// Called with a null argument; PreparePlanChild calls it only after the controls have been
        /// filled into the plan.
        /// </summary>
        protected virtual void StorePlanIfEmpty() => TestPlan.StoreIfEmpty(null);
        /// <summary>
        /// FullName gives the absolute folder path used both for loading and for saving the
        /// description.
        /// </summary>
        protected virtual string ReadPlanImagesPath() => TestPlan.HtmlEditorInlineImagesFolderPath.FullName;
        protected virtual string ReadPlanImagesUrl() => MainHost.Current.DesktopResources.GetImagesUrl(TestPlan);
        protected virtual SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyle ReadPlanChildAttributeStyle() =>
            TestPlan.DefaultAttributeStyleForChildElements;
        protected virtual void WritePlanChildAttributeStyle(SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyle style) =>
            TestPlan.DefaultAttributeStyleForChildElements = style;
        /// <summary>
        /// With no module nothing happens. The button is disabled in that case anyway, because
        /// configurability requires a module.
        /// </summary>
        protected virtual void ConfigurePlanBugTracker()
        {
            if (MainHost.Current.BugTrackerModule != null)
                ((BugTrackerModule)MainHost.Current.BugTrackerModule).Configure(this, TestPlan);
        }

        protected virtual void SynchronizePlanCases(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan plan) =>
            SynchronizeTestCasesWizardForm.CheckShow(plan, this);

        /// <summary>
        /// Synchronous mode is passed, so the recalculation is complete when this call returns, and
        /// the worker's cancel request is passed through ToCancelable.
        /// </summary>
        protected virtual void RecalculatePlanValues(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan plan,
            BackgroundWorkerLongProgress worker) =>
            new ProjectContextRecalculatorTestPlan(plan.Project, worker.ToCancelable(), AsynchronousMode.Synchronous)
                .RecalculateCalculatedValues(plan);

        /// <summary>
        /// Scope guard returned by BeginPlanOperation; disposing it clears the in-progress flag and
        /// refreshes the UI, so every plan action must run inside a using block or the editor stays
        /// locked.
        /// </summary>
        private sealed class PlanOperation : IDisposable
        {
            /// <summary>
            /// The form whose busy flag this guard clears when disposed.
            /// </summary>
            private TestPlanEditForm cum;

            public PlanOperation(TestPlanEditForm form)
            {
                cum = form;
            }

            public void Dispose()
            {
                // The flag is cleared even when the form is already disposed, but UpdateUI is
                // skipped then because it touches child controls that no longer exist.
                cum._planOperationInProgress = false;
                if (!cum.IsDisposed)
                    cum.UpdateUI();
            }
        }
    }
}
