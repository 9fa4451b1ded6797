/*
 * Runs the OpenAI-compatible provider adapter and the model discovery client against a local
 * ProviderServer that requires the key "test-key". xUnit creates a new instance of the class for
 * each test, so each test gets its own server, and Dispose stops it. Profile builds a resolved,
 * enabled profile pointing at that server, and Ask builds a one-message user chat. The tests cover
 * plain chat execution and requirement test generation through the request factory, mapper,
 * adapter and parser. They also cover a probe with a wrong key, the refusal of plain http to
 * another host in the Global zone, and model discovery.
 */
using OpenAiCompatibleServer;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.TestCaseGeneration;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenAICompatible;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;
using Xunit;

namespace SybeNix.Tests.WebAi;

public sealed class OpenAiCompatibleProviderAdapterTests : IDisposable
{
    /// <summary>
    /// Because the server is new for each test, ChatRequests holds only the requests made by the
    /// current test.
    /// </summary>
    private readonly ProviderServer _server = new(apiKey: "test-key");

    public void Dispose() => _server.Dispose();

    /// <summary>
    /// Returns a new, unconfigured HttpClient for any name, so the adapter talks straight to the
    /// URL in the profile.
    /// </summary>
    private sealed class Clients : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new();
    }

    /// <summary>
    /// With no arguments, the profile targets the test server in the Local zone with the key the
    /// server accepts. Each test overrides only what it checks.
    /// </summary>
    private AiResolvedProfile Profile(string? baseUrl = null, AiDataZone zone = AiDataZone.Local, string secret = "test-key") => new()
    {
        ConfigurationVersion = "1",
        Secret = secret,
        Profile = new AiProviderProfile
        {
            ProfileId = "local",
            ProviderKind = AiProviderKind.OpenAiCompatible,
            DataZone = zone,
            IsEnabled = true,
            BaseUrl = baseUrl ?? _server.BaseUrl,
            ModelId = ProviderServer.ModelId
        }
    };

    /// <summary>
    /// MaxOutputTokens is 64 and Temperature is 0. The first test checks that the 64 reaches the
    /// server as max_tokens.
    /// </summary>
    private static AiProviderRequest Ask(string text) => new()
    {
        Request = new AiExecutionRequestModel { ModelParameters = new AiModelParametersModel { MaxOutputTokens = 64, Temperature = 0 } },
        Messages = [new AiProviderMessage { Role = AiMessageRole.User, ContentParts = [new AiProviderContentPart { Kind = AiContentPartKind.Text, Text = text }] }]
    };

    [Fact]
    public async Task ExecuteSendsTheChatToChatCompletionsAndReadsAnswerAndUsage()
    {
        // The request goes through the adapter as a single chat completion, and the answer, finish
        // reason, model and usage are read from it.
        var result = await new OpenAiCompatibleProviderAdapter(new Clients()).ExecuteAsync(Ask("Which tests failed?"), Profile(), CancellationToken.None);

        // Assert.Single also checks that the answer arrives as exactly one output part, which must
        // repeat the question after a fixed prefix.
        Assert.Equal("Stand-in answer: Which tests failed?", Assert.Single(result.OutputParts).Text);
        Assert.Equal(AiFinishReason.Stop, result.FinishReason);
        Assert.Equal(ProviderServer.ModelId, result.EffectiveModelId);
        Assert.True(result.Usage.TotalTokens > 0);
        // The server records each chat request body as JSON, and Single checks that exactly one
        // was sent.
        Assert.Equal(64, _server.ChatRequests.Single()["max_tokens"]!.GetValue<int>());
    }

    [Fact]
    public async Task RequirementTestGenerationGetsTheRequestedCandidatesCitingTheRequirement()
    {
        // The same reference is used as the requirement, the primary source and the only allowed
        // citation, so every candidate can cite only this one source.
        const string requirement = "requirement:42";
        var input = new RequirementTestGenerationInput
        {
            ProjectReference = "project:alpha", RequirementReference = requirement, ObjectVersion = "3", PrimarySourceId = requirement,
            Title = "Three wrong passwords lock the account", RequestedCandidateCount = 3, OutputLanguage = "en",
            Sources = [new RequirementTestGenerationSource { SourceId = requirement, DisplayName = "REQ-42", SourceKind = "requirement", ProjectReference = "project:alpha",
                ObjectReference = requirement, Content = "After three wrong passwords the account is locked for 15 minutes." }]
        };
        var request = new RequirementTestGenerationRequestFactory().Create(input, "generation-1", "generation-1");

        var result = await new OpenAiCompatibleProviderAdapter(new Clients()).ExecuteAsync(AiProviderRequestMapper.From(request), Profile(), CancellationToken.None);
        // The answer must be a single JSON part. The parser gets the set of source ids that may be
        // cited and the primary one.
        var parsed = new RequirementTestGenerationResponseParser().Parse(Assert.Single(result.OutputParts).Json!, new HashSet<string> { requirement }, requirement);

        Assert.Equal(3, parsed.Candidates.Count);
        // Every candidate's title must contain the requirement title.
        Assert.All(parsed.Candidates, candidate => Assert.Contains(input.Title, candidate.Title));
    }

    [Fact]
    public async Task ProbeWithARejectedKeyFailsWithoutThrowing()
    {
        // A rejected key comes back as a failed probe result, not as an exception, and no chat
        // completion reaches the server.
        var probe = await new OpenAiCompatibleProviderAdapter(new Clients()).ProbeAsync(Profile(secret: "wrong"), CancellationToken.None);

        Assert.False(probe.IsSuccess);
        Assert.Empty(_server.ChatRequests);
    }

    [Fact]
    public async Task PlainHttpToAnotherHostIsRefusedForAnExternalZone()
    {
        // Unlike the probe, this case throws. A plain http address on another host in the Global
        // zone is refused with ProviderContractInvalid.
        var error = await Assert.ThrowsAsync<AiProviderException>(() =>
            new OpenAiCompatibleProviderAdapter(new Clients()).ExecuteAsync(Ask("x"), Profile("http://ai.example.invalid/v1", AiDataZone.Global), CancellationToken.None));

        Assert.Equal(AiErrorCode.ProviderContractInvalid, error.ErrorCode);
    }

    [Fact]
    public async Task DiscoveryListsTheModelsOfTheEndpoint()
    {
        // Discovery reads the models of the endpoint with the same key. A Manual selection
        // strategy is used.
        var result = await new AiProviderDiscoveryClient(new Clients(), null!).DiscoverAsync(new AiProviderDiscoveryRequest
        {
            ProviderKind = AiProviderKind.OpenAiCompatible,
            DataZone = AiDataZone.Local,
            BaseUrl = _server.BaseUrl,
            SecretValue = "test-key",
            SelectionStrategy = AiModelSelectionStrategy.Manual
        }, CancellationToken.None);

        // The model the server offers comes back as the recommended model.
        Assert.Equal(ProviderServer.ModelId, result.RecommendedModelId);
    }
}
