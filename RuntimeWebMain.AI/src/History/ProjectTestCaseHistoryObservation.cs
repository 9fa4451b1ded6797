/*
 * One recorded result of a test case within a test run.
 */
namespace RuntimeWebMain.AI.History;
public sealed record ProjectTestCaseHistoryObservation(long ResultId, long TestCaseId, string TestCaseTitle, long TestRunId, string TestRunTitle, DateTime CompletedUtc, ProjectHistoryOutcome Outcome);
