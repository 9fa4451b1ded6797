/*
 * Lets the user view, add, edit, delete and reorder the entries of a field info collection passed
 * in through SetFieldInfos, which must happen before the form loads because Load sorts and binds
 * that collection. The grid is bound directly to the collection and sorted by its OrderPosition
 * column, and every action changes the collection in place, so GetFieldInfos returns the same
 * instance. In child mode the new, delete and move buttons are hidden and disabled, leaving only
 * editing. updateUI derives all button states from the grid selection, and the layout is built
 * once in the constructor while DPI-scaled minimum sizes are applied on load and on each DPI
 * change.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Grid;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.RuntimeWindowsMain.Code.UI;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.Utils.Svg;
using SvgImage = DevExpress.Utils.Svg.SvgImage;
namespace SybeNix.Main.BugTracker.Settings;

using global::DevExpress.Utils;
using global::DevExpress.Utils.Layout;
using global::SybeNix.Main.Helper;
using global::SybeNix.Main.Helper.Base;
using global::SybeNix.Main.Helper.Layout;
using global::SybeNix.Main.Properties;
using global::SybeNix.Runtime.Code;
using global::SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using global::SybeNix.Runtime.Code.ThreadPooling;

public partial class ConfigureBugEnteringFieldInfosForm : ExtendedFormBase
{
	/// <summary>
	/// The collection under edit; it is not copied, so the caller sees every change even if the
	/// dialog is cancelled.
	/// </summary>
	private ConfigureBugEnteringFieldInfoCollection _fieldInfos;
	/// <summary>
	/// Set during moves so that selection and focus events raised while the grid rebinds skip
	/// updateUI; updateUI runs once after the flag is cleared.
	/// </summary>
	private bool _omitUpdate;
	private DevExpress.Utils.Layout.TablePanel bugFieldListTablePanel;
	
	/// <summary>
	/// Virtual so a subclass can supply a different editor; the caller disposes the returned form.
	/// </summary>
	protected virtual ConfigureBugEnteringFieldInfoEditForm CreateBugFieldEditor()
	{
		return new ConfigureBugEnteringFieldInfoEditForm();
	}

	public ConfigureBugEnteringFieldInfosForm()
	{
		InitializeComponent();
            InitializeBugFieldListLayout();

            // Sorting by the hidden OrderPosition column is applied only at runtime, so the
            // designer does not see it.
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
			invisibleSortGridColumn.SortOrder = ColumnSortOrder.Ascending;
			invisibleSortGridColumn.SortIndex = 0;
		}
	}

	/// <summary>
	/// In child mode the structural buttons are hidden; updateUI also keeps them disabled.
	/// </summary>
	public void SetFieldInfos(ConfigureBugEnteringFieldInfoCollection fieldInfos)
	{
		_fieldInfos = fieldInfos;
            foreach (var button in new[] { buttonNew, buttonDelete, buttonMoveUp, buttonMoveDown })
            {
                WizardPageLayout.SetAutoRowVisible(button, !fieldInfos.IsChildMode);
            }
        }

	public ConfigureBugEnteringFieldInfoCollection GetFieldInfos()
	{
		return _fieldInfos;
	}

	/// <summary>
	/// Edit needs exactly one selected row, delete needs at least one, and move up or down needs
	/// exactly one that is not already first or last. For example, with 3 rows and row index 2
	/// selected, move down stays disabled because 2 &lt; 3 - 1 is false.
	/// </summary>
	private void updateUI()
	{
		if (!_omitUpdate)
		{
			int count = infosGridView.GetSelectedDataRowCount();
			buttonEdit.Enabled = (count == 1);
			buttonDelete.Enabled = (!_fieldInfos.IsChildMode && count > 0);
			buttonMoveUp.Enabled = (!_fieldInfos.IsChildMode && count == 1) &&
				(infosGridView.GetSelectedRows()[0] > 0);
			buttonMoveDown.Enabled = (!_fieldInfos.IsChildMode && count == 1) &&
				(infosGridView.GetSelectedRows()[0] < infosGridView.RowCount - 1);
		}
	}

	private void fillItemToControls()
	{
		fillGrid();
	}

	private void fillGrid()
	{
		// Sorting first keeps the collection order equal to OrderPosition; clearing DataSource
		// before reassigning the same instance makes the grid rebind and pick up the new order.
		_fieldInfos.Sort();
		infosGridControl.DataSource = null;
		infosGridControl.DataSource = _fieldInfos;
	}
	private void TestResultFieldInfosEditForm_Load(object sender, EventArgs e)
	{
            // Sets the DPI-scaled minimum size before the persisted window state is restored.
            UpdateBugFieldListMetrics();
			WinFormsPersistanceHelper.RestoreState(this);
		CenterToParent();
		fillItemToControls();
		updateUI();
	}
	private void TestResultFieldInfosEditForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		WinFormsPersistanceHelper.SaveState(this);
	}

	private void buttonMoveUp_Click(object sender, EventArgs e)
	{
		_omitUpdate = true;
		try
		{
			// Only the first selected row is moved, which is valid because the button is enabled
			// only for a single selection; fillGrid then re-sorts by the changed order.
			infosGridView.MoveItemUpByOne(infosGridView.GetSelectedRows()[0], ThreadPoolManager.Instance);
			fillGrid();
		}
		finally
		{
			// Cleared in finally so a failed move does not leave updateUI switched off
			// permanently.
			_omitUpdate = false;
		}
		updateUI();
	}

	private void buttonMoveDown_Click(object sender, EventArgs e)
	{
		_omitUpdate = true;
		try
		{
			// Mirrors the move up handler, moving the single selected row one position down.
			infosGridView.MoveItemDownByOne(infosGridView.GetSelectedRows()[0], ThreadPoolManager.Instance);
			fillGrid();
		}
		finally
		{
			_omitUpdate = false;
		}
		updateUI();
	}
	private void infosGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
	{
		updateUI();
	}
	private void infosGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		updateUI();
	}
	private void buttonOK_Click(object sender, EventArgs e)
	{
	}
	private void buttonNew_Click(object sender, EventArgs e)
	{
		// The editor works on a fresh item; it joins the collection only if the dialog returns OK.
		ConfigureBugEnteringFieldInfo fi = new ConfigureBugEnteringFieldInfo(_fieldInfos.IsChildMode);
		using (ConfigureBugEnteringFieldInfoEditForm ef = CreateBugFieldEditor())
		{
			var supportedAdvancedSettingsNamesCleaned = cleanSupportedSettingNames(_fieldInfos.SupportedAdvancedSettingNames, null);
			ef.Initialize(_fieldInfos, fi, supportedAdvancedSettingsNamesCleaned);
			if (ef.ShowDialog(this) == DialogResult.OK)
			{
				((VelbeLio.IOrderPosition)fi).OrderPosition = infosGridView.RowCount + 1;
				// RowCount + 1 places the new item after all existing ones, so with 4 rows it gets
				// position 5.
				_fieldInfos.Add(fi);
				fillGrid();
				updateUI();
			}
		}
	}

	private void buttonEdit_Click(object sender, EventArgs e)
	{
		ConfigureBugEnteringFieldInfo oldFi = (ConfigureBugEnteringFieldInfo)infosGridView.GetRow(
			infosGridView.GetSelectedRows()[0]);
		// Editing a clone means Cancel leaves the stored item untouched; on OK the changes are
		// copied back into the instance that is already in the collection.
		ConfigureBugEnteringFieldInfo fi = (ConfigureBugEnteringFieldInfo)oldFi.Clone();
		using (ConfigureBugEnteringFieldInfoEditForm ef = CreateBugFieldEditor())
		{
			var supportedAdvancedSettingsNamesCleaned = cleanSupportedSettingNames(_fieldInfos.SupportedAdvancedSettingNames, fi.SymbolicName);
			ef.Initialize(_fieldInfos, fi, supportedAdvancedSettingsNamesCleaned);
			if (ef.ShowDialog(this) == DialogResult.OK)
			{
				oldFi.CopyFrom(fi);
				fillGrid();
				updateUI();
			}
		}
	}

	/// <summary>
	/// Keeps only the setting names no field uses yet, plus mustKeep, so a field being edited keeps
	/// its own name. With names A, B, C, fields using A and B and the edited field using B, the
	/// result is B, C; for a new field (mustKeep null) it is just C.
	/// </summary>
	private string[] cleanSupportedSettingNames(IEnumerable<string> supportedAdvancedSettingNames, string mustKeep)
	{
		//Do this minimal cleaning so the editor does not think that the special field avoidance is more than it is.
		List<string> l = new List<string>();
		foreach (var name in supportedAdvancedSettingNames)
		{
			if (mustKeep != null && name == mustKeep)
			{
				l.Add(name);
				continue;
			}
			if (_fieldInfos.All(fieldInfo => fieldInfo.SymbolicName != name))
			{
				l.Add(name);
				continue;
			}
		}
		return l.ToArray();
	}

	private void buttonDelete_Click(object sender, EventArgs e)
	{
		// The No button is the default, so pressing Enter does not delete.
		if (MyMessageBox.Show(new MyMessageBoxInformation
		{
			Owner = this,
			Text = Resources.TestResultFieldInfosEditForm_buttonDelete_Click_Do_you_really_want_to_delete_the_selected_item_,
			Caption = AppVersion.AppVersionInfo.AppName,
			Buttons = MessageBoxButtons.YesNo,
			Icon = MessageBoxIcon.Question,
			DefaultButton = MessageBoxDefaultButton.Button2
		}.SetButtonText(DialogResult.Yes, Resources.SR_Delete).
			SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes)
		{
			List<ConfigureBugEnteringFieldInfo> delInfos = new List<ConfigureBugEnteringFieldInfo>();
			// The selected items are collected before any removal, because removing them changes
			// the row handles that GetSelectedRows returned.
			delInfos.AddRange(from item in infosGridView.GetSelectedRows() select (ConfigureBugEnteringFieldInfo)infosGridView.GetRow(item));
			delInfos.ForEach((fi) => _fieldInfos.Remove(fi));
			fillGrid();
		}
	}

            private void InitializeBugFieldListLayout()
            {
                // Builds a two-cell row: the grid on the left with a 6 pixel right gap, and the
                // button column on the right.
                bugFieldListTablePanel = BugTrackerSettingsFormLayout.Content(panel1, nameof(bugFieldListTablePanel), growContent: false);
                bugFieldListTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(TablePanelEntityStyle.AutoSize, 0f));
                bugFieldListTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(TablePanelEntityStyle.AutoSize, 100f));
                DialogTableLayout.AddCell(
                    bugFieldListTablePanel,
                    infosGridControl,
                    column: 0,
                    row: 0,
                    margin: new System.Windows.Forms.Padding(0, 0, 6, 0));

                TablePanel actionColumn = BugTrackerSettingsFormLayout.ActionColumn(
                    name: "bugFieldListActions",
                    topButtons: new SimpleButton[] { buttonNew, buttonEdit, buttonDelete },
                    bottomButtons: new SimpleButton[] { buttonMoveUp, buttonMoveDown });
                DialogTableLayout.AddCell(
                    bugFieldListTablePanel,
                    actionColumn,
                    column: 1,
                    row: 0,
                    margin: System.Windows.Forms.Padding.Empty);

                infosGridView.OptionsView.RowAutoHeight = true;
                infosGridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
                infosGridView.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.NoWrap;

                // A read-only memo editor on the name and type columns shows line breaks in those
                // values, and RowAutoHeight lets rows grow to fit them.
                RepositoryItemMemoEdit preserveLinebreaksEdit = new RepositoryItemMemoEdit
                {
                    WordWrap = true
                };
                preserveLinebreaksEdit.ReadOnly = true;
                infosGridControl.RepositoryItems.Add((RepositoryItem)preserveLinebreaksEdit);
                fieldGridColumn.ColumnEdit = typeGridColumn.ColumnEdit = preserveLinebreaksEdit;

                BugTrackerSettingsFormLayout.Finish(
                    this,
                    formBottomPanel1,
                    buttonOK,
                    buttonCancel,
                    minimumClientSize: new Size(461, 393),
                    minimumFormSize: new Size(477, 431));
            }

            /// <summary>
            /// The minimum sizes are logical values converted to device pixels, so they are
            /// reapplied whenever the DPI changes.
            /// </summary>
            private void UpdateBugFieldListMetrics()
            {
                MinimumSize = LogicalToDeviceUnits(new Size(477, 431));
                typeGridColumn.MinWidth = LogicalToDeviceUnits(130);
                lineCountGridColumn.MinWidth = LogicalToDeviceUnits(60);
            }

            protected override void OnDpiChanged(DpiChangedEventArgs e)
            {
                base.OnDpiChanged(e);
                UpdateBugFieldListMetrics();
            }

            /// <summary>
            /// Refreshes the button states first, so the edit runs only when exactly one row is
            /// selected.
            /// </summary>
            private void infosGridView_DoubleClick(object sender, EventArgs e)
            {
                updateUI();
                if (buttonEdit.Enabled)
                {
                    buttonEdit.PerformClick();
                }
            }
        }
