/*
 * Runs the web application's AI features end to end over HTTP, plus a few direct calls into the AI
 * policy, guideline and admin services. An admin client turns AI on, saves an OpenAI-compatible
 * provider profile, probes it and assigns scenarios to a project. A signed-in project user then
 * submits chat, review, test generation and test design jobs and polls each one until it finishes.
 * Provider calls go to a ProviderServer, or to a RecordedModel where a job needs one fixed model
 * answer, and the tests read the requests these record. The setup order matters: settings,
 * profile, probe, then assignments, all before any job is submitted.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using OpenAiCompatibleServer;
using RuntimeWebMain.AI;
using Microsoft.Extensions.DependencyInjection;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.RequirementReview;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.Tests.Web;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Localization;
using Xunit;

namespace SybeNix.Tests.WebAi;

/// <summary>
/// The AI jobs as the browser runs them: the admin sets up a provider profile that points at the
/// stand-in provider, and project users use it.
/// </summary>
[Collection("WebServer")]
public sealed class AiJobsTests(WebServerFixture server) : IDisposable
{
    /// <summary>
    /// Each test gets its own provider server, because xUnit builds a new instance of the class for
    /// every test, so ChatRequests holds only that test's calls.
    /// </summary>
    readonly ProviderServer provider = new();

    /// <summary>
    /// Stops the shared provider server after each test. Servers created inside a test, such as the
    /// keyed one or a RecordedModel, are released by their own using declarations.
    /// </summary>
    public void Dispose() => provider.Dispose();

    /// <summary>AI switched on, a profile made and probed on the admin pages, the scenarios assigned to the project.</summary>
    Task<HttpClient> SetUpProviderAsync(string projectId, params string[] scenarios) => SetUpProviderAtAsync(provider.BaseUrl, projectId, scenarios);

    /// <summary>
    /// Takes the provider's base URL as a parameter, so tests with a RecordedModel can point the
    /// profile at it while SetUpProviderAsync passes the shared server's URL. It returns the
    /// signed-in admin client, which the caller owns, disposes and reuses to read admin pages such
    /// as the usage list.
    /// </summary>
    async Task<HttpClient> SetUpProviderAtAsync(string baseUrl, string projectId, params string[] scenarios)
    {
        // The profile id ends in the first eight characters of the project id, so each project's
        // setup saves its own profile. A project id shorter than eight characters makes the range
        // throw ArgumentOutOfRangeException.
        string profileId = "stand-in-" + projectId[..8];
        HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        // AI is enabled globally before anything else. Each PostFormAsync call is given the path
        // of the form's page first and then the action path it posts to.
        await WebServerFixture.PostFormAsync(admin, "/admin/ai", "/admin/ai/settings", new() { ["Settings.Enabled"] = "true" });
        // The profile declares structured output and JSON schema support and uses SecretSourceKind
        // None, so requests to baseUrl go out without any key.
        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/ai/profile", "/admin/ai/profile/save", new()
        {
            ["IsNew"] = "True", ["ProfileId"] = profileId, ["DisplayName"] = "Stand-in", ["ProviderKind"] = "OpenAiCompatible",
            ["DataZone"] = "OnPremises", ["OpenAiApiMode"] = "ChatCompletions", ["IsEnabled"] = "true", ["BaseUrl"] = baseUrl,
            ["ModelId"] = ProviderServer.ModelId, ["MaximumOutputTokens"] = "16000", ["SupportsStructuredOutput"] = "true",
            ["SupportsJsonSchema"] = "true", ["SecretSourceKind"] = "None"
        });
        // A redirect is how the save reports success. The wizard test further down treats any
        // other status as a refused save.
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        // The probe sends a request to the provider. Its outcome is not checked here; the first
        // test reads it on the AI page and in the provider's recorded requests.
        await WebServerFixture.PostFormAsync(admin, "/admin/ai/profile?profileId=" + profileId, "/admin/ai/profile/probe", new() { ["profileId"] = profileId });
        // Each scenario gets its own assignment, posted with Guid.Empty as AssignmentId and bound
        // to this project through ScopeKind "1" and ProjectReference. With no scenarios passed,
        // only the profile is saved and probed.
        foreach (string scenario in scenarios)
            await WebServerFixture.PostFormAsync(admin, "/admin/ai/assignment", "/admin/ai/assignment/save", new()
            {
                ["AssignmentId"] = Guid.Empty.ToString(), ["ScenarioId"] = scenario, ["ProfileId"] = profileId, ["ScopeKind"] = "1",
                ["ProjectReference"] = projectId, ["IsEnabled"] = "true", ["MaximumSensitivity"] = "3"
            });
        return admin;
    }

    [Fact]
    public async Task AProfileCreatedInTheAdminAreaIsProbedAgainstTheProvider()
    {
        // Only the project id from the returned pair is needed. No scenarios are assigned, because
        // this test checks only the profile and its probe.
        var (id, _) = await server.CreateUpgradedProjectAsync("AiAdmin");
        using HttpClient admin = await SetUpProviderAsync(id);

        // The admin AI page must show the profile's model id and a probe result flagged as
        // successful. The provider must also have recorded the probe's chat request.
        string page = await admin.GetStringAsync("/admin/ai");
        Assert.Contains("stand-in-model", page);
        Assert.Contains("profile-probed", page);
        Assert.Contains("success=True", page);
        Assert.NotEmpty(provider.ChatRequests);
    }

    [Fact]
    public async Task AProfileTheSetUpWizardMakesWithAProtectedKeyAnswersTheProjectChatOnceSavedOnItsPage()
    {
        // This separate server is created with an API key; the test's closing comment relies on it
        // answering only requests that carry that key. It is disposed when the test ends.
        using var keyed = new ProviderServer(apiKey: "wizard-key");
        string id = await server.CreateExampleProjectAsync("AiWizard");
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        string profileId = "wizard-" + id[..8];
        // Unlike SetUpProviderAtAsync, the wizard gets the key itself as SecretValue with
        // SecretSourceKind ProtectedLocal, and EnableAiFeatures and ActivateProfile in the same
        // post. ProfileId and ConnectionId carry the same value, which the later edit refers to as
        // "connection:" plus that id.
        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/ai/setup?providerKind=OpenAiCompatible", "/admin/ai/setup", new()
        {
            ["TemplateKey"] = "builtin:openai-compatible", ["ProviderKind"] = "OpenAiCompatible", ["ProfileId"] = profileId,
            ["ConnectionId"] = profileId, ["DisplayName"] = "Wizard", ["BaseUrl"] = keyed.BaseUrl, ["ModelId"] = ProviderServer.ModelId,
            ["DataZone"] = "OnPremises", ["OpenAiApiMode"] = "ChatCompletions", ["SecretSourceKind"] = "ProtectedLocal",
            ["SecretValue"] = "wizard-key", ["EnableAiFeatures"] = "true", ["ActivateProfile"] = "true"
        });
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        // Saved on its own page with the output tokens and structured output, the profile keeps its connection's key.
        var edited = await WebServerFixture.PostFormAsync(admin, "/admin/ai/profile?profileId=" + profileId, "/admin/ai/profile/save", new()
        {
            ["IsNew"] = "False", ["ProfileId"] = profileId, ["DisplayName"] = "Wizard", ["ProviderKind"] = "OpenAiCompatible", ["DataZone"] = "OnPremises",
            ["OpenAiApiMode"] = "ChatCompletions", ["IsEnabled"] = "true", ["BaseUrl"] = keyed.BaseUrl, ["ModelId"] = ProviderServer.ModelId,
            ["MaximumOutputTokens"] = "16000", ["SupportsStructuredOutput"] = "true", ["SupportsJsonSchema"] = "true",
            ["SecretSourceKind"] = "ProtectedLocal", ["SecretReference"] = "connection:" + profileId
        });
        Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
        // Only the chat scenario is assigned, scoped to this project. Its MaximumSensitivity is
        // "30", where SetUpProviderAtAsync posts "3".
        await WebServerFixture.PostFormAsync(admin, "/admin/ai/assignment", "/admin/ai/assignment/save", new()
        {
            ["AssignmentId"] = Guid.Empty.ToString(), ["ScenarioId"] = "project-ai-chat-v1", ["ProfileId"] = profileId, ["ScopeKind"] = "1",
            ["ProjectReference"] = id, ["IsEnabled"] = "true", ["MaximumSensitivity"] = "30"
        });
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);

        // The antiforgery token is taken from the hidden input on the chat page; Groups[1] is the
        // captured value attribute. It is sent as the RequestVerificationToken header because the
        // submit body is JSON, not a form.
        string token = Regex.Match(await user.GetStringAsync("/project/ai-chat"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var submit = new HttpRequestMessage(HttpMethod.Post, "/project/ai-chat/submit") { Content = JsonContent.Create(new { Message = "How many results failed?" }) };
        submit.Headers.Add("RequestVerificationToken", token);
        // The submit answers at once with an ExecutionId, and the job runs on its own. The answer
        // is fetched from the result endpoint.
        string executionId = (await (await user.SendAsync(submit)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ExecutionId").GetString()!;
        HttpResponseMessage result;
        // The result endpoint is fetched again while it answers 202 Accepted, waiting 200 ms
        // between tries. That is at most 101 fetches and about 20 seconds of waiting. result
        // always holds the last response, so a job still running after that fails on reading
        // Answer.
        for (int i = 0; (result = await user.GetAsync($"/project/ai-chat/executions/{executionId}/result")).StatusCode == HttpStatusCode.Accepted && i < 100; i++)
            await Task.Delay(200);

        // The stand-in answers only requests that carry its key, which the protected store kept for the profile.
        Assert.Contains("How many results failed?", (await result.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Answer").GetString());
    }

    [Fact]
    public async Task TheSetUpWizardRefusesAnExistingProfileIdTypedWithSpacesAndLeavesThatProfileAsItWas()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        // A random eight-character suffix keeps this profile id apart from those of other tests on
        // the shared server.
        string profileId = "kept-" + Guid.NewGuid().ToString("N")[..8];
        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/ai/profile", "/admin/ai/profile/save", new()
        {
            ["IsNew"] = "True", ["ProfileId"] = profileId, ["DisplayName"] = "First", ["ProviderKind"] = "OpenAiCompatible",
            ["DataZone"] = "OnPremises", ["OpenAiApiMode"] = "ChatCompletions", ["BaseUrl"] = provider.BaseUrl,
            ["ModelId"] = ProviderServer.ModelId, ["MaximumOutputTokens"] = "16000", ["SecretSourceKind"] = "None"
        });
        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);

        // The ProfileId is padded with a space on both sides. The test expects the wizard to
        // recognise it as the existing id anyway and refuse it, rather than save a second profile.
        var again = await WebServerFixture.PostFormAsync(admin, "/admin/ai/setup?providerKind=OpenAiCompatible", "/admin/ai/setup", new()
        {
            ["TemplateKey"] = "builtin:openai-compatible", ["ProviderKind"] = "OpenAiCompatible", ["ProfileId"] = " " + profileId + " ",
            ["ConnectionId"] = profileId, ["DisplayName"] = "Second", ["BaseUrl"] = provider.BaseUrl, ["ModelId"] = ProviderServer.ModelId,
            ["DataZone"] = "OnPremises", ["OpenAiApiMode"] = "ChatCompletions", ["SecretSourceKind"] = "ProtectedLocal",
            ["SecretValue"] = "wizard-key", ["EnableAiFeatures"] = "true", ["ActivateProfile"] = "true"
        });

        // A status other than a redirect means the wizard did not save. The profile store,
        // resolved from the fixture's services and read without HTTP, must still hold the first
        // display name.
        Assert.NotEqual(HttpStatusCode.Redirect, again.StatusCode);
        var profile = await server.Services.GetRequiredService<IAiProfileStore>().GetAsync(profileId, CancellationToken.None);
        Assert.Equal("First", profile!.DisplayName);
    }

    [Fact]
    public async Task TheSetUpWizardGivesItsScriptTheTemplatesValuesAndTheProvidersModels()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        const string page = "/admin/ai/setup?providerKind=OpenAiCompatible";

        // The wizard page carries each template's values as data- attributes for its script. One
        // built-in template's display name and base URL are checked here.
        string wizard = await admin.GetStringAsync(page);
        Assert.Contains("data-display-name=\"Ollama\" data-base-url=\"http://localhost:11434/v1\"", wizard);
        // The selects name the API modes and the Entra identity in words.
        Assert.Contains(">Chat Completions API</option>", wizard);
        Assert.Contains(">Responses API</option>", wizard);
        Assert.Contains(">Microsoft Entra ID</option>", wizard);
        // The script's path is captured from its tag, and fetching it must succeed, so the page
        // does not point at a missing script.
        string script = Regex.Match(wizard, "<script src=\"(/js/ai-provider-setup.js)\"").Groups[1].Value;
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync(script)).StatusCode);

        // The script posts the form's fields with the egress consent, as here, and reads the models from the answer.
        var found = await WebServerFixture.PostFormAsync(admin, page, "/admin/ai/setup/discover", new()
        {
            ["TemplateKey"] = "builtin:openai-compatible", ["ProviderKind"] = "OpenAiCompatible", ["BaseUrl"] = provider.BaseUrl, ["DataZone"] = "OnPremises",
            ["OpenAiApiMode"] = "ChatCompletions", ["SecretSourceKind"] = "ProtectedLocal", ["SecretValue"] = "any-key", ["ExternalEgressConsent"] = "false"
        });
        // The discovery endpoint answers with JSON holding RecommendedModelId and a lower-case
        // "models" array. The properties are read exactly as the response names them, and both
        // must give the provider's model id.
        JsonElement models = await found.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(ProviderServer.ModelId, models.GetProperty("RecommendedModelId").GetString());
        Assert.Equal(ProviderServer.ModelId, models.GetProperty("models")[0].GetProperty("ModelId").GetString());
    }

    [Fact]
    public void ThePolicyRefusesAnExternalProviderWhileExternalEgressIsOff()
    {
        // The profile is enabled and lies in the ExternalEU zone.
        var profile = new AiProviderProfile
        {
            ProfileId = "external", ProviderKind = AiProviderKind.OpenAiCompatible, DataZone = AiDataZone.ExternalEU, IsEnabled = true,
            BaseUrl = "https://ai.example.invalid/v1", ModelId = "model"
        };
        var request = new AiExecutionRequestModel { ScenarioId = "project-ai-chat-v1" };
        // The scenario allows ExternalEU and AI is enabled, so the zone alone does not refuse the
        // request. Only ExternalEgressEnabled = false is left to do so, and the evaluator must
        // report ExternalEgressDenied.
        var scenario = new AiScenarioPolicy { ScenarioId = "project-ai-chat-v1", AllowedDataZones = [AiDataZone.ExternalEU] };
        var settings = new AiSettings { Enabled = true, ExternalEgressEnabled = false };

        // The evaluator is called directly, with a web caller context and an empty capabilities
        // model; no server or provider is involved.
        var decision = new AiPolicyEvaluator().Evaluate(settings, request, new AiRequestContext { CallerKind = AiCallerKind.Web }, scenario, profile, new AiProviderCapabilitiesModel());

        Assert.False(decision.IsAllowed);
        Assert.Equal(AiErrorCode.ExternalEgressDenied, decision.ErrorCode);
    }

    [Fact]
    public async Task AChatQuestionIsPlannedOverTheProjectAnsweredWithItsEvidenceAndListedInTheUsage()
    {
        string id = await server.CreateExampleProjectAsync("AiChat");
        using HttpClient admin = await SetUpProviderAsync(id, "project-ai-chat-v1");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);

        string token = Regex.Match(await user.GetStringAsync("/project/ai-chat"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        // SubmitChatAsync returns the status together with the parsed body, so the test can assert
        // Accepted and then hand the pair to ChatAnswerAsync.
        var submitted = await SubmitChatAsync(user, token, new { Message = "How often did the test results pass or fail?" });
        Assert.Equal(HttpStatusCode.Accepted, submitted.Status);
        string answer = (await ChatAnswerAsync(user, submitted)).GetProperty("Answer").GetString()!;
        Assert.Contains("How often did the test results pass or fail?", answer);
        // First the question is planned against the project's knowledge catalog, then answered.
        Assert.Contains(provider.ChatRequests, request => request.ToJsonString().Contains("allowed-catalog"));
        // The answer request carries the planned query's results: the example run's outcomes (two passed, one failed,
        // one partially passed) with their source; the stand-in's answer repeats them.
        Assert.Equal(1, Regex.Matches(answer, @": 2\. Quellen: \[test_result:collection\]").Count);
        Assert.Equal(2, Regex.Matches(answer, @": 1\. Quellen: \[test_result:collection\]").Count);
        // The admin's AI usage page lists the request, and its CSV and Excel exports hold it.
        string executionId = submitted.Body.GetProperty("ExecutionId").GetString()!;
        // The usage page renders one table row per execution, keyed by its data-execution
        // attribute.
        Assert.Contains($"<tr data-execution=\"{executionId}\">", await admin.GetStringAsync("/admin/ai/usage"));
        // In the CSV export the execution id must be followed directly by a semicolon, the column
        // separator.
        Assert.Contains(executionId + ";", await admin.GetStringAsync("/admin/ai/usage/export/csv"));
        // ClosedXML opens the downloaded workbook, and the execution id must appear in a used cell
        // of the first worksheet's first column.
        using var workbook = new ClosedXML.Excel.XLWorkbook(await admin.GetStreamAsync("/admin/ai/usage/export/xlsx"));
        Assert.Contains(workbook.Worksheet(1).Column(1).CellsUsed(), cell => cell.GetString() == executionId);
    }

    /// <summary>
    /// The body may be any object; JsonContent serializes it. The response is parsed as JSON
    /// whatever its status, so callers can read ExecutionId and Chat.ChatId from it.
    /// </summary>
    static async Task<(HttpStatusCode Status, JsonElement Body)> SubmitChatAsync(HttpClient user, string token, object body)
    {
        var submit = new HttpRequestMessage(HttpMethod.Post, "/project/ai-chat/submit") { Content = JsonContent.Create(body) };
        submit.Headers.Add("RequestVerificationToken", token);
        var submitted = await user.SendAsync(submit);
        return (submitted.StatusCode, await submitted.Content.ReadFromJsonAsync<JsonElement>());
    }

    /// <summary>
    /// Only the body's ExecutionId is used. The polling is the same as in the wizard test: up to
    /// 101 fetches, 200 ms apart, while the answer is 202 Accepted. It returns the last response's
    /// JSON.
    /// </summary>
    static async Task<JsonElement> ChatAnswerAsync(HttpClient user, (HttpStatusCode, JsonElement Body) submitted)
    {
        string executionId = submitted.Body.GetProperty("ExecutionId").GetString()!;
        HttpResponseMessage result;
        for (int i = 0; (result = await user.GetAsync($"/project/ai-chat/executions/{executionId}/result")).StatusCode == HttpStatusCode.Accepted && i < 100; i++)
            await Task.Delay(200);
        return await result.Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task AnAnswersSuggestedFollowUpQuestionIsAskedInTheSameChat()
    {
        string id = await server.CreateExampleProjectAsync("AiChatFollowUp");
        using HttpClient admin = await SetUpProviderAsync(id, "project-ai-chat-v1");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        string token = Regex.Match(await user.GetStringAsync("/project/ai-chat"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var submitted = await SubmitChatAsync(user, token, new { Message = "How often did the test results pass or fail?" });
        // The chat id from the first submit is needed both to read the chat's turns and to send
        // the follow-up into the same chat.
        string chatId = submitted.Body.GetProperty("Chat").GetProperty("ChatId").GetString()!;
        // The first answer must be complete before the turns are read, because the follow-ups come
        // from the answered turn's evidence.
        await ChatAnswerAsync(user, submitted);

        // The answered turn offers its follow-ups; the one that asks the provider (mode 3) is sent as a turn it originates.
        JsonElement turn = (await user.GetFromJsonAsync<JsonElement>("/project/ai-chat/chats/" + chatId)).GetProperty("Turns")[0];
        // Single throws unless exactly one suggested action has Mode 3, so the test also requires
        // exactly one such action.
        JsonElement followUp = turn.GetProperty("Evidence").GetProperty("SuggestedActions").EnumerateArray().Single(action => action.GetProperty("Mode").GetInt32() == 3);
        // The follow-up sends the same chat id, the parent turn id, OriginKind 3 and the action's
        // id, so the server can tie the new turn to the action that suggested it. The question
        // text is the action's "question" argument.
        var asked = await SubmitChatAsync(user, token, new
        {
            ChatId = chatId, Message = followUp.GetProperty("Arguments").GetProperty("question").GetString(),
            ParentTurnId = turn.GetProperty("TurnId").GetString(), OriginKind = 3, SuggestedActionId = followUp.GetProperty("ActionId").GetString()
        });
        Assert.Equal(HttpStatusCode.Accepted, asked.Status);
        // As in the first chat test, the provider's answer repeats the question, so the phrase
        // comes from the suggested follow-up question.
        Assert.Contains("Explain this distribution", (await ChatAnswerAsync(user, asked)).GetProperty("Answer").GetString());
    }

    [Fact]
    public async Task AnOnPremisesOnlyGuidelineIsLinkedUnderTheOnPremisesChatsAnswerAndOpensOnItsSourcePage()
    {
        string id = await server.CreateExampleProjectAsync("AiGuidelineSource");
        using HttpClient admin = await SetUpProviderAsync(id, "project-ai-chat-v1");
        using HttpClient user = await ProjectUserAsync(id);
        // The admin, made a project manager, writes a guideline for on-premises providers only.
        await user.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "ProjectManager", Role = "ProjectManager", IsActive = true });
        await user.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1 } });
        // The guideline applies only to the chat scenario and, through ProviderScope
        // OnPremisesOnly, only to on-premises providers. The profile set up above is in the
        // OnPremises zone.
        await WebServerFixture.PostFormAsync(user, "/project/settings/ai-knowledge-guidelines?createNew=true", "/project/settings/ai-knowledge-guidelines/save", new()
        {
            ["Title"] = "Failures", ["Content"] = "Name a failed result by its step.", ["ScenarioIds"] = "project-ai-chat-v1",
            ["Priority"] = "5", ["IsActive"] = "true", ["ProviderScope"] = "OnPremisesOnly"
        });

        // The question is asked on the chat page; the answer lists its sources, and the guideline's link is clicked.
        using var browser = await HeadlessBrowser.StartAsync();
        // The browser is signed in for this project and opens the chat page, so the real page
        // script submits the question and renders the answer.
        await browser.OpenSignedInAsync(server.BaseAddress, id, "/project/ai-chat");
        // arguments[0] is the callback the script reports its result through. The click function
        // checks every 200 ms, with no limit of its own, for a link in the answer's sources whose
        // text is exactly the guideline's title. It then reports the link's href and clicks it.
        await browser.RunAsync("""
            const done = arguments[0];
            document.getElementById('ProjectAiChatMessageInput').value = 'How often did the test results pass or fail?';
            document.getElementById('ProjectAiChatSubmitButton').click();
            const click = () => {
                const link = [...document.querySelectorAll('.project-ai-chat__sources a')].find(item => item.textContent === 'Failures');
                if (!link) return setTimeout(click, 200);
                done(link.href);
                link.click();
            };
            click();
            """);
        // The second script waits until the browser has navigated to a guideline source page, then
        // returns the page's visible text.
        string page = (await browser.RunAsync("""
            const done = arguments[0];
            const read = () => location.pathname.includes('/ai-knowledge-guidelines/source/') ? done(document.body.innerText) : setTimeout(read, 100);
            read();
            """)).GetString()!;
        Assert.Contains("Name a failed result by its step.", page);
        // The source page lists the on-premises-only field with Yes beside it. innerText separates
        // adjacent table cells with a tab, so label and value appear joined by a tab.
        Assert.Contains(ProjectAiKnowledgeGuidelineLocalization.OnPremisesOnly + "\t" + GlobalRes.Yes, page);
    }

    [Fact]
    public void AnOnPremisesOnlyGuidelineIsResolvedForTheOnPremisesZoneAndKeptFromAnExternalOne()
    {
        // The candidate is active, has no validity bounds, applies to the chat scenario and is
        // marked OnPremisesOnly.
        var guideline = new AiKnowledgeGuidelineCandidate(Guid.NewGuid(), AiKnowledgeGuidelineResolutionScope.Project, 1, "Failures",
            "Name a failed result by its step.", 5, true, null, null, ["project-ai-chat-v1"], OnPremisesOnly: true, DateTime.UtcNow);
        var resolver = new AiKnowledgeGuidelineResolver();

        // For the OnPremises zone the guideline is kept, and exactly one is returned.
        Assert.Single(resolver.Resolve([guideline], "project-ai-chat-v1", AiDataZone.OnPremises, DateTime.UtcNow).Guidelines);
        // For ExternalEU the guideline is dropped, and ExcludedByDataZoneCount records it as one
        // exclusion. So an empty list here comes from the zone rule, not from having no
        // guidelines.
        var external = resolver.Resolve([guideline], "project-ai-chat-v1", AiDataZone.ExternalEU, DateTime.UtcNow);
        Assert.Empty(external.Guidelines);
        Assert.Equal(1, external.ExcludedByDataZoneCount);
    }

    [Fact]
    public void AGuidelineAddedToARequirementReviewStartsItsTextOnTheLineAfterItsHeader()
    {
        var guideline = new AiKnowledgeGuidelineCandidate(Guid.NewGuid(), AiKnowledgeGuidelineResolutionScope.Project, 1, "Failures",
            "Name a failed result by its step.", 5, true, null, null, ["review/requirements-v1"], OnPremisesOnly: false, DateTime.UtcNow);
        // The guideline is resolved for the requirement review scenario and the OnPremises zone,
        // then added to a review input that starts with no sources.
        var resolution = new AiKnowledgeGuidelineResolver().Resolve([guideline], "review/requirements-v1", AiDataZone.OnPremises, DateTime.UtcNow);

        var input = AiKnowledgeGuidelineInputAugmenter.Add(new RequirementReviewInput
        {
            ProjectReference = "project", RequirementReference = "requirement", ObjectVersion = "1", Title = "Password reset",
            PrimarySourceId = "requirement", Sources = []
        }, resolution);

        // The added source has kind knowledge_guideline. Splitting on '\n' must give exactly two
        // lines: a header line, then the guideline text. So there is one newline after the header
        // and none after the text.
        string[] lines = input.Sources.Single(source => source.SourceKind == "knowledge_guideline").Content.Split('\n');
        Assert.Equal(2, lines.Length);
        Assert.Equal("Name a failed result by its step.", lines[1]);
    }

    [Fact]
    public async Task AnInactiveGuidelineIsNotMarkedAsConflictingWithActiveOnesOfTheSameTitle()
    {
        var service = server.Services.GetRequiredService<AiKnowledgeGuidelineAdminService>();
        // A random suffix makes the title unique, so only this test's guidelines are compared and
        // cleaned up on the shared server.
        string title = "Clash " + Guid.NewGuid().ToString("N")[..8];
        var saved = new List<AiKnowledgeGuidelineAdminMutationResult>();
        // Two active guidelines and one inactive one are saved with the same title, validity
        // window, scope and scenario. The only difference between them is IsActive.
        foreach (bool active in new[] { true, true, false })
            saved.Add(await service.SaveAsync(new AdminAiKnowledgeGuidelineSaveRequest
            {
                Title = title, Content = "Name a failed result by its step.", IsActive = active,
                ValidFromUtc = new DateTime(2000, 1, 1), ValidUntilUtc = new DateTime(2000, 1, 2),
                ProviderScope = AiKnowledgeGuidelineProviderScope.ApprovedProfiles, ScenarioIds = ["review/requirements-v1"]
            }, "admin", CancellationToken.None));
        try
        {
            // result.Code is passed as the failure message, so a refused save shows its code.
            Assert.All(saved, result => Assert.True(result.IsSuccess, result.Code));
            // The model is built with the inactive guideline, the third one saved, open in the
            // editor.
            var model = await service.CreateModelAsync(saved[2].Id, false, CancellationToken.None);

            // Matching the sequence assumes the list shows the guidelines in their save order. The
            // two active ones conflict with each other; the inactive one is not flagged.
            Assert.Equal([true, true, false], model.Guidelines.Where(item => item.Title == title).Select(item => item.HasConflict));
            Assert.False(model.Editor!.HasConflict);
        }
        finally
        {
            // Cleanup runs whether or not the assertions pass. It deletes every guideline with
            // this title and passes each one's current Revision.
            foreach (var item in (await service.CreateModelAsync(null, false, CancellationToken.None)).Guidelines.Where(item => item.Title == title))
                await service.DeleteAsync(item.Id, item.Revision, "admin", CancellationToken.None);
        }
    }

    [Fact]
    public async Task TestCasesGeneratedFromARequirementAreStoredOnTheProject()
    {
        string id = await server.CreateExampleProjectAsync("AiTestGeneration");
        // The requirement is written into the project's folder under server.Projects, and its
        // returned id is used in every later request.
        int requirementId = server.AddRequirement(Path.Combine(server.Projects.FullName, "AiTestGeneration"), "Password reset",
            "<p>A user who forgot the password receives a reset link by e-mail that is valid for one hour.</p>");
        using HttpClient admin = await SetUpProviderAsync(id, "generate/tests-from-requirement-v1");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        string token = Regex.Match(await user.GetStringAsync("/project/ai-chat"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        // Setting the token as a default header makes every later request from this client carry
        // it.
        user.DefaultRequestHeaders.Add("RequestVerificationToken", token);

        // A fresh ClientRequestId is sent for each run, and three candidates are requested.
        var submitted = await user.PostAsJsonAsync("/project/requirements/ai-test-generation",
            new { RequirementId = requirementId, ClientRequestId = Guid.NewGuid(), RequestedCandidateCount = 3 });
        Assert.Equal(HttpStatusCode.Accepted, submitted.StatusCode);
        string executionId = (await submitted.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ExecutionId").GetString()!;
        JsonElement status;
        // The status is fetched again while CanCancel is true, at most 101 times and 200 ms apart.
        // status keeps the last answer, which holds the candidates.
        for (int i = 0; (status = await user.GetFromJsonAsync<JsonElement>($"/project/requirements/ai-test-generation/{executionId}?requirementId={requirementId}")).GetProperty("CanCancel").GetBoolean() && i < 100; i++)
            await Task.Delay(200);
        var candidates = status.GetProperty("Candidates").EnumerateArray().ToArray();
        Assert.Equal(3, candidates.Length);
        // The first target test unit offered for the requirement receives the new test cases.
        int unitId = (await user.GetFromJsonAsync<JsonElement>($"/project/requirements/ai-test-generation/targets?requirementId={requirementId}"))[0].GetProperty("TestUnitId").GetInt32();

        // Only the first two of the three candidates are chosen, each with its own title,
        // description, preconditions and steps. ReviewFingerprint starts as null.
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
        // The with expression copies the anonymous object and replaces only ReviewFingerprint with
        // the value the review returned. Two candidates were chosen, so two test cases are
        // expected.
        var committed = await user.PostAsJsonAsync($"/project/requirements/ai-test-generation/{executionId}/commit",
            chosen with { ReviewFingerprint = reviewed.GetProperty("ReviewFingerprint").GetString() });
        JsonElement result = await committed.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(2, result.GetProperty("CreatedCount").GetInt32());
        // The first created item's DetailsUrl opens the new test case's page, which must show the
        // requirement's title.
        string testCase = await user.GetStringAsync(result.GetProperty("Items")[0].GetProperty("DetailsUrl").GetString());
        Assert.Contains("Password reset", testCase);
    }

    /// <summary>A signed-in project user whose requests carry the page's antiforgery token.</summary>
    async Task<HttpClient> ProjectUserAsync(string projectId)
    {
        // The caller owns the returned client and disposes it.
        HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, projectId);
        string token = Regex.Match(await user.GetStringAsync("/project/ai-chat"), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        user.DefaultRequestHeaders.Add("RequestVerificationToken", token);
        return user;
    }

    /// <summary>Submits an AI job of an item's page and polls it until it is done.</summary>
    static async Task<JsonElement> RunAsync(HttpClient user, string path, string idName, int id)
    {
        // The job body holds the item's id under idName, plus a fresh ClientRequestId.
        var submitted = await user.PostAsJsonAsync(path, new Dictionary<string, object> { [idName] = id, ["ClientRequestId"] = Guid.NewGuid() });
        Assert.Equal(HttpStatusCode.Accepted, submitted.StatusCode);
        string executionId = (await submitted.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("ExecutionId").GetString()!;
        JsonElement status;
        // The status query uses idName with its first letter lowercased. For example,
        // "RequirementId" with id 7 gives "?requirementId=7" after the path and execution id.
        // Polling stops once CanCancel is false, or after 101 fetches, and returns the last
        // status.
        for (int i = 0; (status = await user.GetFromJsonAsync<JsonElement>($"{path}/{executionId}?{char.ToLowerInvariant(idName[0])}{idName[1..]}={id}")).GetProperty("CanCancel").GetBoolean() && i < 100; i++)
            await Task.Delay(200);
        return status;
    }

    [Fact]
    public async Task ARequirementReviewIsAnsweredWithFindingsThatTakeFeedback()
    {
        string id = await server.CreateExampleProjectAsync("AiRequirementReview");
        int requirementId = server.AddRequirement(Path.Combine(server.Projects.FullName, "AiRequirementReview"), "Session timeout",
            "<p>An idle session ends after a while.</p>");
        // The review asks for a plain JSON object (no schema the stand-in could fill), so the model's answer is recorded here.
        using var model = new RecordedModel($$"""
            {"contractVersion":"requirement-review/v1","summary":"The idle time is not quantified.","findings":[{"findingId":"f-1",
            "category":"acceptanceCriteria","severity":"high","location":"Description","fact":"The session ends after a while.",
            "interpretation":"The idle time cannot be tested.","recommendation":"Name the idle time.","suggestedChange":"An idle session ends after 15 minutes.",
            "confidence":0.9,"sourceIds":["requirement:{{requirementId}}"],"requiresHumanDecision":true}]}
            """);
        using HttpClient admin = await SetUpProviderAtAsync(model.BaseUrl, id, "review/requirements-v1");
        using HttpClient user = await ProjectUserAsync(id);
        // The requirement's page must offer the review.
        Assert.Contains("requirement-ai-review", await user.GetStringAsync($"/project/requirements/chapter/{requirementId}"));

        JsonElement review = await RunAsync(user, "/project/requirements/ai-review", "RequirementId", requirementId);
        Assert.Equal("Succeeded", review.GetProperty("Status").GetString());
        Assert.Equal("The session ends after a while.", review.GetProperty("Findings")[0].GetProperty("Fact").GetString());
        // Single requires exactly one recorded chat request. RecordedModel leaves out requests
        // containing "Reply with OK", so this is the review request, and it must carry the
        // requirement's title.
        Assert.Contains("Session timeout", model.Requests.Single());
        // Feedback names finding "f-1" from the recorded answer and uses a new FeedbackId. The
        // response returns the decision as the lower-case code "accepted".
        var answered = await user.PostAsJsonAsync($"/project/requirements/ai-review/{review.GetProperty("ExecutionId")}/feedback",
            new { RequirementId = requirementId, FeedbackId = Guid.NewGuid(), FindingId = "f-1", Decision = "Accepted" });
        Assert.Equal("accepted", (await answered.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Feedback")[0].GetProperty("DecisionCode").GetString());
    }

    [Fact]
    public async Task ATestCaseReviewIsAnsweredWithFindings()
    {
        string id = await server.CreateExampleProjectAsync("AiTestCaseReview");
        // WithProject runs the lambda on the loaded project; the first test case of the flattened
        // list is reviewed.
        int testCaseId = server.WithProject(id, project => project.TestCaseManager.GetAllTestCasesDeepFlat()[0].ID);
        using HttpClient admin = await SetUpProviderAsync(id, "review/tests-v1");
        using HttpClient user = await ProjectUserAsync(id);
        Assert.Contains("test-case-ai-review", await user.GetStringAsync($"/project/test-library/case/{testCaseId}"));

        JsonElement review = await RunAsync(user, "/project/test-library/case/ai-review", "TestCaseId", testCaseId);
        Assert.Equal("Succeeded", review.GetProperty("Status").GetString());
        Assert.NotEmpty(review.GetProperty("Findings").EnumerateArray());
        // The latest-review endpoint must return the execution just run.
        Assert.Equal(review.GetProperty("ExecutionId").GetString(),
            (await user.GetFromJsonAsync<JsonElement>($"/project/test-library/case/ai-review/latest?testCaseId={testCaseId}")).GetProperty("ExecutionId").GetString());
    }

    [Fact]
    public async Task ATestDesignProducesDataSetsThatAreEditedAndExported()
    {
        string id = await server.CreateExampleProjectAsync("AiTestDesign");
        int testCaseId = server.WithProject(id, project => project.TestCaseManager.GetAllTestCasesDeepFlat()[0].ID);
        // The design's data must hold together (values in their classes, bounds), which only a model answer does: recorded here.
        string source = $"\"sourceIds\":[\"test-case:{testCaseId}\"]";
        using var model = new RecordedModel($$"""
            {"contractVersion":"test-design-data/v1","summary":"Age limits.","techniques":["boundaryValue"],"requiresHumanDecision":true,
            "variables":[{"variableId":"age","name":"Age","description":"The user's age","dataType":"integer","constraints":{"minimum":"18","maximum":"65",
            "minimumInclusive":true,"maximumInclusive":true,"minimumLength":null,"maximumLength":null,"allowedValues":[]},{{source}}}],
            "equivalenceClasses":[{"classId":"adult","variableId":"age","kind":"valid","label":"18 to 65","rationale":"Allowed","representativeValues":["18","65"],{{source}}},
            {"classId":"minor","variableId":"age","kind":"invalid","label":"Below 18","rationale":"Too young","representativeValues":["17"],{{source}}}],
            "dataSets":[{"dataSetId":"lowest","expectedValidity":"valid","techniques":["boundaryValue"],"rationale":"Lower bound","values":[{"variableId":"age","classId":"adult","value":"18"}],{{source}}},
            {"dataSetId":"too-young","expectedValidity":"invalid","techniques":["boundaryValue"],"rationale":"Below the bound","values":[{"variableId":"age","classId":"minor","value":"17"}],{{source}}}]}
            """);
        using HttpClient admin = await SetUpProviderAtAsync(model.BaseUrl, id, "design/test-data-v1");
        using HttpClient user = await ProjectUserAsync(id);
        Assert.Contains("test-case-ai-design", await user.GetStringAsync($"/project/test-library/case/{testCaseId}"));

        JsonElement design = await RunAsync(user, "/project/test-library/case/test-design", "TestCaseId", testCaseId);
        // The design keeps the answer's two data sets in the order the answer gives them.
        Assert.Equal(["lowest", "too-young"], design.GetProperty("DataSets").EnumerateArray().Select(item => item.GetProperty("DataSetId").GetString()));
        // The lower bound's data set, its value edited to the next one up, is checked again and exported.
        var exported = await user.PostAsJsonAsync($"/project/test-library/case/test-design/{design.GetProperty("ExecutionId")}/export/Csv", new
        {
            TestCaseId = testCaseId,
            DataSets = new[] { new { DataSetId = "lowest", ExpectedValidity = "valid", Values = new[] { new { VariableId = "age", ClassId = "adult", Value = "19" } } } }
        });
        string csv = await exported.Content.ReadAsStringAsync();
        Assert.Contains("19", csv);
        Assert.DoesNotContain("too-young", csv);
        // A value outside its class fails the same checks as the model's answer and is refused.
        var outside = await user.PostAsJsonAsync($"/project/test-library/case/test-design/{design.GetProperty("ExecutionId")}/export/Csv", new
        {
            TestCaseId = testCaseId,
            DataSets = new[] { new { DataSetId = "lowest", ExpectedValidity = "valid", Values = new[] { new { VariableId = "age", ClassId = "adult", Value = "3" } } } }
        });
        Assert.Equal(HttpStatusCode.BadRequest, outside.StatusCode);
    }

    /// <summary>An OpenAI-compatible endpoint that answers every chat request with one recorded model answer.</summary>
    sealed class RecordedModel : IDisposable
    {
        /// <summary>
        /// The listener serves the port picked in the constructor until Dispose closes it.
        /// </summary>
        readonly HttpListener listener = new();
        readonly string answer;

        /// <summary>
        /// A free port is found by binding a TcpListener to port 0 on loopback, reading the port it
        /// was given and stopping it. HttpListener then takes that port with a prefix ending in
        /// '/', which HttpListener requires.
        /// </summary>
        public RecordedModel(string answer)
        {
            this.answer = answer;
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/v1";
            probe.Stop();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            // The serving loop runs in the background; the constructor does not wait for it.
            _ = Task.Run(ServeAsync);
        }

        public string BaseUrl { get; }
        public List<string> Requests { get; } = [];

        async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                // Requests are handled one at a time; each one's body is read in full before
                // answering.
                var context = await listener.GetContextAsync();
                string request = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                bool chat = context.Request.Url!.AbsolutePath.EndsWith("/chat/completions");
                // Chat requests containing "Reply with OK" are neither recorded nor given the
                // recorded answer, so Requests holds only job requests. The lock guards the list,
                // because this loop runs on a different thread from the test.
                if (chat && !request.Contains("Reply with OK")) lock (Requests) Requests.Add(request);
                string content = chat && !request.Contains("Reply with OK") ? answer : "OK";
                // Chat requests get a chat completion with one assistant choice whose content is
                // the recorded answer, or "OK". Requests to any other path get a model list with
                // one entry, the provider's model id.
                byte[] body = JsonSerializer.SerializeToUtf8Bytes(chat
                    ? new { id = "recorded", @object = "chat.completion", model = ProviderServer.ModelId, choices = new[] { new { index = 0, message = new { role = "assistant", content }, finish_reason = "stop" } } }
                    : (object)new { @object = "list", data = new[] { new { id = ProviderServer.ModelId, @object = "model" } } });
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing the listener stops it and ends the pending GetContextAsync in ServeAsync, so the
        /// serving loop ends.
        /// </summary>
        public void Dispose() => listener.Close();
    }
}
