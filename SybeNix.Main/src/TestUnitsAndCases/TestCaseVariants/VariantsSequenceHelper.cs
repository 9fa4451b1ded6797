/*
 * Turns a sequence of test case variants into a DataTable for the sequence grid and prepares that
 * grid's columns. MakeTable adds one text column per test variant, then hidden columns for the
 * model object, its position in the input and an action, and fills one row per combination through
 * AddRow and updateRow. The value-reading delegates are stored on the table so updateRow can reach
 * them from a row alone. PrepareColumns works on the grid's generated columns, so it runs after
 * the table is bound; it hides the internal columns and sorts rows by position so they appear in
 * input order.
 */
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants;

public static class VariantsSequenceHelper
{
    /// <summary>
    /// Variant column names come from titles, so a variant titled like one of these internal names
    /// would make Columns.Add throw.
    /// </summary>
    const string ModelColumnName = "__model";

    const string OrderPositionColumnName = "__orderPosition";
    const string ActionColumnName = "__action";
    /// <summary>
    /// Key under which each column's ExtendedProperties holds its TestVariant; internal columns
    /// hold null there.
    /// </summary>
    const string ExtendedColumnPropertyTestCaseVariant = "__TestCaseVariant";

    /// <summary>
    /// Kept false so PrepareColumns hides the internal columns.
    /// </summary>
    static bool ShowInternalGridItems => false;

    public static TestCaseVariant GetModel(DataRow row)
    {
        // Yields null when the cell holds DBNull or an object of another type.
        return row[ModelColumnName] as TestCaseVariant;
    }

    /// <summary>
    /// Overload using the current project's test variants and the plain property reads as
    /// delegates.
    /// </summary>
    public static DataTable MakeTable(this IEnumerable<TestCaseVariant> combinations)
    {
        var project = MainHost.Current.CurrentProject;
        return MakeTable(
            combinations,
            project.TestVariantManager.GetAllTestVariants(),
            variant => variant.TestCaseVariantValues,
            value => value.TestVariantValue);
    }

    internal static DataTable MakeTable(
        IEnumerable<TestCaseVariant> combinations,
        IEnumerable<TestVariant> variants,
        Func<TestCaseVariant, TestCaseVariantValueCollection> readValues,
        Func<TestCaseVariantValue, TestVariantValue> resolveValue)
    {
        var result = new DataTable("VariantsSequence");
        // Stored on the table because updateRow only receives a row and reads the delegates back
        // through row.Table.
        result.ExtendedProperties["__readValues"] = readValues;
        result.ExtendedProperties["__resolveValue"] = resolveValue;

        foreach (var variant in variants)
        {
            // Name and caption are the variant title; two variants with equal titles make
            // Columns.Add throw a DuplicateNameException.
            var column = new DataColumn(variant.Title)
            {
                Caption = variant.Title
            };
            column.ExtendedProperties[ExtendedColumnPropertyTestCaseVariant] = variant;
            result.Columns.Add(column);
        }

        var modelColumn = new DataColumn(ModelColumnName, typeof(TestCaseVariant));
        modelColumn.ExtendedProperties[ExtendedColumnPropertyTestCaseVariant] = null;
        result.Columns.Add(modelColumn);

        var position = new DataColumn(OrderPositionColumnName, typeof(double));
        position.ExtendedProperties[ExtendedColumnPropertyTestCaseVariant] = null;
        result.Columns.Add(position);

        var action = new DataColumn(ActionColumnName, typeof(ActionToDo));
        action.ExtendedProperties[ExtendedColumnPropertyTestCaseVariant] = null;
        result.Columns.Add(action);

        // MoreLinq's Index pairs each combination with its zero-based position; three combinations
        // get positions 0, 1 and 2, and every row starts with ActionToDo.Nothing.
        IndexExtension.Index(combinations).ForEach(c =>
                    AddRow(result, c.Value, c.Key, ActionToDo.Nothing));

        return result;
    }

    private static void AddRow(DataTable table, TestCaseVariant combination, double orderPosition, ActionToDo action)
    {
        var newRow = table.NewRow();
        // The row is added before its cells are set, so updateRow already sees it attached to the
        // table.
        table.Rows.Add(newRow);
        updateRow(newRow, combination, orderPosition, action);
    }

    private static void updateRow(DataRow row, TestCaseVariant combination, double orderPosition, ActionToDo action)
    {
        foreach (DataColumn column in row.Table.Columns)
        {
            if (column.ColumnName == ModelColumnName)
            {
                // internal column
                row[column] = combination;
            }
            else if (column.ColumnName == OrderPositionColumnName)
            {
                row[column] = orderPosition;
            }
            else if (column.ColumnName == ActionColumnName)
            {
                row[column] = action;
            }
            else
            {
                // The cell shows the name of the first resolved value whose TestVariantID matches
                // this column's variant, or an en dash when none does; e.g. a combination with
                // values for two of three variants shows a dash in the third column.
                var variant = (TestVariant)column.ExtendedProperties[ExtendedColumnPropertyTestCaseVariant];
                var readValues = (Func<TestCaseVariant, TestCaseVariantValueCollection>)row.Table.ExtendedProperties["__readValues"];
                var resolveValue = (Func<TestCaseVariantValue, TestVariantValue>)row.Table.ExtendedProperties["__resolveValue"];
                var value = readValues(combination)
                    .Select(resolveValue)
                    .FirstOrDefault(v => v.TestVariantID == variant.ID);
                row[column] = value == null
                    ? "–" // breite strich siehe: https://unicode-table.com/de/2013/
                    : value.Name;
            }
        }
    }

    private static bool isInternalColumn(GridColumn column)
    {
        return
            column.FieldName == ModelColumnName ||
            column.FieldName == OrderPositionColumnName ||
            column.FieldName == ActionColumnName ||
            false;
    }

    public static void PrepareColumns(MyGridView gridView)
    {
        foreach (GridColumn column in gridView.Columns)
        {
            if (!ShowInternalGridItems && isInternalColumn(column))
            {
                column.Visible = false;
            }

            // Ascending sort on position shows rows in input order; user sorting is switched off
            // in the view options, so this order stays.
            if (column.FieldName == OrderPositionColumnName)
            {
                column.SortIndex = 0;
                column.SortOrder = ColumnSortOrder.Ascending;
            }
        }
    }
}
