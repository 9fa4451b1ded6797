using SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Url;
using SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Ping;
using SybeNix.RuntimeFrontend.BackendCommunication;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The Windows client's backend, called through 016's own caller as the desktop calls it.
/// </summary>
[Collection("WebServer")]
public sealed class WindowsClientServiceTests(WebServerFixture server)
{
    ServerBackendWebApiCallerCore Caller => new(new ServerBackendWebApiCallerInformation { Url = server.BaseAddress.ToString() });

    [Fact]
    public async Task ProjectUserLogsInThenGetsTheMainTreeStateAndAWrongPasswordIsRefused()
    {
        var (projectId, folderPath) = await server.CreateUpgradedProjectAsync("Desktop");

        UserLogInResultModel refused = Caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(LogIn(projectId, "not the password"), "LogIn");
        Assert.False(refused.LogInSuccess);
        Assert.False(string.IsNullOrEmpty(refused.AdditionalRemarks));

        UserLogInResultModel loggedIn = Caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(LogIn(projectId, ""), "LogIn");
        Assert.True(loggedIn.LogInSuccess);
        Assert.Equal("admin", loggedIn.ProjectUserSamName);
        Assert.True(loggedIn.ProjectUserID > 0);
        Assert.False(string.IsNullOrEmpty(loggedIn.SessionID));

        // The tree state comes by BSON for the project's folder, as the desktop's main tree asks.
        MainTreeStateCalculationResultModel state = Caller.PostBson<MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, SessionID = loggedIn.SessionID, ProjectUnique = projectId,
            ProjectUserID = loggedIn.ProjectUserID, ClientProjectLocalFolderPath = folderPath, NodeItemID = 1, NodeItemTableName = "TestRuns"
        }, "CalculateMainTreeState");
        Assert.True(state.IsSuccess);
        Assert.Equal(loggedIn.SessionID, state.SessionID);

        var unknownFolder = Assert.Throws<Exception>(() => Caller.PostBson<MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, ClientProjectLocalFolderPath = Path.Combine(folderPath, "missing"), NodeItemID = 1, NodeItemTableName = "TestRuns"
        }, "CalculateMainTreeState"));
        Assert.Contains("missing", unknownFolder.Message);
    }

    [Fact]
    public async Task AGeneratedRedirectLinkOpensAPageThatHandsTheLinkToTheDesktopClient()
    {
        const string link = "garravio://p/8d3c/testcase/12";
        GarravioRedirectResultModel result = Caller.PostJson<GarravioRedirectInfoModel, GarravioRedirectResultModel>(
            new() { ApiKey = WebServerFixture.ServiceApiKey, GarravioLink = link }, "GenerateGarravioRedirectLink");

        using HttpClient client = server.CreateClient();
        string page = await client.GetStringAsync(result.RedirectLink);
        Assert.Contains($"href=\"{link}\"", page);
    }

    [Fact]
    public void ACallWithAnotherApiKeyIsRefused()
    {
        var refused = Assert.Throws<Exception>(() => Caller.PostJson<PingInfoModel, PingResultModel>(new() { ApiKey = "another key", Action = "KeepAlive" }, "Ping"));
        Assert.Equal(SybeNix.WebMvcApplication.Localization.GlobalRes.ApiKeyWrong, refused.Message);
        // The refusal tells nothing of the server's code.
        Assert.Null(refused.Data["Stack trace"]);
    }

    [Fact]
    public void AFailedMailSendTellsTheCallerWhy()
    {
        // The service answers a failed send with its reason as the problem's detail, which the desktop's error window shows.
        var failed = Assert.ThrowsAny<Exception>(() => Caller.PostJson<EMailSendInfoModel, EMailSendResultModel>(
            new() { ApiKey = "another key", ReceiverEMailAddresses = ["someone@example.test"] }, "SendEMail"));
        Assert.Equal(SybeNix.WebMvcApplication.Localization.GlobalRes.ApiKeyWrong, SybeNix.Runtime.Code.Helper.ExceptionHelper.GetTextWithReplacedDataValues(failed));
    }

    static UserLogInInfoModel LogIn(string projectId, string password) => new()
    {
        ApiKey = WebServerFixture.ServiceApiKey, ProjectUnique = projectId, UserName = "admin", Password = password,
        ClientUserUnique = "tester@WORKGROUP", ClientMachineUnique = "machine-1"
    };
}
