/*
 * Options for copying planned test units, either set to defaults or taken over from test run or
 * test plan copy options. The two copying constructors read the same six values.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

public class PlannedTestUnitCopyOptions {

  /// <summary>
  /// Defaults: no result items or bug tracker items are copied and all test cases are cloned. The
  /// delegates stay null and KeepModifiedDates stays false.
  /// </summary>
  public PlannedTestUnitCopyOptions() {
    CopyTestCaseResultItems = false;
    CopyBugTrackerItems = false;
    CloneMode = TestRunCloneMode.CloneAllTestCases;
  }

  public PlannedTestUnitCopyOptions(TestRunCopyOptions copyFrom) {
    CopyTestCaseResultItems = copyFrom.CopyTestCaseResultItems;
    CopyBugTrackerItems = copyFrom.CopyBugTrackerItems;
    PlannedTestCaseCopying = copyFrom.PlannedTestCaseCopying;
    PlannedTestCaseVariantCopying = copyFrom.PlannedTestCaseVariantCopying;
    CloneMode = copyFrom.CloneMode;
    KeepModifiedDates = copyFrom.KeepModifiedDates;
  }

  public PlannedTestUnitCopyOptions(TestPlanCopyOptions copyFrom) {
    CopyTestCaseResultItems = copyFrom.CopyTestCaseResultItems;
    CopyBugTrackerItems = copyFrom.CopyBugTrackerItems;
    PlannedTestCaseCopying = copyFrom.PlannedTestCaseCopying;
    PlannedTestCaseVariantCopying = copyFrom.PlannedTestCaseVariantCopying;
    CloneMode = copyFrom.CloneMode;
    KeepModifiedDates = copyFrom.KeepModifiedDates;
  }

  public TestRunCloneMode CloneMode { get; set; }

  public bool CopyTestCaseResultItems { get; set; }

  public bool CopyBugTrackerItems { get; set; }

  public bool KeepModifiedDates { get; set; }

  /// <summary>
  /// These are set only by the copying constructors, so an instance from the default constructor
  /// has neither delegate.
  /// </summary>
  public PlannedTestCaseCopyingDelegate PlannedTestCaseCopying { get; private set; }

  public PlannedTestCaseVariantCopyingDelegate PlannedTestCaseVariantCopying { get; private set; }
}
