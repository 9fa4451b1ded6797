/*
 * Turns assigned preset combinations into a DataTable for a grid. Each test variant becomes a
 * column showing the name of the value the combination holds for it, and three hidden columns keep
 * the model, an order position and a pending action. MakeTable stores the value resolver on the
 * table and each variant on its column, and UpdateRow reads both back to fill the cells.
 * PrepareColumns hides the hidden columns and sorts by order position, and OPHelper lets
 * reordering code write positions into a row.
 */
using System.Data;
using DevExpress.XtraGrid.Columns;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using MoreLinq;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.TestUnitsAndCases.TestCaseVariants;
using SybeNix.Runtime;

namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

public static class AssignedTestVariantPresetCombinationHelper
{
    /// <summary>
    /// Adapts one DataRow to VelbeLio.IOrderPosition, so order changes land in the row's
    /// order-position and action columns rather than in the model.
    /// </summary>
    private sealed class OPHelper : VelbeLio.IOrderPosition
    {
        private DataRow _row;
        public OPHelper(DataRow row)
        {
            _row = row;
        }

        /// <summary>
        /// The store information is ignored; storing only sets the row's action column to
        /// ActionToDo.Store.
        /// </summary>
        void VelbeLio.IOrderPosition.StoreOrderPosition(VelbeLio.OrderPositionStoreInformation storeInformation)
        {
            SetAction(_row, ActionToDo.Store);
        }

        int VelbeLio.IOrderPosition.OrderPosition
        {
            // The stored double is truncated to int, so 2.7 reads as 2; the setter writes the int
            // back as a double.
            get => (int)GetOrderPosition(_row);
            set => SetOrderPosition(_row, value);
        }
    }
    /// <summary>
    /// Variant columns are named by variant title, so these three column names are what mark a
    /// column as hidden.
    /// </summary>
    private const string ModelColumnName = "__model";
    private const string ValueResolverPropertyName = "__valueResolver";
    private const string OrderPositionColumnName = "__orderPosition";
    private const string ActionColumnName = "__action";
    private const string ExtendedColumnPropertyTestVariant = "__testVariant";

    public static bool ShowInternalGridItems => false;

    public static ActionToDo GetAction(DataRow row)
    {
        // The cell may hold the enum itself or an int; anything else, such as DBNull in an unset
        // cell, counts as ActionToDo.Nothing.
        var value = row[ActionColumnName];
        switch (value)
        {
            case ActionToDo action:
                return action;
            case int intValue:
                return (ActionToDo)intValue;
            default:
                return ActionToDo.Nothing;
        }
    }

    public static double GetOrderPosition(DataRow row)
    {
        // An unset cell holds DBNull, which is not a double, so it reads as 0.0.
        var value = row[OrderPositionColumnName];
        return value as double? ?? 0.0;
    }

    private static void SetOrderPosition(DataRow row, double orderPosition)
    {
        row[OrderPositionColumnName] = orderPosition;
    }

    public static void SetAction(DataRow row, ActionToDo action)
    {
        row[ActionColumnName] = action;
    }

    public static AssignedTestVariantPresetCombinationModel? GetModel(DataRow row) => row[ModelColumnName] as AssignedTestVariantPresetCombinationModel;

    public static DataTable MakeTable(this IEnumerable<AssignedTestVariantPresetCombinationModel> combinations)
    {
        // Requires a current project, whose variants become the columns, and resolves each preset
        // value through its TestVariantValue property.
        return MakeTable(combinations, MainHost.Current.CurrentProject!.TestVariantManager.GetAllTestVariants(), value => value.TestVariantValue);
    }

    internal static DataTable MakeTable(this IEnumerable<AssignedTestVariantPresetCombinationModel> combinations, IEnumerable<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariant> variants,
        Func<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPresetValue, Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantValue> resolveValue)
    {
        var table = new DataTable("AssignedCombinations");

        // The resolver is kept on the table so UpdateRow can reach it from any row, including rows
        // added later through AddRow.
        table.ExtendedProperties[ValueResolverPropertyName] = resolveValue;
        foreach (var variant in variants)
        {
            var col = new DataColumn(variant.Title) { Caption = variant.Title };
            col.ExtendedProperties[ExtendedColumnPropertyTestVariant] = variant;    //Store variant here
            table.Columns.Add(col);                  
        }

        var modelCol = new DataColumn(ModelColumnName, typeof(AssignedTestVariantPresetCombinationModel)) ;
        modelCol.ExtendedProperties[ExtendedColumnPropertyTestVariant] = null;
        table.Columns.Add(modelCol);

        var orderPositionCol = new DataColumn(OrderPositionColumnName, typeof(double));
        orderPositionCol.ExtendedProperties[ExtendedColumnPropertyTestVariant] = null;
        table.Columns.Add(orderPositionCol);

        var actionCol = new DataColumn(ActionColumnName, typeof(ActionToDo));
        actionCol.ExtendedProperties[ExtendedColumnPropertyTestVariant] = null;
        table.Columns.Add(actionCol);

        // Index pairs each combination with its zero-based position, so three combinations get
        // order positions 0, 1 and 2.
        combinations.Index().ForEach(c => {
            AddRow(table, c.Value, c.Key, ActionToDo.Nothing);
        });
        return table;
    }

    public static void AddRow(DataTable table, AssignedTestVariantPresetCombinationModel combination, double orderPosition, ActionToDo action)
    {
        var row = table.NewRow();
        table.Rows.Add(row);

        UpdateRow(row, combination, orderPosition, action);
    }

    private static void UpdateRow(DataRow row, AssignedTestVariantPresetCombinationModel combination, double orderPosition, ActionToDo action)
    {
        // Any column not named as a hidden one is treated as a variant column and must carry the
        // TestVariant stored by MakeTable.
        foreach (DataColumn column in row.Table.Columns)
        {
            if (column.ColumnName == ModelColumnName)
            {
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
                // Get variant from column
                var variant = (Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariant)column.ExtendedProperties[ExtendedColumnPropertyTestVariant]!;

                // Get the value resolver
                var resolver = (Func<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantPresetValue, Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants.TestVariantValue>)row.Table.ExtendedProperties[ValueResolverPropertyName]!;

                // Get my needed value
                var variantValue = combination.PresetValueCollection
                    .Select(resolver)
                    .FirstOrDefault(v => v.TestVariantID == variant.ID);

                // The first resolved value for this variant supplies the cell text; a combination
                // with no value for it shows a dash.
                row[column] = variantValue == null ? "–" : variantValue.Name;
            }
        }
    }

    private static bool isInternalColumn(GridColumn column)
    {
        return column.FieldName switch
        {
            ModelColumnName => true,
            OrderPositionColumnName => true,
            ActionColumnName => true,
            _ => false
        };
    }

    public static void PrepareColumns(MyGridView gridView)
    {
        foreach (GridColumn column in gridView.Columns)
        {
            // ShowInternalGridItems is false, so the model, order-position and action columns stay
            // hidden.
            if (!ShowInternalGridItems && isInternalColumn(column))
            {
                column.Visible = false;
            }

            if (column.FieldName == OrderPositionColumnName)
            {
                // Sort index 0 makes the order position the primary ascending sort, so rows appear
                // in stored order even though the column is hidden.
                column.SortIndex = 0;
                column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            }          
        }
    }

    public static IOrderPosition MakeIOrderPositionFromRow(object rowObject)
    {
        // The row object must be a DataRowView; any other type makes the cast throw.
        DataRowView drv = (DataRowView)rowObject;
        return new OPHelper(drv.Row);
    }
}
