/*
 * Shows a filterable list of test cases with check marks and hands the checked cases to callers as
 * a tree. Typing in the filter box restarts a short timer. When the timer ticks, a
 * BackgroundWorker builds a DataTable of matching cases away from the UI thread. On completion
 * that table replaces the grid's data source, attribute columns are added the first time, the
 * saved grid layout is restored, and earlier checks are applied again. Checked cases are kept in
 * _selectedItemBag, a set of TestCase objects rather than grid rows, so they survive every table
 * swap; SelectedItems turns that set into a tree. _state decides which controls are enabled and
 * whether the host form may close, and StopListWorker (run from Dispose) sets _stopping, after
 * which most handlers return early.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using MoreLinq;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Review;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using DevExpress.XtraGrid.Views.Grid;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

#nullable disable

namespace SybeNix.Main.TestUnitsAndCases.TestUnits;

public class TestUnitSelectListControl : ExtendedUserControlBase, ITestSuitSelectControl
{
	/// <summary>
	/// Set after the first successful addAttributeColumnsToDataView, so attribute grid columns are
	/// created once per control lifetime, even if a later result brings a different field list.
	/// </summary>
	private bool _everAddedAttributeColumns;
    /// <summary>
    /// While true, text changes do not schedule filtering and notifySelectionChanged raises
    /// nothing; callers save and restore the previous value around programmatic changes.
    /// </summary>
    private bool _ignoreSelectionChanged;
    private bool _initialized;
    private bool _listFilled;
    /// <summary>
    /// Set to Working by startFiltering and to one of the Restorable states when the worker
    /// completes; read by UpdateUI, the text-change handler and form_Closing.
    /// </summary>
    private SearchForAllStateMachineState _state;
    /// <summary>
    /// The table currently bound to the grid. This control owns it and disposes it when a newer
    /// result replaces it or in StopListWorker.
    /// </summary>
    private DataTable _table;
    /// <summary>
    /// Trimmed filter text of the most recently started worker run, compared on completion to
    /// detect edits typed while it ran.
    /// </summary>
    private string _runningFilterText;
    /// <summary>
    /// Set once by StopListWorker; afterwards event handlers, UpdateUI and layout measuring do
    /// nothing.
    /// </summary>
    private bool _stopping;
    private bool _loaded;
    /// <summary>
    /// The form whose FormClosing event is currently hooked, remembered so the hook can be moved
    /// when the control changes parent.
    /// </summary>
    private Form _attachedForm;
    private System.ComponentModel.IContainer components;
    private TablePanel listTablePanel;
    private HistoryComboBox filterComboBox;
    private MarqueeProgressBarControl fillProgressBar;
    private MyLabelControl countLabel;
    private MySimpleButton buttonSelectNone;
    private MySimpleButton buttonSelectAll;
    private MyGridControl testCasesGridControl;
    private MyGridView testCasesGridView;
    private BackgroundWorker fillBackgroundWorker;
    private GridColumn nameGridColumn;
    private GridColumn pathGridPathColumn;
    private GridColumn dateCreatedGridColumn;
    private GridColumn userCreatedGridColumn;
    private GridColumn dateModifiedGridColumn;
    private GridColumn userModifiedGridColumn;
    private GridColumn gridColumn7;
    private RepositoryItemDateEdit repositoryItemDateEdit1;
    private MyCheckEdit keepTreeStructureCheckEdit;
    private System.Windows.Forms.Timer filterStartTimer;
    private MyHyperLinkEdit clearLink;
    private FlowLayoutPanel _selectionStatus;

    /// <summary>
    /// Picks a column builder for each field by its type. DecimalNumber and HtmlTextAsString fields
    /// get no grid column, although createTableStructure still gives them a data column. An unknown
    /// type throws before the flag is set, so the next completed filter run tries again.
    /// </summary>
    private void addAttributeColumnsToDataView(AttributeStyleField[] fields) {
        if (_everAddedAttributeColumns) {
            return;
        }

        foreach (AttributeStyleField field in fields) {
            switch (field.FieldType) {
            case AttributeStyleFieldType.DecimalNumber:
                break;
            case AttributeStyleFieldType.HtmlTextAsString:
                break;
            case AttributeStyleFieldType.ReadOnlyPcDateTime:
                addDateAttributeToDataView(field);
                break;
            case AttributeStyleFieldType.ReadOnlyTrueFalse:
                addCheckAttributeToDataView(field);
                break;
            case AttributeStyleFieldType.ReadOnlyString:
            case AttributeStyleFieldType.SavedPcDateTime:
            case AttributeStyleFieldType.SavedRichText:
            case AttributeStyleFieldType.SavedPlainText:
            case AttributeStyleFieldType.SavedTrueFalse:
            case AttributeStyleFieldType.SavedChoiceText:
            case AttributeStyleFieldType.ReadOnlyPlainText:
                addStringAttributeToDataView(field);
                break;
            case AttributeStyleFieldType.SavedHyperLink:
                addEditableHyperLinkAttributeToDataView(field);
                break;
            case AttributeStyleFieldType.SavedRichTextAsPlainText:
                addHtmlAttributeToDataView(field);
                break;
            case AttributeStyleFieldType.SavedWholeNumberAsListing:
                addIntegerAttributeToDataView(field);
                break;
            default:
                throw new ArgumentOutOfRangeException(field.FieldType.ToString());
            }
        }

        // Only reached when every field was handled, which makes later calls return at once.
        _everAddedAttributeColumns = true;
    }

    /// <summary>
    /// Adds a read-only, fixed-width date column after the existing ones. Its editor is registered
    /// under a fresh GUID name, so repeated dynamic editors never share a name.
    /// </summary>
    private void addDateAttributeToDataView(AttributeStyleField field) {
        var edit = new RepositoryItemDateEdit {
            Name = Guid.NewGuid().ToString(),
        };

        testCasesGridControl.RepositoryItems.Add(edit);

        var column = testCasesGridView.Columns.Add();
        column.VisibleIndex = Int32.MaxValue;
        column.FieldName = field.Name;
        column.Caption = field.Name;
        column.Width = 90;
        column.UnboundType = UnboundColumnType.DateTime;
        column.Visible = true;
        column.OptionsColumn.FixedWidth = true;
        column.OptionsColumn.AllowEdit = false;
        column.ColumnEdit = edit;

        // Count - 1 is the index of the column just added; with eight columns present it gets
        // visible index 7, the last position.
        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    private void addCheckAttributeToDataView(AttributeStyleField field) {
        var edit = new RepositoryItemCheckEdit {
            Name = Guid.NewGuid().ToString(),
        };

        testCasesGridControl.RepositoryItems.Add(edit);

        edit.AllowGrayed = false;

        GridColumn column = testCasesGridView.Columns.Add();
        column.FieldName = field.Name;
        column.Caption = field.Name;
        // Takes the field's default grid width but never less than 28 pixels, so narrow check
        // columns stay clickable.
        column.Width = Math.Max(field.FieldInfo.DefaultWidthInGrids, 28);
        column.UnboundType = UnboundColumnType.Boolean;
        column.Visible = true;
        column.OptionsColumn.AllowEdit = false;
        column.ColumnEdit = edit;

        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    private void addEditableHyperLinkAttributeToDataView(AttributeStyleField field) {
        var edit = new RepositoryItemHyperLinkEdit {
            Name = Guid.NewGuid().ToString(),
        };

        testCasesGridControl.RepositoryItems.Add(edit);

        // Turns the cell text into a URL through CheckMakeUrl and opens it only when that yields a
        // value. Handled is always set, so the editor does not run its own link handling.
        edit.OpenLink += delegate(object _, OpenLinkEventArgs e) {
            string url = CheckMakeUrl(e.EditValue as string);
            if (!String.IsNullOrEmpty(url)) {
                OpenAttributeUrl(url);
            }
            e.Handled = true;
        };

        // The column allows editing so a single click activates the editor and follows the link,
        // while ReadOnly keeps the stored value from being changed.
        edit.ReadOnly = true;
        edit.SingleClick = true;

        GridColumn column = testCasesGridView.Columns.Add();
        column.FieldName = field.Name;
        column.Caption = field.Name;
        column.Width = Math.Max(field.FieldInfo.DefaultWidthInGrids, 28);
        column.UnboundType = UnboundColumnType.String;
        column.Visible = true;
        column.OptionsColumn.AllowEdit = true;
        column.ColumnEdit = edit;

        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    internal static string CheckMakeUrl(string text) {
        if (String.IsNullOrEmpty(text) || text.Trim().Length <= 0) {
            return null;
        }

        text = text.Trim();

        if (text.StartsWithNoCase(@"http://") || text.StartsWithNoCase(@"https://")) {
            return text;
        }

        return @"http://" + text;
    }

    /// <summary>
    /// Rich text shown as plain text is displayed exactly like a plain string column.
    /// </summary>
    private void addHtmlAttributeToDataView(AttributeStyleField field) {
        addStringAttributeToDataView(field);
    }

    /// <summary>
    /// Adds a read-only text column, 75 pixels wide, placed after all existing columns.
    /// </summary>
    private void addStringAttributeToDataView(AttributeStyleField field) {
        var edit = new RepositoryItemTextEdit {
            Name = Guid.NewGuid().ToString(),
        };
        testCasesGridControl.RepositoryItems.Add(edit);

        GridColumn column = testCasesGridView.Columns.Add();
        column.Visible = true;
        column.ColumnEdit = edit;
        column.UnboundType = UnboundColumnType.String;
        column.Width = 75;
        column.Caption = field.Name;
        column.FieldName = field.Name;
        column.OptionsColumn.AllowEdit = false;
        column.ColumnEdit = edit;

        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    /// <summary>
    /// Adds a read-only integer column with a spin editor, at least 28 pixels wide, placed last.
    /// </summary>
    private void addIntegerAttributeToDataView(AttributeStyleField field) {
        var edit = new RepositoryItemSpinEdit {
            Name = Guid.NewGuid().ToString(),
        };
        testCasesGridControl.RepositoryItems.Add(edit);

        GridColumn column = testCasesGridView.Columns.Add();
        column.FieldName = field.Name;
        column.Caption = field.Name;
        column.Width = Math.Max(field.FieldInfo.DefaultWidthInGrids, 28);
        column.UnboundType = UnboundColumnType.Integer;
        column.Visible = true;
        column.OptionsColumn.AllowEdit = false;
        column.ColumnEdit = edit;

        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    /// <summary>
    /// Provides the check-mark column and reports check changes. It is detached before each data
    /// source swap and attached again afterwards.
    /// </summary>
    private readonly GridCheckMarksSelection _selection = new();
    /// <summary>
    /// Holds every checked case across filter runs, including cases not in the current result. The
    /// comparer decides when two TestCase objects count as one entry.
    /// </summary>
    private readonly HashSet<TestCase> _selectedItemBag = new(new TestCaseEqualityComparer());

    /// <summary>
    /// fillBackgroundWorker is added to components so disposing components also disposes the
    /// worker. Outside the designer, filtering waits for a typing pause as long as the system
    /// mouse-hover delay.
    /// </summary>
    public TestUnitSelectListControl() {
        this.InitializeComponent();
        components.Add(fillBackgroundWorker);
        if (!DesignModeHelper.IsDesignMode) {
            filterStartTimer.Interval = SystemInformation.MouseHoverTime;
        }
    }

    /// <summary>
    /// Builds a new tree on every read; in the designer it returns null. An empty bag gives an
    /// empty tree. With keepTreeStructureCheckEdit checked, the de-duplicated cases are rebuilt
    /// into their hierarchy by BuildSelectedHierarchy. Otherwise the tree is flat, optionally under
    /// one parent unit node.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ITree<TestUnitOrCaseOrVariantHolder> SelectedItems {
        get {
            if (DesignModeHelper.IsDesignMode) {
                return null;
            }

            ITree<TestUnitOrCaseOrVariantHolder> tree;

            if (_selectedItemBag.Count > 0) {
                if (keepTreeStructureCheckEdit.Checked) {
                    var baseCollection = new TestCaseCollection(_selectedItemBag, removeDuplicates: true);
                    tree = BuildSelectedHierarchy(baseCollection.ToArray());
                } else {
                    // Not keeping the structure of the test cases.
                    tree = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();

                    INode<TestUnitOrCaseOrVariantHolder> parentTestUnit = null;
                    // All selected cases are put under the unit of the first case the set
                    // enumerates, including cases that belong to other units.
                    if (MustHaveParentTestSuitForTestCase) {
                        // Create the parent test unit (of the first found selected test case). At leas remain
                        // there one test unit, if needed.
                        TestCase testCase = _selectedItemBag.First();
                        TestUnitOrCaseOrVariantHolder holder = new(ReadParentUnit(testCase));
                        parentTestUnit = tree.AddChild(holder);
                    }

                    // Without a parent node, each case becomes a top-level node.
                    _selectedItemBag.ForEach(delegate (TestCase testCase) {
                        var caseHolder = new TestUnitOrCaseOrVariantHolder(testCase);
                        if (parentTestUnit == null) {
                            tree.AddChild(caseHolder);
                        } else {
                            parentTestUnit.AddChild(caseHolder);
                        }
                    });
                }
            } else {
                // nothing
                tree = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
            }

            return tree;
        }
    }

    /// <summary>
    /// Only used when the tree structure is not kept; then every case is placed under one test unit
    /// node.
    /// </summary>
    [DefaultValue(false)]
    public bool MustHaveParentTestSuitForTestCase {
        get;
        set;
    }

    /// <summary>
    /// When true, the first time the control becomes visible it starts filtering with the current
    /// filter text.
    /// </summary>
    [DefaultValue(false)]
    public bool AutoInitialize {
        get;
        set;
    }

    /// <summary>
    /// Counts the bag rather than the visible grid checks, so it includes checked cases hidden by
    /// the current filter.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int CheckCount {
        get { return _selectedItemBag.Count; }
    }

    /// <summary>
    /// Raised after check marks change, except while _ignoreSelectionChanged is set.
    /// </summary>
    public event EventHandler SelectionChanged;

    /// <summary>
    /// StopListWorker runs first so the worker is cancelled, the form handler removed and the table
    /// unbound and disposed before components disposes the worker and the timer.
    /// </summary>
    protected override void Dispose(bool disposing) {
	    if (disposing) {
		    StopListWorker();
	    }

	    if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-style setup. Filter button 0 acts as the clear button and button 1 is the action
    /// button. It ends with InitializeListLayout, which must run after every control exists and
    /// before ResumeLayout so the rows it builds are laid out in one pass.
    /// </summary>
    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        var resources = new ComponentResourceManager(typeof(TestUnitSelectListControl));
        filterComboBox = new HistoryComboBox();
        fillProgressBar = new MarqueeProgressBarControl();
        countLabel = new MyLabelControl();
        buttonSelectNone = new MySimpleButton();
        buttonSelectAll = new MySimpleButton();
        testCasesGridControl = new MyGridControl();
        testCasesGridView = new MyGridView();
        nameGridColumn = new GridColumn();
        pathGridPathColumn = new GridColumn();
        dateCreatedGridColumn = new GridColumn();
        repositoryItemDateEdit1 = new RepositoryItemDateEdit();
        userCreatedGridColumn = new GridColumn();
        dateModifiedGridColumn = new GridColumn();
        userModifiedGridColumn = new GridColumn();
        gridColumn7 = new GridColumn();
        fillBackgroundWorker = new BackgroundWorker();
        keepTreeStructureCheckEdit = new MyCheckEdit();
        filterStartTimer = new System.Windows.Forms.Timer(components);
        clearLink = new MyHyperLinkEdit();
        ((ISupportInitialize)filterComboBox.Properties).BeginInit();
        ((ISupportInitialize)fillProgressBar.Properties).BeginInit();
        ((ISupportInitialize)testCasesGridControl).BeginInit();
        ((ISupportInitialize)testCasesGridView).BeginInit();
        ((ISupportInitialize)repositoryItemDateEdit1).BeginInit();
        ((ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).BeginInit();
        ((ISupportInitialize)keepTreeStructureCheckEdit.Properties).BeginInit();
        ((ISupportInitialize)clearLink.Properties).BeginInit();
        SuspendLayout();
        //
        // filterComboBox
        //
        resources.ApplyResources(filterComboBox, "filterComboBox");
        filterComboBox.ControlValue = "";
        filterComboBox.Name = "filterComboBox";
        filterComboBox.Properties.ActionButtonIndex = 1;
        filterComboBox.Properties.Appearance.Font = (Font)resources.GetObject("filterComboBox.Properties.Appearance.Font");
        filterComboBox.Properties.Appearance.Options.UseFont = true;
        filterComboBox.Properties.AutoComplete = false;
        filterComboBox.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton((ButtonPredefines)resources.GetObject("filterComboBox.Properties.Buttons")),
            new EditorButton((ButtonPredefines)resources.GetObject("filterComboBox.Properties.Buttons1"))});
        filterComboBox.Properties.DropDownRows = 20;
        filterComboBox.Properties.NullValuePrompt = resources.GetString("filterComboBox.Properties.NullValuePrompt");
        filterComboBox.SelectedIndexChanged += filterComboBox_SelectedIndexChanged;
        filterComboBox.ButtonClick += filterComboBox_ButtonClick;
        filterComboBox.TextChanged += historyComboBox1_TextChanged;
        //
        // fillProgressBar
        //
        resources.ApplyResources(fillProgressBar, "fillProgressBar");
        fillProgressBar.Name = "fillProgressBar";
        //
        // countLabel
        //
        resources.ApplyResources(countLabel, "countLabel");
        countLabel.Appearance.Font = (Font)resources.GetObject("countLabel.Appearance.Font");
        countLabel.Appearance.Options.UseFont = true;
        countLabel.Name = "countLabel";
        countLabel.SizeChanged += countLabel_SizeChanged;
        //
        // buttonSelectNone
        //
        resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
        buttonSelectNone.Appearance.Font = (Font)resources.GetObject("buttonSelectNone.Appearance.Font");
        buttonSelectNone.Appearance.Options.UseFont = true;
        buttonSelectNone.Name = "buttonSelectNone";
        buttonSelectNone.WantDrawFocusRectangle = true;
        buttonSelectNone.Click += buttonSelectNone_Click;
        //
        // buttonSelectAll
        //
        resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
        buttonSelectAll.Appearance.Font = (Font)resources.GetObject("buttonSelectAll.Appearance.Font");
        buttonSelectAll.Appearance.Options.UseFont = true;
        buttonSelectAll.Name = "buttonSelectAll";
        buttonSelectAll.WantDrawFocusRectangle = true;
        buttonSelectAll.Click += buttonSelectAll_Click;
        //
        // testCasesGridControl
        //
        resources.ApplyResources(testCasesGridControl, "testCasesGridControl");
        testCasesGridControl.MainView = testCasesGridView;
        testCasesGridControl.Name = "testCasesGridControl";
        testCasesGridControl.RepositoryItems.AddRange(new RepositoryItem[] {
            repositoryItemDateEdit1});
        testCasesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            testCasesGridView});
        //
        // testCasesGridView
        //
        testCasesGridView.Columns.AddRange(new GridColumn[] {
            nameGridColumn,
            pathGridPathColumn,
            dateCreatedGridColumn,
            userCreatedGridColumn,
            dateModifiedGridColumn,
            userModifiedGridColumn,
            gridColumn7});
        resources.ApplyResources(testCasesGridView, "testCasesGridView");
        testCasesGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
        testCasesGridView.GridControl = testCasesGridControl;
        testCasesGridView.Name = "testCasesGridView";
        testCasesGridView.OptionsBehavior.AutoExpandAllGroups = true;
        testCasesGridView.OptionsLayout.StoreAllOptions = true;
        testCasesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        testCasesGridView.OptionsSelection.MultiSelect = true;
        testCasesGridView.OptionsView.ColumnAutoWidth = false;
        testCasesGridView.OptionsView.RowAutoHeight = true;
        testCasesGridView.OptionsView.ShowGroupPanel = false;
        testCasesGridView.OptionsView.ShowIndicator = false;
        testCasesGridView.SortInfo.AddRange(new GridColumnSortInfo[] {
            new GridColumnSortInfo(nameGridColumn, ColumnSortOrder.Ascending)});
        testCasesGridView.SelectionChanged += testCasesGridView_SelectionChanged;
        testCasesGridView.FocusedRowChanged += testCasesGridView_FocusedRowChanged;
        testCasesGridView.FocusedColumnChanged += testCasesGridView_FocusedColumnChanged;
        //
        // nameGridColumn
        //
        resources.ApplyResources(nameGridColumn, "nameGridColumn");
        nameGridColumn.FieldName = "Title";
        nameGridColumn.Name = "nameGridColumn";
        nameGridColumn.OptionsColumn.AllowEdit = false;
        nameGridColumn.OptionsColumn.AllowShowHide = false;
        //
        // pathGridPathColumn
        //
        resources.ApplyResources(pathGridPathColumn, "pathGridPathColumn");
        pathGridPathColumn.FieldName = "Path";
        pathGridPathColumn.Name = "pathGridPathColumn";
        pathGridPathColumn.OptionsColumn.AllowEdit = false;
        //
        // dateCreatedGridColumn
        //
        resources.ApplyResources(dateCreatedGridColumn, "dateCreatedGridColumn");
        dateCreatedGridColumn.ColumnEdit = repositoryItemDateEdit1;
        dateCreatedGridColumn.DisplayFormat.FormatString = "g";
        dateCreatedGridColumn.DisplayFormat.FormatType = FormatType.DateTime;
        dateCreatedGridColumn.FieldName = "DateCreated";
        dateCreatedGridColumn.MaxWidth = 100;
        dateCreatedGridColumn.MinWidth = 100;
        dateCreatedGridColumn.Name = "dateCreatedGridColumn";
        dateCreatedGridColumn.OptionsColumn.AllowEdit = false;
        dateCreatedGridColumn.OptionsColumn.FixedWidth = true;
        //
        // repositoryItemDateEdit1
        //
        resources.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
        repositoryItemDateEdit1.Buttons.AddRange(new EditorButton[] {
            new EditorButton((ButtonPredefines)resources.GetObject("repositoryItemDateEdit1.Buttons"))});
        repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] {
            new EditorButton()});
        repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
        //
        // userCreatedGridColumn
        //
        resources.ApplyResources(userCreatedGridColumn, "userCreatedGridColumn");
        userCreatedGridColumn.FieldName = "UserCreated";
        userCreatedGridColumn.Name = "userCreatedGridColumn";
        userCreatedGridColumn.OptionsColumn.AllowEdit = false;
        //
        // dateModifiedGridColumn
        //
        resources.ApplyResources(dateModifiedGridColumn, "dateModifiedGridColumn");
        dateModifiedGridColumn.ColumnEdit = repositoryItemDateEdit1;
        dateModifiedGridColumn.DisplayFormat.FormatString = "g";
        dateModifiedGridColumn.DisplayFormat.FormatType = FormatType.DateTime;
        dateModifiedGridColumn.FieldName = "DateModified";
        dateModifiedGridColumn.MaxWidth = 100;
        dateModifiedGridColumn.MinWidth = 100;
        dateModifiedGridColumn.Name = "dateModifiedGridColumn";
        dateModifiedGridColumn.OptionsColumn.AllowEdit = false;
        dateModifiedGridColumn.OptionsColumn.FixedWidth = true;
        //
        // userModifiedGridColumn
        //
        resources.ApplyResources(userModifiedGridColumn, "userModifiedGridColumn");
        userModifiedGridColumn.FieldName = "UserModified";
        userModifiedGridColumn.Name = "userModifiedGridColumn";
        userModifiedGridColumn.OptionsColumn.AllowEdit = false;
        //
        // gridColumn7
        //
        resources.ApplyResources(gridColumn7, "gridColumn7");
        gridColumn7.Name = "gridColumn7";
        //
        // fillBackgroundWorker
        //
        fillBackgroundWorker.WorkerReportsProgress = true;
        fillBackgroundWorker.WorkerSupportsCancellation = true;
        fillBackgroundWorker.DoWork += fillBackgroundWorker_DoWork;
        fillBackgroundWorker.ProgressChanged += fillBackgroundWorker_ProgressChanged;
        fillBackgroundWorker.RunWorkerCompleted += fillBackgroundWorker_RunWorkerCompleted;
        //
        // keepTreeStructureCheckEdit
        //
        resources.ApplyResources(keepTreeStructureCheckEdit, "keepTreeStructureCheckEdit");
        keepTreeStructureCheckEdit.Name = "keepTreeStructureCheckEdit";
        keepTreeStructureCheckEdit.Properties.Appearance.Font = (Font)resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.Font");
        keepTreeStructureCheckEdit.Properties.Appearance.Options.UseFont = true;
        keepTreeStructureCheckEdit.Properties.AutoWidth = true;
        keepTreeStructureCheckEdit.Properties.Caption = resources.GetString("keepTreeStructureCheckEdit.Properties.Caption");
        //
        // filterStartTimer
        //
        filterStartTimer.Tick += filterStartTimer_Tick;
        //
        // clearLink
        //
        clearLink.AllowAutoWidth = true;
        resources.ApplyResources(clearLink, "clearLink");
        clearLink.CausesValidation = false;
        clearLink.Name = "clearLink";
        clearLink.Properties.Appearance.BackColor = (Color)resources.GetObject("clearLink.Properties.Appearance.BackColor");
        clearLink.Properties.Appearance.Font = (Font)resources.GetObject("clearLink.Properties.Appearance.Font");
        clearLink.Properties.Appearance.Options.UseBackColor = true;
        clearLink.Properties.Appearance.Options.UseFont = true;
        clearLink.Properties.BorderStyle = BorderStyles.NoBorder;
        clearLink.Properties.ReadOnly = true;
        clearLink.OpenLink += clearLink_OpenLink;
        clearLink.VisibleChanged += clearLink_VisibleChanged;
        //
        // TestUnitSelectListControl
        //
        Appearance.Font = (Font)resources.GetObject("TestUnitSelectListControl.Appearance.Font");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(clearLink);
        Controls.Add(keepTreeStructureCheckEdit);
        Controls.Add(testCasesGridControl);
        Controls.Add(filterComboBox);
        Controls.Add(fillProgressBar);
        Controls.Add(countLabel);
        Controls.Add(buttonSelectNone);
        Controls.Add(buttonSelectAll);
        Name = "TestUnitSelectListControl";
        resources.ApplyResources(this, "$this");
        Load += TestUnitSelectFilterControlNew_Load;
        VisibleChanged += testSuitSelectFilterControl_VisibleChanged;
        ((ISupportInitialize)filterComboBox.Properties).EndInit();
        ((ISupportInitialize)fillProgressBar.Properties).EndInit();
        ((ISupportInitialize)testCasesGridControl).EndInit();
        ((ISupportInitialize)testCasesGridView).EndInit();
        ((ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).EndInit();
        ((ISupportInitialize)repositoryItemDateEdit1).EndInit();
        ((ISupportInitialize)keepTreeStructureCheckEdit.Properties).EndInit();
        ((ISupportInitialize)clearLink.Properties).EndInit();
        InitializeListLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Picking a history entry only refreshes the enabled states.
    /// </summary>
    private void filterComboBox_SelectedIndexChanged(object sender, EventArgs e) {
        UpdateUI();
    }

    /// <summary>
    /// Debounces typing. Each change restarts the timer, but only when no filter is running. While
    /// Working the timer stays off, and RunWorkerCompleted restarts it if the text then differs
    /// from _runningFilterText.
    /// </summary>
    private void historyComboBox1_TextChanged(object sender, EventArgs e) {
        if (_ignoreSelectionChanged) {
            return;
        }

        filterStartTimer.Stop();
        switch (_state) {
        case SearchForAllStateMachineState.Idle:
        case SearchForAllStateMachineState.RestorableAfterWork:
        case SearchForAllStateMachineState.RestorableAfterFilterClearing:
            filterStartTimer.Start();
            break;
        }

        UpdateUI();
    }

    /// <summary>
    /// Row selection and focus changes only refresh button states and the count text.
    /// </summary>
    private void testCasesGridView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        UpdateUI();
        updateCountLabel();
    }

    private void testCasesGridView_FocusedColumnChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventArgs e) {
        UpdateUI();
        updateCountLabel();
    }

    private void testCasesGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) {
        UpdateUI();
        updateCountLabel();
    }

    /// <summary>
    /// Stops first so one typing pause produces exactly one filter run.
    /// </summary>
    private void filterStartTimer_Tick(object sender, EventArgs e) {
        filterStartTimer.Stop();
        startFiltering();
    }

    /// <summary>
    /// Clearing the text raises TextChanged, which schedules a new run with an empty filter.
    /// </summary>
    private void filterComboBox_ButtonClick(object sender, ButtonPressedEventArgs e) {
        if (e.Button.Index == 0) {
            filterComboBox.Text = string.Empty;
        }
    }

    private void countLabel_SizeChanged(object sender, EventArgs e) {
        repositionItems();
    }

    /// <summary>
    /// Only the status row (count label and clear link) is measured again.
    /// </summary>
    private void repositionItems() {
        MeasureListStatus();
    }

    private void clearLink_VisibleChanged(object sender, EventArgs e) {
        repositionItems();
    }

    /// <summary>
    /// The table, the fields it was built with and the text it was filtered by. The text decides on
    /// completion whether the result is still current.
    /// </summary>
    private sealed record FilterResult(DataTable Table, AttributeStyleField[] Fields, string FilterText);

    private class FilterInfo {
        /// <summary>
        /// Passed to ReadFilteredCases as the largest number of cases to fetch.
        /// </summary>
        public const int MaxResultCount = 100;
        public string FilterText { get; set; }
    }

    /// <summary>
    /// Runs on a worker thread. An OperationCanceledException becomes e.Cancel only when
    /// cancellation was actually requested; any other exception reaches RunWorkerCompleted as
    /// e.Error.
    /// </summary>
    private void fillBackgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
        var worker = (BackgroundWorker)sender;
        try {
	        e.Result = doFilter(worker, (FilterInfo)e.Argument);
        } catch (OperationCanceledException) when (worker.CancellationPending) {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Reads the displayable fields, creates the table, fetches up to 100 matching cases and adds a
    /// row for each one the user may view. When reviews are required, only cases in Ok review state
    /// are added. Cancellation is checked before and between steps. On any exception the new table
    /// is disposed and the exception rethrown; on success the caller owns the table.
    /// </summary>
    private FilterResult doFilter(BackgroundWorker bw, FilterInfo filterInfo) {
	    bw.CheckThrowCancel();
        AttributeStyleField[] fields = ReadDisplayableFields(ReadDefaultAttributeStyle());
        DataTable table = createTableStructure(fields);
        try {
	        TestCaseCollection filteredCases = ReadFilteredCases(filterInfo.FilterText, FilterInfo.MaxResultCount, bw);
	        bw.CheckThrowCancel();
	        bool requireReviewedCases = ReadRequireReviewedCases();
            foreach (TestCase testCase in filteredCases) {
                bw.CheckThrowCancel();
                if (CanViewCase(testCase)) {
                    // Unreviewed cases pass only when the project does not require reviewed items.
                    if (!requireReviewedCases || testCase.ReviewState == ReviewItemState.Ok) {
                        addToTable(table, testCase, fields);
                    }
                }
            }

            bw.CheckThrowCancel();
            return new FilterResult(table, fields, filterInfo.FilterText);
        } catch {
	        table.Dispose();
	        throw;
        }
    }

    /// <summary>
    /// Only refreshes the UI, and skips that once the control is stopping or disposed.
    /// </summary>
    private void fillBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
        if (_stopping || IsDisposed) {
            return;
        }

        UpdateUI();
    }

    /// <summary>
    /// Runs on the UI thread. An error is logged and, unless the control is shutting down, rethrown
    /// wrapped. A cancelled or outdated result is dropped. A current result replaces the grid's
    /// table. The finally block runs on every path, including the rethrow: it leaves the Working
    /// state and restarts filtering if the text changed meanwhile.
    /// </summary>
    private void fillBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        FilterResult result = null;
        try {
            if (e.Error != null) {
                Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogError(
                    "Error during cumulative test case background filtering.", e.Error);
                if (!_stopping && !IsDisposed) {
                    throw new ApplicationException(Resources.SR_TestSuitSelectFilterControl_fillBackgroundWorkerRunWorkerCompleted_Filtering, e.Error);
                }
                return;
            }

            if (e.Cancelled) {
                return;
            }

            result = (FilterResult)e.Result;

            // result of outdated filtering attempt?
            if (_stopping || IsDisposed || result.FilterText != filterComboBox.Text.Trim()) {
                return;
            }

            // Order matters: grid columns must exist before binding, the selection must be
            // detached while the source changes, and the old table is disposed last, once the grid
            // no longer uses it.
            addAttributeColumnsToDataView(result.Fields);
            var oldTable = _table;
            _selection.Detach();
            _table = result.Table;
            // Clearing result keeps the finally block from disposing the table now held in _table.
            result = null; // ownership of the table is transferred to _table.
            testCasesGridControl.DataSource = _table;
            _selection.Attach(testCasesGridView);
            _selection.CheckMarkColumn.VisibleIndex = 0;
            // Restores the layout that saveHistory stored under the view name, then enforces
            // minimum widths and re-checks rows whose cases are in the bag.
            new XtraGridState(testCasesGridView).RestoreState(testCasesGridView.Name);
            MeasureListLayout();
            applySelectionBackToGrid();
            oldTable?.Dispose();

        } finally {
            // Disposes the table of a discarded result; it is null after an error, a cancellation
            // or a successful swap.
            result?.Table.Dispose();
            // recheck for pending
            if (!_stopping && !IsDisposed) {
                // The error path also ends here with RestorableAfterWork, because e.Cancelled is
                // false then.
                _state = e.Cancelled
                    ? SearchForAllStateMachineState.RestorableAfterFilterClearing
                    : SearchForAllStateMachineState.RestorableAfterWork;
                UpdateUI();

                // If, for example, "abc" was searched while the user typed "abcd", the timer
                // starts and "abcd" is searched next.
                if (_runningFilterText != filterComboBox.Text.Trim()) {
                    // something entered while we were working: restart filtering
                    filterStartTimer.Start();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while a run is in progress. Working is set before UpdateUI so the filter box is
    /// disabled and the progress bar shown before the worker starts.
    /// </summary>
    private void startFiltering() {
        if (_stopping || IsDisposed) return;
        if (fillBackgroundWorker.IsBusy) return;
        _state = SearchForAllStateMachineState.Working;
        UpdateUI();
            checkAddFilterComboItem(filterComboBox.Text);
        doStartFiltering();
    }

    /// <summary>
    /// _runningFilterText is set before the worker starts so completion compares against exactly
    /// this text.
    /// </summary>
    private void doStartFiltering() {
        var filterInfo = new FilterInfo {
            FilterText = filterComboBox.Text.Trim(),
        };
        _runningFilterText = filterInfo.FilterText;
        fillBackgroundWorker.RunWorkerAsync(filterInfo);
    }

	/// <summary>
	/// Called only from form_Closing. It stores the grid layout, the filter history and state, and
	/// the check box value under its control name plus ".Checked".
	/// </summary>
	private void saveHistory() {
		new XtraGridState(testCasesGridView).PersistsState(testCasesGridView.Name);
		filterComboBox.SaveHistory();
		filterComboBox.SaveState();
		PersistanceHelper.SaveValue(keepTreeStructureCheckEdit.Name + @".Checked", keepTreeStructureCheckEdit.Checked);
	}

	/// <summary>
	/// The grid layout is not restored here; that happens each time a result is bound. The check
	/// box keeps its current value when nothing was stored.
	/// </summary>
	private void restoreHistory() {
		filterComboBox.LoadHistory();
		filterComboBox.RestoreState();
		keepTreeStructureCheckEdit.Checked = PersistanceHelper.RestoreValue(keepTreeStructureCheckEdit.Name + @".Checked", keepTreeStructureCheckEdit.Checked).ToBoolean();
	}

	/// <summary>
	/// Inserts the trimmed text at the top of the history unless it is empty, whitespace-only or
	/// already listed.
	/// </summary>
	private void checkAddFilterComboItem(string text) {
		if (!String.IsNullOrEmpty(text) && text.Trim().Length > 0 && !filterComboBox.Properties.Items.Contains(text.Trim())) {
			filterComboBox.Properties.Items.Insert(0, text.Trim());
		}
	}

	/// <summary>
	/// Rebuilds the layout as rows in this order: filter box, grid, select buttons, a status row
	/// with the count label and clear link, the tree check box, and the progress bar. Title and
	/// Path cells get a read-only wrapping memo editor so long texts wrap into taller rows while
	/// other cells stay on one line.
	/// </summary>
	private void InitializeListLayout() {
		listTablePanel = PresetLayout.Content(this, "listTablePanel");
		PresetLayout.Row(listTablePanel, filterComboBox);
		PresetLayout.Row(listTablePanel, testCasesGridControl, true);
		PresetLayout.Row(listTablePanel, PresetLayout.SelectionActions("listSelectionActions", buttonSelectAll, buttonSelectNone), false, 0);
		_selectionStatus = new FlowLayoutPanel {
			Name = "listSelectionStatus",
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink,
			WrapContents = true,
			FlowDirection = FlowDirection.LeftToRight,
			Padding = Padding.Empty,
		};
		_selectionStatus.Controls.Add(countLabel);
		_selectionStatus.Controls.Add(clearLink);
		foreach (Control c in _selectionStatus.Controls) {
			c.Dock = DockStyle.None;
			c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			c.Margin = new Padding(0, 0, 8, 0);
		}

		countLabel.AutoSizeMode = LabelAutoSizeMode.Default;
		clearLink.Properties.AutoHeight = true;
		PresetLayout.Row(listTablePanel, _selectionStatus, false);
		PresetLayout.Row(listTablePanel, keepTreeStructureCheckEdit);
		PresetLayout.Row(listTablePanel, fillProgressBar, false, 0);
		testCasesGridView.OptionsView.RowAutoHeight = true;
		testCasesGridView.OptionsView.ColumnAutoWidth = false;
		testCasesGridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
		testCasesGridView.OptionsNavigation.UseTabKey = false;
		testCasesGridView.Appearance.Row.TextOptions.WordWrap = WordWrap.NoWrap;
		var listMemoEdit = new RepositoryItemMemoEdit {
			Name = "listWrappedText",
			ReadOnly = true,
			WordWrap = true,
		};
		testCasesGridControl.RepositoryItems.Add(listMemoEdit);
		// Only the designer columns exist at this point, so attribute columns added later never
		// wrap.
		foreach (GridColumn column in testCasesGridView.Columns) {
			bool wrappedColumn;
			switch (column.FieldName) {
			case "Title":
			case "Path":
				wrappedColumn = true;
				break;
			default:
				wrappedColumn = false;
				break;
			}
			if (wrappedColumn) {
				column.ColumnEdit = listMemoEdit;
			}
		}

		// Minimum widths are in logical units, so they are recomputed whenever the handle, font or
		// DPI changes.
		HandleCreated += delegate { MeasureListLayout(); };
		FontChanged += delegate { MeasureListLayout(); };
		DpiChangedAfterParent += delegate { MeasureListLayout(); };
		clearLink.TextChanged += delegate { MeasureListStatus(); };
		clearLink.Properties.Appearance.Changed += delegate { MeasureListStatus(); };
		MeasureListLayout();
	}

	/// <summary>
	/// Sets minimum widths scaled to the current DPI: Title 240, Path 220, every other column 120.
	/// At 144 DPI the Title minimum becomes 360 pixels. Any narrower column is widened to its
	/// minimum; the check-mark column is left alone.
	/// </summary>
	private void MeasureListLayout() {
		// _selectionStatus is still null while InitializeComponent runs, before
		// InitializeListLayout creates it, and handlers that fire that early must do nothing.
		if (_selectionStatus == null || _stopping) return;
		foreach (GridColumn column in testCasesGridView.Columns) {
			if (column == _selection.CheckMarkColumn) continue;
			int minWidth;
			switch (column.FieldName) {
			case "Title": minWidth = 240; break;
			case "Path": minWidth = 220; break;
			default: minWidth = 120; break;
			}
			column.MinWidth = LogicalToDeviceUnits(minWidth);
			if (column.Width < column.MinWidth) column.Width = column.MinWidth;
		}

		MeasureListStatus();
	}

	/// <summary>
	/// Sizes the clear link to its rendered text plus 8 logical pixels, then lays the status row
	/// out again. NoPrefix measures '&amp;' as a literal character.
	/// </summary>
	private void MeasureListStatus() {
		if (_selectionStatus == null || _stopping) return;
		Size linkSize = TextRenderer.MeasureText(
			clearLink.Text,
			clearLink.Font,
			Size.Empty,
			TextFormatFlags.NoPrefix);
		clearLink.Width = linkSize.Width + LogicalToDeviceUnits(8);
		_selectionStatus.PerformLayout();
	}

	/// <summary>
	/// Re-hooks the host form on each visibility change, since a form may only be found once the
	/// control is parented. On the first time it becomes visible, _initialized is set whether or
	/// not AutoInitialize starts a filter.
	/// </summary>
	private void testSuitSelectFilterControl_VisibleChanged(object sender, EventArgs e) {
        if (DesignModeHelper.IsDesignMode || _stopping || IsDisposed) {
            return;
        }

        AttachListHost();

        if (Visible && !_initialized) {
            _initialized = true;

            if (AutoInitialize) {
                bool lastIgnoreSelectionChanged = _ignoreSelectionChanged;
                // The run itself is asynchronous, so suppression covers only the synchronous start
                // in ensureListFilled.
                _ignoreSelectionChanged = true;
                try {
                    ensureListFilled();
                } finally {
                    _ignoreSelectionChanged = lastIgnoreSelectionChanged;
                }
            }

            UpdateUI();
        }
    }

    /// <summary>
    /// AttachListHost runs on every Load, but the rest runs once. That part hooks check-mark
    /// changes, fills the lists, updates the count and restores the saved history before the first
    /// UI refresh.
    /// </summary>
    private void TestUnitSelectFilterControlNew_Load(object sender, EventArgs e) {
        if (DesignModeHelper.IsDesignMode || _stopping) {
            return;
        }

        AttachListHost();

        if (_loaded) {
            return;
        }

        _loaded = true;

        _selection.SelectionChanged += selection_SelectionChanged;

        InitiallyFillLists();
        updateCountLabel();

        restoreHistory();
        UpdateUI();
    }

    /// <summary>
    /// Saves history only when no filter is running. While Working, or NotResumable, closing is
    /// cancelled, so the form cannot close until the run finishes.
    /// </summary>
    private void form_Closing(object sender, FormClosingEventArgs e) {
        if (_state == SearchForAllStateMachineState.Idle || _state == SearchForAllStateMachineState.RestorableAfterWork || _state == SearchForAllStateMachineState.RestorableAfterFilterClearing) {
            saveHistory();
        } else {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// _listFilled is set even when startFiltering returned early because a run was busy or the
    /// control was stopping.
    /// </summary>
    private void ensureListFilled() {
        if (_listFilled) return;

        startFiltering();
        _listFilled = true;
    }

    /// <summary>
    /// Adds the case of every currently checked row to the bag, not only newly checked ones, and
    /// removes the cases of the unchecked rows. Cases checked under an earlier filter stay in the
    /// bag.
    /// </summary>
    private void selection_SelectionChanged(object sender, CheckMarkSelectionChangedEventArgs e) {
        _selection.GetSelectedRows().Cast<DataRowView>().ForEach(delegate(DataRowView row) {
            var testCase = (TestCase)row["TestCase"];
            _selectedItemBag.Add(testCase);
        });

        e.RemovedRows.ForEach(delegate(object rawRow) {
            var testCase = (TestCase)((DataRowView)rawRow)["TestCase"];
            _selectedItemBag.Remove(testCase);
        });

        UpdateUI();
        notifySelectionChanged();
    }

    /// <summary>
    /// Re-checks rows of the current table whose case ID matches a bagged case. Each row scans the
    /// whole bag, so cost grows with rows times bag size. The flag keeps this programmatic change
    /// from raising SelectionChanged.
    /// </summary>
    private void applySelectionBackToGrid() {
        var lastIgnoreSelectionChanged = _ignoreSelectionChanged;
        _ignoreSelectionChanged = true;
        try {
            if (_selectedItemBag.Count > 0) {
                var rowHandles = new List<object>();
                // Indexes 0 to DataRowCount - 1 are used as row handles; the view's rows
                // themselves are collected, not the handles.
                for (var tableRowIndex = 0; tableRowIndex < testCasesGridView.DataRowCount; tableRowIndex += 1) {
                    DataRowView row = (DataRowView)testCasesGridView.GetRow(tableRowIndex);
                    var testCase = (TestCase)row["TestCase"];
                    if ((testCase != null) && _selectedItemBag.Any(tc => (tc.ID == testCase.ID))) {
                        rowHandles.Add(row);
                    }
                }

                _selection.AddRange(testCasesGridView, rowHandles.ToArray());
            }
        } finally {
            _ignoreSelectionChanged = lastIgnoreSelectionChanged;
        }
    }

    private void buttonSelectAll_Click(object sender, EventArgs e) {
        _selection.SelectAll(testCasesGridView);
        UpdateUI();
        updateCountLabel();
    }

    private void buttonSelectNone_Click(object sender, EventArgs e) {
        _selection.ClearSelection(testCasesGridView);
        UpdateUI();
        updateCountLabel();
    }

    /// <summary>
    /// Clears the bag first, including cases hidden by the current filter, then the visible checks.
    /// Handled stops any link navigation.
    /// </summary>
    private void clearLink_OpenLink(object sender, OpenLinkEventArgs e) {
        e.Handled = true;
        _selectedItemBag.Clear();
        _selection.ClearSelection(testCasesGridView);
        updateCountLabel();
    }

    // Extension point overrides:
    protected virtual TestCaseCollection ReadFilteredCases(string text, int maximum, BackgroundWorker worker) {
        // Runs on the worker thread from doFilter. The worker is passed as a cancelable, so
        // CancelAsync can stop a long search.
        return MainHost.Current.CurrentProject.TestCaseManager.GetTestCasesDeepFlatByFilter(text, maximum, false, 0, worker.ToCancelable());
    }

    protected virtual bool ReadRequireReviewedCases() {
        ProjectReviewSettings reviewSettings = MainHost.Current.CurrentProject.Settings.ReviewSettings;
        // Reviewed cases are required only when review settings exist, review is enabled and use
        // of unreviewed items is not allowed; missing settings give false.
        return ((reviewSettings != null) && reviewSettings.EnableReview && !reviewSettings.AllowUsageOfUnreviewedItems);
    }

    protected virtual bool CanViewCase(TestCase testCase) {
        // Called once per fetched case, creating a new controller each time.
        return new TestCaseTreeController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).CanViewTestCase(testCase);
    }

    protected virtual AttributeStyle ReadDefaultAttributeStyle() {
        return MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCase);
    }

    protected virtual AttributeStyleField[] ReadDisplayableFields(AttributeStyle style) {
        // A missing style gives an empty array, so the table then has only the fixed columns.
        return style?.ListDisplayableFields.ToArray() ?? [];
    }

    protected virtual Attribute ReadCaseAttribute(TestCase testCase, AttributeStyleField field) {
        return testCase.GetAttribute(field);
    }

    protected virtual string ReadCaseParentPath(TestCase testCase) {
        return testCase.VisualParentPath;
    }

    protected virtual string ReadCaseCreatorName(TestCase testCase) {
        return testCase.UserCreated.NameIntelli;
    }

    protected virtual string ReadCaseModifierName(TestCase testCase) {
        return testCase.UserModified.NameIntelli;
    }

    protected virtual TestUnit ReadParentUnit(TestCase testCase) {
        return testCase.TestUnit;
    }

    protected virtual ITree<TestUnitOrCaseOrVariantHolder> BuildSelectedHierarchy(TestCase[] cases) {
        return TestUnitController.BuildTreeFromFlatTestCases(cases);
    }

    protected virtual void OpenAttributeUrl(string url) {
        MainHost.Current.ShellExecute(url);
    }

    /// <summary>
    /// Maps _state to control states; a state outside the handled values throws ArgumentException.
    /// </summary>
    public override void UpdateUI() {
        if (_stopping || IsDisposed) return;

	    base.UpdateUI();

        switch (_state) {
        case SearchForAllStateMachineState.Idle:
        case SearchForAllStateMachineState.RestorableAfterWork:
        case SearchForAllStateMachineState.RestorableAfterFilterClearing:
            // init and results are showing stuff
            filterComboBox.Enabled = true;
            fillProgressBar.Visible = false;
            keepTreeStructureCheckEdit.Visible = true;
            keepTreeStructureCheckEdit.Enabled = true;
            clearLink.Enabled = true;
            // Select All needs at least one unchecked row: 3 of 5 checked enables it, 5 of 5
            // disables it.
            buttonSelectAll.Enabled = _selection != null && testCasesGridView.DataRowCount > 0 && _selection.SelectedCount < testCasesGridView.DataRowCount;
            buttonSelectNone.Enabled = _selection != null && _selection.SelectedCount > 0;

            break;

        case SearchForAllStateMachineState.Working:
            // working on the task
            filterComboBox.Enabled = false;
            fillProgressBar.Visible = true;
            keepTreeStructureCheckEdit.Visible = false;
            keepTreeStructureCheckEdit.Enabled = false;
            clearLink.Enabled = false;
            buttonSelectAll.Enabled = false;
            buttonSelectNone.Enabled = false;

            break;

        case SearchForAllStateMachineState.NotResumable:
            // some really-not-resumable condition
            filterComboBox.Enabled = false;
            fillProgressBar.Visible = false;
            keepTreeStructureCheckEdit.Visible = true;
            keepTreeStructureCheckEdit.Enabled = false;
            buttonSelectAll.Enabled = false;
            buttonSelectNone.Enabled = false;
            clearLink.Enabled = false;

            break;

        default:
            throw new ArgumentException($"Unknown state '{_state}'.");
        }

        // The clear button shows only when the filter holds non-whitespace text.
        filterComboBox.Properties.Buttons[0].Visible = filterComboBox.Text.Trim().Length > 0;

        updateCountLabel();
    }

    private void notifySelectionChanged() {
        if (_ignoreSelectionChanged) {
            return;
        }

        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Both the count text and the clear link follow the bag, so they include checks hidden by the
    /// current filter; changing the link's visibility re-measures the status row.
    /// </summary>
    private void updateCountLabel() {
        countLabel.Text = String.Format(Resources.SR_TestSuitSelectFilterControl_refill_TestCases, _selectedItemBag.Count);
        clearLink.Visible = (_selectedItemBag.Count > 0);
    }

    /// <summary>
    /// Creates seven fixed columns, one of which holds the TestCase object so the selection code
    /// can map rows back to cases, then one column per field typed by its .NET type. A field name
    /// matching an existing column makes DataTable throw; the table is then disposed and the
    /// exception rethrown.
    /// </summary>
    private DataTable createTableStructure(AttributeStyleField[] fields) {
        var table = new DataTable("test-cases");
        try {
            table.Columns.Add("Title", typeof(string));
            table.Columns.Add("Path", typeof(string));
            table.Columns.Add("DateCreated", typeof(DateTime));
            table.Columns.Add("UserCreated", typeof(string));
            table.Columns.Add("DateModified", typeof(DateTime));
            table.Columns.Add("UserModified", typeof(string));
            table.Columns.Add("TestCase", typeof(object));
            foreach (AttributeStyleField field in fields) {
                table.Columns.Add(field.Name, field.FieldInfo.NetType);
            }

            return table;
        } catch {
            table.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Fills one row. The name columns come from the overridable readers, and each attribute value
    /// goes into the column named after its field.
    /// </summary>
    private void addToTable(DataTable table, TestCase testCase, AttributeStyleField[] fields) {
        DataRow row = table.NewRow();

        row["Title"] = testCase.TitleIntelligent;
        row["Path"] = ReadCaseParentPath(testCase);

        row["DateCreated"] = testCase.DateCreated;
        row["UserCreated"] = ReadCaseCreatorName(testCase);

        row["DateModified"] = testCase.DateModified;
        row["UserModified"] = ReadCaseModifierName(testCase);

        row["TestCase"] = testCase;

        foreach (AttributeStyleField field in fields) {
            Attribute attribute = ReadCaseAttribute(testCase, field);
            // ?? binds tighter than ?:, so both an empty attribute and a null value are stored as
            // DBNull.Value.
            row[field.Name] = attribute.IsNullOrEmpty() ? DBNull.Value : (object)attribute.Value ?? DBNull.Value;
        }

        table.Rows.Add(row);
    }

    /// <summary>
    /// The owning form can change whenever the control is reparented, so the closing hook is moved
    /// here.
    /// </summary>
    protected override void OnParentChanged(EventArgs e) {
	    base.OnParentChanged(e);
	    if (DesignModeHelper.IsDesignMode || _stopping) return;
	    AttachListHost();
    }

    /// <summary>
    /// Moves the FormClosing hook from the previously attached form to the current one. It does
    /// nothing if the form is unchanged, and holds no hook while the control has no form.
    /// </summary>
    private void AttachListHost() {
	    if (_stopping || IsDisposed) return;
	    Form form = FindForm();
	    if (ReferenceEquals(form, _attachedForm)) return;
	    if (_attachedForm != null) {
		    _attachedForm.FormClosing -= form_Closing;
	    }
	    _attachedForm = form;
	    if (_attachedForm != null) {
		    _attachedForm.FormClosing += form_Closing;
	    }
    }

    /// <summary>
    /// Safe to call more than once. _stopping is set first so a completion that arrives later drops
    /// its result and disposes its table. The grid is unbound before the current table is disposed.
    /// </summary>
    private void StopListWorker() {
	    if (_stopping) return;
	    _stopping = true;
	    filterStartTimer?.Stop();
	    if (fillBackgroundWorker is { IsBusy: true }) {
		    fillBackgroundWorker.CancelAsync();
	    }
	    if (_attachedForm != null) {
		    _attachedForm.FormClosing -= form_Closing;
		    _attachedForm = null;
	    }
	    _selection.SelectionChanged -= selection_SelectionChanged;
	    _selection.Detach();
	    testCasesGridControl.DataSource = null;
	    _table?.Dispose();
	    _table = null;
    }
}
