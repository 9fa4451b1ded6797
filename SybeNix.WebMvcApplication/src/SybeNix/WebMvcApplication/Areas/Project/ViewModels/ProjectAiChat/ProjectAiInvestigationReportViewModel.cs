/*
 * Init-only view state for an investigation report: an optional answer passport, facts, sources,
 * derived metrics and several text lists, each defaulting to an empty array.
 */
using System;
using System.Collections.Generic;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.Investigations;
using RuntimeWebMain.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat
{
    /// <summary>Project-owned investigation report view state.</summary>
    public sealed class ProjectAiInvestigationReportViewModel
    {
        /// <summary>
        /// The only nullable member, which is null when no passport is set.
        /// </summary>
        public AiAnswerPassport? AnswerPassport { get; init; }

        public IReadOnlyList<ProjectAiChatFact> Facts { get; init; } = Array.Empty<ProjectAiChatFact>();

        public IReadOnlyList<ProjectAiChatEvidenceSource> Sources { get; init; } = Array.Empty<ProjectAiChatEvidenceSource>();

        public IReadOnlyList<string> Limitations { get; init; } = Array.Empty<string>();

        public IReadOnlyList<AiInvestigationDerivedMetric> DerivedMetrics { get; init; } = Array.Empty<AiInvestigationDerivedMetric>();

        public IReadOnlyList<string> Interpretations { get; init; } = Array.Empty<string>();

        public IReadOnlyList<string> Hypotheses { get; init; } = Array.Empty<string>();

        public IReadOnlyList<string> NextChecks { get; init; } = Array.Empty<string>();

        /// <summary>
        /// Left unset, this holds default(DateTime), which is DateTime.MinValue, and its Kind is
        /// Unspecified despite the Utc name.
        /// </summary>
        public DateTime GeneratedUtc { get; init; }
    }
}
