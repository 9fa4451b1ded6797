/*
 * Holds the helper objects behind the data source's knowledge queries: a stateless singleton whose
 * small methods read single fields from knowledge items, results and failure clusters, and two
 * scope objects that carry per-call state into mapping methods. ResultDetailScope tests
 * planned-test-case results against an authorised ID set and turns each result/detail pair into a
 * "test_result_detail" item with outcome, tester, cell and timing fields. FailureObservationScope
 * turns an existing knowledge item back into a failure observation, finding its domain result
 * again by ID so that attachments and defect references come from that result. Both scopes expect
 * their public fields to be filled before any of their methods runs.
 */
using RuntimeWebMain.AI.ChangeIntelligence;
using RuntimeWebMain.AI.FailureAnalysis;
using RuntimeWebMain.AI.History;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using System.IO.Compression;
using System.Linq.Expressions;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge
{
    /// <summary>
    /// Delivers the project-specific source snapshot for the retrieval layer.
    /// Every returned entity is authorised again by stable identifier, regardless of the frontend's visibility
    /// filter.
    /// </summary>
    public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
    {
        /// <summary>
        /// Has no fields, so the shared Instance can serve every caller; each method reads one
        /// value or builds one small object, which suits passing them as method groups.
        /// </summary>
        [System.Serializable]
        private sealed class ProjectKnowledgeLambdas
        {
            public static readonly ProjectKnowledgeLambdas Instance = new ProjectKnowledgeLambdas();

            public ProjectKnowledgeLambdas()
            {
            }

            /// <summary>
            /// Compares case-insensitively, so "failure" or "FAILURE" stored under outcomeModeCode
            /// also counts; a missing or different value gives false. IsFailureOutcome2 behaves the
            /// same way.
            /// </summary>
            internal bool IsFailureOutcome(ProjectKnowledgeItem item)
            {
                return string.Equals(
                    Text(
                        item,
                        "outcomeModeCode"),
                    "Failure",
                    StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsFinishedRun(ProjectKnowledgeItem item)
            { return Boolean(item, "testRunIsFinished"); }

            /// <summary>
            /// Reads the "id" entry through the outer Integer helper as a long; ItemId2, ItemId3
            /// and ItemId4 do exactly the same.
            /// </summary>
            internal long ItemId(ProjectKnowledgeItem item)
            { return Integer(item, "id"); }

            internal long ResultId(PlannedTestCaseResultItem result)
            { return result.ID; }

            internal DateTime ClusterCompletedUtc(ProjectFailureCluster cluster)
            { return cluster.TestRunCompletedUtc; }

            internal long ClusterRunId(ProjectFailureCluster cluster)
            { return cluster.TestRunId; }

            /// <summary>
            /// Returns the same run ID as ClusterRunId, lifted to long? for callers that need a
            /// nullable key; the result here is never null.
            /// </summary>
            internal long? NullableClusterRunId(ProjectFailureCluster cluster)
            { return cluster.TestRunId; }

            internal long ItemId2(ProjectKnowledgeItem item)
            { return Integer(item, "id"); }

            internal bool IsFailureOutcome2(ProjectKnowledgeItem item)
            {
                return string.Equals(
                    Text(
                        item,
                        "outcomeModeCode"),
                    "Failure",
                    StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsFinishedRun2(ProjectKnowledgeItem item)
            { return Boolean(item, "testRunIsFinished"); }

            internal long ItemId3(ProjectKnowledgeItem item)
            { return Integer(item, "id"); }

            internal long ResultId2(PlannedTestCaseResultItem result)
            { return result.ID; }

            internal long ItemId4(ProjectKnowledgeItem item)
            { return Integer(item, "id"); }

            /// <summary>
            /// Widens an int ID to long, e.g. 42 becomes 42L; ToLong2 and ToLong3 are identical.
            /// </summary>
            internal long ToLong(int id)
            { return id; }

            internal long ToLong2(int id)
            { return id; }

            internal long ToLong3(int id)
            { return id; }

            /// <summary>
            /// Parses both string IDs of the relation link with ParseId; the source ID becomes the
            /// first constructor argument and the target ID the second.
            /// </summary>
            internal ProjectReleaseRiskCoverageLink ToCoverageLink(
                ProjectKnowledgeRelationLink link)
            {
                return new ProjectReleaseRiskCoverageLink(
                    ParseId(
                        link.SourceId),
                    ParseId(
                        link.TargetId));
            }

            /// <summary>
            /// Requires both IDs to be positive, so an item with testPlanId 5 and testCaseId 0 is
            /// rejected; ToPlannedTestCase below reads the same two keys without any check.
            /// </summary>
            internal bool HasPlanAndCase(ProjectKnowledgeItem item)
            {
                return Integer(
                    item,
                    "testPlanId") > 0
                    &&
                    Integer(
                        item,
                        "testCaseId") > 0;
            }

            internal ProjectReleaseRiskPlannedTestCase ToPlannedTestCase(ProjectKnowledgeItem item)
            {
                return new ProjectReleaseRiskPlannedTestCase(
                    Integer(
                        item,
                        "testPlanId"),
                    Integer(
                        item,
                        "testCaseId"));
            }

            internal DateTime? ChangedUtc(ProjectKnowledgeItem item)
            { return Date(item, "changedUtc"); }

            /// <summary>
            /// Renders a cell as "name: value", using the field ID in invariant culture when the
            /// field or its name is null, and Value, then empty text, when ValueRaw is null; a
            /// field 17 without a field object and Value "ok" gives "17: ok".
            /// </summary>
            internal string FormatCell(PlannedTestCaseResultItemDetailCell cell)
            {
                return (cell.QuickStyleField?.Name ?? cell.QuickStyleFieldID.ToString(CultureInfo.InvariantCulture)) + ": " + (cell.ValueRaw ?? cell.Value ?? string.Empty);
            }
        }

        /// <summary>
        /// Carries the authorised result IDs, the cancellation token and the owning data source
        /// into the mapping step; none of the fields is checked for null, so all must be set before
        /// IsVisibleResult or ToDetailItem runs.
        /// </summary>
        private sealed class ResultDetailScope
        {
            public HashSet<int> visibleResultIds;

            public CancellationToken cancellationToken;

            public GarravioProjectKnowledgeDataSource owner;

            public ResultDetailScope()
            {
            }

            /// <summary>
            /// Plain membership test on result.ID; any result outside the set counts as not
            /// visible.
            /// </summary>
            internal bool IsVisibleResult(PlannedTestCaseResultItem result)
            { return visibleResultIds.Contains(result.ID); }

            internal ProjectKnowledgeItem ToDetailItem(
                (PlannedTestCaseResultItem Result, PlannedTestCaseResultItemDetail Detail) item)
            {
                // Checked once per pair, so a cancelled request stops between items rather than
                // after the whole sequence is mapped.
                cancellationToken.ThrowIfCancellationRequested();
                var detail = item.Detail;
                var testResult = detail.TestResult;
                // A missing result definition or a blank name falls back to the localized
                // no-outcome text.
                string outcome = string.IsNullOrWhiteSpace(
                    testResult
                        ?.Name)
                    ? ProjectKnowledgeLocalization.OutcomeNone
                    : testResult.Name;
                // Passes null when there is no result definition, leaving OutcomeModeValue to
                // choose the text for that case.
                string outcomeMode = ProjectKnowledgeLocalization.OutcomeModeValue(
                    testResult
                    == null
                    ? (string? )null
                    : testResult.Mode.DeclaredName());
                var testRun = item.Result.PlannedTestCase
                    ?.TestRun;

                string displayName;
                string label;
                int userId;
                string searchValue;
                TesterIdentity identity;
                // The guest path is taken only when no account name is recorded and a guest
                // execution exists; the guest gets an empty label, user ID 0 and their display
                // name as search value. Every other case is resolved by ResolveTesterIdentity from
                // the user and account name.
                if (string.IsNullOrWhiteSpace(
                        detail.TestingUserSamName)
                    &&
                    item.Result.GuestExecution
                    is
                    not
                    null
                    and
                    GuestTestExecution
                    guest)
                {
                    displayName = guest.DisplayName;
                    label = "";
                    userId = 0;
                    searchValue = guest.DisplayName;
                    identity = new TesterIdentity(
                        displayName,
                        label,
                        userId,
                        searchValue);
                }
                else identity = ResolveTesterIdentity(
                    detail.TestingUser,
                    detail.TestingUserSamName);

                var tester = identity;
                // Same "name: value" format as FormatCell, one cell per line; a detail with no
                // cells yields an empty string.
                string cellValues = string.Join(
                    Environment.NewLine,
                    detail.Cells.Select(
                        cell => (cell.QuickStyleField?.Name ?? cell.QuickStyleFieldID.ToString(CultureInfo.InvariantCulture))
                        +
                        ": "
                        +
                        (cell.ValueRaw ?? cell.Value ?? string.Empty)));
                // The title is the detail's own value, or the outcome text when that is blank; the
                // link targets the run when it is known, else the TestPlansAndRuns link.
                // DateTime.MinValue marks an unset start or finish and becomes null, and duration
                // stays 0 unless finish is after start: 10:00:00 to 10:02:30 gives 150 seconds.
                return owner.Item(
                    "test_result_detail",
                    detail.ID,
                    string.IsNullOrWhiteSpace(
                        detail.Value)
                    ? outcome
                    : detail.Value,
                    testRun
                    == null
                    ? owner._links.TestPlansAndRuns()
                    : owner._links.TestRun(
                        testRun.ID),
                    new Dictionary<string, object?>
                    {
                        ["id"] = detail.ID,
                        ["value"] = detail.Value ?? string.Empty,
                        ["cellValues"] = cellValues,
                        ["testResultId"] = item.Result.ID,
                        ["plannedTestCaseId"] = detail.PlannedTestCaseID,
                        ["plannedTestCaseVariantId"] = detail.PlannedTestCaseVariantID,
                        ["quickRowId"] = detail.PlannedTestCaseQuickRowID,
                        ["testResultDefinitionId"] = detail.TestResultID,
                        ["outcome"] = outcome,
                        ["outcomeMode"] = outcomeMode,
                        ["tester"] = tester.DisplayName,
                        ["testerDisplayName"] = tester.DisplayName,
                        ["testerSamName"] = tester.SamName,
                        ["testerUserId"] = tester.UserId,
                        ["testerIdentity"] = tester.SearchValue,
                        ["startedUtc"] = detail.DateStarted == DateTime.MinValue
                        ? null
                        : detail.DateStarted.ToUniversalTime(),
                        ["completedUtc"] = detail.DateFinished == DateTime.MinValue
                        ? null
                        : detail.DateFinished.ToUniversalTime(),
                        ["durationSeconds"] = detail.DateFinished > detail.DateStarted
                        ? (detail.DateFinished - detail.DateStarted).TotalSeconds
                        : 0d
                    });
            }
        }

        private sealed partial class FailureObservationScope
        {
            /// <summary>
            /// IDs of results the caller may see; IsVisible tests result.ID against this set.
            /// </summary>
            public HashSet<long> visibleIds;

            public GarravioProjectKnowledgeDataSource owner;

            public CancellationToken cancellationToken;

            /// <summary>
            /// Domain results keyed by result ID; ToObservation fails for any item whose ID is
            /// missing here.
            /// </summary>
            public Dictionary<long, PlannedTestCaseResultItem> domainResults;

            public BugTrackerModule bugTrackerModule;

            public Dictionary<long, ProjectKnowledgeItem> sourceItems;

            public long? latestFailedRunId;

            public FailureObservationScope()
            {
            }

            internal bool IsVisible(PlannedTestCaseResultItem result)
            { return visibleIds.Contains(result.ID); }

            /// <summary>
            /// Gives code that holds only the scope access to the owner's current user.
            /// </summary>
            internal User CurrentUser()
            { return owner._user; }

            internal ProjectFailureObservation ToObservation(ProjectKnowledgeItem item)
            {
                // Checked before each item, so cancellation stops mapping between observations.
                this.cancellationToken.ThrowIfCancellationRequested();
                long resultId = Integer(item, "id");
                PlannedTestCaseResultItem result;
                // An item without a matching domain result raises InvalidOperationException
                // instead of producing an observation, because attachments and defect references
                // are read from that domain object.
                if (!this.domainResults.TryGetValue(resultId, out result))
                    throw new InvalidOperationException("Ein sichtbares Testergebnis konnte nicht erneut autorisiert werden.");

                // Attachment count and extensions come from the domain result, while titles,
                // tester and notes come from the knowledge item's stored fields.
                var attachmentMetadata = this.owner.DirectAttachments(
                    result,
                    this.cancellationToken);
                // Argument order: result ID, run ID, run title, completion date, finished flag,
                // test case ID and title, tester, notes, obtained results, defect references, then
                // attachment count and extensions.
                return new ProjectFailureObservation(
                    resultId,
                    Integer(
                        item,
                        "testRunId"),
                    Text(
                        item,
                        "testRunTitle"),
                    Date(
                        item,
                        "testRunCompletedUtc"),
                    Boolean(
                        item,
                        "testRunIsFinished"),
                    Integer(
                        item,
                        "testCaseId"),
                    Text(
                        item,
                        "testCaseTitle"),
                    Text(
                        item,
                        "tester"),
                    Text(
                        item,
                        "resultNotes"),
                    Text(
                        item,
                        "resultsObtained"),
                    DefectReferences(
                        result,
                        this.bugTrackerModule,
                        this.cancellationToken),
                    attachmentMetadata.Count,
                    attachmentMetadata.Extensions);
            }
        }
    }
}
