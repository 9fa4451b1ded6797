/*
 * Tree-walking helpers for planned test units. Two recursive methods flatten a unit's subtree into
 * a collection supplied by the caller. DoGetChildItems copies the unit and test case hierarchy
 * into a generic tree of holder nodes. The navigation methods find a unit's neighbours by its
 * position in the test run's flattened unit list, or among its siblings.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

internal static class PlannedTestUnitController {

  /// <summary>
  /// Depth first: test cases of nested units are added before the unit's own direct cases. For unit
  /// A with case a1 and child B with case b1, the result is b1, a1.
  /// </summary>
  internal static void
    DoGetAllPlannedTestCasesDeepFlat(PlannedTestUnit plannedTestUnit,
      PlannedTestCaseCollection result
    ) {

    foreach (PlannedTestUnit childPlannedTestUnit in plannedTestUnit.GetChildPlannedTestUnits(false)) {
      DoGetAllPlannedTestCasesDeepFlat(childPlannedTestUnit, result);
    }

    foreach (PlannedTestCase plannedTestCase in plannedTestUnit.GetChildPlannedTestCases(false)) {
      result.Add(plannedTestCase);
    }
  }

  /// <summary>
  /// Pre-order: each child is added before its descendants, and the starting unit itself is not
  /// added. For A containing B, which contains C, the result is B, C.
  /// </summary>
  internal static void DoGetAllPlannedTestUnitsDeepFlat(PlannedTestUnit plannedTestUnit,
    PlannedTestUnitCollection result
  ) {

    foreach (PlannedTestUnit childPlannedTestUnit in plannedTestUnit.GetChildPlannedTestUnits(false)) {
      result.Add(childPlannedTestUnit);
      DoGetAllPlannedTestUnitsDeepFlat(childPlannedTestUnit, result);
    }
  }

  /// <summary>
  /// Without a parent item, the roots are the test plan's template roots when there is no test run,
  /// otherwise the run's roots. With a parent item, its child units are used. Each unit is added
  /// and followed at once by its subtree, and the parent's test cases come after all units.
  /// </summary>
  public static void
    DoGetChildItems(TestPlan testPlan,
      TestRun testRun,
      ITree<PlannedTestUnitOrCaseHolder> destination,
      INode<PlannedTestUnitOrCaseHolder> parentDestinationNode,
      PlannedTestUnit parentItem) {

    PlannedTestUnitCollection plannedTestUnitCollection;
    if (DBObjectBase.IsNullOrEmpty(parentItem)) {
      plannedTestUnitCollection = DBObjectBase.IsNullOrEmpty(testRun)
        ? testPlan.TemplateRootPlannedTestUnits
        : testRun.GetRootPlannedTestUnits();
    } else {
      plannedTestUnitCollection = parentItem.GetChildPlannedTestUnits(false);
    }

    foreach (PlannedTestUnit plannedTestUnit in plannedTestUnitCollection) {
      if (DBObjectBase.IsNullOrEmpty(plannedTestUnit)) {
        continue;
      }

      INode<PlannedTestUnitOrCaseHolder> newParentDestinationNode;
      // A null destination node means the top level of the tree.
      if (parentDestinationNode == null) {
        newParentDestinationNode =
          destination.AddChild(new PlannedTestUnitOrCaseHolder(plannedTestUnit));
      } else {
        newParentDestinationNode =
          parentDestinationNode.AddChild(new PlannedTestUnitOrCaseHolder(plannedTestUnit));
      }

      DoGetChildItems(testPlan, testRun, destination, newParentDestinationNode, plannedTestUnit);
    }

    // The root level has no owning unit, so test cases are collected only beneath a unit.
    if (!DBObjectBase.IsNullOrEmpty(parentItem))
      foreach (PlannedTestCase plannedTestCase in
               parentItem.GetChildPlannedTestCases(false)) {
        if (DBObjectBase.IsNullOrEmpty(plannedTestCase)) {
          continue;
        }

        if (parentDestinationNode == null) {
          destination.AddChild(new PlannedTestUnitOrCaseHolder(plannedTestCase));
        } else {
          parentDestinationNode.AddChild(new PlannedTestUnitOrCaseHolder(plannedTestCase));
        }
      }
  }

  /// <summary>
  /// Linear search by ID through the run's flattened unit list. Returns null for the last entry and
  /// throws when the unit is not in the list at all.
  /// </summary>
  private static PlannedTestUnit doGetNext(PlannedTestUnit plannedTestUnit) {

    if (DBObjectBase.IsNullOrEmpty(plannedTestUnit)) {
      throw new ArgumentNullException(nameof(plannedTestUnit));
    }

    PlannedTestUnitCollection tmp = plannedTestUnit.TestRun.GetAllPlannedTestUnitsDeepFlat();
    for (int i = 0; i < tmp.Count; i++) {
      if (tmp[i].ID == plannedTestUnit.ID) {
        if (i >= tmp.Count - 1) {
          return null;
        }
        return tmp[i + 1];
      }
    }

    throw new Exception("Next test unit not found.");
  }

  /// <summary>
  /// Mirror of doGetNext: returns null for the first entry and throws when the unit is absent.
  /// </summary>
  private static PlannedTestUnit doGetPrevious(PlannedTestUnit plannedTestUnit) {

    if (DBObjectBase.IsNullOrEmpty(plannedTestUnit)) {
      throw new ArgumentNullException(nameof(plannedTestUnit));
    }

    PlannedTestUnitCollection tmp = plannedTestUnit.TestRun.GetAllPlannedTestUnitsDeepFlat();
    for (int i = 0; i < tmp.Count; i++) {
      if (tmp[i].ID == plannedTestUnit.ID) {
        if (i > 0)
          return tmp[i - 1];
        return null;
      }
    }

    throw new Exception("Previous test unit not found.");
  }

  public static PlannedTestUnit GetNext(PlannedTestUnit plannedTestUnit) {
    return doGetNext(plannedTestUnit);
  }

  public static PlannedTestUnit GetPrevious(PlannedTestUnit plannedTestUnit) {
    return doGetPrevious(plannedTestUnit);
  }

  /// <summary>
  /// Scans the parent's child units and returns the one after the entry with a matching ID. Returns
  /// null when the unit is last or not found, and relies on Parent to list the siblings.
  /// </summary>
  public static PlannedTestUnit GetNextSibling(PlannedTestUnit plannedTestUnit) {
    PlannedTestUnit parent = plannedTestUnit.Parent;
    bool doReturn = false;
    foreach (PlannedTestUnit sibling in parent.GetChildPlannedTestUnits(false)) {
      if (sibling.ID == plannedTestUnit.ID) {
        doReturn = true;
        continue;
      }
      if (doReturn) {
        return sibling;
      }
    }
    return null;
  }
}
