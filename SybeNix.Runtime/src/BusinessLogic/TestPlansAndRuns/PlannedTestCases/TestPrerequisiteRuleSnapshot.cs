/*
 * An immutable record pairing a test case ID and title with its dependency rule.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public sealed record TestPrerequisiteRuleSnapshot(int TestCaseID, string Title, TestCaseDependencyRule Rule);
}
