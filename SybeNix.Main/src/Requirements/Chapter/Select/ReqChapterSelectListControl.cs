/*
 * Shows requirement chapters in a filterable grid so the user can pick one. Typing in the filter
 * combo restarts a short one-shot timer. When it ticks, startFiltering sets the state to Filling
 * and runs a BackgroundWorker that builds a new DataTable from ReadChapters, keeping only chapters
 * the visibility predicate accepts and adding one column per listing attribute field. On
 * completion, on the UI thread, the table is bound to the grid, attribute columns are added once,
 * metrics are reapplied, the saved grid layout is restored and the state becomes FillingDone.
 * Selection and focus changes refresh the UI and count label and raise SelectionChanged. The
 * protected virtual members at the end supply the data and error handling.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using ExtendedControlsLibrary;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Grid;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Requirements.Chapter.Select
{
	public class ReqChapterSelectListControl : ExtendedUserControlBase, IReqChapterSelectControl
	{
		/// <summary>
		/// Set on the first call to addAttributeColumnsToDataView, so grid columns for attribute
		/// fields are created once even though every fill rebuilds the table with those fields.
		/// </summary>
		private bool _everAddedAttributeColumns;
		/// <summary>
		/// True only while the automatic first fill is being started; it suppresses
		/// SelectionChanged and the filter-text handler during that time.
		/// </summary>
		private bool _ignoreSelectionChanged;
		/// <summary>
		/// Makes the VisibleChanged setup run only the first time the control becomes visible.
		/// </summary>
		private bool _initialized;
		private bool _listFilled;
		/// <summary>
		/// Drives UpdateUI, decides whether text changes restart the filter timer, and decides
		/// whether closing the form is allowed.
		/// </summary>
		private SearchForAllStateMachineState _state = SearchForAllStateMachineState.NotFilling;
		/// <summary>
		/// Replaced on the worker thread by each fill and bound to the grid only in
		/// RunWorkerCompleted.
		/// </summary>
		private DataTable _table;
		private TablePanel requirementListTablePanel;
		private System.ComponentModel.IContainer components = null;
		private HistoryComboBox filterComboBox;
		private MarqueeProgressBarControl fillProgressBar;
		private  ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl ReqChaptersGridControl;
		private  ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView ReqChaptersGridView;
		private System.ComponentModel.BackgroundWorker fillBackgroundWorker;
		private DevExpress.XtraGrid.Columns.GridColumn nameGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn pathGridPathColumn;
		private DevExpress.XtraGrid.Columns.GridColumn dateCreatedGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn userCreatedGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn dateModifiedGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn userModifiedGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
		private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl countLabel;
		private System.Windows.Forms.Timer filterStartTimer;

		/// <summary>
		/// Adds one grid column per listing field, matched to the table column by FieldName, and
		/// picks the editor from the field type. A field type not listed here throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void addAttributeColumnsToDataView()
		{
			if (_everAddedAttributeColumns)
			{
				return;
			}

			_everAddedAttributeColumns = true;
			foreach (var style in ReadListingFields())
			{
				switch (style.FieldType)
				{
					case AttributeStyleFieldType.Date:
						addDateAttributeToDataView(style);
						break;
					case AttributeStyleFieldType.Check:
						addCheckAttributeToDataView(style);
						break;
					case AttributeStyleFieldType.Text:
					case AttributeStyleFieldType.TextOneLine:
					case AttributeStyleFieldType.EnumAsText:
					case AttributeStyleFieldType.Numeric:
					case AttributeStyleFieldType.Autoincrement:
					case AttributeStyleFieldType.PredefinedLink:
					case AttributeStyleFieldType.TimeSpanAsText:
					case AttributeStyleFieldType.StartingDateTimeOfExecution:
					case AttributeStyleFieldType.EnduringTimeOfExecution:
					case AttributeStyleFieldType.NumericDouble:
						addStringAttributeToDataView(style);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private void addDateAttributeToDataView(AttributeStyleField field)
		{
			// Each call registers a new repository item under a fresh GUID name, so several
			// attribute columns never share an item name.
			var repositoryItemDateEdit = new RepositoryItemDateEdit
													{Name = Guid.NewGuid().ToString()};
			((EditorContainer)ReqChaptersGridView.GridControl).RepositoryItems.Add(repositoryItemDateEdit);

			var gridColumn = ReqChaptersGridView.Columns.Add();
			gridColumn.VisibleIndex = int.MaxValue;
			gridColumn.FieldName = field.Name;
			gridColumn.Caption = field.Name;
			gridColumn.Width = 90;
			gridColumn.UnboundType = UnboundColumnType.DateTime;
			gridColumn.Visible = true;
			gridColumn.OptionsColumn.FixedWidth = true;
			gridColumn.OptionsColumn.AllowEdit = false;
			gridColumn.ColumnEdit = repositoryItemDateEdit;
			// Columns.Add already counts the new column, so Count - 1 places it last and replaces
			// the int.MaxValue set earlier.
			gridColumn.VisibleIndex = ReqChaptersGridView.Columns.Count - 1;
		}

		private void addCheckAttributeToDataView(AttributeStyleField field)
		{
			var repositoryItemCheckEdit = new RepositoryItemCheckEdit
													{Name = Guid.NewGuid().ToString()};
			((EditorContainer)ReqChaptersGridView.GridControl).RepositoryItems.Add(repositoryItemCheckEdit);
			repositoryItemCheckEdit.AllowGrayed = false;

			var gridColumn = ReqChaptersGridView.Columns.Add();
			gridColumn.FieldName = field.Name;
			gridColumn.Caption = field.Name;
			// Width is at least 28; for example, a default of 20 gives 28 and a default of 50
			// gives 50.
			gridColumn.Width = Math.Max(field.FieldInfo.DefaultWidthInGrids, 28);
			gridColumn.UnboundType = UnboundColumnType.Boolean;
			gridColumn.Visible = true;
			gridColumn.OptionsColumn.AllowEdit = false;
			gridColumn.ColumnEdit = repositoryItemCheckEdit;
			gridColumn.VisibleIndex = ReqChaptersGridView.Columns.Count - 1;
		}

		/// <summary>
		/// Every text-like, numeric, link and time field is shown through a plain text editor
		/// column.
		/// </summary>
		private void addStringAttributeToDataView(AttributeStyleField field)
		{
			var repositoryItemTextEdit = new RepositoryItemTextEdit
													{Name = Guid.NewGuid().ToString()};
			((EditorContainer)ReqChaptersGridView.GridControl).RepositoryItems.Add(repositoryItemTextEdit);

			var gridColumn = ReqChaptersGridView.Columns.Add();
			gridColumn.Visible = true;
			gridColumn.ColumnEdit = repositoryItemTextEdit;
			gridColumn.UnboundType = UnboundColumnType.String;
			gridColumn.Width = 75;
			gridColumn.Caption = field.Name;
			gridColumn.FieldName = field.Name;
			gridColumn.OptionsColumn.AllowEdit = false;
			gridColumn.ColumnEdit = repositoryItemTextEdit;
			gridColumn.VisibleIndex = ReqChaptersGridView.Columns.Count - 1;
		}

		public ReqChapterSelectListControl()
		{
			// InitializeComponent must run first because the layout step reuses the controls it
			// creates.
			InitializeComponent();
			InitializeRequirementListLayout();

			if (!DesignModeHelper.IsDesignMode)
			{
				// Typing must pause for the system mouse-hover time before a refill starts.
				filterStartTimer.Interval = SystemInformation.MouseHoverTime;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReqChapterHolder SelectedItem
		{
			// Wraps the ReqChapter stored in the hidden "ReqChapter" column of the first selected
			// row. Returns null in design mode or when nothing is selected; the setter ignores its
			// value.
			get
			{
				if (DesignModeHelper.IsDesignMode)
				{
					return null;
				}

				ReqChapterHolder result = null;
				if (ReqChaptersGridView.GetSelectedDataRowCount() > 0)
				{
					result = new ReqChapterHolder((ReqChapter) ((DataRowView) ReqChaptersGridView.GetRow(ReqChaptersGridView.GetSelectedRows()[0])).Row["ReqChapter"]);
				}
				return result;
			}
			set
			{
			}
		}

		[DefaultValue(false)]
		public bool AutoInitialize { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CheckCount => ReqChaptersGridView.GetSelectedDataRowCount();

		public event EventHandler SelectionChanged;

		private void notifySelectionChanged()
		{
			if (!_ignoreSelectionChanged)
			{
				SelectionChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// When AutoInitialize is set, the flag is cleared as soon as the worker has been started,
		/// so it only covers events raised while the fill is being launched.
		/// </summary>
		private void testSuitSelectFilterControl_VisibleChanged(object sender, EventArgs e)
		{
			if (!DesignModeHelper.IsDesignMode && Visible)
			{
				if (!_initialized)
				{
					_initialized = true;
					if (AutoInitialize)
					{
						_ignoreSelectionChanged = true;
						{
							ensureListFilled();
						}
						_ignoreSelectionChanged = false;
					}

					UpdateUI();
				}
			}
		}

		/// <summary>
		/// Controls are enabled by state: the filter combo is disabled during Filling and
		/// FillingCancelled, and the progress bar shows only during Filling. An unknown state
		/// throws.
		/// </summary>
		public override void UpdateUI()
		{
			base.UpdateUI();

			switch (_state)
			{
				case SearchForAllStateMachineState.NotFilling:
				case SearchForAllStateMachineState.FillingError:
				case SearchForAllStateMachineState.FillingDone:
					filterComboBox.Enabled = true;
					fillProgressBar.Visible = false;
					break;
				case SearchForAllStateMachineState.Filling:
					filterComboBox.Enabled = false;
					fillProgressBar.Visible = true;
					break;
				case SearchForAllStateMachineState.FillingCancelled:
					filterComboBox.Enabled = false;
					fillProgressBar.Visible = false;
					break;
				default:
					throw new ArgumentException($"Unknown state '{_state}'.");
			}

			// Button 0 clears the text, so it is shown only when the text has non-whitespace
			// content.
			filterComboBox.Properties.Buttons[0].Visible = filterComboBox.Text.Trim().Length > 0;
		}

		private void TestUnitSelectFilterControlNew_Load(object sender, EventArgs e)
		{
			if (!DesignModeHelper.IsDesignMode)
			{
				this.InitiallyFillLists();
				updateCountLabel();

				restoreHistory();

				// If the control has no form yet, no Closing handler is attached and the grid
				// layout and filter history are not saved.
				var form = FindForm();
				if (form != null)
				{
					form.Closing += form_Closing;
				}

				UpdateUI();
			}
		}

		/// <summary>
		/// Closing is cancelled in any state other than NotFilling, FillingError and FillingDone;
		/// otherwise history and layout are saved.
		/// </summary>
		private void form_Closing(object sender, CancelEventArgs e)
		{
			switch (_state)
			{
				case SearchForAllStateMachineState.NotFilling:
				case SearchForAllStateMachineState.FillingError:
				case SearchForAllStateMachineState.FillingDone:
					saveHistory();
					break;
				default:
					e.Cancel = true;
					break;
			}
		}

		private void saveHistory()
		{
			// Uses the same key that RunWorkerCompleted restores after each fill.
			new XtraGridState(ReqChaptersGridView).PersistsState("ReqChaptersGridView");
			filterComboBox.SaveHistory();
			filterComboBox.SaveState();
		}

		private void restoreHistory()
		{
			filterComboBox.LoadHistory();
			filterComboBox.RestoreState();
		}

		/// <summary>
		/// _listFilled is set after startFiltering returns, including when it returned early
		/// because a fill was already running.
		/// </summary>
		private void ensureListFilled()
		{
			if (!_listFilled)
			{
				startFiltering();
				_listFilled = true;
			}
		}

		private void updateCountLabel()
		{
			// The resource format receives the visible row count first, then the selected row
			// count.
			countLabel.Text = string.Format(Properties.Resources.SR_TestSuitSelectFilterControl_refill_ReqChapters,
			                                ReqChaptersGridView.RowCount, ReqChaptersGridView.GetSelectedDataRowCount());
		}

		/// <summary>
		/// The selection, focused column and focused row handlers each run the same three steps:
		/// refresh controls, refresh the count, then notify listeners.
		/// </summary>
		private void ReqChaptersGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateUI();
			updateCountLabel();
			notifySelectionChanged();
		}

		private void ReqChaptersGridView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
		{
			UpdateUI();
			updateCountLabel();
			notifySelectionChanged();
		}

		private void ReqChaptersGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateUI();
			updateCountLabel();
			notifySelectionChanged();
		}

		private void filterComboBox_KeyDown(object sender, KeyEventArgs e)
		{
		}

		private void filterStartTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer one-shot, so each pause in typing starts one fill.
			filterStartTimer.Stop();
			startFiltering();
		}

		private void filterComboBox_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			if (e.Button.Index == 0)
			{
				// Clearing the text fires TextChanged, which restarts the timer, so clearing leads
				// to a refill with an empty filter.
				filterComboBox.Text = string.Empty;
			}
		}

		/// <summary>
		/// Runs on the worker thread. The six display columns and the hidden "ReqChapter" object
		/// column are fixed; the rest come from ReadListingFields and use each field's .NET type.
		/// The field names must match those used in addToTable and addAttributeColumnsToDataView,
		/// and a duplicate field name makes Columns.Add throw DuplicateNameException.
		/// </summary>
		private void createTableStructure()
		{
			_table = new DataTable("req-chapters");
			_table.Columns.Add("Title", typeof (string));
			_table.Columns.Add("Path", typeof (string));
			_table.Columns.Add("DateCreated", typeof (DateTime));
			_table.Columns.Add("UserCreated", typeof (string));
			_table.Columns.Add("DateModified", typeof (DateTime));
			_table.Columns.Add("UserModified", typeof (string));
			_table.Columns.Add("ReqChapter", typeof (object));
			foreach (var style in ReadListingFields())
			{
				_table.Columns.Add(style.Name, style.FieldInfo.NetType);
			}
		}

		/// <summary>
		/// Fills the display values, the chapter object that SelectedItem reads back, and one value
		/// per listing field.
		/// </summary>
		private void addToTable(ReqChapter reqChapter)
		{
			var newRow = _table.NewRow();
			ReadChapterDisplayValues(reqChapter, newRow);
			newRow["ReqChapter"] = reqChapter;
			foreach (var style in ReadListingFields())
			{
				newRow[style.Name] = ReadChapterAttributeValue(reqChapter, style);
			}
			_table.Rows.Add(newRow);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The timer is created with the components container, so Dispose releases it along with
		/// the container.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReqChapterSelectListControl));
			this.filterComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
			this.fillProgressBar = new DevExpress.XtraEditors.MarqueeProgressBarControl();
			this.ReqChaptersGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
			this.ReqChaptersGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
			this.nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.pathGridPathColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.dateCreatedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
			this.userCreatedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.dateModifiedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.userModifiedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.fillBackgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.countLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
			this.filterStartTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.filterComboBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fillProgressBar.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ReqChaptersGridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ReqChaptersGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this.filterComboBox, "filterComboBox");
			this.filterComboBox.ControlValue = "";
			this.filterComboBox.Name = "filterComboBox";
			this.filterComboBox.Properties.ActionButtonIndex = 1;
			this.filterComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("filterComboBox.Properties.Appearance.Font")));
			this.filterComboBox.Properties.Appearance.Options.UseFont = true;
			this.filterComboBox.Properties.AutoComplete = false;
			this.filterComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("filterComboBox.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("filterComboBox.Properties.Buttons1"))))});
			this.filterComboBox.Properties.DropDownRows = 20;
			this.filterComboBox.Properties.NullValuePrompt = resources.GetString("filterComboBox.Properties.NullValuePrompt");
			this.filterComboBox.SelectedIndexChanged += new System.EventHandler(this.filterComboBox_SelectedIndexChanged);
			this.filterComboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.filterComboBox_ButtonClick);
			this.filterComboBox.TextChanged += new System.EventHandler(this.historyComboBox1_TextChanged);
			this.filterComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterComboBox_KeyDown);
			// 
			// fillProgressBar
			// 
			resources.ApplyResources(this.fillProgressBar, "fillProgressBar");
			this.fillProgressBar.Name = "fillProgressBar";
			// 
			// ReqChaptersGridControl
			// 
			resources.ApplyResources(this.ReqChaptersGridControl, "ReqChaptersGridControl");
			this.ReqChaptersGridControl.MainView = this.ReqChaptersGridView;
			this.ReqChaptersGridControl.Name = "ReqChaptersGridControl";
			this.ReqChaptersGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemDateEdit1});
			this.ReqChaptersGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ReqChaptersGridView});
			// 
			// ReqChaptersGridView
			// 
			this.ReqChaptersGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.nameGridColumn,
            this.pathGridPathColumn,
            this.dateCreatedGridColumn,
            this.userCreatedGridColumn,
            this.dateModifiedGridColumn,
            this.userModifiedGridColumn,
            this.gridColumn7});
			this.ReqChaptersGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.ReqChaptersGridView.GridControl = this.ReqChaptersGridControl;
			this.ReqChaptersGridView.Name = "ReqChaptersGridView";
			this.ReqChaptersGridView.OptionsBehavior.AutoExpandAllGroups = true;
			this.ReqChaptersGridView.OptionsLayout.StoreAllOptions = true;
			this.ReqChaptersGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.ReqChaptersGridView.OptionsView.ColumnAutoWidth = false;
			this.ReqChaptersGridView.OptionsView.RowAutoHeight = true;
			this.ReqChaptersGridView.OptionsView.ShowGroupPanel = false;
			this.ReqChaptersGridView.OptionsView.ShowIndicator = false;
			this.ReqChaptersGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.nameGridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
			this.ReqChaptersGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.ReqChaptersGridView_SelectionChanged);
			this.ReqChaptersGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.ReqChaptersGridView_FocusedRowChanged);
			this.ReqChaptersGridView.FocusedColumnChanged += new DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventHandler(this.ReqChaptersGridView_FocusedColumnChanged);
			// 
			// nameGridColumn
			// 
			resources.ApplyResources(this.nameGridColumn, "nameGridColumn");
			this.nameGridColumn.FieldName = "Title";
			this.nameGridColumn.Name = "nameGridColumn";
			this.nameGridColumn.OptionsColumn.AllowEdit = false;
			this.nameGridColumn.OptionsColumn.AllowShowHide = false;
			// 
			// pathGridPathColumn
			// 
			resources.ApplyResources(this.pathGridPathColumn, "pathGridPathColumn");
			this.pathGridPathColumn.FieldName = "Path";
			this.pathGridPathColumn.Name = "pathGridPathColumn";
			this.pathGridPathColumn.OptionsColumn.AllowEdit = false;
			// 
			// dateCreatedGridColumn
			// 
			resources.ApplyResources(this.dateCreatedGridColumn, "dateCreatedGridColumn");
			this.dateCreatedGridColumn.ColumnEdit = this.repositoryItemDateEdit1;
			this.dateCreatedGridColumn.DisplayFormat.FormatString = "g";
			this.dateCreatedGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
			this.dateCreatedGridColumn.FieldName = "DateCreated";
			this.dateCreatedGridColumn.MaxWidth = 100;
			this.dateCreatedGridColumn.MinWidth = 100;
			this.dateCreatedGridColumn.Name = "dateCreatedGridColumn";
			this.dateCreatedGridColumn.OptionsColumn.AllowEdit = false;
			this.dateCreatedGridColumn.OptionsColumn.FixedWidth = true;
			// 
			// repositoryItemDateEdit1
			// 
			resources.ApplyResources(this.repositoryItemDateEdit1, "repositoryItemDateEdit1");
			this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons"))))});
			this.repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
			// 
			// userCreatedGridColumn
			// 
			resources.ApplyResources(this.userCreatedGridColumn, "userCreatedGridColumn");
			this.userCreatedGridColumn.FieldName = "UserCreated";
			this.userCreatedGridColumn.Name = "userCreatedGridColumn";
			this.userCreatedGridColumn.OptionsColumn.AllowEdit = false;
			// 
			// dateModifiedGridColumn
			// 
			resources.ApplyResources(this.dateModifiedGridColumn, "dateModifiedGridColumn");
			this.dateModifiedGridColumn.ColumnEdit = this.repositoryItemDateEdit1;
			this.dateModifiedGridColumn.DisplayFormat.FormatString = "g";
			this.dateModifiedGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
			this.dateModifiedGridColumn.FieldName = "DateModified";
			this.dateModifiedGridColumn.MaxWidth = 100;
			this.dateModifiedGridColumn.MinWidth = 100;
			this.dateModifiedGridColumn.Name = "dateModifiedGridColumn";
			this.dateModifiedGridColumn.OptionsColumn.AllowEdit = false;
			this.dateModifiedGridColumn.OptionsColumn.FixedWidth = true;
			// 
			// userModifiedGridColumn
			// 
			resources.ApplyResources(this.userModifiedGridColumn, "userModifiedGridColumn");
			this.userModifiedGridColumn.FieldName = "UserModified";
			this.userModifiedGridColumn.Name = "userModifiedGridColumn";
			this.userModifiedGridColumn.OptionsColumn.AllowEdit = false;
			// 
			// gridColumn7
			// 
			resources.ApplyResources(this.gridColumn7, "gridColumn7");
			this.gridColumn7.Name = "gridColumn7";
			// 
			// fillBackgroundWorker
			// 
			this.fillBackgroundWorker.WorkerReportsProgress = true;
			this.fillBackgroundWorker.WorkerSupportsCancellation = true;
			this.fillBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.fillBackgroundWorker_DoWork);
			this.fillBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.fillBackgroundWorker_ProgressChanged);
			this.fillBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.fillBackgroundWorker_RunWorkerCompleted);
			// 
			// countLabel
			// 
			resources.ApplyResources(this.countLabel, "countLabel");
			this.countLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("countLabel.Appearance.Font")));
			this.countLabel.Name = "countLabel";
			// 
			// filterStartTimer
			// 
			this.filterStartTimer.Tick += new System.EventHandler(this.filterStartTimer_Tick);
			// 
			// ReqChapterSelectListControl
			// 
			this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ReqChapterSelectListControl.Appearance.Font")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ReqChaptersGridControl);
			this.Controls.Add(this.filterComboBox);
			this.Controls.Add(this.fillProgressBar);
			this.Controls.Add(this.countLabel);
			this.Name = "ReqChapterSelectListControl";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.TestUnitSelectFilterControlNew_Load);
			this.VisibleChanged += new System.EventHandler(this.testSuitSelectFilterControl_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.filterComboBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fillProgressBar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ReqChaptersGridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ReqChaptersGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void filterComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Runs on a thread-pool thread. An OperationCanceledException becomes a cancelled result;
		/// any other exception reaches RunWorkerCompleted as e.Error.
		/// </summary>
		private void fillBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			var worker = (BackgroundWorker) sender;
			var filterInfo = (FilterInfo) e.Argument;

			try
			{
				doFilter(worker, filterInfo);
			}
			catch (OperationCanceledException)
			{
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// Cancellation is checked before work starts, after the read, and then on every tenth
		/// chapter. The counter covers hidden chapters too, so checks happen at i = 0, 10, 20 and
		/// so on. The limit of 100 is passed to ReadChapters before visibility filtering, so the
		/// grid can show fewer rows than that.
		/// </summary>
		private void doFilter(BackgroundWorker bw, FilterInfo filterInfo)
		{
			bw.CheckThrowCancel();

			createTableStructure();
			var reqChapters = ReadChapters(filterInfo.FilterText, FilterInfo.MaxResultCount);
			bw.CheckThrowCancel();

			var isVisible = ReadChapterVisibility();

			var i = 0;
			foreach (var reqChapter in reqChapters)
			{
				if (isVisible(reqChapter))
				{
					addToTable(reqChapter);
				}
				if (i%10 == 0)
				{
					bw.CheckThrowCancel();
				}
				i++;
			}
		}

		private void fillBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Runs on the UI thread. On error, ReportFilterError runs, which by default throws. The
		/// finally block still sets FillingDone, so the filter combo is re-enabled even when that
		/// exception escapes.
		/// </summary>
		private void fillBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				if (e.Error != null)
				{
					ReportFilterError(e.Error);
					return;
				}

				{
					// The table is bound before attribute columns are added. Metrics then give the
					// new columns their minimum widths, and the saved layout is restored last so
					// it takes precedence.
					ReqChaptersGridControl.DataSource = _table;
					addAttributeColumnsToDataView();
					ApplyRequirementListMetrics();
					new XtraGridState(ReqChaptersGridView).RestoreState("ReqChaptersGridView");
				}
			}
			finally
			{
				_state = SearchForAllStateMachineState.FillingDone;
				UpdateUI();
			}
		}

		private void historyComboBox1_TextChanged(object sender, EventArgs e)
		{
			if (!_ignoreSelectionChanged)
			{
				// Each keystroke restarts the timer. The timer is started only outside a running
				// fill, so text changes during Filling do not queue another fill.
				filterStartTimer.Stop();
				switch (_state)
				{
					case SearchForAllStateMachineState.NotFilling:
					case SearchForAllStateMachineState.FillingDone:
					case SearchForAllStateMachineState.FillingError:
						filterStartTimer.Start();
						break;
				}
				UpdateUI();
			}
		}

		private void startFiltering()
		{
			// A request made while the worker is busy is dropped, not queued.
			if (fillBackgroundWorker.IsBusy)
			{
				return;
			}

			_state = SearchForAllStateMachineState.Filling;
			UpdateUI();

			// The filter text is recorded in the combo's history before the fill starts.
			checkAddFilterComboItem(filterComboBox.Text);

			doStartFiltering();
		}

		private void doStartFiltering()
		{
			// The trimmed text is copied into FilterInfo, so the worker never reads the combo box.
			var filterInfo = new FilterInfo
			                 {
				                 FilterText = filterComboBox.Text.Trim()
			                 };

			// The old table is unbound from the grid before the worker replaces _table.
			ReqChaptersGridControl.DataSource = null;
			fillBackgroundWorker.RunWorkerAsync(filterInfo);
		}

		private void checkAddFilterComboItem(string text)
		{
			// Inserts the trimmed text at the top if it is not already there; for example, " abc "
			// is stored as "abc", and a second " abc" adds nothing.
			if (!string.IsNullOrEmpty(text) && (text.Trim().Length > 0))
			{
				if (!filterComboBox.Properties.Items.Contains(text.Trim()))
				{
					filterComboBox.Properties.Items.Insert(0, text.Trim());
				}
			}
		}

		private void InitializeRequirementListLayout()
		{
			// Stacks the filter, grid, count label and progress bar as four rows. The grid row is
			// added with true and the other rows with false.
			requirementListTablePanel = WizardPageLayout.CreateTable(this, false);
			requirementListTablePanel.Padding = Padding.Empty;
			WizardPageLayout.AddRow(requirementListTablePanel, filterComboBox, false);
			WizardPageLayout.AddRow(requirementListTablePanel, ReqChaptersGridControl, true);
			WizardPageLayout.AddRow(requirementListTablePanel, countLabel, false);
			WizardPageLayout.AddRow(requirementListTablePanel, fillProgressBar, false);
			filterComboBox.Properties.AutoHeight = true;
			ReqChaptersGridView.OptionsView.RowAutoHeight = true;
			ReqChaptersGridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
			ReqChaptersGridView.OptionsNavigation.UseTabKey = false;
			ReqChaptersGridView.Appearance.Row.TextOptions.WordWrap = WordWrap.NoWrap;

			// Title and Path use a read-only word-wrapping memo editor, so with RowAutoHeight
			// their long text grows the row, while other cells stay NoWrap.
			var editorView = new RepositoryItemMemoEdit
			                  {
				                  Name = "requirementListText",
				                  ReadOnly = true,
				                  WordWrap = true
			                  };
			ReqChaptersGridControl.RepositoryItems.Add(editorView);
			nameGridColumn.ColumnEdit = pathGridPathColumn.ColumnEdit = editorView;

			// Metrics are reapplied whenever the font, DPI, load or visibility changes.
			FontChanged += (_, _) => ApplyRequirementListMetrics();
			DpiChangedAfterParent += (_, _) => ApplyRequirementListMetrics();
			Load += (_, _) => ApplyRequirementListMetrics();
			VisibleChanged += (_, _) => ApplyRequirementListMetrics();
			ApplyRequirementListMetrics();
		}

		internal void ApplyRequirementListMetrics()
		{
			// Skipped before the table panel exists and once the control is being disposed.
			if ((requirementListTablePanel == null) || IsDisposed || Disposing)
			{
				return;
			}

			filterComboBox.Font = Font;
			filterComboBox.Properties.Appearance.Font = Font;
			filterComboBox.Properties.Appearance.Options.UseFont = true;
			countLabel.Font = Font;
			countLabel.Appearance.Font = Font;
			countLabel.Appearance.Options.UseFont = true;
			ReqChaptersGridView.Appearance.Row.Font = ReqChaptersGridView.Appearance.HeaderPanel.Font = Font;
			ReqChaptersGridView.Appearance.Row.Options.UseFont = ReqChaptersGridView.Appearance.HeaderPanel.Options.UseFont = true;

			// The scale never goes below 1. For example, a 15 pt font gives 1.5, so Title's
			// minimum of 240 becomes 360 logical units before DPI conversion. At 96 DPI that is
			// 360 pixels, and at 144 DPI it is 540. Fonts of 10 pt or less keep the base widths.
			var fontScale = Math.Max(1f, Font.SizeInPoints / 10f);
			foreach (GridColumn column in ReqChaptersGridView.Columns)
			{
				var logicalMinWidth = column.FieldName switch
				{
					"Title" => 240,
					"Path" => 220,
					_ => 120
				};
				column.MinWidth = LogicalToDeviceUnits((int)Math.Ceiling(logicalMinWidth * fontScale));
				// Widths below the new minimum are raised; widths above it are left as they are.
				if (column.Width < column.MinWidth)
				{
					column.Width = column.MinWidth;
				}
			}
			// The progress bar is held at a fixed height of 8 logical units.
			fillProgressBar.MinimumSize = new Size(0, LogicalToDeviceUnits(8));
			fillProgressBar.MaximumSize = new Size(int.MaxValue, LogicalToDeviceUnits(8));
			requirementListTablePanel.PerformLayout();
		}

		/// <summary>
		/// Passed as the worker argument. MaxResultCount caps the number of chapters requested from
		/// ReadChapters.
		/// </summary>
		private class FilterInfo
		{
			public const int MaxResultCount = 100;
			public string FilterText { get; set; }
		}

		#region needs to be overwritten in principal
		protected virtual ReqChapterCollection ReadChapters(string filter, int limit)
		{
			return MainHost.Current.CurrentProject.RequirementsManager.GetReqChaptersDeepFlatByFilter(filter, limit);
		}

		protected virtual Func<ReqChapter, bool> ReadChapterVisibility()
		{
			// Returns a predicate that doFilter calls once per chapter on the worker thread.
			return new ReqChapterTreeController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).CanViewChapter;
		}

		protected virtual AttributeStyleFieldCollection ReadListingFields()
		{
			var chapterAttributeStyle =
				MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.ReqChapter);

			// When no default style exists for chapters, an empty collection is returned, so no
			// attribute columns are created.
			return chapterAttributeStyle?.ListDisplayableFields ?? new AttributeStyleFieldCollection();
		}

		protected virtual void ReadChapterDisplayValues(ReqChapter reqChapter, DataRow row)
		{
			// Column names must match those created in createTableStructure.
			row["Title"] = reqChapter.TitleIntelligent;
			row["Path"] = reqChapter.VisualParentPath;
			row["DateCreated"] = reqChapter.DateCreated;
			row["UserCreated"] = reqChapter.UserCreated.NameIntelli;
			row["DateModified"] = reqChapter.DateModified;
			row["UserModified"] = reqChapter.UserModified.NameIntelli;
		}

		protected virtual object ReadChapterAttributeValue(ReqChapter chapter, AttributeStyleField field)
		{
			var attribute = chapter.GetAttribute(field);
			// A missing or empty attribute is stored as DBNull, so the grid shows an empty cell.
			return DBObjectBase.IsNullOrEmpty(attribute) ? DBNull.Value : attribute.Value;
		}

		protected virtual void ReportFilterError(Exception error)
		{
			// The error is logged and then rethrown, wrapped with a localized message. Because
			// this runs from RunWorkerCompleted, the exception surfaces on the UI thread after the
			// state has been reset.
			LogCentral.Current.LogError("Error during background filtering.", error);
			throw new ApplicationException(Properties.Resources.SR_TestSuitSelectFilterControl_fillBackgroundWorkerRunWorkerCompleted_Filtering, error);
		}
		#endregion
	}
}
