/*
 * Builds the release-risk snapshot for a project. It resolves release contexts for the current
 * project and user, loads requirements, test cases, planned cases, run history, results and
 * relations, and adds change data only for permitted users. It then runs the release-risk analysis
 * once per explicit context, or once over the whole project when there are none. Each signal
 * becomes knowledge items tied back to source rows by entity name and id. An invalid stored
 * context document yields an empty set with a manual note.
 */
using System.Globalization;
using System.Data;
using System.Data.Common;
using RuntimeWebMain.AI.History;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ReleaseContexts;
using SybeNix.WebMvcApplication.Localization;


namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge {
  public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource {
    private ProjectKnowledgeDataSet ReadReleaseRiskSignals(CancellationToken cancellationToken) {
      var projectionSet = CreateReleaseRiskProjections(cancellationToken);
      // When the stored document is invalid, no items are produced and the link points to the
      // release contexts page.
      if (!projectionSet.StoredDocumentIsValid || projectionSet.Data == null) {
        return DataSet(
          "release_risk_signal",
          ProjectKnowledgeLocalization.ReleaseRiskSnapshot,
          [],
          _links.ReleaseContexts(),
          [ProjectReleaseContextWebLocalization.Get("UiReleaseContextKnowledgeInvalid_Manual")]);
      }

      // These source rows are shared by every projection, so each item can cite the rows its
      // objects came from.
      var sources = BuildRiskSources(
        projectionSet.Data.RequirementData,
        projectionSet.Data.TestCaseData,
        projectionSet.Data.HistoryData,
        projectionSet.Data.ResultData);
      // A projection can hold several signals, and each signal can yield several items, so both
      // levels are flattened into one array.
      var items = projectionSet.Projections.SelectMany(projection =>
        projection.Snapshot.Signals.SelectMany(signal => CreateRiskItems(projection, signal, sources))).ToArray();
      var notes = new List<string>();
      if (projectionSet.HasExplicitContexts) {
        notes.Add(ProjectReleaseRiskLocalization.NoteExplicitContextScope);
      }
      else {
        notes.Add(ProjectReleaseRiskLocalization.NoteNoReleaseEntity);
      }
      notes.Add(ProjectReleaseRiskLocalization.NoteNoScore);
      notes.Add(ProjectReleaseRiskLocalization.NotePermissionScope);
      notes.Add(ProjectReleaseRiskLocalization.NoteDriverLimit);
      // The link goes to the release contexts page when explicit contexts drove the analysis, and
      // to the project home otherwise.
      return DataSet(
        "release_risk_signal",
        ProjectKnowledgeLocalization.ReleaseRiskSnapshot,
        items,
        projectionSet.HasExplicitContexts ? _links.ReleaseContexts() : _links.ProjectHome(),
        notes);
    }

    private ReleaseRiskProjectionSet CreateReleaseRiskProjections(CancellationToken cancellationToken) {
      var releaseContexts = new ProjectReleaseContextScopeResolver(null).Resolve(_project, _user);
      // Validity is checked before any reads, so an invalid document costs no further queries.
      if (!releaseContexts.StoredDocumentIsValid) {
        return ReleaseRiskProjectionSet.Invalid;
      }

      var requirementData = ReadRequirements(cancellationToken);
      var testCaseData = ReadTestCases(cancellationToken, true);
      var plannedData = ReadPlannedTestCases(cancellationToken);
      var historyData = ReadTestRunHistory(cancellationToken);
      var resultData = ReadTestResults(cancellationToken);
      // With requirements off, an empty relation set stands in, so the analysis sees no coverage
      // links.
      var relationData = _project.Settings.RequirementsEnabled
        ? ReadRelation(requirementData, testCaseData, cancellationToken)
        : new ProjectKnowledgeRelationDataSet("requirement", "test_case", [], null);
      // Change-log rows are read only when isAdministrator is set; otherwise ChangeData stays
      // null.
      var changeData = isAdministrator ? ReadChangeLog(cancellationToken) : null;
      var isProjectManager = _user.HasRole(UserRole.Admin, UserRole.ProjectManager);
      // The same role check gates both the coverage read and ChangeIntelligenceAuthorized below.
      var changeCoverage = isProjectManager ? LatestChangeCoverage(cancellationToken) : null;
      var requirements = Objects(requirementData);
      var testCases = Objects(testCaseData);
      var history = historyData.Items.Select(HistoryPoint).ToArray();
      var results = resultData.Items.Select(Result).ToArray();
      var data = new ReleaseRiskProjectionData(
        requirementData,
        testCaseData,
        historyData,
        resultData,
        plannedData,
        relationData,
        changeData,
        requirements,
        testCases,
        history,
        results);
      // The with expression copies the record, adding two values that the constructor does not
      // take.
      data = data with {
        ChangeIntelligenceAuthorized = isProjectManager,
        ChangeCoverage = changeCoverage
      };
      if (releaseContexts.Contexts.Count == 0) {
        return new ReleaseRiskProjectionSet(
          true,
          false,
          data,
          [LegacyProjection(data, cancellationToken)]);
      }

      // Duplicate context ids make ToDictionary throw, and a resolved context without a matching
      // row makes the indexer below throw KeyNotFoundException.
      var contextSources = ReadReleaseContexts(cancellationToken).Items.ToDictionary(
        item => Guid.Parse(Text(item, "id")),
        item => item.Source);
      var projections = releaseContexts.Contexts
        .Select(scope => ContextProjection(data, scope, contextSources[scope.Context.Id], cancellationToken))
        .ToArray();
      return new ReleaseRiskProjectionSet(true, true, data, projections);
    }

    private ProjectReleaseRiskProjection LegacyProjection(
      ReleaseRiskProjectionData data,
      CancellationToken cancellationToken) {
      var changes = data.ChangeData == null
        ? Array.Empty<ProjectReleaseRiskChange>()
        : VisibleChanges(data.ChangeData, data.Requirements, data.TestCases, cancellationToken);
      // Relation ids arrive as strings, and ParseId throws on any that are not integers.
      var input = Input(
        data.Requirements,
        data.TestCases,
        [.. data.RelationData.Links.Select(link => new ProjectReleaseRiskCoverageLink(
          ParseId(link.SourceId),
          ParseId(link.TargetId)))],
        data.History,
        data.Results,
        data.ChangeData,
        changes,
        data.ChangeIntelligenceAuthorized,
        data.ChangeCoverage,
        true);
      // Single requires ReadProject to return exactly one item, whose source becomes the
      // projection's source.
      return new ProjectReleaseRiskProjection(
        new ProjectReleaseRiskAnalyzer().Analyze(input, cancellationToken),
        input,
        null,
        ReadProject().Items.Single().Source);
    }

    private static IReadOnlyList<ProjectReleaseRiskObject> Objects(ProjectKnowledgeDataSet dataSet) =>
      dataSet.Items.Select(item => new ProjectReleaseRiskObject(
        dataSet.Entity,
        Integer(item, "id"),
        Text(item, "title"))).ToArray();

    /// <summary>
    /// Rate percentages stay null when absent, except data completeness, which falls back to 0.
    /// </summary>
    private static ProjectHistoryPoint HistoryPoint(ProjectKnowledgeItem item) => new(
      Integer(item, "id"),
      Text(item, "title"),
      Date(item, "startedUtc"),
      Date(item, "completedUtc"),
      Date(item, "historyUtc"),
      Boolean(item, "isFinished"),
      Integer(item, "testPlanId"),
      Integer(item, "testEnvironmentId"),
      Integer(item, "totalResultCount"),
      Integer(item, "successfulCount"),
      Integer(item, "partiallySuccessfulCount"),
      Integer(item, "failedCount"),
      Integer(item, "notTestedCount"),
      DecimalValue(item, "successRatePercent"),
      DecimalValue(item, "partialRatePercent"),
      DecimalValue(item, "failureRatePercent"),
      DecimalValue(item, "dataCompletenessPercent") ?? 0);

    private static IReadOnlyList<ProjectReleaseRiskChange> VisibleChanges(
      ProjectKnowledgeDataSet changeData,
      IReadOnlyList<ProjectReleaseRiskObject> requirements,
      IReadOnlyList<ProjectReleaseRiskObject> testCases,
      CancellationToken cancellationToken) {
      // Matches need the lists' Entity values to equal the names produced by the switch below, and
      // duplicate (Entity, Id) keys throw.
      var objects = requirements.Concat(testCases).ToDictionary(item => (item.Entity, item.Id));
      var result = new List<ProjectReleaseRiskChange>();
      foreach (var item in changeData.Items) {
        cancellationToken.ThrowIfCancellationRequested();
        var entity = Text(item, "objectType") switch {
          "ReqChapters" => "requirement",
          "TestCases" => "test_case",
          _ => string.Empty
        };
        var objectId = Integer(item, "objectId");
        var changedUtc = Date(item, "changedUtc");
        // A change row is kept only if it has a changed time and its key is in the lists. For
        // example, a change to test case 42 is kept only if ("test_case", 42) exists, and it takes
        // that object's current title.
        if (!string.IsNullOrEmpty(entity) && changedUtc.HasValue && objects.TryGetValue((entity, objectId), out var current)) {
          result.Add(new ProjectReleaseRiskChange(
            Integer(item, "id"),
            entity,
            objectId,
            current.Title,
            changedUtc.Value));
        }
      }
      return result;
    }

    /// <summary>
    /// History rows are renamed to "test_run" so that run signals resolve. Rows sharing a key keep
    /// the source of the first in parameter order, so a later ("test_run", 7) row is ignored.
    /// </summary>
    private static IReadOnlyDictionary<(string Entity, long Id), ProjectKnowledgeSource> BuildRiskSources(
      params ProjectKnowledgeDataSet[] dataSets) =>
      dataSets
        .SelectMany(dataSet => dataSet.Items.Select(item => (
          Key: (Entity: dataSet.Entity == "test_run_history" ? "test_run" : dataSet.Entity, Id: Integer(item, "id")),
          Source: item.Source)))
        .GroupBy(item => item.Key)
        .ToDictionary(group => group.Key, group => group.First().Source);

    /// <summary>
    /// A missing field and an explicit null both give null. Other values convert with the invariant
    /// culture, so "1.5" reads as 1.5 under any server locale.
    /// </summary>
    private static decimal? DecimalValue(ProjectKnowledgeItem item, string field) =>
      item.Values.GetValueOrDefault(field) == null
        ? null
        : Convert.ToDecimal(item.Values[field], CultureInfo.InvariantCulture);

    /// <summary>
    /// NumberStyles.Integer accepts a leading sign and surrounding whitespace, and anything else
    /// throws FormatException.
    /// </summary>
    private static long ParseId(string value) => long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
  }
}
