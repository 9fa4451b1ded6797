/*
 * Guides the user through moving a project's database between SQL Server and VistaDB in five
 * wizard pages: the mode and direction choice, the source and destination configuration,
 * processing, error and success. In project mode a chosen project file is loaded headers-only into
 * _sourceProject. That project decides which of the directions VS, VV, SV and SS are enabled and
 * which one is preselected, and it then supplies the source configuration. Entering the
 * configuration page builds a SQL Server or VistaDB connection control in each group box. Start
 * captures both configurations on the UI thread and runs ExecuteProjectMove on a BackgroundWorker.
 * Its completion handler shows the error page or the success page, or closes the form after a
 * cancel. UpdateUI recomputes AllowNext and AllowBack after nearly every event, and control states
 * are restored on Load and saved on FormClosing only while no move is running.
 */
using System.ComponentModel;
using System.Text;
using BugTrackerApi;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomGroup;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.ServerBackend;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using ZetaShortPaths;

namespace SybeNix.Main.Project.Moving
{
    // The program's Main namespace would hide the program's root namespace here.
    using Main = global::SybeNix.Main;

    /// <summary>
    /// A public parameterless constructor plus the protected virtual members below let a subclass
    /// replace host access, project loading, source checks and the move itself, while this class
    /// keeps the page flow and the worker handling.
    /// </summary>
    public class NewMoveProjectFromToSqlServerWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// The designed client size. It is the baseline for the remembered size and the minimum
        /// size.
        /// </summary>
        internal static readonly Size OriginalClient = new(848, 628);

        /// <summary>
        /// Holds the recent-file menu items built by checkFillHandleMru, so the next rebuild can
        /// unlink, unregister and dispose exactly those items and leave barButtonItem1, the fixed
        /// browse entry, in the menu.
        /// </summary>
        private readonly List<BarButtonItem> _moveRecentItems = new();
        /// <summary>
        /// Set when a cancel has been requested, so the form closes once the worker ends.
        /// </summary>
        private bool _closeAfterBackgroundWorkerStopped;
        /// <summary>
        /// Holds the error of the last failed move. RunWorkerCompleted sets it and processCore
        /// clears it, and the detailed errors button formats it into a full trace.
        /// </summary>
        private Exception _exception;
        /// <summary>
        /// Holds the path of the loaded source project file. checkOpenProject compares the text box
        /// against it, ignoring case, to skip a reload. It is null after checkCloseSourceProject,
        /// and it is set to empty to force a reload of the same path.
        /// </summary>
        private string _lastProjectFolderPath;
        /// <summary>
        /// Holds the open source project in project mode, or null. Only TryLoadMoveProject assigns
        /// it and only checkCloseSourceProject closes and clears it, so at most one source project
        /// is open at a time.
        /// </summary>
        private SybeNix.Runtime.Code.BusinessLogic.Projects.Project _sourceProject;
        /// <summary>
        /// Captured at Load from the restored path. If that exact path later fails to load,
        /// checkOpenProject clears the field silently instead of showing the warning.
        /// </summary>
        private string _startWithFilePath;

        /// <summary>
        /// Owns the popup menus, the bar manager, the worker and the recent-file items added at
        /// runtime, so all of them are disposed with the form in Dispose.
        /// </summary>
        private IContainer components;
        private MyPanelControl panelControl1;
        private NoHeaderWizardControl wizardControl;
        private WelcomeWizardPage directionWizardPage;
        private MySimpleButton buttonBrowseForFile;
        private MyMemoEdit projectFolderPathMoveTextBox;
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
        private BarDockControl barDockControl3;
        private BarDockControl barDockControl4;
        private BarDockControl barDockControl2;
        private BarDockControl barDockControl1;
        private WizardPage sourceDestinationConfigurationWizardPage;
        private MyCheckEdit radioButtonMoveProject;
        private MyCheckEdit radioButtonMoveNative;
        private MyGroupControl myGroupControl1;
        private MyCheckEdit radioButtonMoveDirectionVS;
        private MyCheckEdit radioButtonMoveDirectionSV;
        private MyCheckEdit radioButtonMoveDirectionSS;
        private MyCheckEdit radioButtonMoveDirectionVV;
        private TablePanel moveConfigurationTablePanel;
        private SplitContainer moveProjectSourceDestinationSplitContainer;
        private MyGroupControl sourceGroupBox;
        private MyGroupControl destinationGroupBox;
        private BackgroundWorker moveBackgroundWorker;
        private PopupMenu optionsPopupMenu;
        private BarButtonItem detailedErrorsButton;
        private BarManager barManager;
        private BarDockControl barDockControl5;
        private BarDockControl barDockControl6;
        private BarDockControl barDockControl7;
        private BarDockControl barDockControl8;
        private PictureBox pictureBox1;
        private MyDropDownButton buttonSelect;
        private PopupMenu selectPopupMenu;
        private BarButtonItem barButtonItem1;

        /// <summary>
        /// InitializeMoveLayout must follow InitializeComponent because it moves the controls that
        /// InitializeComponent created into table layouts and overrides their resource-based sizes
        /// and positions.
        /// </summary>
        public NewMoveProjectFromToSqlServerWizardForm()
        {
            InitializeComponent();
            InitializeMoveLayout();
        }

