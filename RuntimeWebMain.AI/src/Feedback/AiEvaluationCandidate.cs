/*
 * Holds one evaluation candidate as an immutable record; every property is init-only, so changes
 * are made by creating a copy with a with-expression, and string properties start as empty strings
 * rather than null.
 */
using System;

namespace RuntimeWebMain.AI.Feedback {
    public sealed record AiEvaluationCandidate {
        public Guid CandidateId { get; init; }
        public int Revision { get; init; }
        public AiEvaluationCandidateStatus Status { get; init; }
        public string SourceFeatureId { get; init; } = string.Empty;
        public string SourceCapabilityId { get; init; } = string.Empty;
        public AiFeedbackResultKind SourceResultKind { get; init; }
        public AiFeedbackReason SourceReason { get; init; }
        public int FeedbackCountSnapshot { get; init; }
        public string BaseCaseId { get; init; } = string.Empty;
        public AiEvaluationCandidateCheckKind CheckKind { get; init; }
        public AiEvaluationCandidateDataClassification DataClassification { get; init; }
        public string CheckValue { get; init; } = string.Empty;
        public string CreatedByPseudonym { get; init; } = string.Empty;
        public string ReviewedByPseudonym { get; init; } = string.Empty;
        public DateTime CreatedUtc { get; init; }
        public DateTime ModifiedUtc { get; init; }
        /// <summary>
        /// Nullable, unlike CreatedUtc and ModifiedUtc, so an unset review time stays distinct from
        /// a default DateTime.
        /// </summary>
        public DateTime? ReviewedUtc { get; init; }
    }
}
