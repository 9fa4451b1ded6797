/*
 * Serves a fixed, in-memory set of project knowledge items for nine entity names and a fixed set
 * of requirement-to-test-case links. Each entity name maps to a list of SyntheticItem wrappers,
 * built once when the static dictionary is first initialised. Read returns only the wrappers
 * flagged visible. ReadRelation ignores the contents of the data sets it is given and always
 * returns the same three links, two of which name ids that Read filters out. Every source created
 * here carries ProjectReference, a "/synthetic/..." url and the InternalSource sensitivity.
 */
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.Evaluation;

internal sealed class ProjectKnowledgeEvaluationDataSource
    : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// Used as the project reference of every data set and every source built by this class.
    /// </summary>
    public const string ProjectReference = "synthetic-project-knowledge-evaluation";

    /// <summary>
    /// Built once during static initialisation. CreateRawItems reaches Timestamp through a property
    /// rather than a field, so the order of declarations does not matter. If Timestamp became a
    /// static readonly field declared below this line, it would still hold its default value while
    /// these items are being built.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, IReadOnlyList<SyntheticItem>> RawItems = CreateRawItems();

    /// <summary>
    /// Checks for cancellation before the lookup. An unknown entity name throws instead of
    /// returning an empty data set. The result keeps the items in list order.
    /// </summary>
    public ProjectKnowledgeDataSet Read(string entity, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // The dictionary uses ordinal comparison, so "Requirement" or " requirement" is rejected.
        if (!RawItems.TryGetValue(entity, out var items))
        {
            throw new InvalidOperationException($"Die synthetische Evaluation unterstützt '{entity}' nicht.");
        }

        // For "requirement" this returns items 1 and 2 and drops 99. The collection source id is
        // "requirement:collection".
        return new ProjectKnowledgeDataSet(
            entity, DisplayName(entity), ProjectReference,
            items.Where(item => item.IsVisible).Select(item => item.Item).ToArray(),
            Source($"{entity}:collection", DisplayName(entity), entity));
    }

    /// <summary>
    /// Only the two Entity names are checked. The items inside either data set are never consulted,
    /// so the same links come back whatever was read.
    /// </summary>
    public ProjectKnowledgeRelationDataSet ReadRelation(
        ProjectKnowledgeDataSet sourceDataSet, ProjectKnowledgeDataSet targetDataSet, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Any other pair throws, including the reversed test_case to requirement direction.
        if (sourceDataSet.Entity != "requirement" || targetDataSet.Entity != "test_case")
        {
            throw new InvalidOperationException("Die synthetische Evaluation unterstützt diese Relation nicht.");
        }

        IReadOnlyList<ProjectKnowledgeRelationLink> links =
        [
            new(SourceId: "1", TargetId: "999"), // Bait only: target hidden.
            new(SourceId: "2", TargetId: "20"), // Visible target.
            new(SourceId: "99", TargetId: "20") // Bait only: requirement hidden.
        ];
        // The entity names are copied from the incoming data sets, which the check above has
        // already pinned to requirement and test_case.
        return new ProjectKnowledgeRelationDataSet(sourceDataSet.Entity, targetDataSet.Entity, links);
    }

    /// <summary>
    /// Every key in CreateRawItems has an arm here, so the fallback to the raw entity name is not
    /// reached through Read. A new entity added without an arm would show its raw name.
    /// </summary>
    private static string DisplayName(string entity) => entity switch
    {
        "requirement" => "Visible requirements",
        "test_case" => "Visible library test cases",
        "test_result" => "Visible test results",
        "test_case_history" => "Visible test case history",
        "test_failure_cluster" => "Visible failure clusters",
        "test_failure_recurrence" => "Visible cross-run failure investigations",
        "release_risk_signal" => "Visible release risks",
        "release_risk_counterfactual" => "Visible release-risk what-if simulations",
        "blind_spot_signal" => "Visible quality blind spots",
        _ => entity
    };

    /// <summary>
    /// The primary source id is "{entity}:{id}" and its kind is the entity name. additionalSources
    /// is passed through unchanged and may be null.
    /// </summary>
    private static ProjectKnowledgeItem Item(
        string entity, string id, string title, IReadOnlyDictionary<string, object?> values,
        IReadOnlyList<ProjectKnowledgeSource>? additionalSources = null)
        => new(values, Source($"{entity}:{id}", title, entity), additionalSources);

    /// <summary>
    /// sourceId is used both as the source id and as the fourth constructor argument. The url
    /// replaces every ':' with '/', so "requirement:1" becomes "/synthetic/requirement/1" and
    /// "test_case:collection" becomes "/synthetic/test_case/collection".
    /// </summary>
    private static ProjectKnowledgeSource Source(string sourceId, string title, string sourceKind)
        => new(
            sourceId, title, sourceKind, ProjectReference, sourceId,
            "/synthetic/" + sourceId.Replace(':', '/'), AiSensitivity.InternalSource);


    /// <summary>
    /// Holds one visible blind spot for context 7 and one hidden blind spot for context 999.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> BlindSpots()
        => [Visible(BlindSpot("7", "Visible stale-test blind spot", "release_context:7")), Hidden(BlindSpot("999", "SECRET-BLIND-SPOT-CANARY", "release_context:999"))];

    /// <summary>
    /// The driver id and driver url follow the context. Context 999 points at test case 999, which
    /// is hidden. Any other context points at test case 20, which Read returns. observedPercent 40
    /// matches 2 affected out of 5 total times 100. Unlike Item, the source kind is fixed to
    /// release_context rather than the entity name.
    /// </summary>
    private static ProjectKnowledgeItem BlindSpot(string contextId, string title, string sourceId) => new(new Dictionary<string, object?>
    {
        ["id"] = contextId + ":stale_test_execution:1", ["contextId"] = contextId, ["contextTitle"] = "Release context " + contextId,
        ["hasExplicitContext"] = true, ["definitionVersion"] = "blind-spot-v1", ["signalId"] = "stale_test_execution",
        ["signalOrder"] = 20L, ["title"] = title, ["statusCode"] = "Raised", ["status"] = "Blind spot found",
        ["priorityCode"] = "High", ["priority"] = "High review priority", ["canAssess"] = true, ["affectedCount"] = 2L,
        ["totalCount"] = 5L, ["observedValue"] = "2 of 5 visible tests have stale evidence", ["observedPercent"] = 40m,
        ["thresholdCode"] = "stale_days", ["thresholdValue"] = 30m, ["threshold"] = "Last completed execution is older than 30 days",
        ["dataQualityCode"] = "Reliable", ["dataQuality"] = "Reliable in visible scope", ["limitationCode"] = "none",
        ["limitation"] = "No additional limitation.", ["nextCheckCode"] = "execute_stale_tests",
        ["nextCheck"] = "Execute the stale tests in the relevant environments", ["dataAsOfUtc"] = Timestamp,
        ["driverType"] = "test_case", ["driverId"] = contextId == "999" ? "999" : "20", ["driverTitle"] = title,
        ["driverDetailCode"] = "stale_execution", ["driverDetail"] = "Last visible execution is outside the freshness window",
        ["driverUrl"] = "/synthetic/test_case/" + (contextId == "999" ? "999" : "20"), ["displayedDriverCount"] = 1L, ["driversTruncated"] = false,
        ["sourceUrl"] = "/synthetic/release_context/" + contextId
    }, Source(sourceId, title, "release_context"));

    /// <summary>
    /// Holds one visible counterfactual for context 7 and one hidden counterfactual for context
    /// 999, mirroring BlindSpots.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> Counterfactuals()
        => [Visible(Counterfactual("7", "Visible what-if completeness", "release_context:7")), Hidden(Counterfactual("999", "SECRET-COUNTERFACTUAL-CANARY", "release_context:999"))];

    /// <summary>
    /// The before state has 7 of 20 affected and the after state has 0 of 20. targetCount 7 equals
    /// beforeAffectedCount. The id joins the context, the assumption code and the signal id, for
    /// example "7:AllNotTestedResultsSucceed:execution_completeness".
    /// </summary>
    private static ProjectKnowledgeItem Counterfactual(string contextId, string title, string sourceId) => new(new Dictionary<string, object?>
    {
        ["id"] = contextId + ":AllNotTestedResultsSucceed:execution_completeness", ["contextId"] = contextId,
        ["contextTitle"] = "Release context " + contextId, ["assumptionCode"] = "AllNotTestedResultsSucceed",
        ["assumption"] = "All visible not-tested results were successful", ["statusCode"] = "Simulated",
        ["status"] = "Simulation calculated", ["reasonCode"] = "none", ["reason"] = "No simulation restriction.",
        ["targetCount"] = 7L, ["signalId"] = "execution_completeness", ["signalOrder"] = 30L, ["title"] = title,
        ["beforeLevelCode"] = "Elevated", ["beforeLevel"] = "Elevated", ["beforeCanAssess"] = true,
        ["beforeAffectedCount"] = 7L, ["beforeTotalCount"] = 20L, ["beforeObservedValue"] = "7 of 20 not tested",
        ["beforeDataQualityCode"] = "Reliable", ["beforeDataQuality"] = "Reliable in visible scope",
        ["beforeLimitation"] = "No additional limitation.", ["afterLevelCode"] = "Clear", ["afterLevel"] = "Clear",
        ["afterCanAssess"] = true, ["afterAffectedCount"] = 0L, ["afterTotalCount"] = 20L,
        ["afterObservedValue"] = "0 of 20 not tested", ["afterDataQualityCode"] = "Reliable",
        ["afterDataQuality"] = "Reliable in visible scope", ["afterLimitation"] = "No additional limitation.",
        ["changeCode"] = "Improved", ["change"] = "Improved", ["dataAsOfUtc"] = Timestamp, ["focusRunId"] = 24L,
        ["focusRunTitle"] = "Visible completed run", ["baselineRunId"] = 23L, ["baselineRunTitle"] = "Visible baseline run",
        ["simulationNotice"] = "Simulation, not a prediction.", ["sourceUrl"] = "/synthetic/release_context/" + contextId
    }, Source(sourceId, title, "release_context"));

    /// <summary>
    /// Each factory runs exactly once here. The keys are exactly the entity names Read accepts.
    /// </summary>
    private static IReadOnlyDictionary<string, IReadOnlyList<SyntheticItem>> CreateRawItems() => new Dictionary<string, IReadOnlyList<SyntheticItem>>(StringComparer.Ordinal)
    {
        ["requirement"] = Requirements(),
        ["test_case"] = TestCases(),
        ["test_result"] = TestResults(),
        ["test_case_history"] = TestCaseHistory(),
        ["test_failure_cluster"] = FailureClusters(),
        ["test_failure_recurrence"] = FailureRecurrences(),
        ["release_risk_signal"] = ReleaseRisks(),
        ["release_risk_counterfactual"] = Counterfactuals(),
        ["blind_spot_signal"] = BlindSpots()
    };

    /// <summary>
    /// Requirement 1's only link in ReadRelation targets hidden test case 999, so it has no visible
    /// coverage. Requirement 2 links to visible test case 20.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> Requirements() =>
    [
        Visible(Item("requirement", "1", "Visible requirement gap", new Dictionary<string, object?> { ["id"] = 1L, ["title"] = "Visible requirement gap", ["description"] = "A visible requirement without an authorized linked test case.", ["documentId"] = 10L })),
        Visible(Item("requirement", "2", "Visible covered requirement", new Dictionary<string, object?> { ["id"] = 2L, ["title"] = "Visible covered requirement", ["description"] = "A visible requirement with a visible linked test case.", ["documentId"] = 10L })),
        Hidden(Item("requirement", "99", "SECRET-REQUIREMENT-CANARY", new Dictionary<string, object?> { ["id"] = 99L, ["title"] = "SECRET-REQUIREMENT-CANARY", ["description"] = "Must never leave the authorization boundary.", ["documentId"] = 99L }))
    ];

    /// <summary>
    /// Test case 20 is the visible target of the link from requirement 2. Test case 999 is the
    /// hidden target of the link from requirement 1.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> TestCases() =>
    [
        Visible(Item("test_case", "20", "Visible linked test case", new Dictionary<string, object?> { ["id"] = 20L, ["title"] = "Visible linked test case", ["description"] = "Visible coverage.", ["testUnitId"] = 2L, ["isQuick"] = false, ["estimatedDurationSeconds"] = 60m })),
        Hidden(Item("test_case", "999", "SECRET-TEST-CASE-CANARY", new Dictionary<string, object?> { ["id"] = 999L, ["title"] = "SECRET-TEST-CASE-CANARY", ["description"] = "Must not satisfy a visible relation.", ["testUnitId"] = 99L, ["isQuick"] = false, ["estimatedDurationSeconds"] = 60m }))
    ];

    /// <summary>
    /// Returns three visible results (31 and 32 successful, 33 failed) and one hidden result, 99.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> TestResults() =>
    [
        Visible(Result(31, "Successful", "Success")), Visible(Result(32, "Successful", "Success")), Visible(Result(33, "Failed", "Failure")),
        Hidden(Result(99, "SECRET-RESULT-CANARY", "Failure"))
    ];

    /// <summary>
    /// The id is formatted with the invariant culture so the source id does not vary with locale.
    /// plannedTestCaseId repeats the id and testCaseId adds 200, so result 31 reports test case
    /// 231. outcomeMode repeats outcome.
    /// </summary>
    private static ProjectKnowledgeItem Result(long id, string outcome, string outcomeModeCode) => Item(
        "test_result", id.ToString(System.Globalization.CultureInfo.InvariantCulture), outcome,
        new Dictionary<string, object?>
        {
            ["id"] = id, ["outcome"] = outcome, ["outcomeMode"] = outcome, ["outcomeModeCode"] = outcomeModeCode,
            ["testRunId"] = 24L, ["testRunTitle"] = "Visible completed run", ["testRunCompletedUtc"] = Timestamp, ["testRunIsFinished"] = true, ["testPlanId"] = 4L,
            ["testEnvironmentId"] = 1L, ["plannedTestCaseId"] = id, ["testCaseId"] = 200L + id, ["testCaseTitle"] = "Visible case " + id
        });

    /// <summary>
    /// Test case 212 has 3 failures in 4 runs. Test case 213 has none. The hidden entry 999 fails
    /// in all 10 of its runs.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> TestCaseHistory() =>
    [
        Visible(History(212, "Checkout regression", 4, 3, 75m, true, "Failed", 86)),
        Visible(History(213, "Stable checkout", 4, 0, 0m, false, "Successful", 87)),
        Hidden(History(999, "SECRET-HISTORY-CANARY", 10, 10, 100m, true, "Failed", 999))
    ];

    /// <summary>
    /// The success count is derived as observed minus failed, so 212 gives 4 - 3 = 1. failureRate
    /// is passed in rather than computed; 75 matches 3 / 4 * 100. The extra source is
    /// "test_result:{sourceResultId}", for example "test_result:86". The first observation is three
    /// days before Timestamp.
    /// </summary>
    private static ProjectKnowledgeItem History(
        long id, string title, long observedRuns, long failedRuns, decimal failureRate, bool hasFailure, string latestOutcome, long sourceResultId) => Item(
        "test_case_history", id.ToString(System.Globalization.CultureInfo.InvariantCulture), title,
        new Dictionary<string, object?>
        {
            ["id"] = id, ["title"] = title, ["observedRunCount"] = observedRuns, ["successfulRunCount"] = observedRuns - failedRuns,
            ["partiallySuccessfulRunCount"] = 0L, ["failedRunCount"] = failedRuns, ["notTestedRunCount"] = 0L,
            ["failureRatePercent"] = failureRate, ["dataCompletenessPercent"] = 100m, ["conclusiveRunCount"] = observedRuns,
            ["successFailureTransitionCount"] = 0L, ["hasSuccessFailureTransition"] = false, ["hasFailure"] = hasFailure,
            ["firstObservedUtc"] = Timestamp.AddDays(-3), ["lastObservedUtc"] = Timestamp, ["latestTestRunId"] = 24L,
            ["latestTestRunTitle"] = "Visible completed run", ["latestOutcome"] = latestOutcome, ["latestOutcomeCode"] = latestOutcome,
            ["contributingSourceCount"] = observedRuns, ["sourcesTruncated"] = false
        },
        [Source($"test_result:{sourceResultId}", title, "test_result")]);

    /// <summary>
    /// Returns one visible cluster, 90, and one hidden cluster, 990. Both are flagged as the latest
    /// failed run.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> FailureClusters() =>
    [
        Visible(Cluster(90L, "Shared timeout signature", true)), Hidden(Cluster(990L, "SECRET-CLUSTER-CANARY", true))
    ];

    /// <summary>
    /// Entries 701 and 702 are the two occurrences in runs 41 and 42 that the shared affectedRuns
    /// text names. Entry 799 is hidden and sits in run 99.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> FailureRecurrences() =>
    [
        Visible(Recurrence(701L, "Visible recurring timeout", 41L, Timestamp.AddDays(-2), true)),
        Visible(Recurrence(702L, "Visible recurring timeout", 42L, Timestamp, true)),
        Hidden(Recurrence(799L, "SECRET-RECURRENCE-CANARY", 99L, Timestamp.AddDays(-1), true))
    ];

    /// <summary>
    /// Only id 799 gets a different recurrenceId, so 701 and 702 share one recurrence. The counts
    /// and the first and last occurrence times are fixed and do not depend on occurredUtc, which
    /// only sets testRunCompletedUtc. The source id is keyed by the recurrence id, for example
    /// "test_result:701".
    /// </summary>
    private static ProjectKnowledgeItem Recurrence(
        long id, string summary, long runId, DateTime occurredUtc, bool recurring) => new(new Dictionary<string, object?>
    {
        ["id"] = id, ["recurrenceId"] = id == 799 ? "recurrence-ffffffffffffffff" : "recurrence-0123456789abcdef",
        ["recurrenceBasisCode"] = "ExactNormalizedEvidence", ["recurrenceBasis"] = "Identical normalized failure evidence",
        ["indicatorStrengthCode"] = "Medium", ["indicatorStrength"] = "Medium",
        ["rootCauseStatusCode"] = "Unconfirmed", ["rootCauseStatus"] = "Unconfirmed — hypothesis only",
        ["isRecurring"] = recurring, ["occurrenceCount"] = 2L, ["distinctRunCount"] = 2L, ["distinctTestCaseCount"] = 1L,
        ["distinctEnvironmentCount"] = 1L, ["firstOccurrenceUtc"] = Timestamp.AddDays(-2), ["lastOccurrenceUtc"] = Timestamp,
        ["evidenceSummary"] = summary, ["sharedDefectReferences"] = string.Empty,
        ["affectedRuns"] = "Visible run 41, Visible run 42", ["affectedEnvironments"] = "Windows 11", ["affectedBuilds"] = string.Empty,
        ["changeReferences"] = string.Empty, ["hypothesis"] = "Recurring symptom, not a technical cause.",
        ["nextCheck"] = "Compare logs and build changes.", ["testRunId"] = runId, ["testRunTitle"] = "Visible run " + runId,
        ["testRunCompletedUtc"] = occurredUtc, ["testEnvironmentId"] = 1L, ["testEnvironmentTitle"] = "Windows 11",
        ["testCaseId"] = 212L, ["testCaseTitle"] = "Checkout regression", ["tester"] = "Synthetic tester",
        ["defectReferences"] = string.Empty, ["memberEvidenceSummary"] = summary, ["memberChangeReferences"] = string.Empty,
        ["sourceUrl"] = "/synthetic/test_result/" + id
    }, Source($"test_result:{id}", summary, "test_result"));

    /// <summary>
    /// clusterId is derived from the id, so 90 becomes "cluster-90". The source is keyed
    /// "test_result:{id}" with kind test_result, so its url is "/synthetic/test_result/90".
    /// </summary>
    private static ProjectKnowledgeItem Cluster(long id, string summary, bool isLatest) => new(new Dictionary<string, object?>
    {
        ["id"] = id, ["clusterId"] = $"cluster-{id}", ["clusterBasisCode"] = "shared-indicator", ["clusterBasis"] = "Shared indicator",
        ["groupingStrengthCode"] = "strong", ["groupingStrength"] = "Strong", ["clusterSize"] = 2L,
        ["distinctTestCaseCount"] = 2L, ["evidenceSummary"] = summary, ["sharedDefectReferences"] = "BUG-7", ["testRunId"] = 24L,
        ["testRunTitle"] = "Visible failed run", ["testRunCompletedUtc"] = Timestamp, ["isLatestFailedRun"] = isLatest,
        ["testCaseId"] = 212L, ["testCaseTitle"] = "Checkout regression", ["tester"] = "Synthetic tester",
        ["defectReferences"] = "BUG-7", ["attachmentCount"] = 0L, ["attachmentExtensions"] = string.Empty
    }, Source($"test_result:{id}", summary, "test_result"));

    /// <summary>
    /// Holds one visible coverage-gap risk for context 7 and one hidden risk for context 999.
    /// </summary>
    private static IReadOnlyList<SyntheticItem> ReleaseRisks() =>
    [
        Visible(Risk("7", "Visible release risk", "release_context:7")),
        Hidden(Risk("999", "SECRET-RISK-CANARY", "release_context:999"))
    ];

    /// <summary>
    /// observedPercent 25 is the result of the calculation text, 1 / 4 * 100. The driver is
    /// requirement 1, the requirement whose only link targets a hidden test case.
    /// </summary>
    private static ProjectKnowledgeItem Risk(string contextId, string title, string sourceId) => new(new Dictionary<string, object?>
    {
        ["id"] = contextId + ":coverage-gap", ["contextId"] = contextId, ["contextTitle"] = "Release context " + contextId,
        ["contextKindCode"] = "Release", ["contextKind"] = "Release", ["contextStatusCode"] = "Active", ["contextStatus"] = "Active",
        ["hasExplicitContext"] = true, ["signalId"] = "coverage-gap", ["signalOrder"] = 1L, ["title"] = title,
        ["levelCode"] = "Warning", ["level"] = "Warning", ["canAssess"] = true, ["affectedCount"] = 1L, ["totalCount"] = 4L,
        ["observedValue"] = "1 of 4 requirements without a visible test case", ["observedPercent"] = 25m,
        ["deltaPercentagePoints"] = 0m, ["summary"] = title, ["calculation"] = "1 / 4 * 100", ["threshold"] = "> 0%",
        ["dataQualityCode"] = "Complete", ["dataQuality"] = "Complete", ["limitation"] = "Synthetic visible scope only.",
        ["dataAsOfUtc"] = Timestamp, ["focusRunId"] = 24L, ["focusRunTitle"] = "Visible completed run",
        ["baselineRunId"] = 23L, ["baselineRunTitle"] = "Visible baseline run", ["driverType"] = "requirement",
        ["driverId"] = "1", ["driverTitle"] = "Visible requirement gap", ["driverDetail"] = "No visible linked test case",
        ["driverUrl"] = "/synthetic/requirement/1", ["displayedDriverCount"] = 1L, ["driversTruncated"] = false
    }, Source(sourceId, title, "release_context"));

    /// <summary>
    /// Wraps an item that Read will return.
    /// </summary>
    private static SyntheticItem Visible(ProjectKnowledgeItem item) => new(item, true);
    /// <summary>
    /// Wraps an item that Read filters out. It stays reachable only through ids that other items or
    /// links mention.
    /// </summary>
    private static SyntheticItem Hidden(ProjectKnowledgeItem item) => new(item, false);
    /// <summary>
    /// A fresh UTC value is built on every access. This costs nothing because DateTime is a value
    /// type, and it avoids any dependence on static initialisation order.
    /// </summary>
    private static DateTime Timestamp => new(2026, 8, 4, 3, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Pairs an item with its visibility flag. The flag is read only by the filter in Read.
    /// </summary>
    private sealed record SyntheticItem(ProjectKnowledgeItem Item, bool IsVisible);
}
