/*
 * Holds the outcome of filling a test run: a root database object and two settable flags reporting
 * deletions and copies.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
    public sealed class FillTestRunWithTestUnitsAndTestCasesResult
    {
        public DBObjectBase RootItem { get; set; }

        public bool SomeEmptyWereDeleted { get; set; }

        public bool SomeWereCopied { get; set; }
    }
}
