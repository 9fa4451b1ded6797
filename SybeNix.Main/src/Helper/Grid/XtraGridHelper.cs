/*
 * Supports manual reordering of GridView rows whose data objects carry an order position, and
 * exports a grid to an Excel file. Each move first validates the grid layout, then renumbers any
 * rows whose positions are not strictly increasing. It then swaps the position of the target row
 * with its neighbour and stores both. The caller gets back the row handles to reselect afterwards.
 * All work on the grid goes through the shared row-to-IOrderPosition conversion, either a direct
 * cast or the supplied factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;

using ExtendedControlsLibrary.Skinning.CustomGrid;

using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

using VelbeLio;

namespace SybeNix.Main.Helper.Grid;

/// <summary>
/// Contains extension methods for DevExpress GridView
/// </summary>
static class XtraGridHelper
{
    /// <summary>
    /// Rejects a grid unless user sorting is disabled and a column named "OrderPosition" or
    /// "__orderPosition" is the first sort (SortIndex 0) and ascending, so visible row order always
    /// follows the stored position.
    /// </summary>
    private static void CheckThrowGridIsMoveUpDown(GridView gridView)
    {
        if (gridView.OptionsCustomization.AllowSort)
        {
            throw new Exception("A grid that has an up/down button associated must set 'OptionsCustomization.AllowSort' to FALSE.");
        }

        bool isHeaderInvariantSameFound = false;
        bool isSortIndexFound = false;
        bool isSortOrderFound = false;
        
        // The scan stops at the first column with either field name, so only that column's sort
        // settings are judged.
        foreach (var columnObj in gridView.Columns)
        {
            var column = (GridColumn)columnObj;

            if (column.FieldName is "OrderPosition" or "__orderPosition")
            {
                isHeaderInvariantSameFound = true;

                if (column.SortIndex == 0) // This is the first sort
                {
                    isSortIndexFound = true;
                }

                // Breaking here leaves isSortOrderFound false, which produces the 'Ascending'
                // exception below even when the sort index was correct.
                if (column.SortOrder != DevExpress.Data.ColumnSortOrder.Ascending)
                {
                    break;
                }

                isSortOrderFound = true;
                break;
            }
        }

        if (!isHeaderInvariantSameFound)
        {
            throw new Exception("A grid that has an up/down button associated must have one column that has a 'FieldName' with a value 'OrderPosition'.");
        }

        if (!isSortIndexFound)
        {
            throw new Exception("A grid that has an up/down button associated must have one column that has a 'FieldName' with a value 'OrderPosition' and a 'SortIndex' of 1.");
        }

        if (!isSortOrderFound)
        {
            throw new Exception("A grid that has an up/down button associated must have one column that has a 'FieldName' with a value 'OrderPosition' and a 'SortOrder' that is 'Ascending'.");
        }
    } // CheckThrowGridIsMoveUpDown(...)

    /// <summary>
    /// Swaps the order positions of the row at rowHandle and the row above it, then stores both.
    /// The returned handles are those to select afterwards: empty when rowHandle is 0 or below,
    /// otherwise the handle and the handle minus one.
    /// </summary>
    public static int[] MoveItemUpByOne(GridView gridView, int rowHandle, object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, Func<object, IOrderPosition> makeOrderPositionFromRow = null)
    {
        CheckThrowGridIsMoveUpDown(gridView);

        List<int> selectAfter = new();

        // Renumbering duplicates first matters because swapping two equal positions would change
        // nothing and the rows would not move.
        EnsureItemsOrderPositionsSet(gridView, threadPoolManager, asynchronousMode, makeOrderPositionFromRow);

        if (rowHandle > 0)
        {
            // BeginDataUpdate defers grid re-sorting until EndDataUpdate, so both handles still
            // point at the intended rows while the swap and the stores run.
            gridView.BeginDataUpdate();
            try
            {
                object row = gridView.GetRow(rowHandle);
                IOrderPosition rowA = makeOrderPositionFromRow == null 
                    ? (IOrderPosition)row
                    : makeOrderPositionFromRow(row);

                var rowObj = gridView.GetRow(rowHandle - 1);
                IOrderPosition rowB = makeOrderPositionFromRow == null 
                    ? (IOrderPosition)rowObj
                    : makeOrderPositionFromRow(rowObj);

                selectAfter.Add(rowHandle);
                selectAfter.Add(rowHandle - 1);

                // We first swap order positions before we save to the database to make sure the order positions are swapped before the database reload since this
                // could trigger a reload of the grid after which we would loose the GridView RowHandles for the rows that were swapped.
                (rowA.OrderPosition, rowB.OrderPosition) = (rowB.OrderPosition, rowA.OrderPosition);

                // A single information object is shared by both store calls, so both rows use the
                // same thread pool manager, mode and callback.
                var orderPositionStoreInformation = new OrderPositionStoreInformation {
                    ThreadPoolManager = threadPoolManager,
                    AsynchronousMode = asynchronousMode,
                    PostExecuteCallback = postExecuteCallback,
                    UserValue = null,
                };

                rowA.StoreOrderPosition(orderPositionStoreInformation);
                rowB.StoreOrderPosition(orderPositionStoreInformation);
            }
            finally
            {
                gridView.EndDataUpdate();
            }
        }

        return selectAfter.ToArray<int>();
    } // MoveItemUpByOne(...)

    /// <summary>
    /// Mirror of the upward move: it swaps with the row below and skips the swap when rowHandle is
    /// the last data row. For example, with 5 rows and rowHandle 3, rows 3 and 4 swap and {3, 4} is
    /// returned; with rowHandle 4, the result is empty.
    /// </summary>
    public static int[] MoveItemDownByOne(GridView gridView, int rowHandle, object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, Func<object, IOrderPosition> makeOrderPositionFromRow = null)
    {
        CheckThrowGridIsMoveUpDown(gridView);

        List<int> selectAfter = new();

        EnsureItemsOrderPositionsSet(gridView, threadPoolManager, asynchronousMode, makeOrderPositionFromRow);

        if (rowHandle < gridView.DataRowCount - 1)
        {
            gridView.BeginDataUpdate();
            try
            {
                object row = gridView.GetRow(rowHandle);
                IOrderPosition rowA = makeOrderPositionFromRow == null
                    ? (IOrderPosition)row
                    : makeOrderPositionFromRow(row);

                var rowObj = gridView.GetRow(rowHandle + 1);
                IOrderPosition rowB = makeOrderPositionFromRow == null
                    ? (IOrderPosition)rowObj
                    : makeOrderPositionFromRow(rowObj);

                selectAfter.Add(rowHandle);
                selectAfter.Add(rowHandle + 1);

                // We first swap order positions before we save to the database to make sure the order positions are swapped before the database reload since this
                // could trigger a reload of the grid after which we would loose the GridView RowHandles for the rows that were swapped.
                (rowA.OrderPosition, rowB.OrderPosition) = (rowB.OrderPosition, rowA.OrderPosition);

                var orderPositionStoreInformation = new OrderPositionStoreInformation {
                    ThreadPoolManager = threadPoolManager,
                    AsynchronousMode = asynchronousMode,
                    PostExecuteCallback = postExecuteCallback,
                    UserValue = null,
                };

                rowA.StoreOrderPosition(orderPositionStoreInformation);
                rowB.StoreOrderPosition(orderPositionStoreInformation);
            }
            finally
            {
                gridView.EndDataUpdate();
            }
        }

        return selectAfter.ToArray<int>();
    } // MoveItemDownByOne(...)

    /// <summary>
    /// Moves a row whose data object is an IOrderPosition, storing synchronously, so that a refill
    /// right after the call reads the new order.
    /// </summary>
    public static int[] MoveItemUpByOne(this GridView gridView, int rowHandle, object threadPoolManager) =>
        MoveItemUpByOne(gridView, rowHandle, threadPoolManager, null, AsynchronousMode.Synchronous);

    /// <summary>
    /// Extension counterpart of the downward move for rows that are themselves IOrderPosition,
    /// storing synchronously with no callback.
    /// </summary>
    public static int[] MoveItemDownByOne(this GridView gridView, int rowHandle, object threadPoolManager) =>
        MoveItemDownByOne(gridView, rowHandle, threadPoolManager, null, AsynchronousMode.Synchronous);

    /// <summary>
    /// The form of the calls that name a transaction: each row stores its order position in its own
    /// store call, so no caller hands one in (all pass null).
    /// </summary>
    public static int[] MoveItemUpByOne(GridView gridView, int rowHandle, object threadPoolManager, System.Data.IDbTransaction transaction, AsynchronousMode asynchronousMode, Func<object, IOrderPosition> makeOrderPositionFromRow = null) =>
        MoveItemUpByOne(gridView, rowHandle, threadPoolManager, (object)null, asynchronousMode, makeOrderPositionFromRow);

    /// <summary>
    /// The transaction argument is not forwarded here either, matching the upward form above.
    /// </summary>
    public static int[] MoveItemDownByOne(GridView gridView, int rowHandle, object threadPoolManager, System.Data.IDbTransaction transaction, AsynchronousMode asynchronousMode, Func<object, IOrderPosition> makeOrderPositionFromRow = null) =>
        MoveItemDownByOne(gridView, rowHandle, threadPoolManager, (object)null, asynchronousMode, makeOrderPositionFromRow);

    /// <summary>
    /// Walks the data rows in visible order and raises any position not greater than its
    /// predecessor to predecessor plus one, storing only the rows it changes. For example,
    /// positions 3, 3, 2, 7 become 3, 4, 5, 7, and two store calls are made.
    /// </summary>
    private static void EnsureItemsOrderPositionsSet(GridView gridView, object threadPoolManager, AsynchronousMode asynchronousMode, Func<object, IOrderPosition> makeOrderPositionFromRow)
    {
        CheckThrowGridIsMoveUpDown(gridView);

        // Starting at -1 accepts any first-row position of 0 or more unchanged.
        int prevOrderPosition = -1;

        for (int rowHandle1 = 0; rowHandle1 < gridView.DataRowCount; rowHandle1++)
        {
            // Ensure that we don't have identical order positions for any of the visible rows.
            object rowObj = gridView.GetRow(rowHandle1);
            IOrderPosition row = makeOrderPositionFromRow == null 
                ? (IOrderPosition)rowObj
                : makeOrderPositionFromRow(rowObj);

            int currentOrderPosition = row.OrderPosition;

            // Strictly increasing positions pass through untouched, so gaps such as 5 then 7 are
            // kept.
            if (currentOrderPosition > prevOrderPosition)
            {
                prevOrderPosition = currentOrderPosition;
            }
            else
            {
                // We have an identical order position, so we need to increment the current order position
                int incrementedOrderPosition = prevOrderPosition + 1;
                // The stored position is compared with the new value to skip a store that would
                // not change anything.
                if (row.OrderPosition != incrementedOrderPosition)
                {
                    row.OrderPosition = incrementedOrderPosition;
                    row.StoreOrderPosition(new OrderPositionStoreInformation {
                        ThreadPoolManager = threadPoolManager,
                        AsynchronousMode = asynchronousMode,
                        PostExecuteCallback = null,
                        UserValue = null,
                    });
                }

                // Tracking the assigned value rather than the original one lets a run of equal or
                // falling positions climb one step per row.
                prevOrderPosition = incrementedOrderPosition;
            }
        }
    } // EnsureItemsOrderPositionsSet(...)

    /// <summary>
    /// Asks for a target path, defaulting to a date-based .xlsx name and to the configured store
    /// folder. It writes the grid there and opens the file with the shell.
    /// </summary>
    public static void ExcelExport(MyGridControl gridControl)
    {
        using SaveFileDialog saveFileDlg = new SaveFileDialog {
            AddExtension = true,
            DefaultExt = ".xlsx",
            DereferenceLinks = true,
            FileName = Print.PrintingHelper.CurrentDateAsFileName + ".xlsx",
            ValidateNames = true,
            OverwritePrompt = true,
        };

        string initialStoreFolderPath = Print.PrintingHelper.InitialStoreFolderPath;
        // The saved folder is used only if it still exists; otherwise the dialog keeps its own
        // default directory.
        if (!string.IsNullOrEmpty(initialStoreFolderPath) && Directory.Exists(initialStoreFolderPath))
        {
            saveFileDlg.InitialDirectory = initialStoreFolderPath;
        }

        if (saveFileDlg.ShowDialog(gridControl) == DialogResult.OK)
        {
            // The wait cursor is shown only for the export and the launch, not while the dialog is
            // open.
            using (new WaitCursor(gridControl))
            {
                XlsxExportOptions options = new XlsxExportOptions();
                gridControl.ExportToXlsx(saveFileDlg.FileName, options);

                // The file is opened only if the export actually produced it at the chosen path.
                if (File.Exists(saveFileDlg.FileName))
                {
                    AppHost.MainHost.Current.ShellExecute(saveFileDlg.FileName);
                }
            }
        }
    } // ExcelExport(...)
} // XtraGridHelper
