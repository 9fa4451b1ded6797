/*
 * A two-valued choice passed where a bool could be used; No is 0.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public enum AddNotTestedOnesToo
    {
        No,
        Yes
    }
}
