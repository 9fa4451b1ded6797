/*
 * Turns the project's failed test results into AI knowledge items that group failures into
 * clusters and recurrences, and provides administrator-only data sets for project users, user
 * groups, project configuration and e-mail templates. The cluster and recurrence readers follow
 * the same path: they filter the test-result data set down to failures, match each one to its
 * domain result, collect defect references and direct attachment metadata, pass the observations
 * to an analyzer, and map each analyzer result to one knowledge item. Both readers rely on the
 * test results returned by ReadTestResults. The administration readers check the isAdministrator
 * flag before they read any project data.
 */
using RuntimeWebMain.AI.AgentRuntime;
using RuntimeWebMain.AI.FailureAnalysis;
using RuntimeWebMain.AI.ProjectKnowledge;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Areas.Project.Code.BusinessLogic.Http;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Code.BugTrackers;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.Web;
using SybeNix.WebMvcApplication.Code.Web.Session;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

/// <summary>
/// Provides user-authorized project plan structures to the AI knowledge service.
/// </summary>
public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// Builds the "test_failure_cluster" data set: one knowledge item for each cluster that
    /// ProjectFailureClusterAnalyzer returns for the visible failed test results.
    /// </summary>
    private ProjectKnowledgeDataSet ReadTestFailureClusters(CancellationToken cancellationToken)
    {
        // Starts from the test-result data set, so clusters only cover results that this reader
        // already exposes to the current user.
        ProjectKnowledgeDataSet resultSet = ReadTestResults(cancellationToken);
        // Keeps only items of type "test_result" that IsFailure accepts, so passed results never
        // reach the analyzer.
        ProjectKnowledgeItem[] resultItems = resultSet.Items
            .Where(item => item.DocumentType == "test_result")
            .Where(IsFailure)
            .ToArray();
        // The visible IDs limit the deep, flat list of all planned test case results to the
        // failures kept above, so each failure can later be found by ID.
        var visibleIds = resultItems.Select(item => item.SourceEntityId).ToHashSet();
        var domainResults = _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat()
            .Where(result => visibleIds.Contains(result.ID))
            .ToDictionary(result => result.ID);
        // One bug tracker module is created per call and shared by every observation, and it
        // resolves the user lazily through User.CurrentUser.
        var bugTrackerModule = new BugTrackerModule(_project, () => User.CurrentUser);
        // Each failed item becomes one observation; text fields fall back to empty strings, and
        // numeric metadata that is not a boxed long becomes null.
        var observations = resultItems
            .Select(item =>
            {
                // The domain result is needed because defect links and attachments hang off the
                // domain object, not off the knowledge item.
                PlannedTestCaseResultItem result = domainResults[item.SourceEntityId];
                // Defect references are looked up on the result itself, its planned test case and
                // the underlying test case (see DefectReferences).
                var references = DefectReferences(result, bugTrackerModule, cancellationToken);
                var attachments = DirectAttachments(result, cancellationToken);
                // Execution time uses executedAtUtc and falls back to createdAtUtc. Registry
                // evidence is empty when there are no defect references. Attachment evidence
                // always holds exactly one entry, even when the count is zero.
                return new ProjectFailureObservation(
                    item.SourceEntityId,
                    item.SourceEntityName ?? string.Empty,
                    item.TextContent ?? string.Empty,
                    item.Metadata["failureCategory"] as string ?? string.Empty,
                    item.Metadata["failureMarkerSignals"] as string ?? string.Empty,
                    item.Metadata["runId"] is long runId ? runId : null,
                    item.Metadata["runName"] as string,
                    item.Metadata["environmentId"] is long environmentId ? environmentId : null,
                    item.Metadata["environmentName"] as string,
                    item.Metadata["executedAtUtc"] as DateTime? ?? item.Metadata["createdAtUtc"] as DateTime?,
                    registryEvidence: references.Count == 0 ? [] :
                    [
                        new ProjectFailureRegistryEvidence(
                            "bug_tracker_item",
                            item.SourceEntityId,
                            references,
                            references,
                            ["defect_references"])
                    ],
                    attachmentEvidence:
                    [
                        new ProjectFailureAttachmentReference(
                            item.SourceEntityId,
                            attachments.DirectAttachmentCount,
                            attachments.Extensions)
                    ]);
            })
            .ToArray();
        // The analyzer does the grouping. This method only prepares observations before the call
        // and maps the clusters it returns afterwards.
        IReadOnlyList<ProjectFailureCluster> clusters = new ProjectFailureClusterAnalyzer().Analyze(
            observations,
            cancellationToken);
        var latestFailedRunId = clusters
            .OrderByDescending(cluster => cluster.ExecutedTo)
            .ThenByDescending(cluster => cluster.ClusterId)
            .Select(cluster => cluster.LatestRunId)
            .FirstOrDefault();

        // Maps each source item by ID so a cluster's latest test result can be traced back to its
        // metadata, such as the test case name, which the cluster object does not carry.
        var sourceItems = resultItems.ToDictionary(item => item.SourceEntityId);
        // Each cluster maps to a one-element array, so SelectMany yields exactly one knowledge
        // item per cluster.
        ProjectKnowledgeItem[] clusterItems = clusters
            .SelectMany(cluster =>
            {
                // The representative result is taken as the test result ID of the cluster's first
                // evidence entry.
                long representativeTestResultId = cluster.Evidence.First().TestResultId;
                // The relation target is built from the representative plan and case IDs. It can
                // be null, and the item then carries no relation target ID.
                string? relationTargetId = AI.ProjectOperations.ProjectOperationRegistry.TryCreateEntityId(
                    cluster.RepresentativeTestPlanId,
                    cluster.RepresentativeTestCaseId);
                // failureDescriptionKind is only filled when the category code is KnownDescription
                // and is null otherwise. A blank latest test case name is stored as null rather
                // than as an empty string.
                ProjectKnowledgeItem[] items =
                [
                    new(
                        "test_failure_cluster",
                        cluster.ClusterId,
                        LocalizeClusterName(cluster),
                        _links.TestPlansAndRuns(),
                        new Dictionary<string, object?>
                        {
                            ["failureCategoryCode"] = cluster.FailureCategoryCode,
                            ["failureDescriptionKind"] = cluster.FailureCategoryCode == ProjectFailureCategoryCodes.KnownDescription
                                ? cluster.FailureDescriptionKindCode
                                : null,
                            ["failureMarkerSignals"] = cluster.FailureMarkerSignals,
                            ["metricScope"] = cluster.MetricScope,
                            ["windowKind"] = cluster.WindowKind,
                            ["windowStartUtc"] = cluster.WindowStartUtc,
                            ["windowEndUtc"] = cluster.WindowEndUtc,
                            ["occurrenceCount"] = cluster.OccurrenceCount,
                            ["distinctRunCount"] = cluster.DistinctRunCount,
                            ["descriptionVariantCount"] = cluster.DescriptionVariantCount,
                            ["representativeDescriptionHash"] = cluster.RepresentativeDescriptionHash,
                            ["representativePreview"] = cluster.RepresentativePreview,
                            ["segmentSignature"] = cluster.SegmentSignature,
                            ["clusterKeyHash"] = cluster.ClusterKeyHash,
                            ["representativeTestResultId"] = representativeTestResultId,
                            ["latestTestResultId"] = cluster.LatestTestResultId,
                            ["latestRunId"] = cluster.LatestRunId,
                            ["latestRunName"] = cluster.LatestRunName,
                            ["latestTestPlanId"] = cluster.LatestTestPlanId,
                            ["latestTestCaseId"] = cluster.LatestTestCaseId,
                            ["latestTestCaseName"] = NullIfWhiteSpace(
                                sourceItems[cluster.LatestTestResultId].Metadata["testCaseName"] as string),
                            ["latestEnvironmentId"] = cluster.LatestEnvironmentId,
                            ["latestEnvironmentName"] = cluster.LatestEnvironmentName,
                            ["latestExecutedAtUtc"] = cluster.ExecutedTo,
                            ["representativeTestPlanId"] = cluster.RepresentativeTestPlanId,
                            ["representativeTestCaseId"] = cluster.RepresentativeTestCaseId,
                            ["uiUrl"] = _links.TestPlansAndRuns(),
                            ["distinctDefectReferenceCount"] = cluster.DistinctDefectReferenceCount,
                            ["attachmentCount"] = cluster.AttachmentCount,
                            ["distinctAttachmentExtensionCount"] = cluster.DistinctAttachmentExtensionCount
                        })
                    {
                        // Document kind and relation target type come from the operation registry
                        // constants, which tie the item to the registry's failure-cluster
                        // handling.
                        DocumentKind = AI.ProjectOperations.ProjectOperationRegistry.TestFailureClusterDocumentKind,
                        RelationTargetType = AI.ProjectOperations.ProjectOperationRegistry.TestFailureClusterRelationTargetType,
                        RelationTargetId = relationTargetId
                    }
                ];
                return items;
            })
            .ToArray();
        // Wraps the cluster items in a data set with the plans-and-runs link and two notes about
        // clustering and attachments.
        return DataSet(
            "test_failure_cluster",
            ProjectKnowledgeLocalization.TestFailureClusters,
            clusterItems,
            _links.TestPlansAndRuns(),
            [
                ProjectKnowledgeLocalization.FailureClusterNote,
                ProjectKnowledgeLocalization.FailureClusterAttachmentNote
            ]);
    }

    /// <summary>
    /// Turns null, empty or whitespace-only text into null so that knowledge metadata never holds
    /// blank names.
    /// </summary>
    private static string? NullIfWhiteSpace(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? null : value;
    }

    /// <summary>
    /// Collects the defect identifiers linked to a failed result and to the objects above it, as a
    /// sorted, case-insensitively distinct list of at most 50 entries.
    /// </summary>
    private static IReadOnlyList<string> DefectReferences(
        PlannedTestCaseResultItem result,
        BugTrackerModule module,
        CancellationToken cancellationToken)
    {
        // PlannedTestCase and TestCase may be null through the null-conditional chain. OfType
        // below drops null entries, so missing owners are skipped and do not throw.
        IBugTrackerAware[] owners =
        [
            result,
            result.PlannedTestCase,
            result.PlannedTestCase?.TestCase
        ];
        // Bug tracker items are fetched per owner, so the same defect linked at several levels
        // appears several times until Distinct removes it.
        return owners
            .OfType<IBugTrackerAware>()
            .SelectMany(owner => module.BugTrackerItemManager.GetBugTrackerItemsForObject(owner))
            .Select(item =>
            {
                // Cancellation is checked once per bug tracker item, inside the lazy projection.
                cancellationToken.ThrowIfCancellationRequested();
                // Prefers the alternative issue ID and otherwise uses the numeric ID formatted
                // with the invariant culture. For example, "BUG-7", "bug-7" and 12 become "12" and
                // "BUG-7": Distinct keeps the first spelling, and "1" sorts before "B" when case
                // is ignored.
                return item.AlternativeIssueIDIntelligent ?? item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture);
            })
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
            .Take(50)
            .ToArray();
    }

    /// <summary>
    /// Counts the attachments directly on the result and lists their distinct file extensions,
    /// capped at 50 and sorted.
    /// </summary>
    private DirectAttachmentMetadata DirectAttachments(
        PlannedTestCaseResultItem result,
        CancellationToken cancellationToken)
    {
        // The raw array keeps every attachment, duplicates and missing extensions included, so its
        // length is the true direct count.
        string[] extensions = _project.AttachmentManager
            .GetAttachmentsForObject(result)
            .Select(attachment =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A missing extension becomes an empty string, which then counts as its own
                // distinct value.
                return attachment.FileExtension ?? string.Empty;
            })
            .ToArray();
        // Example: extensions "PNG", "pdf", "png" and one missing give a count of 4 and the list
        // "", "pdf", "PNG". The empty string sorts first, and Distinct keeps the first "PNG" it
        // sees.
        IReadOnlyList<string> normalized = extensions
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
            .ThenBy(value => value, StringComparer.Ordinal)
            .Take(50)
            .ToArray();
        // The count and the extension list are returned together so that both evidence types can
        // copy them unchanged.
        return new DirectAttachmentMetadata(extensions.Length, normalized);
    }

    /// <summary>
    /// Builds the "test_failure_recurrence" data set from the same failed results as the cluster
    /// reader, but passes them to ProjectFailureRecurrenceAnalyzer.
    /// </summary>
    private ProjectKnowledgeDataSet ReadTestFailureRecurrences(CancellationToken cancellationToken)
    {
        // This is the same filtering and lookup as in ReadTestFailureClusters; the two copies must
        // stay in step if the failure selection changes.
        ProjectKnowledgeDataSet resultSet = ReadTestResults(cancellationToken);
        ProjectKnowledgeItem[] resultItems = resultSet.Items
            .Where(item => item.DocumentType == "test_result")
            .Where(IsFailure)
            .ToArray();
        var visibleIds = resultItems.Select(item => item.SourceEntityId).ToHashSet();
        var domainResults = _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat()
            .Where(result => visibleIds.Contains(result.ID))
            .ToDictionary(result => result.ID);
        var bugTrackerModule = new BugTrackerModule(_project, () => User.CurrentUser);
        var observations = resultItems
            .Select(item =>
            {
                PlannedTestCaseResultItem result = domainResults[item.SourceEntityId];
                var defects = DefectReferences(result, bugTrackerModule, cancellationToken);
                var attachments = DirectAttachments(result, cancellationToken);
                // Unlike cluster observations, recurrence observations also carry the test plan
                // and test case IDs, which the recurrence analysis can use to track a failing case
                // across runs.
                return new ProjectFailureRecurrenceObservation(
                    item.SourceEntityId,
                    item.SourceEntityName ?? string.Empty,
                    item.TextContent ?? string.Empty,
                    item.Metadata["failureCategory"] as string ?? string.Empty,
                    item.Metadata["failureMarkerSignals"] as string ?? string.Empty,
                    item.Metadata["runId"] is long runId ? runId : null,
                    item.Metadata["runName"] as string,
                    item.Metadata["testPlanId"] is long planId ? planId : null,
                    item.Metadata["testCaseId"] is long caseId ? caseId : null,
                    item.Metadata["environmentId"] is long environmentId ? environmentId : null,
                    item.Metadata["environmentName"] as string,
                    item.Metadata["executedAtUtc"] as DateTime? ?? item.Metadata["createdAtUtc"] as DateTime?,
                    defects.Count == 0 ? [] :
                    [
                        new ProjectFailureRecurrenceRegistryEvidence(
                            "bug_tracker_item",
                            item.SourceEntityId,
                            defects,
                            defects,
                            ["defect_references"])
                    ],
                    [
                        new ProjectFailureRecurrenceAttachmentEvidence(
                            item.SourceEntityId,
                            attachments.DirectAttachmentCount,
                            attachments.Extensions)
                    ]);
            })
            .ToArray();
        // Recurrence detection, including the before-window and in-window counts, happens inside
        // the analyzer. This method only maps the recurrences it returns.
        IReadOnlyList<ProjectFailureRecurrence> recurrences = new ProjectFailureRecurrenceAnalyzer()
            .Analyze(observations, cancellationToken);

        // Maps each source item by ID so each recurrence's latest test result can be traced back
        // to its test case name metadata.
        var sourceItems = resultItems.ToDictionary(item => item.SourceEntityId);
        ProjectKnowledgeItem[] recurrenceItems = recurrences
            .SelectMany(recurrence =>
            {
                // Each recurrence yields one item. latestExecutedAtUtc repeats LastExecutedAtUtc,
                // and the description kind is only set for KnownDescription failures.
                ProjectKnowledgeItem[] items =
                [
                    new(
                        "test_failure_recurrence",
                        recurrence.RecurrenceId,
                        LocalizeRecurrenceName(recurrence),
                        _links.TestPlansAndRuns(),
                        new Dictionary<string, object?>
                        {
                            ["failureCategoryCode"] = recurrence.FailureCategoryCode,
                            ["failureDescriptionKind"] = recurrence.FailureCategoryCode == ProjectFailureCategoryCodes.KnownDescription
                                ? recurrence.FailureDescriptionKindCode
                                : null,
                            ["failureMarkerSignals"] = recurrence.FailureMarkerSignals,
                            ["metricScope"] = recurrence.MetricScope,
                            ["windowKind"] = recurrence.WindowKind,
                            ["windowStartUtc"] = recurrence.WindowStartUtc,
                            ["windowEndUtc"] = recurrence.WindowEndUtc,
                            ["failureOccurrenceCount"] = recurrence.FailureOccurrenceCount,
                            ["totalResultCount"] = recurrence.TotalResultCount,
                            ["failedRunCount"] = recurrence.FailedRunCount,
                            ["environmentCount"] = recurrence.EnvironmentCount,
                            ["localDataContributionCount"] = recurrence.LocalDataContributionCount,
                            ["testCaseCount"] = recurrence.TestCaseCount,
                            ["executionCountBefore"] = recurrence.ExecutionCountBefore,
                            ["failuresBefore"] = recurrence.FailuresBefore,
                            ["executionCountInWindow"] = recurrence.ExecutionCountInWindow,
                            ["failuresInWindow"] = recurrence.FailuresInWindow,
                            ["firstExecutedAtUtc"] = recurrence.FirstExecutedAtUtc,
                            ["lastExecutedAtUtc"] = recurrence.LastExecutedAtUtc,
                            ["changeDetailsState"] = recurrence.ChangeDetailsState,
                            ["latestTestResultId"] = recurrence.LatestTestResultId,
                            ["latestRunId"] = recurrence.LatestRunId,
                            ["latestRunName"] = recurrence.LatestRunName,
                            ["latestTestPlanId"] = recurrence.LatestTestPlanId,
                            ["latestTestCaseId"] = recurrence.LatestTestCaseId,
                            ["latestTestCaseName"] = NullIfWhiteSpace(
                                sourceItems[recurrence.LatestTestResultId].Metadata["testCaseName"] as string),
                            ["latestEnvironmentId"] = recurrence.LatestEnvironmentId,
                            ["latestEnvironmentName"] = recurrence.LatestEnvironmentName,
                            ["latestExecutedAtUtc"] = recurrence.LastExecutedAtUtc,
                            ["uiUrl"] = _links.TestPlansAndRuns(),
                            ["distinctDefectReferenceCount"] = recurrence.DistinctDefectReferenceCount,
                            ["attachmentCount"] = recurrence.AttachmentCount,
                            ["distinctAttachmentExtensionCount"] = recurrence.DistinctAttachmentExtensionCount
                        })
                    {
                        // Recurrence items carry a recurrence source type and ID instead of the
                        // relation target used by cluster items.
                        DocumentKind = AI.ProjectOperations.ProjectOperationRegistry.TestFailureRecurrenceDocumentKind,
                        RecurrenceSourceType = ProjectFailureRecurrenceConstants.SourceType,
                        RecurrenceSourceId = recurrence.RecurrenceId
                    }
                ];
                return items;
            })
            .ToArray();
        // The recurrence data set carries three notes, covering the recurrence itself, its scope
        // and its integration.
        return DataSet(
            "test_failure_recurrence",
            ProjectKnowledgeLocalization.TestFailureRecurrences,
            recurrenceItems,
            _links.TestPlansAndRuns(),
            [
                ProjectKnowledgeLocalization.RecurrenceNote,
                ProjectKnowledgeLocalization.RecurrenceScopeNote,
                ProjectKnowledgeLocalization.RecurrenceIntegrationNote
            ]);
    }

    #region Administration objects

    /// <summary>
    /// Lists every project user with activity, last login, category and group names;
    /// non-administrators get the admin-only placeholder set instead.
    /// </summary>
    private ProjectKnowledgeDataSet ReadProjectUsers(CancellationToken cancellationToken)
    {
        // The check runs before the user manager is touched, so non-administrators cause no user
        // data to be read.
        if (!isAdministrator)
        {
            return AdminOnlyDataSet("project_user", ProjectKnowledgeLocalization.ProjectUser);
        }

        var items = _project.UserManager.GetAllUsers().Select(projectUser =>
        {
            // Cancellation is checked once per user while the list is materialized by ToList.
            cancellationToken.ThrowIfCancellationRequested();
            // DateTime.MinValue stands for no recorded login and becomes null; other values are
            // converted to UTC. Group names are sorted with current-culture, case-insensitive
            // comparison and joined with ", ".
            return Item(
                "project_user",
                projectUser.ID,
                projectUser.NameIntelli ?? string.Empty,
                _links.ProjectUsers(),
                new Dictionary<string, object?>
                {
                    ["id"] = projectUser.ID,
                    ["name"] = projectUser.NameIntelli ?? string.Empty,
                    ["isActive"] = projectUser.IsActive,
                    ["lastLoginUtc"] = projectUser.LastLogin == DateTime.MinValue
                        ? null
                        : projectUser.LastLogin.ToUniversalTime(),
                    ["category"] = projectUser.UICategoryName ?? string.Empty,
                    ["groups"] = string.Join(
                        ", ",
                        projectUser.Groups.Select(group => group.Name).Order(StringComparer.CurrentCultureIgnoreCase))
                });
        }).ToList();

        return DataSet("project_user", ProjectKnowledgeLocalization.ProjectUser, items, _links.ProjectUsers(), null);
    }

    /// <summary>
    /// Lists every user group with its role, state, category, description and member count, for
    /// administrators only.
    /// </summary>
    private ProjectKnowledgeDataSet ReadProjectUserGroups(CancellationToken cancellationToken)
    {
        if (!isAdministrator)
        {
            return AdminOnlyDataSet("project_user_group", ProjectKnowledgeLocalization.ProjectUserGroup);
        }

        // The role uses RoleName when present and otherwise falls back to the Role enum's name.
        // memberCount is the size of the group's Users collection.
        var items = _project.UserManager.GetAllUserGroups().Select(group =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Item(
                "project_user_group",
                group.ID,
                group.Name ?? string.Empty,
                _links.ProjectUsers(),
                new Dictionary<string, object?>
                {
                    ["id"] = group.ID,
                    ["name"] = group.Name ?? string.Empty,
                    ["role"] = group.RoleName ?? group.Role.ToString(),
                    ["isActive"] = group.IsActive,
                    ["category"] = group.UICategoryName ?? string.Empty,
                    ["description"] = group.PlainTextDescription ?? string.Empty,
                    ["memberCount"] = group.Users.Count
                });
        }).ToList();

        return DataSet("project_user_group", ProjectKnowledgeLocalization.ProjectUserGroup, items, _links.ProjectUsers(), null);
    }

    /// <summary>
    /// Returns a single configuration item with the project's feature switches, keyed by the
    /// project's unique ID. It takes no cancellation token because it reads only one settings
    /// object.
    /// </summary>
    private ProjectKnowledgeDataSet ReadProjectConfiguration()
    {
        if (!isAdministrator)
        {
            return AdminOnlyDataSet("project_configuration", ProjectKnowledgeLocalization.ProjectConfiguration);
        }

        // Every flag is read from this one settings instance, so the values stay consistent with
        // each other.
        ProjectSettings settings = _project.Settings;
        return DataSet(
            "project_configuration",
            ProjectKnowledgeLocalization.ProjectConfiguration,
            [Item(
                "project_configuration",
                _project.UniqueIDAsString,
                ProjectKnowledgeLocalization.ProjectConfiguration,
                _links.ProjectHome(),
                new Dictionary<string, object?>
                {
                    ["id"] = _project.UniqueIDAsString,
                    ["userManagementDisabled"] = settings.IsUserManagementDisabled,
                    ["requirementsEnabled"] = settings.RequirementsEnabled,
                    ["reviewsEnabled"] = settings.ReviewSettings.EnableReview,
                    ["testContainersEnabled"] = settings.TestContainersEnabled,
                    ["testCaseDependenciesEnabled"] = settings.EnableTestCaseDependencies,
                    ["testVariantsEnabled"] = settings.RawUseTestVariants,
                    ["changeLogEnabled"] = settings.EnableChangeLog,
                    ["testTimerEnabled"] = settings.UseTestingTimer,
                    ["attachmentInheritanceEnabled"] = settings.AllowAttachmentInheritance,
                    ["filteringDuringTestRunAllowed"] = settings.AllowFilteringDuringTestRun,
                    ["emptyTestResultsAllowed"] = settings.TestRunAllowEmptyResults,
                    ["dashboardVisible"] = settings.ShowDashboard
                })],
            _links.ProjectHome(),
            null);
    }

    /// <summary>
    /// Lists the project's e-mail texts with their name, subject and full content, for
    /// administrators only.
    /// </summary>
    private ProjectKnowledgeDataSet ReadEmailTemplates(CancellationToken cancellationToken)
    {
        if (!isAdministrator)
        {
            return AdminOnlyDataSet("email_template", ProjectKnowledgeLocalization.EmailTemplate);
        }

        // Template names are passed through without null handling, unlike user and group names
        // elsewhere in this class.
        var items = _project.EMailTextManager.GetEMailTexts().Select(template =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Item(
                "email_template",
                template.ID,
                template.Name,
                _links.ProjectHome(),
                new Dictionary<string, object?>
                {
                    ["id"] = template.ID,
                    ["name"] = template.Name,
                    ["subject"] = template.Subject,
                    ["content"] = template.Content
                });
        }).ToList();

        // E-mail templates link to the project home, since the data set is built with the home
        // link.
        return DataSet("email_template", ProjectKnowledgeLocalization.EmailTemplate, items, _links.ProjectHome(), null);
    }

    #endregion
}
