using Microsoft.Extensions.Caching.Memory;
using RuntimeWebMain.AI.Traceability;
using SybeNix.Runtime.Code.BusinessLogic.Traceability;
using RuntimeWebMain.AI.FailureAnalysis;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.AIIntelligence.TestCases.Sequences;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.AIIntelligence.Projects.CreatedKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Templates.TestSpecification;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.RoleAssignments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPasses;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.General;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Code.AI.FailureAnalysis;
using SybeNix.WebMvcApplication.Code.AI.ReleaseRisk;
using SybeNix.WebMvcApplication.Code.AI.Traceability;
using SybeNix.WebMvcApplication.Code.MvcRelated.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI.BlindSpots;
using System.Linq;
using RuntimeWebMain.AI.Resilience;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource
{
    // BuildProjectBlindSpotSignalItems builds. The candidate builders are second versions, which
    // nothing calls, of readings that build in other pieces: the failure clusters and recurrences
    // (.FailureReadingsUsersAndConfiguration.cs, on RuntimeWebMain.AI's analyzers) are read here through paged cluster and recurrence-registry data
    // sources, the blind spots (.AttributesBlindSpotsAndChangeManifests.cs, one analysis per release-context projection) through one
    // projection carrying its analysis, and the counterfactuals (.ReleaseRiskCounterfactualsResultDetailsAndReviews.cs, one comparison per signal)
    // as one comparison per evidence item; those data sources and models exist nowhere, so this
    // block is left out of the build.
#if SYBENIX_LEFT_OUT
    /// <summary>
    /// Builds one knowledge item per member of each retained failure cluster. Results are gathered
    /// page by page following the snapshot planner, so the same result can appear once for each
    /// cluster it belongs to.
    /// </summary>
    private IEnumerable<ProjectKnowledgeItem> BuildFailureClusterCandidates(CancellationToken cancellationToken)
    {
        Dictionary<long, ProjectKnowledgeItem> sourceItems = Channel(ProjectKnowledgeCategory.TestResult, cancellationToken);
        // Only results the test-result channel exposes are clustered, so every cluster member's
        // ResultId is also a key of sourceItems, which the lookup further down depends on.
        SortedSet<long> visibleIds = [.. sourceItems.Keys];
        PlannedTestCaseResultsBO resultsBO = new(this.User);
        // GetAll loads every result and filters in memory by the visible ids.
        List<PlannedTestCaseResultItem> domainResults = [.. resultsBO.GetAll().OfType<PlannedTestCaseResultItem>()
            .Where(result => visibleIds.Contains(result.ID))];
        ProjectFailureClusterDataSource clusterDataSource = new(domainResults, () => this.User);

        const int maximumCandidateResults = 2_000;
        const int maximumCandidateClusters = 100;
        const int maximumCandidateMembersPerCluster = 20;
        const int maximumRunCursorPages = 30;
        var pages = ProjectFailureClusterSnapshotPlanner.Plan(
            sourceItems.Count,
            maximumCandidateClusters,
            maximumCandidateMembersPerCluster,
            maximumRunCursorPages);
        List<ProjectFailureCluster> clusters = [];

        foreach (ProjectFailureClusterSnapshotPagePlan page in pages)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Each page asks for no more than 2,000 results even if the plan requests more. Pages
            // are told apart by TestRunOffset.
            ProjectFailureClusteringResult clusteringResult = clusterDataSource.Cluster(new()
            {
                MaximumResults = Math.Min(maximumCandidateResults, page.RequestedCandidateCount),
                MaximumRecurrentClusters = maximumCandidateClusters,
                MaximumMembersPerCluster = maximumCandidateMembersPerCluster,
                TestRunOffset = page.TestRunOffset,
                MaximumTestRunsPerSummary = 100
            }, cancellationToken);
            // The data source is asked for at most maximumCandidateClusters clusters per page.
            // Receiving more breaks the per-page cap these bounds rely on, so the whole build
            // stops instead of passing on an oversized page.
            if (clusteringResult.Clusters.Count > maximumCandidateClusters)
            {
                throw new InvalidOperationException();
            }

            // Only clusters whose GroupingStrength passes ProjectFailureClusterSnapshot.IsLevel
            // become knowledge items; the rest of each page is dropped.
            clusters.AddRange(clusteringResult.Clusters
                .Where(cluster => ProjectFailureClusterSnapshot.IsLevel(cluster.GroupingStrength)));
        }

        // The run whose cluster has the latest TestRunCompletedUtc among the kept clusters. With
        // no clusters this is null, and every item then gets isLatestFailedRun = false.
        long? latestFailedRunId = clusters
            .OrderByDescending(cluster => cluster.TestRunCompletedUtc)
            .Select(cluster => (long?)cluster.TestRunId)
            .FirstOrDefault();

        return [.. clusters.SelectMany(cluster => cluster.Members
            .Select(member =>
            {
                // The indexer throws KeyNotFoundException if a member's result is not in
                // sourceItems. The visibility filter above keeps that from happening.
                ProjectKnowledgeSource source = sourceItems[member.ResultId].Source with
                {
                    DisplayName = member.TestCaseTitle,
                    SourceKind = ProjectKnowledgeLocalization.TestResult
                };
                return new ProjectKnowledgeItem(
                    new Dictionary<string, object?>
                    {
                        ["id"] = member.ResultId,
                        ["clusterId"] = cluster.ClusterId,
                        ["clusterBasisCode"] = cluster.Basis.ToString(),
                        ["clusterBasis"] = ProjectKnowledgeLocalization.FailureClusterBasisValue(cluster.Basis.ToString()),
                        ["groupingStrengthCode"] = cluster.GroupingStrength.ToString(),
                        ["groupingStrength"] = ProjectKnowledgeLocalization.FailureClusterStrengthValue(cluster.GroupingStrength.ToString()),
                        ["clusterSize"] = cluster.MemberCount,
                        ["distinctTestCaseCount"] = cluster.DistinctTestCaseCount,
                        ["evidenceSummary"] = member.EvidenceSummary,
                        ["sharedDefectReferences"] = string.Join(", ", cluster.SharedDefectReferences),
                        ["testRunId"] = cluster.TestRunId,
                        ["testRunTitle"] = cluster.TestRunTitle,
                        ["testRunCompletedUtc"] = cluster.TestRunCompletedUtc,
                        ["isLatestFailedRun"] = cluster.TestRunId == latestFailedRunId,
                        ["testCaseId"] = member.TestCaseId,
                        ["testCaseTitle"] = member.TestCaseTitle,
                        ["tester"] = member.Tester,
                        ["defectReferences"] = string.Join(", ", member.DefectReferences),
                        ["attachmentCount"] = member.AttachmentCount,
                        ["attachmentExtensions"] = string.Join(", ", member.AttachmentExtensions)
                    },
                    source);
            }))];
    }

    /// <summary>
    /// Builds one knowledge item per member of each recurrence that Correlate marks as recurring.
    /// Non-recurring recurrences are left out.
    /// </summary>
    private IEnumerable<ProjectKnowledgeItem> BuildFailureRecurrenceCandidates(CancellationToken cancellationToken)
    {
        Dictionary<long, ProjectKnowledgeItem> sourceItems = Channel(ProjectKnowledgeCategory.TestResult, cancellationToken);
        HashSet<long> visibleIds = [.. sourceItems.Keys];
        PlannedTestCaseResultsBO resultsBO = new(this.User);
        Dictionary<long, PlannedTestCaseResultItem> domainResults = resultsBO.GetAll().OfType<PlannedTestCaseResultItem>()
            .Where(result => visibleIds.Contains(result.ID))
            .ToDictionary(result => (long)result.ID);
        ProjectFailureRecurrenceRegistryDataSource recurrenceDataSource = new([.. domainResults.Values], () => this.User);

        BugTrackerModule bugTrackerModule = new();
        ProjectFailureRecurrenceObservation[] observations = sourceItems.Values
            .Select(item =>
            {
                // Select is lazy and ToArray forces it, so cancellation is checked once per
                // observation while the array is built.
                cancellationToken.ThrowIfCancellationRequested();
                long resultId = Integer(item, "id");
                // Every channel item must have a matching domain result. A visible id that GetAll
                // did not return stops the whole build rather than yielding an observation with
                // partial data.
                if (!domainResults.TryGetValue(resultId, out PlannedTestCaseResultItem? result))
                {
                    throw new InvalidOperationException();
                }

                // A result without a planned test case or test run cannot be placed in a run, so
                // it is treated as an error rather than skipped.
                TestRun run = result.PlannedTestCase?.TestRun
                    ?? throw new InvalidOperationException();
                // The environment is optional. A missing one is reported as id 0 with an empty
                // title, so all results without an environment share one environment bucket.
                TestEnvironment? environment = run.TestEnvironment;
                return new ProjectFailureRecurrenceObservation(
                    resultId,
                    Integer(item, "testRunId"),
                    Text(item, "testRunTitle"),
                    Date(item, "testRunCompletedUtc") ?? throw new InvalidOperationException(),
                    environment?.ID ?? 0,
                    environment?.TitleIntelligent ?? string.Empty,
                    Integer(item, "testCaseId"),
                    Text(item, "testCaseTitle"),
                    Text(item, "tester"),
                    Text(item, "resultNotes"),
                    Text(item, "resultsObtained"),
                    DefectReferences(result, bugTrackerModule, cancellationToken),
                    Array.Empty<string>());
            })
            .ToArray();

        // Up to 50 recurrences, each covering up to 20 runs, are requested from the correlation.
        var recurrences = recurrenceDataSource.Correlate(new()
        {
            Observations = observations,
            MaximumRecurrences = 50,
            MaximumRunsPerRecurrence = 20
        }).Recurrences.Where(recurrence => recurrence.IsRecurring);

        // The result is a deferred SelectMany over a deferred Where. Correlate has already run,
        // but the member-to-item mapping and the sourceItems lookups happen only when the caller
        // enumerates.
        return recurrences.SelectMany(recurrence => recurrence.Members.Select(member =>
        {
            string basis = recurrence.Basis.ToString();
            string strength = recurrence.IndicatorStrength.ToString();
            string status = recurrence.RootCauseStatus.ToString();
            ProjectKnowledgeSource source = sourceItems[member.ResultId].Source with
            {
                DisplayName = member.TestCaseTitle,
                SourceKind = ProjectKnowledgeLocalization.TestResult
            };

            return new ProjectKnowledgeItem(
                new Dictionary<string, object?>
                {
                    ["id"] = member.ResultId,
                    ["recurrenceId"] = recurrence.RecurrenceId,
                    ["recurrenceBasisCode"] = basis,
                    ["recurrenceBasis"] = ProjectKnowledgeLocalization.FailureRecurrenceBasisValue(basis),
                    ["indicatorStrengthCode"] = strength,
                    ["indicatorStrength"] = ProjectKnowledgeLocalization.FailureClusterStrengthValue(strength),
                    ["rootCauseStatusCode"] = status,
                    ["rootCauseStatus"] = ProjectKnowledgeLocalization.FailureRootCauseStatusValue(status),
                    ["isRecurring"] = recurrence.IsRecurring,
                    ["occurrenceCount"] = recurrence.OccurrenceCount,
                    ["distinctRunCount"] = recurrence.DistinctRunCount,
                    ["distinctTestCaseCount"] = recurrence.DistinctTestCaseCount,
                    ["distinctEnvironmentCount"] = recurrence.DistinctEnvironmentCount,
                    ["firstOccurrenceUtc"] = recurrence.FirstOccurrenceUtc,
                    ["lastOccurrenceUtc"] = recurrence.LastOccurrenceUtc,
                    ["evidenceSummary"] = recurrence.EvidenceSummary,
                    ["sharedDefectReferences"] = string.Join(", ", recurrence.SharedDefectReferences),
                    ["affectedRuns"] = string.Join(", ", recurrence.AffectedRunTitles),
                    ["affectedEnvironments"] = string.Join(", ", recurrence.AffectedEnvironmentTitles),
                    ["affectedBuilds"] = string.Empty,
                    ["changeReferences"] = string.Join(", ", recurrence.ChangeReferences),
                    ["hypothesis"] = ProjectKnowledgeLocalization.FailureRecurrenceHypothesis(basis),
                    ["nextCheck"] = ProjectKnowledgeLocalization.FailureRecurrenceNextCheck(basis),
                    ["testRunId"] = member.TestRunId,
                    ["testRunTitle"] = member.TestRunTitle,
                    ["testRunCompletedUtc"] = member.TestRunCompletedUtc,
                    ["testEnvironmentId"] = member.TestEnvironmentId,
                    ["testEnvironmentTitle"] = member.TestEnvironmentTitle,
                    ["testCaseId"] = member.TestCaseId,
                    ["testCaseTitle"] = member.TestCaseTitle,
                    ["tester"] = member.Tester,
                    ["defectReferences"] = string.Join(", ", member.DefectReferences),
                    ["memberEvidenceSummary"] = member.EvidenceSummary,
                    ["memberChangeReferences"] = string.Join(", ", member.ChangeReferences),
                    ["sourceUrl"] = source.Url
                },
                source);
        }));
    }

    /// <summary>
    /// Iterator method. The projection and sources are fetched on the first MoveNext, not when the
    /// method is called, so the cancellation token is observed at that point.
    /// </summary>
    private IEnumerable<ProjectKnowledgeItem> BuildProjectBlindSpotCandidates(CancellationToken cancellationToken)
    {
        ProjectReleaseRiskProjection projection = GetProjectReleaseRiskProjection(cancellationToken);
        IReadOnlyDictionary<(string Entity, long Id), ProjectKnowledgeSource> sources = GetSourcesForSupport(cancellationToken);
        // Read once per call, so every item built in one enumeration carries the same definition
        // version.
        string definitionVersion = ProjectReleaseRiskDefinition.Current.Version;
        foreach (ProjectBlindSpotSignal signal in projection.Analysis.BlindSpots.Signals)
        {
            foreach (ProjectKnowledgeItem item in BuildProjectBlindSpotSignalItems(signal, sources, projection, definitionVersion))
            {
                yield return item;
            }
        }
    }

