/*
 * Carries the settings DeepClone uses to decide which planned test cases, variants, result items
 * and bug-tracker items are copied, and whether modified dates are kept.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public class PlannedTestCaseCopyOptions
    {
        /// <summary>
        /// Takes all six settings over from the unit-level copy options.
        /// </summary>
        public PlannedTestCaseCopyOptions(PlannedTestUnitCopyOptions copyFrom)
        {
            CopyTestCaseResultItems = copyFrom.CopyTestCaseResultItems;
            CopyBugTrackerItems = copyFrom.CopyBugTrackerItems;
            PlannedTestCaseCopying = copyFrom.PlannedTestCaseCopying;
            PlannedTestCaseVariantCopying = copyFrom.PlannedTestCaseVariantCopying;
            CloneMode = copyFrom.CloneMode;
            KeepModifiedDates = copyFrom.KeepModifiedDates;
        }

        public bool KeepModifiedDates { get; set; }

        /// <summary>
        /// By default all test cases are copied, without result items or bug-tracker items and
        /// without keeping modified dates; the null delegates filter nothing.
        /// </summary>
        public PlannedTestCaseCopyOptions()
        {
            CopyTestCaseResultItems = false;
            CloneMode = TestRunCloneMode.CloneAllTestCases;
        }

        public TestRunCloneMode CloneMode { get; set; }

        public bool CopyTestCaseResultItems { get; set; }

        public bool CopyBugTrackerItems { get; set; }

        /// <summary>
        /// DeepClone checks this before it creates anything for a test case.
        /// </summary>
        public PlannedTestCaseCopyingDelegate PlannedTestCaseCopying { get; set; }

        public PlannedTestCaseVariantCopyingDelegate PlannedTestCaseVariantCopying { get; set; }
    }
}
