/*
 * Builds and reads a DataTable that shows test case variant combinations in a grid, one row per
 * combination. MakeTable creates one text column per test variant plus three internal columns
 * holding the combination object, its order position and a pending action, and it stores the value
 * resolver on the table. AddRow and UpdateRow then fill every column from a combination. The Get
 * and Set helpers read and write the internal columns of a row, PrepareColumns hides those columns
 * and sorts by order position, and OPHelper exposes a row's order position through IOrderPosition.
 */
using System;
using System.Data;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using MoreLinq.Extensions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using VelbeLio;

namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants
{
    public static class AssignedTestCaseVariantCombinationHelper
    {
        #region Constants

        /// <summary>
        /// The double-underscore names keep the internal columns apart from the variant columns,
        /// whose names are variant titles.
        /// </summary>
        const string ModelColumnName = "__model";
        const string ValueResolverPropertyName = "__valueResolver";

        internal const string OrderPositionColumnName = "__orderPosition";
        const string ActionColumnName = "__action";

        const string ExtendedColumnPropertyTestVariant = "__testVariant";

        #endregion Constants

        /// <summary>
        /// Always false, so PrepareColumns hides every internal column.
        /// </summary>
        public static bool ShowInternalGridItems
        {
            get { return false; }
        }

        /// <summary>
        /// The value may be the boxed enum or a plain int. DBNull, or anything else, falls back to
        /// ActionToDo.Nothing.
        /// </summary>
        public static ActionToDo GetAction(DataRow row)
        {
            var value = row[ActionColumnName];
            if (value is ActionToDo)
            {
                return (ActionToDo)value;
            }
            else if (value is int)
            {
                return (ActionToDo)(int)value;
            }

            return ActionToDo.Nothing;
        }

        /// <summary>
        /// Returns 0 when the cell holds DBNull or any non-double value.
        /// </summary>
        public static double GetOrderPosition(DataRow row)
        {
            var value = row[OrderPositionColumnName];
            if (value is double)
            {
                return (double)value;
            }

            return 0;
        }

        public static void SetOrderPosition(DataRow row, double orderPosition)
        {
            row[OrderPositionColumnName] = orderPosition;
        }

        public static void SetAction(DataRow row, ActionToDo action)
        {
            row[ActionColumnName] = action;
        }

        public static TestCaseVariantValueCollection GetModel(DataRow row)
        {
            return row[ModelColumnName] as TestCaseVariantValueCollection;
        }

        public static void SetModel(DataRow row, TestCaseVariantValueCollection model)
        {
            row[ModelColumnName] = model;
        }

        /// <summary>
        /// Uses every test variant of the current project and resolves each value through its
        /// TestVariantValue property.
        /// </summary>
        public static System.Data.DataTable MakeTable(this System.Collections.Generic.IEnumerable<TestCaseVariantValueCollection> combinations)
        {
            return MakeTable(combinations
                                , AppHost.MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants()
                                , value => value.TestVariantValue);
        }

        /// <summary>
        /// The value columns come first, one per variant, named and captioned by the variant title.
        /// A title that is already a column name makes Columns.Add throw. The internal columns
        /// follow.
        /// </summary>
        internal static System.Data.DataTable MakeTable(this System.Collections.Generic.IEnumerable<TestCaseVariantValueCollection> combinations
                                                        , System.Collections.Generic.IEnumerable<TestVariant> variants
                                                        , Func<TestCaseVariantValue, TestVariantValue> resolveValue)
        {
            var table = new System.Data.DataTable("AssignedCombinations");

            // The resolver is kept on the table so that UpdateRow can map values later from just a
            // DataRow, without being passed the resolver again.
            table.ExtendedProperties[ValueResolverPropertyName] = resolveValue;

            foreach (var variant in variants)
            {
                var c = new System.Data.DataColumn(variant.Title) { Caption = variant.Title };
                c.ExtendedProperties[ExtendedColumnPropertyTestVariant] = variant;
                table.Columns.Add(c);
            }

            {
                var c = new System.Data.DataColumn(ModelColumnName, typeof(TestCaseVariantValueCollection));
                // A null variant marks the column as internal.
                c.ExtendedProperties[ExtendedColumnPropertyTestVariant] = null;
                table.Columns.Add(c);
            }

            {
                var c = new System.Data.DataColumn(OrderPositionColumnName, typeof(double));
                c.ExtendedProperties[ExtendedColumnPropertyTestVariant] = null;
                table.Columns.Add(c);
            }

            {
                var c = new System.Data.DataColumn(ActionColumnName, typeof(ActionToDo));
                c.ExtendedProperties[ExtendedColumnPropertyTestVariant] = null;
                table.Columns.Add(c);
            }

            // Index pairs each combination with its zero-based position, so the three combinations
            // get order positions 0, 1 and 2.
            combinations.Index().ForEach(c =>
            {
                AddRow(table, c.Value, c.Key, ActionToDo.Nothing);
            });

            return table;
        }

        public static void AddRow(System.Data.DataTable table, TestCaseVariantValueCollection combination, double orderPosition, ActionToDo action)
        {
            // The row is added to the table before it is filled, so UpdateRow writes into a row
            // that is already in the table.
            var row = table.NewRow();
            table.Rows.Add(row);

            UpdateRow(row, combination, orderPosition, action);
        }

        public static void UpdateRow(DataRow row, TestCaseVariantValueCollection combination, double orderPosition, ActionToDo action)
        {
            // Every column that is not internal is treated as a variant column, so its extended
            // property must hold a TestVariant.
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
                    var variant = (TestVariant)column.ExtendedProperties[ExtendedColumnPropertyTestVariant];
                    var valueResolver = (Func<TestCaseVariantValue, TestVariantValue>)row.Table.ExtendedProperties[ValueResolverPropertyName];

                    // The first resolved value whose TestVariantID equals the column's variant ID
                    // wins. For a combination with no value for that variant, the cell shows a
                    // dash.
                    var foundValue = combination.Select(valueResolver).FirstOrDefault(value => value.TestVariantID == variant.ID);

                    row[column] = foundValue == null ? "–" : foundValue.Name;
                }
            }
        }

        /// <summary>
        /// Matches on the grid column's FieldName, which binds the column to a DataTable column
        /// name.
        /// </summary>
        static bool isInternalColumn(GridColumn column)
        {
            var fieldName = column.FieldName;
            return (fieldName == ModelColumnName ||
                    fieldName == OrderPositionColumnName ||
                    fieldName == ActionColumnName);
        }

        public static void PrepareColumns(MyGridView gridView)
        {
            foreach (GridColumn column in gridView.Columns)
            {
                if (!ShowInternalGridItems)
                {
                    if (isInternalColumn(column))
                    {
                        column.Visible = false;
                    }
                }

                // Sorting ascending on the hidden order position column shows the rows in their
                // stored order, even though that column is not visible.
                if (column.FieldName == OrderPositionColumnName)
                {
                    column.SortIndex = 0;
                    column.SortOrder = ColumnSortOrder.Ascending;
                }
            }
        }

        /// <summary>
        /// The grid row object must be a DataRowView; any other type throws InvalidCastException on
        /// the cast.
        /// </summary>
        public static IOrderPosition MakeIOrderPositionFromRow(object rowObject)
        {
            return new OPHelper(((DataRowView)rowObject).Row);
        }

        /// <summary>
        /// Adapts one table row to IOrderPosition, so that reordering code reads and writes the
        /// row's internal columns.
        /// </summary>
        sealed class OPHelper : IOrderPosition
        {
            System.Data.DataRow _row;

            public OPHelper(System.Data.DataRow row)
            {
                _row = row;
            }

            #region IOrderPosition implementation

            /// <summary>
            /// Nothing is persisted here. The row is only marked with ActionToDo.Store, leaving the
            /// actual storing to whoever later reads the action.
            /// </summary>
            void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
            {
                SetAction(_row, ActionToDo.Store);
            }

            int IOrderPosition.OrderPosition
            {
                // The cast truncates the stored double, so 2.7 reads back as 2.
                get { return (int)GetOrderPosition(_row); }
                set { SetOrderPosition(_row, value); }
            }

            #endregion IOrderPosition implementation
        }
    }
}
