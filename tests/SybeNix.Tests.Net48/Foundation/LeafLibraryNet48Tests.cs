using SybeNix.AppVersion;
using SybeNix.BackendRuntime;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.RuntimeClientServerShared.Helpers;
using Xunit;

namespace SybeNix.Tests.Net48.Foundation;

public class LeafLibraryNet48Tests
{
    [Fact]
    public void AppVersionInfo_names_the_product_under_mono()
    {
        Assert.Equal("SybeNix Management 1", AppVersionInfo.AppName);
    }

    [Fact]
    public void AiContractJson_round_trips_an_embedding_request_under_mono()
    {
        var request = new AiEmbeddingRequestModel
        {
            ScenarioId = "knowledge",
            IdempotencyKey = "k1",
            Inputs = { new AiEmbeddingInputModel { SourceId = "tc:1", Text = "Anmeldung", Sensitivity = AiSensitivity.Public } }
        };

        var back = AiContractJson.Deserialize<AiEmbeddingRequestModel>(AiContractJson.Serialize(request));

        Assert.Equal("tc:1", back.Inputs[0].SourceId);
        Assert.Equal(AiSensitivity.Public, back.Inputs[0].Sensitivity);
        Assert.Equal(AiContractConstants.EmbeddingContractVersion, back.ContractVersion);
        Assert.ThrowsAny<System.Text.Json.JsonException>(() => AiContractJson.Deserialize<AiEmbeddingRequestModel>("{\"scenarioId\":\"a\",\"scenarioId\":\"a\"}"));
    }

    [Fact]
    public void DateTimeHelper_and_preview_texts_work_under_mono()
    {
        Assert.Equal("1 Jahr, 1 Monat", DateTimeHelper.FormatTimeSpan(new TimeSpan(400, 5, 0, 0)));
        Assert.False(string.IsNullOrEmpty(DesktopPreviewText.Get("Unavailable")));
    }
}
