/*
 * Immutable outcome of re-checking an earlier answer: identifiers, both timestamps, per-status
 * claim counts, the strategies applied, the judged claims and limitations, all read by the
 * evidence builder.
 */
namespace RuntimeWebMain.AI.AnswerChallenge;

public sealed record AiAnswerChallengeResult(
    string Version,
    string StrategyVersion,
    Guid SourceTurnId,
    string ChallengeId,
    string CurrentSnapshotFingerprint,
    DateTime OriginalEvaluatedUtc,
    DateTime ChallengedUtc,
    int ConfirmedCount,
    int WeakenedCount,
    int ContradictedCount,
    int NotAssessableCount,
    IReadOnlyList<AiAnswerChallengeStrategy> AppliedStrategies,
    IReadOnlyList<AiAnswerClaim> Claims,
    IReadOnlyList<AiAnswerChallengeLimitation> Limitations);
