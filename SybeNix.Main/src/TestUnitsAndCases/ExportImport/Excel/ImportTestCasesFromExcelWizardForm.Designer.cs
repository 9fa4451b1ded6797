#pragma warning disable 1591

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
    partial class ImportTestCasesFromExcelWizardForm
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportTestCasesFromExcelWizardForm));
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            sourceSelectWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            buttonExpandCollapseImportSettings = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonNoImportSettings = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonBrowseImportSettings = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            importSettingsFileTextEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            buttonBrowseForFile = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            sourceFilePathTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            myLabelControl9 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl14 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            pictureBox2 = new System.Windows.Forms.PictureBox();
            labelSuccessCount = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            processingWizardPage = new DevExpress.XtraWizard.WizardPage();
            progressBarMarquee = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            statusLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
            detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            underylingExceptionButton = new DevExpress.XtraBars.BarButtonItem();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            fieldAssociationsWizardPage = new DevExpress.XtraWizard.WizardPage();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            groupControl1 = new ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl();
            associationsTreeView = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
            treeListColumnSource = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumnDestination = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            groupControl2 = new ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl();
            associationOptionsPanel = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            htmlEncodeTextCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            associationsFormatHtmlMultiLineCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            detectUrlsCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            associationsTrimWhiteSpacesCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            sourceTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            sourceFieldsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            sourceFieldsTreeView = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
            treeListColumn5 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            sourceMacrosTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            sourceMacrosTreeView = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
            treeListColumn6 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            sourceTextTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            sourceTextTextEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            destinationTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            destinationFieldsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            destinationFieldsTreeView = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
            treeListColumn4 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            destinationQuickRowsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            quickGroupFieldComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            myLabelControl8 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            quickStyleFieldTreeListControl = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
            treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            destinationAttributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            attributeTypeComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            attributeNameComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            labelControl12 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl11 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            myPanelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            buttonRemove = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonConnect = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            destinationWizardPage = new DevExpress.XtraWizard.WizardPage();
            testCasesNameSuffixTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            testCasesNamePrefixTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            parentTestSuitTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            labelControl9 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl8 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            tableSelectionWizardPage = new DevExpress.XtraWizard.WizardPage();
            groupControl3 = new ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl();
            rowCountControl = new ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit();
            columnCountControl = new ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit();
            startColumnIndexControl = new ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit();
            startRowIndexControl = new ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit();
            firstRowContainsHeadlineCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            myLabelControl7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            myLabelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            myLabelControl5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            myLabelControl4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            myLabelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            myLabelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            tableListView = new ExtendedControlsLibrary.Skinning.CustomListBox.MyListBoxControl();
            rangeRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            tableRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            previewGrid = new System.Windows.Forms.DataGridView();
            updatePreviewTimer = new System.Windows.Forms.Timer(components);
            importBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)wizardControl).BeginInit();
            wizardControl.SuspendLayout();
            sourceSelectWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)importSettingsFileTextEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)sourceFilePathTextBox.Properties).BeginInit();
            successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
            processingWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)progressBarMarquee.Properties).BeginInit();
            errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).BeginInit();
            fieldAssociationsWizardPage.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)associationsTreeView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)groupControl2).BeginInit();
            groupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)associationOptionsPanel).BeginInit();
            associationOptionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)htmlEncodeTextCheckBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)associationsFormatHtmlMultiLineCheckBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)detectUrlsCheckBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)associationsTrimWhiteSpacesCheckBox.Properties).BeginInit();
            tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)sourceTabControl).BeginInit();
            sourceTabControl.SuspendLayout();
            sourceFieldsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)sourceFieldsTreeView).BeginInit();
            sourceMacrosTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)sourceMacrosTreeView).BeginInit();
            sourceTextTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)sourceTextTextEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)destinationTabControl).BeginInit();
            destinationTabControl.SuspendLayout();
            destinationFieldsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)destinationFieldsTreeView).BeginInit();
            destinationQuickRowsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)quickGroupFieldComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)quickStyleFieldTreeListControl).BeginInit();
            destinationAttributesTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)attributeTypeComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)attributeNameComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)myPanelControl1).BeginInit();
            myPanelControl1.SuspendLayout();
            destinationWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)testCasesNameSuffixTextBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)testCasesNamePrefixTextBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)parentTestSuitTextBox.Properties).BeginInit();
            tableSelectionWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl3).BeginInit();
            groupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)rowCountControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)columnCountControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)startColumnIndexControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)startRowIndexControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)firstRowContainsHeadlineCheckBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tableListView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)rangeRadioButton.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tableRadioButton.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)previewGrid).BeginInit();
            SuspendLayout();
            // 
            // panelControl1
            // 
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
            panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
            panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
            panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(wizardControl);
            panelControl1.Name = "panelControl1";
            // 
            // wizardControl
            // 
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            wizardControl.AllowTransitionAnimation = false;
            wizardControl.Controls.Add(sourceSelectWizardPage);
            wizardControl.Controls.Add(successWizardPage);
            wizardControl.Controls.Add(processingWizardPage);
            wizardControl.Controls.Add(errorOccurredWizardPage);
            wizardControl.Controls.Add(fieldAssociationsWizardPage);
            wizardControl.Controls.Add(destinationWizardPage);
            wizardControl.Controls.Add(tableSelectionWizardPage);
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] { sourceSelectWizardPage, tableSelectionWizardPage, fieldAssociationsWizardPage, destinationWizardPage, processingWizardPage, errorOccurredWizardPage, successWizardPage });
            wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            wizardControl.SelectedPageChanged += wizardControl_SelectedPageChanged;
            wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
            wizardControl.CancelClick += wizardControl_CancelClick;
            wizardControl.FinishClick += wizardControl_FinishButtonClick;
            wizardControl.NextClick += wizardControl_NextClick;
            wizardControl.PrevClick += wizardControl_PrevClick;
            wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
            // 
            // sourceSelectWizardPage
            // 
            resources.ApplyResources(sourceSelectWizardPage, "sourceSelectWizardPage");
            sourceSelectWizardPage.Controls.Add(buttonExpandCollapseImportSettings);
            sourceSelectWizardPage.Controls.Add(buttonNoImportSettings);
            sourceSelectWizardPage.Controls.Add(buttonBrowseImportSettings);
            sourceSelectWizardPage.Controls.Add(importSettingsFileTextEdit);
            sourceSelectWizardPage.Controls.Add(buttonBrowseForFile);
            sourceSelectWizardPage.Controls.Add(sourceFilePathTextBox);
            sourceSelectWizardPage.Controls.Add(myLabelControl9);
            sourceSelectWizardPage.Controls.Add(labelControl14);
            sourceSelectWizardPage.Name = "sourceSelectWizardPage";
            // 
            // buttonExpandCollapseImportSettings
            // 
            resources.ApplyResources(buttonExpandCollapseImportSettings, "buttonExpandCollapseImportSettings");
            buttonExpandCollapseImportSettings.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonExpandCollapseImportSettings.Appearance.Font")));
            buttonExpandCollapseImportSettings.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonExpandCollapseImportSettings.Appearance.FontSizeDelta")));
            buttonExpandCollapseImportSettings.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonExpandCollapseImportSettings.Appearance.FontStyleDelta")));
            buttonExpandCollapseImportSettings.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonExpandCollapseImportSettings.Appearance.GradientMode")));
            buttonExpandCollapseImportSettings.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonExpandCollapseImportSettings.Appearance.Image")));
            buttonExpandCollapseImportSettings.Appearance.Options.UseFont = true;
            buttonExpandCollapseImportSettings.Name = "buttonExpandCollapseImportSettings";
            buttonExpandCollapseImportSettings.WantDrawFocusRectangle = true;
            buttonExpandCollapseImportSettings.Click += buttonExpandCollapseImportSettings_Click;
            // 
            // buttonNoImportSettings
            // 
            resources.ApplyResources(buttonNoImportSettings, "buttonNoImportSettings");
            buttonNoImportSettings.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNoImportSettings.Appearance.Font")));
            buttonNoImportSettings.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonNoImportSettings.Appearance.FontSizeDelta")));
            buttonNoImportSettings.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonNoImportSettings.Appearance.FontStyleDelta")));
            buttonNoImportSettings.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonNoImportSettings.Appearance.GradientMode")));
            buttonNoImportSettings.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonNoImportSettings.Appearance.Image")));
            buttonNoImportSettings.Appearance.Options.UseFont = true;
            buttonNoImportSettings.Name = "buttonNoImportSettings";
            buttonNoImportSettings.WantDrawFocusRectangle = true;
            buttonNoImportSettings.Click += buttonNoImportSettings_Click;
            // 
            // buttonBrowseImportSettings
            // 
            resources.ApplyResources(buttonBrowseImportSettings, "buttonBrowseImportSettings");
            buttonBrowseImportSettings.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonBrowseImportSettings.Appearance.Font")));
            buttonBrowseImportSettings.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonBrowseImportSettings.Appearance.FontSizeDelta")));
            buttonBrowseImportSettings.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonBrowseImportSettings.Appearance.FontStyleDelta")));
            buttonBrowseImportSettings.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonBrowseImportSettings.Appearance.GradientMode")));
            buttonBrowseImportSettings.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseImportSettings.Appearance.Image")));
            buttonBrowseImportSettings.Appearance.Options.UseFont = true;
            buttonBrowseImportSettings.Name = "buttonBrowseImportSettings";
            buttonBrowseImportSettings.WantDrawFocusRectangle = true;
            buttonBrowseImportSettings.Click += buttonBrowseImportSettings_Click;
            // 
            // importSettingsFileTextEdit
            // 
            resources.ApplyResources(importSettingsFileTextEdit, "importSettingsFileTextEdit");
            importSettingsFileTextEdit.Name = "importSettingsFileTextEdit";
            importSettingsFileTextEdit.Properties.AccessibleDescription = resources.GetString("importSettingsFileTextEdit.Properties.AccessibleDescription");
            importSettingsFileTextEdit.Properties.AccessibleName = resources.GetString("importSettingsFileTextEdit.Properties.AccessibleName");
            importSettingsFileTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("importSettingsFileTextEdit.Properties.Appearance.Font")));
            importSettingsFileTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("importSettingsFileTextEdit.Properties.Appearance.FontSizeDelta")));
            importSettingsFileTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("importSettingsFileTextEdit.Properties.Appearance.FontStyleDelta")));
            importSettingsFileTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("importSettingsFileTextEdit.Properties.Appearance.GradientMode")));
            importSettingsFileTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("importSettingsFileTextEdit.Properties.Appearance.Image")));
            importSettingsFileTextEdit.Properties.Appearance.Options.UseFont = true;
            importSettingsFileTextEdit.Properties.NullValuePrompt = resources.GetString("importSettingsFileTextEdit.Properties.NullValuePrompt");
            importSettingsFileTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("importSettingsFileTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            importSettingsFileTextEdit.Properties.ReadOnly = true;
            importSettingsFileTextEdit.EditValueChanged += sourceFilePathTextBox_EditValueChanged;
            // 
            // buttonBrowseForFile
            // 
            resources.ApplyResources(buttonBrowseForFile, "buttonBrowseForFile");
            buttonBrowseForFile.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonBrowseForFile.Appearance.Font")));
            buttonBrowseForFile.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonBrowseForFile.Appearance.FontSizeDelta")));
            buttonBrowseForFile.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonBrowseForFile.Appearance.FontStyleDelta")));
            buttonBrowseForFile.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonBrowseForFile.Appearance.GradientMode")));
            buttonBrowseForFile.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseForFile.Appearance.Image")));
            buttonBrowseForFile.Appearance.Options.UseFont = true;
            buttonBrowseForFile.Name = "buttonBrowseForFile";
            buttonBrowseForFile.WantDrawFocusRectangle = true;
            buttonBrowseForFile.Click += buttonBrowseForFile_Click;
            // 
            // sourceFilePathTextBox
            // 
            resources.ApplyResources(sourceFilePathTextBox, "sourceFilePathTextBox");
            sourceFilePathTextBox.Name = "sourceFilePathTextBox";
            sourceFilePathTextBox.Properties.AccessibleDescription = resources.GetString("sourceFilePathTextBox.Properties.AccessibleDescription");
            sourceFilePathTextBox.Properties.AccessibleName = resources.GetString("sourceFilePathTextBox.Properties.AccessibleName");
            sourceFilePathTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.Font")));
            sourceFilePathTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.FontSizeDelta")));
            sourceFilePathTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.FontStyleDelta")));
            sourceFilePathTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.GradientMode")));
            sourceFilePathTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("sourceFilePathTextBox.Properties.Appearance.Image")));
            sourceFilePathTextBox.Properties.Appearance.Options.UseFont = true;
            sourceFilePathTextBox.Properties.NullValuePrompt = resources.GetString("sourceFilePathTextBox.Properties.NullValuePrompt");
            sourceFilePathTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("sourceFilePathTextBox.Properties.NullValuePromptShowForEmptyValue")));
            sourceFilePathTextBox.Properties.ReadOnly = true;
            sourceFilePathTextBox.EditValueChanged += sourceFilePathTextBox_EditValueChanged;
            // 
            // myLabelControl9
            // 
            resources.ApplyResources(myLabelControl9, "myLabelControl9");
            myLabelControl9.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl9.Appearance.Font")));
            myLabelControl9.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl9.Appearance.FontSizeDelta")));
            myLabelControl9.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl9.Appearance.FontStyleDelta")));
            myLabelControl9.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl9.Appearance.GradientMode")));
            myLabelControl9.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl9.Appearance.Image")));
            myLabelControl9.Appearance.Options.UseFont = true;
            myLabelControl9.Appearance.Options.UseTextOptions = true;
            myLabelControl9.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            myLabelControl9.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            myLabelControl9.Name = "myLabelControl9";
            myLabelControl9.Click += myLabelControl9_Click;
            // 
            // labelControl14
            // 
            resources.ApplyResources(labelControl14, "labelControl14");
            labelControl14.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl14.Appearance.Font")));
            labelControl14.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl14.Appearance.FontSizeDelta")));
            labelControl14.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl14.Appearance.FontStyleDelta")));
            labelControl14.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl14.Appearance.GradientMode")));
            labelControl14.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl14.Appearance.Image")));
            labelControl14.Appearance.Options.UseFont = true;
            labelControl14.Appearance.Options.UseTextOptions = true;
            labelControl14.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            labelControl14.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            labelControl14.Name = "labelControl14";
            // 
            // successWizardPage
            // 
            resources.ApplyResources(successWizardPage, "successWizardPage");
            successWizardPage.Controls.Add(pictureBox2);
            successWizardPage.Controls.Add(labelSuccessCount);
            successWizardPage.Name = "successWizardPage";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(pictureBox2, "pictureBox2");
            pictureBox2.BackColor = System.Drawing.Color.Transparent;
            pictureBox2.Name = "pictureBox2";
            pictureBox2.TabStop = false;
            // 
            // labelSuccessCount
            // 
            resources.ApplyResources(labelSuccessCount, "labelSuccessCount");
            labelSuccessCount.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelSuccessCount.Appearance.Font")));
            labelSuccessCount.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelSuccessCount.Appearance.FontSizeDelta")));
            labelSuccessCount.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelSuccessCount.Appearance.FontStyleDelta")));
            labelSuccessCount.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelSuccessCount.Appearance.GradientMode")));
            labelSuccessCount.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelSuccessCount.Appearance.Image")));
            labelSuccessCount.Appearance.Options.UseFont = true;
            labelSuccessCount.Appearance.Options.UseTextOptions = true;
            labelSuccessCount.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelSuccessCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            labelSuccessCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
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
            progressBarMarquee.Properties.AccessibleDescription = resources.GetString("progressBarMarquee.Properties.AccessibleDescription");
            progressBarMarquee.Properties.AccessibleName = resources.GetString("progressBarMarquee.Properties.AccessibleName");
            progressBarMarquee.Properties.AutoHeight = ((bool)(resources.GetObject("progressBarMarquee.Properties.AutoHeight")));
            // 
            // statusLabel
            // 
            resources.ApplyResources(statusLabel, "statusLabel");
            statusLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("statusLabel.Appearance.Font")));
            statusLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("statusLabel.Appearance.FontSizeDelta")));
            statusLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("statusLabel.Appearance.FontStyleDelta")));
            statusLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("statusLabel.Appearance.GradientMode")));
            statusLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("statusLabel.Appearance.Image")));
            statusLabel.Appearance.Options.UseFont = true;
            statusLabel.Appearance.Options.UseTextOptions = true;
            statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            statusLabel.Name = "statusLabel";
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
            errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            // 
            // optionsButton
            // 
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Appearance.Font")));
            optionsButton.Appearance.FontSizeDelta = ((int)(resources.GetObject("optionsButton.Appearance.FontSizeDelta")));
            optionsButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("optionsButton.Appearance.FontStyleDelta")));
            optionsButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("optionsButton.Appearance.GradientMode")));
            optionsButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("optionsButton.Appearance.Image")));
            optionsButton.Appearance.Options.UseFont = true;
            optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            optionsButton.DropDownControl = optionsPopupMenu;
            optionsButton.ImageOptions.Image = null;
            optionsButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(detailedErrorsButton), new DevExpress.XtraBars.LinkPersistInfo(underylingExceptionButton) });
            optionsPopupMenu.Manager = barManager;
            optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta = ((int)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta")));
            optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta")));
            optionsPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode")));
            optionsPopupMenu.MenuAppearance.HeaderItemAppearance.Image = ((System.Drawing.Image)(resources.GetObject("optionsPopupMenu.MenuAppearance.HeaderItemAppearance.Image")));
            optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // detailedErrorsButton
            // 
            resources.ApplyResources(detailedErrorsButton, "detailedErrorsButton");
            detailedErrorsButton.Id = 0;
            detailedErrorsButton.ImageOptions.ImageIndex = 1;
            detailedErrorsButton.Name = "detailedErrorsButton";
            detailedErrorsButton.ItemClick += detailedErrorsButton_ItemClick;
            // 
            // underylingExceptionButton
            // 
            resources.ApplyResources(underylingExceptionButton, "underylingExceptionButton");
            underylingExceptionButton.Id = 1;
            underylingExceptionButton.ImageOptions.ImageIndex = 0;
            underylingExceptionButton.Name = "underylingExceptionButton";
            underylingExceptionButton.ItemClick += underylingExceptionButton_ItemClick;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControl1);
            barManager.DockControls.Add(barDockControl2);
            barManager.DockControls.Add(barDockControl3);
            barManager.DockControls.Add(barDockControl4);
            barManager.Form = errorOccurredWizardPage;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { detailedErrorsButton, underylingExceptionButton });
            barManager.MaxItemId = 5;
            // 
            // barDockControl1
            // 
            resources.ApplyResources(barDockControl1, "barDockControl1");
            barDockControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl1.Appearance.FontSizeDelta")));
            barDockControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl1.Appearance.FontStyleDelta")));
            barDockControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl1.Appearance.GradientMode")));
            barDockControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl1.Appearance.Image")));
            barDockControl1.CausesValidation = false;
            barDockControl1.Manager = barManager;
            // 
            // barDockControl2
            // 
            resources.ApplyResources(barDockControl2, "barDockControl2");
            barDockControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl2.Appearance.FontSizeDelta")));
            barDockControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl2.Appearance.FontStyleDelta")));
            barDockControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl2.Appearance.GradientMode")));
            barDockControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl2.Appearance.Image")));
            barDockControl2.CausesValidation = false;
            barDockControl2.Manager = barManager;
            // 
            // barDockControl3
            // 
            resources.ApplyResources(barDockControl3, "barDockControl3");
            barDockControl3.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl3.Appearance.FontSizeDelta")));
            barDockControl3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl3.Appearance.FontStyleDelta")));
            barDockControl3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl3.Appearance.GradientMode")));
            barDockControl3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl3.Appearance.Image")));
            barDockControl3.CausesValidation = false;
            barDockControl3.Manager = barManager;
            // 
            // barDockControl4
            // 
            resources.ApplyResources(barDockControl4, "barDockControl4");
            barDockControl4.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControl4.Appearance.FontSizeDelta")));
            barDockControl4.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControl4.Appearance.FontStyleDelta")));
            barDockControl4.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControl4.Appearance.GradientMode")));
            barDockControl4.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControl4.Appearance.Image")));
            barDockControl4.CausesValidation = false;
            barDockControl4.Manager = barManager;
            // 
            // errorTextMemoEdit
            // 
            resources.ApplyResources(errorTextMemoEdit, "errorTextMemoEdit");
            errorTextMemoEdit.Name = "errorTextMemoEdit";
            errorTextMemoEdit.Properties.AccessibleDescription = resources.GetString("errorTextMemoEdit.Properties.AccessibleDescription");
            errorTextMemoEdit.Properties.AccessibleName = resources.GetString("errorTextMemoEdit.Properties.AccessibleName");
            errorTextMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font")));
            errorTextMemoEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.FontSizeDelta")));
            errorTextMemoEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.FontStyleDelta")));
            errorTextMemoEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.GradientMode")));
            errorTextMemoEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("errorTextMemoEdit.Properties.Appearance.Image")));
            errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            errorTextMemoEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("errorTextMemoEdit.Properties.NullValuePromptShowForEmptyValue")));
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = null;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Manager = null;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = null;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = null;
            // 
            // fieldAssociationsWizardPage
            // 
            resources.ApplyResources(fieldAssociationsWizardPage, "fieldAssociationsWizardPage");
            fieldAssociationsWizardPage.Controls.Add(tableLayoutPanel1);
            fieldAssociationsWizardPage.Name = "fieldAssociationsWizardPage";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 2, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 0);
            tableLayoutPanel1.Controls.Add(myPanelControl1, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(groupControl1, 0, 0);
            InitializeComponentPart2();
            InitializeComponentPart3();
            InitializeComponentPart4();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing) components?.Dispose();
            base.Dispose(disposing);
        }

        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
        private DevExpress.XtraWizard.WelcomeWizardPage sourceSelectWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonExpandCollapseImportSettings;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNoImportSettings;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonBrowseImportSettings;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit importSettingsFileTextEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonBrowseForFile;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit sourceFilePathTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl9;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl14;
        private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
        private System.Windows.Forms.PictureBox pictureBox2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelSuccessCount;
        private DevExpress.XtraWizard.WizardPage processingWizardPage;
        private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarMarquee;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl statusLabel;
        private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
        private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
        private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
        private DevExpress.XtraBars.BarButtonItem underylingExceptionButton;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraWizard.WizardPage fieldAssociationsWizardPage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl groupControl1;
        private SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl associationsTreeView;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnSource;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnDestination;
        private ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl groupControl2;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl associationOptionsPanel;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit htmlEncodeTextCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit associationsFormatHtmlMultiLineCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit detectUrlsCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit associationsTrimWhiteSpacesCheckBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl sourceTabControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage sourceFieldsTabPage;
        private SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl sourceFieldsTreeView;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn5;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage sourceMacrosTabPage;
        private SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl sourceMacrosTreeView;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn6;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage sourceTextTabPage;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit sourceTextTextEdit;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl destinationTabControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage destinationFieldsTabPage;
        private SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl destinationFieldsTreeView;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn4;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage destinationQuickRowsTabPage;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit quickGroupFieldComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl8;
        private SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl quickStyleFieldTreeListControl;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage destinationAttributesTabPage;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit attributeTypeComboBox;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit attributeNameComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl12;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl11;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl myPanelControl1;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonRemove;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonConnect;
        private DevExpress.XtraWizard.WizardPage destinationWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit testCasesNameSuffixTextBox;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit testCasesNamePrefixTextBox;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit parentTestSuitTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl9;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl8;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl7;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl5;
        private DevExpress.XtraWizard.WizardPage tableSelectionWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomGroup.MyGroupControl groupControl3;
        private ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit rowCountControl;
        private ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit columnCountControl;
        private ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit startColumnIndexControl;
        private ExtendedControlsLibrary.Skinning.CustomSpinEdit.MySpinEdit startRowIndexControl;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit firstRowContainsHeadlineCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl7;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl6;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl5;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl4;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl3;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl2;
        private ExtendedControlsLibrary.Skinning.CustomListBox.MyListBoxControl tableListView;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit rangeRadioButton;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit tableRadioButton;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
        private System.Windows.Forms.DataGridView previewGrid;
        private System.Windows.Forms.Timer updatePreviewTimer;
        private System.ComponentModel.BackgroundWorker importBackgroundWorker;
    }
}

#pragma warning restore 1591
