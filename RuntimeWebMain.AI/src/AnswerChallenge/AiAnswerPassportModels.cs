/*
 * Immutable records describe an answer challenge: a request pairing one source turn with its
 * original and current evidence, and per-claim results carrying status, strategy, current counts,
 * truncation and supporting sources.
 */
using System;
using System.Collections.Generic;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;

namespace RuntimeWebMain.AI.AnswerChallenge
{
    /// <summary>
    /// Holds both evidence sets for the same turn side by side, plus whether a model answer exists.
    /// </summary>
    public sealed record AiAnswerChallengeRequest(
        Guid SourceTurnId,
        ProjectAiChatEvidenceSet OriginalEvidence,
        ProjectAiChatEvidenceSet CurrentEvidence,
        bool HasModelAnswer);

    /// <summary>
    /// ResultNumber and CurrentResultCount are nullable, so a claim may lack a numbered result or
    /// known count.
    /// </summary>
    public sealed record AiAnswerClaim(
        string ClaimId,
        int? ResultNumber,
        AiAnswerClaimClass ClaimClass,
        AiAnswerChallengeStatus Status,
        AiAnswerChallengeStrategy Strategy,
        string Title,
        string Reason,
        long? CurrentResultCount,
        int CurrentDisplayedRowCount,
        bool CurrentResultTruncated,
        IReadOnlyList<AiAnswerChallengeSource> Sources,
        IReadOnlyList<AiAnswerChallengeLimitation> Limitations);

    /// <summary>
    /// One current source a claim rests on; SourceId is the evidence source id.
    /// </summary>
    public sealed record AiAnswerChallengeSource(
        string SourceId,
        string DisplayName,
        string SourceKind,
        string Url);
}