        /// <summary>
        /// Disposing components also disposes any recent-file BarButtonItems still registered by
        /// checkFillHandleMru.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and wires every event handler used below. The page order set here
        /// (direction, configuration, processing, error, success) is what the wizard's default Next
        /// and Back follow. The two mode radios share RadioGroupIndex 1 and the four direction
        /// radios share index 2, so checking one clears the others in its group. The path memo is
        /// read-only, so its EditValueChanged fires only for text set in code.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(NewMoveProjectFromToSqlServerWizardForm));
            moveProjectSourceDestinationSplitContainer = new SplitContainer();
            sourceGroupBox = new MyGroupControl();
            destinationGroupBox = new MyGroupControl();
            panelControl1 = new MyPanelControl();
            wizardControl = new NoHeaderWizardControl();
            directionWizardPage = new WelcomeWizardPage();
            buttonSelect = new MyDropDownButton();
            selectPopupMenu = new PopupMenu(components);
            barButtonItem1 = new BarButtonItem();
            barManager = new BarManager(components);
            barDockControl5 = new BarDockControl();
            barDockControl6 = new BarDockControl();
            barDockControl7 = new BarDockControl();
            barDockControl8 = new BarDockControl();
            errorOccurredWizardPage = new WizardPage();
            optionsButton = new MyDropDownButton();
            optionsPopupMenu = new PopupMenu(components);
            detailedErrorsButton = new BarButtonItem();
            errorTextMemoEdit = new MyMemoEdit();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlTop = new BarDockControl();
            barDockControl3 = new BarDockControl();
            barDockControl4 = new BarDockControl();
            barDockControl2 = new BarDockControl();
            barDockControl1 = new BarDockControl();
            myGroupControl1 = new MyGroupControl();
            radioButtonMoveDirectionSV = new MyCheckEdit();
            radioButtonMoveDirectionSS = new MyCheckEdit();
            radioButtonMoveDirectionVV = new MyCheckEdit();
            radioButtonMoveDirectionVS = new MyCheckEdit();
            radioButtonMoveProject = new MyCheckEdit();
            radioButtonMoveNative = new MyCheckEdit();
            buttonBrowseForFile = new MySimpleButton();
            projectFolderPathMoveTextBox = new MyMemoEdit();
            successWizardPage = new CompletionWizardPage();
            pictureBox1 = new PictureBox();
            labelSuccessCount = new MyLabelControl();
            processingWizardPage = new WizardPage();
            progressBarMarquee = new MarqueeProgressBarControl();
            statusLabel = new MyLabelControl();
            sourceDestinationConfigurationWizardPage = new WizardPage();
            moveBackgroundWorker = new BackgroundWorker();
            components.Add(moveBackgroundWorker);
            ((ISupportInitialize)moveProjectSourceDestinationSplitContainer).BeginInit();
            moveProjectSourceDestinationSplitContainer.Panel1.SuspendLayout();
            moveProjectSourceDestinationSplitContainer.Panel2.SuspendLayout();
            moveProjectSourceDestinationSplitContainer.SuspendLayout();
            ((ISupportInitialize)sourceGroupBox).BeginInit();
            ((ISupportInitialize)destinationGroupBox).BeginInit();
            ((ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((ISupportInitialize)wizardControl).BeginInit();
            wizardControl.SuspendLayout();
            directionWizardPage.SuspendLayout();
            ((ISupportInitialize)selectPopupMenu).BeginInit();
            ((ISupportInitialize)barManager).BeginInit();
            errorOccurredWizardPage.SuspendLayout();
            ((ISupportInitialize)optionsPopupMenu).BeginInit();
            ((ISupportInitialize)errorTextMemoEdit.Properties).BeginInit();
            ((ISupportInitialize)myGroupControl1).BeginInit();
            myGroupControl1.SuspendLayout();
            ((ISupportInitialize)radioButtonMoveDirectionSV.Properties).BeginInit();
            ((ISupportInitialize)radioButtonMoveDirectionSS.Properties).BeginInit();
            ((ISupportInitialize)radioButtonMoveDirectionVV.Properties).BeginInit();
            ((ISupportInitialize)radioButtonMoveDirectionVS.Properties).BeginInit();
            ((ISupportInitialize)radioButtonMoveProject.Properties).BeginInit();
            ((ISupportInitialize)radioButtonMoveNative.Properties).BeginInit();
            ((ISupportInitialize)projectFolderPathMoveTextBox.Properties).BeginInit();
            successWizardPage.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            processingWizardPage.SuspendLayout();
            ((ISupportInitialize)progressBarMarquee.Properties).BeginInit();
            sourceDestinationConfigurationWizardPage.SuspendLayout();
            SuspendLayout();
            // 
            // moveProjectSourceDestinationSplitContainer
            // 
            resources.ApplyResources(moveProjectSourceDestinationSplitContainer, "moveProjectSourceDestinationSplitContainer");
            moveProjectSourceDestinationSplitContainer.Name = "moveProjectSourceDestinationSplitContainer";
            resources.ApplyResources(moveProjectSourceDestinationSplitContainer.Panel1, "moveProjectSourceDestinationSplitContainer.Panel1");
            moveProjectSourceDestinationSplitContainer.Panel1.Controls.Add(sourceGroupBox);
            resources.ApplyResources(moveProjectSourceDestinationSplitContainer.Panel2, "moveProjectSourceDestinationSplitContainer.Panel2");
            moveProjectSourceDestinationSplitContainer.Panel2.Controls.Add(destinationGroupBox);
            // 
            // sourceGroupBox
            // 
            resources.ApplyResources(sourceGroupBox, "sourceGroupBox");
            sourceGroupBox.HasPadding = true;
            sourceGroupBox.Name = "sourceGroupBox";
            // 
            // destinationGroupBox
            // 
            resources.ApplyResources(destinationGroupBox, "destinationGroupBox");
            destinationGroupBox.HasPadding = true;
            destinationGroupBox.Name = "destinationGroupBox";
            // 
            // panelControl1
            // 
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Appearance.BackColor = Color.Transparent;
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = BorderStyles.NoBorder;
            panelControl1.Controls.Add(wizardControl);
            panelControl1.Name = "panelControl1";
            // 
            // wizardControl
            // 
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.AllowAutoScaling = DefaultBoolean.False;
            wizardControl.AllowTransitionAnimation = false;
            wizardControl.Controls.Add(directionWizardPage);
            wizardControl.Controls.Add(successWizardPage);
            wizardControl.Controls.Add(processingWizardPage);
            wizardControl.Controls.Add(errorOccurredWizardPage);
            wizardControl.Controls.Add(sourceDestinationConfigurationWizardPage);
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(new BaseWizardPage[]
            {
                directionWizardPage, sourceDestinationConfigurationWizardPage, processingWizardPage,
                errorOccurredWizardPage, successWizardPage
            });
            wizardControl.WizardStyle = WizardStyle.WizardAero;
            wizardControl.SelectedPageChanged += wizardControl_SelectedPageChanged;
            wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
            wizardControl.CancelClick += wizardControl_CancelClick;
            wizardControl.NextClick += wizardControl_NextClick;
            wizardControl.PrevClick += wizardControl_PrevClick;
            wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
            // 
            // directionWizardPage
            // 
            resources.ApplyResources(directionWizardPage, "directionWizardPage");
            directionWizardPage.Controls.Add(buttonSelect);
            directionWizardPage.Controls.Add(myGroupControl1);
            directionWizardPage.Controls.Add(radioButtonMoveProject);
            directionWizardPage.Controls.Add(radioButtonMoveNative);
            directionWizardPage.Controls.Add(buttonBrowseForFile);
            directionWizardPage.Controls.Add(projectFolderPathMoveTextBox);
            directionWizardPage.Name = "directionWizardPage";
            // 
            // buttonSelect
            // 
            resources.ApplyResources(buttonSelect, "buttonSelect");
            buttonSelect.Appearance.Font = (Font)resources.GetObject("buttonSelect.Appearance.Font");
            buttonSelect.Appearance.Options.UseFont = true;
            buttonSelect.DropDownArrowStyle = DropDownArrowStyle.Default;
            buttonSelect.DropDownControl = selectPopupMenu;
            buttonSelect.ImageOptions.Image = null;
            buttonSelect.ImageOptions.Location = ImageLocation.MiddleRight;
            buttonSelect.MenuManager = barManager;
            buttonSelect.Name = "buttonSelect";
            // 
            // selectPopupMenu
            // 
            selectPopupMenu.LinksPersistInfo.AddRange(new[] { new LinkPersistInfo(barButtonItem1) });
            selectPopupMenu.Manager = barManager;
            selectPopupMenu.Name = "selectPopupMenu";
            // 
            // barButtonItem1
            // 
            resources.ApplyResources(barButtonItem1, "barButtonItem1");
            barButtonItem1.Id = 5;
            barButtonItem1.ImageOptions.ImageIndex = (int)resources.GetObject("barButtonItem1.ImageOptions.ImageIndex");
            barButtonItem1.ImageOptions.LargeImageIndex = (int)resources.GetObject("barButtonItem1.ImageOptions.LargeImageIndex");
            barButtonItem1.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonItem1.ImageOptions.SvgImage");
            barButtonItem1.Name = "barButtonItem1";
            barButtonItem1.ItemClick += barButtonItem1_ItemClick;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControl5);
            barManager.DockControls.Add(barDockControl6);
            barManager.DockControls.Add(barDockControl7);
            barManager.DockControls.Add(barDockControl8);
            barManager.Form = errorOccurredWizardPage;
            barManager.Items.AddRange(new BarItem[] { detailedErrorsButton, barButtonItem1 });
            barManager.MaxItemId = 6;
            // 
            // barDockControl5
            // 
            resources.ApplyResources(barDockControl5, "barDockControl5");
            barDockControl5.CausesValidation = false;
            barDockControl5.Manager = barManager;
            // 
            // barDockControl6
            // 
            resources.ApplyResources(barDockControl6, "barDockControl6");
            barDockControl6.CausesValidation = false;
            barDockControl6.Manager = barManager;
            // 
            // barDockControl7
            // 
            resources.ApplyResources(barDockControl7, "barDockControl7");
            barDockControl7.CausesValidation = false;
            barDockControl7.Manager = barManager;
            // 
            // barDockControl8
            // 
            resources.ApplyResources(barDockControl8, "barDockControl8");
            barDockControl8.CausesValidation = false;
            barDockControl8.Manager = barManager;
            // 
            // errorOccurredWizardPage
            // 
            resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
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
            errorOccurredWizardPage.Controls.Add(barDockControl7);
            errorOccurredWizardPage.Controls.Add(barDockControl8);
            errorOccurredWizardPage.Controls.Add(barDockControl6);
            errorOccurredWizardPage.Controls.Add(barDockControl5);
            errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            // 
            // optionsButton
            // 
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Appearance.Font = (Font)resources.GetObject("optionsButton.Appearance.Font");
            optionsButton.Appearance.Options.UseFont = true;
            optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
            optionsButton.DropDownControl = optionsPopupMenu;
            optionsButton.ImageOptions.Image = null;
            optionsButton.ImageOptions.Location = ImageLocation.MiddleRight;
            optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            optionsPopupMenu.LinksPersistInfo.AddRange(new[] { new LinkPersistInfo(detailedErrorsButton) });
            optionsPopupMenu.Manager = barManager;
            optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
            detailedErrorsButton.Id = 0;
            detailedErrorsButton.ImageOptions.ImageIndex = (int)resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex");
            detailedErrorsButton.ImageOptions.LargeImageIndex = (int)resources.GetObject("detailedErrorsButton.ImageOptions.LargeImageIndex");
            detailedErrorsButton.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("detailedErrorsButton.ImageOptions.SvgImage");
            detailedErrorsButton.Name = "detailedErrorsButton";
            detailedErrorsButton.ItemClick += detailedErrorsButton_ItemClick;
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
            errorTextMemoEdit.Name = "errorTextMemoEdit";
            errorTextMemoEdit.Properties.Appearance.Font = (Font)resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font");
            errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            errorTextMemoEdit.Properties.ShowNullValuePrompt =
                ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = null;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Manager = null;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = null;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = null;
            // 
            // barDockControl3
            // 
            resources.ApplyResources(barDockControl3, "barDockControl3");
            barDockControl3.CausesValidation = false;
            barDockControl3.Manager = null;
            // 
            // barDockControl4
            // 
            resources.ApplyResources(barDockControl4, "barDockControl4");
            barDockControl4.CausesValidation = false;
            barDockControl4.Manager = null;
            // 
            // barDockControl2
            // 
            resources.ApplyResources(barDockControl2, "barDockControl2");
            barDockControl2.CausesValidation = false;
            barDockControl2.Manager = null;
            // 
            // barDockControl1
            // 
            resources.ApplyResources(barDockControl1, "barDockControl1");
            barDockControl1.CausesValidation = false;
            barDockControl1.Manager = null;
            // 
            // myGroupControl1
            // 
            resources.ApplyResources(myGroupControl1, "myGroupControl1");
            myGroupControl1.Controls.Add(radioButtonMoveDirectionSV);
            myGroupControl1.Controls.Add(radioButtonMoveDirectionSS);
            myGroupControl1.Controls.Add(radioButtonMoveDirectionVV);
            myGroupControl1.Controls.Add(radioButtonMoveDirectionVS);
            myGroupControl1.HasPadding = true;
            myGroupControl1.Name = "myGroupControl1";
            // 
            // radioButtonMoveDirectionSV
            // 
            resources.ApplyResources(radioButtonMoveDirectionSV, "radioButtonMoveDirectionSV");
            radioButtonMoveDirectionSV.Name = "radioButtonMoveDirectionSV";
            radioButtonMoveDirectionSV.Properties.Appearance.Font = (Font)resources.GetObject("radioButtonMoveDirectionSV.Properties.Appearance.Font");
            radioButtonMoveDirectionSV.Properties.Appearance.Options.UseFont = true;
            radioButtonMoveDirectionSV.Properties.AutoWidth = true;
            radioButtonMoveDirectionSV.Properties.Caption = resources.GetString("radioButtonMoveDirectionSV.Properties.Caption");
            radioButtonMoveDirectionSV.Properties.CheckStyle = CheckStyles.Radio;
            radioButtonMoveDirectionSV.Properties.DisplayValueChecked = resources.GetString("radioButtonMoveDirectionSV.Properties.DisplayValueChecked");
            radioButtonMoveDirectionSV.Properties.DisplayValueGrayed = resources.GetString("radioButtonMoveDirectionSV.Properties.DisplayValueGrayed");
            radioButtonMoveDirectionSV.Properties.DisplayValueUnchecked = resources.GetString("radioButtonMoveDirectionSV.Properties.DisplayValueUnchecked");
            radioButtonMoveDirectionSV.Properties.GlyphVerticalAlignment = (VertAlignment)resources.GetObject("radioButtonMoveDirectionSV.Properties.GlyphVerticalAlignment");
            radioButtonMoveDirectionSV.Properties.RadioGroupIndex = 2;
            radioButtonMoveDirectionSV.TabStop = false;
            radioButtonMoveDirectionSV.CheckedChanged += radioButtonMoveDirectionSV_CheckedChanged;
            // 
            // radioButtonMoveDirectionSS
            // 
            resources.ApplyResources(radioButtonMoveDirectionSS, "radioButtonMoveDirectionSS");
            radioButtonMoveDirectionSS.Name = "radioButtonMoveDirectionSS";
            radioButtonMoveDirectionSS.Properties.Appearance.Font = (Font)resources.GetObject("radioButtonMoveDirectionSS.Properties.Appearance.Font");
            radioButtonMoveDirectionSS.Properties.Appearance.Options.UseFont = true;
            radioButtonMoveDirectionSS.Properties.AutoWidth = true;
            radioButtonMoveDirectionSS.Properties.Caption = resources.GetString("radioButtonMoveDirectionSS.Properties.Caption");
            radioButtonMoveDirectionSS.Properties.CheckStyle = CheckStyles.Radio;
            radioButtonMoveDirectionSS.Properties.DisplayValueChecked = resources.GetString("radioButtonMoveDirectionSS.Properties.DisplayValueChecked");
            radioButtonMoveDirectionSS.Properties.DisplayValueGrayed = resources.GetString("radioButtonMoveDirectionSS.Properties.DisplayValueGrayed");
            radioButtonMoveDirectionSS.Properties.DisplayValueUnchecked = resources.GetString("radioButtonMoveDirectionSS.Properties.DisplayValueUnchecked");
            radioButtonMoveDirectionSS.Properties.GlyphVerticalAlignment = (VertAlignment)resources.GetObject("radioButtonMoveDirectionSS.Properties.GlyphVerticalAlignment");
            radioButtonMoveDirectionSS.Properties.RadioGroupIndex = 2;
            radioButtonMoveDirectionSS.TabStop = false;
            radioButtonMoveDirectionSS.CheckedChanged += radioButtonMoveDirectionSS_CheckedChanged;
            // 
            // radioButtonMoveDirectionVV
            // 
            resources.ApplyResources(radioButtonMoveDirectionVV, "radioButtonMoveDirectionVV");
            radioButtonMoveDirectionVV.Name = "radioButtonMoveDirectionVV";
            radioButtonMoveDirectionVV.Properties.Appearance.Font = (Font)resources.GetObject("radioButtonMoveDirectionVV.Properties.Appearance.Font");
            radioButtonMoveDirectionVV.Properties.Appearance.Options.UseFont = true;
            radioButtonMoveDirectionVV.Properties.AutoWidth = true;
            radioButtonMoveDirectionVV.Properties.Caption = resources.GetString("radioButtonMoveDirectionVV.Properties.Caption");
            radioButtonMoveDirectionVV.Properties.CheckStyle = CheckStyles.Radio;
            radioButtonMoveDirectionVV.Properties.DisplayValueChecked = resources.GetString("radioButtonMoveDirectionVV.Properties.DisplayValueChecked");
            radioButtonMoveDirectionVV.Properties.DisplayValueGrayed = resources.GetString("radioButtonMoveDirectionVV.Properties.DisplayValueGrayed");
            radioButtonMoveDirectionVV.Properties.DisplayValueUnchecked = resources.GetString("radioButtonMoveDirectionVV.Properties.DisplayValueUnchecked");
            radioButtonMoveDirectionVV.Properties.GlyphVerticalAlignment = (VertAlignment)resources.GetObject("radioButtonMoveDirectionVV.Properties.GlyphVerticalAlignment");
            radioButtonMoveDirectionVV.Properties.RadioGroupIndex = 2;
            radioButtonMoveDirectionVV.TabStop = false;
            radioButtonMoveDirectionVV.CheckedChanged += radioButtonMoveDirectionVV_CheckedChanged;
            // 
            // radioButtonMoveDirectionVS
            // 
            resources.ApplyResources(radioButtonMoveDirectionVS, "radioButtonMoveDirectionVS");
            radioButtonMoveDirectionVS.Name = "radioButtonMoveDirectionVS";
            radioButtonMoveDirectionVS.Properties.Appearance.Font = (Font)resources.GetObject("radioButtonMoveDirectionVS.Properties.Appearance.Font");
            radioButtonMoveDirectionVS.Properties.Appearance.Options.UseFont = true;
            radioButtonMoveDirectionVS.Properties.AutoWidth = true;
            radioButtonMoveDirectionVS.Properties.Caption = resources.GetString("radioButtonMoveDirectionVS.Properties.Caption");
            radioButtonMoveDirectionVS.Properties.CheckStyle = CheckStyles.Radio;
            radioButtonMoveDirectionVS.Properties.DisplayValueChecked = resources.GetString("radioButtonMoveDirectionVS.Properties.DisplayValueChecked");
            radioButtonMoveDirectionVS.Properties.DisplayValueGrayed = resources.GetString("radioButtonMoveDirectionVS.Properties.DisplayValueGrayed");
            radioButtonMoveDirectionVS.Properties.DisplayValueUnchecked = resources.GetString("radioButtonMoveDirectionVS.Properties.DisplayValueUnchecked");
            radioButtonMoveDirectionVS.Properties.GlyphVerticalAlignment = (VertAlignment)resources.GetObject("radioButtonMoveDirectionVS.Properties.GlyphVerticalAlignment");
            radioButtonMoveDirectionVS.Properties.RadioGroupIndex = 2;
            radioButtonMoveDirectionVS.TabStop = false;
            radioButtonMoveDirectionVS.CheckedChanged += radioButtonMoveDirectionVS_CheckedChanged;
            // 
            // radioButtonMoveProject
            // 
            resources.ApplyResources(radioButtonMoveProject, "radioButtonMoveProject");
            radioButtonMoveProject.Name = "radioButtonMoveProject";
            radioButtonMoveProject.Properties.Appearance.Font = (Font)resources.GetObject("radioButtonMoveProject.Properties.Appearance.Font");
            radioButtonMoveProject.Properties.Appearance.Options.UseFont = true;
            radioButtonMoveProject.Properties.AutoWidth = true;
            radioButtonMoveProject.Properties.Caption = resources.GetString("radioButtonMoveProject.Properties.Caption");
            radioButtonMoveProject.Properties.CheckStyle = CheckStyles.Radio;
            radioButtonMoveProject.Properties.DisplayValueChecked = resources.GetString("radioButtonMoveProject.Properties.DisplayValueChecked");
            radioButtonMoveProject.Properties.DisplayValueGrayed = resources.GetString("radioButtonMoveProject.Properties.DisplayValueGrayed");
            radioButtonMoveProject.Properties.DisplayValueUnchecked = resources.GetString("radioButtonMoveProject.Properties.DisplayValueUnchecked");
            radioButtonMoveProject.Properties.GlyphVerticalAlignment = (VertAlignment)resources.GetObject("radioButtonMoveProject.Properties.GlyphVerticalAlignment");
            radioButtonMoveProject.Properties.RadioGroupIndex = 1;
            radioButtonMoveProject.CheckedChanged += radioButtonMoveProject_CheckedChanged;
            // 
            // radioButtonMoveNative
            // 
            resources.ApplyResources(radioButtonMoveNative, "radioButtonMoveNative");
            radioButtonMoveNative.Name = "radioButtonMoveNative";
            radioButtonMoveNative.Properties.Appearance.Font = (Font)resources.GetObject("radioButtonMoveNative.Properties.Appearance.Font");
            radioButtonMoveNative.Properties.Appearance.Options.UseFont = true;
            radioButtonMoveNative.Properties.AutoWidth = true;
            radioButtonMoveNative.Properties.Caption = resources.GetString("radioButtonMoveNative.Properties.Caption");
            radioButtonMoveNative.Properties.CheckStyle = CheckStyles.Radio;
            radioButtonMoveNative.Properties.DisplayValueChecked = resources.GetString("radioButtonMoveNative.Properties.DisplayValueChecked");
            radioButtonMoveNative.Properties.DisplayValueGrayed = resources.GetString("radioButtonMoveNative.Properties.DisplayValueGrayed");
            radioButtonMoveNative.Properties.DisplayValueUnchecked = resources.GetString("radioButtonMoveNative.Properties.DisplayValueUnchecked");
            radioButtonMoveNative.Properties.GlyphVerticalAlignment = (VertAlignment)resources.GetObject("radioButtonMoveNative.Properties.GlyphVerticalAlignment");
            radioButtonMoveNative.Properties.RadioGroupIndex = 1;
            radioButtonMoveNative.TabStop = false;
            radioButtonMoveNative.CheckedChanged += radioButtonMoveNative_CheckedChanged;
            // 
            // buttonBrowseForFile
            // 
            resources.ApplyResources(buttonBrowseForFile, "buttonBrowseForFile");
            buttonBrowseForFile.Appearance.Font = (Font)resources.GetObject("buttonBrowseForFile.Appearance.Font");
            buttonBrowseForFile.Appearance.Options.UseFont = true;
            buttonBrowseForFile.Name = "buttonBrowseForFile";
            buttonBrowseForFile.WantDrawFocusRectangle = true;
            buttonBrowseForFile.Click += buttonBrowseForFile_Click;
            // 
            // projectFolderPathMoveTextBox
            // 
            resources.ApplyResources(projectFolderPathMoveTextBox, "projectFolderPathMoveTextBox");
            projectFolderPathMoveTextBox.Name = "projectFolderPathMoveTextBox";
            projectFolderPathMoveTextBox.Properties.Appearance.Font = (Font)resources.GetObject("projectFolderPathMoveTextBox.Properties.Appearance.Font");
            projectFolderPathMoveTextBox.Properties.Appearance.Options.UseFont = true;
            projectFolderPathMoveTextBox.Properties.NullValuePrompt = resources.GetString("projectFolderPathMoveTextBox.Properties.NullValuePrompt");
            projectFolderPathMoveTextBox.Properties.ReadOnly = true;
            projectFolderPathMoveTextBox.Properties.ShowNullValuePrompt =
                ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
            projectFolderPathMoveTextBox.EditValueChanged += projectFolderPathTextBox_TextChanged;
            // 
            // successWizardPage
            // 
            resources.ApplyResources(successWizardPage, "successWizardPage");
            successWizardPage.Controls.Add(pictureBox1);
            successWizardPage.Controls.Add(labelSuccessCount);
            successWizardPage.Name = "successWizardPage";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.BackColor = Color.Transparent;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // labelSuccessCount
            // 
            resources.ApplyResources(labelSuccessCount, "labelSuccessCount");
            labelSuccessCount.Appearance.Font = (Font)resources.GetObject("labelSuccessCount.Appearance.Font");
            labelSuccessCount.Appearance.Options.UseFont = true;
            labelSuccessCount.Appearance.Options.UseTextOptions = true;
            labelSuccessCount.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            labelSuccessCount.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            labelSuccessCount.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            labelSuccessCount.Name = "labelSuccessCount";
            // 
            // processingWizardPage
            // 
            resources.ApplyResources(processingWizardPage, "processingWizardPage");
            processingWizardPage.Controls.Add(progressBarMarquee);
            processingWizardPage.Controls.Add(statusLabel);
            processingWizardPage.Name = "processingWizardPage";
            // 
            // progressBarMarquee
            // 
            resources.ApplyResources(progressBarMarquee, "progressBarMarquee");
            progressBarMarquee.Name = "progressBarMarquee";
            progressBarMarquee.Properties.AutoHeight = (bool)resources.GetObject("progressBarMarquee.Properties.AutoHeight");
            // 
            // statusLabel
            // 
            resources.ApplyResources(statusLabel, "statusLabel");
            statusLabel.Appearance.Font = (Font)resources.GetObject("statusLabel.Appearance.Font");
            statusLabel.Appearance.Options.UseFont = true;
            statusLabel.Appearance.Options.UseTextOptions = true;
            statusLabel.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            statusLabel.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            statusLabel.Name = "statusLabel";
            // 
            // sourceDestinationConfigurationWizardPage
            // 
            resources.ApplyResources(sourceDestinationConfigurationWizardPage, "sourceDestinationConfigurationWizardPage");
            sourceDestinationConfigurationWizardPage.Controls.Add(moveProjectSourceDestinationSplitContainer);
            sourceDestinationConfigurationWizardPage.Name = "sourceDestinationConfigurationWizardPage";
            // 
            // moveBackgroundWorker
            // 
            moveBackgroundWorker.WorkerReportsProgress = true;
            moveBackgroundWorker.WorkerSupportsCancellation = true;
            moveBackgroundWorker.DoWork += moveBackgroundWorker_DoWork;
            moveBackgroundWorker.ProgressChanged += moveBackgroundWorker_ProgressChanged;
            moveBackgroundWorker.RunWorkerCompleted += moveBackgroundWorker_RunWorkerCompleted;
            // 
            // NewMoveProjectFromToSqlServerWizardForm
            // 
            resources.ApplyResources(this, "$this");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelControl1);
            FormBorderStyle = FormBorderStyle.Sizable;
            IconOptions.ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NewMoveProjectFromToSqlServerWizardForm";
            ShowInTaskbar = false;
            FormClosing += moveProjectFromToSqlServerWizardForm_FormClosing;
            Load += moveProjectFromToSqlServerWizardForm_Load;
            moveProjectSourceDestinationSplitContainer.Panel1.ResumeLayout(false);
            moveProjectSourceDestinationSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)moveProjectSourceDestinationSplitContainer).EndInit();
            moveProjectSourceDestinationSplitContainer.ResumeLayout(false);
            ((ISupportInitialize)sourceGroupBox).EndInit();
            ((ISupportInitialize)destinationGroupBox).EndInit();
            ((ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            ((ISupportInitialize)wizardControl).EndInit();
            wizardControl.ResumeLayout(false);
            directionWizardPage.ResumeLayout(false);
            directionWizardPage.PerformLayout();
            ((ISupportInitialize)selectPopupMenu).EndInit();
            ((ISupportInitialize)barManager).EndInit();
            errorOccurredWizardPage.ResumeLayout(false);
            errorOccurredWizardPage.PerformLayout();
            ((ISupportInitialize)optionsPopupMenu).EndInit();
            ((ISupportInitialize)errorTextMemoEdit.Properties).EndInit();
            ((ISupportInitialize)myGroupControl1).EndInit();
            myGroupControl1.ResumeLayout(false);
            myGroupControl1.PerformLayout();
            ((ISupportInitialize)radioButtonMoveDirectionSV.Properties).EndInit();
            ((ISupportInitialize)radioButtonMoveDirectionSS.Properties).EndInit();
            ((ISupportInitialize)radioButtonMoveDirectionVV.Properties).EndInit();
            ((ISupportInitialize)radioButtonMoveDirectionVS.Properties).EndInit();
            ((ISupportInitialize)radioButtonMoveProject.Properties).EndInit();
            ((ISupportInitialize)radioButtonMoveNative.Properties).EndInit();
            ((ISupportInitialize)projectFolderPathMoveTextBox.Properties).EndInit();
            successWizardPage.ResumeLayout(false);
            successWizardPage.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            processingWizardPage.ResumeLayout(false);
            ((ISupportInitialize)progressBarMarquee.Properties).EndInit();
            sourceDestinationConfigurationWizardPage.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Fires for every Text assignment made in code, including RestoreState and
        /// checkSetFilePath, so the buttons follow each path change.
        /// </summary>
        private void projectFolderPathTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// A cancelled picker returns null, and then the current path and any loaded source project
        /// stay untouched.
        /// </summary>
        private void buttonBrowseForFile_Click(object sender, EventArgs e)
        {
            var initialFolder = GetMoveProjectsFolderPath();
            // The last folder is remembered between runs and defaults to the projects folder. A
            // stored value that is not a string falls back to empty.
            var initialFolderObj = Ralvenor.VoyagerLibrary.Core.Tools.Storage.PersistanceHelper.RestoreValue("LastProjectFolderPath", initialFolder);
            var path = ChooseMoveProjectFile((initialFolderObj as string) ?? string.Empty);
            if (path != null)
                checkSetFilePath(path);
        }

        /// <summary>
        /// filePath must not be null, because Trim is called on it. A valid, existing path is
        /// shown, but checkOpenProject loads it only in project mode, so in native mode the path is
        /// displayed without opening a project.
        /// </summary>
        private void checkSetFilePath(string filePath)
        {
            // An invalid or missing file clears the field and closes any loaded source. Setting
            // Text also triggers UpdateUI through EditValueChanged.
            filePath = filePath.Trim();
            if (SybeNix.Runtime.Code.BusinessLogic.Projects.ProjectHelper.IsValidFilePath(filePath) && File.Exists(filePath))
            {
                projectFolderPathMoveTextBox.Text = filePath;
                checkOpenProject();
            }
            else
            {
                projectFolderPathMoveTextBox.Text = string.Empty;
                checkCloseSourceProject();
            }

            // This second UpdateUI is needed because EditValueChanged fires when Text is assigned,
            // before checkOpenProject has set or replaced _sourceProject.
            UpdateUI();
        }

        /// <summary>
        /// Reachable only from the options menu on the error page, where _exception holds the
        /// failure that RunWorkerCompleted stored. The trace is shown in a modal text window titled
        /// with the button caption.
        /// </summary>
        private void detailedErrorsButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            var txt = Logger.MakeTraceMessage(_exception);
            using var tbm = new TextBoxForm();
            tbm.Initialize(
                false,
                txt,
                detailedErrorsButton.Caption);
            tbm.ShowDialog(this);
        }

        /// <summary>
        /// barButtonItem1 is the fixed first entry of the select drop-down. When recent files exist
        /// the plain browse button is hidden, so this entry is then the only way to browse.
        /// </summary>
        private void barButtonItem1_ItemClick(object sender, ItemClickEventArgs e)
        {
            buttonBrowseForFile_Click(buttonBrowseForFile, EventArgs.Empty);
        }

        private void wizardControl_CancelClick(object sender, CancelEventArgs e)
        {
            // Only the processing page asks for confirmation, because only there a move can be
            // running.
            if (wizardControl.SelectedPage == processingWizardPage)
            {
                if (MyMessageBox.Show(
                        new MyMessageBoxInformation
                        {
                            Owner = this,
                            Text = Main.Properties.Resources.SR_ConfirmCancelCopying,
                            Caption = AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.YesNo,
                            Icon = MessageBoxIcon.Question,
                            DefaultButton = MessageBoxDefaultButton.Button2
                        })
                    == DialogResult.Yes)
                {
                    // The dialog stays open while cancelling. The worker closes it once it has
                    // stopped.
                    e.Cancel = true;
                    DialogResult = DialogResult.None;
                    // If the worker finished while the question was open, nothing is left to
                    // cancel. The form then closes directly, unless completion has already
                    // switched to the error page, in which case it stays on that page.
                    if (moveBackgroundWorker.IsBusy)
                        checkStopBackgroundWorker();
                    else if (wizardControl.SelectedPage != errorOccurredWizardPage)
                    {
                        DialogResult = DialogResult.Cancel;
                        Close();
                    }
                }
                else
                {
                    // Answering No keeps the move running and the form open.
                    e.Cancel = true;
                    DialogResult = DialogResult.None;
                }
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // On the success page the Cancel button is relabelled Close and ends the wizard
                // with OK.
                e.Cancel = true;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // On the direction, configuration and error pages Cancel closes at once without
                // asking. Any open source project is closed later by FormClosing.
                DialogResult = DialogResult.Cancel;
                Close();
            }

            UpdateUI();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending. The move stops when ExecuteProjectMove's
        /// progress callback next runs and sees the flag, so a long step without progress messages
        /// delays the stop.
        /// </summary>
        private void checkStopBackgroundWorker()
        {
            if (moveBackgroundWorker.IsBusy)
            {
                // The flag must be set before CancelAsync so that RunWorkerCompleted closes the
                // form instead of showing a page.
                _closeAfterBackgroundWorkerStopped = true;
                moveBackgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Each checkAdd method clears the group before adding, so a group holds at most one child,
        /// and Controls[0] is the SQL Server or VistaDB connection control. Example: in project
        /// mode with a loaded project the group is disabled, so the project's configuration is
        /// returned. In native mode the group is enabled, so the control's edited configuration is
        /// returned.
        /// </summary>
        private IMoveConfiguration generateSourceConfiguration()
        {
            // The control's configuration is used only while the group and the control are
            // enabled. Otherwise the configuration is derived from the loaded source project.
            return sourceGroupBox.Enabled && sourceGroupBox.Controls.Count > 0 && sourceGroupBox.Controls[0].Enabled
                ? ((IMoveConfigurationControl)sourceGroupBox.Controls[0]).Configuration
                : CreateMoveSourceConfiguration();
        }

        /// <summary>
        /// Called when the configuration page is about to be shown and after a source project
        /// loads. Each direction maps to a pair of controls: SS uses SQL Server on both sides, SV
        /// uses SQL Server to VistaDB, VS uses VistaDB to SQL Server, and VV uses VistaDB on both
        /// sides.
        /// </summary>
        private void checkCreateConfigurationControls()
        {
            // The group's enabled state is set before the controls are built, and again below once
            // they exist.
            sourceGroupBox.Enabled = _sourceProject == null || !radioButtonMoveProject.Checked;

            if (radioButtonMoveDirectionSS.Checked)
            {
                // A direction that is still checked but disabled for this source leaves both
                // groups empty.
                if (radioButtonMoveDirectionSS.Enabled)
                {
                    checkAddSqlServerControl(sourceGroupBox);
                    checkAddSqlServerControl(destinationGroupBox);
                }
                else
                {
                    ClearMoveConfiguration(sourceGroupBox);
                    ClearMoveConfiguration(destinationGroupBox);
                }
            }
            else if (radioButtonMoveDirectionSV.Checked)
            {
                if (radioButtonMoveDirectionSV.Enabled)
                {
                    checkAddSqlServerControl(sourceGroupBox);
                    checkAddVistaDBControl(destinationGroupBox);
                }
                else
                {
                    ClearMoveConfiguration(sourceGroupBox);
                    ClearMoveConfiguration(destinationGroupBox);
                }
            }
            else if (radioButtonMoveDirectionVS.Checked)
            {
                if (radioButtonMoveDirectionVS.Enabled)
                {
                    checkAddVistaDBControl(sourceGroupBox);
                    checkAddSqlServerControl(destinationGroupBox);
                }
                else
                {
                    ClearMoveConfiguration(sourceGroupBox);
                    ClearMoveConfiguration(destinationGroupBox);
                }
            }
            else if (radioButtonMoveDirectionVV.Checked)
            {
                if (radioButtonMoveDirectionVV.Enabled)
                {
                    checkAddVistaDBControl(sourceGroupBox);
                    checkAddVistaDBControl(destinationGroupBox);
                }
                else
                {
                    ClearMoveConfiguration(sourceGroupBox);
                    ClearMoveConfiguration(destinationGroupBox);
                }
            }
            else
            {
                ClearMoveConfiguration(sourceGroupBox);
                ClearMoveConfiguration(destinationGroupBox);
            }

            if (_sourceProject != null && radioButtonMoveProject.Checked)
            {
                // Disabling the group before calling generateSourceConfiguration makes the source
                // control show the project's own configuration.
                sourceGroupBox.Enabled = false;

                // The source control then displays the project's settings, and the disabled group
                // keeps the user from editing them.
                if (sourceGroupBox.Controls.Count > 0)
                    ((IMoveConfigurationControl)sourceGroupBox.Controls[0]).Configuration = generateSourceConfiguration();
            }
            else
                sourceGroupBox.Enabled = true;
        }

        /// <summary>
        /// Switching to a different control kind first saves and disposes the old control through
        /// ClearMoveConfiguration. The new control restores its settings only after it has been
        /// added to the group.
        /// </summary>
        private void checkAddSqlServerControl(Control groupBox)
        {
            // An existing control of the right type is kept, so entries made on this page survive
            // going back and forth.
            if (groupBox.Controls.Count <= 0 || !(groupBox.Controls[0] is NewConfigureSqlServerConnectionUserControl))
            {
                ClearMoveConfiguration(groupBox);
                var dest = CreateMoveSqlConfiguration();
                // Edits in the control recompute the Next and Back state.
                dest.NeedUpdateUI.Add((_, _) => UpdateUI());
                groupBox.Controls.Add(dest);
                dest.RestoreSettings();
                dest.Dock = DockStyle.Fill;
                // The control's own minimum size and margin are dropped so it fills the group at
                // any split position, down to the 100-pixel panel minimum set in
                // InitializeMoveLayout.
                dest.MinimumSize = Size.Empty;
                dest.Margin = Padding.Empty;
            }
        }

        /// <summary>
        /// This is the VistaDB counterpart of checkAddSqlServerControl, with the same reuse rule:
        /// an existing VistaDB control is kept and any other child is replaced.
        /// </summary>
        private void checkAddVistaDBControl(Control groupBox)
        {
            if (groupBox.Controls.Count <= 0 || !(groupBox.Controls[0] is NewConfigureVistaDBConnectionUserControl))
            {
                ClearMoveConfiguration(groupBox);
                var dest = CreateMoveVistaConfiguration();
                dest.NeedUpdateUI.Add((_, _) => UpdateUI());
                groupBox.Controls.Add(dest);
                dest.RestoreSettings();
                dest.Dock = DockStyle.Fill;
                dest.MinimumSize = Size.Empty;
                dest.Margin = Padding.Empty;
            }
        }

        /// <summary>
        /// An already empty group is allowed and leaves the loop with nothing to do. This is also
        /// the path by which a direction that was unchecked or disabled empties both groups.
        /// </summary>
        private static void ClearMoveConfiguration(Control groupBox)
        {
            // The collection is copied first because controls are removed while iterating.
            // Settings are saved before each control is disposed.
            foreach (var currentControl in groupBox.Controls.Cast<Control>().ToArray())
            {
                (currentControl as IMoveConfigurationControl)?.SaveSettings();
                groupBox.Controls.Remove(currentControl);
                currentControl.Dispose();
            }
        }

        /// <summary>
        /// These overridable members wrap control creation, host access, project loading and
        /// checks.
        /// </summary>
        protected virtual NewConfigureSqlServerConnectionUserControl CreateMoveSqlConfiguration() => new();

        protected virtual NewConfigureVistaDBConnectionUserControl CreateMoveVistaConfiguration() => new();

        /// <summary>
        /// Entries may be folder paths as well as files. checkFillHandleMru translates them and
        /// drops any entry that does not resolve to an existing file.
        /// </summary>
        protected virtual IEnumerable<string> GetRecentMoveProjectPaths() => SybeNix.Main.AppHost.MainHost.Current.MruController.coreLoadMruProjectFiles();

        protected virtual string GetMoveProjectsFolderPath() => SybeNix.Main.AppHost.MainHost.Current.ProjectsFolder.FullName;

        /// <summary>
        /// Returns null unless the dialog ends with OK, which callers treat as keeping the current
        /// path.
        /// </summary>
        protected virtual string ChooseMoveProjectFile(string initialPath)
        {
            var sp = new SelectProjectHelper(FindForm(), initialPath);
            var dialogResult = sp.ShowDialog();
            if (dialogResult != DialogResult.OK) return null;
            return sp.FilePath.FullName;
        }

        /// <summary>
        /// Each call returns a fresh project. The CheckOpen handler attached here makes the
        /// project's open check succeed.
        /// </summary>
        protected virtual SybeNix.Runtime.Code.BusinessLogic.Projects.Project CreateMoveSourceProject()
        {
            var project = SybeNix.Main.AppHost.MainHost.Current.ManufactureNewProject();
            project.Initialize();
            project.CheckOpen.Add(sourceProject_CheckOpen);
            return project;
        }

        /// <summary>
        /// When the path has no drive or directory part, an empty folder name is passed instead of
        /// null.
        /// </summary>
        protected virtual void LoadMoveSourceProject(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string filePath)
        {
            // The project is loaded from the folder that contains the file, headers only.
            project.Load(new DirectoryInfo(ZspPathHelper.GetDriveOrShareAndDirectory(filePath) ?? string.Empty), ProjectLoadMode.Headers);
        }

        /// <summary>
        /// Used both for the current source when it is replaced or the form closes, and for a
        /// project that failed to load or was rejected.
        /// </summary>
        protected virtual void CloseMoveSourceProject(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            project.Close(null, true);
        }

        /// <summary>
        /// Both flags come from the project's settings. When both are false, project mode offers no
        /// direction at all, and Next stays disabled.
        /// </summary>
        protected virtual (bool IsSqlServer, bool IsVistaDb) GetMoveSourceDatabaseKinds(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project) => (project.Settings.IsSqlServerDatabase, project.Settings.IsVistaDBDatabase);

        /// <summary>
        /// Reads _sourceProject, so the result reflects the loaded project only while one is open.
        /// </summary>
        protected virtual IMoveConfiguration CreateMoveSourceConfiguration() => MoveConfigurationHelper.Create(_sourceProject);

        /// <summary>
        /// In native mode all four directions are offered. In project mode, SV and SS need a SQL
        /// Server source and VS and VV need a VistaDB source. With no project loaded, the group is
        /// hidden.
        /// </summary>
        private void enableSVRadioButtons()
        {
            var nativeDirection = radioButtonMoveNative.Checked;
            var sourceCapabilities = _sourceProject == null
                ? (IsSqlServer: false, IsVistaDb: false)
                : GetMoveSourceDatabaseKinds(_sourceProject);
            // Example: in project mode a VistaDB-only source gives false here and true on the next
            // line, so only VS and VV are enabled and shown.
            var hasSqlServerDirection = nativeDirection || sourceCapabilities.IsSqlServer;
            var hasVistaDbDirection = nativeDirection || sourceCapabilities.IsVistaDb;

            WizardPageLayout.SetAutoRowVisible(myGroupControl1, hasSqlServerDirection || hasVistaDbDirection);
            foreach (Control row in new Control[] { radioButtonMoveDirectionSV, radioButtonMoveDirectionSS })
            {
                // A radio that becomes disabled keeps its Checked value. For that reason UpdateUI
                // and checkCreateConfigurationControls test Enabled together with Checked.
                row.Enabled = hasSqlServerDirection;
                WizardPageLayout.SetAutoRowVisible(row, hasSqlServerDirection);
            }

            foreach (Control row in new Control[] { radioButtonMoveDirectionVS, radioButtonMoveDirectionVV })
            {
                row.Enabled = hasVistaDbDirection;
                WizardPageLayout.SetAutoRowVisible(row, hasVistaDbDirection);
            }
        }

        /// <summary>
        /// Direction changes only recompute the buttons. The configuration controls follow the new
        /// direction when SelectedPageChanging next enters the configuration page.
        /// </summary>
        private void radioButtonMoveDirectionVS_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void radioButtonMoveDirectionSS_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void radioButtonMoveDirectionSV_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void radioButtonMoveDirectionVV_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Switching to native mode does not close a loaded source project. It stays open until
        /// another path is set or the form closes.
        /// </summary>
        private void radioButtonMoveNative_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Fires both when the radio is checked and when it is cleared. checkOpenProject returns
        /// early unless project mode is checked and the path differs from the loaded one, so an
        /// unchanged path is not reloaded.
        /// </summary>
        private void radioButtonMoveProject_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
            checkOpenProject();
        }

        /// <summary>
        /// Runs once from the constructor and rebuilds every page as table rows through
        /// WizardPageLayout, replacing the positions loaded from resources.
        /// </summary>
        private void InitializeMoveLayout()
        {
            panelControl1.Dock = wizardControl.Dock = DockStyle.Fill;
            foreach (BaseWizardPage page in wizardControl.Pages)
                page.Padding = Padding.Empty;
            var directionTable = WizardPageLayout.CreateTable(directionWizardPage, true);
            WizardPageLayout.AddRow(directionTable, projectFolderPathMoveTextBox);
            ReadOnlyCuePrompt.Enable(projectFolderPathMoveTextBox);
            // The read-only path field is forced onto the normal window background so that it
            // looks like an editable field.
            projectFolderPathMoveTextBox.Properties.AppearanceReadOnly.BackColor = SystemColors.Window;
            projectFolderPathMoveTextBox.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            UpdateProjectFolderPathMinimumSize();
            // The memo's minimum height is recomputed on each DPI change. OnDpiChanged separately
            // refits the form's minimum size.
            DpiChanged += (_, _) => UpdateProjectFolderPathMinimumSize();
            var actionLayout = PresetLayout.Actions("projectMoveSourceActions", buttonBrowseForFile, buttonSelect);
            WizardPageLayout.AddRow(directionTable, actionLayout);
            WizardPageLayout.AlignActionsRight(actionLayout);
            buttonSelect.ImageOptions.Image = null;
            buttonSelect.DropDownArrowStyle = DropDownArrowStyle.Default;
            WizardPageLayout.AddRow(directionTable, myGroupControl1);
            myGroupControl1.HasPadding = false;
            myGroupControl1.AutoSize = true;
            myGroupControl1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The four direction radios are moved into a one-column, auto-sizing table inside the
            // group, so the group grows and shrinks with their wrapped captions.
            var choices = new TableLayoutPanel
            {
                Name = "moveDirectionChoices",
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 1,
                RowCount = 0,
                Margin = Padding.Empty,
                Padding = new Padding(12)
            };
            choices.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            myGroupControl1.Controls.Add(choices);
            foreach (var option in new[]
                     {
                         radioButtonMoveDirectionVS, radioButtonMoveDirectionVV, radioButtonMoveDirectionSV,
                         radioButtonMoveDirectionSS
                     })
            {
                // RowCount++ yields the old count as the row index, giving rows 0 to 3 in the
                // order VS, VV, SV, SS.
                var row = choices.RowCount++;
                choices.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                choices.Controls.Add(option, 0, row);
                option.Dock = DockStyle.Fill;
                option.Margin = new Padding(0, 0, 0, 8);
                option.MinimumSize = option.MaximumSize = Size.Empty;
                option.AutoSizeInLayoutControl = true;
                // With AutoWidth off and word wrap on, a long caption wraps within the group's
                // width instead of widening it.
                option.Properties.AutoWidth = false;
                option.Properties.AutoHeight = true;
                option.Properties.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
                option.Properties.Appearance.TextOptions.VAlignment = VertAlignment.Top;
                option.Properties.GlyphVerticalAlignment = VertAlignment.Top;
            }

            moveConfigurationTablePanel = WizardPageLayout.CreateTable(sourceDestinationConfigurationWizardPage, false);
            WizardPageLayout.AddRow(moveConfigurationTablePanel, moveProjectSourceDestinationSplitContainer, true);
            sourceGroupBox.Dock = destinationGroupBox.Dock = DockStyle.Fill;
            sourceGroupBox.HasPadding = destinationGroupBox.HasPadding = false;
            // Neither split panel can shrink below 100 pixels.
            moveProjectSourceDestinationSplitContainer.Panel1MinSize = 100;
            moveProjectSourceDestinationSplitContainer.Panel2MinSize = 100;
            var processingTable = WizardPageLayout.CreateTable(processingWizardPage, true);
            WizardPageLayout.AddRow(processingTable, progressBarMarquee);
            WizardPageLayout.AddRow(processingTable, statusLabel);
            var errorTable = WizardPageLayout.CreateTable(errorOccurredWizardPage, false);
            WizardPageLayout.AddRow(errorTable, errorTextMemoEdit, true);
            // The error memo is filled only by RunWorkerCompleted, so it is made read-only.
            errorTextMemoEdit.Properties.ReadOnly = true;
            WizardPageLayout.AddRow(errorTable, optionsButton);
            WizardPageLayout.ConfigureButton(optionsButton);
            optionsButton.ImageOptions.Image = null;
            optionsButton.DropDownArrowStyle = DropDownArrowStyle.Default;
            var successTable = WizardPageLayout.CreateTable(successWizardPage, true);
            // The success page gets an extra auto-size column and row before the picture and the
            // count label are placed into it.
            successTable.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            successTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            WizardPageLayout.PlaceControl(successTable, pictureBox1, 0, 0);
            WizardPageLayout.ConfigurePicture(pictureBox1);
            WizardPageLayout.PlaceControl(successTable, labelSuccessCount, 0, 1);
            // The minimum size is first fitted here, then again at Load after the remembered size
            // is applied, and on each DPI change.
            UpdateMoveMinimumSize();
        }

        private void UpdateProjectFolderPathMinimumSize()
        {
            // 57 logical pixels are scaled to the current DPI, for example 114 at 200%. DpiChanged
            // recomputes it.
            projectFolderPathMoveTextBox.MinimumSize = new Size(0, LogicalToDeviceUnits(57));
        }

        /// <summary>
        /// Uses OriginalClient as the baseline, so the minimum follows the designed client size at
        /// the current scale.
        /// </summary>
        private void UpdateMoveMinimumSize()
        {
            DialogMinimum.Fit(
                this,
                typeof(NewMoveProjectFromToSqlServerWizardForm),
                OriginalClient);
        }

        /// <summary>
        /// The base call runs first so the form has applied its new scale before the minimum size
        /// is refitted.
        /// </summary>
        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateMoveMinimumSize();
        }

        private void moveProjectFromToSqlServerWizardForm_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                // The remembered size is restored relative to OriginalClient. The empty callback
                // means nothing extra runs after the restore.
                WizardOriginalSize.Load(this, typeof(NewMoveProjectFromToSqlServerWizardForm), OriginalClient, () => { });

                // The minimum is refitted after the size restore, and the form is centered only
                // once its final size is known.
                UpdateMoveMinimumSize();
                CenterToParent();
                InitiallyFillLists();
                FillItemToControls();
                // The mode radios are restored before the path, because opening a project requires
                // project mode to be checked.
                radioButtonMoveNative.RestoreState();
                radioButtonMoveProject.RestoreState();
                projectFolderPathMoveTextBox.RestoreState();
                // The start path is captured before checkSetFilePath, which may clear the text
                // box.
                _startWithFilePath = projectFolderPathMoveTextBox.Text.Trim();

                checkSetFilePath(
                    projectFolderPathMoveTextBox.Text.Trim());

                // Directions are restored after the project is opened, so a saved direction
                // overrides the one preselected from the source.
                radioButtonMoveDirectionSV.RestoreState();
                radioButtonMoveDirectionSS.RestoreState();
                radioButtonMoveDirectionVS.RestoreState();
                radioButtonMoveDirectionVV.RestoreState();

                // The recent-file menu is built here, once each time the form opens, after the
                // path and the directions are restored.
                checkFillHandleMru();

                // The final UpdateUI sets the Next state of the first page from the fully restored
                // mode, path and direction.
                UpdateUI();
            }
        }

        private void moveProjectFromToSqlServerWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close while the move runs is refused outright. Cancelling goes through the
            // Cancel button and its confirmation.
            if (e.CloseReason == CloseReason.UserClosing && moveBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            // Any other close while the worker is busy requests cancellation and is refused.
            // RunWorkerCompleted then closes the form through _closeAfterBackgroundWorkerStopped.
            if (moveBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                checkStopBackgroundWorker();
                return;
            }

            // State is saved only when no move is running, so an aborted close saves nothing.
            radioButtonMoveNative.SaveState();
            radioButtonMoveProject.SaveState();
            projectFolderPathMoveTextBox.SaveState();

            radioButtonMoveDirectionSV.SaveState();
            radioButtonMoveDirectionSS.SaveState();
            radioButtonMoveDirectionVS.SaveState();
            radioButtonMoveDirectionVV.SaveState();

            // Only the control currently in each group saves here. Controls replaced earlier
            // already saved when ClearMoveConfiguration removed them.
            if (sourceGroupBox.Controls.Count > 0)
                (sourceGroupBox.Controls[0] as IMoveConfigurationControl)?.SaveSettings();
            if (destinationGroupBox.Controls.Count > 0)
                (destinationGroupBox.Controls[0] as IMoveConfigurationControl)?.SaveSettings();

            // The source project is closed last, after the configuration controls have saved their
            // settings.
            checkCloseSourceProject();
        }

        private void checkFillHandleMru()
        {
            // Previous recent items are unlinked, removed from the container and disposed before
            // the menu is rebuilt.
            foreach (var item in _moveRecentItems)
            {
                // ToArray copies the matching links, so removing them does not change the
                // collection being enumerated.
                foreach (var link in selectPopupMenu.ItemLinks.Cast<BarItemLink>().Where(link => link.Item == item).ToArray())
                    selectPopupMenu.ItemLinks.Remove(link);
                components.Remove(item);
                item.Dispose();
            }

            _moveRecentItems.Clear();

            // Recent entries may be folders and are kept only if they resolve to an existing file.
            var mru = GetRecentMoveProjectPaths().Where(f => File.Exists(TranslateFolderPathToFilePath(f))).ToArray();
            // With no recent entries the plain Browse button is shown. Otherwise the drop-down
            // button offers Browse plus the recent files.
            if (mru.Length == 0)
            {
                WizardPageLayout.SetAutoRowVisible(buttonSelect, false);
                WizardPageLayout.SetAutoRowVisible(buttonBrowseForFile, true);
                return;
            }

            WizardPageLayout.SetAutoRowVisible(buttonBrowseForFile, false);
            WizardPageLayout.SetAutoRowVisible(buttonSelect, true);
            // sub only counts items so that the first recent link can be marked as starting a
            // group.
            var sub = 0;
            foreach (var file in mru)
            {
                // The caption shows the file name and the tooltip shows the full path. Tag keeps
                // the raw entry, which may be a folder, for recentFileItem_ItemClick.
                var item = new BarButtonItem
                {
                    Caption = ZspPathHelper.GetFileNameFromFilePath(file.TrimEnd()),
                    SuperTip = createToolTip(file),
                    Tag = file,
                    Enabled = true,
                    Visibility = BarItemVisibility.Always
                };
                item.ItemClick += recentFileItem_ItemClick;
                _moveRecentItems.Add(item);
                components.Add(item);
                var link = selectPopupMenu.ItemLinks.Add(item);
                // The first recent file starts a group, separating it from the Browse item.
                if (sub == 0)
                    link.BeginGroup = true;
                sub++;
            }
        }

        private static string TranslateFolderPathToFilePath(string path)
        {
            // Empty paths, existing files and non-existing folders are returned unchanged. A
            // folder maps to its first *.ztproj file, or to itself when it holds none, so the
            // caller's File.Exists check still fails.
            if (string.IsNullOrEmpty(path) || File.Exists(path) || !Directory.Exists(path))
                return path;
            // Example: a folder holding one .ztproj file yields that file's full path. A folder
            // with none yields the folder itself.
            var files = ZspIOHelper.GetFiles(path, "*.ztproj");
            return files.Length == 0 ? path : files[0].FullName;
        }

        /// <summary>
        /// Tag is always a string set by checkFillHandleMru. checkSetFilePath validates the path
        /// again, so a file removed since the menu was built clears the field and closes the
        /// source.
        /// </summary>
        private void recentFileItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            var dest = (string)e.Item.Tag;
            // The tag may hold a folder path, which is translated to its project file.
            if (!File.Exists(dest))
                dest = TranslateFolderPathToFilePath(dest);
            checkSetFilePath(dest);
        }

        /// <summary>
        /// Builds a title-plus-body tooltip: the file name as the title and the full, untrimmed
        /// path below it, at most 400 pixels wide.
        /// </summary>
        private static SuperToolTip createToolTip(string file)
        {
            var result = new SuperToolTip
            {
                MaxWidth = 400
            };
            result.Items.Add(new ToolTipTitleItem
            {
                Text = ZspPathHelper.GetFileNameFromFilePath(file.TrimEnd())
            });
            result.Items.Add(new ToolTipItem
            {
                Text = file
            });
            return result;
        }

        /// <summary>
        /// Called from nearly every handler. The base runs first, and then enableSVRadioButtons
        /// refreshes the Enabled state of the direction radios before the direction page's
        /// condition reads it. Each page sets its own rule for Next and Back.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            enableSVRadioButtons();

            // Every branch assigns both values. An unknown page throws below instead of leaving
            // them unset.
            bool? allowNext = null;
            bool? allowBack = null;

            if (wizardControl.SelectedPage == directionWizardPage)
            {
                // && binds tighter than ||. Either native mode is chosen, or project mode with a
                // loaded project and a valid path; in both cases a direction must be checked and
                // enabled.
                if ((radioButtonMoveNative.Checked || radioButtonMoveProject.Checked && _sourceProject != null && SybeNix.Runtime.Code.BusinessLogic.Projects.ProjectHelper.IsValidFilePath(projectFolderPathMoveTextBox.Text.Trim())) &&
                    (radioButtonMoveDirectionVS.Checked && radioButtonMoveDirectionVS.Enabled ||
                     radioButtonMoveDirectionSV.Checked && radioButtonMoveDirectionSV.Enabled ||
                     radioButtonMoveDirectionSS.Checked && radioButtonMoveDirectionSS.Enabled ||
                     radioButtonMoveDirectionVV.Checked && radioButtonMoveDirectionVV.Enabled))
                    allowNext = true;
                else
                    allowNext = false;
                // The first page has no previous page.
                allowBack = false;
                buttonBrowseForFile.Enabled = radioButtonMoveProject.Checked;
            }
            else if (wizardControl.SelectedPage == sourceDestinationConfigurationWizardPage)
            {
                // The source must be the loaded project or a valid source control. Only then does
                // the destination's validity decide.
                if (radioButtonMoveProject.Checked && _sourceProject != null && SybeNix.Runtime.Code.BusinessLogic.Projects.ProjectHelper.IsValidFilePath(projectFolderPathMoveTextBox.Text.Trim()) ||
                    sourceGroupBox.Controls.Count > 0 && sourceGroupBox.Controls[0] is IMoveConfigurationControl sourceConfig && sourceConfig.IsValid(false))
                    allowNext = destinationGroupBox.Controls.Count > 0 && destinationGroupBox.Controls[0] is IMoveConfigurationControl destinationConfig && destinationConfig.IsValid(false);
                else
                    allowNext = false;

                // Even when both sides are valid, Start stays disabled if source and destination
                // point to the same target.
                if (allowNext.Value)
                    if (sourceGroupBox.Controls.Count > 0 && sourceGroupBox.Controls[0] is IMoveConfigurationControl config)
                        if (!sourceGroupBox.Enabled || config.IsValid(false))
                            if (destinationGroupBox.Controls.Count > 0 && ((IMoveConfigurationControl)destinationGroupBox.Controls[0]).IsValid(false))
                                allowNext = !config.IsSameAs((IMoveConfigurationControl)destinationGroupBox.Controls[0]);
                // Back is always allowed here. Example of the checks above: in project mode with a
                // loaded project and a valid destination, allowNext starts true. The source group
                // is disabled, so IsSameAs decides, and identical targets turn Next off. In native
                // mode an invalid source control keeps Next off, whatever the destination is.
                allowBack = true;
            }
            else if (wizardControl.SelectedPage == processingWizardPage)
            {
                // While the move runs only Cancel is available, and CancelClick asks for
                // confirmation.
                allowNext = false;
                allowBack = false;
            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
                // Back is the only way forward from an error. PrevClick routes it to the
                // configuration page so the settings can be changed and Start pressed again.
                allowNext = false;
                allowBack = true;
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // Only the Cancel button, relabelled Close, remains, and CancelClick turns it into
                // an OK result.
                allowNext = false;
                allowBack = false;
            }
            else throw new Exception();

            wizardControl.SelectedPage.AllowNext = allowNext.Value;
            wizardControl.SelectedPage.AllowBack = allowBack.Value;
        }

        private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
        {
            // Finish is never shown. The success page ends the wizard through the relabelled
            // Cancel button.
            e.FinishButton.Visible = false;
            if (wizardControl.SelectedPage == directionWizardPage)
            {
            }
            else if (wizardControl.SelectedPage == sourceDestinationConfigurationWizardPage)
            {
                // Next on the configuration page starts the move.
                e.NextButton.Text = Main.Properties.Resources.SR_Start;
            }
            else if (wizardControl.SelectedPage == processingWizardPage)
            {
                // Next and Back are hidden during processing. Cancel stays visible, and
                // CancelClick handles it with a confirmation.
                e.NextButton.Visible = false;
                e.PrevButton.Visible = false;
            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage)
            {
            } // Do nothing
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                e.CancelButton.Visible = true;
                e.CancelButton.Text = Main.Properties.Resources.SR_Close;
                e.PrevButton.Visible = false;
                e.NextButton.Visible = false;
            }
            else throw new Exception();
        }

        /// <summary>
        /// UpdateUI here sees the new page, unlike the call in SelectedPageChanging, and sets its
        /// Next and Back.
        /// </summary>
        private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            UpdateUI();
        }

        private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // Configuration controls are built before the configuration page is shown. UpdateUI
            // here still sees the old page.
            UpdateUI();
            // Building the controls here, before the change completes, means the source and
            // destination controls already exist when the page first shows and when UpdateUI runs
            // in SelectedPageChanged.
            if (e.Page == sourceDestinationConfigurationWizardPage)
                checkCreateConfigurationControls();
        }

        private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Next on any other page is left to the wizard, which advances in page order, for
            // example from the direction page to the configuration page.
            if (e.Page == sourceDestinationConfigurationWizardPage)
            {
                // Marked handled so the wizard does not advance by itself. The processing page is
                // selected before the worker starts, so its buttons are already hidden.
                e.Handled = true;
                wizardControl.SelectedPage = processingWizardPage;
                processCore();
            }
        }

        private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Back from the error page skips the processing page and returns to the configuration
            // page.
            if (e.Page == errorOccurredWizardPage)
            {
                wizardControl.SelectedPage = sourceDestinationConfigurationWizardPage;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs on the worker thread from DoWork. Any exception other than
        /// OperationCanceledException reaches RunWorkerCompleted as e.Error and shows the error
        /// page. ReportProgress posts each message to the UI thread, where ProgressChanged updates
        /// the status label.
        /// </summary>
        protected virtual void ExecuteProjectMove(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration)
        {
            // We should close the connection to solve
            // "'BugID10948.MDF' because it is currently in use."
            ServerBackendCallerUiHelper.CallServerBackendService<GenericActionInfoModel, GenericActionResultModel>(
                new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>
                {
                    CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                    MethodName = "GenericAction",
                    InputModel = new GenericActionInfoModel
                    {
                        Action = "FullyCloseConnections"
                    }
                });

            // Missing configurations throw before anything is moved. The exception reaches the
            // error page through RunWorkerCompleted.
            using var pm = new ProjectMover(
                sourceConfiguration ?? throw new Exception("Source configuration not found."),
                destinationConfiguration ?? throw new Exception("Destination configuration not found."),
                msg =>
                {
                    // The progress callback doubles as the cancellation checkpoint. A cancel takes
                    // effect only when the mover next reports, and the exception thrown here
                    // aborts the move. DoWork turns it into a cancelled result.
                    if (moveBackgroundWorker.CancellationPending)
                        throw new OperationCanceledException();
                    // Empty messages are not forwarded, so the status label keeps its last text.
                    if (!string.IsNullOrEmpty(msg))
                        moveBackgroundWorker.ReportProgress(0, msg);
                });

            // Corrections run before the move and the configuration is adjusted after it. In
            // native mode the source project is null, so both calls get null.
            ProjectMover.CorrectPossibleErrors(MainHost.Current, _sourceProject?.BaseFolderPath);
            // Move blocks the worker thread, and the progress callback, which is also the
            // cancellation checkpoint, runs during it. The using declaration disposes the mover
            // after AdjustProjectConfiguration, and also when an exception is thrown.
            pm.Move();
            pm.AdjustProjectConfiguration(_sourceProject);
        }

        /// <summary>
        /// Runs on the UI thread right after the processing page is selected. Leftovers from an
        /// earlier run (the close flag, the stored error, the error text and the status text) are
        /// reset first, so a retry from the error page starts clean.
        /// </summary>
        private void processCore()
        {
            _closeAfterBackgroundWorkerStopped = false;
            _exception = null;
            errorTextMemoEdit.Text = string.Empty;
            statusLabel.Text = string.Empty;
            statusLabel.Visible = false;
            // Configurations are read from the controls on the UI thread before DoWork runs. Index
            // 0 of the destination group exists because Start requires a valid destination.
            var ai = new AsyncInformation
            {
                SourceConfiguration = generateSourceConfiguration(),
                DestinationConfiguration = ((IMoveConfigurationControl)destinationGroupBox.Controls[0]).Configuration
            };
            // The worker is not running at this point, because the processing page hides Next and
            // Back for the whole run, so Start cannot be pressed twice.
            moveBackgroundWorker.RunWorkerAsync(ai);
        }

        /// <summary>
        /// Runs on the worker thread. A null argument passes nulls on, and ExecuteProjectMove
        /// rejects them with its "not found" exceptions. Setting e.Cancel makes RunWorkerCompleted
        /// see Cancelled instead of an error.
        /// </summary>
        private void moveBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parameters = (AsyncInformation)e.Argument;
            try
            {
                ExecuteProjectMove(parameters?.SourceConfiguration, parameters?.DestinationConfiguration);
            }
            catch (OperationCanceledException)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread for each message posted by the mover's callback. Empty messages
        /// are already filtered out there, so this branch mostly shows text.
        /// </summary>
        private void moveBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A missing or empty message hides the status label.
            if (e.UserState is not string m || string.IsNullOrEmpty(m))
            {
                statusLabel.Visible = false;
                statusLabel.Text = string.Empty;
            }
            else
            {
                statusLabel.Visible = true;
                statusLabel.Text = m;
            }
        }

        private void moveBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A close requested while the move was running wins over the result: cancellation or a
            // clean finish closes with Cancel. Only a real error falls through and shows the error
            // page.
            if (_closeAfterBackgroundWorkerStopped && (e.Cancelled || e.Error is OperationCanceledException || e.Error == null))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // The flag is reset so a later run does not inherit a pending close.
            _closeAfterBackgroundWorkerStopped = false;
            // This handles a cancellation without a pending close request. A cancel confirmed on
            // the processing page has already set the flag and is handled by the first branch.
            if (e.Cancelled || e.Error is OperationCanceledException)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.Error != null)
            {
                // The full exception is kept for the detailed errors view, while the memo shows
                // only its message.
                _exception = e.Error;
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
        /// _lastProjectFolderPath is cleared together with the project, so the same path is loaded
        /// again when it is chosen next time.
        /// </summary>
        private void checkCloseSourceProject()
        {
            if (_sourceProject != null)
            {
                CloseMoveSourceProject(_sourceProject);
                _sourceProject = null;
                _lastProjectFolderPath = null;
            }
        }

        private static void sourceProject_CheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            // The source project's open check always succeeds.
            e.Success = true;
        }

        /// <summary>
        /// Example: with the same path already loaded, or with native mode checked, nothing
        /// happens. A new valid path in project mode closes the old source and loads the new one.
        /// </summary>
        private void checkOpenProject()
        {
            var path = projectFolderPathMoveTextBox.Text.Trim();
            // Nothing is reopened when the same path, compared ignoring case, is already loaded.
            // The path must also be an existing, valid project file and project mode must be
            // selected.
            if (!string.IsNullOrEmpty(path) && radioButtonMoveProject.Checked
                                            && (string.IsNullOrEmpty(_lastProjectFolderPath) ||
                                                string.Compare(path, _lastProjectFolderPath, StringComparison.OrdinalIgnoreCase) != 0)
                                            && ZspSafeFileOperations.SafeFileExists(path) &&
                                            SybeNix.Runtime.Code.BusinessLogic.Projects.ProjectHelper.IsValidFilePath(path))
            {
                // Stays true only if the worker leaves it unchanged. TryLoadMoveProject overwrites
                // it with the load result.
                var can = true;
                // The load runs through the long-progress helper, which shows progress only if the
                // load takes longer than the default delay, and the user cannot cancel it.
                var parameters = new BackgroundWorkerLongProgressGuiParameters
                {
                    ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                    Worker = (_, _) =>
                    {
                        can = TryLoadMoveProject(path);
                    },
                    CancellationMode = ProgressCancellationMode.NotCancelable
                };
                // The empty using block only scopes the progress helper. `can` is read after the
                // helper has been disposed.
                using (new BackgroundWorkerLongProgressGui(parameters))
                {
                    // NOTE: Intentionally left blank
                }

                if (can)
                {
                    // Directions are enabled first, so checkCreateConfigurationControls sees the
                    // Enabled states that match the new source's database kinds.
                    enableSVRadioButtons();
                    checkCreateConfigurationControls();
                    // The direction is preselected from the source database kind. VistaDB is
                    // checked before SQL Server.
                    if (_sourceProject != null && GetMoveSourceDatabaseKinds(_sourceProject).IsVistaDb)
                        radioButtonMoveDirectionVS.Checked = true;
                    else if (_sourceProject != null && GetMoveSourceDatabaseKinds(_sourceProject).IsSqlServer)
                        radioButtonMoveDirectionSV.Checked = true;
                    // The path is remembered only after a successful load, so a failed path is
                    // retried next time.
                    _lastProjectFolderPath = path;
                }
                else
                {
                    // Warning and recovery run as one blocking block on the UI thread, because
                    // they show a message box and change the text box.
                    this.InvokeBlockingOnUiThread(() =>
                    {
                        // When the failing path is the one restored at startup, the field is
                        // cleared without a warning.
                        if (_startWithFilePath?.Equals(projectFolderPathMoveTextBox.Text.Trim()) ?? false)
                        {
                            projectFolderPathMoveTextBox.Text = string.Empty;
                            return;
                        }

                        MyMessageBox.Show(
                            new MyMessageBoxInformation
                            {
                                Owner = this,
                                Text = Main.Properties.Resources.SR_MoveProjectFromToSqlServerWizardForm_checkThrowSourceOK_BeforeCopying,
                                Caption = AppVersionInfo.AppName,
                                Buttons = MessageBoxButtons.OK,
                                Icon = MessageBoxIcon.Warning
                            });

                        // After the warning the saved path is restored. Clearing
                        // _lastProjectFolderPath forces checkOpenProject to reload it.
                        projectFolderPathMoveTextBox.RestoreState();
                        _lastProjectFolderPath = string.Empty;
                        checkOpenProject();
                        UpdateUI();
                    });
                }
            }
        }

        /// <summary>
        /// Returns true only with _sourceProject set to the new project. On false, _sourceProject
        /// is null, because the previous source was closed first and nothing replaced it.
        /// </summary>
        private bool TryLoadMoveProject(string path)
        {
            // The previous source is closed first, so at most one source project is open.
            checkCloseSourceProject();
            var project = CreateMoveSourceProject();
            try
            {
                try
                {
                    LoadMoveSourceProject(project, path);
                }
                catch (Exception ex)
                {
                    LogCentral.Current.Warn(
                        ex,
                        $"Ignoring exception while trying to load project '{path}' during Move Wizard.");
                    // Load errors are logged and reported as failure. The caller then warns or
                    // clears the path.
                    return false;
                }

                // A rejected source returns false without becoming _sourceProject, so the finally
                // block closes it.
                if (!checkNotifySourceOK(project))
                    return false;

                _sourceProject = project;
                return true;
            }
            finally
            {
                // Any project that did not become the source is closed here. This covers load
                // failures, rejected sources and exceptions from checkNotifySourceOK.
                if (_sourceProject != project)
                    CloseMoveSourceProject(project);
            }
        }

        /// <summary>
        /// Runs inside TryLoadMoveProject before the project becomes the source. An exception
        /// thrown here propagates out of TryLoadMoveProject after the finally block has closed the
        /// project.
        /// </summary>
        protected virtual bool checkNotifySourceOK(SybeNix.Runtime.Code.BusinessLogic.Projects.Project sourceProject)
        {
            // A source whose database still needs an upgrade is rejected, which leads to the
            // "before copying" warning.
            using var ss = new ProjectUpgradeConverter(sourceProject, MainHost.Current.BugTrackerModule, false);
            if (ss.NeedUpgradeDatabase)
                return false;
            return true;
        }

        /// <summary>
        /// Carries both configurations into DoWork, captured on the UI thread.
        /// </summary>
        private sealed class AsyncInformation
        {
            /// <summary>
            /// Init-only properties, set once in processCore's object initializer and read only by
            /// DoWork.
            /// </summary>
            public IMoveConfiguration SourceConfiguration { get; init; }

            public IMoveConfiguration DestinationConfiguration { get; init; }
        }
    }
}
