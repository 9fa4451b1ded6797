namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal
{
    partial class ExportTestCasesWizardForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportTestCasesWizardForm));
            this.wizardControl = new ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl();
            this.columnSelectWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.selectAllLanguagesToExportButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.invertLanguagesToExportButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.selectNoLanguagesToExportButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.columnsToExportCheckListBox = new ExtendedControlsLibrary.Skinning.CustomListBox.MyCheckedListBoxControl();
            this.exportFormatWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.exportFormatXlsCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.exportFormatCsvCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.exportFormatXmlCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.exportFormatXlsxCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.successWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.pleaseWaitFinishLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.labelSuccessCount = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.destinationFileWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.buttonDecorateSimpleAutomatically = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.destinationFileTextEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.openFolderAfterGeneratingCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.openFileAfterGeneratingCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.buttonBrowse = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.labelControl6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.progressBarMarquee = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.statusLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.errorOccurredWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.optionsButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.detailedErrorsButton = new DevExpress.XtraBars.BarButtonItem();
            this.underlyingExceptionButton = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.errorTextMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.progressBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.columnSelectWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.columnsToExportCheckListBox)).BeginInit();
            this.exportFormatWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatXlsCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatCsvCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatXmlCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatXlsxCheckEdit.Properties)).BeginInit();
            this.successWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.destinationFileWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.destinationFileTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.openFolderAfterGeneratingCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.openFileAfterGeneratingCheckEdit.Properties)).BeginInit();
            this.progressWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).BeginInit();
            this.errorOccurredWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.False;
            this.wizardControl.AllowTransitionAnimation = false;
            this.wizardControl.Controls.Add(this.columnSelectWizardPage);
            this.wizardControl.Controls.Add(this.exportFormatWizardPage);
            this.wizardControl.Controls.Add(this.successWizardPage);
            this.wizardControl.Controls.Add(this.destinationFileWizardPage);
            this.wizardControl.Controls.Add(this.progressWizardPage);
            this.wizardControl.Controls.Add(this.errorOccurredWizardPage);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.columnSelectWizardPage,
            this.exportFormatWizardPage,
            this.destinationFileWizardPage,
            this.progressWizardPage,
            this.errorOccurredWizardPage,
            this.successWizardPage});
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl_SelectedPageChanged);
            this.wizardControl.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(this.wizardControl_SelectedPageChanging);
            this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_CancelClick);
            this.wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_NextClick);
            this.wizardControl.PrevClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl_PrevClick);
            this.wizardControl.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(this.wizardControl_CustomizeCommandButtons);
            // 
            // columnSelectWizardPage
            // 
            resources.ApplyResources(this.columnSelectWizardPage, "columnSelectWizardPage");
            this.columnSelectWizardPage.Controls.Add(this.selectAllLanguagesToExportButton);
            this.columnSelectWizardPage.Controls.Add(this.invertLanguagesToExportButton);
            this.columnSelectWizardPage.Controls.Add(this.selectNoLanguagesToExportButton);
            this.columnSelectWizardPage.Controls.Add(this.columnsToExportCheckListBox);
            this.columnSelectWizardPage.Name = "columnSelectWizardPage";
            // 
            // selectAllLanguagesToExportButton
            // 
            resources.ApplyResources(this.selectAllLanguagesToExportButton, "selectAllLanguagesToExportButton");
            this.selectAllLanguagesToExportButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("selectAllLanguagesToExportButton.Appearance.Font")));
            this.selectAllLanguagesToExportButton.Appearance.FontSizeDelta = ((int)(resources.GetObject("selectAllLanguagesToExportButton.Appearance.FontSizeDelta")));
            this.selectAllLanguagesToExportButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("selectAllLanguagesToExportButton.Appearance.FontStyleDelta")));
            this.selectAllLanguagesToExportButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("selectAllLanguagesToExportButton.Appearance.GradientMode")));
            this.selectAllLanguagesToExportButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("selectAllLanguagesToExportButton.Appearance.Image")));
            this.selectAllLanguagesToExportButton.Appearance.Options.UseFont = true;
            this.selectAllLanguagesToExportButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("selectAllLanguagesToExportButton.ImageOptions.ImageIndex")));
            this.selectAllLanguagesToExportButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("selectAllLanguagesToExportButton.ImageOptions.SvgImage")));
            this.selectAllLanguagesToExportButton.Name = "selectAllLanguagesToExportButton";
            this.selectAllLanguagesToExportButton.WantDrawFocusRectangle = true;
            this.selectAllLanguagesToExportButton.Click += new System.EventHandler(this.selectAllLanguagesToExportButton_Click);
            // 
            // invertLanguagesToExportButton
            // 
            resources.ApplyResources(this.invertLanguagesToExportButton, "invertLanguagesToExportButton");
            this.invertLanguagesToExportButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("invertLanguagesToExportButton.Appearance.Font")));
            this.invertLanguagesToExportButton.Appearance.FontSizeDelta = ((int)(resources.GetObject("invertLanguagesToExportButton.Appearance.FontSizeDelta")));
            this.invertLanguagesToExportButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("invertLanguagesToExportButton.Appearance.FontStyleDelta")));
            this.invertLanguagesToExportButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("invertLanguagesToExportButton.Appearance.GradientMode")));
            this.invertLanguagesToExportButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("invertLanguagesToExportButton.Appearance.Image")));
            this.invertLanguagesToExportButton.Appearance.Options.UseFont = true;
            this.invertLanguagesToExportButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("invertLanguagesToExportButton.ImageOptions.ImageIndex")));
            this.invertLanguagesToExportButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("invertLanguagesToExportButton.ImageOptions.SvgImage")));
            this.invertLanguagesToExportButton.Name = "invertLanguagesToExportButton";
            this.invertLanguagesToExportButton.WantDrawFocusRectangle = true;
            this.invertLanguagesToExportButton.Click += new System.EventHandler(this.invertLanguagesToExportButton_Click);
            // 
            // selectNoLanguagesToExportButton
            // 
            resources.ApplyResources(this.selectNoLanguagesToExportButton, "selectNoLanguagesToExportButton");
            this.selectNoLanguagesToExportButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("selectNoLanguagesToExportButton.Appearance.Font")));
            this.selectNoLanguagesToExportButton.Appearance.FontSizeDelta = ((int)(resources.GetObject("selectNoLanguagesToExportButton.Appearance.FontSizeDelta")));
            this.selectNoLanguagesToExportButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("selectNoLanguagesToExportButton.Appearance.FontStyleDelta")));
            this.selectNoLanguagesToExportButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("selectNoLanguagesToExportButton.Appearance.GradientMode")));
            this.selectNoLanguagesToExportButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("selectNoLanguagesToExportButton.Appearance.Image")));
            this.selectNoLanguagesToExportButton.Appearance.Options.UseFont = true;
            this.selectNoLanguagesToExportButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("selectNoLanguagesToExportButton.ImageOptions.ImageIndex")));
            this.selectNoLanguagesToExportButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("selectNoLanguagesToExportButton.ImageOptions.SvgImage")));
            this.selectNoLanguagesToExportButton.Name = "selectNoLanguagesToExportButton";
            this.selectNoLanguagesToExportButton.WantDrawFocusRectangle = true;
            this.selectNoLanguagesToExportButton.Click += new System.EventHandler(this.selectNoLanguagesToExportButton_Click);
            // 
            // columnsToExportCheckListBox
            // 
            resources.ApplyResources(this.columnsToExportCheckListBox, "columnsToExportCheckListBox");
            this.columnsToExportCheckListBox.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("columnsToExportCheckListBox.Appearance.Font")));
            this.columnsToExportCheckListBox.Appearance.FontSizeDelta = ((int)(resources.GetObject("columnsToExportCheckListBox.Appearance.FontSizeDelta")));
            this.columnsToExportCheckListBox.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("columnsToExportCheckListBox.Appearance.FontStyleDelta")));
            this.columnsToExportCheckListBox.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("columnsToExportCheckListBox.Appearance.GradientMode")));
            this.columnsToExportCheckListBox.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("columnsToExportCheckListBox.Appearance.Image")));
            this.columnsToExportCheckListBox.Appearance.Options.UseFont = true;
            this.columnsToExportCheckListBox.CheckOnClick = true;
            this.columnsToExportCheckListBox.Name = "columnsToExportCheckListBox";
            this.columnsToExportCheckListBox.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.columnsToExportCheckListBox_ItemCheck);
            this.columnsToExportCheckListBox.SelectedIndexChanged += new System.EventHandler(this.columnsToExportCheckListBox_SelectedIndexChanged);
            // 
            // exportFormatWizardPage
            // 
            resources.ApplyResources(this.exportFormatWizardPage, "exportFormatWizardPage");
            this.exportFormatWizardPage.Controls.Add(this.exportFormatXlsCheckEdit);
            this.exportFormatWizardPage.Controls.Add(this.exportFormatCsvCheckEdit);
            this.exportFormatWizardPage.Controls.Add(this.exportFormatXmlCheckEdit);
            this.exportFormatWizardPage.Controls.Add(this.exportFormatXlsxCheckEdit);
            this.exportFormatWizardPage.Name = "exportFormatWizardPage";
            // 
            // exportFormatXlsCheckEdit
            // 
            resources.ApplyResources(this.exportFormatXlsCheckEdit, "exportFormatXlsCheckEdit");
            this.exportFormatXlsCheckEdit.Name = "exportFormatXlsCheckEdit";
            this.exportFormatXlsCheckEdit.Properties.AccessibleDescription = resources.GetString("exportFormatXlsCheckEdit.Properties.AccessibleDescription");
            this.exportFormatXlsCheckEdit.Properties.AccessibleName = resources.GetString("exportFormatXlsCheckEdit.Properties.AccessibleName");
            this.exportFormatXlsCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("exportFormatXlsCheckEdit.Properties.Appearance.Font")));
            this.exportFormatXlsCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("exportFormatXlsCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.exportFormatXlsCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("exportFormatXlsCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.exportFormatXlsCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("exportFormatXlsCheckEdit.Properties.Appearance.GradientMode")));
            this.exportFormatXlsCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("exportFormatXlsCheckEdit.Properties.Appearance.Image")));
            this.exportFormatXlsCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.exportFormatXlsCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("exportFormatXlsCheckEdit.Properties.AutoHeight")));
            this.exportFormatXlsCheckEdit.Properties.AutoWidth = true;
            this.exportFormatXlsCheckEdit.Properties.Caption = resources.GetString("exportFormatXlsCheckEdit.Properties.Caption");
            this.exportFormatXlsCheckEdit.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.exportFormatXlsCheckEdit.Properties.DisplayValueChecked = resources.GetString("exportFormatXlsCheckEdit.Properties.DisplayValueChecked");
            this.exportFormatXlsCheckEdit.Properties.DisplayValueGrayed = resources.GetString("exportFormatXlsCheckEdit.Properties.DisplayValueGrayed");
            this.exportFormatXlsCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("exportFormatXlsCheckEdit.Properties.DisplayValueUnchecked");
            this.exportFormatXlsCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("exportFormatXlsCheckEdit.Properties.GlyphVerticalAlignment")));
            this.exportFormatXlsCheckEdit.Properties.RadioGroupIndex = 0;
            this.exportFormatXlsCheckEdit.TabStop = false;
            this.exportFormatXlsCheckEdit.CheckedChanged += new System.EventHandler(this.exportFormatXlsCheckEdit_CheckedChanged);
            // 
            // exportFormatCsvCheckEdit
            // 
            resources.ApplyResources(this.exportFormatCsvCheckEdit, "exportFormatCsvCheckEdit");
            this.exportFormatCsvCheckEdit.Name = "exportFormatCsvCheckEdit";
            this.exportFormatCsvCheckEdit.Properties.AccessibleDescription = resources.GetString("exportFormatCsvCheckEdit.Properties.AccessibleDescription");
            this.exportFormatCsvCheckEdit.Properties.AccessibleName = resources.GetString("exportFormatCsvCheckEdit.Properties.AccessibleName");
            this.exportFormatCsvCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("exportFormatCsvCheckEdit.Properties.Appearance.Font")));
            this.exportFormatCsvCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("exportFormatCsvCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.exportFormatCsvCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("exportFormatCsvCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.exportFormatCsvCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("exportFormatCsvCheckEdit.Properties.Appearance.GradientMode")));
            this.exportFormatCsvCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("exportFormatCsvCheckEdit.Properties.Appearance.Image")));
            this.exportFormatCsvCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.exportFormatCsvCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("exportFormatCsvCheckEdit.Properties.AutoHeight")));
            this.exportFormatCsvCheckEdit.Properties.AutoWidth = true;
            this.exportFormatCsvCheckEdit.Properties.Caption = resources.GetString("exportFormatCsvCheckEdit.Properties.Caption");
            this.exportFormatCsvCheckEdit.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.exportFormatCsvCheckEdit.Properties.DisplayValueChecked = resources.GetString("exportFormatCsvCheckEdit.Properties.DisplayValueChecked");
            this.exportFormatCsvCheckEdit.Properties.DisplayValueGrayed = resources.GetString("exportFormatCsvCheckEdit.Properties.DisplayValueGrayed");
            this.exportFormatCsvCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("exportFormatCsvCheckEdit.Properties.DisplayValueUnchecked");
            this.exportFormatCsvCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("exportFormatCsvCheckEdit.Properties.GlyphVerticalAlignment")));
            this.exportFormatCsvCheckEdit.Properties.RadioGroupIndex = 0;
            this.exportFormatCsvCheckEdit.TabStop = false;
            this.exportFormatCsvCheckEdit.CheckedChanged += new System.EventHandler(this.exportFormatCsvCheckEdit_CheckedChanged);
            // 
            // exportFormatXmlCheckEdit
            // 
            resources.ApplyResources(this.exportFormatXmlCheckEdit, "exportFormatXmlCheckEdit");
            this.exportFormatXmlCheckEdit.Name = "exportFormatXmlCheckEdit";
            this.exportFormatXmlCheckEdit.Properties.AccessibleDescription = resources.GetString("exportFormatXmlCheckEdit.Properties.AccessibleDescription");
            this.exportFormatXmlCheckEdit.Properties.AccessibleName = resources.GetString("exportFormatXmlCheckEdit.Properties.AccessibleName");
            this.exportFormatXmlCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("exportFormatXmlCheckEdit.Properties.Appearance.Font")));
            this.exportFormatXmlCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("exportFormatXmlCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.exportFormatXmlCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("exportFormatXmlCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.exportFormatXmlCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("exportFormatXmlCheckEdit.Properties.Appearance.GradientMode")));
            this.exportFormatXmlCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("exportFormatXmlCheckEdit.Properties.Appearance.Image")));
            this.exportFormatXmlCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.exportFormatXmlCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("exportFormatXmlCheckEdit.Properties.AutoHeight")));
            this.exportFormatXmlCheckEdit.Properties.AutoWidth = true;
            this.exportFormatXmlCheckEdit.Properties.Caption = resources.GetString("exportFormatXmlCheckEdit.Properties.Caption");
            this.exportFormatXmlCheckEdit.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.exportFormatXmlCheckEdit.Properties.DisplayValueChecked = resources.GetString("exportFormatXmlCheckEdit.Properties.DisplayValueChecked");
            this.exportFormatXmlCheckEdit.Properties.DisplayValueGrayed = resources.GetString("exportFormatXmlCheckEdit.Properties.DisplayValueGrayed");
            this.exportFormatXmlCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("exportFormatXmlCheckEdit.Properties.DisplayValueUnchecked");
            this.exportFormatXmlCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("exportFormatXmlCheckEdit.Properties.GlyphVerticalAlignment")));
            this.exportFormatXmlCheckEdit.Properties.RadioGroupIndex = 0;
            this.exportFormatXmlCheckEdit.TabStop = false;
            this.exportFormatXmlCheckEdit.CheckedChanged += new System.EventHandler(this.exportFormatXmlCheckEdit_CheckedChanged);
            // 
            // exportFormatXlsxCheckEdit
            // 
            resources.ApplyResources(this.exportFormatXlsxCheckEdit, "exportFormatXlsxCheckEdit");
            this.exportFormatXlsxCheckEdit.Name = "exportFormatXlsxCheckEdit";
            this.exportFormatXlsxCheckEdit.Properties.AccessibleDescription = resources.GetString("exportFormatXlsxCheckEdit.Properties.AccessibleDescription");
            this.exportFormatXlsxCheckEdit.Properties.AccessibleName = resources.GetString("exportFormatXlsxCheckEdit.Properties.AccessibleName");
            this.exportFormatXlsxCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("exportFormatXlsxCheckEdit.Properties.Appearance.Font")));
            this.exportFormatXlsxCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("exportFormatXlsxCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.exportFormatXlsxCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("exportFormatXlsxCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.exportFormatXlsxCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("exportFormatXlsxCheckEdit.Properties.Appearance.GradientMode")));
            this.exportFormatXlsxCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("exportFormatXlsxCheckEdit.Properties.Appearance.Image")));
            this.exportFormatXlsxCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.exportFormatXlsxCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("exportFormatXlsxCheckEdit.Properties.AutoHeight")));
            this.exportFormatXlsxCheckEdit.Properties.AutoWidth = true;
            this.exportFormatXlsxCheckEdit.Properties.Caption = resources.GetString("exportFormatXlsxCheckEdit.Properties.Caption");
            this.exportFormatXlsxCheckEdit.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.exportFormatXlsxCheckEdit.Properties.DisplayValueChecked = resources.GetString("exportFormatXlsxCheckEdit.Properties.DisplayValueChecked");
            this.exportFormatXlsxCheckEdit.Properties.DisplayValueGrayed = resources.GetString("exportFormatXlsxCheckEdit.Properties.DisplayValueGrayed");
            this.exportFormatXlsxCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("exportFormatXlsxCheckEdit.Properties.DisplayValueUnchecked");
            this.exportFormatXlsxCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("exportFormatXlsxCheckEdit.Properties.GlyphVerticalAlignment")));
            this.exportFormatXlsxCheckEdit.Properties.RadioGroupIndex = 0;
            this.exportFormatXlsxCheckEdit.CheckedChanged += new System.EventHandler(this.exportFormatXlsxCheckEdit_CheckedChanged);
            // 
            // successWizardPage
            // 
            resources.ApplyResources(this.successWizardPage, "successWizardPage");
            this.successWizardPage.Controls.Add(this.pleaseWaitFinishLabel);
            this.successWizardPage.Controls.Add(this.pictureBox2);
            this.successWizardPage.Controls.Add(this.labelSuccessCount);
            this.successWizardPage.Name = "successWizardPage";
            // 
            // pleaseWaitFinishLabel
            // 
            resources.ApplyResources(this.pleaseWaitFinishLabel, "pleaseWaitFinishLabel");
            this.pleaseWaitFinishLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("pleaseWaitFinishLabel.Appearance.Font")));
            this.pleaseWaitFinishLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("pleaseWaitFinishLabel.Appearance.FontSizeDelta")));
            this.pleaseWaitFinishLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("pleaseWaitFinishLabel.Appearance.FontStyleDelta")));
            this.pleaseWaitFinishLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("pleaseWaitFinishLabel.Appearance.GradientMode")));
            this.pleaseWaitFinishLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("pleaseWaitFinishLabel.Appearance.Image")));
            this.pleaseWaitFinishLabel.Appearance.Options.UseFont = true;
            this.pleaseWaitFinishLabel.Appearance.Options.UseTextOptions = true;
            this.pleaseWaitFinishLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.pleaseWaitFinishLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.pleaseWaitFinishLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.pleaseWaitFinishLabel.Name = "pleaseWaitFinishLabel";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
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
            // destinationFileWizardPage
            // 
            resources.ApplyResources(this.destinationFileWizardPage, "destinationFileWizardPage");
            this.destinationFileWizardPage.Controls.Add(this.buttonDecorateSimpleAutomatically);
            this.destinationFileWizardPage.Controls.Add(this.destinationFileTextEdit);
            this.destinationFileWizardPage.Controls.Add(this.openFolderAfterGeneratingCheckEdit);
            this.destinationFileWizardPage.Controls.Add(this.openFileAfterGeneratingCheckEdit);
            this.destinationFileWizardPage.Controls.Add(this.buttonBrowse);
            this.destinationFileWizardPage.Controls.Add(this.labelControl6);
            this.destinationFileWizardPage.Controls.Add(this.labelControl1);
            this.destinationFileWizardPage.Name = "destinationFileWizardPage";
            // 
            // buttonDecorateSimpleAutomatically
            // 
            resources.ApplyResources(this.buttonDecorateSimpleAutomatically, "buttonDecorateSimpleAutomatically");
            this.buttonDecorateSimpleAutomatically.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDecorateSimpleAutomatically.Appearance.Font")));
            this.buttonDecorateSimpleAutomatically.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonDecorateSimpleAutomatically.Appearance.FontSizeDelta")));
            this.buttonDecorateSimpleAutomatically.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonDecorateSimpleAutomatically.Appearance.FontStyleDelta")));
            this.buttonDecorateSimpleAutomatically.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonDecorateSimpleAutomatically.Appearance.GradientMode")));
            this.buttonDecorateSimpleAutomatically.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonDecorateSimpleAutomatically.Appearance.Image")));
            this.buttonDecorateSimpleAutomatically.Appearance.Options.UseFont = true;
            this.buttonDecorateSimpleAutomatically.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonDecorateSimpleAutomatically.ImageOptions.ImageIndex")));
            this.buttonDecorateSimpleAutomatically.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonDecorateSimpleAutomatically.ImageOptions.SvgImage")));
            this.buttonDecorateSimpleAutomatically.Name = "buttonDecorateSimpleAutomatically";
            this.buttonDecorateSimpleAutomatically.WantDrawFocusRectangle = true;
            this.buttonDecorateSimpleAutomatically.Click += new System.EventHandler(this.buttonDecorateSimpleAutomatically_Click);
            // 
            // destinationFileTextEdit
            // 
            resources.ApplyResources(this.destinationFileTextEdit, "destinationFileTextEdit");
            this.destinationFileTextEdit.Name = "destinationFileTextEdit";
            this.destinationFileTextEdit.Properties.AcceptsReturn = false;
            this.destinationFileTextEdit.Properties.AccessibleDescription = resources.GetString("destinationFileTextEdit.Properties.AccessibleDescription");
            this.destinationFileTextEdit.Properties.AccessibleName = resources.GetString("destinationFileTextEdit.Properties.AccessibleName");
            this.destinationFileTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("destinationFileTextEdit.Properties.Appearance.Font")));
            this.destinationFileTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("destinationFileTextEdit.Properties.Appearance.FontSizeDelta")));
            this.destinationFileTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("destinationFileTextEdit.Properties.Appearance.FontStyleDelta")));
            this.destinationFileTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("destinationFileTextEdit.Properties.Appearance.GradientMode")));
            this.destinationFileTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("destinationFileTextEdit.Properties.Appearance.Image")));
            this.destinationFileTextEdit.Properties.Appearance.Options.UseFont = true;
            this.destinationFileTextEdit.Properties.NullValuePrompt = resources.GetString("destinationFileTextEdit.Properties.NullValuePrompt");
            this.destinationFileTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("destinationFileTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.destinationFileTextEdit.EditValueChanged += new System.EventHandler(this.destinationFileTextEdit_EditValueChanged);
            // 
            // openFolderAfterGeneratingCheckEdit
            // 
            resources.ApplyResources(this.openFolderAfterGeneratingCheckEdit, "openFolderAfterGeneratingCheckEdit");
            this.openFolderAfterGeneratingCheckEdit.Name = "openFolderAfterGeneratingCheckEdit";
            this.openFolderAfterGeneratingCheckEdit.Properties.AccessibleDescription = resources.GetString("openFolderAfterGeneratingCheckEdit.Properties.AccessibleDescription");
            this.openFolderAfterGeneratingCheckEdit.Properties.AccessibleName = resources.GetString("openFolderAfterGeneratingCheckEdit.Properties.AccessibleName");
            this.openFolderAfterGeneratingCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.Appearance.Font")));
            this.openFolderAfterGeneratingCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.openFolderAfterGeneratingCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.openFolderAfterGeneratingCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.Appearance.GradientMode")));
            this.openFolderAfterGeneratingCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.Appearance.Image")));
            this.openFolderAfterGeneratingCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.openFolderAfterGeneratingCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.AutoHeight")));
            this.openFolderAfterGeneratingCheckEdit.Properties.AutoWidth = true;
            this.openFolderAfterGeneratingCheckEdit.Properties.Caption = resources.GetString("openFolderAfterGeneratingCheckEdit.Properties.Caption");
            this.openFolderAfterGeneratingCheckEdit.Properties.DisplayValueChecked = resources.GetString("openFolderAfterGeneratingCheckEdit.Properties.DisplayValueChecked");
            this.openFolderAfterGeneratingCheckEdit.Properties.DisplayValueGrayed = resources.GetString("openFolderAfterGeneratingCheckEdit.Properties.DisplayValueGrayed");
            this.openFolderAfterGeneratingCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("openFolderAfterGeneratingCheckEdit.Properties.DisplayValueUnchecked");
            this.openFolderAfterGeneratingCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("openFolderAfterGeneratingCheckEdit.Properties.GlyphVerticalAlignment")));
            // 
            // openFileAfterGeneratingCheckEdit
            // 
            resources.ApplyResources(this.openFileAfterGeneratingCheckEdit, "openFileAfterGeneratingCheckEdit");
            this.openFileAfterGeneratingCheckEdit.Name = "openFileAfterGeneratingCheckEdit";
            this.openFileAfterGeneratingCheckEdit.Properties.AccessibleDescription = resources.GetString("openFileAfterGeneratingCheckEdit.Properties.AccessibleDescription");
            this.openFileAfterGeneratingCheckEdit.Properties.AccessibleName = resources.GetString("openFileAfterGeneratingCheckEdit.Properties.AccessibleName");
            this.openFileAfterGeneratingCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.Appearance.Font")));
            this.openFileAfterGeneratingCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.openFileAfterGeneratingCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.openFileAfterGeneratingCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.Appearance.GradientMode")));
            this.openFileAfterGeneratingCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.Appearance.Image")));
            this.openFileAfterGeneratingCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.openFileAfterGeneratingCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.AutoHeight")));
            this.openFileAfterGeneratingCheckEdit.Properties.AutoWidth = true;
            this.openFileAfterGeneratingCheckEdit.Properties.Caption = resources.GetString("openFileAfterGeneratingCheckEdit.Properties.Caption");
            this.openFileAfterGeneratingCheckEdit.Properties.DisplayValueChecked = resources.GetString("openFileAfterGeneratingCheckEdit.Properties.DisplayValueChecked");
            this.openFileAfterGeneratingCheckEdit.Properties.DisplayValueGrayed = resources.GetString("openFileAfterGeneratingCheckEdit.Properties.DisplayValueGrayed");
            this.openFileAfterGeneratingCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("openFileAfterGeneratingCheckEdit.Properties.DisplayValueUnchecked");
            this.openFileAfterGeneratingCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("openFileAfterGeneratingCheckEdit.Properties.GlyphVerticalAlignment")));
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonBrowse.Appearance.Font")));
            this.buttonBrowse.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonBrowse.Appearance.FontSizeDelta")));
            this.buttonBrowse.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonBrowse.Appearance.FontStyleDelta")));
            this.buttonBrowse.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonBrowse.Appearance.GradientMode")));
            this.buttonBrowse.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowse.Appearance.Image")));
            this.buttonBrowse.Appearance.Options.UseFont = true;
            this.buttonBrowse.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonBrowse.ImageOptions.ImageIndex")));
            this.buttonBrowse.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonBrowse.ImageOptions.SvgImage")));
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.WantDrawFocusRectangle = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelControl6
            // 
            resources.ApplyResources(this.labelControl6, "labelControl6");
            this.labelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl6.Appearance.Font")));
            this.labelControl6.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl6.Appearance.FontSizeDelta")));
            this.labelControl6.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl6.Appearance.FontStyleDelta")));
            this.labelControl6.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("labelControl6.Appearance.ForeColor")));
            this.labelControl6.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl6.Appearance.GradientMode")));
            this.labelControl6.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl6.Appearance.Image")));
            this.labelControl6.Appearance.Options.UseFont = true;
            this.labelControl6.Appearance.Options.UseForeColor = true;
            this.labelControl6.Name = "labelControl6";
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.labelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl1.Appearance.FontSizeDelta")));
            this.labelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl1.Appearance.FontStyleDelta")));
            this.labelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl1.Appearance.GradientMode")));
            this.labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Name = "labelControl1";
            // 
            // progressWizardPage
            // 
            resources.ApplyResources(this.progressWizardPage, "progressWizardPage");
            this.progressWizardPage.Controls.Add(this.progressBarMarquee);
            this.progressWizardPage.Controls.Add(this.statusLabel);
            this.progressWizardPage.Name = "progressWizardPage";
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
            this.errorOccurredWizardPage.Controls.Add(this.optionsButton);
            this.errorOccurredWizardPage.Controls.Add(this.errorTextMemoEdit);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlLeft);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlRight);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlBottom);
            this.errorOccurredWizardPage.Controls.Add(this.barDockControlTop);
            this.errorOccurredWizardPage.Name = "errorOccurredWizardPage";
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
            this.optionsButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("optionsButton.ImageOptions.ImageIndex")));
            this.optionsButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            this.optionsButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("optionsButton.ImageOptions.SvgImage")));
            this.optionsButton.Name = "optionsButton";
            // 
            // optionsPopupMenu
            // 
            this.optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.detailedErrorsButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.underlyingExceptionButton)});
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
            this.detailedErrorsButton.Id = 5;
            this.detailedErrorsButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.ImageIndex")));
            this.detailedErrorsButton.ImageOptions.LargeImageIndex = ((int)(resources.GetObject("detailedErrorsButton.ImageOptions.LargeImageIndex")));
            this.detailedErrorsButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("detailedErrorsButton.ImageOptions.SvgImage")));
            this.detailedErrorsButton.Name = "detailedErrorsButton";
            this.detailedErrorsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.detailedErrorsButton_ItemClick);
            // 
            // underlyingExceptionButton
            // 
            resources.ApplyResources(this.underlyingExceptionButton, "underlyingExceptionButton");
            this.underlyingExceptionButton.Id = 6;
            this.underlyingExceptionButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("underlyingExceptionButton.ImageOptions.ImageIndex")));
            this.underlyingExceptionButton.ImageOptions.LargeImageIndex = ((int)(resources.GetObject("underlyingExceptionButton.ImageOptions.LargeImageIndex")));
            this.underlyingExceptionButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("underlyingExceptionButton.ImageOptions.SvgImage")));
            this.underlyingExceptionButton.Name = "underlyingExceptionButton";
            this.underlyingExceptionButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.underylingExceptionButton_ItemClick);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this.errorOccurredWizardPage;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.detailedErrorsButton,
            this.underlyingExceptionButton});
            this.barManager.MaxItemId = 7;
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
            // progressBackgroundWorker
            // 
            this.progressBackgroundWorker.WorkerReportsProgress = true;
            this.progressBackgroundWorker.WorkerSupportsCancellation = true;
            this.progressBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.progressBackgroundWorker_DoWork);
            this.progressBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.progressBackgroundWorker_ProgressChanged);
            this.progressBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.progressBackgroundWorker_RunWorkerCompleted);
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            this.panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
            this.panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
            this.panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
            this.panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.wizardControl);
            this.panelControl1.Name = "panelControl1";
            // 
            // ExportTestCasesWizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ExportTestCasesWizardForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ExportTestCasesWizardForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ExportTestCasesWizardForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ExportTestCasesWizardForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportTestCasesWizardForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExportTestCasesWizardForm_FormClosing);
            this.Load += new System.EventHandler(this.ExportTestCasesWizardForm_Load);
            this.Shown += new System.EventHandler(this.ExportTestCasesWizardForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.columnSelectWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.columnsToExportCheckListBox)).EndInit();
            this.exportFormatWizardPage.ResumeLayout(false);
            this.exportFormatWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatXlsCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatCsvCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatXmlCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportFormatXlsxCheckEdit.Properties)).EndInit();
            this.successWizardPage.ResumeLayout(false);
            this.successWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.destinationFileWizardPage.ResumeLayout(false);
            this.destinationFileWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.destinationFileTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.openFolderAfterGeneratingCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.openFileAfterGeneratingCheckEdit.Properties)).EndInit();
            this.progressWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).EndInit();
            this.errorOccurredWizardPage.ResumeLayout(false);
            this.errorOccurredWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private ExtendedControlsLibrary.Skinning.CustomWizard.NoHeaderWizardControl wizardControl;
        private DevExpress.XtraWizard.WelcomeWizardPage columnSelectWizardPage;
        private DevExpress.XtraWizard.WizardPage exportFormatWizardPage;
        private DevExpress.XtraWizard.CompletionWizardPage successWizardPage;
        private DevExpress.XtraWizard.WizardPage destinationFileWizardPage;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDecorateSimpleAutomatically;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit destinationFileTextEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit openFolderAfterGeneratingCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit openFileAfterGeneratingCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonBrowse;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl6;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit exportFormatXlsCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit exportFormatXmlCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit exportFormatXlsxCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit exportFormatCsvCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton selectAllLanguagesToExportButton;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton invertLanguagesToExportButton;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton selectNoLanguagesToExportButton;
        private ExtendedControlsLibrary.Skinning.CustomListBox.MyCheckedListBoxControl columnsToExportCheckListBox;
        private DevExpress.XtraWizard.WizardPage progressWizardPage;
        private DevExpress.XtraEditors.MarqueeProgressBarControl progressBarMarquee;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl statusLabel;
        private DevExpress.XtraWizard.WizardPage errorOccurredWizardPage;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.PopupMenu optionsPopupMenu;
        private DevExpress.XtraBars.BarManager barManager;
        private System.ComponentModel.BackgroundWorker progressBackgroundWorker;
        private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsButton;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit errorTextMemoEdit;
        private System.Windows.Forms.PictureBox pictureBox2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelSuccessCount;
        private DevExpress.XtraBars.BarButtonItem detailedErrorsButton;
        private DevExpress.XtraBars.BarButtonItem underlyingExceptionButton;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl pleaseWaitFinishLabel;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
    }
}
