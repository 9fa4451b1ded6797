/*
 * Turns project data into knowledge data sets for release-risk counterfactuals, test result
 * details and reviews, and assembles the inputs that the release-risk analyzers consume.
 * ContextProjection narrows the project's requirements, test cases, links, planned executions,
 * history and results to one release context's visible plans, runs and requirements. It then
 * filters changes against that narrowed set, builds an input through Input and analyzes it.
 * ReadTestResultDetails and ReadReviews limit their output to what ReadTestResults and
 * VisibleReviewOwners expose. All members share the project, linkBuilder and isAdministrator state
 * of the containing class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using RuntimeWebMain.AI.ChangeIntelligence;
using RuntimeWebMain.AI.History;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// Only planned items of type "test_execution" with Available status become planned test cases,
    /// each carrying its connected test case, test run and test plan references, so the scope
    /// projector can tie executions to the context's visible runs and plans.
    /// </summary>
    private ProjectReleaseRiskProjection ContextProjection(
        ReleaseRiskProjectionData data,
        ProjectReleaseContextScope scope,
        ProjectKnowledgeSource contextSource,
        CancellationToken cancellationToken)
    {
        var scoped = new ProjectReleaseRiskScopeProjector().Project(new ProjectReleaseRiskScope(
            scope.VisibleTestPlanIds.Select(id => (long)id).ToArray(),
            scope.VisibleTestRunIds.Select(id => (long)id).ToArray(),
            scope.VisibleRequirementIds.Select(id => (long)id).ToArray()),
            data.Requirements,
            data.TestCases,
            data.RelationData.Links.Select(link => new ProjectReleaseRiskCoverageLink(link.Source, link.Target, link.RelationType)).ToArray(),
            data.PlannedData.Items
                .Where(item => item.ItemType == "test_execution" && item.Status == ProjectKnowledgeItemStatus.Available)
                .Select(item => new ProjectReleaseRiskPlannedTestCase(
                    ProjectKnowledgeSupport.ConnectedObjectRef(item, ProjectKnowledgeSchemaIdentifiers.RelationData.ConnectedTestCase, ProjectKnowledgeSchemaIdentifiers.ObjectData.TestCase),
                    ProjectKnowledgeSupport.ConnectedObjectRef(item, ProjectKnowledgeSchemaIdentifiers.RelationData.ConnectedTestRun, ProjectKnowledgeSchemaIdentifiers.ObjectData.TestRun),
                    ProjectKnowledgeSupport.ConnectedObjectRef(item, ProjectKnowledgeSchemaIdentifiers.RelationData.ConnectedTestPlan, ProjectKnowledgeSchemaIdentifiers.ObjectData.TestPlan)))
                .ToArray(),
            data.History,
            data.Results,
            cancellationToken);
        // Changes are matched against the scoped requirements and test cases rather than the whole
        // project, so a context sees only changes touching its own objects; without change data
        // the list is empty.
        var changes = data.ChangeData == null
            ? []
            : VisibleChanges(data.ChangeData, scoped.Requirements, scoped.TestCases, cancellationToken);
        // The unscoped change data is still passed so Input can derive its size flag and earliest
        // change time; change coverage is marked as not context-bound here.
        var input = Input(
            scoped.Requirements,
            scoped.TestCases,
            scoped.CoverageLinks,
            scoped.History,
            scoped.Results,
            data.ChangeData,
            changes,
            data.ChangeIntelligenceAuthorized,
            data.ChangeCoverage,
            changeCoverageIsContextBound: false);
        return new ProjectReleaseRiskProjection(
            new ProjectReleaseRiskAnalyzer().Analyze(input, cancellationToken),
            input,
            scope.Context,
            contextSource);
    }

    /// <summary>
    /// Stamps the input with the current UTC time, the project's requirements setting and the
    /// caller's administrator flag, so two calls can yield different inputs.
    /// </summary>
    private ProjectReleaseRiskInput Input(
        IReadOnlyList<ProjectReleaseRiskObject> requirements,
        IReadOnlyList<ProjectReleaseRiskObject> testCases,
        IReadOnlyList<ProjectReleaseRiskCoverageLink> relations,
        IReadOnlyList<ProjectHistoryPoint> history,
        IReadOnlyList<ProjectReleaseRiskResult> results,
        ProjectKnowledgeDataSet? changeData,
        IReadOnlyList<ProjectReleaseRiskChange> changes,
        bool changeIntelligenceAuthorized,
        ProjectReleaseRiskChangeCoverage? changeCoverage,
        bool changeCoverageIsContextBound)
    {
        var input = new ProjectReleaseRiskInput(
            DateTime.UtcNow,
            project.Settings.RequirementsEnabled,
            requirements,
            testCases,
            relations,
            history,
            results,
            isAdministrator,
            changeData?.Items.Count >= 5000,
            changeData == null
                ? null
                : changeData.Items
                    .Select(item => Date(item, "changedUtc"))
                    .OfType<DateTime>().DefaultIfEmpty().Min(),
            changes)
        {
            ChangeIntelligenceAuthorized = changeIntelligenceAuthorized,
            ChangeCoverage = changeCoverage is null
                ? null
                : changeCoverage.Value with { IsContextBound = changeCoverageIsContextBound },
        };
        return input;
    }

    /// <summary>
    /// Returns null when the stored settings are invalid, have no document or hold no active
    /// manifest. Otherwise it uses the active manifest with the latest ChangedUtc.
    /// </summary>
    private ProjectReleaseRiskChangeCoverage? LatestChangeCoverage(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var store = new ProjectChangeIntelligenceSettingsStore();
        var loaded = store.Load(project);
        if (!loaded.IsValid || loaded.Document is null) return null;
        var manifest = loaded.Document.Manifests
            .Where(item => item.Status == ProjectChangeManifestStatus.Active)
            .OrderByDescending(item => item.ChangedUtc)
            .FirstOrDefault();
        if (manifest is null) return null;
        var matcher = new ProjectPathPatternMatcher();
        // A changed path counts as unmapped when no mapping pattern matches it; for example, paths
        // a and b with one mapping matching only a give unmapped [b] and a changed-path count of
        // 2.
        var unmapped = manifest.ChangedPaths
            .Where(path => !loaded.Document.Mappings.Any(mapping => matcher.IsMatch(mapping.PathPattern, path)))
            .ToArray();
        return new ProjectReleaseRiskChangeCoverage(
            manifest.Id,
            manifest.Title,
            manifest.ChangedPaths.Count,
            unmapped,
            IsContextBound: false);
    }

    private static ProjectReleaseRiskResult Result(ProjectKnowledgeItem item) => new(
        Integer(item, "id"),
        Integer(item, "testRunId"),
        Integer(item, "testCaseId"),
        Text(item, "testCaseTitle"),
        Outcome(item));

    /// <summary>
    /// Each projection is run through the analyzer once per counterfactual assumption, so 2
    /// projections and 3 assumptions give 6 analyses, each of which may add several items.
    /// </summary>
    private ProjectKnowledgeDataSet ReadReleaseRiskCounterfactuals(CancellationToken cancellationToken)
    {
        var loaded = CreateReleaseRiskProjections(cancellationToken);
        // An invalid stored document or missing data yields an empty set carrying only the
        // permission-scope note.
        if (!loaded.StoredDocumentIsValid || loaded.Data is null)
        {
            return DataSet(
                "release_risk_counterfactual",
                ProjectKnowledgeLocalization.ReleaseRiskCounterfactuals,
                [],
                linkBuilder.ReleaseContexts(),
                [ProjectReleaseRiskCounterfactualLocalization.NotePermissionScope]);
        }
        var analyzer = new ProjectReleaseRiskCounterfactualAnalyzer();
        var items = loaded.Projections
            .SelectMany(projection => CounterfactualAssumptions.SelectMany(assumption =>
            {
            // Cancellation is checked before every single analysis, not just once per projection,
            // because the cross product can be large.
            cancellationToken.ThrowIfCancellationRequested();
            var result = analyzer.Analyze(
                projection.Input,
                new ProjectReleaseRiskCounterfactualRequest(assumption),
                cancellationToken);
            return CreateCounterfactualItems(projection, result);
            }))
            .ToArray();
        // The data set links to release contexts only when explicit contexts exist; otherwise it
        // falls back to the project home.
        var context = loaded.HasExplicitContexts
            ? linkBuilder.ReleaseContexts()
            : linkBuilder.ProjectHome();
        return DataSet(
            "release_risk_counterfactual",
            ProjectKnowledgeLocalization.ReleaseRiskCounterfactuals,
            items,
            context,
            [
                ProjectReleaseRiskCounterfactualLocalization.NoteSimulation,
                ProjectReleaseRiskCounterfactualLocalization.NoteNoPrediction,
                ProjectReleaseRiskCounterfactualLocalization.NotePermissionScope,
                ProjectReleaseRiskCounterfactualLocalization.NoteNoScore,
            ]);
    }

    private ProjectKnowledgeDataSet ReadTestResultDetails(CancellationToken cancellationToken)
    {
        // Visibility comes from ReadTestResults: its item ids, parsed with the invariant culture,
        // form the set of results whose details may be shown.
        var visibleResultIds = this.ReadTestResults(cancellationToken).Items
            .Select(item => Convert.ToInt32(item.Values["id"], CultureInfo.InvariantCulture)).ToHashSet();
        // Every planned test case result in the project is flattened and filtered by that id set,
        // and each detail becomes its own item keyed "resultId:detailId", e.g. result 12 with
        // detail 3 gives "12:3". Missing messages and logs become empty strings and creation times
        // are converted to UTC.
        var items = project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat()
            .Where(result => visibleResultIds.Contains((int)result.ID))
            .SelectMany(result => result.Details.Select(detail => new { result, detail }))
            .Select(item => Item("test_result_detail", $"{item.result.ID}:{item.detail.ID}", item.result.TestCase?.Title, linkBuilder.DashboardResult((int)item.result.ID), new Dictionary<string, object?>
            {
                ["resultId"] = item.result.ID,
                ["detailId"] = item.detail.ID,
                ["testRunId"] = item.result.TestRun.ID,
                ["testCaseId"] = item.result.TestCase?.ID,
                ["outcome"] = item.detail.Result.DeclaredName(),
                ["message"] = item.detail.ErrorMessage ?? string.Empty,
                ["protocol"] = item.detail.ExecutionLog ?? string.Empty,
                ["createdUtc"] = item.detail.CreatedDate.ToUniversalTime(),
            })).ToList();
        return DataSet("test_result_detail", ProjectKnowledgeLocalization.TestResultDetail,
            items, linkBuilder.TestPlansAndRuns());
    }

    private ProjectKnowledgeDataSet ReadReviews(CancellationToken cancellationToken)
    {
        // With reviews disabled, an empty set with an explanatory note is returned instead of
        // querying the review manager.
        if (!project.Settings.ReviewSettings.EnableReview)
            return DataSet(
                "review",
                ProjectKnowledgeLocalization.Review,
                [],
                linkBuilder.ProjectHome(),
                [ProjectKnowledgeLocalization.ReviewsDisabledNote]);
        // Each review is paired with its visible owner, so the item title reads "owner title:
        // state" and links to the owner's URL.
        var items = VisibleReviewOwners(cancellationToken)
            .SelectMany(owner => project.ReviewManager.GetReviewItems(owner.Object)
                .Select(review => new { Owner = owner, Review = review }))
            .Select(item =>
            {
                // Cancellation is checked per review, because each one also triggers a user
                // lookup.
                cancellationToken.ThrowIfCancellationRequested();
                var review = item.Review;
                var reviewUser = project.UserManager.GetUserByID(review.ReviewUserID);
                return Item("review", review.ID, $"{item.Owner.Title}: {review.ReviewState.DeclaredName()}",
                    item.Owner.Url, new Dictionary<string, object?>
                    {
                        ["id"] = review.ID,
                        ["state"] = review.ReviewState.DeclaredName(),
                        ["previousState"] = review.PreviousReviewState.DeclaredName(),
                        ["comment"] = review.ReviewComment ?? string.Empty,
                        ["reviewedUtc"] = review.ReviewDate == DateTime.MinValue
                            ? null : review.ReviewDate.ToUniversalTime(),
                        ["reviewer"] = reviewUser?.NameIntelli ?? string.Empty,
                        ["parentType"] = item.Owner.Entity,
                        ["parentId"] = item.Owner.Object.ReviewItemID,
                        ["parentTitle"] = item.Owner.Title,
                    });
            }).ToList();
        return DataSet("review", ProjectKnowledgeLocalization.Review, items,
            linkBuilder.ProjectHome());
    }
}
