/*
 * Copies a TestCase's content into its PlannedTestCase snapshot, then reconciles the snapshot's
 * child collections: variants, their variant values, quick rows and quick cells. The public entry
 * point opens a ReleaseReviewTransaction only when the project has none active, and commits only
 * the transaction it created. Attachments, permissions and attributes are deleted and copied again
 * in full. The child collections are matched instead: each destination item is found by the source
 * ID it stores, created through the project's TestRunManager if missing, copied and stored.
 * Destination items whose source ID is gone are then deleted, unless other elements refer to them.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;

/// <summary>
/// Synchronizes TestCase definitions into their PlannedTestCase snapshots within a
/// ReleaseReview transaction.
/// </summary>
public static class PlannedTestCaseSynchronizeController
    {
    /// <summary>
    /// Synchronizes the content from the given test case into the
    /// planned test case. OrderPosition of the planned case is preserved.
    /// </summary>
    /// <param name="testCase">Source test case.</param>
    /// <param name="plannedTestCase">Target planned test case.</param>
    internal static void SynchronizePlannedTestCaseFromTestCase(TestCase testCase, PlannedTestCase plannedTestCase)
        {
        // A null source leaves the planned case untouched, and no transaction is opened.
        if (testCase == null)
            return;
        // A frozen library definition blocks all synchronization, including attachments,
        // permissions and attributes.
        if (plannedTestCase.HasFrozenLibraryDefinition)
            return;
        // If an outer transaction is already active, it is joined rather than nested, and its
        // owner commits it.
        bool createdTransaction = ReleaseReviewTransaction.Current(testCase.Project) == null;
        // The transaction is null when an outer one is in use; using var disposes only the one
        // this method created, when the method ends.
        using var transaction = createdTransaction
            ? new ReleaseReviewTransaction(testCase.Project)
            : null;
        var project = testCase.Project;
        // The position is saved before CopyFrom and restored after it, so the copy cannot move the
        // case within its plan.
        var orderPosition = plannedTestCase.OrderPosition;
        plannedTestCase.CopyFrom(testCase);
        plannedTestCase.SynchronizePrerequisitesFrom(testCase);
        plannedTestCase.OrderPosition = orderPosition;
        plannedTestCase.Store(null);
        ((IAttachmentAware)plannedTestCase).DeleteAllAttachments();
        ((IPermittableObject)plannedTestCase).DeleteAllPermissions();
        ((IAttributeAware)plannedTestCase).DeleteAllAttributes();
        // After the deletions above, these calls rebuild the three collections from the source
        // test case.
        AttachmentCloneController.CopyAttachmentsFrom(plannedTestCase, project, testCase);
        PermissionCloneController.CopyPermissionsFrom(plannedTestCase, project, testCase);
        AttributeCloneController.CopyAttributesFrom(plannedTestCase, project, testCase);
        SynchronizeVariants(plannedTestCase, testCase);
        // This commits only when this method opened the transaction.
        if (transaction != null)
            transaction.Commit();
        }

    /// <summary>
    /// For example, source rows with IDs {1,2} and planned rows linked to {1,3}: row 1 is updated,
    /// row 2 is created, and row 3 is deleted unless something refers to it.
    /// </summary>
    private static void SynchronizeQuickRows(PlannedTestCaseVariant destinationVariant,
        TestCaseVariant sourceVariant)
        {
        foreach (var sourceRow in sourceVariant.QuickRows)
            {
            // Null source rows are skipped here and left out of the ID set below, so they neither
            // create nor keep planned rows.
            if (sourceRow == null)
                continue;
            var destinationRow = destinationVariant.PlannedQuickRows
                .FirstOrDefault(candidate => candidate.TestCaseQuickRowID == sourceRow.ID);
            if (destinationRow == null)
                {
                destinationRow = sourceVariant.Project.TestRunManager.CreateNewPlannedTestCaseQuickRow();
                destinationRow.PlannedVariant = destinationVariant;
                destinationRow.QuickRow = sourceRow;
                }
            // The row is stored before its cells are synchronized, so the cells are attached to a
            // stored row.
            PlannedTestCaseQuickRowCloneController.CopyFrom(destinationRow, sourceRow, AttributeMaterialization.Expand);
            destinationRow.Store(null);
            SynchronizeQuickCells(destinationRow, sourceRow, sourceVariant);
            }

        var sourceRowIds = sourceVariant.QuickRows
            .Where(item => item != null)
            .Select(item => item.ID)
            .ToHashSet();
        // ToArray copies the matches first, so Delete does not change the sequence being
        // enumerated.
        foreach (var removed in destinationVariant.PlannedQuickRows.Where(item => !sourceRowIds.Contains(item.TestCaseQuickRowID)).ToArray())
            {
            if (!removed.HasReferringElements)
                removed.Delete();
            }
        }

    private static void SynchronizeQuickCells(PlannedTestCaseQuickRow destinationRow,
        TestCaseQuickRow sourceRow, TestCaseVariant sourceVariant)
        {
        foreach (var sourceCell in sourceRow.Cells)
            {
            // When PlannedCells is null, no match is found, so every source cell gets a new
            // planned cell.
            var destinationCell = destinationRow.PlannedCells?.FirstOrDefault(candidate => candidate.TestCaseQuickCellID == sourceCell.ID);
            if (destinationCell == null)
                {
                destinationCell = sourceVariant.Project.TestRunManager.CreateNewPlannedTestCaseQuickCell();
                destinationCell.PlannedQuickRow = destinationRow;
                destinationCell.QuickCell = sourceCell;
                }
            PlannedTestCaseQuickRowCloneController.CopyFrom(destinationCell, sourceCell, AttributeMaterialization.Expand);
            // The link and style field are set after the copy, so existing cells also end up
            // pointing at the current source cell.
            destinationCell.QuickCell = sourceCell;
            destinationCell.QuickStyleFieldID = sourceCell.QuickStyleFieldID;
            destinationCell.Store(null);
            }

        var sourceCellIds = sourceRow.Cells.Select(item => item.ID).ToHashSet();
        var destinationCells = destinationRow.PlannedCells;
        // When the row has no cell collection, there is nothing to prune.
        if (destinationCells == null)
            return;
        foreach (var removed in destinationCells.Where(item => !sourceCellIds.Contains(item.TestCaseQuickCellID)).ToArray())
            {
            if (!removed.HasReferringElements)
                removed.Delete();
            }
        }

    private static void SynchronizeVariants(PlannedTestCase plannedTestCase, TestCase testCase)
        {
        if (plannedTestCase.HasFrozenLibraryDefinition)
            return;
        var sourceVariants = testCase.Variants;
        foreach (var sourceVariant in sourceVariants)
            {
            if (sourceVariant == null)
                continue;
            PlannedTestCaseVariant destinationVariant = plannedTestCase.Variants
                .FirstOrDefault(candidate => candidate.TestCaseVariantID == sourceVariant.ID);
            // Only variants that already have a planned counterpart are updated; source variants
            // with no match are not created here.
            if (destinationVariant != null)
                {
                PlannedTestCaseVariantCloneController.CopyFrom(destinationVariant, sourceVariant, AttributeMaterialization.Expand);
                destinationVariant.Store(null);
                SynchronizeVariantValues(destinationVariant, sourceVariant);
                SynchronizeQuickRows(destinationVariant, sourceVariant);
                }
            }
        // Null source variants are left out, matching the skip in the loop above.
        var sourceVariantIds = sourceVariants.Where(item => item != null).Select(item => item.ID).ToHashSet();
        foreach (var removedVariant in plannedTestCase.Variants
                     .Where(item => !sourceVariantIds.Contains(item.TestCaseVariantID)).ToArray())
            {
            // A variant that is still referenced is kept even though its source variant is gone.
            if (removedVariant.HasReferringElements)
                continue;
            // Outside a template context, orphan variants that carry managed test steps or
            // expected results are kept.
            if (!plannedTestCase.IsTemplateContext && (removedVariant.HasManagedTestSteps || removedVariant.HasManagedExpectedResults))
                continue;
            removedVariant.Delete();
            }
        }

    private static void SynchronizeVariantValues(PlannedTestCaseVariant destinationVariant,
        TestCaseVariant sourceVariant)
        {
        // Each source value is matched, created if needed, and given the source's
        // TestVariantValue.
        foreach (var sourceValue in sourceVariant.TestCaseVariantValues)
            {
            // Matched on the source row's own ID, the same key pruning below uses via
            // TestCaseVariantValueID.
            var destinationValue = destinationVariant.PlannedTestCaseVariantValues
                ?.FirstOrDefault(candidate => candidate.TestCaseVariantValueID == sourceValue.ID);
            if (destinationValue == null)
                {
                destinationValue = sourceVariant.Project.TestRunManager.CreateNewPlannedTestCaseVariantValue();
                destinationValue.PlannedTestCaseVariant = destinationVariant;
                destinationValue.TestCaseVariantValue = sourceValue;
                }
            // TestVariantValue is the only field copied onto an existing planned value.
            destinationValue.TestVariantValue = sourceValue.TestVariantValue;
            destinationValue.Store(null);
            }
        var sourceValueIds = sourceVariant.TestCaseVariantValues.Select(item => item.ID).ToHashSet();
        var destinationValues = destinationVariant.PlannedTestCaseVariantValues;
        // When the planned variant has no value collection, nothing is pruned.
        if (destinationValues == null)
            return;
        foreach (var removedValue in destinationValues
                     .Where(item => !sourceValueIds.Contains(item.TestCaseVariantValueID)).ToArray())
            {
            if (!removedValue.HasReferringElements)
                removedValue.Delete();
            }
        }
    }

internal static class PlannedTestCaseSynchronizeExtensions
    {
    /// <summary>
    /// The planned case is synchronized from its own linked TestCase; if that link is null, the
    /// controller returns without changes.
    /// </summary>
    public static void SynchronizeFromOriginalTestCase(this PlannedTestCase ptc)
        {
        PlannedTestCaseSynchronizeController.SynchronizePlannedTestCaseFromTestCase(ptc.TestCase, ptc);
        }
    }
