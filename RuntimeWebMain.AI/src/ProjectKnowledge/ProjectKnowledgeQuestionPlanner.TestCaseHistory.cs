/*
 * Turns a normalized question about per-test-case execution history into one List query over
 * test_case_history, or returns null so the main planner can try its other routes. A release,
 * build, sprint, milestone or version scope rules the question out first. Instability,
 * failure-hotspot and rare-execution wording then each pick their own filter and ordering, and
 * plain history wording falls back to the most recent observations first. The Is* predicates here
 * also feed routing decisions in the main planner.
 */
namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed partial class ProjectKnowledgeQuestionPlanner
{
    /// <summary>
    /// Terms are matched as lower-case ordinal substrings, so the question must already be
    /// normalized. The branch order settles overlaps: 'flaky test cases failing frequently' hits
    /// the instability phrase first and gets the transition filter.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateTestCaseHistoryPlan(string question)
    {
        if (HasUnsupportedTestCaseHistoryScope(question)) return null;

        // These defaults serve plain history wording: no filter, and the most recently observed
        // cases come first.
        IReadOnlyList<ProjectKnowledgeFilter> filters = [];
        string orderBy = "lastObservedUtc";
        bool descending = true;
        string alias = "test-case-history";

        if (IsInstabilityQuestion(question))
        {
            filters = [new ProjectKnowledgeFilter(
                "hasSuccessFailureTransition", ProjectKnowledgeFilterOperator.Equals, "true")];
            orderBy = "successFailureTransitionCount";
            alias = "test-case-instability";
        }
        else if (IsFailureHotspotQuestion(question))
        {
            filters = [new ProjectKnowledgeFilter(
                "hasFailure", ProjectKnowledgeFilterOperator.Equals, "true")];
            orderBy = "failedRunCount";
            alias = "test-case-failure-hotspots";
        }
        else if (IsRareExecutionQuestion(question))
        {
            // Ascending run count puts the least executed cases first.
            orderBy = "observedRunCount";
            descending = false;
            alias = "test-case-rare-execution";
        }
        else if (!ContainsAny(question, TestCaseHistoryTerms))
            return null;

        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep(
                    alias,
                    ProjectKnowledgeOperation.List,
                    "test_case_history",
                    TestCaseHistoryFields,
                    filters,
                    SearchText: null,
                    GroupBy: null,
                    OrderBy: orderBy,
                    Descending: descending,
                    Limit: 40)
            ]);
    }

    /// <summary>
    /// Release-comparison wording together with 'testfall' or 'test case' counts as history here
    /// only so that HasUnsupportedTestCaseHistoryScope can reject it; every comparison term
    /// contains 'release'.
    /// </summary>
    private static bool IsTestCaseHistoryQuestion(string question) =>
        IsInstabilityQuestion(question)
        || IsFailureHotspotQuestion(question)
        || IsRareExecutionQuestion(question)
        || ContainsAny(question, TestCaseHistoryTerms)
        || (ContainsAny(question, UnsupportedReleaseComparisonTerms)
            && (question.Contains("testfall", StringComparison.Ordinal)
                || question.Contains("test case", StringComparison.Ordinal)));

    private static bool HasUnsupportedTestCaseHistoryScope(string question) =>
        IsTestCaseHistoryQuestion(question)
        && ContainsAny(question,
        [
            "release", "build", "sprint", "meilenstein", "milestone",
            "projektversion", "project version", "version context"
        ]);

    /// <summary>
    /// Besides the exact phrases, a domain word plus a signal word also qualifies. For example,
    /// 'welche tests sind flaky' matches through 'tests' and 'flaky'.
    /// </summary>
    private static bool IsInstabilityQuestion(string question) =>
        ContainsAny(question, TestCaseInstabilityTerms)
        || (ContainsAny(question, TestCaseDomainTerms)
            && ContainsAny(question, InstabilitySignalTerms));

    private static bool IsFailureHotspotQuestion(string question) =>
        ContainsAny(question, TestCaseFailureHotspotTerms)
        || (ContainsAny(question, TestCaseDomainTerms)
            && ContainsAny(question, FrequencyTerms)
            && ContainsAny(question, FailureSignalTerms));

    private static bool IsRareExecutionQuestion(string question) =>
        ContainsAny(question, TestCaseRareExecutionTerms)
        || (ContainsAny(question, TestCaseDomainTerms)
            && ContainsAny(question, RareSignalTerms));
}
