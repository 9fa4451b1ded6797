using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
    /// <summary>
    /// The settings for copying a test run
    /// </summary>
    public class TestRunCopyOptions
    {
        /// <summary>
        /// Creates an instance of <see cref="TestRunCopyOptions"/>
        /// </summary>
        public TestRunCopyOptions()
        {
            // Defaults copy neither results nor bug tracker items and clone all test cases; the
            // copy delegates stay null and modified dates are not kept.
            CopyTestCaseResultItems = false;
            CopyBugTrackerItems = false;
            CloneMode = TestRunCloneMode.CloneAllTestCases;
        }

        /// <summary>
        /// Creates an instance of <see cref="TestRunCopyOptions"/>
        /// </summary>
        /// <param name="copyFrom">The settings to copy the properties from</param>
        public TestRunCopyOptions(TestEnvironments.TestEnvironmentCopyOptions copyFrom)
        {
            // Takes over every setting of the environment options, including the copy delegates
            // and KeepModifiedDates, which have no public setter and can only be set this way.
            CopyTestCaseResultItems = copyFrom.CopyTestCaseResultItems;
            CopyBugTrackerItems = copyFrom.CopyBugTrackerItems;
            CloneMode = copyFrom.CloneMode;
            PlannedTestCaseCopying = copyFrom.PlannedTestCaseCopying;
            PlannedTestCaseVariantCopying = copyFrom.PlannedTestCaseVariantCopying;
            KeepModifiedDates = copyFrom.KeepModifiedDates;
            RefreshTestCasesFromLibrary = copyFrom.RefreshTestCasesFromLibrary;
        }

        /// <summary>
        /// Gets or sets the current value if result items shall be copied too
        /// </summary>
        public bool CopyTestCaseResultItems
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the current value if modification dates shall be kept intact
        /// </summary>
        public bool KeepModifiedDates
        {
            get;
            // Private setter: only the constructor taking environment options can set this to
            // true.
            private set;
        }

        /// <summary>
        /// Gets or sets the current value if bug tracker items shall be copied too
        /// (e.g. TestCaseTestRunItems, BugReports)
        /// </summary>
        public bool CopyBugTrackerItems
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the current value indicating whether content of test case library should be refreshed with current content
        /// </summary>
        public bool RefreshTestCasesFromLibrary
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the test run clone mode
        /// </summary>
        public TestRunCloneMode CloneMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the <see cref="PlannedTestCases.PlannedTestCaseCopyingDelegate"/>
        /// </summary>
        public PlannedTestCases.PlannedTestCaseCopyingDelegate PlannedTestCaseCopying
        {
            get;
            // Null unless copied from environment options; callers must handle a missing delegate.
            private set;
        }

        /// <summary>
        /// Gets the <see cref="PlannedTestCases.PlannedTestCaseVariantCopyingDelegate"/>
        /// </summary>
        public PlannedTestCases.PlannedTestCaseVariantCopyingDelegate PlannedTestCaseVariantCopying
        {
            get;
            private set;
        }

    }


}
