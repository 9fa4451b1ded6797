/*
 * Turns a challenge result into the chat evidence set shown for an answer challenge. Build
 * collects the distinct sources of all claims, makes one table row and one fact per claim, and
 * wraps the rows in a single rich result. It then attaches an answer passport computed from the
 * finished evidence. Every row stores the challenge id among its values, which lets the static
 * ContainsChallenge check whether an evidence set already holds a given challenge.
 */
using System.Globalization;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.AnswerChallenge;

public sealed class AiAnswerChallengeEvidenceBuilder(IAiAnswerPassportBuilder? answerPassportBuilder = null)
{
    /// <summary>
    /// Falls back to the default passport builder when none is injected, so a builder created
    /// without arguments still attaches a passport.
    /// </summary>
    private readonly IAiAnswerPassportBuilder answerPassportBuilder =
        answerPassportBuilder ?? new AiAnswerPassportBuilder();

    public ProjectAiChatEvidenceSet Build(
        AiAnswerChallengeResult result,
        string projectReference)
    {
        ArgumentNullException.ThrowIfNull(result);
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);

        // Claims can cite the same source; DistinctBy keeps the first occurrence of each SourceId
        // under ordinal, case-sensitive comparison, so "Doc" and "doc" stay two sources. The
        // source id fills both the positional id and SourceId.
        var sources = result.Claims
            .SelectMany(claim => claim.Sources)
            .DistinctBy(source => source.SourceId, StringComparer.Ordinal)
            .Select(source => new ProjectAiChatEvidenceSource(
                source.SourceId,
                source.DisplayName,
                source.SourceKind,
                projectReference,
                SourceId: source.SourceId,
                Url: source.Url,
                Sensitivity: AiSensitivity.ProjectKnowledge))
            .ToArray();

        var columns = CreateColumns();
        var rows = result.Claims
            .Select(claim => CreateRow(result, claim))
            .ToArray();

        // SourceTotalCount equals the claim count and Truncated is false because every claim gets
        // a row.
        IReadOnlyList<ProjectAiChatRichResult> richResults =
        [
            new ProjectAiChatRichResult(
                "answer-challenge",
                ProjectAiChatRichResultKind.AnswerChallenge,
                AiAnswerChallengeLocalization.ResultTitle,
                SourceTotalCount: result.Claims.Count,
                Columns: columns,
                Rows: rows,
                Truncated: false)
        ];

        // Fact ids are prefixed per claim, so claim "c1" becomes "answer-challenge:c1", and the
        // fact text joins title and reason with ": ".
        var facts = result.Claims
            .Select(claim => new ProjectAiChatFact(
                "answer-challenge:" + claim.ClaimId,
                claim.Title + ": " + claim.Reason,
                claim.Sources.Select(source => source.SourceId).ToArray()))
            .ToArray();

        var evidence = new ProjectAiChatEvidenceSet(
            new ProjectAiChatIntent(
                "answer-challenge",
                AiAnswerChallengeLocalization.StoredQuestion,
                AiAnswerChallengeLocalization.IntentTitle,
                AiAnswerChallengeLocalization.IntentDescription,
                AiAnswerChallengeLocalization.EvidenceCaption),
            projectReference,
            result.ChallengedUtc,
            facts,
            sources,
            result.Limitations.Select(AiAnswerChallengeLocalization.Limitation).ToArray(),
            result.Claims.Count,
            false) with
        {
            RichResults = richResults
        };

