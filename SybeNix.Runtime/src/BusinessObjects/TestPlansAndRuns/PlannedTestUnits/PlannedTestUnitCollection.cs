#region using

using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits
{
  /// <summary>
  /// Typed collection of planned test units, sorted once on construction from a sequence, with an
  /// optional parent unit.
  /// </summary>
  public class PlannedTestUnitCollection : DBObjectCollectionBase<PlannedTestUnit>
  {
    #region private data members

    /// <summary>
    /// Null unless the parent constructor was used.
    /// </summary>
    private readonly PlannedTestUnit _plannedTestUnit;

    #endregion

    #region contructors

    public PlannedTestUnitCollection()
    {
    }

    public PlannedTestUnitCollection(IEnumerable<PlannedTestUnit> collection):base(collection)
    {
      Sort();
    }
    
    /// <summary>
    /// The parent is kept only for reference; items are not checked to belong to it.
    /// </summary>
    public PlannedTestUnitCollection(PlannedTestUnit parent, IEnumerable<PlannedTestUnit> collection)
      :base(collection)
    {
      _plannedTestUnit = parent;
      Sort();
    }
    
    #endregion

    #region public properties

    /// <summary>
    /// Gets the parent planned test unit.
    /// </summary>
    /// <value>The parent planned test unit.</value>
    public PlannedTestUnit PlannedTestUnit
    {
      get { return _plannedTestUnit; }
    }
    
    /// <summary>
    /// Gets all planned test cases.
    /// </summary>
    /// <value>All planned test cases.</value>
    public PlannedTestCaseCollection PlannedTestCases
    {
      // Builds a fresh collection on every read, so changes to the result do not affect this
      // collection. Cases appear grouped by unit in this collection's order; an empty collection
      // yields an empty result.
      get
      {
        PlannedTestCaseCollection ptcc = new PlannedTestCaseCollection();
      
        // build list of all planned test cases
        foreach(PlannedTestUnit ptu in this)
          ptcc.AddRange(ptu.GetChildPlannedTestCases());

        return ptcc;
      }
    }

    #endregion
  }
}
