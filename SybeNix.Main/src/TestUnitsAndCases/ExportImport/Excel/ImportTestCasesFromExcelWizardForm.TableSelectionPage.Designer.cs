namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using SybeNix.Main.Helper.Base;

public partial class ImportTestCasesFromExcelWizardForm : ExtendedFormBase
{
	private void InitializeComponentPart4()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportTestCasesFromExcelWizardForm));
		startRowIndexControl.Properties.NullValuePrompt = resources.GetString("startRowIndexControl.Properties.NullValuePrompt");
		startRowIndexControl.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("startRowIndexControl.Properties.NullValuePromptShowForEmptyValue");
		this.startRowIndexControl.ValueChanged += new global::System.EventHandler(this.startRowIndexControl_ValueChanged);
		// 
		// firstRowContainsHeadlineCheckBox
		// 
		resources.ApplyResources(this.firstRowContainsHeadlineCheckBox, "firstRowContainsHeadlineCheckBox");
		firstRowContainsHeadlineCheckBox.Name = "firstRowContainsHeadlineCheckBox";
		firstRowContainsHeadlineCheckBox.Properties.AccessibleDescription = resources.GetString("firstRowContainsHeadlineCheckBox.Properties.AccessibleDescription");
		firstRowContainsHeadlineCheckBox.Properties.AccessibleName = resources.GetString("firstRowContainsHeadlineCheckBox.Properties.AccessibleName");
		firstRowContainsHeadlineCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("firstRowContainsHeadlineCheckBox.Properties.Appearance.Font");
		firstRowContainsHeadlineCheckBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("firstRowContainsHeadlineCheckBox.Properties.Appearance.FontSizeDelta");
		firstRowContainsHeadlineCheckBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("firstRowContainsHeadlineCheckBox.Properties.Appearance.FontStyleDelta");
		firstRowContainsHeadlineCheckBox.Properties.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("firstRowContainsHeadlineCheckBox.Properties.Appearance.GradientMode");
		firstRowContainsHeadlineCheckBox.Properties.Appearance.Image = (Image)resources.GetObject("firstRowContainsHeadlineCheckBox.Properties.Appearance.Image");
		firstRowContainsHeadlineCheckBox.Properties.Appearance.Options.UseFont = true;
		firstRowContainsHeadlineCheckBox.Properties.AutoHeight = (bool)resources.GetObject("firstRowContainsHeadlineCheckBox.Properties.AutoHeight");
		firstRowContainsHeadlineCheckBox.Properties.AutoWidth = true;
		firstRowContainsHeadlineCheckBox.Properties.Caption = resources.GetString("firstRowContainsHeadlineCheckBox.Properties.Caption");
		firstRowContainsHeadlineCheckBox.Properties.DisplayValueChecked = resources.GetString("firstRowContainsHeadlineCheckBox.Properties.DisplayValueChecked");
		firstRowContainsHeadlineCheckBox.Properties.DisplayValueGrayed = resources.GetString("firstRowContainsHeadlineCheckBox.Properties.DisplayValueGrayed");
		firstRowContainsHeadlineCheckBox.Properties.DisplayValueUnchecked = resources.GetString("firstRowContainsHeadlineCheckBox.Properties.DisplayValueUnchecked");
		firstRowContainsHeadlineCheckBox.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("firstRowContainsHeadlineCheckBox.Properties.GlyphVerticalAlignment");
		this.firstRowContainsHeadlineCheckBox.CheckedChanged += new global::System.EventHandler(this.firstRowContainsHeadlineCheckBox_CheckedChanged);
		// 
		// myLabelControl7
		// 
		resources.ApplyResources(this.myLabelControl7, "myLabelControl7");
		myLabelControl7.Appearance.Font = (Font)resources.GetObject("myLabelControl7.Appearance.Font");
		myLabelControl7.Appearance.FontSizeDelta = (int)resources.GetObject("myLabelControl7.Appearance.FontSizeDelta");
		myLabelControl7.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("myLabelControl7.Appearance.FontStyleDelta");
		myLabelControl7.Appearance.ForeColor = (Color)resources.GetObject("myLabelControl7.Appearance.ForeColor");
		myLabelControl7.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myLabelControl7.Appearance.GradientMode");
		myLabelControl7.Appearance.Image = (Image)resources.GetObject("myLabelControl7.Appearance.Image");
		myLabelControl7.Appearance.Options.UseFont = true;
		myLabelControl7.Appearance.Options.UseForeColor = true;
		myLabelControl7.Appearance.Options.UseTextOptions = true;
		myLabelControl7.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		myLabelControl7.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.myLabelControl7.Name = "myLabelControl7";
		// 
		// myLabelControl6
		// 
		resources.ApplyResources(this.myLabelControl6, "myLabelControl6");
		myLabelControl6.Appearance.Font = (Font)resources.GetObject("myLabelControl6.Appearance.Font");
		myLabelControl6.Appearance.FontSizeDelta = (int)resources.GetObject("myLabelControl6.Appearance.FontSizeDelta");
		myLabelControl6.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("myLabelControl6.Appearance.FontStyleDelta");
		myLabelControl6.Appearance.ForeColor = (Color)resources.GetObject("myLabelControl6.Appearance.ForeColor");
		myLabelControl6.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myLabelControl6.Appearance.GradientMode");
		myLabelControl6.Appearance.Image = (Image)resources.GetObject("myLabelControl6.Appearance.Image");
		myLabelControl6.Appearance.Options.UseFont = true;
		myLabelControl6.Appearance.Options.UseForeColor = true;
		myLabelControl6.Appearance.Options.UseTextOptions = true;
		myLabelControl6.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		myLabelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.myLabelControl6.Name = "myLabelControl6";
		// 
		// myLabelControl5
		// 
		resources.ApplyResources(this.myLabelControl5, "myLabelControl5");
		myLabelControl5.Appearance.Font = (Font)resources.GetObject("myLabelControl5.Appearance.Font");
		myLabelControl5.Appearance.FontSizeDelta = (int)resources.GetObject("myLabelControl5.Appearance.FontSizeDelta");
		myLabelControl5.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("myLabelControl5.Appearance.FontStyleDelta");
		myLabelControl5.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myLabelControl5.Appearance.GradientMode");
		myLabelControl5.Appearance.Image = (Image)resources.GetObject("myLabelControl5.Appearance.Image");
		myLabelControl5.Appearance.Options.UseFont = true;
		myLabelControl5.Appearance.Options.UseTextOptions = true;
		myLabelControl5.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		myLabelControl5.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.myLabelControl5.Name = "myLabelControl5";
		// 
		// myLabelControl4
		// 
		resources.ApplyResources(this.myLabelControl4, "myLabelControl4");
		myLabelControl4.Appearance.Font = (Font)resources.GetObject("myLabelControl4.Appearance.Font");
		myLabelControl4.Appearance.FontSizeDelta = (int)resources.GetObject("myLabelControl4.Appearance.FontSizeDelta");
		myLabelControl4.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("myLabelControl4.Appearance.FontStyleDelta");
		myLabelControl4.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myLabelControl4.Appearance.GradientMode");
		myLabelControl4.Appearance.Image = (Image)resources.GetObject("myLabelControl4.Appearance.Image");
		myLabelControl4.Appearance.Options.UseFont = true;
		myLabelControl4.Appearance.Options.UseTextOptions = true;
		myLabelControl4.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		myLabelControl4.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.myLabelControl4.Name = "myLabelControl4";
		// 
		// myLabelControl3
		// 
		resources.ApplyResources(this.myLabelControl3, "myLabelControl3");
		myLabelControl3.Appearance.Font = (Font)resources.GetObject("myLabelControl3.Appearance.Font");
		myLabelControl3.Appearance.FontSizeDelta = (int)resources.GetObject("myLabelControl3.Appearance.FontSizeDelta");
		myLabelControl3.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("myLabelControl3.Appearance.FontStyleDelta");
		myLabelControl3.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myLabelControl3.Appearance.GradientMode");
		myLabelControl3.Appearance.Image = (Image)resources.GetObject("myLabelControl3.Appearance.Image");
		myLabelControl3.Appearance.Options.UseFont = true;
		myLabelControl3.Appearance.Options.UseTextOptions = true;
		myLabelControl3.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		myLabelControl3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.myLabelControl3.Name = "myLabelControl3";
		// 
		// myLabelControl2
		// 
		resources.ApplyResources(this.myLabelControl2, "myLabelControl2");
		myLabelControl2.Appearance.Font = (Font)resources.GetObject("myLabelControl2.Appearance.Font");
		myLabelControl2.Appearance.FontSizeDelta = (int)resources.GetObject("myLabelControl2.Appearance.FontSizeDelta");
		myLabelControl2.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("myLabelControl2.Appearance.FontStyleDelta");
		myLabelControl2.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myLabelControl2.Appearance.GradientMode");
		myLabelControl2.Appearance.Image = (Image)resources.GetObject("myLabelControl2.Appearance.Image");
		myLabelControl2.Appearance.Options.UseFont = true;
		myLabelControl2.Appearance.Options.UseTextOptions = true;
		myLabelControl2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		myLabelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.myLabelControl2.Name = "myLabelControl2";
		// 
		// tableListView
		// 
		resources.ApplyResources(this.tableListView, "tableListView");
		tableListView.Appearance.Font = (Font)resources.GetObject("tableListView.Appearance.Font");
		tableListView.Appearance.FontSizeDelta = (int)resources.GetObject("tableListView.Appearance.FontSizeDelta");
		tableListView.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("tableListView.Appearance.FontStyleDelta");
		tableListView.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("tableListView.Appearance.GradientMode");
		tableListView.Appearance.Image = (Image)resources.GetObject("tableListView.Appearance.Image");
		tableListView.Appearance.Options.UseFont = true;
		this.tableListView.Name = "tableListView";
		this.tableListView.SelectedIndexChanged += new global::System.EventHandler(this.tableListView_SelectedIndexChanged);
		// 
		// rangeRadioButton
		// 
		resources.ApplyResources(this.rangeRadioButton, "rangeRadioButton");
		rangeRadioButton.Name = "rangeRadioButton";
		rangeRadioButton.Properties.AccessibleDescription = resources.GetString("rangeRadioButton.Properties.AccessibleDescription");
		rangeRadioButton.Properties.AccessibleName = resources.GetString("rangeRadioButton.Properties.AccessibleName");
		rangeRadioButton.Properties.Appearance.Font = (Font)resources.GetObject("rangeRadioButton.Properties.Appearance.Font");
		rangeRadioButton.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("rangeRadioButton.Properties.Appearance.FontSizeDelta");
		rangeRadioButton.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("rangeRadioButton.Properties.Appearance.FontStyleDelta");
		rangeRadioButton.Properties.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("rangeRadioButton.Properties.Appearance.GradientMode");
		rangeRadioButton.Properties.Appearance.Image = (Image)resources.GetObject("rangeRadioButton.Properties.Appearance.Image");
		rangeRadioButton.Properties.Appearance.Options.UseFont = true;
		rangeRadioButton.Properties.AutoHeight = (bool)resources.GetObject("rangeRadioButton.Properties.AutoHeight");
		rangeRadioButton.Properties.AutoWidth = true;
		rangeRadioButton.Properties.Caption = resources.GetString("rangeRadioButton.Properties.Caption");
		rangeRadioButton.Properties.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
		rangeRadioButton.Properties.DisplayValueChecked = resources.GetString("rangeRadioButton.Properties.DisplayValueChecked");
		rangeRadioButton.Properties.DisplayValueGrayed = resources.GetString("rangeRadioButton.Properties.DisplayValueGrayed");
		rangeRadioButton.Properties.DisplayValueUnchecked = resources.GetString("rangeRadioButton.Properties.DisplayValueUnchecked");
		rangeRadioButton.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("rangeRadioButton.Properties.GlyphVerticalAlignment");
		rangeRadioButton.Properties.RadioGroupIndex = 1;
		rangeRadioButton.TabStop = false;
		this.rangeRadioButton.CheckedChanged += new global::System.EventHandler(this.rangeRadioButton_CheckedChanged);
		// 
		// tableRadioButton
		// 
		resources.ApplyResources(this.tableRadioButton, "tableRadioButton");
		this.tableRadioButton.Name = "tableRadioButton";
		tableRadioButton.Properties.AccessibleDescription = resources.GetString("tableRadioButton.Properties.AccessibleDescription");
		tableRadioButton.Properties.AccessibleName = resources.GetString("tableRadioButton.Properties.AccessibleName");
		tableRadioButton.Properties.Appearance.Font = (Font)resources.GetObject("tableRadioButton.Properties.Appearance.Font");
		tableRadioButton.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("tableRadioButton.Properties.Appearance.FontSizeDelta");
		tableRadioButton.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("tableRadioButton.Properties.Appearance.FontStyleDelta");
		tableRadioButton.Properties.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("tableRadioButton.Properties.Appearance.GradientMode");
		tableRadioButton.Properties.Appearance.Image = (Image)resources.GetObject("tableRadioButton.Properties.Appearance.Image");
		tableRadioButton.Properties.Appearance.Options.UseFont = true;
		tableRadioButton.Properties.AutoHeight = (bool)resources.GetObject("tableRadioButton.Properties.AutoHeight");
		tableRadioButton.Properties.AutoWidth = true;
		tableRadioButton.Properties.Caption = resources.GetString("tableRadioButton.Properties.Caption");
		tableRadioButton.Properties.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
		tableRadioButton.Properties.DisplayValueChecked = resources.GetString("tableRadioButton.Properties.DisplayValueChecked");
		tableRadioButton.Properties.DisplayValueGrayed = resources.GetString("tableRadioButton.Properties.DisplayValueGrayed");
		tableRadioButton.Properties.DisplayValueUnchecked = resources.GetString("tableRadioButton.Properties.DisplayValueUnchecked");
		tableRadioButton.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("tableRadioButton.Properties.GlyphVerticalAlignment");
		tableRadioButton.Properties.RadioGroupIndex = 1;
		this.tableRadioButton.CheckedChanged += new global::System.EventHandler(this.tableRadioButton_CheckedChanged);
		// 
		// myLabelControl1
		// 
		resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
		myLabelControl1.Appearance.Font = (Font)resources.GetObject("myLabelControl1.Appearance.Font");
		myLabelControl1.Appearance.FontSizeDelta = (int)resources.GetObject("myLabelControl1.Appearance.FontSizeDelta");
		myLabelControl1.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("myLabelControl1.Appearance.FontStyleDelta");
		myLabelControl1.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("myLabelControl1.Appearance.GradientMode");
		myLabelControl1.Appearance.Image = (Image)resources.GetObject("myLabelControl1.Appearance.Image");
		myLabelControl1.Appearance.Options.UseFont = true;
		myLabelControl1.Appearance.Options.UseTextOptions = true;
		myLabelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.myLabelControl1.Name = "myLabelControl1";
		// 
		// previewGrid
		// 
		resources.ApplyResources(this.previewGrid, "previewGrid");
		this.previewGrid.AllowUserToAddRows = false;
		this.previewGrid.AllowUserToDeleteRows = false;
		this.previewGrid.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
		this.previewGrid.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.previewGrid.EditMode = global::System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
		this.previewGrid.MultiSelect = false;
		this.previewGrid.Name = "previewGrid";
		// 
		// updatePreviewTimer
		// 
		this.updatePreviewTimer.Interval = 200;
		this.updatePreviewTimer.Tick += new global::System.EventHandler(this.updatePreviewTimer_Tick);
		// 
		// importBackgroundWorker
		// 
		this.importBackgroundWorker.WorkerReportsProgress = true;
		this.importBackgroundWorker.WorkerSupportsCancellation = true;
		this.importBackgroundWorker.DoWork += new global::System.ComponentModel.DoWorkEventHandler(this.importBackgroundWorker_DoWork);
		this.importBackgroundWorker.ProgressChanged += new global::System.ComponentModel.ProgressChangedEventHandler(this.importBackgroundWorker_ProgressChanged);
		this.importBackgroundWorker.RunWorkerCompleted += new global::System.ComponentModel.RunWorkerCompletedEventHandler(this.importBackgroundWorker_RunWorkerCompleted);
		// 
		// $this
		// 
		resources.ApplyResources(this, "$this");
		this.Appearance.FontSizeDelta = (int)resources.GetObject("ImportTestCasesFromExcelWizardForm.Appearance.FontSizeDelta");
		this.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("ImportTestCasesFromExcelWizardForm.Appearance.FontStyleDelta");
		this.Appearance.GradientMode = (global::System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ImportTestCasesFromExcelWizardForm.Appearance.GradientMode");
		this.Appearance.Image = (Image)resources.GetObject("ImportTestCasesFromExcelWizardForm.Appearance.Image");
		this.Appearance.Options.UseFont = true;
		this.AutoScaleDimensions = new SizeF(7F, 15F);
		this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.panelControl1);
		this.MaximizeBox = true;
		this.MinimizeBox = false;
		this.Name = "ImportTestCasesFromExcelWizardForm";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.FormClosing += new global::System.Windows.Forms.FormClosingEventHandler(this.importTestCasesFromExcelWizardForm_FormClosing);
		this.Load += new global::System.EventHandler(this.importTestCasesFromExcelWizardForm_Load);
		((global::System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
		this.panelControl1.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
		this.wizardControl.ResumeLayout(false);
		this.sourceSelectWizardPage.ResumeLayout(false);
		this.sourceSelectWizardPage.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.importSettingsFileTextEdit.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.sourceFilePathTextBox.Properties)).EndInit();
		this.successWizardPage.ResumeLayout(false);
		this.successWizardPage.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
		this.processingWizardPage.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.progressBarMarquee.Properties)).EndInit();
		this.errorOccurredWizardPage.ResumeLayout(false);
		this.errorOccurredWizardPage.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.errorTextMemoEdit.Properties)).EndInit();
		this.fieldAssociationsWizardPage.ResumeLayout(false);
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel2.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
		this.groupControl1.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.associationsTreeView)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
		this.groupControl2.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.associationOptionsPanel)).EndInit();
		this.associationOptionsPanel.ResumeLayout(false);
		this.associationOptionsPanel.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.htmlEncodeTextCheckBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.associationsFormatHtmlMultiLineCheckBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.detectUrlsCheckBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.associationsTrimWhiteSpacesCheckBox.Properties)).EndInit();
		this.tableLayoutPanel3.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.sourceTabControl)).EndInit();
		this.sourceTabControl.ResumeLayout(false);
		this.sourceFieldsTabPage.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.sourceFieldsTreeView)).EndInit();
		this.sourceMacrosTabPage.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.sourceMacrosTreeView)).EndInit();
		this.sourceTextTabPage.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.sourceTextTextEdit.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.destinationTabControl)).EndInit();
		this.destinationTabControl.ResumeLayout(false);
		this.destinationFieldsTabPage.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.destinationFieldsTreeView)).EndInit();
		this.destinationQuickRowsTabPage.ResumeLayout(false);
		this.destinationQuickRowsTabPage.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.quickGroupFieldComboBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.quickStyleFieldTreeListControl)).EndInit();
		this.destinationAttributesTabPage.ResumeLayout(false);
		this.destinationAttributesTabPage.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.attributeTypeComboBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.attributeNameComboBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.myPanelControl1)).EndInit();
		this.myPanelControl1.ResumeLayout(false);
		this.destinationWizardPage.ResumeLayout(false);
		this.destinationWizardPage.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.testCasesNameSuffixTextBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.testCasesNamePrefixTextBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.parentTestSuitTextBox.Properties)).EndInit();
		this.tableSelectionWizardPage.ResumeLayout(false);
		this.tableSelectionWizardPage.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.groupControl3)).EndInit();
		this.groupControl3.ResumeLayout(false);
		this.groupControl3.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.rowCountControl.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.columnCountControl.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.startColumnIndexControl.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.startRowIndexControl.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.firstRowContainsHeadlineCheckBox.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.tableListView)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.rangeRadioButton.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.tableRadioButton.Properties)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.previewGrid)).EndInit();
		this.ResumeLayout(false);
	}
}
