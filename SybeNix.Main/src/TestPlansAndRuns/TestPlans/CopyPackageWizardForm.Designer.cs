#nullable disable

namespace SybeNix.Main.TestPlansAndRuns.TestPlans;

partial class CopyPackageWizardForm
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
    private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit elementToArchiveNameTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl3;
    private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage;
    private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
    private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
    private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl6;
    private System.Windows.Forms.PictureBox pictureBox1;
    private DevExpress.XtraWizard.WizardPage progressWizardPage;
    private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarControl;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl progressLabel;
    private DevExpress.XtraWizard.WizardPage destinationNameWizardPage;
    private DevExpress.XtraWizard.WizardPage destinationWizardPage;
    private DevExpress.XtraWizard.WizardPage optionsWizardPage;
    private SybeNix.Main.TestPlansAndRuns.TestContainers.TestContainerSelectControl testContainerSelectControl;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
    private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private System.ComponentModel.BackgroundWorker progressBackgroundWorker;
    private DevExpress.Utils.Layout.TablePanel packageOptionsTablePanel;
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit newElementNameTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl7;
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit copyOnlyFailedTestCasesCheckBox;
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit endDateCheckBox;
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit startDateCheckBox;
    private ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit endDateEdit;
    private ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit startDateEdit;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyPackageWizardForm));
        wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
        welcomeWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
        elementToArchiveNameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
        optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
        optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
        detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
        successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
        labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        pictureBox1 = new System.Windows.Forms.PictureBox();
        progressWizardPage = new DevExpress.XtraWizard.WizardPage();
        progressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
        progressLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        destinationNameWizardPage = new DevExpress.XtraWizard.WizardPage();
        newElementNameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        labelControl7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        destinationWizardPage = new DevExpress.XtraWizard.WizardPage();
        testContainerSelectControl = CreatePackageSelector();
        optionsWizardPage = new DevExpress.XtraWizard.WizardPage();
        endDateCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        startDateCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        endDateEdit = new ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit();
        startDateEdit = new ExtendedControlsLibrary.Skinning.CustomDateEdit.MyDateEdit();
        copyOnlyFailedTestCasesCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
        panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        ((System.ComponentModel.ISupportInitialize)wizardControl).BeginInit();
        wizardControl.SuspendLayout();
        welcomeWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)elementToArchiveNameTextBox.Properties).BeginInit();
        errorOccurredWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).BeginInit();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).BeginInit();
        successWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
        progressWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)progressBarControl.Properties).BeginInit();
        destinationNameWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)newElementNameTextBox.Properties).BeginInit();
        destinationWizardPage.SuspendLayout();
        optionsWizardPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)endDateCheckBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)startDateCheckBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)endDateEdit.Properties.CalendarTimeProperties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)endDateEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)startDateEdit.Properties.CalendarTimeProperties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)startDateEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)copyOnlyFailedTestCasesCheckBox.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        SuspendLayout();
        // 
        // wizardControl
        // 
        wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
        wizardControl.AllowTransitionAnimation = false;
        wizardControl.Controls.Add(welcomeWizardPage);
        wizardControl.Controls.Add(errorOccurredWizardPage);
        wizardControl.Controls.Add(successWizardPage);
        wizardControl.Controls.Add(progressWizardPage);
        wizardControl.Controls.Add(destinationNameWizardPage);
        wizardControl.Controls.Add(destinationWizardPage);
        wizardControl.Controls.Add(optionsWizardPage);
        resources.ApplyResources(wizardControl, "wizardControl");
        wizardControl.Name = "wizardControl";
        wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] { welcomeWizardPage, destinationNameWizardPage, destinationWizardPage, optionsWizardPage, progressWizardPage, errorOccurredWizardPage, successWizardPage });
        wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
        wizardControl.SelectedPageChanged += wizardControl_SelectedPageChanged;
        wizardControl.CancelClick += wizardControl_CancelClick;
        wizardControl.FinishClick += wizardControl_FinishClick;
        wizardControl.NextClick += wizardControl_NextClick;
        wizardControl.PrevClick += wizardControl_PrevClick;
        wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
        // 
        // welcomeWizardPage
        // 
        welcomeWizardPage.Controls.Add(elementToArchiveNameTextBox);
        welcomeWizardPage.Controls.Add(labelControl3);
        welcomeWizardPage.Name = "welcomeWizardPage";
        resources.ApplyResources(welcomeWizardPage, "welcomeWizardPage");
        // 
        // elementToArchiveNameTextBox
        // 
        resources.ApplyResources(elementToArchiveNameTextBox, "elementToArchiveNameTextBox");
        elementToArchiveNameTextBox.Bold = false;
        elementToArchiveNameTextBox.Name = "elementToArchiveNameTextBox";
        elementToArchiveNameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("elementToArchiveNameTextBox.Properties.Appearance.Font")));
        elementToArchiveNameTextBox.Properties.Appearance.Options.UseFont = true;
        elementToArchiveNameTextBox.Properties.NullValuePrompt = resources.GetString("elementToArchiveNameTextBox.Properties.NullValuePrompt");
        elementToArchiveNameTextBox.Properties.ReadOnly = true;
        // 
        // labelControl3
        // 
        labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
        resources.ApplyResources(labelControl3, "labelControl3");
        labelControl3.Name = "labelControl3";
        // 
        // errorOccurredWizardPage
        // 
        errorOccurredWizardPage.Controls.Add(optionsButton);
        errorOccurredWizardPage.Controls.Add(errorTextMemoEdit);
        errorOccurredWizardPage.Name = "errorOccurredWizardPage";
        resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
        // 
        // optionsButton
        // 
        resources.ApplyResources(optionsButton, "optionsButton");
        optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
        optionsButton.Appearance.Options.UseFont = true;
        optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
        optionsButton.DropDownControl = optionsPopupMenu;
        optionsButton.ImageOptions.Image = null;
        optionsButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
        optionsButton.Name = "optionsButton";
        // 
        // optionsPopupMenu
        // 
        optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(detailedErrorsButton) });
        optionsPopupMenu.Manager = barManager;
        optionsPopupMenu.Name = "optionsPopupMenu";
        // 
        // detailedErrorsButton
        // 
        resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
        detailedErrorsButton.Id = 0;
        detailedErrorsButton.ImageIndex = 1;
        detailedErrorsButton.Name = "detailedErrorsButton";
        detailedErrorsButton.ItemClick += detailedErrorsButton_ItemClick;
        // 
        // barManager
        // 
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { detailedErrorsButton });
        barManager.MaxItemId = 5;
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        // 
        // errorTextMemoEdit
        // 
        resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
        errorTextMemoEdit.Name = "errorTextMemoEdit";
        errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
        errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
        errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
        // 
        // successWizardPage
        // 
        successWizardPage.Controls.Add(labelControl6);
        successWizardPage.Controls.Add(pictureBox1);
        successWizardPage.Name = "successWizardPage";
        resources.ApplyResources(successWizardPage, "successWizardPage");
        // 
        // labelControl6
        // 
        resources.ApplyResources(labelControl6, "labelControl6");
        labelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl6.Appearance.Font")));
        labelControl6.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        labelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        labelControl6.Name = "labelControl6";
        // 
        // pictureBox1
        // 
        resources.ApplyResources(pictureBox1, "pictureBox1");
        pictureBox1.BackColor = System.Drawing.Color.Transparent;
        pictureBox1.Name = "pictureBox1";
        pictureBox1.TabStop = false;
        // 
        // progressWizardPage
        // 
        progressWizardPage.Controls.Add(progressBarControl);
        progressWizardPage.Controls.Add(progressLabel);
        progressWizardPage.Name = "progressWizardPage";
        resources.ApplyResources(progressWizardPage, "progressWizardPage");
        // 
        // progressBarControl
        // 
        resources.ApplyResources(progressBarControl, "progressBarControl");
        progressBarControl.Name = "progressBarControl";
        // 
        // progressLabel
        // 
        progressLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("progressLabel.Appearance.Font")));
        resources.ApplyResources(progressLabel, "progressLabel");
        progressLabel.Name = "progressLabel";
        // 
        // destinationNameWizardPage
        // 
        destinationNameWizardPage.Controls.Add(newElementNameTextBox);
        destinationNameWizardPage.Controls.Add(labelControl7);
        destinationNameWizardPage.Name = "destinationNameWizardPage";
        resources.ApplyResources(destinationNameWizardPage, "destinationNameWizardPage");
        // 
        // newElementNameTextBox
        // 
        resources.ApplyResources(newElementNameTextBox, "newElementNameTextBox");
        newElementNameTextBox.Bold = false;
        newElementNameTextBox.Name = "newElementNameTextBox";
        newElementNameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("newElementNameTextBox.Properties.Appearance.Font")));
        newElementNameTextBox.Properties.Appearance.Options.UseFont = true;
        newElementNameTextBox.Properties.NullValuePrompt = resources.GetString("newElementNameTextBox.Properties.NullValuePrompt");
        newElementNameTextBox.EditValueChanged += newElementNameTextBox_EditValueChanged;
        // 
        // labelControl7
        // 
        labelControl7.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl7.Appearance.Font")));
        resources.ApplyResources(labelControl7, "labelControl7");
        labelControl7.Name = "labelControl7";
        // 
        // destinationWizardPage
        // 
        destinationWizardPage.Controls.Add(testContainerSelectControl);
        destinationWizardPage.Name = "destinationWizardPage";
        resources.ApplyResources(destinationWizardPage, "destinationWizardPage");
        // 
        // testContainerSelectControl
        // 
        testContainerSelectControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("testContainerSelectControl.Appearance.BackColor")));
        testContainerSelectControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testContainerSelectControl.Appearance.Font")));
        testContainerSelectControl.Appearance.Options.UseBackColor = true;
        testContainerSelectControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(testContainerSelectControl, "testContainerSelectControl");
        testContainerSelectControl.Name = "testContainerSelectControl";
        testContainerSelectControl.ShowProjectRootNode = true;
        testContainerSelectControl.CheckChanged += testContainerSelectControl_CheckChanged;
        // 
        // optionsWizardPage
        // 
        optionsWizardPage.Controls.Add(endDateCheckBox);
        optionsWizardPage.Controls.Add(startDateCheckBox);
        optionsWizardPage.Controls.Add(endDateEdit);
        optionsWizardPage.Controls.Add(startDateEdit);
        optionsWizardPage.Controls.Add(copyOnlyFailedTestCasesCheckBox);
        optionsWizardPage.Name = "optionsWizardPage";
        resources.ApplyResources(optionsWizardPage, "optionsWizardPage");
        // 
        // endDateCheckBox
        // 
        resources.ApplyResources(endDateCheckBox, "endDateCheckBox");
        endDateCheckBox.Name = "endDateCheckBox";
        endDateCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("endDateCheckBox.Properties.Appearance.Font")));
        endDateCheckBox.Properties.Appearance.Options.UseFont = true;
        endDateCheckBox.Properties.AutoWidth = true;
        endDateCheckBox.Properties.Caption = resources.GetString("endDateCheckBox.Properties.Caption");
        endDateCheckBox.CheckedChanged += endDateCheckBox_CheckedChanged;
        // 
        // startDateCheckBox
        // 
        resources.ApplyResources(startDateCheckBox, "startDateCheckBox");
        startDateCheckBox.MenuManager = barManager;
        startDateCheckBox.Name = "startDateCheckBox";
        startDateCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("startDateCheckBox.Properties.Appearance.Font")));
        startDateCheckBox.Properties.Appearance.Options.UseFont = true;
        startDateCheckBox.Properties.AutoWidth = true;
        startDateCheckBox.Properties.Caption = resources.GetString("startDateCheckBox.Properties.Caption");
        startDateCheckBox.CheckedChanged += startDateCheckBox_CheckedChanged;
        // 
        // endDateEdit
        // 
        resources.ApplyResources(endDateEdit, "endDateEdit");
        endDateEdit.Name = "endDateEdit";
        endDateEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("endDateEdit.Properties.Appearance.Font")));
        endDateEdit.Properties.Appearance.Options.UseFont = true;
        endDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("endDateEdit.Properties.Buttons")) });
        endDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
        endDateEdit.EditValueChanged += endDateEdit_EditValueChanged;
        // 
        // startDateEdit
        // 
        resources.ApplyResources(startDateEdit, "startDateEdit");
        startDateEdit.MenuManager = barManager;
        startDateEdit.Name = "startDateEdit";
        startDateEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("startDateEdit.Properties.Appearance.Font")));
        startDateEdit.Properties.Appearance.Options.UseFont = true;
        startDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("startDateEdit.Properties.Buttons")) });
        startDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
        startDateEdit.EditValueChanged += startDateEdit_EditValueChanged;
        // 
        // copyOnlyFailedTestCasesCheckBox
        // 
        resources.ApplyResources(copyOnlyFailedTestCasesCheckBox, "copyOnlyFailedTestCasesCheckBox");
        copyOnlyFailedTestCasesCheckBox.MenuManager = barManager;
        copyOnlyFailedTestCasesCheckBox.Name = "copyOnlyFailedTestCasesCheckBox";
        copyOnlyFailedTestCasesCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("copyOnlyFailedTestCasesCheckBox.Properties.Appearance.Font")));
        copyOnlyFailedTestCasesCheckBox.Properties.Appearance.Options.UseFont = true;
        copyOnlyFailedTestCasesCheckBox.Properties.AutoWidth = true;
        copyOnlyFailedTestCasesCheckBox.Properties.Caption = resources.GetString("copyOnlyFailedTestCasesCheckBox.Properties.Caption");
        copyOnlyFailedTestCasesCheckBox.CheckedChanged += copyOnlyFailedTestCasesCheckBox_CheckedChanged;
        // 
        // progressBackgroundWorker
        // 
        progressBackgroundWorker.WorkerReportsProgress = true;
        progressBackgroundWorker.WorkerSupportsCancellation = true;
        progressBackgroundWorker.DoWork += progressBackgroundWorker_DoWork;
        progressBackgroundWorker.ProgressChanged += progressBackgroundWorker_ProgressChanged;
        progressBackgroundWorker.RunWorkerCompleted += progressBackgroundWorker_RunWorkerCompleted;
        // 
        // panelControl1
        // 
        panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
        panelControl1.Appearance.Options.UseBackColor = true;
        panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelControl1.Controls.Add(wizardControl);
        resources.ApplyResources(panelControl1, "panelControl1");
        panelControl1.Name = "panelControl1";
        // 
        // CopyPackageWizardForm
        // 
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        resources.ApplyResources(this, "$this");
        Controls.Add(panelControl1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CopyPackageWizardForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += CopyPackageWizardForm_FormClosing;
        Load += CopyPackageWizardForm_Load;
        ((System.ComponentModel.ISupportInitialize)wizardControl).EndInit();
        wizardControl.ResumeLayout(false);
        welcomeWizardPage.ResumeLayout(false);
        welcomeWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)elementToArchiveNameTextBox.Properties).EndInit();
        errorOccurredWizardPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).EndInit();
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).EndInit();
        successWizardPage.ResumeLayout(false);
        successWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
        progressWizardPage.ResumeLayout(false);
        progressWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)progressBarControl.Properties).EndInit();
        destinationNameWizardPage.ResumeLayout(false);
        destinationNameWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)newElementNameTextBox.Properties).EndInit();
        destinationWizardPage.ResumeLayout(false);
        optionsWizardPage.ResumeLayout(false);
        optionsWizardPage.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)endDateCheckBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)startDateCheckBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)endDateEdit.Properties.CalendarTimeProperties).EndInit();
        ((System.ComponentModel.ISupportInitialize)endDateEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)startDateEdit.Properties.CalendarTimeProperties).EndInit();
        ((System.ComponentModel.ISupportInitialize)startDateEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)copyOnlyFailedTestCasesCheckBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
