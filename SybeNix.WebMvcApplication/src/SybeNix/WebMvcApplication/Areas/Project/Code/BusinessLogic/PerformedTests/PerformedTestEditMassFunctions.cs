/*
 * Snapshots taken before quick-test edits so the edits can be undone. The planned-cell snapshot
 * keeps the IDs of a row's planned cells, and its Restore deletes each cell added since. The cell
 * snapshot copies five fields of one detail cell, and its Restore writes them back and stores the
 * cell. Create must run before the changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    internal sealed record QuickTestPlannedCellSnapshot(
        PlannedTestCaseQuickRow Row,
        IReadOnlySet<int> ExistingCellIds)
    {
        public static QuickTestPlannedCellSnapshot Create(
            PlannedTestCaseQuickRow row)
        {
            return new QuickTestPlannedCellSnapshot(
                row,
                row.PlannedCells.Select(c => c.ID).ToHashSet());
        }

        public void Restore()
        {
            foreach (var c in Row.PlannedCells
                .Where(c => !ExistingCellIds.Contains(c.ID))
                .ToArray())
            {
                c.Delete();
            }
        }
    }

    internal sealed record QuickTestCellSnapshot(
        PlannedTestCaseResultItemDetailCell Cell,
        int PlannedQuickCellId,
        int FieldId,
        string Value,
        string ValueRaw,
        int OrderPosition)
    {
        public static QuickTestCellSnapshot Create(
            PlannedTestCaseResultItemDetailCell cell)
        {
            return new QuickTestCellSnapshot(
                cell,
                cell.PlannedTestCaseQuickCellID,
                cell.QuickStyleFieldID,
                cell.Value,
                cell.ValueRaw,
                cell.OrderPosition);
        }

        public void Restore()
        {
            Cell.PlannedTestCaseQuickCellID = PlannedQuickCellId;
            Cell.QuickStyleFieldID = FieldId;
            Cell.Value = Value;
            Cell.ValueRaw = ValueRaw;
            Cell.OrderPosition = OrderPosition;
            // This persists the five restored fields. Any other field changed after Create keeps
            // its new value.
            Cell.Store(null);
        }
    }
}
