/*
 * Rechecks an earlier answer against current evidence without asking a model. Analyze walks the
 * original rich results in order, skips earlier challenge results, caps their number and passes
 * each to Check. Check finds the current result with the same ResultId and derives a status, a
 * strategy, limitations and current sources. Analyze then adds a model-interpretation claim when
 * asked, gathers the limitations, and hashes the current evidence into a fingerprint that also
 * decides the challenge id. Last, it counts the claims per status.
 */
using System.Security.Cryptography;
using System.Text;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;

namespace RuntimeWebMain.AI.AnswerChallenge;

/// <summary>
/// Deterministic countercheck: every structured result of the original answer is compared with the
/// replayed result of the same id in the current, permission-filtered evidence. Equal counts
/// confirm, different counts contradict, a truncated result weakens, and a result without a
/// current counterpart is not assessable. A model answer is one more claim that is never fact
/// checked.
/// </summary>
public sealed class AiAnswerChallengeAnalyzer : IAiAnswerChallengeAnalyzer
{
    /// <summary>
    /// challengedUtc comes from the caller rather than the clock, so equal inputs give an equal
    /// result.
    /// </summary>
    public AiAnswerChallengeResult Analyze(AiAnswerChallengeRequest request, DateTime challengedUtc, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var original = request.OriginalEvidence;
        var current = request.CurrentEvidence;
        var claims = new List<AiAnswerClaim>();
        // Numbers are taken before filtering, so a claim keeps its original position: if result 2
        // is a challenge, the claims are result-1 and result-3. When a model answer exists, one of
        // the MaximumClaims slots is kept for it.
        var results = original.RichResults
            .Select((result, index) => (result, number: index + 1))
            .Where(item => item.result.Kind is not (ProjectAiChatRichResultKind.AnswerChallenge or ProjectAiChatRichResultKind.AiAnswerChallengeResult))
            .Take(AiAnswerChallengeContract.MaximumClaims - (request.HasModelAnswer ? 1 : 0));
        foreach (var (result, number) in results)
        {
            // Cancellation is checked once before each result.
            cancellationToken.ThrowIfCancellationRequested();
            claims.Add(Check(result, number, current));
        }
        // The model claim is always NotAssessable, with no counts, no rows and no sources.
        if (request.HasModelAnswer)
            claims.Add(new AiAnswerClaim("model-interpretation", null, AiAnswerClaimClass.ModelInterpretation, AiAnswerChallengeStatus.NotAssessable,
                AiAnswerChallengeStrategy.ModelBoundary, AiAnswerChallengeLocalization.ModelInterpretationTitle,
                AiAnswerChallengeLocalization.Reason(AiAnswerChallengeStatus.NotAssessable), null, 0, false, [],
                [AiAnswerChallengeLimitation.ModelInterpretationNotFactChecked]));

        var limitations = new List<AiAnswerChallengeLimitation>();
        if (original.AnswerPassport is null)
            limitations.Add(AiAnswerChallengeLimitation.OriginalScopeUnknown);
        // Claim limitations follow the scope one; duplicates are removed only when the result is
        // built.
        limitations.AddRange(claims.SelectMany(claim => claim.Limitations));
        // Values are sorted by key with ordinal comparison, so their order inside a row does not
        // change the hash, though the order of results and rows does. No current evidence gives an
        // empty fingerprint, and the id then depends only on the version and turn. The id keeps
        // the first 32 of the 64 hex characters.
        var fingerprint = current is null ? string.Empty : Hash(string.Join("\n", current.RichResults.Select(result =>
            result.ResultId + "|" + result.TotalCount + "|" + result.IsTruncated + "|" + string.Join(";", result.Rows.Select(row =>
                string.Join(",", row.Values.OrderBy(value => value.Key, StringComparer.Ordinal).Select(value => value.Key + "=" + value.Value)))))));
        // The same turn challenged against the same current data gives the same id, so a repeated
        // challenge is recognised as a replay.
        var challengeId = Hash(AiAnswerChallengeContract.Version + "|" + request.SourceTurnId.ToString("D") + "|" + fingerprint)[..32];
        // The original time is the passport's evaluation time when there is one, else the
        // evidence's generation time.
        return new AiAnswerChallengeResult(AiAnswerChallengeContract.Version, AiAnswerChallengeContract.StrategyVersion, request.SourceTurnId,
            challengeId, fingerprint, original.AnswerPassport?.EvaluatedUtc ?? original.GeneratedUtc, challengedUtc,
            claims.Count(claim => claim.Status == AiAnswerChallengeStatus.Confirmed),
            claims.Count(claim => claim.Status == AiAnswerChallengeStatus.Weakened),
            claims.Count(claim => claim.Status == AiAnswerChallengeStatus.Contradicted),
            claims.Count(claim => claim.Status == AiAnswerChallengeStatus.NotAssessable),
            claims.Select(claim => claim.Strategy).Distinct().ToArray(), claims, limitations.Distinct().ToArray());
    }

