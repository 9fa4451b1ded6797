/*
 * Defines two enums for a test's stability origin and outcome, each member pinned to an explicit
 * number so reordering keeps values.
 */
namespace RuntimeWebMain.QualityReports
{
    public enum TestStabilityOrigin
    {
        VerifiedAutomation = 0,
        OtherOrUnverified = 1,
        ChangedEvidence = 2,
        AutomatedCurrent = 3,
        AutomatedStale = 4,
        Unsupported = 5
    }

    public enum TestStabilityOutcome
    {
        None = 0,
        Success = 1,
        Partially = 2,
        Failure = 3,
        Failed = 4,
        NotExecuted = 5
    }
}
