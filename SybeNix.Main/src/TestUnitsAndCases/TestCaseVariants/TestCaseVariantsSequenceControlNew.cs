/*
 * Shows every distinct test case variant of the current project as a row in a checkbox-select
 * grid, with one text column per test variant, and lets the user pick rows with the checkboxes or
 * the Select All and Select None buttons. Rows come from VariantsSequenceHelper.MakeTable, fed by
 * the virtual Read and Resolve methods, and the same ReadCaseVariantValues turns selected rows
 * back into value collections. A selection can be assigned through SelectedVariantValues before
 * the grid is filled; it is kept in _requestedSelection and applied when InitiallyFillLists runs
 * from the Load handler. CheckChanged is raised after a fill, after each user selection change,
 * and after an assignment that changes the selected rows.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using System.ComponentModel;
using System.Data;

namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using System;
using DevExpress.Data;
using DevExpress.XtraEditors;

public partial class TestCaseVariantsSequenceControlNew : ExtendedUserControlBase
{
    IContainer components;
    TablePanel variantSequenceTablePanel;
    MySimpleButton buttonSelectNone;
    MySimpleButton buttonSelectAll;
    MyGridControl variantsGridControl;
    MyGridView variantsGridView;
    /// <summary>
    /// Becomes true once the grid holds data; until then SelectedVariantValues reads and writes
    /// only the requested selection.
    /// </summary>
    bool _isLoaded = false;
    /// <summary>
    /// True while the code itself changes the selection, so variantsGridView_SelectionChanged
    /// neither overwrites the requested selection nor raises CheckChanged for each row touched.
    /// </summary>
    bool _updatingVariantSelection;
    /// <summary>
    /// Tells a requested null selection apart from no request at all; the setter and user selection
    /// changes both set it.
    /// </summary>
    bool _hasRequestedSelection;
    TestCaseVariantValueCollectionCollection _requestedSelection;

    public TestCaseVariantsSequenceControlNew()
    {
        InitializeComponent();
        // Runs after the designer code so the grid and buttons already exist when they are placed
        // into the table layout.
        InitializeVariantSequenceLayout();
    }

    public override void UpdateUI()
    {
        base.UpdateUI();

        // UI state
        buttonSelectAll.Enabled = variantsGridView.DataRowCount > 0 && variantsGridView.SelectedRowsCount < variantsGridView.DataRowCount;
        // Example: with 5 rows and 3 selected both buttons are enabled; with all 5 selected only
        // Select None is; with no rows both are disabled.
        buttonSelectNone.Enabled = variantsGridView.DataRowCount > 0 && variantsGridView.SelectedRowsCount > 0;
    }

    public override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        // Taken before the grid is rebuilt so it can be reapplied; without an earlier request it
        // is null, and SelectVariantValues then leaves every row unselected.
        TestCaseVariantValueCollectionCollection selectionToRestore = _hasRequestedSelection ? _requestedSelection : null;
        var dataTable = VariantsSequenceHelper.MakeTable(
            ReadCaseVariants(),
            ReadVariants(),
            ReadCaseVariantValues,
            ResolveCaseVariantValue);

        // The guard and the Begin/End pair turn the data-source swap and the restore into one
        // batch, so the user-change handler does not run on half-applied state.
        _updatingVariantSelection = true;
        variantsGridView.BeginSelection();
        try
        {
            variantsGridControl.DataSource = dataTable;
            VariantsSequenceHelper.PrepareColumns(variantsGridView);
            // Set here so that from now on SelectedVariantValues reads the grid instead of the
            // stored request.
            _isLoaded = true;
            SelectVariantValues(selectionToRestore);
        }
        finally
        {
            variantsGridView.EndSelection();
            _updatingVariantSelection = false;
        }

        UpdateUI();
        // Raised unconditionally, even when the restored selection matches the previous one.
        CheckChanged?.Invoke(this, EventArgs.Empty);
    }

    private void TestCaseVariantsSequenceControlNew_Load(object sender, EventArgs e)
    {
        if (!DesignModeHelper.IsDesignMode)
        {
            // Important so ui looks initiallly good, but only after actually
            // filling form, i.e. after connection to backend is done.
            // So do not call this via constructor
            InitiallyFillLists();
            UpdateUI();

            var form = FindForm();
            if (form != null)
            {
                form.FormClosing += form_FormClosing;
            }

            _isLoaded = true;
        }
    }

    private void form_FormClosing(object sender, FormClosingEventArgs e)
    {
    }

    private void buttonSelectAll_Click(object sender, EventArgs e)
    {
        // Triggers SelectionChanged, which stores the new selection, updates the buttons and
        // raises CheckChanged.
        variantsGridView.SelectAll();
    }

    private void buttonSelectNone_Click(object sender, EventArgs e)
    {
        variantsGridView.ClearSelection();
    }

    public event EventHandler CheckChanged;

    private void variantsGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
        if (_updatingVariantSelection)
        {
            return;
        }

        // A user change becomes the requested selection so a later InitiallyFillLists reapplies
        // it; when every row is selected, null is stored instead of the list.
        _hasRequestedSelection = true;
        _requestedSelection =
            variantsGridView.DataRowCount > 0 && variantsGridView.SelectedRowsCount == variantsGridView.DataRowCount
                ? null
                : SelectedVariantValues;
        UpdateUI();
        CheckChanged?.Invoke(this, EventArgs.Empty);
    }

    private void variantsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
        UpdateUI();
    }

    private void assignedVariantsGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
    {
        // A handle without a data row yields null and keeps the default style.
        var row = (DataRowView)variantsGridView.GetRow(e.RowHandle);
        if (row == null)
        {
            return;
        }

        // A row without a model is skipped by the null-conditional check; only rows whose variant
        // is marked primary turn bold.
        var model = VariantsSequenceHelper.GetModel(row.Row);
        if (model?.IsPrimary == true)
        {
            e.Appearance.FontStyleDelta = FontStyle.Bold;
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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(TestCaseVariantsSequenceControlNew));
        buttonSelectNone = new MySimpleButton();
        buttonSelectAll = new MySimpleButton();
        variantsGridControl = new MyGridControl();
        variantsGridView = new MyGridView();
        ((ISupportInitialize)(variantsGridControl)).BeginInit();
        ((ISupportInitialize)(variantsGridView)).BeginInit();
        SuspendLayout();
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
        // variantsGridControl
        // 
        resources.ApplyResources(variantsGridControl, "variantsGridControl");
        variantsGridControl.MainView = variantsGridView;
        variantsGridControl.Name = "variantsGridControl";
        variantsGridControl.ViewCollection.AddRange(new BaseView[] { variantsGridView });
        // 
        // variantsGridView
        // 
        resources.ApplyResources(variantsGridView, "variantsGridView");
        variantsGridView.FocusRectStyle = DrawFocusRectStyle.CellFocus;
        variantsGridView.GridControl = variantsGridControl;
        variantsGridView.Name = "variantsGridView";
        variantsGridView.OptionsBehavior.AllowIncrementalSearch = true;
        variantsGridView.OptionsBehavior.AutoExpandAllGroups = true;
        variantsGridView.OptionsBehavior.Editable = false;
        variantsGridView.OptionsCustomization.AllowFilter = false;
        variantsGridView.OptionsCustomization.AllowGroup = false;
        variantsGridView.OptionsCustomization.AllowSort = false;
        variantsGridView.OptionsDetail.EnableMasterViewMode = false;
        variantsGridView.OptionsMenu.EnableColumnMenu = false;
        variantsGridView.OptionsSelection.CheckBoxSelectorColumnWidth = 32;
        variantsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        variantsGridView.OptionsSelection.MultiSelect = true;
        variantsGridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;
        variantsGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
        variantsGridView.OptionsView.ShowGroupPanel = false;
        variantsGridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
        variantsGridView.OptionsView.ShowIndicator = false;
        variantsGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
        variantsGridView.RowCellStyle += assignedVariantsGridView_RowCellStyle;
        variantsGridView.SelectionChanged += variantsGridView_SelectionChanged;
        variantsGridView.FocusedRowChanged += variantsGridView_FocusedRowChanged;
        // 
        // TestCaseVariantsSequenceControlNew
        // 
        Appearance.Font = (Font)resources.GetObject("$this.Appearance.Font");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(variantsGridControl);
        Controls.Add(buttonSelectNone);
        Controls.Add(buttonSelectAll);
        Name = "TestCaseVariantsSequenceControlNew";
        resources.ApplyResources(this, "$this");
        Load += TestCaseVariantsSequenceControlNew_Load;
        ((ISupportInitialize)(variantsGridControl)).EndInit();
        ((ISupportInitialize)(variantsGridView)).EndInit();
        ResumeLayout(false);
    }

    private void InitializeVariantSequenceLayout()
    {
        // The grid fills the content area and the Select All/None buttons sit in a fixed row
        // beneath it.
        variantSequenceTablePanel = PresetLayout.Content(this, nameof(variantSequenceTablePanel));
        PresetLayout.Row(variantSequenceTablePanel, variantsGridControl, isFillRow: true, heightPercent: 8);
        PresetLayout.Row(
            variantSequenceTablePanel,
            PresetLayout.SelectionActions(
                "variantSequenceActions",
                buttonSelectAll,
                buttonSelectNone),
            isFillRow: false);

        // The checkbox column width of 32 is in logical units and is recomputed once the handle
        // exists and after each DPI change, e.g. 48 pixels at 144 DPI.
        HandleCreated += (_, _) => UpdateSelectionColumnWidthForDpi();
        DpiChangedAfterParent += (_, _) => UpdateSelectionColumnWidthForDpi();
        UpdateSelectionColumnWidthForDpi();
    }

    /// <summary>
    /// Hidden from the designer so it is neither shown in the property grid nor written into
    /// designer code.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TestCaseVariantValueCollectionCollection SelectedVariantValues 
    {
        get
        {
            // Before loading, this returns the request as stored, or null if none was made.
            if (!_isLoaded)
            {
                return _hasRequestedSelection ? _requestedSelection : null;
            }

            // One entry per selected row in selected-handle order; a row without a model yields a
            // null entry, which SelectVariantValues matches back to model-less rows.
            return new TestCaseVariantValueCollectionCollection(variantsGridView.GetSelectedRows()
                .Select(handle =>
                {
                    var model = VariantsSequenceHelper.GetModel(((DataRowView)variantsGridView.GetRow(handle)).Row);
                    return model != null
                        ? ReadCaseVariantValues(model)
                        : null;
                }));
        }
        set
        {
            // Stored even before loading so InitiallyFillLists can apply it later.
            _hasRequestedSelection = true;
            _requestedSelection = value == null
                ? null
                : new TestCaseVariantValueCollectionCollection(value);

            if (!_isLoaded)
            {
                return;
            }

            // Handles are compared before and after so CheckChanged fires only when the selected
            // rows differ; assigning the current selection again raises nothing.
            var previousSelection = variantsGridView.GetSelectedRows();
            _updatingVariantSelection = true;
            variantsGridView.BeginSelection();
            try
            {
                SelectVariantValues(_requestedSelection);
            }
            finally
            {
                variantsGridView.EndSelection();
                _updatingVariantSelection = false;
            }

            UpdateUI();
            if (!previousSelection.SequenceEqual(variantsGridView.GetSelectedRows()))
            {
                CheckChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    protected virtual TestCaseVariantCollection ReadCaseVariants()
    {
        // Override point for the rows; the default reads the current project's distinct test case
        // variants.
        return SybeNix.Main.AppHost.MainHost.Current.CurrentProject.TestCaseManager.GetAllDistinctTestCaseVariants();
    }

    /// <summary>
    /// Selects the rows whose variant values the selection holds; a null entry selects the rows
    /// without a model, a null selection none.
    /// </summary>
    private void SelectVariantValues(TestCaseVariantValueCollectionCollection selection)
    {
        // Cleared first so rows the selection does not match end up unselected.
        variantsGridView.ClearSelection();
        if (selection == null) return;
        // Visits data row handles 0 to DataRowCount-1 and selects each row whose values
        // selection.HasSameContent reports as contained.
        for (var handle = 0; handle < variantsGridView.DataRowCount; handle++)
        {
            var model = VariantsSequenceHelper.GetModel(((DataRowView)variantsGridView.GetRow(handle)).Row);
            if (selection.HasSameContent(model != null ? ReadCaseVariantValues(model) : null)) variantsGridView.SelectRow(handle);
        }
    }

    protected virtual TestVariantCollection ReadVariants()
    {
        return SybeNix.Main.AppHost.MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants();
    }

    /// <summary>
    /// These two are passed to MakeTable and also used to read selected rows, so an override
    /// changes both the shown cells and the selection matching.
    /// </summary>
    protected virtual TestCaseVariantValueCollection ReadCaseVariantValues(TestCaseVariant variant)
    {
        return variant.TestCaseVariantValues;
    }

    protected virtual TestVariantValue ResolveCaseVariantValue(TestCaseVariantValue value)
    {
        return value.TestVariantValue;
    }

    private void UpdateSelectionColumnWidthForDpi()
    {
        variantsGridView.OptionsSelection.CheckBoxSelectorColumnWidth = LogicalToDeviceUnits(32);
    }
}
