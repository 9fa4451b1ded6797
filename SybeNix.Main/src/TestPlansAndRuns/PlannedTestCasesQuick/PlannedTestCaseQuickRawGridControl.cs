using System.Data;
using System.Linq;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestCasesQuick;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick;

/// <summary>
/// The quick rows of a planned test case's variant: one grid row per planned quick row, one column per input field of
/// the quick style, as the test case's quick grid shows them, then its result fields; edited input values go back into
/// the planned cells.
/// </summary>
public class PlannedTestCaseQuickRawGridControl : ExtendedUserControlBase
{
    private readonly GridControl _grid = new() { Dock = DockStyle.Fill, Name = "gridControl" };
    private readonly GridView _view = new();
    private PlannedTestCase _plannedTestCase;
    private PlannedTestCaseVariant _variant;

    public PlannedTestCaseQuickRawGridControl()
    {
        _grid.MainView = _view;
        _grid.ViewCollection.Add(_view);
        _view.OptionsView.ShowGroupPanel = false;
        _view.OptionsView.ShowIndicator = false;
        _view.OptionsView.RowAutoHeight = true;
        _view.OptionsCustomization.AllowSort = false;
        EmptyGridText.Attach(_view);
        Controls.Add(_grid);
    }

    public void Initialize(PlannedTestCase plannedTestCase, PlannedTestCaseVariant variant)
    {
        _plannedTestCase = plannedTestCase;
        _variant = variant;
    }

    /// <summary>
    /// Shows the quick rows of the variant (none without one).
    /// </summary>
    public void FillItemToControls()
    {
        var style = _plannedTestCase?.QuickStyle;
        var fields = style?.Fields.ToArray() ?? [];
        var table = new PlannedTestCaseResultItemsQuickDataSourceGenerator(style, _variant?.PlannedQuickRows).Generate(null);
        new TestCaseQuickGridColumnCreator(fields, Enabled).CreateColumns(table, _view);
        // The result fields beside them, read-only: a result is set in the result dialog ("Edit") or a run.
        foreach (var field in fields.Where(field => field.FieldMainType != QuickStyleFieldMainType.InputGeneric))
        {
            if (field.FieldMainType == QuickStyleFieldMainType.ResultAsCheckBox) QuickGridColumnRepositoryAdder.AddColumnCheckBox(field, _view, false);
            else QuickGridColumnRepositoryAdder.AddColumnTextBoxSingleLine(field, _view, false);
        }
        var previous = _grid.DataSource as DataTable;
        _grid.DataSource = table;
        previous?.Dispose();
        _view.OptionsBehavior.Editable = Enabled;
    }

    /// <summary>
    /// Writes the edited input values into the rows' planned cells.
    /// </summary>
    public void FillControlsToItem()
    {
        if (!Enabled || _grid.DataSource is not DataTable table) return;
        if (_view.ActiveEditor != null) _view.PostEditor();
        _view.UpdateCurrentRow();
        foreach (DataRow row in table.AsEnumerable().Where(row => row.RowState != DataRowState.Deleted))
        {
            if (row[PlannedTestCaseResultItemsQuickDataSourceGenerator.HiddenColumnName] is not PlannedTestCaseQuickRow quickRow) continue;
            var cells = quickRow.PlannedCells;
            foreach (DataColumn column in table.Columns)
            {
                if (column.ExtendedProperties[PlannedTestCaseResultItemsQuickDataSourceGenerator.ExtendedPropertiesInfoFieldName] is not QuickStyleField
                    { FieldMainType: QuickStyleFieldMainType.InputGeneric } field || cells.GetCellForStyleField(field) is not { } cell) continue;
                var value = DBHelper.ReadFieldString(row[column]);
                if (cell.ValueRaw == value) continue;
                cell.ValueRaw = value;
                cell.Value = field.FieldInfo.AllowMarkdown ? MarkdownToHtmlConverter.Convert(value) : value;
                cell.Store();
            }
        }
    }
}
