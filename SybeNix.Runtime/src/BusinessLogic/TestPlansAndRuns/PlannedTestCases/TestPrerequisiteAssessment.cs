/*
 * Holds the outcome of a prerequisite check: a list of blockers, each naming a test case, its
 * planned test case, the rule and a message, plus a recheck flag, a message and evidence text.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public sealed class TestPrerequisiteAssessment
    {
        /// <summary>
        /// Blocked depends only on the blocker list, not on Message or NeedsRecheck.
        /// </summary>
        public bool IsBlocked => Blockers.Count > 0;

        public bool NeedsRecheck { get; internal set; }

        public string Message { get; internal set; } = string.Empty;

        public IReadOnlyList<TestPrerequisiteBlocker> Blockers { get; internal set; } = Array.Empty<TestPrerequisiteBlocker>();

        internal string Evidence { get; set; } = string.Empty;
    }

    public sealed record TestPrerequisiteBlocker(int TestCaseID, int PlannedTestCaseID, string Title,
                                                TestCaseDependencyRule Rule, string Message);
}
