/*
 * Settable container for one outcome: a test case reference and two integer counters, both
 * starting at zero.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.TestCaseCreation;
public sealed class TestCasesFromRequirementsCreatorResult
{
    public global::SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase FirstTestCase { get; set; }

    public int SuccessCount { get; set; }

    public int FailedCount { get; set; }
}
