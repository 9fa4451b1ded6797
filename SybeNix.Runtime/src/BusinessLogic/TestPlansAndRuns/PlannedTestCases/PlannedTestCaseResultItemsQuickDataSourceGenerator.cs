/*
 * Builds a DataTable from a list of style fields and a collection of planned test case rows, one
 * column per field and one row per entry. Columns are added first (fields that are not generic
 * inputs, then the generic input fields, then an optional hidden column), and doFillRow fills each
 * row by walking those columns. The row-reading delegate supplies the planned cells, result item
 * and result cells for a row. Generic input columns read planned cells, while all other columns
 * read result cells; a missing cell or result item falls back to the field's default value. Null
 * values are stored as DBNull.
 */
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public sealed class PlannedTestCaseResultItemsQuickDataSourceGenerator
{
    /// <summary>
    /// The data doFillRow needs for one row: planned cells for generic input columns, the result
    /// item to pick between default and stored values, and result cells for the other columns; any
    /// of them may be null.
    /// </summary>
    public sealed record RowValues(
        PlannedTestCaseQuickCellCollection? PlannedCells,
        PlannedTestCaseResultItemDetail? ResultItem,
        PlannedTestCaseResultItemDetailCellCollection? ResultCells);

    /// <summary>
    /// UserReadableValues makes every field column typed object and turns off conversion, so values
    /// are formatted for display instead of converted to the field's type.
    /// </summary>
    public class GenerationInfo
    {
        public bool UserReadableValues { get; set; }

        public bool AddHiddenInfo { get; set; } = true;
    }

    /// <summary>
    /// A delegate, so the QuickStyle constructor re-reads quickStyle.Fields on each call; a null
    /// style gives an empty collection and so no field columns.
    /// </summary>
    private readonly Func<IEnumerable<QuickStyleField>> _readFields;
    private readonly PlannedTestCaseQuickRowCollection? quickRows;
    private readonly Func<PlannedTestCaseQuickRow, RowValues> _readRowValues;

    /// <summary>
    /// Key under which each field column keeps its QuickStyleField in ExtendedProperties, read back
    /// in doFillRow.
    /// </summary>
    public const string ExtendedPropertiesInfoFieldName = "F";

    /// <summary>
    /// Name of the column that carries the source PlannedTestCaseQuickRow object itself.
    /// </summary>
    public const string HiddenColumnName = "_ZT_HIDDEN_COLUMN";

    public PlannedTestCaseResultItemsQuickDataSourceGenerator(QuickStyle quickStyle, PlannedTestCaseQuickRowCollection? quickRows)
    {
        _readFields = () => quickStyle?.Fields ?? new QuickStyleFieldCollection();
        this.quickRows = quickRows;
        _readRowValues = ReadProjectRowValues;
    }

    /// <summary>
    /// Fields and reader must be non-null; null rows are allowed and produce a table with columns
    /// but no rows.
    /// </summary>
    public PlannedTestCaseResultItemsQuickDataSourceGenerator(IEnumerable<QuickStyleField> fields, PlannedTestCaseQuickRowCollection? rows, Func<PlannedTestCaseQuickRow, RowValues> readRowValues)
    {
        ArgumentNullException.ThrowIfNull(fields);
        ArgumentNullException.ThrowIfNull(readRowValues);

        _readFields = () => fields;
        quickRows = rows;
        _readRowValues = readRowValues;
    }

    /// <summary>
    /// Loads cells before reading them; if the row has no detail result item, both ResultItem and
    /// ResultCells come back null.
    /// </summary>
    private static RowValues ReadProjectRowValues(PlannedTestCaseQuickRow quickRow)
    {
        quickRow.EnsureCells();

        var plannedCells = quickRow.PlannedCells;
        var resultItem = quickRow.DetailResultItem;
        resultItem?.EnsureCells();

        return new RowValues(plannedCells, resultItem, resultItem?.Cells);
    }

    /// <summary>
    /// A null info means defaults: converted values plus the hidden column. Columns must exist
    /// before rows, because doFillRow iterates the table's columns to decide what to write. On any
    /// failure the table is disposed and the exception rethrown, so callers only ever own a
    /// completed table.
    /// </summary>
    public DataTable Generate(GenerationInfo? generationInfo)
    {
        if (generationInfo == null)
            generationInfo = new();

        var table = new DataTable("PlannedTestCaseQuick");

        try
        {
            generateColumns(table, generationInfo);
            generateRows(table, generationInfo);
            return table;
        }
        catch (Exception)
        {
            table.Dispose();
            throw;
        }
    }

    private void generateColumns(DataTable table, GenerationInfo generationInfo)
    {
        // data filters first, otherwise we will see the quick input field next to some others ...
        foreach (var field in _readFields().Where(field => field.FieldMainType != QuickStyleFieldMainType.InputGeneric))
            table.Columns.Add(createColumn(field, generationInfo));

        foreach (var field in _readFields().Where(field => field.FieldMainType == QuickStyleFieldMainType.InputGeneric))
            table.Columns.Add(createColumn(field, generationInfo));

        // The hidden column comes last and is typed object because it stores the whole row object.
        if (generationInfo.AddHiddenInfo)
        {
            var column = new DataColumn(HiddenColumnName, typeof(object)) { Caption = HiddenColumnName };
            table.Columns.Add(column);
        }
    }

    private static DataColumn createColumn(QuickStyleField field, GenerationInfo generationInfo)
    {
        // Name and caption both come from field.Name, so two fields with the same name make
        // Columns.Add throw a DuplicateNameException.
        DataColumn column = new(field.Name, generationInfo.UserReadableValues ? typeof(object) : field.GetNetTypeIntelligent())
        {
            Caption = field.Name,
            ExtendedProperties = { [ExtendedPropertiesInfoFieldName] = field }
        };

        return column;
    }

    private void generateRows(DataTable table, GenerationInfo generationInfo)
    {
        // A null or empty collection skips row creation entirely.
        if (quickRows?.Count > 0)
        {
            foreach (var quickRow in quickRows)
            {
                var row = table.NewRow();
                doFillRow(row, quickRow, generationInfo);
                table.Rows.Add(row);
            }
        }
    }

    private void doFillRow(DataRow row, PlannedTestCaseQuickRow quickRow, GenerationInfo generationInfo)
    {
        // Reads the row's values once, then reuses them for every column.
        var (list, item, resultCells) = _readRowValues(quickRow);

        foreach (DataColumn column in row.Table!.Columns)
        {
            if (column.ColumnName == HiddenColumnName)
            {
                // The hidden column receives the quick row object, not a field value.
                row[column] = fixNull(quickRow);
                continue;
            }

            // Every column other than the hidden one was created by createColumn, so the field is
            // always present in its extended properties.
            var field = (QuickStyleField)column.ExtendedProperties[ExtendedPropertiesInfoFieldName]!;

            if (field?.FieldMainType == QuickStyleFieldMainType.InputGeneric)
            {
                // Generic input values are formatted with markdown and outside editing mode,
                // unlike the other columns below.
                ConvertFormFormatInformation callee = new()
                {
                    AllowMarkdown = true,
                    Convert = !generationInfo.UserReadableValues,
                    IsDuringEditing = false
                };

                // Assumes PlannedCells is non-null whenever the table has a generic input column.
                var listField = list!.GetCellForStyleField(field);

                if (listField == null)
                {
                    row[column] = fixNull(field.ConvertOrFormatValue(field.FieldInfo.DefaultValueExpanded, callee));
                }
                else
                {
                    row[column] = fixNull(field.ConvertOrFormatValue(listField.Value, callee));
                }

                continue;
            }

            // Non-input columns are converted without markdown and in editing mode.
            ConvertFormFormatInformation callee2 = new()
            {
                AllowMarkdown = false,
                Convert = !generationInfo.UserReadableValues,
                IsDuringEditing = true
            };

            // Without a result item, every non-input column gets the field's expanded default
            // value.
            if (item == null)
            {
                row[column] = fixNull(field?.ConvertOrFormatValue(field.FieldInfo.DefaultValueExpanded, callee2));
                continue;
            }

            var resultItemField = resultCells?.GetCellForStyleField(field);

            if (resultItemField == null)
            {
                row[column] = fixNull(field?.ConvertOrFormatValue(field.FieldInfo.DefaultValueExpanded, callee2));
                continue;
            }

            // Result cells supply ValueRaw, whereas planned cells above supply Value.
            row[column] = fixNull(field?.ConvertOrFormatValue(resultItemField.ValueRaw, callee2));
        }
    }

    /// <summary>
    /// Maps null to DBNull.Value, the DataTable representation of a missing value.
    /// </summary>
    private static object fixNull(object? o) => o ?? DBNull.Value;
}
