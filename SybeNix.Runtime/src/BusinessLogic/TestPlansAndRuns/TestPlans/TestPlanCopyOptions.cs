using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Options controlling what is copied when cloning a test plan.
    /// </summary>
    public class TestPlanCopyOptions
    {
        /// <summary>
        /// Initializes options from standard test container copy options.
        /// </summary>
        /// <param name="copyOptions">The standard container copy options.</param>
        public TestPlanCopyOptions(TestContainerCopyOptions copyOptions)
        {
            // Not carried over: NewElementName, CopyTestCaseResultItems, CopyBugTrackerItems and
            // PlannedTestCaseVariantCopying keep their defaults.
            CopyPermissions = copyOptions.CopyPermissions;
            CopyTemplatePlannedTestUnitsAndTestCases = copyOptions.CopyPlannedTestUnitsAndTestCases;
            CopyTestRuns = copyOptions.CopyTestRuns;
            PlannedTestCaseCopying = copyOptions.PlannedTestCaseCopying;
            TestPlanCopied = copyOptions.TestPlanCopied;
            CloneMode = copyOptions.CloneMode;
            KeepModifiedDates = copyOptions.KeepModifiedDates;
            RefreshTestCasesFromLibrary = copyOptions.RefreshTestCasesFromLibrary;
            AsynchronousCancel = copyOptions.AsynchronousCancel;
        }
        /// <summary>
        /// Initializes default copy options.
        /// </summary>
        public TestPlanCopyOptions()
        {
            // Defaults copy everything except result items and bug tracker items, do not refresh
            // from the library, and have no cancel source.
            CopyPermissions = true;
            CopyTemplatePlannedTestUnitsAndTestCases = true;
            CopyTestRuns = true;
            // Set explicitly so the default does not rest on the enum's zero value.
            CloneMode = TestRuns.TestRunCloneMode.CloneAllTestCases;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the creation/modification date should be copied.
        /// </summary>
        public bool KeepModifiedDates { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to copy permissions.
        /// </summary>
        public bool CopyPermissions { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to copy template planned test units and test cases.
        /// </summary>
        public bool CopyTemplatePlannedTestUnitsAndTestCases { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to copy test runs.
        /// </summary>
        public bool CopyTestRuns { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to refresh test cases from the library.
        /// </summary>
        public bool RefreshTestCasesFromLibrary { get; set; }
        /// <summary>
        /// Gets or sets the new element name to apply after copying.
        /// </summary>
        public string NewElementName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether test case result items should be copied.
        /// </summary>
        public bool CopyTestCaseResultItems { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether bug tracker items should be copied.
        /// </summary>
        public bool CopyBugTrackerItems { get; set; }

        /// <summary>
        /// Gets or sets an optional delegate invoked when a planned test case is copied.
        /// </summary>
        public PlannedTestCaseCopyingDelegate PlannedTestCaseCopying { get; set; }
        /// <summary>
        /// Gets or sets an optional delegate invoked when the test plan has been copied.
        /// </summary>
        public TestPlanCopiedDelegate TestPlanCopied { get; set; }
        /// <summary>
        /// Gets or sets an optional delegate invoked when a variant of a planned test case is copied.
        /// </summary>
        public PlannedTestCaseVariantCopyingDelegate PlannedTestCaseVariantCopying { get; set; }
        /// <summary>
        /// Gets or sets the mode used for cloning test run items.
        /// </summary>
        public TestRuns.TestRunCloneMode CloneMode { get; set; }
        /// <summary>
        /// Gets or sets the asynchronous cancellation source.
        /// </summary>
        public Code.ThreadPooling.IAsynchronousCancel AsynchronousCancel { get; set; }
    }
}