    private static AiAnswerClaim Check(ProjectAiChatRichResult result, int number, ProjectAiChatEvidenceSet? current)
    {
        // Matching is by exact ordinal ResultId, and the first match wins; no current evidence
        // means no match.
        var now = current?.RichResults.FirstOrDefault(item => string.Equals(item.ResultId, result.ResultId, StringComparison.Ordinal));
        // The order of tests matters: any count difference contradicts, even with truncation, and
        // truncation only weakens equal counts. With an original count of 12, a current 12 that is
        // truncated gives Weakened, while a current 10 gives Contradicted.
        AiAnswerChallengeStatus status;
        var strategy = AiAnswerChallengeStrategy.CurrentAuthorizedSnapshot;
        var limitations = new List<AiAnswerChallengeLimitation>();
        if (now is null)
        {
            status = AiAnswerChallengeStatus.NotAssessable;
            // Without an ExportQuery the result could not be replayed at all; with one, the
            // current snapshot simply lacked it.
            limitations.Add(result.ExportQuery is null ? AiAnswerChallengeLimitation.NoReplayableQuery : AiAnswerChallengeLimitation.CurrentSnapshotUnavailable);
        }
        else if (Count(result) != Count(now))
            status = AiAnswerChallengeStatus.Contradicted;
        else if (result.IsTruncated || now.IsTruncated)
        {
            status = AiAnswerChallengeStatus.Weakened;
            // Only a weakened claim changes strategy; every other status keeps
            // CurrentAuthorizedSnapshot.
            strategy = AiAnswerChallengeStrategy.DataCompletenessGuard;
            if (result.IsTruncated)
                limitations.Add(AiAnswerChallengeLimitation.OriginalDataLimited);
            if (now.IsTruncated)
                limitations.Add(AiAnswerChallengeLimitation.CurrentDataLimited);
        }
        else
            status = AiAnswerChallengeStatus.Confirmed;

        // Only current sources are cited: a source of the original answer that the user can no
        // longer see is not repeated.
        var sourceIds = now?.Rows.SelectMany(row => row.SourceIds).ToHashSet(StringComparer.Ordinal) ?? [];
        // At most MaximumSourcesPerClaim sources are kept, in the order of current.Sources rather
        // than the order of the rows.
        var sources = current?.Sources.Where(source => sourceIds.Contains(source.SourceId)).Take(AiAnswerChallengeContract.MaximumSourcesPerClaim)
            .Select(source => new AiAnswerChallengeSource(source.SourceId, source.DisplayName, source.SourceKind, source.Url)).ToArray() ?? [];
        // The claim reports the current counts, not the original ones; without a counterpart
        // TotalCount is null and rows are 0. Metric results become DerivedMetric claims and every
        // other kind is a Fact.
        return new AiAnswerClaim("result-" + number, number,
            result.Kind == ProjectAiChatRichResultKind.Metric ? AiAnswerClaimClass.DerivedMetric : AiAnswerClaimClass.Fact,
            status, strategy, AiAnswerChallengeLocalization.ClaimTitle(number, result.Kind), AiAnswerChallengeLocalization.Reason(status),
            now?.TotalCount, now?.Rows.Count ?? 0, now?.IsTruncated ?? false, sources, limitations);
    }

    /// <summary>
    /// TotalCount when known, else the shown rows: 50 rows with a null TotalCount count as 50.
    /// </summary>
    private static long Count(ProjectAiChatRichResult result) => result.TotalCount ?? result.Rows.Count;

    /// <summary>
    /// Lowercase hex of the SHA-256 of the UTF-8 bytes, 64 characters.
    /// </summary>
    private static string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
}
