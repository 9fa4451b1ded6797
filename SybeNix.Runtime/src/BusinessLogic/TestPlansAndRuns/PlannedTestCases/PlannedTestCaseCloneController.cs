/*
 * Copies a planned test case and its variants into a destination project under a new planned test
 * unit, storing each copied object as it goes. DeepClone creates and stores the new test case and
 * copies its attachments, permissions, tags and attributes. It then links the copy to its source
 * in the chain and hands the variants to CopyVariantsFrom, deleting the new test case when no
 * variant was copied. CopyVariantsFrom filters and clones each variant with its values, quick rows
 * and cells, result item, bug-tracker items and attributes. It can also fan one source variant out
 * into one copy per test data row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public static class PlannedTestCaseCloneController
    {
        /// <summary>
        /// Returns how many variants it created on plannedTestCaseToCopyTo, so 0 means every
        /// variant was filtered out. An unknown CloneMode or a quick-data mismatch throws instead.
        /// </summary>
        public static int CopyVariantsFrom(PlannedTestCase plannedTestCaseToCopyTo, Project destinationProject, PlannedTestCase plannedTestCaseToCopyFrom, PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues, PlannedTestCaseVariantCopyOptions copyOptions, User user, DBObjectStoreOptions storeOptions = null, int dataRowSourceVariantId = 0, IReadOnlyList<TestDataBindingSnapshot> dataRows = null)
        {
            int copiedVariants = 0; // note that the destinationVariant may already have variants by itself, so we count our own ones, and not simply take the value of count
            // Expands the source variants into (variant, data row, first-row flag) tuples. Each
            // variant yields one tuple with no data row, except the one whose ID equals
            // dataRowSourceVariantId when dataRows is non-empty, which yields one tuple per row.
            // For rows A, B and C that variant gives (v, A, true), (v, B, false) and (v, C,
            // false), so it is cloned three times.
            var sourceDataRows = plannedTestCaseToCopyFrom.Variants
                .SelectMany(sourceVariant =>
                {
                    if (sourceVariant.ID != dataRowSourceVariantId || dataRows == null || dataRows.Count <= 0)
                    {
                        return new (PlannedTestCaseVariant, TestDataBindingSnapshot, bool)[] { (sourceVariant, null, true) };
                    }
                    return dataRows.Select((row, index) => (sourceVariant, row, index == 0));
                });
            foreach ((PlannedTestCaseVariant sourceVariant, TestDataBindingSnapshot dataRow, bool usesDedicatedInitializations) in sourceDataRows)
            {
                // A null variant filter lets every variant through; otherwise only variants the
                // delegate accepts are copied.
                if (copyOptions.PlannedTestCaseVariantCopying == null || copyOptions.PlannedTestCaseVariantCopying(sourceVariant))
                {
                    PlannedTestCaseVariantValueCollection sourceVariantContent;
                    // CloneNoTestCases skips every variant, so the method returns 0. The two
                    // restricting modes look at the source variant's planned test case, not at the
                    // variant itself.
                    switch (copyOptions.CloneMode)
                    {
                        case TestRunCloneMode.CloneNoTestCases:
                            continue;
                        case TestRunCloneMode.CloneOnlyFailedTestCases:
                            if (sourceVariant == null || !TestContainerCloneController.DidPlannedTestCaseRecentlyFail(sourceVariant.PlannedTestCase))
                            {
                                continue;
                            }
                            break;
                        case TestRunCloneMode.CloneOnlyTestCasesWithBugTrackerFeedback:
                            if (sourceVariant == null || !TestContainerCloneController.HasBugTrackerFeedback(sourceVariant.PlannedTestCase))
                            {
                                continue;
                            }
                            break;
                        case TestRunCloneMode.CloneAllTestCases:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(copyOptions.CloneMode), copyOptions.CloneMode, null);
                    }

                    sourceVariantContent = sourceVariant.PlannedTestCaseVariantValues;
                    int contentIndex = 0;
                    // With a non-empty matching collection, only variants whose values match one
                    // of its entries are copied, and that entry's index becomes the copy's order
                    // position. Without such a collection every copy gets order position 0.
                    if (matchingPlannedTestCaseVariantValues != null && matchingPlannedTestCaseVariantValues.Count > 0)
                    {
                        if ((contentIndex = matchingPlannedTestCaseVariantValues.GetSameVariantContentIndex(sourceVariantContent)) < 0)
                        {
                            continue;
                        }
                    }

                    PlannedTestCaseVariant destinationVariant = (PlannedTestCaseVariant)sourceVariant.Clone();
                    destinationVariant.OrderPosition = contentIndex;
                    // The IDs are reset and the parent is switched before Store, so the copy is
                    // stored as its own object under plannedTestCaseToCopyTo.
                    destinationVariant.ResetID();
                    destinationVariant.ResetUniqueID();
                    destinationVariant.PlannedTestCase = plannedTestCaseToCopyTo;
                    // For a data-row copy, only the first row's copy may keep the source's primary
                    // flag, so one primary source variant yields at most one primary copy. The
                    // row's data is then applied onto the clone.
                    if (dataRow != null)
                    {
                        destinationVariant.IsPrimary = usesDedicatedInitializations && sourceVariant.IsPrimary;
                        destinationVariant.ApplyExecutionDataRow(sourceVariant, dataRow);
                    }

                    // The variant is stored before its quick rows, values, result and attributes
                    // are copied, since each of those is pointed at destinationVariant.
                    destinationVariant.Store(storeOptions);
                    copiedVariants++;

                    // clone result row
                    copyQuickRowsFrom(destinationVariant, destinationProject, sourceVariant, storeOptions, dataRow);
                    if (sourceVariantContent != null)
                    {
                        // Each value is cloned with reset IDs and re-pointed at the new variant.
                        foreach (PlannedTestCaseVariantValue sourceValue in sourceVariantContent)
                        {
                            PlannedTestCaseVariantValue destinationValue = (PlannedTestCaseVariantValue)sourceValue.Clone();
                            destinationValue.ResetID();
                            destinationValue.ResetUniqueID();
                            destinationValue.PlannedTestCaseVariant = destinationVariant;
                            destinationValue.Store(storeOptions);
                        }
                    }

                    // copy test case result
                    if (copyOptions.CopyTestCaseResultItems || copyOptions.CopyBugTrackerItems)
                    {
                        PlannedTestCaseResultItem sourceResult = sourceVariant.ResultItem;
                        // A source variant without a result item gets no result, and so no
                        // bug-tracker items either.
                        if (!DBObjectBase.IsNullOrEmpty(sourceResult))
                        {
                            PlannedTestCaseResultItem destinationResult = destinationProject.TestRunManager.CreateNewPlannedTestCaseResultItem(user);
                            if (copyOptions.CopyTestCaseResultItems)
                            {
                                destinationResult.CopyFrom(sourceResult, AttributeMaterialization.Expand);
                            }
                            else
                            {
                                // Only the bug-tracker items are carried over: the result stays
                                // empty, as TestResultGenerateEmptyHelper makes one.
                                destinationResult.DateModified = DateTime.MinValue;
                                destinationResult.DateStarted = DateTime.MinValue;
                                destinationResult.AutoCalculateModifiedDate = false;
                            }

                            // Both links are set to the new variant and its planned test case
                            // before storing.
                            destinationResult.PlannedTestCaseVariant = destinationVariant;
                            destinationResult.PlannedTestCase = destinationVariant.PlannedTestCase;

                            destinationResult.ResetID();
                            destinationResult.Store(storeOptions);

                            if (copyOptions.CopyBugTrackerItems)
                            {
                                // Source items are read through a manager for the source project,
                                // while the copies are created through one for the destination
                                // project.
                                BugTrackerItemManager bugTrackerItemManagerForCopyBugItems = new(plannedTestCaseToCopyFrom.Project);
                                BugTrackerItemCollection sourceBugTrackerItems = bugTrackerItemManagerForCopyBugItems.GetBugTrackerItemsForObject(sourceResult);
                                if (sourceBugTrackerItems.Count > 0)
                                {
                                    // The new test case and its result are marked as imported only
                                    // when at least one bug-tracker item is copied.
                                    BugTrackerImportIntoPlannedTestCasesController.MarkAsImported(destinationResult.PlannedTestCase);
                                    BugTrackerImportIntoPlannedTestCasesController.MarkAsImported(destinationResult);

                                    BugTrackerItemManager bugTrackerItemManager = new(destinationProject);
                                    foreach (BugTrackerItem sourceBugTrackerItem in sourceBugTrackerItems)
                                    {
                                        // Each copy is owned by the new result, not by the source
                                        // result, and gets a reset ID before it is stored.
                                        BugTrackerItem destinationBugTrackerItem = bugTrackerItemManager.CreateNewBugTrackerItem();
                                        destinationBugTrackerItem.CopyFrom(sourceBugTrackerItem, AttributeMaterialization.Leave);
                                        destinationBugTrackerItem.OwnerObject = destinationResult;
                                        destinationBugTrackerItem.ResetID();
                                        destinationBugTrackerItem.Store(storeOptions);
                                    }
                                }
                            }
                        }
                    }

                    // copy attributes
                    AttributeCloneController.CopyAttributesFrom(destinationVariant, destinationProject, sourceVariant);
                }
            }

            // When nothing was copied, the method returns without touching the destination's
            // primary flags or hierarchy.
            if (copiedVariants == 0)
            {
                return 0;
            }

            // This holds every variant of the destination, including any it had before this call.
            PlannedTestCaseVariantCollection variants = plannedTestCaseToCopyTo.Variants;
            // When data rows were used and some variant carries an execution data row but none is
            // primary, the first variant is made primary so that one exists.
            if (dataRows != null && dataRows.Count > 0)
            {
                if (variants.Any(static variant => variant.HasExecutionDataRow))
                {
                    if (!variants.Any(static variant => variant.IsPrimary))
                    {
                        variants[0].IsPrimary = true;
                        variants[0].Store(storeOptions);
                    }
                }
            }

            // Hierarchy IDs and order positions are recalculated for every destination variant,
            // but only after all copies are stored.
            foreach (PlannedTestCaseVariant destinationVariant in variants)
            {
                // calculate hierarchy id
                destinationVariant.RecalculateParentHierarchyIDs();

                // calculate order position
                destinationVariant.RecalculateParentHierarchyOrderPositions();
            }

            return copiedVariants;
        }

        /// <summary>
        /// Returns without creating anything when the PlannedTestCaseCopying delegate rejects the
        /// test case; a null delegate accepts every test case.
        /// </summary>
        public static void DeepClone(PlannedTestCase plannedTestCase, Project destinationProject, PlannedTestUnit newParent, PlannedTestCaseCopyOptions copyOptions, PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues, User user, DBObjectStoreOptions storeOptions = null)
        {
            if (copyOptions.PlannedTestCaseCopying != null)
            {
                if (!copyOptions.PlannedTestCaseCopying(plannedTestCase))
                {
                    return;
                }
            }

            PlannedTestCase destinationPlannedTestCase = destinationProject.TestRunManager.CreateNewPlannedTestCase();
            destinationPlannedTestCase.CopyFrom(plannedTestCase);
            // The run, plan and unit all come from newParent.
            destinationPlannedTestCase.TestRun = newParent.TestRun;
            destinationPlannedTestCase.TestPlan = newParent.TestPlan;
            destinationPlannedTestCase.PlannedTestUnit = newParent;
            destinationPlannedTestCase.QuickStyle = plannedTestCase.QuickStyle;
            // The copy takes a fresh order position for its type instead of the source's position.
            destinationPlannedTestCase.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(plannedTestCase.GetType());
            destinationPlannedTestCase.ResetID();

            // With KeepModifiedDates, the source's modified date is kept and automatic calculation
            // of that date is switched off for the copy.
            if (copyOptions.KeepModifiedDates)
            {
                destinationPlannedTestCase.DateModified = plannedTestCase.DateModified;
                destinationPlannedTestCase.AutoCalculateModifiedDate = false;
            }

            // The test case is stored before the attachments, permissions, tags, attributes, chain
            // link and variants are copied onto it.
            destinationPlannedTestCase.Store(storeOptions);

            // copy attachments
            AttachmentCloneController.CopyAttachmentsFrom(destinationPlannedTestCase, destinationProject, plannedTestCase);

            // copy permissions
            PermissionCloneController.CopyPermissionsFrom(destinationPlannedTestCase, destinationProject, plannedTestCase);

            // copy tags
            TagCloneController.CopyTagsFrom(destinationPlannedTestCase, plannedTestCase);

            // copy attributes
            AttributeCloneController.CopyAttributesFrom(destinationPlannedTestCase, destinationProject, plannedTestCase);

            // chain
            ChainingManager chainingManager = new(destinationProject);
            chainingManager.LinkChainElementToOtherChainElement(destinationPlannedTestCase, plannedTestCase, storeOptions);

            // copy variants
            if (CopyVariantsFrom(destinationPlannedTestCase, destinationProject, plannedTestCase, matchingPlannedTestCaseVariantValues, new PlannedTestCaseVariantCopyOptions(copyOptions), user, storeOptions) <= 0)
            {
                destinationPlannedTestCase.Delete();
            }
        }

        /// <summary>
        /// Copies the source variant's quick rows and their cells onto destinationVariant. With a
        /// data row, every text whose field starts with "Quick:" must be used by exactly one cell.
        /// A text left over throws a Conflict error here, and a missing text throws one in
        /// copyQuickCellsFrom. ToDictionary throws if the row holds the same field twice.
        /// </summary>
        private static void copyQuickRowsFrom(PlannedTestCaseVariant destinationVariant, Project destinationProject, PlannedTestCaseVariant sourceVariant, DBObjectStoreOptions storeOptions, TestDataBindingSnapshot dataRow)
        {
            // Makes sure the variant is stored before any rows are pointed at it.
            destinationVariant.StoreIfEmpty();
            Dictionary<string, TestDataText> quickTexts = dataRow?
                .Texts
                .Where(static text => text.Field.StartsWith("Quick:", StringComparison.Ordinal))
                .ToDictionary(static text => text.Field, static text => text, StringComparer.Ordinal);
            // index counts the source rows from 0 and forms the middle part of each quick text
            // key.
            int index = 0;
            foreach (PlannedTestCaseQuickRow sourceRow in sourceVariant.PlannedQuickRows)
            {
                PlannedTestCaseQuickRow destinationRow = destinationProject.TestRunManager.CreateNewPlannedTestCaseQuickRow();
                destinationRow.CopyFrom(sourceRow, AttributeMaterialization.Leave);
                destinationRow.ResetID();
                destinationRow.ResetUniqueID();
                destinationRow.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(sourceRow.GetType());
                destinationRow.PlannedVariant = destinationVariant;
                destinationRow.Store(storeOptions);

                copyQuickCellsFrom(destinationRow, destinationProject, sourceRow, storeOptions, quickTexts, index++);
            }
            // Any text still present here matched no cell.
            if (quickTexts is { Count: > 0 })
            {
                throw TestDataSetService.Error("Conflict");
            }
        }

        /// <summary>
        /// Copies one row's cells. index is the row's 0-based position among the source rows.
        /// </summary>
        private static void copyQuickCellsFrom(PlannedTestCaseQuickRow destinationQuickRow, Project destinationProject, PlannedTestCaseQuickRow sourceQuickRow, DBObjectStoreOptions storeOptions, Dictionary<string, TestDataText> quickTexts, int index)
        {
            destinationQuickRow.StoreIfEmpty();
            foreach (PlannedTestCaseQuickCell sourceCell in sourceQuickRow.PlannedCells)
            {
                PlannedTestCaseQuickCell destinationCell = destinationProject.TestRunManager.CreateNewPlannedTestCaseQuickCell();
                destinationCell.CopyFrom(sourceCell, AttributeMaterialization.Leave);
                destinationCell.ResetID();
                destinationCell.ResetUniqueID();
                destinationCell.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(sourceQuickRow.GetType());
                destinationCell.PlannedQuickRow = destinationQuickRow;
                // With a data row, each cell takes its value from the text keyed
                // Quick:{row}:{field ID}; for example, row 1 and field 7 give Quick:1:7. Remove
                // both reads the text and consumes it, which lets copyQuickRowsFrom detect
                // leftovers.
                if (quickTexts != null)
                {
                    if (!quickTexts.Remove($"Quick:{index}:{sourceCell.QuickStyleFieldID}", out TestDataText dataCell))
                    {
                        throw TestDataSetService.Error("Conflict");
                    }
                    destinationCell.ValueRaw = dataCell.Raw;
                    // Value gets the HTML form only when the cell's field allows Markdown. A cell
                    // without a field gets the raw text.
                    destinationCell.Value = destinationCell.QuickStyleField?.FieldInfo.AllowMarkdown ?? false ? dataCell.Html : dataCell.Raw;
                }
                destinationCell.Store(storeOptions);
                // The cell's attachments are copied after the cell is stored.
                AttachmentCloneController.CopyAttachmentsFrom(destinationCell, destinationProject, sourceCell);
            }
        }
    }
}