#endif
    /// <summary>
    /// Expands one blind-spot signal into one item per listed driver. All items share the signal's
    /// fields and differ only in the driver fields and the source.
    /// </summary>
    private static IEnumerable<ProjectKnowledgeItem> BuildProjectBlindSpotSignalItems(
        ProjectBlindSpotSignal signal,
        IReadOnlyDictionary<(string Entity, long Id), ProjectKnowledgeSource> sources,
        ProjectReleaseRiskProjection projection,
        string definitionVersion)
    {
        // A signal with no drivers still yields exactly one item, with driver null, so it is never
        // dropped from the knowledge set.
        ProjectBlindSpotDriver?[] drivers = signal.Drivers.Count == 0
            ? [null]
            : [.. signal.Drivers.Cast<ProjectBlindSpotDriver>()];

        // driverIndex is used in the item id, so ids depend on the order of signal.Drivers.
        foreach ((int driverIndex, ProjectBlindSpotDriver? driver) in drivers.Index())
        {
            // A driver whose (Entity, Id) has no entry in sources, and the driverless case, link
            // to the projection's fallback source.
            ProjectKnowledgeSource source = driver is not null
                && sources.TryGetValue((driver.Entity, driver.Id), out ProjectKnowledgeSource? driverSource)
                ? driverSource
                : projection.FallbackSource;

            yield return new ProjectKnowledgeItem(
                new Dictionary<string, object?>
                {
                    ["id"] = $"{projection.Context?.Id.ToString("D") ?? "legacy"}:{signal.Code}:{driverIndex + 1}",
                    ["contextId"] = projection.Context?.Id.ToString("D") ?? string.Empty,
                    ["contextTitle"] = projection.Context?.Title ?? string.Empty,
                    ["hasExplicitContext"] = projection.Context is not null,
                    ["definitionVersion"] = definitionVersion,
                    ["signalId"] = signal.Code,
                    ["signalOrder"] = signal.Order,
                    ["title"] = ProjectBlindSpotLocalization.Title(signal.Code),
                    ["statusCode"] = signal.Status.ToString(),
                    ["status"] = ProjectBlindSpotLocalization.Status(signal.Status),
                    ["priorityCode"] = signal.Priority.ToString(),
                    ["priority"] = ProjectBlindSpotLocalization.Priority(signal.Priority),
                    ["canAssess"] = signal.CanAssess,
                    ["affectedCount"] = signal.AffectedCount,
                    ["totalCount"] = signal.TotalCount,
                    ["observedValue"] = ProjectBlindSpotLocalization.ObservedValue(signal),
                    ["observedPercent"] = signal.ObservedPercent,
                    ["thresholdCode"] = signal.ThresholdCode,
                    ["thresholdValue"] = signal.ThresholdValue,
                    ["threshold"] = ProjectBlindSpotLocalization.Threshold(signal),
                    ["dataQualityCode"] = signal.DataQuality.ToString(),
                    ["dataQuality"] = ProjectReleaseRiskLocalization.DataQuality(signal.DataQuality),
                    ["limitationCode"] = signal.LimitationCode,
                    ["limitation"] = ProjectBlindSpotLocalization.Limitation(signal.LimitationCode),
                    ["nextCheckCode"] = signal.NextCheckCode,
                    ["nextCheck"] = ProjectBlindSpotLocalization.NextCheck(signal.NextCheckCode),
                    ["dataAsOfUtc"] = signal.DataAsOfUtc,
                    ["driverType"] = driver?.Entity ?? string.Empty,
                    ["driverId"] = driver?.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
                    ["driverTitle"] = driver?.Title ?? string.Empty,
                    ["driverDetailCode"] = driver?.DetailCode ?? string.Empty,
                    ["driverDetail"] = driver is null ? string.Empty : ProjectBlindSpotLocalization.DriverDetail(driver.DetailCode),
                    ["driverUrl"] = driver is null ? string.Empty : source.Url,
                    ["displayedDriverCount"] = signal.Drivers.Count,
                    ["driversTruncated"] = signal.DriversTruncated,
                    ["sourceUrl"] = projection.FallbackSource.Url
                },
                source);
        }
    }

