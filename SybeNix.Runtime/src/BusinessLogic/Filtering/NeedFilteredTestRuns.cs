/*
 * Callback that returns a test plan's or environment's test runs selected by tree filter
 * information.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.Filtering
{
    public delegate TestRunCollection NeedFilteredTestRuns(DBObjectBase testPlanOrTestEnvironment, TreeFilterInformation filterInformation);
}
