using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using OpenAiCompatibleServer;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Tests.Web;
using Xunit;

namespace SybeNix.Tests.WebAi;

/// <summary>
/// The AI jobs as the browser runs them: the admin sets up a provider profile that points at the
/// stand-in provider, and project users use it.
/// </summary>
[Collection("WebServer")]
public sealed class AiJobsTests(WebServerFixture server) : IDisposable
{
    readonly ProviderServer provider = new();

    public void Dispose() => provider.Dispose();

    /// <summary>AI switched on, a profile made and probed on the admin pages, the scenarios assigned to the project.</summary>
    async Task<HttpClient> SetUpProviderAsync(string projectId, params string[] scenarios)
    {
        string profileId = "stand-in-" + projectId[..8];
        HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        await WebServerFixture.PostFormAsync(admin, "/admin/ai", "/admin/ai/settings", new() { ["Settings.Enabled"] = "true" });
        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/ai/profile", "/admin/ai/profile/save", new()
        {
            ["IsNew"] = "True", ["ProfileId"] = profileId, ["DisplayName"] = "Stand-in", ["ProviderKind"] = "OpenAiCompatible",
            ["DataZone"] = "OnPremises", ["OpenAiApiMode"] = "ChatCompletions", ["IsEnabled"] = "true", ["BaseUrl"] = provider.BaseUrl,
            ["ModelId"] = ProviderServer.ModelId, ["MaximumOutputTokens"] = "16000", ["SupportsStructuredOutput"] = "true",
            ["SupportsJsonSchema"] = "true", ["SecretSourceKind"] = "None"
        });
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        await WebServerFixture.PostFormAsync(admin, "/admin/ai/profile?profileId=" + profileId, "/admin/ai/profile/probe", new() { ["profileId"] = profileId });
        foreach (string scenario in scenarios)
            await WebServerFixture.PostFormAsync(admin, "/admin/ai/assignment", "/admin/ai/assignment/save", new()
            {
                ["AssignmentId"] = Guid.Empty.ToString(), ["ScenarioId"] = scenario, ["ProfileId"] = profileId, ["ScopeKind"] = "1",
                ["ProjectReference"] = projectId, ["IsEnabled"] = "true", ["MaximumSensitivity"] = "30"
            });
        return admin;
    }

    [Fact]
    public async Task AProfileCreatedInTheAdminAreaIsProbedAgainstTheProvider()
    {
        var (id, _) = await server.CreateUpgradedProjectAsync("AiAdmin");
        using HttpClient admin = await SetUpProviderAsync(id);

        string page = await admin.GetStringAsync("/admin/ai");
        Assert.Contains("stand-in-model", page);
        Assert.Contains("profile-probed", page);
        Assert.Contains("success=True", page);
        Assert.NotEmpty(provider.ChatRequests);
    }

    [Fact]
    public void ThePolicyRefusesAnExternalProviderWhileExternalEgressIsOff()
    {
        var profile = new AiProviderProfile
        {
            ProfileId = "external", ProviderKind = AiProviderKind.OpenAiCompatible, DataZone = AiDataZone.ExternalEU, IsEnabled = true,
            BaseUrl = "https://ai.example.invalid/v1", ModelId = "model"
        };
        var request = new AiExecutionRequestModel { ScenarioId = "project-ai-chat-v1" };
        var scenario = new AiScenarioPolicy { ScenarioId = "project-ai-chat-v1", AllowedDataZones = [AiDataZone.ExternalEU] };
        var settings = new AiSettings { Enabled = true, ExternalEgressEnabled = false };

        var decision = new AiPolicyEvaluator().Evaluate(settings, request, new AiRequestContext { CallerKind = AiCallerKind.Web }, scenario, profile, new AiProviderCapabilitiesModel());

        Assert.False(decision.IsAllowed);
        Assert.Equal(AiErrorCode.ExternalEgressDenied, decision.ErrorCode);
    }

    [Fact]
    public async Task AChatQuestionIsPlannedOverTheProjectAndAnsweredWithItsEvidence()
    {
        string id = await server.CreateExampleProjectAsync("AiChat");
        using HttpClient admin = await SetUpProviderAsync(id, "project-ai-chat-v1");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);

        string token = Regex.Match(await user.GetStringAsync("/project/ai-chat"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var submit = new HttpRequestMessage(HttpMethod.Post, "/project/ai-chat/submit") { Content = JsonContent.Create(new { Message = "How often did the test results pass or fail?" }) };
        submit.Headers.Add("RequestVerificationToken", token);
        var submitted = await user.SendAsync(submit);
        Assert.Equal(HttpStatusCode.Accepted, submitted.StatusCode);
        string executionId = (await submitted.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ExecutionId").GetString()!;

        HttpResponseMessage result;
        for (int i = 0; (result = await user.GetAsync($"/project/ai-chat/executions/{executionId}/result")).StatusCode == HttpStatusCode.Accepted && i < 100; i++)
            await Task.Delay(200);
        string answer = (await result.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Answer").GetString()!;
        Assert.Contains("How often did the test results pass or fail?", answer);
        // First the question is planned against the project's knowledge catalog, then answered.
        Assert.Contains(provider.ChatRequests, request => request.ToJsonString().Contains("allowed-catalog"));
        // The answer request carries the planned query's results: the example run's outcomes (two passed, one failed,
        // one partially passed) with their source; the stand-in's answer repeats them.
        Assert.Equal(1, Regex.Matches(answer, @": 2\. Quellen: \[test_result:collection\]").Count);
        Assert.Equal(2, Regex.Matches(answer, @": 1\. Quellen: \[test_result:collection\]").Count);
    }

    [Fact]
    public async Task TestCasesGeneratedFromARequirementAreStoredOnTheProject()
    {
        string id = await server.CreateExampleProjectAsync("AiTestGeneration");
        int requirementId = server.AddRequirement(Path.Combine(server.Projects.FullName, "AiTestGeneration"), "Password reset",
            "<p>A user who forgot the password receives a reset link by e-mail that is valid for one hour.</p>");
        using HttpClient admin = await SetUpProviderAsync(id, "generate/tests-from-requirement-v1");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        string token = Regex.Match(await user.GetStringAsync("/project/ai-chat"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        user.DefaultRequestHeaders.Add("RequestVerificationToken", token);

        var submitted = await user.PostAsJsonAsync("/project/requirements/ai-test-generation",
            new { RequirementId = requirementId, ClientRequestId = Guid.NewGuid(), RequestedCandidateCount = 3 });
        Assert.Equal(HttpStatusCode.Accepted, submitted.StatusCode);
        string executionId = (await submitted.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ExecutionId").GetString()!;
        JsonElement status;
        for (int i = 0; (status = await user.GetFromJsonAsync<JsonElement>($"/project/requirements/ai-test-generation/{executionId}?requirementId={requirementId}")).GetProperty("CanCancel").GetBoolean() && i < 100; i++)
            await Task.Delay(200);
        var candidates = status.GetProperty("Candidates").EnumerateArray().ToArray();
        Assert.Equal(3, candidates.Length);
        int unitId = (await user.GetFromJsonAsync<JsonElement>($"/project/requirements/ai-test-generation/targets?requirementId={requirementId}"))[0].GetProperty("TestUnitId").GetInt32();

        var chosen = new
        {
            RequirementId = requirementId, TargetTestUnitId = unitId, Confirmed = true, ReviewFingerprint = (string?)null,
            Candidates = candidates.Take(2).Select(candidate => new
            {
                CandidateId = candidate.GetProperty("CandidateId").GetString(), Title = candidate.GetProperty("Title").GetString(),
                Description = candidate.GetProperty("Description").GetString(), Preconditions = candidate.GetProperty("Preconditions"),
                Steps = candidate.GetProperty("Steps")
            }).ToArray()
        };
        // The chosen candidates are reviewed (possible duplicates, a signed fingerprint), then stored.
        var reviewed = await (await user.PostAsJsonAsync($"/project/requirements/ai-test-generation/{executionId}/review", chosen)).Content.ReadFromJsonAsync<JsonElement>();
        var committed = await user.PostAsJsonAsync($"/project/requirements/ai-test-generation/{executionId}/commit",
            chosen with { ReviewFingerprint = reviewed.GetProperty("ReviewFingerprint").GetString() });
        JsonElement result = await committed.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(2, result.GetProperty("CreatedCount").GetInt32());
        string testCase = await user.GetStringAsync(result.GetProperty("Items")[0].GetProperty("DetailsUrl").GetString());
        Assert.Contains("Password reset", testCase);
    }
}
