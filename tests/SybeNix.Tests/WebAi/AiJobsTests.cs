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
            ["ModelId"] = ProviderServer.ModelId, ["MaximumOutputTokens"] = "4000", ["SupportsStructuredOutput"] = "true",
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
    public async Task AChatQuestionIsPlannedOverTheProjectAndAnswered()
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
    }
}
