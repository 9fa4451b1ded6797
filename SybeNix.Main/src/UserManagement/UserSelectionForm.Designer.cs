using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;

namespace SybeNix.Main.UserManagement;

partial class UserSelectionForm {
    private System.ComponentModel.IContainer components;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectNone;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonSelectAll;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonRemoveFilter;
    private ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit filterTextBox;
    private System.Windows.Forms.Timer filterTimer;
    private DevExpress.Utils.Layout.TablePanel panel1;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl usersGrid;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView usersListView;
    private DevExpress.XtraGrid.Columns.GridColumn categoryColumn;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private DevExpress.Utils.Layout.TablePanel footerTablePanel;
    private DevExpress.Utils.Layout.TablePanel selectionTablePanel;
    private DevExpress.XtraEditors.Controls.EditorButton _filterClearButton;
    private readonly (System.Windows.Forms.Control Control, System.Drawing.Size Size)[] _selectionButtonMetrics;

    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserSelectionForm));
        buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        buttonSelectNone = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        buttonSelectAll = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        buttonRemoveFilter = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        filterTextBox = new ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit();
        filterTimer = new System.Windows.Forms.Timer(components);
        panel1 = new DevExpress.Utils.Layout.TablePanel();
        usersGrid = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
        usersListView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
        categoryColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
        gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
        gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)filterTextBox.Properties).BeginInit();
        footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)footerTablePanel).BeginInit();
        selectionTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
        panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)usersGrid).BeginInit();
        ((System.ComponentModel.ISupportInitialize)usersListView).BeginInit();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)selectionTablePanel).BeginInit();
        SuspendLayout();
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = ((System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font"));
        buttonCancel.Appearance.FontSizeDelta = ((int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta"));
        buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta"));
        buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode"));
        buttonCancel.Appearance.Image = ((System.Drawing.Image)resources.GetObject("buttonCancel.Appearance.Image"));
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        buttonCancel.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex"));
        buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage"));
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = ((System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font"));
        buttonOK.Appearance.FontSizeDelta = ((int)resources.GetObject("buttonOK.Appearance.FontSizeDelta"));
        buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta"));
        buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode"));
        buttonOK.Appearance.Image = ((System.Drawing.Image)resources.GetObject("buttonOK.Appearance.Image"));
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        buttonOK.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonOK.ImageOptions.ImageIndex"));
        buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage"));
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        // 
        // buttonSelectNone
        // 
        resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
        buttonSelectNone.Appearance.Font = ((System.Drawing.Font)resources.GetObject("buttonSelectNone.Appearance.Font"));
        buttonSelectNone.Appearance.FontSizeDelta = ((int)resources.GetObject("buttonSelectNone.Appearance.FontSizeDelta"));
        buttonSelectNone.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("buttonSelectNone.Appearance.FontStyleDelta"));
        buttonSelectNone.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonSelectNone.Appearance.GradientMode"));
        buttonSelectNone.Appearance.Image = ((System.Drawing.Image)resources.GetObject("buttonSelectNone.Appearance.Image"));
        buttonSelectNone.Appearance.Options.UseFont = true;
        buttonSelectNone.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonSelectNone.ImageOptions.ImageIndex"));
        buttonSelectNone.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonSelectNone.ImageOptions.SvgImage"));
        buttonSelectNone.Name = "buttonSelectNone";
        buttonSelectNone.WantDrawFocusRectangle = true;
        buttonSelectNone.Click += buttonSelectNone_Click;
        // 
        // buttonSelectAll
        // 
        resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
        buttonSelectAll.Appearance.Font = ((System.Drawing.Font)resources.GetObject("buttonSelectAll.Appearance.Font"));
        buttonSelectAll.Appearance.FontSizeDelta = ((int)resources.GetObject("buttonSelectAll.Appearance.FontSizeDelta"));
        buttonSelectAll.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("buttonSelectAll.Appearance.FontStyleDelta"));
        buttonSelectAll.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonSelectAll.Appearance.GradientMode"));
        buttonSelectAll.Appearance.Image = ((System.Drawing.Image)resources.GetObject("buttonSelectAll.Appearance.Image"));
        buttonSelectAll.Appearance.Options.UseFont = true;
        buttonSelectAll.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonSelectAll.ImageOptions.ImageIndex"));
        buttonSelectAll.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonSelectAll.ImageOptions.SvgImage"));
        buttonSelectAll.Name = "buttonSelectAll";
        buttonSelectAll.WantDrawFocusRectangle = true;
        buttonSelectAll.Click += buttonSelectAll_Click;
        // 
        // buttonRemoveFilter
        // 
        resources.ApplyResources(buttonRemoveFilter, "buttonRemoveFilter");
        buttonRemoveFilter.Appearance.Font = ((System.Drawing.Font)resources.GetObject("buttonRemoveFilter.Appearance.Font"));
        buttonRemoveFilter.Appearance.FontSizeDelta = ((int)resources.GetObject("buttonRemoveFilter.Appearance.FontSizeDelta"));
        buttonRemoveFilter.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("buttonRemoveFilter.Appearance.FontStyleDelta"));
        buttonRemoveFilter.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonRemoveFilter.Appearance.GradientMode"));
        buttonRemoveFilter.Appearance.Image = ((System.Drawing.Image)resources.GetObject("buttonRemoveFilter.Appearance.Image"));
        buttonRemoveFilter.Appearance.Options.UseFont = true;
        buttonRemoveFilter.Appearance.Options.UseTextOptions = true;
        buttonRemoveFilter.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        buttonRemoveFilter.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
        buttonRemoveFilter.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonRemoveFilter.ImageOptions.ImageIndex"));
        buttonRemoveFilter.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonRemoveFilter.ImageOptions.SvgImage"));
        buttonRemoveFilter.Name = "buttonRemoveFilter";
        buttonRemoveFilter.WantDrawFocusRectangle = true;
        buttonRemoveFilter.Click += buttonRemoveFilter_Click;
        // 
        // filterTextBox
        // 
        resources.ApplyResources(filterTextBox, "filterTextBox");
        filterTextBox.Bold = false;
        filterTextBox.Name = "filterTextBox";
        filterTextBox.Properties.AccessibleDescription = resources.GetString("filterTextBox.Properties.AccessibleDescription");
        filterTextBox.Properties.AccessibleName = resources.GetString("filterTextBox.Properties.AccessibleName");
        filterTextBox.Properties.Appearance.Font = ((System.Drawing.Font)resources.GetObject("filterTextBox.Properties.Appearance.Font"));
        filterTextBox.Properties.Appearance.FontSizeDelta = ((int)resources.GetObject("filterTextBox.Properties.Appearance.FontSizeDelta"));
        filterTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("filterTextBox.Properties.Appearance.FontStyleDelta"));
        filterTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("filterTextBox.Properties.Appearance.GradientMode"));
        filterTextBox.Properties.Appearance.Image = ((System.Drawing.Image)resources.GetObject("filterTextBox.Properties.Appearance.Image"));
        filterTextBox.Properties.Appearance.Options.UseFont = true;
        filterTextBox.Properties.AutoHeight = ((bool)resources.GetObject("filterTextBox.Properties.AutoHeight"));
        filterTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("filterTextBox.Properties.Mask.AutoComplete"));
        filterTextBox.Properties.Mask.BeepOnError = ((bool)resources.GetObject("filterTextBox.Properties.Mask.BeepOnError"));
        filterTextBox.Properties.Mask.EditMask = resources.GetString("filterTextBox.Properties.Mask.EditMask");
        filterTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)resources.GetObject("filterTextBox.Properties.Mask.IgnoreMaskBlank"));
        filterTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("filterTextBox.Properties.Mask.MaskType"));
        filterTextBox.Properties.Mask.PlaceHolder = ((char)resources.GetObject("filterTextBox.Properties.Mask.PlaceHolder"));
        filterTextBox.Properties.Mask.SaveLiteral = ((bool)resources.GetObject("filterTextBox.Properties.Mask.SaveLiteral"));
        filterTextBox.Properties.Mask.ShowPlaceHolders = ((bool)resources.GetObject("filterTextBox.Properties.Mask.ShowPlaceHolders"));
        filterTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)resources.GetObject("filterTextBox.Properties.Mask.UseMaskAsDisplayFormat"));
        filterTextBox.Properties.NullValuePrompt = resources.GetString("filterTextBox.Properties.NullValuePrompt");
        filterTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)resources.GetObject("filterTextBox.Properties.NullValuePromptShowForEmptyValue"));
        filterTextBox.TextChanged += filterTextBox_TextChanged;
        filterTextBox.PreviewKeyDown += filterTextBox_PreviewKeyDown;
        // 
        // filterTimer
        // 
        filterTimer.Interval = 500;
        filterTimer.Tick += filterTimer_Tick;
        // 
        // panel1
        // 
        resources.ApplyResources(panel1, "panel1");
        panel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F) });
        panel1.Controls.Add(usersGrid);
        panel1.Controls.Add(buttonRemoveFilter);
        panel1.Controls.Add(filterTextBox);
        panel1.Controls.Add(buttonSelectAll);
        panel1.Controls.Add(buttonSelectNone);
        panel1.Name = "panel1";
        panel1.Padding = new System.Windows.Forms.Padding(12);
        panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        panel1.TabIndex = 0;
        panel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F), new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F), new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F) });
        // 
        // selectionTablePanel
        // 
        selectionTablePanel.Name = "selectionTablePanel";
        selectionTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F) });
        selectionTablePanel.Controls.Add(buttonSelectAll);
        selectionTablePanel.Controls.Add(buttonSelectNone);
        selectionTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
        selectionTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F) });
        selectionTablePanel.AutoSize = true;
        selectionTablePanel.Margin = new System.Windows.Forms.Padding(0);

        selectionTablePanel.SetColumn(buttonSelectAll, 0);
        selectionTablePanel.SetRow(buttonSelectAll, 0);
        buttonSelectAll.AutoSize = true;
        buttonSelectAll.Dock = System.Windows.Forms.DockStyle.Fill;
        buttonSelectAll.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonSelectAll.Size");
        buttonSelectAll.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
        buttonSelectAll.TabIndex = 0;

        selectionTablePanel.SetColumn(buttonSelectNone, 1);
        selectionTablePanel.SetRow(buttonSelectNone, 0);
        buttonSelectNone.AutoSize = true;
        buttonSelectNone.Dock = System.Windows.Forms.DockStyle.Fill;
        buttonSelectNone.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonSelectNone.Size");
        buttonSelectNone.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
        buttonSelectNone.TabIndex = 1;
        // 
        // panel1 layout (using SetColumn/SetRow on outer container is correct for TablePanel children)
        // 
        panel1.Controls.Add(selectionTablePanel);
        panel1.SetColumnSpan(usersGrid, 2);
        panel1.SetColumnSpan(selectionTablePanel, 2);
        panel1.SetRow(buttonRemoveFilter, 0);
        panel1.SetColumn(buttonRemoveFilter, 1);
        buttonRemoveFilter.Dock = System.Windows.Forms.DockStyle.Fill;
        buttonRemoveFilter.AutoSize = true;
        buttonRemoveFilter.MinimumSize = new System.Drawing.Size(28, 28);
        buttonRemoveFilter.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
        buttonRemoveFilter.TabIndex = 1;
        panel1.SetRow(filterTextBox, 0);
        panel1.SetColumn(filterTextBox, 0);
        filterTextBox.Dock = System.Windows.Forms.DockStyle.Top;
        filterTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        filterTextBox.MinimumSize = System.Drawing.Size.Empty;
        filterTextBox.MaximumSize = System.Drawing.Size.Empty;
        filterTextBox.TabIndex = 0;
        filterTextBox.Properties.AutoHeight = true;
        panel1.SetRow(usersGrid, 1);
        panel1.SetColumn(usersGrid, 0);
        usersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        usersGrid.Margin = new System.Windows.Forms.Padding(0);
        usersGrid.MinimumSize = System.Drawing.Size.Empty;
        usersGrid.MaximumSize = System.Drawing.Size.Empty;
        usersGrid.TabIndex = 2;
        panel1.SetRow(selectionTablePanel, 2);
        panel1.SetColumn(selectionTablePanel, 0);
        selectionTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
        selectionTablePanel.Margin = new System.Windows.Forms.Padding(0);
        selectionTablePanel.MinimumSize = System.Drawing.Size.Empty;
        selectionTablePanel.MaximumSize = System.Drawing.Size.Empty;
        selectionTablePanel.TabIndex = 4;
        // 
        // usersGrid
        // 
        resources.ApplyResources(usersGrid, "usersGrid");
        usersGrid.EmbeddedNavigator.AccessibleDescription = resources.GetString("usersGrid.EmbeddedNavigator.AccessibleDescription");
        usersGrid.EmbeddedNavigator.AccessibleName = resources.GetString("usersGrid.EmbeddedNavigator.AccessibleName");
        usersGrid.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)resources.GetObject("usersGrid.EmbeddedNavigator.AllowHtmlTextInToolTip"));
        usersGrid.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)resources.GetObject("usersGrid.EmbeddedNavigator.Anchor"));
        usersGrid.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)resources.GetObject("usersGrid.EmbeddedNavigator.BackgroundImage"));
        usersGrid.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)resources.GetObject("usersGrid.EmbeddedNavigator.BackgroundImageLayout"));
        usersGrid.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)resources.GetObject("usersGrid.EmbeddedNavigator.ImeMode"));
        usersGrid.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)resources.GetObject("usersGrid.EmbeddedNavigator.MaximumSize"));
        usersGrid.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)resources.GetObject("usersGrid.EmbeddedNavigator.TextLocation"));
        usersGrid.EmbeddedNavigator.ToolTip = resources.GetString("usersGrid.EmbeddedNavigator.ToolTip");
        usersGrid.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)resources.GetObject("usersGrid.EmbeddedNavigator.ToolTipIconType"));
        usersGrid.EmbeddedNavigator.ToolTipTitle = resources.GetString("usersGrid.EmbeddedNavigator.ToolTipTitle");
        usersGrid.MainView = usersListView;
        usersGrid.Name = "usersGrid";
        usersGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { usersListView });
        // 
        // usersListView
        // 
        resources.ApplyResources(usersListView, "usersListView");
        usersListView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { categoryColumn, gridColumn1, gridColumn2, gridColumn3 });
        usersListView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        usersListView.GridControl = usersGrid;
        usersListView.Name = "usersListView";
        usersListView.GroupCount = 1;
        usersListView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] { new DevExpress.XtraGrid.Columns.GridColumnSortInfo(categoryColumn, DevExpress.Data.ColumnSortOrder.Ascending) });
        usersListView.OptionsBehavior.AllowIncrementalSearch = true;
        usersListView.OptionsBehavior.AutoExpandAllGroups = true;
        usersListView.OptionsBehavior.Editable = false;
        usersListView.OptionsCustomization.AllowFilter = false;
        usersListView.OptionsCustomization.AllowGroup = false;
        usersListView.OptionsDetail.EnableMasterViewMode = false;
        usersListView.OptionsSelection.EnableAppearanceFocusedCell = false;
        usersListView.OptionsSelection.MultiSelect = true;
        usersListView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
        usersListView.OptionsView.ShowGroupPanel = false;
        usersListView.OptionsView.ShowIndicator = false;
        usersListView.RowStyle += usersListView_RowStyle;
        usersListView.SelectionChanged += usersListView_SelectionChanged;
        usersListView.FocusedRowChanged += usersListView_FocusedRowChanged;
        usersListView.DoubleClick += usersListView_DoubleClick;
        // 
        // categoryColumn
        // 
        resources.ApplyResources(categoryColumn, "categoryColumn");
        categoryColumn.FieldName = "UICategoryName";
        categoryColumn.ImageOptions.ImageIndex = ((int)resources.GetObject("categoryColumn.ImageOptions.ImageIndex"));
        categoryColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("categoryColumn.ImageOptions.SvgImage"));
        categoryColumn.Name = "categoryColumn";
        // 
        // gridColumn1
        // 
        resources.ApplyResources(gridColumn1, "gridColumn1");
        gridColumn1.FieldName = "NameIntelli";
        gridColumn1.ImageOptions.ImageIndex = ((int)resources.GetObject("gridColumn1.ImageOptions.ImageIndex"));
        gridColumn1.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("gridColumn1.ImageOptions.SvgImage"));
        gridColumn1.Name = "gridColumn1";
        // 
        // gridColumn2
        // 
        resources.ApplyResources(gridColumn2, "gridColumn2");
        gridColumn2.FieldName = "SamName";
        gridColumn2.ImageOptions.ImageIndex = ((int)resources.GetObject("gridColumn2.ImageOptions.ImageIndex"));
        gridColumn2.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("gridColumn2.ImageOptions.SvgImage"));
        gridColumn2.Name = "gridColumn2";
        // 
        // gridColumn3
        // 
        resources.ApplyResources(gridColumn3, "gridColumn3");
        gridColumn3.FieldName = "EMail";
        gridColumn3.ImageOptions.ImageIndex = ((int)resources.GetObject("gridColumn3.ImageOptions.ImageIndex"));
        gridColumn3.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("gridColumn3.ImageOptions.SvgImage"));
        gridColumn3.Name = "gridColumn3";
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
        barDockControlTop.Appearance.FontSizeDelta = ((int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta"));
        barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta"));
        barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode"));
        barDockControlTop.Appearance.Image = ((System.Drawing.Image)resources.GetObject("barDockControlTop.Appearance.Image"));
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Manager = barManager;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Appearance.FontSizeDelta = ((int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta"));
        barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta"));
        barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode"));
        barDockControlBottom.Appearance.Image = ((System.Drawing.Image)resources.GetObject("barDockControlBottom.Appearance.Image"));
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Manager = barManager;
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Appearance.FontSizeDelta = ((int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta"));
        barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta"));
        barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode"));
        barDockControlLeft.Appearance.Image = ((System.Drawing.Image)resources.GetObject("barDockControlLeft.Appearance.Image"));
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Manager = barManager;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Appearance.FontSizeDelta = ((int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta"));
        barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta"));
        barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode"));
        barDockControlRight.Appearance.Image = ((System.Drawing.Image)resources.GetObject("barDockControlRight.Appearance.Image"));
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Manager = barManager;
        // 
        // buttonMenuImport
        // 
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex"));
        buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage"));
        buttonMenuImport.Name = "buttonMenuImport";
        // 
        // buttonMenuLink
        // 
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.ImageOptions.ImageIndex = ((int)resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex"));
        buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage"));
        buttonMenuLink.Name = "buttonMenuLink";
        // 
        // formBottomPanel1
        // 
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        formBottomPanel1.Controls.Add(footerTablePanel);
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        formBottomPanel1.Name = "formBottomPanel1";
        formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
        formBottomPanel1.TabIndex = 1;
        // 
        // footerTablePanel
        // 
        footerTablePanel.Name = "footerTablePanel";
        footerTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F) });
        footerTablePanel.Controls.Add(buttonOK);
        footerTablePanel.Controls.Add(buttonCancel);
        footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
        footerTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F) });
        footerTablePanel.AutoSize = true;
        footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
        footerTablePanel.Appearance.Options.UseBackColor = true;
        footerTablePanel.SetColumn(buttonOK, 1);
        footerTablePanel.SetRow(buttonOK, 0);
        buttonOK.AutoSize = true;
        buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
        buttonOK.Margin = new System.Windows.Forms.Padding(3);
        buttonOK.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonOK.Size");
        buttonOK.TabIndex = 0;
        footerTablePanel.SetColumn(buttonCancel, 2);
        footerTablePanel.SetRow(buttonCancel, 0);
        buttonCancel.AutoSize = true;
        buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
        buttonCancel.Margin = new System.Windows.Forms.Padding(3);
        buttonCancel.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonCancel.Size");
        buttonCancel.TabIndex = 1;
        // 
        // UserSelectionForm
        // 
        AcceptButton = buttonOK;
        resources.ApplyResources(this, "$this");
        Appearance.FontSizeDelta = ((int)resources.GetObject("UserSelectionForm.Appearance.FontSizeDelta"));
        Appearance.FontStyleDelta = ((System.Drawing.FontStyle)resources.GetObject("UserSelectionForm.Appearance.FontStyleDelta"));
        Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("UserSelectionForm.Appearance.GradientMode"));
        Appearance.Image = ((System.Drawing.Image)resources.GetObject("UserSelectionForm.Appearance.Image"));
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = buttonCancel;
        Controls.Add(panel1);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "UserSelectionForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += UserSelectionForm_FormClosing;
        Load += UserSelectionForm_Load;
        Shown += UserSelectionForm_Shown;
        MinimumSize = new System.Drawing.Size(540, 400);
        ((System.ComponentModel.ISupportInitialize)filterTextBox.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
        panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)usersGrid).EndInit();
        ((System.ComponentModel.ISupportInitialize)usersListView).EndInit();
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)footerTablePanel).EndInit();
        ((System.ComponentModel.ISupportInitialize)selectionTablePanel).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    private void ConfigureFilterClearButton() {
        panel1.Controls.Remove(buttonRemoveFilter);
        buttonRemoveFilter.Dispose();
        panel1.SetColumnSpan(filterTextBox, 2);
        filterTextBox.Properties.Buttons.Clear();
        _filterClearButton = new EditorButton(ButtonPredefines.Delete) {
            Visible = false
        };
        filterTextBox.Properties.Buttons.Add(_filterClearButton);

        filterTextBox.ButtonClick += (_, e) => {
            if (e.Button != _filterClearButton) {
                return;
            }

            buttonRemoveFilter_Click(this, EventArgs.Empty);
            filterTextBox.Focus();
        };
    }

    private (Control Control, Size Size)[] ReadSelectionButtonMetrics() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserSelectionForm));
        return [
            (buttonOK, (Size)resources.GetObject("buttonOK.Size")),
            (buttonCancel, (Size)resources.GetObject("buttonCancel.Size"))
        ];
    }

    protected override void OnLayout(LayoutEventArgs e) {
        UpdateSelectionButtonMinimums();
        base.OnLayout(e);
    }

    protected override void OnFontChanged(EventArgs e) {
        base.OnFontChanged(e);
        if (_selectionButtonMetrics is not null) {
            PerformLayout();
        }
    }

    protected override void OnDpiChanged(DpiChangedEventArgs e) {
        base.OnDpiChanged(e);
        if (_selectionButtonMetrics is not null) {
            PerformLayout();
        }
    }

    private void UpdateSelectionButtonMinimums() {
        if (_selectionButtonMetrics is null || _updatingSelectionButtonMetrics || IsDisposed || Disposing) {
            return;
        }

        _updatingSelectionButtonMetrics = true;
        try {
            foreach ((Control control, Size size) in _selectionButtonMetrics) {
                Size scaledSize = LogicalToDeviceUnits(size);
                if (control.MinimumSize != scaledSize) {
                    control.MinimumSize = scaledSize;
                }
            }
        } finally {
            _updatingSelectionButtonMetrics = false;
        }
    }
}
