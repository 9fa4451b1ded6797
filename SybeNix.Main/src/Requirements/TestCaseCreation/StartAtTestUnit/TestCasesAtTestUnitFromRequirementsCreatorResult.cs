/*
 * Holds the outcome of a creation run: the first test case, and the success and failure counts.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.Requirements.TestCaseCreation.StartAtTestUnit;

public sealed class TestCasesAtTestUnitFromRequirementsCreatorResult
{
  public TestCase? FirstTestCase { get; set; }
  public int SuccessCount { get; set; }
  public int FailedCount { get; set; }
}
