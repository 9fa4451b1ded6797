/*
 * Tests for the AI test selection page of the runs and for the Markdown export of AI test plans,
 * run against the shared web server fixture. Each test creates its own example project, switches
 * AI on through the admin settings form and signs in as that project's admin. The selection test
 * fills the plan "Regression" from the library and reads the candidates and recommendations that a
 * budget of 2 yields. It posts one choice back, checks in a headless browser that the run start
 * holds exactly that case, and checks that an unknown case is refused. The export test builds a
 * test manager group, a release and a plan, then checks the downloaded Markdown and the plan page.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using RuntimeWebMain.AI.TestSelection;
using SybeNix.Tests.Web;
using Xunit;

namespace SybeNix.Tests.WebAi;

/// <summary>
/// The AI test selection page of the runs and the AI test plans' export, with AI switched on in the admin area.
/// </summary>
[Collection("WebServer")]
public sealed class AiTestSelectionTests(WebServerFixture server)
{
    /// <summary>
    /// The admin client only posts the AI settings and is disposed at the end of the block. The
    /// returned client belongs to the caller, which disposes it with using.
    /// </summary>
    async Task<HttpClient> SignInWithAiAsync(string projectId)
    {
        using (HttpClient admin = server.CreateClient())
        {
            await server.SignInAdminAsync(admin);
            await WebServerFixture.PostFormAsync(admin, "/admin/ai", "/admin/ai/settings", new() { ["Settings.Enabled"] = "true" });
        }
        HttpClient user = server.CreateClient();
        await server.SignInProjectAdminAsync(user, projectId);
        return user;
    }

    /// <summary>
    /// Reads the first input whose name attribute is directly followed by a value attribute, and
    /// HTML-decodes that value. For example, name="Revision" value="3" gives "3", and &amp;amp; in
    /// the value becomes &amp;. If no input matches, Groups[1].Value is empty, so the result is "".
    /// </summary>
    static string Field(string page, string name) => WebUtility.HtmlDecode(Regex.Match(page, $"name=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value);

    [Fact]
    public async Task ThePlansCandidatesAreRankedWithinTheBudgetAndTheChosenOnesStartARun()
    {
        // Each test makes its own project, so its plans, cases and runs are not shared with other
        // tests in the collection.
        string id = await server.CreateExampleProjectAsync("AI test selection");
        using HttpClient user = await SignInWithAiAsync(id);
        // The library's four cases go into the template of the plan "Regression", the first plan the page offers.
        await user.PostAsJsonAsync("/project/performed-tests/library-add", new
        {
            TargetKind = "test-plan-template", TargetId = 2, SelectionMode = "tree", KeepTreeStructure = true,
            TestUnitIds = new[] { 1, 2 }, TestCaseIds = Array.Empty<int>(), TestCaseVariantIds = Array.Empty<int>(),
        });
        // The query asks for a budget of 2. The same value is posted back as Budget to the start
        // action below.
        const string page = "/project/TestRuns/AiTestSelection?budget=2";

        string selection = await user.GetStringAsync(page);
        // Collects every numeric SelectedPlannedCaseIds value in page order. The four library
        // cases give four candidates.
        string[] candidates = Regex.Matches(selection, "name=\"SelectedPlannedCaseIds\" value=\"(\\d+)\"").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(4, candidates.Length);
        // With a budget of 2, exactly two of the four candidates are marked as recommended.
        Assert.Equal(2, Regex.Matches(selection, "data-recommended=\"true\"").Count);
        // The hidden TestPlanHash is posted back unchanged with every choice, including the
        // refused one.
        string hash = Field(selection, "TestPlanHash");
        // Only the first candidate is posted, so the run start should hold that single case.
        var start = await WebServerFixture.PostFormAsync(user, page, "/project/TestRuns/AiTestSelectionStart", new()
        {
            ["TestPlanHash"] = hash, ["Budget"] = "2", ["SelectedPlannedCaseIds"] = candidates[0]
        });

        // The hand-off opens the start of a run of the plan with exactly the chosen case.
        Assert.Equal(HttpStatusCode.Redirect, start.StatusCode);
        // The choice can only be checked in a browser, because the run start shows it as selected
        // rows of a DevExtreme tree list.
        using (var browser = await HeadlessBrowser.StartAsync())
        {
            // The redirect's Location is a path, which is opened with a browser session signed
            // into the project.
            await browser.OpenSignedInAsync(server.BaseAddress, id, start.Headers.Location!.OriginalString);
            // The script hands its result to arguments[0]. It joins the keys of the selected leaf
            // rows with commas, so a single key means exactly one case is selected.
            var chosen = await browser.RunAsync("arguments[0]($('#TestCasesTreeList').dxTreeList('instance').getSelectedRowKeys('leavesOnly').join());");
            Assert.Equal(candidates[0], chosen.GetString());
        }
        // A case that is no candidate of the plan is refused.
        string refused = await (await WebServerFixture.PostFormAsync(user, page, "/project/TestRuns/AiTestSelectionStart", new()
        {
            ["TestPlanHash"] = hash, ["Budget"] = "2", ["SelectedPlannedCaseIds"] = "999999"
        })).Content.ReadAsStringAsync();
        // The page HTML-encodes its text, so the localized message is encoded before it is
        // searched for.
        Assert.Contains(WebUtility.HtmlEncode(ProjectAiTestSelectionLocalization.InvalidSelection), refused);
    }

    [Fact]
    public async Task AnAiTestPlanDownloadsAsMarkdown()
    {
        // A new project of its own keeps its group, release and plan ids apart from the other
        // test.
        string id = await server.CreateExampleProjectAsync("AI test plan export");
        using HttpClient user = await SignInWithAiAsync(id);
        // The AI test plans page is for test and project managers.
        await user.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Test managers", Role = "TestManager", IsActive = true });
        // Adds user 1 to group 2, the id the test expects for the group saved just above.
        await user.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1 } });
        // Creates release R1 from run 1. The redirect that follows leads to that release's page.
        var release = await WebServerFixture.PostFormAsync(user, "/project/releases/new", "/project/releases/new", new() { ["title"] = "R1", ["runId"] = "1", ["revision"] = "0" });
        // Takes the 36-character GUID of the release out of the redirect path. It is used as the
        // context of the new plan.
        string context = Regex.Match(release.Headers.Location!.OriginalString, "^/project/releases/([0-9a-f-]{36})").Groups[1].Value;
        // The editor is loaded first so that its current Revision can be posted back with the
        // save.
        string editor = await user.GetStringAsync("/project/ai-test-plans?newForContext=" + context);
        // An empty Guid as Id saves a new plan for the release context. Goals spans two lines, and
        // Risks is empty.
        var saved = await WebServerFixture.PostFormAsync(user, "/project/ai-test-plans?newForContext=" + context, "/project/ai-test-plans/save", new()
        {
            ["Id"] = Guid.Empty.ToString(), ["Revision"] = Field(editor, "Revision"), ["ReleaseContextId"] = context, ["Title"] = "Plan for R1", ["Status"] = "1",
            ["Goals"] = "Sign-in works\nfor every user", ["Risks"] = "",
        });
        // The save redirects to the plan page, and the export link is read from that page.
        string plan = await user.GetStringAsync(saved.Headers.Location!.OriginalString);
        string export = Regex.Match(plan, "href=\"(/project/ai-test-plans/[0-9a-f-]{36}/export)\"").Groups[1].Value;

        var download = await user.GetAsync(export);
        Assert.Equal("text/markdown", download.Content.Headers.ContentType!.MediaType);
        Assert.Equal("Plan for R1.md", download.Content.Headers.ContentDisposition!.FileName);
        string markdown = await download.Content.ReadAsStringAsync();
        // Line endings are normalized to \n, so the checks pass whether the export uses \r\n or
        // \n.
        Assert.StartsWith("# Plan for R1\n", markdown.ReplaceLineEndings("\n"));
        Assert.Contains("Sign-in works", markdown);
        // Headings, labels and the release context read as texts, in the export and the editor.
        Assert.Contains("- Release context: R1\n", markdown.ReplaceLineEndings("\n"));
        Assert.Contains("## Goals\n", markdown.ReplaceLineEndings("\n"));
        Assert.Contains("<p>Release context: R1</p>", plan);
        // No unfilled {0} placeholder may be left in either the export or the page.
        Assert.DoesNotContain("{0}", markdown + plan);
    }
}
