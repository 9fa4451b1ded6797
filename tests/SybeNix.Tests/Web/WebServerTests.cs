/*
 * Tests of the admin's sign-in and project creation and of a project user's sign-in, run against
 * the one in-process server that the "WebServer" collection shares. Each test makes its own
 * cookie-keeping clients through the fixture and signs the admin in first; that sign-in also sets
 * the admin password on the first visit. Forms are posted with an antiforgery token read from a
 * page beforehand. Project creation goes through PostCreateAsync; CreateProjectAsync checks its
 * JSON answer, and ProjectId cuts the project's ID out of the switch URL in that answer. The
 * server and its projects folder are shared by every test, and creation refuses a folder that
 * exists, so each project here gets a name of its own.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// Every class in this collection gets the same WebServerFixture, and xUnit runs a collection's
/// tests one after another, so they share one server, admin password and data folder.
/// </summary>
[Collection("WebServer")]
public sealed class WebServerTests(WebServerFixture server)
{
    [Fact]
    public async Task AdminSignInRefusesAWrongPasswordAndAcceptsTheConfiguredOne()
    {
        using HttpClient client = server.CreateClient();
        // SignInAdminAsync asserts the redirect itself, so from here on this client holds the
        // admin's cookie.
        await server.SignInAdminAsync(client);

        using HttpClient stranger = server.CreateClient();
        // A second client with its own cookie container, so nothing of the admin's session reaches
        // it.
        var refused = await WebServerFixture.PostFormAsync(stranger, "/admin/account/login", "/admin/account/login",
            new() { ["password"] = "not the password" });
        // A wrong password gets 401, not the redirect that a successful sign-in answers.
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        // Without a session, /admin answers a redirect instead of the page, which shows that the
        // refused sign-in left the stranger signed out.
        Assert.Equal(HttpStatusCode.Redirect, (await stranger.GetAsync("/admin")).StatusCode);

        // The same page answers 200 to the signed-in client.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/admin")).StatusCode);
    }

    [Fact]
    public async Task AdminCreatesAProjectWithItsFolderAndDatabase()
    {
        using HttpClient client = server.CreateClient();
        await server.SignInAdminAsync(client);

        JsonElement created = await CreateProjectAsync(client, "Alpha");

        var folder = new DirectoryInfo(created.GetProperty("folderPath").GetString()!);
        // The folder lies directly below the fixture's Projects folder and takes the project's
        // name, e.g. "Alpha" gives <Projects>\Alpha.
        Assert.Equal(Path.Combine(server.Projects.FullName, "Alpha"), folder.FullName);
        // The database file of the "vistadb" kind that PostCreateAsync asks for.
        Assert.True(File.Exists(Path.Combine(folder.FullName, "SybeNix.vdbx")));
        Assert.Contains("Alpha", await client.GetStringAsync("/admin/projects"));
    }

    [Fact]
    public async Task ProjectCreationRefusesAFolderThatExists()
    {
        using HttpClient client = server.CreateClient();
        await server.SignInAdminAsync(client);
        // A folder made beforehand under the project's name, so creation finds the name taken.
        server.Projects.CreateSubdirectory("Taken");

        var response = await PostCreateAsync(client, "Taken");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The refusal writes nothing into the folder that was there: it stays empty, with no
        // database file.
        Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(server.Projects.FullName, "Taken")));
    }

    [Fact]
    public async Task SchedulingDashboardAnswersTheAdminAndRefusesAnonymous()
    {
        using HttpClient anonymous = server.CreateClient();
        // No sign-in: the dashboard must not answer this client.
        var refused = await anonymous.GetAsync("/admin/schedules/hangfire");
        Assert.Equal(HttpStatusCode.Redirect, refused.StatusCode);
        // Only the start of the path is compared, so a query string after the login path does not
        // matter.
        Assert.StartsWith("/admin/account/login", refused.Headers.Location!.PathAndQuery);

        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        var dashboard = await admin.GetAsync("/admin/schedules/hangfire");
        Assert.Equal(HttpStatusCode.OK, dashboard.StatusCode);
        // The body names Hangfire, so the dashboard itself was served and not some other page.
        Assert.Contains("Hangfire", await dashboard.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ProjectUserSignsInAndOut()
    {
        using HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        JsonElement created = await CreateProjectAsync(admin, "Beta");
        // The switch URL is the project's login path, with the project's ID in its "Project="
        // parameter.
        string loginPath = created.GetProperty("switchUrl").GetString()!;
        // A new project comes from the blank stationary and is brought to the current schema by the admin's upgrade.
        var upgrade = new HttpRequestMessage(HttpMethod.Post, "/admin/projects/upgrade");
        // The upgrade form confirms the backup and the stopped clients, and each call gets a fresh
        // operation ID.
        var upgraded = await SendFormAsync(admin, upgrade, new() { ["ProjectUnique"] = ProjectId(loginPath),
            ["BackupConfirmed"] = "true", ["ClientsStopped"] = "true", ["OperationId"] = Guid.NewGuid().ToString() });
        Assert.True((await upgraded.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Succeeded").GetBoolean());

        using HttpClient user = server.CreateClient();
        // Here the token is read from the project's own login page rather than from the fixture's
        // SignInTokenPage.
        var signedIn = await WebServerFixture.PostFormAsync(user, loginPath, "/project/account/login",
            new() { ["ProjectId"] = ProjectId(loginPath), ["UserName"] = "admin", ["Password"] = "" });
        Assert.Equal(HttpStatusCode.Redirect, signedIn.StatusCode);
        // OriginalString keeps the relative Location as sent, so exactly "/project" is compared.
        Assert.Equal("/project", signedIn.Headers.Location!.OriginalString);
        // The project's page shows the project's name as its heading.
        Assert.Contains("<h1>Beta</h1>", await user.GetStringAsync("/project"));

        // An empty field set: only the antiforgery token is posted.
        var signedOut = await WebServerFixture.PostFormAsync(user, "/project/account/login", "/project/account/sign-out", []);
        Assert.Equal(HttpStatusCode.Redirect, signedOut.StatusCode);
        var afterwards = await user.GetAsync("/project");
        // Once signed out, /project sends the client back to the login page.
        Assert.StartsWith("/project/account/login", afterwards.Headers.Location!.PathAndQuery);
    }

    /// <summary>
    /// Takes the text after the first "Project=" up to the next '&amp;' and unescapes it, e.g.
    /// "/project/account/login?Project=a%20b&amp;x=1" gives "a b"; a path with no "Project=" throws
    /// at [1].
    /// </summary>
    internal static string ProjectId(string loginPath) =>
        Uri.UnescapeDataString(loginPath.Split("Project=")[1].Split('&')[0]);

    static Task<HttpResponseMessage> PostCreateAsync(HttpClient client, string name)
    {
        // The JSON Accept header gets the JSON answer (success, folderPath, switchUrl) that
        // CreateProjectAsync and the tests read.
        var request = new HttpRequestMessage(HttpMethod.Post, "/admin/opened-projects/create");
        request.Headers.Accept.ParseAdd("application/json");
        return SendFormAsync(client, request, new() { ["ProjectName"] = name, ["DatabaseKind"] = "vistadb" });
    }

    /// <summary>
    /// Every form sent through here carries the token of the fixture's AdminTokenPage.
    /// </summary>
    internal static Task<HttpResponseMessage> SendFormAsync(HttpClient client, HttpRequestMessage request, Dictionary<string, string> fields) =>
        WebServerFixture.SendFormAsync(client, WebServerFixture.AdminTokenPage, request, fields);

    /// <summary>
    /// Fails the test unless the answer is 200 and its "success" is true, so callers can rely on
    /// the body's other fields.
    /// </summary>
    internal static async Task<JsonElement> CreateProjectAsync(HttpClient client, string name)
    {
        var response = await PostCreateAsync(client, name);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        JsonElement body = await response.Content.ReadFromJsonAsync<JsonElement>();
        Assert.True(body.GetProperty("success").GetBoolean());
        return body;
    }
}
