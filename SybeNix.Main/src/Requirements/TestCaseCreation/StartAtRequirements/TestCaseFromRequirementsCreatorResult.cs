/*
 * Outcome of one run: first created test case, plus counts of created and review-rejected
 * chapters.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.Requirements.TestCaseCreation.StartAtRequirements;

public sealed class TestCaseFromRequirementsCreatorResult
{
    public TestCase FirstTestCase { get; set; }

    public int SuccessCount { get; set; }

    public int FailedCount { get; set; }
}
