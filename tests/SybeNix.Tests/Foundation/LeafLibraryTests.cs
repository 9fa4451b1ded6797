using System.Text.Json;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.RuntimeClientServerShared.Helpers;
using Xunit;

namespace SybeNix.Tests.Foundation;

public class LeafLibraryTests
{
    [Fact]
    public void AiContractJson_round_trips_an_execution_request()
    {
        var request = new AiExecutionRequestModel
        {
            ScenarioId = "requirement-review",
            IdempotencyKey = "k1",
            Messages = { new AiMessageModel { Role = AiMessageRole.User, ContentParts = { new AiContentPartModel { Kind = AiContentPartKind.Text, Text = "Prüfe" } } } },
            ResponseContract = new AiResponseContractModel { Kind = AiResponseKind.JsonSchema, SchemaId = "s" },
            GroundingSources = { new AiGroundingSourceModel { SourceId = "req:1", Sensitivity = AiSensitivity.Confidential } }
        };

        string json = AiContractJson.Serialize(request);
        var back = AiContractJson.Deserialize<AiExecutionRequestModel>(json);

        Assert.Contains("\"role\":\"User\"", json);
        Assert.DoesNotContain("profileId", json);
        Assert.Equal("Prüfe", back.Messages[0].ContentParts[0].Text);
        Assert.Equal(AiResponseKind.JsonSchema, back.ResponseContract.Kind);
        Assert.Equal(AiSensitivity.Confidential, back.GroundingSources[0].Sensitivity);
    }

    [Theory]
    [InlineData("{\"scenarioId\":\"a\",\"scenarioId\":\"b\"}")]
    [InlineData("{\"scenarioId\":\"a\",\"surprise\":1}")]
    [InlineData("{\"callerKind\":1}")]
    [InlineData("null")]
    public void AiContractJson_rejects_repeated_unknown_numeric_and_null_input(string json)
    {
        Assert.ThrowsAny<JsonException>(() => AiContractJson.Deserialize<AiExecutionRequestModel>(json));
    }

    [Fact]
    public void Release_overview_rules_rank_failures_over_uncertainty_over_warnings()
    {
        var clean = new ProjectReleaseOverviewRiskCounts(2, 2, 2, 0, 0, 0, 0, 0, 0, 0, 0);
        ProjectReleaseOverviewRiskInput Input(ProjectReleaseOverviewRiskCounts counts, int sources = 1, int failures = 0, params string[] gaps) =>
            new(DateTime.UtcNow, counts, sources, 0, 0, failures, 0, 0, gaps, []);

        var clear = ProjectReleaseOverviewRiskRules.AnalyzeOverview(Input(clean));
        Assert.Equal(ProjectReleaseRiskLevel.Clear, clear.Level);
        Assert.Equal(new ProjectReleaseOverviewRiskReason("CompleteSuccess", 2), Assert.Single(clear.Reasons));

        Assert.Equal(ProjectReleaseRiskLevel.Warning, ProjectReleaseOverviewRiskRules.AnalyzeOverview(Input(clean, gaps: "MissingCoverage")).Level);
        Assert.Equal(ProjectReleaseRiskLevel.NeedsAttention, ProjectReleaseOverviewRiskRules.AnalyzeOverview(Input(clean, sources: 0)).Level);
        var blocking = ProjectReleaseOverviewRiskRules.AnalyzeOverview(Input(clean, sources: 0, failures: 1));
        Assert.Equal(ProjectReleaseRiskLevel.Blocking, blocking.Level);
        Assert.Equal("Failures", blocking.Reasons[0].Code);
    }

    [Fact]
    public void Release_overview_rules_refuse_inconsistent_counts()
    {
        var counts = new ProjectReleaseOverviewRiskCounts(3, 2, 2, 0, 0, 0, 0, 0, 0, 0, 0);
        Assert.Throws<ArgumentException>(() => ProjectReleaseOverviewRiskRules.AnalyzeOverview(
            new(DateTime.UtcNow, counts, 1, 0, 0, 0, 0, 0, [], [])));
    }

    [Fact]
    public void Release_risk_scope_takes_a_chosen_runs_test_cases_from_its_results_not_from_its_plan()
    {
        ProjectReleaseRiskObject Case(long id) => new("testCase", id, "Case " + id);
        var scoped = new ProjectReleaseRiskScopeProjector().Project(new ProjectReleaseRiskScope([], [5], []), [], [Case(1), Case(2)], [],
            [new ProjectReleaseRiskPlannedTestCase(testCaseId: 1, testRunId: 5, testPlanId: 9)], [],
            [new ProjectReleaseRiskResult(100, 5, 2, "Case 2", RuntimeWebMain.AI.History.ProjectHistoryOutcome.Success)]);

        Assert.Equal([2L], scoped.TestCases.Select(item => item.Id));
    }

    [Fact]
    public void WebReportRequest_reads_first_values_and_strict_booleans()
    {
        var request = new WebReportRequest("pdf", new Dictionary<string, IReadOnlyList<string>>
        {
            ["plan"] = ["7", "8"],
            ["detail"] = ["TRUE"],
            ["draft"] = ["yes"]
        });

        Assert.Equal("7", request.GetValue("plan"));
        Assert.Empty(request.GetValues("missing"));
        Assert.True(request.GetBoolean("detail"));
        Assert.False(request.GetBoolean("draft"));
    }
}
