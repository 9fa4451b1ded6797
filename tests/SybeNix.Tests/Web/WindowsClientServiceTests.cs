/*
 * Tests of the backend the desktop client calls, sending its models through
 * ServerBackendWebApiCallerCore against the shared in-process server. Every call carries an API
 * key, and the fixture's ServiceApiKey is the one the server accepts. Project calls first LogIn as
 * the project's "admin" with an empty password and then pass on the SessionID and ProjectUserID
 * returned. When the service refuses a call, the caller throws, and the tests compare the
 * exception's message with the localized resource texts. DesktopView and GenericAction wrap that
 * sign-in-then-call order; some tests also read or change a project directly through the fixture's
 * WithProject.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Url;
using SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Ping;
using SybeNix.RuntimeFrontend.BackendCommunication;
using SybeNix.WebMvcApplication.Localization;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The Windows client's backend, called through SybeNix.RuntimeFrontend's own caller as the desktop calls it.
/// </summary>
[Collection("WebServer")]
public sealed class WindowsClientServiceTests(WebServerFixture server)
{
    /// <summary>
    /// A new caller for each use, pointed at the server's plain HTTP address.
    /// </summary>
    ServerBackendWebApiCallerCore Caller => new(new ServerBackendWebApiCallerInformation { Url = server.BaseAddress.ToString() });

    [Fact]
    public async Task ProjectUserLogsInThenGetsTheMainTreeStateAndAWrongPasswordIsRefused()
    {
        // The folder path is kept because the tree state call names the project by its local
        // folder.
        var (projectId, folderPath) = await server.CreateUpgradedProjectAsync("Desktop");

        // A wrong password does not throw: the answer has LogInSuccess false and gives its reason
        // in AdditionalRemarks.
        UserLogInResultModel refused = Caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(LogIn(projectId, "not the password"), "LogIn");
        Assert.False(refused.LogInSuccess);
        Assert.False(string.IsNullOrEmpty(refused.AdditionalRemarks));

        // The empty password matches the "admin" user of a new project.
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
        // The tree state answer carries the session it was asked with.
        Assert.Equal(loggedIn.SessionID, state.SessionID);

        // No session and a folder that does not exist: the service refuses, the caller throws, and
        // the message names the folder, which is why it contains "missing".
        var unknownFolder = Assert.Throws<Exception>(() => Caller.PostBson<MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, ClientProjectLocalFolderPath = Path.Combine(folderPath, "missing"), NodeItemID = 1, NodeItemTableName = "TestRuns"
        }, "CalculateMainTreeState"));
        Assert.Contains("missing", unknownFolder.Message);
    }

    [Fact]
    public async Task AGeneratedRedirectLinkOpensAPageThatHandsTheLinkToTheDesktopClient()
    {
        // A fixed link; the test only checks that it comes back unchanged in the served page.
        const string link = "garravio://p/8d3c/testcase/12";
        GarravioRedirectResultModel result = Caller.PostJson<GarravioRedirectInfoModel, GarravioRedirectResultModel>(
            new() { ApiKey = WebServerFixture.ServiceApiKey, GarravioLink = link }, "GenerateGarravioRedirectLink");

        using HttpClient client = server.CreateClient();
        // A plain client with no sign-in reads the page, so the redirect page needs no session.
        string page = await client.GetStringAsync(result.RedirectLink);
        // The page hands the link on as an href, exactly as it was sent.
        Assert.Contains($"href=\"{link}\"", page);
    }

    [Fact]
    public void ACallWithAnotherApiKeyIsRefused()
    {
        // Throws checks the exact type, so the caller must raise a plain Exception carrying the
        // localized ApiKeyWrong text.
        var refused = Assert.Throws<Exception>(() => Caller.PostJson<PingInfoModel, PingResultModel>(new() { ApiKey = "another key", Action = "KeepAlive" }, "Ping"));
        // The comparison is with the resource text itself, so it holds in whatever language the
        // resources give.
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
        // ThrowsAny accepts derived exception types too; the text compared is the message with its
        // data values filled in by ExceptionHelper.
        Assert.Equal(SybeNix.WebMvcApplication.Localization.GlobalRes.ApiKeyWrong, SybeNix.Runtime.Code.Helper.ExceptionHelper.GetTextWithReplacedDataValues(failed));
    }

    [Fact]
    public async Task AWebOpenTokenSignsTheDesktopUserInAndGoesOnToTheGivenPage()
    {
        var (projectId, _) = await server.CreateUpgradedProjectAsync("Web open");
        // The return URL is given without a leading slash, and the redirect below is expected to
        // add one.
        GenericActionResultModel opened = GenericAction(projectId, PredefinedGenericActions.GenerateWebOpenToken, new() { ["ReturnUrl"] = "project/trash" });

        using HttpClient browser = server.CreateClient();
        // A fresh client with no cookies follows the token URL, so only the token can sign it in.
        var signedIn = await browser.GetAsync(opened.Values["Url"]);
        Assert.Equal(HttpStatusCode.Redirect, signedIn.StatusCode);
        Assert.Equal("/project/trash", signedIn.Headers.Location!.OriginalString);
        // The cookie set by that redirect keeps the browser signed in for the page it points to.
        Assert.Equal(HttpStatusCode.OK, (await browser.GetAsync("/project/trash")).StatusCode);
    }

    /// <summary>
    /// The project menu's "Windows client" hands the desktop the link of the project's first test unit; the desktop
    /// exchanges the link's token, once, for the signed-in user.
    /// </summary>
    [Fact]
    public async Task TheWindowsClientLinkOfTheProjectMenuSignsTheDesktopInAsItsUser()
    {
        // An example project, so that the project has a first test unit for the menu's link.
        string projectId = await server.CreateExampleProjectAsync("Windows client");
        using HttpClient browser = server.CreateClient();
        await server.SignInProjectAdminAsync(browser, projectId);
        // The href is HTML-decoded because characters such as '&' are encoded inside the
        // attribute.
        string link = WebUtility.HtmlDecode(Regex.Match(await browser.GetStringAsync("/project/account/windows-client"), "href=\"(garravio://[^\"]+)\"").Groups[1].Value);
        // ObjectType "TestSuits" is the same table name that the views test uses for test units.
        var parsed = SybeNix.Runtime.Code.App.UrlSchemeParserRaw.Parse(link, "tree");
        Assert.Equal("TestSuits", parsed.ObjectType);

        GenericActionResultModel lookedUp = GenericAction(projectId, PredefinedGenericActions.LookupWindowsOpenToken, new() { ["Token"] = parsed.ServerToken });
        Assert.True(lookedUp.IsSuccess);
        // The user ID handed to the desktop is compared with the admin's ID read straight from the
        // project.
        Assert.Equal(server.WithProject(projectId, project => project.UserManager.GetUserBySamName("admin").ID.ToString()), lookedUp.Values["UserID"]);
        // The same token a second time is refused with InvalidOrMissingToken, so a token serves
        // one lookup only.
        var used = Assert.ThrowsAny<Exception>(() => GenericAction(projectId, PredefinedGenericActions.LookupWindowsOpenToken, new() { ["Token"] = parsed.ServerToken }));
        Assert.Equal(SybeNix.WebMvcApplication.Localization.GlobalRes.InvalidOrMissingToken, used.Message);
    }

    [Fact]
    public async Task ARunFinishedOnTheDesktopReachesTheProjectsNotificationChannel()
    {
        // The example project's run (ID 1) is finished.
        string projectId = await server.CreateExampleProjectAsync("Run completion");
        // The run's title is read from the project, to be found later in the posted body.
        string title = server.WithProject(projectId, project => project.TestRunManager.GetTestRunByID(1).Title);
        // Binding to port 0 lets the system pick a free port; the listener is stopped again so
        // that HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var hook = new HttpListener();
        // HttpListener prefixes must end with '/', and the channel's Address below is the same
        // URL.
        hook.Prefixes.Add($"http://127.0.0.1:{port}/hook/");
        hook.Start();
        using HttpClient user = await server.SignInProjectAsync(projectId);
        // The new channel form is read once for its RequestId.
        string form = await user.GetStringAsync("/project/notification-channels/new");
        // The pattern allows an optional type attribute between the name and the value of the
        // RequestId field; Revision 0 saves a new channel.
        Assert.Equal(HttpStatusCode.Redirect, (await WebServerFixture.PostFormAsync(user, "/project/notification-channels/new", "/project/notification-channels/new", new()
        {
            ["RequestId"] = Regex.Match(form, "name=\"RequestId\"(?: type=\"hidden\")? value=\"([^\"]*)\"").Groups[1].Value, ["Revision"] = "0",
            ["Name"] = "Team hook", ["Kind"] = "webhook", ["Events"] = "run_completed", ["Address"] = $"http://127.0.0.1:{port}/hook/",
        })).StatusCode);

        // The finish time is sent as the current UTC time in ticks.
        Assert.True(GenericAction(projectId, PredefinedGenericActions.DeliverPendingRunCompletion,
            new() { ["RunID"] = "1", ["FinishedTicks"] = DateTime.UtcNow.Ticks.ToString() }).IsSuccess);

        // The channels' job posts every minute.
        HttpListenerContext posted = await hook.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(90));
        // The body is read before the response is closed, and closing it lets the server's post
        // complete.
        string body = await new StreamReader(posted.Request.InputStream).ReadToEndAsync();
        posted.Response.Close();
        // The webhook gets a run_completed event naming the finished run.
        Assert.Contains("\"kind\":\"run_completed\"", body);
        Assert.Contains(title, body);
    }

    [Fact]
    public async Task ADesktopPreviewsBlackTextOnWhiteFollowsTheDarkTheme()
    {
        var (projectId, _) = await server.CreateUpgradedProjectAsync("Preview");
        UserLogInResultModel loggedIn = Caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(LogIn(projectId, ""), "LogIn");
        // The uploaded HTML sets black text on a white background inline.
        DesktopResourceUploadResultModel uploaded = Caller.PostJson<DesktopResourceUploadModel, DesktopResourceUploadResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, SessionID = loggedIn.SessionID, ProjectUnique = projectId, ProjectUserID = loggedIn.ProjectUserID,
            Html = "<p style=\"color: #000; background-color: #fff\">Ink</p>", Files = []
        }, "UploadDesktopResources");

        using var browser = await HeadlessBrowser.StartAsync();
        // The preview lies at the upload's BaseUrl, opened in a real browser so the page's styles
        // are computed.
        await browser.OpenAsync(new Uri(uploaded.BaseUrl + "preview.html"));
        // The desktop's dark theme style, as its preview puts it in the page.
        var colors = await browser.RunAsync("""
            const done = arguments[0], style = document.createElement('style');
            style.textContent = 'html { color-scheme: dark; } body { background-color: #202020; color: #f0f0f0; }';
            document.head.appendChild(style);
            const p = getComputedStyle(document.querySelector('p'));
            done([p.color, p.backgroundColor]);
            """);
        // Under the dark theme the paragraph shows the theme's text color, rgb(240, 240, 240), and
        // a transparent background rgba(0, 0, 0, 0): the inline black and white no longer show in
        // the preview.
        Assert.Equal("[\"rgb(240, 240, 240)\",\"rgba(0, 0, 0, 0)\"]", colors.ToString());
    }

    /// <summary>
    /// A report on a test case shows its description's image: the desktop uploads the project's image folder as the report's
    /// image root with the case as the report's item, then asks for the image by its path below that root.
    /// </summary>
    [Fact]
    public async Task AReportOnATestCaseShowsTheImageOfItsDescription()
    {
        string projectId = await server.CreateExampleProjectAsync("Report images");
        // A fresh GUID as file name, so the image cannot clash with another run's file.
        string image = Guid.NewGuid().ToString("D");
        string root = server.WithProject(projectId, project =>
        {
            var testCase = project.TestCaseManager.GetTestCaseByID(1);
            // The image bytes come from the fixed base64 text and are written into the case's own
            // folder of inline images.
            File.WriteAllBytes(Path.Combine(testCase.HtmlEditorInlineImagesFolderPath.FullName, image),
                Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            testCase.Description = $"<p><img src=\"http://pseudo-image-folder-path/{image}\"></p>";
            // Storing the case keeps the new description in the project.
            testCase.Store();
            // The base folder of all inline images is returned; the request below builds the
            // image's path beneath it.
            return project.HtmlEditorInlineImagesBaseFolderPath.FullName;
        });
        UserLogInResultModel loggedIn = Caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(LogIn(projectId, ""), "LogIn");
        DesktopResourceUploadResultModel uploaded = Caller.PostJson<DesktopResourceUploadModel, DesktopResourceUploadResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, SessionID = loggedIn.SessionID, ProjectUnique = projectId, ProjectUserID = loggedIn.ProjectUserID,
            ReportImageRoot = root, ReportItem = new() { ID = 1, TableName = "TestCases" }
        }, "UploadDesktopResources");

        using HttpClient browser = new();
        using HttpResponseMessage shown = await browser.GetAsync(uploaded.BaseUrl + "image?path=" + Uri.EscapeDataString(Path.Combine(root, "TestCase", image)));
        Assert.Equal(HttpStatusCode.OK, shown.StatusCode);
    }

    /// <summary>
    /// The client's right area (its tree items' templates, the result editor's compact case, nothing selected) opens each
    /// view as the desktop does: LogIn, OpenDesktopView with the client's template path and item, then the view's URL,
    /// which shows that item's own data; the review preview renders the case inside its revision guard.
    /// </summary>
    [Fact]
    public async Task EveryDesktopViewTheClientOpensShowsItsItem()
    {
        string projectId = await server.CreateExampleProjectAsync("Desktop views");
        // The requirement IDs are set inside the signed-in block and used in the views table after
        // it.
        string folder, document, chapter;
        using (HttpClient user = await server.SignInProjectAsync(projectId))
        {
            // The workbook shows with reviews on, the requirements' root with requirement folders on.
            await user.PostAsJsonAsync("/project/review-settings/save", new { EnableReview = true, DefaultReviewUserGroupId = 1, ReviewCommentMinCharacters = 0 });
            // The UI settings are read, changed and saved back whole, so the other settings keep
            // their values.
            var ui = JsonNode.Parse(await user.GetStringAsync("/project/ui-settings/refresh"))!["model"]!;
            ui["ReqFoldersEnabled"] = true;
            await user.PostAsJsonAsync("/project/ui-settings/save", ui);
            // Each add answers the new item's ID as text: the folder goes below the root (parent
            // "0"), the document into the folder, the chapter into the document.
            folder = await RequirementPagesTests.AddAsync(user, "folder", "root", "0", "Shop");
            document = await RequirementPagesTests.AddAsync(user, "document", "folder", folder, "Specification");
            chapter = await RequirementPagesTests.AddAsync(user, "chapter", "document", document, "Checkout");
        }
        // The example project's library (units 1 Sign-in, 2 Shopping cart; cases 1-4 with one variant each), the plan
        // "Regression" (2) in the folder "Release 1.0" (1), its environment (1) and run (1) with planned units and cases.
        // The details of the plan and of its folder show the progress table their Export writes: plan, run, cases, tested, open,
        // progress (%), passed, failed.
        const string progressRow = "Regression Regression run 1 4 4 0 100 2 1";
        (string Template, string? Table, int Id, string Shown)[] views =
        [
            (@"empty\main-summary.html", null, 0, "Desktop views"),
            (@"workbook\main-summary.html", null, 0, DesktopViewsRes.Workbook),
            (@"reqroot\main-summary.html", null, 0, "Shop"),
            (@"reqfolder\main-summary.html", "ReqFolders", int.Parse(folder), "Shop"),
            (@"reqdocument\main-summary.html", "ReqDocuments", int.Parse(document), "Specification"),
            (@"reqchapter\main-summary.html", "ReqChapters", int.Parse(chapter), "Checkout"),
            (@"testplanroot\main-summary.html", null, 0, "Regression"),
            (@"testcontainer\main-summary.html", "TestContainers", 1, "Release 1.0"),
            (@"testcontainer\main-details.html", "TestContainers", 1, progressRow),
            (@"testplan\main-summary.html", "TestPlans", 2, "Regression"),
            (@"testplan\main-details.html", "TestPlans", 2, progressRow),
            (@"testtemplate\main-summary.html", "TestPlans", 2, "Regression"),
            (@"testenvironment\main-summary.html", "TestEnvironments", 1, "Windows, Chrome"),
            (@"testrun\main-summary.html", "TestRuns", 1, "Regression run 1"),
            (@"plannedtestunit\main-summary.html", "RunnableTestSuits", 2, "Shopping cart"),
            (@"plannedtestcase\main-summary.html", "RunnableTestCases", 2, "Wrong password"),
            (@"plannedtestcasevariant\main-summary.html", "RunnableTestCaseVariants", 3, "Add an article"),
            ("PlannedTestCase/compact-summary.html", "RunnableTestCaseVariants", 4, "Remove an article"),
            (@"testunitroot\main-summary.html", null, 0, DesktopViewsRes.TestCaseCount + " 4"),
            (@"testunitroot\main-details.html", null, 0, "Shopping cart"),
            (@"testunit\main-summary.html", "TestSuits", 1, "Sign-in"),
            (@"testcase\main-summary.html", "TestCases", 1, "Valid password"),
            (@"testcase\main-details.html", "TestCases", 2, "Wrong password"),
            (@"testcasevariant\main-summary.html", "TestCaseVariants", 3, "Add an article"),
        ];
        // Text replaces each tag with a space, decodes entities and collapses whitespace, so a row
        // of cells like "<td>4</td><td>4</td>" reads "4 4" and progressRow can match; the template
        // is the failure message.
        foreach (var (template, table, id, shown) in views)
            Assert.True(Text(await DesktopView(projectId, template, id, table)).Contains(shown), template);
        // The review preview of case 4, opened as a test case with ForReview set.
        Assert.Contains("Remove an article", Text(await DesktopView(projectId, "testcase/main-summary.html", 4, "TestCases", forReview: true)));

        // The page's text, its tags left out.
        static string Text(string html) => Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), @"\s+", " ");
    }

    /// <summary>
    /// The right area's view of a requirement document lists its chapters that no test case covers, and says so once all are covered.
    /// </summary>
    [Fact]
    public async Task ARequirementDocumentsViewListsTheChaptersNoTestCaseCovers()
    {
        string projectId = await server.CreateExampleProjectAsync("Chapter coverage");
        // The example's first test case covers "Sign in".
        var (documentId, uncoveredId) = server.WithProject(projectId, project =>
        {
            // The document and its chapters are made through the runtime's requirements manager,
            // each stored before it is used.
            var document = project.RequirementsManager.CreateNewReqDocument();
            ((SybeNix.Runtime.Code.BusinessLogic.ITitle)document).Title = "Shop";
            document.Store();
            var chapters = new[] { "Sign in", "Sign out" }.Select(title =>
            {
                var chapter = project.RequirementsManager.CreateNewReqChapter();
                // Each chapter belongs to the document just stored.
                chapter.Document = document;
                ((SybeNix.Runtime.Code.BusinessLogic.ITitle)chapter).Title = title;
                chapter.Store();
                return chapter;
            }).ToArray();
            // Test case 1 is linked to "Sign in", which leaves "Sign out" uncovered.
            new SybeNix.Runtime.Code.BusinessLogic.Chaining.ChainingManager(project).LinkChainElementToOtherChainElement(project.TestCaseManager.GetTestCaseByID(1), chapters[0]);
            // Saved once more, as its editor saves it, the uncovered chapter holds a chain of its own with no test case in it.
            chapters[1].Store();
            // The IDs are returned so that the views can be asked for and the second chapter
            // linked later.
            return (document.ID, chapters[1].ID);
        });

        string page = await DesktopView(projectId, "reqdocument/main-summary.html", documentId, "ReqDocuments");
        // Only the uncovered chapter is listed.
        Assert.Contains("Sign out", page);
        Assert.DoesNotContain("Sign in", page);

        // Covering the last chapter too: the next view answers with its all-assigned text instead
        // of a list.
        server.WithProject(projectId, project => new SybeNix.Runtime.Code.BusinessLogic.Chaining.ChainingManager(project)
            .LinkChainElementToOtherChainElement(project.TestCaseManager.GetTestCaseByID(2), project.RequirementsManager.GetChapterByID(uncoveredId)));
        Assert.Contains(SybeNix.WebMvcApplication.Localization.DesktopViewsRes.ReqchapterTestcoverageAllassigned,
            await DesktopView(projectId, "reqdocument/main-summary.html", documentId, "ReqDocuments"));
    }

    /// <summary>The page the desktop's right area loads for an item: the view's URL from OpenDesktopView, through its sign-in.</summary>
    async Task<string> DesktopView(string projectId, string template, int id, string? table, bool forReview = false)
    {
        // Each view signs in afresh, so every call gets a session of its own.
        UserLogInResultModel loggedIn = Caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(LogIn(projectId, ""), "LogIn");
        // Roots and other views with no item are sent ID 0 and no table; the language asked for is
        // English.
        MainHtmlRenderingResultModel opened = Caller.PostJson<MainHtmlRenderingInfoModel, MainHtmlRenderingResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, SessionID = loggedIn.SessionID, ProjectUnique = projectId, ProjectUserID = loggedIn.ProjectUserID,
            RelativeTemplateFilePath = template, Items = [new() { ID = id, TableName = table }], Language2 = "en", ForReview = forReview
        }, "OpenDesktopView");
        using HttpClient browser = new(new HttpClientHandler { CookieContainer = new CookieContainer() });
        using HttpResponseMessage page = await browser.GetAsync(opened.ViewUrl);
        // The failure message names the template and the status it got.
        Assert.True(page.StatusCode == HttpStatusCode.OK, $"{template}: {page.StatusCode}");
        return await page.Content.ReadAsStringAsync();
    }

    /// <summary>A generic action as the desktop sends it, after its user signed in to the project.</summary>
    GenericActionResultModel GenericAction(string projectId, string action, Dictionary<string, string> values)
    {
        // Signs in before each action, so the action always runs with a fresh session.
        UserLogInResultModel loggedIn = Caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(LogIn(projectId, ""), "LogIn");
        return Caller.PostJson<GenericActionInfoModel, GenericActionResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, SessionID = loggedIn.SessionID, ProjectUnique = projectId,
            ProjectUserID = loggedIn.ProjectUserID, Action = action, Values = values
        }, "GenericAction");
    }

    /// <summary>
    /// Always the project's "admin" user; only the password varies, and the client user and machine
    /// stay fixed.
    /// </summary>
    static UserLogInInfoModel LogIn(string projectId, string password) => new()
    {
        ApiKey = WebServerFixture.ServiceApiKey, ProjectUnique = projectId, UserName = "admin", Password = password,
        ClientUserUnique = "tester@WORKGROUP", ClientMachineUnique = "machine-1"
    };
}
