/*
 * Runs each project AI analyzer on small hand-built records and asserts on the levels, orders and
 * counts it computes. The release risk, what-if and blind-spot tests share one input from
 * ReleaseInput: two requirements, a single coverage link and one failed result. The two test
 * generation tests share GenerateAsync. It sends a real request through the deterministic
 * provider, so the parser is checked against output that a provider actually produced. All times
 * are offsets from one fixed completion time, so the results do not depend on the clock.
 */
using System.Text.Json.Nodes;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.BlindSpots;
using RuntimeWebMain.AI.ChangeIntelligence;
using RuntimeWebMain.AI.FailureAnalysis;
using RuntimeWebMain.AI.History;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QualityLenses;
using RuntimeWebMain.AI.ReleaseRisk;
using RuntimeWebMain.AI.RequirementMaintenance;
using RuntimeWebMain.AI.TestCaseGeneration;
using RuntimeWebMain.AI.TestPlanning;
using RuntimeWebMain.AI.TestSelection;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.WebMvcApplication.Code.AI.Review;
using Xunit;

namespace SybeNix.Tests.AI;

public class AiDomainTests
{
    /// <summary>
    /// Each timestamp in these tests is an offset from this fixed UTC instant.
    /// </summary>
    private static readonly DateTime RunCompleted = new(2026, 5, 4, 10, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Two requirements (only the first linked to test case 10), one finished run in which test
    /// case 10 failed, and the given changes.
    /// </summary>
    private static ProjectReleaseRiskInput ReleaseInput(params ProjectReleaseRiskChange[] changes)
    {
        // The history comes from the real history analyzer: run 100, completed, with one failed
        // result.
        var history = new ProjectHistoryAnalyzer().Analyze(
            [new ProjectHistoryRun(100, "Release 1", RunCompleted.AddHours(-2), RunCompleted, true, 7, 1)],
            [new ProjectHistoryResult(100, ProjectHistoryOutcome.Failure)]);
        // Risk is judged one day after the run. Only requirement 1 is linked to test case 10, so
        // requirement 2 has no coverage, and result 1000 records case 10 failing in run 100.
        return new ProjectReleaseRiskInput(RunCompleted.AddDays(1), true,
            [new("requirement", 1, "Login"), new("requirement", 2, "Logout")],
            [new("test_case", 10, "Login works")],
            [new ProjectReleaseRiskCoverageLink(1, 10)],
            history,
            [new ProjectReleaseRiskResult(1000, 100, 10, "Login works", ProjectHistoryOutcome.Failure)],
            true, false, null, changes);
    }

    [Fact]
    public void History_turns_runs_and_results_into_rates_per_run()
    {
        // The runs are passed with run 2 first. Run 1 has a success, a failure and a result with
        // no outcome, and run 2 has one success.
        var points = new ProjectHistoryAnalyzer().Analyze(
            [new ProjectHistoryRun(2, "B", null, RunCompleted, true, 1, 1), new ProjectHistoryRun(1, "A", null, RunCompleted.AddDays(-1), true, 1, 1)],
            [new(1, ProjectHistoryOutcome.Success), new(1, ProjectHistoryOutcome.Failure), new(1, ProjectHistoryOutcome.None),
             new(2, ProjectHistoryOutcome.Success)]);

        // Run 1 comes first although it was passed second.
        Assert.Equal([1L, 2L], points.Select(point => point.TestRunId));
        // One failure in three results of run 1 is 33.3 percent, rounded to one decimal.
        Assert.Equal(33.3m, points[0].FailureRatePercent);
        // Two of the three results carry an outcome, since None counts as missing data, which
        // gives 66.7 percent.
        Assert.Equal(66.7m, points[0].DataCompletenessPercent);
        // Run 2 has one success in one result, so 100 percent.
        Assert.Equal(100m, points[1].SuccessRatePercent);
    }

    [Fact]
    public void Release_risk_reports_the_uncovered_requirement_and_the_failed_result()
    {
        var snapshot = new ProjectReleaseRiskAnalyzer().Analyze(ReleaseInput());

        // Coverage is medium, and the only driver is Logout, the requirement without a linked test
        // case.
        var coverage = snapshot.Signals.Single(signal => signal.Code == ProjectReleaseRiskSignals.RequirementCoverage);
        Assert.Equal(ProjectReleaseRiskLevel.Medium, coverage.Level);
        Assert.Equal("Logout", Assert.Single(coverage.Drivers).Title);
        // The single failed result raises the test failure signal to critical and counts one
        // affected item.
        var failures = snapshot.Signals.Single(signal => signal.Code == ProjectReleaseRiskSignals.TestFailures);
        Assert.Equal(ProjectReleaseRiskLevel.Critical, failures.Level);
        Assert.Equal("Critical", ProjectReleaseRiskLocalization.Level(failures.Level));
        Assert.Equal(1, failures.AffectedCount);
        Assert.Equal(ProjectReleaseRiskClassification.NewlyFailing, snapshot.Classification);
    }

    [Fact]
    public void A_what_if_in_which_the_failed_results_succeed_improves_the_test_failures()
    {
        // The assumption turns the one failure into a success, so the test failure signal has
        // nothing left to report.
        var result = new ProjectReleaseRiskCounterfactualAnalyzer().Analyze(ReleaseInput(),
            new ProjectReleaseRiskCounterfactualRequest(ProjectReleaseRiskCounterfactualAssumption.AllFailedResultsSucceed));

        var failures = result.Comparisons.Single(comparison => comparison.SignalCode == ProjectReleaseRiskSignals.TestFailures);
        // After is set for this signal, so the null-forgiving access holds, and its level drops to
        // low.
        Assert.Equal(ProjectReleaseRiskLevel.Low, failures.After!.Level);
        Assert.Equal(ProjectReleaseRiskCounterfactualChange.Improved, failures.Change);
    }

    [Fact]
    public void Blind_spots_name_a_change_that_no_later_run_covered()
    {
        // Requirement 1 changed one hour after the run completed, and test case 10 changed one
        // hour before it.
        var result = new ProjectBlindSpotAnalyzer().Analyze(new ProjectBlindSpotInput(ReleaseInput(
            new ProjectReleaseRiskChange(1, "requirement", 1, "Login", RunCompleted.AddHours(1)),
            new ProjectReleaseRiskChange(2, "test_case", 10, "Login works", RunCompleted.AddHours(-1))), true));

        var signal = result.Signals.Single(item => item.Code == "changed_without_fresh_evidence");
        Assert.Equal(ProjectBlindSpotStatus.Blocked, signal.Status);
        // The signal counts two, yet names only the requirement as driver, since the test case
        // change predates the run.
        Assert.Equal(2, signal.TotalCount);
        // `is var` always matches, so the single driver's entity and id are compared as a tuple.
        Assert.Equal(("requirement", 1L), Assert.Single(signal.Drivers) is var driver ? (driver.Entity, driver.Id) : default);
    }

    [Fact]
    public void Failure_clusters_group_results_sharing_a_defect_reference()
    {
        // Every failure lies in run 5, and an empty defect string yields an empty defect list.
        ProjectFailureObservation Failure(long id, long testCase, string defect, string notes) => new(id, 5, "Run 5", RunCompleted, true,
            testCase, "Case " + testCase, "anna", notes, string.Empty, defect.Length == 0 ? [] : [defect], 0, []);

        // BUG-7 and bug-7 differ only in letter case, and the third failure has no defect at all.
        var clusters = new ProjectFailureClusterAnalyzer().Analyze(
            [Failure(1, 10, "BUG-7", "timeout"), Failure(2, 11, "bug-7", "crash"), Failure(3, 12, string.Empty, string.Empty)]);

        // The two defect references are grouped despite their case, and the failure without a
        // defect forms a cluster of its own.
        Assert.Equal(2, clusters.Count);
        var shared = clusters.Single(cluster => cluster.Basis == ProjectFailureClusterBasis.SharedDefectReferences);
        Assert.Equal([10L, 11L], shared.Members.Select(member => member.TestCaseId));
        Assert.Equal(ProjectFailureClusterBasis.IndividualFailure, clusters.Single(cluster => cluster != shared).Basis);
    }

    [Fact]
    public void Test_selection_puts_the_linked_case_first_and_then_the_latest_failure_within_the_budget()
    {
        // Case 10 is linked to requirement 1. In run 5 case 11 failed and case 12 passed, and the
        // budget leaves room for two recommendations.
        var input = new ProjectAiTestSelectionInput(3, null, [], null, [], 0, 1, 2, RunCompleted,
            [new(1, 10, "Login", "/tc/10", [1]), new(2, 11, "Logout", "/tc/11", []), new(3, 12, "Search", "/tc/12", [])],
            [new(11, 5, RunCompleted, ProjectAiTestSelectionOutcome.Failure), new(12, 5, RunCompleted, ProjectAiTestSelectionOutcome.Success)]);

        var result = new ProjectAiTestSelectionAnalyzer().Analyze(input);

        // The linked case comes first, then the latest failure, then the passed case.
        Assert.Equal([1, 2, 3], result.Items.Select(item => item.PlannedTestCaseId));
        Assert.Equal([true, true, false], result.Items.Select(item => item.IsRecommended));
        Assert.Contains(ProjectAiTestSelectionReason.DirectRequirementLink, result.Items[0].Reasons);
        Assert.Contains(ProjectAiTestSelectionReason.LatestVisibleFailure, result.Items[1].Reasons);
        // The third case falls outside the budget.
        Assert.Contains(ProjectAiTestSelectionReason.BudgetLimitReached, result.Items[2].Reasons);
        // A selected case reads as taken within the budget, not as left out.
        Assert.Equal(ProjectAiTestSelectionLocalization.Reason(ProjectAiTestSelectionReason.IncludedWithinBudget),
            ProjectAiTestSelectionLocalization.Reason(result.Items[1].Reasons[^1]));
    }

    [Fact]
    public void Change_impact_maps_changed_paths_to_test_cases_through_their_requirements()
    {
        var result = new ProjectChangeImpactAnalyzer().Analyze(new ProjectChangeImpactInput(
            new ProjectChangeImpactManifest(Guid.NewGuid(), ["src/Login/LoginForm.cs", "docs/readme.md"]),
            [new ProjectChangeImpactMapping(Guid.NewGuid(), "src/**/*.cs", "Login", [1], [])],
            [new ProjectChangeImpactCandidate(10, "Login works", "/tc/10", [1]), new ProjectChangeImpactCandidate(11, "Search", "/tc/11", [2])]));

        // Case 11 covers requirement 2 only, so it is not impacted.
        var item = Assert.Single(result.Items);
        Assert.Equal(10, item.TestCaseId);
        Assert.Equal([ProjectChangeImpactReason.MappedRequirement], item.Reasons);
        Assert.Equal(["src/Login/LoginForm.cs"], item.ChangedPaths);
        // The path that no mapping matched is reported separately.
        Assert.Equal(["docs/readme.md"], result.UnmappedPaths);
    }

    [Fact]
    public void Requirement_maintenance_lists_changed_fields_and_the_test_cases_to_recheck()
    {
        // The snapshots differ only in their text field and their links, so each change found
        // comes from these two.
        RequirementMaintenanceSnapshot Snapshot(string text, params RequirementMaintenanceLinkedTestCase[] links) => new(
            RequirementMaintenanceContract.Version, 4, "requirement:4", text, [new("text", "Text", text)], links, false, RunCompleted);

        // The text changes from password to passkey, and test case 11 is linked in the new
        // snapshot.
        var comparison = new RequirementMaintenanceAnalyzer().Compare(
            Snapshot("Login with password", new RequirementMaintenanceLinkedTestCase(10, "Login works")),
            Snapshot("Login with passkey", new(10, "Login works"), new(11, "Passkey login")));

        Assert.Equal(RequirementMaintenanceChangeKind.Changed, Assert.Single(comparison.FieldChanges).Kind);
        Assert.Equal((11, RequirementMaintenanceChangeKind.Added), Assert.Single(comparison.LinkChanges) is var link ? (link.TestCaseId, link.Kind) : default);
        // The case that kept its link and the newly linked case are both rechecked, in id order.
        Assert.Equal([10, 11], comparison.Candidates.Select(candidate => candidate.TestCaseId));
        Assert.Contains(RequirementMaintenanceImpactReason.LinkAdded, comparison.Candidates[1].Reasons);
    }

    [Fact]
    public void Quality_lens_snapshot_records_the_counts_of_each_result_step()
    {
        // This is the step that produced the result; it is attached as ExportQuery so the snapshot
        // can name its entity.
        var step = new ProjectKnowledgeQueryStep("failed", ProjectKnowledgeOperation.List, "test_case", ["id"], []);
        // Seven matches are authorized, but only two rows are shown.
        var evidence = new ProjectAiChatEvidenceSet(
            new ProjectAiChatIntent("free-project-question", "Which cases failed?", "t", "d", "c"), "p", RunCompleted,
            [new ProjectAiChatFact("F1", "2 of 7 shown", ["test-case:10"])],
            [new ProjectAiChatEvidenceSource("test-case:10", "Login works", "test-case", "p", "test-case:10", "/tc/10")],
            [], 7, false)
        {
            RichResults = [new ProjectAiChatRichResult("failed", ProjectAiChatRichResultKind.Table, "Failed", 7, [],
                [new(new Dictionary<string, string?>(), []), new(new Dictionary<string, string?>(), [])]) { ExportQuery = step }]
        };

        var snapshot = new QualityLensSnapshotFactory().Create(Guid.NewGuid(), Guid.NewGuid(), evidence);

        var lensStep = Assert.Single(snapshot.Steps);
        // The entity comes from the step, seven matches from the result's count, and two from its
        // rows.
        Assert.Equal(("test_case", 7L, 2), (lensStep.Entity, lensStep.AuthorizedMatchCount!.Value, lensStep.DisplayedRowCount));
        Assert.Equal(7, snapshot.AnswerPassport.AuthorizedMatchCount);
    }

    [Fact]
    public void Test_plan_draft_keeps_the_release_first_and_names_the_data_gaps()
    {
        // The padded title and the test plan ids 007 and x check trimming and parsing; the null
        // and empty arguments create the data gaps.
        var proposal = new ProjectAiTestPlanDraftMaterializer().Materialize(new ProjectAiTestPlanDraftInput(
            Guid.NewGuid(), " Release 2 ", new DateOnly(2026, 6, 1), null, null,
            [new(ProjectAiTestPlanEvidenceKind.Requirement, "1", "Login")],
            [new(ProjectAiTestPlanEvidenceKind.TestPlan, "007", "Regression"), new(ProjectAiTestPlanEvidenceKind.TestPlan, "x", "Other")],
            [], [], [], RunCompleted));

        Assert.Equal("Release 2", proposal.SuggestedTitle);
        // 007 parses to 7, and x, which is not a number, is dropped.
        Assert.Equal([7], proposal.SuggestedTestPlanIds);
        // The release context is placed ahead of the given requirement.
        Assert.Equal("ReleaseContext", proposal.Sources[0].Kind);
        // One gap code is reported for each kind of missing data, in this order.
        Assert.Equal(["no_test_runs", "no_external_reference", "no_risk_signals", "no_change_manifest"], proposal.DataGapCodes);
    }

    private static async Task<(AiExecutionResultModel Result, RequirementTestGenerationInput Input)> GenerateAsync()
    {
        // The only source is also the primary source, and two candidates are requested.
        var input = new RequirementTestGenerationInput
        {
            ProjectReference = "p", RequirementReference = "requirement:1", ObjectVersion = "v1", Title = "Login",
            PrimarySourceId = "requirement:1", RequestedCandidateCount = 2, OutputLanguage = "en",
            Sources = [new RequirementTestGenerationSource { SourceId = "requirement:1", DisplayName = "Login", SourceKind = "requirement",
                ProjectReference = "p", ObjectReference = "requirement:1", Content = "Users sign in with e-mail and password." }]
        };
        var request = new RequirementTestGenerationRequestFactory().Create(input, "k1", "c1");
        // A test-only profile using the deterministic provider kind.
        var profile = new AiResolvedProfile
        {
            Profile = new AiProviderProfile { ProfileId = "det", ProviderKind = AiProviderKind.Deterministic, IsTestOnly = true, ModelId = "deterministic-v1" },
            ConfigurationVersion = "1"
        };
        // The request is mapped to the provider form and run without a cancellation token.
        return (await new DeterministicAiProviderAdapter().ExecuteAsync(AiProviderRequestMapper.From(request), profile, default), input);
    }

    [Fact]
    public async Task Deterministic_provider_answers_a_test_generation_request_with_source_bound_candidates()
    {
        var (result, input) = await GenerateAsync();

        var part = Assert.Single(result.OutputParts);
        Assert.Equal(AiOutputPartKind.Json, part.Kind);
        // The parser accepts only the listed source ids, and two candidates come back, as many as
        // were requested.
        var parsed = new RequirementTestGenerationResponseParser().Parse(part.Json!, new HashSet<string> { "requirement:1" }, input.PrimarySourceId);
        Assert.Equal(2, parsed.Candidates.Count);
    }

    [Fact]
    public async Task Test_generation_parser_rejects_an_answer_with_an_unknown_member()
    {
        var (result, input) = await GenerateAsync();
        var json = JsonNode.Parse(result.OutputParts[0].Json!)!;
        // A member the answer schema does not define makes the parser throw.
        json["confidence"] = 0.9;

        Assert.Throws<RequirementTestGenerationResponseException>(() => new RequirementTestGenerationResponseParser()
            .Parse(json.ToJsonString(), new HashSet<string> { "requirement:1" }, input.PrimarySourceId));
    }

    [Fact]
    public void Review_attributes_beyond_the_content_limit_leave_only_whole_json_lines()
    {
        // Ten memo values of 1,000 characters each, enough to exceed the content limit.
        var values = Enumerable.Range(1, 10).Select(id => new AiReviewAttributeValue(id, "Category", $"Name {id}", new string('x', 1_000), AttributeStyleFieldType.MemoBox, false));

        var content = GarravioAiReviewAttributeContentMaterializer.Materialize(values);

        Assert.True(content.IsContextTruncated);
        // Every remaining line parses as JSON on its own, and its value still starts with x, so no
        // entry was cut in the middle.
        foreach (var line in content.Content!.Split('\n'))
            Assert.Equal("x", JsonNode.Parse(line)!["value"]!.GetValue<string>()[..1]);
    }
}
