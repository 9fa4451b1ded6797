/*
 * Builds the import wizard's controls, orders its nine pages and wires their events to handlers
 * elsewhere in the class.
 */
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    /// <summary>
    /// Gui, um Tickets eines Bugtrackers als Testfälle zu importieren
    /// </summary>
    public partial class ImportIssuesAsTestCasesFromBugTrackerWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// The order in Pages.AddRange, not the order of Controls.Add, sets the order the wizard
        /// steps through its pages.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportIssuesAsTestCasesFromBugTrackerWizardForm));
            wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            welcomeWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            buttonConfigureBugTracker = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            serverInfoTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            labelControl14 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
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
            labelSuccessCount = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            progressBarMarquee = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            statusLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            projectWizardPage = new DevExpress.XtraWizard.WizardPage();
            projectComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            labelControl13 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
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
            detectUrlsCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            associationsFormatHtmlMultiLineCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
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
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            buttonSetStandardAssociations = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonRemove = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonConnect = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            selectIssuesWizardPage = new DevExpress.XtraWizard.WizardPage();
            buttonIssueDetails = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            labelControl15 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            issuesTreeView = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
            treeListColumnID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumnType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumnTitle = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumnState = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            buttonInvertSelection = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonSelectNone = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonSelectAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            destinationWizardPage = new DevExpress.XtraWizard.WizardPage();
            importAttachmentsCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            testCasesNameSuffixTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            testCasesNamePrefixTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            parentTestSuitTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            labelControl9 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl8 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            queryWizardPage = new DevExpress.XtraWizard.WizardPage();
            filterKindTitleTextEdit = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            filterKindStoredQueryComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            filterKindTypeComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            filterKindManualQueryComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            filterKindStoredQueryCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            filterKindTitleCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            filterKindIDsCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            filterKindManualQueryCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            panelControl2 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            filterKindIDsTextEdit = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            ((System.ComponentModel.ISupportInitialize)wizardControl).BeginInit();
            wizardControl.SuspendLayout();
            welcomeWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)serverInfoTextBox.Properties).BeginInit();
            errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).BeginInit();
            successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            progressWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)progressBarMarquee.Properties).BeginInit();
            projectWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)projectComboBox.Properties).BeginInit();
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
            ((System.ComponentModel.ISupportInitialize)detectUrlsCheckBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)associationsFormatHtmlMultiLineCheckBox.Properties).BeginInit();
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
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            selectIssuesWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)issuesTreeView).BeginInit();
            destinationWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)importAttachmentsCheckEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)testCasesNameSuffixTextBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)testCasesNamePrefixTextBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)parentTestSuitTextBox.Properties).BeginInit();
            queryWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)filterKindTitleTextEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)filterKindTypeComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)filterKindManualQueryComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryCheckEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)filterKindTitleCheckEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)filterKindIDsCheckEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)filterKindManualQueryCheckEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl2).BeginInit();
            panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)filterKindIDsTextEdit.Properties).BeginInit();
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
            wizardControl.Controls.Add(projectWizardPage);
            wizardControl.Controls.Add(fieldAssociationsWizardPage);
            wizardControl.Controls.Add(selectIssuesWizardPage);
            wizardControl.Controls.Add(destinationWizardPage);
            wizardControl.Controls.Add(queryWizardPage);
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
                welcomeWizardPage,
                projectWizardPage,
                queryWizardPage,
                selectIssuesWizardPage,
                fieldAssociationsWizardPage,
                destinationWizardPage,
                progressWizardPage,
                errorOccurredWizardPage,
                successWizardPage});
            wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            wizardControl.SelectedPageChanged += wizardControl_SelectedPageChanged;
            wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
            wizardControl.CancelClick += wizardControl_CancelClick;
            wizardControl.NextClick += wizardControl_NextClick;
            wizardControl.PrevClick += wizardControl_PrevClick;
            wizardControl.CustomizeCommandButtons += wizardControl_CustomizeCommandButtons;
            // 
            // welcomeWizardPage
            // 
            welcomeWizardPage.Controls.Add(buttonConfigureBugTracker);
            welcomeWizardPage.Controls.Add(serverInfoTextBox);
            welcomeWizardPage.Controls.Add(labelControl14);
            welcomeWizardPage.Name = "welcomeWizardPage";
            resources.ApplyResources(welcomeWizardPage, "welcomeWizardPage");
            // 
            // buttonConfigureBugTracker
            // 
            resources.ApplyResources(buttonConfigureBugTracker, "buttonConfigureBugTracker");
            buttonConfigureBugTracker.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonConfigureBugTracker.Appearance.Font");
            buttonConfigureBugTracker.Appearance.Options.UseFont = true;
            buttonConfigureBugTracker.Name = "buttonConfigureBugTracker";
            buttonConfigureBugTracker.WantDrawFocusRectangle = true;
            buttonConfigureBugTracker.Click += buttonConfigureBugTracker_Click;
            // 
            // serverInfoTextBox
            // 
            resources.ApplyResources(serverInfoTextBox, "serverInfoTextBox");
            serverInfoTextBox.Name = "serverInfoTextBox";
            serverInfoTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("serverInfoTextBox.Properties.Appearance.Font");
            serverInfoTextBox.Properties.Appearance.Options.UseFont = true;
            serverInfoTextBox.Properties.NullValuePrompt = resources.GetString("serverInfoTextBox.Properties.NullValuePrompt");
            serverInfoTextBox.Properties.ReadOnly = true;
            // 
            // labelControl14
            // 
            resources.ApplyResources(labelControl14, "labelControl14");
            labelControl14.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl14.Appearance.Font");
            labelControl14.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            labelControl14.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelControl14.Name = "labelControl14";
            // 
            // errorOccurredWizardPage
            // 
            errorOccurredWizardPage.Controls.Add(optionsButton);
            errorOccurredWizardPage.Controls.Add(errorTextMemoEdit);
            errorOccurredWizardPage.Controls.Add(barDockControlLeft);
            errorOccurredWizardPage.Controls.Add(barDockControlRight);
            errorOccurredWizardPage.Controls.Add(barDockControlBottom);
            errorOccurredWizardPage.Controls.Add(barDockControlTop);
            errorOccurredWizardPage.Name = "errorOccurredWizardPage";
            resources.ApplyResources(errorOccurredWizardPage, "errorOccurredWizardPage");
            // 
            // optionsButton
            // 
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Appearance.Font = (System.Drawing.Font)resources.GetObject("optionsButton.Appearance.Font");
            optionsButton.Appearance.Options.UseFont = true;
            optionsButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            optionsButton.DropDownControl = optionsPopupMenu;
            optionsButton.ImageOptions.Image = null;
            optionsButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopRight;
            optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(detailedErrorsButton)});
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
            barManager.Form = errorOccurredWizardPage;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                detailedErrorsButton});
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
            errorTextMemoEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("errorTextMemoEdit.Properties.Appearance.Font");
            errorTextMemoEdit.Properties.Appearance.Options.UseFont = true;
            errorTextMemoEdit.Properties.NullValuePrompt = resources.GetString("errorTextMemoEdit.Properties.NullValuePrompt");
            // 
            // successWizardPage
            // 
            successWizardPage.Controls.Add(labelSuccessCount);
            successWizardPage.Controls.Add(pictureBox1);
            successWizardPage.Name = "successWizardPage";
            resources.ApplyResources(successWizardPage, "successWizardPage");
            // 
            // labelSuccessCount
            // 
            resources.ApplyResources(labelSuccessCount, "labelSuccessCount");
            labelSuccessCount.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelSuccessCount.Appearance.Font");
            labelSuccessCount.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelSuccessCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelSuccessCount.Name = "labelSuccessCount";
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
            progressWizardPage.Controls.Add(progressBarMarquee);
            progressWizardPage.Controls.Add(statusLabel);
            progressWizardPage.Name = "progressWizardPage";
            resources.ApplyResources(progressWizardPage, "progressWizardPage");
            // 
            // progressBarMarquee
            // 
            resources.ApplyResources(progressBarMarquee, "progressBarMarquee");
            progressBarMarquee.Name = "progressBarMarquee";
            // 
            // statusLabel
            // 
            resources.ApplyResources(statusLabel, "statusLabel");
            statusLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("statusLabel.Appearance.Font");
            statusLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            statusLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            statusLabel.Name = "statusLabel";
            // 
            // projectWizardPage
            // 
            projectWizardPage.Controls.Add(projectComboBox);
            projectWizardPage.Controls.Add(labelControl13);
            projectWizardPage.Name = "projectWizardPage";
            resources.ApplyResources(projectWizardPage, "projectWizardPage");
            // 
            // projectComboBox
            // 
            resources.ApplyResources(projectComboBox, "projectComboBox");
            projectComboBox.Name = "projectComboBox";
            projectComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("projectComboBox.Properties.Appearance.Font");
            projectComboBox.Properties.Appearance.Options.UseFont = true;
            projectComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("projectComboBox.Properties.Buttons"))});
            projectComboBox.Properties.DropDownRows = 20;
            projectComboBox.Properties.NullValuePrompt = resources.GetString("projectComboBox.Properties.NullValuePrompt");
            projectComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            projectComboBox.SelectedIndexChanged += projectComboBox_SelectedIndexChanged;
            // 
            // labelControl13
            // 
            labelControl13.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl13.Appearance.Font");
            resources.ApplyResources(labelControl13, "labelControl13");
            labelControl13.Name = "labelControl13";
            // 
            // fieldAssociationsWizardPage
            // 
            fieldAssociationsWizardPage.Controls.Add(tableLayoutPanel1);
            fieldAssociationsWizardPage.Name = "fieldAssociationsWizardPage";
            resources.ApplyResources(fieldAssociationsWizardPage, "fieldAssociationsWizardPage");
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 2, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 0);
            tableLayoutPanel1.Controls.Add(panelControl1, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(groupControl1, 0, 0);
            tableLayoutPanel2.Controls.Add(groupControl2, 0, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupControl1
            // 
            groupControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("groupControl1.Appearance.BackColor");
            groupControl1.Appearance.Options.UseBackColor = true;
            groupControl1.Controls.Add(associationsTreeView);
            resources.ApplyResources(groupControl1, "groupControl1");
            groupControl1.HasPadding = true;
            groupControl1.Name = "groupControl1";
            // 
            // associationsTreeView
            // 
            resources.ApplyResources(associationsTreeView, "associationsTreeView");
            associationsTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
                treeListColumnSource,
                treeListColumnDestination});
            associationsTreeView.Name = "associationsTreeView";
            associationsTreeView.OptionsBehavior.Editable = false;
            associationsTreeView.OptionsBehavior.ResizeNodes = false;
            associationsTreeView.OptionsMenu.EnableColumnMenu = false;
            associationsTreeView.OptionsMenu.EnableFooterMenu = false;
            associationsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            associationsTreeView.OptionsSelection.MultiSelect = true;
            associationsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            associationsTreeView.OptionsView.ShowHorzLines = false;
            associationsTreeView.OptionsView.ShowIndicator = false;
            associationsTreeView.OptionsView.ShowRoot = false;
            associationsTreeView.OptionsView.ShowVertLines = false;
            associationsTreeView.FocusedNodeChanged += associationsTreeView_FocusedNodeChanged;
            associationsTreeView.SelectionChanged += associationsTreeView_SelectionChanged;
            // 
            // treeListColumnSource
            // 
            resources.ApplyResources(treeListColumnSource, "treeListColumnSource");
            treeListColumnSource.FieldName = "Source";
            treeListColumnSource.Name = "treeListColumnSource";
            // 
            // treeListColumnDestination
            // 
            resources.ApplyResources(treeListColumnDestination, "treeListColumnDestination");
            treeListColumnDestination.FieldName = "Destination";
            treeListColumnDestination.Name = "treeListColumnDestination";
            // 
            // groupControl2
            // 
            groupControl2.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("groupControl2.Appearance.BackColor");
            groupControl2.Appearance.Options.UseBackColor = true;
            groupControl2.Controls.Add(associationOptionsPanel);
            resources.ApplyResources(groupControl2, "groupControl2");
            groupControl2.HasPadding = true;
            groupControl2.Name = "groupControl2";
            // 
            // associationOptionsPanel
            // 
            associationOptionsPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            associationOptionsPanel.Controls.Add(htmlEncodeTextCheckBox);
            associationOptionsPanel.Controls.Add(detectUrlsCheckBox);
            associationOptionsPanel.Controls.Add(associationsFormatHtmlMultiLineCheckBox);
            associationOptionsPanel.Controls.Add(associationsTrimWhiteSpacesCheckBox);
            resources.ApplyResources(associationOptionsPanel, "associationOptionsPanel");
            associationOptionsPanel.Name = "associationOptionsPanel";
            // 
            // htmlEncodeTextCheckBox
            // 
            resources.ApplyResources(htmlEncodeTextCheckBox, "htmlEncodeTextCheckBox");
            htmlEncodeTextCheckBox.Name = "htmlEncodeTextCheckBox";
            htmlEncodeTextCheckBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("htmlEncodeTextCheckBox.Properties.Appearance.Font");
            htmlEncodeTextCheckBox.Properties.Appearance.Options.UseFont = true;
            htmlEncodeTextCheckBox.Properties.AutoWidth = true;
            htmlEncodeTextCheckBox.Properties.Caption = resources.GetString("htmlEncodeTextCheckBox.Properties.Caption");
            htmlEncodeTextCheckBox.CheckedChanged += htmlEncodeTextCheckBox_CheckedChanged;
            // 
            // detectUrlsCheckBox
            // 
            resources.ApplyResources(detectUrlsCheckBox, "detectUrlsCheckBox");
            detectUrlsCheckBox.Name = "detectUrlsCheckBox";
            detectUrlsCheckBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("detectUrlsCheckBox.Properties.Appearance.Font");
            detectUrlsCheckBox.Properties.Appearance.Options.UseFont = true;
            detectUrlsCheckBox.Properties.AutoWidth = true;
            detectUrlsCheckBox.Properties.Caption = resources.GetString("detectUrlsCheckBox.Properties.Caption");
            detectUrlsCheckBox.CheckedChanged += detectUrlsCheckBox_CheckedChanged;
            // 
            // associationsFormatHtmlMultiLineCheckBox
            // 
            resources.ApplyResources(associationsFormatHtmlMultiLineCheckBox, "associationsFormatHtmlMultiLineCheckBox");
            associationsFormatHtmlMultiLineCheckBox.Name = "associationsFormatHtmlMultiLineCheckBox";
            associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Font");
            associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Options.UseFont = true;
            associationsFormatHtmlMultiLineCheckBox.Properties.AutoWidth = true;
            associationsFormatHtmlMultiLineCheckBox.Properties.Caption = resources.GetString("associationsFormatHtmlMultiLineCheckBox.Properties.Caption");
            associationsFormatHtmlMultiLineCheckBox.CheckedChanged += associationsFormatHtmlMultiLineCheckBox_CheckedChanged;
            // 
            // associationsTrimWhiteSpacesCheckBox
            // 
            resources.ApplyResources(associationsTrimWhiteSpacesCheckBox, "associationsTrimWhiteSpacesCheckBox");
            associationsTrimWhiteSpacesCheckBox.MenuManager = barManager;
            associationsTrimWhiteSpacesCheckBox.Name = "associationsTrimWhiteSpacesCheckBox";
            associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Font");
            associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Options.UseFont = true;
            associationsTrimWhiteSpacesCheckBox.Properties.AutoWidth = true;
            associationsTrimWhiteSpacesCheckBox.Properties.Caption = resources.GetString("associationsTrimWhiteSpacesCheckBox.Properties.Caption");
            associationsTrimWhiteSpacesCheckBox.CheckedChanged += associationsTrimWhiteSpacesCheckBox_CheckedChanged;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(sourceTabControl, 0, 0);
            tableLayoutPanel3.Controls.Add(destinationTabControl, 0, 1);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // sourceTabControl
            // 
            sourceTabControl.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("sourceTabControl.AppearancePage.Header.Font");
            sourceTabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(sourceTabControl, "sourceTabControl");
            sourceTabControl.Name = "sourceTabControl";
            sourceTabControl.SelectedTabPage = sourceFieldsTabPage;
            sourceTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
                sourceFieldsTabPage,
                sourceMacrosTabPage,
                sourceTextTabPage});
            sourceTabControl.SelectedPageChanged += sourceTabControl_SelectedPageChanged;
            // 
            // sourceFieldsTabPage
            // 
            sourceFieldsTabPage.Controls.Add(sourceFieldsTreeView);
            sourceFieldsTabPage.Name = "sourceFieldsTabPage";
            resources.ApplyResources(sourceFieldsTabPage, "sourceFieldsTabPage");
            // 
            // sourceFieldsTreeView
            // 
            resources.ApplyResources(sourceFieldsTreeView, "sourceFieldsTreeView");
            sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor = (System.Drawing.Color)resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor");
            sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor2 = (System.Drawing.Color)resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor2");
            sourceFieldsTreeView.Appearance.SelectedRow.BackColor = (System.Drawing.Color)resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.BackColor");
            sourceFieldsTreeView.Appearance.SelectedRow.BackColor2 = (System.Drawing.Color)resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.BackColor2");
            sourceFieldsTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
                treeListColumn5});
            sourceFieldsTreeView.Name = "sourceFieldsTreeView";
            sourceFieldsTreeView.OptionsBehavior.Editable = false;
            sourceFieldsTreeView.OptionsBehavior.ResizeNodes = false;
            sourceFieldsTreeView.OptionsMenu.EnableColumnMenu = false;
            sourceFieldsTreeView.OptionsMenu.EnableFooterMenu = false;
            sourceFieldsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            sourceFieldsTreeView.OptionsView.ShowColumns = false;
            sourceFieldsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            sourceFieldsTreeView.OptionsView.ShowHorzLines = false;
            sourceFieldsTreeView.OptionsView.ShowIndicator = false;
            sourceFieldsTreeView.OptionsView.ShowRoot = false;
            sourceFieldsTreeView.OptionsView.ShowVertLines = false;
            sourceFieldsTreeView.FocusedNodeChanged += sourceFieldsTreeView_FocusedNodeChanged;
            sourceFieldsTreeView.SelectionChanged += sourceFieldsTreeView_SelectionChanged;
            // 
            // treeListColumn5
            // 
            resources.ApplyResources(treeListColumn5, "treeListColumn5");
            treeListColumn5.FieldName = "Name";
            treeListColumn5.Name = "treeListColumn5";
            // 
            // sourceMacrosTabPage
            // 
            sourceMacrosTabPage.Controls.Add(sourceMacrosTreeView);
            sourceMacrosTabPage.Name = "sourceMacrosTabPage";
            resources.ApplyResources(sourceMacrosTabPage, "sourceMacrosTabPage");
            // 
            // sourceMacrosTreeView
            // 
            resources.ApplyResources(sourceMacrosTreeView, "sourceMacrosTreeView");
            sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor = (System.Drawing.Color)resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor");
            sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor2 = (System.Drawing.Color)resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor2");
            sourceMacrosTreeView.Appearance.SelectedRow.BackColor = (System.Drawing.Color)resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.BackColor");
            sourceMacrosTreeView.Appearance.SelectedRow.BackColor2 = (System.Drawing.Color)resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.BackColor2");
            sourceMacrosTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
                treeListColumn6});
            sourceMacrosTreeView.Name = "sourceMacrosTreeView";
            sourceMacrosTreeView.OptionsBehavior.Editable = false;
            sourceMacrosTreeView.OptionsBehavior.ResizeNodes = false;
            sourceMacrosTreeView.OptionsMenu.EnableColumnMenu = false;
            sourceMacrosTreeView.OptionsMenu.EnableFooterMenu = false;
            sourceMacrosTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            sourceMacrosTreeView.OptionsView.ShowColumns = false;
            sourceMacrosTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            sourceMacrosTreeView.OptionsView.ShowHorzLines = false;
            sourceMacrosTreeView.OptionsView.ShowIndicator = false;
            sourceMacrosTreeView.OptionsView.ShowRoot = false;
            sourceMacrosTreeView.OptionsView.ShowVertLines = false;
            sourceMacrosTreeView.FocusedNodeChanged += sourceMacrosTreeView_FocusedNodeChanged;
            sourceMacrosTreeView.SelectionChanged += sourceMacrosTreeView_SelectionChanged;
            // 
            // treeListColumn6
            // 
            resources.ApplyResources(treeListColumn6, "treeListColumn6");
            treeListColumn6.FieldName = "Name";
            treeListColumn6.Name = "treeListColumn6";
            // 
            // sourceTextTabPage
            // 
            sourceTextTabPage.Controls.Add(sourceTextTextEdit);
            sourceTextTabPage.Name = "sourceTextTabPage";
            resources.ApplyResources(sourceTextTabPage, "sourceTextTabPage");
            // 
            // sourceTextTextEdit
            // 
            resources.ApplyResources(sourceTextTextEdit, "sourceTextTextEdit");
            sourceTextTextEdit.MenuManager = barManager;
            sourceTextTextEdit.Name = "sourceTextTextEdit";
            sourceTextTextEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("sourceTextTextEdit.Properties.Appearance.Font");
            sourceTextTextEdit.Properties.Appearance.Options.UseFont = true;
            sourceTextTextEdit.Properties.HideSelection = false;
            sourceTextTextEdit.Properties.NullValuePrompt = resources.GetString("sourceTextTextEdit.Properties.NullValuePrompt");
            sourceTextTextEdit.EditValueChanged += sourceTextTextEdit_EditValueChanged;
            // 
            // destinationTabControl
            // 
            destinationTabControl.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("destinationTabControl.AppearancePage.Header.Font");
            destinationTabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(destinationTabControl, "destinationTabControl");
            destinationTabControl.Name = "destinationTabControl";
            destinationTabControl.SelectedTabPage = destinationFieldsTabPage;
            destinationTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
                destinationFieldsTabPage,
                destinationQuickRowsTabPage,
                destinationAttributesTabPage});
            destinationTabControl.SelectedPageChanged += destinationTabControl_SelectedPageChanged;
            // 
            // destinationFieldsTabPage
            // 
            destinationFieldsTabPage.Controls.Add(destinationFieldsTreeView);
            destinationFieldsTabPage.Name = "destinationFieldsTabPage";
            resources.ApplyResources(destinationFieldsTabPage, "destinationFieldsTabPage");
            // 
            // destinationFieldsTreeView
            // 
            resources.ApplyResources(destinationFieldsTreeView, "destinationFieldsTreeView");
            destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor = (System.Drawing.Color)resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor");
            destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor2 = (System.Drawing.Color)resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor2");
            destinationFieldsTreeView.Appearance.SelectedRow.BackColor = (System.Drawing.Color)resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.BackColor");
            destinationFieldsTreeView.Appearance.SelectedRow.BackColor2 = (System.Drawing.Color)resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.BackColor2");
            destinationFieldsTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
                treeListColumn4});
            destinationFieldsTreeView.Name = "destinationFieldsTreeView";
            destinationFieldsTreeView.OptionsBehavior.Editable = false;
            destinationFieldsTreeView.OptionsBehavior.ResizeNodes = false;
            destinationFieldsTreeView.OptionsMenu.EnableColumnMenu = false;
            destinationFieldsTreeView.OptionsMenu.EnableFooterMenu = false;
            destinationFieldsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            destinationFieldsTreeView.OptionsView.ShowColumns = false;
            destinationFieldsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            destinationFieldsTreeView.OptionsView.ShowHorzLines = false;
            destinationFieldsTreeView.OptionsView.ShowIndicator = false;
            destinationFieldsTreeView.OptionsView.ShowRoot = false;
            destinationFieldsTreeView.OptionsView.ShowVertLines = false;
            destinationFieldsTreeView.FocusedNodeChanged += destinationFieldsTreeView_FocusedNodeChanged;
            destinationFieldsTreeView.SelectionChanged += destinationFieldsTreeView_SelectionChanged;
            // 
            // treeListColumn4
            // 
            resources.ApplyResources(treeListColumn4, "treeListColumn4");
            treeListColumn4.FieldName = "Name";
            treeListColumn4.Name = "treeListColumn4";
            // 
            // destinationQuickRowsTabPage
            // 
            destinationQuickRowsTabPage.Controls.Add(quickGroupFieldComboBox);
            destinationQuickRowsTabPage.Controls.Add(myLabelControl8);
            destinationQuickRowsTabPage.Controls.Add(quickStyleFieldTreeListControl);
            destinationQuickRowsTabPage.Name = "destinationQuickRowsTabPage";
            resources.ApplyResources(destinationQuickRowsTabPage, "destinationQuickRowsTabPage");
            // 
            // quickGroupFieldComboBox
            // 
            resources.ApplyResources(quickGroupFieldComboBox, "quickGroupFieldComboBox");
            quickGroupFieldComboBox.Name = "quickGroupFieldComboBox";
            quickGroupFieldComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("quickGroupFieldComboBox.Properties.Appearance.Font");
            quickGroupFieldComboBox.Properties.Appearance.Options.UseFont = true;
            quickGroupFieldComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("quickGroupFieldComboBox.Properties.Buttons"))});
            quickGroupFieldComboBox.Properties.DropDownRows = 20;
            quickGroupFieldComboBox.Properties.NullValuePrompt = resources.GetString("quickGroupFieldComboBox.Properties.NullValuePrompt");
            quickGroupFieldComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            quickGroupFieldComboBox.SelectedIndexChanged += quickGroupFieldComboBox_SelectedIndexChanged;
            // 
            // myLabelControl8
            // 
            resources.ApplyResources(myLabelControl8, "myLabelControl8");
            myLabelControl8.Appearance.Font = (System.Drawing.Font)resources.GetObject("myLabelControl8.Appearance.Font");
            myLabelControl8.Name = "myLabelControl8";
            // 
            // quickStyleFieldTreeListControl
            // 
            resources.ApplyResources(quickStyleFieldTreeListControl, "quickStyleFieldTreeListControl");
            quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor = (System.Drawing.Color)resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor");
            quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor2 = (System.Drawing.Color)resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor2");
            quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor = (System.Drawing.Color)resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor");
            quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor2 = (System.Drawing.Color)resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor2");
            quickStyleFieldTreeListControl.Appearance.SelectedRow.Options.UseBackColor = true;
            quickStyleFieldTreeListControl.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
                treeListColumn1});
            quickStyleFieldTreeListControl.Name = "quickStyleFieldTreeListControl";
            quickStyleFieldTreeListControl.OptionsBehavior.Editable = false;
            quickStyleFieldTreeListControl.OptionsBehavior.ResizeNodes = false;
            quickStyleFieldTreeListControl.OptionsMenu.EnableColumnMenu = false;
            quickStyleFieldTreeListControl.OptionsMenu.EnableFooterMenu = false;
            quickStyleFieldTreeListControl.OptionsSelection.EnableAppearanceFocusedCell = false;
            quickStyleFieldTreeListControl.OptionsView.ShowColumns = false;
            quickStyleFieldTreeListControl.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            quickStyleFieldTreeListControl.OptionsView.ShowHorzLines = false;
            quickStyleFieldTreeListControl.OptionsView.ShowIndicator = false;
            quickStyleFieldTreeListControl.OptionsView.ShowRoot = false;
            quickStyleFieldTreeListControl.OptionsView.ShowVertLines = false;
            quickStyleFieldTreeListControl.FocusedNodeChanged += quickStyleFieldTreeListControl_FocusedNodeChanged;
            quickStyleFieldTreeListControl.SelectionChanged += quickStyleFieldTreeListControl_SelectionChanged;
            // 
            // treeListColumn1
            // 
            resources.ApplyResources(treeListColumn1, "treeListColumn1");
            treeListColumn1.FieldName = "Name";
            treeListColumn1.Name = "treeListColumn1";
            // 
            // destinationAttributesTabPage
            // 
            destinationAttributesTabPage.Controls.Add(attributeTypeComboBox);
            destinationAttributesTabPage.Controls.Add(attributeNameComboBox);
            destinationAttributesTabPage.Controls.Add(labelControl12);
            destinationAttributesTabPage.Controls.Add(labelControl11);
            destinationAttributesTabPage.Name = "destinationAttributesTabPage";
            resources.ApplyResources(destinationAttributesTabPage, "destinationAttributesTabPage");
            // 
            // attributeTypeComboBox
            // 
            resources.ApplyResources(attributeTypeComboBox, "attributeTypeComboBox");
            attributeTypeComboBox.Name = "attributeTypeComboBox";
            attributeTypeComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("attributeTypeComboBox.Properties.Appearance.Font");
            attributeTypeComboBox.Properties.Appearance.Options.UseFont = true;
            attributeTypeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("attributeTypeComboBox.Properties.Buttons"))});
            attributeTypeComboBox.Properties.DropDownRows = 20;
            attributeTypeComboBox.Properties.NullValuePrompt = resources.GetString("attributeTypeComboBox.Properties.NullValuePrompt");
            attributeTypeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            attributeTypeComboBox.SelectedIndexChanged += attributeTypeComboBox_SelectedIndexChanged;
            // 
            // attributeNameComboBox
            // 
            resources.ApplyResources(attributeNameComboBox, "attributeNameComboBox");
            attributeNameComboBox.MenuManager = barManager;
            attributeNameComboBox.Name = "attributeNameComboBox";
            attributeNameComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("attributeNameComboBox.Properties.Appearance.Font");
            attributeNameComboBox.Properties.Appearance.Options.UseFont = true;
            attributeNameComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("attributeNameComboBox.Properties.Buttons"))});
            attributeNameComboBox.Properties.DropDownRows = 20;
            attributeNameComboBox.Properties.NullValuePrompt = resources.GetString("attributeNameComboBox.Properties.NullValuePrompt");
            attributeNameComboBox.SelectedIndexChanged += attributeNameComboBox_SelectedIndexChanged;
            attributeNameComboBox.EditValueChanged += attributeNameComboBox_EditValueChanged;
            // 
            // labelControl12
            // 
            labelControl12.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl12.Appearance.Font");
            resources.ApplyResources(labelControl12, "labelControl12");
            labelControl12.Name = "labelControl12";
            // 
            // labelControl11
            // 
            labelControl11.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl11.Appearance.Font");
            resources.ApplyResources(labelControl11, "labelControl11");
            labelControl11.Name = "labelControl11";
            // 
            // panelControl1
            // 
            panelControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControl1.Appearance.BackColor");
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(buttonSetStandardAssociations);
            panelControl1.Controls.Add(buttonRemove);
            panelControl1.Controls.Add(buttonConnect);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // buttonSetStandardAssociations
            // 
            resources.ApplyResources(buttonSetStandardAssociations, "buttonSetStandardAssociations");
            buttonSetStandardAssociations.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonSetStandardAssociations.Appearance.Font");
            buttonSetStandardAssociations.Appearance.Options.UseFont = true;
            buttonSetStandardAssociations.Name = "buttonSetStandardAssociations";
            buttonSetStandardAssociations.WantDrawFocusRectangle = true;
            buttonSetStandardAssociations.Click += buttonSetStandardAssociations_Click;
            // 
            // buttonRemove
            // 
            resources.ApplyResources(buttonRemove, "buttonRemove");
            buttonRemove.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonRemove.Appearance.Font");
            buttonRemove.Appearance.Options.UseFont = true;
            buttonRemove.Name = "buttonRemove";
            buttonRemove.WantDrawFocusRectangle = true;
            buttonRemove.Click += buttonRemove_Click;
            // 
            // buttonConnect
            // 
            resources.ApplyResources(buttonConnect, "buttonConnect");
            buttonConnect.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonConnect.Appearance.Font");
            buttonConnect.Appearance.Options.UseFont = true;
            buttonConnect.Name = "buttonConnect";
            buttonConnect.WantDrawFocusRectangle = true;
            buttonConnect.Click += buttonConnect_Click;
            // 
            // selectIssuesWizardPage
            // 
            selectIssuesWizardPage.Controls.Add(buttonIssueDetails);
            selectIssuesWizardPage.Controls.Add(labelControl15);
            selectIssuesWizardPage.Controls.Add(issuesTreeView);
            selectIssuesWizardPage.Controls.Add(buttonInvertSelection);
            selectIssuesWizardPage.Controls.Add(buttonSelectNone);
            selectIssuesWizardPage.Controls.Add(buttonSelectAll);
            selectIssuesWizardPage.Name = "selectIssuesWizardPage";
            resources.ApplyResources(selectIssuesWizardPage, "selectIssuesWizardPage");
            // 
            // buttonIssueDetails
            // 
            resources.ApplyResources(buttonIssueDetails, "buttonIssueDetails");
            buttonIssueDetails.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonIssueDetails.Appearance.Font");
            buttonIssueDetails.Appearance.Options.UseFont = true;
            buttonIssueDetails.Name = "buttonIssueDetails";
            buttonIssueDetails.WantDrawFocusRectangle = true;
            buttonIssueDetails.Click += buttonIssueDetails_Click;
            // 
            // labelControl15
            // 
            labelControl15.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl15.Appearance.Font");
            resources.ApplyResources(labelControl15, "labelControl15");
            labelControl15.Name = "labelControl15";
            // 
            // issuesTreeView
            // 
            resources.ApplyResources(issuesTreeView, "issuesTreeView");
            issuesTreeView.Appearance.HideSelectionRow.BackColor = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.HideSelectionRow.BackColor");
            issuesTreeView.Appearance.HideSelectionRow.BackColor2 = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.HideSelectionRow.BackColor2");
            issuesTreeView.Appearance.SelectedRow.BackColor = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.SelectedRow.BackColor");
            issuesTreeView.Appearance.SelectedRow.BackColor2 = (System.Drawing.Color)resources.GetObject("issuesTreeView.Appearance.SelectedRow.BackColor2");
            issuesTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
                treeListColumnID,
                treeListColumnType,
                treeListColumnTitle,
                treeListColumnState});
            issuesTreeView.Name = "issuesTreeView";
            issuesTreeView.OptionsBehavior.Editable = false;
            issuesTreeView.OptionsBehavior.EnableFiltering = true;
            issuesTreeView.OptionsBehavior.ResizeNodes = false;
            issuesTreeView.OptionsMenu.EnableColumnMenu = false;
            issuesTreeView.OptionsMenu.EnableFooterMenu = false;
            issuesTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            issuesTreeView.OptionsSelection.MultiSelect = true;
            issuesTreeView.OptionsView.ShowCheckBoxes = true;
            issuesTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            issuesTreeView.OptionsView.ShowHorzLines = false;
            issuesTreeView.OptionsView.ShowIndicator = false;
            issuesTreeView.OptionsView.ShowRoot = false;
            issuesTreeView.OptionsView.ShowVertLines = false;
            issuesTreeView.AfterCheckNode += issuesTreeView_AfterCheckNode;
            issuesTreeView.FocusedNodeChanged += issuesTreeView_FocusedNodeChanged;
            issuesTreeView.SelectionChanged += issuesTreeView_SelectionChanged;
            // 
            // treeListColumnID
            // 
            resources.ApplyResources(treeListColumnID, "treeListColumnID");
            treeListColumnID.FieldName = "ID";
            treeListColumnID.Name = "treeListColumnID";
            treeListColumnID.OptionsColumn.AllowEdit = false;
            treeListColumnID.OptionsColumn.AllowMove = false;
            treeListColumnID.OptionsColumn.AllowSize = false;
            // 
            // treeListColumnType
            // 
            resources.ApplyResources(treeListColumnType, "treeListColumnType");
            treeListColumnType.FieldName = "Type";
            treeListColumnType.Name = "treeListColumnType";
            treeListColumnType.OptionsColumn.AllowEdit = false;
            treeListColumnType.OptionsColumn.AllowMove = false;
            treeListColumnType.OptionsColumn.AllowMoveToCustomizationForm = false;
            // 
            // treeListColumnTitle
            // 
            resources.ApplyResources(treeListColumnTitle, "treeListColumnTitle");
            treeListColumnTitle.FieldName = "Title";
            treeListColumnTitle.Name = "treeListColumnTitle";
            // 
            // treeListColumnState
            // 
            resources.ApplyResources(treeListColumnState, "treeListColumnState");
            treeListColumnState.FieldName = "State";
            treeListColumnState.Name = "treeListColumnState";
            treeListColumnState.OptionsColumn.AllowEdit = false;
            treeListColumnState.OptionsColumn.AllowMove = false;
            treeListColumnState.OptionsColumn.AllowSize = false;
            treeListColumnState.OptionsColumn.FixedWidth = true;
            // 
            // buttonInvertSelection
            // 
            resources.ApplyResources(buttonInvertSelection, "buttonInvertSelection");
            buttonInvertSelection.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonInvertSelection.Appearance.Font");
            buttonInvertSelection.Appearance.Options.UseFont = true;
            buttonInvertSelection.Name = "buttonInvertSelection";
            buttonInvertSelection.WantDrawFocusRectangle = true;
            buttonInvertSelection.Click += buttonInvertSelection_Click;
            // 
            // buttonSelectNone
            // 
            resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
            buttonSelectNone.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonSelectNone.Appearance.Font");
            buttonSelectNone.Appearance.Options.UseFont = true;
            buttonSelectNone.Name = "buttonSelectNone";
            buttonSelectNone.WantDrawFocusRectangle = true;
            buttonSelectNone.Click += buttonSelectNone_Click;
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
            buttonSelectAll.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonSelectAll.Appearance.Font");
            buttonSelectAll.Appearance.Options.UseFont = true;
            buttonSelectAll.Name = "buttonSelectAll";
            buttonSelectAll.WantDrawFocusRectangle = true;
            buttonSelectAll.Click += buttonSelectAll_Click;
            // 
            // destinationWizardPage
            // 
            destinationWizardPage.Controls.Add(importAttachmentsCheckEdit);
            destinationWizardPage.Controls.Add(testCasesNameSuffixTextBox);
            destinationWizardPage.Controls.Add(testCasesNamePrefixTextBox);
            destinationWizardPage.Controls.Add(parentTestSuitTextBox);
            destinationWizardPage.Controls.Add(labelControl9);
            destinationWizardPage.Controls.Add(labelControl8);
            destinationWizardPage.Controls.Add(labelControl7);
            destinationWizardPage.Controls.Add(labelControl5);
            destinationWizardPage.Name = "destinationWizardPage";
            resources.ApplyResources(destinationWizardPage, "destinationWizardPage");
            // 
            // importAttachmentsCheckEdit
            // 
            resources.ApplyResources(importAttachmentsCheckEdit, "importAttachmentsCheckEdit");
            importAttachmentsCheckEdit.MenuManager = barManager;
            importAttachmentsCheckEdit.Name = "importAttachmentsCheckEdit";
            importAttachmentsCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("importAttachmentsCheckEdit.Properties.Appearance.Font");
            importAttachmentsCheckEdit.Properties.Appearance.Options.UseFont = true;
            importAttachmentsCheckEdit.Properties.AutoWidth = true;
            importAttachmentsCheckEdit.Properties.Caption = resources.GetString("importAttachmentsCheckEdit.Properties.Caption");
            // 
            // testCasesNameSuffixTextBox
            // 
            testCasesNameSuffixTextBox.Bold = false;
            resources.ApplyResources(testCasesNameSuffixTextBox, "testCasesNameSuffixTextBox");
            testCasesNameSuffixTextBox.Name = "testCasesNameSuffixTextBox";
            testCasesNameSuffixTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.Font");
            testCasesNameSuffixTextBox.Properties.Appearance.Options.UseFont = true;
            testCasesNameSuffixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNameSuffixTextBox.Properties.NullValuePrompt");
            testCasesNameSuffixTextBox.EditValueChanged += testCasesNameSuffixTextBox_EditValueChanged;
            // 
            // testCasesNamePrefixTextBox
            // 
            testCasesNamePrefixTextBox.Bold = false;
            resources.ApplyResources(testCasesNamePrefixTextBox, "testCasesNamePrefixTextBox");
            testCasesNamePrefixTextBox.Name = "testCasesNamePrefixTextBox";
            testCasesNamePrefixTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.Font");
            testCasesNamePrefixTextBox.Properties.Appearance.Options.UseFont = true;
            testCasesNamePrefixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNamePrefixTextBox.Properties.NullValuePrompt");
            testCasesNamePrefixTextBox.EditValueChanged += testCasesNamePrefixTextBox_EditValueChanged;
            // 
            // parentTestSuitTextBox
            // 
            resources.ApplyResources(parentTestSuitTextBox, "parentTestSuitTextBox");
            parentTestSuitTextBox.Bold = false;
            parentTestSuitTextBox.Name = "parentTestSuitTextBox";
            parentTestSuitTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("parentTestSuitTextBox.Properties.Appearance.Font");
            parentTestSuitTextBox.Properties.Appearance.Options.UseFont = true;
            parentTestSuitTextBox.Properties.NullValuePrompt = resources.GetString("parentTestSuitTextBox.Properties.NullValuePrompt");
            parentTestSuitTextBox.Properties.ReadOnly = true;
            // 
            // labelControl9
            // 
            labelControl9.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl9.Appearance.Font");
            resources.ApplyResources(labelControl9, "labelControl9");
            labelControl9.Name = "labelControl9";
            // 
            // labelControl8
            // 
            labelControl8.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl8.Appearance.Font");
            resources.ApplyResources(labelControl8, "labelControl8");
            labelControl8.Name = "labelControl8";
            // 
            // labelControl7
            // 
            labelControl7.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl7.Appearance.Font");
            resources.ApplyResources(labelControl7, "labelControl7");
            labelControl7.Name = "labelControl7";
            // 
            // labelControl5
            // 
            resources.ApplyResources(labelControl5, "labelControl5");
            labelControl5.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl5.Appearance.Font");
            labelControl5.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            labelControl5.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelControl5.Name = "labelControl5";
            // 
            // queryWizardPage
            // 
            queryWizardPage.Controls.Add(filterKindIDsTextEdit);
            queryWizardPage.Controls.Add(filterKindTitleTextEdit);
            queryWizardPage.Controls.Add(filterKindStoredQueryComboBox);
            queryWizardPage.Controls.Add(filterKindTypeComboBox);
            queryWizardPage.Controls.Add(filterKindManualQueryComboBox);
            queryWizardPage.Controls.Add(filterKindStoredQueryCheckEdit);
            queryWizardPage.Controls.Add(filterKindTitleCheckEdit);
            queryWizardPage.Controls.Add(filterKindIDsCheckEdit);
            queryWizardPage.Controls.Add(filterKindManualQueryCheckEdit);
            queryWizardPage.Controls.Add(labelControl2);
            queryWizardPage.Controls.Add(labelControl3);
            queryWizardPage.Name = "queryWizardPage";
            resources.ApplyResources(queryWizardPage, "queryWizardPage");
            // 
            // filterKindTitleTextEdit
            // 
            resources.ApplyResources(filterKindTitleTextEdit, "filterKindTitleTextEdit");
            filterKindTitleTextEdit.ControlValue = "";
            filterKindTitleTextEdit.Name = "filterKindTitleTextEdit";
            filterKindTitleTextEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindTitleTextEdit.Properties.Appearance.Font");
            filterKindTitleTextEdit.Properties.Appearance.Options.UseFont = true;
            filterKindTitleTextEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindTitleTextEdit.Properties.Buttons"))});
            filterKindTitleTextEdit.Properties.DropDownRows = 20;
            filterKindTitleTextEdit.Properties.NullValuePrompt = resources.GetString("filterKindTitleTextEdit.Properties.NullValuePrompt");
            filterKindTitleTextEdit.SelectedIndexChanged += filterKindTitleTextEdit_SelectedIndexChanged;
            filterKindTitleTextEdit.TextChanged += filterKindTitleTextEdit_TextChanged;
            // 
            // filterKindStoredQueryComboBox
            // 
            resources.ApplyResources(filterKindStoredQueryComboBox, "filterKindStoredQueryComboBox");
            filterKindStoredQueryComboBox.ControlValue = "";
            filterKindStoredQueryComboBox.Name = "filterKindStoredQueryComboBox";
            filterKindStoredQueryComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindStoredQueryComboBox.Properties.Appearance.Font");
            filterKindStoredQueryComboBox.Properties.Appearance.Options.UseFont = true;
            filterKindStoredQueryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindStoredQueryComboBox.Properties.Buttons"))});
            filterKindStoredQueryComboBox.Properties.DropDownRows = 20;
            filterKindStoredQueryComboBox.Properties.NullValuePrompt = resources.GetString("filterKindStoredQueryComboBox.Properties.NullValuePrompt");
            filterKindStoredQueryComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            filterKindStoredQueryComboBox.SelectedIndexChanged += filterKindStoredQueryComboBox_SelectedIndexChanged;
            filterKindStoredQueryComboBox.TextChanged += filterKindManualQueryComboBox_TextChanged;
            // 
            // filterKindTypeComboBox
            // 
            resources.ApplyResources(filterKindTypeComboBox, "filterKindTypeComboBox");
            filterKindTypeComboBox.Name = "filterKindTypeComboBox";
            filterKindTypeComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindTypeComboBox.Properties.Appearance.Font");
            filterKindTypeComboBox.Properties.Appearance.Options.UseFont = true;
            filterKindTypeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindTypeComboBox.Properties.Buttons"))});
            filterKindTypeComboBox.Properties.DropDownRows = 20;
            filterKindTypeComboBox.Properties.NullValuePrompt = resources.GetString("filterKindTypeComboBox.Properties.NullValuePrompt");
            filterKindTypeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            filterKindTypeComboBox.SelectedIndexChanged += filterKindTypeComboBox_SelectedIndexChanged;
            // 
            // filterKindManualQueryComboBox
            // 
            resources.ApplyResources(filterKindManualQueryComboBox, "filterKindManualQueryComboBox");
            filterKindManualQueryComboBox.ControlValue = "";
            filterKindManualQueryComboBox.Name = "filterKindManualQueryComboBox";
            filterKindManualQueryComboBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindManualQueryComboBox.Properties.Appearance.Font");
            filterKindManualQueryComboBox.Properties.Appearance.Options.UseFont = true;
            filterKindManualQueryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindManualQueryComboBox.Properties.Buttons"))});
            filterKindManualQueryComboBox.Properties.DropDownRows = 20;
            filterKindManualQueryComboBox.Properties.NullValuePrompt = resources.GetString("filterKindManualQueryComboBox.Properties.NullValuePrompt");
            filterKindManualQueryComboBox.SelectedIndexChanged += filterKindManualQueryComboBox_SelectedIndexChanged;
            filterKindManualQueryComboBox.TextChanged += filterKindManualQueryComboBox_TextChanged;
            // 
            // filterKindStoredQueryCheckEdit
            // 
            resources.ApplyResources(filterKindStoredQueryCheckEdit, "filterKindStoredQueryCheckEdit");
            filterKindStoredQueryCheckEdit.Name = "filterKindStoredQueryCheckEdit";
            filterKindStoredQueryCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindStoredQueryCheckEdit.Properties.Appearance.Font");
            filterKindStoredQueryCheckEdit.Properties.Appearance.Options.UseFont = true;
            filterKindStoredQueryCheckEdit.Properties.AutoWidth = true;
            filterKindStoredQueryCheckEdit.Properties.Caption = resources.GetString("filterKindStoredQueryCheckEdit.Properties.Caption");
            filterKindStoredQueryCheckEdit.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            filterKindStoredQueryCheckEdit.Properties.RadioGroupIndex = 1;
            filterKindStoredQueryCheckEdit.TabStop = false;
            filterKindStoredQueryCheckEdit.CheckedChanged += filterKindSavedQueryCheckEdit_CheckedChanged;
            // 
            // filterKindTitleCheckEdit
            // 
            resources.ApplyResources(filterKindTitleCheckEdit, "filterKindTitleCheckEdit");
            filterKindTitleCheckEdit.Name = "filterKindTitleCheckEdit";
            filterKindTitleCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindTitleCheckEdit.Properties.Appearance.Font");
            filterKindTitleCheckEdit.Properties.Appearance.Options.UseFont = true;
            filterKindTitleCheckEdit.Properties.AutoWidth = true;
            filterKindTitleCheckEdit.Properties.Caption = resources.GetString("filterKindTitleCheckEdit.Properties.Caption");
            filterKindTitleCheckEdit.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            filterKindTitleCheckEdit.Properties.RadioGroupIndex = 1;
            filterKindTitleCheckEdit.CheckedChanged += filterKindTitleCheckEdit_CheckedChanged;
            // 
            // filterKindIDsCheckEdit
            // 
            resources.ApplyResources(filterKindIDsCheckEdit, "filterKindIDsCheckEdit");
            filterKindIDsCheckEdit.Name = "filterKindIDsCheckEdit";
            filterKindIDsCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindIDsCheckEdit.Properties.Appearance.Font");
            filterKindIDsCheckEdit.Properties.Appearance.Options.UseFont = true;
            filterKindIDsCheckEdit.Properties.AutoWidth = true;
            filterKindIDsCheckEdit.Properties.Caption = resources.GetString("filterKindIDsCheckEdit.Properties.Caption");
            filterKindIDsCheckEdit.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            filterKindIDsCheckEdit.Properties.RadioGroupIndex = 1;
            filterKindIDsCheckEdit.TabStop = false;
            filterKindIDsCheckEdit.CheckedChanged += filterKindIDsCheckEdit_CheckedChanged;
            // 
            // filterKindManualQueryCheckEdit
            // 
            resources.ApplyResources(filterKindManualQueryCheckEdit, "filterKindManualQueryCheckEdit");
            filterKindManualQueryCheckEdit.Name = "filterKindManualQueryCheckEdit";
            filterKindManualQueryCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindManualQueryCheckEdit.Properties.Appearance.Font");
            filterKindManualQueryCheckEdit.Properties.Appearance.Options.UseFont = true;
            filterKindManualQueryCheckEdit.Properties.AutoWidth = true;
            filterKindManualQueryCheckEdit.Properties.Caption = resources.GetString("filterKindManualQueryCheckEdit.Properties.Caption");
            filterKindManualQueryCheckEdit.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            filterKindManualQueryCheckEdit.Properties.RadioGroupIndex = 1;
            filterKindManualQueryCheckEdit.TabStop = false;
            filterKindManualQueryCheckEdit.CheckedChanged += filterKindSavedQueryCheckEdit_CheckedChanged;
            // 
            // labelControl2
            // 
            labelControl2.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl2.Appearance.Font");
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.Name = "labelControl2";
            // 
            // labelControl3
            // 
            labelControl3.Appearance.Font = (System.Drawing.Font)resources.GetObject("labelControl3.Appearance.Font");
            resources.ApplyResources(labelControl3, "labelControl3");
            labelControl3.Name = "labelControl3";
            // 
            // progressBackgroundWorker
            // 
            progressBackgroundWorker.WorkerReportsProgress = true;
            progressBackgroundWorker.WorkerSupportsCancellation = true;
            progressBackgroundWorker.DoWork += progressBackgroundWorker_DoWork;
            progressBackgroundWorker.ProgressChanged += progressBackgroundWorker_ProgressChanged;
            progressBackgroundWorker.RunWorkerCompleted += progressBackgroundWorker_RunWorkerCompleted;
            // 
            // panelControl2
            // 
            panelControl2.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControl2.Appearance.BackColor");
            panelControl2.Appearance.Options.UseBackColor = true;
            panelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl2.Controls.Add(wizardControl);
            resources.ApplyResources(panelControl2, "panelControl2");
            panelControl2.Name = "panelControl2";
            // 
            // filterKindIDsTextEdit
            // 
            resources.ApplyResources(filterKindIDsTextEdit, "filterKindIDsTextEdit");
            filterKindIDsTextEdit.ControlValue = "";
            filterKindIDsTextEdit.Name = "filterKindIDsTextEdit";
            filterKindIDsTextEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("filterKindIDsTextEdit.Properties.Appearance.Font");
            filterKindIDsTextEdit.Properties.Appearance.Options.UseFont = true;
            filterKindIDsTextEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterKindIDsTextEdit.Properties.Buttons"))});
            filterKindIDsTextEdit.Properties.DropDownRows = 20;
            filterKindIDsTextEdit.Properties.NullValuePrompt = resources.GetString("filterKindIDsTextEdit.Properties.NullValuePrompt");
            filterKindIDsTextEdit.SelectedIndexChanged += filterKindIDsTextEdit_EditValueChanged;
            filterKindIDsTextEdit.TextChanged += filterKindIDsTextEdit_TextChanged;
            // 
            // ImportIssuesAsTestCasesFromBugTrackerWizardForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ImportIssuesAsTestCasesFromBugTrackerWizardForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += ImportIssuesAsTestCasesFromBugTrackerWizardForm_FormClosing;
            Load += ImportIssuesFromBugTrackerWizardForm_Load;
            Shown += ImportIssuesAsTestCasesFromBugTrackerWizardForm_Shown;
            ((System.ComponentModel.ISupportInitialize)wizardControl).EndInit();
            wizardControl.ResumeLayout(false);
            welcomeWizardPage.ResumeLayout(false);
            welcomeWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)serverInfoTextBox.Properties).EndInit();
            errorOccurredWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)optionsPopupMenu).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            ((System.ComponentModel.ISupportInitialize)errorTextMemoEdit.Properties).EndInit();
            successWizardPage.ResumeLayout(false);
            successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            progressWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)progressBarMarquee.Properties).EndInit();
            projectWizardPage.ResumeLayout(false);
            projectWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)projectComboBox.Properties).EndInit();
            fieldAssociationsWizardPage.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)associationsTreeView).EndInit();
            ((System.ComponentModel.ISupportInitialize)groupControl2).EndInit();
            groupControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)associationOptionsPanel).EndInit();
            associationOptionsPanel.ResumeLayout(false);
            associationOptionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)htmlEncodeTextCheckBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)detectUrlsCheckBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)associationsFormatHtmlMultiLineCheckBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)associationsTrimWhiteSpacesCheckBox.Properties).EndInit();
            tableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)sourceTabControl).EndInit();
            sourceTabControl.ResumeLayout(false);
            sourceFieldsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)sourceFieldsTreeView).EndInit();
            sourceMacrosTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)sourceMacrosTreeView).EndInit();
            sourceTextTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)sourceTextTextEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)destinationTabControl).EndInit();
            destinationTabControl.ResumeLayout(false);
            destinationFieldsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)destinationFieldsTreeView).EndInit();
            destinationQuickRowsTabPage.ResumeLayout(false);
            destinationQuickRowsTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)quickGroupFieldComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)quickStyleFieldTreeListControl).EndInit();
            destinationAttributesTabPage.ResumeLayout(false);
            destinationAttributesTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)attributeTypeComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)attributeNameComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            selectIssuesWizardPage.ResumeLayout(false);
            selectIssuesWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)issuesTreeView).EndInit();
            destinationWizardPage.ResumeLayout(false);
            destinationWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)importAttachmentsCheckEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)testCasesNameSuffixTextBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)testCasesNamePrefixTextBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)parentTestSuitTextBox.Properties).EndInit();
            queryWizardPage.ResumeLayout(false);
            queryWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)filterKindTitleTextEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)filterKindTypeComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)filterKindManualQueryComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)filterKindStoredQueryCheckEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)filterKindTitleCheckEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)filterKindIDsCheckEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)filterKindManualQueryCheckEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl2).EndInit();
            panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)filterKindIDsTextEdit.Properties).EndInit();
            ResumeLayout(false);
        }
    }
}
