/*
 * Constants and enums for challenging an earlier answer: version strings, caps on claims and
 * sources, and the statuses, limitations and strategies a result can carry.
 * IAiAnswerChallengeAnalyzer turns a request into a result.
 */
#nullable disable
namespace RuntimeWebMain.AI.AnswerChallenge;

public static class AiAnswerChallengeContract {
    public const string Version = "ai-answer-challenge/v1";
    public const string StrategyVersion = "answer-challenge-strategies/v1";
    /// <summary>
    /// With both caps applied, a result lists at most 20 × 5 = 100 claim sources.
    /// </summary>
    public const int MaximumClaims = 20;
    public const int MaximumSourcesPerClaim = 5;
}

public enum AiAnswerChallengeLimitation {
    OriginalScopeUnknown = 1,
    CurrentSnapshotUnavailable = 2,
    NoReplayableQuery = 3,
    OriginalDataLimited = 4,
    CurrentDataLimited = 5,
    SourceVisibilityChanged = 6,
    ModelInterpretationNotFactChecked = 7
}

public enum AiAnswerChallengeStatus {
    Confirmed = 1,
    Weakened = 2,
    Contradicted = 3,
    NotAssessable = 4
}

public enum AiAnswerChallengeStrategy {
    CurrentAuthorizedSnapshot = 1,
    DataCompletenessGuard = 2,
    SourceReauthorization = 3,
    ModelBoundary = 4
}

public interface IAiAnswerChallengeAnalyzer {
    /// <summary>
    /// The analysis is synchronous, the caller supplies the challenge time, and the token may be
    /// omitted.
    /// </summary>
    AiAnswerChallengeResult Analyze(
        AiAnswerChallengeRequest request,
        DateTime challengedUtc,
        CancellationToken cancellationToken = default);
}
