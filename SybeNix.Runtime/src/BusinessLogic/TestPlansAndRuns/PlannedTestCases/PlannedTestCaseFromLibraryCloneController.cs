/*
 * Copies a library test case into a planned test case of a test run, then rebuilds its
 * attachments, permissions, attributes and variant tree. CopyFromTestCaseToPlannedTestCase
 * overwrites the planned case's fields and clears its identity. It then empties its dependent data
 * and hands the variants to CopyVariantsFromTestCaseToPlannedTestCase. That method creates, for
 * each matching source variant, a planned variant with its variant values, quick rows and quick
 * cells. Every new object comes from the destination project's TestRunManager and is stored before
 * any child that points to it. A release-review transaction wraps the copy unless one is already
 * open.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    /// Helper for copying library test cases with their variant matrix into test runs.
    /// </summary>
    public static class PlannedTestCaseFromLibraryCloneController
    {
        /// <summary>
        /// Copies a test case from the library into a planned test case, together with its
        /// attachments, permissions, attributes and variants.
        /// </summary>
        /// <param name="plannedTestCase">Destination position. Nothing is copied if its library definition is frozen.</param>
        /// <param name="testCase">Source test case in the library.</param>
        /// <param name="testCaseVariantValues">
        /// Optional: if not <c>null</c>, only those source variants are copied whose
        /// variant values match this collection.
        /// </param>
        public static void CopyFromTestCaseToPlannedTestCase(TestCase testCase, PlannedTestCase plannedTestCase, TestCaseVariantValueCollectionCollection testCaseVariantValues)
        {
            // A frozen library definition returns before any write, and before any transaction is
            // opened.
            if (plannedTestCase.HasFrozenLibraryDefinition)
            {
                return;
            }

            // A transaction is created only if the project has none open. Under an outer
            // transaction, guard is null and this method neither commits nor disposes anything.
            using var guard = (ReleaseReviewTransaction.Current(plannedTestCase.Project) == null ? new ReleaseReviewTransaction(plannedTestCase.Project) : null);

            Project destinationProject = plannedTestCase.Project;
            plannedTestCase.CopyFrom(testCase);
            // The resets come after CopyFrom and before Store, so any identity CopyFrom carried
            // over from the library case is cleared before the first write.
            plannedTestCase.ResetID();
            plannedTestCase.ResetUniqueID();
            plannedTestCase.Store();

            ((IAttachmentAware)plannedTestCase).DeleteAllAttachments();
            ((IPermittableObject)plannedTestCase).DeleteAllPermissions();
            ((IAttributeAware)plannedTestCase).DeleteAllAttributes();
            // This and the three deletions above empty the planned case, so the copies below
            // replace its earlier content instead of adding to it.
            plannedTestCase.RemoveAllVariants();

            AttachmentCloneController.CopyAttachmentsFrom(plannedTestCase, destinationProject, testCase);
            PermissionCloneController.CopyPermissionsFrom(plannedTestCase, destinationProject, testCase);
            AttributeCloneController.CopyAttributesFrom(plannedTestCase, destinationProject, testCase);

            // Variants copied here always use expanded attribute materialization; other callers of
            // the variant method choose their own.
            CopyVariantsFromTestCaseToPlannedTestCase(plannedTestCase, destinationProject, testCase, testCaseVariantValues, AttributeMaterialization.Expand);

            // Commits only a transaction this method owns. If an exception is thrown earlier, the
            // guard is disposed without a commit.
            guard?.Commit();
        }

        /// <summary>
        /// Copies columns from a test-case variant to a planned variant.
        /// </summary>
        /// <param name="plannedTestCase">Destination position.</param>
        /// <param name="destinationProject">Destination project.</param>
        /// <param name="testCase">Source test case.</param>
        /// <param name="matchingTestCaseVariantValues">
        /// <see langword="null"/>: all columns of the test case.
        /// Otherwise: only those source columns whose variant-value combination
        /// matches the supplied set (see criterion in <see cref="TestCaseVariantValueCollectionCollection.HasSameVariantContent"/>).
        /// </param>
        /// <returns>How many variants were copied.</returns>
        public static int CopyVariantsFromTestCaseToPlannedTestCase(PlannedTestCase plannedTestCase, Project destinationProject, TestCase testCase, TestCaseVariantValueCollectionCollection matchingTestCaseVariantValues, AttributeMaterialization attributeMaterialization)
        {
            int count = 0;
            // A null filter copies every variant. Otherwise a variant is copied only when
            // HasSameVariantContent accepts its values. For example, with 3 source variants of
            // which 2 match, the method returns 2, and with no filter it returns 3.
            foreach (TestCaseVariant testCaseVariant in testCase.Variants)
            {
                // A source variant entry may be null, and then null variant values go to the
                // filter.
                TestCaseVariantValueCollection testCaseVariantValues = testCaseVariant?.TestCaseVariantValues;
                if (matchingTestCaseVariantValues == null || matchingTestCaseVariantValues.HasSameVariantContent(testCaseVariantValues))
                {
                    PlannedTestCaseVariant plannedTestCaseVariant = destinationProject.TestRunManager.CreateNewPlannedTestCaseVariant();
                    plannedTestCaseVariant.PlannedTestCase = plannedTestCase;
                    plannedTestCaseVariant.TestCaseVariant = testCaseVariant;
                    // Without a source variant, the planned variant takes its content from the
                    // test case itself, and no quick rows are copied for it.
                    if (testCaseVariant == null)
                    {
                        plannedTestCaseVariant.CopyFrom(testCase, attributeMaterialization);
                    }
                    else
                    {
                        PlannedTestCaseVariantCloneController.CopyFrom(plannedTestCaseVariant, testCaseVariant, attributeMaterialization);
                    }

                    // Stored before the variant values so that they can reference it.
                    plannedTestCaseVariant.Store();

                    if (testCaseVariantValues != null && testCaseVariantValues.Any())
                    {
                        foreach (TestCaseVariantValue variantValue in testCaseVariantValues)
                        {
                            PlannedTestCaseVariantValue plannedTestCaseVariantValue = destinationProject.TestRunManager.CreateNewPlannedTestCaseVariantValue();
                            plannedTestCaseVariantValue.PlannedTestCaseVariant = plannedTestCaseVariant;
                            plannedTestCaseVariantValue.TestCaseVariantValue = variantValue;
                            plannedTestCaseVariantValue.TestVariantValue = variantValue.TestVariantValue;
                            plannedTestCaseVariantValue.Store();
                        }

                        // Stored a second time once its variant values exist; a variant without
                        // values is stored only once.
                        plannedTestCaseVariant.Store();
                    }

                    CopyQuickRowsFromTestCaseToPlannedTestCase(plannedTestCaseVariant, destinationProject, testCaseVariant);
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Copies each quick row of the source variant and then its cells. A null source variant
        /// adds nothing.
        /// </summary>
        private static void CopyQuickRowsFromTestCaseToPlannedTestCase(PlannedTestCaseVariant destinationVariant, Project destinationProject, TestCaseVariant sourceVariant)
        {
            if (sourceVariant == null)
            {
                return;
            }

            foreach (TestCaseQuickRow sourceQuickRow in sourceVariant.QuickRows)
            {
                PlannedTestCaseQuickRow destinationQuickRow = destinationProject.TestRunManager.CreateNewPlannedTestCaseQuickRow();
                destinationQuickRow.CopyFrom(sourceQuickRow);
                destinationQuickRow.ResetID();
                destinationQuickRow.ResetUniqueID();
                // The parent is set after CopyFrom so that it points to the destination variant
                // and not to the source.
                destinationQuickRow.PlannedVariant = destinationVariant;
                // The row is stored before its cells, which reference it.
                destinationQuickRow.Store();

                CopyQuickCellsFromTestCaseToPlannedTestCase(destinationQuickRow, destinationProject, sourceQuickRow);
            }
        }

        /// <summary>
        /// Copies every cell of the source row, clears the copy's identity and attaches it to the
        /// destination row before storing it.
        /// </summary>
        private static void CopyQuickCellsFromTestCaseToPlannedTestCase(PlannedTestCaseQuickRow destinationQuickRow, Project destinationProject, TestCaseQuickRow sourceQuickRow)
        {
            foreach (TestCaseQuickCell sourceQuickCell in sourceQuickRow.Cells)
            {
                PlannedTestCaseQuickCell destinationQuickCell = destinationProject.TestRunManager.CreateNewPlannedTestCaseQuickCell();
                destinationQuickCell.CopyFrom(sourceQuickCell);
                destinationQuickCell.ResetID();
                destinationQuickCell.ResetUniqueID();
                destinationQuickCell.PlannedQuickRow = destinationQuickRow;
                destinationQuickCell.Store();
            }
        }
    }
}