#if SYBENIX_LEFT_OUT
    /// <summary>
    /// Returns the lazy sequence from the static builder; the projection itself is fetched
    /// immediately.
    /// </summary>
    private IEnumerable<ProjectKnowledgeItem> BuildReleaseRiskCounterfactualCandidates(CancellationToken cancellationToken)
    {
        ProjectReleaseRiskProjection projection = GetProjectReleaseRiskProjection(cancellationToken);
        return BuildReleaseRiskCounterfactualItems(projection, projection.Analysis.Counterfactuals);
    }

    /// <summary>
    /// One item per counterfactual comparison. Result-level fields such as the correlation id, the
    /// fingerprint and the project risk are repeated on every item, so each item stands on its own.
    /// </summary>
    private static IEnumerable<ProjectKnowledgeItem> BuildReleaseRiskCounterfactualItems(
        ProjectReleaseRiskProjection projection,
        ProjectReleaseRiskCounterfactualResult result)
    {
        ProjectReleaseContext? context = projection.Context;
        string definitionVersion = ProjectReleaseRiskDefinition.Current.Version;
        string contextId = context?.Id.ToString("D") ?? string.Empty;
        string correlationId = result.CorrelationId.ToString("D");
        foreach (ProjectReleaseRiskCounterfactualComparison item in result.Comparisons)
        {
            yield return new ProjectKnowledgeItem(
                new Dictionary<string, object?>
                {
                    ["id"] = $"{context?.Id.ToString("D") ?? "legacy"}:{item.EvidenceType}:{item.EvidenceItemId}",
                    ["contextId"] = contextId,
                    ["contextTitle"] = context?.Title ?? string.Empty,
                    ["projectReleaseRiskApplicability"] = context is null ? "legacyDataset" : "application",
                    ["projectReleaseRiskIncomplete"] = ProjectReleaseRiskCounterfactualResult.IsIncomplete,
                    ["projectReleaseRiskPolicyStatus"] = context?.TestCount >= ProjectReleaseRiskDefinition.Current.Policy.MinimumApplicableTestCases
                        ? "requireFailure"
                        : "requirePass",
                    ["projectReleaseRiskDecisionMode"] = "exclusionReview",
                    ["projectReleaseRiskObservedSignal"] = item.ObservedSignalRate,
                    ["projectReleaseRiskWithoutSignal"] = item.WithoutSignalRisk,
                    ["projectReleaseRiskDelta"] = item.RiskDelta,
                    ["projectReleaseRiskTriggered"] = item.IsTriggered,
                    ["projectReleaseRiskDefinitionVersion"] = definitionVersion,
                    ["projectReleaseRiskDecisionBasisVersion"] = ProjectReleaseRiskCounterfactualResult.DecisionBasisVersion,
                    ["projectReleaseRiskCorrelationId"] = correlationId,
                    ["projectReleaseRiskObservationFingerprint"] = result.ObservationFingerprint,
                    ["projectReleaseRisk"] = result.ProjectRisk,
                    ["evidenceType"] = item.EvidenceType,
                    ["evidenceItemId"] = item.EvidenceItemId,
                    ["evidenceLabel"] = item.Label,
                    ["observedAtUtc"] = item.ObservedAtUtc,
                    ["signalResults"] = item.SignalResults,
                    ["opportunities"] = item.Opportunities,
                    ["sourceUrl"] = projection.FallbackSource.Url
                },
                projection.FallbackSource with
                {
                    Id = $"{contextId}:{item.EvidenceType}:{item.EvidenceItemId}",
                    DisplayName = item.Label
                });
        }
    }
#endif
}
