/*
 * Copies checked test suites and test cases from another project on disk into the open project, as
 * a six-page wizard. The user picks a source folder. Leaving that page opens the source in
 * validate-only mode, and the check tree is then filled from it. The destination page collects
 * name prefixes and suffixes. Start packs the tree selection and the trimmed affixes into one
 * AsyncInformation object and runs a recursive clone on a BackgroundWorker, which reports titles
 * to the processing page and ends on the error or success page. UpdateUI and the command-button
 * handler both branch on the selected page and must be kept in step. The source project stays open
 * in _sourceProject until the path changes or the form closes, and the worker is stopped before it
 * is closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Docs;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using ZetaShortPaths;
using ExtendedControlsLibrary;
using SybeNix.Main.AppHost;
using SybeNix.Main.ErrorHandling;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Project;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomWizard;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Project
{
    /// <summary>
    /// Wizard that copies checked test suites and test cases from another project into the open
    /// one, with optional name prefixes and suffixes. The copy runs on a BackgroundWorker and ends
    /// on a progress, error or success page.
    /// </summary>
    public class NewImportTestCasesFromOtherProjectWizardForm : ExtendedFormBase
    {
        #region FIELDS
        /// <summary>
        /// Set only by the completed handler when the copy fails, and null until then.
        /// </summary>
        private Exception _exception;
        /// <summary>
        /// Trimmed path of the source project that last passed checkThrowSourceOK. It is compared
        /// case-insensitively to decide whether the source must be opened again.
        /// </summary>
        private string _lastProjectFolderPath;
        /// <summary>
        /// Destination suite given to Initialize. Null or empty means the import goes to the root.
        /// </summary>
        private TestUnit _parentTestUnit;
        /// <summary>
        /// Last check count reported by the selection tree. On the selection page, Next is enabled
        /// only while it is above zero.
        /// </summary>
        private decimal _selectedItemsCount;
        /// <summary>
        /// Source project opened for the import. It is replaced when the path changes and released
        /// through checkCloseSourceProject.
        /// </summary>
        private SybeNix.Runtime.Code.BusinessLogic.Projects.Project _sourceProject;
        private System.ComponentModel.IContainer components;
        private BackgroundWorker importBackgroundWorker;
        private NoHeaderWizardControl wizardControl;
        private WelcomeWizardPage projectSelectionWizardPage;
        private MySimpleButton buttonBrowseForFile;
        private MyMemoEdit projectFolderPathTextBox;
        private MyLabelControl labelControl14;
        private CompletionWizardPage successWizardPage;
        private MyLabelControl labelSuccessCount;
        private WizardPage processingWizardPage;
        private MarqueeProgressBarControl progressBarMarquee;
        private MyLabelControl statusLabel;
        private WizardPage errorOccurredWizardPage;
        private MyDropDownButton optionsButton;
        private MyMemoEdit errorTextMemoEdit;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlTop;
        private WizardPage destinationWizardPage;
        private WizardPage testSuitSelectionWizardPage;
        private MyLabelControl labelControl13;
        private TestUnitSelectTreeControl testUnitSelectControl;
        private MyLabelControl itemSelectedCountLabel;
        private MyTextEdit testCasesNameSuffixTextBox;
        private MyTextEdit testCasesNamePrefixTextBox;
        private MyTextEdit parentTestSuitTextBox;
        private MyLabelControl myLabelControl1;
        private MyLabelControl myLabelControl2;
        private MyLabelControl myLabelControl3;
        private MyLabelControl myLabelControl4;
        private MyTextEdit testSuitsNameSuffixTextBox;
        private MyTextEdit testSuitsNamePrefixTextBox;
        private MyLabelControl myLabelControl6;
        private MyLabelControl myLabelControl5;
        private PopupMenu optionsPopupMenu;
        private BarButtonItem detailedErrorsButton;
        private BarButtonItem underylingExceptionButton;
        private BarManager barManager;
        private BarDockControl barDockControl1;
        private BarDockControl barDockControl2;
        private BarDockControl barDockControl3;
        private BarDockControl barDockControl4;
        private MyPanelControl panelControl1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private DevExpress.Utils.Layout.TablePanel projectImportSelectionTablePanel;
        /// <summary>
        /// True while one metrics call is posted but has not yet run, so repeated events queue only
        /// that one.
        /// </summary>
        private bool _projectImportMetricsQueued;
        #endregion FIELDS
        /// <summary>
        /// Builds the designer controls and then moves them into table layouts. The tree's
        /// NeedUpdateUI callback keeps the cached count and the buttons current.
        /// </summary>
        public NewImportTestCasesFromOtherProjectWizardForm()
        {
            InitializeComponent();
            InitializeProjectImportLayout();
            if (!DesignModeHelper.IsDesignMode)
            {
                // The tree is not filled on its own. It is initialized only after the source
                // project has been opened, when the selection page is entered.
                testUnitSelectControl.AutoInitialize = false;
                testUnitSelectControl.NeedUpdateUI.Add(testSuitSelectControl_NeedUpdateUI);
            }
        }
        /// <summary>
        /// Call this before the form loads, because InitiallyFillLists shows the parent's path and
        /// the worker places top-level nodes under it. Without a call the destination stays null,
        /// which is read as the root, but the tree's parent-suite rule is not set.
        /// </summary>
        public void Initialize(TestUnit parentTestUnit)
        {
            _parentTestUnit = parentTestUnit;
            // With no parent suite the import goes to the root, where test cases cannot stand
            // alone.
            testUnitSelectControl.MustHaveParentTestSuitForTestCase = DBObjectBase.IsNullOrEmpty(_parentTestUnit);
        }

        /// <summary>
        /// Sets AllowNext and AllowBack for the selected page from the current inputs. It is called
        /// after input changes, page changes and worker results.
        /// </summary>
        public override void UpdateUI()
        {
            // Handlers such as the cancel path can run while the form is closing, so a disposed
            // form is left untouched.
            if (IsDisposed || Disposing) { return; }
            base.UpdateUI();

            bool? allowNext = null;
            bool? allowPrev = null;
            // A null flag leaves the page's current AllowNext or AllowBack as it is. Any page
            // without a branch here throws, so a new page needs a branch both here and in
            // wizardControl_CustomizeCommandButtons.
            if (wizardControl.SelectedPage == projectSelectionWizardPage)
            {
                // Next is allowed only for a folder the project helper accepts. The box is
                // read-only, so its text changes only through the browse button or the restored
                // value.
                allowNext = new ProjectHelper().IsValidFolderPath(projectFolderPathTextBox.Text);
                allowPrev = false;
            }
            else if (wizardControl.SelectedPage == testSuitSelectionWizardPage)
            {
                // The count comes from the last NeedUpdateUI callback, not from a fresh query of
                // the tree.
                allowNext = _selectedItemsCount > 0;
                allowPrev = true;
            }
            else if (wizardControl.SelectedPage == processingWizardPage)
            {
                allowNext = false;
                allowPrev = false;
            }
            else if (wizardControl.SelectedPage == destinationWizardPage)
            {
                allowNext = true;
                allowPrev = true;
            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
                // On the error page Back keeps its current state, and the PrevClick handler sends
                // it to the destination page.
                allowNext = false;
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // Only the Close button is shown on the success page, so Back is switched off.
                allowPrev = false;
            }
            else
            {
                throw new Exception();
            }
            if (allowNext.HasValue)
            {
                wizardControl.SelectedPage.AllowNext = allowNext.Value;
            }
            if (allowPrev.HasValue)
            {
                wizardControl.SelectedPage.AllowBack = allowPrev.Value;
            }
        }
        
        /// <summary>
        /// The tree calls this when its checks change. The count is cached before UpdateUI, so the
        /// Next rule sees the new value, and the label then shows the same number.
        /// </summary>
        private void testSuitSelectControl_NeedUpdateUI(object sender, EventArgs e)
        {
            _selectedItemsCount = testUnitSelectControl.CheckCount;
            this.UpdateUI();
            itemSelectedCountLabel.Text = string.Format(SybeNix.Main.Properties.Resources.SR_ImportTestCasesFromOtherProjectWizardForm_testSuitSelectControlNeedUpdateUI_ItemsSelected, _selectedItemsCount);
        }
        /// <summary>
        /// Shows the stored exception's full trace message as text in a modal box, with the menu
        /// item's caption as title.
        /// </summary>
        private void detailedErrorsButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            string txt = Logger.MakeTraceMessage(_exception);
            using (TextBoxForm f = new TextBoxForm())
            {
                f.Initialize(false, txt, detailedErrorsButton.Caption);
                f.ShowDialog(this);
            }
        }

        /// <summary>
        /// Opens an object inspector on the stored exception as a modal dialog.
        /// </summary>
        private void underylingExceptionButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (ObjectInspectorForm f = new ObjectInspectorForm(null, _exception))
            {
                f.ShowDialog(this);
            }
        }

        /// <summary>
        /// A selection change only re-evaluates the buttons. The cached count changes only through
        /// the NeedUpdateUI callback.
        /// </summary>
        private void testUnitSelectControl_SelectionChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        #region Dispose

        /// <summary>
        /// The designer container owns the popup menu and the bar manager, so disposing it releases
        /// both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewImportTestCasesFromOtherProjectWizardForm));
            this.importBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.wizardControl = new NoHeaderWizardControl();
            this.projectSelectionWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.buttonBrowseForFile = new MySimpleButton();
            this.projectFolderPathTextBox = new MyMemoEdit();
            this.labelControl14 = new MyLabelControl();
            this.successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.labelSuccessCount = new MyLabelControl();
            this.processingWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.progressBarMarquee = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.statusLabel = new MyLabelControl();
            this.errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.optionsButton = new MyDropDownButton();
            this.optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            this.underylingExceptionButton = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.errorTextMemoEdit = new MyMemoEdit();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.destinationWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.testSuitsNameSuffixTextBox = new MyTextEdit();
            this.testSuitsNamePrefixTextBox = new MyTextEdit();
            this.testCasesNameSuffixTextBox = new MyTextEdit();
            this.myLabelControl6 = new MyLabelControl();
            this.testCasesNamePrefixTextBox = new MyTextEdit();
            this.myLabelControl5 = new MyLabelControl();
            this.parentTestSuitTextBox = new MyTextEdit();
            this.myLabelControl1 = new MyLabelControl();
            this.myLabelControl2 = new MyLabelControl();
            this.myLabelControl3 = new MyLabelControl();
            this.myLabelControl4 = new MyLabelControl();
            this.testSuitSelectionWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.itemSelectedCountLabel = new MyLabelControl();
            this.testUnitSelectControl = new TestUnitSelectTreeControl();
            this.labelControl13 = new MyLabelControl();
            this.panelControl1 = new MyPanelControl();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.projectSelectionWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.projectFolderPathTextBox.Properties)).BeginInit();
            this.successWizardPage.SuspendLayout();
            this.processingWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).BeginInit();
            this.errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
            this.destinationWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.testSuitsNameSuffixTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testSuitsNamePrefixTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNameSuffixTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNamePrefixTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parentTestSuitTextBox.Properties)).BeginInit();
            this.testSuitSelectionWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // importBackgroundWorker
            // 
            this.importBackgroundWorker.WorkerReportsProgress = true;
            this.importBackgroundWorker.WorkerSupportsCancellation = true;
            this.importBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.importBackgroundWorker_DoWork);
            this.importBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.importBackgroundWorker_ProgressChanged);
            this.importBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.importBackgroundWorker_RunWorkerCompleted);
            // 
            // wizardControl
            // 
            this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            this.wizardControl.AllowTransitionAnimation = false;
            this.wizardControl.Controls.Add(this.projectSelectionWizardPage);
            this.wizardControl.Controls.Add(this.successWizardPage);
            this.wizardControl.Controls.Add(this.processingWizardPage);
            this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
            this.wizardControl.Controls.Add(this.destinationWizardPage);
            this.wizardControl.Controls.Add(this.testSuitSelectionWizardPage);
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.projectSelectionWizardPage,
            this.testSuitSelectionWizardPage,
            this.destinationWizardPage,
            this.processingWizardPage,
            this.errorOccurredWizardPage,
            this.successWizardPage});
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl_SelectedPageChanged);
            this.wizardControl.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(this.wizardControl_SelectedPageChanging);
            this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_CancelButtonClick);
            this.wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_NextClick);
            this.wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_PrevClick);
            this.wizardControl.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(this.wizardControl_CustomizeCommandButtons);
            // 
            // projectSelectionWizardPage
            // 
            this.projectSelectionWizardPage.Controls.Add(this.buttonBrowseForFile);
            this.projectSelectionWizardPage.Controls.Add(this.projectFolderPathTextBox);
            this.projectSelectionWizardPage.Controls.Add(this.labelControl14);
            this.projectSelectionWizardPage.Name = "projectSelectionWizardPage";
            resources.ApplyResources(this.projectSelectionWizardPage, "projectSelectionWizardPage");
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
            // projectFolderPathTextBox
            // 
            resources.ApplyResources(this.projectFolderPathTextBox, "projectFolderPathTextBox");
            this.projectFolderPathTextBox.Name = "projectFolderPathTextBox";
            this.projectFolderPathTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("projectFolderPathTextBox.Properties.Appearance.Font")));
            this.projectFolderPathTextBox.Properties.Appearance.Options.UseFont = true;
            this.projectFolderPathTextBox.Properties.NullValuePrompt = resources.GetString("projectFolderPathTextBox.Properties.NullValuePrompt");
            this.projectFolderPathTextBox.Properties.ReadOnly = true;
            this.projectFolderPathTextBox.UseOptimizedRendering = true;
            this.projectFolderPathTextBox.TextChanged += new System.EventHandler(this.projectFolderPathTextBox_TextChanged);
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
            this.optionsButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            this.optionsPopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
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
            this.barManager.DockControls.Add(this.barDockControl1);
            this.barManager.DockControls.Add(this.barDockControl2);
            this.barManager.DockControls.Add(this.barDockControl3);
            this.barManager.DockControls.Add(this.barDockControl4);
            this.barManager.Form = this.errorOccurredWizardPage;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.detailedErrorsButton,
            this.underylingExceptionButton});
            this.barManager.MaxItemId = 5;
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            resources.ApplyResources(this.barDockControl1, "barDockControl1");
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            resources.ApplyResources(this.barDockControl2, "barDockControl2");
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
            // errorTextMemoEdit
            // 
            resources.ApplyResources(this.errorTextMemoEdit, "errorTextMemoEdit");
            this.errorTextMemoEdit.Name = "errorTextMemoEdit";
            this.errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
            this.errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            this.errorTextMemoEdit.UseOptimizedRendering = true;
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
            // destinationWizardPage
            // 
            this.destinationWizardPage.Controls.Add(this.testSuitsNameSuffixTextBox);
            this.destinationWizardPage.Controls.Add(this.testSuitsNamePrefixTextBox);
            this.destinationWizardPage.Controls.Add(this.testCasesNameSuffixTextBox);
            this.destinationWizardPage.Controls.Add(this.myLabelControl6);
            this.destinationWizardPage.Controls.Add(this.testCasesNamePrefixTextBox);
            this.destinationWizardPage.Controls.Add(this.myLabelControl5);
            this.destinationWizardPage.Controls.Add(this.parentTestSuitTextBox);
            this.destinationWizardPage.Controls.Add(this.myLabelControl1);
            this.destinationWizardPage.Controls.Add(this.myLabelControl2);
            this.destinationWizardPage.Controls.Add(this.myLabelControl3);
            this.destinationWizardPage.Controls.Add(this.myLabelControl4);
            this.destinationWizardPage.Name = "destinationWizardPage";
            resources.ApplyResources(this.destinationWizardPage, "destinationWizardPage");
            // 
            // testSuitsNameSuffixTextBox
            // 
            this.testSuitsNameSuffixTextBox.Bold = false;
            resources.ApplyResources(this.testSuitsNameSuffixTextBox, "testSuitsNameSuffixTextBox");
            this.testSuitsNameSuffixTextBox.Name = "testSuitsNameSuffixTextBox";
            this.testSuitsNameSuffixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testSuitsNameSuffixTextBox.Properties.Appearance.Font")));
            this.testSuitsNameSuffixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testSuitsNameSuffixTextBox.Properties.NullValuePrompt = resources.GetString("testSuitsNameSuffixTextBox.Properties.NullValuePrompt");
            // 
            // testSuitsNamePrefixTextBox
            // 
            this.testSuitsNamePrefixTextBox.Bold = false;
            resources.ApplyResources(this.testSuitsNamePrefixTextBox, "testSuitsNamePrefixTextBox");
            this.testSuitsNamePrefixTextBox.Name = "testSuitsNamePrefixTextBox";
            this.testSuitsNamePrefixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testSuitsNamePrefixTextBox.Properties.Appearance.Font")));
            this.testSuitsNamePrefixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testSuitsNamePrefixTextBox.Properties.NullValuePrompt = resources.GetString("testSuitsNamePrefixTextBox.Properties.NullValuePrompt");
            // 
            // testCasesNameSuffixTextBox
            // 
            this.testCasesNameSuffixTextBox.Bold = false;
            resources.ApplyResources(this.testCasesNameSuffixTextBox, "testCasesNameSuffixTextBox");
            this.testCasesNameSuffixTextBox.Name = "testCasesNameSuffixTextBox";
            this.testCasesNameSuffixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.Font")));
            this.testCasesNameSuffixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testCasesNameSuffixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNameSuffixTextBox.Properties.NullValuePrompt");
            // 
            // myLabelControl6
            // 
            this.myLabelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl6.Appearance.Font")));
            resources.ApplyResources(this.myLabelControl6, "myLabelControl6");
            this.myLabelControl6.Name = "myLabelControl6";
            // 
            // testCasesNamePrefixTextBox
            // 
            this.testCasesNamePrefixTextBox.Bold = false;
            resources.ApplyResources(this.testCasesNamePrefixTextBox, "testCasesNamePrefixTextBox");
            this.testCasesNamePrefixTextBox.Name = "testCasesNamePrefixTextBox";
            this.testCasesNamePrefixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.Font")));
            this.testCasesNamePrefixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testCasesNamePrefixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNamePrefixTextBox.Properties.NullValuePrompt");
            // 
            // myLabelControl5
            // 
            this.myLabelControl5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl5.Appearance.Font")));
            resources.ApplyResources(this.myLabelControl5, "myLabelControl5");
            this.myLabelControl5.Name = "myLabelControl5";
            // 
            // parentTestSuitTextBox
            // 
            resources.ApplyResources(this.parentTestSuitTextBox, "parentTestSuitTextBox");
            this.parentTestSuitTextBox.Bold = false;
            this.parentTestSuitTextBox.Name = "parentTestSuitTextBox";
            this.parentTestSuitTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("parentTestSuitTextBox.Properties.Appearance.Font")));
            this.parentTestSuitTextBox.Properties.Appearance.Options.UseFont = true;
            this.parentTestSuitTextBox.Properties.NullValuePrompt = resources.GetString("parentTestSuitTextBox.Properties.NullValuePrompt");
            this.parentTestSuitTextBox.Properties.ReadOnly = true;
            // 
            // myLabelControl1
            // 
            this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
            this.myLabelControl1.Name = "myLabelControl1";
            // 
            // myLabelControl2
            // 
            this.myLabelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl2.Appearance.Font")));
            resources.ApplyResources(this.myLabelControl2, "myLabelControl2");
            this.myLabelControl2.Name = "myLabelControl2";
            // 
            // myLabelControl3
            // 
            this.myLabelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl3.Appearance.Font")));
            resources.ApplyResources(this.myLabelControl3, "myLabelControl3");
            this.myLabelControl3.Name = "myLabelControl3";
            // 
            // myLabelControl4
            // 
            resources.ApplyResources(this.myLabelControl4, "myLabelControl4");
            this.myLabelControl4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl4.Appearance.Font")));
            this.myLabelControl4.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.myLabelControl4.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.myLabelControl4.Name = "myLabelControl4";
            // 
            // testSuitSelectionWizardPage
            // 
            this.testSuitSelectionWizardPage.Controls.Add(this.itemSelectedCountLabel);
            this.testSuitSelectionWizardPage.Controls.Add(this.testUnitSelectControl);
            this.testSuitSelectionWizardPage.Controls.Add(this.labelControl13);
            this.testSuitSelectionWizardPage.Name = "testSuitSelectionWizardPage";
            resources.ApplyResources(this.testSuitSelectionWizardPage, "testSuitSelectionWizardPage");
            // 
            // itemSelectedCountLabel
            // 
            resources.ApplyResources(this.itemSelectedCountLabel, "itemSelectedCountLabel");
            this.itemSelectedCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("itemSelectedCountLabel.Appearance.Font")));
            this.itemSelectedCountLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.itemSelectedCountLabel.Name = "itemSelectedCountLabel";
            // 
            // testUnitSelectControl
            // 
            resources.ApplyResources(this.testUnitSelectControl, "testUnitSelectControl");
            this.testUnitSelectControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testUnitSelectControl.Appearance.Font")));
            this.testUnitSelectControl.Appearance.Options.UseFont = true;
            this.testUnitSelectControl.Name = "testUnitSelectControl";
            this.testUnitSelectControl.SelectionChanged += new System.EventHandler(this.testUnitSelectControl_SelectionChanged);
            // 
            // labelControl13
            // 
            this.labelControl13.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl13.Appearance.Font")));
            resources.ApplyResources(this.labelControl13, "labelControl13");
            this.labelControl13.Name = "labelControl13";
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
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // NewImportTestCasesFromOtherProjectWizardForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewImportTestCasesFromOtherProjectWizardForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportTestCasesFromOtherProjectWizardForm_FormClosing);
            this.Load += new System.EventHandler(this.ImportTestCasesFromOtherProjectWizardForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.projectSelectionWizardPage.ResumeLayout(false);
            this.projectSelectionWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.projectFolderPathTextBox.Properties)).EndInit();
            this.successWizardPage.ResumeLayout(false);
            this.successWizardPage.PerformLayout();
            this.processingWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).EndInit();
            this.errorOccurredWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
            this.destinationWizardPage.ResumeLayout(false);
            this.destinationWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.testSuitsNameSuffixTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testSuitsNamePrefixTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNameSuffixTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesNamePrefixTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parentTestSuitTextBox.Properties)).EndInit();
            this.testSuitSelectionWizardPage.ResumeLayout(false);
            this.testSuitSelectionWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code

        /// <summary>
        /// Fills the controls with the values saved by the last close. The Load handler calls it
        /// before FillItemToControls.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            // The key must match the one used when saving in the closing handler.
            projectFolderPathTextBox.Text = PersistanceHelper.RestoreValue("ImportTestSuits.ProjectFolderPathTextBox.Text") as string;

            // Each affix box restores its own saved text, and the closing handler saves each one
            // again.
            testSuitsNamePrefixTextBox.RestoreState();
            testSuitsNameSuffixTextBox.RestoreState();
            testCasesNamePrefixTextBox.RestoreState();
            testCasesNameSuffixTextBox.RestoreState();

            // With no parent suite the destination is shown as the root.
            parentTestSuitTextBox.Text = DBObjectBase.IsNullOrEmpty(_parentTestUnit) ? Resources.SR_ImportTestCasesFromOtherProjectWizardForm_InitiallyFillLists_Root : _parentTestUnit.VisualPath;
        }

        /// <summary>
        /// In the designer nothing runs. Otherwise the form restores its size and saved state,
        /// centres on its owner, fills the controls and sets the buttons. The base size 604 by 476
        /// matches the one passed to TransferWizardLayout.Initialize.
        /// </summary>
        private void ImportTestCasesFromOtherProjectWizardForm_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                WizardOriginalSize.Load(this, typeof(NewImportTestCasesFromOtherProjectWizardForm), new Size(604, 476), () =>
                {
                    WinFormsPersistanceHelper.RestoreState(this);
                });
                CenterToParent();

                InitiallyFillLists();
                FillItemToControls();
                this.UpdateUI();
            }
        }
        private void ImportTestCasesFromOtherProjectWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close during the copy is refused here, so cancelling goes through the Cancel
            // button and its confirmation. Other close reasons fall through and stop the worker
            // first.
            if ((e.CloseReason == CloseReason.UserClosing) && importBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            // The worker is stopped before the source project is closed, because the copy reads
            // test suites and test cases from that project.
            checkStopBackgroundWorker();
            checkCloseSourceProject();

            // Everything below runs only when the close was not refused above.
            WinFormsPersistanceHelper.SaveState(this);
            PersistanceHelper.SaveValue("ImportTestSuits.ProjectFolderPathTextBox.Text", projectFolderPathTextBox.Text.Trim());

            testSuitsNamePrefixTextBox.SaveState();
            testSuitsNameSuffixTextBox.SaveState();
            testCasesNamePrefixTextBox.SaveState();
            testCasesNameSuffixTextBox.SaveState();
        }

        /// <summary>
        /// Opens the project picker at the saved LastProjectFolderPath, with the projects folder as
        /// the fallback value passed to RestoreValue.
        /// </summary>
        private void buttonBrowseForFile_Click(object sender, EventArgs e)
        {
            string lastPath = PersistanceHelper.RestoreValue("LastProjectFolderPath", AppHost.MainHost.Current.ProjectsFolder.FullName) as string;
            SelectProjectHelper hlp = new SelectProjectHelper(FindForm(), lastPath);
            if (hlp.ShowDialog() == DialogResult.OK)
            {
                // An empty relative path is taken to mean the chosen folder is the current
                // project's own folder. The user is asked to pick another, and the path box is
                // left unchanged.
                if (string.IsNullOrEmpty(ZspPathHelper.GetRelativePath(hlp.FolderPath.FullName, AppHost.MainHost.Current.CurrentProject.BaseFolderPath.FullName)))
                {
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = this,
                        Text = Resources.SelectOtherProject,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Information,
                        DefaultButton = MessageBoxDefaultButton.Button1
                    });
                    return;
                }
                // The chosen folder's full path goes into the read-only box. The source project
                // itself is opened later, when this page is left.
                projectFolderPathTextBox.Text = hlp.FolderPath.FullName;

                this.UpdateUI();
            }
        }
        /// <summary>
        /// Re-checks the path whenever the box changes, including when InitiallyFillLists restores
        /// it.
        /// </summary>
        private void projectFolderPathTextBox_TextChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        /// <summary>
        /// Runs on the worker thread. The argument is the AsyncInformation built by coreProcess,
        /// and any exception thrown here reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private void importBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            AsyncInformation infos = (AsyncInformation)e.Argument;
            ImportSelectedItems(infos, (BackgroundWorker)sender);
        }

        /// <summary>
        /// Runs on the worker thread. Top-level nodes are placed under _parentTestUnit, which stays
        /// null when importing into the root.
        /// </summary>
        protected virtual void ImportSelectedItems(AsyncInformation infos, BackgroundWorker worker)
        {
            // Only the direct children of the selection tree's root are walked here. Deeper levels
            // are reached by the recursion.
            foreach (INode<TestUnitOrCaseOrVariantHolder> item in infos.Items.DirectChildren.Nodes)
            {
                doFillWithTestSuitsAndTestCases(infos, worker, _parentTestUnit, item);
            }
        }

        /// <summary>
        /// Copies one selected node into the current project under parent and, for a suite, its
        /// selected children. For example, a checked suite S holding checked cases C1 and C2 gives
        /// a shallow clone S' under parent, then deep clones of C1 and C2 under S'.
        /// </summary>
        private static void doFillWithTestSuitsAndTestCases(AsyncInformation infos, BackgroundWorker bw, TestUnit parent, INode<TestUnitOrCaseOrVariantHolder> node)
        {
            // Cancellation is signalled by throwing. RunWorkerCompleted treats an
            // OperationCanceledException like a cancelled run and closes the form.
            if (bw.CancellationPending) { throw new OperationCanceledException(); }

            // A node with a suite is treated as a suite even if it also holds a case. A node
            // holding neither is skipped without a copy.
            if (node.Data.TestUnit != null)
            {
                TestUnit testUnit = node.Data.TestUnit;
                // The percentage is always 0, because the marquee bar ignores it. Only the text is
                // shown.
                bw.ReportProgress(0, string.Format(Resources.SR_ImportTestCasesFromOtherProjectWizardForm_doFillWithTestSuitsAndTestCases_ImportingTestSuit, testUnit.Title));

                // Suites are cloned shallowly and their selected children are copied by the
                // recursion below, so only checked descendants arrive. Test cases are cloned
                // deeply in one call.
                TestUnit newTestUnit = TestUnitCloneController.ShallowClone(testUnit, AppHost.MainHost.Current.CurrentProject, parent);

                // Store is called only when the title was changed.
                if (infos.MustAdjustTestSuitName)
                {
                    newTestUnit.Title = infos.AdjustTestSuitName(newTestUnit.Title);
                    newTestUnit.Store();
                }

                // Children are cloned under the new suite, not the source one, so the copy keeps
                // the shape of the selection.
                foreach (INode<TestUnitOrCaseOrVariantHolder> item in node.DirectChildren.Nodes)
                {
                    doFillWithTestSuitsAndTestCases(infos, bw, newTestUnit, item);
                }
            }
            else if (node.Data.TestCase != null)
            {
                // Initialize asks the selection tree to require a parent suite for test cases when
                // the destination is the root. A top-level test case with a null parent ends here,
                // and the exception reaches the error page.
                if (parent == null) { throw new ArgumentNullException("parent"); }
                TestCase testCase = node.Data.TestCase;
                bw.ReportProgress(0, string.Format(Resources.ImportingTestCase, testCase.Title));
                // Children of a case node are not walked. AttributeMaterialization.None and the
                // null last argument are passed to DeepClone as given.
                TestCase newTestCase = TestCaseCloneController.DeepClone(testCase, AppHost.MainHost.Current.CurrentProject, parent, AttributeMaterialization.None, null);
                if (infos.MustAdjustTestCaseName)
                {
                    // For example, prefix "X_" and title "Open" store the title "X_Open".
                    newTestCase.Title = infos.AdjustTestCaseName(newTestCase.Title);
                    newTestCase.Store();
                }

            }
        }

        /// <summary>
        /// Moves the designer controls into table layouts. The path page gets label, box and an
        /// actions row aligned right. The selection page gets label, tree and count, and the tree
        /// row alone passes true. The destination page gets one row per label or box.
        /// </summary>
        private void InitializeProjectImportLayout()
        {
            var projectTable = WizardPageLayout.CreateTable(projectSelectionWizardPage, true);
            WizardPageLayout.AddRow(projectTable, labelControl14, false);
            WizardPageLayout.AddRow(projectTable, projectFolderPathTextBox, false);
            var projectActions = PresetLayout.Actions("projectImportSourceActions", buttonBrowseForFile);
            WizardPageLayout.AddRow(projectTable, projectActions, false);
            WizardPageLayout.AlignActionsRight(projectActions);
            projectImportSelectionTablePanel = WizardPageLayout.CreateTable(testSuitSelectionWizardPage, false);
            WizardPageLayout.AddRow(projectImportSelectionTablePanel, labelControl13, false);
            WizardPageLayout.AddRow(projectImportSelectionTablePanel, testUnitSelectControl, true);
            WizardPageLayout.AddRow(projectImportSelectionTablePanel, itemSelectedCountLabel, false);
            var destinationTable = WizardPageLayout.CreateTable(destinationWizardPage, true);
            // The order of this array is the top-to-bottom order of the page, so each label sits
            // directly above its box.
            foreach (Control label in new Control[]
            {
                myLabelControl4, myLabelControl3, parentTestSuitTextBox,
                myLabelControl5, testSuitsNamePrefixTextBox,
                myLabelControl6, testSuitsNameSuffixTextBox,
                myLabelControl2, testCasesNamePrefixTextBox,
                myLabelControl1, testCasesNameSuffixTextBox
            })
            {
                WizardPageLayout.AddRow(destinationTable, label, false);
            }
            DialogTableLayout.KeepLabelHeightsCurrent(destinationTable,
                myLabelControl4, myLabelControl3, myLabelControl5,
                myLabelControl6, myLabelControl2, myLabelControl1);
            // These five boxes take their height from their content and font.
            foreach (MyTextEdit edit in new[]
            {
                parentTestSuitTextBox,
                testSuitsNamePrefixTextBox, testSuitsNameSuffixTextBox,
                testCasesNamePrefixTextBox, testCasesNameSuffixTextBox
            })
            {
                edit.UseContentBasedHeight = true;
                edit.Properties.AutoHeight = true;
            }
            // Applies the shared progress, error and success page layouts, then the form-wide
            // wizard setup with the same size the Load handler uses.
            TransferWizardLayout.Progress(processingWizardPage, progressBarMarquee, statusLabel);
            TransferWizardLayout.Error(errorOccurredWizardPage, errorTextMemoEdit, optionsButton);
            TransferWizardLayout.Success(successWizardPage, pictureBox2, labelSuccessCount);
            TransferWizardLayout.Initialize(this, panelControl1, wizardControl, projectFolderPathTextBox, typeof(NewImportTestCasesFromOtherProjectWizardForm), new Size(604, 476), 56, 2);
            // Each of these events asks for a refresh of the tree font. QueueProjectImportMetrics
            // merges them into one call.
            FontChanged += (_, _) => QueueProjectImportMetrics();
            DpiChanged += (_, _) => QueueProjectImportMetrics();
            Shown += (_, _) => QueueProjectImportMetrics();
            wizardControl.SelectedPageChanged += (_, _) => QueueProjectImportMetrics();
        }

        private void QueueProjectImportMetrics()
        {
            // Several font, DPI, shown and page events are merged into one posted call.
            // BeginInvoke needs a window handle, so nothing is queued before one exists.
            if (_projectImportMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
                return;
            _projectImportMetricsQueued = true;
            BeginInvoke(new Action(() =>
            {
                // The flag is reset before the work, so events arriving later can queue again.
                _projectImportMetricsQueued = false;
                if (IsDisposed || Disposing) return;
                ApplySelectionTreeFont(testUnitSelectControl);
            }));
        }

        /// <summary>
        /// The TreeList sits somewhere inside the selection control, so the whole child tree is
        /// walked.
        /// </summary>
        private void ApplySelectionTreeFont(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is DevExpress.XtraTreeList.TreeList tree)
                {
                    // Rows and header take the form's current font.
                    tree.Appearance.Row.Font = tree.Appearance.HeaderPanel.Font = Font;
                    tree.Appearance.Row.Options.UseFont = tree.Appearance.HeaderPanel.Options.UseFont = true;
                    // Row height is the font height plus 6 logical pixels scaled to the DPI. A 15
                    // px font gives 21 px at 96 DPI and 24 px at 144 DPI.
                    tree.RowHeight = Font.Height + LogicalToDeviceUnits(6);
                }
                // The walk continues into every child, including the children of a TreeList.
                ApplySelectionTreeFont(child);
            }
        }
        /// <summary>
        /// Finish is hidden on every page. Pages with empty branches keep the default buttons. The
        /// final else throws as in UpdateUI, so each page needs a branch here.
        /// </summary>
        private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
        {
            e.FinishButton.Visible = false;
            if (wizardControl.SelectedPage == projectSelectionWizardPage)
            {
                WizardPageLayout.ShowDisabledBack(e);
            }
            else if (wizardControl.SelectedPage == testSuitSelectionWizardPage)
            {
            }
            else if (wizardControl.SelectedPage == destinationWizardPage)
            {
                // Next on this page starts the copy, so it is labelled Start.
                e.NextButton.Text = Resources.SR_Start;
            }
            else if (wizardControl.SelectedPage == processingWizardPage)
            {
            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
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

        private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Next on the destination page is handled here, so the processing page is shown before
            // the worker starts.
            if (e.Page == destinationWizardPage)
            {
                e.Handled = true;
                wizardControl.SelectedPage = processingWizardPage;
                coreProcess();
            }
        }

        private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // The project is opened while the page is still changing, so a failure can cancel the
            // move and keep the user on the path page. The exception is then rethrown to be
            // reported.
            if ((e.PrevPage == projectSelectionWizardPage) && (e.Page == testSuitSelectionWizardPage))
            {
                try
                {
                    checkOpenProject();
                    // The tree is emptied so nothing from an earlier source stays in it. The
                    // page-changed handler fills it again.
                    testUnitSelectControl.Clear();
                }
                catch (Exception)
                {
                    e.Cancel = true;
                    throw;
                }
            }
        }
        private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            // The tree is filled after the page has switched, so the new page is visible. DoEvents
            // lets it paint before the load under the wait cursor.
            if ((e.PrevPage == projectSelectionWizardPage) && (e.Page == testSuitSelectionWizardPage))
            {
                // Only a forward move from the path page refills the tree, so coming back from the
                // destination page keeps the current checks.
                using (new WaitCursor(this, WaitCursorOption.Wait))
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(000);
                    testUnitSelectControl.Initialize(_sourceProject, true);
                }
            }

            // Runs for every page change, including those made in code by NextClick, PrevClick and
            // the completed handler.
            this.UpdateUI();
        }

        private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Back from the error page jumps to the destination page, skipping the processing page
            // that lies between them in the page order.
            if (e.Page == errorOccurredWizardPage)
            {
                wizardControl.SelectedPage = destinationWizardPage;
                e.Handled = true;
            }
        }

        /// <summary>
        /// All inputs are read from the controls here on the UI thread and handed to the worker as
        /// one object, because the worker must not touch controls.
        /// </summary>
        private void coreProcess()
        {
            // SelectedItems is read from the tree as it is now. The affixes are trimmed, so a
            // prefix or suffix made only of spaces counts as empty and turns renaming off.
            AsyncInformation infos =
                new AsyncInformation
                {
                    Items = testUnitSelectControl.SelectedItems,
                    TestCasesNamePrefix = testCasesNamePrefixTextBox.Text.Trim(),
                    TestCasesNameSuffix = testCasesNameSuffixTextBox.Text.Trim(),
                    TestSuitsNamePrefix = testSuitsNamePrefixTextBox.Text.Trim(),
                    TestSuitsNameSuffix = testSuitsNameSuffixTextBox.Text.Trim(),
                };
            UpdateUI();
            importBackgroundWorker.RunWorkerAsync(infos);
            UpdateUI();
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call. Only UserState is used, because the
        /// percentage is always 0.
        /// </summary>
        private void importBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string txt = e.UserState as string;

            // A null or empty status hides the label instead of showing a blank line.
            if (string.IsNullOrEmpty(txt))
            {
                statusLabel.Visible = false;
                statusLabel.Text = string.Empty;
            }
            else
            {
                statusLabel.Visible = true;
                statusLabel.Text = txt;
            }
        }

        private void importBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((e.Cancelled) || (e.Error is OperationCanceledException))
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
            else if (e.Error != null)
            {
                // The exception is kept for the detailed-error and inspector menu items.
                _exception = e.Error;
                // The box shows GetMessageIntelligent's text, and the full trace stays available
                // from the options menu.
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                wizardControl.SelectedPage = errorOccurredWizardPage;
                UpdateUI();
            }
            else
            {
                wizardControl.SelectedPage = successWizardPage;
                UpdateUI();
            }
        }

        /// <summary>
        /// On the processing page Cancel asks before stopping. On the success page it closes with
        /// OK. On any other page it closes with Cancel.
        /// </summary>
        private void wizardControl_CancelButtonClick(object sender, CancelEventArgs e)
        {
            if (wizardControl.SelectedPage == processingWizardPage)
            {
                // If the user answers No, the cancel click is undone and the copy continues.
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
                    // This returns only after the worker has ended. The completed handler then
                    // sees the cancellation and closes the form with Cancel.
                    checkStopBackgroundWorker();
                }
                else
                {
                    e.Cancel = true;
                    DialogResult = System.Windows.Forms.DialogResult.None;
                }
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // On the success page the Cancel button is labelled Close, so it ends the wizard
                // with OK rather than Cancel.
                e.Cancel = true;
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            else
            {
                // Close runs the FormClosing handler, which stops the worker and closes the source
                // project.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
            this.UpdateUI();
        }

        /// <summary>
        /// Cancels the worker and waits for it to end, and does nothing when it is idle. The Cancel
        /// button handler and FormClosing both call it.
        /// </summary>
        private void checkStopBackgroundWorker()
        {
            if (importBackgroundWorker.IsBusy)
            {
                // CancelAsync only sets CancellationPending. The recursion checks that flag at the
                // start of each node, so a clone already in progress finishes first.
                importBackgroundWorker.CancelAsync();
                // IsBusy turns false only after RunWorkerCompleted has been dispatched to the UI
                // thread, so this wait has to pump messages or it would never end. The completed
                // handler therefore runs inside this loop and may set DialogResult and call Close
                // during the wait.
                while (importBackgroundWorker.IsBusy)
                {
                    // The wait polls every 200 ms and pumps messages between polls.
                    System.Threading.Thread.Sleep(200);
                    Application.DoEvents();
                }
            }
        }

        private void checkOpenProject()
        {
            // The source is reopened only when the trimmed path differs, ignoring case. Going back
            // and forward with the same path reuses the loaded project and skips the checks. The
            // path is remembered only after checkThrowSourceOK passes, so a rejected project is
            // opened and checked again next time.
            if (string.IsNullOrEmpty(_lastProjectFolderPath) || (string.Compare(projectFolderPathTextBox.Text.Trim(), _lastProjectFolderPath, StringComparison.OrdinalIgnoreCase) != 0))
            {
                // Any earlier source is closed before a new one is made, so at most one source
                // project is held by this form.
                checkCloseSourceProject();

                _sourceProject = CreateImportSourceProject();
                LoadImportSourceProject(_sourceProject, projectFolderPathTextBox.Text);

                // If a check throws, _sourceProject still holds the rejected project. It is closed
                // on the next attempt or when the form closes.
                checkThrowSourceOK(_sourceProject, AppHost.MainHost.Current.CurrentProject);

                _lastProjectFolderPath = projectFolderPathTextBox.Text.Trim();
            }
        }

        private static void sourceProject_CheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

        /// <summary>
        /// A MessageBoxException thrown here stops the move to the selection page, because the
        /// SelectedPageChanging handler cancels the move and rethrows.
        /// </summary>
        protected virtual void checkThrowSourceOK(SybeNix.Runtime.Code.BusinessLogic.Projects.Project sourceProject, SybeNix.Runtime.Code.BusinessLogic.Projects.Project destinationProject)
        {
            // A source in the same folder as the open project is rejected. The paths are compared
            // in lower case.
            string source = sourceProject.BaseFolderPath.FullName.ToLowerInvariant();
            string dest = destinationProject.BaseFolderPath.FullName.ToLowerInvariant();
            if (source == dest)
            {
                throw new MessageBoxException(this, Resources.SR_ImportTestCasesFromOtherProjectWizardForm_checkThrowSourceOK_Msg1, MessageBoxIcon.Warning);
            }

            // A source whose database would need an upgrade is refused rather than converted.
            using (ProjectUpgradeConverter upgradeConverter = new ProjectUpgradeConverter(sourceProject, AppHost.MainHost.Current.BugTrackerModule, false))
            {
                // The converter is only queried, and the using block disposes it before either
                // throw leaves the method.
                if (upgradeConverter.NeedUpgradeDatabase)
                {
                    throw new MessageBoxException(this, Resources.SR_ImportTestCasesFromOtherProjectWizardForm_checkThrowSourceOK_Msg2, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Calling this again with no source open does nothing.
        /// </summary>
        private void checkCloseSourceProject()
        {
            if (_sourceProject != null)
            {
                CloseImportSourceProject(_sourceProject);
                _sourceProject = null;
            }
        }

        /// <summary>
        /// Creating, loading, checking and closing the source are virtual steps, so a derived form
        /// can replace any of them. This base version asks the host for a new project.
        /// </summary>
        protected virtual SybeNix.Runtime.Code.BusinessLogic.Projects.Project CreateImportSourceProject()
        {
            return AppHost.MainHost.Current.ManufactureNewProject();
        }
        /// <summary>
        /// Initializes the project, attaches the open-check handler, then loads the given folder in
        /// ValidateOnly mode, in that order.
        /// </summary>
        protected virtual void LoadImportSourceProject(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string path)
        {
            project.Initialize();
            // The open check always reports success, so that check never blocks loading the source
            // for validation.
            project.CheckOpen.Add(sourceProject_CheckOpen);
            project.Load(new System.IO.DirectoryInfo(path), ProjectLoadMode.ValidateOnly);
        }
        /// <summary>
        /// Used both when the path changes and when the form closes.
        /// </summary>
        protected virtual void CloseImportSourceProject(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            project.Close(null, false);
        }

        #region AsyncInformation
        /// <summary>
        /// Carries the tree selection and the affixes from the UI thread to the worker, which only
        /// reads them.
        /// </summary>
        protected sealed class AsyncInformation
        {
            /// <summary>
            /// Selection tree whose root's direct children are imported as the top-level nodes.
            /// </summary>
            public ITree<TestUnitOrCaseOrVariantHolder> Items
            {
                get; set;
            }

            /// <summary>
            /// The getters are private, so only the Adjust methods read these values.
            /// </summary>
            public string TestSuitsNamePrefix
            {
                private get; set;
            }

            public string TestSuitsNameSuffix
            {
                private get; set;
            }
            public string TestCasesNamePrefix
            {
                private get; set;
            }
            public string TestCasesNameSuffix
            {
                private get; set;
            }

            /// <summary>
            /// With both parts empty, titles are kept and no extra Store is made.
            /// </summary>
            public bool MustAdjustTestCaseName
            {
                // For example, a suffix "-copy" with an empty prefix gives true, while two empty
                // parts give false.
                get { return !string.IsNullOrEmpty(TestCasesNamePrefix) || !string.IsNullOrEmpty(TestCasesNameSuffix); }
            }

            /// <summary>
            /// Same rule for suites: a prefix or a suffix alone is enough to rename.
            /// </summary>
            public bool MustAdjustTestSuitName
            {
                get { return !string.IsNullOrEmpty(TestSuitsNamePrefix) || !string.IsNullOrEmpty(TestSuitsNameSuffix); }
            }

            public string AdjustTestSuitName(string name)
            {
                // Each part is trimmed and glued without separators, and a null part counts as
                // empty. For example, prefix "A-", name " Login " and suffix "-copy" give
                // "A-Login-copy".
                return makeAddable(this.TestSuitsNamePrefix).Trim() + makeAddable(name).Trim() + makeAddable(this.TestSuitsNameSuffix).Trim();
            }

            /// <summary>
            /// Same joining rule as for suites. For example, prefix "T_", name "Save" and an empty
            /// suffix give "T_Save".
            /// </summary>
            public string AdjustTestCaseName(string name)
            {
                return makeAddable(this.TestCasesNamePrefix).Trim() + makeAddable(name).Trim() + makeAddable(this.TestCasesNameSuffix).Trim();
            }

            /// <summary>
            /// Returns string.Empty for null or empty input and gives any other text back
            /// unchanged.
            /// </summary>
            private static string makeAddable(string text)
            {
                if (string.IsNullOrEmpty(text)) { return string.Empty; }
                return text;
            }
        }
        #endregion AsyncInformation
    }
}
