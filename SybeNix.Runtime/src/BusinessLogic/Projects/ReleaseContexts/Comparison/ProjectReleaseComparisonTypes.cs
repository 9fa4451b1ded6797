/*
 * Immutable shapes for comparing two project releases: each row pairs a base and a target entry
 * under one key, with outcome and content change kinds, requirement and prerequisite flags, and
 * explanation codes. Counts sum expected, executed and comparison categories for each side, and
 * the result wraps rows, counts, both sides, a capture time and a fingerprint.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison {
    public sealed record ProjectReleaseComparisonRow(
        string Key,
        ProjectReleaseComparisonEntry Base,
        ProjectReleaseComparisonEntry Target,
        ProjectReleaseOutcomeChange OutcomeChange,
        ProjectReleaseContentChange ContentChange,
        bool RequirementsChanged,
        bool PrerequisitesChanged,
        IReadOnlyList<string> ExplanationCodes
    );

    public sealed record ProjectReleaseComparisonCounts(
        int BaseExpected,
        int TargetExpected,
        int BaseExecuted,
        int TargetExecuted,
        int Comparable,
        int Improved,
        int Regressed,
        int NotComparable
    );

    public sealed record ProjectReleaseComparisonResult(
        int Version,
        DateTime CapturedUtc,
        ProjectReleaseComparisonSide Base,
        ProjectReleaseComparisonSide Target,
        IReadOnlyList<ProjectReleaseComparisonRow> Rows,
        ProjectReleaseComparisonCounts Counts,
        string Fingerprint
    ) {
        public const int CurrentVersion = 1;
    }

    public sealed class ProjectReleaseComparisonException : InvalidOperationException {
        /// <summary>
        /// The same code string becomes both the exception Message and Code, so handlers can read
        /// the code from either.
        /// </summary>
        public ProjectReleaseComparisonException(string code) : base(code) {
            Code = code;
        }

        public string Code { get; }
    }
}
