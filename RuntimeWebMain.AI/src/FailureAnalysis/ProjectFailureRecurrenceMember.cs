/*
 * Carries one test result's run, environment and case identifiers and titles, completion time,
 * tester, evidence summary, and defect and change reference lists.
 */
namespace RuntimeWebMain.AI.FailureAnalysis;

public sealed record ProjectFailureRecurrenceMember(
    long ResultId,
    long TestRunId,
    string TestRunTitle,
    System.DateTime TestRunCompletedUtc,
    long TestEnvironmentId,
    string TestEnvironmentTitle,
    long TestCaseId,
    string TestCaseTitle,
    string Tester,
    string EvidenceSummary,
    System.Collections.Generic.IReadOnlyList<string> DefectReferences,
    System.Collections.Generic.IReadOnlyList<string> ChangeReferences);
