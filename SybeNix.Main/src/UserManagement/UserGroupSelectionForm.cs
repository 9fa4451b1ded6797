/*
 * A modal dialog for picking one user group from the current project, with a text filter, a list
 * of group names to hide, and an optional group to focus at first. Initialize must run before
 * Load, which restores persisted window state, centers the form and fills the grid once. After
 * that, typing restarts a 500 ms timer whose tick fetches the filtered groups, drops the hidden
 * names, rebinds the grid and refreshes the OK button. Each layout pass also resets the OK and
 * Cancel minimum sizes from their designer sizes, scaled to the current DPI.
 */
namespace SybeNix.Main.UserManagement
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.XtraEditors.Repository;
	using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
	using SybeNix.Main.AppHost;
	using SybeNix.Main.Helper.Base;
	using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
	using SybeNix.RuntimeWindowsMain.Code.UI;


	public class UserGroupSelectionForm : ExtendedFormBase
	{

		/// <summary>
		/// Set by Initialize and read on every filter pass.
		/// </summary>
		private List<string> _ignoreUserGroupNames;
		/// <summary>
		/// Found in each filtered list with List.IndexOf, so the match uses the equality that
		/// UserGroup defines.
		/// </summary>
		private UserGroup _initiallySelectedUserGroup;
		/// <summary>
		/// Becomes true after the first fill, so later filter passes keep the user's focus instead
		/// of jumping back to the initial group.
		/// </summary>
		private bool _wasInitialized;
		private System.ComponentModel.IContainer components;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
		private System.Windows.Forms.Timer filterTimer;
		private DevExpress.Utils.Layout.TablePanel panelControl1;
		private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl userGroupsGrid;
		private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView userGroupsListView;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn11;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
		private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit filterComboBox;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
		private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
		private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
		private DevExpress.Utils.Layout.TablePanel footerTablePanel;
		/// <summary>
		/// Each selection button paired with its unscaled size from the form's resources; the DPI
		/// scaling always starts from these values, not from the current size.
		/// </summary>
		private readonly (Control Control, Size DesignerSize)[] _selectionButtonMetrics;
		/// <summary>
		/// Re-entry guard for UpdateSelectionButtonMinimums.
		/// </summary>
		private bool _updatingSelectionButtonMetrics;


		public UserGroupSelectionForm()
		{
			InitializeComponent();
			// This has to come after InitializeComponent, because the buttons it stores are
			// created there.
			_selectionButtonMetrics = ReadSelectionButtonMetrics();

			// The earlier layout inside InitializeComponent skipped the minimums, so one more pass
			// applies them.
			PerformLayout();
		}


		public UserGroup SelectedUserGroup
		{
			get
			{
				// Read this only while a row is selected, as after OK, which is enabled only then.
				// With no selection, index 0 throws.
				return (UserGroup)userGroupsListView.GetRow(userGroupsListView.GetSelectedRows()[0]);
			}
		}


		/// <summary>
		/// Call this before the form loads, because the list is filled on Load. A null name list
		/// excludes nothing.
		/// </summary>
		public void Initialize(UserGroup selectedUserGroup, List<string> ignoreUserGroupNames)
		{
			_initiallySelectedUserGroup = selectedUserGroup;
			_ignoreUserGroupNames = ignoreUserGroupNames;
		}


		/// <summary>
		/// Virtual so a subclass can supply the groups from another source; the default asks the
		/// current project's user manager.
		/// </summary>
		protected virtual UserGroupCollection GetUserGroupsFiltered(string filter)
		{
			return MainHost.Current.CurrentProject.UserManager.GetUserGroupsFiltered(filter);
		}


		private void filterUserGroupList(string filter)
		{
			UserGroupCollection userGroups;

			userGroups = GetUserGroupsFiltered(filter);

			List<UserGroup> filteredUserGroups = new List<UserGroup>();

			foreach (UserGroup userGroup in userGroups)
			{
				bool isAllowed = true;
				if (_ignoreUserGroupNames != null)
				{
					// Names match ordinal and case-insensitive, so "Admins" also hides "ADMINS".
					if (_ignoreUserGroupNames.Any(z => string.Compare(userGroup.Name, z, StringComparison.OrdinalIgnoreCase) == 0))
					{
						isAllowed = false;
					}
				}
				if (isAllowed)
				{
					filteredUserGroups.Add(userGroup);
				}
			}

			// A new list is bound on each pass, replacing every row at once.
			userGroupsGrid.DataSource = filteredUserGroups;
			userGroupsListView.RefreshData();

			// This is -1 when the initial group is null, hidden by name or not matched by the
			// filter, and then no row is focused.
			int initialIndex = filteredUserGroups.IndexOf(_initiallySelectedUserGroup);
			if (!_wasInitialized && initialIndex >= 0)
			{
				// The list index is turned into a row handle because the view groups and sorts
				// rows, so handles differ from list positions.
				userGroupsListView.FocusedRowHandle = userGroupsListView.GetRowHandle(initialIndex);
			}
		}


		protected override void InitiallyFillLists()
		{
			base.InitiallyFillLists();

			// Calling the tick directly fills the list at once with the current filter instead of
			// after the 500 ms delay.
			filterTimer_Tick(null, null);

			// Set only after the first fill, so that one pass may still focus the initial group.
			_wasInitialized = true;
		}


		public override void UpdateUI()
		{
			base.UpdateUI();

			// Only data rows count, so a selected group row leaves OK disabled.
			buttonOK.Enabled = userGroupsListView.GetSelectedDataRowCount() > 0;

			((RepositoryItemButtonEdit)filterComboBox.Properties).Buttons[0].Visible = filterComboBox.Text.Trim().Length > 0;
		}


		private void UserGroupSelectionForm_Load(object sender, EventArgs e)
		{
			WinFormsPersistanceHelper.RestoreState(this);
			// Centering after the restore decides the final position.
			CenterToParent();

			InitiallyFillLists();

			// Runs after the fill so the OK state matches the focus set by the first pass.
			UpdateUI();
		}


		private void UserGroupSelectionForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			WinFormsPersistanceHelper.SaveState(this);
		}


		private void usersListView_DoubleClick(object sender, EventArgs e)
		{
			// A double-click accepts only when a group is selected.
			if (buttonOK.Enabled)
			{
				buttonOK.PerformClick();
			}
		}


		/// <summary>
		/// Stopping the timer makes each tick a one-shot.
		/// </summary>
		private void filterTimer_Tick(object sender, EventArgs e)
		{
			filterTimer.Stop();
			// The text is trimmed, so "  sales " filters the same way as "sales".
			filterUserGroupList(filterComboBox.Text.Trim());
			UpdateUI();
		}

		private void filterTextBox_TextChanged(object sender, EventArgs e)
		{
			// Restarting on every keystroke delays filtering until typing pauses for 500 ms.
			filterTimer.Stop();
			// This second Start after Stop is what resets the countdown while typing goes on.
			filterTimer.Start();
			UpdateUI();
		}


		private void UserGroupSelectionForm_Shown(object sender, EventArgs e)
		{
			// Focus starts in the filter editor, so the user can type right away.
			filterComboBox.Focus();
		}


		private void filterTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Marking Enter as an input key keeps it in the filter editor, so the AcceptButton
				// does not close the dialog, and the filter applies immediately.
				e.IsInputKey = true;
				filterTimer_Tick(null, null);
			}
		}


		private void userGroupsListView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			UpdateUI();
		}


		private void userGroupsListView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			UpdateUI();
		}


		private void userGroupsListView_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
		{
			if (!DesignMode)
			{
				if (userGroupsListView != null)
				{
					// The cast with as gives null for group rows, which have no UserGroup object.
					UserGroup userGroup = userGroupsListView.GetRow(e.RowHandle) as UserGroup;

					// Group rows return no UserGroup and keep the default color.
					e.Appearance.ForeColor = (userGroup == null || userGroup.IsActive) ? Color.Empty : Color.Red;
				}
			}
		}


		private void reviewUserGroupComboBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// The right button is the clear button that UpdateUI shows only when the filter text
			// is not blank.
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Right)
			{
				filterComboBox.Text = string.Empty;
				// The filter is applied at once, with no wait for the timer.
				filterTimer_Tick(null, null);
			}
			else
			{
				throw new Exception();
			}
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGroupSelectionForm));
			this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.filterTimer = new System.Windows.Forms.Timer(this.components);
			this.panelControl1 = new DevExpress.Utils.Layout.TablePanel();
			this.filterComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
			this.userGroupsGrid = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
			this.userGroupsListView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
			this.gridColumn11 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
			this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
			this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
			this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.filterComboBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.userGroupsGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.userGroupsListView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			this.formBottomPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
			this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
			this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
			this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
			this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
			this.buttonCancel.Appearance.Options.UseFont = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
			this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.WantDrawFocusRectangle = true;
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
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.WantDrawFocusRectangle = true;
			// 
			// filterTimer
			// 
			this.filterTimer.Interval = 500;
			this.filterTimer.Tick += new System.EventHandler(this.filterTimer_Tick);
			// 
			// panelControl1
			// 
			resources.ApplyResources(this.panelControl1, "panelControl1");
			this.panelControl1.Controls.Add(this.filterComboBox);
			this.panelControl1.Controls.Add(this.userGroupsGrid);
			this.panelControl1.Name = "panelControl1";
			// 
			// filterComboBox
			// 
			resources.ApplyResources(this.filterComboBox, "filterComboBox");
			this.filterComboBox.Name = "filterComboBox";
			this.filterComboBox.Properties.AccessibleDescription = resources.GetString("filterComboBox.Properties.AccessibleDescription");
			this.filterComboBox.Properties.AccessibleName = resources.GetString("filterComboBox.Properties.AccessibleName");
			this.filterComboBox.Properties.AllowFocused = false;
			this.filterComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("filterComboBox.Properties.Appearance.Font")));
			this.filterComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("filterComboBox.Properties.Appearance.FontSizeDelta")));
			this.filterComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("filterComboBox.Properties.Appearance.FontStyleDelta")));
			this.filterComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("filterComboBox.Properties.Appearance.GradientMode")));
			this.filterComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("filterComboBox.Properties.Appearance.Image")));
			this.filterComboBox.Properties.Appearance.Options.UseFont = true;
			this.filterComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("filterComboBox.Properties.AutoHeight")));
			this.filterComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("filterComboBox.Properties.Buttons"))))});
			this.filterComboBox.Properties.DropDownRows = 20;
			this.filterComboBox.Properties.NullValuePrompt = resources.GetString("filterComboBox.Properties.NullValuePrompt");
			this.filterComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("filterComboBox.Properties.NullValuePromptShowForEmptyValue")));
			this.filterComboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.reviewUserGroupComboBox_ButtonClick);
			this.filterComboBox.TextChanged += new System.EventHandler(this.filterTextBox_TextChanged);
			this.filterComboBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.filterTextBox_PreviewKeyDown);
			// 
			// userGroupsGrid
			// 
			resources.ApplyResources(this.userGroupsGrid, "userGroupsGrid");
			// 
			// userGroupsGrid.EmbeddedNavigator
			// 
			this.userGroupsGrid.EmbeddedNavigator.AccessibleDescription = resources.GetString("userGroupsGrid.EmbeddedNavigator.AccessibleDescription");
			this.userGroupsGrid.EmbeddedNavigator.AccessibleName = resources.GetString("userGroupsGrid.EmbeddedNavigator.AccessibleName");
			this.userGroupsGrid.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.AllowHtmlTextInToolTip")));
			this.userGroupsGrid.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.Anchor")));
			this.userGroupsGrid.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.BackgroundImage")));
			this.userGroupsGrid.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.BackgroundImageLayout")));
			this.userGroupsGrid.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.ImeMode")));
			this.userGroupsGrid.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.MaximumSize")));
			this.userGroupsGrid.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.TextLocation")));
			this.userGroupsGrid.EmbeddedNavigator.ToolTip = resources.GetString("userGroupsGrid.EmbeddedNavigator.ToolTip");
			this.userGroupsGrid.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("userGroupsGrid.EmbeddedNavigator.ToolTipIconType")));
			this.userGroupsGrid.EmbeddedNavigator.ToolTipTitle = resources.GetString("userGroupsGrid.EmbeddedNavigator.ToolTipTitle");
			this.userGroupsGrid.MainView = this.userGroupsListView;
			this.userGroupsGrid.Name = "userGroupsGrid";
			this.userGroupsGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.userGroupsListView});
			// 
			// userGroupsListView
			// 
			resources.ApplyResources(this.userGroupsListView, "userGroupsListView");
			this.userGroupsListView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn11,
            this.gridColumn7,
            this.gridColumn8});
			this.userGroupsListView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.userGroupsListView.GridControl = this.userGroupsGrid;
			this.userGroupsListView.GroupCount = 1;
			this.userGroupsListView.Name = "userGroupsListView";
			this.userGroupsListView.OptionsBehavior.AllowIncrementalSearch = true;
			this.userGroupsListView.OptionsBehavior.AutoExpandAllGroups = true;
			this.userGroupsListView.OptionsBehavior.Editable = false;
			this.userGroupsListView.OptionsCustomization.AllowFilter = false;
			this.userGroupsListView.OptionsCustomization.AllowGroup = false;
			this.userGroupsListView.OptionsDetail.EnableMasterViewMode = false;
			this.userGroupsListView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.userGroupsListView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
			this.userGroupsListView.OptionsView.ShowGroupPanel = false;
			this.userGroupsListView.OptionsView.ShowIndicator = false;
			this.userGroupsListView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn11, DevExpress.Data.ColumnSortOrder.Ascending)});
			this.userGroupsListView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.userGroupsListView_RowStyle);
			this.userGroupsListView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.userGroupsListView_SelectionChanged);
			this.userGroupsListView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.userGroupsListView_FocusedRowChanged);
			this.userGroupsListView.DoubleClick += new System.EventHandler(this.usersListView_DoubleClick);
			// 
			// gridColumn11
			// 
			resources.ApplyResources(this.gridColumn11, "gridColumn11");
			this.gridColumn11.FieldName = "UICategoryName";
			this.gridColumn11.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn11.ImageOptions.ImageIndex")));
			this.gridColumn11.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn11.ImageOptions.SvgImage")));
			this.gridColumn11.Name = "gridColumn11";
			// 
			// gridColumn7
			// 
			resources.ApplyResources(this.gridColumn7, "gridColumn7");
			this.gridColumn7.FieldName = "Name";
			this.gridColumn7.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn7.ImageOptions.ImageIndex")));
			this.gridColumn7.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn7.ImageOptions.SvgImage")));
			this.gridColumn7.Name = "gridColumn7";
			// 
			// gridColumn8
			// 
			resources.ApplyResources(this.gridColumn8, "gridColumn8");
			this.gridColumn8.FieldName = "RoleName";
			this.gridColumn8.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn8.ImageOptions.ImageIndex")));
			this.gridColumn8.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn8.ImageOptions.SvgImage")));
			this.gridColumn8.Name = "gridColumn8";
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
			this.formBottomPanel1.Controls.Add(this.buttonCancel);
			this.formBottomPanel1.Controls.Add(this.buttonOK);
			this.formBottomPanel1.Name = "formBottomPanel1";
			// 
			// UserGroupSelectionForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.Appearance.FontSizeDelta = ((int)(resources.GetObject("UserGroupSelectionForm.Appearance.FontSizeDelta")));
			this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("UserGroupSelectionForm.Appearance.FontStyleDelta")));
			this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("UserGroupSelectionForm.Appearance.GradientMode")));
			this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("UserGroupSelectionForm.Appearance.Image")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.panelControl1);
			this.Controls.Add(this.formBottomPanel1);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserGroupSelectionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserGroupSelectionForm_FormClosing);
			this.Load += new System.EventHandler(this.UserGroupSelectionForm_Load);
			this.Shown += new System.EventHandler(this.UserGroupSelectionForm_Shown);
			this.panelControl1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F)});
			this.panelControl1.Padding = new System.Windows.Forms.Padding(12);
			this.panelControl1.Dock = DockStyle.Fill;
			this.panelControl1.TabIndex = 0;
			this.panelControl1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            this.panelControl1.SetRow(this.filterComboBox, 0);
            this.panelControl1.SetColumn(this.filterComboBox, 0);
            this.filterComboBox.Dock = DockStyle.Top;
            this.filterComboBox.Margin = new Padding(0, 0, 0, 8);
            this.filterComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.filterComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.filterComboBox.TabIndex = 0;
            this.filterComboBox.Properties.AutoHeight = true;
            this.panelControl1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F)});
            this.panelControl1.SetRow(this.userGroupsGrid, 1);
            this.panelControl1.SetColumn(this.userGroupsGrid, 0);
            this.userGroupsGrid.Dock = DockStyle.Fill;
            this.userGroupsGrid.Margin = new Padding(0);
            this.userGroupsGrid.MinimumSize = System.Drawing.Size.Empty;
            this.userGroupsGrid.MaximumSize = System.Drawing.Size.Empty;
            this.userGroupsGrid.TabIndex = 2;
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new Padding(12);
            this.formBottomPanel1.TabIndex = 1;
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Dock = DockStyle.Top;
            this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.footerTablePanel.Appearance.Options.UseBackColor = true;
            this.footerTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            this.footerTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            this.footerTablePanel.Controls.Add(this.buttonOK);
            this.footerTablePanel.SetColumn(this.buttonOK, 1);
            this.footerTablePanel.SetRow(this.buttonOK, 0);
            this.buttonOK.AutoSize = true;
            this.buttonOK.Dock = DockStyle.Fill;
            this.buttonOK.Margin = new Padding(3);
            this.buttonOK.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonOK.Size");
            this.buttonOK.TabIndex = 0;
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetColumn(this.buttonCancel, 2);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.Dock = DockStyle.Fill;
            this.buttonCancel.Margin = new Padding(3);
            this.buttonCancel.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonCancel.Size");
            this.buttonCancel.TabIndex = 1;
            this.MinimumSize = new System.Drawing.Size(480, 360);
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filterComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userGroupsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userGroupsListView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		/// <summary>
		/// Reads the same resource keys that InitializeComponent uses for the buttons' first
		/// MinimumSize, so the values start out equal. The resource manager is separate from the
		/// one in InitializeComponent and is dropped after use.
		/// </summary>
		private (Control Control, Size DesignerSize)[] ReadSelectionButtonMetrics()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(UserGroupSelectionForm));

			return new[]
			{
				((Control)buttonOK, (Size)resources.GetObject("buttonOK.Size")),
				((Control)buttonCancel, (Size)resources.GetObject("buttonCancel.Size"))
			};
		}


		/// <summary>
		/// Minimums are refreshed before the base layout runs, so this same pass already uses
		/// button sizes scaled to the current DPI.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			UpdateSelectionButtonMinimums();
			base.OnLayout(e);
		}


		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// Font changes during InitializeComponent arrive before the metrics exist.
			if (_selectionButtonMetrics != null)
			{
				// A new font changes the layout, so the button minimums are set again.
				PerformLayout();
			}
		}


		protected override void OnDpiChanged(DpiChangedEventArgs e)
		{
			// After a DPI change, DeviceDpi holds the new value, so the forced layout scales the
			// designer sizes again.
			base.OnDpiChanged(e);
			if (_selectionButtonMetrics != null)
			{
				PerformLayout();
			}
		}


		/// <summary>
		/// Scales each stored designer size to device pixels and sets it as that button's
		/// MinimumSize. It is called from OnLayout and returns early while the form is being
		/// disposed.
		/// </summary>
		private void UpdateSelectionButtonMinimums()
		{
			// The metrics are null while InitializeComponent runs, because its own PerformLayout
			// comes before the readonly field is set. The flag stops re-entry, since setting
			// MinimumSize can raise layout again.
			if (_selectionButtonMetrics == null || _updatingSelectionButtonMetrics || IsDisposed || Disposing)
			{
				return;
			}

			// Setting the flag inside the guarded region and clearing it in finally means an
			// exception never leaves the guard stuck, which would stop all later updates.
			_updatingSelectionButtonMetrics = true;
			try
			{
				foreach ((Control control, Size designerSize) in _selectionButtonMetrics)
				{
					// The designer size is scaled by DeviceDpi/96; for example, 80x24 becomes
					// 120x36 at 144 DPI.
					Size minimumSize = LogicalToDeviceUnits(designerSize);
					// Assigning only on change avoids a layout pass for an unchanged value.
					if (control.MinimumSize != minimumSize)
					{
						// A larger minimum can only make the buttons grow. AutoSize can still make
						// them wider than this to fit their text.
						control.MinimumSize = minimumSize;
					}
				}
			}
			finally
			{
				_updatingSelectionButtonMetrics = false;
			}
		}
	}
}
