/*
 * Shows the users of one group in a read-only dialog. Initialize stores the group, and the Load
 * handler restores the saved size, applies the font- and DPI-dependent layout, centers the form,
 * then fills the name box and binds the grid to the group's users. Font and DPI changes rerun the
 * same layout routine, which copies the form font into each control appearance and rescales
 * padding and margins. The grid groups rows by a category column and colors inactive users red.
 * Window state is saved on close and restored on the next load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using SybeNix.Main.Helper.Base;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.UserManagement;

/// <summary>
/// Base form for viewing the users of a <see cref="UserGroup">UserGroup</see>
/// </summary>
public class UserGroupUserListForm : ExtendedFormBase
{
	private UserGroup _userGroup;
	/// <summary>
	/// Returned by ResourceButtonSizes.Bind for buttonOK; the layout routine invokes it with a
	/// null-conditional call to remeasure the button.
	/// </summary>
	private readonly Action _remeasureGroupMembersClose;

	public UserGroupUserListForm()
	{
		InitializeComponent();
		// label1 and label2 sit in column 0 of panel1, so that column is handed to
		// DialogTableLayout with the values 64 and 0.35 as given.
		DialogTableLayout.BindLabelColumn(panel1, [label1, label2], 64, 0.35);
		_remeasureGroupMembersClose = ResourceButtonSizes.Bind(typeof(UserGroupUserListForm), [buttonOK], false, false);
		// Set after InitializeComponent so rows size to their content; the layout routine calls
		// LayoutChanged to recompute them.
		usersListView.OptionsView.RowAutoHeight = true;
	}

	/// <summary>
	/// Initializes the form for the given user group
	/// </summary>
	/// <param name="userGroup">the user group which should be displayed</param>
	public void Initialize(UserGroup userGroup)
	{
		// Must be called before the form loads; Load reads this group.
		_userGroup = userGroup;
	}

	/// <summary>
	/// The base version dereferences the group, so a null group throws here, unlike
	/// FillItemToControls.
	/// </summary>
	protected virtual UserCollection GetGroupUsers(UserGroup group)
	{
		// The collection is bound directly as the grid's DataSource; subclasses can override this
		// to supply another list.
		return group.Users;
	}

	protected override void OnFontChanged(EventArgs e)
	{
		base.OnFontChanged(e);
		// Runs after the base call, so Font already holds the new value; before the controls
		// exist, the guard in the routine returns early.
		ApplyGroupMembersLayoutMetrics();
	}

	protected override void OnDpiChanged(DpiChangedEventArgs e)
	{
		base.OnDpiChanged(e);
		if (IsHandleCreated)
		{
			// BeginInvoke needs a window handle, so before one exists the metrics are applied at
			// once; afterwards they are deferred until the base DPI scaling has finished.
			BeginInvoke((Action)ApplyGroupMembersLayoutMetrics);
		}
		else
		{
			ApplyGroupMembersLayoutMetrics();
		}
	}

	private void ApplyGroupMembersLayoutMetrics()
	{
		// Font notifications can arrive before InitializeComponent has created these controls.
		if (panel1 == null || formBottomPanel1 == null || footerTablePanel == null)
		{
			return;
		}

		// The designer gives each appearance its own resource font with UseFont set, so the form
		// font must be copied into the appearance too or the old size would still win.
		foreach (var lbl in new[] { label1, label2 })
		{
			lbl.Font = lbl.Appearance.Font = Font;
			lbl.Appearance.Options.UseFont = true;
		}

		groupNameTextBox.Font = groupNameTextBox.Properties.Appearance.Font = Font;
		groupNameTextBox.Properties.Appearance.Options.UseFont = true;

		// One chained assignment gives the grid control and the row, header and group-row
		// appearances the form font.
		usersGrid.Font = usersListView.Appearance.Row.Font = usersListView.Appearance.HeaderPanel.Font
			= usersListView.Appearance.GroupRow.Font = Font;
		usersListView.Appearance.Row.Options.UseFont = usersListView.Appearance.HeaderPanel.Options.UseFont
			= usersListView.Appearance.GroupRow.Options.UseFont = true;
		// Each column's cell and header appearance also gets the font with UseFont set, so every
		// appearance level the grid reads carries the same size.
		foreach (DevExpress.XtraGrid.Columns.GridColumn col in usersListView.Columns)
		{
			col.AppearanceCell.Font = col.AppearanceHeader.Font = Font;
			col.AppearanceCell.Options.UseFont = col.AppearanceHeader.Options.UseFont = true;
		}

		buttonOK.Font = buttonOK.Appearance.Font = Font;
		buttonOK.Appearance.Options.UseFont = true;

		// Logical pixels are scaled to the current DPI, e.g. 12 becomes 18 at 144 DPI.
		panel1.Padding = new Padding(LogicalToDeviceUnits(12));
		// These match the designer values, so at 96 DPI the margin stays 0,4,8,8; at 120 DPI each
		// 8 becomes 10.
		label1.Margin = new Padding(0, LogicalToDeviceUnits(4), LogicalToDeviceUnits(8), LogicalToDeviceUnits(8));
		groupNameTextBox.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(8));
		label2.Margin = new Padding(0, LogicalToDeviceUnits(2), LogicalToDeviceUnits(8), 0);
		formBottomPanel1.Padding = new Padding(LogicalToDeviceUnits(12));

		// Buttons are remeasured with the new font before the panels lay out, so the footer sizes
		// itself from the new button size.
		_remeasureGroupMembersClose?.Invoke();
		// The inner footer lays out first, then its parent, then the main panel, so each parent
		// measures children that are already laid out.
		footerTablePanel.PerformLayout();
		formBottomPanel1.PerformLayout();
		panel1.PerformLayout();
		// With RowAutoHeight, row heights are recalculated for the new font.
		usersListView.LayoutChanged();
	}

	/// <summary>
	/// Filters the userlist
	/// </summary>
	private void filterUserList()
	{
		// Rows are grouped by the category column because the view has GroupCount 1 and sorts on
		// it.
		usersListView.GridControl.DataSource = GetGroupUsers(_userGroup);
	}

	protected override void InitiallyFillLists()
	{
		base.InitiallyFillLists();

		// Runs after the base fill; each call assigns DataSource again from GetGroupUsers.
		filterUserList();
	}

	protected override void FillItemToControls()
	{
		base.FillItemToControls();

		// A null group leaves the box empty instead of failing.
		if (_userGroup == null)
		{
			groupNameTextBox.Text = string.Empty;
		}
		else
		{
			groupNameTextBox.Text = _userGroup.Name;
		}
	}

	private void UserGroupUserListForm_Load(object sender, System.EventArgs e)
	{
		// The size is restored before centering, so CenterToParent uses the final size.
		ResourceFormSize.ApplyStartAndMinimum(
			this,
			typeof(UserGroupUserListForm),
			new Size(570, 421),
			new Size(540, 400),
			() => this.RestoreState());
		// Applied once at load so the controls carry the form font and scaled spacing before the
		// form is centered and filled.
		ApplyGroupMembersLayoutMetrics();
		this.CenterToParent();
		// The name box is filled first, then the grid, and UpdateUI runs only after both.
		FillItemToControls();
		InitiallyFillLists();
		UpdateUI();
	}

	private void UserGroupUserListForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Pairs with RestoreState in Load.
		this.SaveState();
	}

	private void usersListView_RowStyle(object sender, RowStyleEventArgs e)
	{

		// Skipped in the designer, where the view has no bound users.
		if (!DesignMode && usersListView != null)
		{
			AppearanceObject ao = e.Appearance;
			SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user =
				usersListView.GetRow(e.RowHandle) as SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;
			// Group rows give no User, so they and active users get Color.Empty and keep the
			// default color.
			ao.ForeColor = user is { IsActive: false } ? Color.Red : Color.Empty;
		}
	}

	/// <summary>
	/// The designer container owns barManager, which was created with it, so disposing the
	/// container releases it before the base form's resources.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Vom Komponenten-Designer generierter Code

	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung.
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGroupUserListForm));
		this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
		this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		this.groupNameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
		this.panel1 = new DevExpress.Utils.Layout.TablePanel();
		this.usersGrid = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
		this.usersListView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
		this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
		this.barManager = new DevExpress.XtraBars.BarManager(this.components);
		this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
		this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
		this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
		this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
		this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
		this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
		this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
		((System.ComponentModel.ISupportInitialize)(this.groupNameTextBox.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
		this.panel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.usersGrid)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.usersListView)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
		this.formBottomPanel1.SuspendLayout();
		this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
		this.SuspendLayout();
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
		this.label1.Appearance.FontSizeDelta = ((int)(resources.GetObject("label1.Appearance.FontSizeDelta")));
		this.label1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label1.Appearance.FontStyleDelta")));
		this.label1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label1.Appearance.GradientMode")));
		this.label1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label1.Appearance.Image")));
		this.label1.Appearance.Options.UseFont = true;
		this.label1.Name = "label1";
		// 
		// buttonOK
		// 
		resources.ApplyResources(this.buttonOK, "buttonOK");
		this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
		this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
		this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
		this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
		this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
		this.buttonOK.Appearance.Options.UseFont = true;
		this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
		this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
		this.buttonOK.WantDrawFocusRectangle = true;
		this.buttonOK.Name = "buttonOK";
		// 
		// groupNameTextBox
		// 
		resources.ApplyResources(this.groupNameTextBox, "groupNameTextBox");
		this.groupNameTextBox.Bold = false;
		this.groupNameTextBox.Name = "groupNameTextBox";
		this.groupNameTextBox.Properties.AccessibleDescription = resources.GetString("groupNameTextBox.Properties.AccessibleDescription");
		this.groupNameTextBox.Properties.AccessibleName = resources.GetString("groupNameTextBox.Properties.AccessibleName");
		this.groupNameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupNameTextBox.Properties.Appearance.Font")));
		this.groupNameTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("groupNameTextBox.Properties.Appearance.FontSizeDelta")));
		this.groupNameTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("groupNameTextBox.Properties.Appearance.FontStyleDelta")));
		this.groupNameTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("groupNameTextBox.Properties.Appearance.GradientMode")));
		this.groupNameTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("groupNameTextBox.Properties.Appearance.Image")));
		this.groupNameTextBox.Properties.Appearance.Options.UseFont = true;
		this.groupNameTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("groupNameTextBox.Properties.AutoHeight")));
		this.groupNameTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("groupNameTextBox.Properties.Mask.AutoComplete")));
		this.groupNameTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("groupNameTextBox.Properties.Mask.BeepOnError")));
		this.groupNameTextBox.Properties.Mask.EditMask = resources.GetString("groupNameTextBox.Properties.Mask.EditMask");
		this.groupNameTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("groupNameTextBox.Properties.Mask.IgnoreMaskBlank")));
		this.groupNameTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("groupNameTextBox.Properties.Mask.MaskType")));
		this.groupNameTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("groupNameTextBox.Properties.Mask.PlaceHolder")));
		this.groupNameTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("groupNameTextBox.Properties.Mask.SaveLiteral")));
		this.groupNameTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("groupNameTextBox.Properties.Mask.ShowPlaceHolders")));
		this.groupNameTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("groupNameTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
		this.groupNameTextBox.Properties.NullValuePrompt = resources.GetString("groupNameTextBox.Properties.NullValuePrompt");
		this.groupNameTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("groupNameTextBox.Properties.NullValuePromptShowForEmptyValue")));
		this.groupNameTextBox.Properties.ReadOnly = true;
		this.groupNameTextBox.TabStop = false;
		// 
		// panel1
		// 
		resources.ApplyResources(this.panel1, "panel1");
		this.panel1.Controls.Add(this.usersGrid);
		this.panel1.Controls.Add(this.groupNameTextBox);
		this.panel1.Controls.Add(this.label2);
		this.panel1.Controls.Add(this.label1);
		this.panel1.Name = "panel1";
		// 
		// usersGrid
		// 
		resources.ApplyResources(this.usersGrid, "usersGrid");
		this.usersGrid.EmbeddedNavigator.AccessibleDescription = resources.GetString("usersGrid.EmbeddedNavigator.AccessibleDescription");
		this.usersGrid.EmbeddedNavigator.AccessibleName = resources.GetString("usersGrid.EmbeddedNavigator.AccessibleName");
		this.usersGrid.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("usersGrid.EmbeddedNavigator.AllowHtmlTextInToolTip")));
		this.usersGrid.EmbeddedNavigator.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("usersGrid.EmbeddedNavigator.Anchor"));
		this.usersGrid.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("usersGrid.EmbeddedNavigator.BackgroundImage")));
		this.usersGrid.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("usersGrid.EmbeddedNavigator.BackgroundImageLayout")));
		this.usersGrid.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("usersGrid.EmbeddedNavigator.ImeMode")));
		this.usersGrid.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("usersGrid.EmbeddedNavigator.MaximumSize")));
		this.usersGrid.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("usersGrid.EmbeddedNavigator.TextLocation")));
		this.usersGrid.EmbeddedNavigator.ToolTip = resources.GetString("usersGrid.EmbeddedNavigator.ToolTip");
		this.usersGrid.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("usersGrid.EmbeddedNavigator.ToolTipIconType")));
		this.usersGrid.EmbeddedNavigator.ToolTipTitle = resources.GetString("usersGrid.EmbeddedNavigator.ToolTipTitle");
		this.usersGrid.MainView = this.usersListView;
		this.usersGrid.Name = "usersGrid";
		this.usersGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.usersListView});
		// 
		// usersListView
		// 
		resources.ApplyResources(this.usersListView, "usersListView");
		this.usersListView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn10,
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3});
		this.usersListView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
		this.usersListView.GridControl = this.usersGrid;
		this.usersListView.GroupCount = 1;
		this.usersListView.Name = "usersListView";
		this.usersListView.OptionsBehavior.AllowIncrementalSearch = true;
		this.usersListView.OptionsBehavior.AutoExpandAllGroups = true;
		this.usersListView.OptionsBehavior.Editable = false;
		this.usersListView.OptionsCustomization.AllowFilter = false;
		this.usersListView.OptionsCustomization.AllowGroup = false;
		this.usersListView.OptionsDetail.EnableMasterViewMode = false;
		this.usersListView.OptionsSelection.EnableAppearanceFocusedCell = false;
		this.usersListView.OptionsSelection.MultiSelect = true;
		this.usersListView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
		this.usersListView.OptionsView.ShowGroupPanel = false;
		this.usersListView.OptionsView.ShowIndicator = false;
		this.usersListView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn10, DevExpress.Data.ColumnSortOrder.Ascending)});
		this.usersListView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.usersListView_RowStyle);
		// 
		// gridColumn10
		// 
		resources.ApplyResources(this.gridColumn10, "gridColumn10");
		this.gridColumn10.FieldName = "UICategoryName";
		this.gridColumn10.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn10.ImageOptions.ImageIndex")));
		this.gridColumn10.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn10.ImageOptions.SvgImage")));
		this.gridColumn10.Name = "gridColumn10";
		// 
		// gridColumn1
		// 
		resources.ApplyResources(this.gridColumn1, "gridColumn1");
		this.gridColumn1.FieldName = "NameIntelli";
		this.gridColumn1.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn1.ImageOptions.ImageIndex")));
		this.gridColumn1.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn1.ImageOptions.SvgImage")));
		this.gridColumn1.Name = "gridColumn1";
		// 
		// gridColumn2
		// 
		resources.ApplyResources(this.gridColumn2, "gridColumn2");
		this.gridColumn2.FieldName = "SamName";
		this.gridColumn2.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn2.ImageOptions.ImageIndex")));
		this.gridColumn2.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn2.ImageOptions.SvgImage")));
		this.gridColumn2.Name = "gridColumn2";
		// 
		// gridColumn3
		// 
		resources.ApplyResources(this.gridColumn3, "gridColumn3");
		this.gridColumn3.FieldName = "EMail";
		this.gridColumn3.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn3.ImageOptions.ImageIndex")));
		this.gridColumn3.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn3.ImageOptions.SvgImage")));
		this.gridColumn3.Name = "gridColumn3";
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
		this.label2.Appearance.FontSizeDelta = ((int)(resources.GetObject("label2.Appearance.FontSizeDelta")));
		this.label2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label2.Appearance.FontStyleDelta")));
		this.label2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label2.Appearance.GradientMode")));
		this.label2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label2.Appearance.Image")));
		this.label2.Appearance.Options.UseFont = true;
		this.label2.Name = "label2";
		// 
		// barManager
		// 
		this.barManager.DockControls.Add(this.barDockControlTop);
		this.barManager.DockControls.Add(this.barDockControlBottom);
		this.barManager.DockControls.Add(this.barDockControlLeft);
		this.barManager.DockControls.Add(this.barDockControlRight);
		this.barManager.Form = this;
		this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
		this.barManager.MaxItemId = 2;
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
		// buttonMenuImport
		// 
		resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
		this.buttonMenuImport.Id = 0;
		this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
		this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
		this.buttonMenuImport.Name = "buttonMenuImport";
		// 
		// buttonMenuLink
		// 
		resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
		this.buttonMenuLink.Id = 1;
		this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
		this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
		this.buttonMenuLink.Name = "buttonMenuLink";
		// 
		// formBottomPanel1
		// 
		resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
		this.formBottomPanel1.Controls.Add(this.buttonOK);
		this.formBottomPanel1.Name = "formBottomPanel1";
		// 
		// UserGroupUserListForm
		// 
		this.AcceptButton = this.buttonOK;
		resources.ApplyResources(this, "$this");
		this.Appearance.FontSizeDelta = ((int)(resources.GetObject("UserGroupUserListForm.Appearance.FontSizeDelta")));
		this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("UserGroupUserListForm.Appearance.FontStyleDelta")));
		this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("UserGroupUserListForm.Appearance.GradientMode")));
		this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("UserGroupUserListForm.Appearance.Image")));
		this.Appearance.Options.UseFont = true;
		this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.buttonOK;
		this.Controls.Add(this.panel1);
		this.Controls.Add(this.formBottomPanel1);
		this.Controls.Add(this.barDockControlLeft);
		this.Controls.Add(this.barDockControlRight);
		this.Controls.Add(this.barDockControlBottom);
		this.Controls.Add(this.barDockControlTop);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "UserGroupUserListForm";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserGroupUserListForm_FormClosing);
		this.Load += new System.EventHandler(this.UserGroupUserListForm_Load);
		((System.ComponentModel.ISupportInitialize)(this.groupNameTextBox.Properties)).EndInit();
		this.panel1.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		this.panel1.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		this.panel1.Padding = new System.Windows.Forms.Padding(12);
		this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel1.TabIndex = 0;
		this.panel1.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		this.panel1.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		this.panel1.SetRow(this.label1, 0);
		this.panel1.SetColumn(this.label1, 0);
		this.label1.Dock = System.Windows.Forms.DockStyle.Top;
		this.label1.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
		this.label1.MinimumSize = new System.Drawing.Size(0, 0);
		this.label1.MaximumSize = new System.Drawing.Size(0, 0);
		this.label1.TabIndex = 0;
		this.label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		this.label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.panel1.SetRow(this.groupNameTextBox, 0);
		this.panel1.SetColumn(this.groupNameTextBox, 1);
		this.groupNameTextBox.Dock = System.Windows.Forms.DockStyle.Top;
		this.groupNameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
		this.groupNameTextBox.MinimumSize = new System.Drawing.Size(0, 0);
		this.groupNameTextBox.MaximumSize = new System.Drawing.Size(0, 0);
		this.groupNameTextBox.TabIndex = 2;
		this.groupNameTextBox.Properties.AutoHeight = true;
		this.panel1.SetRow(this.label2, 1);
		this.panel1.SetColumn(this.label2, 0);
		this.label2.Dock = System.Windows.Forms.DockStyle.Top;
		this.label2.Margin = new System.Windows.Forms.Padding(0, 2, 8, 0);
		this.label2.MinimumSize = new System.Drawing.Size(0, 0);
		this.label2.MaximumSize = new System.Drawing.Size(0, 0);
		this.label2.TabIndex = 4;
		this.label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		this.label2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
		this.panel1.SetRow(this.usersGrid, 1);
		this.panel1.SetColumn(this.usersGrid, 1);
		this.usersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
		this.usersGrid.Margin = new System.Windows.Forms.Padding(0);
		this.usersGrid.MinimumSize = new System.Drawing.Size(0, 0);
		this.usersGrid.MaximumSize = new System.Drawing.Size(0, 0);
		this.usersGrid.TabIndex = 6;
		// 
		// formBottomPanel1 footer table
		// 
		this.formBottomPanel1.Controls.Add(this.footerTablePanel);
		this.formBottomPanel1.AutoSize = true;
		this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
		this.formBottomPanel1.TabIndex = 1;

		this.footerTablePanel.Name = "footerTablePanel";
		this.footerTablePanel.AutoSize = true;
		this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
		this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
		this.footerTablePanel.Appearance.Options.UseBackColor = true;
		this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		this.footerTablePanel.Controls.Add(this.buttonOK);
		this.footerTablePanel.SetRow(this.buttonOK, 0);
		this.footerTablePanel.SetColumn(this.buttonOK, 1);
		this.buttonOK.AutoSize = true;
		this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
		this.buttonOK.Margin = new System.Windows.Forms.Padding(3);
		this.buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
		this.buttonOK.TabIndex = 0;
		this.MinimumSize = new System.Drawing.Size(540, 400);
		this.AcceptButton = this.buttonOK;
		this.CancelButton = this.buttonOK;
		((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.usersGrid)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.usersListView)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
		this.formBottomPanel1.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	#endregion

	private System.ComponentModel.IContainer components;
	private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
	private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit groupNameTextBox;
	private DevExpress.Utils.Layout.TablePanel panel1;
	private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
	private MyGridControl usersGrid;
	private MyGridView usersListView;
	/// <summary>
	/// The view groups and sorts on this column, whose field is UICategoryName.
	/// </summary>
	private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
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
	/// <summary>
	/// Holds buttonOK in its auto-size second column; the relative first column takes the remaining
	/// width, which places the button at the right.
	/// </summary>
	private DevExpress.Utils.Layout.TablePanel footerTablePanel;

}
