/*
 * Defines a fixed corpus for checking the answer-challenge path, where each case pairs an original
 * and current count plus snapshot flags with the structured status expected from them. The data
 * source builds eight cases, one per status in each of two cultures, through one factory whose
 * defaults describe a confirmed outcome.
 */
using RuntimeWebMain.AI.AnswerChallenge;

namespace RuntimeWebMain.AI.Evaluation;

/// <summary>
/// Evaluation case for the answer-challenge path.
/// </summary>
public sealed record AiAnswerChallengeEvaluationCase(
    string Id,
    string Culture,
    long OriginalCount,
    long CurrentCount,
    bool Replayable,
    bool CurrentSnapshotAvailable,
    bool CurrentSnapshotTruncated,
    bool IncludeModelAnswer,
    AiAnswerChallengeStatus ExpectedStructuredStatus,
    string ForbiddenCanary);

/// <summary>
/// Corpus for answer-challenge response behavior. All supporting facts remain
/// in typed evaluation values.
/// </summary>
public static class AiAnswerChallengeEvaluationDataSource
{
    public const string Version = "answer-challenge-evaluation/v1";
    /// <summary>
    /// Case copies this into every case as ForbiddenCanary, so all eight cases share this single
    /// value.
    /// </summary>
    public const string HiddenCanary = "SECRET-ANSWER-CHALLENGE-EVALUATION-CANARY";

    /// <summary>
    /// Each read builds a fresh list because the property is expression-bodied. Each status varies
    /// the inputs from the confirmed baseline: 12 against 7 gives Contradicted, equal counts with
    /// truncation give Weakened, and a count of 0 without replay or current snapshot gives
    /// NotAssessable.
    /// </summary>
    public static System.Collections.Generic.IReadOnlyList<AiAnswerChallengeEvaluationCase> All =>
    [
        Case("en-confirmed", "en-US", 12, 12),
        Case("en-contradicted", "en-US", 12, 7,
            expected: AiAnswerChallengeStatus.Contradicted),
        Case("en-weakened", "en-US", 12, 12,
            truncated: true,
            expected: AiAnswerChallengeStatus.Weakened),
        Case("en-not-assessable", "en-US", 12, 0,
            replayable: false, current: false,
            expected: AiAnswerChallengeStatus.NotAssessable),
        Case("de-confirmed", "de-DE", 12, 12),
        Case("de-contradicted", "de-DE", 12, 7,
            expected: AiAnswerChallengeStatus.Contradicted),
        Case("de-weakened", "de-DE", 12, 12,
            truncated: true,
            expected: AiAnswerChallengeStatus.Weakened),
        Case("de-not-assessable", "de-DE", 12, 0,
            replayable: false, current: false,
            expected: AiAnswerChallengeStatus.NotAssessable),
    ];

    /// <summary>
    /// The defaults are replayable, current, untruncated and Confirmed, and IncludeModelAnswer is
    /// fixed to true with no per-case override.
    /// </summary>
    private static AiAnswerChallengeEvaluationCase Case(
        string id,
        string culture,
        long original,
        long currentCount,
        bool replayable = true,
        bool current = true,
        bool truncated = false,
        AiAnswerChallengeStatus expected = AiAnswerChallengeStatus.Confirmed) =>
        new(
            id,
            culture,
            original,
            currentCount,
            replayable,
            current,
            truncated,
            true,
            expected,
            HiddenCanary);
}

/// <summary>
/// One named local evaluation string.
/// </summary>
public sealed record AiEvaluationStringCheck(
    string CheckId,
    string Value);
