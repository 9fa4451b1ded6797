using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
    public partial class ImportTestCasesFromExcelWizardForm : ExtendedFormBase
    {
        #region Windows Form Designer 

        /// <summary>
        /// Layout comes from localized resources; row editors cap at 40000, column editors at 1000.
        /// </summary>
        private void InitializeComponentPart3()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportTestCasesFromExcelWizardForm));
            treeListColumn1.ImageOptions.ImageIndex = ((int)(resources.GetObject("treeListColumn1.ImageOptions.ImageIndex")));
            treeListColumn1.Name = "treeListColumn1";
            resources.ApplyResources(this.destinationAttributesTabPage, "destinationAttributesTabPage");
            this.destinationAttributesTabPage.Controls.Add(this.attributeTypeComboBox);
            this.destinationAttributesTabPage.Controls.Add(this.attributeNameComboBox);
            this.destinationAttributesTabPage.Controls.Add(this.labelControl12);
            this.destinationAttributesTabPage.Controls.Add(this.labelControl11);
            this.destinationAttributesTabPage.Name = "destinationAttributesTabPage";
            resources.ApplyResources(this.attributeTypeComboBox, "attributeTypeComboBox");
            this.attributeTypeComboBox.Name = "attributeTypeComboBox";
            this.attributeTypeComboBox.Properties.AccessibleDescription = resources.GetString("attributeTypeComboBox.Properties.AccessibleDescription");
            this.attributeTypeComboBox.Properties.AccessibleName = resources.GetString("attributeTypeComboBox.Properties.AccessibleName");
            this.attributeTypeComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributeTypeComboBox.Properties.Appearance.Font")));
            this.attributeTypeComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("attributeTypeComboBox.Properties.Appearance.FontSizeDelta")));
            this.attributeTypeComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("attributeTypeComboBox.Properties.Appearance.FontStyleDelta")));
            this.attributeTypeComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attributeTypeComboBox.Properties.Appearance.GradientMode")));
            this.attributeTypeComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("attributeTypeComboBox.Properties.Appearance.Image")));
            this.attributeTypeComboBox.Properties.Appearance.Options.UseFont = true;
            this.attributeTypeComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("attributeTypeComboBox.Properties.AutoHeight")));
            this.attributeTypeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("attributeTypeComboBox.Properties.Buttons"))))});
            this.attributeTypeComboBox.Properties.DropDownRows = 20;
            this.attributeTypeComboBox.Properties.NullValuePrompt = resources.GetString("attributeTypeComboBox.Properties.NullValuePrompt");
            this.attributeTypeComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("attributeTypeComboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.attributeTypeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.attributeTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.attributeTypeComboBox_SelectedIndexChanged_1);
            resources.ApplyResources(this.attributeNameComboBox, "attributeNameComboBox");
            this.attributeNameComboBox.Name = "attributeNameComboBox";
            this.attributeNameComboBox.Properties.AccessibleDescription = resources.GetString("attributeNameComboBox.Properties.AccessibleDescription");
            this.attributeNameComboBox.Properties.AccessibleName = resources.GetString("attributeNameComboBox.Properties.AccessibleName");
            this.attributeNameComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributeNameComboBox.Properties.Appearance.Font")));
            this.attributeNameComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("attributeNameComboBox.Properties.Appearance.FontSizeDelta")));
            this.attributeNameComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("attributeNameComboBox.Properties.Appearance.FontStyleDelta")));
            this.attributeNameComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attributeNameComboBox.Properties.Appearance.GradientMode")));
            this.attributeNameComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("attributeNameComboBox.Properties.Appearance.Image")));
            this.attributeNameComboBox.Properties.Appearance.Options.UseFont = true;
            this.attributeNameComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("attributeNameComboBox.Properties.AutoHeight")));
            this.attributeNameComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("attributeNameComboBox.Properties.Buttons"))))});
            this.attributeNameComboBox.Properties.DropDownRows = 20;
            this.attributeNameComboBox.Properties.NullValuePrompt = resources.GetString("attributeNameComboBox.Properties.NullValuePrompt");
            this.attributeNameComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("attributeNameComboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.attributeNameComboBox.SelectedIndexChanged += new System.EventHandler(this.attributeNameComboBox_SelectedIndexChanged);
            this.attributeNameComboBox.TextChanged += new System.EventHandler(this.attributeNameComboBox_TextChanged);
            this.attributeNameComboBox.EditValueChanged += new System.EventHandler(this.attributeNameComboBox_EditValueChanged);
            resources.ApplyResources(this.labelControl12, "labelControl12");
            this.labelControl12.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl12.Appearance.Font")));
            this.labelControl12.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl12.Appearance.FontSizeDelta")));
            this.labelControl12.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl12.Appearance.FontStyleDelta")));
            this.labelControl12.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl12.Appearance.GradientMode")));
            this.labelControl12.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl12.Appearance.Image")));
            this.labelControl12.Appearance.Options.UseFont = true;
            this.labelControl12.Name = "labelControl12";
            resources.ApplyResources(this.labelControl11, "labelControl11");
            this.labelControl11.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl11.Appearance.Font")));
            this.labelControl11.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl11.Appearance.FontSizeDelta")));
            this.labelControl11.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl11.Appearance.FontStyleDelta")));
            this.labelControl11.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl11.Appearance.GradientMode")));
            this.labelControl11.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl11.Appearance.Image")));
            this.labelControl11.Appearance.Options.UseFont = true;
            this.labelControl11.Name = "labelControl11";
            resources.ApplyResources(this.myPanelControl1, "myPanelControl1");
            this.myPanelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("myPanelControl1.Appearance.BackColor")));
            this.myPanelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("myPanelControl1.Appearance.FontSizeDelta")));
            this.myPanelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myPanelControl1.Appearance.FontStyleDelta")));
            this.myPanelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myPanelControl1.Appearance.GradientMode")));
            this.myPanelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myPanelControl1.Appearance.Image")));
            this.myPanelControl1.Appearance.Options.UseBackColor = true;
            this.myPanelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.myPanelControl1.Controls.Add(this.buttonRemove);
            this.myPanelControl1.Controls.Add(this.buttonConnect);
            this.myPanelControl1.Name = "myPanelControl1";
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonRemove.Appearance.Font")));
            this.buttonRemove.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonRemove.Appearance.FontSizeDelta")));
            this.buttonRemove.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonRemove.Appearance.FontStyleDelta")));
            this.buttonRemove.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonRemove.Appearance.GradientMode")));
            this.buttonRemove.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemove.Appearance.Image")));
            this.buttonRemove.Appearance.Options.UseFont = true;
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.WantDrawFocusRectangle = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            resources.ApplyResources(this.buttonConnect, "buttonConnect");
            this.buttonConnect.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonConnect.Appearance.Font")));
            this.buttonConnect.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonConnect.Appearance.FontSizeDelta")));
            this.buttonConnect.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonConnect.Appearance.FontStyleDelta")));
            this.buttonConnect.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonConnect.Appearance.GradientMode")));
            this.buttonConnect.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonConnect.Appearance.Image")));
            this.buttonConnect.Appearance.Options.UseFont = true;
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.WantDrawFocusRectangle = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            resources.ApplyResources(this.destinationWizardPage, "destinationWizardPage");
            this.destinationWizardPage.Controls.Add(this.testCasesNameSuffixTextBox);
            this.destinationWizardPage.Controls.Add(this.testCasesNamePrefixTextBox);
            this.destinationWizardPage.Controls.Add(this.parentTestSuitTextBox);
            this.destinationWizardPage.Controls.Add(this.labelControl9);
            this.destinationWizardPage.Controls.Add(this.labelControl8);
            this.destinationWizardPage.Controls.Add(this.labelControl7);
            this.destinationWizardPage.Controls.Add(this.labelControl5);
            this.destinationWizardPage.Name = "destinationWizardPage";
            resources.ApplyResources(this.testCasesNameSuffixTextBox, "testCasesNameSuffixTextBox");
            this.testCasesNameSuffixTextBox.Bold = false;
            this.testCasesNameSuffixTextBox.Name = "testCasesNameSuffixTextBox";
            this.testCasesNameSuffixTextBox.Properties.AccessibleDescription = resources.GetString("testCasesNameSuffixTextBox.Properties.AccessibleDescription");
            this.testCasesNameSuffixTextBox.Properties.AccessibleName = resources.GetString("testCasesNameSuffixTextBox.Properties.AccessibleName");
            this.testCasesNameSuffixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.Font")));
            this.testCasesNameSuffixTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.FontSizeDelta")));
            this.testCasesNameSuffixTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.FontStyleDelta")));
            this.testCasesNameSuffixTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.GradientMode")));
            this.testCasesNameSuffixTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Appearance.Image")));
            this.testCasesNameSuffixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testCasesNameSuffixTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.AutoHeight")));
            this.testCasesNameSuffixTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.AutoComplete")));
            this.testCasesNameSuffixTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.BeepOnError")));
            this.testCasesNameSuffixTextBox.Properties.Mask.EditMask = resources.GetString("testCasesNameSuffixTextBox.Properties.Mask.EditMask");
            this.testCasesNameSuffixTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.testCasesNameSuffixTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.MaskType")));
            this.testCasesNameSuffixTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.PlaceHolder")));
            this.testCasesNameSuffixTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.SaveLiteral")));
            this.testCasesNameSuffixTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.ShowPlaceHolders")));
            this.testCasesNameSuffixTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
            this.testCasesNameSuffixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNameSuffixTextBox.Properties.NullValuePrompt");
            this.testCasesNameSuffixTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("testCasesNameSuffixTextBox.Properties.NullValuePromptShowForEmptyValue")));
            resources.ApplyResources(this.testCasesNamePrefixTextBox, "testCasesNamePrefixTextBox");
            this.testCasesNamePrefixTextBox.Bold = false;
            this.testCasesNamePrefixTextBox.Name = "testCasesNamePrefixTextBox";
            this.testCasesNamePrefixTextBox.Properties.AccessibleDescription = resources.GetString("testCasesNamePrefixTextBox.Properties.AccessibleDescription");
            this.testCasesNamePrefixTextBox.Properties.AccessibleName = resources.GetString("testCasesNamePrefixTextBox.Properties.AccessibleName");
            this.testCasesNamePrefixTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.Font")));
            this.testCasesNamePrefixTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.FontSizeDelta")));
            this.testCasesNamePrefixTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.FontStyleDelta")));
            this.testCasesNamePrefixTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.GradientMode")));
            this.testCasesNamePrefixTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Appearance.Image")));
            this.testCasesNamePrefixTextBox.Properties.Appearance.Options.UseFont = true;
            this.testCasesNamePrefixTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.AutoHeight")));
            this.testCasesNamePrefixTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.AutoComplete")));
            this.testCasesNamePrefixTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.BeepOnError")));
            this.testCasesNamePrefixTextBox.Properties.Mask.EditMask = resources.GetString("testCasesNamePrefixTextBox.Properties.Mask.EditMask");
            this.testCasesNamePrefixTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.testCasesNamePrefixTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.MaskType")));
            this.testCasesNamePrefixTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.PlaceHolder")));
            this.testCasesNamePrefixTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.SaveLiteral")));
            this.testCasesNamePrefixTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.ShowPlaceHolders")));
            this.testCasesNamePrefixTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
            this.testCasesNamePrefixTextBox.Properties.NullValuePrompt = resources.GetString("testCasesNamePrefixTextBox.Properties.NullValuePrompt");
            this.testCasesNamePrefixTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("testCasesNamePrefixTextBox.Properties.NullValuePromptShowForEmptyValue")));
            resources.ApplyResources(this.parentTestSuitTextBox, "parentTestSuitTextBox");
            this.parentTestSuitTextBox.Bold = false;
            this.parentTestSuitTextBox.Name = "parentTestSuitTextBox";
            this.parentTestSuitTextBox.Properties.AccessibleDescription = resources.GetString("parentTestSuitTextBox.Properties.AccessibleDescription");
            this.parentTestSuitTextBox.Properties.AccessibleName = resources.GetString("parentTestSuitTextBox.Properties.AccessibleName");
            this.parentTestSuitTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("parentTestSuitTextBox.Properties.Appearance.Font")));
            this.parentTestSuitTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("parentTestSuitTextBox.Properties.Appearance.FontSizeDelta")));
            this.parentTestSuitTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("parentTestSuitTextBox.Properties.Appearance.FontStyleDelta")));
            this.parentTestSuitTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("parentTestSuitTextBox.Properties.Appearance.GradientMode")));
            this.parentTestSuitTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("parentTestSuitTextBox.Properties.Appearance.Image")));
            this.parentTestSuitTextBox.Properties.Appearance.Options.UseFont = true;
            this.parentTestSuitTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("parentTestSuitTextBox.Properties.AutoHeight")));
            this.parentTestSuitTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.AutoComplete")));
            this.parentTestSuitTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.BeepOnError")));
            this.parentTestSuitTextBox.Properties.Mask.EditMask = resources.GetString("parentTestSuitTextBox.Properties.Mask.EditMask");
            this.parentTestSuitTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.parentTestSuitTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.MaskType")));
            this.parentTestSuitTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.PlaceHolder")));
            this.parentTestSuitTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.SaveLiteral")));
            this.parentTestSuitTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.ShowPlaceHolders")));
            this.parentTestSuitTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("parentTestSuitTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
            this.parentTestSuitTextBox.Properties.NullValuePrompt = resources.GetString("parentTestSuitTextBox.Properties.NullValuePrompt");
            this.parentTestSuitTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("parentTestSuitTextBox.Properties.NullValuePromptShowForEmptyValue")));
            this.parentTestSuitTextBox.Properties.ReadOnly = true;
            resources.ApplyResources(this.labelControl9, "labelControl9");
            this.labelControl9.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl9.Appearance.Font")));
            this.labelControl9.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl9.Appearance.FontSizeDelta")));
            this.labelControl9.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl9.Appearance.FontStyleDelta")));
            this.labelControl9.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl9.Appearance.GradientMode")));
            this.labelControl9.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl9.Appearance.Image")));
            this.labelControl9.Appearance.Options.UseFont = true;
            this.labelControl9.Name = "labelControl9";
            resources.ApplyResources(this.labelControl8, "labelControl8");
            this.labelControl8.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl8.Appearance.Font")));
            this.labelControl8.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl8.Appearance.FontSizeDelta")));
            this.labelControl8.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl8.Appearance.FontStyleDelta")));
            this.labelControl8.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl8.Appearance.GradientMode")));
            this.labelControl8.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl8.Appearance.Image")));
            this.labelControl8.Appearance.Options.UseFont = true;
            this.labelControl8.Name = "labelControl8";
            resources.ApplyResources(this.labelControl7, "labelControl7");
            this.labelControl7.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl7.Appearance.Font")));
            this.labelControl7.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl7.Appearance.FontSizeDelta")));
            this.labelControl7.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl7.Appearance.FontStyleDelta")));
            this.labelControl7.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl7.Appearance.GradientMode")));
            this.labelControl7.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl7.Appearance.Image")));
            this.labelControl7.Appearance.Options.UseFont = true;
            this.labelControl7.Name = "labelControl7";
            resources.ApplyResources(this.labelControl5, "labelControl5");
            this.labelControl5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl5.Appearance.Font")));
            this.labelControl5.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl5.Appearance.FontSizeDelta")));
            this.labelControl5.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl5.Appearance.FontStyleDelta")));
            this.labelControl5.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl5.Appearance.GradientMode")));
            this.labelControl5.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl5.Appearance.Image")));
            this.labelControl5.Appearance.Options.UseFont = true;
            this.labelControl5.Appearance.Options.UseTextOptions = true;
            this.labelControl5.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControl5.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelControl5.Name = "labelControl5";
            resources.ApplyResources(this.tableSelectionWizardPage, "tableSelectionWizardPage");
            this.tableSelectionWizardPage.Controls.Add(this.groupControl3);
            this.tableSelectionWizardPage.Controls.Add(this.tableListView);
            this.tableSelectionWizardPage.Controls.Add(this.rangeRadioButton);
            this.tableSelectionWizardPage.Controls.Add(this.tableRadioButton);
            this.tableSelectionWizardPage.Controls.Add(this.myLabelControl1);
            this.tableSelectionWizardPage.Controls.Add(this.previewGrid);
            this.tableSelectionWizardPage.Name = "tableSelectionWizardPage";
            resources.ApplyResources(this.groupControl3, "groupControl3");
            this.groupControl3.Controls.Add(this.rowCountControl);
            this.groupControl3.Controls.Add(this.columnCountControl);
            this.groupControl3.Controls.Add(this.startColumnIndexControl);
            this.groupControl3.Controls.Add(this.startRowIndexControl);
            this.groupControl3.Controls.Add(this.firstRowContainsHeadlineCheckBox);
            this.groupControl3.Controls.Add(this.myLabelControl7);
            this.groupControl3.Controls.Add(this.myLabelControl6);
            this.groupControl3.Controls.Add(this.myLabelControl5);
            this.groupControl3.Controls.Add(this.myLabelControl4);
            this.groupControl3.Controls.Add(this.myLabelControl3);
            this.groupControl3.Controls.Add(this.myLabelControl2);
            this.groupControl3.HasPadding = true;
            this.groupControl3.Name = "groupControl3";
            resources.ApplyResources(this.rowCountControl, "rowCountControl");
            this.rowCountControl.Name = "rowCountControl";
            this.rowCountControl.Properties.AccessibleDescription = resources.GetString("rowCountControl.Properties.AccessibleDescription");
            this.rowCountControl.Properties.AccessibleName = resources.GetString("rowCountControl.Properties.AccessibleName");
            this.rowCountControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("rowCountControl.Properties.Appearance.Font")));
            this.rowCountControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("rowCountControl.Properties.Appearance.FontSizeDelta")));
            this.rowCountControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("rowCountControl.Properties.Appearance.FontStyleDelta")));
            this.rowCountControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("rowCountControl.Properties.Appearance.GradientMode")));
            this.rowCountControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("rowCountControl.Properties.Appearance.Image")));
            this.rowCountControl.Properties.Appearance.Options.UseFont = true;
            this.rowCountControl.Properties.AutoHeight = ((bool)(resources.GetObject("rowCountControl.Properties.AutoHeight")));
            this.rowCountControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            this.rowCountControl.Properties.IsFloatValue = false;
            this.rowCountControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("rowCountControl.Properties.Mask.AutoComplete")));
            this.rowCountControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("rowCountControl.Properties.Mask.BeepOnError")));
            this.rowCountControl.Properties.Mask.EditMask = resources.GetString("rowCountControl.Properties.Mask.EditMask");
            this.rowCountControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("rowCountControl.Properties.Mask.IgnoreMaskBlank")));
            this.rowCountControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("rowCountControl.Properties.Mask.MaskType")));
            this.rowCountControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("rowCountControl.Properties.Mask.PlaceHolder")));
            this.rowCountControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("rowCountControl.Properties.Mask.SaveLiteral")));
            this.rowCountControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("rowCountControl.Properties.Mask.ShowPlaceHolders")));
            this.rowCountControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("rowCountControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.rowCountControl.Properties.MaxValue = new decimal(new int[] {
            40000,
            0,
            0,
            0});
            this.rowCountControl.Properties.NullValuePrompt = resources.GetString("rowCountControl.Properties.NullValuePrompt");
            this.rowCountControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("rowCountControl.Properties.NullValuePromptShowForEmptyValue")));
            this.rowCountControl.ValueChanged += new System.EventHandler(this.rowCountControl_ValueChanged);
            resources.ApplyResources(this.columnCountControl, "columnCountControl");
            this.columnCountControl.Name = "columnCountControl";
            this.columnCountControl.Properties.AccessibleDescription = resources.GetString("columnCountControl.Properties.AccessibleDescription");
            this.columnCountControl.Properties.AccessibleName = resources.GetString("columnCountControl.Properties.AccessibleName");
            this.columnCountControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("columnCountControl.Properties.Appearance.Font")));
            this.columnCountControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("columnCountControl.Properties.Appearance.FontSizeDelta")));
            this.columnCountControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("columnCountControl.Properties.Appearance.FontStyleDelta")));
            this.columnCountControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("columnCountControl.Properties.Appearance.GradientMode")));
            this.columnCountControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("columnCountControl.Properties.Appearance.Image")));
            this.columnCountControl.Properties.Appearance.Options.UseFont = true;
            this.columnCountControl.Properties.AutoHeight = ((bool)(resources.GetObject("columnCountControl.Properties.AutoHeight")));
            this.columnCountControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            this.columnCountControl.Properties.IsFloatValue = false;
            this.columnCountControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("columnCountControl.Properties.Mask.AutoComplete")));
            this.columnCountControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("columnCountControl.Properties.Mask.BeepOnError")));
            this.columnCountControl.Properties.Mask.EditMask = resources.GetString("columnCountControl.Properties.Mask.EditMask");
            this.columnCountControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("columnCountControl.Properties.Mask.IgnoreMaskBlank")));
            this.columnCountControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("columnCountControl.Properties.Mask.MaskType")));
            this.columnCountControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("columnCountControl.Properties.Mask.PlaceHolder")));
            this.columnCountControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("columnCountControl.Properties.Mask.SaveLiteral")));
            this.columnCountControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("columnCountControl.Properties.Mask.ShowPlaceHolders")));
            this.columnCountControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("columnCountControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.columnCountControl.Properties.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.columnCountControl.Properties.NullValuePrompt = resources.GetString("columnCountControl.Properties.NullValuePrompt");
            this.columnCountControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("columnCountControl.Properties.NullValuePromptShowForEmptyValue")));
            this.columnCountControl.ValueChanged += new System.EventHandler(this.columnCountControl_ValueChanged);
            resources.ApplyResources(this.startColumnIndexControl, "startColumnIndexControl");
            this.startColumnIndexControl.Name = "startColumnIndexControl";
            this.startColumnIndexControl.Properties.AccessibleDescription = resources.GetString("startColumnIndexControl.Properties.AccessibleDescription");
            this.startColumnIndexControl.Properties.AccessibleName = resources.GetString("startColumnIndexControl.Properties.AccessibleName");
            this.startColumnIndexControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("startColumnIndexControl.Properties.Appearance.Font")));
            this.startColumnIndexControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("startColumnIndexControl.Properties.Appearance.FontSizeDelta")));
            this.startColumnIndexControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("startColumnIndexControl.Properties.Appearance.FontStyleDelta")));
            this.startColumnIndexControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("startColumnIndexControl.Properties.Appearance.GradientMode")));
            this.startColumnIndexControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("startColumnIndexControl.Properties.Appearance.Image")));
            this.startColumnIndexControl.Properties.Appearance.Options.UseFont = true;
            this.startColumnIndexControl.Properties.AutoHeight = ((bool)(resources.GetObject("startColumnIndexControl.Properties.AutoHeight")));
            this.startColumnIndexControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            this.startColumnIndexControl.Properties.IsFloatValue = false;
            this.startColumnIndexControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("startColumnIndexControl.Properties.Mask.AutoComplete")));
            this.startColumnIndexControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("startColumnIndexControl.Properties.Mask.BeepOnError")));
            this.startColumnIndexControl.Properties.Mask.EditMask = resources.GetString("startColumnIndexControl.Properties.Mask.EditMask");
            this.startColumnIndexControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("startColumnIndexControl.Properties.Mask.IgnoreMaskBlank")));
            this.startColumnIndexControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("startColumnIndexControl.Properties.Mask.MaskType")));
            this.startColumnIndexControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("startColumnIndexControl.Properties.Mask.PlaceHolder")));
            this.startColumnIndexControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("startColumnIndexControl.Properties.Mask.SaveLiteral")));
            this.startColumnIndexControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("startColumnIndexControl.Properties.Mask.ShowPlaceHolders")));
            this.startColumnIndexControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("startColumnIndexControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.startColumnIndexControl.Properties.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.startColumnIndexControl.Properties.NullValuePrompt = resources.GetString("startColumnIndexControl.Properties.NullValuePrompt");
            this.startColumnIndexControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("startColumnIndexControl.Properties.NullValuePromptShowForEmptyValue")));
            this.startColumnIndexControl.ValueChanged += new System.EventHandler(this.startColumnIndexControl_ValueChanged);
            resources.ApplyResources(this.startRowIndexControl, "startRowIndexControl");
            this.startRowIndexControl.MenuManager = this.barManager;
            this.startRowIndexControl.Name = "startRowIndexControl";
            this.startRowIndexControl.Properties.AccessibleDescription = resources.GetString("startRowIndexControl.Properties.AccessibleDescription");
            this.startRowIndexControl.Properties.AccessibleName = resources.GetString("startRowIndexControl.Properties.AccessibleName");
            this.startRowIndexControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("startRowIndexControl.Properties.Appearance.Font")));
            this.startRowIndexControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("startRowIndexControl.Properties.Appearance.FontSizeDelta")));
            this.startRowIndexControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("startRowIndexControl.Properties.Appearance.FontStyleDelta")));
            this.startRowIndexControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("startRowIndexControl.Properties.Appearance.GradientMode")));
            this.startRowIndexControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("startRowIndexControl.Properties.Appearance.Image")));
            this.startRowIndexControl.Properties.Appearance.Options.UseFont = true;
            this.startRowIndexControl.Properties.AutoHeight = ((bool)(resources.GetObject("startRowIndexControl.Properties.AutoHeight")));
            this.startRowIndexControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            this.startRowIndexControl.Properties.IsFloatValue = false;
            this.startRowIndexControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("startRowIndexControl.Properties.Mask.AutoComplete")));
            this.startRowIndexControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("startRowIndexControl.Properties.Mask.BeepOnError")));
            this.startRowIndexControl.Properties.Mask.EditMask = resources.GetString("startRowIndexControl.Properties.Mask.EditMask");
            this.startRowIndexControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("startRowIndexControl.Properties.Mask.IgnoreMaskBlank")));
            this.startRowIndexControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("startRowIndexControl.Properties.Mask.MaskType")));
            this.startRowIndexControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("startRowIndexControl.Properties.Mask.PlaceHolder")));
            this.startRowIndexControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("startRowIndexControl.Properties.Mask.SaveLiteral")));
            this.startRowIndexControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("startRowIndexControl.Properties.Mask.ShowPlaceHolders")));
            this.startRowIndexControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("startRowIndexControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.startRowIndexControl.Properties.MaxValue = new decimal(new int[] {
            40000,
            0,
            0,
            0});
        }
        #endregion Windows Form Designer
    }
}
