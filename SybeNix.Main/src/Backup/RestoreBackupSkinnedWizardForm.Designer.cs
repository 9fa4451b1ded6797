namespace SybeNix.Main.Backup;

partial class RestoreBackupSkinnedWizardForm
{
    private System.ComponentModel.IContainer components;
    private DevExpress.Utils.Layout.TablePanel restoreBackupTablePanel;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panel1;
    private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
    private DevExpress.XtraWizard.WelcomeWizardPage listLoadingWizardPage;
    private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
    private System.Windows.Forms.PictureBox pictureBox2;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelSuccessCount;
    private DevExpress.XtraWizard.WizardPage processingWizardPage;
    private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarMarquee;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl statusLabel;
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
    private DevExpress.XtraBars.BarDockControl barDockControl7;
    private DevExpress.XtraBars.BarDockControl barDockControl8;
    private DevExpress.XtraBars.BarDockControl barDockControl6;
    private DevExpress.XtraBars.BarDockControl barDockControl5;
    private DevExpress.XtraWizard.WizardPage selectDestinationWizardPage;
    private DevExpress.XtraWizard.WizardPage welcomeWizardPage;
    private System.ComponentModel.BackgroundWorker restoreBackgroundWorker;
    private System.ComponentModel.BackgroundWorker fillFilesListBackgroundWorker;
    private DevExpress.Utils.ToolTipController toolTipController1;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit NewFolderNameTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl8;
    private DevExpress.XtraEditors.MarqueeProgressBarControl marqueeProgressBarControl1;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
    private DevExpress.XtraBars.BarDockControl barDockControl13;
    private DevExpress.XtraBars.BarDockControl barDockControl14;
    private DevExpress.XtraBars.BarDockControl barDockControl15;
    private DevExpress.XtraBars.BarDockControl barDockControl16;
    private DevExpress.XtraBars.BarDockControl barDockControl17;
    private DevExpress.XtraBars.BarDockControl barDockControl18;
    private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
    private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
    private DevExpress.XtraBars.BarButtonItem underylingExceptionButton;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControl9;
    private DevExpress.XtraBars.BarDockControl barDockControl10;
    private DevExpress.XtraBars.BarDockControl barDockControl11;
    private DevExpress.XtraBars.BarDockControl barDockControl12;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton CmdOpen;
    private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit openItemHyperLink;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl filesGridControl;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView filesGridView;
    private DevExpress.XtraGrid.Columns.GridColumn nameGridColumn;
    private DevExpress.XtraGrid.Columns.GridColumn sizeGridColumn;
    private DevExpress.XtraGrid.Columns.GridColumn modifiedAtGridColumn;
    private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileExists;
    private DevExpress.XtraGrid.Columns.GridColumn nonVisibleSizeNumeric;
    private DevExpress.XtraGrid.Columns.GridColumn nonVisibleFileChangeDate;
    private DevExpress.XtraEditors.PictureEdit warningsPictureBox;
    private DevExpress.Utils.Layout.TablePanel restoreWarningsTablePanel;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton warningsDetailsButton;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton selectArchiveWhileLoadingButton;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreBackupSkinnedWizardForm));
        this.panel1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        this.wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
        this.listLoadingWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
        this.marqueeProgressBarControl1 = new DevExpress.XtraEditors.MarqueeProgressBarControl();
        this.myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
        this.warningsPictureBox = new DevExpress.XtraEditors.PictureEdit();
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
        this.barDockControl9 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl10 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl11 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl12 = new DevExpress.XtraBars.BarDockControl();
        this.errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
        this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl7 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl8 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl6 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl5 = new DevExpress.XtraBars.BarDockControl();
        this.selectDestinationWizardPage = new DevExpress.XtraWizard.WizardPage();
        this.NewFolderNameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        this.labelControl8 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.welcomeWizardPage = new DevExpress.XtraWizard.WizardPage();
        this.filesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
        this.filesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
        this.nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.sizeGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.modifiedAtGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.nonVisibleFileExists = new DevExpress.XtraGrid.Columns.GridColumn();
        this.nonVisibleSizeNumeric = new DevExpress.XtraGrid.Columns.GridColumn();
        this.nonVisibleFileChangeDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.openItemHyperLink = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit();
        this.CmdOpen = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.restoreBackgroundWorker = new System.ComponentModel.BackgroundWorker();
        this.fillFilesListBackgroundWorker = new System.ComponentModel.BackgroundWorker();
        this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
        this.barDockControl13 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl14 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl15 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl16 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl17 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl18 = new DevExpress.XtraBars.BarDockControl();
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
        this.wizardControl.SuspendLayout();
        this.listLoadingWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).BeginInit();
        this.successWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.warningsPictureBox.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
        this.processingWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).BeginInit();
        this.errorOccurredWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
        this.selectDestinationWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.NewFolderNameTextBox.Properties)).BeginInit();
        this.welcomeWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.filesGridControl)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.filesGridView)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.openItemHyperLink.Properties)).BeginInit();
        this.SuspendLayout();
        // 
        // panel1
        // 
        resources.ApplyResources(this.panel1, "panel1");
        this.toolTipController1.SetAllowHtmlText(this.panel1, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("panel1.AllowHtmlText"))));
        this.panel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel1.Appearance.BackColor")));
        this.panel1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panel1.Appearance.FontSizeDelta")));
        this.panel1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panel1.Appearance.FontStyleDelta")));
        this.panel1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panel1.Appearance.GradientMode")));
        this.panel1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panel1.Appearance.Image")));
        this.panel1.Appearance.Options.UseBackColor = true;
        this.panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.panel1.Controls.Add(this.wizardControl);
        this.panel1.Name = "panel1";
        this.toolTipController1.SetTitle(this.panel1, resources.GetString("panel1.Title"));
        this.toolTipController1.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.panel1, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("panel1.ToolTipIconType"))));
        // 
        // wizardControl
        // 
        resources.ApplyResources(this.wizardControl, "wizardControl");
        this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
        this.toolTipController1.SetAllowHtmlText(this.wizardControl, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("wizardControl.AllowHtmlText"))));
        this.wizardControl.AllowTransitionAnimation = false;
        this.wizardControl.Controls.Add(this.listLoadingWizardPage);
        this.wizardControl.Controls.Add(this.successWizardPage);
        this.wizardControl.Controls.Add(this.processingWizardPage);
        this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
        this.wizardControl.Controls.Add(this.selectDestinationWizardPage);
        this.wizardControl.Controls.Add(this.welcomeWizardPage);
        this.wizardControl.Name = "wizardControl";
        this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
        this.listLoadingWizardPage,
        this.welcomeWizardPage,
        this.selectDestinationWizardPage,
        this.processingWizardPage,
        this.errorOccurredWizardPage,
        this.successWizardPage});
        this.toolTipController1.SetTitle(this.wizardControl, resources.GetString("wizardControl.Title"));
        this.toolTipController1.SetToolTip(this.wizardControl, resources.GetString("wizardControl.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.wizardControl, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("wizardControl.ToolTipIconType"))));
        this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
        this.wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl_SelectedPageChanged);
        this.wizardControl.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(this.wizardControl_SelectedPageChanging);
        this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_CancelButtonClick);
        this.wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_NextButtonClick);
        this.wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_PreviousButtonClick);
        this.wizardControl.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(this.wizardControl_CustomizeCommandButtons);
        // 
        // listLoadingWizardPage
        // 
        resources.ApplyResources(this.listLoadingWizardPage, "listLoadingWizardPage");
        this.toolTipController1.SetAllowHtmlText(this.listLoadingWizardPage, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("listLoadingWizardPage.AllowHtmlText"))));
        this.listLoadingWizardPage.Controls.Add(this.marqueeProgressBarControl1);
        this.listLoadingWizardPage.Controls.Add(this.myLabelControl1);
        this.listLoadingWizardPage.Name = "listLoadingWizardPage";
        this.toolTipController1.SetTitle(this.listLoadingWizardPage, resources.GetString("listLoadingWizardPage.Title"));
        this.toolTipController1.SetToolTip(this.listLoadingWizardPage, resources.GetString("listLoadingWizardPage.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.listLoadingWizardPage, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("listLoadingWizardPage.ToolTipIconType"))));
        // 
        // marqueeProgressBarControl1
        // 
        resources.ApplyResources(this.marqueeProgressBarControl1, "marqueeProgressBarControl1");
        this.marqueeProgressBarControl1.Name = "marqueeProgressBarControl1";
        this.marqueeProgressBarControl1.Properties.AccessibleDescription = resources.GetString("marqueeProgressBarControl1.Properties.AccessibleDescription");
        this.marqueeProgressBarControl1.Properties.AccessibleName = resources.GetString("marqueeProgressBarControl1.Properties.AccessibleName");
        this.marqueeProgressBarControl1.Properties.AutoHeight = ((bool)(resources.GetObject("marqueeProgressBarControl1.Properties.AutoHeight")));
        // 
        // myLabelControl1
        // 
        resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
        this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
        this.myLabelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl1.Appearance.FontSizeDelta")));
        this.myLabelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl1.Appearance.FontStyleDelta")));
        this.myLabelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl1.Appearance.GradientMode")));
        this.myLabelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl1.Appearance.Image")));
        this.myLabelControl1.Appearance.Options.UseFont = true;
        this.myLabelControl1.Appearance.Options.UseTextOptions = true;
        this.myLabelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        this.myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.myLabelControl1.Name = "myLabelControl1";
        // 
        // successWizardPage
        // 
        resources.ApplyResources(this.successWizardPage, "successWizardPage");
        this.toolTipController1.SetAllowHtmlText(this.successWizardPage, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("successWizardPage.AllowHtmlText"))));
        this.successWizardPage.Controls.Add(this.warningsPictureBox);
        this.successWizardPage.Controls.Add(this.pictureBox2);
        this.successWizardPage.Controls.Add(this.labelSuccessCount);
        this.successWizardPage.Name = "successWizardPage";
        this.toolTipController1.SetTitle(this.successWizardPage, resources.GetString("successWizardPage.Title"));
        this.toolTipController1.SetToolTip(this.successWizardPage, resources.GetString("successWizardPage.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.successWizardPage, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("successWizardPage.ToolTipIconType"))));
        // 
        // warningsPictureBox
        // 
        resources.ApplyResources(this.warningsPictureBox, "warningsPictureBox");
        ExtendedControlsLibrary.Skinning.SemanticIcons.ConfigureIndicator(this.warningsPictureBox);
        ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.warningsPictureBox, "sign_warning", 24);
        this.toolTipController1.SetAllowHtmlText(this.warningsPictureBox, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("warningsPictureBox.AllowHtmlText"))));
        this.warningsPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
        this.warningsPictureBox.Name = "warningsPictureBox";
        this.warningsPictureBox.TabStop = false;
        this.toolTipController1.SetTitle(this.warningsPictureBox, resources.GetString("warningsPictureBox.Title"));
        this.toolTipController1.SetToolTip(this.warningsPictureBox, resources.GetString("warningsPictureBox.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.warningsPictureBox, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("warningsPictureBox.ToolTipIconType"))));
        this.warningsPictureBox.Click += new System.EventHandler(this.pictureBox1_Click);
        // 
        // pictureBox2
        // 
        resources.ApplyResources(this.pictureBox2, "pictureBox2");
        this.toolTipController1.SetAllowHtmlText(this.pictureBox2, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("pictureBox2.AllowHtmlText"))));
        this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
        this.pictureBox2.Name = "pictureBox2";
        this.pictureBox2.TabStop = false;
        this.toolTipController1.SetTitle(this.pictureBox2, resources.GetString("pictureBox2.Title"));
        this.toolTipController1.SetToolTip(this.pictureBox2, resources.GetString("pictureBox2.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.pictureBox2, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("pictureBox2.ToolTipIconType"))));
        // 
        // labelSuccessCount
        // 
        resources.ApplyResources(this.labelSuccessCount, "labelSuccessCount");
        this.labelSuccessCount.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelSuccessCount.Appearance.Font")));
        this.labelSuccessCount.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelSuccessCount.Appearance.FontSizeDelta")));
        this.labelSuccessCount.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelSuccessCount.Appearance.FontStyleDelta")));
        this.labelSuccessCount.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelSuccessCount.Appearance.GradientMode")));
        this.labelSuccessCount.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelSuccessCount.Appearance.Image")));
        this.labelSuccessCount.Appearance.Options.UseFont = true;
        this.labelSuccessCount.Appearance.Options.UseTextOptions = true;
        this.labelSuccessCount.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        this.labelSuccessCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        this.labelSuccessCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.labelSuccessCount.Name = "labelSuccessCount";
        // 
        // processingWizardPage
        // 
        resources.ApplyResources(this.processingWizardPage, "processingWizardPage");
        this.toolTipController1.SetAllowHtmlText(this.processingWizardPage, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("processingWizardPage.AllowHtmlText"))));
        this.processingWizardPage.Controls.Add(this.progressBarMarquee);
        this.processingWizardPage.Controls.Add(this.statusLabel);
        this.processingWizardPage.Name = "processingWizardPage";
        this.toolTipController1.SetTitle(this.processingWizardPage, resources.GetString("processingWizardPage.Title"));
        this.toolTipController1.SetToolTip(this.processingWizardPage, resources.GetString("processingWizardPage.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.processingWizardPage, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("processingWizardPage.ToolTipIconType"))));
        // 
        // progressBarMarquee
        // 
        resources.ApplyResources(this.progressBarMarquee, "progressBarMarquee");
        this.progressBarMarquee.Name = "progressBarMarquee";
        this.progressBarMarquee.Properties.AccessibleDescription = resources.GetString("progressBarMarquee.Properties.AccessibleDescription");
        this.progressBarMarquee.Properties.AccessibleName = resources.GetString("progressBarMarquee.Properties.AccessibleName");
        this.progressBarMarquee.Properties.AutoHeight = ((bool)(resources.GetObject("progressBarMarquee.Properties.AutoHeight")));
        // 
        // statusLabel
        // 
        resources.ApplyResources(this.statusLabel, "statusLabel");
        this.statusLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("statusLabel.Appearance.Font")));
        this.statusLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("statusLabel.Appearance.FontSizeDelta")));
        this.statusLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("statusLabel.Appearance.FontStyleDelta")));
        this.statusLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("statusLabel.Appearance.GradientMode")));
        this.statusLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("statusLabel.Appearance.Image")));
        this.statusLabel.Appearance.Options.UseFont = true;
        this.statusLabel.Appearance.Options.UseTextOptions = true;
        this.statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        this.statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.statusLabel.Name = "statusLabel";
        // 
        // errorOccurredWizardPage
        // 
        resources.ApplyResources(this.errorOccurredWizardPage, "errorOccurredWizardPage");
        this.toolTipController1.SetAllowHtmlText(this.errorOccurredWizardPage, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("errorOccurredWizardPage.AllowHtmlText"))));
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
        this.errorOccurredWizardPage.Controls.Add(this.barDockControl11);
        this.errorOccurredWizardPage.Controls.Add(this.barDockControl12);
        this.errorOccurredWizardPage.Controls.Add(this.barDockControl10);
        this.errorOccurredWizardPage.Controls.Add(this.barDockControl9);
        this.errorOccurredWizardPage.Name = "errorOccurredWizardPage";
        this.toolTipController1.SetTitle(this.errorOccurredWizardPage, resources.GetString("errorOccurredWizardPage.Title"));
        this.toolTipController1.SetToolTip(this.errorOccurredWizardPage, resources.GetString("errorOccurredWizardPage.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.errorOccurredWizardPage, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("errorOccurredWizardPage.ToolTipIconType"))));
        // 
        // optionsButton
        // 
        resources.ApplyResources(this.optionsButton, "optionsButton");
        this.optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
        this.optionsButton.Appearance.FontSizeDelta = ((int)(resources.GetObject("optionsButton.Appearance.FontSizeDelta")));
        this.optionsButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("optionsButton.Appearance.FontStyleDelta")));
        this.optionsButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("optionsButton.Appearance.GradientMode")));
        this.optionsButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("optionsButton.Appearance.Image")));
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
        this.optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta = ((int)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta")));
        this.optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta")));
        this.optionsPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode")));
        this.optionsPopupMenu.MenuAppearance.HeaderItemAppearance.Image = ((System.Drawing.Image)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.Image")));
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
        this.barManager.DockControls.Add(this.barDockControl9);
        this.barManager.DockControls.Add(this.barDockControl10);
        this.barManager.DockControls.Add(this.barDockControl11);
        this.barManager.DockControls.Add(this.barDockControl12);
        this.barManager.Form = this.errorOccurredWizardPage;
        this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
        this.detailedErrorsButton,
        this.underylingExceptionButton});
        this.barManager.MaxItemId = 5;
        // 
        // barDockControl9
        // 
        resources.ApplyResources(this.barDockControl9, "barDockControl9");
        this.barDockControl9.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl9.Appearance.FontSizeDelta")));
        this.barDockControl9.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl9.Appearance.FontStyleDelta")));
        this.barDockControl9.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl9.Appearance.GradientMode")));
        this.barDockControl9.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl9.Appearance.Image")));
        this.barDockControl9.CausesValidation = false;
        // 
        // barDockControl10
        // 
        resources.ApplyResources(this.barDockControl10, "barDockControl10");
        this.barDockControl10.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl10.Appearance.FontSizeDelta")));
        this.barDockControl10.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl10.Appearance.FontStyleDelta")));
        this.barDockControl10.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl10.Appearance.GradientMode")));
        this.barDockControl10.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl10.Appearance.Image")));
        this.barDockControl10.CausesValidation = false;
        // 
        // barDockControl11
        // 
        resources.ApplyResources(this.barDockControl11, "barDockControl11");
        this.barDockControl11.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl11.Appearance.FontSizeDelta")));
        this.barDockControl11.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl11.Appearance.FontStyleDelta")));
        this.barDockControl11.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl11.Appearance.GradientMode")));
        this.barDockControl11.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl11.Appearance.Image")));
        this.barDockControl11.CausesValidation = false;
        // 
        // barDockControl12
        // 
        resources.ApplyResources(this.barDockControl12, "barDockControl12");
        this.barDockControl12.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl12.Appearance.FontSizeDelta")));
        this.barDockControl12.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl12.Appearance.FontStyleDelta")));
        this.barDockControl12.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl12.Appearance.GradientMode")));
        this.barDockControl12.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl12.Appearance.Image")));
        this.barDockControl12.CausesValidation = false;
        // 
        // errorTextMemoEdit
        // 
        resources.ApplyResources(this.errorTextMemoEdit, "errorTextMemoEdit");
        this.errorTextMemoEdit.Name = "errorTextMemoEdit";
        this.errorTextMemoEdit.Properties.AccessibleDescription = resources.GetString("errorTextMemoEdit.Properties.AccessibleDescription");
        this.errorTextMemoEdit.Properties.AccessibleName = resources.GetString("errorTextMemoEdit.Properties.AccessibleName");
        this.errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
        this.errorTextMemoEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.FontSizeDelta")));
        this.errorTextMemoEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.FontStyleDelta")));
        this.errorTextMemoEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.GradientMode")));
        this.errorTextMemoEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Image")));
        this.errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
        this.errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
        this.errorTextMemoEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("errorTextMemoEdit.Properties.NullValuePromptShowForEmptyValue")));
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
        this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
        this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
        this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
        this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
        this.barDockControlLeft.CausesValidation = false;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
        this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
        this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
        this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
        this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
        this.barDockControlRight.CausesValidation = false;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
        this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
        this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
        this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
        this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
        this.barDockControlBottom.CausesValidation = false;
        // 
        // barDockControlTop
        // 
        resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
        this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
        this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
        this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
        this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
        this.barDockControlTop.CausesValidation = false;
        // 
        // barDockControl3
        // 
        resources.ApplyResources(this.barDockControl3, "barDockControl3");
        this.barDockControl3.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl3.Appearance.FontSizeDelta")));
        this.barDockControl3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl3.Appearance.FontStyleDelta")));
        this.barDockControl3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl3.Appearance.GradientMode")));
        this.barDockControl3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl3.Appearance.Image")));
        this.barDockControl3.CausesValidation = false;
        // 
        // barDockControl4
        // 
        resources.ApplyResources(this.barDockControl4, "barDockControl4");
        this.barDockControl4.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl4.Appearance.FontSizeDelta")));
        this.barDockControl4.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl4.Appearance.FontStyleDelta")));
        this.barDockControl4.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl4.Appearance.GradientMode")));
        this.barDockControl4.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl4.Appearance.Image")));
        this.barDockControl4.CausesValidation = false;
        // 
        // barDockControl2
        // 
        resources.ApplyResources(this.barDockControl2, "barDockControl2");
        this.barDockControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl2.Appearance.FontSizeDelta")));
        this.barDockControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl2.Appearance.FontStyleDelta")));
        this.barDockControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl2.Appearance.GradientMode")));
        this.barDockControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl2.Appearance.Image")));
        this.barDockControl2.CausesValidation = false;
        // 
        // barDockControl1
        // 
        resources.ApplyResources(this.barDockControl1, "barDockControl1");
        this.barDockControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl1.Appearance.FontSizeDelta")));
        this.barDockControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl1.Appearance.FontStyleDelta")));
        this.barDockControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl1.Appearance.GradientMode")));
        this.barDockControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl1.Appearance.Image")));
        this.barDockControl1.CausesValidation = false;
        // 
        // barDockControl7
        // 
        resources.ApplyResources(this.barDockControl7, "barDockControl7");
        this.barDockControl7.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl7.Appearance.FontSizeDelta")));
        this.barDockControl7.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl7.Appearance.FontStyleDelta")));
        this.barDockControl7.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl7.Appearance.GradientMode")));
        this.barDockControl7.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl7.Appearance.Image")));
        this.barDockControl7.CausesValidation = false;
        // 
        // barDockControl8
        // 
        resources.ApplyResources(this.barDockControl8, "barDockControl8");
        this.barDockControl8.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl8.Appearance.FontSizeDelta")));
        this.barDockControl8.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl8.Appearance.FontStyleDelta")));
        this.barDockControl8.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl8.Appearance.GradientMode")));
        this.barDockControl8.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl8.Appearance.Image")));
        this.barDockControl8.CausesValidation = false;
        // 
        // barDockControl6
        // 
        resources.ApplyResources(this.barDockControl6, "barDockControl6");
        this.barDockControl6.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl6.Appearance.FontSizeDelta")));
        this.barDockControl6.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl6.Appearance.FontStyleDelta")));
        this.barDockControl6.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl6.Appearance.GradientMode")));
        this.barDockControl6.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl6.Appearance.Image")));
        this.barDockControl6.CausesValidation = false;
        // 
        // barDockControl5
        // 
        resources.ApplyResources(this.barDockControl5, "barDockControl5");
        this.barDockControl5.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl5.Appearance.FontSizeDelta")));
        this.barDockControl5.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl5.Appearance.FontStyleDelta")));
        this.barDockControl5.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl5.Appearance.GradientMode")));
        this.barDockControl5.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl5.Appearance.Image")));
        this.barDockControl5.CausesValidation = false;
        // 
        // selectDestinationWizardPage
        // 
        resources.ApplyResources(this.selectDestinationWizardPage, "selectDestinationWizardPage");
        this.toolTipController1.SetAllowHtmlText(this.selectDestinationWizardPage, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("selectDestinationWizardPage.AllowHtmlText"))));
        this.selectDestinationWizardPage.Controls.Add(this.NewFolderNameTextBox);
        this.selectDestinationWizardPage.Controls.Add(this.labelControl8);
        this.selectDestinationWizardPage.Name = "selectDestinationWizardPage";
        this.toolTipController1.SetTitle(this.selectDestinationWizardPage, resources.GetString("selectDestinationWizardPage.Title"));
        this.toolTipController1.SetToolTip(this.selectDestinationWizardPage, resources.GetString("selectDestinationWizardPage.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.selectDestinationWizardPage, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("selectDestinationWizardPage.ToolTipIconType"))));
        // 
        // NewFolderNameTextBox
        // 
        resources.ApplyResources(this.NewFolderNameTextBox, "NewFolderNameTextBox");
        this.NewFolderNameTextBox.Bold = false;
        this.NewFolderNameTextBox.Name = "NewFolderNameTextBox";
        this.NewFolderNameTextBox.Properties.AccessibleDescription = resources.GetString("NewFolderNameTextBox.Properties.AccessibleDescription");
        this.NewFolderNameTextBox.Properties.AccessibleName = resources.GetString("NewFolderNameTextBox.Properties.AccessibleName");
        this.NewFolderNameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("NewFolderNameTextBox.Properties.Appearance.Font")));
        this.NewFolderNameTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("NewFolderNameTextBox.Properties.Appearance.FontSizeDelta")));
        this.NewFolderNameTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("NewFolderNameTextBox.Properties.Appearance.FontStyleDelta")));
        this.NewFolderNameTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("NewFolderNameTextBox.Properties.Appearance.GradientMode")));
        this.NewFolderNameTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("NewFolderNameTextBox.Properties.Appearance.Image")));
        this.NewFolderNameTextBox.Properties.Appearance.Options.UseFont = true;
        this.NewFolderNameTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("NewFolderNameTextBox.Properties.AutoHeight")));
        this.NewFolderNameTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.AutoComplete")));
        this.NewFolderNameTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.BeepOnError")));
        this.NewFolderNameTextBox.Properties.Mask.EditMask = resources.GetString("NewFolderNameTextBox.Properties.Mask.EditMask");
        this.NewFolderNameTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.IgnoreMaskBlank")));
        this.NewFolderNameTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.MaskType")));
        this.NewFolderNameTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.PlaceHolder")));
        this.NewFolderNameTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.SaveLiteral")));
        this.NewFolderNameTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.ShowPlaceHolders")));
        this.NewFolderNameTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("NewFolderNameTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
        this.NewFolderNameTextBox.Properties.NullValuePrompt = resources.GetString("NewFolderNameTextBox.Properties.NullValuePrompt");
        this.NewFolderNameTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("NewFolderNameTextBox.Properties.NullValuePromptShowForEmptyValue")));
        this.NewFolderNameTextBox.TextChanged += new System.EventHandler(this.NewFolderNameTextBox_EditValueChanged);
        // 
        // labelControl8
        // 
        resources.ApplyResources(this.labelControl8, "labelControl8");
        this.labelControl8.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl8.Appearance.Font")));
        this.labelControl8.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl8.Appearance.FontSizeDelta")));
        this.labelControl8.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl8.Appearance.FontStyleDelta")));
        this.labelControl8.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl8.Appearance.GradientMode")));
        this.labelControl8.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl8.Appearance.Image")));
        this.labelControl8.Appearance.Options.UseFont = true;
        this.labelControl8.Name = "labelControl8";
        // 
        // welcomeWizardPage
        // 
        resources.ApplyResources(this.welcomeWizardPage, "welcomeWizardPage");
        this.toolTipController1.SetAllowHtmlText(this.welcomeWizardPage, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("welcomeWizardPage.AllowHtmlText"))));
        this.welcomeWizardPage.Controls.Add(this.filesGridControl);
        this.welcomeWizardPage.Controls.Add(this.openItemHyperLink);
        this.welcomeWizardPage.Controls.Add(this.CmdOpen);
        this.welcomeWizardPage.Name = "welcomeWizardPage";
        this.toolTipController1.SetTitle(this.welcomeWizardPage, resources.GetString("welcomeWizardPage.Title"));
        this.toolTipController1.SetToolTip(this.welcomeWizardPage, resources.GetString("welcomeWizardPage.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this.welcomeWizardPage, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("welcomeWizardPage.ToolTipIconType"))));
        // 
        // filesGridControl
        // 
        resources.ApplyResources(this.filesGridControl, "filesGridControl");
        this.filesGridControl.Cursor = System.Windows.Forms.Cursors.Default;
        this.filesGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("filesGridControl.EmbeddedNavigator.AccessibleDescription");
        this.filesGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("filesGridControl.EmbeddedNavigator.AccessibleName");
        this.filesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("filesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
        this.filesGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("filesGridControl.EmbeddedNavigator.Anchor")));
        this.filesGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("filesGridControl.EmbeddedNavigator.BackgroundImage")));
        this.filesGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("filesGridControl.EmbeddedNavigator.BackgroundImageLayout")));
        this.filesGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("filesGridControl.EmbeddedNavigator.ImeMode")));
        this.filesGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("filesGridControl.EmbeddedNavigator.MaximumSize")));
        this.filesGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("filesGridControl.EmbeddedNavigator.TextLocation")));
        this.filesGridControl.EmbeddedNavigator.ToolTip = resources.GetString("filesGridControl.EmbeddedNavigator.ToolTip");
        this.filesGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("filesGridControl.EmbeddedNavigator.ToolTipIconType")));
        this.filesGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("filesGridControl.EmbeddedNavigator.ToolTipTitle");
        this.filesGridControl.MainView = this.filesGridView;
        this.filesGridControl.Name = "filesGridControl";
        this.filesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
        this.filesGridView});
        // 
        // filesGridView
        // 
        resources.ApplyResources(this.filesGridView, "filesGridView");
        this.filesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.nameGridColumn,
        this.sizeGridColumn,
        this.modifiedAtGridColumn,
        this.nonVisibleFileExists,
        this.nonVisibleSizeNumeric,
        this.nonVisibleFileChangeDate});
        this.filesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        this.filesGridView.GridControl = this.filesGridControl;
        this.filesGridView.Name = "filesGridView";
        this.filesGridView.OptionsBehavior.AllowIncrementalSearch = true;
        this.filesGridView.OptionsBehavior.AutoExpandAllGroups = true;
        this.filesGridView.OptionsBehavior.Editable = false;
        this.filesGridView.OptionsCustomization.AllowFilter = false;
        this.filesGridView.OptionsCustomization.AllowGroup = false;
        this.filesGridView.OptionsDetail.EnableMasterViewMode = false;
        this.filesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.filesGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
        this.filesGridView.OptionsView.ShowGroupPanel = false;
        this.filesGridView.OptionsView.ShowIndicator = false;
        this.filesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
        new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.modifiedAtGridColumn, DevExpress.Data.ColumnSortOrder.Descending)});
        this.filesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.filesGridView_SelectionChanged);
        this.filesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.filesGridView_FocusedRowChanged);
        this.filesGridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.filesGridView_CustomColumnSort);
        // 
        // nameGridColumn
        // 
        resources.ApplyResources(this.nameGridColumn, "nameGridColumn");
        this.nameGridColumn.FieldName = "Name";
        this.nameGridColumn.Name = "nameGridColumn";
        // 
        // sizeGridColumn
        // 
        this.sizeGridColumn.AppearanceCell.FontSizeDelta = ((int)(resources.GetObject("sizeGridColumn.AppearanceCell.FontSizeDelta")));
        this.sizeGridColumn.AppearanceCell.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sizeGridColumn.AppearanceCell.FontStyleDelta")));
        this.sizeGridColumn.AppearanceCell.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sizeGridColumn.AppearanceCell.GradientMode")));
        this.sizeGridColumn.AppearanceCell.Image = ((System.Drawing.Image)(resources.GetObject("sizeGridColumn.AppearanceCell.Image")));
        this.sizeGridColumn.AppearanceCell.Options.UseTextOptions = true;
        this.sizeGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        this.sizeGridColumn.AppearanceHeader.FontSizeDelta = ((int)(resources.GetObject("sizeGridColumn.AppearanceHeader.FontSizeDelta")));
        this.sizeGridColumn.AppearanceHeader.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sizeGridColumn.AppearanceHeader.FontStyleDelta")));
        this.sizeGridColumn.AppearanceHeader.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sizeGridColumn.AppearanceHeader.GradientMode")));
        this.sizeGridColumn.AppearanceHeader.Image = ((System.Drawing.Image)(resources.GetObject("sizeGridColumn.AppearanceHeader.Image")));
        this.sizeGridColumn.AppearanceHeader.Options.UseTextOptions = true;
        this.sizeGridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        resources.ApplyResources(this.sizeGridColumn, "sizeGridColumn");
        this.sizeGridColumn.FieldName = "PrintableFileSize";
        this.sizeGridColumn.MinWidth = 10;
        this.sizeGridColumn.Name = "sizeGridColumn";
        this.sizeGridColumn.OptionsColumn.AllowSize = false;
        this.sizeGridColumn.OptionsColumn.FixedWidth = true;
        this.sizeGridColumn.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
        // 
        // modifiedAtGridColumn
        // 
        resources.ApplyResources(this.modifiedAtGridColumn, "modifiedAtGridColumn");
        this.modifiedAtGridColumn.FieldName = "FormattedFileChangeDate";
        this.modifiedAtGridColumn.MinWidth = 10;
        this.modifiedAtGridColumn.Name = "modifiedAtGridColumn";
        this.modifiedAtGridColumn.OptionsColumn.AllowSize = false;
        this.modifiedAtGridColumn.OptionsColumn.FixedWidth = true;
        this.modifiedAtGridColumn.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
        // 
        // nonVisibleFileExists
        // 
        resources.ApplyResources(this.nonVisibleFileExists, "nonVisibleFileExists");
        this.nonVisibleFileExists.FieldName = "FileExists";
        this.nonVisibleFileExists.Name = "nonVisibleFileExists";
        // 
        // nonVisibleSizeNumeric
        // 
        resources.ApplyResources(this.nonVisibleSizeNumeric, "nonVisibleSizeNumeric");
        this.nonVisibleSizeNumeric.FieldName = "FileSize";
        this.nonVisibleSizeNumeric.Name = "nonVisibleSizeNumeric";
        // 
        // nonVisibleFileChangeDate
        // 
        resources.ApplyResources(this.nonVisibleFileChangeDate, "nonVisibleFileChangeDate");
        this.nonVisibleFileChangeDate.FieldName = "FileChangeDate";
        this.nonVisibleFileChangeDate.Name = "nonVisibleFileChangeDate";
        // 
        // openItemHyperLink
        // 
        this.openItemHyperLink.AllowAutoWidth = true;
        resources.ApplyResources(this.openItemHyperLink, "openItemHyperLink");
        this.openItemHyperLink.CausesValidation = false;
        this.openItemHyperLink.Name = "openItemHyperLink";
        this.openItemHyperLink.Properties.AccessibleDescription = resources.GetString("openItemHyperLink.Properties.AccessibleDescription");
        this.openItemHyperLink.Properties.AccessibleName = resources.GetString("openItemHyperLink.Properties.AccessibleName");
        this.openItemHyperLink.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("openItemHyperLink.Properties.Appearance.BackColor")));
        this.openItemHyperLink.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("openItemHyperLink.Properties.Appearance.Font")));
        this.openItemHyperLink.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("openItemHyperLink.Properties.Appearance.FontSizeDelta")));
        this.openItemHyperLink.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("openItemHyperLink.Properties.Appearance.FontStyleDelta")));
        this.openItemHyperLink.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("openItemHyperLink.Properties.Appearance.GradientMode")));
        this.openItemHyperLink.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("openItemHyperLink.Properties.Appearance.Image")));
        this.openItemHyperLink.Properties.Appearance.Options.UseBackColor = true;
        this.openItemHyperLink.Properties.Appearance.Options.UseFont = true;
        this.openItemHyperLink.Properties.Appearance.Options.UseTextOptions = true;
        this.openItemHyperLink.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        this.openItemHyperLink.Properties.AutoHeight = ((bool)(resources.GetObject("openItemHyperLink.Properties.AutoHeight")));
        this.openItemHyperLink.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.openItemHyperLink.Properties.Caption = resources.GetString("openItemHyperLink.Properties.Caption");
        this.openItemHyperLink.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("openItemHyperLink.Properties.Mask.AutoComplete")));
        this.openItemHyperLink.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("openItemHyperLink.Properties.Mask.BeepOnError")));
        this.openItemHyperLink.Properties.Mask.EditMask = resources.GetString("openItemHyperLink.Properties.Mask.EditMask");
        this.openItemHyperLink.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("openItemHyperLink.Properties.Mask.IgnoreMaskBlank")));
        this.openItemHyperLink.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("openItemHyperLink.Properties.Mask.MaskType")));
        this.openItemHyperLink.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("openItemHyperLink.Properties.Mask.PlaceHolder")));
        this.openItemHyperLink.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("openItemHyperLink.Properties.Mask.SaveLiteral")));
        this.openItemHyperLink.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("openItemHyperLink.Properties.Mask.ShowPlaceHolders")));
        this.openItemHyperLink.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("openItemHyperLink.Properties.Mask.UseMaskAsDisplayFormat")));
        this.openItemHyperLink.Properties.NullValuePrompt = resources.GetString("openItemHyperLink.Properties.NullValuePrompt");
        this.openItemHyperLink.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("openItemHyperLink.Properties.NullValuePromptShowForEmptyValue")));
        this.openItemHyperLink.Properties.ReadOnly = true;
        this.openItemHyperLink.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.openItemHyperLink_OpenLink);
        // 
        // CmdOpen
        // 
        resources.ApplyResources(this.CmdOpen, "CmdOpen");
        this.CmdOpen.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CmdOpen.Appearance.Font")));
        this.CmdOpen.Appearance.FontSizeDelta = ((int)(resources.GetObject("CmdOpen.Appearance.FontSizeDelta")));
        this.CmdOpen.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("CmdOpen.Appearance.FontStyleDelta")));
        this.CmdOpen.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("CmdOpen.Appearance.GradientMode")));
        this.CmdOpen.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("CmdOpen.Appearance.Image")));
        this.CmdOpen.Appearance.Options.UseFont = true;
        this.CmdOpen.Name = "CmdOpen";
        this.CmdOpen.WantDrawFocusRectangle = true;
        this.CmdOpen.Click += new System.EventHandler(this.CmdOpen_Click);
        // 
        // restoreBackgroundWorker
        // 
        this.restoreBackgroundWorker.WorkerReportsProgress = true;
        this.restoreBackgroundWorker.WorkerSupportsCancellation = true;
        this.restoreBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.restoreBackgroundWorker_DoWork);
        this.restoreBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.restoreBackgroundWorker_ProgressChanged);
        this.restoreBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.restoreBackgroundWorker_RunWorkerCompleted);
        // 
        // fillFilesListBackgroundWorker
        // 
        this.fillFilesListBackgroundWorker.WorkerReportsProgress = true;
        this.fillFilesListBackgroundWorker.WorkerSupportsCancellation = true;
        this.fillFilesListBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.fillFilesListBackgroundWorker_DoWork);
        this.fillFilesListBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.fillFilesListBackgroundWorker_ProgressChanged);
        this.fillFilesListBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.fillFilesListBackgroundWorker_RunWorkerCompleted);
        // 
        // barDockControl13
        // 
        resources.ApplyResources(this.barDockControl13, "barDockControl13");
        this.barDockControl13.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl13.Appearance.FontSizeDelta")));
        this.barDockControl13.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl13.Appearance.FontStyleDelta")));
        this.barDockControl13.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl13.Appearance.GradientMode")));
        this.barDockControl13.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl13.Appearance.Image")));
        this.barDockControl13.CausesValidation = false;
        // 
        // barDockControl14
        // 
        resources.ApplyResources(this.barDockControl14, "barDockControl14");
        this.barDockControl14.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl14.Appearance.FontSizeDelta")));
        this.barDockControl14.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl14.Appearance.FontStyleDelta")));
        this.barDockControl14.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl14.Appearance.GradientMode")));
        this.barDockControl14.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl14.Appearance.Image")));
        this.barDockControl14.CausesValidation = false;
        // 
        // barDockControl15
        // 
        resources.ApplyResources(this.barDockControl15, "barDockControl15");
        this.barDockControl15.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl15.Appearance.FontSizeDelta")));
        this.barDockControl15.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl15.Appearance.FontStyleDelta")));
        this.barDockControl15.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl15.Appearance.GradientMode")));
        this.barDockControl15.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl15.Appearance.Image")));
        this.barDockControl15.CausesValidation = false;
        // 
        // barDockControl16
        // 
        resources.ApplyResources(this.barDockControl16, "barDockControl16");
        this.barDockControl16.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl16.Appearance.FontSizeDelta")));
        this.barDockControl16.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl16.Appearance.FontStyleDelta")));
        this.barDockControl16.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl16.Appearance.GradientMode")));
        this.barDockControl16.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl16.Appearance.Image")));
        this.barDockControl16.CausesValidation = false;
        // 
        // barDockControl17
        // 
        resources.ApplyResources(this.barDockControl17, "barDockControl17");
        this.barDockControl17.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl17.Appearance.FontSizeDelta")));
        this.barDockControl17.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl17.Appearance.FontStyleDelta")));
        this.barDockControl17.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl17.Appearance.GradientMode")));
        this.barDockControl17.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl17.Appearance.Image")));
        this.barDockControl17.CausesValidation = false;
        // 
        // barDockControl18
        // 
        resources.ApplyResources(this.barDockControl18, "barDockControl18");
        this.barDockControl18.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl18.Appearance.FontSizeDelta")));
        this.barDockControl18.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl18.Appearance.FontStyleDelta")));
        this.barDockControl18.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl18.Appearance.GradientMode")));
        this.barDockControl18.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl18.Appearance.Image")));
        this.barDockControl18.CausesValidation = false;
        // 
        // RestoreBackupSkinnedWizardForm
        // 
        resources.ApplyResources(this, "$this");
        this.toolTipController1.SetAllowHtmlText(this, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("$this.AllowHtmlText"))));
        this.Appearance.FontSizeDelta = ((int)(resources.GetObject("RestoreBackupSkinnedWizardForm.Appearance.FontSizeDelta")));
        this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("RestoreBackupSkinnedWizardForm.Appearance.FontStyleDelta")));
        this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("RestoreBackupSkinnedWizardForm.Appearance.GradientMode")));
        this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("RestoreBackupSkinnedWizardForm.Appearance.Image")));
        this.Appearance.Options.UseFont = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "RestoreBackupSkinnedWizardForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.toolTipController1.SetTitle(this, resources.GetString("$this.Title"));
        this.toolTipController1.SetToolTip(this, resources.GetString("$this.ToolTip"));
        this.toolTipController1.SetToolTipIconType(this, ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("$this.ToolTipIconType"))));
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RestoreBackupWizardForm_FormClosing);
        this.Load += new System.EventHandler(this.RestoreBackupWizardForm_Load);
        this.Shown += new System.EventHandler(this.RestoreBackupWizardForm_Shown);
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
        this.panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
        this.wizardControl.ResumeLayout(false);
        this.listLoadingWizardPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).EndInit();
        this.successWizardPage.ResumeLayout(false);
        this.successWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.warningsPictureBox.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
        this.processingWizardPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).EndInit();
        this.errorOccurredWizardPage.ResumeLayout(false);
        this.errorOccurredWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
        this.selectDestinationWizardPage.ResumeLayout(false);
        this.selectDestinationWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.NewFolderNameTextBox.Properties)).EndInit();
        this.welcomeWizardPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.filesGridControl)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.filesGridView)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.openItemHyperLink.Properties)).EndInit();
        this.ResumeLayout(false);
    }
}
