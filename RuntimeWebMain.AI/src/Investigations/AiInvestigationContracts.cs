/*
 * Immutable records describe an AI investigation job: its plan, per-step progress and final
 * report. Each step carries a status and optional start, lease-expiry and completion times. The
 * job also exposes computed members derived from its plan and creation time.
 */
using System;
using System.Collections.Generic;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QuestionPacks;

namespace RuntimeWebMain.AI.Investigations
{
    /// <summary>
    /// Every field after Status defaults to null, so a step can be created from only its id and
    /// status and filled in through later copies.
    /// </summary>
    public sealed record AiInvestigationJobStep(
        string StepId,
        AiInvestigationStepStatus Status,
        ProjectKnowledgeStepResult Result = null,
        IReadOnlyList<string> Notes = null,
        DateTime? StartedUtc = null,
        DateTime? LeaseExpiresUtc = null,
        DateTime? CompletedUtc = null,
        string ErrorCode = null);

    /// <summary>
    /// Record equality compares Steps by list reference, not contents.
    /// </summary>
    public sealed record AiInvestigationJob(
        Guid JobId,
        string ContractVersion,
        string ProjectReference,
        string UserReference,
        string IdempotencyKeyHash,
        AiInvestigationStatus Status,
        AiInvestigationPlan Plan,
        IReadOnlyList<AiInvestigationJobStep> Steps,
        AiInvestigationReport Report,
        Guid VersionId,
        DateTime CreatedUtc,
        DateTime ModifiedUtc)
    {
        /// <summary>The job as a history row names it: its id, its question as title and intent, its start.</summary>
        public Guid Id => JobId;
        public string Title => Plan.Question;
        /// <summary>
        /// Plan must be non-null here; the question fills both text slots.
        /// </summary>
        public AiQuestionPackText Intent => new(Plan.Question, Plan.Question);
        public DateTime RequestedAt => CreatedUtc;
    }

    public sealed record AiInvestigationReport(
        DateTime GeneratedUtc,
        ProjectAiChatEvidenceSet Evidence,
        IReadOnlyList<AiInvestigationDerivedMetric> DerivedMetrics,
        IReadOnlyList<string> Interpretations,
        IReadOnlyList<string> Hypotheses,
        IReadOnlyList<string> NextChecks)
    {
        /// <summary>
        /// The title is fixed, German first and English second, and is not a constructor parameter.
        /// </summary>
        public AiQuestionPackText Title { get; } = new("Untersuchungsbericht", "Investigation report");
    }
}
