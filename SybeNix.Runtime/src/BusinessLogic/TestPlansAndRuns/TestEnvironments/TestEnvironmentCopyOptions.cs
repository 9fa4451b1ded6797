/*
 * Holds the settings that steer copying of a test environment and its runs; the values come either
 * from fixed defaults or from a test plan's copy options.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    public class TestEnvironmentCopyOptions
    {
        /// <summary>
        /// The defaults copy result items and bug tracker items and clone all test cases;
        /// KeepModifiedDates and RefreshTestCasesFromLibrary stay false, and both delegates stay
        /// null.
        /// </summary>
        public TestEnvironmentCopyOptions()
        {
            CopyTestCaseResultItems = true;
            CopyBugTrackerItems = true;
            CloneMode = TestRunCloneMode.CloneAllTestCases;
        }

        /// <summary>
        /// Takes over all seven settings one to one from the plan-level options, so environment
        /// copies made during a plan copy use the same settings.
        /// </summary>
        public TestEnvironmentCopyOptions(TestPlanCopyOptions copyFrom)
        {
            CopyTestCaseResultItems = copyFrom.CopyTestCaseResultItems;
            CopyBugTrackerItems = copyFrom.CopyBugTrackerItems;
            CloneMode = copyFrom.CloneMode;
            PlannedTestCaseCopying = copyFrom.PlannedTestCaseCopying;
            PlannedTestCaseVariantCopying = copyFrom.PlannedTestCaseVariantCopying;
            KeepModifiedDates = copyFrom.KeepModifiedDates;
            RefreshTestCasesFromLibrary = copyFrom.RefreshTestCasesFromLibrary;
        }

        public bool KeepModifiedDates { get; set; }

        public bool CopyTestCaseResultItems { get; set; }
        public bool CopyBugTrackerItems { get; set; }
        public bool RefreshTestCasesFromLibrary { get; set; }
        public TestRunCloneMode CloneMode { get; set; }

        public PlannedTestCaseCopyingDelegate PlannedTestCaseCopying { get; set; }
        public PlannedTestCaseVariantCopyingDelegate PlannedTestCaseVariantCopying { get; set; }
    }
}
