/*
 * Deep-copies planned test units into a destination project and fills planned test units from test
 * units. Both public DeepClone overloads call the recursive doDeepClone. It creates and stores a
 * copy, recurses into the child units, then clones the child planned test cases through
 * PlannedTestCaseCloneController. handleDeepCloned then deletes any copy that has no children and
 * returns null in its place. A list of IDs created during the call is passed down the recursion,
 * and a source child whose ID is in it is skipped. This keeps a clone that lands inside its own
 * source subtree from being copied again.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

public static class PlannedTestUnitCloneController {

  /// <summary>
  /// Clones a unit as a root of the given test run with no parent unit. The variant value matches
  /// are forwarded to every test case clone. Returns null when the copy ended up empty and was
  /// deleted.
  /// </summary>
  public static PlannedTestUnit DeepClone(PlannedTestUnit plannedTestUnit,
    Project destinationProject,
    TestPlan newTestPlan,
    TestRun newParent,
    PlannedTestUnitCopyOptions copyOptions,
    PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues,
    User user,
    DBObjectStoreOptions storeOptions=null
  ) {

    // Fresh for each top-level call; each level of the recursion adds the ID of the clone it
    // stored.
    List<int> ignorePlannedTestUnitIDs = new List<int>();
    
    return handleDeepCloned(
      plannedTestUnit,
      doDeepClone(
        plannedTestUnit,
        destinationProject,
        newTestPlan,
        newParent,
        null,
        copyOptions,
        ignorePlannedTestUnitIDs,
        matchingPlannedTestCaseVariantValues,
        user,
        storeOptions)
      );
  }

  /// <summary>
  /// Clones a unit beneath another planned unit, taking the test plan and test run from that
  /// parent. No variant value matches are passed on.
  /// </summary>
  public static PlannedTestUnit DeepClone(PlannedTestUnit plannedTestUnit,
    Project destinationProject,
    PlannedTestUnit newParent,
    PlannedTestUnitCopyOptions copyOptions,
    User user,
    DBObjectStoreOptions storeOptions=null
  ) {

    List<int> ignorePlannedTestUnitIDs = new List<int>();
    
    return handleDeepCloned(
      plannedTestUnit,
      doDeepClone(
        plannedTestUnit,
        destinationProject,
        newParent.TestPlan,
        newParent.TestRun,
        newParent,
        copyOptions,
        ignorePlannedTestUnitIDs,
        null,
        user,
        storeOptions)
      );
  }

  private static PlannedTestUnit doDeepClone(PlannedTestUnit plannedTestUnit,
    Project destinationProject,
    TestPlan newTestPlan,
    TestRun newTestRun,
    PlannedTestUnit newParent,
    PlannedTestUnitCopyOptions copyOptions,
    ICollection<int> ignorePlannedTestUnitIDs,
    PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues,
    User user,
    DBObjectStoreOptions storeOptions
    ) {

    // Field values are copied first, then the clone gets a new identity, order position and
    // placement. The first Store happens only after that, so the stored copy does not carry the
    // source's ID or parent.
    PlannedTestUnit clone =
      destinationProject.TestRunManager.CreateNewPlannedTestUnit();
    clone.CopyFrom(plannedTestUnit, AttributeMaterialization.Leave);

    clone.ResetID();
    // The position is requested for the source's runtime type rather than copied, so the clone is
    // ordered as a newly added item.
    clone.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(plannedTestUnit.GetType());
    clone.TestRun = newTestRun;
    clone.TestPlan = newTestPlan;
    clone.Parent = newParent;
    clone.Store(storeOptions);
    
    // ID is read after Store, so Store must stay above this line.
    ignorePlannedTestUnitIDs.Add(clone.ID);

    // Child units are cloned before test cases, each recursively under this clone. A child clone
    // with no children is deleted by handleDeepCloned, and the null it returns is dropped here.
    foreach (PlannedTestUnit childPlannedTestUnit in plannedTestUnit.GetChildPlannedTestUnits(false)) {
      if (!ignorePlannedTestUnitIDs.Contains(childPlannedTestUnit.ID)) {
        handleDeepCloned(childPlannedTestUnit,
          doDeepClone(childPlannedTestUnit,
            destinationProject,
            clone.TestPlan,
            clone.TestRun,
            clone,
            copyOptions,
            ignorePlannedTestUnitIDs,
            matchingPlannedTestCaseVariantValues,
            user,
            storeOptions)
          );
      }
    }

    // Test cases are cloned after the child units, each with case options built from the unit
    // options.
    foreach (PlannedTestCase item in plannedTestUnit.GetChildPlannedTestCases(false)) {
      PlannedTestCaseCloneController.DeepClone(item,
        destinationProject,
        clone,
        new PlannedTestCaseCopyOptions(copyOptions),
        matchingPlannedTestCaseVariantValues,
        user,
        storeOptions);
    }

    return clone;
  }

  /// <summary>
  /// The source is used only in the log message. The check runs after the recursion has finished.
  /// For a source holding only an empty sub-unit, the sub-unit's clone is deleted first and the
  /// parent clone is checked afterwards.
  /// </summary>
  private static PlannedTestUnit handleDeepCloned(DBObjectBase cloneFrom, PlannedTestUnit cloned) {

    if (cloned != null && !cloned.HasChildren) {
      LogCentral.Current.Info("[PlannedTestUnitCloneController.handleDeepCloned] Planned test unit"
        + " with ID '{0}' has no children. Deleting again. Source planned test unit was ID "
        + "'{1}'.", cloned.ID, cloneFrom.ID);
      cloned.Delete();
      return null;
    }
    return cloned;
  }

  /// <summary>
  /// Description and TestUnitDescription receive the same text with images not expanded.
  /// DescriptionRaw is then assigned the result of copying inline images from the test unit to the
  /// planned unit, applied to that same description text.
  /// </summary>
  public static void
    CopyFromTestUnitToPlannedTestUnit(PlannedTestUnit plannedTestUnit, TestUnit testUnit) {

    plannedTestUnit.Description = testUnit.GetDescription(ImageExpandMode.None);
    plannedTestUnit.OrderPosition = testUnit.OrderPosition;
    plannedTestUnit.TestUnit = testUnit;
    plannedTestUnit.TestUnitDescription = testUnit.GetDescription(ImageExpandMode.None);
    plannedTestUnit.TestUnitOrderPosition = testUnit.OrderPosition;
    plannedTestUnit.TestUnitTitle = testUnit.Title;
    plannedTestUnit.DescriptionRaw = InlineImageCopyController.CopyInlineImages(
      testUnit, 
      plannedTestUnit, 
      testUnit.GetDescription(ImageExpandMode.None), 
      InlineImageCopyController.RenameKind.Auto);
  }

  /// <summary>
  /// Only the direct children of the tree root are walked. Each node is handed to
  /// TestRunCloneController with this unit's plan and run, and the two ref flags accumulate across
  /// all nodes. RootItem is the object produced for the first node, even if that is null. With no
  /// nodes it is never assigned.
  /// </summary>
  public static FillTestRunWithTestUnitsAndTestCasesResult
    FillWithTestUnitsAndTestCases(PlannedTestUnit plannedTestUnit,
      ITree<TestUnitOrCaseOrVariantHolder> items,
      TestCaseVariantValueCollectionCollection testCaseVariantValues) {

    FillTestRunWithTestUnitsAndTestCasesResult result =
      new FillTestRunWithTestUnitsAndTestCasesResult();

    bool someEmptyWereDeleted = false;
    bool someWereCopied = false;

    int count = 0;
    foreach (INode<TestUnitOrCaseOrVariantHolder> node in
      items.DirectChildren.Nodes) {

      DBObjectBase dbObject =
        TestRunCloneController.DoFillWithTestUnitsAndTestCases(plannedTestUnit.TestPlan,
          plannedTestUnit.TestRun,
          plannedTestUnit,
          node,
          testCaseVariantValues,
          ref someEmptyWereDeleted,
          ref someWereCopied);

      if (count == 0) {
        result.RootItem = dbObject;
      }
      count++;
    }
    result.SomeEmptyWereDeleted = someEmptyWereDeleted;
    result.SomeWereCopied = someWereCopied;

    return result;
  }
}
