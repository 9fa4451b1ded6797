/*
 * Tests of the admin area's own pages, each driven over HTTP by an admin client that AdminAsync
 * signs in against the shared WebServerFixture. They cover system health opened from the desktop
 * backend's link and then repaired, admin users handled through JSON endpoints, the version pages,
 * the update check, report data sources read by the report designer, MCP keys, string encryption
 * and the move preflight. Form posts go through WebServerFixture.PostFormAsync or SendFormAsync.
 * Each call names the page that holds the form and the action it posts to. The update check
 * changes a shared application setting and puts it back in a finally block.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Dashboard;
using SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;
using SybeNix.RuntimeFrontend.BackendCommunication;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;
using SybeNix.WebMvcApplication.Code.ReleaseHistory;
using SybeNix.WebMvcApplication.Localization;
using UpdateServer;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The admin area's pages of the server itself, as the administrator and the desktop client use them.
/// </summary>
public sealed partial class AdminPagesTests
{
    [Fact]
    public async Task TheDesktopsSystemHealthOpensThePageWhichListsItsChecksAndAppliesItsSafeRepairs()
    {
        // Only the project's id is used here. The backend log-in and the dashboard request below
        // are both scoped to it.
        var (projectId, _) = await server.CreateUpgradedProjectAsync("Health");
        // Talks to the backend the way the desktop client does, aimed at the test server's base
        // address.
        var caller = new ServerBackendWebApiCallerCore(new ServerBackendWebApiCallerInformation { Url = server.BaseAddress.ToString() });
        // Signs in as "admin" with an empty password, using the service API key. The SessionID and
        // ProjectUserID it returns have to be passed to the dashboard request that follows.
        UserLogInResultModel loggedIn = caller.PostJson<UserLogInInfoModel, UserLogInResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, ProjectUnique = projectId, UserName = "admin", Password = "", ClientUserUnique = "tester@WORKGROUP", ClientMachineUnique = "machine-1"
        }, "LogIn");
        // The ribbon's "System health" asks the backend for the page's link, signed in as the desktop's user.
        PrepareShowServerAdminDashboardResultModel shown = caller.PostJson<PrepareShowServerAdminDashboardInfoModel, PrepareShowServerAdminDashboardResultModel>(new()
        {
            ApiKey = WebServerFixture.ServiceApiKey, SessionID = loggedIn.SessionID, ProjectUnique = projectId, ProjectUserID = loggedIn.ProjectUserID
        }, "PrepareShowAdminSystemHealth");
        // A missing log folder beside the binaries is a safe repair.
        string logFiles = Path.Combine(AppContext.BaseDirectory, "LogFiles");
        // Only an empty LogFiles folder is deleted. Directory.Delete without recursion would throw
        // on a folder that holds files. Once the folder is gone, the page has a CreateLogDirectory
        // repair to offer.
        if (Directory.Exists(logFiles) && !Directory.EnumerateFileSystemEntries(logFiles).Any()) Directory.Delete(logFiles);
        using HttpClient admin = await AdminAsync();

        // The admin client does not follow redirects, so the test reads the Location header
        // instead of landing on the target page.
        var opened = await admin.GetAsync(shown.DashboardUrl);
        Assert.Equal("/admin/system-health", opened.Headers.Location!.OriginalString);
        string page = await admin.GetStringAsync("/admin/system-health");
        // Every member of SystemHealthCheckKind has to be rendered as a data-check attribute, so a
        // new check kind that the page leaves out fails here.
        Assert.All(Enum.GetValues<SystemHealthCheckKind>(), kind => Assert.Contains($"data-check=\"{kind}\"", page));
        // The expected text comes from the same localization call the page uses, HTML-encoded as
        // the page writes it, with the LogFiles path as its target.
        string repair = WebUtility.HtmlEncode(SystemHealthLocalization.RepairDescription(new() { Kind = SystemHealthRepairKind.CreateLogDirectory, Target = logFiles }));
        Assert.Contains(repair, page);

        // The repair post sends back the fingerprint from the page's hidden field, which is
        // matched as uppercase hex. If that field is missing, an empty value is posted.
        var repaired = await WebServerFixture.PostFormAsync(admin, "/admin/system-health", "/admin/system-health/repair",
            new() { ["fingerprint"] = Regex.Match(page, "name=\"fingerprint\" value=\"([0-9A-F]+)\"").Groups[1].Value });
        Assert.Equal(HttpStatusCode.Redirect, repaired.StatusCode);
        Assert.True(Directory.Exists(logFiles));
        // After the repair the folder exists, so a fresh load of the page no longer lists the
        // repair.
        Assert.DoesNotContain(repair, await admin.GetStringAsync("/admin/system-health"));
    }

    [Fact]
    public async Task AdminUsersAreListedAddedChangedAndDeleted()
    {
        using HttpClient admin = await AdminAsync();
        // Posts a user as JSON through SendFormAsync, passing the users page alongside the
        // request, and parses the JSON reply.
        async Task<JsonElement> saveAsync(object user) => await (await WebServerFixture.SendFormAsync(admin, "/admin/users",
            new HttpRequestMessage(HttpMethod.Post, "/admin/users/save") { Content = JsonContent.Create(user) })).Content.ReadFromJsonAsync<JsonElement>();
        // The grid's load endpoint returns its rows under "data". The helper turns them into an
        // array so Single and DoesNotContain can search them.
        async Task<JsonElement[]> listAsync() => (await admin.GetFromJsonAsync<JsonElement>("/admin/users/load"))!.GetProperty("data").EnumerateArray().ToArray();

        // Id 0 creates a user, and the reply's Model.Id holds the new id that the later steps use.
        int id = (await saveAsync(new { Id = 0, SamName = "jdoe", Name = "Jane Doe", EMail = "jane@example.test", IsActive = true })).GetProperty("Model").GetProperty("Id").GetInt32();
        Assert.Equal("Jane Doe", (await listAsync()).Single(user => user.GetProperty("Id").GetInt32() == id).GetProperty("Name").GetString());

        // Saving again with the same id changes that user: the name becomes "Jane Roe" and
        // IsActive becomes false.
        await saveAsync(new { Id = id, SamName = "jdoe", Name = "Jane Roe", EMail = "jane@example.test", IsActive = false });
        JsonElement changed = (await admin.GetFromJsonAsync<JsonElement>($"/admin/users/get/{id}")).GetProperty("Model");
        // IsActiveFormatted holds the localized GlobalRes.No rather than the boolean, so inactive
        // users are read as "No".
        Assert.Equal(("Jane Roe", GlobalRes.No), (changed.GetProperty("Name").GetString(), changed.GetProperty("IsActiveFormatted").GetString()));

        // Deletion is an HTTP DELETE that carries the id as a form field, and the reply reports
        // success as JSON.
        var deleted = await WebServerFixture.SendFormAsync(admin, "/admin/users", new HttpRequestMessage(HttpMethod.Delete, "/admin/users/delete"), new() { ["id"] = id.ToString() });
        Assert.True((await deleted.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("success").GetBoolean());
        Assert.DoesNotContain(await listAsync(), user => user.GetProperty("Id").GetInt32() == id);
    }

    [Fact]
    public async Task TheInfoPageShowsTheVersionAndTheVersionHistoryListsAndExportsItsEntries()
    {
        using HttpClient admin = await AdminAsync();
        // The first entry in the release history catalog gives both the title expected on the
        // history page and the heading expected in the export.
        ReleaseHistoryEntry entry = ReleaseHistoryCatalog.Document.Entries[0];

        string info = await admin.GetStringAsync("/admin/info");
        Assert.Contains($"<strong>{AppVersionInfo.Version.ToString(3)}</strong>", info);
        Assert.Contains("href=\"/admin/version-history", info);
        Assert.Contains(entry.Title, await admin.GetStringAsync("/admin/version-history"));
        // The export is filtered to released entries. Each entry becomes a Markdown heading of the
        // form "## yyyy-MM-dd — Title".
        string markdown = await admin.GetStringAsync("/admin/version-history/export/markdown?Status=released");
        Assert.Contains($"## {entry.Date:yyyy-MM-dd} — {entry.Title}", markdown);
    }

    [Fact]
    public async Task TheUpdateCheckReportsTheUpdateServersNewerVersionAndTheCurrentOneAsCurrent()
    {
        using HttpClient admin = await AdminAsync();
        // The live settings dictionary is changed in place. The configured update URL is kept so
        // the finally block can restore it.
        var settings = FlexibleConfigurationManager.AppSettings.All;
        string? configured = settings.GetValueOrDefault("ws.url.checkUpdate");
        // For each call, an update server is started on a port picked by the system (0) and
        // reporting latestVersion. Its BaseUrl replaces the configured URL, the check form is
        // posted, and the server is disposed once the page has been read.
        async Task<string> checkAsync(string latestVersion)
        {
            using var updates = new UpdateServerStandIn(0, latestVersion);
            settings["ws.url.checkUpdate"] = updates.BaseUrl;
            return await (await WebServerFixture.PostFormAsync(admin, "/admin/update-check", "/admin/update-check", new())).Content.ReadAsStringAsync();
        }
        try
        {
            // With 1.1.0 reported as the latest version, the page is expected to show it as the
            // available version.
            Assert.Contains(AdminWebLocalization.AvailableVersion("1.1.0"), await checkAsync("1.1.0"));
            // When the latest version equals the running one, formatted with three components, the
            // page reports that no update is available.
            Assert.Contains(UpdateRes.NoUpdateAvailable, await checkAsync(AppVersionInfo.Version.ToString(3)));
        }
        finally
        {
            settings["ws.url.checkUpdate"] = configured!;
        }
    }

    [Fact]
    public async Task AReportDataSourceIsMadeTestedUsedByTheReportDesignerAndDeleted()
    {
        // The project folder is searched for its database file. Single throws if there is no .vdbx
        // file or more than one.
        var (projectId, folderPath) = await server.CreateUpgradedProjectAsync("Report data");
        using HttpClient admin = await AdminAsync();
        var source = new Dictionary<string, string>
        {
            ["Edit.Name"] = "Project database", ["Edit.Provider"] = "VistaDB", ["Edit.CommandTimeoutSeconds"] = "30", ["Edit.IsEnabled"] = "true",
            ["Edit.ConnectionString"] = "Data Source=" + Directory.GetFiles(folderPath, "*.vdbx").Single()
        };
        // Test posts the same fields that Save will store, so the connection is checked on exactly
        // what gets kept.
        string tested = await (await WebServerFixture.PostFormAsync(admin, "/admin/report-data-sources", "/admin/report-data-sources/test", new(source))).Content.ReadAsStringAsync();
        Assert.Contains(AdminRes.ReportDataSourcesConnectionSuccessful, tested);
        // The tested connection string stays in its field, so that Save stores it.
        Assert.Contains("name=\"Edit.ConnectionString\" value=\"" + source["Edit.ConnectionString"] + "\"", WebUtility.HtmlDecode(tested));
        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/report-data-sources", "/admin/report-data-sources/save", source);
        // The saved profile's id is read from the redirect target as 32 lowercase hex digits.
        string profileId = Regex.Match(saved.Headers.Location!.OriginalString, "id=([0-9a-f]{32})").Groups[1].Value;

        // The report designer's query preview reads through the data source.
        using HttpClient user = server.CreateClient();
        // A separate client signs in as the project admin, because the report designer lives in
        // the project area and not in the admin area.
        await server.SignInProjectAdminAsync(user, projectId);
        await WebServerFixture.PostFormAsync(user, "/project/report-designer", "/project/report-designer/create", new() { ["category"] = "TestRun", ["name"] = "Users" });
        // The new report's key is taken from its edit link on the designer page.
        string report = Regex.Match(await user.GetStringAsync("/project/report-designer"), "edit\\?report=([^\"]+)\"").Groups[1].Value;
        // The preview runs the SQL against the saved data source. The project's Users table holds
        // the "admin" user, so "admin" appears in the JSON reply.
        var preview = await WebServerFixture.PostFormAsync(user, "/project/report-designer/definition?report=" + report, "/project/report-designer/query-preview",
            new() { ["Report"] = report, ["DataSourceProfileId"] = profileId, ["Sql"] = "SELECT [SamName] FROM [Users]" });
        Assert.Contains("\"admin\"", await preview.Content.ReadAsStringAsync());

        await WebServerFixture.PostFormAsync(admin, "/admin/report-data-sources", "/admin/report-data-sources/delete", new() { ["id"] = profileId });
        string listed = await admin.GetStringAsync("/admin/report-data-sources");
        // After deletion, neither the list nor any link on it may contain the profile id, and the
        // page shows the deleted message.
        Assert.DoesNotContain(profileId, listed);
        Assert.Contains(AdminRes.ReportDataSourcesDeleted, listed);
    }

    [Fact]
    public async Task TheMcpKeysOfAllProjectsAreListed()
    {
        var (projectId, _) = await server.CreateUpgradedProjectAsync("Keys of all");
        using HttpClient admin = await AdminAsync();
        using HttpClient user = await server.SignInProjectAsync(projectId);
        // Creates a key for the project through the admin and project clients, so the keys page
        // has a row for "Keys of all".
        await server.CreateProjectApiKeyAsync(admin, user);

        string page = await admin.GetStringAsync("/admin/mcp/project-api-keys");
        // The row must show the project title, a creator cell ending in "(admin)" and a third cell
        // reading "tests", in that order.
        Assert.Matches("<td[^>]*>Keys of all\\s*</td>\\s*<td>[^<]*\\(admin\\)</td>\\s*<td>tests</td>", page);
    }

    [Fact]
    public async Task AStringIsEncryptedAsTheProgramProtectsItsSettingsValues()
    {
        using HttpClient admin = await AdminAsync();

        // The input has spaces at both ends.
        var encrypted = await WebServerFixture.PostFormAsync(admin, "/admin/encrypt-string", "/admin/encrypt-string", new() { ["UnprotectedString"] = " a password " });

        string value = Regex.Match(await encrypted.Content.ReadAsStringAsync(), "id=\"EncryptedString\" value=\"([^\"]+)\"").Groups[1].Value;
        // The field's value is HTML-decoded and then decrypted with EncryptionHelper.Unprotect.
        // The result is "a password" without the spaces, so the spaces are expected to be trimmed
        // before encryption.
        Assert.Equal("a password", EncryptionHelper.Unprotect(WebUtility.HtmlDecode(value)));
    }

    [Fact]
    public async Task TheOpenedProjectsPageChecksAProjectsMove()
    {
        var (projectId, _) = await server.CreateUpgradedProjectAsync("Move check");
        using HttpClient admin = await AdminAsync();

        string page = await admin.GetStringAsync("/admin/opened-projects");
        Assert.Contains($"data-project=\"{projectId}\"", page);
        // The preflight URL is read from a script variable on the page rather than written into
        // the test, then queried with the project's id.
        string url = Regex.Match(page, "openedProjectsMovePreflightUrl = \"([^\"]+)\"").Groups[1].Value;
        JsonElement check = await admin.GetFromJsonAsync<JsonElement>(url + "?projectUnique=" + projectId);
        Assert.True(check.GetProperty("CanPrepareMove").GetBoolean());
    }
}