        // The passport is built after RichResults is set, so it sees the complete evidence; the
        // returned record is a copy that differs only by AnswerPassport.
        return evidence with
        {
            AnswerPassport = answerPassportBuilder.Build(evidence, null)
        };
    }

    /// <summary>
    /// Compares challenge ids ordinally across the rows of answer-challenge results only. A
    /// challenge with no claims produced no rows, so it is never found here.
    /// </summary>
    public static bool ContainsChallenge(
        ProjectAiChatEvidenceSet evidence,
        string challengeId) =>
        evidence.RichResults
            .Where(result =>
                result.Kind == ProjectAiChatRichResultKind.AnswerChallenge)
            .SelectMany(result => result.Rows)
            .Any(row => string.Equals(
                row.Values.GetValueOrDefault("challengeId"),
                challengeId,
                StringComparison.Ordinal));

    /// <summary>
    /// The result-level fields (versions, challenge id, source turn, timestamps) are repeated in
    /// every claim's row, and the row keeps the claim's source ids to link it to the evidence
    /// sources.
    /// </summary>
    private static ProjectKnowledgeRow CreateRow(
        AiAnswerChallengeResult result,
        AiAnswerClaim claim)
    {
        // All values are culture-invariant strings. The turn id uses the hyphenated "D" form.
        // Nullable counts and a claim without sources stay null. The truncation flag is lowercase
        // "true"/"false" rather than bool.ToString's "True". An empty limitation list becomes an
        // empty string. Timestamps go through ToUniversalTime, which treats unspecified-kind
        // values as local, and are written in the round-trip "O" format. The current source title
        // and URL come from the first cited source only.
        var values = new Dictionary<string, string?>(StringComparer.Ordinal)
        {
            ["contractVersion"] = result.Version,
            ["strategyVersion"] = result.StrategyVersion,
            ["challengeId"] = result.ChallengeId,
            ["sourceTurnId"] = result.SourceTurnId.ToString("D"),
            ["claimId"] = claim.ClaimId,
            ["resultNumber"] = claim.ResultNumber?.ToString(CultureInfo.InvariantCulture),
            ["claimClassCode"] = claim.ClaimClass.ToString(),
            ["statusCode"] = claim.Status.ToString(),
            ["strategyCode"] = claim.Strategy.ToString(),
            ["title"] = claim.Title,
            ["reason"] = claim.Reason,
            ["currentResultCount"] = claim.CurrentResultCount?.ToString(CultureInfo.InvariantCulture),
            ["currentDisplayedRowCount"] = claim.CurrentDisplayedRowCount.ToString(CultureInfo.InvariantCulture),
            ["currentResultTruncated"] = claim.CurrentResultTruncated ? "true" : "false",
            ["currentSourceTitle"] = claim.Sources.FirstOrDefault()?.DisplayName,
            ["currentSourceUrl"] = claim.Sources.FirstOrDefault()?.Url,
            ["limitationCodes"] = string.Join(',', claim.Limitations),
            ["originalEvaluatedUtc"] = result.OriginalEvaluatedUtc
                .ToUniversalTime()
                .ToString("O", CultureInfo.InvariantCulture),
            ["challengedUtc"] = result.ChallengedUtc
                .ToUniversalTime()
                .ToString("O", CultureInfo.InvariantCulture)
        };

        return new ProjectKnowledgeRow(
            values,
            claim.Sources.Select(source => source.SourceId).ToArray());
    }

    /// <summary>
    /// Only seven of the row keys become visible columns; the rest, such as challengeId and the
    /// version fields, stay in the row values for lookups.
    /// </summary>
    private static IReadOnlyList<ProjectKnowledgeColumn> CreateColumns() =>
    [
        new ProjectKnowledgeColumn(
            "statusCode",
            AiAnswerChallengeLocalization.ColumnStatus,
            ProjectKnowledgeFieldType.String),
        new ProjectKnowledgeColumn(
            "claimClassCode",
            AiAnswerChallengeLocalization.ColumnClaimClass,
            ProjectKnowledgeFieldType.String),
        new ProjectKnowledgeColumn(
            "title",
            AiAnswerChallengeLocalization.ColumnClaim,
            ProjectKnowledgeFieldType.String),
        new ProjectKnowledgeColumn(
            "reason",
            AiAnswerChallengeLocalization.ColumnReason,
            ProjectKnowledgeFieldType.String),
        new ProjectKnowledgeColumn(
            "currentResultCount",
            AiAnswerChallengeLocalization.ColumnCurrentCount,
            ProjectKnowledgeFieldType.Integer),
        new ProjectKnowledgeColumn(
            "currentDisplayedRowCount",
            AiAnswerChallengeLocalization.ColumnCurrentRows,
            ProjectKnowledgeFieldType.Integer),
        new ProjectKnowledgeColumn(
            "challengedUtc",
            AiAnswerChallengeLocalization.ColumnChallengedAt,
            ProjectKnowledgeFieldType.DateTime)
    ];
}
