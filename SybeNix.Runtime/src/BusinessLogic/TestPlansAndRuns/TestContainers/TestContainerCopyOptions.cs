/*
 * Options for copying a test container tree: what to copy, an optional new root name, callbacks
 * and a cancellation source. The constructor turns on copying of permissions, planned test units
 * and cases, and test runs, and selects cloning all test cases. The other flags start false and
 * the references start null.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
    public class TestContainerCopyOptions
    {
        public TestContainerCopyOptions()
            : base()
        {
            this.CopyPermissions = true;
            this.CopyPlannedTestUnitsAndTestCases = true;
            this.CopyTestRuns = true;
            this.CloneMode = TestRunCloneMode.CloneAllTestCases;
        }

        public bool CopyPermissions { get; set; }

        public bool KeepModifiedDates { get; set; }

        public bool CopyPlannedTestUnitsAndTestCases { get; set; }

        public bool CopyTestRuns { get; set; }

        public bool RefreshTestCasesFromLibrary { get; set; }

        public string NewElementName { get; set; }

        /// <summary>
        /// Called with the source and its copy after each container's subtree is cloned; when null,
        /// no callback runs.
        /// </summary>
        public TestContainerCopiedDelegate TestContainerCopied { get; set; }

        public PlannedTestCaseCopyingDelegate PlannedTestCaseCopying { get; set; }

        public TestPlanCopiedDelegate TestPlanCopied { get; set; }
        
        public TestRunCloneMode CloneMode { get; set; }

        /// <summary>
        /// Checked before each child container and test plan during a deep clone.
        /// </summary>
        public IAsynchronousCancel AsynchronousCancel { get; set; }
    }
}
