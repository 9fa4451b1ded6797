/*
 * Takes a project through one exploratory testing session, from creation to turning a recorded
 * finding into a test case in the library. Every step goes through the project's own pages and
 * form posts. Field reads a hidden field's raw value out of the HTML. The nested post helper
 * reloads the session page before each post, so each one carries that moment's ExpectedRevision
 * together with the session id and a new RequestId.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// Runs in the WebServer collection, so it shares the server fixture with the other web tests and
/// does not run in parallel with them.
/// </summary>
[Collection("WebServer")]
public sealed class ExploratoryTestingTests(WebServerFixture server)
{
    /// <summary>
    /// Returns the value undecoded, and an empty string when the field is missing or empty. Callers
    /// that need entities resolved decode the value themselves.
    /// </summary>
    static string Field(string page, string name) => Regex.Match(page, $"name=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value;

    [Fact]
    public async Task ASessionIsStartedAndItsFindingBecomesATestCase()
    {
        string id = await server.CreateExampleProjectAsync("Exploratory");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // Exploratory testing and library health are turned on through the UI settings first. The
        // project pages used below depend on both.
        var saved = await user.PostAsJsonAsync("/project/ui-settings/save", new
        {
            WebClientExperienceProfile = "Full", TextEditorMode = 1, TrashRetentionDays = 30,
            ExploratoryTestingEnabled = true, LibraryHealthEnabled = true,
        });
        Assert.Contains("\"success\":true", await saved.Content.ReadAsStringAsync());
        // The example template holds the duplicate dismissals table that the upgrade creates.
        Assert.Equal(HttpStatusCode.OK, (await user.GetAsync("/project/library-maintenance?tab=duplicates")).StatusCode);

        // A new RequestId and TestPlanId "2" create the session. The reply redirects to the new
        // session's page.
        var created = await WebServerFixture.PostFormAsync(user, "/project/exploratory", "/project/exploratory/create", new()
        {
            ["RequestId"] = Guid.NewGuid().ToString(), ["TestPlanId"] = "2", ["Title"] = "Sign-in edge cases",
            ["Charter"] = "Explore the sign-in page", ["TimeboxMinutes"] = "30",
        });
        // The query string is dropped, and the id is the last path segment. For example, a
        // Location of /a/b/42?x=1 gives the path /a/b/42 and the id 42.
        string session = created.Headers.Location!.OriginalString.Split('?')[0];
        string sessionId = session.Split('/').Last();
        // The page is read again before each post because every transition or entry changes the
        // session's revision, and an old ExpectedRevision would not match.
        async Task<HttpResponseMessage> post(string action, Dictionary<string, string> fields)
        {
            fields["SessionId"] = sessionId;
            fields["ExpectedRevision"] = Field(await user.GetStringAsync(session), "ExpectedRevision");
            fields["RequestId"] = Guid.NewGuid().ToString();
            return await WebServerFixture.PostFormAsync(user, session, action, fields);
        }
        // Start posts the summary field empty.
        Assert.Equal(HttpStatusCode.Redirect, (await post("/project/exploratory/transition", new() { ["Transition"] = "Start", ["Summary"] = "" })).StatusCode);
        // A finding has to exist before the session page offers a link to convert it.
        Assert.Equal(HttpStatusCode.Redirect, (await post("/project/exploratory/entry", new() { ["Kind"] = "Finding", ["Text"] = "Long passwords are cut" })).StatusCode);

        // The conversion link is taken from an href, so "&amp;" is turned back into "&" before the
        // URL is used.
        string conversion = Regex.Match(await user.GetStringAsync(session), "href=\"(/project/exploratory/finding-conversion[^\"]+)\"").Groups[1].Value.Replace("&amp;", "&");
        // The entry id is whatever follows the last "entryId=" in the link.
        string entryId = conversion.Split("entryId=").Last();
        var destinations = await user.GetFromJsonAsync<System.Text.Json.JsonElement>($"/project/exploratory/finding-conversion/destinations?sessionId={sessionId}&entryId={entryId}");
        // The first destination the server offers becomes the target test unit for the new case.
        string unitId = destinations.GetProperty("items")[0].GetProperty("id").GetInt32().ToString();
        // The preview uses the RequestId the conversion page hands out, not a new one.
        var preview = await WebServerFixture.PostFormAsync(user, conversion, "/project/exploratory/finding-conversion/preview", new()
        {
            ["SessionId"] = sessionId, ["EntryId"] = entryId, ["RequestId"] = Field(await user.GetStringAsync(conversion), "RequestId"),
            ["TargetTestUnitId"] = unitId, ["Title"] = "Long passwords are refused", ["Steps"] = "Enter 300 characters",
        });
        string previewPage = await preview.Content.ReadAsStringAsync();
        var committed = await WebServerFixture.PostFormAsync(user, conversion, "/project/exploratory/finding-conversion/commit",
            new() { ["previewToken"] = WebUtility.HtmlDecode(Field(previewPage, "previewToken")) });
        Assert.Equal(HttpStatusCode.Redirect, committed.StatusCode);

        // After the commit, the conversion page links to the created case, whose page shows the
        // title chosen in the preview.
        string casePath = Regex.Match(await user.GetStringAsync(conversion), "href=\"(/project/test-library/case/\\d+)").Groups[1].Value;
        Assert.Contains("Long passwords are refused", await user.GetStringAsync(casePath));
    }
}
