/*
 * Captures a quick-test result detail's fields, order position, cells and retest historical
 * evidence in a record, then writes them back onto the same detail object. Create takes the
 * snapshot. Restore first deletes cells added since capture, then resets the fields and stores the
 * detail. It then restores each captured cell and reapplies the historical evidence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>Holds the state of a quick-test detail so that it can be restored later.</summary>
internal sealed record QuickTestDetailSnapshot(
    PlannedTestCaseResultItemDetail Detail,
    int PlannedQuickRowId,
    int PlannedTestCaseId,
    int VariantId,
    int ResultId,
    string TestingUser,
    string Value,
    DateTime DateStarted,
    DateTime DateFinished,
    int OrderPosition,
    RetestHistoricalEvidence HistoricalEvidence,
    IReadOnlyList<QuickTestCellSnapshot> Cells)
{
    /// <summary>Captures the fields, cells, and historical evidence of one detail.</summary>
    public static QuickTestDetailSnapshot Create(PlannedTestCaseResultItemDetail detail) =>
        new(
            detail,
            detail.PlannedTestCaseQuickRowID,
            detail.PlannedTestCaseID,
            detail.PlannedTestCaseVariantID,
            detail.TestResultID,
            detail.TestingUserSamName,
            detail.Value,
            detail.DateStarted,
            detail.DateFinished,
            ((IOrderPosition)detail).OrderPosition,
            RetestAnalysisService.CaptureHistoricalEvidence(detail),
            detail.Cells.Select(QuickTestCellSnapshot.Create).ToArray());

    /// <summary>Restores planned ownership, audit fields, present cells, and historical evidence.</summary>
    public void Restore()
    {
        // These are the cell IDs present at capture time. Any current cell whose ID is not in this
        // set was added afterwards.
        var expectedCellIds = Cells.Select(snapshot => snapshot.Cell.ID).ToHashSet();
        // ToArray fixes the list of cells to delete before any Delete call runs.
        foreach (var cell in Detail.Cells.Where(cell => !expectedCellIds.Contains(cell.ID)).ToArray())
            cell.Delete();

        Detail.PlannedTestCaseQuickRowID = PlannedQuickRowId;
        Detail.PlannedTestCaseID = PlannedTestCaseId;
        Detail.PlannedTestCaseVariantID = VariantId;
        Detail.TestResultID = ResultId;
        Detail.TestingUserSamName = TestingUser;
        Detail.Value = Value;
        Detail.DateStarted = DateStarted;
        Detail.DateFinished = DateFinished;
        ((IOrderPosition)Detail).OrderPosition = OrderPosition;
        // Store persists all the reassigned fields and the order position in one call, before the
        // cells are restored.
        Detail.Store();

        foreach (var cell in Cells)
            cell.Restore();

        // Historical evidence is restored last, after the detail and its captured cells are back
        // in their captured state.
        RetestAnalysisService.RestoreHistoricalEvidence(Detail, HistoricalEvidence);
    }
}
