/*
 * Typed collection of planned test units. The sequence constructors pass their items to the base
 * with a true flag and then sort them, and one of them also records an owning parent unit.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

public class PlannedTestUnitCollection
  : DBObjectCollectionBase<PlannedTestUnit> {

  public PlannedTestUnitCollection() { }

  public PlannedTestUnitCollection(IEnumerable<PlannedTestUnit> collection) : base(collection, true) {
    Sort();
  }

  public PlannedTestUnitCollection(PlannedTestUnit parent,
    IEnumerable<PlannedTestUnit> collection) : base(collection, true) {
    PlannedTestUnit = parent;
    Sort();
  }

  /// <summary>
  /// Only the parent constructor sets it; it is null otherwise.
  /// </summary>
  public PlannedTestUnit PlannedTestUnit { get; }

  /// <summary>
  /// Gets all planned test cases that are direct children of the planned test 
  /// units in this collection.
  /// </summary>
  public PlannedTestCaseCollection PlannedTestCases {
    // Builds a new collection on every read, so repeated reads query each unit's children again.
    get {
      PlannedTestCaseCollection result
        = new PlannedTestCaseCollection();
      foreach (PlannedTestUnit plannedTestUnit in this) {
        result.AddRange(plannedTestUnit.GetChildPlannedTestCases(false));
      }
      return result;
    }
  }
}
