#nullable disable
using DevExpress.XtraEditors;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
    partial class ImportTestCasesFromExcelWizardForm
    {
        private void InitializeComponentPart2()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportTestCasesFromExcelWizardForm));
            this.tableLayoutPanel2.Controls.Add(this.groupControl2, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupControl1
            // 
            this.groupControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("groupControl1.Appearance.BackColor")));
            this.groupControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("groupControl1.Appearance.FontSizeDelta")));
            this.groupControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("groupControl1.Appearance.FontStyleDelta")));
            this.groupControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("groupControl1.Appearance.GradientMode")));
            this.groupControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("groupControl1.Appearance.Image")));
            this.groupControl1.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.groupControl1, "groupControl1");
            this.groupControl1.Controls.Add(this.associationsTreeView);
            this.groupControl1.HasPadding = true;
            this.groupControl1.Name = "groupControl1";
            // 
            // associationsTreeView
            // 
            this.associationsTreeView.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("associationsTreeView.Appearance.HideSelectionRow.BackColor")));
            this.associationsTreeView.Appearance.HideSelectionRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("associationsTreeView.Appearance.HideSelectionRow.BackColor2")));
            this.associationsTreeView.Appearance.HideSelectionRow.FontSizeDelta = ((int)(resources.GetObject("associationsTreeView.Appearance.HideSelectionRow.FontSizeDelta")));
            this.associationsTreeView.Appearance.HideSelectionRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("associationsTreeView.Appearance.HideSelectionRow.FontStyleDelta")));
            this.associationsTreeView.Appearance.HideSelectionRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("associationsTreeView.Appearance.HideSelectionRow.GradientMode")));
            this.associationsTreeView.Appearance.HideSelectionRow.Image = ((System.Drawing.Image)(resources.GetObject("associationsTreeView.Appearance.HideSelectionRow.Image")));
            this.associationsTreeView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.associationsTreeView.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("associationsTreeView.Appearance.SelectedRow.BackColor")));
            this.associationsTreeView.Appearance.SelectedRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("associationsTreeView.Appearance.SelectedRow.BackColor2")));
            this.associationsTreeView.Appearance.SelectedRow.FontSizeDelta = ((int)(resources.GetObject("associationsTreeView.Appearance.SelectedRow.FontSizeDelta")));
            this.associationsTreeView.Appearance.SelectedRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("associationsTreeView.Appearance.SelectedRow.FontStyleDelta")));
            this.associationsTreeView.Appearance.SelectedRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("associationsTreeView.Appearance.SelectedRow.GradientMode")));
            this.associationsTreeView.Appearance.SelectedRow.Image = ((System.Drawing.Image)(resources.GetObject("associationsTreeView.Appearance.SelectedRow.Image")));
            this.associationsTreeView.Appearance.SelectedRow.Options.UseBackColor = true;
            resources.ApplyResources(this.associationsTreeView, "associationsTreeView");
            this.associationsTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumnSource,
            this.treeListColumnDestination});
            this.associationsTreeView.DataSource = null;
            this.associationsTreeView.Name = "associationsTreeView";
            this.associationsTreeView.OptionsBehavior.Editable = false;
            this.associationsTreeView.OptionsBehavior.ResizeNodes = false;
            this.associationsTreeView.OptionsMenu.EnableColumnMenu = false;
            this.associationsTreeView.OptionsMenu.EnableFooterMenu = false;
            this.associationsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.associationsTreeView.OptionsSelection.MultiSelect = true;
            this.associationsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.associationsTreeView.OptionsView.ShowHorzLines = false;
            this.associationsTreeView.OptionsView.ShowIndicator = false;
            this.associationsTreeView.OptionsView.ShowRoot = false;
            this.associationsTreeView.OptionsView.ShowVertLines = false;
            this.associationsTreeView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.associationsTreeView_FocusedNodeChanged);
            this.associationsTreeView.SelectionChanged += new System.EventHandler(this.associationsTreeView_SelectionChanged);
            // 
            // treeListColumnSource
            // 
            this.treeListColumnSource.FieldName = "Source";
            this.treeListColumnSource.ImageOptions.Alignment = ((System.Drawing.StringAlignment)(resources.GetObject("treeListColumnSource.ImageOptions.Alignment")));
            this.treeListColumnSource.ImageOptions.ImageIndex = ((int)(resources.GetObject("treeListColumnSource.ImageOptions.ImageIndex")));
            resources.ApplyResources(this.treeListColumnSource, "treeListColumnSource");
            this.treeListColumnSource.Name = "treeListColumnSource";
            // 
            // treeListColumnDestination
            // 
            this.treeListColumnDestination.FieldName = "Destination";
            this.treeListColumnDestination.ImageOptions.Alignment = ((System.Drawing.StringAlignment)(resources.GetObject("treeListColumnDestination.ImageOptions.Alignment")));
            this.treeListColumnDestination.ImageOptions.ImageIndex = ((int)(resources.GetObject("treeListColumnDestination.ImageOptions.ImageIndex")));
            resources.ApplyResources(this.treeListColumnDestination, "treeListColumnDestination");
            this.treeListColumnDestination.Name = "treeListColumnDestination";
            // 
            // groupControl2
            // 
            this.groupControl2.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("groupControl2.Appearance.BackColor")));
            this.groupControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("groupControl2.Appearance.FontSizeDelta")));
            this.groupControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("groupControl2.Appearance.FontStyleDelta")));
            this.groupControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("groupControl2.Appearance.GradientMode")));
            this.groupControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("groupControl2.Appearance.Image")));
            this.groupControl2.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.groupControl2, "groupControl2");
            this.groupControl2.Controls.Add(this.associationOptionsPanel);
            this.groupControl2.HasPadding = true;
            this.groupControl2.Name = "groupControl2";
            // 
            // associationOptionsPanel
            // 
            this.associationOptionsPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.associationOptionsPanel, "associationOptionsPanel");
            this.associationOptionsPanel.Controls.Add(this.htmlEncodeTextCheckBox);
            this.associationOptionsPanel.Controls.Add(this.associationsFormatHtmlMultiLineCheckBox);
            this.associationOptionsPanel.Controls.Add(this.detectUrlsCheckBox);
            this.associationOptionsPanel.Controls.Add(this.associationsTrimWhiteSpacesCheckBox);
            this.associationOptionsPanel.Name = "associationOptionsPanel";
            // 
            // htmlEncodeTextCheckBox
            // 
            resources.ApplyResources(this.htmlEncodeTextCheckBox, "htmlEncodeTextCheckBox");
            this.htmlEncodeTextCheckBox.Name = "htmlEncodeTextCheckBox";
            this.htmlEncodeTextCheckBox.Properties.AccessibleDescription = ((string)(resources.GetObject("htmlEncodeTextCheckBox.Properties.AccessibleDescription")));
            this.htmlEncodeTextCheckBox.Properties.AccessibleName = ((string)(resources.GetObject("htmlEncodeTextCheckBox.Properties.AccessibleName")));
            this.htmlEncodeTextCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("htmlEncodeTextCheckBox.Properties.Appearance.Font")));
            this.htmlEncodeTextCheckBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("htmlEncodeTextCheckBox.Properties.Appearance.FontSizeDelta")));
            this.htmlEncodeTextCheckBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("htmlEncodeTextCheckBox.Properties.Appearance.FontStyleDelta")));
            this.htmlEncodeTextCheckBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("htmlEncodeTextCheckBox.Properties.Appearance.GradientMode")));
            this.htmlEncodeTextCheckBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("htmlEncodeTextCheckBox.Properties.Appearance.Image")));
            this.htmlEncodeTextCheckBox.Properties.Appearance.Options.UseFont = true;
            this.htmlEncodeTextCheckBox.Properties.AutoHeight = ((bool)(resources.GetObject("htmlEncodeTextCheckBox.Properties.AutoHeight")));
            this.htmlEncodeTextCheckBox.Properties.AutoWidth = true;
            this.htmlEncodeTextCheckBox.Properties.Caption = resources.GetString("htmlEncodeTextCheckBox.Properties.Caption");
            this.htmlEncodeTextCheckBox.Properties.DisplayValueChecked = resources.GetString("htmlEncodeTextCheckBox.Properties.DisplayValueChecked");
            this.htmlEncodeTextCheckBox.Properties.DisplayValueGrayed = resources.GetString("htmlEncodeTextCheckBox.Properties.DisplayValueGrayed");
            this.htmlEncodeTextCheckBox.Properties.DisplayValueUnchecked = resources.GetString("htmlEncodeTextCheckBox.Properties.DisplayValueUnchecked");
            this.htmlEncodeTextCheckBox.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("htmlEncodeTextCheckBox.Properties.GlyphVerticalAlignment")));
            this.htmlEncodeTextCheckBox.CheckedChanged += new System.EventHandler(this.htmlEncodeTextCheckBox_CheckedChanged);
            // 
            // associationsFormatHtmlMultiLineCheckBox
            // 
            resources.ApplyResources(this.associationsFormatHtmlMultiLineCheckBox, "associationsFormatHtmlMultiLineCheckBox");
            this.associationsFormatHtmlMultiLineCheckBox.Name = "associationsFormatHtmlMultiLineCheckBox";
            this.associationsFormatHtmlMultiLineCheckBox.Properties.AccessibleDescription = ((string)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.AccessibleDescription")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.AccessibleName = ((string)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.AccessibleName")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Font")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.FontSizeDelta")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.FontStyleDelta")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.GradientMode")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Image")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.Appearance.Options.UseFont = true;
            this.associationsFormatHtmlMultiLineCheckBox.Properties.AutoHeight = ((bool)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.AutoHeight")));
            this.associationsFormatHtmlMultiLineCheckBox.Properties.AutoWidth = true;
            this.associationsFormatHtmlMultiLineCheckBox.Properties.Caption = resources.GetString("associationsFormatHtmlMultiLineCheckBox.Properties.Caption");
            this.associationsFormatHtmlMultiLineCheckBox.Properties.DisplayValueChecked = resources.GetString("associationsFormatHtmlMultiLineCheckBox.Properties.DisplayValueChecked");
            this.associationsFormatHtmlMultiLineCheckBox.Properties.DisplayValueGrayed = resources.GetString("associationsFormatHtmlMultiLineCheckBox.Properties.DisplayValueGrayed");
            this.associationsFormatHtmlMultiLineCheckBox.Properties.DisplayValueUnchecked = resources.GetString("associationsFormatHtmlMultiLineCheckBox.Properties.DisplayValueUnchecked");
            this.associationsFormatHtmlMultiLineCheckBox.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("associationsFormatHtmlMultiLineCheckBox.Properties.GlyphVerticalAlignment")));
            this.associationsFormatHtmlMultiLineCheckBox.CheckedChanged += new System.EventHandler(this.associationsFormatHtmlMultiLineCheckBox_CheckedChanged);
            // 
            // detectUrlsCheckBox
            // 
            resources.ApplyResources(this.detectUrlsCheckBox, "detectUrlsCheckBox");
            this.detectUrlsCheckBox.Name = "detectUrlsCheckBox";
            this.detectUrlsCheckBox.Properties.AccessibleDescription = ((string)(resources.GetObject("detectUrlsCheckBox.Properties.AccessibleDescription")));
            this.detectUrlsCheckBox.Properties.AccessibleName = ((string)(resources.GetObject("detectUrlsCheckBox.Properties.AccessibleName")));
            this.detectUrlsCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("detectUrlsCheckBox.Properties.Appearance.Font")));
            this.detectUrlsCheckBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("detectUrlsCheckBox.Properties.Appearance.FontSizeDelta")));
            this.detectUrlsCheckBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("detectUrlsCheckBox.Properties.Appearance.FontStyleDelta")));
            this.detectUrlsCheckBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("detectUrlsCheckBox.Properties.Appearance.GradientMode")));
            this.detectUrlsCheckBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("detectUrlsCheckBox.Properties.Appearance.Image")));
            this.detectUrlsCheckBox.Properties.Appearance.Options.UseFont = true;
            this.detectUrlsCheckBox.Properties.AutoHeight = ((bool)(resources.GetObject("detectUrlsCheckBox.Properties.AutoHeight")));
            this.detectUrlsCheckBox.Properties.AutoWidth = true;
            this.detectUrlsCheckBox.Properties.Caption = resources.GetString("detectUrlsCheckBox.Properties.Caption");
            this.detectUrlsCheckBox.Properties.DisplayValueChecked = resources.GetString("detectUrlsCheckBox.Properties.DisplayValueChecked");
            this.detectUrlsCheckBox.Properties.DisplayValueGrayed = resources.GetString("detectUrlsCheckBox.Properties.DisplayValueGrayed");
            this.detectUrlsCheckBox.Properties.DisplayValueUnchecked = resources.GetString("detectUrlsCheckBox.Properties.DisplayValueUnchecked");
            this.detectUrlsCheckBox.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("detectUrlsCheckBox.Properties.GlyphVerticalAlignment")));
            this.detectUrlsCheckBox.CheckedChanged += new System.EventHandler(this.detectUrlsCheckBox_CheckedChanged);
            // 
            // associationsTrimWhiteSpacesCheckBox
            // 
            resources.ApplyResources(this.associationsTrimWhiteSpacesCheckBox, "associationsTrimWhiteSpacesCheckBox");
            this.associationsTrimWhiteSpacesCheckBox.Name = "associationsTrimWhiteSpacesCheckBox";
            this.associationsTrimWhiteSpacesCheckBox.Properties.AccessibleDescription = ((string)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.AccessibleDescription")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.AccessibleName = ((string)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.AccessibleName")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Font")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.Appearance.FontSizeDelta")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.Appearance.FontStyleDelta")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.Appearance.GradientMode")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Image")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.Appearance.Options.UseFont = true;
            this.associationsTrimWhiteSpacesCheckBox.Properties.AutoHeight = ((bool)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.AutoHeight")));
            this.associationsTrimWhiteSpacesCheckBox.Properties.AutoWidth = true;
            this.associationsTrimWhiteSpacesCheckBox.Properties.Caption = resources.GetString("associationsTrimWhiteSpacesCheckBox.Properties.Caption");
            this.associationsTrimWhiteSpacesCheckBox.Properties.DisplayValueChecked = resources.GetString("associationsTrimWhiteSpacesCheckBox.Properties.DisplayValueChecked");
            this.associationsTrimWhiteSpacesCheckBox.Properties.DisplayValueGrayed = resources.GetString("associationsTrimWhiteSpacesCheckBox.Properties.DisplayValueGrayed");
            this.associationsTrimWhiteSpacesCheckBox.Properties.DisplayValueUnchecked = resources.GetString("associationsTrimWhiteSpacesCheckBox.Properties.DisplayValueUnchecked");
            this.associationsTrimWhiteSpacesCheckBox.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("associationsTrimWhiteSpacesCheckBox.Properties.GlyphVerticalAlignment")));
            this.associationsTrimWhiteSpacesCheckBox.CheckedChanged += new System.EventHandler(this.associationsTrimWhiteSpacesCheckBox_CheckedChanged);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.sourceTabControl, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.destinationTabControl, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // sourceTabControl
            // 
            this.sourceTabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("sourceTabControl.AppearancePage.Header.Font")));
            this.sourceTabControl.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("sourceTabControl.AppearancePage.Header.FontSizeDelta")));
            this.sourceTabControl.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sourceTabControl.AppearancePage.Header.FontStyleDelta")));
            this.sourceTabControl.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceTabControl.AppearancePage.Header.GradientMode")));
            this.sourceTabControl.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("sourceTabControl.AppearancePage.Header.Image")));
            this.sourceTabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(this.sourceTabControl, "sourceTabControl");
            this.sourceTabControl.Name = "sourceTabControl";
            this.sourceTabControl.SelectedTabPage = this.sourceFieldsTabPage;
            this.sourceTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.sourceFieldsTabPage,
            this.sourceMacrosTabPage,
            this.sourceTextTabPage});
            this.sourceTabControl.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.sourceTabControl_SelectedPageChanged);
            // 
            // sourceFieldsTabPage
            // 
            resources.ApplyResources(this.sourceFieldsTabPage, "sourceFieldsTabPage");
            this.sourceFieldsTabPage.Controls.Add(this.sourceFieldsTreeView);
            this.sourceFieldsTabPage.Name = "sourceFieldsTabPage";
            // 
            // sourceFieldsTreeView
            // 
            this.sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor")));
            this.sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.BackColor2")));
            this.sourceFieldsTreeView.Appearance.HideSelectionRow.FontSizeDelta = ((int)(resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.FontSizeDelta")));
            this.sourceFieldsTreeView.Appearance.HideSelectionRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.FontStyleDelta")));
            this.sourceFieldsTreeView.Appearance.HideSelectionRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.GradientMode")));
            this.sourceFieldsTreeView.Appearance.HideSelectionRow.Image = ((System.Drawing.Image)(resources.GetObject("sourceFieldsTreeView.Appearance.HideSelectionRow.Image")));
            this.sourceFieldsTreeView.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.BackColor")));
            this.sourceFieldsTreeView.Appearance.SelectedRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.BackColor2")));
            this.sourceFieldsTreeView.Appearance.SelectedRow.FontSizeDelta = ((int)(resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.FontSizeDelta")));
            this.sourceFieldsTreeView.Appearance.SelectedRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.FontStyleDelta")));
            this.sourceFieldsTreeView.Appearance.SelectedRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.GradientMode")));
            this.sourceFieldsTreeView.Appearance.SelectedRow.Image = ((System.Drawing.Image)(resources.GetObject("sourceFieldsTreeView.Appearance.SelectedRow.Image")));
            resources.ApplyResources(this.sourceFieldsTreeView, "sourceFieldsTreeView");
            this.sourceFieldsTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn5});
            this.sourceFieldsTreeView.DataSource = null;
            this.sourceFieldsTreeView.Name = "sourceFieldsTreeView";
            this.sourceFieldsTreeView.OptionsBehavior.Editable = false;
            this.sourceFieldsTreeView.OptionsBehavior.ResizeNodes = false;
            this.sourceFieldsTreeView.OptionsMenu.EnableColumnMenu = false;
            this.sourceFieldsTreeView.OptionsMenu.EnableFooterMenu = false;
            this.sourceFieldsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.sourceFieldsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.sourceFieldsTreeView.OptionsView.ShowColumns = false;
            this.sourceFieldsTreeView.OptionsView.ShowHorzLines = false;
            this.sourceFieldsTreeView.OptionsView.ShowIndicator = false;
            this.sourceFieldsTreeView.OptionsView.ShowRoot = false;
            this.sourceFieldsTreeView.OptionsView.ShowVertLines = false;
            this.sourceFieldsTreeView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.sourceFieldsTreeView_FocusedNodeChanged);
            this.sourceFieldsTreeView.SelectionChanged += new System.EventHandler(this.sourceFieldsTreeView_SelectionChanged);
            // 
            // treeListColumn5
            // 
            resources.ApplyResources(this.treeListColumn5, "treeListColumn5");
            this.treeListColumn5.FieldName = "Name";
            this.treeListColumn5.ImageOptions.Alignment = ((System.Drawing.StringAlignment)(resources.GetObject("treeListColumn5.ImageOptions.Alignment")));
            this.treeListColumn5.ImageOptions.ImageIndex = ((int)(resources.GetObject("treeListColumn5.ImageOptions.ImageIndex")));
            this.treeListColumn5.Name = "treeListColumn5";
            // 
            // sourceMacrosTabPage
            // 
            resources.ApplyResources(this.sourceMacrosTabPage, "sourceMacrosTabPage");
            this.sourceMacrosTabPage.Controls.Add(this.sourceMacrosTreeView);
            this.sourceMacrosTabPage.Name = "sourceMacrosTabPage";
            // 
            // sourceMacrosTreeView
            // 
            this.sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor")));
            this.sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.BackColor2")));
            this.sourceMacrosTreeView.Appearance.HideSelectionRow.FontSizeDelta = ((int)(resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.FontSizeDelta")));
            this.sourceMacrosTreeView.Appearance.HideSelectionRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.FontStyleDelta")));
            this.sourceMacrosTreeView.Appearance.HideSelectionRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.GradientMode")));
            this.sourceMacrosTreeView.Appearance.HideSelectionRow.Image = ((System.Drawing.Image)(resources.GetObject("sourceMacrosTreeView.Appearance.HideSelectionRow.Image")));
            this.sourceMacrosTreeView.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.BackColor")));
            this.sourceMacrosTreeView.Appearance.SelectedRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.BackColor2")));
            this.sourceMacrosTreeView.Appearance.SelectedRow.FontSizeDelta = ((int)(resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.FontSizeDelta")));
            this.sourceMacrosTreeView.Appearance.SelectedRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.FontStyleDelta")));
            this.sourceMacrosTreeView.Appearance.SelectedRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.GradientMode")));
            this.sourceMacrosTreeView.Appearance.SelectedRow.Image = ((System.Drawing.Image)(resources.GetObject("sourceMacrosTreeView.Appearance.SelectedRow.Image")));
            resources.ApplyResources(this.sourceMacrosTreeView, "sourceMacrosTreeView");
            this.sourceMacrosTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn6});
            this.sourceMacrosTreeView.DataSource = null;
            this.sourceMacrosTreeView.Name = "sourceMacrosTreeView";
            this.sourceMacrosTreeView.OptionsBehavior.Editable = false;
            this.sourceMacrosTreeView.OptionsBehavior.ResizeNodes = false;
            this.sourceMacrosTreeView.OptionsMenu.EnableColumnMenu = false;
            this.sourceMacrosTreeView.OptionsMenu.EnableFooterMenu = false;
            this.sourceMacrosTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.sourceMacrosTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.sourceMacrosTreeView.OptionsView.ShowColumns = false;
            this.sourceMacrosTreeView.OptionsView.ShowHorzLines = false;
            this.sourceMacrosTreeView.OptionsView.ShowIndicator = false;
            this.sourceMacrosTreeView.OptionsView.ShowRoot = false;
            this.sourceMacrosTreeView.OptionsView.ShowVertLines = false;
            this.sourceMacrosTreeView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.sourceMacrosTreeView_FocusedNodeChanged);
            this.sourceMacrosTreeView.SelectionChanged += new System.EventHandler(this.sourceMacrosTreeView_SelectionChanged);
            // 
            // treeListColumn6
            // 
            resources.ApplyResources(this.treeListColumn6, "treeListColumn6");
            this.treeListColumn6.FieldName = "Name";
            this.treeListColumn6.ImageOptions.Alignment = ((System.Drawing.StringAlignment)(resources.GetObject("treeListColumn6.ImageOptions.Alignment")));
            this.treeListColumn6.ImageOptions.ImageIndex = ((int)(resources.GetObject("treeListColumn6.ImageOptions.ImageIndex")));
            this.treeListColumn6.Name = "treeListColumn6";
            // 
            // sourceTextTabPage
            // 
            resources.ApplyResources(this.sourceTextTabPage, "sourceTextTabPage");
            this.sourceTextTabPage.Controls.Add(this.sourceTextTextEdit);
            this.sourceTextTabPage.Name = "sourceTextTabPage";
            // 
            // sourceTextTextEdit
            // 
            this.sourceTextTextEdit.MenuManager = this.barManager;
            resources.ApplyResources(this.sourceTextTextEdit, "sourceTextTextEdit");
            this.sourceTextTextEdit.Name = "sourceTextTextEdit";
            this.sourceTextTextEdit.Properties.AccessibleDescription = ((string)(resources.GetObject("sourceTextTextEdit.Properties.AccessibleDescription")));
            this.sourceTextTextEdit.Properties.AccessibleName = ((string)(resources.GetObject("sourceTextTextEdit.Properties.AccessibleName")));
            this.sourceTextTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("sourceTextTextEdit.Properties.Appearance.Font")));
            this.sourceTextTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("sourceTextTextEdit.Properties.Appearance.FontSizeDelta")));
            this.sourceTextTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("sourceTextTextEdit.Properties.Appearance.FontStyleDelta")));
            this.sourceTextTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("sourceTextTextEdit.Properties.Appearance.GradientMode")));
            this.sourceTextTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("sourceTextTextEdit.Properties.Appearance.Image")));
            this.sourceTextTextEdit.Properties.Appearance.Options.UseFont = true;
            this.sourceTextTextEdit.Properties.HideSelection = false;
            this.sourceTextTextEdit.Properties.NullValuePrompt = resources.GetString("sourceTextTextEdit.Properties.NullValuePrompt");
            this.sourceTextTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("sourceTextTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.sourceTextTextEdit.EditValueChanged += new System.EventHandler(this.sourceTextTextEdit_EditValueChanged);
            // 
            // destinationTabControl
            // 
            this.destinationTabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("destinationTabControl.AppearancePage.Header.Font")));
            this.destinationTabControl.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("destinationTabControl.AppearancePage.Header.FontSizeDelta")));
            this.destinationTabControl.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("destinationTabControl.AppearancePage.Header.FontStyleDelta")));
            this.destinationTabControl.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("destinationTabControl.AppearancePage.Header.GradientMode")));
            this.destinationTabControl.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("destinationTabControl.AppearancePage.Header.Image")));
            this.destinationTabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(this.destinationTabControl, "destinationTabControl");
            this.destinationTabControl.Name = "destinationTabControl";
            this.destinationTabControl.SelectedTabPage = this.destinationFieldsTabPage;
            this.destinationTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.destinationFieldsTabPage,
            this.destinationQuickRowsTabPage,
            this.destinationAttributesTabPage});
            this.destinationTabControl.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.destinationTabControl_SelectedPageChanged);
            // 
            // destinationFieldsTabPage
            // 
            resources.ApplyResources(this.destinationFieldsTabPage, "destinationFieldsTabPage");
            this.destinationFieldsTabPage.Controls.Add(this.destinationFieldsTreeView);
            this.destinationFieldsTabPage.Name = "destinationFieldsTabPage";
            // 
            // destinationFieldsTreeView
            // 
            this.destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor")));
            this.destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.BackColor2")));
            this.destinationFieldsTreeView.Appearance.HideSelectionRow.FontSizeDelta = ((int)(resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.FontSizeDelta")));
            this.destinationFieldsTreeView.Appearance.HideSelectionRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.FontStyleDelta")));
            this.destinationFieldsTreeView.Appearance.HideSelectionRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.GradientMode")));
            this.destinationFieldsTreeView.Appearance.HideSelectionRow.Image = ((System.Drawing.Image)(resources.GetObject("destinationFieldsTreeView.Appearance.HideSelectionRow.Image")));
            this.destinationFieldsTreeView.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.BackColor")));
            this.destinationFieldsTreeView.Appearance.SelectedRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.BackColor2")));
            this.destinationFieldsTreeView.Appearance.SelectedRow.FontSizeDelta = ((int)(resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.FontSizeDelta")));
            this.destinationFieldsTreeView.Appearance.SelectedRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.FontStyleDelta")));
            this.destinationFieldsTreeView.Appearance.SelectedRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.GradientMode")));
            this.destinationFieldsTreeView.Appearance.SelectedRow.Image = ((System.Drawing.Image)(resources.GetObject("destinationFieldsTreeView.Appearance.SelectedRow.Image")));
            resources.ApplyResources(this.destinationFieldsTreeView, "destinationFieldsTreeView");
            this.destinationFieldsTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn4});
            this.destinationFieldsTreeView.DataSource = null;
            this.destinationFieldsTreeView.Name = "destinationFieldsTreeView";
            this.destinationFieldsTreeView.OptionsBehavior.Editable = false;
            this.destinationFieldsTreeView.OptionsBehavior.ResizeNodes = false;
            this.destinationFieldsTreeView.OptionsMenu.EnableColumnMenu = false;
            this.destinationFieldsTreeView.OptionsMenu.EnableFooterMenu = false;
            this.destinationFieldsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.destinationFieldsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.destinationFieldsTreeView.OptionsView.ShowColumns = false;
            this.destinationFieldsTreeView.OptionsView.ShowHorzLines = false;
            this.destinationFieldsTreeView.OptionsView.ShowIndicator = false;
            this.destinationFieldsTreeView.OptionsView.ShowRoot = false;
            this.destinationFieldsTreeView.OptionsView.ShowVertLines = false;
            this.destinationFieldsTreeView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.destinationFieldsTreeView_FocusedNodeChanged);
            this.destinationFieldsTreeView.SelectionChanged += new System.EventHandler(this.destinationFieldsTreeView_SelectionChanged);
            // 
            // treeListColumn4
            // 
            resources.ApplyResources(this.treeListColumn4, "treeListColumn4");
            this.treeListColumn4.FieldName = "Name";
            this.treeListColumn4.ImageOptions.Alignment = ((System.Drawing.StringAlignment)(resources.GetObject("treeListColumn4.ImageOptions.Alignment")));
            this.treeListColumn4.ImageOptions.ImageIndex = ((int)(resources.GetObject("treeListColumn4.ImageOptions.ImageIndex")));
            this.treeListColumn4.Name = "treeListColumn4";
            // 
            // destinationQuickRowsTabPage
            // 
            resources.ApplyResources(this.destinationQuickRowsTabPage, "destinationQuickRowsTabPage");
            this.destinationQuickRowsTabPage.Controls.Add(this.quickGroupFieldComboBox);
            this.destinationQuickRowsTabPage.Controls.Add(this.myLabelControl8);
            this.destinationQuickRowsTabPage.Controls.Add(this.quickStyleFieldTreeListControl);
            this.destinationQuickRowsTabPage.Name = "destinationQuickRowsTabPage";
            // 
            // quickGroupFieldComboBox
            // 
            resources.ApplyResources(this.quickGroupFieldComboBox, "quickGroupFieldComboBox");
            this.quickGroupFieldComboBox.Name = "quickGroupFieldComboBox";
            this.quickGroupFieldComboBox.Properties.AccessibleDescription = ((string)(resources.GetObject("quickGroupFieldComboBox.Properties.AccessibleDescription")));
            this.quickGroupFieldComboBox.Properties.AccessibleName = ((string)(resources.GetObject("quickGroupFieldComboBox.Properties.AccessibleName")));
            this.quickGroupFieldComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("quickGroupFieldComboBox.Properties.Appearance.Font")));
            this.quickGroupFieldComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("quickGroupFieldComboBox.Properties.Appearance.FontSizeDelta")));
            this.quickGroupFieldComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("quickGroupFieldComboBox.Properties.Appearance.FontStyleDelta")));
            this.quickGroupFieldComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("quickGroupFieldComboBox.Properties.Appearance.GradientMode")));
            this.quickGroupFieldComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("quickGroupFieldComboBox.Properties.Appearance.Image")));
            this.quickGroupFieldComboBox.Properties.Appearance.Options.UseFont = true;
            this.quickGroupFieldComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("quickGroupFieldComboBox.Properties.AutoHeight")));
            this.quickGroupFieldComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("quickGroupFieldComboBox.Properties.Buttons"))))});
            this.quickGroupFieldComboBox.Properties.DropDownRows = 20;
            this.quickGroupFieldComboBox.Properties.NullValuePrompt = resources.GetString("quickGroupFieldComboBox.Properties.NullValuePrompt");
            this.quickGroupFieldComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("quickGroupFieldComboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.quickGroupFieldComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.quickGroupFieldComboBox.SelectedIndexChanged += new System.EventHandler(this.quickGroupFieldComboBox_SelectedIndexChanged);
            // 
            // myLabelControl8
            // 
            resources.ApplyResources(this.myLabelControl8, "myLabelControl8");
            this.myLabelControl8.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl8.Appearance.Font")));
            this.myLabelControl8.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl8.Appearance.FontSizeDelta")));
            this.myLabelControl8.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl8.Appearance.FontStyleDelta")));
            this.myLabelControl8.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl8.Appearance.GradientMode")));
            this.myLabelControl8.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl8.Appearance.Image")));
            this.myLabelControl8.Appearance.Options.UseFont = true;
            this.myLabelControl8.Name = "myLabelControl8";
            // 
            // quickStyleFieldTreeListControl
            // 
            this.quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor")));
            this.quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.BackColor2")));
            this.quickStyleFieldTreeListControl.Appearance.HideSelectionRow.FontSizeDelta = ((int)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.FontSizeDelta")));
            this.quickStyleFieldTreeListControl.Appearance.HideSelectionRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.FontStyleDelta")));
            this.quickStyleFieldTreeListControl.Appearance.HideSelectionRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.GradientMode")));
            this.quickStyleFieldTreeListControl.Appearance.HideSelectionRow.Image = ((System.Drawing.Image)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.HideSelectionRow.Image")));
            this.quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor")));
            this.quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor2 = ((System.Drawing.Color)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.BackColor2")));
            this.quickStyleFieldTreeListControl.Appearance.SelectedRow.FontSizeDelta = ((int)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.FontSizeDelta")));
            this.quickStyleFieldTreeListControl.Appearance.SelectedRow.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.FontStyleDelta")));
            this.quickStyleFieldTreeListControl.Appearance.SelectedRow.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.GradientMode")));
            this.quickStyleFieldTreeListControl.Appearance.SelectedRow.Image = ((System.Drawing.Image)(resources.GetObject("quickStyleFieldTreeListControl.Appearance.SelectedRow.Image")));
            resources.ApplyResources(this.quickStyleFieldTreeListControl, "quickStyleFieldTreeListControl");
            this.quickStyleFieldTreeListControl.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.quickStyleFieldTreeListControl.DataSource = null;
            this.quickStyleFieldTreeListControl.Name = "quickStyleFieldTreeListControl";
            this.quickStyleFieldTreeListControl.OptionsBehavior.Editable = false;
            this.quickStyleFieldTreeListControl.OptionsBehavior.ResizeNodes = false;
            this.quickStyleFieldTreeListControl.OptionsMenu.EnableColumnMenu = false;
            this.quickStyleFieldTreeListControl.OptionsMenu.EnableFooterMenu = false;
            this.quickStyleFieldTreeListControl.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.quickStyleFieldTreeListControl.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.quickStyleFieldTreeListControl.OptionsView.ShowColumns = false;
            this.quickStyleFieldTreeListControl.OptionsView.ShowHorzLines = false;
            this.quickStyleFieldTreeListControl.OptionsView.ShowIndicator = false;
            this.quickStyleFieldTreeListControl.OptionsView.ShowRoot = false;
            this.quickStyleFieldTreeListControl.OptionsView.ShowVertLines = false;
            this.quickStyleFieldTreeListControl.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.quickStyleFieldTreeListControl_FocusedNodeChanged);
            this.quickStyleFieldTreeListControl.SelectionChanged += new System.EventHandler(this.quickStyleFieldTreeListControl_SelectionChanged);
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.FieldName = "Name";
            this.treeListColumn1.ImageOptions.Alignment = ((System.Drawing.StringAlignment)(resources.GetObject("treeListColumn1.ImageOptions.Alignment")));
            resources.ApplyResources(this.treeListColumn1, "treeListColumn1");
        }
    }
}
