using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

[Collection("WebServer")]
public sealed class RunsListTests(WebServerFixture server)
{
    /// <summary>
    /// The runs list refreshes the linked issues' states of the whole project and imports the issues' comments into the
    /// results they are linked to, each listed with its run; the last import is shown again.
    /// </summary>
    [Fact]
    public async Task TheRunsListRefreshesItsIssuesStatesAndImportsTheirComments()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        string url = tracker.BaseUrl + "gitlab/";
        using (var http = new HttpClient())
        {
            (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues", new { title = "Checkout fails" })).EnsureSuccessStatusCode();
            (await http.PostAsJsonAsync(url + "api/v4/projects/42/issues/1/notes", new { body = "Fixed in build 7" })).EnsureSuccessStatusCode();
        }
        string id = await server.CreateExampleProjectAsync("RunsListTracker");
        using HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, id);
        // The tracker's settings need a group role (README): the admin joins a new group of project managers (ID 2).
        await user.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Managers", Role = "ProjectManager", IsActive = true });
        await user.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1 } });
        await WebServerFixture.SendFormAsync(user, "/project/bugtracker-settings", new(HttpMethod.Post, "/project/bugtracker-settings/save")
        {
            Content = JsonContent.Create(new
            {
                BugTrackerIsActive = true, BugtrackerType = 14, BugTrackerRootUrl = url, BugTrackerWebServiceUrl = url, BugTrackerProjectId = 42,
                BugTrackerSecurityToken = "token", ChangeBugTrackerSecurityToken = true, EnableImportTestRunCommentsFromBugTracker = true,
            }),
        });
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        var created = await WebServerFixture.PostFormAsync(user, "/project/TestRun/new", "/project/TestRun/new", new()
        {
            ["TestPlanId"] = "2", ["Title"] = "Nightly", ["Environment"] = "Standard", ["AllTestCases"] = "true", ["AllVariants"] = "true",
        });
        string runPath = created.Headers.Location!.OriginalString, runId = runPath.Split('/').Last();
        string runPage = await user.GetStringAsync(runPath);
        string caseId = Regex.Match(runPage, "TestCaseId: (\\d+)").Groups[1].Value;
        string failed = Regex.Match(runPage, "<option value=\"(\\d+)\">Failed</option>").Groups[1].Value;
        await WebServerFixture.PostFormAsync(user, runPath, "/project/TestRun/save", new()
        {
            ["jsonModel"] = $$"""{"TestRunId":{{runId}},"TestCaseId":{{caseId}},"CanEdit":true,"AttributeList":{},"ResultId":{{failed}},"ResultDescription":"Crashes","Duration":"00:01:00"}""",
        });
        await user.PostAsJsonAsync($"/project/TestRun/LinkBugTrackerIssues?testRunId={runId}&testCaseId={caseId}", new { Issues = new[] { new { Key = "1", IssueId = "1" } } });

        string list = await user.GetStringAsync("/project/TestRuns?filter=is:open");
        Assert.Contains("id=\"TestRunsImportBugTrackerCommentsButton\"", list);
        // "is:open" leaves out the example project's finished run.
        Assert.Contains($"TestRun/details/{runId}\">Nightly", Assert.Single(Regex.Matches(list, "<tr>\\s*<td>.*?</tr>", RegexOptions.Singleline)).Value);

        var refreshed = await (await user.PostAsJsonAsync("/project/TestRuns/bugtracker/status/refresh", new { })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.True(refreshed.GetProperty("IsSuccess").GetBoolean());
        Assert.Equal(1, refreshed.GetProperty("Count").GetInt32());

        var imported = await (await user.PostAsJsonAsync("/project/TestRuns/bugtracker/comments/import", new { })).Content.ReadFromJsonAsync<JsonElement>();
        // The issue's comments: the one above and the backlink note that linking it added.
        var comment = imported.GetProperty("Items").EnumerateArray().Single(item => item.GetProperty("BugTrackerText").GetString() == "Fixed in build 7");
        Assert.Equal($"/project/TestRun/details/{runId}", comment.GetProperty("TestRunUrl").GetString());
        var last = await (await user.PostAsJsonAsync("/project/TestRuns/bugtracker/comments/last-result", new { })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(imported.GetProperty("Items").ToString(), last.GetProperty("Items").ToString());
    }
}
