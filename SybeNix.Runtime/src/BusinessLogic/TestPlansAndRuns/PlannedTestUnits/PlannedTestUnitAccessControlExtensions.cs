/*
 * Extension methods that return a planned test unit's direct child units or child test cases,
 * keeping only those the given user may view.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

public static class PlannedTestUnitAccessControlExtensions {

  public static PlannedTestUnitCollection GetChildPlannedTestUnitsAC(this PlannedTestUnit item,
    User user) {
    // A new controller per call binds the unit's project and the user, so its check method can be
    // passed straight to Where as the filter.
    PlannedTestUnitTreeController controller = new PlannedTestUnitTreeController(item.Project, user);
    return new PlannedTestUnitCollection(
      item.GetChildPlannedTestUnits(false).Where(controller.CanViewPlannedTestUnit));
  }

  public static PlannedTestCaseCollection GetChildPlannedTestCasesAC(this PlannedTestUnit item,
    User user) {

    PlannedTestCaseTreeController controller = new PlannedTestCaseTreeController(item.Project, user);
    return new PlannedTestCaseCollection(item.GetChildPlannedTestCases(false)
      .Where(controller.CanViewPlannedTestCase));
  }
}
