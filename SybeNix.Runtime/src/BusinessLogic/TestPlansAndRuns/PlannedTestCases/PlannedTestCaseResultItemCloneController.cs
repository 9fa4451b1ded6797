/*
 * Declares an empty class with no members, state or behavior.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseResultItemCloneController
{
}
