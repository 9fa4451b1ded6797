namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants
{
    partial class TestCaseVariantsEditFormNew
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestCaseVariantsEditFormNew));
            editUsedTestVariantsSplitContainer = new ExtendedControlsLibrary.Skinning.CustomSplitContainer.MySimpleSplitContainerControl();
            assignedVariantsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            assignedVariantsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            itemCountLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            availableVariantsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            availableVariantsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            variantGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            valueGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            buttonAdd = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonRemove = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonReplace = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonRemoveAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonAddAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            buttonMoveDown = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonMoveUp = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            barManager = new DevExpress.XtraBars.BarManager(this.components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(editUsedTestVariantsSplitContainer)).BeginInit();
            editUsedTestVariantsSplitContainer.Panel1.SuspendLayout();
            editUsedTestVariantsSplitContainer.Panel2.SuspendLayout();
            editUsedTestVariantsSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(assignedVariantsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(assignedVariantsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(availableVariantsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(availableVariantsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // editUsedTestVariantsSplitContainer
            // 
            resources.ApplyResources(editUsedTestVariantsSplitContainer, "editUsedTestVariantsSplitContainer");
            editUsedTestVariantsSplitContainer.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            editUsedTestVariantsSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            editUsedTestVariantsSplitContainer.Name = "editUsedTestVariantsSplitContainer";
            // 
            // editUsedTestVariantsSplitContainer.Panel1
            // 
            resources.ApplyResources(editUsedTestVariantsSplitContainer.Panel1, "editUsedTestVariantsSplitContainer.Panel1");
            editUsedTestVariantsSplitContainer.Panel1.Controls.Add(assignedVariantsGridControl);
            editUsedTestVariantsSplitContainer.Panel1.Controls.Add(itemCountLabel);
            // 
            // editUsedTestVariantsSplitContainer.Panel2
            // 
            resources.ApplyResources(editUsedTestVariantsSplitContainer.Panel2, "editUsedTestVariantsSplitContainer.Panel2");
            editUsedTestVariantsSplitContainer.Panel2.Controls.Add(availableVariantsGridControl);
            editUsedTestVariantsSplitContainer.Panel2.Controls.Add(buttonAdd);
            editUsedTestVariantsSplitContainer.Panel2.Controls.Add(buttonRemove);
            editUsedTestVariantsSplitContainer.Panel2.Controls.Add(buttonReplace);
            editUsedTestVariantsSplitContainer.Panel2.Controls.Add(buttonRemoveAll);
            editUsedTestVariantsSplitContainer.Panel2.Controls.Add(buttonAddAll);
            editUsedTestVariantsSplitContainer.Panel2.Controls.Add(label3);
            // 
            // assignedVariantsGridControl
            // 
            resources.ApplyResources(assignedVariantsGridControl, "assignedVariantsGridControl");
            // 
            // 
            // 
            assignedVariantsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.AccessibleDescription");
            assignedVariantsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.AccessibleName");
            assignedVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            assignedVariantsGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.Anchor")));
            assignedVariantsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.BackgroundImage")));
            assignedVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            assignedVariantsGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.ImeMode")));
            assignedVariantsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.MaximumSize")));
            assignedVariantsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.TextLocation")));
            assignedVariantsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.ToolTip");
            assignedVariantsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("assignedVariantsGridControl.EmbeddedNavigator.ToolTipIconType")));
            assignedVariantsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("assignedVariantsGridControl.EmbeddedNavigator.ToolTipTitle");
            assignedVariantsGridControl.MainView = assignedVariantsGridView;
            assignedVariantsGridControl.Name = "assignedVariantsGridControl";
            assignedVariantsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { assignedVariantsGridView });
            // 
            // assignedVariantsGridView
            // 
            resources.ApplyResources(assignedVariantsGridView, "assignedVariantsGridView");
            assignedVariantsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            assignedVariantsGridView.GridControl = assignedVariantsGridControl;
            assignedVariantsGridView.Name = "assignedVariantsGridView";
            assignedVariantsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            assignedVariantsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            assignedVariantsGridView.OptionsBehavior.Editable = false;
            assignedVariantsGridView.OptionsCustomization.AllowFilter = false;
            assignedVariantsGridView.OptionsCustomization.AllowGroup = false;
            assignedVariantsGridView.OptionsCustomization.AllowSort = false;
            assignedVariantsGridView.OptionsDetail.EnableMasterViewMode = false;
            assignedVariantsGridView.OptionsMenu.EnableColumnMenu = false;
            assignedVariantsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            assignedVariantsGridView.OptionsSelection.MultiSelect = true;
            assignedVariantsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            assignedVariantsGridView.OptionsView.ShowGroupPanel = false;
            assignedVariantsGridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
            assignedVariantsGridView.OptionsView.ShowIndicator = false;
            assignedVariantsGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            assignedVariantsGridView.RowCellStyle += assignedVariantsGridView_RowCellStyle;
            assignedVariantsGridView.SelectionChanged += assignedVariantsGridView_SelectionChanged;
            assignedVariantsGridView.FocusedRowChanged += assignedVariantsGridView_FocusedRowChanged;
            assignedVariantsGridView.CustomRowFilter += assignedVariantsGridView_CustomRowFilter;
            // 
            // itemCountLabel
            // 
            resources.ApplyResources(itemCountLabel, "itemCountLabel");
            itemCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("itemCountLabel.Appearance.Font")));
            itemCountLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("itemCountLabel.Appearance.FontSizeDelta")));
            itemCountLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("itemCountLabel.Appearance.FontStyleDelta")));
            itemCountLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("itemCountLabel.Appearance.GradientMode")));
            itemCountLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("itemCountLabel.Appearance.Image")));
            itemCountLabel.Appearance.Options.UseFont = true;
            itemCountLabel.Name = "itemCountLabel";
            // 
            // availableVariantsGridControl
            // 
            resources.ApplyResources(availableVariantsGridControl, "availableVariantsGridControl");
            // 
            // 
            // 
            availableVariantsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.AccessibleDescription");
            availableVariantsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.AccessibleName");
            availableVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            availableVariantsGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.Anchor")));
            availableVariantsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.BackgroundImage")));
            availableVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            availableVariantsGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.ImeMode")));
            availableVariantsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.MaximumSize")));
            availableVariantsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.TextLocation")));
            availableVariantsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.ToolTip");
            availableVariantsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("availableVariantsGridControl.EmbeddedNavigator.ToolTipIconType")));
            availableVariantsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("availableVariantsGridControl.EmbeddedNavigator.ToolTipTitle");
            availableVariantsGridControl.MainView = availableVariantsGridView;
            availableVariantsGridControl.Name = "availableVariantsGridControl";
            availableVariantsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { availableVariantsGridView });
            // 
            // availableVariantsGridView
            // 
            resources.ApplyResources(availableVariantsGridView, "availableVariantsGridView");
            availableVariantsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { variantGridColumn, valueGridColumn });
            availableVariantsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            availableVariantsGridView.GridControl = availableVariantsGridControl;
            availableVariantsGridView.GroupCount = 1;
            availableVariantsGridView.Name = "availableVariantsGridView";
            availableVariantsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            availableVariantsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            availableVariantsGridView.OptionsBehavior.Editable = false;
            availableVariantsGridView.OptionsCustomization.AllowFilter = false;
            availableVariantsGridView.OptionsCustomization.AllowGroup = false;
            availableVariantsGridView.OptionsCustomization.AllowSort = false;
            availableVariantsGridView.OptionsDetail.EnableMasterViewMode = false;
            availableVariantsGridView.OptionsMenu.EnableColumnMenu = false;
            availableVariantsGridView.OptionsSelection.CheckBoxSelectorColumnWidth = 32;
            availableVariantsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            availableVariantsGridView.OptionsSelection.MultiSelect = true;
            availableVariantsGridView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            availableVariantsGridView.OptionsSelection.ShowCheckBoxSelectorInColumnHeader = DevExpress.Utils.DefaultBoolean.False;
            availableVariantsGridView.OptionsSelection.ShowCheckBoxSelectorInGroupRow = DevExpress.Utils.DefaultBoolean.False;
            availableVariantsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            availableVariantsGridView.OptionsView.ShowColumnHeaders = false;
            availableVariantsGridView.OptionsView.ShowGroupPanel = false;
            availableVariantsGridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            availableVariantsGridView.OptionsView.ShowIndicator = false;
            availableVariantsGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            availableVariantsGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] { new DevExpress.XtraGrid.Columns.GridColumnSortInfo(variantGridColumn, DevExpress.Data.ColumnSortOrder.Ascending) });
            availableVariantsGridView.GroupRowCollapsing += availableVariantsGridView_GroupRowCollapsing;
            availableVariantsGridView.SelectionChanged += availableVariantsGridView_SelectionChanged;
            availableVariantsGridView.FocusedRowChanged += availableVariantsGridView_FocusedRowChanged;
            // 
            // variantGridColumn
            // 
            resources.ApplyResources(variantGridColumn, "variantGridColumn");
            variantGridColumn.FieldName = "Variant";
            variantGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("variantGridColumn.ImageOptions.ImageIndex")));
            variantGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("variantGridColumn.ImageOptions.SvgImage")));
            variantGridColumn.Name = "variantGridColumn";
            // 
            // valueGridColumn
            // 
            resources.ApplyResources(valueGridColumn, "valueGridColumn");
            valueGridColumn.FieldName = "Value";
            valueGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("valueGridColumn.ImageOptions.ImageIndex")));
            valueGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("valueGridColumn.ImageOptions.SvgImage")));
            valueGridColumn.Name = "valueGridColumn";
            // 
            // buttonAdd
            // 
            resources.ApplyResources(buttonAdd, "buttonAdd");
            buttonAdd.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonAdd.Appearance.Font")));
            buttonAdd.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonAdd.Appearance.FontSizeDelta")));
            buttonAdd.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonAdd.Appearance.FontStyleDelta")));
            buttonAdd.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonAdd.Appearance.GradientMode")));
            buttonAdd.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonAdd.Appearance.Image")));
            buttonAdd.Appearance.Options.UseFont = true;
            buttonAdd.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonAdd.ImageToTextIndent = 6;
            buttonAdd.ImageOptions.Image = null;
            buttonAdd.ImageOptions.SvgImage = Main.ModernActionIcons.Vector("navigate_left", false);
            buttonAdd.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonAdd.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonAdd.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonAdd.ImageOptions.ImageIndex")));
            buttonAdd.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonAdd.ImageOptions.SvgImage")));
            buttonAdd.Name = "buttonAdd";
            buttonAdd.WantDrawFocusRectangle = true;
            buttonAdd.Click += buttonAdd_Click;
            // 
            // buttonRemove
            // 
            resources.ApplyResources(buttonRemove, "buttonRemove");
            buttonRemove.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonRemove.Appearance.Font")));
            buttonRemove.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonRemove.Appearance.FontSizeDelta")));
            buttonRemove.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonRemove.Appearance.FontStyleDelta")));
            buttonRemove.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonRemove.Appearance.GradientMode")));
            buttonRemove.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemove.Appearance.Image")));
            buttonRemove.Appearance.Options.UseFont = true;
            buttonRemove.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonRemove.ImageToTextIndent = 6;
            buttonRemove.ImageOptions.Image = null;
            buttonRemove.ImageOptions.SvgImage = Main.ModernActionIcons.Vector("navigate_right", false);
            buttonRemove.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonRemove.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonRemove.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonRemove.ImageOptions.ImageIndex")));
            buttonRemove.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            buttonRemove.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonRemove.ImageOptions.SvgImage")));
            buttonRemove.Name = "buttonRemove";
            buttonRemove.WantDrawFocusRectangle = true;
            buttonRemove.Click += buttonRemove_Click;
            // 
            // buttonReplace
            // 
            resources.ApplyResources(buttonReplace, "buttonReplace");
            buttonReplace.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonReplace.Appearance.Font")));
            buttonReplace.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonReplace.Appearance.FontSizeDelta")));
            buttonReplace.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonReplace.Appearance.FontStyleDelta")));
            buttonReplace.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonReplace.Appearance.GradientMode")));
            buttonReplace.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonReplace.Appearance.Image")));
            buttonReplace.Appearance.Options.UseFont = true;
            buttonReplace.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonReplace.ImageOptions.ImageIndex")));
            buttonReplace.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonReplace.ImageOptions.SvgImage")));
            buttonReplace.Name = "buttonReplace";
            buttonReplace.WantDrawFocusRectangle = true;
            buttonReplace.Click += buttonReplace_Click;
            // 
            // buttonRemoveAll
            // 
            resources.ApplyResources(buttonRemoveAll, "buttonRemoveAll");
            buttonRemoveAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonRemoveAll.Appearance.Font")));
            buttonRemoveAll.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonRemoveAll.Appearance.FontSizeDelta")));
            buttonRemoveAll.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonRemoveAll.Appearance.FontStyleDelta")));
            buttonRemoveAll.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonRemoveAll.Appearance.GradientMode")));
            buttonRemoveAll.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemoveAll.Appearance.Image")));
            buttonRemoveAll.Appearance.Options.UseFont = true;
            buttonRemoveAll.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonRemoveAll.ImageToTextIndent = 6;
            buttonRemoveAll.ImageOptions.Image = null;
            buttonRemoveAll.ImageOptions.SvgImage = Main.ModernActionIcons.Vector("navigate_right2", false);
            buttonRemoveAll.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonRemoveAll.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonRemoveAll.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonRemoveAll.ImageOptions.ImageIndex")));
            buttonRemoveAll.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            buttonRemoveAll.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonRemoveAll.ImageOptions.SvgImage")));
            buttonRemoveAll.Name = "buttonRemoveAll";
            buttonRemoveAll.WantDrawFocusRectangle = true;
            buttonRemoveAll.Click += buttonRemoveAll_Click;
            // 
            // buttonAddAll
            // 
            resources.ApplyResources(buttonAddAll, "buttonAddAll");
            buttonAddAll.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonAddAll.Appearance.Font")));
            buttonAddAll.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonAddAll.Appearance.FontSizeDelta")));
            buttonAddAll.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonAddAll.Appearance.FontStyleDelta")));
            buttonAddAll.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonAddAll.Appearance.GradientMode")));
            buttonAddAll.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddAll.Appearance.Image")));
            buttonAddAll.Appearance.Options.UseFont = true;
            buttonAddAll.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonAddAll.ImageToTextIndent = 6;
            buttonAddAll.ImageOptions.Image = null;
            buttonAddAll.ImageOptions.SvgImage = Main.ModernActionIcons.Vector("navigate_left2", false);
            buttonAddAll.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonAddAll.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonAddAll.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonAddAll.ImageOptions.ImageIndex")));
            buttonAddAll.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonAddAll.ImageOptions.SvgImage")));
            buttonAddAll.Name = "buttonAddAll";
            buttonAddAll.WantDrawFocusRectangle = true;
            buttonAddAll.Click += buttonAddAll_Click;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            label3.Appearance.FontSizeDelta = ((int)(resources.GetObject("label3.Appearance.FontSizeDelta")));
            label3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label3.Appearance.FontStyleDelta")));
            label3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label3.Appearance.GradientMode")));
            label3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label3.Appearance.Image")));
            label3.Appearance.Options.UseFont = true;
            label3.Name = "label3";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
            buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            buttonOK.Click += buttonOK_Click;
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
            panelControl1.Controls.Add(editUsedTestVariantsSplitContainer);
            panelControl1.Controls.Add(buttonMoveDown);
            panelControl1.Controls.Add(buttonMoveUp);
            panelControl1.Name = "panelControl1";
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(buttonMoveDown, "buttonMoveDown");
            buttonMoveDown.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonMoveDown.Appearance.Font")));
            buttonMoveDown.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonMoveDown.Appearance.FontSizeDelta")));
            buttonMoveDown.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonMoveDown.Appearance.FontStyleDelta")));
            buttonMoveDown.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonMoveDown.Appearance.GradientMode")));
            buttonMoveDown.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonMoveDown.Appearance.Image")));
            buttonMoveDown.Appearance.Options.UseFont = true;
            buttonMoveDown.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonMoveDown.ImageToTextIndent = 6;
            buttonMoveDown.ImageOptions.Image = null;
            buttonMoveDown.ImageOptions.SvgImage = Main.ModernActionIcons.Vector("navigate_down", false);
            buttonMoveDown.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonMoveDown.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonMoveDown.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMoveDown.ImageOptions.ImageIndex")));
            buttonMoveDown.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMoveDown.ImageOptions.SvgImage")));
            buttonMoveDown.Name = "buttonMoveDown";
            buttonMoveDown.WantDrawFocusRectangle = true;
            buttonMoveDown.Click += buttonMoveDown_Click;
            // 
            // buttonMoveUp
            // 
            resources.ApplyResources(buttonMoveUp, "buttonMoveUp");
            buttonMoveUp.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonMoveUp.Appearance.Font")));
            buttonMoveUp.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonMoveUp.Appearance.FontSizeDelta")));
            buttonMoveUp.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonMoveUp.Appearance.FontStyleDelta")));
            buttonMoveUp.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonMoveUp.Appearance.GradientMode")));
            buttonMoveUp.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonMoveUp.Appearance.Image")));
            buttonMoveUp.Appearance.Options.UseFont = true;
            buttonMoveUp.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonMoveUp.ImageToTextIndent = 6;
            buttonMoveUp.ImageOptions.Image = null;
            buttonMoveUp.ImageOptions.SvgImage = Main.ModernActionIcons.Vector("navigate_up", false);
            buttonMoveUp.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            buttonMoveUp.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonMoveUp.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMoveUp.ImageOptions.ImageIndex")));
            buttonMoveUp.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMoveUp.ImageOptions.SvgImage")));
            buttonMoveUp.Name = "buttonMoveUp";
            buttonMoveUp.WantDrawFocusRectangle = true;
            buttonMoveUp.Click += buttonMoveUp_Click;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
            barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Manager = barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonOK);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // TestCaseVariantsEditFormNew
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = ((int)(resources.GetObject("TestCaseVariantsEditFormNew.Appearance.FontSizeDelta")));
            Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("TestCaseVariantsEditFormNew.Appearance.FontStyleDelta")));
            Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("TestCaseVariantsEditFormNew.Appearance.GradientMode")));
            Appearance.Image = ((System.Drawing.Image)(resources.GetObject("TestCaseVariantsEditFormNew.Appearance.Image")));
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(panelControl1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TestCaseVariantsEditFormNew";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += testCaseVariantCombinationsEditForm_FormClosing;
            Load += testCaseVariantCombinationsEditForm_Load;
            editUsedTestVariantsSplitContainer.Panel1.ResumeLayout(false);
            editUsedTestVariantsSplitContainer.Panel1.PerformLayout();
            editUsedTestVariantsSplitContainer.Panel2.ResumeLayout(false);
            editUsedTestVariantsSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(editUsedTestVariantsSplitContainer)).EndInit();
            editUsedTestVariantsSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(assignedVariantsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(assignedVariantsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(availableVariantsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(availableVariantsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
            panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl itemCountLabel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonAdd;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonAddAll;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonRemoveAll;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonRemove;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonReplace;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomSplitContainer.MySimpleSplitContainerControl editUsedTestVariantsSplitContainer;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveDown;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveUp;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl assignedVariantsGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView assignedVariantsGridView;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl availableVariantsGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView availableVariantsGridView;
        private DevExpress.XtraGrid.Columns.GridColumn variantGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn valueGridColumn;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    }
}
