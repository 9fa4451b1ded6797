/*
 * Copies a quick test's rows and cells from a primary test-case variant into another variant. The
 * destination's existing quick rows are deleted first. Then each primary row is recreated, stored,
 * and filled with cell copies that point to it.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.TestUnitsAndCases.TestCasesQuick;

public static class QuickTestCopyHelper
{

    #region --------  copy primary variant values to new variant  --------

    internal static void CopyQuickTestValuesFromPrimaryVariant(TestCaseVariant primaryVariant, TestCaseVariant destinationVariant)
    {
        // Copying a variant onto itself would delete its own rows before reading them, so it
        // returns early.
        if (primaryVariant.ID == destinationVariant.ID)
            return;

        // Only quick test cases have quick rows to copy.
        if (!primaryVariant.TestCase.IsQuick)
            return;

        var testCaseManager = primaryVariant.Project.TestCaseManager;

        // delete existing quick test values
        destinationVariant.QuickRows.ForEach(r => r.Delete());

        foreach (var primaryQuickRow in primaryVariant.QuickRows)
        {
            var newQuickRow = testCaseManager.CreateNewTestCaseQuickRow();
            newQuickRow.TestCaseVariant = destinationVariant;
            newQuickRow.Variant = destinationVariant;
            // The row is stored first so its ID exists for the cells' TestCaseQuickRowID below.
            newQuickRow.Store();

            foreach (var primaryCell in primaryQuickRow.Cells)
            {
                var newCell = testCaseManager.CreateNewTestCaseQuickCell();
                newCell.TestCaseQuickRowID = newQuickRow.ID;
                newCell.QuickStyleFieldID = primaryCell.QuickStyleFieldID;
                // Both Value and ValueRaw are copied, so the new cell matches the primary in both
                // forms.
                newCell.Value = primaryCell.Value;
                newCell.ValueRaw = primaryCell.ValueRaw;
                newCell.Store();
            }
        }
    }

    #endregion

}
