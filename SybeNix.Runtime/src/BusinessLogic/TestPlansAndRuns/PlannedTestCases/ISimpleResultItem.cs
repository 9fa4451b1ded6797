/*
 * Read-only view of one test result entry: its ID and table, the result and its ID, start, finish
 * and duration, the users involved, the test case and variant IDs, a date for cumulation, and the
 * PlannedTestCaseResultItem behind it.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public interface ISimpleResultItem
	{
		int ID { get; }
		string TableName { get; }
		string Description { get; }
		int TestResultID { get; }
		TestResults.TestResult TestResult { get; }
		System.TimeSpan Duration { get; }
		System.DateTime DateFinished { get; }
		System.DateTime DateStarted { get; }
		UserManagement.User UserModified { get; }
		UserManagement.User TestingUser { get; }
		PlannedTestCaseResultItem RealResultItem { get; }
		int TestCaseID { get; }
		int TestCaseVariantID { get; }
		System.DateTime CumulationRelevantDate { get; }
	}
}
