/*
 * Shows the current project's quick styles in a DevExpress grid, grouped by category, with side
 * buttons to create, edit and delete them. Each button handler does its work inside
 * ExecuteManagedStyleAction, which marks the control busy and stops the owner form from closing.
 * After a change is stored, RefreshManagedStyleChange reloads the grid through fillGrid and then
 * raises the matching After event through FlushManagedStyleChange. FillItemToControls does the
 * same reload as a binding pass, and UpdateUI sets the enabled state of the grid and buttons from
 * the busy, ready and refresh-required flags. Layout metrics are recomputed on font, DPI, size and
 * button text changes, and a deferred pass then sets the control's MinimumSize.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.RuntimeWindowsMain.Code.UI;
namespace SybeNix.Main.TestUnitsAndCases.QuickStyles
{
	public class QuickStylesControl : ExtendedUserControlBase
	{
		/// <summary>
		/// True only while FillItemToControls runs; together with _actingManagedStyles it makes up
		/// IsBusy.
		/// </summary>
		private bool _bindingManagedStyles;
		private bool _actingManagedStyles;
		/// <summary>
		/// Set once fillGrid has completed and never reset here, so buttons and actions stay
		/// disabled until the first load succeeds.
		/// </summary>
		private bool _managedStylesReady;
		/// <summary>
		/// Set when a binding pass or action throws, and while RefreshManagedStyleChange runs;
		/// while it is true, actions are refused and buttons are disabled until a reload succeeds.
		/// </summary>
		private bool _managedRefreshRequired;
		/// <summary>
		/// Guards UpdateUI against reentry, for example from BusyChanged handlers or base.UpdateUI
		/// calling back into it.
		/// </summary>
		private bool _updatingManagedStyles;
		private QuickStyleCollection _visibleManagedStyles;
		/// <summary>
		/// The change whose After event has not been raised yet; FlushManagedStyleChange raises it
		/// and resets this to None.
		/// </summary>
		private ManagedStyleChange _pendingManagedChange;
		/// <summary>
		/// ID to select after the next fillGrid, replacing whatever was selected; fillGrid clears
		/// it afterwards.
		/// </summary>
		private int? _selectManagedStyle;
		private IContainer components;

		private enum ManagedStyleChange
			{
				None,
				New,
				Edit,
				Delete,
}

		private TablePanel managedStylesTablePanel;
		private MySimpleButton buttonEdit;
		private MySimpleButton buttonDelete;
		private MySimpleButton buttonNew;
		private MyGridControl stylesGridControl;
		private MyGridView stylesGridView;
		private GridColumn gridColumn10;
		private GridColumn gridColumn1;
		private PresetLayout.SideActionsPanel _managedStylesActions;
		/// <summary>
		/// Ensures only one deferred metrics pass is queued through BeginInvoke at a time.
		/// </summary>
		private bool _managedMetricsQueued;
		/// <summary>
		/// True while the deferred pass runs, so the SizeChanged that setting MinimumSize can cause
		/// does not queue another pass.
		/// </summary>
		private bool _measuringManagedStyles;

		private void buttonNew_Click(object sender, EventArgs e)
		{
			// The editor works on the new, unstored object; if the user cancels, nothing is stored
			// and BeforeNew is never raised.
			ExecuteManagedStyleAction(delegate
				{
					var style = CreateManagedQuickStyle();

					if (ShowManagedQuickStyleEditor(style) != DialogResult.OK)
						return;

					OnBeforeNew(EventArgs.Empty);
					StoreManagedQuickStyle(style);
					_pendingManagedChange = ManagedStyleChange.New;
					_selectManagedStyle = style.ID;
					RefreshManagedStyleChange();
				});
		}

		private void buttonEdit_Click(object sender, EventArgs e)
		{
			// Edit needs exactly one selected data row; group rows have negative handles, so the
			// filter keeps only the data row.
			if (stylesGridView.GetSelectedDataRowCount() != 1)
				return;

			var originalQuickStyle = (QuickStyle)stylesGridView.GetRow(stylesGridView.GetSelectedRows().Single(h => h >= 0));

			ExecuteManagedStyleAction(delegate
				{
					if (ShowManagedQuickStyleEditor(originalQuickStyle) == DialogResult.OK)
					{
						OnBeforeEdit(EventArgs.Empty);
						StoreManagedQuickStyle(originalQuickStyle);
						_pendingManagedChange = ManagedStyleChange.Edit;
						_selectManagedStyle = originalQuickStyle.ID;
						RefreshManagedStyleChange();
					}
					else
					{
						// On cancel, the style is reloaded to discard any changes the editor made
						// to the object in place, and the grid is redrawn to show the reverted
						// values.
						ReloadManagedQuickStyle(originalQuickStyle);
						stylesGridControl.RefreshDataSource();
					}
				});
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			// The rows to delete are captured before the confirmation dialog, with group rows left
			// out.
			var selected = stylesGridView
				.GetSelectedRows()
				.Where(h => h >= 0)
				.Select(h => (QuickStyle)stylesGridView.GetRow(h))
				.ToArray();

			if (selected.Length == 0)
				return;

			ExecuteManagedStyleAction(delegate
				{
					if (ConfirmManagedQuickStyleDeletion() != DialogResult.Yes)
						return;

					// Each style is deleted and removed from the bound collection one at a time;
					// if one Delete throws, earlier ones are already gone and the catch in
					// ExecuteManagedStyleAction marks a refresh as required.
					foreach (var quickStyle in selected)
					{
						DeleteManagedQuickStyle(quickStyle);
						_pendingManagedChange = ManagedStyleChange.Delete;
						_visibleManagedStyles.Remove(quickStyle);
						stylesGridControl.RefreshDataSource();
					}

					// One reload after all the deletes, so AfterDelete is raised once however many
					// rows were removed.
					RefreshManagedStyleChange();
				});
		}

		public override void FillItemToControls()
		{
			// Rejects reentry from inside a binding pass or an action.
			if (IsBusy)
				throw new InvalidOperationException("Cannot refresh quick styles during binding or an action.");

			_bindingManagedStyles = true;

			try
			{
				UpdateUI();
				base.FillItemToControls();
				fillGrid();
				// Raises any After event still pending, for example when RefreshManagedStyleChange
				// threw in fillGrid before it could flush.
				FlushManagedStyleChange();
				_managedRefreshRequired = false;
			}
			catch (Exception)
			{
				// On failure the flag stays set, so actions remain disabled until a later reload
				// succeeds.
				_managedRefreshRequired = true;
				throw;
			}
			finally
			{
				_bindingManagedStyles = false;
				UpdateUI();
			}
		}

		private void fillGrid()
		{
			// Selected IDs are remembered so the selection survives rebinding. If IDs 3 and 5 were
			// selected and _selectManagedStyle is 7, only 7 is reselected.
			var selected = stylesGridView
				.GetSelectedRows()
				.Where(h => h >= 0)
				.Select(h => ((QuickStyle)stylesGridView.GetRow(h)).ID)
				.ToHashSet();

			if (_selectManagedStyle.HasValue)
			{
				selected.Clear();
				selected.Add(_selectManagedStyle.Value);
			}

			var styles = ReadManagedQuickStyles();
			stylesGridControl.DataSource = styles;
			_visibleManagedStyles = styles;

			// Hides the category grouping when every style shares one category.
			XtraGridViewGroupingHelper.HideGroupingWhenOnlyOneValue(stylesGridView, gridColumn10);
			stylesGridView.ExpandAllGroups();
			// Selection is cleared and then restored by ID. IDs that no longer exist are skipped,
			// and focus ends on the last restored row.
			stylesGridView.ClearSelection();

			foreach (var styleId in selected)
			{
				var row = stylesGridView.LocateByValue("ID", styleId);

				if (row < 0)
					continue;

				stylesGridView.SelectRow(row);
				stylesGridView.FocusedRowHandle = row;
			}

			_selectManagedStyle = null;
			_managedStylesReady = true;
			UpdateManagedStylesMetrics();
		}

		private void FlushManagedStyleChange()
		{
			switch (_pendingManagedChange)
			{
				case ManagedStyleChange.New:
					OnAfterNew(EventArgs.Empty);
					break;
				case ManagedStyleChange.Edit:
					OnAfterEdit(EventArgs.Empty);
					break;
				case ManagedStyleChange.Delete:
					OnAfterDelete(EventArgs.Empty);
					break;
			}

			_pendingManagedChange = ManagedStyleChange.None;
		}

		private void ExecuteManagedStyleAction(Action action)
		{
			// The action is silently ignored unless the control is enabled, idle, loaded and not
			// waiting for a refresh.
			if (!Enabled || IsBusy || !_managedStylesReady || _managedRefreshRequired)
				return;

			_actingManagedStyles = true;
			var form = FindForm();

			// The owner form cannot close while the action runs, including while a modal editor or
			// message box is open; the handler is detached in finally.
			if (form != null)
				form.FormClosing += PreventManagedOwnerClose;

			try
			{
				UpdateUI();
				action();
			}
			catch (Exception)
			{
				// Marks a refresh as required and redraws the grid from the objects as they now
				// are, then rethrows.
				_managedRefreshRequired = true;
				stylesGridControl.RefreshDataSource();
				throw;
			}
			finally
			{
				if (form != null)
					form.FormClosing -= PreventManagedOwnerClose;

				_actingManagedStyles = false;
				UpdateUI();
			}
		}

		private void PreventManagedOwnerClose(object sender, FormClosingEventArgs e)
		{
			e.Cancel = true;
		}

		private void RefreshManagedStyleChange()
		{
			// Left true if fillGrid throws, which keeps actions disabled until FillItemToControls
			// succeeds.
			_managedRefreshRequired = true;
			fillGrid();
			FlushManagedStyleChange();
			_managedRefreshRequired = false;
		}

		internal bool IsBusy => _bindingManagedStyles || _actingManagedStyles;

		/// <summary>
		/// True between an action recording a change and the flush that follows a successful
		/// reload; it stays true if that reload fails.
		/// </summary>
		internal bool HasPendingChanges => _pendingManagedChange != ManagedStyleChange.None;

		internal event EventHandler BusyChanged;

		public QuickStylesControl()
		{
			InitializeComponent();
			InitializeManagedStylesLayout();
			UpdateUI();
		}

		/// <summary>
		/// Raised before a quick style is created.
		/// </summary>
		public event EventHandler BeforeNew;

		/// <summary>
		/// Raised after a quick style has been created.
		/// </summary>
		public event EventHandler AfterNew;

		/// <summary>
		/// Raised before a quick style is edited.
		/// </summary>
		public event EventHandler BeforeEdit;

		/// <summary>
		/// Raised after a quick style has been edited.
		/// </summary>
		public event EventHandler AfterEdit;

		/// <summary>
		/// Raised after a quick style has been deleted.
		/// </summary>
		public event EventHandler AfterDelete;

		private void OnBeforeNew(EventArgs args)
		{
			BeforeNew?.Invoke(this, args);
		}

		private void OnAfterNew(EventArgs args)
		{
			AfterNew?.Invoke(this, args);
		}

		private void OnBeforeEdit(EventArgs args)
		{
			BeforeEdit?.Invoke(this, args);
		}

		private void OnAfterEdit(EventArgs args)
		{
			AfterEdit?.Invoke(this, args);
		}

		private void OnAfterDelete(EventArgs args)
		{
			AfterDelete?.Invoke(this, args);
		}

		public override void UpdateUI()
		{
			// Skips calls made before the grid exists, after disposal, or while an update is
			// already running.
			if (stylesGridView == null || IsDisposed || Disposing || _updatingManagedStyles)
				return;

			_updatingManagedStyles = true;

			try
			{
				base.UpdateUI();

				// Example: once loaded, idle and not waiting for a refresh, ready is true; during
				// an action it is false and the grid is disabled as well.
				var ready = _managedStylesReady && !IsBusy && !_managedRefreshRequired;
				stylesGridControl.Enabled = !IsBusy;
				buttonNew.Enabled = ready;
				// Edit needs exactly one selected data row and Delete at least one.
				buttonEdit.Enabled = ready && stylesGridView.GetSelectedDataRowCount() == 1;
				buttonDelete.Enabled = ready && stylesGridView.GetSelectedDataRowCount() > 0;
				// BusyChanged fires on every UpdateUI call, not only when IsBusy changes.
				BusyChanged?.Invoke(this, EventArgs.Empty);
			}
			finally
			{
				_updatingManagedStyles = false;
			}
		}

		private void QuickStylesControl_Load(object sender, EventArgs e)
		{
			// The designer skips data loading.
			if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
			{
				InitiallyFillLists();
				FillItemToControls();
				UpdateUI();
			}
		}

		private void quicksListView_DoubleClick(object sender, EventArgs e)
		{
			UpdateUI();

			// buttonEdit_Click itself returns unless exactly one row is selected, so a
			// double-click with several rows selected edits nothing.
			if (stylesGridView.GetSelectedDataRowCount() > 0)
				buttonEdit.PerformClick();
		}

		private void stylesGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateUI();
		}

		private void stylesGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateUI();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// F9 reloads the list unless the control is hosted in a QuickStylesForm; the key is
			// consumed even when the control is busy.
			if (keyData == Keys.F9 && !(FindForm() is QuickStylesForm))
			{
				if (!IsBusy)
					FillItemToControls();

				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickStylesControl));
			this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
			this.stylesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
			this.stylesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
			this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
			((System.ComponentModel.ISupportInitialize)(this.stylesGridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stylesGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font")));
			this.buttonEdit.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonEdit.Appearance.GradientMode")));
			this.buttonEdit.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Appearance.Image")));
			this.buttonEdit.Appearance.Options.UseFont = true;
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.WantDrawFocusRectangle = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonDelete
			// 
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
			this.buttonDelete.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonDelete.Appearance.GradientMode")));
			this.buttonDelete.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Appearance.Image")));
			this.buttonDelete.Appearance.Options.UseFont = true;
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.WantDrawFocusRectangle = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonNew
			// 
			resources.ApplyResources(this.buttonNew, "buttonNew");
			this.buttonNew.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNew.Appearance.Font")));
			this.buttonNew.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonNew.Appearance.GradientMode")));
			this.buttonNew.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonNew.Appearance.Image")));
			this.buttonNew.Appearance.Options.UseFont = true;
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.WantDrawFocusRectangle = true;
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// stylesGridControl
			// 
			resources.ApplyResources(this.stylesGridControl, "stylesGridControl");
			this.stylesGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("stylesGridControl.EmbeddedNavigator.AccessibleDescription");
			this.stylesGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("stylesGridControl.EmbeddedNavigator.AccessibleName");
			this.stylesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("stylesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
			this.stylesGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("stylesGridControl.EmbeddedNavigator.Anchor")));
			this.stylesGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("stylesGridControl.EmbeddedNavigator.BackgroundImage")));
			this.stylesGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("stylesGridControl.EmbeddedNavigator.BackgroundImageLayout")));
			this.stylesGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("stylesGridControl.EmbeddedNavigator.ImeMode")));
			this.stylesGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("stylesGridControl.EmbeddedNavigator.MaximumSize")));
			this.stylesGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("stylesGridControl.EmbeddedNavigator.TextLocation")));
			this.stylesGridControl.EmbeddedNavigator.ToolTip = resources.GetString("stylesGridControl.EmbeddedNavigator.ToolTip");
			this.stylesGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("stylesGridControl.EmbeddedNavigator.ToolTipIconType")));
			this.stylesGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("stylesGridControl.EmbeddedNavigator.ToolTipTitle");
			this.stylesGridControl.MainView = this.stylesGridView;
			this.stylesGridControl.Name = "stylesGridControl";
			this.stylesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.stylesGridView});
			// 
			// stylesGridView
			// 
			resources.ApplyResources(this.stylesGridView, "stylesGridView");
			this.stylesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn10,
            this.gridColumn1});
			this.stylesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.stylesGridView.GridControl = this.stylesGridControl;
			this.stylesGridView.GroupCount = 1;
			this.stylesGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
			this.stylesGridView.Name = "stylesGridView";
			this.stylesGridView.OptionsBehavior.AllowIncrementalSearch = true;
			this.stylesGridView.OptionsBehavior.AutoExpandAllGroups = true;
			this.stylesGridView.OptionsBehavior.Editable = false;
			this.stylesGridView.OptionsCustomization.AllowFilter = false;
			this.stylesGridView.OptionsCustomization.AllowGroup = false;
			this.stylesGridView.OptionsDetail.EnableMasterViewMode = false;
			this.stylesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.stylesGridView.OptionsSelection.MultiSelect = true;
			this.stylesGridView.OptionsView.ShowGroupPanel = false;
			this.stylesGridView.OptionsView.ShowIndicator = false;
			this.stylesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn10, DevExpress.Data.ColumnSortOrder.Ascending)});
			this.stylesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.stylesGridView_SelectionChanged);
			this.stylesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.stylesGridView_FocusedRowChanged);
			this.stylesGridView.DoubleClick += new System.EventHandler(this.quicksListView_DoubleClick);
			// 
			// gridColumn10
			// 
			resources.ApplyResources(this.gridColumn10, "gridColumn10");
			this.gridColumn10.FieldName = "UICategoryName";
			this.gridColumn10.Name = "gridColumn10";
			// 
			// gridColumn1
			// 
			resources.ApplyResources(this.gridColumn1, "gridColumn1");
			this.gridColumn1.FieldName = "Name";
			this.gridColumn1.Name = "gridColumn1";
			// 
			// QuickStylesControl
			// 
			resources.ApplyResources(this, "$this");
			this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("QuickStylesControl.Appearance.Font")));
			this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("QuickStylesControl.Appearance.GradientMode")));
			this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("QuickStylesControl.Appearance.Image")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.stylesGridControl);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonNew);
			this.Name = "QuickStylesControl";
			this.Load += new System.EventHandler(this.QuickStylesControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.stylesGridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stylesGridView)).EndInit();
			this.ResumeLayout(false);

		}
		private void MeasureManagedGroupRow(object sender, DevExpress.XtraGrid.Views.Grid.RowHeightEventArgs e)
		{
			// Only group rows are measured, and only once the grid has a handle, which
			// CreateGraphics needs.
			if (!stylesGridView.IsGroupRow(e.RowHandle) || !stylesGridControl.IsHandleCreated)
				return;

			// The image placeholder token is removed so that only the visible text is measured.
			var text = stylesGridView
				.GetGroupRowDisplayText(e.RowHandle)
				.Replace("[#image]", string.Empty);
			// Wrap width is the client width less 80 logical units, with a minimum of 1. At 100%
			// scaling a 400 px grid gives 320.
			var width = Math.Max(1, stylesGridControl.ClientSize.Width - LogicalToDeviceUnits(80));
			using var graphics = stylesGridControl.CreateGraphics();
			using var cache = new GraphicsCache(graphics);
			var appearance = stylesGridView.Appearance.GroupRow;
			var height = (int)Math.Ceiling(appearance
				.CalcTextSize(cache, appearance.GetStringFormat(TextOptions.DefaultOptionsMultiLine), text, width)
				.Height);
			// The height is at least one font line, plus 8 logical units of padding.
			e.RowHeight = Math.Max(Font.Height, height) + LogicalToDeviceUnits(8);
		}

		private void InitializeManagedStylesLayout()
		{
			// Lays the grid out in column 0 and the side action buttons in column 1 of a single
			// auto-sized row.
			managedStylesTablePanel = PresetLayout.Content(this, "managedStylesTablePanel", 0);
			managedStylesTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 1));
			managedStylesTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 100));
			SybeNix.Main.Helper.Layout.DialogTableLayout.AddCell(managedStylesTablePanel, stylesGridControl, 0, 0, new Padding(0, 0, 7, 0));
			_managedStylesActions = PresetLayout.SideActions("managedStylesActions", new SimpleButton[] { buttonNew, buttonEdit, buttonDelete });
			managedStylesTablePanel.Controls.Add(_managedStylesActions);
			managedStylesTablePanel.SetCell(_managedStylesActions, 0, 1);
			managedStylesTablePanel.TabIndex = stylesGridControl.TabIndex = 0;
			_managedStylesActions.TabIndex = 1;
			_managedStylesActions.TabStop = false;
			stylesGridView.OptionsNavigation.UseTabKey = false;
			// Row auto height together with the word-wrapping memo editor lets long names wrap
			// onto several lines.
			stylesGridView.OptionsView.RowAutoHeight = true;
			stylesGridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
			stylesGridView.CalcRowHeight += MeasureManagedGroupRow;
			var wrappedName = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit { Name = "managedStylesWrappedName", ReadOnly = true, WordWrap = true };
			stylesGridControl.RepositoryItems.Add(wrappedName);
			gridColumn1.ColumnEdit = wrappedName;
			var tabIndex = 0;

			foreach (var control in _managedStylesActions.Controls.Cast<Control>())
			{
				control.TabIndex = tabIndex++;
				// A change to a button's text can change its width, so metrics are recomputed.
				control.TextChanged += (_, _) => UpdateManagedStylesMetrics();
			}

			stylesGridControl.HandleCreated += (_, _) => UpdateManagedStylesMetrics();
			SizeChanged += (_, _) => UpdateManagedStylesMetrics();
			UpdateManagedStylesMetrics();
		}

		private void UpdateManagedStylesMetrics()
		{
			if (managedStylesTablePanel == null || IsDisposed || Disposing)
				return;

			stylesGridControl.Font = Font;

			// Each grid appearance follows the control font and wraps its text.
			foreach (var appearance in new[] { stylesGridView.Appearance.Row, stylesGridView.Appearance.FocusedRow, stylesGridView.Appearance.SelectedRow, stylesGridView.Appearance.HeaderPanel, stylesGridView.Appearance.GroupRow, stylesGridView.Appearance.EvenRow, stylesGridView.Appearance.OddRow })
			{
				appearance.Font = Font;
				appearance.Options.UseFont = true;
				appearance.TextOptions.WordWrap = WordWrap.Wrap;
				appearance.Options.UseTextOptions = true;
			}

			foreach (var button in _managedStylesActions.Controls.Cast<SimpleButton>())
			{
				button.Font = Font;
				button.Appearance.Font = Font;
				button.Appearance.Options.UseFont = true;
				button.Padding = new Padding(LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(12), 0);
				// Buttons are at least 75 by 28 logical units, with no maximum.
				button.MinimumSize = LogicalToDeviceUnits(new Size(75, 28));
				button.MaximumSize = Size.Empty;
			}

			stylesGridControl.Margin = new Padding(0, 0, LogicalToDeviceUnits(7), 0);
			PresetLayout.RefreshSideActions(managedStylesTablePanel, _managedStylesActions);
			// The deferred pass needs a handle for BeginInvoke and is skipped if one is already
			// queued or running.
			if (_managedMetricsQueued || _measuringManagedStyles || !IsHandleCreated)
				return;

			_managedMetricsQueued = true;
			BeginInvoke(new Action(() =>
			{
				_managedMetricsQueued = false;
				if (IsDisposed || Disposing)
					return;
				_measuringManagedStyles = true;
				try
				{
					stylesGridView.LayoutChanged();
					PresetLayout.RefreshSideActions(managedStylesTablePanel, _managedStylesActions);
					// Setting MinimumSize can raise SizeChanged, which calls back here;
					// _measuringManagedStyles stops that from queuing another pass.
					MinimumSize = StylesMinimum();
				}
				finally
				{
					_measuringManagedStyles = false;
				}
			}));
		}

		private Size StylesMinimum()
		{
			var actions = _managedStylesActions.GetPreferredSize(Size.Empty);
			// Width is 240 + 7 logical units plus the action column width. Height is the larger of
			// the actions' preferred height and seven font lines plus 20; with a 15 px font that
			// is 125.
			return new Size(LogicalToDeviceUnits(240) + LogicalToDeviceUnits(7) + _managedStylesActions.ColumnWidth, Math.Max(actions.Height, Font.Height * 7 + LogicalToDeviceUnits(20)));
		}

		internal Size GetEditorMinimumSize(int width) => StylesMinimum();

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			UpdateManagedStylesMetrics();
		}

		protected override void OnDpiChangedAfterParent(EventArgs e)
		{
			base.OnDpiChangedAfterParent(e);
			UpdateManagedStylesMetrics();
		}

		protected virtual QuickStyleCollection ReadManagedQuickStyles()
		{
			// Reads every quick style from the current project's quick manager.
			return MainHost.Current.CurrentProject.QuickManager.GetAllQuickStyles();
		}

		protected virtual QuickStyle CreateManagedQuickStyle()
		{
			return MainHost.Current.CurrentProject.QuickManager.CreateNewQuickStyle();
		}

		protected virtual void StoreManagedQuickStyle(QuickStyle style)
		{
			style.Store();
		}

		protected virtual void ReloadManagedQuickStyle(QuickStyle style)
		{
			style.Reload();
		}

		protected virtual void DeleteManagedQuickStyle(QuickStyle style)
		{
			style.Delete();
		}

		protected virtual DialogResult ShowManagedQuickStyleEditor(QuickStyle style)
		{
			// The editor dialog is owned by this control and disposed once it closes.
			using var form = new QuickStyleEditForm();
			form.Initialize(style);
			return form.ShowDialog(this);
		}

		protected virtual DialogResult ConfirmManagedQuickStyleDeletion()
		{
			// The default button is the second one (No), so pressing Enter cancels the deletion.
			return ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(
				new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
				{
					Owner = this,
					Text = Resources.ConfirmDeleteQuickStyleFields,
					Caption = AppVersion.AppVersionInfo.AppName,
					Buttons = MessageBoxButtons.YesNo,
					Icon = MessageBoxIcon.Question,
					DefaultButton = MessageBoxDefaultButton.Button2
				}.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel));
		}
	}
}
