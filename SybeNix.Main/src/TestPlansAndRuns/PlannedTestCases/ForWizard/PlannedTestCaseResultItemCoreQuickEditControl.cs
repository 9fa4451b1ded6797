/*
 * Shows a quick test case's result item as a grid of its variant's planned quick rows, and writes
 * the edited results back. The owning edit control drives it through the interface notifications:
 * it registers itself, fills the grid from the item, commits pending edits and stores the rows. A
 * dirty flag follows cell edits between fills and stores.
 */
using System.Data;
using System.Linq;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick.ForWizard;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard;

/// <summary>
/// The result editor of a quick test case: one grid row per quick row of the planned variant, its result columns first,
/// each row's result stored as a detail of the result item.
/// </summary>
public class PlannedTestCaseResultItemCoreQuickEditControl : ExtendedUserControlBase, IPlannedTestCaseResultItemEditControl
{
    private readonly GridControl _grid = new() { Dock = DockStyle.Fill, Name = "quickResultsGridControl" };
    private readonly GridView _view = new();
    /// <summary>
    /// Set by NotifyCreated; the read-only, fill and store notifications dereference it, so that
    /// call must come before them.
    /// </summary>
    private PlannedTestCaseResultItemEditControl _owner;

    public PlannedTestCaseResultItemCoreQuickEditControl()
    {
        _grid.MainView = _view;
        _grid.ViewCollection.Add(_view);
        _view.OptionsView.ShowGroupPanel = false;
        _view.OptionsView.RowAutoHeight = true;
        // Any cell edit marks the result as changed; NotifyCoreLoad, a fill or a store clears the
        // flag again.
        _view.CellValueChanged += (_, _) => TestResultChanged = true;
        Controls.Add(_grid);
    }

    Control IPlannedTestCaseResultItemEditControl.Self => this;

    bool IPlannedTestCaseResultItemEditControl.IsQuick => true;

    public bool TestResultChanged { get; private set; }

    /// <summary>
    /// Whether any row has a value in a result column.
    /// </summary>
    bool IPlannedTestCaseResultItemEditControl.HasTestResultSelected =>
        _grid.DataSource is DataTable table && table.Columns.Cast<DataColumn>()
            .Where(column => column.ExtendedProperties[PlannedTestCaseResultItemsQuickDataSourceGenerator.ExtendedPropertiesInfoFieldName] is QuickStyleField { FieldMainType: not QuickStyleFieldMainType.InputGeneric })
            .Any(column => table.AsEnumerable().Any(row => row.RowState != DataRowState.Deleted && !string.IsNullOrWhiteSpace(Convert.ToString(row[column]))));

    void IPlannedTestCaseResultItemEditControl.NotifyCreated(PlannedTestCaseResultItemEditControl owner) => _owner = owner;

    void IPlannedTestCaseResultItemEditControl.NotifyCoreLoad() => TestResultChanged = false;

    void IPlannedTestCaseResultItemEditControl.NotifyBeforeRemove()
    {
    }

    /// <summary>
    /// Applies the owner's current read-only flag; each fill applies it again.
    /// </summary>
    void IPlannedTestCaseResultItemEditControl.NotifyReadOnlyChanged() => _view.OptionsBehavior.Editable = !_owner.IsReadOnly;

    void IPlannedTestCaseResultItemEditControl.NotifyClear()
    {
        var previous = _grid.DataSource as DataTable;
        // The grid is detached before the old table is disposed, so it never stays bound to a
        // disposed table; with no table, this only sets the source to null.
        _grid.DataSource = null;
        previous?.Dispose();
    }

    void IPlannedTestCaseResultItemEditControl.NotifyInitiallyFillLists()
    {
    }

    void IPlannedTestCaseResultItemEditControl.NotifyFillItemToControls()
    {
        var item = _owner.PlannedTestCaseResultItem;
        var style = item.PlannedTestCase.QuickStyle;
        var table = new PlannedTestCaseResultItemsQuickDataSourceGenerator(style, item.PlannedTestCaseVariant.PlannedQuickRows).Generate(null);
        var resultTitles = item.Project.TestResultManager.GetAllTestResults().Select(result => result.TitleIntelligent).ToList();
        new PlannedTestCaseResultItemQuickGridColumnCreator(style?.Fields ?? new QuickStyleFieldCollection(), true, resultTitles).CreateColumns(table, _view);
        ((IPlannedTestCaseResultItemEditControl)this).NotifyClear();
        _grid.DataSource = table;
        _view.OptionsBehavior.Editable = !_owner.IsReadOnly;
        // The reset comes after binding, so a fill never leaves the result marked as changed.
        TestResultChanged = false;
    }

    /// <summary>
    /// Pending cell edits reach the table.
    /// </summary>
    void IPlannedTestCaseResultItemEditControl.NotifyFillControlsToItem()
    {
        // Writes the open cell editor's value into the row and ends the row edit; NotifyStore
        // reads only the table, so edits that are not posted here would be missed.
        if (_view.ActiveEditor != null) _view.PostEditor();
        _view.UpdateCurrentRow();
    }

    /// <summary>
    /// Each row is stored as the result item's detail of its quick row, in the grid's order.
    /// </summary>
    void IPlannedTestCaseResultItemEditControl.NotifyStore()
    {
        // When read-only or before any fill, nothing is stored and the changed flag is left as it
        // is.
        if (_owner.IsReadOnly || _grid.DataSource is not DataTable table) return;
        var item = _owner.PlannedTestCaseResultItem;
        var storer = new PlannedTestCaseResultItemQuickRowStorer(item.PlannedTestCaseVariant, item);
        // Counts only rows that carry a quick row in the hidden column, so positions stay
        // contiguous: with rows A, B and C, and A deleted, B gets 0 and C gets 1.
        var index = 0;
        foreach (DataRow row in table.AsEnumerable().Where(row => row.RowState != DataRowState.Deleted))
        {
            if (row[PlannedTestCaseResultItemsQuickDataSourceGenerator.HiddenColumnName] is PlannedTestCaseQuickRow quickRow)
                storer.StoreRowToObject(quickRow, row, index++);
        }
        TestResultChanged = false;
    }
}
