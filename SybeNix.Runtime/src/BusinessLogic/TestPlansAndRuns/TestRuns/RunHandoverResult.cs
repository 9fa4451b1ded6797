/*
 * Pairs a handover outcome with a mail status that stays null unless one is passed.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public sealed record RunHandoverResult(
    RunHandoverOutcome Outcome,
    TestRunHandoverMailStatus? MailStatus = null);
