/*
 * Turns answer-challenge screen texts, claim titles, status reasons, limitations and a count
 * summary into resource strings for the current UI culture. Each member picks a resource key and
 * passes it through Get. Some then fill the pattern they get back with numbers through
 * string.Format under the same culture. When a key has no resource, the key name itself is used as
 * the text.
 */
using System.Globalization;
using RuntimeWebMain.AI.ProjectChat;

namespace RuntimeWebMain.AI.AnswerChallenge;

public static class AiAnswerChallengeLocalization
{
    #region Public API

    /// <summary>
    /// These properties look up their text again on every read instead of caching it, so a change
    /// of UI culture shows on the next access.
    /// </summary>
    public static string ResultTitle => Get("AiAnswerChallengeResultTitle");

    public static string IntentTitle => Get("AiAnswerChallengeIntentTitle");

    public static string IntentDescription => Get("AiAnswerChallengeIntentDescription");

    public static string EvidenceCaption => Get("AiAnswerChallengeEvidenceCaption");

    public static string StoredQuestion => Get("AiAnswerChallengeStoredQuestion");

    public static string ColumnStatus => Get("AiAnswerChallengeColumnStatus");

    public static string ColumnClaimClass => Get("AiAnswerChallengeColumnClaimClass");

    public static string ColumnClaim => Get("AiAnswerChallengeColumnClaim");

    public static string ColumnReason => Get("AiAnswerChallengeColumnReason");

    public static string ColumnCurrentCount => Get("AiAnswerChallengeColumnCurrentCount");

    public static string ColumnCurrentRows => Get("AiAnswerChallengeColumnCurrentRows");

    public static string ColumnChallengedAt => Get("AiAnswerChallengeColumnChallengedAt");

    /// <summary>
    /// Metric, Chart and TrendChart kinds have their own patterns, and any other kind uses the
    /// generic result pattern; resultNumber fills placeholder {0}, so a Chart with 2 gives the
    /// distribution text numbered 2.
    /// </summary>
    public static string ClaimTitle(
        int resultNumber,
        ProjectAiChatRichResultKind kind) => string.Format(
        CultureInfo.CurrentUICulture,
        Get(
            kind switch
            {
                ProjectAiChatRichResultKind.Metric => "AiAnswerChallengeCountClaim",
                ProjectAiChatRichResultKind.Chart => "AiAnswerChallengeDistributionClaim",
                ProjectAiChatRichResultKind.TrendChart => "AiAnswerChallengeTrendClaim",
                _ => "AiAnswerChallengeResultClaim",
            }),
        resultNumber);

    public static string ModelInterpretationTitle => Get(
        "AiAnswerChallengeModelInterpretationClaim");

    /// <summary>
    /// NotAssessable and any status not listed here share the not-assessable reason.
    /// </summary>
    public static string Reason(AiAnswerChallengeStatus status) => Get(
        status switch
        {
            AiAnswerChallengeStatus.Confirmed => "AiAnswerChallengeReasonConfirmed",
            AiAnswerChallengeStatus.Weakened => "AiAnswerChallengeReasonWeakened",
            AiAnswerChallengeStatus.Contradicted => "AiAnswerChallengeReasonContradicted",
            _ => "AiAnswerChallengeReasonNotAssessable",
        });

    /// <summary>
    /// Any limitation value not named here, including ones added later, falls through to the
    /// model-boundary text.
    /// </summary>
    public static string Limitation(AiAnswerChallengeLimitation limitation) => Get(
        limitation switch
        {
            AiAnswerChallengeLimitation.OriginalScopeUnknown =>
                "AiAnswerChallengeLimitationOriginalUnknown",
            AiAnswerChallengeLimitation.CurrentSnapshotUnavailable =>
                "AiAnswerChallengeLimitationCurrentUnavailable",
            AiAnswerChallengeLimitation.NoReplayableQuery =>
                "AiAnswerChallengeLimitationNoQuery",
            AiAnswerChallengeLimitation.OriginalDataLimited =>
                "AiAnswerChallengeLimitationOriginalLimited",
            AiAnswerChallengeLimitation.CurrentDataLimited =>
                "AiAnswerChallengeLimitationCurrentLimited",
            AiAnswerChallengeLimitation.SourceVisibilityChanged =>
                "AiAnswerChallengeLimitationSourceChanged",
            _ => "AiAnswerChallengeLimitationModelBoundary",
        });

    /// <summary>
    /// The four counts go in as arguments {0} to {3} in the order confirmed, weakened,
    /// contradicted, not assessable, so counts 3, 1, 0, 2 only read right if the pattern uses the
    /// indices in that sense.
    /// </summary>
    public static string Summary(AiAnswerChallengeResult result) => string.Format(
        CultureInfo.CurrentUICulture,
        Get("AiAnswerChallengeSummary"),
        result.ConfirmedCount,
        result.WeakenedCount,
        result.ContradictedCount,
        result.NotAssessableCount);

    #endregion

    #region Private helpers

    /// <summary>
    /// A null lookup yields the key itself, so a missing resource shows up as the raw name instead
    /// of an empty or null string.
    /// </summary>
    private static string Get(string name) =>
        Localization.Resources.ResourceManager.GetString(
            name,
            CultureInfo.CurrentUICulture) ?? name;

    #endregion
}
