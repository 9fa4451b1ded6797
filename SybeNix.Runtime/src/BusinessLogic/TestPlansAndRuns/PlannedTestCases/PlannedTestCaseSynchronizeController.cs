/*
 * Brings a planned test case and its nested planned objects into line with the test case it was
 * planned from. The entry method copies the case's own data and replaces its attachments,
 * permissions and attributes with copies of the source's, then hands over to the variant sync.
 * Variants, their values, their quick rows and those rows' cells are each synced the same way.
 * Each source child is matched to a planned child by the stored source ID, a planned child is
 * created when none matches, and the child is copied and stored. Finally, planned children whose
 * source ID no longer exists are deleted, unless other elements still refer to them.
 */
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases {
  public static class PlannedTestCaseSynchronizeController {
    /// <summary>
    /// The planned case is stored before its child objects are replaced, and the variant sync runs
    /// last. Attachments, permissions and attributes are deleted outright and copied again rather
    /// than matched, so the planned case ends up holding copies of the source's set and nothing
    /// else. The project for these clone calls comes from the current host, while the variant sync
    /// takes it from the planned case.
    /// </summary>
    internal static void SynchronizePlannedTestCaseFromTestCase(TestCase testCase, PlannedTestCase plannedTestCase) {
      Project project = Host.Current.CurrentProject;
      plannedTestCase.CopyFrom(testCase);
      plannedTestCase.Store();

      ((IAttachmentAware)plannedTestCase).DeleteAllAttachments();
      ((IPermittableObject)plannedTestCase).DeleteAllPermissions();
      ((IAttributeAware)plannedTestCase).DeleteAllAttributes();

      AttachmentCloneController.CopyAttachmentsFrom(plannedTestCase, project, testCase);
      PermissionCloneController.CopyPermissionsFrom(plannedTestCase, project, testCase);
      AttributeCloneController.CopyAttributesFrom(plannedTestCase, project, testCase);

      SynchronizePlannedTestCaseVariantsFromTestCase(plannedTestCase, testCase);
    }

    /// <summary>
    /// Works in two passes. The first pass goes over the source variants, updating or creating a
    /// planned variant for each and, for each non-null source, syncing its values and quick rows.
    /// The second pass goes over the planned variants and removes those left without a source.
    /// Matching compares each planned variant's TestCaseVariantID with a source variant's ID, a
    /// nested scan over both collections.
    /// </summary>
    internal static void SynchronizePlannedTestCaseVariantsFromTestCase(PlannedTestCase plannedTestCase, TestCase testCase) {
      TestCaseVariantCollection testCaseVariants = testCase.Variants;
      foreach (TestCaseVariant testCaseVariant in testCaseVariants) {
        PlannedTestCaseVariant plannedTestCaseVariant = null;
        bool found = false;
        // A null source entry skips the lookup, so it always gets a newly created planned variant,
        // which is stored without any copied data.
        if (testCaseVariant != null) {
          PlannedTestCaseVariantCollection plannedTestCaseVariants = plannedTestCase.Variants;
          foreach (PlannedTestCaseVariant ptcv in plannedTestCaseVariants) {
            if (testCaseVariant.ID == ptcv.TestCaseVariantID) {
              plannedTestCaseVariant = ptcv;
              found = true;
              break;
            }
          }
        }

        if (!found) {
          plannedTestCaseVariant = plannedTestCase.Project.TestRunManager.CreateNewPlannedTestCaseVariant();
          plannedTestCaseVariant.PlannedTestCase = plannedTestCase;
          plannedTestCaseVariant.TestCaseVariant = testCaseVariant;
        }

        if (testCaseVariant != null) {
          PlannedTestCaseVariantCloneController.CopyFrom(plannedTestCaseVariant, testCaseVariant, AttributeMaterialization.Expand);
        }
        // The variant is stored before its values and quick rows are synced, and the new values
        // and rows created there are linked to it.
        plannedTestCaseVariant.Store();

        if (testCaseVariant != null) {
          // Copy and update the PlannedTestCaseVariantValue rows as well
          foreach (TestCaseVariantValue testCaseVariantValue in testCaseVariant.TestCaseVariantValues) {
            PlannedTestCaseVariantValue plannedTestCaseVariantValue = null;
            bool foundTcvv = false;

            // The planned values are read again for every source value. When the collection is
            // null, every source value gets a new planned value.
            PlannedTestCaseVariantValueCollection plannedTestCaseVariantValues = plannedTestCaseVariant.PlannedTestCaseVariantValues;
            if (plannedTestCaseVariantValues != null) {
              foreach (PlannedTestCaseVariantValue ptcvv in plannedTestCaseVariantValues) {
                if (ptcvv.TestCaseVariantValueID == testCaseVariantValue.ID) {
                  plannedTestCaseVariantValue = ptcvv;
                  foundTcvv = true;
                  break;
                }
              }
            }

            if (!foundTcvv) {
              plannedTestCaseVariantValue = plannedTestCase.Project.TestRunManager.CreateNewPlannedTestCaseVariantValue();
              plannedTestCaseVariantValue.PlannedTestCaseVariant = plannedTestCaseVariant;
              plannedTestCaseVariantValue.TestCaseVariantValue = testCaseVariantValue;
            }
            // The variant value is overwritten on existing and new planned values alike, so a
            // changed source value reaches the plan.
            plannedTestCaseVariantValue.TestVariantValue = testCaseVariantValue.TestVariantValue;
            plannedTestCaseVariantValue.Store();
          }

          // Remove all obsolete PlannedTestCaseVariantValue references
          var dtcvvToDelete = new List<PlannedTestCaseVariantValue>();
          {
            PlannedTestCaseVariantValueCollection plannedTestCaseVariantValues = plannedTestCaseVariant.PlannedTestCaseVariantValues;
            if (plannedTestCaseVariantValues != null) {
              foreach (PlannedTestCaseVariantValue plannedTestCaseVariantValue in plannedTestCaseVariantValues) {
                bool deleteTestCaseVariantValue = true;
                foreach (TestCaseVariantValue testCaseVariantValue in testCaseVariant.TestCaseVariantValues) {
                  if (plannedTestCaseVariantValue.TestCaseVariantValueID == testCaseVariantValue.ID) {
                    deleteTestCaseVariantValue = false;
                    break;
                  }
                }

                if (deleteTestCaseVariantValue) {
                  dtcvvToDelete.Add(plannedTestCaseVariantValue);
                }
              }
            }
            // Obsolete values are gathered first and deleted in a separate pass, so the collection
            // being scanned is not changed mid-loop. A value still referred to by other elements
            // stays in place even though its source is gone.
            foreach (PlannedTestCaseVariantValue rtcvvToDelete in dtcvvToDelete.Where(rtcvvToDelete => !rtcvvToDelete.HasReferringElements)) {
              rtcvvToDelete.Delete();
            }
          }

          SynchronizePlannedTestCaseQuickRowsFromTestCaseVariant(plannedTestCaseVariant, testCaseVariant);
        }
      }

      // Example: source variants with IDs 1 and 2 against planned variants linked to 1 and 3 put
      // only the one linked to 3 in the list, and it is deleted only if nothing refers to it.
      // Planned variants created in the first pass are included in this scan and always find their
      // source.
      var vToDelete = new List<PlannedTestCaseVariant>();
      {
        var variants = plannedTestCase.Variants;
        foreach (PlannedTestCaseVariant plannedTestCaseVariant in variants) {
          bool deleteVariant = true;
          foreach (TestCaseVariant testCaseVariant in testCaseVariants) {
            if (testCaseVariant.ID == plannedTestCaseVariant.TestCaseVariantID) {
              deleteVariant = false;
              break;
            }
          }

          if (deleteVariant) {
            vToDelete.Add(plannedTestCaseVariant);
          }
        }

        foreach (PlannedTestCaseVariant rVariantToDelete in vToDelete) {
          if (!rVariantToDelete.HasReferringElements) {
            rVariantToDelete.Delete();
          }
        }
      }
    }

    /// <summary>
    /// Repeats the variant pattern one level down for quick rows and their cells. Rows are matched
    /// by TestCaseQuickRowID and cells by TestCaseQuickCellID, and missing ones are created through
    /// the source variant's project. Each is copied and stored, then unmatched planned rows and
    /// cells that nothing refers to are deleted.
    /// </summary>
    private static void SynchronizePlannedTestCaseQuickRowsFromTestCaseVariant(PlannedTestCaseVariant destinationPlannedTestCaseVariant, TestCaseVariant sourceTestCaseVariant) {
      TestCaseQuickRowCollection quickRows = sourceTestCaseVariant.QuickRows;
      foreach (TestCaseQuickRow testCaseQuickRow in quickRows) {
        PlannedTestCaseQuickRow plannedTestCaseQuickRow = null;
        bool found = false;
        // As with variants, a null source row always gets a new planned row, stored without copied
        // data, and it has no cells to sync.
        if (testCaseQuickRow != null) {
          PlannedTestCaseQuickRowCollection plannedTestCaseQuickRows = destinationPlannedTestCaseVariant.PlannedQuickRows;
          foreach (PlannedTestCaseQuickRow ptcqr in plannedTestCaseQuickRows) {
            if (testCaseQuickRow.ID == ptcqr.TestCaseQuickRowID) {
              plannedTestCaseQuickRow = ptcqr;
              found = true;
              break;
            }
          }
        }

        if (!found) {
          plannedTestCaseQuickRow = sourceTestCaseVariant.Project.TestRunManager.CreateNewPlannedTestCaseQuickRow();
          plannedTestCaseQuickRow.PlannedVariant = destinationPlannedTestCaseVariant;
          plannedTestCaseQuickRow.QuickRow = testCaseQuickRow;
        }

        if (testCaseQuickRow != null) {
          PlannedTestCaseQuickRowCloneController.CopyFrom(plannedTestCaseQuickRow, testCaseQuickRow, AttributeMaterialization.Expand);
        }

        plannedTestCaseQuickRow.Store();

        if (testCaseQuickRow != null) {
          // Copy and update the PlannedTestCaseQuickCell rows as well
          foreach (TestCaseQuickCell testCaseQuickCell in testCaseQuickRow.Cells) {
            PlannedTestCaseQuickCell plannedTestCaseQuickCell = null;
            bool foundCell = false;

            // A null planned cell collection means every source cell gets a new planned cell.
            PlannedTestCaseQuickCellCollection plannedTestCaseQuickCells = plannedTestCaseQuickRow.PlannedCells;
            if (plannedTestCaseQuickCells != null) {
              foreach (PlannedTestCaseQuickCell ptcqr in plannedTestCaseQuickCells) {
                if (ptcqr.TestCaseQuickCellID == testCaseQuickCell.ID) {
                  plannedTestCaseQuickCell = ptcqr;
                  foundCell = true;
                  break;
                }
              }
            }

            if (!foundCell) {
              plannedTestCaseQuickCell = sourceTestCaseVariant.Project.TestRunManager.CreateNewPlannedTestCaseQuickCell();
              plannedTestCaseQuickCell.PlannedQuickRow = plannedTestCaseQuickRow;
              plannedTestCaseQuickCell.QuickCell = testCaseQuickCell;
            }

            // QuickCell and QuickStyleFieldID are set after the copy, so these two come from the
            // source cell whatever the copy left in them.
            PlannedTestCaseQuickRowCloneController.CopyFrom(plannedTestCaseQuickCell, testCaseQuickCell, AttributeMaterialization.Expand);
            plannedTestCaseQuickCell.QuickCell = testCaseQuickCell;
            plannedTestCaseQuickCell.QuickStyleFieldID = testCaseQuickCell.QuickStyleFieldID;

            plannedTestCaseQuickCell.Store();
          }

          // Remove all obsolete PlannedTestCaseQuickCell references
          var dtcvvToDelete = new List<PlannedTestCaseQuickCell>();
          {
            PlannedTestCaseQuickCellCollection plannedTestCaseQuickCells = plannedTestCaseQuickRow.PlannedCells;
            if (plannedTestCaseQuickCells != null) {
              foreach (PlannedTestCaseQuickCell plannedTestCaseQuickCell in plannedTestCaseQuickCells) {
                bool deleteTestCaseQuickCell = true;
                foreach (TestCaseQuickCell testCaseQuickCell in testCaseQuickRow.Cells) {
                  if (plannedTestCaseQuickCell.TestCaseQuickCellID == testCaseQuickCell.ID) {
                    deleteTestCaseQuickCell = false;
                    break;
                  }
                }

                if (deleteTestCaseQuickCell) {
                  dtcvvToDelete.Add(plannedTestCaseQuickCell);
                }
              }
            }
            // Unmatched cells still referred to by other elements are kept. The rest are deleted
            // only after the scan has finished.
            foreach (PlannedTestCaseQuickCell rtcqcToDelete in dtcvvToDelete.Where(rtcqcToDelete => !rtcqcToDelete.HasReferringElements)) {
              rtcqcToDelete.Delete();
            }
          }
        }
      }

      // Planned rows are checked against the source variant's QuickRows, read again here. Example:
      // source rows 5 and 6 with planned rows linked to 5, 6 and 7 leave only the row linked to 7
      // as a candidate, and it is deleted only when nothing refers to it.
      var rToDelete = new List<PlannedTestCaseQuickRow>();
      {
        var quickRow = destinationPlannedTestCaseVariant.PlannedQuickRows;
        foreach (PlannedTestCaseQuickRow plannedTestCaseQuickRow in quickRow) {
          bool deleteRow = true;
          foreach (TestCaseQuickRow testCaseQuickRow in sourceTestCaseVariant.QuickRows) {
            if (testCaseQuickRow.ID == plannedTestCaseQuickRow.TestCaseQuickRowID) {
              deleteRow = false;
              break;
            }
          }

          if (deleteRow) {
            rToDelete.Add(plannedTestCaseQuickRow);
          }
        }

        foreach (PlannedTestCaseQuickRow rtcqrToDelete in rToDelete) {
          if (!rtcqrToDelete.HasReferringElements) {
            rtcqrToDelete.Delete();
          }
        }
      }
    }
  }
}
